using System;
using UnityEngine;

/// <summary>
/// A normalised tunable sigmoid: ntsf(x, k) = (x - xk) / (k - 2k|x| + 1) maps [-1, 1] onto itself,
/// odd and monotonic; k = 0 is the identity, k towards 1 flattens the middle, k towards -1
/// steepens it. An instance is a tuned curve: the input is divided by inputScale and clamped to
/// [-1, 1], and the result multiplied by outputScale.
/// </summary>
[Serializable]
public class NTSF {
	public float k;
	public float inputScale = 1f;
	public float outputScale = 1f;
	/// <summary>Asks the debug display to draw this curve.</summary>
	[NonSerialized] public bool show;

	public NTSF() {
	}

	public NTSF(float k, float inputScale = 1f, float outputScale = 1f) {
		this.k = k;
		this.inputScale = inputScale;
		this.outputScale = outputScale;
	}

	public static float ntsf(float x, float k) {
		return (x - x * k) / (k - 2f * k * Mathf.Abs(x) + 1f);
	}

	public float f(float x) {
		float u = inputScale == 0f ? 0f : Mathf.Clamp(x / inputScale, -1f, 1f);
		return ntsf(u, k) * outputScale;
	}
}
