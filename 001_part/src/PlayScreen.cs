/// <summary>
/// The play screen, between the main menu and the kinds of game: a match, the cup or online play,
/// each opened by its button's MenuLoader.
/// </summary>
public class PlayScreen : ButtonsScreen
{
    public override ScreenID screenID { get { return ScreenID.Play; } }
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.playMenuState; }
        protected set { Configuration.Manager.Data.playMenuState = value; }
    }
}
