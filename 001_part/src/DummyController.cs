/*
 * Reports every button as released and every stick as zero, whatever action is asked for.
 */
using UnityEngine;

public class DummyController : IController {
	public bool GetButton(InputActions index) {
		return false;
	}

	public Vector3 GetStick(InputActions index) {
		return Vector3.zero;
	}
}
