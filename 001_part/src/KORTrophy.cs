/// <summary>The trophies a player can earn.</summary>
public enum KORTrophy {
	/// <summary>
	/// No values are given, so the members are numbered from 0 in this order, and inserting or
	/// reordering any member renumbers every member after it.
	/// </summary>
	FirstScore,
	FirstLlobScore,
	HeaderScore,
	SlideScore,
	ChainedPasses,
	TenPasses,
	ClinicalClean,
	FrailThruSin,
	HelpUsBendyOne,
	IAmYourGodfather,
	IKickConcrete,
	RoomServiceIShellBePlaying,
	SenseiNotSensi,
	SpankingTrump,
	TurningOnTheStyle,
	TwoZeroMorningFalling,
	YouGotEmCornered,
	YouMustThinkAgain,
	WeAreTheChampions,
	EuroCupChampion
}
