using System;
using UnityEngine;
using System.Reflection;
using System.Runtime.InteropServices;
using PelvaLix.Internal;

namespace PelvaLix
{
	[ExecuteInEditMode]
	[AddComponentMenu("")]
	[RequireComponent(typeof(Rigidbody))]
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
	public class Car : MonoBehaviour
	{
        /// <summary>
        /// Blends the car's base velocity toward a platform's velocity or a manual velocity,
        /// changing it by at most acc per second.
        /// </summary>
        public class MovingPlatformContainer
        {
            private bool _activated = false;
            private MovingPlatform owner = null;
            private Vector3 _velocity = Vector3.zero;
            private Vector3 _desired = Vector3.zero;
            private float acc = 15.0f;

            public bool isActive { get { return _activated; } }

            public void Activate(bool fromParent, Vector3 manualSpeed, Transform node)
            {
                // Clears any previous owner, so a fresh search starts. The current _velocity is
                // kept, so the blend continues smoothly from it.
                Deactivate();
                if (fromParent)
                {
                    // Walks up the hierarchy from node and stops at the first MovingPlatform
                    // found.
                    while (node != null && owner == null)
                    {
                        owner = node.gameObject.GetComponent<MovingPlatform>();
                        node = node.parent;
                    }
                    if (!owner)
                    {
                        Debug.LogError("Unable to find moving rigidbody");
                    }
                    else
                    {
                        // Acceleration comes from the platform only when one is found. The manual
                        // path keeps whatever acc was set last (15 at first).
                        acc = owner.acceleration;
                        _desired = owner.velocity;
                    }
                }
                else
                {
                    _desired = manualSpeed;
                }
                _activated = true;
            }

            public void Deactivate()
            {
                _activated = false;
                owner = null;
                _desired = Vector3.zero;
            }

            /// <summary>
            /// Moves _velocity toward _desired by at most acc * deltaTime. For example, with acc 15
            /// and dt 0.02, the step is at most 0.3 m/s. After Deactivate, _desired is zero, so the
            /// velocity decays back to zero at the same rate.
            /// </summary>
            public void Update(float deltaTime)
            {            
                if(owner != null)
                {
                    _desired = owner.velocity;
                }
                Vector3 d = _desired - _velocity;
                float dLen = d.magnitude;
                // This guard avoids dividing by a zero length once the target is reached.
                if (dLen > Mathf.Epsilon)
                {
                    float actDelta = Mathf.Min(acc * deltaTime, dLen);
                    _velocity += d * actDelta / dLen;
                }
            }

            public Vector3 velocity { get { return _velocity; } }

            public Vector3 desired { get { return _desired; } }
        }

        [SerializeField]
        bool m_simpleSimulation = false;

        public MovingPlatformContainer movingPlatform { get { return _movingPlatform; } }
        MovingPlatformContainer _movingPlatform = new MovingPlatformContainer();


        public Transform m_frontLeftWheel;
        public Transform m_frontRightWheel;
        public Transform m_rearLeftWheel;
        public Transform m_rearRightWheel;

        [SerializeField]
        Transform m_rear1LeftWheel;
        [SerializeField]
        Transform m_rear1RightWheel;

        [SerializeField]
        Transform m_rear2LeftWheel;
        [SerializeField]
        Transform m_rear2RightWheel;

        [SerializeField]
        int m_integrationSteps = 10;
        Rigidbody m_cachedRigidbody;
        Transform m_cachedTransform;
        CarNativeProxy m_car;

        // ray tracer
        IRayTracer m_rayTracer;
        [SerializeField]
		LayerMask m_rayTracerMask = new LayerMask();

        [SerializeField]
        CarDesc m_carDesc = new CarDesc();

        /// <summary>
        /// Extended mode switch (true - extended mode, false - consumer mode). 
        /// In consumer mode, some functionality is disabled: trailer etc. Set extended mode only once after car is created.
        /// </summary>
        public static bool extended
        {
            get { return NativeAPI.CX_GetExtendedMode(); }
            set { NativeAPI.CX_SetExtendedMode(value); }
        }

        public static int maxNumberOfWheels { get { return 8; } }
        public static int maxNumberOfGears { get { return 25; } }
        public static int maxNumberOfTorqueCurveSamples { get { return 32; } }
        public static int maxNumberOfClutchCurveSamples { get { return 32; } }

        /// <summary>
        /// API to calc center mass
        /// </summary>
        /// <param name="right_percent">
        /// Right-Left position in percents. 100 is right of car model, 0 middle, negative value is left of car
        /// </param>
        /// <param name="calc_right_cm_from_wheels">
        /// If true then right percent value calculated from wheel positions
        /// </param>
        /// <param name="front_percent">
        /// Front-Rear position in percents. 100 is front of car model, 0 middle, negative value is rear of car
        /// </param>
        /// <param name="calc_front_cm_from_wheels">
        /// If true then front percent value calculated from wheel positions
        /// </param>
        /// <param name="top_percent">
        /// Top-Down position in percents. 100 is top of car model, 0 middle, negative value is down of car
        /// </param>
        public Vector3 CalcCenterMassLocalSpace(float right_percent, bool calc_right_cm_from_wheels,
            float front_percent, bool calc_front_cm_from_wheels, float top_percent)
        {
            return m_car.CalcCenterMassLocalSpace(right_percent, calc_right_cm_from_wheels, front_percent, calc_front_cm_from_wheels, 
                top_percent, m_carDesc.weight.bounds);
        }
        
        /// <summary>
        /// API to calc car moment inertia
        /// </summary>
        public Vector3 CalcInertia(float mass, float car_width, float car_height, float car_length)
        {
            return m_car.CalcInertia(mass, car_width, car_height, car_length);
        }

        /// <summary>
        /// Integration steps for each FixedUpdate.
        /// Increase number of integration steps to make car simulation more stable and stiff.
        /// Each simulation step requires considerable amount of calculations, so higher values impose a
        /// significant performance penalty.
        /// </summary>
        public int integrationSteps
		{
			get { return m_car.integrationSteps; }
            set {
                // Values are clamped to 1..20 before being stored and sent to native. For example,
                // 0 becomes 1 and 50 becomes 20.
                m_integrationSteps = Mathf.Clamp(value, 1, 20);
                m_car.integrationSteps = m_integrationSteps;
            }
		}
        /// <summary>
        /// Simple simulation mode - car wheels move not strictly vertical to ground.
        /// </summary>
		public bool simpleSimulationMode
		{
			get { return m_car.simpleMode; }
            set { 
                m_simpleSimulation = value;
                m_car.simpleMode = value;
            }
		}
        /// <summary>
        /// Position intergration - calculates rigidbody position by simulation. Otherwise it will be calculated by forces.
        /// Default is false.
        /// </summary>
		public bool positionIntegration
		{
			get { return m_car.positionIntegration; }
			set { m_car.positionIntegration = value; }
		}

		/// <summary>
		/// Set additional constraint to align car tires to specified right plane.
		/// </summary>
		public void SetAlignPlane(Plane rightPlane, bool usePlane)
		{
			m_car.SetAlignPlane(rightPlane, usePlane);
		}

        /// <summary>
        /// Accelerate pedal
        /// </summary>
		public float accelerate
		{
			get { return m_car.accel; }
			set { m_car.accel = value; }
		}
        /// <summary>
        /// Brake pedal
        /// </summary>
		public float brake
		{
			get { return m_car.brake; }
			set { m_car.brake = value; }
		}
        /// <summary>
        /// Handbrake
        /// </summary>
		public float handbrake
		{
			get { return m_car.handBrake; }
			set { m_car.handBrake = value; }
		}
        /// <summary>
        /// Clutch pedal
        /// </summary>
		public float clutch
		{
			get { return m_car.clutch; }
			set { m_car.clutch = value; }
		}
        /// <summary>
        /// Auto clutch mode - required for simple input scenarios
        /// </summary>
		public bool autoClutch
		{
			get { return m_car.autoClutch; }
			set { m_car.autoClutch = value; }
		}
        /// <summary>
        /// If car is currenly shifting
        /// </summary>
		public bool isShifting
		{
			get { return m_car.isShifting; }
		}
        /// <summary>
        /// Current gear
        /// </summary>
		public int gear
		{
			get { return m_car.gear; }
			set { m_car.gear = value; }
		}
        /// <summary>
        /// Current engine RPM
        /// </summary>
		public float rpm
		{
			get { return m_car.currentRPM; }
			set { m_car.currentRPM = value; }
		}
        /// <summary>
        /// Vehicle speed in KM/H
        /// </summary>
        public float speedKMH
		{
            // Metres per second times 3.6 gives km/h. For example, 10 m/s is 36 km/h.
            get { return speedMPS * 3.6f; }
		}
        /// <summary>
        /// Vehicle speed in Mile/H
        /// </summary>
        public float speedMPH
        {
            // Metres per second times 2.237 gives mph. For example, 10 m/s is about 22.4 mph.
            get { return speedMPS * 2.237f; }
        }
        /// <summary>
        /// Vehicle speed in M/S
        /// </summary>
        public float speedMPS
        {
            get { return velocity.magnitude; }
        }
        /// <summary>
        /// Final drive (differential ratio)
        /// </summary>
		public float finaldrive
		{
			get { return m_car.finaldrive; }
            set {
                m_car.finaldrive = value;
                m_carDesc.gearBox.finalDrive = value;
            }
		}
        /// <summary>
        /// Total number of gears including neutral and reverse
        /// </summary>
		public int numGears
		{
			get { return m_car.numGears; }
		}
        /// <summary>
        /// Gearbox RPM abowe which gear will be increased
        /// </summary>
		public float gearBoxUpLimitRPM
		{
			get { return m_car.gearBoxUpLimitRPM; }
            set { 
                m_car.gearBoxUpLimitRPM = value;
                m_carDesc.gearBox.gearUpRPM = value;
            }
		}
        /// <summary>
        /// Gearbox RPM below which gear will be decreased
        /// </summary>
		public float gearBoxDownLimitRPM
		{
			get { return m_car.gearBoxDownLimitRPM; }
            set
            {
                m_car.gearBoxDownLimitRPM = value;
                m_carDesc.gearBox.gearDownRPM = value;
            }
		}
        /// <summary>
        /// Standing start standard RPM for spin wheels on the start
        /// </summary>
        public float standingStartRPMDown
        {
            get { return m_car.standingStartRPMDown; }
            set
            {
                m_car.standingStartRPMDown = value;
                m_carDesc.gearBox.standingStartRPMDown = value;
            }
        }
        /// <summary>
        /// Standing start high RPM for spin wheels on the start
        /// </summary>
        public float standingStartRPMUp
        {
            get { return m_car.standingStartRPMUp; }
            set
            {
                m_car.standingStartRPMUp = value;
                m_carDesc.gearBox.standingStartRPMUp = value;
            }
        }
        /// <summary>
        /// Gear type - automatic, semiautomatic or manual
        /// </summary>
		public GearType gearType
		{
			get { return m_car.gearType; }
            set { 
                m_car.gearType = value;
                m_carDesc.transmission.gearType = value;
            }
		}
        /// <summary>
        /// Clutch max torque
        /// </summary>
        public float clutchMaxTorque
        {
            get { return m_car.clutchMaxTorque; }
            set
            {
                m_car.clutchMaxTorque = value;
                m_carDesc.transmission.clutchMaxTorque = value;
            }
        }
        /// <summary>
        /// Gear shifting type - sequented or H-pattern
        /// </summary>
		public GearShiftType gearShifting
		{
			get { return m_car.gearShifting; }
            set
            {
                m_car.gearShifting = value;
                m_carDesc.transmission.gearShiftType = value;
            }
		}
        /// <summary>
        /// Gear shifting whole delay in seconds
        /// </summary>
		public float gearShiftingDelay
		{
			get { return m_car.gearShiftingDelay; }
            set
            {
                m_car.gearShiftingDelay = value;
                m_carDesc.gearBox.gearShiftingDelay = value;
            }
		}
        /// <summary>
        /// Car load ration 0...1
        /// </summary>
		public float load
		{
			get { return m_car.load; }
		}
        /// <summary>
        /// G-force accelerations - longitudal
        /// </summary>
		public float longAccel
		{
			get { return m_car.longAccel; }
		}
        /// <summary>
        /// G-force accelerations - side
        /// </summary>
		public float sideAccel
		{
			get { return m_car.sideAccel; }
		}
        /// <summary>
        /// G-force accelerations - vertical
        /// </summary>
		public float vertAccel
		{
			get { return m_car.vertAccel; }
		}
        /// <summary>
        /// G-force accelerations - angular
        /// </summary>
		public float angAccel
		{
			get { return m_car.angAccel; }
		}
        /// <summary>
        /// Steering Align Moment - Nm
        /// </summary>
		public float steerAlignMom
		{
			get { return m_car.steerAlignMom; }
		}
        /// <summary>
        /// Front wheels stabilizer spring stiffness coefficient. The greater the stiffness the car will act more stable. 0..5
        /// </summary>
        public float frontStabSpringCoef
        {
            get { return m_car.frontStabSpringCoef; }
            set {
                m_car.frontStabSpringCoef = value;
                m_carDesc.frontSuspension.stabilizer = value;
                // The stabilizer is copied to the wheels along with the rest of the suspension
                // description, which also re-sends spring and damper values.
                ApplySuspDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontSuspension);
                ApplySuspDescToWheel(WheelIndex.FrontRight, m_carDesc.frontSuspension);
            }
        }
        /// <summary>
        /// Rear wheels stabilizer spring stiffness coefficient. The greater the stiffness the car will act more stable. 0..5
        /// </summary>
        public float rearStabSpringCoef
        {
            get { return m_car.rearStabSpringCoef; }
            set {
                m_car.rearStabSpringCoef = value;
                m_carDesc.rearSuspension.stabilizer = value;
                ApplySuspDescToWheel(WheelIndex.RearLeft, m_carDesc.rearSuspension);
                ApplySuspDescToWheel(WheelIndex.RearRight, m_carDesc.rearSuspension);
            }
        }
        /// <summary>
        /// Rear_1 wheels stabilizer spring stiffness coefficient. The greater the stiffness the car will act more stable. 0..5
        /// </summary>
        public float rear1StabSpringCoef
        {
            get { return m_car.rear1StabSpringCoef; }
            set {
                m_car.rear1StabSpringCoef = value;
                m_carDesc.rear1Suspension.stabilizer = value;
                ApplySuspDescToWheel(WheelIndex.Rear1Left, m_carDesc.rear1Suspension);
                ApplySuspDescToWheel(WheelIndex.Rear1Right, m_carDesc.rear1Suspension);
            }
        }
        /// <summary>
        /// Rear_2 wheels stabilizer spring stiffness coefficient. The greater the stiffness the car will act more stable. 0..5
        /// </summary>
        public float rear2StabSpringCoef
        {
            get { return m_car.rear2StabSpringCoef; }
            set {
                m_car.rear2StabSpringCoef = value;
                m_carDesc.rear2Suspension.stabilizer = value;
                ApplySuspDescToWheel(WheelIndex.Rear2Left, m_carDesc.rear2Suspension);
                ApplySuspDescToWheel(WheelIndex.Rear2Right, m_carDesc.rear2Suspension);
            }
        }
        /// <summary>
        /// Front wheels tyre type
        /// </summary>
        public TyreType frontTyreType
        {
            get { return m_car.frontTyreType; }
            set
            {
                // The native setter takes type, width and profile together, so the unchanged
                // values are read back from the native car.
                m_car.SetFrontTyreType(value, m_car.frontTyreWidth, m_car.frontTyreProfile);
                m_carDesc.frontTyre.tyreType = value;
            }
        }
        /// <summary>
        /// Rear wheels tyre type
        /// </summary>
        public TyreType rearTyreType
        {
            get { return m_car.rearTyreType; }
            set
            {
                m_car.SetRearTyreType(value, m_car.rearTyreWidth, m_car.rearTyreProfile);
                m_carDesc.rearTyre.tyreType = value;
            }
        }
        /// <summary>
        /// Rear_1 wheels tyre type
        /// </summary>
        public TyreType rear1TyreType
        {
            get { return m_car.rear1TyreType; }
            set
            {
                m_car.SetRear1TyreType(value, m_car.rear1TyreWidth, m_car.rear1TyreProfile);
                m_carDesc.rear1Tyre.tyreType = value;
            }
        }
        /// <summary>
        /// Rear_2 wheels tyre type
        /// </summary>
        public TyreType rear2TyreType
        {
            get { return m_car.rear2TyreType; }
            set
            {
                m_car.SetRear2TyreType(value, m_car.rear2TyreWidth, m_car.rear2TyreProfile);
                m_carDesc.rear2Tyre.tyreType = value;
            }
        }
        /// <summary>
        /// Front wheels tyre profile
        /// </summary>
        public float frontTyreProfile
        {
            get { return m_car.frontTyreProfile; }
            set
            {
                m_car.SetFrontTyreType(m_car.frontTyreType, m_car.frontTyreWidth, value);
                m_carDesc.frontTyre.profile = value;
                ApplyTyreDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontTyre);
                ApplyTyreDescToWheel(WheelIndex.FrontRight, m_carDesc.frontTyre);
            }
        }
        /// <summary>
        /// Rear wheels tyre profile
        /// </summary>
        public float rearTyreProfile
        {
            get { return m_car.rearTyreProfile; }
            set
            {
                m_car.SetRearTyreType(m_car.rearTyreType, m_car.rearTyreWidth, value);
                m_carDesc.rearTyre.profile = value;
                ApplyTyreDescToWheel(WheelIndex.RearLeft, m_carDesc.rearTyre);
                ApplyTyreDescToWheel(WheelIndex.RearRight, m_carDesc.rearTyre);
            }
        }
        /// <summary>
        /// Rear_1 wheels tyre profile
        /// </summary>
        public float rear1TyreProfile
        {
            get { return m_car.rear1TyreProfile; }
            set
            {
                m_car.SetRear1TyreType(m_car.rear1TyreType, m_car.rear1TyreWidth, value);
                m_carDesc.rear1Tyre.profile = value;
                ApplyTyreDescToWheel(WheelIndex.Rear1Left, m_carDesc.rear1Tyre);
                ApplyTyreDescToWheel(WheelIndex.Rear1Right, m_carDesc.rear1Tyre);
            }
        }
        /// <summary>
        /// Rear_2 wheels tyre profile
        /// </summary>
        public float rear2TyreProfile
        {
            get { return m_car.rear2TyreProfile; }
            set
            {
                m_car.SetRear2TyreType(m_car.rear2TyreType, m_car.rear2TyreWidth, value);
                m_carDesc.rear2Tyre.profile = value;
                ApplyTyreDescToWheel(WheelIndex.Rear2Left, m_carDesc.rear2Tyre);
                ApplyTyreDescToWheel(WheelIndex.Rear2Right, m_carDesc.rear2Tyre);
            }
        }
        /// <summary>
        /// Front wheels tyre width
        /// </summary>
        public float frontTyreWidth
        {
            get { return m_car.frontTyreWidth; }
            set
            {
                m_car.SetFrontTyreType(m_car.frontTyreType, value, m_car.frontTyreProfile);
                m_carDesc.frontTyre.width = value;
                ApplyTyreDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontTyre);
                ApplyTyreDescToWheel(WheelIndex.FrontRight, m_carDesc.frontTyre);
            }
        }
        /// <summary>
        /// Rear wheels tyre width
        /// </summary>
        public float rearTyreWidth
        {
            get { return m_car.rearTyreWidth; }
            set
            {
                m_car.SetRearTyreType(m_car.rearTyreType, value, m_car.rearTyreProfile);
                m_carDesc.rearTyre.width = value;
                ApplyTyreDescToWheel(WheelIndex.RearLeft, m_carDesc.rearTyre);
                ApplyTyreDescToWheel(WheelIndex.RearRight, m_carDesc.rearTyre);
            }
        }
        /// <summary>
        /// Rear_1 wheels tyre width
        /// </summary>
        public float rear1TyreWidth
        {
            get { return m_car.rear1TyreWidth; }
            set
            {
                m_car.SetRear1TyreType(m_car.rear1TyreType, value, m_car.rear1TyreProfile);
                m_carDesc.rear1Tyre.width = value;
                ApplyTyreDescToWheel(WheelIndex.Rear1Left, m_carDesc.rear1Tyre);
                ApplyTyreDescToWheel(WheelIndex.Rear1Right, m_carDesc.rear1Tyre);
            }
        }
        /// <summary>
        /// Rear_2 wheels tyre width
        /// </summary>
        public float rear2TyreWidth
        {
            get { return m_car.rear2TyreWidth; }
            set
            {
                m_car.SetRear2TyreType(m_car.rear2TyreType, value, m_car.rear2TyreProfile);
                m_carDesc.rear2Tyre.width = value;
                ApplyTyreDescToWheel(WheelIndex.Rear2Left, m_carDesc.rear2Tyre);
                ApplyTyreDescToWheel(WheelIndex.Rear2Right, m_carDesc.rear2Tyre);
            }
        }
        /// <summary>
        /// Front wheels tyre discDiam
        /// </summary>
        public float frontTyreDiscDiam
        {
            // Disc diameter exists only in the descriptor. Changing it just recomputes wheel
            // radius and mass through ApplyTyreDescToWheel.
            get { return m_carDesc.frontTyre.discDiam; }
            set
            {
                m_carDesc.frontTyre.discDiam = value;
                ApplyTyreDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontTyre);
                ApplyTyreDescToWheel(WheelIndex.FrontRight, m_carDesc.frontTyre);
            }
        }
        /// <summary>
        /// Rear wheels tyre discDiam
        /// </summary>
        public float rearTyreDiscDiam
        {
            get { return m_carDesc.rearTyre.discDiam; }
            set
            {
                m_carDesc.rearTyre.discDiam = value;
                ApplyTyreDescToWheel(WheelIndex.RearLeft, m_carDesc.rearTyre);
                ApplyTyreDescToWheel(WheelIndex.RearRight, m_carDesc.rearTyre);
            }
        }
        /// <summary>
        /// Rear_1 wheels tyre discDiam
        /// </summary>
        public float rear1TyreDiscDiam
        {
            get { return m_carDesc.rear1Tyre.discDiam; }
            set
            {
                m_carDesc.rear1Tyre.discDiam = value;
                ApplyTyreDescToWheel(WheelIndex.Rear1Left, m_carDesc.rear1Tyre);
                ApplyTyreDescToWheel(WheelIndex.Rear1Right, m_carDesc.rear1Tyre);
            }
        }
        /// <summary>
        /// Rear_2 wheels tyre discDiam
        /// </summary>
        public float rear2TyreDiscDiam
        {
            get { return m_carDesc.rear2Tyre.discDiam; }
            set
            {
                m_carDesc.rear2Tyre.discDiam = value;
                ApplyTyreDescToWheel(WheelIndex.Rear2Left, m_carDesc.rear2Tyre);
                ApplyTyreDescToWheel(WheelIndex.Rear2Right, m_carDesc.rear2Tyre);
            }
        }
        /// <summary>
        /// Front axle suspension type
        /// </summary>
        public SuspensionType frontSuspensionType
        {
            get { return m_car.frontSuspensionType; }
            set
            {
                m_car.frontSuspensionType = value;
                m_carDesc.frontSuspension.suspType = value;
            }
        }
        /// <summary>
        /// Rear axle suspension type
        /// </summary>
        public SuspensionType rearSuspensionType
        {
            get { return m_car.rearSuspensionType; }
            set
            {
                m_car.rearSuspensionType = value;
                m_carDesc.rearSuspension.suspType = value;
            }
        }
        /// <summary>
        /// Rear_1 axle suspension type
        /// </summary>
        public SuspensionType rear1SuspensionType
        {
            get { return m_car.rear1SuspensionType; }
            set
            {
                m_car.rear1SuspensionType = value;
                m_carDesc.rear1Suspension.suspType = value;
            }
        }
        /// <summary>
        /// Rear_2 axle suspension type
        /// </summary>
        public SuspensionType rear2SuspensionType
        {
            get { return m_car.rear2SuspensionType; }
            set
            {
                m_car.rear2SuspensionType = value;
                m_carDesc.rear2Suspension.suspType = value;
            }
        }
        /// <summary>
        /// Anti lock braking system
        /// </summary>
		public bool useABS
		{
			get { return m_car.useABS; }
            set
            {
                m_car.useABS = value;
                m_carDesc.brakes.useABS = value;
            }
		}
        /// <summary>
        /// Traction control system
        /// </summary>
		public bool useTC
		{
			get { return m_car.useTC; }
            set
            {
                m_car.useTC = value;
                m_carDesc.engine.useTC = value;
            }
		}
        /// <summary>
        /// Brake Drag Torque Ratio - engine braking characteristic (percentages)
        /// </summary>
        public float engineBrakeTorqueRatio
        {
            get { return m_car.engineBrakeTorqueRatio; }
            set
            {
                m_carDesc.engine.brakeTorqueRatio = value;
                m_car.engineBrakeTorqueRatio = value;
            }
        }
        /// <summary>
        /// Inertia Ratio - engine angular acceleration characteristic (percentages)
        /// </summary>
        public float engineInertiaRatio
        {
            get { return m_car.engineInertiaRatio; }
            set
            {
                m_carDesc.engine.inertiaRatio = value;
                m_car.engineInertiaRatio = value;
            }
        }
        /// <summary>
        /// Max torque arround engine max power RPM
        /// </summary>
        public float engineMaxTorque
        {
            get { return m_car.engineMaxTorque; }
        }
        /// <summary>
        /// RPM where engine has max torque
        /// </summary>
        public float engineRPMAtMaxTorque
        {
            get { return m_car.engineRPMAtMaxTorque; }
        }
        /// <summary>
        /// Engine revs limiter RPM 
        /// </summary>
        public float engineRevLimiter
        {
            get { return m_car.engineRevLimiter; }
            set
            {
                m_car.engineRevLimiter = value;
                m_carDesc.engine.revLimiter = value;
            }
        }
        /// <summary>
        /// Engine Turbo Pressure
        /// </summary>
        public float engineTurboPressure
        {
            get { return m_carDesc.engine.turboPressure; }
            set
            {
                m_carDesc.engine.turboPressure = value;
                // Turbo pressure stays in the descriptor even when the engine is not turbocharged,
                // but native gets 0 in that case, so toggling turboCharged back on restores it.
                m_car.SetEngineTurboParams(m_carDesc.engine.turboCharged ? value : 0f);
            }
        }
        /// <summary>
        /// Engine Turbo Charged - whether engine has turbo
        /// </summary>
        public bool engineTurboCharged
        {
            get { return m_carDesc.engine.turboCharged; }
            set
            {
                m_carDesc.engine.turboCharged = value;
                // Self-assignment re-sends the stored pressure, which now applies or zeroes it
                // according to the new turboCharged flag.
                engineTurboPressure = engineTurboPressure;
            }
        }
        /// <summary>
        /// Current engine torque arround engine current RPM
        /// </summary>
        public float engineCurTorque
        {
            get { return m_car.engineCurTorque; }
        }
        /// <summary>
        /// Current engine power arround engine current RPM
        /// </summary>
        public float engineCurPower
        {
            get { return m_car.engineCurPower; }
        }
        /// <summary>
        /// Current engine WHP power arround engine current RPM
        /// </summary>
        public float engineCurWHP
        {
            get { return m_car.engineCurWHP; }
        }
        /// <summary>
        /// Car brakes max torque in Nm
        /// </summary>
        public float brakeTorque
		{
			get { return m_car.brakeTorque; }
            set
            {
                m_car.brakeTorque = value;
                m_carDesc.brakes.maxTorque = value;
            }
		}
        /// <summary>
        /// Car brakes front wheels torque percentage
        /// </summary>
        public float brakeFrontBalance
		{
			get { return m_car.brakeFrontBalance; }
            set
            {
                m_car.brakeFrontBalance = value * 0.01f;
                m_carDesc.brakes.frontPercent = value;
            }
		}
        /// <summary>
        /// Differencial lock coefficient for viscous LSD
        /// </summary>
		public float viscoDiffCoef
		{
			get { return m_car.viscoDiffCoef; }
            set
            {
                m_car.viscoDiffCoef = value;
                m_carDesc.transmission.diffLockCoef = value;
            }
		}
        /// <summary>
        /// Final Drive loss Ratio (percentages)
        /// </summary>
        public float diffLossCoef
		{
			get { return m_car.diffLossCoef; }
            set
            {
                m_car.diffLossCoef = value;
                m_carDesc.transmission.diffLossCoef = value;
            }
		}
        /// <summary>
        /// Transmission loss Ratio (percentages)
        /// </summary>
        public float transmissionLossCoef
        {
            get { return m_car.transmissionLossCoef; }
            set
            {
                m_car.transmissionLossCoef = value;
                m_carDesc.transmission.transmissionLossCoef = value;
            }
        }
        /// <summary>
        /// Ackerman percentages. 0 is enverse ackerman, 50 - neutral ackerman, 100 Ackerman. For all front wheels steering set 100%, for four wheel - 0%.
        /// </summary>
        public float ackerman
		{
			get { return m_car.ackerman; }
            set
            {
                // Native takes a fraction, as ApplyCarDesc sends it; the descriptor keeps the percentage.
                m_car.ackerman = value * 0.01f;
                m_carDesc.frontSuspension.ackerman = value;
                ApplySuspDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontSuspension);
                ApplySuspDescToWheel(WheelIndex.FrontRight, m_carDesc.frontSuspension);
            }
		}
        /// <summary>
        /// Aerodynamics drag coef Cx
        /// </summary>
        public float aeroCx
        {
            get { return m_car.aeroCx; }
            set
            {
                m_car.aeroCx = value;
                m_carDesc.aero.cx = value;
            }
        }
        /// <summary>
        /// Aerodynamics square of car's section Sx
        /// </summary>
        public float aeroSx
        {
            get { return m_car.aeroSx; }
            set
            {
                m_car.aeroSx = value;
                m_carDesc.aero.sx = value;
            }
        }
        /// <summary>
        /// Aerodynamics total downforce coefficient of front wheels Kdfl+Kdfr
        /// </summary>
        public float aeroFrontDownforce
        {
            get { return m_car.aeroFrontDownforce; }
            set
            {
                m_car.aeroFrontDownforce = value;
                m_carDesc.aero.frontDownforce = value;
            }
        }
        /// <summary>
        /// Aerodynamics total downforce coefficient of rear wheels Kdrl+Kdrr
        /// </summary>
        public float aeroRearDownforce
        {
            get { return m_car.aeroRearDownforce; }
            set
            {
                m_car.aeroRearDownforce = value;
                m_carDesc.aero.rearDownforce = value;
            }
        }
        /// <summary>
        /// Engine starter state (on/off)
        /// </summary>
        public float starter
        {
            get { return m_car.starter; }
            set { m_car.starter = value; }
        }
        /// <summary>
        /// Engine ignition state (on/off)
        /// </summary>
        public bool ignition
        {
            get { return m_car.ignition; }
            set { m_car.ignition = value; }
        }
        /// <summary>
        /// RPM when engine will not work even if you try to start it
        /// </summary>
        public float engineCutRPM
        {
            get { return m_car.engineCutRPM; }
            set { 
                m_carDesc.engine.cutRPM = value;
                m_car.engineCutRPM = value;
            }
        }
        /// <summary>
        /// Starter is not able to rise RPM above this value
        /// </summary>
        public float starterMaxRPM
        {
            get { return m_car.starterMaxRPM; }
            set { m_car.starterMaxRPM = value; }
        }
        /// <summary>
        /// Engine horse power is > 0 (engine is on)
        /// </summary>
        public bool isEngineWorks
        {
            get { return m_car.isEngineWorks; }
        }
        /// <summary>
        /// Engine RPM below which engine will off
        /// </summary>
        public float engineIdleRPM
        {
            get { return m_car.engineIdleRPM; }
            set {
                m_carDesc.engine.idleRPM = value;
                m_car.engineIdleRPM = value;
            }
        }

        /// <summary>
        /// Vehicle velocity m/s
        /// </summary>
		public Vector3 velocity
        {
            get { return getRigidbody.velocity; }
            set { getRigidbody.velocity = value; }
        }

        /// <summary>
        /// Vehicle angular velocity
        /// </summary>
        public Vector3 angularVelocity
        {
            get { return getRigidbody.angularVelocity; }
            set { getRigidbody.angularVelocity = value; }
        }

		/// <summary>
		/// The component is cached on first access and looked up again if the cached reference
		/// becomes null after Unity destroys it.
		/// </summary>
		public Transform getTransform 
		{
			get 
			{ 
				if(!m_cachedTransform)
				{
					m_cachedTransform = gameObject.transform;
				}
				return m_cachedTransform;
			}
		}
		public Rigidbody getRigidbody 
		{
			get 
			{ 
				if(!m_cachedRigidbody)
				{
					m_cachedRigidbody = GetComponent<Rigidbody>();
				}
				return m_cachedRigidbody;
			}
		}

		public void ShutdownEngine()
		{
			m_car.ShutdownEngine();
		}
			
		/// <summary>
		/// Used as the default onGearChange handler.
		/// </summary>
		static void dummy(int i) {}

        public delegate void OnGearChange(int change);
        /// <summary>
        /// A no-op default, so GearUp and GearDown can invoke the delegate without a null check,
        /// unless it is set to null.
        /// </summary>
        public OnGearChange onGearChange = dummy;

		public void GearUp()
		{
			// Listeners are notified before the native shift takes place.
			onGearChange(1);
			m_car.GearUp();
		}

		public void GearDown()
		{
			onGearChange(-1);
			m_car.GearDown();
		}

        public CarDesc GetCarDescRef()
        {
            return m_carDesc;
        }

        public void GetCarDesc(out CarDesc desc)
        {
            desc = new CarDesc();
            // Returns an independent copy. GetCarDescRef returns the live descriptor, and edits
            // made through it take effect only after ApplyCarDesc.
            desc.CopyFrom(m_carDesc);
        }

        public void SetCarDesc(CarDesc desc, bool apply)
        {
            // Values are copied into the existing descriptor. With apply false the native car
            // keeps its old settings until ApplyCarDesc is called.
            m_carDesc.CopyFrom(desc);
            if(apply)
            {
                ApplyCarDesc();
            }
        }

         /// <summary>
        /// Set ray tracer to use custom ray tracing implementation
        /// </summary>
        public void SetRayTracer(IRayTracer rayTracer)
        {
            m_rayTracer = rayTracer;
        }

        /// <summary>
        /// Set or remove hitch trailer from either tractor or trailer.
        /// If trailer is null, then hitch removed.
        /// <para>Trailer should have "invisible" rigidbody in the center of masses - position is important, 
        /// orientation is not.</para>
        /// <para>Car descriptions for each body will have it's own weights.</para>
        /// </summary>
        /// <param name="trailer">Trailer, one object is able to host only ine trailer, null to remove</param>
        /// <param name="loc1">Hitch object coordinates in tractor coordinate space</param>
        /// <param name="loc2">Hitch object coordinates in trailer coordinate space</param>
        /// <param name="spring">Spring stiffness - larger number give more stiff joint and faster simulation</param>
        /// <param name="damper">Damping amount</param>
        /// <param name="horAngLimit">Horizontal angle limit in radians</param>
        /// <param name="screwAngLimit">Screw angular limit in radians (around hitch block vertical axis, positive or negative)</param>
        /// <param name="hillAngLimit">Hill angular limit in radians (around hitch block horizontal axis, positive or negative)</param>
        public void SetTrailer(Car trailer, Vector3 loc1, Vector3 loc2, float spring, float damper, float horAngLimit, float screwAngLimit, float hillAngLimit)
        {
            TrailerJoint tj = new TrailerJoint();
            // A null trailer passes a zero pointer, which removes the hitch.
            tj.trailer = trailer != null ? trailer.m_car.GetNativePtr() : IntPtr.Zero;
            tj.loc1 = loc1;
            tj.loc2 = loc2;
            tj.spring = spring;
            tj.damper = damper;
            tj.horAngLimit = horAngLimit;
            tj.screwAngLimit = screwAngLimit;
            tj.hillAngLimit = hillAngLimit;
            m_car.SetTrailerJoint(tj);
        }

        /// <summary>
        /// Get current visual wheels steering angle, relative to the front lock angle
        /// </summary>
        public float GetSteer()
        {
            // Radians are converted to degrees and divided by frontLock in degrees, giving a
            // fraction of full lock. For example, 15 degrees at a 30 degree lock returns 0.5. A
            // frontLock of zero makes this divide by zero.
            return m_car.steerAngle * Mathf.Rad2Deg / m_carDesc.frontSuspension.frontLock;
        }

        /// <summary>
        /// Set visual wheels steering angle 
        /// </summary>
        public void SetSteer(float steer, bool useAssistent)
        {
            if(useAssistent)
            {
                // frontLock is stored in degrees and converted to radians for the native call. The
                // assisted mode also takes the frame's deltaTime.
                NativeAPI.CX_CarSteerAssistent(m_car.GetNativePtr(), steer, m_carDesc.frontSuspension.frontLock * Mathf.Deg2Rad, Time.deltaTime);
            } 
            else
            {
                NativeAPI.CX_CarSteerAbsolute(m_car.GetNativePtr(), steer,  m_carDesc.frontSuspension.frontLock * Mathf.Deg2Rad);
            }
        }

		/// <summary>
		/// Current drift status (drift mode). If true, it indicates that drift mode is on.
		/// <para>Drift mode is a separate behaviour of car dynamics for special cases while drifting.
        /// It works only if any of tracing wheels have contact with surface. Default value is false.</para>
		/// </summary>
        /// <returns>
        /// True if drifting.
        /// </returns>
        public bool driftMode
        {
            get { return NativeAPI.CX_IsDriftMode(); }
            set { NativeAPI.CX_SetDriftMode(value); }
        }

        /// <summary>
        /// Change car engine power graph to max torque in NM under RPM
        /// </summary>
        /// <param name="tor">
        /// Max engine torque
        /// </param>
        /// <param name="rpm">
        /// RPM of max engine torque
        /// </param>
        public void SetEngineMaxTorque(float tor, float rpm)
        {
            m_carDesc.engine.maxTorque = tor;
            m_carDesc.engine.maxTorqueRPM = rpm;
            m_car.SetEngineMaxTorque(tor, rpm);
        }

        /// <summary>
        /// Set engine torque curve param - number of samples
        /// </summary>
        public void SetEngineTorqueCurveNumSamples(int nsamples)
        {
            m_car.SetEngineTorqueCurveNumSamples(nsamples);
        }

        /// <summary>
        /// Set engine torque curve sample
        /// </summary>
        public void SetEngineTorqueCurveSample(int i, float rpm, float tor)
        {
            m_car.SetEngineTorqueCurveSample(i, rpm, tor);
        }

        /// <summary>
        /// Finalize engine torque curve
        /// </summary>
        public void SetEngineTorqueCurveFinalize()
        {
            m_car.SetEngineTorqueCurveFinalize();
        }

        /// <summary>
        /// Set clutch map curve param - number of samples
        /// </summary>
        public void SetClutchMapCurveNumSamples(int nsamples)
        {
            m_car.SetClutchMapCurveNumSamples(nsamples);
        }

        /// <summary>
        /// Set clutch map curve sample
        /// </summary>
        /// <param name="clutch_pedal">in [0..1] range</param>
        /// <param name="clutch_pedal_remap">in [0..1] range</param>
        public void SetClutchMapCurveSample(int i, float clutch_pedal, float clutch_pedal_remap)
        {
            m_car.SetClutchMapCurveSample(i, clutch_pedal, clutch_pedal_remap);
        }

        /// <summary>
        /// Finalize clutch pedal map curve
        /// </summary>
        public void SetClutchMapCurveFinalize()
        {
            m_car.SetClutchMapCurveFinalize();
        }

        IWheel[] m_cachedWheels = new IWheel[maxNumberOfWheels];

        public IWheel GetWheel(WheelIndex i)
        {
            int ii = (int)i;
            // Native wheel handles are fetched once and cached. The index must be in the range
            // 0..7 (maxNumberOfWheels).
            if (m_cachedWheels[ii] == null)
                m_cachedWheels[ii] = m_car.GetWheel(ii);
            return m_cachedWheels[ii];
        }

        /// <summary>
        /// Get engine turbo parameters
        /// <para>If the car has not turbo parameters, all values will be zerro</para>
        /// </summary>
        public void GetEngineTurboParams(out float maxTurboPressure, out float curTurboPressure, out float blowOff)
        {
            m_car.GetEngineTurboParams(out maxTurboPressure, out curTurboPressure, out blowOff);
        }

        /// <summary>
        /// Simulates dyno test in RPM vicinity - calculates WHP and engine HP at given RPM
        /// </summary>
        /// <param name="rpm">RPM</param>
        /// <param name="torq">Torque in Nm</param>
        /// <param name="hp">Engine horsepower</param>
        /// <param name="whp">WHP</param> 
        public void GetDynoGraphAtRPM(float rpm, out float torq, out float hp, out float whp)
        {
            m_car.GetDynoGraphAtRPM(rpm, out torq, out hp, out whp);
        }

        /// <summary>
        /// Reset transmission parameters: gear -> neutral, clutch -> 0
        /// </summary>
        public void ResetTransmission()
        {
            m_car.ResetTransmission();
        }

        /// <summary>
        /// Set gear ratio
        /// </summary>
        public void SetGearRatio(int num, float val)
        {
            m_car.SetGearRatio(num, val);
            // Native slot 0 is reverse and slot i + 1 is gears[i], as ApplyCarDesc writes them.
            if (num == 0)
                m_carDesc.gearBox.gearR = val;
            else
                m_carDesc.gearBox.gears[num - 1] = val;
        }

        /// <summary>
        /// Get gear ratio
        /// </summary>
        public float GetGearRatio(int num)
        {
            return m_car.GetGearRatio(num);
        }

		void Reset()
		{
			m_simpleSimulation = false;
            m_integrationSteps = 10;
            m_carDesc.Reset();
        }

        void Awake()
        {
			m_car = CarNativeProxy.Create();
			m_car.integrationSteps = m_integrationSteps;
			m_car.simpleMode = m_simpleSimulation;
			// Wheel slots pair as front (0, 1), rear (2, 3), rear1 (4, 5) and rear2 (6, 7). These
			// must match the WheelIndex integer values used by GetWheel.
			m_car.SetFront(0, 1);
			m_car.SetRear(2, 3);
            m_car.SetRear1(4, 5);
            m_car.SetRear2(6, 7);

            m_rayTracer = new DefaultRayTracer(m_rayTracerMask);

            // ApplyCarDesc runs before SetWheel, so wheel positions are not known during the first
            // center-of-mass pass. SetWheel recomputes it.
            ApplyCarDesc();

            SetWheel(WheelIndex.FrontLeft, m_frontLeftWheel);
            SetWheel(WheelIndex.FrontRight, m_frontRightWheel);
            SetWheel(WheelIndex.RearLeft, m_rearLeftWheel);
            SetWheel(WheelIndex.RearRight, m_rearRightWheel);
            SetWheel(WheelIndex.Rear1Left, m_rear1LeftWheel);
            SetWheel(WheelIndex.Rear1Right, m_rear1RightWheel);
            SetWheel(WheelIndex.Rear2Left, m_rear2LeftWheel);
            SetWheel(WheelIndex.Rear2Right, m_rear2RightWheel);
		}

		/// <summary>
		/// The body state is pushed again here, after all Awake calls, so it carries the rigidbody
		/// values in effect at start.
		/// </summary>
		void Start()
        { 
            SetRigidbody(); 
        }

        void Update()
        {
            _movingPlatform.Update(Time.deltaTime);
        }

        public int WheelsOnRoad()
        {
            int ret = 0;
            // Only the first four wheel slots (front and rear axles) are counted. Rear1 and rear2
            // are not included.
            for (int i = 0; i < 4; ++i)
            {
                if (NativeAPI.CX_CarIsWheelOnGround(m_car.GetNativePtr(), i))
                {
                    ++ret;
                }
            }
            return ret;
        }

		void OnEnable()
		{
            Simulator.AddCar(this);
            // The car is registered with the managed Simulator before the native list. OnDisable
            // removes it in reverse order.
            NativeAPI.CX_AddCar(m_car.GetNativePtr());
		}

		void OnDisable()
		{
            NativeAPI.CX_RemoveCar(m_car.GetNativePtr());
            Simulator.RemoveCar(this);
		}

        void OnDestroy()
		{
			CarNativeProxy.Destroy(m_car);
		}

        /// <summary>
        /// Set wheel structure of car. You have to create each wheel separately, including parameters like wheel radius, suspension, etc. 
		/// If transform of wheel is null, then wheel is inactive.
        /// </summary>
        public void SetWheel(WheelIndex wheelIndex, Transform wheelTransform)
		{
			// The accessor of the previously assigned wheel transform is unlinked from this car
			// before the new transform is bound.
			Transform oldWhTransform = GetWheelTransform(wheelIndex);
            if(oldWhTransform)
			{
				var acc = oldWhTransform.GetComponentInChildren<WheelAccessor>();
				if(acc)
				{
					acc.car = null;
				}
			}

			IWheel nativeWheel = GetWheel(wheelIndex);
			// The wheel is disabled first, so passing a null transform leaves it inactive while
			// keeping the old field value.
			nativeWheel.enabled = false;
			if (wheelTransform)
			{
				switch (wheelIndex)
				{
				case WheelIndex.FrontLeft :
					m_frontLeftWheel = wheelTransform;
					break;
				case WheelIndex.FrontRight :
					m_frontRightWheel = wheelTransform;
					break;
				case WheelIndex.RearLeft :
					m_rearLeftWheel = wheelTransform;
					break;
				case WheelIndex.RearRight :
					m_rearRightWheel = wheelTransform;
					break;
				case WheelIndex.Rear1Left :
					m_rear1LeftWheel = wheelTransform;
					break;
				case WheelIndex.Rear1Right :
					m_rear1RightWheel = wheelTransform;
					break;
				case WheelIndex.Rear2Left :
					m_rear2LeftWheel = wheelTransform;
					break;
				case WheelIndex.Rear2Right :
					m_rear2RightWheel = wheelTransform;
					break;
				}

				nativeWheel.enabled = true;
				// A wheel whose right axis faces away from the car's right axis (dot product not
				// above zero) is marked left-handed.
				nativeWheel.leftHanded = !(Vector3.Dot(wheelTransform.right, getTransform.right) > 0);
                // topPos is the wheel's local position at the moment it is assigned, so the wheel
                // transform must be at its rest position when SetWheel runs.
                nativeWheel.topPos = wheelTransform.localPosition;

                var acc = wheelTransform.GetComponentInChildren<WheelAccessor>();
                if(acc)
				{
					acc.car = this;
					acc.wheelIndex = wheelIndex;
				}
			}
            // Wheel positions may feed the center-of-mass calculation, so the body is refreshed
            // after each wheel change.
            SetRigidbody();
        }

        public Transform GetWheelTransform(WheelIndex wheelIndex)
		{
            switch (wheelIndex)
            {
                case WheelIndex.FrontLeft: return m_frontLeftWheel;
                case WheelIndex.FrontRight: return m_frontRightWheel;
                case WheelIndex.RearLeft: return m_rearLeftWheel;
                case WheelIndex.RearRight: return m_rearRightWheel;
                case WheelIndex.Rear1Left: return m_rear1LeftWheel;
                case WheelIndex.Rear1Right: return m_rear1RightWheel;
                case WheelIndex.Rear2Left: return m_rear2LeftWheel;
                case WheelIndex.Rear2Right: return m_rear2RightWheel;
            }
            return null;
		}

		public void UpdateWheels()
		{
			m_car.UpdateWheels(getTransform.localToWorldMatrix);

			UpdateWheelTransform(WheelIndex.FrontLeft, m_frontLeftWheel);
			UpdateWheelTransform(WheelIndex.FrontRight, m_frontRightWheel);
			UpdateWheelTransform(WheelIndex.RearLeft, m_rearLeftWheel);
			UpdateWheelTransform(WheelIndex.RearRight, m_rearRightWheel);
			UpdateWheelTransform(WheelIndex.Rear1Left, m_rear1LeftWheel);
			UpdateWheelTransform(WheelIndex.Rear1Right, m_rear1RightWheel);
			UpdateWheelTransform(WheelIndex.Rear2Left, m_rear2LeftWheel);
			UpdateWheelTransform(WheelIndex.Rear2Right, m_rear2RightWheel);
		}

		void OnDrawGizmos()
		{
            Bounds bounds = m_carDesc.weight.bounds;
			// Percentages run from the centre of the bounds: 0 is the middle, 100 the right, top or
			// front edge and -100 the other one.
			float right = bounds.center.x + bounds.extents.x * m_carDesc.weight.rightPercent * 0.01f;
			float up = bounds.center.y + bounds.extents.y * m_carDesc.weight.upPercent * 0.01f;
			float front = bounds.center.z + bounds.extents.z * m_carDesc.weight.frontPercent * 0.01f;
			Gizmos.matrix = getTransform.localToWorldMatrix;
			Gizmos.DrawWireSphere(new Vector3(right, up, front), 0.1f);
            Gizmos.DrawWireCube(bounds.center, bounds.size);
		}

        /// <summary>
        /// Apply all settings from CarDesc
        /// </summary>
        public void ApplyCarDesc()
        {
            // Mass, center of mass and inertia are pushed before the wheels and other settings.
            SetRigidbody();
            // wheels
            ApplySuspDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontSuspension);
            ApplySuspDescToWheel(WheelIndex.FrontRight, m_carDesc.frontSuspension);
            ApplySuspDescToWheel(WheelIndex.RearLeft, m_carDesc.rearSuspension);
            ApplySuspDescToWheel(WheelIndex.RearRight, m_carDesc.rearSuspension);
            ApplySuspDescToWheel(WheelIndex.Rear1Left, m_carDesc.rear1Suspension);
            ApplySuspDescToWheel(WheelIndex.Rear1Right, m_carDesc.rear1Suspension);
            ApplySuspDescToWheel(WheelIndex.Rear2Left, m_carDesc.rear2Suspension);
            ApplySuspDescToWheel(WheelIndex.Rear2Right, m_carDesc.rear2Suspension);
            // suspensions
            m_car.ackerman = m_carDesc.frontSuspension.ackerman * 0.01f;
            m_car.frontStabSpringCoef = m_carDesc.frontSuspension.stabilizer;
            m_car.rearStabSpringCoef = m_carDesc.rearSuspension.stabilizer;
            m_car.frontSuspensionType = m_carDesc.frontSuspension.suspType;
            m_car.rearSuspensionType = m_carDesc.rearSuspension.suspType;
            // tyres: the widths first, as the wheels' radius and mass are worked out from them
            m_car.SetFrontTyreType(m_carDesc.frontTyre.tyreType, m_carDesc.frontTyre.width, m_carDesc.frontTyre.profile);
            m_car.SetRearTyreType(m_carDesc.rearTyre.tyreType, m_carDesc.rearTyre.width, m_carDesc.rearTyre.profile);
            m_car.SetRear1TyreType(m_carDesc.rear1Tyre.tyreType, m_carDesc.rear1Tyre.width, m_carDesc.rear1Tyre.profile);
            m_car.SetRear2TyreType(m_carDesc.rear2Tyre.tyreType, m_carDesc.rear2Tyre.width, m_carDesc.rear2Tyre.profile);
            ApplyTyreDescToWheel(WheelIndex.FrontLeft, m_carDesc.frontTyre);
            ApplyTyreDescToWheel(WheelIndex.FrontRight, m_carDesc.frontTyre);
            ApplyTyreDescToWheel(WheelIndex.RearLeft, m_carDesc.rearTyre);
            ApplyTyreDescToWheel(WheelIndex.RearRight, m_carDesc.rearTyre);
            ApplyTyreDescToWheel(WheelIndex.Rear1Left, m_carDesc.rear1Tyre);
            ApplyTyreDescToWheel(WheelIndex.Rear1Right, m_carDesc.rear1Tyre);
            ApplyTyreDescToWheel(WheelIndex.Rear2Left, m_carDesc.rear2Tyre);
            ApplyTyreDescToWheel(WheelIndex.Rear2Right, m_carDesc.rear2Tyre);
			// brakes
            m_car.brakeFrontBalance = m_carDesc.brakes.frontPercent * 0.01f;
            m_car.brakeTorque = m_carDesc.brakes.maxTorque;
            m_car.useABS = m_carDesc.brakes.useABS;
            // engine
            if (m_carDesc.engine.torqueCurveSamples.Length == 0)
            {
                m_car.SetEngineMaxTorque(m_carDesc.engine.maxTorque, m_carDesc.engine.maxTorqueRPM);
            }
            else
            {
                m_car.SetEngineTorqueCurveNumSamples(m_carDesc.engine.torqueCurveSamples.Length);
                for (int i = 0; i < m_carDesc.engine.torqueCurveSamples.Length; ++i)
                {
                    CarDesc.TorqueCurveSample smp = m_carDesc.engine.torqueCurveSamples[i];
                    m_car.SetEngineTorqueCurveSample(i, smp.rpm, smp.torque);
                }
                m_car.SetEngineTorqueCurveFinalize();
            }
            // An empty clutch map table leaves the native clutch mapping as it is.
            if (m_carDesc.transmission.clutchMapCurveSamples.Length > 0)
            {
                m_car.SetClutchMapCurveNumSamples(m_carDesc.transmission.clutchMapCurveSamples.Length);
                for (int i = 0; i < m_carDesc.transmission.clutchMapCurveSamples.Length; ++i)
                {
                    CarDesc.ClutchMapCurveSample smp = m_carDesc.transmission.clutchMapCurveSamples[i];
                    m_car.SetClutchMapCurveSample(i, smp.clutchPedal, smp.clutchPedalRemap);
                }
                m_car.SetClutchMapCurveFinalize(); 
            }

            m_car.engineBrakeTorqueRatio = m_carDesc.engine.brakeTorqueRatio;
            m_car.engineInertiaRatio = m_carDesc.engine.inertiaRatio;
            m_car.engineRevLimiter = m_carDesc.engine.revLimiter;
            m_car.engineIdleRPM = m_carDesc.engine.idleRPM;
            m_car.engineCutRPM = m_carDesc.engine.cutRPM;
            // These go through the properties and not m_car, so the turbo pressure sent to native
            // is zero whenever turboCharged is false.
            engineTurboCharged = m_carDesc.engine.turboCharged;
            engineTurboPressure = m_carDesc.engine.turboPressure;
            m_car.useTC = m_carDesc.engine.useTC;
            // transmission
            m_car.gearType = m_carDesc.transmission.gearType;
            m_car.gearShifting = m_carDesc.transmission.gearShiftType;
            m_car.gearBoxUpLimitRPM = m_carDesc.gearBox.gearUpRPM;
            m_car.gearBoxDownLimitRPM = m_carDesc.gearBox.gearDownRPM;
            m_car.gearShiftingDelay = m_carDesc.gearBox.gearShiftingDelay;
            m_car.standingStartRPMDown = m_carDesc.gearBox.standingStartRPMDown;
            m_car.standingStartRPMUp = m_carDesc.gearBox.standingStartRPMUp;
            m_car.viscoDiffCoef = m_carDesc.transmission.diffLockCoef;
            m_car.diffLossCoef = m_carDesc.transmission.diffLossCoef;
            m_car.transmissionLossCoef = m_carDesc.transmission.transmissionLossCoef;
            m_car.clutchMaxTorque = m_carDesc.transmission.clutchMaxTorque;
            m_car.finaldrive = m_carDesc.gearBox.finalDrive;
            // numGears is set before any ratio, so the native side has room for every slot written
            // below.
            m_car.numGears = m_carDesc.gearBox.gears.Length;
            // Native slot 0 is reverse and is forced negative whatever sign gearR has. Forward
            // gears follow from slot 1, so native indices are shifted by one from gearBox.gears.
            // For example, gears[0] goes to native gear 1.
            m_car.SetGearRatio(0, -Mathf.Abs(m_carDesc.gearBox.gearR));
            for (int i = 0; i < m_carDesc.gearBox.gears.Length; ++i) 
                m_car.SetGearRatio(i + 1, m_carDesc.gearBox.gears[i]);

            // aeroodynamics
            m_car.aeroCx = m_carDesc.aero.cx;
            m_car.aeroSx = m_carDesc.aero.sx;
            m_car.aeroFrontDownforce = m_carDesc.aero.frontDownforce;
            m_car.aeroRearDownforce = m_carDesc.aero.rearDownforce;
        }

		void SetRigidbody()
		{
            //weight

            getRigidbody.useGravity = false;
            getRigidbody.mass = m_carDesc.weight.mass;
            // Bounds and percentages come from the descriptor. The native proxy turns them into a
            // local center of mass. This must follow SetWheel when the calc-from-wheels flags are
            // set, so each SetWheel calls SetRigidbody again.
            getRigidbody.centerOfMass = m_car.CalcCenterMassLocalSpace(m_carDesc.weight.rightPercent, m_carDesc.weight.calcRightCenterMassFromWheels,
                m_carDesc.weight.frontPercent, m_carDesc.weight.calcFrontCenterMassFromWheels, m_carDesc.weight.upPercent, m_carDesc.weight.bounds);
            Vector3 boundsSize = m_carDesc.weight.bounds.size;
            Inertia inertia = m_car.CalcInertia(m_carDesc.weight.mass, boundsSize.x, boundsSize.y, boundsSize.z);
            getRigidbody.inertiaTensor = inertia;

			RigidBodyDesc rbd = new RigidBodyDesc();
			rbd.mass = m_carDesc.weight.mass;
			rbd.localCenterMass = getRigidbody.centerOfMass;
			rbd.inertia = inertia;
			rbd.velocity = getRigidbody.velocity;
			rbd.angularVelocity = getRigidbody.angularVelocity;
			rbd.localToWorldMatrix = getTransform.localToWorldMatrix;
			m_car.SetRigidBody(ref rbd);
		}

        void ApplySuspDescToWheel(WheelIndex wheelIndex, CarDesc.Suspension suspDesc)
        {
            IWheel wheel = GetWheel(wheelIndex);
            wheel.maxSpringLen = suspDesc.springLength;
            wheel.springCoef = suspDesc.stiffness;
            wheel.fastBump = suspDesc.fastBump;
            wheel.slowBump = suspDesc.slowBump;
            wheel.fastRebound = suspDesc.fastRebound;
            wheel.slowRebound = suspDesc.slowRebound;
            wheel.camber = suspDesc.camber;
            wheel.toeIn = suspDesc.toeIn;
            if (suspDesc is CarDesc.SteerSuspension)
            {
                wheel.caster = (suspDesc as CarDesc.SteerSuspension).caster;
            }
        }

        void ApplyTyreDescToWheel(WheelIndex wheelIndex, CarDesc.Tyre tyre)
        {
            IWheel wheel = GetWheel(wheelIndex);
            // Radius in metres = rim radius + sidewall height. The rim diameter is in inches
            // (0.0254 m each) and the sidewall is width times profile percent. Example: 17 in rim,
            // 0.225 m width, 45% profile gives 0.2159 + 0.10125 = 0.31715 m.
            wheel.radius = tyre.discDiam * 0.5f * 0.0254f + wheel.width * (tyre.profile * 0.01f);
            // A tyre mass of zero or below means derive it as 1000 * r^2 * width. Example: r =
            // 0.317, width = 0.225 gives about 22.6. The radius must be set on the line above
            // first because this formula reads it back.
            wheel.mass = tyre.mass > 0 ? tyre.mass : (1000 * (wheel.radius * wheel.radius * wheel.width));
            wheel.frictionMultiplier = tyre.frictionMultiplier;
            wheel.tyrePressure = tyre.pressure;
        }

		void UpdateWheelTransform(WheelIndex wheelIndex, Transform wheelTransform)
		{
            IWheel wheel = GetWheel(wheelIndex);
			if (wheel.enabled && wheelTransform)
			{
				Quaternion nRot;
				Vector3 pos;
				wheel.GetRotationAndPosition(out nRot, out pos);
				wheel.lastPosition = pos;
				wheelTransform.position = pos;
				wheelTransform.rotation = nRot;
			}
		}

        public void PreSimulation()
        {
            // With position integration on, the native side keeps its own body state, and the
            // Unity body is only pushed once in SetRigidbody. Otherwise the native side is
            // re-seeded from Unity every step.
            if (!m_car.positionIntegration)
            {
				RigidBodyDesc rbd = new RigidBodyDesc();
                rbd.mass = getRigidbody.mass;
                rbd.localCenterMass = getRigidbody.centerOfMass;
				rbd.inertia = new Inertia(getRigidbody.inertiaTensor);
                // The simulation sees velocity relative to the moving platform. PostSimulation
                // adds the platform velocity back, so the two must use the same
                // _movingPlatform.velocity within one step.
                rbd.velocity = getRigidbody.velocity - _movingPlatform.velocity;
                rbd.angularVelocity = getRigidbody.angularVelocity;
                rbd.localToWorldMatrix = getTransform.localToWorldMatrix;
                m_car.SetRigidBody(ref rbd);
            }

            for (int i = 0; i < maxNumberOfWheels; i++)
            {
                IWheel wheel = GetWheel((WheelIndex)i);
                // Wheels without a transform stay disabled (see SetWheel) and take no ray trace.
                if (!wheel.enabled)
                    continue;
                Vector3_d src, dest;
                if (wheel.GetRayTracePoints(out src, out dest))
                {
                    RayTraceInfo rti;
                    // lastPosition is the wheel pose written in UpdateWheelTransform, so ray
                    // tracing uses the previous step's pose.
                    bool ray_res = m_rayTracer.RayTrace(src, dest, wheel.lastPosition, wheel.radius, (WheelIndex)i, out rti);
                    wheel.SetRayTraceResult(ray_res, rti);
                }
                // Only wheel index 0 (front left) feeds frontWheelTracePoint. src is assigned even
                // when the ray is not traced, because GetRayTracePoints has an out parameter.
                if (i == 0)
                {
                    frontWheelTracePoint = src;
                }
            }
        }

        public void PostSimulation()
        {
            if (!m_car.positionIntegration)
            {
                Vector3 fdt;
                Vector3 mFdt;
                m_car.GetTotals(out fdt, out mFdt);
                // A NaN torque from the simulation skips both the torque and the force for this
                // step. This keeps NaN out of the rigidbody state, where it would persist.
                if (float.IsNaN(mFdt.x) || float.IsNaN(mFdt.y) || float.IsNaN(mFdt.z))
                {
                    return;
                }

                // The totals are already force and torque multiplied by time, so they are applied
                // as impulses and not scaled by the physics timestep again.
                getRigidbody.AddTorque(mFdt, ForceMode.Impulse);
                getRigidbody.AddForce(fdt, ForceMode.Impulse);
            } 
            else 
            {
                RigidBodyDesc rbd = new RigidBodyDesc();
                m_car.GetRigidBody(ref rbd);
                getRigidbody.mass = rbd.mass;
                getRigidbody.inertiaTensor = rbd.inertia;
                // This re-adds the platform velocity subtracted in PreSimulation, restoring a
                // world-space velocity on the rigidbody.
                getRigidbody.velocity = rbd.velocity + _movingPlatform.velocity;
                getRigidbody.angularVelocity = rbd.angularVelocity;
                Matrix4x4 m = rbd.localToWorldMatrix;
                // The translation column of the native matrix gives the position. Its forward
                // (third) and up (second) columns rebuild the rotation.
                getRigidbody.position = new Vector3(m.m03, m.m13, m.m23);
                getRigidbody.rotation = Quaternion.LookRotation(new Vector3(m.m02, m.m12, m.m22), new Vector3(m.m01, m.m11, m.m21));

                // The transform is written as well as the rigidbody so that wheel posing via
                // localToWorldMatrix in this frame sees the new pose at once.
                getTransform.position = getRigidbody.position;
                getTransform.rotation = getRigidbody.rotation;
            }
        }

		public void GetTotals(out Vector3 Fdt, out Vector3 MFdt)
		{
			m_car.GetTotals(out Fdt, out MFdt);
		}

		/// <summary>
		/// Enables or disables native simulation
		/// </summary>
		public bool activeX
		{
			get { return m_car.active; }
			set { m_car.active = value; }
		}

        /// <summary>
        /// The position of front left tracing wheel in local coordinates
        /// </summary>
        [NonSerialized]
        public Vector3_d frontWheelTracePoint;
    }
}
