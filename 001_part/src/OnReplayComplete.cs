/// <summary>Called when an action replay has played to its end.</summary>
public delegate void OnReplayComplete();
