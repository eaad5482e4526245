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

        /// <summary>The world shape: centre and half size from the transform, radius the largest half.</summary>
        internal Physics.Shape Shape
        {
            get
            {
                var s = transform.lossyScale;
                var half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
                return new Physics.Shape(transform.position, half, IsSphere);
            }
        }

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

        internal readonly struct Shape
        {
            public readonly Vector3 centre, half;
            public readonly float radius;
            public readonly bool sphere;
            public Shape(Vector3 centre, Vector3 half, bool sphere)
            {
                this.centre = centre;
                this.half = half;
                this.sphere = sphere;
                radius = Math.Max(half.x, Math.Max(half.y, half.z));
            }
        }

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
            var shapes = colliders.Select(c => c.Shape).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                    if (Overlap(shapes[i], shapes[j])) now.Add((colliders[i], colliders[j]));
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

        static bool Overlap(Shape a, Shape b)
        {
            if (a.sphere && b.sphere) return Vector3.Distance(a.centre, b.centre) < a.radius + b.radius;
            if (a.sphere || b.sphere)
            {
                var (ball, box) = a.sphere ? (a, b) : (b, a);
                var nearest = new Vector3(Mathf.Clamp(ball.centre.x, box.centre.x - box.half.x, box.centre.x + box.half.x),
                    Mathf.Clamp(ball.centre.y, box.centre.y - box.half.y, box.centre.y + box.half.y),
                    Mathf.Clamp(ball.centre.z, box.centre.z - box.half.z, box.centre.z + box.half.z));
                return Vector3.Distance(ball.centre, nearest) < ball.radius;
            }
            return Math.Abs(a.centre.x - b.centre.x) < a.half.x + b.half.x && Math.Abs(a.centre.y - b.centre.y) < a.half.y + b.half.y
                && Math.Abs(a.centre.z - b.centre.z) < a.half.z + b.half.z;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var query = new Shape(position, new Vector3(radius, radius, radius), true);
            return Live().Where(c => Overlap(query, c.Shape)).ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            var query = new Shape(center, halfExtents, false);
            return Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(query, c.Shape)).ToArray();
        }
    }
}
