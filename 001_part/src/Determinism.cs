/// <summary>
/// Set while the simulation runs a step, so that code which must give the same results on every
/// machine (the random numbers of Platform) can tell that it is being called from inside it.
/// </summary>
public static class Determinism {
	public static bool deterministicExecution;
}
