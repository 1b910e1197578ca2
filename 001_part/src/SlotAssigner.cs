/// <summary>
/// How a knockout slot gets its team: R&lt;group&gt;&lt;n&gt; the group's winner (0) or runner-up (1),
/// RT&lt;groups&gt; the best third of those groups, W&lt;slot&gt; the winner of the fixture whose home
/// slot that is; None when the slot's team is set.
/// </summary>
public enum SlotAssigner {
	None,
	RA0, RA1, RB0, RB1, RC0, RC1, RD0, RD1, RE0, RE1, RF0, RF1,
	RTACD, RTBEF, RTCDE, RTABF,
	WG0, WG2, WG4, WG6, WG8, WG10, WG12, WG14,
	WH0, WH2, WH4, WH6,
	WI0, WI2,
	WJ0
}
