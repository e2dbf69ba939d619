// Stand-in for the engine's 2D physics (UnityEngine), handed on to Aether.Physics2D: rigid bodies, box
// colliders and triggers, with contacts collected during a step and sent as messages after it.
using System;
using System.Collections.Generic;
using System.Linq;
using nkast.Aether.Physics2D.Common;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
    /// <summary>The physics world.</summary>
    public static class Physics2D
    {
        private static World s_world;
        private static readonly List<Collider2D> s_colliders = new List<Collider2D>();
        private static readonly List<Action> s_messages = new List<Action>();

        static Physics2D()
        {
            Reset();
        }

        public static Vector2 gravity
        {
            get { return new Vector2(s_world.Gravity.X, s_world.Gravity.Y); }
            set { s_world.Gravity = new AVector2(value.x, value.y); }
        }

        internal static void Reset()
        {
            s_colliders.Clear();
            s_world = new World(new AVector2(0, -9.81f));
            s_world.ContactManager.BeginContact = OnBegin;
            s_world.ContactManager.EndContact = OnEnd;
        }

        /// <summary>
        /// Adds the collider's body: dynamic with a Rigidbody2D; otherwise it follows its Transform, as a
        /// kinematic body, or as a weightless dynamic one for a trigger so that it meets the other colliders.
        /// </summary>
        internal static void Add(Collider2D c)
        {
            Transform t = c.transform;
            bool rigid = c.GetComponent<Rigidbody2D>() != null;
            Body body = s_world.CreateBody(Point(t.position), Angle(t.rotation), rigid || c.isTrigger ? BodyType.Dynamic : BodyType.Kinematic);
            body.IgnoreGravity = !rigid;
            c.m_scale = t.lossyScale;
            Vector2 size = ((BoxCollider2D)c).size;
            float w = size.x * Math.Abs(c.m_scale.x), h = size.y * Math.Abs(c.m_scale.y);
            Fixture f = body.CreateRectangle(w, h, 1 / (w * h), AVector2.Zero);
            f.IsSensor = c.isTrigger;
            f.Tag = c;
            c.m_body = body;
            c.m_rigid = rigid;
            s_colliders.Add(c);
        }

        internal static void Remove(Collider2D c)
        {
            if (c.m_body != null)
            {
                s_colliders.Remove(c);
                s_world.Remove(c.m_body);
                c.m_body = null;
            }
        }

        /// <summary>Moves a Rigidbody2D's body to where its transform was set; the others follow in the step.</summary>
        internal static void Teleport(Transform t)
        {
            Collider2D c = t.GetComponent<Collider2D>();
            if (c != null && c.m_rigid && c.m_body != null)
            {
                c.m_body.SetTransform(Point(t.position), Angle(t.rotation));
            }
        }

        internal static void Simulate(float dt)
        {
            foreach (Collider2D c in s_colliders.ToArray())
            {
                c.Follow(dt);
            }
            s_world.Step(dt);
            foreach (Collider2D c in s_colliders.Where(c => c.m_rigid))
            {
                Transform t = c.transform;
                t.SetPose(new Vector3(c.m_body.Position.X, c.m_body.Position.Y, t.position.z), Quaternion.Euler(0, 0, c.m_body.Rotation * 180 / (float)Math.PI));
            }
            Action[] messages = s_messages.ToArray();
            s_messages.Clear();
            foreach (Action m in messages)
            {
                m();
            }
        }

        private static bool OnBegin(Contact contact)
        {
            var a = (Collider2D)contact.FixtureA.Tag;
            var b = (Collider2D)contact.FixtureB.Tag;
            if (a.isTrigger || b.isTrigger)
            {
                Post(a, "OnTriggerEnter2D", b);
                Post(b, "OnTriggerEnter2D", a);
            }
            else
            {
                AVector2 normal;
                FixedArray2<AVector2> points;
                contact.GetWorldManifold(out normal, out points);
                var point = new Vector2(points[0].X, points[0].Y);
                Post(a, "OnCollisionEnter2D", new Collision2D(b, point));
                Post(b, "OnCollisionEnter2D", new Collision2D(a, point));
            }
            return true;
        }

        private static void OnEnd(Contact contact)
        {
            var a = (Collider2D)contact.FixtureA.Tag;
            var b = (Collider2D)contact.FixtureB.Tag;
            if (a.isTrigger || b.isTrigger)
            {
                Post(a, "OnTriggerExit2D", b);
                Post(b, "OnTriggerExit2D", a);
            }
        }

        /// <summary>Sends the message to the collider's scripts after the step, or now outside one.</summary>
        private static void Post(Collider2D to, string message, object arg)
        {
            Action send = () =>
            {
                foreach (MonoBehaviour m in to.gameObject.m_components.OfType<MonoBehaviour>().ToArray())
                {
                    if (m.isLive)
                    {
                        m.Send(message, arg);
                    }
                }
            };
            if (s_world.IsLocked)
            {
                s_messages.Add(send);
            }
            else
            {
                send();
            }
        }

        internal static AVector2 Point(Vector3 v)
        {
            return new AVector2(v.x, v.y);
        }

        /// <summary>The rotation about z, in radians.</summary>
        internal static float Angle(Quaternion q)
        {
            Vector3 r = q * Vector3.right;
            return (float)Math.Atan2(r.y, r.x);
        }
    }

    /// <summary>A dynamic body on its game object's collider; forces on an inactive one do nothing.</summary>
    public class Rigidbody2D : Component
    {
        private Body body { get { return GetComponent<Collider2D>().m_body; } }

        public void AddForce(Vector2 force)
        {
            body?.ApplyForce(Physics2D.Point(force));
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            body?.ApplyForce(Physics2D.Point(force), Physics2D.Point(position));
        }
    }

    /// <summary>A collider; a trigger when isTrigger is set.</summary>
    public class Collider2D : Component
    {
        public bool isTrigger;
        internal Body m_body;
        internal bool m_rigid;
        internal Vector3 m_scale;

        internal override void SetLive(bool live)
        {
            if (live)
            {
                Physics2D.Add(this);
            }
            else
            {
                Physics2D.Remove(this);
            }
        }

        /// <summary>Before a step: a body without a Rigidbody2D moves to its transform, rebuilt when scaled.</summary>
        internal void Follow(float dt)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            if (scale.x != m_scale.x || scale.y != m_scale.y)
            {
                Physics2D.Remove(this);
                Physics2D.Add(this);
            }
            if (m_rigid)
            {
                return;
            }
            AVector2 target = Physics2D.Point(t.position);
            float angle = Physics2D.Angle(t.rotation);
            AVector2 step = target - m_body.Position;
            if (isTrigger || step.LengthSquared() > 1)
            {
                m_body.SetTransform(target, angle);
                m_body.LinearVelocity = AVector2.Zero;
                m_body.AngularVelocity = 0;
            }
            else
            {
                float turn = angle - m_body.Rotation;
                turn -= (float)(Math.Round(turn / (2 * Math.PI)) * 2 * Math.PI);
                m_body.LinearVelocity = step / dt;
                m_body.AngularVelocity = turn / dt;
            }
        }
    }

    /// <summary>A box collider of size times the transform's scale.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    /// <summary>What a collision message tells of the other side.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D other, Vector2 point)
        {
            collider = other;
            contacts = new[] { new ContactPoint2D { point = point } };
        }

        public Collider2D collider { get; private set; }
        public Transform transform { get { return collider.transform; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public ContactPoint2D[] contacts { get; private set; }
    }

    /// <summary>A point of contact.</summary>
    public struct ContactPoint2D
    {
        public Vector2 point;
    }
}
