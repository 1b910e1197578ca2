/*
 * Holds the last length vectors in a ring buffer and returns their mean, summed afresh on each
 * Get; Reset builds the buffer filled with seed, on first use and again through
 * MovingAverage_Manager.ResetAll.
 */
using System;
using UnityEngine;

/// <summary>The mean of the last <c>length</c> vectors given to Next; it starts filled with <c>seed</c>.</summary>
[Serializable]
public class MovingAverage_Vec3 : MovingAverage_Manager.IResettable {
	public int length = 1;
	public Vector3 seed;

	[NonSerialized] Vector3[] values;
	[NonSerialized] int next;

	public MovingAverage_Vec3() {
		MovingAverage_Manager.Register(this);
	}

	public MovingAverage_Vec3(int length, Vector3 seed) : this() {
		this.length = length;
		this.seed = seed;
	}

	public MovingAverage_Vec3 Clone() {
		return new MovingAverage_Vec3(length, seed);
	}

	public void Reset() {
		values = new Vector3[Math.Max(1, length)];
		for (int i = 0; i < values.Length; i++) values[i] = seed;
		next = 0;
	}

	public Vector3 Next(Vector3 value) {
		if (values == null) Reset();
		values[next] = value;
		// The write slot wraps: with length 3 it goes 0, 1, 2, 0, so each new value replaces the
		// oldest.
		next = (next + 1) % values.Length;
		return Get();
	}

	public Vec3 Get() {
		if (values == null) Reset();
		Vector3 sum = Vector3.zero;
		foreach (var v in values) sum += v;
		return sum / values.Length;
	}
}
