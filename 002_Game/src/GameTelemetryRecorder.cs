/*
 * Telemetry source that stores the ball position as three values per sample in a buffer
 * preallocated for 108000 samples of 12 bytes. It replays one sample per Playback call and
 * compares each replayed position exactly against the live ball.
 */
using System;
using System.IO;
using UnityEngine;
using Torteren.Base;
using Torteren.Platform.Unity;
using Game;

public class GameTelemetryRecorder
{
	public class Ball : TelemetryRecorder.Source<Vector3>
	{
		Game.Ball ball;
		public Ball(Game.Ball ball)
		{
			name = "Ball";
			this.ball = ball;
			bdata = new byte[108000*12];
			mstream = new MemoryStream(bdata);
		}
		
		public override void Record()
		{
			if(bw == null)
				throw new Exception("Can only record when in record mode");
			
			var pos = ball.pos;
			bw.Write(pos.x.AsInt());
			bw.Write(pos.y.AsInt());
			bw.Write(pos.z.AsInt());
			
			// length marks the end of recorded data, which is where Playback stops.
			length = (int)bw.BaseStream.Position;
		}
		
		public override bool Playback()
		{
			if(br.BaseStream.Position >= length)
				return false;
			if(br == null)
				throw new Exception("Can only playback when in playback mode");
			
			float x = br.ReadUInt32().AsFloat();
			float y = br.ReadUInt32().AsFloat();
			float z = br.ReadUInt32().AsFloat();
			
			receivedPos = new Vector3(x, y, z);
			return true;
		}
		
		public override bool Verify()
		{
			// Running past the recorded data counts as a match.
			if(!Playback())
				return true;
			var res = (receivedPos == ball.pos);
			if(!res)
				info = name+": "+receivedPos.ToString("F8")+" vs. "+ball.pos.ToString("F8");
			return res;
		}
		
		private Vector3 receivedPos;
	}
}
