// Stand-in for Unity's UnityEngine.Physics2D: the fixed-step body movement, trigger messages and the overlap query.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Step moves each moving, non-static body by its velocity times dt, then compares this step's
    /// overlapping trigger pairs with the last step's pairs to send Enter, Stay or Exit.
    /// </summary>
    public static class Physics2D
    {
        private static List<(Collider2D a, Collider2D b)> contacts = new List<(Collider2D, Collider2D)>();

        /// <summary>
        /// Only useTriggers is read from the filter here; other ContactFilter2D settings, such as
        /// the layer mask, have no effect.
        /// </summary>
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            foreach (Collider2D other in Live())
            {
                if (other != collider && (contactFilter.useTriggers || !other.isTrigger) && Collider2D.Overlap(collider, other)) results.Add(other);
            }
            return results.Count;
        }

        private static List<Collider2D> Live() =>
            Engine.colliders.Where(Alive).ToList();

        internal static void Reset() => contacts.Clear();

        // A trigger pair needs one trigger and a Rigidbody2D on at least one side (not the same body).
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Engine.bodies.ToArray())
            {
                if (body.destroyed || !body.go.activeInHierarchy || body.bodyType == RigidbodyType2D.Static || body.linearVelocity == Vector2.zero) continue;
                body.transform.position += (Vector3)(body.linearVelocity * dt);
            }
            List<Collider2D> live = Live();
            var now = new List<(Collider2D, Collider2D)>();
            var keys = new HashSet<(int, int)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ReferenceEquals(ra, rb) || !Collider2D.Overlap(a, b)) continue;
                    now.Add((a, b));
                    keys.Add((a.GetInstanceID(), b.GetInstanceID()));
                }
            }
            var before = new HashSet<(int, int)>(contacts.Select(p => (p.a.GetInstanceID(), p.b.GetInstanceID())));
            List<(Collider2D a, Collider2D b)> ended = contacts;
            contacts = new List<(Collider2D, Collider2D)>();
            foreach ((Collider2D a, Collider2D b) in now)
            {
                // A handler earlier in this step may have disabled or destroyed one side.
                if (!Alive(a) || !Alive(b)) continue;
                contacts.Add((a, b));
                Send(a, b, before.Contains((a.GetInstanceID(), b.GetInstanceID())));
            }
            foreach ((Collider2D a, Collider2D b) in ended)
            {
                if (!keys.Contains((a.GetInstanceID(), b.GetInstanceID()))) Send(a, b, null);
            }
        }

        private static bool Alive(Collider2D c) => !c.destroyed && c.enabled && c.go.activeInHierarchy;

        private static void Send(Collider2D a, Collider2D b, bool? stay)
        {
            Notify(a.go, b, stay);
            Notify(b.go, a, stay);
        }

        /// <summary>
        /// Messages reach only the collider's own GameObject in this stub; Unity also sends them to
        /// the GameObject holding the attached Rigidbody2D when that is a different object.
        /// </summary>
        private static void Notify(GameObject target, Collider2D other, bool? stay)
        {
            if (target.destroyed) return;
            foreach (Component c in target.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MonoBehaviour.Messages m = mb.Msg;
                mb.Call(stay == null ? m.OnTriggerExit2D : stay.Value ? m.OnTriggerStay2D : m.OnTriggerEnter2D, other);
            }
        }
    }
}
