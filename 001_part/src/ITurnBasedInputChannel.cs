/// <summary>A lock-step input channel: it moves to the next frame only when every player has registered input for it.</summary>
public interface ITurnBasedInputChannel<TInput> {
	/// <summary>Moves to the next frame and gives each player's input for it, if all have arrived.</summary>
	bool TryGetNextFrame(out TInput[] frame);
}
