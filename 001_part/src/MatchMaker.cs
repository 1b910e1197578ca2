/// <summary>
/// What the game asks of matchmaking. Requests go to the Matchmaking service when it runs; a
/// match set up without it (a direct address) is left by closing the connection.
/// </summary>
public static class MatchMaker {
	static bool running { get { return Matchmaking._ != null && Matchmaking.status != Matchmaking.Status.NotStarted; } }

	/// <summary>Starts the service up; until it is up, it refuses the other requests.</summary>
	public static void Startup() {
		if (Matchmaking._ != null && !running) Matchmaking.PresentRequest(new Matchmaking.Requests.Startup());
	}

	public static void FindMatch() {
		if (running) Matchmaking.PresentRequest(new Matchmaking.Requests.FindMatch());
	}

	public static void Cancel() {
		if (running) Matchmaking.PresentRequest(new Matchmaking.Requests.Cancel());
	}

	public static void QuitMatch() {
		if (running) Matchmaking.PresentRequest(new Matchmaking.Requests.QuitMatch());
		else NetplayConnection._.CloseConnection();
	}
}
