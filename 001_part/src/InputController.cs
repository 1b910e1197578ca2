using UnityEngine;

/// <summary>One pad of the platform as an IController; a missing platform reads as an idle pad.</summary>
public class InputController : IController {
	readonly InputPlatform platform;
	readonly int controller;

	public InputController(InputPlatform platform, int controller) {
		this.platform = platform;
		this.controller = controller;
	}

	public bool GetButton(InputActions index) {
		return platform != null && platform.GetButton(controller, index);
	}

	public Vector3 GetStick(InputActions index) {
		return platform != null ? (Vector3)platform.GetStick(controller) : Vector3.zero;
	}
}
