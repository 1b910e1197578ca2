using System.Collections.Generic;
using StandIn;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        /// Starts the match scene with the settings a preset wrote, as MatchStarter hands it on,
        /// with a fixed seed; after the fast start each frame runs playSpeed steps.
        static void LoadMatch(Host host, System.Action preset, float playSpeed = 100f)
        {
            GameConfiguration.Init();
            preset();
            Configuration.Manager.Data.playSpeed = playSpeed;
            Configuration.Manager.Data.seed = 1234;
            Configuration.Manager.Serialise();
            Engine.LoadSceneNow(MatchStarter.matchScene);
        }

        [Fact]
        public void AComputerMatchPlaysAMinuteWithPassesAndPossessionChanges()
        {
            using (var host = new Host())
            {
                LoadMatch(host, () => ConfigurationModes.CvC(true));
                var possessors = new List<Game.Player>();
                int passes = 0;
                Game.Player last = null;
                for (int frame = 0; frame < 2000 && Game.Frame.frameCount < 60 * 60; frame++)
                {
                    host.Run(1);
                    Game.Player p = Game.Master._.currentPossessor;
                    if (p != null && p != last)
                    {
                        if (last != null && p.captain == last.captain) passes++;
                        possessors.Add(p);
                        last = p;
                    }
                }
                Assert.True(Game.Frame.frameCount >= 60 * 60, "steps run: " + Game.Frame.frameCount);
                Assert.Contains(possessors, p => p.captain == Game.Captain.home);
                Assert.Contains(possessors, p => p.captain == Game.Captain.away);
                Assert.True(passes >= 1, "passes: " + passes);
            }
        }
    }
}
