// A plain stand-in for the Unity engine's 2D physics: bodies move in straight lines by their
// velocity, bent only by point effectors (a constant force along the line from the effector's
// object to a body inside one of its triggers), circles and rotated boxes report when they begin
// and end overlapping, and a body that hits a solid collider has its velocity reflected off the
// contact normal. No gravity or friction. Nothing here is Unity's own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Step runs once per fixed step: it pushes bodies inside a point effector's trigger, moves
    /// each simulated body, then tests pairs of colliders on different bodies through Contact. The
    /// pairs found touching replace the static contacts set, and comparing them with the previous
    /// step's set decides which enter, stay and exit messages go out. Raycast, IsTouching and
    /// Distance reuse the same Ray and Contact geometry.
    /// </summary>
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public float mass = 1;
        public Vector2 velocity;
        public float angularVelocity;
        internal Vector2? moveTo;

        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force * Scale(mode);
        /// <summary>
        /// Torque is divided by mass here, whereas Unity divides it by the body's rotational
        /// inertia.
        /// </summary>
        public void AddTorque(float torque, ForceMode2D mode) => angularVelocity += torque * Scale(mode);

        // Places the body there in the next fixed step.
        public void MovePosition(Vector2 position) => moveTo = position;

        private float Scale(ForceMode2D mode) => (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime) / mass;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 center => transform.TransformPoint(offset);
        internal bool TakesPart => this && enabled && gameObject.activeInHierarchy && (attachedRigidbody is var body && (body == null || body.simulated));

        public bool IsTouching(Collider2D collider) => Physics2D.Contact(this, collider).distance < 0;
        /// <summary>
        /// Only distance exists here; Unity's ColliderDistance2D also gives the two nearest points,
        /// the normal, and the isOverlapped and isValid flags.
        /// </summary>
        public ColliderDistance2D Distance(Collider2D collider) => new ColliderDistance2D { distance = Physics2D.Contact(this, collider).distance };

        // How far along the unit direction a ray from the origin meets this collider; infinity if never.
        internal abstract float Ray(Vector2 origin, Vector2 direction);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float worldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));

        internal override float Ray(Vector2 origin, Vector2 direction)
        {
            Vector2 m = origin - center;
            float b = Vector2.Dot(m, direction), c = m.sqrMagnitude - worldRadius * worldRadius;
            float discriminant = b * b - c;
            if (c > 0 && b > 0 || discriminant < 0)
                return float.PositiveInfinity;
            return Math.Max(0, -b - (float)Math.Sqrt(discriminant));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Vector2 halfSize => new Vector2(Math.Abs(size.x * transform.lossyScale.x), Math.Abs(size.y * transform.lossyScale.y)) / 2;
        internal Vector2 ToLocal(Vector2 direction) => Quaternion.Inverse(transform.rotation) * direction;

        internal override float Ray(Vector2 origin, Vector2 direction)
        {
            Vector2 o = ToLocal(origin - center), d = ToLocal(direction), half = halfSize;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oi = axis == 0 ? o.x : o.y, di = axis == 0 ? d.x : d.y, hi = axis == 0 ? half.x : half.y;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (Math.Abs(oi) > hi)
                        return float.PositiveInfinity;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return far < Math.Max(near, 0) ? float.PositiveInfinity : Math.Max(near, 0);
        }
    }

    public class PointEffector2D : Behaviour
    {
        public float forceMagnitude;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public struct ColliderDistance2D
    {
        public float distance;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float fraction, distance;
    }

    // What a collision reports to one of the two objects: the other's parts.
    public class Collision2D
    {
        internal Collision2D(Collider2D other, Vector2 relativeVelocity, Vector2 normal)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint2D { normal = normal } };
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public Vector2 relativeVelocity { get; }
        public ContactPoint2D[] contacts { get; }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(Engine.LayerNames, layerName);
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        // The nearest collider on the given layers that the ray meets within the distance.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Engine.All<Collider2D>())
            {
                float t = c.TakesPart && (layerMask & 1 << c.gameObject.layer) != 0 ? c.Ray(origin, d) : float.PositiveInfinity;
                if (t <= distance && (hit.collider == null || t < hit.distance))
                    hit = new RaycastHit2D { collider = c, distance = t, fraction = t / distance };
            }
            return hit;
        }

        // Signed distance between the two colliders (negative when they overlap) and the contact
        // normal pointing from b towards a. On a box face the normal is that face's direction;
        // off a corner it is the direction from the corner. Two boxes are never reported to meet.
        internal static (float distance, Vector2 normal) Contact(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                var (d, n) = Contact(b, a);
                return (d, -n);
            }
            if (!(a is CircleCollider2D circle))
                return (float.PositiveInfinity, Vector2.zero);
            if (b is CircleCollider2D other)
            {
                Vector2 between = circle.center - other.center;
                float length = between.magnitude;
                return (length - circle.worldRadius - other.worldRadius, length > 0 ? between / length : new Vector2(0, 1));
            }
            var box = (BoxCollider2D)b;
            Vector2 local = box.ToLocal(circle.center - box.center), half = box.halfSize;
            var outside = new Vector2(Math.Sign(local.x) * Math.Max(Math.Abs(local.x) - half.x, 0), Math.Sign(local.y) * Math.Max(Math.Abs(local.y) - half.y, 0));
            Vector2 normal;
            float distance;
            if (outside != Vector2.zero)
            {
                distance = outside.magnitude - circle.worldRadius;
                normal = outside.x == 0 || outside.y == 0 ? new Vector2(Math.Sign(outside.x), Math.Sign(outside.y)) : outside.normalized;
            }
            else if (half.x - Math.Abs(local.x) < half.y - Math.Abs(local.y))
            {
                distance = Math.Abs(local.x) - half.x - circle.worldRadius;
                normal = new Vector2(local.x < 0 ? -1 : 1, 0);
            }
            else
            {
                distance = Math.Abs(local.y) - half.y - circle.worldRadius;
                normal = new Vector2(0, local.y < 0 ? -1 : 1);
            }
            return (distance, box.transform.rotation * normal);
        }

        // One fixed step: apply the effectors, move the bodies, then report the overlaps that began, go on and ended.
        internal static void Step()
        {
            var colliders = Engine.All<Collider2D>().Where(c => c.TakesPart).Select(c => (collider: c, body: c.attachedRigidbody)).ToList();
            foreach (PointEffector2D effector in Engine.All<PointEffector2D>().Where(e => e.enabled))
            {
                var fields = effector.GetComponents<Collider2D>().Where(c => c.isTrigger && c.TakesPart).ToList();
                foreach (Rigidbody2D body in Engine.All<Rigidbody2D>().Where(b => b.simulated))
                    if (colliders.Any(c => c.body == body && fields.Any(f => Contact(c.collider, f).distance < 0)))
                        body.velocity += ((Vector2)(body.transform.position - effector.transform.position)).normalized * (effector.forceMagnitude / body.mass * Time.fixedDeltaTime);
            }

            foreach (Rigidbody2D body in Engine.All<Rigidbody2D>().Where(b => b.simulated))
            {
                Vector3 position = body.transform.position;
                Vector2 target = body.moveTo ?? (Vector2)position + body.velocity * Time.fixedDeltaTime;
                body.moveTo = null;
                body.transform.position = new Vector3(target.x, target.y, position.z);
                if (body.angularVelocity != 0)
                    body.transform.rotation *= Quaternion.Euler(0, 0, body.angularVelocity * Time.fixedDeltaTime);
            }

            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, bodyA) = colliders[i];
                    var (b, bodyB) = colliders[j];
                    if (bodyA == bodyB || !a.TakesPart || !b.TakesPart)
                        continue;
                    var (distance, normal) = Contact(a, b);
                    if (distance >= 0)
                        continue;
                    var pair = a.id < b.id ? (a, b) : (b, a);
                    touching.Add(pair);
                    bool began = !contacts.Contains(pair);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (began)
                        {
                            Engine.SendMessage(a.gameObject, "OnTriggerEnter2D", b);
                            Engine.SendMessage(b.gameObject, "OnTriggerEnter2D", a);
                        }
                        // Triggers never get OnTriggerStay2D here, unlike Unity, which sends it
                        // while a trigger overlap lasts.
                        continue;
                    }
                    Vector2 velocityA = bodyA ? bodyA.velocity : Vector2.zero, velocityB = bodyB ? bodyB.velocity : Vector2.zero;
                    Reflect(bodyA, velocityB, normal);
                    Reflect(bodyB, velocityA, -normal);
                    string message = began ? "OnCollisionEnter2D" : "OnCollisionStay2D";
                    Engine.SendMessage(a.gameObject, message, new Collision2D(b, velocityA - velocityB, normal));
                    Engine.SendMessage(b.gameObject, message, new Collision2D(a, velocityB - velocityA, -normal));
                }

            // Solid pairs that part never get OnCollisionExit2D here, unlike Unity, which sends it
            // when a collision ends.
            foreach (var (a, b) in contacts.Where(p => !touching.Contains(p)).ToList())
                if (a && b && (a.isTrigger || b.isTrigger))
                {
                    Engine.SendMessage(a.gameObject, "OnTriggerExit2D", b);
                    Engine.SendMessage(b.gameObject, "OnTriggerExit2D", a);
                }
            contacts = touching;
        }

        // A body moving into the other one bounces off the contact normal.
        private static void Reflect(Rigidbody2D body, Vector2 otherVelocity, Vector2 normal)
        {
            float approach = body ? Vector2.Dot(body.velocity - otherVelocity, normal) : 0;
            // The bounce here is fully elastic and ignores mass and physics materials, unlike
            // Unity's collision response.
            if (approach < 0)
                body.velocity -= normal * (2 * approach);
        }
    }
}
