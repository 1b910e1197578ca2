using System.IO;
using UnityEngine;

/// <summary>Vectors written as their floats in x, y(, z) order: a Vector3 is 12 bytes, a Vector2 8.</summary>
public static class BinaryVectorExtensions {
	public static void Write(this BinaryWriter w, Vector3 v) {
		w.Write(v.x);
		w.Write(v.y);
		w.Write(v.z);
	}

	public static void Write(this BinaryWriter w, Vector2 v) {
		w.Write(v.x);
		w.Write(v.y);
	}

	public static Vector3 ReadVector3(this BinaryReader r) {
		float x = r.ReadSingle(), y = r.ReadSingle(), z = r.ReadSingle();
		return new Vector3(x, y, z);
	}

	public static Vector2 ReadVector2(this BinaryReader r) {
		float x = r.ReadSingle(), y = r.ReadSingle();
		return new Vector2(x, y);
	}
}
