/*
 * Tests the network link with two NetplayConnection objects in one process, one hosting on a free
 * loopback port and the other joining it. The first test sends several message types each way and
 * checks that each type's queue keeps its own order, that only the requested slice of a buffer is
 * sent, and what status each side ends in after the guest closes. The second test swaps the
 * private static connection instance by reflection, so that one process plays both programs in
 * turn. Inputs then go through TurnBasedInputChannel, which moves to a frame only when the local
 * and the remote player both have inputs for it. Both tests poll with a ten-second timeout,
 * because the connections work in the background.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NetLinkTests
    {
        /// <summary>
        /// Port 0 makes the system choose a free port. The listener is stopped at once so that the
        /// host can bind that port itself.
        /// </summary>
        static ushort FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            ushort port = (ushort)((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Polls every 5 ms and throws TimeoutException after 10 s, so a link that never delivers
        /// fails the test instead of hanging it.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > 10) throw new TimeoutException();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// GetMessage returns null while no message of that type is waiting. The lambda keeps the
        /// first message that is not null.
        /// </summary>
        static byte[] WaitForMessage(NetplayConnection c, NetworkMessageType type)
        {
            byte[] m = null;
            WaitFor(() => (m = c.GetMessage(type)) != null);
            return m;
        }

        static (NetplayConnection host, NetplayConnection guest) Connect()
        {
            ushort port = FreePort();
            var host = new NetplayConnection();
            var guest = new NetplayConnection();
            host.HostConnection(port);
            guest.ConnectAsGuest("127.0.0.1", port);
            // Messages are sent only after both sides report that they are connected.
            WaitFor(() => host.connected && guest.connected);
            return (host, guest);
        }

        [Fact]
        public void HostAndGuestExchangeMessagesInOrderAndSeeTheDisconnection()
        {
            var (host, guest) = Connect();
            Assert.True(host.isHost);
            Assert.False(guest.isHost);
            for (byte i = 1; i <= 3; i++)
            {
                // Offset 1 and length 1 send only i from the middle of the array, which is what
                // the guest reads back.
                host.Send(NetworkMessageType.BallPosition, new byte[] { 9, i, 9 }, 1, 1, false);
                host.Send(NetworkMessageType.PrematchInfo, new byte[] { (byte)(10 + i) }, 0, 1, true);
                guest.Send(NetworkMessageType.PreMatchInfo, new byte[] { (byte)(20 + i), 0 }, 0, 2, true);
            }
            for (byte i = 1; i <= 3; i++)
            {
                // Within each type the three messages come back in the order they were sent, and
                // reading one type leaves the other queues as they were.
                Assert.Equal(new byte[] { (byte)(10 + i) }, WaitForMessage(guest, NetworkMessageType.PrematchInfo));
                Assert.Equal(new byte[] { i }, WaitForMessage(guest, NetworkMessageType.BallPosition));
                Assert.Equal(new byte[] { (byte)(20 + i), 0 }, WaitForMessage(host, NetworkMessageType.PrematchInfo));
            }
            // All three ball positions have been read, so that queue is now empty.
            Assert.Null(guest.GetMessage(NetworkMessageType.BallPosition));

            guest.CloseConnection();
            // The side that closes is ConnectionClosed at once; the host only finds out later, and
            // then reports Disconnected.
            Assert.Equal(NetplayConnection.ConnectionStatus.ConnectionClosed, guest.status);
            WaitFor(() => !host.connected);
            Assert.Equal(NetplayConnection.ConnectionStatus.Disconnected, host.status);
            Assert.True(host.status > NetworkConnection.ConnectionState.CONNECTED);
            host.CloseConnection();
        }

        /// <summary>
        /// A stub controller: its stick has only an x part, and only shoot can be pressed.
        /// </summary>
        class Pad : IController
        {
            public float x;
            public bool shoot;
            public bool GetButton(InputActions a) => a == InputActions.shoot && shoot;
            public Vector3 GetStick(InputActions a) => new Vector3(x, 0f, 0f);
        }

        static readonly FieldInfo connectionInstance = typeof(NetplayConnection).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);

        [Fact]
        public void InputsGoThroughTheChannelFrameByFrameAndItWaitsForTheRemoteOnes()
        {
            var (host, guest) = Connect();
            // The current instance is kept so the finally block can put it back for other code.
            object previous = connectionInstance.GetValue(null);
            try
            {
                // This program is the host; the guest plays the other program.
                connectionInstance.SetValue(null, host);
                TurnBasedInputChannel.Reset();
                TurnBasedInputChannel.localPlayer = TurnBasedInputChannel._.AddPlayer();
                TurnBasedInputChannel.remotePlayer = TurnBasedInputChannel._.AddPlayer();
                var pad = new Pad();
                var local = new LocalTurnBasedController(TurnBasedInputChannel.localPlayer, pad);
                var remote = new RemoteTurnBasedController(TurnBasedInputChannel.remotePlayer);
                for (int f = 1; f <= 3; f++)
                {
                    pad.x = f / 10f;
                    pad.shoot = f == 2;
                    // Each RegisterState stores the pad's state as the local player's next frame:
                    // x is 0.1, 0.2 and 0.3, with shoot down only on frame 2.
                    local.RegisterState();
                }
                Assert.Equal(3, TurnBasedInputChannel.localPlayer.Advance);
                // The local player is three frames ahead, but with no remote input the channel
                // cannot move to frame 1.
                Assert.False(TurnBasedInputChannel._.TryMoveToNextFrame<InputState>());

                // What the other program sends for its frames 1 to 3.
                connectionInstance.SetValue(null, guest);
                for (int f = 1; f <= 3; f++)
                    NetInputSharing.SendInputState(f, new InputState(0f, -f / 10f, (short)(f == 3 ? 1 << (int)InputActions.gesture : 0)));
                for (int f = 1; f <= 3; f++)
                    Assert.Equal(f, BitConverter.ToInt32(WaitForMessage(guest, NetworkMessageType.InputState), 0));

                connectionInstance.SetValue(null, host);
                // Pump runs with the host connection in place until the remote player also stands
                // at frame 3.
                WaitFor(() => { NetInputSharing.Pump(); return TurnBasedInputChannel.remotePlayer.Advance == 3; });
                for (int f = 1; f <= 3; f++)
                {
                    // Both players now have three frames, so each move succeeds and both
                    // controllers return that frame's states. A fourth move fails.
                    Assert.True(TurnBasedInputChannel._.TryMoveToNextFrame<InputState>());
                    Assert.Equal(f / 10f, local.GetStick(InputActions.STICKS).x, 5);
                    Assert.Equal(f == 2, local.GetButton(InputActions.shoot));
                    Assert.Equal(-f / 10f, remote.GetStick(InputActions.STICKS).z, 5);
                    Assert.Equal(f == 3, remote.GetButton(InputActions.gesture));
                }
                Assert.False(TurnBasedInputChannel._.TryMoveToNextFrame<InputState>());
            }
            finally
            {
                // Restores the saved instance and resets the static channel, so that other tests
                // do not inherit this state.
                connectionInstance.SetValue(null, previous);
                TurnBasedInputChannel.Reset();
                host.CloseConnection();
                guest.CloseConnection();
            }
        }
    }
}
