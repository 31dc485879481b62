// Stand-in for the Unity engine: plain physics. Rigidbodies integrate force, gravity and drag and stop at
// colliders along their move; raycasts; trigger messages for overlapping colliders. Not a physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112
    }

    public enum PhysicMaterialCombine { Minimum = 2 }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction, staticFriction;
        public PhysicMaterialCombine frictionCombine, bounceCombine;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1, drag;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        Vector3 force;

        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// The mode argument is ignored, so every call adds to a force that the next Step applies
        /// over one step, unlike Unity, where ForceMode.Impulse and ForceMode.VelocityChange change
        /// the velocity at once.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) => force += f;

        /// <summary>
        /// Only position moves here; the body never turns, unlike Unity, where a rigidbody also has
        /// an angular velocity that rotates it.
        /// </summary>
        internal void Step(float dt)
        {
            Vector3 v = velocity + (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            force = Vector3.zero;
            v = Free(v * Mathf.Clamp01(1 - drag * dt));
            float distance = v.magnitude * dt;
            Collider own = gameObject.GetComponents<Collider>().FirstOrDefault(c => c.enabled && !c.isTrigger);
            if (distance > 0)
            {
                Vector3 direction = v.normalized;
                // A body of triggers only passes through everything, as in Unity; a solid one stops at solid colliders.
                if (own != null && Physics.Cast(new Ray(own.Center, direction), distance + Physics.Skin, c => !c.isTrigger && c.gameObject != gameObject, out RaycastHit hit))
                {
                    distance = Mathf.Max(0, hit.distance - Physics.Skin);
                    float into = Vector3.Dot(v, hit.normal);
                    if (into < 0) v -= hit.normal * into;
                }
                transform.position += direction * distance;
            }
            velocity = v;
            if (own == null) return;
            // Pushed out of the meshes it is in, to their front, on the axes it may move along.
            foreach (var mesh in Physics.Colliders().OfType<MeshCollider>().Where(m => !m.isTrigger))
                transform.position += Free(mesh.PushOut(own.Bounds));
        }

        // The vector with the axes that the constraints freeze left out.
        Vector3 Free(Vector3 v)
        {
            // Only the Y and Z position constraints are applied, and FreezeRotation has no effect,
            // since rotation is never integrated; Unity also offers FreezePositionX.
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            return v;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial sharedMaterial;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }

        // World-space box: the collider's box through its transform, as an axis-aligned bound.
        internal virtual (Vector3 min, Vector3 max) Bounds => BoxBounds(Vector3.zero, Vector3.zero);
        internal Vector3 Center => (Bounds.min + Bounds.max) / 2;

        protected (Vector3, Vector3) BoxBounds(Vector3 center, Vector3 size)
        {
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = transform.TransformPoint(center + Vector3.Scale(corner, size));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return (min, max);
        }

        // Slab test against the bounds; a ray that starts inside does not hit, as in Unity.
        internal virtual bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            var (min, max) = Bounds;
            float near = float.MinValue, far = float.MaxValue;
            distance = 0;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    if (axis == 0) normal.x = -Mathf.Sign(d); else if (axis == 1) normal.y = -Mathf.Sign(d); else normal.z = -Mathf.Sign(d);
                }
                far = Mathf.Min(far, t2);
            }
            distance = near;
            return near <= far && near >= 0;
        }

        internal virtual bool Overlaps((Vector3 min, Vector3 max) box)
        {
            var (min, max) = Bounds;
            return min.x <= box.max.x && max.x >= box.min.x && min.y <= box.max.y && max.y >= box.min.y && min.z <= box.max.z && max.z >= box.min.z;
        }

        internal static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        /// <summary>
        /// The bound is axis-aligned, so a rotated box grows to the box around its corners, unlike
        /// Unity, which collides with the oriented box.
        /// </summary>
        internal override (Vector3 min, Vector3 max) Bounds => BoxBounds(center, size);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        /// <summary>
        /// The capsule counts as its bounding box, square ends included, unlike Unity, which
        /// collides with its rounded shape.
        /// </summary>
        internal override (Vector3 min, Vector3 max) Bounds => BoxBounds(center, new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius));
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        Vector3[] world;
        (Vector3, Quaternion, Vector3, Mesh) worldKey;

        // The mesh's vertices through its transform, computed again when either changes.
        Vector3[] World
        {
            get
            {
                var key = (transform.position, transform.rotation, transform.lossyScale, sharedMesh);
                if (world == null || !key.Equals(worldKey))
                {
                    world = sharedMesh.vertices.Select(transform.TransformPoint).ToArray();
                    worldKey = key;
                }
                return world;
            }
        }

        IEnumerable<(Vector3 a, Vector3 b, Vector3 c)> Triangles()
        {
            if (sharedMesh == null) yield break;
            Vector3[] v = World;
            int[] t = sharedMesh.triangles;
            for (int i = 0; i + 2 < t.Length; i += 3) yield return (v[t[i]], v[t[i + 1]], v[t[i + 2]]);
        }

        // Nearest triangle along the ray (Möller–Trumbore), faces hit from either side.
        internal override bool Raycast(Ray ray, out float distance, out Vector3 normal)
        {
            // Unity's queries skip the back faces of a mesh collider by default, unlike this one.
            distance = float.MaxValue;
            normal = Vector3.zero;
            foreach (var (a, b, c) in Triangles())
            {
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-8f) continue;
                Vector3 s = ray.origin - a, q = Vector3.Cross(s, e1);
                float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ray.direction, q) / det, t = Vector3.Dot(e2, q) / det;
                if (u < 0 || w < 0 || u + w > 1 || t < 0 || t >= distance) continue;
                distance = t;
                normal = Vector3.Cross(e1, e2).normalized;
                if (Vector3.Dot(normal, ray.direction) > 0) normal = -normal;
            }
            return distance < float.MaxValue;
        }

        // A triangle touches the box where their bounds overlap (by more than a hair) and its plane passes through the box.
        static bool Touches(Vector3 a, Vector3 b, Vector3 c, (Vector3 min, Vector3 max) box, out Vector3 normal, out float depth)
        {
            normal = Vector3.Cross(b - a, c - a).normalized;
            depth = 0;
            for (int axis = 0; axis < 3; axis++)
                if (Mathf.Max(Axis(a, axis), Mathf.Max(Axis(b, axis), Axis(c, axis))) < Axis(box.min, axis) + 1e-3f
                    || Mathf.Min(Axis(a, axis), Mathf.Min(Axis(b, axis), Axis(c, axis))) > Axis(box.max, axis) - 1e-3f) return false;
            Vector3 extent = (box.max - box.min) / 2;
            float reach = extent.x * Mathf.Abs(normal.x) + extent.y * Mathf.Abs(normal.y) + extent.z * Mathf.Abs(normal.z);
            float side = Vector3.Dot(normal, (box.min + box.max) / 2 - a);
            depth = reach - side;
            return Mathf.Abs(side) <= reach;
        }

        internal override bool Overlaps((Vector3 min, Vector3 max) box) => Triangles().Any(t => Touches(t.a, t.b, t.c, box, out _, out _));

        // How far the box must move to stand in front of the faces it crosses, the shallowest first.
        internal Vector3 PushOut((Vector3 min, Vector3 max) box)
        {
            Vector3 moved = Vector3.zero;
            for (int pass = 0; pass < 4; pass++)
            {
                float least = float.MaxValue;
                Vector3 push = Vector3.zero;
                foreach (var (a, b, c) in Triangles())
                    if (Touches(a, b, c, (box.min + moved, box.max + moved), out Vector3 normal, out float depth) && depth > 1e-4f && depth < least)
                    {
                        least = depth;
                        push = normal * depth;
                    }
                if (push == Vector3.zero) break;
                moved += push;
            }
            return moved;
        }
    }

    public static class Physics
    {
        internal const float Skin = 0.01f;
        /// <summary>
        /// Fixed and internal here, unlike Unity's Physics.gravity, which scripts can read and set.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();

        internal static Collider[] Colliders() => GameObject.all.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToArray();

        internal static bool Cast(Ray ray, float maxDistance, Func<Collider, bool> accepts, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (var c in Colliders())
                if (accepts(c) && c.Raycast(ray, out float distance, out Vector3 normal) && distance <= maxDistance && distance < hit.distance)
                    hit = new RaycastHit { point = ray.origin + ray.direction * distance, normal = normal, distance = distance, collider = c };
            return hit.collider != null;
        }

        /// <summary>
        /// Unlike Unity, maxDistance has no default here, and no overload takes a
        /// QueryTriggerInteraction.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0) =>
            Cast(ray, maxDistance, c => (layerMask & (1 << c.gameObject.layer)) != 0, out hitInfo);

        // A fixed step: move the rigidbodies, then send trigger messages for the pairs that overlap.
        internal static void Step(float dt)
        {
            foreach (var rb in GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToArray())
                if (!rb.destroyed) rb.Step(dt);

            Collider[] colliders = Colliders();
            var bounds = colliders.Where(c => c is not MeshCollider).ToDictionary(c => c, c => c.Bounds);
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a is MeshCollider && b is MeshCollider) continue;
                    if (a is MeshCollider ? a.Overlaps(bounds[b]) : b.Overlaps(bounds[a])) now.Add((a, b));
                }
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p))) Send(pair, "OnTriggerExit");
            touching = now;
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
                foreach (var mb in self.gameObject.GetComponents<MonoBehaviour>())
                    if (!self.destroyed && !other.destroyed && self.gameObject.activeInHierarchy && other.gameObject.activeInHierarchy && other.enabled)
                        Engine.Send(mb, message, other);
        }
    }
}
