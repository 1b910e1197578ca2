using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls the registered delegates once every engine frame, from a hidden object that survives
/// scene loads; it is made on first use.
/// </summary>
public class Factotum : MonoBehaviour {
	public delegate void VoidDelegate();

	static readonly List<VoidDelegate> delegates = new List<VoidDelegate>();
	static Factotum instance;

	public static void RegisterForUpdate(VoidDelegate d) {
		if (!delegates.Contains(d)) delegates.Add(d);
		if (instance == null) {
			var go = new GameObject("Factotum");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Factotum>();
		}
	}

	public static void RemoveFromUpdate(VoidDelegate d) {
		delegates.Remove(d);
	}

	void Update() {
		foreach (var d in delegates.ToArray()) d();
	}
}
