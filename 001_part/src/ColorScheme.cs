/// <summary>Which of a team's two sets of colours (and kits) a side wears.</summary>
public enum ColorScheme {
	Main,
	Alternative
}
