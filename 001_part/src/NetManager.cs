using UnityEngine;

/// <summary>The online match's players and its start and end, with a log of its events.</summary>
public static class NetManager {
	public static bool playAgainstFriend;
	public static string myOnlineID = string.Empty;
	public static string opponentOnlineID = string.Empty;

	static bool matchRunning;

	public static void Log(string message) {
		Logging.ModuleLog(typeof(NetManager), "Netplay.log", message);
	}

	/// <summary>Whether a netplay match is being played with the other program connected.</summary>
	public static bool MatchInActiveNetplay() {
		return matchRunning && Configuration.netPlay && NetplayConnection._.connected;
	}

	public static void StartMatch() {
		matchRunning = true;
		Log("Match started: " + myOnlineID + " against " + opponentOnlineID + (playAgainstFriend ? " (friend)" : ""));
	}

	public static void FinishMatch() {
		if (!matchRunning) return;
		matchRunning = false;
		Log("Match finished");
	}
}
