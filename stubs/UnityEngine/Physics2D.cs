// Stand-in for Unity's 2D physics (Physics2D, Collider2D and its shapes, Rigidbody2D, the hit and
// contact types). Plain geometry, no forces (no gravity, bounce, friction or turning response):
// - shapes: circles, and boxes and polygons as polygons in world space (a box turns and scales with its
//   transform); overlaps take a polygon as convex (separating axes), casts take it edge by edge;
// - Raycast and CircleCast hit the nearest edge with that edge's normal (a circle cast rounds the corners);
//   a cast that starts inside a collider hits it at distance 0 with the normal against the direction;
// - each fixed step, bodies move by their velocity (or MovePosition/MoveRotation); then each awake
//   non-kinematic body is pushed out of the solid colliders it overlaps (static ones and other bodies')
//   along the contact normal, two such bodies sharing the push, and loses its velocity into the surface,
//   so a body pressed on a floor rests on it; then overlaps, shapes within Skin counting as touching,
//   send the enter/stay/exit trigger and collision messages with one contact and its normal.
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
            Vector2 e = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            return s.SetPolygon(transform, new[] { center - e, center + new Vector2(e.x, -e.y), center + e, center + new Vector2(-e.x, e.y) });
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
            s.p = null;
            return true;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override bool GetShape(ref ColliderShape s)
        {
            return points != null && points.Length >= 3 && s.SetPolygon(transform, points);
        }
    }

    // A collider's world shape: a circle (r >= 0) or a polygon (r = -1, corners p counter-clockwise);
    // c and h are the centre and half size of its bounds.
    internal struct ColliderShape
    {
        internal Collider2D col;
        internal Rigidbody2D body;
        internal Vector2 c, h;
        internal float r;
        internal Vector2[] p;

        internal bool Circle { get { return r >= 0; } }
        internal Vector2 Min { get { return c - h; } }
        internal Vector2 Max { get { return c + h; } }
        internal bool Awake { get { return body != null && !body.sleeping; } }
        internal bool Movable { get { return Awake && !body.isKinematic && !col.isTrigger; } }

        internal bool SetPolygon(Transform t, Vector2[] local)
        {
            p = new Vector2[local.Length];
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
            float area = 0f;
            for (int i = 0; i < p.Length; i++)
            {
                p[i] = t.TransformPoint(local[i]);
                min = new Vector2(Mathf.Min(min.x, p[i].x), Mathf.Min(min.y, p[i].y));
                max = new Vector2(Mathf.Max(max.x, p[i].x), Mathf.Max(max.y, p[i].y));
            }
            for (int i = 0; i < p.Length; i++) area += p[i].x * Next(i).y - Next(i).x * p[i].y;
            if (area < 0f) System.Array.Reverse(p);
            c = (min + max) * 0.5f;
            h = (max - min) * 0.5f;
            r = -1;
            return area != 0f;
        }

        internal Vector2 Next(int i) { return p[(i + 1) % p.Length]; }

        /// <summary>The outward normal of the edge from corner i to the next.</summary>
        internal Vector2 EdgeNormal(int i)
        {
            Vector2 e = Next(i) - p[i];
            return new Vector2(e.y, -e.x).normalized;
        }

        /// <summary>The signed distance from a point (negative inside) and the nearest point of the shape.</summary>
        internal float Gap(Vector2 o, out Vector2 near)
        {
            near = o;
            if (Circle)
            {
                float dist = (o - c).magnitude;
                if (dist > 0f) near = c + (o - c) / dist * r;
                return dist - r;
            }
            float inside = float.NegativeInfinity, gap = float.PositiveInfinity;
            for (int i = 0; i < p.Length; i++) inside = Mathf.Max(inside, Vector2.Dot(o - p[i], EdgeNormal(i)));
            if (inside < 0f) return inside;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 e = Next(i) - p[i];
                Vector2 q = p[i] + e * Mathf.Clamp01(Vector2.Dot(o - p[i], e) / e.sqrMagnitude);
                if ((o - q).magnitude < gap)
                {
                    gap = (o - q).magnitude;
                    near = q;
                }
            }
            return gap;
        }

        /// <summary>The interval of the shape along a unit axis.</summary>
        internal void Project(Vector2 axis, out float lo, out float hi)
        {
            if (Circle)
            {
                lo = Vector2.Dot(c, axis) - r;
                hi = lo + 2f * r;
                return;
            }
            lo = float.PositiveInfinity;
            hi = float.NegativeInfinity;
            foreach (Vector2 q in p)
            {
                lo = Mathf.Min(lo, Vector2.Dot(q, axis));
                hi = Mathf.Max(hi, Vector2.Dot(q, axis));
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;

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
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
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
        // Shapes this close count as touching (Box2D keeps resting bodies within a small slop).
        const float Skin = 0.01f;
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

        /// <summary>The nearest collider met by a circle moved along the direction (shapes grown by the radius, round at the corners).</summary>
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
            foreach (ColliderShape s in Shapes(false, DefaultMask))
            {
                Vector2 near;
                if (s.Gap(point, out near) <= 0f) found.Add(s.col);
            }
            return found.ToArray();
        }

        // The enabled colliders on active objects in the scene and the mask, with their world shapes.
        static List<ColliderShape> Shapes(bool withBodies, int layerMask = ~0)
        {
            List<ColliderShape> list = new List<ColliderShape>();
            foreach (Collider2D col in Engine.FindAll(typeof(Collider2D)))
            {
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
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
            foreach (ColliderShape s in Shapes(false, layerMask))
            {
                float t;
                Vector2 n, p;
                if (!CastShape(s, origin, radius, d, out t, out n, out p) || t > distance || t >= bestT) continue;
                bestT = t;
                best = new RaycastHit2D { collider = s.col, point = p, normal = n, distance = t };
            }
            return best;
        }

        // Sweeps a circle of the radius (0 for a ray) from o along the unit direction d against one shape:
        // the shape grown by the radius is the polygon's edges pushed out along their normals and a circle
        // around each corner.
        static bool CastShape(ColliderShape s, Vector2 o, float radius, Vector2 d, out float t, out Vector2 n, out Vector2 p)
        {
            t = 0f;
            n = -d;
            Vector2 near;
            float gap = s.Gap(o, out near);
            if (gap < radius)
            {
                // Starts overlapping: distance 0, normal against the direction.
                p = gap < 0f ? o : near;
                return true;
            }
            p = o;
            t = float.PositiveInfinity;
            if (s.Circle)
            {
                if (SweepCircle(s.c, s.r + radius, o, d, ref t)) n = (o + d * t - s.c).normalized;
                p = s.c + n * s.r;
                return !float.IsInfinity(t);
            }
            for (int i = 0; i < s.p.Length; i++)
            {
                Vector2 a = s.p[i], e = s.Next(i) - a, en = s.EdgeNormal(i);
                float along = Vector2.Dot(d, en);
                if (along >= 0f) continue;
                float ti = (radius - Vector2.Dot(o - a, en)) / along;
                Vector2 q = o + d * ti - en * radius;
                float u = Vector2.Dot(q - a, e) / e.sqrMagnitude;
                if (ti < 0f || ti >= t || u < 0f || u > 1f) continue;
                t = ti;
                n = en;
                p = q;
            }
            for (int i = 0; radius > 0f && i < s.p.Length; i++)
            {
                if (!SweepCircle(s.p[i], radius, o, d, ref t)) continue;
                n = (o + d * t - s.p[i]).normalized;
                p = s.p[i];
            }
            return !float.IsInfinity(t);
        }

        // A point moving from o along d meets the circle (centre, reach) before t: t becomes that distance.
        static bool SweepCircle(Vector2 centre, float reach, Vector2 o, Vector2 d, ref float t)
        {
            Vector2 m = o - centre;
            float b = Vector2.Dot(m, d), disc = b * b - (m.sqrMagnitude - reach * reach);
            if (b > 0f || disc < 0f) return false;
            float ti = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            if (ti >= t) return false;
            t = ti;
            return true;
        }

        // ---- the fixed step ----

        /// <summary>Forgets the contacts (a new scene or a reset engine).</summary>
        internal static void Reset()
        {
            contacts.Clear();
        }

        /// <summary>One fixed step: moves the bodies, pushes them out of solid colliders, then sends the trigger and collision messages.</summary>
        internal static void Simulate()
        {
            // Engine.Reset restarts the fixed clock; the old scene's contacts must not send exits.
            if (Time.fixedTime <= lastStep) contacts.Clear();
            lastStep = Time.fixedTime;
            foreach (Rigidbody2D body in Engine.FindAll(typeof(Rigidbody2D)).ToList())
            {
                if (!body.destroyed && body.gameObject.activeInHierarchy) body.Step(Time.fixedDeltaTime);
            }
            List<ColliderShape> shapes = Shapes(true);
            PushOut(shapes);
            UpdateContacts(shapes);
        }

        // The part of the solver the game relies on: an awake non-kinematic body leaves the solid colliders
        // it overlaps along the contact normal (half each when the other is such a body too) and loses its
        // velocity into them.
        static void PushOut(List<ColliderShape> shapes)
        {
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = 0; j < shapes.Count && shapes[i].Movable; j++)
                {
                    ColliderShape a = shapes[i], b = shapes[j];
                    Vector2 normal, point;
                    float depth;
                    if (b.col.isTrigger || ReferenceEquals(a.body, b.body) || !Bounds(a, b, 0f)) continue;
                    if (!Touch(a, b, out normal, out point, out depth) || depth <= 0f) continue;
                    if (b.Movable) depth *= 0.5f;
                    Push(shapes, a.body, normal * depth);
                    if (b.Movable) Push(shapes, b.body, normal * -depth);
                }
            }
        }

        static void Push(List<ColliderShape> shapes, Rigidbody2D body, Vector2 move)
        {
            body.transform.position += (Vector3)move;
            Vector2 n = move.normalized;
            float into = Vector2.Dot(body.velocity, n);
            if (into < 0f) body.velocity -= n * into;
            for (int k = 0; k < shapes.Count; k++)
            {
                ColliderShape s = shapes[k];
                if (ReferenceEquals(s.body, body) && s.col.GetShape(ref s)) shapes[k] = s;
            }
        }

        static bool Bounds(ColliderShape a, ColliderShape b, float skin)
        {
            return a.Min.x <= b.Max.x + skin && b.Min.x <= a.Max.x + skin && a.Min.y <= b.Max.y + skin && b.Min.y <= a.Max.y + skin;
        }

        static void UpdateContacts(List<ColliderShape> all)
        {
            List<ColliderShape> shapes = all.OrderBy(s => s.c.x - s.h.x).ToList();
            Dictionary<Collider2D, ColliderShape> live = new Dictionary<Collider2D, ColliderShape>();
            foreach (ColliderShape s in shapes) live[s.col] = s;
            Dictionary<long, Contact> next = new Dictionary<long, Contact>();
            List<KeyValuePair<Contact, int>> events = new List<KeyValuePair<Contact, int>>();

            // Sweep along x, then test the shapes of each candidate pair.
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count && shapes[j].Min.x <= shapes[i].Max.x + Skin; j++)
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
                    float depth;
                    if (!Bounds(a, b, Skin) || !Touch(a, b, out normal, out point, out depth)) continue;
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

            // Pairs no longer touching exit; a pair with a side disabled, inactive or destroyed is dropped
            // without a message, as Unity 4 does.
            foreach (KeyValuePair<long, Contact> pair in contacts)
            {
                if (next.ContainsKey(pair.Key)) continue;
                Contact old = pair.Value;
                ColliderShape a, b;
                bool both = live.TryGetValue(old.a, out a) && live.TryGetValue(old.b, out b)
                    && !a.Awake && !b.Awake && old.trigger == (old.a.isTrigger || old.b.isTrigger);
                if (both) next[pair.Key] = old;
                else if (live.ContainsKey(old.a) && live.ContainsKey(old.b)) events.Add(new KeyValuePair<Contact, int>(old, Exit));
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

        // Whether two shapes touch (overlap, or lie within Skin); the normal points from b towards a, depth
        // is how far a must move along it to leave b, the point lies in the overlap of their bounds.
        static bool Touch(ColliderShape a, ColliderShape b, out Vector2 normal, out Vector2 point, out float depth)
        {
            point = new Vector2(Mathf.Max(a.Min.x, b.Min.x) + Mathf.Min(a.Max.x, b.Max.x), Mathf.Max(a.Min.y, b.Min.y) + Mathf.Min(a.Max.y, b.Max.y)) * 0.5f;
            normal = Vector2.up;
            depth = float.PositiveInfinity;
            if (a.Circle && b.Circle)
            {
                Vector2 d = a.c - b.c;
                float dist = d.magnitude;
                if (dist > 0f) normal = d / dist;
                depth = a.r + b.r - dist;
                return depth >= -Skin;
            }
            // Separating axes: each polygon's edge normals, and the axis from a polygon's nearest corner to a circle.
            List<Vector2> axes = new List<Vector2>();
            foreach (ColliderShape s in new[] { a, b })
            {
                for (int i = 0; !s.Circle && i < s.p.Length; i++) axes.Add(s.EdgeNormal(i));
            }
            if (a.Circle || b.Circle)
            {
                ColliderShape circle = a.Circle ? a : b, poly = a.Circle ? b : a;
                Vector2 corner = poly.p.OrderBy(q => (q - circle.c).sqrMagnitude).First();
                if (corner != circle.c) axes.Add((circle.c - corner).normalized);
            }
            foreach (Vector2 axis in axes)
            {
                float loA, hiA, loB, hiB;
                a.Project(axis, out loA, out hiA);
                b.Project(axis, out loB, out hiB);
                if (hiB - loA < depth)
                {
                    depth = hiB - loA;
                    normal = axis;
                }
                if (hiA - loB < depth)
                {
                    depth = hiA - loB;
                    normal = -axis;
                }
            }
            return depth >= -Skin;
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
                    point = c.point, normal = sideA ? c.normal : Vector2.zero - c.normal, collider = other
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
