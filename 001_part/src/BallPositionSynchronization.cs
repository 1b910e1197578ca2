/*
 * Exchanges per-frame ball positions between two networked peers and closes the connection when
 * they disagree. RegisterFrame stores and sends the local state for a frame, then compares it with
 * any remote state already received. Update drains incoming messages and does the mirror
 * comparison, so whichever side of a frame arrives second triggers the check. The static fields
 * carry buffer-length values between host and client inside each sent state.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Assertions;

public class BallPositionSynchronization: MonoBehaviour {

    public static BallPositionSynchronization _ {
        get;
        private set;
    }

    public static int receivedRemoteInputBufferLength; // used by the client, set by the host
    public static int receivedRemoteReceiveBufferLength;
    public static float requestedInputBufferLength; // used by the host, set by the client

    int lastFrame;

    private Queue<BallState> ballStatesToSend = new Queue<BallState>();
    private Dictionary<int, BallState> localBallStates = new Dictionary<int, BallState>();
    private Dictionary<int, BallState> remoteBallStates = new Dictionary<int, BallState>();
    /// <summary>
    /// Highest remote frame seen so far; it gates which incoming states may overwrite the static
    /// sync values.
    /// </summary>
    static int lastReceivedFrame;

    public BallState LastBallState {
        get;
        private set;
    }

    void SendBallState(BallState state) {
        // The stream's capacity is ByteSize, and GetBuffer returns its internal array, so the sent
        // buffer holds one packed state.
        using (MemoryStream memStream = new MemoryStream(BallState.ByteSize)) {
            using (BinaryWriter memWriter = new BinaryWriter(memStream)) {
                memWriter.Write(state.Frame);

                memWriter.Write(state.Position);
                memWriter.Write(state.syncData1);
                memWriter.Write(state.syncData2);

                byte[] buffer = memStream.GetBuffer();
                NetplayConnection._.Send(NetworkMessageType.BallPosition, buffer, 0, buffer.Length, false);
            }
        }
    }

    IEnumerable<BallState> ReadBallStates() {
        byte[] buffer = NetplayConnection._.GetMessage(NetworkMessageType.BallPosition);
        while (buffer != null) {
            using (var memStream = new MemoryStream(buffer)) {
                using (var memReader = new BinaryReader(memStream)) {
                    // One message may pack several states back to back, read in the same field
                    // order SendBallState writes them.
                    while (memStream.Position != memStream.Length) {
                        int frame = memReader.ReadInt32();
                        Vector3 position = memReader.ReadVector3();
                        byte sync1 = memReader.ReadByte();
                        byte sync2 = memReader.ReadByte();

                        var state = new BallState(frame, position, sync1, sync2);
                        yield return state;
                    }
                }
            }
            buffer = NetplayConnection._.GetMessage(NetworkMessageType.BallPosition);
        }
    }

    void CheckSync(int frame, Vector3 position, BallState remoteBallState) {
        // Unity's Vector3 equality allows a tiny tolerance, so only differences beyond it end the
        // session.
        if (remoteBallState.Position != position) {
            Debug.LogErrorFormat("Out of sync with remote player at frame {0}\nLocal ball position:  {1}\nRemote ball position: {2}\nDiff : {3}", frame, position.ToString("f8"), remoteBallState.Position.ToString("f8"), (position - remoteBallState.Position).ToString("f8"));
            NetplayConnection._.CloseConnection();
        }
    }

    public static void RegisterFrame(int frame, Vector3 position) {
        if (_ == null) {
            Debug.LogWarning("Could not find BallPositionSynchronization. Make sure one is instanciated in the scene.");
            return;
        }

        // The host sends requestedInputBufferLength and the client sends
        // receivedRemoteInputBufferLength as the first sync byte; both casts to byte only fit
        // values from 0 to 255.
        if (Configuration.isHost) {
            _.RegisterFrameImpl(frame, position, (byte)requestedInputBufferLength, (byte)TurnBasedInputChannel.remotePlayer.Advance);
        } else {
            _.RegisterFrameImpl(frame, position, (byte)receivedRemoteInputBufferLength, (byte)TurnBasedInputChannel.remotePlayer.Advance);
        }
    }

    void	RegisterFrameImpl(int frame, Vector3 position, byte sync1, byte sync2) {
        // A repeated call for the same frame neither stores nor resends anything; it only logs if
        // the position moved.
        if (frame != LastBallState.Frame) {
            BallState lastBallState = new BallState(frame, position, sync1, sync2);
            LastBallState = lastBallState;
            localBallStates[frame] = lastBallState;

            BallState remoteBallState;
            if (remoteBallStates.TryGetValue(frame, out remoteBallState)) {
                CheckSync(frame, position, remoteBallState);
            }

            // Storing locally before sending lets a later remote state for this frame be checked
            // in Update.
            SendBallState(new BallState(frame, position, sync1, sync2));
        } else {
            if (position != LastBallState.Position) {
                Debug.LogErrorFormat("Position for the frame {0} changed.\nwas {1}\nnow {2}\ndiff {3}", frame, LastBallState.Position.ToString("f8"), position.ToString("f8"), (position - LastBallState.Position).ToString("f8"));
            }
        }
    }

    public void Awake() {
        _ = this;
        // Static, so it is reset here to let a new instance accept sync values again from any
        // frame above 0.
        lastReceivedFrame = 0;
    }

    public void Update() {
        if (!NetplayConnection._.connected) {
            return;
        }

        // Incoming states are processed at most once per Frame.frameCount value, however often
        // Update runs.
        if (lastFrame == Frame.frameCount) {
            return;
        }
        lastFrame = Frame.frameCount;

        foreach (var ballState in ReadBallStates()) {
            // Only newer frames update the sync values: after frame 12, a late frame 10 state is
            // still checked and stored but leaves them unchanged.
            if (ballState.Frame > lastReceivedFrame) {
                // The client stores the host's first byte as requestedInputBufferLength, the host
                // stores the client's as receivedRemoteInputBufferLength, and both keep the second
                // byte.
                if (!Configuration.isHost) {
                    requestedInputBufferLength = ballState.syncData1;
                    receivedRemoteReceiveBufferLength = ballState.syncData2;
                } else {
                    receivedRemoteInputBufferLength = ballState.syncData1;
                    receivedRemoteReceiveBufferLength = ballState.syncData2;
                }
                lastReceivedFrame = ballState.Frame;
            }

            BallState localBallState;
            if (localBallStates.TryGetValue(ballState.Frame, out localBallState)) {
                CheckSync(localBallState.Frame, localBallState.Position, ballState);
            }

            remoteBallStates[ballState.Frame] = ballState;
        }
    }

    public void	OnDestroy() {
        // Cleared so that RegisterFrame logs a warning instead of using a destroyed instance.
        _ = null;
    }

    public void OnApplicationQuit() {
        _ = null;
    }
}

public struct BallState
{
    /// <summary>
    /// 4 + 12 + 2 = 18 bytes, matching the fields in their send order.
    /// </summary>
    public const int	ByteSize = sizeof(int) + sizeof(float) * 3 + sizeof(byte) * 2;

    public readonly int	Frame;
    public readonly Vector3 Position;
    public byte syncData1, syncData2;

    public BallState(int frame, Vector3 ballPosition, byte _syncData1, byte _syncData2) {
        Frame = frame;
        Position = ballPosition;
        syncData1 = _syncData1;
        syncData2 = _syncData2;
    }
}
