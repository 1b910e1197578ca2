namespace Torteren.Base {
	/// <summary>
	/// A name's 32-bit hash (see ID.Hash): converts to and from int, compares by value and serves as
	/// a dictionary key. None (0) is the null name.
	/// </summary>
	public struct Hash : System.IEquatable<Hash> {
		public static readonly Hash None = 0;

		readonly int value;

		Hash(int value) { this.value = value; }

		public static implicit operator Hash(int value) { return new Hash(value); }
		public static explicit operator int(Hash hash) { return hash.value; }

		public static bool operator ==(Hash a, Hash b) { return a.value == b.value; }
		public static bool operator !=(Hash a, Hash b) { return a.value != b.value; }

		public bool Equals(Hash other) { return value == other.value; }
		public override bool Equals(object obj) { return obj is Hash && ((Hash)obj).value == value; }
		public override int GetHashCode() { return value; }
		public override string ToString() { return value.ToString(); }
	}
}
