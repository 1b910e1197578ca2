/// <summary>
/// The play-type screen: a match or a penalty shoot-out, for one player against the computer or
/// two players. Its buttons set shootout and open the team selection through their MenuLoader.
/// </summary>
public class PlayTypeScreen : ButtonsScreen
{
    /// <summary>Whether the match chosen on this screen is a penalty shoot-out.</summary>
    public static bool shootout;

    public override ScreenID screenID { get { return ScreenID.PlayType; } }
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.playTypeMenuState; }
        protected set { Configuration.Manager.Data.playTypeMenuState = value; }
    }

    public void ChooseMatch(MenuLoader loader)
    {
        shootout = false;
        loader.ExecuteSelf();
    }

    public void ChooseShootout(MenuLoader loader)
    {
        shootout = true;
        loader.ExecuteSelf();
    }
}
