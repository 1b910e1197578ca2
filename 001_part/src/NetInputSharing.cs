using System;
using UnityEngine;

/// <summary>
/// Sends the local player's input states to the other program and registers the ones that arrive
/// on TurnBasedInputChannel.remotePlayer, in frame order. It also measures the link's latency
/// (pingAsFrames, the one-way delay in simulation steps) with ping messages. It runs once an
/// engine frame through Factotum.
/// </summary>
public static class NetInputSharing {
	const float PingInterval = 0.5f;
	const int StateSize = 14;

	public static int pingAsFrames { get; private set; }

	static bool pumping;
	static float lastPing = -1f;

	public static void SendInputState(int frame, InputState state) {
		if (!pumping) {
			pumping = true;
			Factotum.RegisterForUpdate(Pump);
		}
		var data = new byte[StateSize];
		BitConverter.GetBytes(frame).CopyTo(data, 0);
		BitConverter.GetBytes(state.AxisX).CopyTo(data, 4);
		BitConverter.GetBytes(state.AxisY).CopyTo(data, 8);
		BitConverter.GetBytes(state.Buttons).CopyTo(data, 12);
		NetplayConnection._.Send(NetworkMessageType.InputState, data, 0, data.Length, true);
	}

	/// <summary>Registers the input states that have arrived; answers and sends pings.</summary>
	public static void Pump() {
		var remote = TurnBasedInputChannel.remotePlayer;
		byte[] data;
		while (remote != null && (data = NetplayConnection._.GetMessage(NetworkMessageType.InputState)) != null) {
			// TCP keeps the order, so each state is the remote player's next frame (the frame
			// number it carries, data[0..3], says the same).
			remote.RegisterInput(new InputState(BitConverter.ToSingle(data, 4), BitConverter.ToSingle(data, 8), BitConverter.ToInt16(data, 12)));
		}
		while ((data = NetplayConnection._.GetMessage(NetworkMessageType.Ping)) != null)
			NetplayConnection._.Send(NetworkMessageType.Pong, data, 0, data.Length, true);
		while ((data = NetplayConnection._.GetMessage(NetworkMessageType.Pong)) != null) {
			double roundTrip = Time.realtimeSinceStartup - BitConverter.ToDouble(data, 0);
			pingAsFrames = (int)Math.Ceiling(roundTrip * 0.5 * Platform.framesPerSec);
		}
		if (NetplayConnection._.connected && Time.realtimeSinceStartup - lastPing > PingInterval) {
			lastPing = Time.realtimeSinceStartup;
			byte[] ping = BitConverter.GetBytes((double)Time.realtimeSinceStartup);
			NetplayConnection._.Send(NetworkMessageType.Ping, ping, 0, ping.Length, true);
		}
	}
}
