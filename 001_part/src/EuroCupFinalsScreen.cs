/*
 * Shows a cup in progress and plays its fixtures one at a time. It shows one of three panels, the
 * group tables, the knockout bracket or the winner, and cross-fades between them as the shown
 * phase changes. The next fixture is taken from CupManager's cup. If a human controls it, the cup
 * is saved and the match is started. Otherwise it is simulated here from the two teams'
 * attributes, recorded in the cup, and the panels are refreshed through UpdateState. The nav bar
 * buttons are wired up on switch-in and cleared on switch-out. The cursor position is saved as a
 * number: a group match button index, or a negated nav button type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class EuroCupFinalsScreen : MenuScreen1P
{
	[Space(5)]
	public CanvasGroup statsGroup;
	
	public GroupStageDisplayer groupStageInfo;
	public FinalsStageDisplayer finalsStageInfo;
	public NextFixtureDisplayer nextMatch;
	public CupWinnerDisplayer cupWinner;

	public override ScreenID screenID { get { return ScreenID.EuroCupFinals; } }
	/// <summary>
	/// The state lives in the shared Configuration data, so it is kept after this screen is closed.
	/// </summary>
	public override MenuState menuState { get { return Configuration.Manager.Data.euroCupFinalsMenuState; } protected set { Configuration.Manager.Data.euroCupFinalsMenuState = value; } }

	/// <summary>
	/// The phase whose panel is on screen. SwitchPhase compares the new phase with it and only then
	/// overwrites it, so the transition depends on this old value.
	/// </summary>
	public CupPhase displayedPhase { get; private set; }

	public override void Init()
	{
		base.Init();

		groupStageInfo.Init();
		finalsStageInfo.Init();
		cupWinner.Init();

		// Used by LoadState when the saved state does not resolve to a cursor target.
		defaultSelected = NavBar._.primaryActionButton.cursorTarget;
	}

	public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
	{
		if (NavBar._ != null)
		{
			// Once the Final is shown the cup is over, so the primary button is turned into Quit
			// rather than Play.
			if (displayedPhase != CupPhase.Final)
			{
				NavBar._.primaryActionButton.Set("MenuButtonPlay", dummy => PlayNextMatch());
			}
			else
			{
				EndCup();
			}
		}

		base.OnSwitchIn(from, transition);
	}

	public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
	{
		base.OnOpen(from, transition);

		if (NavBar._ != null)
		{
			// Back saves the cup first when it has changed. OnWillClose puts the default back
			// delegate back.
			NavBar._.backButton.SetAction(dummy => SaveAndGoBack());
		}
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
			// Clearing both buttons stops the next screen from inheriting this screen's handlers.
			NavBar._.primaryActionButton.Set(string.Empty, null);
			NavBar._.secondaryActionButton.Set(string.Empty, null);
		}

		base.OnSwitchOut(to, transition);
	}

	public override string SerialiseState()
	{
		KOCursorTarget selected = KOCursorManager._.GetSelected(InputSource.Player1);

		if (selected != null)
		{
			int saveValue = 0;
			// The group branch saves a sibling index, which is zero or more. Otherwise the
			// NavButton type is negated, so type 2 is saved as "-2". A selection that is neither
			// saves 0, which LoadState reads as the first group match button.
			if (displayedPhase == CupPhase.GroupStage && transform.parent == groupStageInfo.buttonsTable)
			{
				saveValue = selected.transform.GetSiblingIndex();
			}
			else
			{
				NavButton navButton = selected.GetComponent<NavButton>();
				if (navButton != null)
				{
					saveValue = (int)navButton.navType * (-1);
				}
			}

			return saveValue.ToString();
		}
		else
		{
			// With nothing selected, the previously saved string is kept unchanged.
			return menuState == null ? string.Empty : menuState.screenState;
		}
	}

	public override void LoadState(string state)
	{
		// If the cup is not in memory yet, input stays locked until the asynchronous load calls
		// OnCupLoaded, which unlocks it through LoadCupData. The selection parsing below does not
		// wait for the load.
		if (CupManager._.cup == null)
		{
			ProjectGlobals.MenuMaster.inputLocked = true;
			CupManager._.LoadCup(OnCupLoaded);
		}
		else
		{
			OnCupLoaded();
		}

		int value = 0;

		if (int.TryParse(state, out value))
		{
			if (value < 0)
			{
				// The sign is undone, so the saved value -3 becomes nav button type 3.
				NavButtonType navType = (NavButtonType)(value * (-1));
				firstSelected = NavBar._.GetButton(navType).cursorTarget;
			}
			else if (groupStageInfo != null && groupStageInfo.buttonsTable != null && value < groupStageInfo.buttonsTable.transform.childCount)
			{
				Transform matchButton = groupStageInfo.buttonsTable.transform.GetChild(value);
				firstSelected = matchButton.gameObject.GetComponent<KOCursorTarget>();
			}
		}

		if (firstSelected == null)
		{
			firstSelected = defaultSelected;
		}
	}

	void OnCupLoaded()
	{
		LoadCupData();
		UpdateBackNav();
	}

	void LoadCupData()
	{
		// The phase is reset to GroupStage so that, with immediate set, SwitchPhase hides the
		// group panel whenever the cup is already in the knockouts.
		displayedPhase = CupPhase.GroupStage;
		LoadLastPlayed(CupManager._.cup.FindLastPlayedFixture(), true);
		LoadNextMatch();

		ProjectGlobals.MenuMaster.inputLocked = false;
	}

	/// <summary>
	/// Runs after each simulated match. If the last played fixture belongs to a different phase
	/// than the one shown, the panels are fully reloaded and the phase is switched. Otherwise the
	/// current panel is refreshed in place. LoadNextMatch then ends the cup when no fixture
	/// remains.
	/// </summary>
	void UpdateState()
	{
		Fixture lastPlayed = CupManager._.cup.FindLastPlayedFixture();
		
		if (lastPlayed != null && lastPlayed.phase != displayedPhase)
		{
			LoadLastPlayed(lastPlayed);
		}
		else if (displayedPhase == CupPhase.GroupStage)
		{
			groupStageInfo.UpdateData();
			if (lastPlayed != null)
			{
				groupStageInfo.DisplayGroupStats(CupManager._.cup.GetGroupFromSlot(lastPlayed.homeSlot));
			}
		}
		else
		{
			finalsStageInfo.UpdateData(lastPlayed);
		}

		LoadNextMatch();
	}

	void LoadLastPlayed(Fixture lastPlayed, bool immediate = false)
	{
		// When no fixture has been played yet, the cup's current phase decides which panel is
		// shown.
		CupPhase targetPhase = lastPlayed == null ? CupManager._.cup.phase : lastPlayed.phase;

		if (targetPhase == CupPhase.GroupStage)
		{
			groupStageInfo.LoadData();

			if (lastPlayed != null)
			{
				groupStageInfo.DisplayGroupStats(CupManager._.cup.GetGroupFromSlot(lastPlayed.homeSlot));
			}
		}
		else if (targetPhase >= CupPhase.RoundOf16 && targetPhase <= CupPhase.SemiFinals)
		{
			// This relies on the CupPhase order: RoundOf16 through SemiFinals use the bracket, and
			// every other phase that is not GroupStage, Final included, goes to the winner panel.
			finalsStageInfo.LoadData(targetPhase);
		}
		else
		{
			cupWinner.LoadData(targetPhase);
		}

		// Passing true also reloads AI settings displayers on inactive children.
		var displayers = GetComponentsInChildren<AISettingsDisplayer>(true);
		foreach (var displayer in displayers)
		{
			displayer.Load();
		}

		SwitchPhase(targetPhase, immediate);
	}

	public void SwitchPhase(CupPhase phase, bool immediate = false)
	{
		if (!immediate)
		{
			ProjectGlobals.MenuMaster.inputLocked = true;
		}

		// For an animated switch, the stats fade over 0.2 s after a 0.1 s delay. Input is unlocked
		// after 0.1 + 2 × 0.2 = 0.5 s. With immediate set, every duration is 0 and the input lock
		// is never touched.
		float hideDuration = immediate ? 0 : 0.2f;
		float showDuration = immediate ? 0 : 0.1f;

		if (phase == CupPhase.GroupStage)
		{
			ShowStats(hideDuration, showDuration);
			cupWinner.Hide(hideDuration, showDuration);
			finalsStageInfo.Hide(hideDuration, showDuration);
			groupStageInfo.Show(hideDuration, showDuration + hideDuration);
		}
		else if (phase >= CupPhase.RoundOf16 && phase <= CupPhase.SemiFinals)
		{
			ShowStats(hideDuration, showDuration);
			if (displayedPhase == CupPhase.GroupStage)
			{
				groupStageInfo.Hide(hideDuration, showDuration);
				finalsStageInfo.Show(hideDuration, showDuration + hideDuration);
				// The group match buttons are being hidden, so the cursor is moved onto the Play
				// button.
				KOCursorManager._.SetSelected(NavBar._.primaryActionButton.cursorTarget, InputSource.Player1, immediate);
			}
			else
			{
				// The bracket is already visible, so only its shown round advances, after
				// showDuration.
				LeanTween.delayedCall(showDuration, () => finalsStageInfo.ShowPhase(phase, false));
			}
		}
		else if (phase == CupPhase.Final)
		{
			HideStats(hideDuration, showDuration);
			cupWinner.Show(hideDuration, showDuration + hideDuration);
		}

		if (!immediate)
		{
			LeanTween.delayedCall(showDuration + (hideDuration * 2), () => ProjectGlobals.MenuMaster.inputLocked = false);
		}

		displayedPhase = phase;
	}

	void ResolveMatch(Fixture f)
	{
		TeamDatabase.Team home = DataManager.GetRawTeamData(f.homeTeam);
		TeamDatabase.Team away = DataManager.GetRawTeamData(f.awayTeam);

		// calculate a strength for each team
		float hStrength = home.ta_aggression + home.ta_pace + home.ta_passing + home.ta_resilience + home.ta_shooting + home.ta_stamina + home.ta_tackling + home.ta_keeping;
		float aStrength = away.ta_aggression + away.ta_pace + away.ta_passing + away.ta_resilience + away.ta_shooting + away.ta_stamina + away.ta_tackling + away.ta_keeping;
		hStrength /= 8;
		aStrength /= 8;

		// make it into chances kinda
		int hChances = 0;
		int aChances = 0;
		for (int i = 0; i < 20; ++i)
		{
			// Each of the 20 rounds draws fresh random values for each side. A chance passes a 0.2
			// gate, then Random.value < strength (the +1 on both sides cancels), then a
			// strength-weighted duel. Both teams can score in the same round, so each ends with 0
			// to 20 chances.
			if (Random.value < 0.2f && Random.value + 1 < hStrength + 1 && Random.value * (hStrength + 1) > Random.value * (aStrength + 1))
			{
				++hChances;
			}

			if (Random.value < 0.2f && Random.value + 1 < aStrength + 1 && Random.value * (aStrength + 1) > Random.value * (hStrength + 1))
			{
				++aChances;
			}
		}

		// if the match was closer than expected AND it's a final phase game, play the tie breaking extra chances
		if (f.phase > CupPhase.GroupStage && hChances == aChances)
		{
			int chanceCutoff = 0;
			int hETChances = 0;
			int aETChances = 0;
			bool decided = false;
			while (!decided)
			{
				if (Random.value < 0.2f && Random.value + 1 < hStrength + 1 && Random.value * (hStrength + 1) > Random.value * (aStrength + 1))
				{
					++hETChances;
				}

				if (Random.value < 0.2f && Random.value + 1 < aStrength + 1 && Random.value * (aStrength + 1) > Random.value * (hStrength + 1))
				{
					++aETChances;
				}

				++chanceCutoff;

				// at least give everybody 5 shots
				if (chanceCutoff < 5)
				{
					// Over the first four extra rounds, play stops early once the lead can no
					// longer be caught before round 5. For example, after round 3 a 3–0 lead beats
					// 0 + (5 − 3) = 2. From round 5 on it is sudden death.
					decided = Mathf.Max(hETChances, aETChances) > Mathf.Min(hETChances, aETChances) + (5 - chanceCutoff);
				}
				else
				{
					decided = hETChances != aETChances;
				}
			}
			
			CupManager._.cup.PlayedMatch(f.orderID, hChances, aChances, hETChances, aETChances);
		}
		else
		{
			CupManager._.cup.PlayedMatch(f.orderID, hChances, aChances);
		}

		// The back target is updated before the refresh because recording a result can change
		// cup.started.
		UpdateBackNav();
		UpdateState();
	}

	void PlayMatch(Fixture f)
	{
		// The match only starts inside the save callback, after the cup, including its current
		// state, has been written.
		CupManager._.SaveCup(() =>
		{
			ProjectGlobals.MenuMaster.inputLocked = false;
			f.StartMatch();
		});
	}

	void PlayNextMatch()
	{
		Fixture f = CupManager._.cup.FindNextFixture();

		if (f.humanControl)
		{
			PlayMatch(f);
		}
		else
		{
			ResolveMatch(f);
		}
	}

	// called from eventSystem
	public void AutoResolve()
	{
		StartCoroutine(AutoResolveImpl());
	}

	IEnumerator AutoResolveImpl()
	{
		ProjectGlobals.MenuMaster.inputLocked = true;
		Fixture f = CupManager._.cup.FindNextFixture();
		while (f != null && !f.humanControl)
		{
			ResolveMatch(f);
			yield return new WaitForSeconds(1);
			// Resolving the final finishes the cup, which is then gone.
			f = CupManager._.cup != null ? CupManager._.cup.FindNextFixture() : null;
		}

		// A human fixture is handed to PlayMatch, which unlocks input after saving. With no
		// fixture left, the cup is finished and input is unlocked here.
		if (f != null)
		{
			PlayMatch(f);
		}
		else
		{
			CupManager._.FinishCup();
			ProjectGlobals.MenuMaster.inputLocked = false;
		}
	}

	/// <summary>
	/// Reached from OnSwitchIn when the Final is shown, and from LoadNextMatch when no fixture is
	/// left.
	/// </summary>
	void EndCup()
	{
		if (NavBar._ != null)
		{
			NavBar._.primaryActionButton.Set("Quit", dummy => MenuScreenManager._.LoadMenu(ScreenID.EuroCupHome, ScreenTransition.SlideLeft));
		}

		CupManager._.FinishCup();
	}

	public override void SaveNavigationFrom(INavigable from, ScreenTransition transition)
	{
		// Records this screen itself instead of the calling screen whenever there is no caller or
		// the cup has started.
		ScreenID fromID = from == null ? ScreenID.EuroCupFinals : CupManager._.cup != null && CupManager._.cup.started ? ScreenID.EuroCupFinals : from.screenID;
		SaveNavigationFrom(fromID, transition);
	}

	void UpdateBackNav()
	{
		// Back leads to the group editor only while a cup exists and has not started. The existing
		// transitionFrom and screenState are kept, so menuState must already be set.
		ScreenID targetID = CupManager._.cup == null || CupManager._.cup.started ? ScreenID.EuroCupFinals : ScreenID.EuroCupGroups;
		menuState = new MenuState(targetID, menuState.transitionFrom, menuState.screenState);
	}

	void SaveAndGoBack()
	{
		if (CupManager._.cup != null && CupManager._.cup.changed)
		{
			CupManager._.SaveCup(() => MenuScreenManager._.GoBack());
		}
		else
		{
			MenuScreenManager._.GoBack();
		}
	}

	void LoadNextMatch()
	{
		Fixture next = CupManager._.cup.FindNextFixture();

		if (next == null)
		{
			EndCup();
		}
		else
		{
			nextMatch.LoadData(next);
		}
	}

	void HideStats(float duration, float delay = 0)
	{
		// Skipped when already hidden. A total time of 0 snaps the alpha and deactivates at once.
		// Otherwise it fades after the delay and deactivates when the fade completes.
		if (statsGroup.alpha <= 0)
		{
			return;
		}

		if (duration + delay <= 0)
		{
			statsGroup.alpha = 0;
			statsGroup.gameObject.SetActive(false);
		}
		else
		{
			LTDescr anim = LeanTween.alphaCanvas(statsGroup, 0, duration);
			anim.setEase(LeanTweenType.easeInSine);
			anim.setDelay(delay);
			anim.setOnComplete(() => statsGroup.gameObject.SetActive(false));
		}
	}

	void ShowStats(float duration, float delay = 0)
	{
		// Skipped when already fully shown. A total time of 0 sets alpha 1 and activates
		// immediately.
		if (statsGroup.alpha >= 1)
		{
			return;
		}

		if (duration + delay <= 0)
		{
			statsGroup.alpha = 1;
			statsGroup.gameObject.SetActive(true);
		}
		else
		{
			LTDescr anim = LeanTween.alphaCanvas(statsGroup, 1.0f, duration);
			anim.setEase(LeanTweenType.easeOutSine);
			anim.setDelay(delay);
			anim.setOnStart(() => gameObject.SetActive(true));
		}
	}
}
