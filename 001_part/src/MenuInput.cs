using UnityEngine;

/// <summary>
/// One pad in the menus. It samples its controller once an engine frame, on the first question
/// of the frame, so a press is seen in the frame it happens and not again while the button stays
/// down. Movement comes from the stick, or from the D-pad and right stick rows.
/// </summary>
public class MenuInput {
	public const float DebugSequenceHold = 3f;

	readonly IController controller;
	readonly bool[] down = new bool[(int)InputActions.DEFAULT];
	readonly bool[] pressed = new bool[(int)InputActions.DEFAULT];
	float pauseDownSince = -1f;
	int sampledFrame = -1;

	public MenuInput(IController controller) {
		this.controller = controller;
	}

	public IController source { get { return controller; } }

	void Sample() {
		if (sampledFrame == Time.frameCount) return;
		sampledFrame = Time.frameCount;
		for (int i = 0; i < down.Length; i++) {
			bool now = controller.GetButton((InputActions)i);
			pressed[i] = now && !down[i];
			down[i] = now;
		}
		if (pressed[(int)InputActions.pause]) pauseDownSince = Time.realtimeSinceStartup;
		if (!down[(int)InputActions.pause]) pauseDownSince = -1f;
	}

	/// <summary>The action's button went down this frame.</summary>
	public bool Check(InputActions action) {
		Sample();
		return pressed[(int)action];
	}

	/// <summary>The action's button is down.</summary>
	public bool CheckDown(InputActions action) {
		Sample();
		return down[(int)action];
	}

	public bool CheckSubmit() { return Check(InputActions.UISubmit); }
	public bool CheckCancel() { return Check(InputActions.UICancel); }

	/// <summary>PAUSE held for DebugSequenceHold seconds.</summary>
	public bool CheckDebugSequence() {
		Sample();
		return pauseDownSince >= 0f && Time.realtimeSinceStartup - pauseDownSince >= DebugSequenceHold;
	}

	/// <summary>The direction asked for, each axis in -1..1 (y up): the stick, else the D-pad.</summary>
	public Vector2 GetMovement() {
		Sample();
		Vector3 stick = controller.GetStick(InputActions.STICKS);
		Vector2 move = new Vector2(stick.x, stick.z);
		if (down[(int)InputActions.MenuLeft]) move.x = -1f;
		if (down[(int)InputActions.MenuRight]) move.x = 1f;
		if (down[(int)InputActions.MenuUp]) move.y = 1f;
		if (down[(int)InputActions.MenuDown]) move.y = -1f;
		return move;
	}
}
