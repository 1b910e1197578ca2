using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// Runs the game as the start program does, in a fresh working directory, and keeps its log.
    public sealed class Host : IDisposable
    {
        static readonly string repoAssets = FindAssets();
        readonly string previousDir = Directory.GetCurrentDirectory();
        public readonly string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> log = new List<string>();

        public Host()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            Engine.Reset();
            Log.echo = false;
            // The teams of a new save are drawn with UnityEngine.Random, seeded apart from the match.
            UnityEngine.Random.InitState(1);
            Application.dataPath = repoAssets;
            Application.persistentDataPath = Path.Combine(dir, "persistent");
            Application.logMessageReceived += Collect;
            Configuration.Manager.configData = null;
            Configuration.Manager.startedAsPlayback = false;
            // What a new run of the game starts without: the profile, the tutorial progress, the
            // cup in memory, the once-a-run tutorial question, the tactics as the editor left them.
            Fresh(typeof(SessionData), "profile", null);
            typeof(SessionData).GetProperty("loadingFailed").SetValue(null, false);
            Fresh(typeof(TutorialManager), "instance", null);
            Fresh(typeof(CupManager), "sm_instance", null);
            Fresh(typeof(MainScreen), "tutorialPopupShown", false);
            Fresh(typeof(TacticsManager), "tactics", null);
            // The engine reset destroyed Factotum's updater with the other kept objects; registering
            // makes it again, so UniversalTime goes on ticking.
            Factotum.RegisterForUpdate(KeepAlive);
            VirtualPad.SetPads(Start.Scenes.DefaultPad);
            Start.Scenes.tacticEditor = false;
            Start.Scenes.debugPads = false;
            Start.Scenes.tools.Clear();
            Start.Scenes.settings.Clear();
            Bridge.Development.stick = Vector2.zero;
            Bridge.Development.button = false;
            Start.Scenes.Register();
        }

        static void KeepAlive() { }

        static void Fresh(Type type, string field, object value) =>
            type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, value);

        void Collect(string text, string stack, LogType type) => log.Add(text);

        public void Boot() => Engine.LoadSceneNow(Start.Scenes.BootScene);

        public void Run(int frames)
        {
            for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Frame();
        }

        /// From the boot, a one-player match as the menus start it, with a fixed seed, run until
        /// the human controls a player; false if that never comes.
        public bool StartOnePlayerMatch()
        {
            Boot();
            Run(3);
            ConfigurationModes.PvC(true, 0, true);
            Configuration.Manager.Data.seed = 1234;
            Game.Captain previous = Game.Captain.home;
            MatchStarter.StartMatch(true);
            // The match's first step makes its captains.
            return RunUntil(() => Game.Captain.home != previous && Game.Captain.home.joyPlayer != null, 3000);
        }

        /// From the menus, as the tutorial screen starts an exercise or the main menu free practice.
        public void StartFromTheMenus(Action start)
        {
            Boot();
            Run(10);
            start();
            Run(300);
        }

        /// The left stick, as the input script sets it, pointing along a direction on the pitch.
        public static void Stick(Vector3 to)
        {
            to.y = 0f;
            if (to.magnitude > 0f) to = to.normalized;
            VirtualPad.Set("J0A0", to.x);
            VirtualPad.Set("J0A1", -to.z);
        }

        /// One frame's stick of the human taking the ball to point and keeping it there: towards
        /// the ball until he has it, then from the ball to the point, then at rest.
        public static void TakeBallTo(Vector3 point)
        {
            Game.Player human = Game.Captain.home.joyPlayer;
            if (human != null)
                Stick(Game.Master._.currentPossessor != human ? Game.Ball._.pos - human.pos
                      : (Game.Ball._.pos - point).magnitude > 0.7f ? point - Game.Ball._.pos : Vector3.zero);
        }

        /// Runs frames until done holds, at most maxFrames; says whether it holds.
        public bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++) Run(1);
            return done();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Collect;
            Engine.Reset();
            Directory.SetCurrentDirectory(previousDir);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        static string FindAssets()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets")))
                    return Path.Combine(d.FullName, "Assets");
            throw new DirectoryNotFoundException("Assets/ not found above " + AppContext.BaseDirectory);
        }
    }
}
