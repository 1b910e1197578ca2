using System;
using UnityEngine;

/// <summary>
/// A moving average of ground-plane vectors taken in polar form: the mean length of the last
/// <c>length</c> vectors, in the mean of their directions, so that opposite inputs do not shrink
/// to zero through the middle. It starts filled with zero vectors.
/// </summary>
[Serializable]
public class MovingAverage_Vec3_Polar : MovingAverage_Manager.IResettable {
	public int length = 1;

	[NonSerialized] float[] magnitudes;
	[NonSerialized] Vector3[] directions;
	[NonSerialized] int next;

	public MovingAverage_Vec3_Polar() {
		MovingAverage_Manager.Register(this);
	}

	public MovingAverage_Vec3_Polar(int length) : this() {
		this.length = length;
	}

	public MovingAverage_Vec3_Polar Clone() {
		return new MovingAverage_Vec3_Polar(length);
	}

	public void Reset() {
		magnitudes = new float[Math.Max(1, length)];
		directions = new Vector3[magnitudes.Length];
		next = 0;
	}

	public Vector3 Next(Vector3 value) {
		if (magnitudes == null) Reset();
		value.y = 0f;
		magnitudes[next] = value.magnitude;
		directions[next] = value.normalized;
		next = (next + 1) % magnitudes.Length;
		return Get();
	}

	public Vector3 Get() {
		if (magnitudes == null) Reset();
		float m = 0f;
		Vector3 d = Vector3.zero;
		for (int i = 0; i < magnitudes.Length; i++) {
			m += magnitudes[i];
			d += directions[i] * magnitudes[i];
		}
		if (d.sqrMagnitude < 1e-12f) return Vector3.zero;
		return d.normalized * (m / magnitudes.Length);
	}
}
