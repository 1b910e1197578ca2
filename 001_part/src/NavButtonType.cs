/// <summary>The three NavBar buttons. None is 0, because ButtonsScreen saves a NavButton as -(int)navType and reads 0 as the first list button.</summary>
public enum NavButtonType {
	None = 0,
	Back = 1,
	Primary = 2,
	Secondary = 3
}
