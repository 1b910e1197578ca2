/// How one menu screen gives way to the next.
public enum ScreenTransition {
	None,
	Fade,
	SlideLeft,
	SlideRight
}
