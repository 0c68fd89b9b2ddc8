// Stand-in for the PelvaLix car-physics library: the CX_ entry points, over the managed car table (no native code).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PelvaLix.Internal
{
    public static class NativeAPI
    {
        static bool s_extended, s_drift;
        static readonly List<CarNativeProxy> s_simulated = new List<CarNativeProxy>();

        public static bool CX_GetExtendedMode() { return s_extended; }
        public static void CX_SetExtendedMode(bool extended) { s_extended = extended; }

        public static bool CX_IsDriftMode() { return s_drift; }
        public static void CX_SetDriftMode(bool drift) { s_drift = drift; }

        // Turns the front wheels toward steer * lock, reaching full lock from centre in a quarter second.
        public static void CX_CarSteerAssistent(IntPtr car, float steer, float frontLock, float dt)
        {
            CarNativeProxy c = CarNativeProxy.FromPtr(car);
            if (c != null)
                c.steerAngle = Mathf.MoveTowards(c.steerAngle, Mathf.Clamp(steer, -1f, 1f) * frontLock, Mathf.Abs(frontLock) * 4f * dt);
        }

        public static void CX_CarSteerAbsolute(IntPtr car, float steer, float frontLock)
        {
            CarNativeProxy c = CarNativeProxy.FromPtr(car);
            if (c != null)
                c.steerAngle = Mathf.Clamp(steer, -1f, 1f) * frontLock;
        }

        public static bool CX_CarIsWheelOnGround(IntPtr car, int wheel)
        {
            CarNativeProxy c = CarNativeProxy.FromPtr(car);
            return c != null && c.IsWheelOnGround(wheel);
        }

        public static void CX_AddCar(IntPtr car)
        {
            CarNativeProxy c = CarNativeProxy.FromPtr(car);
            if (c != null && !s_simulated.Contains(c))
                s_simulated.Add(c);
        }

        public static void CX_RemoveCar(IntPtr car)
        {
            s_simulated.RemoveAll(c => c.GetNativePtr() == car);
        }

        // One simulation step of every added car.
        public static void CX_Simulate(float dt)
        {
            foreach (CarNativeProxy c in s_simulated.ToArray())
                c.Simulate(dt);
        }
    }
}
