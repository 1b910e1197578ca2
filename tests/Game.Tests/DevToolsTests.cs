// Protocol's Start and Finish are compiled only where USE_NWP is defined, as in the tool that
// sends NWP commands.
#define USE_NWP
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using StandIn;
using Torteren.Base;
using Torteren.Platform.Unity.NWP;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests of the development tools: the debug server's input, the NWP message writer, the rating
    /// script, and the client that reaches NP calls through a proxy. All but the protocol test and
    /// the fake proxy thread run the game in a Host.
    /// </summary>
    public class DevToolsTests
    {
        /// A development tool connected to the debug server sends, each frame, a stick pushed
        /// right and the button held: the human's input reads them.
        [Fact]
        public void TheDebugServerPassesAToolsStickAndButtonToTheMatchInput()
        {
            using (var host = new Host())
            {
                // The Host's constructor clears the tool list, so the server's name can only be
                // added after the Host is built and before the match boots.
                Start.Scenes.tools.Add("KORNWPServer");
                Assert.True(host.StartOnePlayerMatch());
                // The tool side of the link: a plain TCP client on the loopback port the server is
                // expected to listen on.
                using (var tool = new TcpClient("127.0.0.1", 11000))
                {
                    var bw = new BinaryWriter(tool.GetStream());
                    // RunUntil calls the check before each frame and once more at the end, so one
                    // full message is written per check, up to 121 in all.
                    Assert.True(host.RunUntil(() =>
                    {
                        // Each message is framed by the hashed names frameStart and frameEnd, the
                        // start carrying the engine's current frame number.
                        bw.Write((int)ID.Hash("frameStart"));
                        bw.Write(Engine.frame);
                        bw.Write((int)ID.Hash("input"));
                        bw.Write(Vector2.zero);
                        bw.Write(Vector2.zero);
                        // Of the three vectors only this third one is nonzero; the check below
                        // expects it to arrive as stick 0's direction.
                        bw.Write(Vector2.right);
                        bw.Write(true);
                        bw.Write((int)ID.Hash("frameEnd"));
                        // Flushing sends the message at once, so the server can see it in the
                        // frame that follows.
                        bw.Flush();
                        return Captain.home.input.stick[0].dir.x > 0.9f && Captain.home.input.buttons[0].CheckDown();
                    }, 120));
                }
            }
        }

        /// The tool's button is pad 0's A in the menus too: held on the Disclaimer, it opens the
        /// main menu.
        [Fact]
        public void ADevelopmentToolsButtonConfirmsTheDisclaimer()
        {
            using (var host = new Host())
            {
                host.Boot();
                // Ten frames are enough for the boot to reach the Disclaimer, which the assert
                // then checks.
                host.Run(10);
                Assert.Equal(ScreenID.Disclaimer, MenuScreenManager._.current.screenID);
                // The button is held for three frames and then released, as a press and release on
                // a pad would be.
                Bridge.Development.button = true;
                host.Run(3);
                Bridge.Development.button = false;
                host.Run(5);
                Assert.Equal(ScreenID.Main, MenuScreenManager._.current.screenID);
            }
        }

        [Fact]
        public void TheNWPProtocolWritesEachTypeItHandlesAndTheyReadBack()
        {
            // One value of each NWP type the writer handles, so the read-back below covers every
            // layout: three floats, four floats and two ints.
            var vector = new Torteren.Platform.Unity.NWP.Types.Vector3 { x = 1f, y = -2f, z = 3.5f };
            var color = new Torteren.Platform.Unity.NWP.Types.Color { r = 0.1f, g = 0.2f, b = 0.3f, a = 1f };
            var screen = new Torteren.Platform.Unity.NWP.Types.Screen_instance { width = 1920, height = 1080 };
            // Start opens a message under a hashed command name; Finish closes it and Commit makes
            // it the current buffer the test reads.
            Protocol.Start(ID.Hash("draw"));
            Protocol.Add(7, true, ID.Hash("ball"), 2.5f, 42, vector, color, screen);
            Protocol.Finish();
            Protocol.Commit();
            var br = new BinaryReader(new MemoryStream(Protocol.currentBuffer));
            Assert.Equal((int)ID.Hash("draw"), br.ReadInt32());
            // The header is two Int32s, the command and the payload length. The payload here is
            // 4+1+4+4+4+12+16+8 = 53 bytes, so the buffer is 61 bytes long.
            Assert.Equal(Protocol.currentBuffer.Length - 8, br.ReadInt32());
            Assert.Equal(7, br.ReadInt32());
            Assert.True(br.ReadBoolean());
            Assert.Equal((int)ID.Hash("ball"), br.ReadInt32());
            Assert.Equal(2.5f, br.ReadSingle());
            Assert.Equal(42, br.ReadInt32());
            Assert.Equal(new[] { 1f, -2f, 3.5f, 0.1f, 0.2f, 0.3f, 1f }, Enumerable.Range(0, 7).Select(i => br.ReadSingle()));
            Assert.Equal(1920, br.ReadInt32());
            Assert.Equal(1080, br.ReadInt32());
            // Reading ends exactly at the stream's end, so the writer adds no padding or trailer.
            Assert.Equal(br.BaseStream.Length, br.BaseStream.Position);
            // A string is not one of the handled types, and Add throws a plain Exception for it.
            Assert.Throws<Exception>(() => Protocol.Add(1, "text"));
        }

        /// RatingTest with a match list of one win: the winner takes the points the loser gives.
        [Fact]
        public void ARatingUpdateForOneWinMovesPointsFromLoserToWinner()
        {
            using (var host = new Host())
            {
                var go = new GameObject("RatingTest");
                var test = go.AddComponent<RatingTest>();
                // The private results list is set by reflection before any frame runs, so the
                // component's first update works on this one match.
                typeof(RatingTest).GetField("results", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(test,
                    new[] { new RatingTest.MatchResult { A = "Ann", B = "Bob", a = 1, b = 3 } });
                // One frame is enough for the rating pass to run and write its table to the log.
                host.Run(1);
                var ratings = (Dictionary<string, float>)typeof(RatingTest).GetField("ratings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(test);
                // Bob's 3 and 10 for the win take 13 * 500 / 50 points, Ann's goal wins back 10.
                Assert.Equal(880f, ratings["Ann"]);
                // The two ratings still add up to 2000, so the update moves 120 points net from
                // Ann to Bob: 130 for the result, minus 10 won back.
                Assert.Equal(1120f, ratings["Bob"]);
                // Each row is a running number, the name and the rating, separated by tabs, with
                // Ann's row first.
                Assert.Contains("1\tAnn\t880\n2\tBob\t1120\n", host.log);
            }
        }

        /// The proxy, a second start program with NPWrapperManager, and the game's NPWrapper
        /// here pointed at it: the link opens both ways, and a sign-in request goes through the
        /// proxy to the stand-in toolkit and comes back with its error.
        [Fact]
        public void TheNPProxyClientReachesTheProxyAndARequestComesBackWithTheToolkitsError()
        {
            using (var host = new Host())
            {
                Directory.CreateDirectory(Path.Combine(host.dir, "proxy"));
                // The proxy runs as its own process in a subfolder of the Host's temporary folder,
                // in real time for 1800 frames, with NPWrapperManager added.
                var proxy = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll") + " --realtime --frames 1800 --add NPWrapperManager")
                    { WorkingDirectory = Path.Combine(host.dir, "proxy"), RedirectStandardOutput = true, UseShellExecute = false });
                var output = new List<string>();
                // Output lines arrive on another thread, so the list is locked here and in Exists.
                proxy.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
                proxy.BeginOutputReadLine();
                // The results are declared outside the try so the asserts can run after the proxy
                // has been killed.
                Sony.NP.ErrorCode signIn, findSession, availability;
                try
                {
                    var clock = Stopwatch.StartNew();
                    while (clock.Elapsed.TotalSeconds < 20 && !Exists(output, "SCENE LOADED 1")) Thread.Sleep(50);
                    // Its listener opens when the scene's first frame starts the manager.
                    Thread.Sleep(500);
                    // Settings and tools are added after the Host is built, since its constructor
                    // clears both lists.
                    Start.Scenes.settings.Add("Configuration.proxyIP=127.0.0.1");
                    Start.Scenes.tools.Add("NPWrapper");
                    host.Boot();
                    host.Run(5);
                    signIn = NPWrapper.Handlers.User.SignIn();
                    findSession = NPWrapper.Handlers.Matching.FindSession(1, 2);
                    availability = NPWrapper.Handlers.Ranking.CheckNpAvailability("Player 01");
                }
                finally
                {
                    // The proxy is killed even when a step above throws, so it does not outlive
                    // the test.
                    proxy.Kill();
                }
                // Waiting for exit also lets the redirected output finish, so the output list is
                // complete before it is checked.
                proxy.WaitForExit();
                // The handshake reply, logged by the game's side of the link.
                Assert.Contains("\tRESPONSE -> {\"error\":false,\"value\":true,\"deserialiser\":null}", host.log);
                Assert.True(Exists(output, "[NP PROXY] Handshake received, serving port 9001"), string.Join("\n", output));
                Assert.Equal(Sony.NP.ErrorCode.ServiceUnavailable, signIn);
                Assert.Equal(Sony.NP.ErrorCode.ServiceUnavailable, findSession);
                Assert.Equal(Sony.NP.ErrorCode.ServiceUnavailable, availability);
            }
        }

        /// The proxy's replies carry no end mark: one written in two parts, or longer than one
        /// read, is read whole; a request's arguments go with it.
        [Fact]
        public void TheNPProxyClientReadsRepliesSplitOrLongerThanOneReadAndSendsTheArguments()
        {
            var listener = new TcpListener(IPAddress.Loopback, 8888);
            listener.Start();
            // 6000 characters, meant to be longer than one read of the reply.
            string attribute = new string('7', 6000);
            var requests = new List<string>();
            // The proxy's part: each request is a line; a test that fails may leave it mid-reply.
            var proxy = new Thread(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream);
                        Action<string> send = text => { stream.Write(Encoding.ASCII.GetBytes(text)); stream.Flush(); };
                        // The first request line is the handshake, answered in two writes 300 ms
                        // apart so the client has to join the parts.
                        requests.Add(reader.ReadLine());
                        send("{\"error\":false,");
                        Thread.Sleep(300);
                        send("\"value\":true,\"deserialiser\":null}");
                        requests.Add(reader.ReadLine());
                        send("{\"error\":false,\"value\":2,\"deserialiser\":\"ErrorCode\"}");
                        requests.Add(reader.ReadLine());
                        send("{\"error\":false,\"returnValue\":0,\"attributeInfo\":{\"attributeBinValue\":\"" + attribute + "\"}}");
                    }
                }
                catch (Exception) { }
            });
            proxy.Start();
            try
            {
                using (var host = new Host())
                {
                    Start.Scenes.settings.Add("Configuration.proxyIP=127.0.0.1");
                    Start.Scenes.tools.Add("NPWrapper");
                    host.Boot();
                    host.Run(5);
                    Assert.Contains("\tRESPONSE -> {\"error\":false,\"value\":true,\"deserialiser\":null}", host.log);
                    Assert.Equal(Sony.NP.ErrorCode.ServiceUnavailable, NPWrapper.Handlers.Dialogs.Profile(new byte[] { 1, 2, 3 }));
                    // requests[1] is the Profile call; its byte array goes out as a JSON array of
                    // numbers.
                    Assert.Contains("\"Call\":[\"NPWrapper\",\"Dialogs\",\"Profile\"],\"Args\":[[1,2,3]]", requests[1]);
                    Sony.NP.Matching.SessionAttributeInfo info;
                    NPWrapper.Handlers.Matching.GetSessionInviteSessionAttribute("invite", out info);
                    Assert.Equal(attribute, info.attributeBinValue);
                }
            }
            finally
            {
                // The join is bounded at five seconds so a proxy thread left waiting cannot hang
                // the run; the listener is stopped after it.
                proxy.Join(5000);
                listener.Stop();
            }
        }

        static bool Exists(List<string> lines, string start)
        {
            // Matches by prefix, under the same lock the output handler takes.
            lock (lines) return lines.Exists(l => l.StartsWith(start));
        }
    }
}
