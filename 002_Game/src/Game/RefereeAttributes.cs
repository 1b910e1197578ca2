namespace Game {
	/// <summary>A referee's character: how lenient he is, what a card costs, and how much he sees.</summary>
	public class RefereeAttributes {
		public string name;
		/// <summary>Scales the roll against a player's foul points when deciding a card.</summary>
		public float leniency;
		/// <summary>Foul points a yellow card adds; 200 marks a referee who shows red at once.</summary>
		public float yellow;
		/// <summary>Foul points each foul adds (plus one).</summary>
		public float foulPoints;
		/// <summary>Percentage of fouls he sees.</summary>
		public float seePercentage;

		public RefereeAttributes(string name, float leniency, float yellow, float foulPoints, float seePercentage) {
			this.name = name;
			this.leniency = leniency;
			this.yellow = yellow;
			this.foulPoints = foulPoints;
			this.seePercentage = seePercentage;
		}
	}
}
