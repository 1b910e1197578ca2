/*
 * Socket helpers written as ProcThread coroutines that poll instead of blocking, yielding null
 * between checks. Reader waits for readability or data and fills a byte buffer. Sender writes raw
 * values and opens outgoing connections, and Server accepts one client on a fixed port. Results
 * come back through ProcThread.ReturnValue, with ready marking completion and error marking
 * failure. Connection bundles a socket and its stream, reader and writer for the caller to close.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Collections;
using System.Text;
using System.Threading;

using System.Diagnostics;

using Torteren.Platform.Network.DotNet;

namespace Torteren.Platform.Network.DotNet.Sockets {
public static class Reader
{
	public static IEnumerable _WaitForSocketRead_(Socket socket)
	{
		yield return ProcThread.initialised;
		while(ProcThread.current.Loop())
		{
			if(socket.Poll(0, SelectMode.SelectRead))
				break;
			yield return null;
		}
	}

	public static IEnumerable _WaitForDataAvailable_(NetworkStream netStream)
	{
		yield return ProcThread.initialised;
		while(ProcThread.current.Loop())
		{
			if(netStream.DataAvailable)
				break;
			yield return null;
		}
	}

	/// <summary>
	/// Fills buffer.value from index 0 with len bytes, or the whole buffer when len is negative. It
	/// calls Read only while DataAvailable and yields otherwise, and BaseStream must be a
	/// NetworkStream. The timeout in seconds runs from the last successful read, and 0 disables it.
	/// ready is set on every exit; error is also set on a read exception or timeout.
	/// </summary>
	public static IEnumerable _ReadData_(BinaryReader br, ProcThread.ReturnValue<byte[]> buffer, int len = -1, float timeout = 0)
	{
		yield return ProcThread.initialised;
		int index = 0;
		var startTime = DateTime.Now.Ticks;
		long length = len >= 0 ? len : buffer.value.Length;
		while(length>0)
		{
			int last = 0;
			if(((NetworkStream)br.BaseStream).DataAvailable)
			{
				try {
					last = br.Read(buffer.value, index, (int)length);
					index += last;
					length -= last;
					startTime = DateTime.Now.Ticks;
				}
				catch
				{
					buffer.ready = true;
					buffer.error = true;
					break;			
				}
			}
			else
			{
				if(last == 0 && timeout!=0)
				if(DateTime.Now.Ticks-startTime>TimeSpan.FromSeconds(timeout).Ticks)
				{
					buffer.ready = true;
					buffer.error = true;
					UnityEngine.Debug.Log("Timeout");
					break;
				}
				yield return null;
			}
			
		}
		buffer.ready = true;		
	}
}

public static class Sender
{
	static System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("UTF-8");

	/// <summary>
	/// Null data writes nothing; blen caps the count at data.Length, so blen 10 with 4 bytes writes
	/// 4.
	/// </summary>
	public static void Send(BinaryWriter bw, byte[] data, int blen = -1)
	{
		if(data==null)
			return;
		if(bw==null)
			throw new Exception("bw is null");
		int dlen = blen >= 0 ? blen : data.Length;
		bw.Write(data, 0, Math.Min(dlen, data.Length));
	}
	
	/// <summary>
	/// Raw UTF-8 bytes with no length prefix.
	/// </summary>
	public static void Send(BinaryWriter bw, string s)
	{
		Send(bw, encoding.GetBytes(s));		
	}
	public static void Send(BinaryWriter bw, int s)
	{
		Send(bw, BitConverter.GetBytes(s));		
	}
	public static void Send(BinaryWriter bw, Torteren.Base.Hash hash)
	{
		Send(bw, BitConverter.GetBytes((int)hash));		
	}
	
	public static IEnumerable _Connect_(string host, int port, ProcThread.ReturnValue<Connection> ret)
	{
		yield return ProcThread.initialised;
		var connection = ret.value;
		ret.error = false;

		var ipAddress = Dns.GetHostAddresses(host)[0];
		var remoteEP = new IPEndPoint(ipAddress, port); 
		connection.socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
		// Non-blocking so Connect returns at once. The code logged as would block yields and
		// retries, two other codes fall through to polling, and any other code sets error and
		// throws.
		connection.socket.Blocking = false;
		while(true)
		{
			bool wouldBlock = false;
			UnityEngine.Debug.Log("Waiting for connect...");
			try {
				connection.socket.Connect(remoteEP);
			}
			catch(SocketException e) 
			{
				if(e.NativeErrorCode.Equals(10035))
				{
					UnityEngine.Debug.Log("Would block");
					wouldBlock = true;
				}
				else if(e.NativeErrorCode.Equals(10037))
				{}
				else if(e.NativeErrorCode.Equals(10056))
				{}
				else
				{
					UnityEngine.Debug.Log("error "+e.NativeErrorCode);
					ret.error = true;
					throw new System.Exception("!");
				}
			}

			if(wouldBlock)
			{
				yield return null;
				continue;
			}

			if(ret.error)
			{
				yield return null;
				continue;
			}
			bool socketError = false;
			// Waits until the socket reports writable, meaning connected, or an error, which
			// restarts the attempt.
			while(ProcThread.current.Loop())
			{
				if(connection.socket.Poll(0, SelectMode.SelectError))
				{
					socketError = true;
					break;
				}
				if(connection.socket.Poll(0, SelectMode.SelectWrite))
					break;
				yield return null;
			}
			if(socketError)
				continue;
			break;
		}
		UnityEngine.Debug.Log("Connected to server...");
		// Switched back to blocking once connected, before it is wrapped in a stream, reader and
		// writer.
		connection.socket.Blocking = true;
		connection.ns = new NetworkStream(connection.socket);
		connection.bw = new BinaryWriter(connection.ns);
		connection.br = new BinaryReader(connection.ns);
		ret.ready = true;
	}
}

/// <summary>
/// Filled by _Connect_ or _Listen_; only _Listen_ sets listener.
/// </summary>
public class Connection
{
	public Socket					listener;
	public NetworkStream			ns;
	public Socket					socket;
	public BinaryReader				br;
	public BinaryWriter				bw;
}

public static class Server
{
	public static IEnumerable _Listen_(ProcThread.ReturnValue<Connection> ret)
	{
		yield return ProcThread.initialised;
		var localMachineInfo = Dns.GetHostEntry(Dns.GetHostName()); 
		var myIPAddress = localMachineInfo.AddressList[0] ;

		// Binds all local addresses on port 11000 with a backlog of 10; the listener stays on the
		// Connection for its owner to close.
		var localEndPoint = new IPEndPoint(IPAddress.Any, 11000);
		ret.value.listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		ret.value.listener.Bind(localEndPoint);
		ret.value.listener.Listen(10);
		UnityEngine.Debug.Log("waiting for connection");
		// A listening socket polls readable once a connection is pending, so the Accept below
		// returns without waiting.
		yield return Reader._WaitForSocketRead_(ret.value.listener);
		UnityEngine.Debug.Log("server received connection");
		ret.value.socket = ret.value.listener.Accept();
		ret.value.socket.ReceiveBufferSize = 1024*1024;
		ret.value.socket.SendBufferSize = 1024*1024;
		ret.value.socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);	// Important for game-based or real-time network operations
		ret.value.ns = new NetworkStream(ret.value.socket);
		ret.value.bw = new BinaryWriter(ret.value.ns);
		ret.value.br = new BinaryReader(ret.value.ns);
		ret.ready = true;
		ret.error = false;
	}
}

}
