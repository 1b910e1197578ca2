// The scenes the game loads, built as the Unity scene files would hold them: the objects, their
// components and the inspector values the code needs. Art that is missing is a blank object.
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;

namespace Start
{
    public static class Scenes
    {
        /// A pad name that UInput keeps.
        public const string DefaultPad = "Controller (XBOX 360 For Windows)";
        public const int BootScene = 0, MenuScene = 1;

        /// Print each change of the open menu screen (--show).
        public static bool show;

        public static void Register()
        {
            Engine.RegisterScene(BootScene, "Boot", Boot);
            Engine.RegisterScene(MenuScene, "Menu", Menu);
        }

        /// Scene 0: PreInitialisation copies the settings file and loads scene 1.
        static void Boot()
        {
            new GameObject("PreInitialisation").AddComponent<PreInitialisation>();
        }

        /// Scene 1: the menu scene.
        static void Menu()
        {
            AddTactics();
            new GameObject("Input").AddComponent<UInput>();
        }

        /// The inspector values of Tunables that the match reads.
        public static Tunables AddTunables()
        {
            var t = new GameObject("Tunables").AddComponent<Tunables>();
            t.input = new Tunables.InputTunables
            {
                stickAngularVelocityAverage = new MovingAverage_fixed(4, 0f),
                stickAngularVelocityAverage2 = new MovingAverage_fixed(8, 0f),
                stick0MovingAverage = new MovingAverage_Vec3_Polar(3),
                stick1MovingAverage = new MovingAverage_Vec3_Polar(3),
                zeroPointAverage = new MovingAverage_Vec3(30, Vector3.zero),
                deadZone = 0.15f,
                deadZoneVita = 0.15f,
                deadZoneVelocityThreshold = 0.1f,
            };
            t.player = new Tunables.PlayerTunables { aftertouchFrames = 10 };
            t.ai = new Tunables.AITunables
            {
                searches = new[]
                {
                    new Tunables.AIShape { name = "BestSafeDribble", areaSweep = new NTSF(0.3f, 1f, 12f) },
                    new Tunables.AIShape { name = "BestDribble", areaSweep = new NTSF(0.1f, 1f, 16f) },
                },
                aiStickSimulationEase = new NTSF(0.2f),
                aiTacticsInterpolation = new NTSF(0.3f),
            };
            return t;
        }

        /// The tactic text assets (Assets/Tactics), held across scenes by UTactic.
        static void AddTactics()
        {
            var tactics = new GameObject("Tactics").AddComponent<UTactic>();
            tactics.tactics = new List<TextAsset>();
            foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "Tactics"), "*.txt"))
                tactics.tactics.Add(new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
        }

        /// Writes the settings file with the registered defaults, through Configuration.Manager.Serialise.
        public static void WriteDefaultConfiguration(string path)
        {
            Configuration.Manager.configData = new Dictionary<string, Configuration.Manager.Parameter>();
            Configuration.Manager.RegisterOther();
            using (var bw = new BinaryWriter(File.Create(path)))
                Configuration.Manager.Serialise(bw);
        }
    }
}
