using UnityEngine;

/// <summary>A source of one player's input: the state of an action's button, and the stick in the ground plane (x right, z up).</summary>
public interface IController {
	bool GetButton(InputActions index);
	Vector3 GetStick(InputActions index);
}
