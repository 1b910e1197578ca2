/*
 * Picks the player's netplay team. Done and the back button both save the choice and then go back.
 * The back button's action is replaced on open and restored to the nav bar's goBackDelegate when
 * the screen is about to close. Menu input stays locked until the save callback unlocks it and
 * navigates back.
 */
using System;
using UnityEngine;

public class TeamSelectionScreenNetplay : MenuScreen1P
{
    public TeamSelectionHandler team;

    public override ScreenID screenID { get { return ScreenID.TeamSelectionNetplay; } }
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.teamSelectionNPMenuState; }
        protected set { Configuration.Manager.Data.teamSelectionNPMenuState = value; }
    }


    public override void Init()
    {
        base.Init();

        team.Init(null, NavBar._.SelectDoneButton, NavBar._.SelectBackButton);

        defaultSelected = team.countries.GetComponent<KOCursorTarget>();
    }
    public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            NavBar._.primaryActionButton.Set("Done", SaveAndGoBack);
            NavBar._.secondaryActionButton.Set(string.Empty, null);
        }

        base.OnSwitchIn(from, transition);
    }
    public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        base.OnOpen(from, transition);

        if (NavBar._ != null)
        {
            // Swapping the back button's action here means leaving this screen by the back button
            // also saves.
            NavBar._.backButton.SetAction(SaveAndGoBack);
        }
    }
    public override void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            // The default back behaviour is put back before closing, so other screens do not
            // inherit the save-and-back action.
            NavBar._.backButton.SetAction(NavBar._.goBackDelegate);
        }

        base.OnWillClose(to, transition);
    }

    public override void OnSwitchOut(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            NavBar._.primaryActionButton.Set(string.Empty, null);
        }

        base.OnSwitchOut(to, transition);
    }


    public override string SerialiseState()
    {
        return team.selectedTeam.ToString();
    }
    public override void LoadState(string state)
    {
        // Favourites load first, so netplayTeam already has a value when the state fails to parse.
        DataManager.LoadFavoriteTeams(false, false, true);

        // Enum.Parse throws on a null, empty or unknown name. The empty catch then keeps the
        // favourite team.
        try
        {
            TeamID home = (TeamID)Enum.Parse(typeof(TeamID), state);
            if (home != TeamID.Unknown)
            {
                DataManager.netplayTeam = home;
            }
        }
        catch
        {
        }
        team.LoadData(DataManager.netplayTeam);

        // The cursor always starts on the countries list, whatever the state.
        firstSelected = defaultSelected;
    }

    public void SaveAndGoBack(InputSource dummy)
    {
        // Input stays locked from here until the save callback below clears it.
        ProjectGlobals.MenuMaster.inputLocked = true;
        DataManager.SaveChosenTeams(false, false, true, () =>
        {
            ProjectGlobals.MenuMaster.inputLocked = false;
            MenuScreenManager._.GoBack();
        });
    }
}
