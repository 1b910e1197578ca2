/*
 * Checks the game's boot path and its configuration round trip, each test inside a fresh Host that
 * resets engine and static state and deletes its temporary working folder on Dispose. A normal
 * boot copies configuration.bin from StreamingAssets under Application.dataPath into the working
 * directory and reaches scene 1. A boot without that file throws and stays on scene 0. A changed
 * setting survives Serialise, Reset and Deserialise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootCopiesTheConfigurationAndLoadsSceneOne()
        {
            using (var host = new Host())
            {
                host.Boot();
                // Three frames give the boot scene time to copy the file and switch to build index
                // 1.
                host.Run(3);
                Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
                // host.dir is the working directory the Host made current, so the copy is looked
                // for there and compared byte for byte with its source.
                Assert.Equal(File.ReadAllBytes(Path.Combine(host.dir, "configuration.bin")),
                             File.ReadAllBytes(Path.Combine(UnityEngine.Application.dataPath, "StreamingAssets", "configuration.bin")));
                Assert.Contains("$CYAN CONFIG copy to configuration.bin", host.log);
            }
        }

        [Fact]
        public void BootWithoutTheStreamingAssetsFileFails()
        {
            using (var host = new Host())
            {
                // The Host constructor set dataPath to the repository's Assets, so it is
                // overridden here, before Boot, with a folder that does not exist.
                UnityEngine.Application.dataPath = Path.Combine(host.dir, "NoAssets");
                host.Boot();
                // Assert.Throws matches the exact type, so the boot must throw a plain Exception
                // and not a subclass.
                var e = Assert.Throws<Exception>(() => host.Run(3));
                Assert.Equal("Could not load configuration file", e.Message);
                Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
                Assert.False(File.Exists(Path.Combine(host.dir, "configuration.bin")));
            }
        }

        [Fact]
        public void AChangedSettingSurvivesSerialiseAndDeserialise()
        {
            using (var host = new Host())
            {
                // The Host leaves configData null, so a fresh dictionary is made before the
                // parameters are registered.
                Configuration.Manager.configData = new Dictionary<string, Configuration.Manager.Parameter>();
                Configuration.Manager.RegisterOther();
                Configuration.Manager.Data.seed = 777;
                Configuration.Manager.Data.homeTeam = TeamID.Spain;
                Configuration.Manager.Serialise();

                // Reset brings seed back to 1234, so the later 777 can only come from the
                // serialised data.
                Configuration.Manager.Reset();
                Assert.Equal(1234, Configuration.Manager.Data.seed);
                Configuration.Manager.Deserialise();
                Assert.Equal(777, Configuration.Manager.Data.seed);
                Assert.Equal(TeamID.Spain, Configuration.Manager.Data.homeTeam);
                // Configuration.seed is checked only after ApplyDeserialisedSettings copies the
                // read data across.
                Configuration.Manager.ApplyDeserialisedSettings();
                Assert.Equal(777, Configuration.seed);
            }
        }
    }
}
