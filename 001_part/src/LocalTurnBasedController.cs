/*
 * Samples the wrapped controller on each RegisterState call and packs the stick and the replicated
 * buttons into an InputState. It hands that state to the turn-based player, then sends it through
 * NetInputSharing with the player's last frame count. Reads come back through the base class from
 * the player's current input, not from the wrapped controller.
 */
using UnityEngine;

public class LocalTurnBasedController : TurnBasedController, IController {
	readonly IController _underlyingController;
	readonly InputActions[] _replicatedActions = {
		InputActions.shoot,
		InputActions.STICKS,
		InputActions.previousTactic,
		InputActions.nextTactic,
        InputActions.offerFriendly,
		InputActions.gesture
	};

	public LocalTurnBasedController (ITurnBasedPlayer<InputState> player, IController underlyingController)
		: base(player)
	{
		_underlyingController = underlyingController;
	}

    public override void RegisterState () {
		Vector3 stick = _underlyingController.GetStick(InputActions.STICKS);
		int bits = 0;
		for (int i = 0; i < _replicatedActions.Length; i++) {
			InputActions input = _replicatedActions[i];

			if ((int)input >= (int)InputActions.DEFAULT) {
				continue;
			}

			bool pressed = _underlyingController.GetButton(input);
			
			if (pressed) {
				// The bit position is the action's enum value, matching the mask
				// TurnBasedController.GetButton tests.
				bits |= 1 << (int)input;
			}
        }
		InputState state = new InputState(stick.x, stick.z, (short)bits);
		_player.RegisterInput(state);

		NetInputSharing.SendInputState(_player.LastFrameCount, state);
    }
}
