using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RecordingTests
    {
        /// A player against the computer, the stick up and A every 30 frames, with the settings
        /// naming a recording file: the match is left (Global.Quit) after its steps, which writes
        /// the recording. Gives the last step and the ball's place then.
        static (int step, Vector3 ball) Record(Host host, string file, int steps)
        {
            GameConfiguration.Init();
            MatchStarter.StartPlayervsAI(false);
            Configuration.Manager.Data.seed = 1234;
            Configuration.Manager.Data.playbackFile = file;
            Configuration.Manager.Serialise();
            Engine.LoadSceneNow(MatchStarter.matchScene);
            Start.InputScript.Load(new[] { (Engine.frame + 20) + " J0A1 -1" }
                .Concat(Enumerable.Range(1, 100).SelectMany(i => new[] { (Engine.frame + 30 * i) + " C0B0 1", (Engine.frame + 30 * i + 2) + " C0B0 0" })).ToArray());
            while (Game.Frame.frameCount < steps) host.Run(1);
            var last = (Game.Frame.frameCount, Game.Ball._.pos);
            Global._.Quit();
            host.Run(1);
            return last;
        }

        /// The recording played back a step every two frames, with no pad input.
        static void Playback(string file)
        {
            VirtualPad.SetPads(Start.Scenes.DefaultPad);
            Configuration.Manager.Data.playback = true;
            Configuration.Manager.Data.playbackFile = file;
            Configuration.Manager.Data.windForward = false;
            Configuration.Manager.Data.playSpeedToStop = 0.5f;
            Configuration.Manager.Serialise();
            Engine.LoadSceneNow(MatchStarter.matchScene);
        }

        [Fact]
        public void AShortRecordedMatchPlayedBackReachesTheSameBallPositionOnItsLastFrame()
        {
            using (var host = new Host())
            {
                var (step, ball) = Record(host, "short.rec", 900);
                Assert.True(File.Exists("short.rec"));

                Playback("short.rec");
                while (Game.Frame.frameCount < step) host.Run(1);
                Assert.Equal(step, Game.Frame.frameCount);
                Assert.Equal(ball, Game.Ball._.pos);
                Assert.DoesNotContain(host.log, l => l.StartsWith("Telemetry mismatch"));
            }
        }

        [Fact]
        public void ALiveSessionWithNoRecordingFileRunsPastTheTelemetryBuffer()
        {
            using (var host = new Host())
            {
                // Free practice at 100 steps a frame, its settings naming no file: past the 108000
                // steps that the ball's telemetry buffer holds.
                GameConfiguration.Init();
                ConfigurationModes.PvK(true, 0);
                Configuration.Manager.Data.playSpeed = 100f;
                Configuration.Manager.Serialise();
                Engine.LoadSceneNow(MatchStarter.matchScene);
                while (Game.Frame.frameCount <= 108000) host.Run(1);
            }
        }

        [Fact]
        public void ARecordingCutShortIsRefused()
        {
            using (var host = new Host())
            {
                Record(host, "cut.rec", 60);
                byte[] data = File.ReadAllBytes("cut.rec");
                File.WriteAllBytes("cut.rec", data.Take(data.Length / 2).ToArray());

                Playback("cut.rec");
                host.Run(2);
                Assert.Contains(host.log, l => l.StartsWith(" Could not load replay file: cut.rec"));
            }
        }
    }
}
