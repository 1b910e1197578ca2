/// <summary>The cup's six groups.</summary>
public enum CupGroupID {
	A, B, C, D, E, F
}
