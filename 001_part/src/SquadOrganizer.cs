using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's squad on the squad screen: the team's players in squad order, one of them selected
/// and one keeping goal. The list controller on the organizer scrolls the selection
/// (IScrollableList); Swap puts the selected player in goal and the keeper in his place. The
/// starters are laid out on the pitch, if there is one, with the selected one highlighted. The
/// player says they are ready with the ready button.
/// </summary>
public class SquadOrganizer : MonoBehaviour, IScrollableList
{
	public ReadyButton readyButton;
	/// <summary>
	/// Optional, shown while the player is ready.
	/// </summary>
	public GameObject readyMark;

	[Space(5)]
	public LocalizedText teamName;
	public AnimatedFlagImage flag;
	public Text selectedPlayer;
	public Text goalkeeper;
	public PitchControler pitch;

	bool m_home;
	SquadData m_squad;
	int m_playerIndex;
	int m_gkIndex;

	public bool isReady { get; private set; }

	public void Init()
	{
		if (readyButton != null)
		{
			readyButton.SetCallback(ToggleReady);
		}
	}

	/// <summary>
	/// Back to not ready, with no countdown running.
	/// </summary>
	public void ResetState()
	{
		SetReady(false);
		if (readyButton != null)
		{
			readyButton.StopCountDown();
		}
	}

	/// <summary>
	/// Only player may move to the organizer's cursor targets.
	/// </summary>
	public void SetFocusConstraint(InputSource player)
	{
		foreach (KOCursorTarget target in GetComponentsInChildren<KOCursorTarget>(true))
		{
			target.allowed = player;
		}
		if (readyButton != null && readyButton.cursorTarget != null)
		{
			readyButton.cursorTarget.allowed = player;
		}
	}

	/// <summary>
	/// Shows squad for the home or away side, with the player at playerIndex selected and the one at
	/// gkIndex in goal (indexes into the squad, as ParseState gives them).
	/// </summary>
	public void LoadData(bool home, SquadData squad, int playerIndex, int gkIndex)
	{
		m_home = home;
		m_squad = squad;
		m_playerIndex = playerIndex;
		m_gkIndex = gkIndex;

		LoadTeamVisuals();
		UpdateVisuals();
	}

	/// <summary>
	/// The selected player goes in goal and the keeper takes his place in the squad; the selection
	/// stays on the same place.
	/// </summary>
	public void Swap()
	{
		if (m_squad == null || isReady || !IsValid(m_playerIndex) || !IsValid(m_gkIndex) || m_playerIndex == m_gkIndex)
		{
			return;
		}

		m_squad.Swap(m_playerIndex, m_gkIndex);
		UpdateVisuals();
	}

	// IScrollableList: the selection runs in a loop, and is locked while the player is ready.
	public void ScrollUp()
	{
		Scroll(-1);
	}

	public void ScrollDown()
	{
		Scroll(1);
	}

	/// <summary>
	/// "selected;keeper;kit numbers in squad order", e.g. "3;0;1,2,3,...". It uses neither '^' nor
	/// '|', which the screen and the menu state use to split their own fields.
	/// </summary>
	public string SerialiseState()
	{
		if (m_squad == null)
		{
			return string.Empty;
		}

		string[] kits = new string[m_squad.players.Length];
		for (int i = 0; i < kits.Length; ++i)
		{
			kits[i] = m_squad.players[i].kitNumber.ToString();
		}
		return string.Join(";", new string[] { m_playerIndex.ToString(), m_gkIndex.ToString(), string.Join(",", kits) });
	}

	/// <summary>
	/// Reads a state written by SerialiseState for team. An empty or unreadable state, or one whose
	/// kit numbers are not exactly the team's, gives the team's roster order with the keeper at 0
	/// and the first outfield player selected.
	/// </summary>
	public static void ParseState(string state, TeamID team, out SquadData squad, out int playerIndex, out int gkIndex)
	{
		PlayerData[] roster = DataManager.GetTeamPlayers(team) ?? new PlayerData[0];

		squad = new SquadData(team, roster);
		gkIndex = 0;
		playerIndex = roster.Length > 1 ? 1 : 0;

		if (string.IsNullOrEmpty(state))
		{
			return;
		}

		try
		{
			string[] parts = state.Split(new char[] { ';' });
			int selected = int.Parse(parts[0]);
			int keeper = int.Parse(parts[1]);
			string[] kits = parts[2].Split(new char[] { ',' });

			if (kits.Length != roster.Length)
			{
				return;
			}

			PlayerData[] players = new PlayerData[roster.Length];
			for (int i = 0; i < kits.Length; ++i)
			{
				int kitNumber = int.Parse(kits[i]);
				PlayerData player = Array.Find(roster, p => p.kitNumber == kitNumber);
				// A kit number that is not in the team, or is there twice, means the state is not
				// this team's.
				if (player == null || Array.IndexOf(players, player) >= 0)
				{
					return;
				}
				players[i] = player;
			}

			// The keeper must be one of the starters.
			if (selected < 0 || selected >= players.Length || keeper < 0 || keeper >= Mathf.Min(SquadData.Starters, players.Length))
			{
				return;
			}

			squad = new SquadData(team, players);
			playerIndex = selected;
			gkIndex = keeper;
		}
		catch
		{
		}
	}

	void Scroll(int step)
	{
		if (m_squad == null || isReady || m_squad.players.Length == 0)
		{
			return;
		}

		int count = m_squad.players.Length;
		m_playerIndex = (Mathf.Clamp(m_playerIndex, 0, count - 1) + step + count) % count;
		UpdateVisuals();
	}

	void ToggleReady()
	{
		SetReady(!isReady);
	}

	void SetReady(bool ready)
	{
		isReady = ready;
		if (readyMark != null)
		{
			readyMark.SetActive(ready);
		}
	}

	bool IsValid(int index)
	{
		return m_squad != null && index >= 0 && index < m_squad.players.Length;
	}

	/// <summary>
	/// The team's name, flag, formation and pitch markers, which only change with the team.
	/// </summary>
	void LoadTeamVisuals()
	{
		TeamID team = m_squad != null ? m_squad.team : TeamID.Unknown;
		TeamData data = DataManager.GetTeamData(team);

		if (teamName != null)
		{
			teamName.key = data != null ? data.ID.ToString() : string.Empty;
		}

		if (flag != null && data != null)
		{
			flag.SetAnimationSheet(data.flag);
			flag.Play();
		}

		TeamDatabase.Team raw = DataManager.GetRawTeamData(team);
		if (HasPitch() && raw != null)
		{
			// The home side plays upwards on the pitch.
			TacticID tactic;
			if (Enum.TryParse("o" + raw.tactic, out tactic))
			{
				pitch.LoadTactic(tactic, m_home);
			}
			pitch.SetTeamColors(m_home ? raw.pitchMarkerHome : raw.pitchMarkerAway, m_home ? raw.pitchMarkerHomeSelected : raw.pitchMarkerAwaySelected);
		}
	}

	void UpdateVisuals()
	{
		if (selectedPlayer != null)
		{
			selectedPlayer.text = IsValid(m_playerIndex) ? m_squad.players[m_playerIndex].fullName : string.Empty;
		}
		if (goalkeeper != null)
		{
			goalkeeper.text = IsValid(m_gkIndex) ? m_squad.players[m_gkIndex].fullName : string.Empty;
		}

		if (!HasPitch() || m_squad == null)
		{
			return;
		}

		// The pitch lays out the outfield starters first, in squad order, and the keeper last.
		if (pitch[0] == null)
		{
			pitch.Init();
		}
		pitch.UnselectAll();
		int marker = 0;
		int starters = Mathf.Min(SquadData.Starters, m_squad.players.Length);
		for (int i = 0; i < starters; ++i)
		{
			int position = i == m_gkIndex ? SquadData.Starters - 1 : marker++;
			pitch[position].SetNumber(m_squad.players[i].kitNumber);
			if (i == m_playerIndex)
			{
				pitch.Select(position);
			}
		}
	}

	/// <summary>
	/// The pitch needs a marker for every starter.
	/// </summary>
	bool HasPitch()
	{
		return pitch != null && pitch.GetComponentsInChildren<PitchPosition>(true).Length >= SquadData.Starters;
	}
}
