/// <summary>The play-type screen: a match, or a penalty shoot-out only.</summary>
public class PlayTypeScreen
{
    /// <summary>Whether the match chosen on this screen is a penalty shoot-out.</summary>
    public static bool shootout;
}
