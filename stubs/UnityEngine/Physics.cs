// Stand-in for Unity's physics components: Rigidbody (forces change its velocities; each physics step moves it by its
// velocity, with no gravity, rotation or collisions), colliders, Collision, Gizmos.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // Force/Acceleration act over one fixed step; Impulse/VelocityChange at once.
        Vector3 Change(Vector3 v, float inertia, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return v * (Time.fixedDeltaTime / inertia);
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / inertia;
                default: return v;
            }
        }
        // The physics step after FixedUpdate: every active body moves by its velocity.
        internal static void Integrate(float dt)
        {
            foreach (var go in Engine.objects.ToArray())
            {
                var body = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
                if (body != null) body.position += body.velocity * dt;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mass, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            var local = Quaternion.Inverse(rotation) * torque;
            var it = inertiaTensor;
            var w = new Vector3(Change(local, it.x, mode).x, Change(local, it.y, mode).y, Change(local, it.z, mode).z);
            angularVelocity += rotation * w;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { }

    public class Collision
    {
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
    }

    public struct ContactPoint
    {
        public Collider otherCollider { get; set; }
    }

    // Editor drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
