// Part of the Unity engine stand-in: plain 2D physics (bodies, box/circle colliders, contact messages, queries).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    /// <summary>
    /// The body has no rotation, drag or sleeping and moves only by velocity, gravity and forces,
    /// while Unity's Rigidbody2D also spins, damps and sleeps.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public float gravityScale = 1;
        public bool isKinematic;
        [NonSerialized] public Vector2 velocity;

        [NonSerialized] internal Vector2 force;
        [NonSerialized] internal Vector2? moveTarget;
        // The velocity the body had over the last step (a MovePosition move counts as one).
        [NonSerialized] internal Vector2 stepVelocity;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>Moves the body to position at the next physics step.</summary>
        public void MovePosition(Vector2 position) => moveTarget = position;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse)
                velocity += force / mass;
            else
                this.force += force;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal Vector2 WorldCenter
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                // The offset is scaled but never rotated, unlike Unity, where a collider's offset
                // turns with its object.
                return (Vector2)transform.position + Vector2.Scale(offset, scale);
            }
        }

        internal abstract Physics2D.Shape Shape { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Physics2D.Shape Shape
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                // The box stays axis-aligned whatever the transform's rotation, while Unity
                // rotates a BoxCollider2D with its object.
                return new Physics2D.Shape(WorldCenter, new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) * 0.5f, false);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Physics2D.Shape Shape
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
                return new Physics2D.Shape(WorldCenter, new Vector2(r, r), true);
            }
        }
    }

    public struct ContactPoint2D
    {
        /// <summary>Points from the other collider toward this one.</summary>
        public Vector2 normal { get; internal set; }
        public float normalImpulse { get; internal set; }
    }

    public class Collision2D
    {
        /// <summary>The other collider.</summary>
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        /// <summary>The other body's object, or the other collider's when it has no body.</summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Only the collider is set, while Unity's RaycastHit2D also carries point, normal,
        /// distance and fraction and converts to false when nothing was hit.
        /// </summary>
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        internal readonly struct Shape
        {
            public readonly Vector2 center;
            public readonly Vector2 half;
            public readonly bool circle;

            public Shape(Vector2 center, Vector2 half, bool circle)
            {
                this.center = center;
                this.half = half;
                this.circle = circle;
            }
        }

        // Pairs touching after the last step, with whether the pair is a trigger pair.
        static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            var circle = new Shape(point, new Vector2(radius, radius), true);
            // Gives the first overlapping collider in creation order, whereas Unity's
            // OverlapCircle gives the one with the lowest z when several overlap.
            foreach (var c in Active(layerMask))
                if (Overlap(circle, c.Shape, out _, out _))
                    return c;
            return null;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            float best = distance;
            foreach (var c in Active(layerMask))
            {
                float t = Cast(origin, dir, c.Shape);
                if (t >= 0 && t <= best)
                {
                    best = t;
                    hit = new RaycastHit2D { collider = c };
                }
            }
            return hit;
        }

        static IEnumerable<Collider2D> Active(int layerMask)
        {
            foreach (var c in Object.AllLive<Collider2D>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return c;
        }

        /// <summary>One physics step: move the bodies, then find contacts, push dynamic bodies out and send the messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var body in Object.AllLive<Rigidbody2D>())
            {
                if (body.moveTarget is Vector2 target)
                {
                    body.stepVelocity = (target - body.position) / dt;
                    body.position = target;
                }
                else
                {
                    if (!body.isKinematic)
                        body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
                    body.stepVelocity = body.velocity;
                    if (body.velocity.x != 0 || body.velocity.y != 0)
                        body.position += body.velocity * dt;
                }
                body.moveTarget = null;
                body.force = Vector2.zero;
            }

            var colliders = new List<Collider2D>();
            foreach (var c in Object.AllLive<Collider2D>())
                if (c.enabled)
                    colliders.Add(c);
            var bodies = colliders.ConvertAll(c => c.attachedRigidbody);
            var shapes = colliders.ConvertAll(c => c.Shape);

            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var messages = new List<Action>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    // Colliders of one body never meet; triggers need a body on one side, collisions a dynamic body.
                    if (ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
                    if (!Overlap(shapes[i], shapes[j], out Vector2 n, out float depth)) continue;

                    var key = touching.ContainsKey((b, a)) ? (b, a) : (a, b);
                    string phase = touching.ContainsKey(key) ? "Stay2D" : "Enter2D";
                    now[key] = trigger;
                    if (trigger)
                    {
                        messages.Add(() => Send(a, "OnTrigger" + phase, b));
                        messages.Add(() => Send(b, "OnTrigger" + phase, a));
                        continue;
                    }

                    // The impulse that stops the approach: the dynamic mass, or the reduced mass of two.
                    Vector2 vrel = Velocity(ra) - Velocity(rb);
                    float approach = Math.Max(0, -Vector2.Dot(vrel, n));
                    float mass = Dynamic(ra) && Dynamic(rb) ? ra.mass * rb.mass / (ra.mass + rb.mass) : Dynamic(ra) ? ra.mass : rb.mass;
                    float impulse = mass * approach;
                    float share = Dynamic(ra) && Dynamic(rb) ? 0.5f : 1;
                    // Contacts only move dynamic bodies apart and strip the velocity heading into
                    // the contact, with no friction, bounce or spin, unlike Unity's solver, which
                    // applies the colliders' friction and bounciness.
                    if (Dynamic(ra)) PushOut(ra, n, depth * share, colliders, bodies, shapes);
                    if (Dynamic(rb)) PushOut(rb, -n, depth * share, colliders, bodies, shapes);

                    var ca = new Collision2D { collider = b, rigidbody = rb, contacts = new[] { new ContactPoint2D { normal = n, normalImpulse = impulse } } };
                    var cb = new Collision2D { collider = a, rigidbody = ra, contacts = new[] { new ContactPoint2D { normal = -n, normalImpulse = impulse } } };
                    messages.Add(() => Send(a, "OnCollision" + phase, ca));
                    messages.Add(() => Send(b, "OnCollision" + phase, cb));
                }
            }

            foreach (var pair in touching)
            {
                if (now.ContainsKey(pair.Key)) continue;
                var (a, b) = pair.Key;
                if (pair.Value)
                {
                    messages.Add(() => Send(a, "OnTriggerExit2D", b));
                    messages.Add(() => Send(b, "OnTriggerExit2D", a));
                }
                else
                {
                    messages.Add(() => Send(a, "OnCollisionExit2D", new Collision2D { collider = b, rigidbody = Body(b), contacts = new ContactPoint2D[0] }));
                    messages.Add(() => Send(b, "OnCollisionExit2D", new Collision2D { collider = a, rigidbody = Body(a), contacts = new ContactPoint2D[0] }));
                }
            }
            touching = now;
            foreach (var m in messages)
                m();
        }

        static bool Dynamic(Rigidbody2D body) => body != null && !body.isKinematic;
        static Vector2 Velocity(Rigidbody2D body) => body != null ? body.stepVelocity : Vector2.zero;
        static Rigidbody2D Body(Collider2D c) => c != null ? c.attachedRigidbody : null;

        static void PushOut(Rigidbody2D body, Vector2 n, float depth, List<Collider2D> colliders, List<Rigidbody2D> bodies, List<Shape> shapes)
        {
            body.position += n * depth;
            for (int i = 0; i < colliders.Count; i++)
                if (bodies[i] == body)
                    shapes[i] = colliders[i].Shape;
            float into = Vector2.Dot(body.velocity, n);
            if (into < 0) body.velocity -= n * into;
            into = Vector2.Dot(body.stepVelocity, n);
            if (into < 0) body.stepVelocity -= n * into;
        }

        // Sends a physics message to the collider's object and to its body's object if that is another one
        // (scripts get it enabled or not, as in the engine).
        static void Send(Collider2D target, string message, object arg)
        {
            if (target == null) return;
            var body = target.attachedRigidbody;
            target.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != target.gameObject)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Whether a and b overlap; n is the unit normal from b toward a, depth how far they overlap along it.</summary>
        static bool Overlap(Shape a, Shape b, out Vector2 n, out float depth)
        {
            Vector2 d = a.center - b.center;
            if (a.circle && b.circle)
            {
                float dist = d.magnitude;
                depth = a.half.x + b.half.x - dist;
                n = dist > 0 ? d / dist : Vector2.up;
                return depth > 0;
            }
            if (a.circle || b.circle)
            {
                Shape box = a.circle ? b : a, circle = a.circle ? a : b;
                Vector2 rel = circle.center - box.center;
                Vector2 closest = new Vector2(Mathf.Clamp(rel.x, -box.half.x, box.half.x), Mathf.Clamp(rel.y, -box.half.y, box.half.y));
                Vector2 away = rel - closest;
                float r = circle.half.x;
                if (away != Vector2.zero)
                {
                    float dist = away.magnitude;
                    n = away / dist;
                    depth = r - dist;
                }
                else
                {
                    // The circle's center is inside the box: leave through the nearest side.
                    float px = box.half.x - Math.Abs(rel.x), py = box.half.y - Math.Abs(rel.y);
                    n = px < py ? new Vector2(Mathf.Sign(rel.x), 0) : new Vector2(0, Mathf.Sign(rel.y));
                    depth = r + Math.Min(px, py);
                }
                if (!a.circle) n = -n;
                return depth > 0;
            }
            float ox = a.half.x + b.half.x - Math.Abs(d.x), oy = a.half.y + b.half.y - Math.Abs(d.y);
            if (ox < oy)
            {
                n = new Vector2(Mathf.Sign(d.x), 0);
                depth = ox;
            }
            else
            {
                n = new Vector2(0, Mathf.Sign(d.y));
                depth = oy;
            }
            return ox > 0 && oy > 0;
        }

        /// <summary>Distance along the unit direction at which a ray from origin enters the shape (0 if it starts inside), or -1.</summary>
        static float Cast(Vector2 origin, Vector2 dir, Shape s)
        {
            Vector2 o = origin - s.center;
            if (s.circle)
            {
                float r = s.half.x, b = Vector2.Dot(o, dir), c = o.sqrMagnitude - r * r;
                if (c <= 0) return 0;
                float disc = b * b - c;
                if (b > 0 || disc < 0) return -1;
                return -b - (float)Math.Sqrt(disc);
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? dir.x : dir.y, h = axis == 0 ? s.half.x : s.half.y;
                if (da == 0)
                {
                    if (Math.Abs(oa) > h) return -1;
                    continue;
                }
                float t1 = (-h - oa) / da, t2 = (h - oa) / da;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < Math.Max(tmin, 0)) return -1;
            return Math.Max(tmin, 0);
        }
    }
}
