/// <summary>The formations, in the order of TacticDatabase.data.</summary>
public enum TacticID {
	o424,
	o442,
	o433,
	o532,
	oBALANCED,
	oBLITZ,
	oFALCON,
	oLOCKOUT
}
