using System;

namespace UnityEngine {
	/// <summary>
	/// The simulation's rotation (a unit quaternion), converting to and from Quaternion. In the
	/// UnityEngine namespace beside Vec3.
	/// </summary>
	[Serializable]
	public struct Quat {
		public float x, y, z, w;

		public Quat(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>The inverse rotation of a unit quaternion.</summary>
		public static Quat Conjugate(Quat q) { return new Quat(-q.x, -q.y, -q.z, q.w); }

		/// <summary>The rotation that turns +Z to face forward, with +Y towards up.</summary>
		public static Quat LookAt(Vec3 forward, Vec3 up) { return (Quat)Quaternion.LookRotation(forward, up); }

		/// <summary>A rotation of the given degrees about the axis.</summary>
		public static Quat AngleAxis(float degrees, Vec3 axis) { return (Quat)Quaternion.AngleAxis(degrees, axis); }

		public static Quat operator *(Quat a, Quat b) { return (Quat)((Quaternion)a * (Quaternion)b); }
		public static Vec3 operator *(Quat q, Vec3 v) { return (Quaternion)q * (Vector3)v; }

		public static explicit operator Quat(Quaternion q) { return new Quat(q.x, q.y, q.z, q.w); }
		public static explicit operator Quaternion(Quat q) { return new Quaternion(q.x, q.y, q.z, q.w); }
	}
}
