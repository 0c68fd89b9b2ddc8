// Stand-in for the PelvaLix car-physics library: the native car as a managed object with a simple longitudinal simulation.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PelvaLix.Internal
{
    // Straight-line model only: engine torque curve, clutch, gearbox, brakes, rolling and aero drag, tyre grip limit.
    // Wheels roll without slip; there is no lateral tyre force and no suspension dynamics.
    public class CarNativeProxy
    {
        const float G = 9.81f, AirDensity = 1.225f, RollingCoef = 0.015f, RpmPerRadS = 60f / (2f * Mathf.PI);

        static readonly Dictionary<IntPtr, CarNativeProxy> s_table = new Dictionary<IntPtr, CarNativeProxy>();
        static int s_lastId;

        class Wheel : IWheel
        {
            internal CarNativeProxy car;
            internal int axle = -1;
            internal bool contact;
            internal float springLen, spin;
            internal Quaternion rot = Quaternion.identity;
            internal Vector3 pos;
            bool m_enabled;

            public bool enabled { get { return m_enabled; } set { m_enabled = value; contact &= value; } }
            public bool leftHanded { get; set; }
            public Vector3 topPos { get; set; }
            public Vector3 lastPosition { get; set; }
            public float maxSpringLen { get; set; }
            public float springCoef { get; set; }
            public float fastBump { get; set; }
            public float slowBump { get; set; }
            public float fastRebound { get; set; }
            public float slowRebound { get; set; }
            public float camber { get; set; }
            public float toeIn { get; set; }
            public float caster { get; set; }
            public float radius { get; set; }
            public float width { get; internal set; } = 0.205f;
            public float mass { get; set; }
            public float frictionMultiplier { get; set; } = 1f;
            public float tyrePressure { get; set; }

            public bool GetRayTracePoints(out Vector3_d src, out Vector3_d dest)
            {
                Matrix4x4 m = car.m_body.localToWorldMatrix;
                Vector3 s = m.MultiplyPoint3x4(topPos);
                Vector3 up = ((Vector3)m.GetColumn(1)).normalized;
                src = s;
                dest = s - up * (maxSpringLen + radius);
                return m_enabled;
            }

            public void SetRayTraceResult(bool hit, RayTraceInfo info)
            {
                contact = hit;
                springLen = hit ? Mathf.Clamp(info.distance - radius, 0f, maxSpringLen) : maxSpringLen;
            }

            public void GetRotationAndPosition(out Quaternion rotation, out Vector3 position)
            {
                rotation = rot;
                position = pos;
            }
        }

        IntPtr m_ptr;
        readonly Wheel[] m_wheels = new Wheel[8];
        internal RigidBodyDesc m_body;
        Vector3 m_forceDt, m_torqueDt;
        float m_speed;
        int m_gear;
        float m_shiftTimer;
        float[] m_ratios = new float[1];
        float[] m_curveRpm = new float[0], m_curveTorque = new float[0];
        float[] m_clutchIn = new float[0], m_clutchOut = new float[0];
        float m_turboMax, m_turboCur, m_blowOff;
        readonly TyreType[] m_tyreType = new TyreType[4];
        readonly float[] m_tyreWidth = new float[4], m_tyreProfile = new float[4];
        Plane m_alignPlane;
        bool m_useAlignPlane;
        TrailerJoint m_trailer;

        public static CarNativeProxy Create()
        {
            var car = new CarNativeProxy();
            car.m_ptr = new IntPtr(++s_lastId);
            for (int i = 0; i < car.m_wheels.Length; i++)
                car.m_wheels[i] = new Wheel { car = car };
            s_table[car.m_ptr] = car;
            return car;
        }

        public static void Destroy(CarNativeProxy car)
        {
            if (car == null)
                return;
            NativeAPI.CX_RemoveCar(car.m_ptr);
            s_table.Remove(car.m_ptr);
        }

        internal static CarNativeProxy FromPtr(IntPtr ptr)
        {
            CarNativeProxy car;
            return s_table.TryGetValue(ptr, out car) ? car : null;
        }

        public IntPtr GetNativePtr() { return m_ptr; }

        public IWheel GetWheel(int i) { return m_wheels[i]; }

        public void SetFront(int left, int right) { SetAxle(0, left, right); }
        public void SetRear(int left, int right) { SetAxle(1, left, right); }
        public void SetRear1(int left, int right) { SetAxle(2, left, right); }
        public void SetRear2(int left, int right) { SetAxle(3, left, right); }

        void SetAxle(int axle, int left, int right)
        {
            m_wheels[left].axle = axle;
            m_wheels[right].axle = axle;
        }

        internal bool IsWheelOnGround(int i)
        {
            return i >= 0 && i < m_wheels.Length && m_wheels[i].enabled && m_wheels[i].contact;
        }

        // ---- settings ----
        public int integrationSteps { get; set; } = 10;
        public bool simpleMode { get; set; }
        public bool positionIntegration { get; set; }
        public float accel { get; set; }
        public float brake { get; set; }
        public float handBrake { get; set; }
        public float clutch { get; set; }
        public bool autoClutch { get; set; }
        public float finaldrive { get; set; }
        public float gearBoxUpLimitRPM { get; set; }
        public float gearBoxDownLimitRPM { get; set; }
        public float standingStartRPMDown { get; set; }
        public float standingStartRPMUp { get; set; }
        public GearType gearType { get; set; }
        public float clutchMaxTorque { get; set; }
        public GearShiftType gearShifting { get; set; }
        public float gearShiftingDelay { get; set; }
        public float frontStabSpringCoef { get; set; }
        public float rearStabSpringCoef { get; set; }
        public float rear1StabSpringCoef { get; set; }
        public float rear2StabSpringCoef { get; set; }
        public SuspensionType frontSuspensionType { get; set; }
        public SuspensionType rearSuspensionType { get; set; }
        public SuspensionType rear1SuspensionType { get; set; }
        public SuspensionType rear2SuspensionType { get; set; }
        public bool useABS { get; set; }
        public bool useTC { get; set; }
        public float engineBrakeTorqueRatio { get; set; }
        public float engineInertiaRatio { get; set; }
        public float engineRevLimiter { get; set; }
        public float brakeTorque { get; set; }
        public float brakeFrontBalance { get; set; }
        public float viscoDiffCoef { get; set; }
        public float diffLossCoef { get; set; }
        public float transmissionLossCoef { get; set; }
        public float ackerman { get; set; }
        public float aeroCx { get; set; }
        public float aeroSx { get; set; }
        public float aeroFrontDownforce { get; set; }
        public float aeroRearDownforce { get; set; }
        public float starter { get; set; }
        public bool ignition { get; set; } = true;
        public float engineCutRPM { get; set; }
        public float starterMaxRPM { get; set; } = 1500f;
        public float engineIdleRPM { get; set; }
        public bool active { get; set; } = true;

        // ---- read-outs ----
        public bool isShifting { get { return m_shiftTimer > 0f; } }
        public float currentRPM { get; set; }
        public bool isEngineWorks { get; private set; } = true;
        public float engineMaxTorque { get; private set; }
        public float engineRPMAtMaxTorque { get; private set; }
        public float engineCurTorque { get; private set; }
        public float engineCurPower { get; private set; }
        public float engineCurWHP { get; private set; }
        public float load { get; private set; }
        public float longAccel { get; private set; }
        public float sideAccel { get { return 0f; } }
        public float vertAccel { get { return 0f; } }
        public float angAccel { get { return 0f; } }
        public float steerAlignMom { get { return 0f; } }
        public float steerAngle { get; internal set; }

        // ---- tyres, per axle ----
        public TyreType frontTyreType { get { return m_tyreType[0]; } }
        public TyreType rearTyreType { get { return m_tyreType[1]; } }
        public TyreType rear1TyreType { get { return m_tyreType[2]; } }
        public TyreType rear2TyreType { get { return m_tyreType[3]; } }
        public float frontTyreWidth { get { return m_tyreWidth[0]; } }
        public float rearTyreWidth { get { return m_tyreWidth[1]; } }
        public float rear1TyreWidth { get { return m_tyreWidth[2]; } }
        public float rear2TyreWidth { get { return m_tyreWidth[3]; } }
        public float frontTyreProfile { get { return m_tyreProfile[0]; } }
        public float rearTyreProfile { get { return m_tyreProfile[1]; } }
        public float rear1TyreProfile { get { return m_tyreProfile[2]; } }
        public float rear2TyreProfile { get { return m_tyreProfile[3]; } }

        public void SetFrontTyreType(TyreType type, float width, float profile) { SetTyre(0, type, width, profile); }
        public void SetRearTyreType(TyreType type, float width, float profile) { SetTyre(1, type, width, profile); }
        public void SetRear1TyreType(TyreType type, float width, float profile) { SetTyre(2, type, width, profile); }
        public void SetRear2TyreType(TyreType type, float width, float profile) { SetTyre(3, type, width, profile); }

        void SetTyre(int axle, TyreType type, float width, float profile)
        {
            m_tyreType[axle] = type;
            m_tyreWidth[axle] = width;
            m_tyreProfile[axle] = profile;
            foreach (Wheel w in m_wheels)
                if (w.axle == axle)
                    w.width = width;
        }

        // ---- body ----
        // Percentages run from the minimum corner of the bounds, or of the wheels' span when calculated from wheels.
        public Vector3 CalcCenterMassLocalSpace(float rightPercent, bool calcRightFromWheels, float frontPercent, bool calcFrontFromWheels,
            float topPercent, Bounds bounds)
        {
            Vector3 lo = bounds.min, size = bounds.size;
            Vector3 cm = new Vector3(lo.x + size.x * rightPercent * 0.01f, lo.y + size.y * topPercent * 0.01f, lo.z + size.z * frontPercent * 0.01f);
            bool any = false;
            Bounds span = new Bounds();
            foreach (Wheel w in m_wheels)
            {
                if (!w.enabled)
                    continue;
                if (any) span.Encapsulate(w.topPos); else span = new Bounds(w.topPos, Vector3.zero);
                any = true;
            }
            if (any && calcRightFromWheels)
                cm.x = span.min.x + span.size.x * rightPercent * 0.01f;
            if (any && calcFrontFromWheels)
                cm.z = span.min.z + span.size.z * frontPercent * 0.01f;
            return cm;
        }

        // A solid box of the car's size.
        public Inertia CalcInertia(float mass, float width, float height, float length)
        {
            float k = mass / 12f;
            return new Inertia(new Vector3(k * (height * height + length * length), k * (width * width + length * length), k * (width * width + height * height)));
        }

        public void SetRigidBody(ref RigidBodyDesc rbd)
        {
            m_body = rbd;
            m_speed = Vector3.Dot(rbd.velocity, Forward());
        }

        public void GetRigidBody(ref RigidBodyDesc rbd) { rbd = m_body; }

        // Force and torque of the last step, multiplied by its time (impulses).
        public void GetTotals(out Vector3 fdt, out Vector3 mfdt)
        {
            fdt = m_forceDt;
            mfdt = m_torqueDt;
        }

        public void SetAlignPlane(Plane rightPlane, bool usePlane)
        {
            m_alignPlane = rightPlane;
            m_useAlignPlane = usePlane;
        }

        public void SetTrailerJoint(TrailerJoint joint) { m_trailer = joint; }

        Vector3 Forward()
        {
            Vector3 f = m_body.localToWorldMatrix.GetColumn(2);
            return f.sqrMagnitude > 0f ? f.normalized : Vector3.forward;
        }

        // Wheel poses for the car's matrix: suspension length, steering on the front axle, rolling angle.
        public void UpdateWheels(Matrix4x4 m)
        {
            Quaternion body = Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
            foreach (Wheel w in m_wheels)
            {
                if (!w.enabled)
                    continue;
                w.pos = m.MultiplyPoint3x4(w.topPos - Vector3.up * w.springLen);
                Quaternion q = body;
                if (w.axle == 0)
                    q *= Quaternion.AngleAxis(steerAngle * Mathf.Rad2Deg, Vector3.up);
                if (w.leftHanded)
                    q *= Quaternion.AngleAxis(180f, Vector3.up);
                w.rot = q * Quaternion.AngleAxis((w.leftHanded ? -w.spin : w.spin) * Mathf.Rad2Deg, Vector3.right);
            }
        }

        // ---- engine ----
        public void SetEngineMaxTorque(float torque, float rpm)
        {
            engineMaxTorque = torque;
            engineRPMAtMaxTorque = rpm;
            m_curveRpm = new float[0];
            m_curveTorque = new float[0];
        }

        public void SetEngineTorqueCurveNumSamples(int n)
        {
            m_curveRpm = new float[n];
            m_curveTorque = new float[n];
        }

        public void SetEngineTorqueCurveSample(int i, float rpm, float torque)
        {
            m_curveRpm[i] = rpm;
            m_curveTorque[i] = torque;
        }

        public void SetEngineTorqueCurveFinalize()
        {
            Array.Sort(m_curveRpm, m_curveTorque);
            engineMaxTorque = 0f;
            for (int i = 0; i < m_curveTorque.Length; i++)
            {
                if (m_curveTorque[i] > engineMaxTorque)
                {
                    engineMaxTorque = m_curveTorque[i];
                    engineRPMAtMaxTorque = m_curveRpm[i];
                }
            }
        }

        public void SetClutchMapCurveNumSamples(int n)
        {
            m_clutchIn = new float[n];
            m_clutchOut = new float[n];
        }

        public void SetClutchMapCurveSample(int i, float pedal, float remap)
        {
            m_clutchIn[i] = pedal;
            m_clutchOut[i] = remap;
        }

        public void SetClutchMapCurveFinalize() { Array.Sort(m_clutchIn, m_clutchOut); }

        public void SetEngineTurboParams(float maxPressure) { m_turboMax = Mathf.Max(0f, maxPressure); }

        public void GetEngineTurboParams(out float maxTurboPressure, out float curTurboPressure, out float blowOff)
        {
            maxTurboPressure = m_turboMax;
            curTurboPressure = m_turboCur;
            blowOff = m_blowOff;
        }

        public void GetDynoGraphAtRPM(float rpm, out float torq, out float hp, out float whp)
        {
            torq = CurveTorque(rpm) * (1f + m_turboMax);
            hp = HorsePower(torq, rpm);
            whp = hp * Efficiency();
        }

        public void ShutdownEngine() { isEngineWorks = false; }

        static float Interp(float[] xs, float[] ys, float x)
        {
            int n = xs.Length;
            if (x <= xs[0])
                return ys[0];
            for (int i = 1; i < n; i++)
                if (x <= xs[i])
                    return Mathf.Lerp(ys[i - 1], ys[i], (x - xs[i - 1]) / Mathf.Max(xs[i] - xs[i - 1], 1e-4f));
            return ys[n - 1];
        }

        // Full-throttle torque: the samples, or a shape rising from half torque at 0 rpm to the peak and falling by a quarter to the limiter.
        float CurveTorque(float rpm)
        {
            if (m_curveRpm.Length > 0)
                return Interp(m_curveRpm, m_curveTorque, rpm);
            float peak = Mathf.Max(engineRPMAtMaxTorque, 1f);
            if (rpm <= peak)
                return engineMaxTorque * (0.5f + 0.5f * Mathf.Max(rpm, 0f) / peak);
            return engineMaxTorque * (1f - 0.25f * Mathf.Clamp01((rpm - peak) / Mathf.Max(engineRevLimiter - peak, 1f)));
        }

        // Throttle torque (cut at the limiter) less engine braking while off throttle.
        float EngineTorque(float rpm, float throttle)
        {
            if (rpm >= engineRevLimiter)
                throttle = 0f;
            float drag = engineMaxTorque * engineBrakeTorqueRatio * 0.01f * Mathf.Clamp01(rpm / Mathf.Max(engineIdleRPM, 1f));
            return throttle * CurveTorque(rpm) * (1f + m_turboCur) - (1f - throttle) * drag;
        }

        static float HorsePower(float torque, float rpm) { return torque * rpm / 9549f * 1.341f; }

        float Efficiency() { return (1f - Mathf.Clamp01(transmissionLossCoef * 0.01f)) * (1f - Mathf.Clamp01(diffLossCoef * 0.01f)); }

        // ---- transmission ----
        public int numGears
        {
            get { return m_ratios.Length - 1; }
            set { Array.Resize(ref m_ratios, Mathf.Max(value, 0) + 1); }
        }

        // Slot 0 is reverse, slots 1..numGears the forward gears.
        public void SetGearRatio(int num, float ratio)
        {
            if (num >= 0 && num < m_ratios.Length)
                m_ratios[num] = ratio;
        }

        public float GetGearRatio(int num) { return num >= 0 && num < m_ratios.Length ? m_ratios[num] : 0f; }

        // -1 reverse, 0 neutral, 1..numGears forward.
        public int gear
        {
            get { return m_gear; }
            set { m_gear = Mathf.Clamp(value, -1, numGears); m_shiftTimer = 0f; }
        }

        public void GearUp() { ShiftTo(m_gear + 1); }
        public void GearDown() { ShiftTo(m_gear - 1); }

        // The clutch is out for gearShiftingDelay seconds.
        void ShiftTo(int g)
        {
            if (g < -1 || g > numGears || g == m_gear)
                return;
            m_gear = g;
            m_shiftTimer = gearShiftingDelay;
        }

        public void ResetTransmission()
        {
            m_gear = 0;
            clutch = 0f;
            m_shiftTimer = 0f;
        }

        // ---- simulation ----
        internal void Simulate(float dt)
        {
            m_forceDt = m_torqueDt = Vector3.zero;
            if (!active || dt <= 0f)
                return;
            float throttle = isEngineWorks ? Mathf.Clamp01(accel) : 0f;
            float boost = m_turboMax * throttle * Mathf.Clamp01(currentRPM / Mathf.Max(engineRPMAtMaxTorque, 1f));
            m_blowOff = throttle < 0.1f && m_turboCur > boost ? m_turboCur - boost : 0f;
            m_turboCur = boost < m_turboCur ? boost : Mathf.MoveTowards(m_turboCur, boost, m_turboMax * 2f * dt);

            float v0 = m_speed;
            int n = Mathf.Clamp(integrationSteps, 1, 20);
            for (int i = 0; i < n; i++)
                Step(dt / n);

            foreach (Wheel w in m_wheels)
                if (w.enabled && w.radius > 0f)
                    w.spin = (w.spin + m_speed / w.radius * dt) % (2f * Mathf.PI);
            longAccel = (m_speed - v0) / dt / G;
            Vector3 dv = Forward() * (m_speed - v0);
            if (positionIntegration)
            {
                m_body.velocity += dv;
                Matrix4x4 m = m_body.localToWorldMatrix;
                m.m03 += m_body.velocity.x * dt;
                m.m13 += m_body.velocity.y * dt;
                m.m23 += m_body.velocity.z * dt;
                m_body.localToWorldMatrix = m;
            }
            else
            {
                m_forceDt = dv * m_body.mass;
            }
        }

        void Step(float h)
        {
            if (!ignition)
                isEngineWorks = false;
            float throttle = isEngineWorks ? Mathf.Clamp01(accel) : 0f;
            float idle = isEngineWorks ? engineIdleRPM : 0f;

            if (m_shiftTimer > 0f)
                m_shiftTimer -= h;
            else if (gearType == GearType.Automatic)
            {
                if (m_gear == 0 && throttle > 0f)
                    ShiftTo(1);
                else if (m_gear > 0 && m_gear < numGears && currentRPM > gearBoxUpLimitRPM)
                    ShiftTo(m_gear + 1);
                else if (m_gear > 1 && currentRPM < gearBoxDownLimitRPM)
                    ShiftTo(m_gear - 1);
            }

            // Clutch: automatic unless a manual box is driven with the pedal.
            bool pedal = gearType == GearType.Manual && !autoClutch;
            float engaged = !pedal ? 1f : 1f - (m_clutchIn.Length > 0 ? Interp(m_clutchIn, m_clutchOut, Mathf.Clamp01(clutch)) : Mathf.Clamp01(clutch));
            float capacity = (clutchMaxTorque > 0f ? clutchMaxTorque : float.MaxValue) * engaged;
            float ratio = (m_gear < 0 ? m_ratios[0] : m_gear > 0 ? m_ratios[m_gear] : 0f) * finaldrive;
            float radius = DriveRadius();
            float rpm = currentRPM, engineTorque, clutchTorque = 0f;
            if (ratio != 0f && m_shiftTimer <= 0f && engaged > 0.01f)
            {
                float rpmIn = m_speed / radius * ratio * RpmPerRadS;
                // Below launch speed the clutch slips: the engine holds its launch rpm and drives only forward.
                float launch = pedal ? idle : Mathf.Max(idle, Mathf.Lerp(idle, standingStartRPMDown, throttle));
                if (rpmIn < launch)
                {
                    rpm = launch;
                    engineTorque = EngineTorque(rpm, throttle);
                    clutchTorque = Mathf.Clamp(engineTorque, 0f, capacity);
                }
                else
                {
                    rpm = Mathf.Min(rpmIn, Mathf.Max(engineRevLimiter, idle));
                    engineTorque = EngineTorque(rpm, throttle);
                    clutchTorque = Mathf.Clamp(engineTorque, -capacity, capacity);
                }
            }
            else
            {
                // Free engine (neutral, clutch out, shifting); the throttle is cut while shifting.
                engineTorque = EngineTorque(rpm, m_shiftTimer > 0f ? 0f : throttle);
                float inertia = 0.2f * Mathf.Max(engineInertiaRatio, 1f) * 0.01f;
                rpm = Mathf.Clamp(rpm + engineTorque / inertia * h * RpmPerRadS, idle, Mathf.Max(engineRevLimiter, idle));
            }
            if (!isEngineWorks && ignition && starter > 0f)
            {
                rpm = Mathf.Max(rpm, Mathf.MoveTowards(currentRPM, starterMaxRPM, 3000f * starter * h));
                isEngineWorks = rpm >= engineCutRPM;
            }

            float mass = Mathf.Max(m_body.mass, 1f);
            float friction;
            float grounded = Grounded(out friction);
            float grip = friction * (mass * G + (aeroFrontDownforce + aeroRearDownforce) * m_speed * m_speed) * grounded;
            float drive = grounded > 0f ? Mathf.Clamp(clutchTorque * ratio * Efficiency() / radius, -grip, grip) : 0f;
            float brakes = (Mathf.Clamp01(brake) + Mathf.Clamp01(handBrake) * (1f - Mathf.Clamp01(brakeFrontBalance))) * brakeTorque / radius * grounded;
            float resist = Mathf.Min(brakes, grip) + RollingCoef * mass * G * grounded;
            float f = drive - 0.5f * AirDensity * aeroCx * aeroSx * m_speed * Mathf.Abs(m_speed);
            if (Mathf.Abs(m_speed) < 1e-3f)
            {
                // Standing: brakes and rolling resistance hold the car unless the drive beats them.
                f = Mathf.Abs(f) <= resist ? 0f : f - Mathf.Sign(f) * resist;
                m_speed = f / mass * h;
            }
            else
            {
                // Resistance brings the car to rest, never backwards.
                float v = m_speed + (f - Mathf.Sign(m_speed) * resist) / mass * h;
                m_speed = v * m_speed < 0f && Mathf.Abs(drive) <= resist ? 0f : v;
            }

            currentRPM = rpm;
            engineCurTorque = engineTorque;
            engineCurPower = HorsePower(engineTorque, rpm);
            engineCurWHP = engineCurPower * Efficiency();
            load = Mathf.Clamp01(engineTorque / Mathf.Max(engineMaxTorque * (1f + m_turboCur), 1f));
        }

        float DriveRadius()
        {
            float sum = 0f;
            int count = 0;
            foreach (Wheel w in m_wheels)
            {
                if (w.enabled && w.radius > 0f)
                {
                    sum += w.radius;
                    count++;
                }
            }
            return count > 0 ? sum / count : 0.3f;
        }

        // Share of enabled wheels touching the ground, and their mean friction multiplier.
        float Grounded(out float friction)
        {
            int enabled = 0, touching = 0;
            friction = 0f;
            foreach (Wheel w in m_wheels)
            {
                if (!w.enabled)
                    continue;
                enabled++;
                if (w.contact)
                {
                    touching++;
                    friction += w.frictionMultiplier;
                }
            }
            friction = touching > 0 ? friction / touching : 0f;
            return enabled > 0 ? (float)touching / enabled : 0f;
        }
    }
}
