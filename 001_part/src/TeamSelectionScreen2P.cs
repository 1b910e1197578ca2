/*
 * Two-player team selection: each player picks a team with their own handler and readies up. A
 * countdown on both ready buttons then leads to saving both teams and starting a local PvP
 * shootout. If the match fails to start, the countdowns stop and both ready states and the
 * callback count reset, so players can ready again. Swap Teams exchanges which player controls
 * which handler. The saved state is "home;away" as team ID names.
 */
using System;
using UnityEngine;

public class TeamSelectionScreen2P : MenuScreen2P
{
    public TeamSelectionHandler homeTeam;
    public TeamSelectionHandler awayTeam;
    public SquadScreen2P nextScreen;

    /// <summary>
    /// These record which player currently controls each handler; only SwapTeams changes them.
    /// </summary>
    private InputSource m_currentHome = InputSource.Player1;
    private InputSource m_currentAway = InputSource.Player2;
    private int readyCount;

    [Space(5f)]
    public float readyDelay = 3f;

    public override ScreenID screenID { get { return ScreenID.TeamSelection2P; } }
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.teamSelection2PMenuState; }
        protected set { Configuration.Manager.Data.teamSelection2PMenuState = value; }
    }


    public override void Init()
    {
        base.Init();

        homeTeam.Init(awayTeam.UpdateVisuals, homeTeam.SelectReadyButton, NavBar._.SelectBackButton);
        // The away handler gets null as its third callback, where the home handler gets the nav
        // bar back button.
        awayTeam.Init(homeTeam.UpdateVisuals, awayTeam.SelectReadyButton, null);

        defaultSelected = NavBar._.backButton.cursorTarget;
    }

    public override void OnWillOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        homeTeam.ResetReadyState();
        awayTeam.ResetReadyState();
        // The callback count is cleared on every open, so a partial count from an earlier visit
        // cannot start a match.
        readyCount = 0;

        base.OnWillOpen(from, transition);
    }
    public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            NavBar._.primaryActionButton.Set(string.Empty, null);
            // "Swap Teams" is offered only while the screen is switched in; OnSwitchOut clears it.
            NavBar._.secondaryActionButton.Set("Swap Teams", SwapTeams);
        }

        base.OnSwitchIn(from, transition);
    }
    public override void OnSwitchOut(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            NavBar._.secondaryActionButton.Set(string.Empty, null);
        }

        base.OnSwitchOut(to, transition);
    }


    private void SwapTeams(InputSource player)
    {
        // Example: P1 home and P2 away becomes P2 home and P1 away; a second press restores the
        // original.
        InputSource originalHome = m_currentHome;
        m_currentHome = m_currentAway;
        m_currentAway = originalHome;

        homeTeam.GiveControlTo(m_currentHome);
        awayTeam.GiveControlTo(m_currentAway);

        // firstSelectedP1 is the home ready button and firstSelectedP2 the away one, as set in
        // LoadState. Whoever now owns each side gets its cursor moved there.
        KOCursorManager._.SetSelected(firstSelectedP1, m_currentHome);
        KOCursorManager._.SetSelected(firstSelectedP2, m_currentAway);
    }

    public void Update()
    {
        bool isReady = homeTeam.isReady && awayTeam.isReady;
        bool counting = homeTeam.readyButton.counting || awayTeam.readyButton.counting;

        // Same rule as the squad screen: stop both counts if readiness breaks mid-count, and start
        // both when everyone is ready and nothing is counting.
        if (counting)
        {
            if (!isReady)
            {
                InterruptCountDown();
            }
        }
        else if (isReady)
        {
            homeTeam.readyButton.StartCountDown(readyDelay, OpenNextScreen);
            awayTeam.readyButton.StartCountDown(readyDelay, OpenNextScreen);
        }
    }

    private void InterruptCountDown()
    {
        homeTeam.readyButton.StopCountDown();
        awayTeam.readyButton.StopCountDown();
    }

    private void OpenNextScreen()
    {
        // Each ready button's countdown calls this once. readyCount is reset here only on a failed
        // start, and otherwise in OnWillOpen.
        readyCount++;

        if (readyCount >= 2)
        {
            // Starting the match waits for the save callback.
            DataManager.SaveChosenTeams(true, true, false, StartMatch);
        }
    }
    private void StartMatch()
    {
        bool started = MatchStarter.StartLocalPvP(PlayTypeScreen.shootout);

        // If the match did not start, both countdowns stop and the ready flow resets to its
        // opening state.
        if(!started)
        {
            InterruptCountDown();

            homeTeam.ResetReadyState();
            awayTeam.ResetReadyState();
            readyCount = 0;
        }
    }


    public override string SerialiseState()
    {
        string[] parts = new string[] { homeTeam.selectedTeam.ToString(), awayTeam.selectedTeam.ToString() };
        return String.Join(";", parts);
    }
    public override void LoadState(string state)
    {
        DataManager.LoadFavoriteTeams(true, true, false);

        if (!string.IsNullOrEmpty(state))
        {
            // Parsing works as on the one-player screen: failures are swallowed, and Unknown or
            // missing fields leave DataManager's favourites in place.
            string[] parts = state.Split(new char[] { ';' });
            try
            {
                TeamID home = (TeamID)Enum.Parse(typeof(TeamID), parts[0]);
                if (home != TeamID.Unknown)
                {
                    DataManager.homeTeam = home;
                }

                TeamID away = (TeamID)Enum.Parse(typeof(TeamID), parts[1]);
                if (away != TeamID.Unknown)
                {
                    DataManager.awayTeam = away;
                }
            }
            catch
            {
            }
        }

        homeTeam.LoadData(DataManager.homeTeam);
        // Loading binds home to Player1 and away to Player2 through SetFocusConstraint.
        homeTeam.SetFocusConstraint(InputSource.Player1);

        awayTeam.LoadData(DataManager.awayTeam);
        awayTeam.SetFocusConstraint(InputSource.Player2);

        // The cursor targets on the two ready buttons serve as per-player first selections, and
        // SwapTeams reuses them.
        firstSelectedP1 = homeTeam.readyButton.GetComponent<KOCursorTarget>();
        firstSelectedP2 = awayTeam.readyButton.GetComponent<KOCursorTarget>();
    }
}
