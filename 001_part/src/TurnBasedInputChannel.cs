using System.Collections.Generic;

/// <summary>
/// The lock-step input channel of a netplay match: each player (the local and the remote one)
/// registers input frame by frame, and the channel moves to a frame only when every player's input
/// for it has arrived.
/// </summary>
public class TurnBasedInputChannel : ITurnBasedInputChannel<InputState> {
	class Player : ITurnBasedPlayer<InputState> {
		readonly Queue<InputState> pending = new Queue<InputState>();
		public InputState CurrentInput { get; set; }
		public int LastFrameCount { get; private set; }
		public int Advance { get { return pending.Count; } }
		public bool ready { get { return pending.Count > 0; } }

		public void RegisterInput(InputState input) {
			pending.Enqueue(input);
			LastFrameCount++;
		}

		public InputState Next() { return CurrentInput = pending.Dequeue(); }
	}

	static TurnBasedInputChannel instance = new TurnBasedInputChannel();
	public static TurnBasedInputChannel _ { get { return instance; } }

	public static ITurnBasedPlayer<InputState> localPlayer;
	public static ITurnBasedPlayer<InputState> remotePlayer;

	readonly List<Player> players = new List<Player>();

	/// <summary>A fresh channel with no players; the last players' handles stay until new ones are set up.</summary>
	public static void Reset() {
		instance = new TurnBasedInputChannel();
	}

	public ITurnBasedPlayer<InputState> AddPlayer() {
		var p = new Player();
		players.Add(p);
		return p;
	}

	public bool TryGetNextFrame(out InputState[] frame) {
		frame = null;
		foreach (var p in players)
			if (!p.ready) return false;
		frame = new InputState[players.Count];
		for (int i = 0; i < players.Count; i++) frame[i] = players[i].Next();
		return true;
	}
}
