/// <summary>
/// The online play screen, between the play screen and an online match: a quick match found by
/// matchmaking, and the team to play online with. Opening it starts matchmaking up.
/// </summary>
public class NetPlayScreen : ButtonsScreen
{
    public override ScreenID screenID { get { return ScreenID.NetPlay; } }
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.netplayMenuState; }
        protected set { Configuration.Manager.Data.netplayMenuState = value; }
    }

    public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        base.OnOpen(from, transition);
        MatchMaker.Startup();
    }

    /// <summary>Asks matchmaking for a match and opens the matchmaking screen.</summary>
    public void FindMatch(MenuLoader loader)
    {
        MatchMaker.FindMatch();
        loader.ExecuteSelf();
    }
}
