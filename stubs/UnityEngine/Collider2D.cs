// Stand-in for Unity's 2D colliders (Collider2D, BoxCollider2D, CircleCollider2D) and ContactFilter2D: shapes in world space.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentT)
                {
                    Rigidbody2D body = t.go.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // Centre, half-extent vectors (boxes) and radius (circles) in world space.
        internal virtual void Shape(out Vector2 center, out Vector2 u, out Vector2 v, out float radius)
        {
            center = transform.TransformPoint(offset);
            u = v = Vector2.zero;
            radius = 0f;
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            a.Shape(out Vector2 ca, out Vector2 ua, out Vector2 va, out float ra);
            b.Shape(out Vector2 cb, out Vector2 ub, out Vector2 vb, out float rb);
            bool boxA = a is BoxCollider2D, boxB = b is BoxCollider2D;
            if (!boxA && !boxB) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (boxA && !boxB) return BoxCircle(ca, ua, va, cb, rb);
            if (!boxA) return BoxCircle(cb, ub, vb, ca, ra);
            foreach (Vector2 axis in new[] { ua, va, ub, vb })
            {
                if (axis.sqrMagnitude < 1e-12f) continue;
                Vector2 n = axis.normalized;
                float extentA = Math.Abs(Vector2.Dot(ua, n)) + Math.Abs(Vector2.Dot(va, n));
                float extentB = Math.Abs(Vector2.Dot(ub, n)) + Math.Abs(Vector2.Dot(vb, n));
                if (Math.Abs(Vector2.Dot(cb - ca, n)) > extentA + extentB) return false;
            }
            return true;
        }

        private static bool BoxCircle(Vector2 c, Vector2 u, Vector2 v, Vector2 point, float radius)
        {
            Vector2 d = point - c, closest = Vector2.zero;
            foreach (Vector2 axis in new[] { u, v })
            {
                float length = axis.magnitude;
                if (length < 1e-6f) continue;
                Vector2 n = axis / length;
                closest += n * Math.Clamp(Vector2.Dot(d, n), -length, length);
            }
            return (d - closest).sqrMagnitude <= radius * radius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override void Shape(out Vector2 center, out Vector2 u, out Vector2 v, out float radius)
        {
            base.Shape(out center, out u, out v, out radius);
            u = transform.TransformVector(new Vector3(size.x / 2f, 0f));
            v = transform.TransformVector(new Vector3(0f, size.y / 2f));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void Shape(out Vector2 center, out Vector2 u, out Vector2 v, out float r)
        {
            base.Shape(out center, out u, out v, out r);
            Vector3 scale = transform.lossyScale;
            r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;

        /// <summary>
        /// Only useTriggers exists in this stub; Unity's filter also carries layer, depth and
        /// normal-angle settings.
        /// </summary>
        public ContactFilter2D NoFilter() => new ContactFilter2D { useTriggers = true };
    }
}
