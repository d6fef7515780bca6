// Stand-in for Unity's 2D physics (Physics2D, Collider2D and its shapes, Rigidbody2D, the hit and
// contact types). Plain geometry, no forces and no collision response: colliders are axis-aligned
// boxes and circles (a polygon by its bounds), bodies move by their velocity each fixed step, and
// overlaps send the trigger and collision messages with a contact normal.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        static int nextId;
        [System.NonSerialized] internal readonly int physicsId = ++nextId;

        public bool isTrigger;

        /// <summary>The Rigidbody2D on this object or on its nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // Fills the world shape; false when the collider has none.
        internal virtual bool GetShape(ref ColliderShape s)
        {
            return false;
        }

        internal static Vector2 AbsScale(Transform t)
        {
            return new Vector2(Mathf.Abs(t.lossyScale.x), Mathf.Abs(t.lossyScale.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 center;

        internal override bool GetShape(ref ColliderShape s)
        {
            Vector2 scale = AbsScale(transform);
            s.c = transform.TransformPoint(center);
            s.h = new Vector2(Mathf.Abs(size.x) * scale.x, Mathf.Abs(size.y) * scale.y) * 0.5f;
            s.r = -1;
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public Vector2 center;

        internal override bool GetShape(ref ColliderShape s)
        {
            Vector2 scale = AbsScale(transform);
            s.c = transform.TransformPoint(center);
            s.r = Mathf.Abs(radius) * Mathf.Max(scale.x, scale.y);
            s.h = new Vector2(s.r, s.r);
            return true;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        // Only the world bounds of the points are used.
        internal override bool GetShape(ref ColliderShape s)
        {
            if (points == null || points.Length == 0) return false;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
            foreach (Vector2 p in points)
            {
                Vector2 w = transform.TransformPoint(p);
                min = new Vector2(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y));
                max = new Vector2(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y));
            }
            s.c = (min + max) * 0.5f;
            s.h = (max - min) * 0.5f;
            s.r = -1;
            return true;
        }
    }

    // A collider's world shape: a box (centre, half size) or a circle (r >= 0, h = (r, r)).
    internal struct ColliderShape
    {
        internal Collider2D col;
        internal Rigidbody2D body;
        internal Vector2 c, h;
        internal float r;

        internal bool Circle { get { return r >= 0; } }
        internal Vector2 Min { get { return c - h; } }
        internal Vector2 Max { get { return c + h; } }
        internal bool Awake { get { return body != null && !body.sleeping; } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public float mass = 1f;

        [System.NonSerialized] internal bool sleeping;
        [System.NonSerialized] bool hasMove, hasTurn;
        [System.NonSerialized] Vector2 movePosition;
        [System.NonSerialized] float moveRotation;

        /// <summary>Stops the body and zeroes its velocity, as Box2D does.</summary>
        public void Sleep()
        {
            sleeping = true;
            velocity = Vector2.zero;
            angularVelocity = 0f;
        }

        public void WakeUp()
        {
            sleeping = false;
        }

        /// <summary>Moves the body there at the next fixed step.</summary>
        public void MovePosition(Vector2 position)
        {
            movePosition = position;
            hasMove = true;
            sleeping = false;
        }

        /// <summary>Turns the body to this z angle (degrees) at the next fixed step.</summary>
        public void MoveRotation(float angle)
        {
            moveRotation = angle;
            hasTurn = true;
            sleeping = false;
        }

        internal void Step(float dt)
        {
            // Setting a non-zero velocity wakes a sleeping body.
            if (sleeping && (velocity.sqrMagnitude > 0f || angularVelocity != 0f)) sleeping = false;
            if (hasMove)
            {
                transform.position = new Vector3(movePosition.x, movePosition.y, transform.position.z);
            }
            else if (!sleeping && velocity.sqrMagnitude > 0f)
            {
                transform.position += (Vector3)(velocity * dt);
            }
            if (hasTurn)
            {
                Vector3 e = transform.eulerAngles;
                transform.rotation = Quaternion.Euler(e.x, e.y, moveRotation);
            }
            else if (!sleeping && angularVelocity != 0f)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
            }
            hasMove = hasTurn = false;
        }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Rigidbody2D m_Rigidbody;
        internal ContactPoint2D[] m_Contacts;

        public Collider2D collider { get { return m_Collider; } }
        public Rigidbody2D rigidbody { get { return m_Rigidbody; } }
        // As in Unity: the other body's transform and object, or the collider's when it has no body.
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        /// <summary>One contact on enter and stay, none on exit.</summary>
        public ContactPoint2D[] contacts { get { return m_Contacts; } }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        /// <summary>From the other collider towards the receiver (a body on a floor gets (0, 1)).</summary>
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }       // the other one
        public Collider2D otherCollider { get; internal set; }  // the receiver's own
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public Collider2D collider;

        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        // As in Unity: the hit body's transform, or the collider's when it has no body.
        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null) return body.transform;
                return collider != null ? collider.transform : null;
            }
        }
    }

    public static class Physics2D
    {
        // Every layer but Ignore Raycast (2), the default mask of Unity's queries.
        const int DefaultMask = ~(1 << 2);
        const int Enter = 0, Stay = 1, Exit = 2;
        static readonly string[] phaseNames = { "Enter2D", "Stay2D", "Exit2D" };

        // A touching pair, keyed by the two collider ids (lower first); normal is for side a.
        class Contact
        {
            internal Collider2D a, b;
            internal Rigidbody2D bodyA, bodyB;
            internal bool trigger;
            internal Vector2 normal, point;
        }

        static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
        static float lastStep = float.MaxValue;

        // ---- queries ----

        /// <summary>The nearest collider on the ray in the mask (triggers included); a ray starting inside one hits it at distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, 0f, direction, distance, layerMask);
        }

        /// <summary>The nearest collider met by a circle moved along the direction (boxes grown by the radius).</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, Mathf.Max(0f, radius), direction, distance, layerMask);
        }

        /// <summary>The first collider containing the point (all layers but Ignore Raycast).</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D[] found = OverlapPointAll(point);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Every collider containing the point (all layers but Ignore Raycast).</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (ColliderShape s in Shapes(false))
            {
                if (!InMask(s.col, DefaultMask)) continue;
                bool inside = s.Circle
                    ? (point - s.c).sqrMagnitude <= s.r * s.r
                    : Mathf.Abs(point.x - s.c.x) <= s.h.x && Mathf.Abs(point.y - s.c.y) <= s.h.y;
                if (inside) found.Add(s.col);
            }
            return found.ToArray();
        }

        static bool InMask(Collider2D col, int layerMask)
        {
            return (layerMask & (1 << col.gameObject.layer)) != 0;
        }

        // The enabled colliders on active objects in the scene, with their world shapes.
        static List<ColliderShape> Shapes(bool withBodies)
        {
            List<ColliderShape> list = new List<ColliderShape>();
            foreach (Collider2D col in Engine.FindAll(typeof(Collider2D)))
            {
                if (!col.enabled) continue;
                ColliderShape s = new ColliderShape();
                s.col = col;
                if (!col.GetShape(ref s)) continue;
                if (withBodies) s.body = col.attachedRigidbody;
                list.Add(s);
            }
            return list;
        }

        static RaycastHit2D Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            if (direction.sqrMagnitude == 0f || distance < 0f) return best;
            Vector2 d = direction.normalized;
            float bestT = float.PositiveInfinity;
            foreach (ColliderShape s in Shapes(false))
            {
                if (!InMask(s.col, layerMask)) continue;
                float t;
                Vector2 n, p;
                if (!CastShape(s, origin, radius, d, out t, out n, out p) || t > distance || t >= bestT) continue;
                bestT = t;
                float fraction = float.IsInfinity(distance) || distance == 0f ? 0f : t / distance;
                best = new RaycastHit2D { collider = s.col, point = p, normal = n, distance = t, fraction = fraction };
            }
            return best;
        }

        // Sweeps a circle of the radius (0 for a ray) from o along the unit direction d against one shape.
        static bool CastShape(ColliderShape s, Vector2 o, float radius, Vector2 d, out float t, out Vector2 n, out Vector2 p)
        {
            t = 0f;
            n = -d;
            p = o;
            if (s.Circle)
            {
                Vector2 m = o - s.c;
                float reach = s.r + radius, c = m.sqrMagnitude - reach * reach;
                if (c < 0f)
                {
                    // Starts overlapping: distance 0, normal against the direction.
                    if (m.sqrMagnitude > s.r * s.r) p = s.c + m.normalized * s.r;
                    return true;
                }
                float b = Vector2.Dot(m, d), disc = b * b - c;
                if (b > 0f || disc < 0f) return false;
                t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
                n = (o + d * t - s.c).normalized;
                if (n.sqrMagnitude == 0f) n = -d;
                p = s.c + n * s.r;
                return true;
            }
            Vector2 min = s.Min, max = s.Max;
            Vector2 grow = new Vector2(radius, radius), lo = min - grow, hi = max + grow;
            if (o.x > lo.x && o.x < hi.x && o.y > lo.y && o.y < hi.y)
            {
                p = Clamp(o, min, max);
                return true;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y;
                float loi = i == 0 ? lo.x : lo.y, hii = i == 0 ? hi.x : hi.y;
                if (di == 0f)
                {
                    if (oi < loi || oi > hii) return false;
                    continue;
                }
                float t1 = (loi - oi) / di, t2 = (hii - oi) / di;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Mathf.Min(far, t2);
            }
            if (axis < 0 || near < 0f || near > far) return false;
            t = near;
            n = axis == 0 ? new Vector2(d.x > 0f ? -1f : 1f, 0f) : new Vector2(0f, d.y > 0f ? -1f : 1f);
            p = Clamp(o + d * t - n * radius, min, max);
            return true;
        }

        static Vector2 Clamp(Vector2 v, Vector2 min, Vector2 max)
        {
            return new Vector2(Mathf.Clamp(v.x, min.x, max.x), Mathf.Clamp(v.y, min.y, max.y));
        }

        // ---- the fixed step ----

        /// <summary>Forgets the contacts (a new scene or a reset engine).</summary>
        internal static void Reset()
        {
            contacts.Clear();
        }

        /// <summary>One fixed step: moves the bodies, then sends the trigger and collision messages.</summary>
        internal static void Simulate()
        {
            // Engine.Reset restarts the fixed clock; the old scene's contacts must not send exits.
            if (Time.fixedTime <= lastStep) contacts.Clear();
            lastStep = Time.fixedTime;
            foreach (Rigidbody2D body in Engine.FindAll(typeof(Rigidbody2D)).ToList())
            {
                if (!body.destroyed && body.gameObject.activeInHierarchy) body.Step(Time.fixedDeltaTime);
            }
            UpdateContacts();
        }

        static void UpdateContacts()
        {
            List<ColliderShape> shapes = Shapes(true).OrderBy(s => s.c.x - s.h.x).ToList();
            Dictionary<Collider2D, ColliderShape> live = new Dictionary<Collider2D, ColliderShape>();
            foreach (ColliderShape s in shapes) live[s.col] = s;
            Dictionary<long, Contact> next = new Dictionary<long, Contact>();
            List<KeyValuePair<Contact, int>> events = new List<KeyValuePair<Contact, int>>();

            // Sweep along x, then test the shapes of each candidate pair.
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count && shapes[j].Min.x <= shapes[i].Max.x; j++)
                {
                    ColliderShape a = shapes[i], b = shapes[j];
                    if ((a.body == null && b.body == null) || ReferenceEquals(a.body, b.body)) continue;
                    // Pairs where no side is awake keep their old state (below), as in Box2D.
                    if (!a.Awake && !b.Awake) continue;
                    if (a.col.physicsId > b.col.physicsId)
                    {
                        a = shapes[j];
                        b = shapes[i];
                    }
                    Vector2 normal, point;
                    if (!Touch(a, b, out normal, out point)) continue;
                    long key = Key(a.col, b.col);
                    Contact c = new Contact { a = a.col, b = b.col, bodyA = a.body, bodyB = b.body, normal = normal, point = point };
                    c.trigger = a.col.isTrigger || b.col.isTrigger;
                    next[key] = c;
                    Contact old;
                    bool had = contacts.TryGetValue(key, out old);
                    if (had && old.trigger != c.trigger)
                    {
                        events.Add(new KeyValuePair<Contact, int>(old, Exit));
                        had = false;
                    }
                    events.Add(new KeyValuePair<Contact, int>(c, had ? Stay : Enter));
                    if (!had && !c.trigger)
                    {
                        // A new collision wakes both bodies.
                        if (a.body != null) a.body.sleeping = false;
                        if (b.body != null) b.body.sleeping = false;
                    }
                }
            }

            // Pairs no longer touching, or with a side disabled, inactive or destroyed, exit.
            foreach (KeyValuePair<long, Contact> pair in contacts)
            {
                if (next.ContainsKey(pair.Key)) continue;
                Contact old = pair.Value;
                ColliderShape a, b;
                bool both = live.TryGetValue(old.a, out a) && live.TryGetValue(old.b, out b)
                    && !a.Awake && !b.Awake && old.trigger == (old.a.isTrigger || old.b.isTrigger);
                if (both) next[pair.Key] = old;
                else events.Add(new KeyValuePair<Contact, int>(old, Exit));
            }
            contacts = next;

            foreach (KeyValuePair<Contact, int> e in events)
            {
                Send(e.Key, true, e.Value);
                Send(e.Key, false, e.Value);
            }
        }

        static long Key(Collider2D a, Collider2D b)
        {
            return ((long)a.physicsId << 32) | (uint)b.physicsId;
        }

        // Whether two shapes touch; the normal points from b towards a, the point lies in the overlap.
        static bool Touch(ColliderShape a, ColliderShape b, out Vector2 normal, out Vector2 point)
        {
            if (a.Circle && b.Circle)
            {
                Vector2 d = a.c - b.c;
                float dist = d.magnitude;
                normal = dist > 0f ? d / dist : Vector2.up;
                point = b.c + normal * (b.r - (a.r + b.r - dist) * 0.5f);
                return dist <= a.r + b.r;
            }
            if (a.Circle || b.Circle)
            {
                bool hit = BoxCircle(a.Circle ? b : a, a.Circle ? a : b, out normal, out point);
                if (!a.Circle) normal = -normal;
                return hit;
            }
            Vector2 lo = new Vector2(Mathf.Max(a.Min.x, b.Min.x), Mathf.Max(a.Min.y, b.Min.y));
            Vector2 hi = new Vector2(Mathf.Min(a.Max.x, b.Max.x), Mathf.Min(a.Max.y, b.Max.y));
            point = (lo + hi) * 0.5f;
            normal = Vector2.up;
            if (lo.x > hi.x || lo.y > hi.y) return false;
            // Push a out along the axis of least penetration.
            float left = a.Max.x - b.Min.x, right = b.Max.x - a.Min.x;
            float down = a.Max.y - b.Min.y, up = b.Max.y - a.Min.y;
            float penX = Mathf.Min(left, right), penY = Mathf.Min(down, up);
            if (penX < penY) normal = new Vector2(right <= left ? 1f : -1f, 0f);
            else normal = new Vector2(0f, up <= down ? 1f : -1f);
            return true;
        }

        // Box against circle; the normal points from the box towards the circle.
        static bool BoxCircle(ColliderShape box, ColliderShape circle, out Vector2 normal, out Vector2 point)
        {
            Vector2 min = box.Min, max = box.Max;
            point = Clamp(circle.c, min, max);
            Vector2 d = circle.c - point;
            float dist = d.magnitude;
            if (dist > 0f)
            {
                normal = d / dist;
                return dist <= circle.r;
            }
            // The centre is inside the box: out through the nearest side.
            float left = circle.c.x - min.x, right = max.x - circle.c.x;
            float down = circle.c.y - min.y, up = max.y - circle.c.y;
            float least = Mathf.Min(Mathf.Min(left, right), Mathf.Min(down, up));
            normal = least == up ? Vector2.up : least == down ? Vector2.down : least == right ? Vector2.right : Vector2.left;
            return true;
        }

        // Sends one side its message: to its collider's object and to its body's object if different.
        static void Send(Contact c, bool sideA, int phase)
        {
            Collider2D self = sideA ? c.a : c.b, other = sideA ? c.b : c.a;
            Rigidbody2D body = sideA ? c.bodyA : c.bodyB;
            if (Object.IsNull(self)) return;
            string message = (c.trigger ? "OnTrigger" : "OnCollision") + phaseNames[phase];
            object arg = other;
            if (!c.trigger)
            {
                ContactPoint2D contact = new ContactPoint2D
                {
                    point = c.point, normal = sideA ? c.normal : Vector2.zero - c.normal, collider = other, otherCollider = self
                };
                arg = new Collision2D
                {
                    m_Collider = other,
                    m_Rigidbody = sideA ? c.bodyB : c.bodyA,
                    m_Contacts = phase == Exit ? new ContactPoint2D[0] : new[] { contact }
                };
            }
            SendTo(self.gameObject, message, arg);
            if (!Object.IsNull(body) && body.gameObject != self.gameObject) SendTo(body.gameObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy) return;
            foreach (Component comp in go.components.ToArray())
            {
                if (comp is MonoBehaviour && !comp.destroyed) Engine.Call(comp, message, arg);
            }
        }
    }
}
