// Stand-in for Unity's Transform: a parent/child tree with local position, euler angles and
// scale, composed through the parents (rotation by quaternions).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos, localAngles, localScl = Vector3.one;

        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localEulerAngles { get => localAngles; set => localAngles = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        internal Quaternion rotation => parent == null ? Quaternion.Euler(localAngles) : Quaternion.Multiply(parent.rotation, Quaternion.Euler(localAngles));
        /// <summary>
        /// Multiplies the local scales along the chain and ignores rotation, so it differs from
        /// Unity's lossyScale for a rotated child under a non-uniformly scaled parent.
        /// </summary>
        internal Vector3 lossyScale => parent == null ? localScl : Vector3.Scale(parent.lossyScale, localScl);

        public Vector3 position
        {
            get => parent == null ? localPos : parent.TransformPoint(localPos);
            set => localPos = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get => parent == null ? localAngles : rotation.eulerAngles;
            set => localAngles = parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(parent.rotation), Quaternion.Euler(value)).eulerAngles;
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPos + Quaternion.Rotate(Quaternion.Euler(localAngles), Vector3.Scale(localScl, point));
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = parent == null ? point : parent.InverseTransformPoint(point);
            var p = Quaternion.Rotate(Quaternion.Inverse(Quaternion.Euler(localAngles)), inParent - localPos);
            return new Vector3(Divide(p.x, localScl.x), Divide(p.y, localScl.y), Divide(p.z, localScl.z));
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(Vector3 translation) => position += Quaternion.Rotate(rotation, translation);

        /// <summary>A child by name or path; inactive children are found too.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform newParent)
        {
            var worldPos = position;
            var worldAngles = eulerAngles;
            var worldScale = lossyScale;
            parent?.children.Remove(this);
            parent = null;
            if (newParent != null) Attach(newParent);
            position = worldPos;
            eulerAngles = worldAngles;
            var parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
            localScl = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
        }

        /// <summary>Keeps the local values (the example's way of building a tree).</summary>
        internal void Attach(Transform newParent)
        {
            parent = newParent;
            newParent.children.Add(this);
        }

        public void SetAsFirstSibling()
        {
            // For a root object Unity reorders it among the scene's roots. Here parent is null, so
            // this throws.
            parent.children.Remove(this);
            parent.children.Insert(0, this);
        }

        internal void CopyLocal(Transform other)
        {
            localPos = other.localPos;
            localAngles = other.localAngles;
            localScl = other.localScl;
        }
    }
}
