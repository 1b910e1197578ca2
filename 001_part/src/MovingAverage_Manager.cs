using System;
using System.Collections.Generic;

/// <summary>Every moving average made, so that a new match can start them all from their seeds.</summary>
public static class MovingAverage_Manager {
	static readonly List<WeakReference> averages = new List<WeakReference>();

	public interface IResettable {
		void Reset();
	}

	public static void Register(IResettable average) {
		averages.RemoveAll(w => !w.IsAlive);
		averages.Add(new WeakReference(average));
	}

	public static void ResetAll() {
		foreach (var w in averages.ToArray()) {
			var a = w.Target as IResettable;
			if (a != null) a.Reset();
		}
	}
}
