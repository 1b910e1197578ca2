/*
 * Reads input from the player's current state; its StepUpdate and RegisterState do nothing.
 */
using UnityEngine;

public class RemoteTurnBasedController : TurnBasedController, IController {
	public RemoteTurnBasedController (ITurnBasedPlayer<InputState> player)
		: base(player)
	{}
}
