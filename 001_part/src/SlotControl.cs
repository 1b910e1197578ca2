/// <summary>Who plays a cup slot's team: player one, player two or the computer (the default, last).</summary>
public enum SlotControl {
	P1,
	P2,
	CPU
}
