// Stand-in for the Unity engine's 2D physics (UnityEngine: Physics2D, Rigidbody2D, Collider2D,
// BoxCollider2D, CircleCollider2D, Collision2D). Not the real engine: plain axis-aligned boxes,
// gravity, push-out along the axis of least penetration, and contact/trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>How a body moves: by forces (Dynamic), by its velocity only (Kinematic), or not at all (Static).</summary>
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static,
    }

    /// <summary>Axes a body may not move (or turn) along.</summary>
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
    }

    /// <summary>
    /// A physics body. Its position is its transform's world position; dynamic bodies fall under
    /// gravity and are pushed out of overlaps.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        private RigidbodyType2D bodyTypeValue = RigidbodyType2D.Dynamic;

        /// <summary>World position of the body (the transform's x and y; z is kept).</summary>
        public Vector2 position
        {
            get { return transform.position; }
            internal set
            {
                Vector3 current = transform.position;
                transform.position = new Vector3(value.x, value.y, current.z);
            }
        }

        public Vector2 velocity { get; set; }

        public float gravityScale { get; set; } = 1f;

        /// <summary>The body type; a body made Static stops (its velocity becomes zero).</summary>
        public RigidbodyType2D bodyType
        {
            get { return bodyTypeValue; }
            set
            {
                bodyTypeValue = value;
                if (value == RigidbodyType2D.Static)
                {
                    velocity = Vector2.zero;
                }
            }
        }

        public RigidbodyConstraints2D constraints { get; set; }

        internal bool IsDynamic
        {
            get { return bodyTypeValue == RigidbodyType2D.Dynamic; }
        }

        /// <summary>True when the body is dynamic and may move along the axis (0 = x, 1 = y).</summary>
        internal bool IsFreeOn(int axis)
        {
            var flag = axis == 0 ? RigidbodyConstraints2D.FreezePositionX : RigidbodyConstraints2D.FreezePositionY;
            return IsDynamic && (constraints & flag) == 0;
        }

        internal override void CopyEngineState(Component original)
        {
            var source = (Rigidbody2D)original;
            bodyTypeValue = source.bodyTypeValue;
            gravityScale = source.gravityScale;
            constraints = source.constraints;
        }
    }

    /// <summary>A collision shape. Without a Rigidbody2D on its object or a parent it is static.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent, or null.</summary>
        internal Rigidbody2D AttachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (!(body is null))
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The world axis-aligned box of the shape (rotation ignored).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.LossyScale;
                Vector3 position = transform.position;
                Vector2 size = LocalSize(scale);
                return new Bounds(position, new Vector3(size.x, size.y, 0f));
            }
        }

        /// <summary>The world size of the shape for the given world scale.</summary>
        internal virtual Vector2 LocalSize(Vector3 scale)
        {
            return Vector2.zero;
        }

        internal override void OnEngineDisable()
        {
            Physics2D.ForgetContacts(this);
        }

        internal override void CopyEngineState(Component original)
        {
            base.CopyEngineState(original);
            var source = (Collider2D)original;
            isTrigger = source.isTrigger;
        }
    }

    /// <summary>A box collider of the given size.</summary>
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; }

        internal override Vector2 LocalSize(Vector3 scale)
        {
            return new Vector2(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y));
        }

        internal override void CopyEngineState(Component original)
        {
            base.CopyEngineState(original);
            size = ((BoxCollider2D)original).size;
        }
    }

    /// <summary>A circle collider; the physics treats it as a box of side 2 × radius × scale.</summary>
    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; }

        internal override Vector2 LocalSize(Vector3 scale)
        {
            float side = 2f * radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return new Vector2(side, side);
        }

        internal override void CopyEngineState(Component original)
        {
            base.CopyEngineState(original);
            radius = ((CircleCollider2D)original).radius;
        }
    }

    /// <summary>What OnCollisionEnter2D receives: the other side of the contact.</summary>
    public sealed class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        /// <summary>The other side's collider.</summary>
        public Collider2D collider { get; }
    }

    /// <summary>
    /// The physics world, stepped by the host loop after FixedUpdate: gravity, push-out of
    /// overlaps, and the contact and trigger messages.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>Boxes closer than this count as touching.</summary>
        private const float ContactTolerance = 0.01f;
        private const float PenetrationSlop = 1e-6f;
        private const int ResolutionIterations = 4;
        /// <summary>One fixed friction coefficient for every surface.</summary>
        private const float Friction = 0.4f;

        private static HashSet<(int, int)> contacts = new HashSet<(int, int)>();
        private static HashSet<(int, int)> triggerContacts = new HashSet<(int, int)>();

        public static Vector2 gravity { get; } = new Vector2(0f, -9.81f);

        /// <summary>A collider with its body and its world box, as one step sees them.</summary>
        private struct Shape
        {
            public Collider2D Collider;
            public Rigidbody2D Body;
            public float MinX;
            public float MinY;
            public float MaxX;
            public float MaxY;

            public bool IsDynamic
            {
                get { return !(Body is null) && Body.IsDynamic; }
            }
        }

        /// <summary>One physics step of dt seconds.</summary>
        internal static void Step(float dt)
        {
            Integrate(dt);

            for (int i = 0; i < ResolutionIterations; i++)
            {
                Resolve();
            }

            DetectContacts();
        }

        private static bool TakesPart(Component c)
        {
            return !c.IsDestroyed && LifeCycle.IsLive(c.gameObject);
        }

        private static void Integrate(float dt)
        {
            Vector2 g = gravity;
            foreach (Rigidbody2D body in LifeCycle.Bodies.ToArray())
            {
                if (!TakesPart(body))
                {
                    continue;
                }
                switch (body.bodyType)
                {
                    case RigidbodyType2D.Dynamic:
                        {
                            bool freeX = (body.constraints & RigidbodyConstraints2D.FreezePositionX) == 0;
                            bool freeY = (body.constraints & RigidbodyConstraints2D.FreezePositionY) == 0;
                            Vector2 v = body.velocity;
                            v = new Vector2(freeX ? v.x + g.x * body.gravityScale * dt : 0f,
                                            freeY ? v.y + g.y * body.gravityScale * dt : 0f);
                            body.velocity = v;
                            if (v.x != 0f || v.y != 0f)
                            {
                                body.position = body.position + v * dt;
                            }
                            break;
                        }
                    case RigidbodyType2D.Kinematic:
                        if (body.velocity.x != 0f || body.velocity.y != 0f)
                        {
                            body.position = body.position + body.velocity * dt;
                        }
                        break;
                }
            }
        }

        /// <summary>The boxes of the colliders taking part; triggers only when asked for.</summary>
        private static List<Shape> GatherShapes(bool includeTriggers)
        {
            var shapes = new List<Shape>();
            foreach (Collider2D collider in LifeCycle.Colliders)
            {
                if (!collider.enabled || !TakesPart(collider))
                {
                    continue;
                }
                if (collider.isTrigger && !includeTriggers)
                {
                    continue;
                }
                shapes.Add(MakeShape(collider));
            }
            return shapes;
        }

        private static Shape MakeShape(Collider2D collider)
        {
            Bounds b = collider.bounds;
            Vector3 min = b.min;
            Vector3 max = b.max;
            return new Shape
            {
                Collider = collider,
                Body = collider.AttachedRigidbody,
                MinX = min.x,
                MinY = min.y,
                MaxX = max.x,
                MaxY = max.y,
            };
        }

        private static bool SameBody(Shape a, Shape b)
        {
            return !(a.Body is null) && ReferenceEquals(a.Body, b.Body);
        }

        /// <summary>One pass of push-out over every overlapping pair with a dynamic side.</summary>
        private static void Resolve()
        {
            List<Shape> shapes = GatherShapes(false);
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i];
                    Shape b = shapes[j];
                    if (SameBody(a, b) || (!a.IsDynamic && !b.IsDynamic))
                    {
                        continue;
                    }
                    float overlapX = Math.Min(a.MaxX, b.MaxX) - Math.Max(a.MinX, b.MinX);
                    float overlapY = Math.Min(a.MaxY, b.MaxY) - Math.Max(a.MinY, b.MinY);
                    if (overlapX <= PenetrationSlop || overlapY <= PenetrationSlop)
                    {
                        continue;
                    }
                    int axis = overlapX < overlapY ? 0 : 1;
                    float depth = axis == 0 ? overlapX : overlapY;
                    foreach (Rigidbody2D moved in Separate(a, b, axis, depth))
                    {
                        // The boxes of the moved body's colliders are read again for the next pairs.
                        for (int k = 0; k < shapes.Count; k++)
                        {
                            if (ReferenceEquals(shapes[k].Body, moved))
                            {
                                shapes[k] = MakeShape(shapes[k].Collider);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Pushes the free dynamic side(s) of an overlapping pair apart; returns the bodies moved.</summary>
        private static List<Rigidbody2D> Separate(Shape a, Shape b, int axis, float depth)
        {
            var moved = new List<Rigidbody2D>(2);
            bool aFree = !(a.Body is null) && a.Body.IsFreeOn(axis);
            bool bFree = !(b.Body is null) && b.Body.IsFreeOn(axis);
            if (!aFree && !bFree)
            {
                return moved;
            }

            float aCenter = axis == 0 ? (a.MinX + a.MaxX) * 0.5f : (a.MinY + a.MaxY) * 0.5f;
            float bCenter = axis == 0 ? (b.MinX + b.MaxX) * 0.5f : (b.MinY + b.MaxY) * 0.5f;
            // The direction that takes a away from b.
            float aDirection = aCenter < bCenter ? -1f : 1f;
            if (aCenter == bCenter)
            {
                aDirection = a.Collider.InstanceId < b.Collider.InstanceId ? -1f : 1f;
            }

            if (aFree && bFree)
            {
                if (axis == 1)
                {
                    // The upper one moves.
                    Rigidbody2D upper = aDirection > 0f ? a.Body : b.Body;
                    Push(upper, axis, depth);
                    moved.Add(upper);
                }
                else
                {
                    Push(a.Body, axis, aDirection * depth * 0.5f);
                    Push(b.Body, axis, -aDirection * depth * 0.5f);
                    moved.Add(a.Body);
                    moved.Add(b.Body);
                }
            }
            else if (aFree)
            {
                Push(a.Body, axis, aDirection * depth);
                moved.Add(a.Body);
            }
            else
            {
                Push(b.Body, axis, -aDirection * depth);
                moved.Add(b.Body);
            }
            return moved;
        }

        /// <summary>Moves the body along the axis and stops its motion back into the other side; a body pushed up slides with friction.</summary>
        private static void Push(Rigidbody2D body, int axis, float amount)
        {
            Vector2 p = body.position;
            Vector2 v = body.velocity;
            if (axis == 0)
            {
                body.position = new Vector2(p.x + amount, p.y);
                if (v.x * amount < 0f)
                {
                    body.velocity = new Vector2(0f, v.y);
                }
            }
            else
            {
                body.position = new Vector2(p.x, p.y + amount);
                if (v.y * amount < 0f)
                {
                    body.velocity = new Vector2(v.x, 0f);
                }
                if (amount > 0f)
                {
                    // Resting on a surface: its friction slows the sliding.
                    float slowing = Friction * -gravity.y * body.gravityScale * Time.deltaTime;
                    v = body.velocity;
                    body.velocity = new Vector2(Math.Sign(v.x) * Math.Max(0f, Math.Abs(v.x) - slowing), v.y);
                }
            }
        }

        private static (int, int) Key(Collider2D a, Collider2D b)
        {
            return a.InstanceId < b.InstanceId ? (a.InstanceId, b.InstanceId) : (b.InstanceId, a.InstanceId);
        }

        /// <summary>
        /// Finds the pairs now in contact, sends OnCollisionEnter2D / OnTriggerEnter2D for the pairs
        /// whose contact began in this step, and keeps the set for the next step.
        /// </summary>
        private static void DetectContacts()
        {
            List<Shape> shapes = GatherShapes(true);
            var nowInContact = new HashSet<(int, int)>();
            var nowInTrigger = new HashSet<(int, int)>();
            var collisionEvents = new List<(Collider2D, Collider2D)>();
            var triggerEvents = new List<(Collider2D, Collider2D)>();

            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i];
                    Shape b = shapes[j];
                    if (SameBody(a, b))
                    {
                        continue;
                    }
                    float overlapX = Math.Min(a.MaxX, b.MaxX) - Math.Max(a.MinX, b.MinX);
                    float overlapY = Math.Min(a.MaxY, b.MaxY) - Math.Max(a.MinY, b.MinY);
                    var key = Key(a.Collider, b.Collider);

                    if (a.Collider.isTrigger || b.Collider.isTrigger)
                    {
                        if (a.Body is null && b.Body is null)
                        {
                            continue;
                        }
                        if (overlapX > 0f && overlapY > 0f)
                        {
                            nowInTrigger.Add(key);
                            if (!triggerContacts.Contains(key))
                            {
                                triggerEvents.Add((a.Collider, b.Collider));
                            }
                        }
                        continue;
                    }

                    if (!a.IsDynamic && !b.IsDynamic)
                    {
                        continue;
                    }
                    if (overlapX >= -ContactTolerance && overlapY >= -ContactTolerance)
                    {
                        nowInContact.Add(key);
                        if (!contacts.Contains(key))
                        {
                            collisionEvents.Add((a.Collider, b.Collider));
                        }
                    }
                }
            }

            contacts = nowInContact;
            triggerContacts = nowInTrigger;

            foreach (var (a, b) in collisionEvents)
            {
                SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D(b));
                SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D(a));
            }
            foreach (var (a, b) in triggerEvents)
            {
                SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                SendToObject(b.gameObject, "OnTriggerEnter2D", a);
            }
        }

        /// <summary>Sends the message to every script on the object (disabled ones too, as in Unity).</summary>
        private static void SendToObject(GameObject go, string message, object argument)
        {
            if (go.IsDestroyed)
            {
                return;
            }
            foreach (Component c in go.Components.ToArray())
            {
                if (c is MonoBehaviour script && !script.IsDestroyed && script.Awoken)
                {
                    Messages.Send(script, message, argument);
                }
            }
        }

        /// <summary>Drops every contact of a collider that left the simulation, so a new touch fires again.</summary>
        internal static void ForgetContacts(Collider2D collider)
        {
            int id = collider.InstanceId;
            contacts.RemoveWhere(k => k.Item1 == id || k.Item2 == id);
            triggerContacts.RemoveWhere(k => k.Item1 == id || k.Item2 == id);
        }

        internal static void ResetState()
        {
            contacts = new HashSet<(int, int)>();
            triggerContacts = new HashSet<(int, int)>();
        }
    }
}
