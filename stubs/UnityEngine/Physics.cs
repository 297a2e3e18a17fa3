// Stand-in for the Unity engine's 2-D physics, plain: bodies move by gravity, forces and torques
// each fixed step; there is no contact detection: the host reports contacts (Engine.Touch).
using System;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public float gravityScale = 1, mass = 1;
        public Vector2 velocity, centerOfMass;
        public float angularVelocity;
        Vector2 m_Force;
        float m_Torque;

        public void AddForce(Vector2 force) { m_Force += force; }
        public void AddTorque(float torque) { m_Torque += torque; }

        internal void Simulate(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + m_Force / mass) * dt;
                // A hinge holds the body at its pivot: it may turn there, not fall away.
                HingeJoint2D hinge = GetComponent<HingeJoint2D>();
                if (hinge != null && hinge.enabled) velocity = Vector2.zero;
                // Angular speed here grows by torque divided by mass, where Unity divides the
                // torque by the body's rotational inertia.
                angularVelocity += m_Torque / mass * Mathf.Rad2Deg * dt;
                transform.position += (Vector3)(velocity * dt);
                transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
            }
            m_Force = Vector2.zero;
            m_Torque = 0;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one, center;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
    }

    public class Collision2D
    {
        public Collision2D(Collider2D other, Vector2 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }
        public Collider2D collider { get; private set; }
        public Vector2 relativeVelocity { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider.rigidbody2D; } }
    }

    public struct JointAngleLimits2D
    {
        public float min, max;
    }

    public class HingeJoint2D : Behaviour
    {
        /// <summary>
        /// Nothing in this stub reads these limits, whereas Unity keeps the hinge angle between min
        /// and max when limits are switched on.
        /// </summary>
        public JointAngleLimits2D limits;
    }
}
