/// <summary>An object the action replay records each step and puts back as it was.</summary>
public interface IRecordable {
	FrameStateRecord SaveState();
	void RestoreState(FrameStateRecord state, float frameTime, float speed);
	void OnReplayStart();
	void OnReplayEnd();
}
