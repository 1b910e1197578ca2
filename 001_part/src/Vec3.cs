using System;

namespace UnityEngine {
	/// <summary>
	/// The simulation's 3D vector, converting freely to and from Vector3. It lives in the UnityEngine
	/// namespace so that every file which imports that namespace finds it.
	/// </summary>
	[Serializable]
	public struct Vec3 {
		public float x, y, z;

		public Vec3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vec3 zero { get { return new Vec3(0f, 0f, 0f); } }
		public static Vec3 up { get { return new Vec3(0f, 1f, 0f); } }

		public float this[int i] {
			get {
				switch (i) { case 0: return x; case 1: return y; case 2: return z; }
				throw new IndexOutOfRangeException("Invalid Vec3 index " + i);
			}
			set {
				switch (i) { case 0: x = value; return; case 1: y = value; return; case 2: z = value; return; }
				throw new IndexOutOfRangeException("Invalid Vec3 index " + i);
			}
		}

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }

		public static float Dot(Vec3 a, Vec3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vec3 Scale(Vec3 a, Vec3 b) { return new Vec3(a.x * b.x, a.y * b.y, a.z * b.z); }

		/// <summary>The unit vector on the ground plane at an angle in half turns from +Z towards +X.</summary>
		public static Vec3 FromUnitAngle(float a) {
			float p = a * Mathf.PI;
			return new Vec3(Mathf.Sin(p), 0f, Mathf.Cos(p));
		}

		public static Vec3 operator +(Vec3 a, Vec3 b) { return new Vec3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vec3 operator -(Vec3 a, Vec3 b) { return new Vec3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vec3 operator -(Vec3 a) { return new Vec3(-a.x, -a.y, -a.z); }
		public static Vec3 operator *(Vec3 a, float d) { return new Vec3(a.x * d, a.y * d, a.z * d); }
		public static Vec3 operator *(float d, Vec3 a) { return new Vec3(a.x * d, a.y * d, a.z * d); }
		public static Vec3 operator /(Vec3 a, float d) { return new Vec3(a.x / d, a.y / d, a.z / d); }

		public static implicit operator Vector3(Vec3 v) { return new Vector3(v.x, v.y, v.z); }
		public static implicit operator Vec3(Vector3 v) { return new Vec3(v.x, v.y, v.z); }
		/// <summary>The x and y parts, as Vector3's conversion gives.</summary>
		public static implicit operator Vector2(Vec3 v) { return new Vector2(v.x, v.y); }

		public override string ToString() { return ((Vector3)this).ToString(); }
	}
}
