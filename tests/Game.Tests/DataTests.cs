/*
 * Checks the game data a run starts with: DataManager's rosters and kit colours, kit clash
 * resolution, the SessionData profile on disk, and the positions a selected tactic gives.
 * RestartSessionData clears SessionData's private static profile by reflection, so the next Init
 * has to read the save file as a restarted program would. Tests that touch files run inside a
 * Host, whose persistent data path lies in a temporary folder.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataTests
    {
        /// <summary>
        /// The Host leaves configData null, so Configuration.Manager gets a fresh dictionary and
        /// its registered parameters here.
        /// </summary>
        static void RegisterConfiguration()
        {
            Configuration.Manager.configData = new System.Collections.Generic.Dictionary<string, Configuration.Manager.Parameter>();
            Configuration.Manager.RegisterOther();
        }

        /// Forgets the profile held in memory, as a restart of the program would.
        static void RestartSessionData()
        {
            typeof(SessionData).GetField("profile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void EveryTeamGetsARosterAndItsKitColours()
        {
            using (new Host())
            {
                RegisterConfiguration();
                SaveSystem.Init();
                // The callback runs once the profile is loaded: localisation is initialised with
                // the profile's language, then the team data is loaded.
                SessionData.Init(() =>
                {
                    LocalizationManager.Init(SessionData.useDefaultLanguage, SessionData.language);
                    DataManager.LoadData();
                });
                Assert.True(DataManager.loaded);
                Assert.Equal("Custom Team", DataManager.GetTeamData(TeamID.CustomTeam).localisedName);
                foreach (var team in TeamDatabase.data)
                {
                    var players = DataManager.GetTeamPlayers(team.ID);
                    // Each roster must fill a team, and its kit numbers must run 1, 2, 3… in
                    // roster order.
                    Assert.True(players.Length >= Tunables.MaxTeamSize, team.name);
                    Assert.Equal(Enumerable.Range(0, players.Length).Select(i => i + 1), players.Select(p => p.kitNumber));
                }
                TeamID home = DataManager.homeTeam, away = DataManager.awayTeam;
                Assert.NotEqual(TeamID.Unknown, home);
                Assert.NotEqual(home, away);
                // TeamDatabase.data is indexed by the TeamID value; the expected colour is the
                // rule's HTML string parsed to a Color.
                var rule = TeamColors.data.First(r => r.ID == TeamDatabase.data[(int)home].mainColor);
                Assert.True(ColorUtility.TryParseHtmlString(rule.mainColor, out Color expected));
                Assert.Equal(expected, DataManager.homeTeamData.color);
                Assert.Equal(TeamDatabase.data[(int)home].playerKitHome, DataManager.homeTeamData.playerKit);
            }
        }

        [Fact]
        public void AnAwayKitThatClashesChangesToTheAlternative()
        {
            // Two red teams whose away side has a non-red alternative, so the kits clash and the
            // away side should switch.
            var home = TeamDatabase.data.First(t => t.mainColor == ColorID.RED);
            var away = TeamDatabase.data.First(t => t.ID != home.ID && t.mainColor == ColorID.RED && t.altColor != ColorID.RED);
            KitClashTester.GetTeamsColors(home, away, out _, out _, out _, out ColorID awayHud, out _, out _, out ColorScheme awayKit, out ColorID awayKitColor);
            Assert.Equal(ColorScheme.Alternative, awayKit);
            Assert.Equal(away.altColor, awayKitColor);
        }

        [Fact]
        public void TheProfileSurvivesARestartAndABrokenSaveFallsBackToDefaults()
        {
            using (var host = new Host())
            {
                SaveSystem.Init();
                RestartSessionData();
                SessionData.Init(null);
                SessionData.homeTeam = TeamID.Italy;
                SessionData.musicVolumeNormalised = 0.25f;
                // The save goes under persistentDataPath, which the Host placed in its temporary
                // folder.
                SessionData.Save(null);

                RestartSessionData();
                SessionData.Init(null);
                Assert.Equal(TeamID.Italy, SessionData.homeTeam);
                Assert.Equal(0.25f, SessionData.musicVolumeNormalised);
                Assert.False(SessionData.loadingFailed);

                string file = Path.Combine(Application.persistentDataPath, "saves", "session.sav");
                byte[] bytes = File.ReadAllBytes(file);
                // Changing the last byte corrupts the save: Init still calls back, but flags
                // loadingFailed and starts from a default profile.
                bytes[bytes.Length - 1] ^= 0x5A;
                File.WriteAllBytes(file, bytes);
                RestartSessionData();
                bool loaded = false;
                SessionData.Init(() => loaded = true);
                Assert.True(loaded);
                Assert.True(SessionData.loadingFailed);
                Assert.Equal(TeamID.Unknown, SessionData.homeTeam);

                SaveSystem.Errors error = SaveSystem.Errors.NONE;
                File.Delete(file);
                // With the file gone, the error callback receives FILE_NOT_FOUND.
                SaveSystem.LoadSession(br => { }, null, e => error = e);
                Assert.Equal(SaveSystem.Errors.FILE_NOT_FOUND, error);
                RestartSessionData();
            }
        }

        [Fact]
        public void SelectingATacticPutsItsPositionsWhereTheMatchReadsThem()
        {
            using (var host = new Host())
            {
                // Booting loads the configuration the tactics code depends on.
                host.Boot();
                host.Run(3);
                TacticsManager.Init();
                TacticsManager.SelectTactic(TacticID.o532, true);
                Tactic t = TacticsManager.home;
                Assert.Equal("5 3 2", t.name);
                // Five defenders stand on one line for a ball at the centre spot.
                var defenders = Enumerable.Range(1, 5).Select(s => t.GetTacticalPosition(Vector3.zero, s, false)).ToList();
                // For a ball at the centre spot, slots 1 to 5 share one z.
                Assert.All(defenders, d => Assert.Equal(defenders[0].z, d.z, 3));
                // The other end mirrors the layout.
                Vector3 keeper = t.GetTacticalPosition(Vector3.zero, 0, false);
                Assert.True(keeper.z < -40f);
                // With the flag true, the keeper's position is mirrored through the centre spot:
                // (-x, 0, -z).
                Assert.True(t.GetTacticalPosition(Vector3.zero, 0, true) == new Vector3(-keeper.x, 0f, -keeper.z));
                // Selecting by name with false sets the away tactic; the one after 442 is 433.
                TacticsManager.SelectTacticByName("442", false);
                Assert.Equal(TacticID.o442, TacticsManager.away.ID);
                Assert.Equal(TacticID.o433, TacticsManager.GetNextTactic(TacticsManager.away).ID);
            }
        }
    }
}
