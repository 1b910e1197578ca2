/// <summary>The match HUD under its global name, for the code outside namespace Game; the scene holds this one.</summary>
public class GameHUD : Game.GameHUD {
}
