// Stand-in for Unity's 3D physics components (Collider, BoxCollider, SphereCollider, CapsuleCollider, Rigidbody): not Unity's code; only the members the game calls.
using System;

namespace UnityEngine
{
    // A body's mass is 1, so Force acts as Acceleration and Impulse as VelocityChange.
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Collider : Component
    {
        public Collider()
        {
            PhysicsWorld.EnsureHooked();
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public Rigidbody attachedRigidbody => gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null;

        internal virtual Aabb WorldBounds() => Aabb.FromCenter(transform.position, new Vector3(0f, 0f, 0f));

        internal Vector3 Scale()
        {
            Vector3 s = new Vector3(1f, 1f, 1f);
            for (Transform t = transform; t != null; t = t.parent)
            {
                Vector3 l = t.localScale;
                s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
            }
            return s;
        }

        // A box of local centre and size put into world space: the axis-aligned box that holds it whatever the rotation.
        internal Aabb LocalBoxToWorld(Vector3 center, Vector3 size)
        {
            Vector3 s = Scale();
            Quaternion r = transform.rotation;
            Vector3 c = transform.position + Aabb.Rotate(r, new Vector3(center.x * s.x, center.y * s.y, center.z * s.z));
            return Aabb.FromCenter(c, Aabb.Rotated(r, new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) * 0.5f));
        }

        internal float MaxScale()
        {
            Vector3 s = Scale();
            return MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z)));
        }

        public Vector3 ClosestPoint(Vector3 position) => WorldBounds().Closest(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override Aabb WorldBounds() => LocalBoxToWorld(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// The sphere is taken as the cube around it, so queries near that cube's corners hit where
        /// Unity's sphere would not.
        /// </summary>
        internal override Aabb WorldBounds()
        {
            float r = radius * MaxScale();
            return Aabb.FromCenter(LocalBoxToWorld(center, new Vector3(0f, 0f, 0f)).Center, new Vector3(r, r, r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Aabb WorldBounds()
        {
            float d = radius * 2f, h = MathF.Max(height, d);
            Vector3 size = direction == 0 ? new Vector3(h, d, d) : direction == 1 ? new Vector3(d, h, d) : new Vector3(d, d, h);
            return LocalBoxToWorld(center, size);
        }
    }

    public class Rigidbody : Component
    {
        public Rigidbody()
        {
            PhysicsWorld.EnsureHooked();
        }

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
        }

        /// <summary>
        /// The position is set at once; Unity's MovePosition moves the body during the next physics
        /// step instead.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }
}
