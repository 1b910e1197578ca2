namespace Game {
	/// <summary>What the keeper decided to do about a shot: keep position, dive for the best save, or dive whatever the odds.</summary>
	public enum Decision {
		Regular,
		RegularInterrupt,
		PanicDive
	}
}
