/// <summary>The writing systems the game's fonts cover, Latin first.</summary>
public enum FontAlphabet {
	Latin,
	Chinese,
	Korean,
	Japanese,
	Cyrillic
}
