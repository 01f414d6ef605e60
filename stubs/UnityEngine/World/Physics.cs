// Stand-in for the game engine's physics: colliders keep their shape and answer ray tests against the scene
// (boxes and spheres exactly, meshes by their triangles, capsules by their bounds), honouring layer masks;
// Rigidbody keeps its state, CharacterController moves its transform and stops on colliders. Nothing is simulated;
// after each physics step the trigger messages are sent (OnTriggerEnter/Stay/Exit, see SendTriggerMessages), the
// colliders' overlap taken by their bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }

    public class PhysicMaterial : Object { }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; internal set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    // what a collision handler is told; no collision is ever simulated, so none is made
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector3 relativeVelocity { get; internal set; }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        internal Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
        }

        // the shape's box in local space
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
        /// <summary>
        /// The engine gives an empty box for a disabled collider or an inactive object; this always
        /// transforms the local box.
        /// </summary>
        public Bounds bounds => Bounds.Transformed(transform.localToWorldMatrix, LocalBounds.center, LocalBounds.size);

        // ray test against this collider alone: the nearest entry point at or after the ray origin
        internal virtual bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out int triangle)
        {
            triangle = -1;
            return Bounds.Slab(origin, dir, bounds.min, bounds.max, out distance, out normal) && distance >= 0f;
        }
        // a box ray test in the collider's local space; distances come out in world units since dir is unit length
        internal bool IntersectLocalBox(Vector3 origin, Vector3 dir, Bounds local, out float distance, out Vector3 normal)
        {
            Matrix4x4 m = transform.localToWorldMatrix, inv = m.inverse;
            bool hit = Bounds.Slab(inv.MultiplyPoint3x4(origin), inv.MultiplyVector(dir), local.min, local.max, out distance, out Vector3 n);
            normal = inv.transpose.MultiplyVector(n).normalized;
            return hit && distance >= 0f;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Intersect(ray.origin, ray.direction, out float d, out Vector3 n, out int tri) || d > maxDistance) return false;
            hitInfo = new RaycastHit { m_Collider = this, point = ray.GetPoint(d), normal = n, distance = d, triangleIndex = tri };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
        internal override bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out int triangle)
        {
            triangle = -1;
            return IntersectLocalBox(origin, dir, LocalBounds, out distance, out normal);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2f);
        internal override bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out int triangle)
        {
            triangle = -1; distance = 0f; normal = Vector3.zero;
            Vector3 s = transform.lossyScale, c = transform.localToWorldMatrix.MultiplyPoint3x4(center);
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 oc = origin - c;
            float b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            if (q <= 0f || disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            if (distance < 0f) return false;
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBounds
        {
            get { Vector3 size = Vector3.one * radius * 2f; size[direction] = Math.Max(height, radius * 2f); return new Bounds(center, size); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        // front faces of the mesh's triangles, as the engine's mesh colliders answer rays
        internal override bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out int triangle)
        {
            // convex is ignored, so the triangles are tested even when it is set; the engine then
            // collides against the mesh's convex hull instead.
            distance = float.PositiveInfinity; normal = Vector3.zero; triangle = -1;
            if (sharedMesh == null) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] v = sharedMesh.vertices;
            for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
            int[] tris = sharedMesh.triangles;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a, n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, dir) >= 0f) continue;
                Vector3 p = Vector3.Cross(dir, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-12f) continue;
                Vector3 t0 = origin - a;
                float u = Vector3.Dot(t0, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 qv = Vector3.Cross(t0, e1);
                float w = Vector3.Dot(dir, qv) / det;
                if (w < 0f || u + w > 1f) continue;
                float t = Vector3.Dot(e2, qv) / det;
                if (t >= 0f && t < distance) { distance = t; normal = n.normalized; triangle = i / 3; }
            }
            return triangle >= 0;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float stepOffset { get; set; } = 0.3f;
        public bool detectCollisions { get; set; } = true;
        /// <summary>
        /// Private here; the engine exposes isGrounded as a public read-only property.
        /// </summary>
        bool isGrounded;
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        internal override Bounds LocalBounds => new Bounds(center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f));

        // moves the transform by motion, stopping where a ray from the controller's centre meets another collider
        public CollisionFlags Move(Vector3 motion)
        {
            // Only two rays from the centre are cast, one horizontal and one vertical, so
            // obstacles off the centreline are missed. There is also no sliding, stepping
            // (stepOffset is unused) or slope handling; the engine sweeps the whole capsule and
            // slides along what it meets.
            CollisionFlags flags = CollisionFlags.None;
            Vector3 start = transform.position, c = start + center;
            float half = Math.Max(height * 0.5f, radius);
            Vector3 flat = new Vector3(motion.x, 0f, motion.z);
            if (flat.sqrMagnitude > 0f && Cast(c, flat.normalized, radius + flat.magnitude, out float d))
            {
                flat = flat.normalized * Math.Max(0f, d - radius);
                flags |= CollisionFlags.Sides;
            }
            float dy = motion.y;
            if (dy != 0f && Cast(c, dy < 0f ? Vector3.down : Vector3.up, half + Math.Abs(dy), out float dv))
            {
                dy = Math.Sign(dy) * Math.Max(0f, dv - half);
                flags |= motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
            }
            transform.position = start + flat + new Vector3(0f, dy, 0f);
            isGrounded = (flags & CollisionFlags.Below) != 0;
            collisionFlags = flags;
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }
        bool Cast(Vector3 from, Vector3 dir, float maxDistance, out float distance)
        {
            distance = float.PositiveInfinity;
            foreach (var h in Physics.RaycastAll(from, dir, maxDistance, Physics.DefaultRaycastLayers))
                if (h.collider != this && !h.collider.isTrigger && h.distance < distance) distance = h.distance;
            return distance <= maxDistance;
        }
    }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        // the velocity change the force makes over one physics step
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        /// <summary>
        /// Velocity changes at once here. The engine stores the force and applies it in the next
        /// physics step, so reading velocity straight after AddForce gives a different result
        /// there.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += Change(force, mode, mass); }
        static Vector3 Change(Vector3 f, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }
    }

    // Stand-in for the 2D rigid body component: the project only looks it up and removes it.
    public class Rigidbody2D : Component { }

    public static class Physics
    {
        public const int AllLayers = ~0;
        internal const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<(Collider, Collider)> s_IgnoredPairs = new HashSet<(Collider, Collider)>();
        static readonly bool[,] s_IgnoredLayers = new bool[32, 32];

        public static void IgnoreCollision(Collider a, Collider b) => IgnoreCollision(a, b, true);
        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore) { s_IgnoredPairs.Add((a, b)); s_IgnoredPairs.Add((b, a)); } else { s_IgnoredPairs.Remove((a, b)); s_IgnoredPairs.Remove((b, a)); }
        }
        public static void IgnoreLayerCollision(int a, int b) => IgnoreLayerCollision(a, b, true);
        public static void IgnoreLayerCollision(int a, int b, bool ignore) { s_IgnoredLayers[a, b] = ignore; s_IgnoredLayers[b, a] = ignore; }

        // every hit of the ray on an enabled collider of an active object whose layer is in the mask, nearest first
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return hits;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(origin, dir, out float d, out Vector3 n, out int tri) && d <= maxDistance)
                    hits.Add(new RaycastHit { m_Collider = c, point = origin + dir * d, normal = n, distance = d, triangleIndex = tri });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Cast(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance) => Cast(ray.origin, ray.direction, maxDistance, DefaultRaycastLayers).Count > 0;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) => RaycastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
        /// <summary>
        /// Results are sorted nearest first here. The engine documents the order of RaycastAll
        /// results as undefined, so code should not rely on this order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(origin, direction, maxDistance, layerMask).ToArray();
        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray.origin, ray.direction);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => RaycastAll(ray.origin, ray.direction, maxDistance, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);

        // As the engine after each physics step: a trigger collider and another collider of an active object, one of the
        // two on a Rigidbody (kinematic too) or a CharacterController and not both on the same one, their layers and the
        // pair not ignored, that start to overlap get OnTriggerEnter, go on overlapping OnTriggerStay, stop OnTriggerExit
        // (none for a collider disabled or destroyed meanwhile); each message goes to the objects of both colliders (and
        // of a rigidbody above one), with the other collider.
        static HashSet<(Collider, Collider)> s_Overlapping = new HashSet<(Collider, Collider)>();
        internal static void SendTriggerMessages()
        {
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).OrderBy(c => c.GetInstanceID()).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (!a.isTrigger && !b.isTrigger || ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController) || ra != null && ra == rb
                        || s_IgnoredPairs.Contains((a, b)) || s_IgnoredLayers[a.gameObject.layer, b.gameObject.layer]) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    if (ba.min.x <= bb.max.x && bb.min.x <= ba.max.x && ba.min.y <= bb.max.y && bb.min.y <= ba.max.y && ba.min.z <= bb.max.z && bb.min.z <= ba.max.z) now.Add((a, b));
                }
            var before = s_Overlapping;
            s_Overlapping = now;
            foreach (var p in now) TriggerMessage(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var p in before)
                if (!now.Contains(p) && p.Item1 && p.Item2 && p.Item1.enabled && p.Item2.enabled && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy) TriggerMessage(p, "OnTriggerExit");
        }
        static void TriggerMessage((Collider a, Collider b) p, string message)
        {
            foreach (var (self, other) in new[] { (p.a, p.b), (p.b, p.a) })
            {
                if (!self || !other) continue;
                self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                Rigidbody body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
    }
}
