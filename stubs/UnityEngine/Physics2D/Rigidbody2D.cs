// Stand-in for UnityEngine.Rigidbody2D: a body that Physics2D moves on each fixed step (velocity, forces, drag, gravity).
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float mass = 1f;
        public float drag;
        public float gravityScale = 1f;

        Vector2 m_Velocity;
        internal Vector2 force;            // accumulated ForceMode2D.Force, cleared each step
        internal Vector2? pendingMove;     // MovePosition target, applied on the next step

        public Rigidbody2D() => Physics2D.EnsureRegistered();

        public Vector2 velocity
        {
            get => m_Velocity;
            set { if (bodyType != RigidbodyType2D.Static) m_Velocity = value; }
        }

        public Vector2 position
        {
            get => transform.position;
            // The setter writes the Transform at once. In Unity, a change to Rigidbody2D.position
            // reaches the Transform only after the next physics step.
            set { var p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }

        public void MovePosition(Vector2 position) => pendingMove = position;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) m_Velocity += force / Mathf.Max(mass, 0.0001f);
            else this.force += force;
        }

        internal void Step(float dt, Vector2 gravity)
        {
            if (pendingMove.HasValue)
            {
                if (bodyType != RigidbodyType2D.Static) position = pendingMove.Value;
                pendingMove = null;
                force = Vector2.zero;
                return;
            }
            if (bodyType == RigidbodyType2D.Static) { m_Velocity = Vector2.zero; force = Vector2.zero; return; }
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                m_Velocity += (gravity * gravityScale + force / Mathf.Max(mass, 0.0001f)) * dt;
                m_Velocity *= 1f / (1f + dt * Mathf.Max(drag, 0f));
            }
            force = Vector2.zero;
            if (m_Velocity.x != 0f || m_Velocity.y != 0f) position += m_Velocity * dt;
        }
    }
}
