/// <summary>
/// The game's actions. Each value is the row of UInput's action tables that says which pad inputs
/// press it, and the slot of Game.Input.buttons that keeps its history; the match code and the
/// input routing use two spellings, which are the same values.
/// </summary>
public enum InputActions {
	/// <summary>A, LB, RB or D-pad down: trap, tackle, pass and shoot.</summary>
	shoot = 0, TRAP = shoot,
	/// <summary>The movement stick (no button).</summary>
	STICKS = 1, GET_STICK0 = STICKS,
	/// <summary>A: confirm.</summary>
	UISubmit = 3, E_S = UISubmit,
	/// <summary>B: back.</summary>
	UICancel = 4,
	/// <summary>BACK (held): leave the match.</summary>
	quitGame = 7, QUIT = quitGame,
	/// <summary>START: pause.</summary>
	pause = 8, PAUSE = pause,
	/// <summary>Right stick right / left: the next or previous formation.</summary>
	nextTactic = 9, SET_PLAY_CHANGE_TO_NEXT_TACTIC = nextTactic,
	previousTactic = 10, SET_PLAY_CHANGE_TO_PREVIOUS_TACTIC = previousTactic,
	/// <summary>Right stick down: offer a friendly.</summary>
	offerFriendly = 11, OFFERS_MADE_TO_FRIENDLY = offerFriendly,
	/// <summary>X: the captain's gesture, which also cancels a set play.</summary>
	gesture = 12, SET_PLAY_CANCEL = gesture,
	/// <summary>D-pad or right stick: menu movement.</summary>
	MenuUp = 13,
	MenuRight = 14,
	MenuDown = 15,
	MenuLeft = 16,
	/// <summary>R3 / L3 (held): switch the pad to the right- or left-handed layout.</summary>
	changeToRightHanded = 18, CHANGE_CONTROLLER_LAYOUT_RIGHT_HANDED = changeToRightHanded,
	changeToLeftHanded = 19, CHANGE_CONTROLLER_LAYOUT_LEFT_HANDED = changeToLeftHanded,
	/// <summary>The routing entry used for actions that have none of their own.</summary>
	DEFAULT = 20
}
