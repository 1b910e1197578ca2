/// <summary>A direction of cursor movement in the menus, as KOCursor.DetermineMoveDirection reads it from a pad; None for no move.</summary>
public enum MoveDirection {
	None,
	Left,
	Up,
	Right,
	Down
}
