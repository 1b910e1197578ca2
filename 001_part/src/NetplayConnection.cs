using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>The kinds of message the netplay link carries; each kind has its own queue.</summary>
public enum NetworkMessageType : byte {
	PrematchInfo = 1,
	PreMatchInfo = PrematchInfo,
	BallPosition = 2,
	InputState = 3,
	Ping = 4,
	Pong = 5
}

/// <summary>The connection states under the names of the network layer.</summary>
public static class NetworkConnection {
	public static class ConnectionState {
		public const NetplayConnection.ConnectionStatus CONNECTED = NetplayConnection.ConnectionStatus.Connected;
	}
}

/// <summary>
/// The link between the two programs of a netplay match: a TCP connection, with the host
/// listening on its port and the guest connecting to it. Messages are framed (type, length,
/// bytes) and kept in one queue per type, so each is read back whole and in order. A thread reads
/// the socket; the game reads the queues with GetMessage.
/// </summary>
public class NetplayConnection {
	/// <summary>The states in order: those before Connected are on the way up, those after it are the end.</summary>
	public enum ConnectionStatus {
		NotStarted,
		Starting,
		Listening,
		Connecting,
		Connected,
		Disconnected,
		ConnectionClosed,
		ConnectionFailed,
		CouldNotConnect,
		CouldNotStart,
		InitializeError,
		PortAlreadyUsed
	}

	/// <summary>How long a guest keeps trying to reach the host, in seconds.</summary>
	public static float connectTimeout = 15f;

	static NetplayConnection instance;
	public static NetplayConnection _ { get { return instance ?? (instance = new NetplayConnection()); } }

	readonly object sync = new object();
	readonly Dictionary<NetworkMessageType, Queue<byte[]>> queues = new Dictionary<NetworkMessageType, Queue<byte[]>>();
	TcpListener listener;
	TcpClient client;
	NetworkStream stream;
	int generation;
	volatile ConnectionStatus m_status = ConnectionStatus.NotStarted;

	public ConnectionStatus status { get { return m_status; } }
	public bool connected { get { return m_status == ConnectionStatus.Connected; } }
	public bool isHost { get; private set; }

	/// <summary>Listens on the port for the guest.</summary>
	public void HostConnection(ushort port) {
		CloseConnection();
		int gen = Begin(true);
		try {
			listener = new TcpListener(IPAddress.Any, port);
			listener.Start(1);
		}
		catch (SocketException e) {
			listener = null;
			m_status = e.SocketErrorCode == SocketError.AddressAlreadyInUse ? ConnectionStatus.PortAlreadyUsed : ConnectionStatus.CouldNotStart;
			throw;
		}
		m_status = ConnectionStatus.Listening;
		TcpListener l = listener;
		var t = new Thread(() => {
			try {
				TcpClient c = l.AcceptTcpClient();
				l.Stop();
				Attach(gen, c);
			}
			catch (Exception) {
				Fail(gen, ConnectionStatus.ConnectionFailed);
			}
		});
		t.IsBackground = true;
		t.Start();
	}

	/// <summary>Hosts the session's connection on the session's port.</summary>
	public void HostConnection(Matching.Session session) {
		HostConnection(session.port);
	}

	/// <summary>Connects to the host, trying again until it answers or connectTimeout passes.</summary>
	public void ConnectAsGuest(string host, ushort port) {
		CloseConnection();
		int gen = Begin(false);
		m_status = ConnectionStatus.Connecting;
		float timeout = connectTimeout;
		var t = new Thread(() => {
			DateTime until = DateTime.UtcNow.AddSeconds(timeout);
			while (true) {
				if (gen != generation) return;
				var c = new TcpClient();
				try {
					c.Connect(host, port);
					Attach(gen, c);
					return;
				}
				catch (SocketException) {
					c.Close();
					if (DateTime.UtcNow > until) {
						Fail(gen, ConnectionStatus.ConnectionFailed);
						return;
					}
					Thread.Sleep(100);
				}
			}
		});
		t.IsBackground = true;
		t.Start();
	}

	/// <summary>Connects to the host of the session.</summary>
	public void ConnectAsGuest(Matching.Session session) {
		ConnectAsGuest(session.hostAddress, session.port);
	}

	int Begin(bool host) {
		lock (sync) {
			generation++;
			queues.Clear();
			isHost = host;
			m_status = ConnectionStatus.Starting;
			return generation;
		}
	}

	void Attach(int gen, TcpClient c) {
		lock (sync) {
			if (gen != generation) {
				c.Close();
				return;
			}
			c.NoDelay = true;
			client = c;
			stream = c.GetStream();
			m_status = ConnectionStatus.Connected;
		}
		var reader = new Thread(() => Read(gen, c.GetStream()));
		reader.IsBackground = true;
		reader.Start();
	}

	void Fail(int gen, ConnectionStatus failure) {
		lock (sync) {
			if (gen == generation && m_status != ConnectionStatus.ConnectionClosed) m_status = failure;
		}
	}

	void Read(int gen, NetworkStream s) {
		var br = new BinaryReader(s);
		try {
			while (true) {
				var type = (NetworkMessageType)br.ReadByte();
				int length = br.ReadInt32();
				byte[] data = br.ReadBytes(length);
				if (data.Length != length) throw new EndOfStreamException();
				lock (sync) {
					if (gen != generation) return;
					Queue<byte[]> q;
					if (!queues.TryGetValue(type, out q)) queues[type] = q = new Queue<byte[]>();
					q.Enqueue(data);
				}
			}
		}
		catch (Exception) {
			Fail(gen, ConnectionStatus.Disconnected);
		}
	}

	/// <summary>Sends bytes of a message; with TCP every message is delivered, whatever reliable asks.</summary>
	public void Send(NetworkMessageType type, byte[] data, int offset, int length, bool reliable) {
		NetworkStream s;
		lock (sync) {
			s = stream;
			if (s == null || m_status != ConnectionStatus.Connected) return;
		}
		var frame = new byte[5 + length];
		frame[0] = (byte)type;
		BitConverter.GetBytes(length).CopyTo(frame, 1);
		Array.Copy(data, offset, frame, 5, length);
		try {
			lock (s) s.Write(frame, 0, frame.Length);
		}
		catch (Exception) {
			Fail(generation, ConnectionStatus.Disconnected);
		}
	}

	/// <summary>The oldest unread message of the type, or null.</summary>
	public byte[] GetMessage(NetworkMessageType type) {
		lock (sync) {
			Queue<byte[]> q;
			return queues.TryGetValue(type, out q) && q.Count > 0 ? q.Dequeue() : null;
		}
	}

	public void CloseConnection() {
		lock (sync) {
			generation++;
			if (listener != null) { try { listener.Stop(); } catch (SocketException) { } }
			if (client != null) client.Close();
			listener = null;
			client = null;
			stream = null;
			queues.Clear();
			if (m_status != ConnectionStatus.NotStarted) m_status = ConnectionStatus.ConnectionClosed;
		}
	}
}
