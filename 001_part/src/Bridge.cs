using UnityEngine;

/// <summary>The names that the match logic and its engine side share.</summary>
namespace Bridge {
	/// <summary>A side of the match; the code spells each value more than one way.</summary>
	public enum Side {
		HOME = 0, Home = HOME, home = HOME,
		AWAY = 1, Away = AWAY
	}

	/// <summary>The set plays that restart a match; the code spells some more than one way.</summary>
	public enum SetPlayKicks {
		KICK_OFF,
		FreeKick, Freekick = FreeKick, FREE_KICK = FreeKick,
		Corner, CornerKick = Corner,
		GoalKick,
		Penalty, PenaltyKick = Penalty,
		PenaltyShootout, Shootout = PenaltyShootout
	}

	/// <summary>The stick and button that a development tool sends to the running game.</summary>
	public static class Development {
		public static Vector2 stick;
		public static bool button;
	}
}
