/*
 * Puts the game into one mode by writing flags on Manager.Data and, for match modes, on the home
 * and away captains. The playback entries set the playback and wind-forward flags and keep
 * whatever captain setup already exists. Each match entry first calls NormalPlayOptions, which
 * clears playback and net flags, resets frame stepping and pause options, and reseeds from the
 * clock. The entry then marks each side as human or not, picks opposite pitch directions and
 * assigns controllers. Every entry ends up calling CommonConfigurationDefaults, so the version
 * string and lag-reduction flag are rewritten on each mode change.
 */
using static Configuration;
using System;

public static class ConfigurationModes
{
    /// <summary>
    /// These values are retained between configurations.
    /// </summary>
    private static void CommonConfigurationDefaults()
    {
        // Joins the four Version fields with '@' separators, giving "a@b@c@d" when they hold a, b,
        // c and d.
        Manager.Data.version = Version.platform + "@" + Version.config + "@" + Version.name + "@" + Version.details;
        Manager.Data.platformPS4_lagReduction = false;
    }

    /// <summary>
    /// Leaves playbackFile, framesToStep, playSpeed and the pause flags at their current values and
    /// only switches playback on.
    /// </summary>
    public static void PlaybackCurrent()
    {
        Manager.Data.windForward = true;
        Manager.Data.playback = true;

        CommonConfigurationDefaults();
    }

    // preset entry to playback (from desktop only really).
    public static void PlaybackCurrent
    (
        int framesToStep,
        bool gamePauseOnFrame,
        float playSpeedToStop,
        float playSpeed
    )
    {
        Manager.Data.windForward = true;
        Manager.Data.playback = true;
        // CommonConfigurationDefaults touches only the version and lag-reduction fields, so
        // calling it before the four assignments below does not overwrite them.
        CommonConfigurationDefaults();
        Manager.Data.framesToStep = framesToStep;
        Manager.Data.gamePauseOnFrame = gamePauseOnFrame;
        Manager.Data.playSpeedToStop = playSpeedToStop;
        Manager.Data.playSpeed = playSpeed;
    }


    /// <summary>
    /// Settings for orderly viewing of recorded games; without a file, the one already set.
    /// </summary>
    public static void PlaybackNew(string file = null)
    {
        Manager.Data.windForward = true;
        // A null file keeps the previously set playbackFile, so this call can restart playback of
        // the same recording with these stepping values.
        if (file != null) Manager.Data.playbackFile = file;
        Manager.Data.playback = true;
        Manager.Data.framesToStep = 1000;
        Manager.Data.framesToNormalSpeed = 500;
        Manager.Data.gamePauseOnFrame = true;
        Manager.Data.startDebuggerOnFrame = false;
        Manager.Data.editorPauseOnFrame = false;
        Manager.Data.playSpeedToStop = 5.0f;
        Manager.Data.playSpeed = 1f;

        CommonConfigurationDefaults();
    }

    /// <summary>
    /// Shared reset for every live match mode; callers set the captains afterwards, and Net sets
    /// netPlay back to true and replaces the seed after this runs.
    /// </summary>
    private static void NormalPlayOptions()
    {
        Manager.Data.netPlay = false;
        Manager.Data.playback = false;
        Manager.Data.windForward = false;
        Manager.Data.gamePauseOnFrame = false;
        Manager.Data.editorPauseOnFrame = false;
        Manager.Data.startDebuggerOnFrame = false;
        Manager.Data.framesToStep = -1;
        Manager.Data.framesToNormalSpeed = -1;
        // Casting the 64-bit tick count to int keeps only part of it, so the seed can be negative
        // and changes from run to run.
        Manager.Data.seed = (int)System.DateTime.Now.Ticks;
        Manager.Data.isCupMatch = false;
        Manager.Data.isTutorialExercise = false;
        Manager.Data.penaltyShootOut = false;
        Manager.Data.playSpeedToStop = 1f;

        CommonConfigurationDefaults();
    }

    /// <summary>
    /// Both sides are human on separate controllers, and the away side always plays the opposite
    /// direction to home.
    /// </summary>
    public static void PvP(bool homeUpwards, int controllerIndexHome, int controllerIndexAway)
    {
        NormalPlayOptions();

        Manager.Game.Captain.home.isHuman = true;
        Manager.Game.Captain.home.playUpwards = homeUpwards;
        Manager.Game.Captain.home.noPlayers = false;
        Manager.Game.Captain.home.controller = controllerIndexHome;

        Manager.Game.Captain.away.controller = controllerIndexAway;
        Manager.Game.Captain.away.isHuman = true;
        Manager.Game.Captain.away.playUpwards = !homeUpwards;
        Manager.Game.Captain.away.noPlayers = false;

        // With fastStartAtFrame at 300, framesToStep becomes 300, playSpeedToStop 100 and
        // windForward true; at 0 or below the NormalPlayOptions values of -1, 1 and false stay.
        if (Manager.Data.fastStartAtFrame > 0)
        {
            Manager.Data.framesToStep = Manager.Data.fastStartAtFrame;
            Manager.Data.playSpeedToStop = 100;
            Manager.Data.windForward = true;
        }
    }

    /// <summary>
    /// Only the home controller is assigned; the away side is non-human and has noPlayers set,
    /// unlike PvC where the computer side keeps its players.
    /// </summary>
    public static void PvK(bool homeUpwards, int controllerIndex)
    {
        NormalPlayOptions();

        Manager.Game.Captain.home.isHuman = true;
        Manager.Game.Captain.home.playUpwards = homeUpwards;
        Manager.Game.Captain.home.noPlayers = false;
        Manager.Game.Captain.home.controller = controllerIndex;

        Manager.Game.Captain.away.isHuman = false;
        Manager.Game.Captain.away.playUpwards = !homeUpwards;
        Manager.Game.Captain.away.noPlayers = true;

        if (Manager.Data.fastStartAtFrame > 0)
        {
            Manager.Data.framesToStep = Manager.Data.fastStartAtFrame;
            Manager.Data.playSpeedToStop = 100;
            Manager.Data.windForward = true;
        }
    }

    /// <summary>
    /// humanIsHome picks which side is human, and only that side gets controllerIndex; the other
    /// side's controller keeps its previous value.
    /// </summary>
    public static void PvC(bool homeUpwards, int controllerIndex, bool humanIsHome = true) // ai
    {
        NormalPlayOptions();

        Manager.Game.Captain.home.isHuman = humanIsHome;
        Manager.Game.Captain.home.playUpwards = homeUpwards;
        Manager.Game.Captain.home.noPlayers = false;
        Manager.Game.Captain.away.isHuman = !humanIsHome;
        Manager.Game.Captain.away.playUpwards = !homeUpwards;
        Manager.Game.Captain.away.noPlayers = false;

        if (humanIsHome)
        {
            Manager.Game.Captain.home.controller = controllerIndex;
        }

        else
        {
            Manager.Game.Captain.away.controller = controllerIndex;
        }

        if (Manager.Data.fastStartAtFrame > 0)
        {
            Manager.Data.framesToStep = Manager.Data.fastStartAtFrame;
            Manager.Data.playSpeedToStop = 100;
            Manager.Data.windForward = true;
        }
    }

    /// <summary>
    /// Neither side is human, so no controller is assigned and both keep their players.
    /// </summary>
    public static void CvC(bool homeUpwards)
    {
        NormalPlayOptions();

        Manager.Game.Captain.home.isHuman = false;
        Manager.Game.Captain.home.playUpwards = homeUpwards;
        Manager.Game.Captain.home.noPlayers = false;

        Manager.Game.Captain.away.isHuman = false;
        Manager.Game.Captain.away.playUpwards = !homeUpwards;
        Manager.Game.Captain.away.noPlayers = false;

        if (Manager.Data.fastStartAtFrame > 0)
        {
            Manager.Data.framesToStep = Manager.Data.fastStartAtFrame;
            Manager.Data.playSpeedToStop = 100;
            Manager.Data.windForward = true;
        }
    }

    /// <summary>
    /// Same as CvC except that the away side has noPlayers set.
    /// </summary>
    public static void CvK(bool homeUpwards)
    {
        NormalPlayOptions();

        Manager.Game.Captain.home.isHuman = false;
        Manager.Game.Captain.home.playUpwards = homeUpwards;
        Manager.Game.Captain.home.noPlayers = false;

        Manager.Game.Captain.away.isHuman = false;
        Manager.Game.Captain.away.playUpwards = !homeUpwards;
        Manager.Game.Captain.away.noPlayers = true;

        if (Manager.Data.fastStartAtFrame > 0)
        {
            Manager.Data.framesToStep = Manager.Data.fastStartAtFrame;
            Manager.Data.playSpeedToStop = 100;
            Manager.Data.windForward = true;
        }
    }

    /// <summary>
    /// Sets both sides human like PvP, then switches on net play and stores the connection details,
    /// so NormalPlayOptions must run first or it would clear netPlay.
    /// </summary>
    public static void Net(
        bool homeUpwards,
        int controllerIndexHome,
        int controllerIndexAway,
        bool homeIsHere,
        bool homeIsHost,
        string host,
        ushort port,
        int seed)
    {
        NormalPlayOptions();

        Manager.Game.Captain.home.isHuman = true;
        Manager.Game.Captain.home.playUpwards = homeUpwards;
        Manager.Game.Captain.home.noPlayers = false;
        Manager.Game.Captain.home.controller = controllerIndexHome;

        Manager.Game.Captain.away.controller = controllerIndexAway;
        Manager.Game.Captain.away.isHuman = true;
        Manager.Game.Captain.away.playUpwards = !homeUpwards;
        Manager.Game.Captain.away.noPlayers = false;

        Manager.Data.netPlay = true;
        // isHost is true when homeIsHere and homeIsHost match: here true and host true gives true,
        // here false and host false gives true (away is local and away hosts), and a mismatch
        // gives false.
        Manager.Data.isHost = !(homeIsHere ^ homeIsHost);
        Manager.Data.homeIsLocal = homeIsHere;
        // A null host is stored as string.Empty, so remoteHost is never null after this call.
        Manager.Data.remoteHost = (host == null) ? string.Empty : host;
        Manager.Data.port = port;

        CommonConfigurationDefaults();
        // Runs after NormalPlayOptions and CommonConfigurationDefaults, so the caller's seed
        // replaces the clock-based one.
        Manager.Data.seed = seed;
    }
}
