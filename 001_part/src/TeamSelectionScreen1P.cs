/*
 * Single-player team selection: one player picks a home team and an away team, and Done saves both
 * and starts a player-versus-AI shootout. Init cross-wires the two handlers. Each one receives the
 * other's UpdateVisuals plus two navigation callbacks. The home handler gets the away-list
 * selector and the back button. The away handler gets the Done selector and the home-list
 * selector. The saved state is "home;away" as team ID names.
 */
using System;
using UnityEngine;

public class TeamSelectionScreen1P : MenuScreen1P
{
    public TeamSelectionHandler homeTeam;
    public TeamSelectionHandler awayTeam;

    [Space(5f)]
    public SquadScreen1P nextScreen;

    public override ScreenID screenID { get { return ScreenID.TeamSelection1P; } }
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.teamSelection1PMenuState; }
        protected set { Configuration.Manager.Data.teamSelection1PMenuState = value; }
    }


    public override void Init()
    {
        base.Init();

        // Each handler is initialised before the other has been set up, because only method
        // references to the other handler are captured here.
        homeTeam.Init(awayTeam.UpdateVisuals, SelectAwayTeamList, NavBar._.SelectBackButton);
        awayTeam.Init(homeTeam.UpdateVisuals, SelectDoneButton, SelectHomeTeamList);

        // The cursor starts on the home handler's countries list.
        defaultSelected = homeTeam.countries.GetComponent<KOCursorTarget>();
    }
    public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            // Done is wired to SaveAndStart only while this screen is switched in, and OnSwitchOut
            // clears it.
            NavBar._.primaryActionButton.Set("Done", SaveAndStart);
            NavBar._.secondaryActionButton.Set(string.Empty, null);
        }

        base.OnSwitchIn(from, transition);
    }
    public override void OnSwitchOut(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            NavBar._.primaryActionButton.Set(string.Empty, null);
        }

        base.OnSwitchOut(to, transition);
    }
    public override void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        base.OnWillClose(to, transition);
    }


    public void SelectHomeTeamList(ModalTarget list)
    {
        if (homeTeam != null && homeTeam.countries != null)
        {
            list.cursor.NavigateTo(homeTeam.countries.GetComponent<ModalListControler>());
        }
    }
    public void SelectAwayTeamList(ModalTarget list)
    {
        if (awayTeam != null && awayTeam.countries != null)
        {
            ModalListControler listControler = awayTeam.countries.GetComponent<ModalListControler>();
            // The away list is made focusable when the cursor enters it. SelectDoneButton makes it
            // unfocusable again as the cursor moves on to Done.
            listControler.focusable = true;

            list.cursor.NavigateTo(listControler);
        }
    }
    public void SelectDoneButton(ModalTarget list)
    {
        if (awayTeam != null && awayTeam.countries != null)
        {
            ModalListControler listControler = awayTeam.countries.GetComponent<ModalListControler>();
            listControler.focusable = false;
        }

        NavBar._.SelectDoneButton(list);
    }


    public override string SerialiseState()
    {
        string[] parts = new string[] { homeTeam.selectedTeam.ToString(), awayTeam.selectedTeam.ToString() };
        return String.Join(";", parts);
    }
    public override void LoadState(string state)
    {
        // Favourites are loaded first, so DataManager still holds teams if the state is empty or
        // only partly parses. SaveAndStart uses the same three flags.
        DataManager.LoadFavoriteTeams(true, true, false);

        if (!string.IsNullOrEmpty(state))
        {
            string[] parts = state.Split(new char[] { ';' });
            // Any failure ends the try block silently, keeping whatever was applied so far. For
            // example, "X" with no ';' sets home if X parses, then parts[1] throws and away keeps
            // its favourite.
            try
            {
                TeamID home = (TeamID)Enum.Parse(typeof(TeamID), parts[0]);
                // Unknown is never written into DataManager.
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
        homeTeam.SetFocusConstraint(InputSource.Player1);

        awayTeam.LoadData(DataManager.awayTeam);
        // Both handlers answer only to Player1, since one person picks both teams.
        awayTeam.SetFocusConstraint(InputSource.Player1);

        // The saved state picks teams but not the cursor position, which always starts at the
        // default selection.
        firstSelected = defaultSelected;
    }

    private void SaveAndStart(InputSource dummy)
    {
        // The match starts only from the save callback, so it begins after the chosen teams are
        // saved.
        DataManager.SaveChosenTeams(true, true, false, () => MatchStarter.StartPlayervsAI(PlayTypeScreen.shootout));
    }
}
