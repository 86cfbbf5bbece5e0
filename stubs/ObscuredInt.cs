// Plain stand-in for the Anti-Cheat Toolkit's ObscuredInt (a paid Unity package): it only holds a plain int and hides or decodes nothing.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int value;
		ObscuredInt(int value) => this.value = value;
		public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
		public static implicit operator int(ObscuredInt value) => value.value;
		public override string ToString() => value.ToString();
	}
}
