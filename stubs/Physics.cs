// A plain stand-in for the Unity engine, not the engine: plain physics. Rigidbodies move by their
// velocity with no collisions; trigger messages come from bounds overlap; rays hit box colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// Nothing but this velocity moves the body, and nothing changes it; Unity's Rigidbody also
        /// falls under gravity by default.
        /// </summary>
        public Vector3 velocity;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>World-space axis-aligned bounds.</summary>
        internal abstract (Vector3 min, Vector3 max) Bounds();

        internal static (Vector3, Vector3) Enclose(IEnumerable<Vector3> points) => (
            new Vector3(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z)),
            new Vector3(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z)));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override (Vector3 min, Vector3 max) Bounds() => Enclose(
            from sx in new[] { -0.5f, 0.5f } from sy in new[] { -0.5f, 0.5f } from sz in new[] { -0.5f, 0.5f }
            select transform.TransformPoint(center + Vector3.Scale(size, new Vector3(sx, sy, sz))));

        /// <summary>Slab test in the box's own space; a ray that starts inside the box doesn't hit it.</summary>
        internal bool Cast(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(origin) - center, d = transform.InverseTransformVector(direction);
            float[] start = { o.x, o.y, o.z }, step = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(step[i]) < 1e-8f)
                {
                    if (MathF.Abs(start[i]) > half[i])
                        near = float.PositiveInfinity;
                    continue;
                }
                float t1 = (-half[i] - start[i]) / step[i], t2 = (half[i] - start[i]) / step[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            distance = near;
            return near >= 0 && near <= far;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 c = transform.TransformPoint(center), scale = transform.lossyScale;
            float r = radius * new[] { scale.x, scale.y, scale.z }.Max(MathF.Abs);
            return (c - Vector3.one * r, c + Vector3.one * r);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        /// <summary>Every layer but Ignore Raycast (2).</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = RaycastAll(origin, direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            // Only box colliders are cast against, while Unity's raycasts hit every collider type.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
                if (box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0 && box.Cast(origin, d, out float distance) && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = box, point = origin + d * distance, distance = distance });
            return hits.ToArray();
        }

        /// <summary>
        /// Moves rigidbodies, then sends OnTriggerEnter and OnTriggerExit to both objects of each pair that
        /// starts or stops overlapping, where one collider is a trigger and one object has a Rigidbody.
        /// </summary>
        internal static void Simulate(float deltaTime)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                body.transform.position += body.velocity * deltaTime;
            Collider[] colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).OrderBy(c => c.id).ToArray();
            var bounds = colliders.Select(c => c.Bounds()).ToArray();
            // Only a Rigidbody on the collider's own object counts; Unity also counts one on a
            // parent.
            bool[] hasBody = colliders.Select(c => c.GetComponent<Rigidbody>() != null).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Overlap is tested on world axis-aligned bounds, so a sphere or a turned box
                    // can trigger where Unity's exact shapes would not touch.
                    if ((a.isTrigger || b.isTrigger) && (hasBody[i] || hasBody[j])
                        && bounds[i].min.x < bounds[j].max.x && bounds[j].min.x < bounds[i].max.x
                        && bounds[i].min.y < bounds[j].max.y && bounds[j].min.y < bounds[i].max.y
                        && bounds[i].min.z < bounds[j].max.z && bounds[j].min.z < bounds[i].max.z)
                        now.Add((a, b));
                }
            (Collider, Collider)[] entered = now.Except(touching).ToArray();
            // A pair that ends because a collider was destroyed or switched off gets no exit message.
            (Collider, Collider)[] exited = touching.Except(now).Where(p => colliders.Contains(p.Item1) && colliders.Contains(p.Item2)).ToArray();
            touching = now;
            foreach ((Collider a, Collider b) in entered)
                SendBoth(a, b, "OnTriggerEnter");
            foreach ((Collider a, Collider b) in exited)
                SendBoth(a, b, "OnTriggerExit");
        }

        static void SendBoth(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Host.Send(m, message, b);
            foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Host.Send(m, message, a);
        }
    }
}
