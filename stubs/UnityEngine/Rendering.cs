// Stand-in for Unity's renderers, materials, text meshes, animator and camera: they hold state
// only; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Color color = Color.white;
        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity returns the first enabled camera tagged MainCamera. This stub takes the Camera of
        /// the first tagged object without checking that it is enabled.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera") is { Length: > 0 } cameras ? cameras[0].GetComponent<Camera>() : null;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
    }
}
