/// <summary>The cup phases by the names the match uses.</summary>
public static class FixturePhase {
	/// <summary>The first knockout phase: from here a drawn match goes to extra time and penalties.</summary>
	public const CupPhase ThirdPlayOff = CupPhase.RoundOf16;
}
