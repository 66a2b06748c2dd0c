// Stand-in for Unity's physics queries: raycasts against the enabled colliders of active objects
// (BoxCollider, SphereCollider, MeshCollider by triangles, BoxCollider2D for Physics2D) with layer
// masks, and LayerMask names from a fixed table. Rigidbody keeps its fields only; nothing simulates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, unlike Unity, which reads them from the
        /// project's layer settings.
        /// </summary>
        static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Model", "ModelDisplay", "Tool", "Background", "Knowledge", "Sell" };
        int mMask;
        public int value { get { return mMask; } set { mMask = value; } }
        public static implicit operator int(LayerMask m) { return m.mMask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mMask = i }; }
        public static int NameToLayer(string name) { return Array.IndexOf(sNames, name) is int i && i >= 0 && name.Length > 0 ? i : -1; }
        public static string LayerToName(int layer) { return layer >= 0 && layer < sNames.Length ? sNames[layer] : ""; }
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Vector2 textureCoord { get; set; }
        public int triangleIndex { get; set; }
    }

    public class Collider : Component
    {
        internal bool mEnabled = true;
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public Bounds bounds { get { return WorldBounds(); } }
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>Ray in world space against this collider only.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!mEnabled || !gameObject.activeInHierarchy) return false;
            var m = transform.worldToLocalMatrix;
            var lo = m.MultiplyPoint3x4(ray.origin);
            var ld = m.MultiplyVector(ray.direction);
            if (!LocalHit(lo, ld, out float t, out Vector3 ln, out Vector2 uv, out int tri)) return false;
            var wp = transform.TransformPoint(lo + ld * t);
            float dist = Vector3.Distance(ray.origin, wp);
            if (dist > maxDistance) return false;
            hitInfo = new RaycastHit { point = wp, normal = transform.TransformDirection(ln).normalized, distance = dist, collider = this, textureCoord = uv, triangleIndex = tri };
            return true;
        }

        /// <summary>Hit in local space: t along the (unnormalized) local direction.</summary>
        internal virtual bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv, out int tri)
        {
            t = 0; normal = Vector3.up; uv = Vector2.zero; tri = -1;
            return false;
        }

        internal override void AfterCopy(Component copy) { ((Collider)copy).mEnabled = mEnabled; ((Collider)copy).isTrigger = isTrigger; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); }
        internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv, out int tri)
        {
            normal = Vector3.up; uv = Vector2.zero; tri = -1;
            var b = new Bounds(center, size);
            float len = d.magnitude;
            bool hit = b.IntersectRay(new Ray(o, d), out float dist);
            t = len > 0 ? dist / len : 0;
            return hit;
        }
        internal override void AfterCopy(Component copy) { base.AfterCopy(copy); var b = (BoxCollider)copy; b.center = center; b.size = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds WorldBounds() { return new Bounds(transform.TransformPoint(center), transform.lossyScale * radius * 2); }
        internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv, out int tri)
        {
            uv = Vector2.zero; tri = -1; normal = Vector3.up; t = 0;
            Vector3 oc = o - center;
            float a = Vector3.Dot(d, d), b = 2 * Vector3.Dot(oc, d), c = Vector3.Dot(oc, oc) - radius * radius;
            float disc = b * b - 4 * a * c;
            if (disc < 0 || a == 0) return false;
            float s = Mathf.Sqrt(disc);
            float t0 = (-b - s) / (2 * a), t1 = (-b + s) / (2 * a);
            t = t0 >= 0 ? t0 : t1;
            if (t < 0) return false;
            normal = (o + d * t - center).normalized;
            return true;
        }
        internal override void AfterCopy(Component copy) { base.AfterCopy(copy); var s = (SphereCollider)copy; s.center = center; s.radius = radius; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv, out int tri)
        {
            normal = Vector3.up; uv = Vector2.zero; tri = -1;
            // Tests the ray against the capsule's axis-aligned bounding box rather than the
            // rounded shape, so rays that pass near the capsule's ends or edges can hit here,
            // unlike Unity, which tests the real capsule.
            var b = new Bounds(center, new Vector3(radius * 2, height, radius * 2));
            float len = d.magnitude;
            bool hit = b.IntersectRay(new Ray(o, d), out float dist);
            t = len > 0 ? dist / len : 0;
            return hit;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Stored but ignored by LocalHit, which always tests the mesh triangles, unlike Unity,
        /// which tests a convex mesh collider's hull.
        /// </summary>
        public bool convex { get; set; }
        internal override Bounds WorldBounds()
        {
            if (sharedMesh == null) return base.WorldBounds();
            var lb = sharedMesh.bounds;
            return new Bounds(transform.TransformPoint(lb.center), Vector3.Scale(lb.size, transform.lossyScale));
        }
        internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv, out int tri)
        {
            t = float.MaxValue; normal = Vector3.up; uv = Vector2.zero; tri = -1;
            if (sharedMesh == null) return false;
            var v = sharedMesh.vertices; var tris = sharedMesh.triangles; var uvs = sharedMesh.uv;
            bool found = false;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], b = v[tris[i + 1]], c = v[tris[i + 2]];
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 s = o - a;
                float bu = Vector3.Dot(s, p) * inv;
                if (bu < 0 || bu > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float bv = Vector3.Dot(d, q) * inv;
                if (bv < 0 || bu + bv > 1) continue;
                float tt = Vector3.Dot(e2, q) * inv;
                if (tt < 0 || tt >= t) continue;
                t = tt; found = true; tri = i / 3;
                normal = Vector3.Cross(e1, e2).normalized;
                if (uvs.Length == v.Length) uv = uvs[tris[i]] * (1 - bu - bv) + uvs[tris[i + 1]] * bu + uvs[tris[i + 2]] * bv;
            }
            return found;
        }
        internal override void AfterCopy(Component copy) { base.AfterCopy(copy); ((MeshCollider)copy).sharedMesh = sharedMesh; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; }
        public void AddForce(Vector3 f) { velocity += f / mass * Time.fixedDeltaTime; }
        /// <summary>
        /// The ForceMode argument is ignored here, so every mode changes velocity by force divided
        /// by mass times the fixed step, unlike Unity, which scales the change differently for
        /// Force, Acceleration, Impulse and VelocityChange.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode mode) { AddForce(f); }
        public void AddTorque(Vector3 torque) { angularVelocity += torque / mass * Time.fixedDeltaTime; }
        public void AddTorque(Vector3 torque, ForceMode mode) { if (mode == ForceMode.VelocityChange || mode == ForceMode.Impulse) angularVelocity += torque; else AddTorque(torque); }
        public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque)); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        /// <summary>
        /// Empty body in this stub, unlike Unity, where WakeUp wakes a sleeping body.
        /// </summary>
        public void WakeUp() { }
        /// <summary>
        /// Sets the position at once, unlike Unity, which moves a kinematic body during the next
        /// physics step and can interpolate.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
    }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in World.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.GetComponents<Collider>())
                    if (c.Raycast(ray, out var h, maxDistance)) hits.Add(h);
            }
            // Hits come back sorted nearest first, unlike Unity, whose RaycastAll gives no order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        /// <summary>
        /// The QueryTriggerInteraction argument is ignored here, so trigger colliders are always
        /// hit, unlike Unity, which uses it to include or skip triggers.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) { return Raycast(ray, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Ray ray) { return Raycast(ray, out _); }
        public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray, out _, maxDistance); }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return Raycast(ray, out _, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
        }
    }

    public class Collider2D : Component
    {
        internal bool mEnabled = true;
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        internal virtual bool Contains(Vector2 worldPoint) { return false; }
        internal virtual bool RayHit(Vector2 o, Vector2 d, out float t) { t = 0; return false; }
        public bool OverlapPoint(Vector2 p) { return Contains(p); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        Rect WorldRect()
        {
            var c = transform.TransformPoint(offset);
            var s = Vector2.Scale(size, transform.lossyScale);
            return new Rect(c.x - Mathf.Abs(s.x) / 2, c.y - Mathf.Abs(s.y) / 2, Mathf.Abs(s.x), Mathf.Abs(s.y));
        }
        internal override bool Contains(Vector2 p) { var r = WorldRect(); return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax; }
        internal override bool RayHit(Vector2 o, Vector2 d, out float t)
        {
            t = 0;
            var r = WorldRect();
            var b = new Bounds(new Vector3(r.center.x, r.center.y, 0), new Vector3(r.width, r.height, 1));
            return b.IntersectRay(new Ray(new Vector3(o.x, o.y, 0), new Vector3(d.x, d.y, 0)), out t);
        }
        internal override void AfterCopy(Component copy) { var b = (BoxCollider2D)copy; b.size = size; b.offset = offset; b.mEnabled = mEnabled; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = default(RaycastHit2D);
            float bestT = float.MaxValue;
            foreach (var go in World.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.GetComponents<Collider2D>())
                {
                    if (!c.mEnabled) continue;
                    if (c.RayHit(origin, direction.normalized, out float t) && t <= distance && t < bestT)
                    {
                        bestT = t;
                        best = new RaycastHit2D { collider = c, distance = t, point = origin + direction.normalized * t };
                    }
                }
            }
            return best;
        }
        public static Collider2D OverlapPoint(Vector2 point)
        {
            return World.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).FirstOrDefault(c => c.mEnabled && c.Contains(point));
        }
    }
}
