/*
 * Runs a TCP server that exchanges per-frame input with one peer at a time. Start adds _Base_ as a
 * ProcThread, and Update steps it through ProcExec. _Base_ repeatedly listens for a client, yields
 * _Process_ for it and then closes the connection. _Process_ adds _Receive_ as a second thread and
 * sends the local frame number, mouse state and touches each step. _Receive_ reads the peer's
 * frame number and input, and paces itself against the static counters shared with _Process_. The
 * received arrow points are drawn by OnRenderObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torteren.Platform.Network.DotNet;
using Torteren.Platform.Network.DotNet.Sockets;
using Torteren.Base;
using System.IO;

public class KORNWPServer : ProcBehaviour {
	public static KORNWPServer _;
	/// <summary>
	/// Protocol tags: tick goes before each outgoing frame, and frameStart, input and frameEnd are
	/// expected from the peer.
	/// </summary>
	public static class q {
		public static Hash	frameStart	= ID.Hash("frameStart");
		public static Hash	tick		= ID.Hash("tick");
		public static Hash	frameEnd	= ID.Hash("frameEnd");
		public static Hash	input		= ID.Hash("input");
	}

	/// <summary>
	/// Refilled from Input.touches at the top of each Update, so SendFrame sends the same set that
	/// Update counted.
	/// </summary>
	List<Touch> touches = new List<Touch>();

	// Use this for initialization
	void Start () {
		_ = this;
		AddProc(_Base_());
	}
	
	private Vector2 arrowStart;
	private Vector2 arrowEnd;
	private int touchcount;
	int count = 0;
	bool toggle = false;

	 // Update is called once per frame
	void Update () {
		count++;
		if(count%60==0)
			Debug.Log(" "+(count/60)+" "+frameCount+" "+remoteFrameCount+" "+(frameCount-remoteFrameCount));
		touches.Clear();
		foreach(Touch touch in Input.touches)
		{
			touches.Add(touch);
		}
		// toggle makes touchcount rise once per contact: it increments only when touches appear
		// after an Update that had none.
		if(touches.Count > 0)
		{
			if(!toggle)Debug.Log("                  "+(++touchcount));
			toggle = true;
		}
		else
			toggle = false;

		// An IOException, as from a dropped socket, becomes an Exit message that ends the session;
		// any other exception is logged and rethrown.
		try {
		ProcExec();
		}
		catch(System.Exception e)
		{
			if(e is System.IO.IOException)
			{
				Debug.Log("Disconnection or network error");
				SendMessage(procThread, new Exit());
			}
			else
			{
				Debug.Log("EXCEPTION: " + e.GetType());
				throw;
			}
		}
	}



	IEnumerable _Receive_(Connection connection)
	{
		yield return initialised;
		var data = new ProcThread.ReturnValue<byte[]>(new byte[16]);
		while(Loop())
		{
			// Only the first 4 bytes go through _ReadData_, which yields while no data is
			// available; the rest of the frame is read straight from br.
			yield return Reader._ReadData_(connection.br, data, 4);
			Hash h = System.BitConverter.ToInt32(data.value, 0);
			if(h!=q.frameStart)
				throw new System.Exception("Expectiing *frame*");
			remoteFrameCount = connection.br.ReadInt32();
			// Records repeat until frameEnd. An input record holds two arrow points, the stick
			// vector and one button flag, and any other tag throws.
			while(true)
			{
				h = connection.br.ReadInt32();
				if(h==q.frameEnd)
					break;
				if(h==q.input)
				{
					arrowStart = connection.br.ReadVector2();
					arrowEnd = connection.br.ReadVector2();
					Bridge.Development.stick = connection.br.ReadVector2();
					Bridge.Development.button = connection.br.ReadBoolean();
				}
				else
					throw new System.Exception("Not implemented");
			}
			// Keeps a gap of 2 frames. Ahead by more than 2, it reads the next frame at once;
			// ahead by less, it yields twice; at exactly 2, it yields once. With frameCount 10 and
			// remote 9 the gap is 1, so it yields twice.
			int lag = 2;
			if(frameCount - remoteFrameCount > lag)
			{
			}
			else if(frameCount - remoteFrameCount < lag)
			{
				yield return null;
				yield return null;
			}
			else
				yield return null;
		}

	}
	/// <summary>
	/// A socket that polls readable with nothing available has been closed by the peer; a
	/// SocketException also counts as disconnected.
	/// </summary>
	public static bool IsConnected(System.Net.Sockets.Socket socket)
	{
		try
		{
			return !(socket.Poll(1, System.Net.Sockets.SelectMode.SelectRead) && socket.Available == 0);
		} catch(System.Net.Sockets.SocketException) { return false; }
	}

	/// <summary>
	/// Layout after the tick tag: frame number, mouse position, left and right buttons, touch
	/// count, then fingerId, phase as int and position for each touch.
	/// </summary>
	void SendFrame(Connection connection)
	{
		connection.bw.Write(frameCount);
		Vector2 mousePosition = Input.mousePosition;
		bool buttonLeft = Input.GetMouseButton(0);
		bool buttonRight = Input.GetMouseButton(1);
		connection.bw.Write(mousePosition);
		connection.bw.Write(buttonLeft);
		connection.bw.Write(buttonRight);
		connection.bw.Write(touches.Count);
		foreach(Touch touch in touches)
		{
			connection.bw.Write(touch.fingerId);
			connection.bw.Write((int)touch.phase);
			connection.bw.Write(touch.position);
		}
		connection.bw.Flush();
	}
	IEnumerable _Process_(Connection connection)
	{
		yield return initialised;
		procThread.AddThread(new ProcThread(_Receive_(connection)));
		while(Loop())
		{
			if(!IsConnected(connection.socket))
				yield break;
			float delta = frameCount - remoteFrameCount;
			try {
			Sender.Send(connection.bw, q.tick);
			// Incremented before SendFrame writes it, so the first frame sent carries 1.
			frameCount++;
			SendFrame(connection);
			}
			catch
			{
				break;
			}
			yield return null;
		}
	}
	/// <summary>
	/// Shared by _Process_, which advances frameCount, and _Receive_, which sets remoteFrameCount;
	/// _Base_ zeroes both for each new client.
	/// </summary>
	static int frameCount;
	static int remoteFrameCount;

	class Exit : ProcMessage { }

	IEnumerable _Base_()
	{
		yield return initialised;
		On(typeof(Exit), delegate
		{ 
			TerminateSubProc();
			return true;
		});
		var connection = new Connection();
		while(Loop())
		{
			// Each pass serves one client: a fresh Connection is filled by _Listen_ and used by
			// _Process_. Afterwards its writer, reader, socket, stream and listener are closed, so
			// the next _Listen_ can bind the port again.
			frameCount = 0;
			remoteFrameCount = 0;
			connection = new Connection();
			yield return Server._Listen_(new ProcThread.ReturnValue<Connection>(connection));
			yield return _Process_(connection);
			connection.bw.Close();
			connection.br.Close();
			connection.socket.Close();
			connection.ns.Close();
			connection.listener.Close();
		}
	}

	static Material lineMaterial;
	/// <summary>
	/// Built once: the built-in colored shader with alpha blending, no culling and no depth writes,
	/// hidden and not saved.
	/// </summary>
	static void CreateLineMaterial() {
		if( !lineMaterial ) {
			Shader shader = Shader.Find("Hidden/Internal-Colored");
			lineMaterial = new Material( shader );
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			lineMaterial.SetInt( "_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha );
			lineMaterial.SetInt( "_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha );
			lineMaterial.SetInt( "_Cull", (int)UnityEngine.Rendering.CullMode.Off );
			lineMaterial.SetInt( "_ZWrite", 0 );
		}
	}
	public void OnRenderObject() {
		int numSteps = 100;
		float radius = 100f;
		
		CreateLineMaterial();
		lineMaterial.SetPass( 0 );

		GL.PushMatrix();
		// Pixel matrix, so radius 100 means 100 screen pixels around arrowStart.
		GL.LoadPixelMatrix();
		GL.Begin(GL.LINES);

		GL.Color(Color.white);		
		
		// -1000 means no previous point, so the first sample only sets prevAngle; each later one
		// draws a segment from the previous angle, which advances 2π/100 per step.
		float prevAngle = -1000f;
		for(int i=0; i<numSteps; ++i){
			float s = (float)i/(float)numSteps;
			float a = s*3.1415927f*2;
			if(prevAngle!=-1000f)
			{
				GL.Vertex3(Mathf.Cos(prevAngle)*radius + arrowStart.x, Mathf.Sin(prevAngle)*radius + arrowStart.y, 0);
				GL.Vertex3(Mathf.Cos(a)*radius + arrowStart.x, Mathf.Sin(a)*radius + arrowStart.y, 0);
			}
			prevAngle = a;
			
		}
		GL.Vertex(arrowStart);
		GL.Vertex(arrowEnd);
		
		GL.End();
		GL.PopMatrix();
		
	}
	List<int> keyEvents = new List<int>();
	void OnGUI()
	{
		Event e = Event.current;
		if (e.isKey && e.keyCode != KeyCode.None) 
		{
		    // Packs a key event: modifiers shifted left by 10, key code in the low bits, and bit 9
		    // set on key up. Key code 97 released with no modifiers gives 97 | 512 = 609.
		    int v = ((int)e.modifiers << 10) | ((int)e.keyCode);
		    if (e.type == EventType.keyDown || e.type == EventType.keyUp) 
		    {
		        if (e.type == EventType.keyUp) v |= 1<<9;
		        keyEvents.Add(v);
		    }
		}
	}
}
