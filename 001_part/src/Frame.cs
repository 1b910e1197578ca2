/// <summary>
/// The frame counters and the stepping state of the simulation, shared by the match code
/// (Game.Frame forwards to it) and the engine-side components.
/// </summary>
public static class Frame {
	/// <summary>Simulation steps run in this match.</summary>
	public static int frameCount;
	/// <summary>Engine frames (renders) in this match.</summary>
	public static int renderCount;
	/// <summary>Set once an error has stopped the simulation.</summary>
	public static bool errorLock;
	/// <summary>Set while the simulation skips its steps.</summary>
	public static bool skipUpdate;
	/// <summary>Steps owed to the simulation, in steps; the engine side interpolates by it.</summary>
	public static float frameTimeRemainder;
	/// <summary>Steps run per engine frame.</summary>
	public static float currentPlaySpeed = 1f;
}
