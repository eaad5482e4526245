// Stand-in for Unity's physics, plain: box and sphere shapes from the transform's world position
// and scale, rigidbodies moved by velocity and gravity, enter/exit messages, overlap queries.
// No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force / mass * (mode == ForceMode.Impulse ? 1 : Time.deltaTime);
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual bool IsSphere => false;
        internal Vector3 HalfSize
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
            }
        }
        internal float Radius => Math.Max(HalfSize.x, Math.Max(HalfSize.y, HalfSize.z));
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }
    }

    public class BoxCollider : Collider { }
    public class MeshCollider : Collider { }
    public class SphereCollider : Collider
    {
        internal override bool IsSphere => true;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Live() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled);

        internal static void Clear() => touching.Clear();

        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                if (body.useGravity) body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
            }
            var colliders = Live().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                    if (Overlap(colliders[i], colliders[j])) now.Add((colliders[i], colliders[j]));
            var colliderSet = new HashSet<Collider>(colliders);
            foreach (var pair in touching.Where(p => !now.Contains(p) && colliderSet.Contains(p.Item1) && colliderSet.Contains(p.Item2)).ToList())
                Send(pair.Item1, pair.Item2, false);
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
                Send(pair.Item1, pair.Item2, true);
            touching = now;
        }

        static void Send(Collider a, Collider b, bool enter)
        {
            if (a.isTrigger || b.isTrigger)
            {
                var message = enter ? "OnTriggerEnter" : "OnTriggerExit";
                if (!a.destroyed) a.gameObject.SendMessage(message, b);
                if (!b.destroyed) b.gameObject.SendMessage(message, a);
            }
            else if (enter && (a.attachedRigidbody != null || b.attachedRigidbody != null))
            {
                a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject });
                b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject });
            }
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a.IsSphere && b.IsSphere) return Vector3.Distance(a.transform.position, b.transform.position) < a.Radius + b.Radius;
            if (a.IsSphere) return SphereBox(a.transform.position, a.Radius, b.transform.position, b.HalfSize);
            if (b.IsSphere) return SphereBox(b.transform.position, b.Radius, a.transform.position, a.HalfSize);
            return BoxBox(a.transform.position, a.HalfSize, b.transform.position, b.HalfSize);
        }

        static bool BoxBox(Vector3 c1, Vector3 h1, Vector3 c2, Vector3 h2) =>
            Math.Abs(c1.x - c2.x) < h1.x + h2.x && Math.Abs(c1.y - c2.y) < h1.y + h2.y && Math.Abs(c1.z - c2.z) < h1.z + h2.z;

        static bool SphereBox(Vector3 centre, float radius, Vector3 box, Vector3 half)
        {
            var nearest = new Vector3(Mathf.Clamp(centre.x, box.x - half.x, box.x + half.x),
                Mathf.Clamp(centre.y, box.y - half.y, box.y + half.y), Mathf.Clamp(centre.z, box.z - half.z, box.z + half.z));
            return Vector3.Distance(centre, nearest) < radius;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Live().Where(c => c.IsSphere ? Vector3.Distance(position, c.transform.position) < radius + c.Radius
                : SphereBox(position, radius, c.transform.position, c.HalfSize)).ToArray();

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
            Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 &&
                (c.IsSphere ? SphereBox(c.transform.position, c.Radius, center, halfExtents) : BoxBox(center, halfExtents, c.transform.position, c.HalfSize))).ToArray();
    }
}
