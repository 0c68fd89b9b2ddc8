// Stand-in for the PelvaLix car-physics library: the serialized car description (defaults: a plain road car).
using System;
using System.Reflection;
using UnityEngine;

namespace PelvaLix
{
    [Serializable]
    public class CarDesc
    {
        [Serializable]
        public struct TorqueCurveSample { public float rpm, torque; }

        [Serializable]
        public struct ClutchMapCurveSample { public float clutchPedal, clutchPedalRemap; }

        [Serializable]
        public class Weight
        {
            public float mass;
            public Bounds bounds;
            public float rightPercent, frontPercent, upPercent;
            public bool calcRightCenterMassFromWheels, calcFrontCenterMassFromWheels;
        }

        [Serializable]
        public class Suspension
        {
            public float springLength, stiffness, fastBump, slowBump, fastRebound, slowRebound, camber, toeIn, stabilizer;
            public SuspensionType suspType;
        }

        [Serializable]
        public class SteerSuspension : Suspension
        {
            // caster and frontLock in degrees, ackerman in percent
            public float caster, ackerman, frontLock;
        }

        [Serializable]
        public class Tyre
        {
            public TyreType tyreType;
            // width in metres, profile in percent of width, discDiam in inches, mass in kg (0: derived), pressure in bar
            public float width, profile, discDiam, mass, frictionMultiplier, pressure;
        }

        [Serializable]
        public class Brakes
        {
            public float frontPercent, maxTorque;
            public bool useABS;
        }

        [Serializable]
        public class Engine
        {
            public float maxTorque, maxTorqueRPM;
            public TorqueCurveSample[] torqueCurveSamples = new TorqueCurveSample[0];
            public float brakeTorqueRatio, inertiaRatio, revLimiter, idleRPM, cutRPM;
            public bool turboCharged;
            public float turboPressure;
            public bool useTC;
        }

        [Serializable]
        public class Transmission
        {
            public GearType gearType;
            public GearShiftType gearShiftType;
            public float clutchMaxTorque, diffLockCoef, diffLossCoef, transmissionLossCoef;
            public ClutchMapCurveSample[] clutchMapCurveSamples = new ClutchMapCurveSample[0];
        }

        [Serializable]
        public class GearBox
        {
            public float finalDrive, gearUpRPM, gearDownRPM, gearShiftingDelay, standingStartRPMDown, standingStartRPMUp;
            public float[] gears = new float[0];
            public float gearR;
        }

        [Serializable]
        public class Aero
        {
            public float cx, sx, frontDownforce, rearDownforce;
        }

        public Weight weight;
        public SteerSuspension frontSuspension;
        public Suspension rearSuspension, rear1Suspension, rear2Suspension;
        public Tyre frontTyre, rearTyre, rear1Tyre, rear2Tyre;
        public Brakes brakes;
        public Engine engine;
        public Transmission transmission;
        public GearBox gearBox;
        public Aero aero;

        public CarDesc()
        {
            Reset();
        }

        public void Reset()
        {
            weight = new Weight {
                mass = 1200f, bounds = new Bounds(new Vector3(0f, 0.65f, 0f), new Vector3(1.8f, 1.4f, 4.3f)),
                rightPercent = 50f, frontPercent = 55f, upPercent = 30f };
            frontSuspension = new SteerSuspension { caster = 3f, ackerman = 100f, frontLock = 35f };
            rearSuspension = new Suspension();
            rear1Suspension = new Suspension();
            rear2Suspension = new Suspension();
            foreach (var s in new[] { frontSuspension, rearSuspension, rear1Suspension, rear2Suspension })
            {
                s.springLength = 0.2f;
                s.stiffness = 35000f;
                s.fastBump = 3000f;
                s.slowBump = 1500f;
                s.fastRebound = 4000f;
                s.slowRebound = 2000f;
                s.stabilizer = 1f;
            }
            frontTyre = NewTyre();
            rearTyre = NewTyre();
            rear1Tyre = NewTyre();
            rear2Tyre = NewTyre();
            brakes = new Brakes { frontPercent = 60f, maxTorque = 3000f, useABS = true };
            engine = new Engine {
                maxTorque = 300f, maxTorqueRPM = 4500f, brakeTorqueRatio = 15f, inertiaRatio = 100f,
                revLimiter = 7000f, idleRPM = 900f, cutRPM = 500f };
            transmission = new Transmission {
                gearType = GearType.Automatic, gearShiftType = GearShiftType.Sequential,
                clutchMaxTorque = 600f, diffLossCoef = 3f, transmissionLossCoef = 10f };
            gearBox = new GearBox {
                finalDrive = 3.9f, gearUpRPM = 6500f, gearDownRPM = 3000f, gearShiftingDelay = 0.3f,
                standingStartRPMDown = 2000f, standingStartRPMUp = 4000f,
                gears = new[] { 3.5f, 2.1f, 1.45f, 1.1f, 0.9f }, gearR = 3.3f };
            aero = new Aero { cx = 0.32f, sx = 2.1f };
        }

        static Tyre NewTyre()
        {
            return new Tyre { tyreType = TyreType.Road, width = 0.205f, profile = 55f, discDiam = 16f, frictionMultiplier = 1f, pressure = 2.2f };
        }

        // Deep copy: every part and array becomes this description's own.
        public void CopyFrom(CarDesc desc)
        {
            foreach (FieldInfo f in typeof(CarDesc).GetFields())
                f.SetValue(this, Clone(f.GetValue(desc)));
        }

        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object Clone(object part)
        {
            if (part == null)
                return null;
            object copy = s_memberwiseClone.Invoke(part, null);
            foreach (FieldInfo f in part.GetType().GetFields())
            {
                Array a = f.GetValue(part) as Array;
                if (a != null)
                    f.SetValue(copy, a.Clone());
            }
            return copy;
        }
    }
}
