using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Hands a match chosen in the menus to the match scene: a ConfigurationModes preset and the flags
/// only the menus know, then the settings file (Global.Start reads it back) and the match scene.
/// Teams travel in DataManager.homeTeam/awayTeam.
/// </summary>
public static class MatchStarter
{
    /// The scene that holds Global and the pitch.
    public const string matchScene = "Match";

    public static void StartAIvsAI()
    {
        ConfigurationModes.CvC(true);
        StartMatch(true);
    }

    public static void StartPlayervsAI(bool shootout)
    {
        ConfigurationModes.PvC(true, 0, true);
        Configuration.Manager.Data.penaltyShootOut = shootout;
        StartMatch(true);
    }

    /// Refused with a warning dialog while fewer than two controllers are connected.
    public static bool StartLocalPvP(bool shootout)
    {
        if (UInput.numberOfConnectedControllers < 2)
        {
            Debug.LogWarning("Not enough controllers to start match");
            DialogBox._.content.Format("ControllersNeeded", 2);
            DialogBox._.SetCallbacks(null, null);
            DialogBox._.Show(DialogBox.MsgType.Warning, DialogBox.BoxType.Simple);
            return false;
        }
        ConfigurationModes.PvP(true, 0, 1);
        Configuration.Manager.Data.penaltyShootOut = shootout;
        return StartMatch(true);
    }

    /// A practice pitch (the away side has no players) running one exercise of the tutorial.
    public static void StartTutorialPractice(Tutorial.Exercise exercise)
    {
        ConfigurationModes.PvK(true, 0);
        Configuration.Manager.Data.isTutorialExercise = true;
        Configuration.Manager.Data.exerciseID = exercise;
        StartMatch(true);
    }

    /// A practice pitch (the away side has no players; the drills shoot at the top goal), or a
    /// shoot-out against its keeper.
    public static void StartPractice(bool shootout)
    {
        ConfigurationModes.PvK(true, 0);
        Configuration.Manager.Data.penaltyShootOut = shootout;
        StartMatch(true);
    }

    public static void StartNetplay(bool isHost, string host, int seed)
    {
        ConfigurationModes.Net(true, 0, 0, isHost, true, host, (ushort)Configuration.Manager.Data.port, seed);
        StartMatch(true);
    }

    /// Loads the match scene with the preset already written to Manager.Data; saveConfiguration
    /// writes it to the settings file first, which Global.Start reads back.
    public static bool StartMatch(bool saveConfiguration)
    {
        if (saveConfiguration)
        {
            Configuration.Manager.Serialise();
        }
        SceneManager.LoadScene(matchScene);
        return true;
    }
}
