/// <summary>The kinds of game event a replay carries; written as an int, so the values are part of the file.</summary>
public enum GameEventType {
	TELEPORT_BALL = 0,
	FORCE_CLOCK = 1,
	CHANGE_SCORE = 2
}
