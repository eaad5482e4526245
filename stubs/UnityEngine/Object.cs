// Stand-in for the Unity engine's scene graph (Object, GameObject, Component, Behaviour,
// MonoBehaviour): plain objects in memory, only the members the game's scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static GameObject Instantiate(GameObject original) => original.CloneTree();

        public static void Destroy(Object obj, float t = 0) => PlayerLoop.DestroyLater(obj, t);

        /// <summary>Every live object of type T that is active in the hierarchy, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            PlayerLoop.objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => new Object[] { o }.Concat(o.components)).OfType<T>().ToArray();

        internal virtual void DestroyNow() => destroyed = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value) PlayerLoop.AwakeActive();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour) PlayerLoop.Register(behaviour);
            PlayerLoop.AwakeActive();
            return component;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>Calls the named method on every behaviour of this object that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in GetComponents<MonoBehaviour>()) PlayerLoop.Call(behaviour, methodName, value);
        }

        /// <summary>An active object by name, or by path from a root ("Environment/UnderWater").</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/', 2);
            foreach (var o in PlayerLoop.objects)
            {
                if (o.destroyed || !o.activeInHierarchy || o.name != parts[0]) continue;
                if (parts.Length == 1) return o;
                if (o.transform.parent != null) continue;
                var found = o.transform.Find(parts[1]);
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            PlayerLoop.objects.Where(o => !o.destroyed && o.activeInHierarchy && o.tag == tag).ToArray();

        internal override void DestroyNow()
        {
            if (destroyed) return;
            transform.SetParent(null);
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (var component in components) component.destroyed = true;
            destroyed = true;
        }

        // Instantiate: copies the tree and its components, then points references that aimed
        // inside the original tree at the copies.
        internal GameObject CloneTree()
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(map, null);
            copy.name = name + "(Clone)";
            foreach (var component in map.Values.OfType<Component>()) Remap(component, map);
            PlayerLoop.AwakeActive();
            return copy;
        }

        GameObject CopyTree(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyLocal(transform);
            if (parent != null) copy.transform.Attach(parent);
            foreach (var component in components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var clone = (Component)component.ShallowCopy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
                if (clone is MonoBehaviour behaviour) PlayerLoop.Register(behaviour);
            }
            foreach (var child in transform.children) child.gameObject.CopyTree(map, copy.transform);
            return copy;
        }

        static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(component);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) field.SetValue(component, mapped);
                    else if (value is Object[] array && array.Any(e => e is not null && map.ContainsKey(e)))
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy[i] is not null && map.TryGetValue(copy[i], out var m)) copy[i] = m;
                        field.SetValue(component, copy);
                    }
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvoke(this, methodName);

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)PlayerLoop.Call(this, methodName));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
