// The start program: plays the part of Unity's player. It registers the scene builders with the
// engine stand-in, loads scene 0 and runs frames until the game quits or the frame limit is hit.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using StandIn;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            int frames = int.MaxValue;
            string input = null, writeConfig = null, writeAnimDB = null;
            bool realtime = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--frames": frames = int.Parse(args[++i]); break;
                    case "--input": input = args[++i]; break;
                    case "--show": Scenes.show = true; break;
                    case "--realtime": realtime = true; break;
                    case "--write-config": writeConfig = args[++i]; break;
                    case "--write-animdb": writeAnimDB = args[++i]; break;
                    case "--set": Scenes.settings.Add(args[++i]); break;
                    case "--scene": Scenes.first = args[++i]; break;
                    case "--tactic-editor": Scenes.tacticEditor = true; break;
                    case "--debug-pads": Scenes.debugPads = true; break;
                    case "--add": Scenes.tools.Add(args[++i]); break;
                    default:
                        Console.Error.WriteLine("usage: Start [--frames N] [--input FILE] [--show] [--realtime] [--set KEY=VALUE]... [--scene NAME] [--tactic-editor] [--debug-pads] [--add COMPONENT]... | --write-config FILE | --write-animdb FILE");
                        return 2;
                }
            }
            if (writeConfig != null)
            {
                Scenes.WriteDefaultConfiguration(writeConfig);
                Console.WriteLine("wrote " + writeConfig);
                return 0;
            }
            if (writeAnimDB != null)
            {
                AnimationDatabase.Write(writeAnimDB);
                Console.WriteLine("wrote " + writeAnimDB);
                return 0;
            }
            Engine.Reset();
            VirtualPad.SetPads(Scenes.DefaultPad);
            if (input != null) InputScript.Load(File.ReadAllLines(input));
            Engine.sceneLoaded += s => Console.WriteLine("SCENE LOADED " + s.buildIndex + " " + s.name + " at frame " + Engine.frame);
            Scenes.Register();
            Engine.LoadSceneNow(0);
            int frame = 0;
            // --realtime: a frame every 1/60 s of the clock, as a display's vertical sync paces
            // Unity's frames (a netplay match paces its steps by the clock).
            var clock = Stopwatch.StartNew();
            while (!Engine.quitRequested && frame < frames)
            {
                double wait = frame / 60.0 - clock.Elapsed.TotalSeconds;
                if (realtime && wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                Engine.Frame();
                Scenes.ShowChanges();
                frame++;
            }
            Console.WriteLine(Engine.quitRequested ? "QUIT at frame " + frame : "STOPPED after " + frame + " frames");
            return 0;
        }
    }

    /// The input script: "FRAME NAME VALUE" sets a control from that frame on, "FRAME pads A;B"
    /// the connected pads' names; lines starting '#' are comments.
    public static class InputScript
    {
        public static void Load(string[] lines)
        {
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3) throw new FormatException("input script: expected 'FRAME NAME VALUE': " + raw);
                int frame = int.Parse(parts[0], CultureInfo.InvariantCulture);
                if (parts[1] == "pads") VirtualPad.PadsAt(frame, parts[2].Split(';'));
                else VirtualPad.At(frame, parts[1], float.Parse(parts[2], CultureInfo.InvariantCulture));
            }
        }
    }
}
