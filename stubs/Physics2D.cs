/*
 * Stand-in for the Unity engine's 2D physics, plainly: bodies fall and move axis by axis, a move
 * into a solid box is undone on that axis, trigger overlaps and new contacts are reported to
 * both sides, and Linecast finds the first solid box on a segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        internal Vector2 force;

        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }

        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }

        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) velocity = velocity + f * (1 / mass);
            else force = force + f;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        internal virtual Vector2 Size { get { return Vector2.zero; } }

        internal (Vector2 min, Vector2 max) Box
        {
            get
            {
                Vector2 c = (Vector2)transform.position + offset, h = Size * 0.5f;
                return (c - h, c + h);
            }
        }

        internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

        internal bool Overlaps(Collider2D other)
        {
            var (a, b) = (Box, other.Box);
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size { get { return size; } }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders()
        {
            return EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.Live).ToList();
        }

        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Colliders();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            foreach (Rigidbody2D body in EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                body.velocity = body.velocity + (gravity * body.gravityScale + body.force * (1 / body.mass)) * dt;
                body.force = Vector2.zero;
                List<Collider2D> own = colliders.Where(c => c.gameObject == body.gameObject && !c.isTrigger).ToList();
                List<Collider2D> solid = colliders.Where(c => c.gameObject != body.gameObject && !c.isTrigger).ToList();
                for (int axis = 0; axis < 2; axis++)
                {
                    Vector2 before = body.position, move = axis == 0 ? new Vector2(body.velocity.x * dt, 0) : new Vector2(0, body.velocity.y * dt);
                    body.position = before + move;
                    var hits = own.SelectMany(o => solid.Where(o.Overlaps).Select(s => (o, s))).ToList();
                    if (hits.Count == 0) continue;
                    body.position = before;
                    body.velocity = axis == 0 ? new Vector2(0, body.velocity.y) : new Vector2(body.velocity.x, 0);
                    touching.UnionWith(hits);
                }
            }
            foreach (var (a, b) in touching.Where(p => !contacts.Contains(p)).ToList())
            {
                Tell(a, "OnCollisionEnter2D", new Collision2D { collider = b });
                Tell(b, "OnCollisionEnter2D", new Collision2D { collider = a });
            }
            contacts = touching;

            colliders = Colliders();
            var overlapping = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null) && a.Overlaps(b))
                        overlapping.Add((a, b));
                }
            foreach (var (a, b) in overlapping)
            {
                string message = triggers.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Tell(a, message, b);
                Tell(b, message, a);
            }
            foreach (var (a, b) in triggers.Where(p => !overlapping.Contains(p)).ToList())
            {
                Tell(a, "OnTriggerExit2D", b);
                Tell(b, "OnTriggerExit2D", a);
            }
            triggers = overlapping;
        }

        static void Tell(Collider2D target, string message, object argument)
        {
            if (target.destroyed) return;
            foreach (MonoBehaviour mb in target.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) EngineHost.Send(mb, message, argument);
        }

        /// <summary>The first enabled solid box the segment from start to end touches.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end)
        {
            var best = new RaycastHit2D();
            float nearest = float.MaxValue;
            Vector2 d = end - start;
            foreach (Collider2D c in Colliders().Where(c => !c.isTrigger))
            {
                var (min, max) = c.Box;
                float t0 = 0, t1 = 1;
                if (!Clip(start.x, d.x, min.x, max.x, ref t0, ref t1) || !Clip(start.y, d.y, min.y, max.y, ref t0, ref t1) || t0 >= nearest) continue;
                nearest = t0;
                best.collider = c;
            }
            return best;
        }

        static bool Clip(float s, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return s >= min && s <= max;
            float a = (min - s) / d, b = (max - s) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a);
            t1 = Math.Min(t1, b);
            return t0 <= t1;
        }
    }
}
