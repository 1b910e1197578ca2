/// <summary>
/// One action's button over time, sampled once a step by Exec: whether it is down, was pressed
/// this step, has been held for a while, or was tapped (pressed and released quickly). Times are
/// Platform.gameTime; how long it has been held is counted in samples, so a hold also completes
/// while the match is paused (its in-pause buttons are sampled once a frame then).
/// </summary>
public class ButtonHistory {
	public readonly InputActions action;
	readonly IController controller;
	public bool activeInPause;

	bool down;
	bool pressedNow;
	int heldSamples;
	float pressTime = -1f;
	float tapPressTime = -1f, tapReleaseTime = -1f;

	public ButtonHistory(InputActions action, IController controller, bool activeInPause) {
		this.action = action;
		this.controller = controller;
		this.activeInPause = activeInPause;
	}

	public void Exec() {
		bool sample = controller.GetButton(action);
		float now = Platform.gameTime;
		pressedNow = sample && !down;
		if (pressedNow) pressTime = now;
		heldSamples = sample ? heldSamples + 1 : 0;
		if (!sample && down) {
			tapPressTime = pressTime;
			tapReleaseTime = now;
		}
		down = sample;
	}

	public void Reset() {
		down = pressedNow = false;
		heldSamples = 0;
		pressTime = tapPressTime = tapReleaseTime = -1f;
	}

	/// <summary>Held now.</summary>
	public bool CheckDown() { return down; }

	/// <summary>Went down at the last Exec.</summary>
	public bool CheckPressed() { return pressedNow; }

	/// <summary>Held without a break for at least the given seconds.</summary>
	public bool CheckHold(float seconds) { return down && (heldSamples - 1) * Platform.fixedDeltaTime >= seconds; }

	/// <summary>The press time of the last tap (held no longer than window, released within window ago), or -1.</summary>
	public float CheckTap(float window) {
		float duration;
		return CheckTap(window, out duration, true);
	}

	/// <summary>
	/// As CheckTap, with the tap's length; with completedOnly false a press still held for no longer
	/// than window counts too, with its length so far.
	/// </summary>
	public float CheckTap(float window, out float duration, bool completedOnly) {
		float now = Platform.gameTime;
		if (!completedOnly && down && now - pressTime <= window) {
			duration = now - pressTime;
			return pressTime;
		}
		duration = tapReleaseTime - tapPressTime;
		if (tapPressTime >= 0f && duration <= window && now - tapReleaseTime <= window) return tapPressTime;
		duration = 0f;
		return -1f;
	}
}
