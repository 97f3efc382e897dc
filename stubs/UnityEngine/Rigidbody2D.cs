// Stand-in for UnityEngine.Rigidbody2D, Joint2D and HingeJoint2D (and a plain 3D Rigidbody): velocities integrated by the physics step; a hinge holds its connected body at a distance.

namespace UnityEngine
{
    /// <summary>
    /// Bodies move by their velocity each step with no gravity, unlike Unity, where dynamic bodies
    /// fall by Physics2D.gravity times gravityScale. Joints then pull connected bodies back to
    /// their distance.
    /// </summary>
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType;
        [SerializeField] private Vector2 m_Velocity;
        [SerializeField] private float m_AngularVelocity;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag;
        [SerializeField] private float m_AngularDrag;
        [SerializeField] private bool m_Simulated = true;

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    m_Velocity = Vector2.zero;
                    m_AngularVelocity = 0f;
                }
            }
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // Degrees about z, read from and written to the transform.
        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            m_Velocity += mode == ForceMode2D.Force ? force / m_Mass * Time.fixedDeltaTime : force / m_Mass;
        }

        internal bool Moves => !destroyed && m_Simulated && m_BodyType != RigidbodyType2D.Static && gameObject.activeInHierarchy;

        internal void Integrate(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                m_Velocity *= 1f / (1f + dt * m_Drag);
                m_AngularVelocity *= 1f / (1f + dt * m_AngularDrag);
            }
            if (m_Velocity != Vector2.zero) position += m_Velocity * dt;
            if (m_AngularVelocity != 0f) transform.rotation = Quaternion.AngleAxis(m_AngularVelocity * dt, Vector3.forward) * transform.rotation;
        }
    }

    public sealed class Rigidbody : Component { }

    public class Joint2D : Behaviour
    {
        [SerializeField] private Rigidbody2D m_ConnectedRigidBody;
        [SerializeField] private float m_Distance;
        [SerializeField] private Vector2 m_Arm;

        // Setting it measures the distance to hold.
        public Rigidbody2D connectedBody
        {
            get => m_ConnectedRigidBody;
            set
            {
                m_ConnectedRigidBody = value;
                if (value == null) return;
                m_Arm = value.position - (Vector2)transform.position;
                m_Distance = m_Arm.magnitude;
            }
        }

        internal void Apply()
        {
            Rigidbody2D body = m_ConnectedRigidBody;
            if (destroyed || !enabled || !gameObject.activeInHierarchy || body == null || !body.Moves) return;
            Vector2 anchor = transform.position;
            Vector2 d = body.position - anchor;
            float length = d.magnitude;
            if (length < 1e-6f) return;
            Vector2 n = d / length;
            body.position = anchor + n * m_Distance;
            body.velocity -= n * Vector2.Dot(body.velocity, n);
            // The body is held at a point of its own, so it turns as it swings round the anchor.
            body.transform.rotation = Quaternion.Euler(0f, 0f, Vector2.SignedAngle(m_Arm, n)) * body.transform.rotation;
            m_Arm = n;
        }
    }

    /// <summary>
    /// The hinge only keeps the connected body at its distance from this object's position. This
    /// object's own body is never moved, and anchors, limits and a motor are absent, unlike
    /// Unity's.
    /// </summary>
    public sealed class HingeJoint2D : Joint2D { }
}
