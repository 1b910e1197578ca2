using UnityEngine;

/// <summary>
/// One pad of the platform as an IController; a missing platform reads as an idle pad. Pad 0 also
/// takes the stick and button that a development tool sends (Bridge.Development), the button as A.
/// </summary>
public class InputController : IController {
	readonly InputPlatform platform;
	readonly int controller;

	public InputController(InputPlatform platform, int controller) {
		this.platform = platform;
		this.controller = controller;
	}

	public bool GetButton(InputActions index) {
		return platform != null && platform.GetButton(controller, index)
			|| controller == 0 && (index == InputActions.shoot || index == InputActions.UISubmit) && Bridge.Development.button;
	}

	public Vector3 GetStick(InputActions index) {
		Vector3 stick = platform != null ? (Vector3)platform.GetStick(controller) : Vector3.zero;
		// The tool's stick is x right and y up, the pad's z up.
		return controller == 0 ? stick + new Vector3(Bridge.Development.stick.x, 0f, Bridge.Development.stick.y) : stick;
	}
}
