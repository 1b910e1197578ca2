/// <summary>One of a player's ratings as the squad screens show it: a letter and a value.</summary>
public class PlayerStatVal {
	public string letter { get; private set; }
	public float value { get; private set; }

	public PlayerStatVal(string letter, float value) {
		this.letter = letter;
		this.value = value;
	}
}
