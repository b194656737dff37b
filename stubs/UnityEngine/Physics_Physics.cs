// Stand-in for UnityEngine (Unity engine): Rigidbody, Collider, BoxCollider, Physics, RaycastHit. Not the engine; no simulation, real ray tests against the colliders in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// This is only stored. Nothing in this stub moves the body by its velocity, whereas
        /// Unity's physics step applies it on every fixed update.
        /// </summary>
        public Vector3 velocity;
        public Vector3 angularVelocity;
        bool _sleeping;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // The stand-in has no physics step: the move takes effect at once.
        public void MovePosition(Vector3 position) { transform.position = position; _sleeping = false; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; _sleeping = false; }

        public void Sleep() { _sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { _sleeping = false; }
        public bool IsSleeping() { return _sleeping; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // Hit distance along the (normalized) ray, or false. A ray starting inside the shape does not hit it (as in the engine).
        internal virtual bool RayTestInternal(Ray ray, out float distance, out Vector3 normal)
        {
            // A collider type without its own override never reports a hit here, whereas in Unity
            // every collider shape can be hit by rays.
            distance = 0f; normal = Vector3.zero;
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d; Vector3 n;
            if (!enabled || !RayTestInternal(ray, out d, out n) || d > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = d, normal = n, point = ray.origin + ray.direction * d };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // Slab test in the box's local space (scale included), distances measured in world space.
        internal override bool RayTestInternal(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            Vector3 dir = ray.direction.normalized;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + dir) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axisIn = -1; float signIn = 0f;
            for (int a = 0; a < 3; a++)
            {
                float oa = o[a], da = d[a];
                if (Math.Abs(da) < 1e-12f)
                {
                    if (oa < min[a] || oa > max[a]) return false;
                    continue;
                }
                float t1 = (min[a] - oa) / da, t2 = (max[a] - oa) / da;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axisIn = a; signIn = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0f || tmin < 0f || axisIn < 0) return false;   // behind, or the origin is inside
            distance = tmin;
            Vector3 ln = Vector3.zero; ln[axisIn] = signIn;
            normal = transform.TransformDirection(ln).normalized;
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers = true;

        // All hits, nearest first, against enabled colliders on active objects (layer masks are not used by the stand-in).
        static List<RaycastHit> Cast(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            Ray r = new Ray(ray.origin, ray.direction.normalized);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                RaycastHit h;
                if (c.Raycast(r, out h, maxDistance)) hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Cast(ray, maxDistance);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return Cast(ray, Mathf.Infinity).ToArray(); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return Cast(ray, maxDistance).ToArray(); }
    }
}
