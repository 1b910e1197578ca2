/// <summary>The stages of the cup, in the order they are played.</summary>
public enum CupPhase {
	Selection,
	GroupStage,
	RoundOf16,
	QuarterFinals,
	SemiFinals,
	Final
}
