using UnityEngine;

/// <summary>The engine side's pads, by controller number.</summary>
public interface InputPlatform {
	Vec3 GetStick(int controller);
	bool GetButton(int controller, InputActions index);
}
