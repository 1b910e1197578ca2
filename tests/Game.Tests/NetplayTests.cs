/*
 * Tests for netplay, in which the game runs in this process through Host and, in some tests, a
 * second copy of the game runs as a separate `dotnet Start.dll` process. Both copies are fed the
 * same scripted input. The in-process frames are paced against a stopwatch at 60 per second, so
 * the two sides keep time with each other. Results come from the game's singletons
 * (`BallPositionSynchronization._`, `NetplayConnection._`) and the host's log. The tests change
 * shared statics (`Start.Scenes.first`, `Matching.lobbyPath`, `NetplayConnection.connectTimeout`),
 * and each is put back in a `finally` so later tests start from the defaults.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NetplayTests
    {
        /// <summary>
        /// Asks the OS for a port that is free right now, then frees it again so the game can bind
        /// it.
        /// </summary>
        static ushort FreePort()
        {
            // Port 0 lets the OS pick an unused port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // The chosen port is only known once the listener has started.
            ushort port = (ushort)((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// The last frame this match's ball position was recorded for.
        static int Stepped() => BallPositionSynchronization._ != null ? BallPositionSynchronization._.LastBallState.Frame : 0;

        /// <summary>
        /// Reads a private per-frame dictionary of the current synchronizer by name, through
        /// reflection. Its keys are frame numbers (cast to int below) and its values are BallState
        /// records.
        /// </summary>
        static IDictionary BallStates(string field) =>
            (IDictionary)typeof(BallPositionSynchronization).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BallPositionSynchronization._);

        /// The host here, in the netplay debug scene, and the guest a second start program: both
        /// press A every 45 frames, frames paced by the clock. The frames both sides stepped have
        /// the same ball position, compared here from the records each side sent.
        [Fact]
        public void TwoProgramsStepTheSameFramesToTheSameBallPosition()
        {
            ushort port = FreePort();
            // Builds 60 press/release pairs, three frames apart and 45 frames between pairs: i=0
            // gives "300 C0B0 1" and "303 C0B0 0", and i=59 gives presses at 2955 and 2958. All of
            // them fall inside the guest's 3600 frames.
            string[] script = Enumerable.Range(0, 60).SelectMany(i => new[] { (300 + 45 * i) + " C0B0 1", (303 + 45 * i) + " C0B0 0" }).ToArray();
            // Both sides start in the debug scene; the `finally` at the end puts the menus back as
            // the first scene.
            Start.Scenes.first = "NetplayDebug";
            try
            {
                using (var host = new Host())
                {
                    // The guest's working folder is `host.dir/guest`, so its `../kick.txt` is this
                    // same file.
                    File.WriteAllLines(Path.Combine(host.dir, "kick.txt"), script);
                    Directory.CreateDirectory(Path.Combine(host.dir, "guest"));
                    // The guest is the non-host side on the chosen port and runs 3600 real-time
                    // frames (60 s at 60 per second).
                    var guest = Process.Start(new ProcessStartInfo("dotnet", string.Join(" ", Path.Combine(AppContext.BaseDirectory, "Start.dll"),
                        "--realtime --frames 3600 --input ../kick.txt --scene NetplayDebug --set Configuration.isHost=False --set Configuration.port=" + port))
                        { WorkingDirectory = Path.Combine(host.dir, "guest"), RedirectStandardOutput = true, UseShellExecute = false });
                    // Draining stdout from the start keeps the guest from stalling on a full pipe;
                    // the text is also needed for the asserts.
                    var reader = guest.StandardOutput.ReadToEndAsync();
                    var clock = Stopwatch.StartNew();
                    bool connected;
                    try
                    {
                        // The host takes the opposite role on the same port and gets the same
                        // script, so both sides give identical input.
                        Start.Scenes.settings.Add("Configuration.isHost=True");
                        Start.Scenes.settings.Add("Configuration.port=" + port);
                        Start.InputScript.Load(script);
                        host.Boot();
                        // Stops once 600 frames have a recorded ball state, or after 50 s of wall
                        // time.
                        for (int frame = 0; Stepped() < 600 && clock.Elapsed.TotalSeconds < 50; frame++)
                        {
                            // Frame n must not start before n/60 s. Frame 120 is due at 2.0 s, so
                            // at 1.9 s it sleeps 0.1 s; when behind, it runs at once and does not
                            // try to catch up.
                            double wait = frame / 60.0 - clock.Elapsed.TotalSeconds;
                            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                            host.Run(1);
                        }
                        // Captured before the `finally` closes the link.
                        connected = NetplayConnection._.connected;
                    }
                    finally
                    {
                        // Killing the guest ends its output, which lets the read below complete.
                        guest.Kill();
                        NetplayConnection._.CloseConnection();
                    }
                    string guestLog = reader.GetAwaiter().GetResult();
                    Assert.True(Stepped() >= 600, "steps: " + Stepped() + " in " + clock.Elapsed);
                    // On failure, shows the host's sync and timeout lines next to everything the
                    // guest printed.
                    Assert.True(connected, string.Join("\n", host.log.Where(l => l.Contains("sync") || l.Contains("timed out"))) + "\nguest:\n" + guestLog);
                    IDictionary local = BallStates("localBallStates"), remote = BallStates("remoteBallStates");
                    // Only frames that both sides recorded can be compared.
                    var common = local.Keys.Cast<int>().Where(f => remote.Contains(f)).ToList();
                    // Requires more than 400 of the (at least) 600 frames to overlap.
                    Assert.True(common.Count > 400, "frames compared: " + common.Count);
                    Assert.All(common, f => Assert.Equal(((BallState)local[f]).Position, ((BallState)remote[f]).Position));
                    // At least one frame's position differs from the first compared frame's, so
                    // the positions being equal is not just a ball at rest.
                    Assert.Contains(common, f => ((BallState)local[f]).Position != ((BallState)local[common[0]]).Position);
                    Assert.Contains("Starting match SEED", guestLog);
                }
            }
            finally
            {
                Start.Scenes.first = "MainScreen";
            }
        }

        /// A guest in the netplay debug scene with no host listening: the matcher ends its attempt
        /// when the connection gives up, and says why.
        [Fact]
        public void AGuestWithNoHostGivesUpAndSaysWhy()
        {
            // The shortened timeout is global, so the old value is kept and restored in `finally`.
            float timeout = NetplayConnection.connectTimeout;
            NetplayConnection.connectTimeout = 0.3f;
            Start.Scenes.first = "NetplayDebug";
            try
            {
                using (var host = new Host())
                {
                    Start.Scenes.settings.Add("Configuration.isHost=False");
                    // A port that was free a moment ago, so nothing is listening there and the
                    // connection must fail.
                    Start.Scenes.settings.Add("Configuration.port=" + FreePort());
                    host.Boot();
                    // The connection's timeout is the clock's: frames paced 5 ms apart.
                    Assert.True(host.RunUntil(() => { Thread.Sleep(5); return host.log.Contains("Connection closed : ConnectionFailed"); }, 600));
                    Assert.Contains(host.log, l => l.StartsWith("Connecting to 127.0.0.1:"));
                }
            }
            finally
            {
                NetplayConnection.connectTimeout = timeout;
                Start.Scenes.first = "MainScreen";
            }
        }

        /// The menus' Quick match, Cancel (B) and Quick match again, then a second start program's
        /// Quick match through the same lobby: the match starts here.
        [Fact]
        public void ACancelledSearchLeavesItsSessionAndTheNextQuickMatchStartsAMatch()
        {
            // The lobby path is global; it is pointed into the test folder and restored in
            // `finally`.
            string lobby = Matching.lobbyPath;
            string[] quickMatch = { "40 C0B0 1", "43 C0B0 0", "60 C0B0 1", "63 C0B0 0", "70 J0A5 1", "73 J0A5 0", "80 C0B0 1", "83 C0B0 0",
                "100 J0A6 -1", "103 J0A6 0", "110 J0A6 -1", "113 J0A6 0", "120 C0B0 1", "123 C0B0 0", "180 C0B0 1", "183 C0B0 0" };
            using (var host = new Host())
            {
                string tmp = Path.Combine(host.dir, "tmp");
                // The lobby lives in `tmp`, the same folder the other program is given as its
                // TMPDIR.
                Matching.lobbyPath = Path.Combine(tmp, "netplay-lobby");
                File.WriteAllLines(Path.Combine(host.dir, "quick.txt"), quickMatch);
                Directory.CreateDirectory(Path.Combine(host.dir, "other"));
                Process other = null;
                try
                {
                    Start.InputScript.Load(quickMatch.Concat(new[] { "400 C0B1 1", "403 C0B1 0", "500 C0B0 1", "503 C0B0 0" }).ToArray());
                    host.Boot();
                    var clock = Stopwatch.StartNew();
                    Func<bool> inMatch = () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == MatchStarter.matchScene;
                    for (int frame = 0; !inMatch() && clock.Elapsed.TotalSeconds < 60; frame++)
                    {
                        double wait = frame / 60.0 - clock.Elapsed.TotalSeconds;
                        if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                        host.Run(1);
                        // At frame 450, after the cancel at 400, no session file may remain. The
                        // lobby folder must exist by then, or GetFiles throws.
                        if (frame == 450) Assert.Empty(Directory.GetFiles(Matching.lobbyPath, "*.session"));
                        // The other program starts at frame 600 (10 s), after the host's second
                        // search at 500.
                        if (frame == 600)
                        {
                            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll") + " --realtime --frames 3600 --input ../quick.txt")
                                { WorkingDirectory = Path.Combine(host.dir, "other"), UseShellExecute = false, RedirectStandardOutput = true };
                            start.Environment["TMPDIR"] = tmp;
                            other = Process.Start(start);
                        }
                    }
                    Assert.True(inMatch(), string.Join("\n", host.log.Where(l => l.Contains("[Matchmaking]")).TakeLast(8)));
                    Assert.True(NetplayConnection._.connected);
                }
                finally
                {
                    // `other` is still null when the loop ended or threw before frame 600.
                    if (other != null) other.Kill();
                    NetplayConnection._.CloseConnection();
                    // Leaves whatever session the host holds, so the lobby is not left with it.
                    Matching.PostRequest(new Matching.Requests.LeaveSession());
                    Matching.lobbyPath = lobby;
                }
            }
        }

        /// A guest's match whose host, once connected, sends nothing: no frame is stepped, and 7 s
        /// later the link closes, the host's side gets a DummyController and the referee holds
        /// the match on the disconnection screen.
        [Fact]
        public void TheLinkClosesAfterTheTimeoutWhenNoRemoteInputArrives()
        {
            using (var host = new Host())
            {
                // The listener plays a host that accepts the connection and then never writes.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                GameConfiguration.Init();
                NetplayConnection._.ConnectAsGuest("127.0.0.1", (ushort)((IPEndPoint)listener.LocalEndpoint).Port);
                // AcceptTcpClient blocks until the guest's connect from the line above arrives.
                using (var remote = listener.AcceptTcpClient())
                {
                    // Only the listener stops; the accepted client stays open until the `using`
                    // ends.
                    listener.Stop();
                    MatchStarter.StartNetplay(false, "127.0.0.1", 1234);
                    // 420 frames with no remote input: still connected, and no frame stepped.
                    host.Run(60 * 7);
                    Assert.True(NetplayConnection._.connected);
                    Assert.Equal(0, Game.Frame.frameCount);
                    // 180 more frames pass the timeout; the log then names the 7 s limit.
                    host.Run(60 * 3);
                    Assert.False(NetplayConnection._.connected);
                    Assert.Contains(host.log, l => l.Contains("Remote timed out (7 secs)"));
                    // Reads the home captain's private controller through reflection to check it
                    // was replaced.
                    Assert.IsType<DummyController>(typeof(Game.Input).GetField("controller", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Captain.home.input));
                    // One more second of frames for the referee to show the disconnection screen.
                    host.Run(60);
                    Assert.Contains(host.log, l => l.Contains("ShowDisconnection"));
                }
            }
        }
    }
}
