// Stand-in for the PelvaLix car-physics library: the per-step driver of the enabled cars, run from FixedUpdate.
using System;
using System.Collections.Generic;
using PelvaLix.Internal;
using UnityEngine;

namespace PelvaLix
{
    public class Simulator : MonoBehaviour
    {
        class Entry
        {
            public MonoBehaviour car;
            public Action pre, post;
        }

        static readonly List<Entry> s_cars = new List<Entry>();
        static Simulator s_instance;

        // car is a PelvaLix.Car (game code): its PreSimulation/PostSimulation wrap each native step.
        public static void AddCar(MonoBehaviour car)
        {
            if (!s_cars.Exists(e => e.car == car))
            {
                s_cars.Add(new Entry {
                    car = car,
                    pre = (Action)Delegate.CreateDelegate(typeof(Action), car, "PreSimulation"),
                    post = (Action)Delegate.CreateDelegate(typeof(Action), car, "PostSimulation") });
            }
            if (!s_instance)
            {
                var go = new GameObject("PelvaLixSimulator");
                s_instance = go.AddComponent<Simulator>();
                DontDestroyOnLoad(go);
            }
        }

        public static void RemoveCar(MonoBehaviour car)
        {
            s_cars.RemoveAll(e => e.car == car);
        }

        void FixedUpdate()
        {
            if (s_instance != this)
                return;
            Entry[] cars = s_cars.ToArray();
            foreach (Entry e in cars)
                if (e.car) e.pre();
            NativeAPI.CX_Simulate(Time.fixedDeltaTime);
            foreach (Entry e in cars)
                if (e.car) e.post();
        }
    }
}
