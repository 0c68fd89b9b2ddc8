// Stand-in for the PelvaLix car-physics library: enums, data structs, wheel and ray-tracer interfaces, helper components.
using System;
using UnityEngine;

namespace PelvaLix
{
    public enum WheelIndex
    {
        FrontLeft = 0, FrontRight = 1, RearLeft = 2, RearRight = 3,
        Rear1Left = 4, Rear1Right = 5, Rear2Left = 6, Rear2Right = 7
    }

    public enum GearType { Automatic, SemiAutomatic, Manual }

    public enum GearShiftType { Sequential, HPattern }

    public enum TyreType { Road, Sport, Slick }

    public enum SuspensionType { Independent, SolidAxle }

    [Serializable]
    public struct Vector3_d
    {
        public double x, y, z;

        public Vector3_d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator Vector3(Vector3_d v) { return new Vector3((float)v.x, (float)v.y, (float)v.z); }
        public static implicit operator Vector3_d(Vector3 v) { return new Vector3_d(v.x, v.y, v.z); }
    }

    public struct RayTraceInfo
    {
        public Vector3_d position;
        public Vector3 normal;
        // From the ray's source to the hit point, metres.
        public float distance;
    }

    public interface IWheel
    {
        bool enabled { get; set; }
        bool leftHanded { get; set; }
        Vector3 topPos { get; set; }
        Vector3 lastPosition { get; set; }
        float maxSpringLen { get; set; }
        float springCoef { get; set; }
        float fastBump { get; set; }
        float slowBump { get; set; }
        float fastRebound { get; set; }
        float slowRebound { get; set; }
        float camber { get; set; }
        float toeIn { get; set; }
        float caster { get; set; }
        float radius { get; set; }
        float width { get; }
        float mass { get; set; }
        float frictionMultiplier { get; set; }
        float tyrePressure { get; set; }
        bool GetRayTracePoints(out Vector3_d src, out Vector3_d dest);
        void SetRayTraceResult(bool hit, RayTraceInfo info);
        void GetRotationAndPosition(out Quaternion rotation, out Vector3 position);
    }

    public interface IRayTracer
    {
        bool RayTrace(Vector3_d src, Vector3_d dest, Vector3 lastPosition, float radius, WheelIndex wheel, out RayTraceInfo info);
    }

    // There are no scene colliders here: a flat ground plane at y = 0 stands for the road on the masked layers.
    public class DefaultRayTracer : IRayTracer
    {
        LayerMask m_mask;

        public DefaultRayTracer(LayerMask mask) { m_mask = mask; }

        public bool RayTrace(Vector3_d src, Vector3_d dest, Vector3 lastPosition, float radius, WheelIndex wheel, out RayTraceInfo info)
        {
            info = new RayTraceInfo();
            if (dest.y > 0)
                return false;
            double t = src.y <= 0 ? 0 : src.y / (src.y - dest.y);
            Vector3 s = src, d = dest;
            info.position = s + (d - s) * (float)t;
            info.normal = Vector3.up;
            info.distance = (d - s).magnitude * (float)t;
            return true;
        }
    }

    // Marks a wheel model; Car.SetWheel links it to its car and wheel slot.
    public class WheelAccessor : MonoBehaviour
    {
        public MonoBehaviour car;
        public WheelIndex wheelIndex;
    }

    // A moving base (ferry, truck deck) a car can ride on; its velocity follows its transform.
    public class MovingPlatform : MonoBehaviour
    {
        public float acceleration = 15f;
        Vector3 m_lastPos;
        bool m_hasPos;

        public Vector3 velocity { get; private set; }

        void FixedUpdate()
        {
            Vector3 p = transform.position;
            velocity = m_hasPos && Time.fixedDeltaTime > 0 ? (p - m_lastPos) / Time.fixedDeltaTime : Vector3.zero;
            m_lastPos = p;
            m_hasPos = true;
        }
    }
}

namespace PelvaLix.Internal
{
    [Serializable]
    public struct Inertia
    {
        public float x, y, z;

        public Inertia(Vector3 v) { x = v.x; y = v.y; z = v.z; }

        public static implicit operator Vector3(Inertia i) { return new Vector3(i.x, i.y, i.z); }
    }

    public struct RigidBodyDesc
    {
        public float mass;
        public Vector3 localCenterMass;
        public Inertia inertia;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Matrix4x4 localToWorldMatrix;
    }

    public struct TrailerJoint
    {
        public IntPtr trailer;
        public Vector3 loc1, loc2;
        public float spring, damper, horAngLimit, screwAngLimit, hillAngLimit;
    }
}
