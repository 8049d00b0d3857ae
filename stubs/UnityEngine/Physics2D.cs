// Part of the plain stand-in for the Unity engine: replaces the 2D physics the knives use -
// Rigidbody2D, Collider2D, BoxCollider2D, PolygonCollider2D and OnTriggerEnter2D. No forces, no
// gravity: only overlap tests of convex shapes (separating axes) once a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Dynamic exists in this stub; Unity also has Kinematic and Static body types.
    /// </summary>
    public enum RigidbodyType2D { Dynamic = 0 }

    public sealed class Rigidbody2D : Component
    {
        public bool simulated = true;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        /// The Rigidbody2D on this GameObject or its nearest ancestor.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentInternal)
                    if (t.gameObject.GetComponent(typeof(Rigidbody2D)) is Rigidbody2D rb && !rb.destroyed) return rb;
                return null;
            }
        }

        internal abstract Vector2[] LocalShape();

        internal Vector2[] WorldShape()
        {
            var pts = LocalShape();
            var r = new Vector2[pts.Length];
            for (int i = 0; i < pts.Length; i++) r[i] = transform.TransformPoint(pts[i] + offset);
            return r;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2[] LocalShape()
        {
            float x = size.x / 2f, y = size.y / 2f;
            return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        internal override Vector2[] LocalShape() => points ?? Array.Empty<Vector2>();
    }

    internal static class Physics2DEngine
    {
        static HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)>();

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();

        internal static void Reset() { overlapping.Clear(); colliders.Clear(); }

        static bool Pending(Component c)
        {
            if (c.pendingDestroy) return true;
            for (Transform t = c.transform; t != null; t = t.parentInternal)
                if (t.gameObject.pendingDestroy) return true;
            return false;
        }

        static bool Simulated(Rigidbody2D rb) => rb != null && rb.simulated;

        /// OnTriggerEnter2D(other) to both GameObjects' behaviours for pairs that start to overlap.
        internal static void Step()
        {
            var cols = new List<Collider2D>();
            foreach (var col in colliders)
                if (!col.destroyed && col.enabled && Engine.IsLive(col.gameObject)
                    && col.gameObject.activeInHierarchy && !Pending(col))
                    cols.Add(col);
            var bodies = new Rigidbody2D[cols.Count];
            var shapes = new Vector2[cols.Count][];
            for (int i = 0; i < cols.Count; i++) { bodies[i] = cols[i].attachedRigidbody; shapes[i] = cols[i].WorldShape(); }

            var now = new HashSet<(Collider2D, Collider2D)>();
            var enters = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    if (!Simulated(bodies[i]) && !Simulated(bodies[j])) continue;
                    if (bodies[i] != null && (object)bodies[i] == bodies[j]) continue;
                    if (!Overlap(shapes[i], shapes[j])) continue;
                    var key = (cols[i], cols[j]);
                    now.Add(key);
                    if (!overlapping.Contains(key)) enters.Add(key);
                }
            overlapping = now;
            // Unity sends OnTriggerEnter2D only when at least one collider of the pair is a
            // trigger. This stub has no isTrigger and sends it for every pair that starts to
            // overlap. It never sends OnTriggerStay2D, OnTriggerExit2D or OnCollisionEnter2D.
            foreach (var (a, b) in enters)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        static void SendTrigger(Collider2D to, Collider2D other)
        {
            if (to.destroyed || !Engine.IsLive(to.gameObject)) return;
            foreach (var c in to.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) Engine.Send(mb, "OnTriggerEnter2D", other);
        }

        static bool Overlap(Vector2[] a, Vector2[] b)
        {
            if (a.Length == 0 || b.Length == 0) return false;
            return !Separated(a, b) && !Separated(b, a);
        }

        static bool Separated(Vector2[] poly, Vector2[] other)
        {
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 p = poly[i], q = poly[(i + 1) % poly.Length];
                var axis = new Vector2(-(q.y - p.y), q.x - p.x);
                if (axis.sqrMagnitude < 1e-12f) continue;
                Project(poly, axis, out float minA, out float maxA);
                Project(other, axis, out float minB, out float maxB);
                if (maxA < minB || maxB < minA) return true;
            }
            return false;
        }

        static void Project(Vector2[] poly, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue; max = float.MinValue;
            foreach (var p in poly)
            {
                float d = Vector2.Dot(p, axis);
                if (d < min) min = d;
                if (d > max) max = d;
            }
        }
    }
}
