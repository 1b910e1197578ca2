/*
 * Reads buttons and stick from the player's current InputState. A button is pressed when bit
 * (int)action of Buttons is set, and the stick maps AxisX to x and AxisY to z, with y at zero.
 */
using UnityEngine;

public abstract class TurnBasedController : IController {
	protected readonly ITurnBasedPlayer<InputState> _player;

	protected TurnBasedController(ITurnBasedPlayer<InputState> player) {
		_player = player;
	}

    public virtual void StepUpdate () {}
    public virtual void RegisterState () {}

    public bool GetButton(InputActions index) {
		return (_player.CurrentInput.Buttons & (1 << (int)index)) != 0;
	}
	
	public Vector3 GetStick(InputActions index) {
		InputState state = _player.CurrentInput;
		return new Vector3(state.AxisX, 0f, state.AxisY);
	}
}
