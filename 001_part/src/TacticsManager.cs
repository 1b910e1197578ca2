using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The formations (TacticDatabase, read from the tactic text assets that UTactic holds) and the
/// one each side plays, which the match reads through Captain.tactic.
/// </summary>
public static class TacticsManager {
	static Dictionary<TacticID, Tactic> tactics;

	public static Tactic home { get; private set; }
	public static Tactic away { get; private set; }

	/// <summary>Reads every active tactic of TacticDatabase from the asset named after its file.</summary>
	public static void Init() {
		if (tactics != null) return;
		if (UTactic._ == null) throw new Exception("TacticsManager.Init: no UTactic holds the tactic assets");
		var loaded = new Dictionary<TacticID, Tactic>();
		foreach (var info in TacticDatabase.data) {
			if (!info.active) continue;
			TextAsset asset = UTactic._.tactics.Find(t => t != null && t.name == info.file);
			if (asset == null) throw new Exception("TacticsManager.Init: no tactic asset " + info.file);
			loaded.Add(info.ID, new Tactic(info.ID, info.file, asset.text));
		}
		tactics = loaded;
	}

	public static Tactic GetTactic(TacticID id) {
		Tactic t;
		return tactics != null && tactics.TryGetValue(id, out t) ? t : null;
	}

	public static void SelectTactic(TacticID id, bool home) {
		SelectTactic(GetTactic(id), home);
	}

	public static void SelectTactic(Tactic tactic, bool home) {
		if (tactic == null) return;
		if (home) TacticsManager.home = tactic;
		else away = tactic;
	}

	/// <summary>Selects by a team's formation string, such as "442" for "4 4 2".</summary>
	public static void SelectTacticByName(string name, bool home) {
		foreach (var info in TacticDatabase.data) {
			if (info.active && info.name.Replace(" ", string.Empty) == name) {
				SelectTactic(info.ID, home);
				return;
			}
		}
		Debug.LogWarning("TacticsManager: no tactic named " + name);
	}

	public static Tactic GetNextTactic(Tactic tactic) { return Step(tactic, 1); }
	public static Tactic GetPreviousTactic(Tactic tactic) { return Step(tactic, -1); }

	/// <summary>The active tactic before or after this one in TacticDatabase order, round the end.</summary>
	static Tactic Step(Tactic tactic, int step) {
		var order = new List<Tactic>();
		foreach (var info in TacticDatabase.data) {
			Tactic t = info.active ? GetTactic(info.ID) : null;
			if (t != null) order.Add(t);
		}
		if (order.Count == 0) return tactic;
		int i = order.IndexOf(tactic);
		return order[((i < 0 ? 0 : i + step) % order.Count + order.Count) % order.Count];
	}
}
