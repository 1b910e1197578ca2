using UnityEngine;

/// <summary>
/// A solid piece of the stadium the ball bounces off (advertising boards, goal frame and net, a
/// practice target), described by its collider and how it bounces.
/// </summary>
public class Barrier : MonoBehaviour {
	public Collider collider;
	/// <summary>Fraction of the ball's speed kept off this barrier.</summary>
	public float bounce = 0.5f;
	public bool isNetting;
	public bool isTopOfNet;
	public bool isPractice;
	public bool isAdvertising;

	protected virtual void Start() {
		if (collider == null) collider = GetComponent<Collider>();
	}
}
