// Stand-in for UnityEngine.Physics (engine): ray, sphere-cast and overlap queries against the
// colliders' world boxes, and trigger messages (OnTriggerEnter/Stay/Exit) each fixed step between
// overlapping colliders of which one is a trigger. No forces or collisions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Object o in EngineLoop.FindAll(typeof(Collider), false))
            {
                Collider c = (Collider)o;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
            }
        }

        internal static bool Cast(Collider c, Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Bounds b = c.bounds;
            b.extents += Vector3.one * radius;
            Vector3 d = direction.normalized;
            // With tMin starting at 0, an origin inside the box gives a hit at distance 0 with a
            // zero normal. Unity's raycasts skip colliders that contain the origin.
            float tMin = 0f, tMax = maxDistance;
            int hitAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (origin[i] < b.min[i] || origin[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tMin) { tMin = t1; hitAxis = i; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            Vector3 n = Vector3.zero;
            if (hitAxis >= 0) n[hitAxis] = -Math.Sign(d[hitAxis]);
            hit = new RaycastHit { collider = c, distance = tMin, point = origin + d * tMin, normal = n };
            return true;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
                if (Cast(c, origin, direction, radius, maxDistance, out RaycastHit h)) hits.Add(h);
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => SphereCastAll(origin, 0f, direction, maxDistance, layerMask);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit h in RaycastAll(origin, direction, maxDistance, layerMask))
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            return found;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(origin, direction, out _, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> l = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
                if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) l.Add(c);
            return l.ToArray();
        }

        internal static void Reset() => touching.Clear();

        /// <summary>Sends the trigger messages for this fixed step (called by EngineLoop).</summary>
        internal static void Step()
        {
            List<Collider> all = new List<Collider>(Colliders(AllLayers));
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if ((a.attachedRigidbody == null && b.attachedRigidbody == null) || !a.bounds.Intersects(b.bounds)) continue;
                    (Collider, Collider) key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(key);
                    Send(key, touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter");
                }
            foreach ((Collider, Collider) old in touching)
                if (!now.Contains(old) && old.Item1 && old.Item2) Send(old, "OnTriggerExit");
            touching = now;
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            EngineLoop.SendMessage(pair.a.gameObject, message, pair.b, true, SendMessageOptions.DontRequireReceiver);
            EngineLoop.SendMessage(pair.b.gameObject, message, pair.a, true, SendMessageOptions.DontRequireReceiver);
        }
    }
}
