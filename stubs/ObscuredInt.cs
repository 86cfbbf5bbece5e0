// Plain stand-in for the Anti-Cheat Toolkit's ObscuredInt (a paid Unity package): it only holds a plain int and hides or decodes nothing.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		readonly int value;
		ObscuredInt(int value) => this.value = value;
		public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
		public static implicit operator int(ObscuredInt value) => value.value;
		public static ObscuredInt operator ++(ObscuredInt i) => new ObscuredInt(i.value + 1);
		public static ObscuredInt operator --(ObscuredInt i) => new ObscuredInt(i.value - 1);
		public bool Equals(ObscuredInt other) => value == other.value;
		public override bool Equals(object obj) => obj is ObscuredInt o && Equals(o);
		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString();
	}
}
