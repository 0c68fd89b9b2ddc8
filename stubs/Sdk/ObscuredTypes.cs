// Stand-in for Anti-Cheat Toolkit's obscured types: plain structs that hold their value (no obscuring).
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt> {
        /// <summary>
        /// Unity serializes the plain int here, while the real type stores an encrypted value
        /// together with its key.
        /// </summary>
        [SerializeField] private int value;

        private ObscuredInt(int value) {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.value; }
        public static ObscuredInt operator ++(ObscuredInt a) { return new ObscuredInt(a.value + 1); }
        public static ObscuredInt operator --(ObscuredInt a) { return new ObscuredInt(a.value - 1); }

        public bool Equals(ObscuredInt other) { return value == other.value; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt) obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat> {
        [SerializeField] private float value;

        private ObscuredFloat(float value) {
            this.value = value;
        }

        /// <summary>
        /// Unlike Anti-Cheat Toolkit's ObscuredFloat, this stub has no ++ and -- operators.
        /// </summary>
        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.value; }

        public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat) obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
    }

    [Serializable]
    public struct ObscuredDouble : IEquatable<ObscuredDouble> {
        [SerializeField] private double value;

        private ObscuredDouble(double value) {
            this.value = value;
        }

        public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
        public static implicit operator double(ObscuredDouble value) { return value.value; }

        public bool Equals(ObscuredDouble other) { return value.Equals(other.value); }
        public override bool Equals(object obj) { return obj is ObscuredDouble && Equals((ObscuredDouble) obj); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
        public string ToString(string format) { return value.ToString(format); }
    }
}
