// Stand-in for the Unity engine: sphere and box colliders (boxes stay axis-aligned), overlap and
// ray queries, and OnTriggerEnter when a collider enters a trigger. There is no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;

        internal abstract bool Overlaps(Vector3 centre, float radius);

        /// <summary>
        /// The distance along the ray to where it enters the collider, or null when it misses.
        /// </summary>
        internal abstract float? Hit(Ray ray);

        internal bool Overlaps(Collider other)
        {
            if (other is SphereCollider sphere)
                return Overlaps(sphere.transform.position, sphere.WorldRadius);
            return this is SphereCollider self && other.Overlaps(self.transform.position, self.WorldRadius);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }

        internal override bool Overlaps(Vector3 centre, float radius) => Vector3.Distance(transform.position, centre) <= WorldRadius + radius;

        internal override float? Hit(Ray ray)
        {
            Vector3 toCentre = transform.position - ray.origin;
            float along = System.Numerics.Vector3.Dot(toCentre, ray.direction);
            float missSquared = toCentre.magnitude * toCentre.magnitude - along * along;
            float r = WorldRadius;
            if (missSquared > r * r)
                return null;
            float halfChord = MathF.Sqrt(r * r - missSquared);
            return along + halfChord < 0f ? null : Math.Max(0f, along - halfChord);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        Vector3 Min => transform.position - Vector3.Scale(size, transform.lossyScale) / 2f;
        Vector3 Max => transform.position + Vector3.Scale(size, transform.lossyScale) / 2f;

        internal override bool Overlaps(Vector3 centre, float radius)
        {
            Vector3 min = Min, max = Max;
            var closest = new Vector3(Math.Clamp(centre.x, min.x, max.x), Math.Clamp(centre.y, min.y, max.y), Math.Clamp(centre.z, min.z, max.z));
            return Vector3.Distance(closest, centre) <= radius;
        }

        internal override float? Hit(Ray ray)
        {
            float near = 0f, far = float.MaxValue;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { Min.x, Min.y, Min.z }, max = { Max.x, Max.y, Max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                        return null;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : null;
        }
    }

    public class Rigidbody : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results)
        {
            int count = 0;
            foreach (Collider collider in PlayerLoop.Live<Collider>())
            {
                if (count < results.Length && collider.Overlaps(position, radius))
                    results[count++] = collider;
            }
            return count;
        }

        /// <summary>
        /// The nearest collider along the ray, triggers included.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (Collider collider in PlayerLoop.Live<Collider>())
            {
                float? distance = collider.Hit(ray);
                if (distance.HasValue && distance.Value < nearest)
                {
                    nearest = distance.Value;
                    hitInfo = new RaycastHit { collider = collider };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// After each fixed step: a collider that has come to overlap a trigger sends OnTriggerEnter to
        /// both objects, each with the other's collider.
        /// </summary>
        internal static void SendTriggers()
        {
            List<Collider> colliders = PlayerLoop.Live<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders)
            {
                foreach (Collider other in colliders)
                {
                    if (!trigger.isTrigger || other.gameObject == trigger.gameObject || !trigger.Overlaps(other))
                        continue;
                    now.Add((trigger, other));
                    if (touching.Contains((trigger, other)))
                        continue;
                    Send(trigger.gameObject, other);
                    Send(other.gameObject, trigger);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send(GameObject go, Collider other)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.live)
                    behaviour.Send("OnTriggerEnter", other);
            }
        }
    }
}
