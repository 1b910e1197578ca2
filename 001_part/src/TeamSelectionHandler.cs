using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One team picker of the team selection screens. It lists the selectable teams (every team of the
/// database but the custom team, in localised name order) and shows the selected one's name, flag
/// and kit. The player moves through the list with the cursor on countries: that list controller
/// scrolls this handler (IScrollableList) while it has focus, validating it calls the screen's
/// next action and cancelling it the back action. On the two-player screen each player also has a
/// ready button.
/// </summary>
public class TeamSelectionHandler : MonoBehaviour, IScrollableList
{
	/// <summary>
	/// The DataManager team the selection is written to, so the kits and the chosen teams follow
	/// it; None leaves the choice to the screen (the cup).
	/// </summary>
	public enum Side { None, Home, Away, Netplay }

	public Side side = Side.None;

	public ModalListControler countries;
	public ReadyButton readyButton;
	/// <summary>
	/// Optional, shown while the player is ready.
	/// </summary>
	public GameObject readyMark;

	[Space(5)]
	public LocalizedText teamName;
	public AnimatedFlagImage flag;
	public Image kit;

	static Dictionary<string, Sprite> sm_kitSprites = new Dictionary<string, Sprite>();

	TeamData[] m_teams = new TeamData[0];
	int m_selectedIndex = -1;
	TeamID m_selectedTeam = TeamID.Unknown;
	Action m_onChanged;

	public TeamID selectedTeam { get { return m_selectedTeam; } }
	public bool isReady { get; private set; }

	/// <summary>
	/// onChanged runs after the player changes the team (the other picker's UpdateVisuals, whose
	/// kit may change with it); onDone and onBack run when the list is validated or cancelled, and
	/// may be null.
	/// </summary>
	public void Init(Action onChanged, Action<ModalTarget> onDone, Action<ModalTarget> onBack)
	{
		m_onChanged = onChanged;

		if (countries != null)
		{
			countries.onValidated = delegate (ModalTarget list)
			{
				if (onDone != null) { onDone(list); }
			};
			countries.onCanceled = delegate (ModalTarget list)
			{
				if (onBack != null) { onBack(list); }
			};
		}

		if (readyButton != null)
		{
			readyButton.SetCallback(ToggleReady);
		}
	}

	/// <summary>
	/// Selects team in the list; a team that cannot be selected (Unknown, the custom team) selects
	/// the first of the list instead.
	/// </summary>
	public void LoadData(TeamID team)
	{
		m_teams = GetSelectableTeams();

		int index = Array.FindIndex(m_teams, t => t.ID == team);
		if (index < 0 && m_teams.Length > 0)
		{
			index = 0;
		}

		m_selectedIndex = index;
		m_selectedTeam = index >= 0 ? m_teams[index].ID : team;
		ApplySelection();
		UpdateVisuals();
	}

	/// <summary>
	/// Only player may move to the list and the ready button.
	/// </summary>
	public void SetFocusConstraint(InputSource player)
	{
		if (countries != null)
		{
			countries.allowed = player;
		}
		if (readyButton != null && readyButton.cursorTarget != null)
		{
			readyButton.cursorTarget.allowed = player;
		}
	}

	/// <summary>
	/// Hands the list and ready button to another player, who starts not ready.
	/// </summary>
	public void GiveControlTo(InputSource player)
	{
		ResetReadyState();
		SetFocusConstraint(player);
	}

	public void UpdateVisuals()
	{
		TeamData data = DataManager.GetTeamData(selectedTeam);

		if (teamName != null)
		{
			// Team IDs are the localisation keys of the team names.
			teamName.key = data != null ? data.ID.ToString() : string.Empty;
		}

		if (flag != null && data != null)
		{
			flag.SetAnimationSheet(data.flag);
			flag.Play();
		}

		if (kit != null)
		{
			kit.sprite = data != null ? LoadKitSprite(GetKitSpriteName()) : null;
		}
	}

	/// <summary>
	/// Moves the cursor of the list to this handler's ready button.
	/// </summary>
	public void SelectReadyButton(ModalTarget list)
	{
		if (list == null || list.cursor == null || readyButton == null)
		{
			return;
		}
		list.cursor.NavigateTo(readyButton.cursorTarget, false);
	}

	public void ResetReadyState()
	{
		SetReady(false);
		if (readyButton != null)
		{
			readyButton.StopCountDown();
		}
	}

	// IScrollableList: the list runs in a loop, and is locked while the player is ready.
	public void ScrollUp()
	{
		Scroll(-1);
	}

	public void ScrollDown()
	{
		Scroll(1);
	}

	void Scroll(int step)
	{
		if (isReady || m_teams.Length == 0)
		{
			return;
		}

		m_selectedIndex = (Mathf.Max(m_selectedIndex, 0) + step + m_teams.Length) % m_teams.Length;
		m_selectedTeam = m_teams[m_selectedIndex].ID;
		ApplySelection();
		UpdateVisuals();

		if (m_onChanged != null)
		{
			m_onChanged();
		}
	}

	void ToggleReady()
	{
		SetReady(!isReady);
	}

	void SetReady(bool ready)
	{
		isReady = ready;
		// The team cannot change while ready, so the cursor may not enter the list.
		if (countries != null)
		{
			countries.focusable = !ready;
		}
		if (readyMark != null)
		{
			readyMark.SetActive(ready);
		}
	}

	/// <summary>
	/// Writes the selected team to the DataManager team of this side.
	/// </summary>
	void ApplySelection()
	{
		if (selectedTeam == TeamID.Unknown)
		{
			return;
		}

		switch (side)
		{
			case Side.Home: DataManager.homeTeam = selectedTeam; break;
			case Side.Away: DataManager.awayTeam = selectedTeam; break;
			case Side.Netplay: DataManager.netplayTeam = selectedTeam; break;
		}
	}

	/// <summary>
	/// The kit the team will wear: for a home or away side the one DataManager picked against the
	/// other team, otherwise the home kit.
	/// </summary>
	string GetKitSpriteName()
	{
		TeamDatabase.Team raw = DataManager.GetRawTeamData(selectedTeam);
		if (raw == null)
		{
			return null;
		}

		SideTeamData sideData = null;
		switch (side)
		{
			case Side.Home: sideData = DataManager.homeTeamData; break;
			case Side.Away: sideData = DataManager.awayTeamData; break;
			case Side.Netplay: sideData = DataManager.netplayTeamData; break;
		}

		bool away = sideData != null && sideData.ID == selectedTeam && sideData.playerKit == raw.playerKitAway && raw.playerKitAway != raw.playerKitHome;
		return away ? raw.kitSpriteAway : raw.kitSpriteHome;
	}

	static Sprite LoadKitSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}

		Sprite sprite;
		if (!sm_kitSprites.TryGetValue(name, out sprite))
		{
			// Missing art comes back as a blank texture, so the kit shows blank.
			Texture2D texture = ResourcesLoader.LoadKit(name);
			sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			sm_kitSprites.Add(name, sprite);
		}
		return sprite;
	}

	static TeamData[] GetSelectableTeams()
	{
		// GetAllTeamsData is already in localised name order.
		return Array.FindAll(DataManager.GetAllTeamsData(), t => t != null && t.ID != TeamID.CustomTeam && t.ID != TeamID.Unknown);
	}
}
