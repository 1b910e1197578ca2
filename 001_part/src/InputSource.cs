/// <summary>Which players' pads may reach a menu item.</summary>
[System.Flags]
public enum InputSource {
	Player1 = 1,
	Player2 = 2
}
