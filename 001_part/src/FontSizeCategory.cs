/// <summary>The font sizes a GameFonts chart sets; DYNAMIC sizes are worked out at run time.</summary>
public enum FontSizeCategory {
	DYNAMIC
}
