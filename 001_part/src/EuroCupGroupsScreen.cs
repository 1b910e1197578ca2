/*
 * Lets the player edit a cup's group draw before it starts. Init builds one CupGroup from the
 * prefab for each CupGroupID value and keeps it hidden. Once the cup is loaded, LoadTeamGroups
 * fills the groups and builds the slot and team lookups. Randomising or reordering moves the
 * existing items between groups and rebuilds both lookups. Edits stay in the items until
 * CacheCurrentChanges writes them into the cup, which happens before going on to the finals,
 * changing a team, or going back. The secondary button switches between focusing each item's
 * control switch and its country button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EuroCupGroupsScreen : MenuScreen1P
{
	public CupGroup groupPrefab;
	public GridLayoutGroup groupGrid;
	
	public AISettingsDisplayer AISettingDisplayer;

	public override ScreenID screenID { get { return ScreenID.EuroCupGroups; } }
	public override MenuState menuState { get { return Configuration.Manager.Data.euroCupGroupsMenuState; } protected set { Configuration.Manager.Data.euroCupGroupsMenuState = value; } }

	Dictionary<CupGroupID, CupGroup> m_groups;
	/// <summary>
	/// Maps each slot to the item currently showing it. CacheCurrentChanges and the saved selection
	/// both read this map.
	/// </summary>
	Dictionary<CupSlotID, CupGroupItem> m_slotsMapping;
	/// <summary>
	/// Maps each team to its item. ReorderGroups uses it to find a team's item again after the
	/// cup's slots change.
	/// </summary>
	Dictionary<TeamID, CupGroupItem> m_teamsMapping;

	/// <summary>
	/// True makes the control switches focusable; false makes the country buttons focusable.
	/// </summary>
	bool controlMode = true;

	public override void Init()
	{
		base.Init();

		m_groups = new Dictionary<CupGroupID, CupGroup>();
		CupGroupID[] groups = (CupGroupID[])System.Enum.GetValues(typeof(CupGroupID));
		foreach (CupGroupID grp in groups)
		{
			GameObject obj = Object.Instantiate(groupPrefab.gameObject);

			var group = obj.GetComponent<CupGroup>();

			CupSlotID[] slots = Cup.GetGroupSlots(grp);

			// ChangeTeam is passed as the callback for each item in the group.
			group.Init(slots.Length, ChangeTeam);

			obj.transform.SetParent(groupGrid.transform);
			obj.SetActive(false);
			
			m_groups.Add(grp, group);
		}

		m_slotsMapping = new Dictionary<CupSlotID, CupGroupItem>();
		m_teamsMapping = new Dictionary<TeamID, CupGroupItem>();

		defaultSelected = NavBar._.primaryActionButton.cursorTarget;
		controlMode = true;
	}

	public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
	{
		base.OnOpen(from, transition);

		if (NavBar._ != null)
		{
			NavBar._.backButton.SetAction(ConfirmGoBack);
		}
	}

	public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
	{
		if (NavBar._ != null)
		{
			NavBar._.primaryActionButton.Set("Done", OpenNext);
			NavBar._.secondaryActionButton.Set("ChangeTeamsMode", SwitchSelectionMode);
		}

		base.OnSwitchIn(from, transition);
	}

	public override void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
	{
		base.OnWillClose(to, transition);

		if (NavBar._ != null)
		{
			NavBar._.backButton.SetAction(NavBar._.goBackDelegate);
		}
	}

	public override void OnSwitchOut(INavigable to, ScreenTransition transition = ScreenTransition.None)
	{
		if (NavBar._ != null)
		{
			NavBar._.primaryActionButton.Set(string.Empty, null);
			NavBar._.secondaryActionButton.Set(string.Empty, null);
		}

		base.OnSwitchOut(to, transition);
	}
	
	public override string SerialiseState()
	{
		// The format is "mode_selection", for example "1_5" for control mode on slot 5, or "0_-2"
		// for country mode on nav button 2. A selected object without a NavButton gets -1.
		string saveString = controlMode ? "1" : "0";
		saveString += "_";

		KOCursorTarget selected = KOCursorManager._.GetSelected(InputSource.Player1);

		if (selected != null)
		{
			KeyValuePair<CupSlotID, CupGroupItem> itemPair;
			if (TryGetSelectedItem(out itemPair))
			{
				saveString += ((int)itemPair.Key).ToString();
			}
			else
			{
				int navInt = -1;
				NavButton nav = selected.GetComponent<NavButton>();
				if (nav != null)
				{
					navInt = (int)nav.navType * (-1);
				}
				saveString += (navInt).ToString();
			}
		}
		else
		{
			// With nothing selected, the whole saved string is reused, mode prefix included.
			saveString = menuState == null ? string.Empty : menuState.screenState;
		}

		return saveString;
	}

	public override void LoadState(string state)
	{
		if (CupManager._.cup == null)
		{
			ProjectGlobals.MenuMaster.inputLocked = true;
			CupManager._.LoadCup(OnCupLoaded);
		}
		else
		{
			OnCupLoaded();
		}

		string[] inputs = state.Split('_');

		int savedMode;
		if (inputs.Length >= 2 && int.TryParse(inputs[0], out savedMode))
		{
			// The mode is restored before the selection so that the matching control of the item
			// is chosen.
			controlMode = savedMode != 0;

			int tableIndex = -1;

			if (int.TryParse(inputs[1], out tableIndex))
			{
				if (tableIndex < 0)
				{
					NavButtonType navType = (NavButtonType)(tableIndex * (-1));
					firstSelected = NavBar._.GetButton(navType).cursorTarget;
				}
				else
				{
					CupSlotID slotID = (CupSlotID)tableIndex;
					// Reads the item that LoadTeamGroups registered for the slot.
					CupGroupItem item = m_slotsMapping[slotID];
					firstSelected = controlMode ? item.controlSwitch.cursorTarget : item.countryButton.cursorTarget;
				}
			}
		}

		if (firstSelected == null)
		{
			firstSelected = defaultSelected;
		}
	}

	void OnCupLoaded()
	{
		LoadTeamGroups();
		AISettingDisplayer.Load();
	}

	void LoadTeamGroups()
	{
		CupGroupID[] groups = (CupGroupID[])System.Enum.GetValues(typeof(CupGroupID));
		foreach (CupGroupID grp in groups)
		{
			CupGroup group = m_groups[grp];

			CupSlotID[] slots = Cup.GetGroupSlots(grp);

			group.LoadData(grp, slots);

			group.gameObject.SetActive(true);

			for (int i = 0; i < slots.Length; ++i)
			{
				// Set, not Add: this runs on every open.
				m_slotsMapping[slots[i]] = group[i];
				// The two lookups are filled by position, with item i of a group paired with slot
				// i of that group.
				m_teamsMapping[CupManager._.cup.GetTeamBySlot(slots[i])] = group[i];
			}
		}

		ProjectGlobals.MenuMaster.inputLocked = false;
	}

	public void RandomiseGroups()
	{
		CupManager._.cup.RandomiseGroups();
		ReorderGroups();
	}

	public void ReorderGroups()
	{
		// The team lookup must stay intact while items are moved, so only the slot lookup is
		// cleared now. The team lookup is rebuilt at the end.
		m_slotsMapping.Clear();

		CupGroupID[] groups = (CupGroupID[])System.Enum.GetValues(typeof(CupGroupID));
		foreach (CupGroupID grp in groups)
		{
			CupGroup group = m_groups[grp];

			CupSlotID[] slots = CupManager._.cup.GetGroupSlotsSorted(grp);

			foreach (CupSlotID slot in slots)
			{
				TeamID team = CupManager._.cup.GetTeamBySlot(slot);
				CupGroupItem item;
				if (m_teamsMapping.TryGetValue(team, out item) && item != null)
				{
					// Existing item objects are moved into their new groups rather than recreated.
					// Add throws if the same slot is added twice.
					group.AddToGroup(item);

					m_slotsMapping.Add(slot, item);
				}
			}
		}

		foreach (CupGroupID grp in groups)
		{
			CupGroup group = m_groups[grp];
			group.RefreshItemsList();
		}

		m_teamsMapping.Clear();
		foreach (CupGroupItem item in m_slotsMapping.Values)
		{
			// Add throws if two items carry the same teamID.
			m_teamsMapping.Add(item.teamID, item);
		}
	}

	public void OpenNext(InputSource dummy)
	{
		CacheCurrentChanges();

		MenuLoader loader = GetComponent<MenuLoader>();
		if (loader != null)
		{
			loader.targetScreen = ScreenID.EuroCupFinals;
			loader.ExecuteSelf();
		}
	}

	public void ChangeTeam()
	{
		KeyValuePair<CupSlotID, CupGroupItem> itemPair;
		if (TryGetSelectedItem(out itemPair))
		{
			// Records which slot the team selection screen should fill.
			Configuration.Manager.Data.changingSlotTeam = itemPair.Key;

			CacheCurrentChanges();

			var loader = GetComponent<MenuLoader>();
			if (loader != null)
			{
				loader.targetScreen = ScreenID.TeamSelectionEuroCup;
				loader.ExecuteSelf();
			}
		}
	}

	void CacheCurrentChanges()
	{
		foreach (var slotTeam in m_slotsMapping)
		{
			// Writes each slot's displayed team and control setting back into the cup.
			CupManager._.cup.FillSlot(slotTeam.Key, slotTeam.Value.teamID, slotTeam.Value.control);
		}
	}

	void SwitchSelectionMode(InputSource dummy)
	{
		controlMode = !controlMode;

		foreach (var item in m_slotsMapping.Values)
		{
			item.controlSwitch.cursorTarget.focusable = controlMode;
			item.countryButton.cursorTarget.focusable = !controlMode;
		}

		KeyValuePair<CupSlotID, CupGroupItem> selectedItem;
		if (TryGetSelectedItem(out selectedItem))
		{
			// The cursor moves to the counterpart control of the selected item so that it stays on
			// a focusable target.
			KOCursorTarget targetSelection = controlMode ? selectedItem.Value.controlSwitch.cursorTarget : selectedItem.Value.countryButton.cursorTarget;
			KOCursorManager._.SetSelected(targetSelection, dummy, false);
		}

		// The label names the mode a further press would switch to.
		NavBar._.secondaryActionButton.SetLabel(controlMode ? "ChangeTeamsMode" : "ChangeControlsMode", false);
	}

	void ConfirmGoBack(InputSource dummy)
	{
		// Edits are written into the cup first so that the changed flag reflects them. Yes goes
		// back; No stays on this screen.
		CacheCurrentChanges();
		if (CupManager._.cup != null && CupManager._.cup.changed)
		{
			DialogBox._.SetCallbacks(MenuScreenManager._.GoBack, null);
			DialogBox._.content.key = "UnsavedContent";
			DialogBox._.Show(DialogBox.MsgType.Warning, DialogBox.BoxType.YesNo);
		}
		else
		{
			MenuScreenManager._.GoBack();
		}
	}

	// Utility
	bool TryGetSelectedItem(out KeyValuePair<CupSlotID, CupGroupItem> itemPair)
	{
		// The first item whose selected flag is set wins.
		foreach (var item in m_slotsMapping)
		{
			if (item.Value.selected)
			{
				itemPair = item;
				return true;
			}
		}

		itemPair = default(KeyValuePair<CupSlotID, CupGroupItem>);
		return false;
	}
}
