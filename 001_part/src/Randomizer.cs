using System.Collections.Generic;
using System.Linq;

/// <summary>Shuffles: with the engine's random numbers, or with Platform.rand inside the simulation.</summary>
public static class Randomizer {
	public static IEnumerable<T> Shuffle<T>(IEnumerable<T> items) {
		return ShuffleWith(items, n => UnityEngine.Random.Range(0, n));
	}

	/// <summary>A shuffle that gives the same order on every machine with the same seed.</summary>
	public static IEnumerable<T> DeterministicShuffle<T>(IEnumerable<T> items) {
		return ShuffleWith(items, Platform.randInt);
	}

	static IEnumerable<T> ShuffleWith<T>(IEnumerable<T> items, System.Func<int, int> next) {
		var list = items.ToList();
		// Fisher-Yates: each place takes one of the items not placed yet.
		for (int i = list.Count - 1; i > 0; i--) {
			int j = next(i + 1);
			T t = list[i];
			list[i] = list[j];
			list[j] = t;
		}
		return list;
	}
}
