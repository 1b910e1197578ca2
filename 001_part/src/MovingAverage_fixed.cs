/*
 * Keeps the last length floats in a ring buffer with a running sum, so Get costs the same for any
 * length; Reset refills it with seed, on first use and through MovingAverage_Manager.ResetAll.
 */
using System;

/// <summary>
/// The mean of the last <c>length</c> values given to Next; it starts as if filled with
/// <c>seed</c>.
/// </summary>
[Serializable]
public class MovingAverage_fixed : MovingAverage_Manager.IResettable {
	public int length = 1;
	public float seed;

	[NonSerialized] float[] values;
	[NonSerialized] int next;
	[NonSerialized] float sum;

	public MovingAverage_fixed() {
		MovingAverage_Manager.Register(this);
	}

	public MovingAverage_fixed(int length, float seed) : this() {
		this.length = length;
		this.seed = seed;
	}

	public MovingAverage_fixed Clone() {
		return new MovingAverage_fixed(length, seed);
	}

	public void Reset() {
		values = new float[Math.Max(1, length)];
		for (int i = 0; i < values.Length; i++) values[i] = seed;
		sum = seed * values.Length;
		next = 0;
	}

	public float Next(float value) {
		if (values == null) Reset();
		// Updates the sum by swapping the oldest value out: with length 2, seed 0 and inputs 4
		// then 6, the sums are 4 and 10, and the mean is 5.
		sum += value - values[next];
		values[next] = value;
		next = (next + 1) % values.Length;
		return Get();
	}

	public float Get() {
		if (values == null) Reset();
		return sum / values.Length;
	}
}
