using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A controller channel that records, each step, the input of the controller it listens to (the
/// stick and the buttons the match replays), and plays such a recording back one step at a time.
/// Its data is a step count, then per step the stick's x and z and the buttons as bits.
/// </summary>
public class ControllerRecorder : IController {
	/// <summary>The actions kept: those the match reads from the recorder in playback.</summary>
	static readonly InputActions[] recordedButtons = {
		InputActions.shoot, InputActions.previousTactic, InputActions.nextTactic, InputActions.offerFriendly, InputActions.gesture
	};
	const int BytesPerStep = 12;

	struct Step {
		public float x, z;
		public int buttons;
	}

	readonly List<Step> steps = new List<Step>();
	IController source;
	bool playing;
	int position = -1;

	/// <summary>The controller number and side this channel carries.</summary>
	public int controllerIndex { get; private set; }
	public Bridge.Side side { get; private set; }

	public void Info(int controllerIndex, Bridge.Side side) {
		this.controllerIndex = controllerIndex;
		this.side = side;
	}

	/// <summary>Starts recording the given controller, from an empty recording.</summary>
	public void Record(IController source) {
		this.source = source;
		playing = false;
		steps.Clear();
		position = -1;
	}

	/// <summary>Starts playing the recording from its first step.</summary>
	public void Playback() {
		playing = true;
		source = null;
		position = -1;
	}

	/// <summary>Records this step's input, or moves playback on to the next recorded step.</summary>
	public void StepUpdate() {
		if (playing) {
			position++;
			return;
		}
		if (source == null) return;
		Vector3 stick = source.GetStick(InputActions.STICKS);
		int bits = 0;
		foreach (var a in recordedButtons)
			if (source.GetButton(a)) bits |= 1 << (int)a;
		steps.Add(new Step { x = stick.x, z = stick.z, buttons = bits });
	}

	Step Current {
		get { return playing && position >= 0 && position < steps.Count ? steps[position] : default(Step); }
	}

	public bool GetButton(InputActions index) {
		return (Current.buttons & (1 << (int)index)) != 0;
	}

	public Vector3 GetStick(InputActions index) {
		Step s = Current;
		return new Vector3(s.x, 0f, s.z);
	}

	public int GetRecordedDataLength() {
		return 4 + steps.Count * BytesPerStep;
	}

	public void CopyDataToStream(BinaryWriter bw) {
		bw.Write(steps.Count);
		foreach (var s in steps) {
			bw.Write(s.x);
			bw.Write(s.z);
			bw.Write(s.buttons);
		}
	}

	public void CopyDataFromStream(BinaryReader br) {
		steps.Clear();
		int count = br.ReadInt32();
		if (count < 0) throw new InvalidDataException("Recorded input: bad step count " + count);
		for (int i = 0; i < count; i++)
			steps.Add(new Step { x = br.ReadSingle(), z = br.ReadSingle(), buttons = br.ReadInt32() });
		position = -1;
	}

	/// <summary>Forgets the recorded steps.</summary>
	public void Flush() {
		steps.Clear();
		position = -1;
	}
}
