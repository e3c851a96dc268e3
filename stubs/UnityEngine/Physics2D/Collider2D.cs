// Stand-in for UnityEngine.Collider2D, CircleCollider2D and BoxCollider2D: world-space circle / axis-aligned box shapes
// (transform position and lossyScale; box rotation is ignored) that Physics2D overlaps, raycasts and sends trigger messages for.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        protected Collider2D() => Physics2D.EnsureRegistered();

        public Rigidbody2D attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody2D>() : null;

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 AbsScale { get { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal abstract bool IsCircle { get; }
        internal abstract float WorldRadius { get; }     // circles
        internal abstract Vector2 WorldHalfSize { get; }  // boxes; for circles the half size of their bounds
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool IsCircle => true;
        internal override float WorldRadius { get { var s = AbsScale; return radius * Math.Max(s.x, s.y); } }
        internal override Vector2 WorldHalfSize => new Vector2(WorldRadius, WorldRadius);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool IsCircle => false;
        internal override float WorldRadius => WorldHalfSize.magnitude;
        internal override Vector2 WorldHalfSize { get { var s = AbsScale; return new Vector2(size.x * s.x, size.y * s.y) * 0.5f; } }
    }
}
