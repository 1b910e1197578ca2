/// <summary>One player of a lock-step input channel: the input registered frame by frame, and the one in use now.</summary>
public interface ITurnBasedPlayer<TInput> {
	/// <summary>The input for the frame the channel is on.</summary>
	TInput CurrentInput { get; }
	/// <summary>Frames registered so far.</summary>
	int LastFrameCount { get; }
	/// <summary>How many registered frames are ahead of the channel's frame.</summary>
	int Advance { get; }
	/// <summary>Adds the input for the next frame of this player.</summary>
	void RegisterInput(TInput input);
}
