/// <summary>Clock readings (in seconds) that the debug pads force the match clock to.</summary>
public enum ClockEvent {
	/// <summary>The end of a half's regulation time.</summary>
	HalfEndReg = 0
}
