/*
 * Steers the menus the way a player would: each press of a virtual pad control is held for two
 * frames and released, then the test waits for the result. The open screen and player 1's cursor
 * selection are read back from the screen and cursor managers. ToPlay takes a fresh host from boot
 * through the disclaimer and main menu to Play, and every test starts from there. The tests then
 * check the Back route through the screens, the selection remembered on a screen that is reopened,
 * and a team choice carried into the match that starts.
 */
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        /// A short press of a pad control (C0B0 is A, C0B1 B, J0A6 -1 the D-pad down).
        static void Press(Host host, string control, float value = 1f)
        {
            // The control goes down on the next frame and up two frames later. The eight frames
            // run let the menu react and settle before the caller checks it.
            VirtualPad.At(Engine.frame + 1, control, value);
            VirtualPad.At(Engine.frame + 3, control, 0f);
            host.Run(8);
        }

        /// <summary>
        /// The ID of the screen the screen manager has open now.
        /// </summary>
        static ScreenID Open => MenuScreenManager._.current.screenID;

        /// <summary>
        /// The object name of the item player 1's cursor has selected, used to check where the
        /// cursor stands.
        /// </summary>
        static string Selected => KOCursorManager._.GetSelected(InputSource.Player1).name;

        /// Boots, confirms the disclaimer, and opens Play, answering No to the tutorial question the
        /// first time it is asked in a run.
        static void ToPlay(Host host)
        {
            host.Boot();
            host.Run(10);
            Assert.Equal(ScreenID.Disclaimer, Open);
            Press(host, "C0B0");
            Assert.Equal(ScreenID.Main, Open);
            Press(host, "C0B0");
            // The dialog appears only the first time in a run, so in later tests this branch is
            // skipped and A has already opened Play.
            if (DialogBox._.isShown)
            {
                Press(host, "J0A5");
                Press(host, "C0B0");
            }
            Assert.Equal(ScreenID.Play, Open);
        }

        [Fact]
        public void BackReturnsToTheScreenEachScreenCameFrom()
        {
            using (var host = new Host())
            {
                ToPlay(host);
                Press(host, "C0B0");
                Assert.Equal(ScreenID.PlayType, Open);
                Press(host, "C0B0");
                Assert.Equal(ScreenID.TeamSelection1P, Open);
                // Each Back (C0B1) goes one screen up the route taken, from TeamSelection1P to
                // PlayType, Play and then Main.
                foreach (ScreenID back in new[] { ScreenID.PlayType, ScreenID.Play, ScreenID.Main })
                {
                    Press(host, "C0B1");
                    Assert.Equal(back, Open);
                }
                // The main menu is the root: Back does nothing there.
                Press(host, "C0B1");
                Assert.Equal(ScreenID.Main, Open);
            }
        }

        [Fact]
        public void AScreensSelectionIsRestoredWhenItIsReopened()
        {
            using (var host = new Host())
            {
                ToPlay(host);
                Press(host, "C0B1");
                Assert.Equal(ScreenID.Main, Open);
                // Three steps down from the main menu's first selection land on the Credits
                // button.
                for (int i = 0; i < 3; i++) Press(host, "J0A6", -1f);
                Assert.Equal("MenuButtonCredits", Selected);
                Press(host, "C0B0");
                Assert.Equal(ScreenID.Credits, Open);
                Press(host, "C0B1");
                Assert.Equal(ScreenID.Main, Open);
                // On its return the main menu selects Credits again, the button that was selected
                // when the screen was left, not the first one.
                Assert.Equal("MenuButtonCredits", Selected);
            }
        }

        [Fact]
        public void TheOnePlayerSelectionStartsAMatchWithTheChosenTeams()
        {
            using (var host = new Host())
            {
                ToPlay(host);
                Press(host, "C0B0");
                Press(host, "C0B0");
                // The cast holds because two presses of A from Play open TeamSelection1P, as the
                // Back test also shows.
                var screen = (TeamSelectionScreen1P)MenuScreenManager._.current;
                // The starting home team is kept to prove the press below really changed it.
                TeamID home = screen.homeTeam.selectedTeam;
                // One team down in each list, each confirmed, then Done.
                Press(host, "J0A6", -1f);
                Press(host, "C0B0");
                Press(host, "J0A6", -1f);
                Press(host, "C0B0");
                // With both lists confirmed the cursor moves to the button named Primary, the Done
                // button that starts the match.
                Assert.Equal("Primary", Selected);
                TeamID chosenHome = screen.homeTeam.selectedTeam, chosenAway = screen.awayTeam.selectedTeam;
                Assert.NotEqual(home, chosenHome);
                Press(host, "C0B0");
                // Done loads the match scene within the eight frames of the press, with
                // DataManager holding the chosen teams and only the home side human.
                Assert.Equal(MatchStarter.matchScene, SceneManager.GetActiveScene().name);
                Assert.Equal(chosenHome, DataManager.homeTeam);
                Assert.Equal(chosenAway, DataManager.awayTeam);
                Assert.True(Game.Captain.home.isHuman && !Game.Captain.away.isHuman);
            }
        }
    }
}
