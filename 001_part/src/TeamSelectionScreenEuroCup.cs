/*
 * Team picker for a single cup slot. The slot comes from Configuration's changingSlotTeam, and
 * Done writes the chosen team into that slot before going back. If the chosen team already holds
 * another slot, that slot receives the replaced team, so the two swap. LoadState loads the cup
 * asynchronously when none is in memory, locking menu input and filling the handler from the
 * OnCupLoaded callback.
 */
using UnityEngine;

public class TeamSelectionScreenEuroCup : MenuScreen1P
{
    public TeamSelectionHandler team;

    public override ScreenID screenID { get { return ScreenID.TeamSelectionEuroCup; } }
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.teamSelectionECMenuState; }
        protected set { Configuration.Manager.Data.teamSelectionECMenuState = value; }
    }


    public override void Init()
    {
        base.Init();

        // This handler gets no other handler to refresh, only the Done and back selectors.
        team.Init(null, NavBar._.SelectDoneButton, NavBar._.SelectBackButton);

        defaultSelected = team.countries.GetComponent<KOCursorTarget>();
    }
    public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            NavBar._.primaryActionButton.Set("Done", SelectAndGoBack);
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


    public override string SerialiseState()
    {
        return team.selectedTeam.ToString();
    }
    public override void LoadState(string state)
    {
        if (CupManager._.cup == null)
        {
            // Menu input is locked before the load starts. OnCupLoaded runs as the load callback,
            // and null is passed as the second callback.
            ProjectGlobals.MenuMaster.inputLocked = true;
            CupManager._.LoadCup(OnCupLoaded, null);
        }
        else
        {
            OnCupLoaded();
        }

        // The cursor is placed right away, even while the cup may still be loading.
        firstSelected = defaultSelected;
    }

    private void OnCupLoaded()
    {
        // If no cup exists even after loading, a new one is started, so the slot lookup below has
        // a cup to read.
        if (CupManager._.cup == null)
        {
            CupManager._.StartNewCup();
        }

        TeamID home = CupManager._.cup.GetTeamBySlot(Configuration.Manager.Data.changingSlotTeam);
        // An empty slot falls back to the player's favourite home team.
        if (home == TeamID.Unknown)
        {
            DataManager.LoadFavoriteTeams(true, false, false);
            home = DataManager.homeTeam;
        }

        team.LoadData(home);
    }
    public void SelectAndGoBack(InputSource dummy)
    {
        CupSlotID currentSlot = Configuration.Manager.Data.changingSlotTeam;
        TeamID previousTeam = CupManager._.cup.GetTeamBySlot(currentSlot);

        CupSlotID otherSlot;
        // Example: slot A holds X and the player picks Y, which sits in slot B. B receives X and A
        // receives Y, so no team appears twice.
        if (CupManager._.cup.IsTeamEnlisted(team.selectedTeam, out otherSlot))
        {
            CupManager._.cup.ChangeTeam(otherSlot, previousTeam);
        }

        CupManager._.cup.ChangeTeam(currentSlot, team.selectedTeam);

        // Leaves through the back button's action, passing along the same input source.
        NavBar._.backButton.Execute(dummy);
    }
}
