using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        /// Starts the match scene with the settings a preset wrote, as MatchStarter hands it on,
        /// with a fixed seed; after the fast start each frame runs playSpeed steps.
        static void LoadMatch(Host host, Action preset, float playSpeed = 100f)
        {
            GameConfiguration.Init();
            preset();
            Configuration.Manager.Data.playSpeed = playSpeed;
            Configuration.Manager.Data.seed = 1234;
            Configuration.Manager.Serialise();
            // The teams stay loaded from one match to the next, as in a run of the game: these are
            // the ones that the Host's seed draws first, whatever test played before.
            DataManager.LoadData();
            DataManager.homeTeam = TeamID.Croatia;
            DataManager.awayTeam = TeamID.Azerbaijan;
            Engine.LoadSceneNow(MatchStarter.matchScene);
        }

        /// Runs a computer match at one step a frame until open play, the clock running.
        static void ToOpenPlay(Host host)
        {
            LoadMatch(host, () => ConfigurationModes.CvC(true), 1.01f);
            Assert.True(host.RunUntil(() => Game.Referee._ != null && Game.Referee._.lastTouch != null && !Game.Clock.paused
                                             && !Game.Referee._.setPlayInAction && Game.Frame.frameCount > 1200, 3000));
        }

        /// The ball, last touched by player, moving fast along dir from a place half a metre inside a line.
        static Game.Player Kick(Game.Player player, Vector3 from, Vector3 dir)
        {
            Game.Referee._.SetLastTouch(player);
            Game.Ball._.Stop(from);
            Game.Ball._.SetVelocity(dir * 20f);
            return player;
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

        [Fact]
        public void TheAttractModePlaysAComputerMatchToFullTimeAndReturnsToTheMenus()
        {
            using (var host = new Host())
            {
                host.Boot();
                host.Run(3);
                Configuration.Manager.Data.playSpeed = 100f;
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().name == MatchStarter.matchScene, 2000));
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().name == "MainScreen", 3000));
                int kickOff = host.log.FindIndex(l => l.StartsWith("HUD kick-off, period 1"));
                int halfTime = host.log.FindIndex(l => l.StartsWith("HUD halfTime"));
                int fullTime = host.log.FindIndex(l => l.StartsWith("HUD fullTime"));
                Assert.True(kickOff >= 0 && kickOff < halfTime && halfTime < fullTime, string.Join("\n", host.log));
                Assert.StartsWith("HUD fullTime, home " + Game.Referee._.scoreHome + " - " + Game.Referee._.scoreAway + " away, ball", host.log[fullTime]);
            }
        }

        [Fact]
        public void ALocalTwoPlayerMatchIsRefusedWithOnePadAndStartsWithTwo()
        {
            using (var host = new Host())
            {
                host.Boot();
                host.Run(3);
                Assert.False(MatchStarter.StartLocalPvP(false));
                host.Run(1);
                Assert.True(DialogBox._.isShown);
                Assert.Equal("MainScreen", SceneManager.GetActiveScene().name);

                VirtualPad.SetPads(Start.Scenes.DefaultPad, Start.Scenes.DefaultPad);
                host.Run(2);
                Assert.True(MatchStarter.StartLocalPvP(true));
                host.Run(2);
                Assert.Equal(MatchStarter.matchScene, SceneManager.GetActiveScene().name);
                Assert.True(Game.Captain.home.isHuman && Game.Captain.away.isHuman);
                Assert.True(Configuration.penaltyShootOut);
            }
        }

        [Fact]
        public void AShootOutMatchEndsWithAShootOutWinner()
        {
            using (var host = new Host())
            {
                LoadMatch(host, () => { ConfigurationModes.CvC(true); Configuration.Manager.Data.penaltyShootOut = true; });
                Assert.True(host.RunUntil(() => host.log.Exists(l => l.StartsWith("HUD fullTime")), 1000));
                Assert.Equal(Game.Referee._.scoreHome, Game.Referee._.scoreAway);
                Assert.NotEqual(Game.Referee._.penaltiesHome, Game.Referee._.penaltiesAway);
            }
        }

        [Fact]
        public void ADrawnKnockoutMatchPlaysExtraTimeHalvesOfTheirOwnLengthThenTheShootOut()
        {
            using (var host = new Host())
            {
                // A new cup whose group fixtures are played, so its first knockout fixture has teams.
                SaveSystem.Init();
                SessionData.Init(null);
                CupManager._.StartNewCup();
                for (int id = 0; id < 36; id++) CupManager._.cup.PlayedMatch(id, 1, 0, -1, -1);
                LoadMatch(host, () => { ConfigurationModes.CvC(true); Configuration.Manager.Data.isCupMatch = true; Configuration.Manager.Data.cupFixtureID = 36; });
                var kickOffs = new List<float>();
                Application.LogCallback clock = (text, stack, type) => { if (text.StartsWith("HUD kick-off")) kickOffs.Add(Game.Clock.time); };
                Application.logMessageReceived += clock;
                // Level at every step, so full time and then extra time end drawn.
                Assert.True(host.RunUntil(() => { if (Game.Referee._ != null) Game.Referee._.scoreAway = Game.Referee._.scoreHome; return host.log.Exists(l => l.StartsWith("HUD shootOut")); }, 3000));
                Application.logMessageReceived -= clock;
                var flow = host.log.Where(l => l.StartsWith("HUD extraTime") || l.StartsWith("HUD kick-off, period 3") || l.StartsWith("HUD kick-off, period 4") || l.StartsWith("HUD shootOut")).Select(l => l.Split(',')[0] + (l.Contains("period") ? l.Split(',')[1] : "")).ToArray();
                Assert.Equal(new[] { "HUD extraTimeStart", "HUD kick-off period 3", "HUD extraTimeHalfTime", "HUD kick-off period 4", "HUD shootOut" }, flow);
                // The clock starts each half full: 180 s a half, 60 s a half of extra time.
                Assert.Equal(4, kickOffs.Count);
                Assert.All(kickOffs.Skip(2), t => Assert.InRange(t, 59f, 60f));
            }
        }

        [Fact]
        public void TheScannerDotsStandAtThePlayersAndTheBall()
        {
            using (var host = new Host())
            {
                ToOpenPlay(host);
                host.Run(120);
                FastHud hud = FastHud._;
                Assert.False(hud.scannerHidden);
                // A place on the pitch, scaled to the scanner (its width a share of the screen's,
                // 19 by 29) and set at its place, in pixels from the screen's centre.
                var screen = new Vector2(UnityEngine.Camera.main.pixelWidth, UnityEngine.Camera.main.pixelHeight);
                Func<Vector3, Vector2> onScanner = p => Vector2.Scale(Vector2.Scale(new Vector2(p.x / Tunables.pitchWidth, p.z / Tunables.pitchLength),
                    new Vector2(hud.scannerSize, hud.scannerSize * 29f / 19f * screen.x / screen.y)) + hud.scannerPosition, screen / 2f);
                Vector3[] vertices = hud.mesh.vertices;
                Func<int, Vector2> dot = i => (Vector2)(vertices[hud.scannerDotHandles[i] * 4] + vertices[hud.scannerDotHandles[i] * 4 + 2]) / 2f;
                // The two joystick dots, the home side's eleven, the away side's, then the ball.
                var players = Game.Captain.home.team.Concat(Game.Captain.away.team).ToArray();
                for (int i = 0; i < players.Length; i++)
                    Assert.True((dot(2 + i) - onScanner(players[i].pos)).magnitude < 0.01f, "player " + i + " at " + dot(2 + i) + ", on the scanner " + onScanner(players[i].pos));
                Assert.True((dot(24) - onScanner(Game.Ball._.pos)).magnitude < 0.01f);
            }
        }

        [Fact]
        public void AGoalGivesTheKickOffToTheSideThatConceded()
        {
            using (var host = new Host())
            {
                ToOpenPlay(host);
                // Home plays upwards: a home player's shot crossing the top goal line.
                Game.Player scorer = Kick(Game.Captain.home.team[9], new Vector3(0f, 1f, Tunables.pitchLength - 0.5f), Vector3.forward);
                Assert.True(host.RunUntil(() => Game.Referee._.scoreHome == 1, 60));
                Assert.True(host.RunUntil(() => Game.Referee._.lastTouch != scorer, 3000));
                Assert.Same(Game.Captain.away, Game.Referee._.lastTouch.captain);
                Assert.Equal(0, Game.Referee._.scoreAway);
            }
        }

        [Fact]
        public void AFoulGivesAFreeKickToTheOtherSide()
        {
            using (var host = new Host())
            {
                ToOpenPlay(host);
                Game.Captain fouled = Game.Master._.currentPossessor != null ? Game.Master._.currentPossessor.captain.other : Game.Captain.away;
                Game.Player victim = fouled.team[5], perpetrator = fouled.other.team[5];
                float foulTime = Platform.gameTime;
                // A tackle from behind, which the referee always sees.
                victim.SendMessage(victim, new Game.Messages.SlideTackled(perpetrator, true, -1f));
                Assert.True(host.RunUntil(() => Game.Referee._.setPlayInAction, 600));
                Assert.True(host.RunUntil(() => !Game.Referee._.setPlayInAction && Game.Referee._.lastTouchTime > foulTime + 3f, 3000));
                Assert.Same(fouled, Game.Referee._.lastTouch.captain);
            }
        }

        [Fact]
        public void TheBallOverTheTouchLineGivesAThrowInToTheOtherSide()
        {
            using (var host = new Host())
            {
                ToOpenPlay(host);
                Game.Player last = Kick(Game.Captain.home.team[7], new Vector3(Tunables.pitchWidth - 0.5f, 0.11f, 0f), Vector3.right);
                Assert.True(host.RunUntil(() => Game.Referee._.lastTouch != last, 3000));
                Assert.Same(Game.Captain.away, Game.Referee._.lastTouch.captain);
            }
        }

        /// A computer throw-in two metres from a goal line is never thrown towards that line.
        [Fact]
        public void AComputerThrowInBesideAGoalLineIsNotThrownTowardsIt()
        {
            using (var host = new Host())
            {
                ToOpenPlay(host);
                // The side attacking the goal at -z, from the touch line at +x.
                Game.Captain thrower = Game.Captain.home.targetGoalPosition.z < 0f ? Game.Captain.home : Game.Captain.away;
                for (int i = 0; i < 4; i++)
                {
                    Game.Player last = Kick(thrower.other.team[7], new Vector3(Tunables.pitchWidth - 0.5f, 0.11f, 2f - Tunables.pitchLength), Vector3.right);
                    Assert.True(host.RunUntil(() => Game.Referee._.lastTouch != last && Game.Ball._.vel.magnitude > 5f, 3000));
                    Assert.True(Game.Ball._.vel.z > -0.01f, "thrown " + Game.Ball._.vel);
                }
            }
        }

        [Fact]
        public void AComputerPlayerReachingALooseBallTakesItWithinASecond()
        {
            using (var host = new Host())
            {
                Assert.True(host.StartOnePlayerMatch());
                host.Run(600);
                // The ball at rest a few metres in front of the computer player farthest from it:
                // the captain sends a chaser, whose chase sees it touched and hands on to possession.
                Game.Player far = Game.Captain.away.team.Skip(1).OrderBy(p => (p.pos - Game.Ball._.pos).magnitude).Last();
                Game.Ball._.Stop((far.pos + far.facing * 3f).ZeroY() + Vector3.up * 0.11f);
                Assert.True(host.RunUntil(() => Game.Master._.currentPossessor == null, 120));
                Func<Game.Player> reacher = () => Game.Captain.away.team.Concat(Game.Captain.home.team)
                    .FirstOrDefault(p => (p.pos - Game.Ball._.pos).ZeroY().magnitude < Tunables.farTouch);
                Assert.True(host.RunUntil(() => reacher() != null, 300));
                Game.Player taker = reacher();
                Assert.True(host.RunUntil(() => Game.Master._.currentPossessor == taker && taker.CurrentStateName() != "_ChaseBall_", 60),
                            "possessor " + Game.Master._.currentPossessor + ", taker in " + taker.CurrentStateName());
            }
        }

        [Fact]
        public void AHalfWhoseTimeIsUpEndsWithin15SecondsWithTheBallOutsideTheMiddle()
        {
            using (var host = new Host())
            {
                ToOpenPlay(host);
                var standing = new Vector3(Tunables.pitchWidth * 0.5f, 0.11f, -Tunables.pitchLength * 0.55f);
                Func<bool> timeUp = () => { Game.Ball._.Stop(standing); return Game.Clock.timeUp; };
                Game.Clock.ForceTime(0);
                Assert.True(host.RunUntil(timeUp, 10));
                float up = Platform.gameTime;
                // The referee ends the half: the clock is set for the next one.
                Assert.True(host.RunUntil(() => !timeUp(), 20 * 60));
                Assert.True(Platform.gameTime - up >= 15f);
                Assert.True(host.RunUntil(() => host.log.Exists(l => l.StartsWith("HUD halfTime")), 1200));
            }
        }

        [Fact]
        public void TheHalfTimeScreenGoesWhenItMovesOnSoTheSecondHalfTakesA()
        {
            using (var host = new Host())
            {
                Assert.True(host.StartOnePlayerMatch());
                Assert.True(host.RunUntil(() => !Game.Clock.paused && Game.Clock.time < 170f, 1200));
                Game.Clock.ForceTime(0);
                Assert.True(host.RunUntil(() => host.log.Exists(l => l.StartsWith("HUD halfTime")), 1200));
                Assert.True(EndTimeScreen._.gameObject.activeInHierarchy);
                // Its countdown runs out; the screen goes, so it takes no more presses of A.
                Assert.True(host.RunUntil(() => host.log.Exists(l => l.StartsWith("HUD kick-off, period 2")), 4000));
                Assert.False(EndTimeScreen._.gameObject.activeInHierarchy);
                Assert.True(Game.GameHUD._.hud.activeInHierarchy);
            }
        }

        [Fact]
        public void APlayerInAHeaderHandedTheJoystickTakesItWithoutRecursing()
        {
            using (var host = new Host())
            {
                Assert.True(host.StartOnePlayerMatch());
                Game.Captain captain = Game.Captain.home;
                Game.Player header = captain.team[captain.joyPlayer == captain.team[9] ? 8 : 9];
                header.AddProc(header._Header_(true));
                // The header's handler for it takes the joystick again, which sends the same message.
                captain.ClearJoyPlayer();
                captain.SetJoyPlayer(header);
                Assert.Same(header, captain.joyPlayer);
                host.Run(2);
                Assert.Same(header, captain.joyPlayer);
            }
        }

        [Fact]
        public void AKeepersPanicDiveGoesForTheBallAtRestOrRollingAlongHisLine()
        {
            using (var host = new Host())
            {
                ToOpenPlay(host);
                Game.Player keeper = Game.Captain.away.keeper;
                // Neither path crosses the keeper's lateral line (x when he faces along z).
                foreach (Vector3 vel in new[] { Vector3.zero, Vector3.right * 5f })
                {
                    keeper.facing = Vector3.forward;
                    Game.Ball._.Stop(keeper.pos + new Vector3(0f, 0.11f, 2f));
                    Game.Ball._.SetVelocity(vel);
                    keeper.AddProc(keeper._KeeperPanicDive_());
                    host.Run(3);
                }
            }
        }

        /// A computer side's wall leader, told to go as the free kick is taken, jumps and leaves
        /// the wall as his followers do.
        [Fact]
        public void AComputerWallLeaderLeavesTheWallWhenTheKickIsTaken()
        {
            using (var host = new Host())
            {
                ToOpenPlay(host);
                Game.Player leader = Game.Captain.away.team.Skip(1).OrderBy(p => (p.pos - Game.Ball._.pos).magnitude).Last();
                // The kick ten yards out from him, so that his place in the wall is where he stands.
                Vector3 kickPos = leader.pos + (leader.pos - leader.captain.goalPosition).normalized * Tunables.wallDistanceFromKicker;
                leader.SendMessage(leader, new Game.Messages.GameFlow_LeadWall(kickPos, new List<Game.Player> { leader }));
                Assert.True(host.RunUntil(() => leader.inWall && leader.CurrentStateName() == "_LeadWall_", 120));
                leader.SendMessage(leader, new Game.Messages.Player_GoToBaseState());
                Assert.True(host.RunUntil(() => !leader.inWall, 60), "leader in " + leader.CurrentStateName());
            }
        }

        [Fact]
        public void AHumanPushedAtFullStickForThreeSecondsKeepsTheBallAtHisFeet()
        {
            using (var host = new Host())
            {
                host.StartFromTheMenus(() => MatchStarter.StartPractice(false));
                var hold = new Vector3(0f, 0f, 5f);
                Assert.True(host.RunUntil(() => { Host.TakeBallTo(hold); return Game.Master._.currentPossessor == Game.Captain.home.joyPlayer
                                                  && (Game.Ball._.pos - hold).magnitude < 0.7f && Game.Ball._.vel.magnitude < 0.5f; }, 900));
                Game.Player player = Game.Captain.home.joyPlayer;
                // Up the pitch and to the left: 3 s at full pace stay short of the lines.
                Host.Stick(new Vector3(-0.6f, 0f, 0.8f));
                for (int frame = 0; frame < 180; frame++)
                {
                    host.Run(1);
                    float distance = (Game.Ball._.pos - player.pos).ZeroY().magnitude;
                    Assert.True(distance < Tunables.farTouch, "frame " + frame + ": ball " + distance + " from the player");
                }
                Assert.Same(player, Game.Master._.currentPossessor);
            }
        }

        [Fact]
        public void AHumanOnPadZeroMovesTheControlledPlayerAndShoots()
        {
            using (var host = new Host())
            {
                // As the cup's fixture starts a match: its preset, then MatchStarter.
                Assert.True(host.StartOnePlayerMatch());
                Assert.True(host.RunUntil(() => Game.Master._.currentPossessor == Game.Captain.home.joyPlayer, 3000));
                Game.Player player = Game.Captain.home.joyPlayer;
                Vector3 start = player.pos;
                VirtualPad.At(Engine.frame + 1, "J0A0", 1f);
                host.Run(20);
                Assert.True(player.pos.x - start.x > 1f, "moved " + (player.pos - start));
                float press = Platform.gameTime;
                VirtualPad.At(Engine.frame + 1, "C0B0", 1f);
                VirtualPad.At(Engine.frame + 4, "C0B0", 0f);
                float fastest = 0f;
                bool left = false;
                for (int i = 0; i < 30; i++)
                {
                    host.Run(1);
                    fastest = Mathf.Max(fastest, Game.Ball._.vel.magnitude);
                    left |= Game.Master._.currentPossessor != player;
                }
                // The tap was taken as a kick: the ball left the player, faster than he runs.
                Assert.True(Game.Captain.home.input.lastShoot > press);
                Assert.True(left);
                Assert.True(fastest > player.pace, "ball speed " + fastest);
            }
        }
    }
}
