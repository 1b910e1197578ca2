/*
 * Two-player squad screen: each player arranges a squad in their own organizer, and a local PvP
 * match starts once both are ready and both countdowns finish. Update polls the two organizers
 * every frame. When both are ready and nothing is counting, it starts a countdown on both ready
 * buttons. If either player un-readies during the count, it stops both. Each button calls
 * OpenNextScreen when its countdown ends, and the match starts on the second call. The saved state
 * is four '^'-separated fields: home team, away team, then each organizer's own state string.
 */
using System;
using UnityEngine;

public class SquadScreen2P : MenuScreen2P
{
    [Space(10f)]
    public SquadOrganizer organizerP1;
    public SquadOrganizer organizerP2;
    private int readyCount;

    private float m_delay;
    [Space(5f)]
    public float readyDelay = 5f;

    public bool countingDown { get { return m_delay > 0; } }

    // menu required
    public override ScreenID screenID { get { return ScreenID.SquadScreen2P; } }

    // menu
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.squadScreen2PMenuState; }
        protected set { Configuration.Manager.Data.squadScreen2PMenuState = value; }
    }


    public override void Init()
    {
        base.Init();

        organizerP1.Init();
        organizerP2.Init();

        // The screen's default selection is the nav bar's back button, not either organizer.
        defaultSelected = NavBar._.backButton.cursorTarget;
    }

    // menu required
    public override void OnWillOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        // Both organizers are reset every time the screen is about to open, before the base open
        // logic runs.
        organizerP1.ResetState();
        organizerP2.ResetState();

        base.OnWillOpen(from, transition);
    }
    public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            // An empty label with a null callback clears the primary action for this screen.
            NavBar._.primaryActionButton.Set(string.Empty, null);
        }

        base.OnSwitchIn(from, transition);
    }

    /// <summary>
    /// Sends the swap only to the organizer owned by the given player; any other input source does
    /// nothing.
    /// </summary>
    private void Swap(InputSource player)
    {
        if (player == InputSource.Player1)
        {
            organizerP1.Swap();
        }
        else if (player == InputSource.Player2)
        {
            organizerP2.Swap();
        }
    }
    public void Update()
    {
        // Until both ready buttons are assigned, the countdown logic is skipped entirely.
        if (organizerP1.readyButton == null || organizerP2.readyButton == null)
        {
            return;
        }

        bool isReady = organizerP1.isReady && organizerP2.isReady;
        bool counting = organizerP1.readyButton.counting || organizerP2.readyButton.counting;

        // Example: both players ready at 0s, so both buttons count readyDelay (5 by default). If
        // P2 un-readies at 3s, both counts stop. Once P2 is ready again, a fresh full count starts
        // on the next frame.
        if (counting)
        {
            if (!isReady)
            {
                InterruptCountDown();
            }
        }
        else if(isReady)
        {
            organizerP1.readyButton.StartCountDown(readyDelay, OpenNextScreen);
            organizerP2.readyButton.StartCountDown(readyDelay, OpenNextScreen);
        }
    }
    private void InterruptCountDown()
    {
        organizerP1.readyButton.StopCountDown();
        organizerP2.readyButton.StopCountDown();
    }
    private void OpenNextScreen()
    {
        // readyCount goes back to zero once the match starts, so a later countdown again waits for
        // both callbacks.
        readyCount++;

        // The match starts only after both buttons' countdown callbacks have arrived.
        if (readyCount >= 2)
        {
            readyCount = 0;
            MatchStarter.StartLocalPvP(false);
        }
    }


    public override string SerialiseState()
    {
        // An organizer state must not contain '^', because LoadState splits on it and expects
        // exactly the four fields in this order.
        string[] parts = new string[] { DataManager.homeTeam.ToString(), DataManager.awayTeam.ToString(), organizerP1.SerialiseState(), organizerP2.SerialiseState() };
        return String.Join("^", parts);
    }

    public override void LoadState(string state)
    {
        string p1State = string.Empty;
        string p2State = string.Empty;

        TeamID homeID = DataManager.homeTeam;
        TeamID awayID = DataManager.awayTeam;

        // If the state is null or empty, or has fewer than four fields, the current DataManager
        // teams are kept and each organizer gets an empty state.
        if (!string.IsNullOrEmpty(state))
        {
            string[] parts = state.Split(new char[] { '^' });

            if (parts != null && parts.Length >= 4)
            {
                homeID = (TeamID)Enum.Parse(typeof(TeamID), parts[0]);
                awayID = (TeamID)Enum.Parse(typeof(TeamID), parts[1]);
                p1State = parts[2];
                p2State = parts[3];

                // DataManager's teams are overwritten only when a full four-field state was read.
                DataManager.homeTeam = homeID;
                DataManager.awayTeam = awayID;
            }
        }

        // P1 always gets the home team with the home flag true; P2 gets the away team with the
        // flag false.
        LoadOrganizerFromState(organizerP1, homeID, true, p1State);
        organizerP1.SetFocusConstraint(InputSource.Player1);

        LoadOrganizerFromState(organizerP2, awayID, false, p2State);
        organizerP2.SetFocusConstraint(InputSource.Player2);

        // Each player's first selection is their own ready button.
        firstSelectedP1 = organizerP1.readyButton.cursorTarget;
        firstSelectedP2 = organizerP2.readyButton.cursorTarget;
    }

    private void LoadOrganizerFromState(SquadOrganizer organizer, TeamID team, bool home, string state)
    {
        SquadData squad;
        int playerIndex, gkIndex;

        // ParseState turns the state string and team into squad data plus a player index and a
        // goalkeeper index, and LoadData applies them.
        SquadOrganizer.ParseState(state, team, out squad, out playerIndex, out gkIndex);

        organizer.LoadData(home, squad, playerIndex, gkIndex);
    }
}
