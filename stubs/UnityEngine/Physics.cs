// Stand-in for Unity's physics queries (UnityEngine): box colliders, ray casts and sphere overlaps.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>The distance along the ray to the collider's surface; false when missed or when the origin is inside.</summary>
        internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0;
            return false;
        }

        internal virtual Vector3 ClosestPoint(Vector3 point) { return transform.position; }
    }

    /// <summary>A box of the given size around its centre, in its object's space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(origin) - center;
            Vector3 d = transform.InverseTransformPoint(origin + direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2;
                if (System.Math.Abs(d[i]) < 1e-7f)
                {
                    if (o[i] < -half || o[i] > half)
                        return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0;
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 p = transform.InverseTransformPoint(point) - center;
            for (int i = 0; i < 3; i++)
                p[i] = System.Math.Clamp(p[i], -size[i] / 2, size[i] / 2);
            return transform.TransformPoint(p + center);
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        /// <summary>The nearest enabled collider of an active object that the ray enters within the distance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            direction = direction.normalized;
            // Colliders on every layer are tested here; Unity's Raycast without a layer mask skips
            // the Ignore Raycast layer.
            foreach (Collider collider in Colliders())
            {
                if (collider.Intersect(origin, direction, out float distance) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    // Only the collider is filled in; Unity's RaycastHit also carries the hit's
                    // point, normal and distance.
                    hitInfo = new RaycastHit { collider = collider };
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c => Vector3.Distance(c.ClosestPoint(position), position) <= radius).ToArray();
        }

        static IEnumerable<Collider> Colliders()
        {
            return EngineLoop.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();
        }
    }
}
