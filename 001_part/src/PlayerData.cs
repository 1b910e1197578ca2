using System;

/// <summary>A player of a team's roster: name, shirt number, squad spot (0 is the keeper) and ratings.</summary>
public class PlayerData {
	readonly string firstName;
	readonly string lastName;
	readonly int spot;
	readonly PlayerStatVal[] stats;

	public int kitNumber { get; private set; }

	public string fullName { get { return string.IsNullOrEmpty(firstName) ? lastName : firstName + " " + lastName; } }

	public PlayerData(string firstName, string lastName, int kitNumber, int spot, PlayerStatVal[] stats) {
		this.firstName = firstName;
		this.lastName = lastName;
		this.kitNumber = kitNumber;
		this.spot = spot;
		this.stats = stats;
	}

	public static Comparison<PlayerData> SortBySpot = (a, b) => a.spot.CompareTo(b.spot);
}
