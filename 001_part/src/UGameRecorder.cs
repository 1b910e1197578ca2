/*
 * Keeps a rolling buffer of per-step snapshots of registered targets and plays it back. While not
 * replaying, each StepUpdate saves every target's state into a frame stamped with
 * Platform.gameTime. Once the buffer spans REPLAY_DURATION seconds, the oldest frame is recycled.
 * StartReplay saves each recorded object's live state, and each later StepUpdate restores one
 * frame in order. After the last frame, StopReplay puts the saved states back and calls the
 * callback. The single instance is created lazily through _.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class ReplayFrame {
	public float frameTime = 0.0f;
	
	/// <summary>
	/// MAX_TARGETS is only the initial capacity; nothing caps the count.
	/// </summary>
	public List<FrameStateRecord> frameRecords = new List<FrameStateRecord>(UGameRecorder.MAX_TARGETS);

	public ReplayFrame() {
	}
	
	public override string ToString () {
		return string.Format("[t: {0}] recorded state of {1} objects", frameTime, (frameRecords != null) ? frameRecords.Count : 0);
	}
}


public class UGameRecorder {
	/// <summary>
	/// Static scratch list that StartReplay clears and refills with the distinct targets found in
	/// the buffer.
	/// </summary>
	static List<IRecordable> targetsBuffer = new List<IRecordable>(UGameRecorder.MAX_TARGETS);

    static UGameRecorder _instance = null;
    public static UGameRecorder _ {
        get {
            if (_instance == null) {
                _instance = new UGameRecorder();
            }
            return _instance;
        }
    }

    public const float REPLAY_DURATION = 7f;
    /// <summary>
    /// Used only as initial list capacity; AddToTargets checks no limit.
    /// </summary>
    public const int MAX_TARGETS = 26;

    /// <summary>
    /// Frames in time order, oldest first.
    /// </summary>
    LinkedList<ReplayFrame> m_records;
    /// <summary>
    /// Null when not replaying; during a replay, points at the next frame to restore.
    /// </summary>
    LinkedListNode<ReplayFrame> m_currentFrame;
    OnReplayComplete m_onComplete;
	
	private UGameRecorder() {
		//this class is, as is, a singleton
		m_records = new LinkedList<ReplayFrame>();
		m_targets = new List<IRecordable>(MAX_TARGETS);
		m_currentFrame = null;
		m_onReplayStartState = new List<FrameStateRecord>(MAX_TARGETS);
		m_onComplete = null;
	}
	
	public float recordsDuration {
		get {
			// Fewer than two frames count as zero duration.
			if ( m_records == null || m_records.Count <= 1 )
				return 0.0f;
	
			// For example, a first frame at 10.0 and a last at 17.2 give 7.2, so the next
			// recording step recycles the oldest frame.
			return m_records.Last.Value.frameTime - m_records.First.Value.frameTime;
		}
	}


    public bool replaying {
        get {
            return (m_currentFrame != null);
        }
    }

    List<IRecordable> m_targets = new List<IRecordable>();
    List<FrameStateRecord> m_onReplayStartState = new List<FrameStateRecord>();

    float replaySpeed = 1f;
	
	public void StepUpdate() {
        if (replaying) {
            ReplayFrame frame = m_currentFrame.Value;
            // Exactly one frame is restored per call, whatever its timestamp, with the frame time
            // and replaySpeed passed to each target.
            for (int i = 0; i < frame.frameRecords.Count; i++) {
                FrameStateRecord snapshot = frame.frameRecords[i];
                snapshot.target.RestoreState(snapshot, frame.frameTime, replaySpeed);
            }

            m_currentFrame = m_currentFrame.Next;

            // Running past the last frame ends the replay in the same step that restored it.
            if (m_currentFrame == null) {
                StopReplay();
            }
        } else {
            // With no targets, nothing is recorded and the buffer keeps its frames.
            if (m_targets.Count > 0) {
                ReplayFrame frame;

                // At or past the limit, the oldest frame object is removed, emptied and reused for
                // this step, so about one frame leaves as one arrives.
                if (recordsDuration >= REPLAY_DURATION) {
                    frame = m_records.First.Value;
                    m_records.RemoveFirst();
                    frame.frameRecords.Clear();
                } else {
                    frame = new ReplayFrame();
                }

                frame.frameTime = Platform.gameTime;

                for (int i = 0; i < m_targets.Count; i++) {
                    FrameStateRecord snapshot = m_targets[i].SaveState();
                    frame.frameRecords.Add(snapshot);
                }

                m_records.AddLast(frame);

            }
        }
    }

    public void AddToTargets(IRecordable target) {
        // A duplicate target is ignored, so each target is snapshotted once per frame.
        if (m_targets.Contains(target)) {
            return;
        }

        m_targets.Add(target);
    }

    public void RemoveFromTargets(IRecordable target) {
        // Snapshots already in the buffer keep this target, so it still takes part in the next
        // replay.
        m_targets.Remove(target);
    }

    public void StartReplay(OnReplayComplete callback) {
        replaySpeed = 1f;
		
        // With an empty buffer the callback runs at once, and no replay starts.
        if (m_records.Count <= 0) {
            if (callback != null) {
                callback();
            }
            return;
        }

        targetsBuffer.Clear();

        // Targets are gathered from the frames rather than from m_targets, so this includes ones
        // removed since they were recorded.
        foreach (ReplayFrame eachFrame in m_records) {
            for (int j = 0; j < eachFrame.frameRecords.Count; j++) {
                FrameStateRecord record = eachFrame.frameRecords[j];
				
                if (!targetsBuffer.Contains(record.target)) {
                    targetsBuffer.Add(record.target);
                }
            }
        }

        // Live states are saved before any frame is restored, and each target is told the replay
        // is starting.
        m_onReplayStartState.Clear();
        for (int i = 0; i < targetsBuffer.Count; i++) {
            IRecordable target = targetsBuffer[i];

            //record our current state so we can restore when replay ends
            m_onReplayStartState.Add(target.SaveState());

            target.OnReplayStart();
        }

        // replaying turns true here; the first frame is applied on the next StepUpdate.
        m_currentFrame = m_records.First;

        m_onComplete = callback;
        RecordIcon._.Show();
    }

    public void StopReplay() {
        // Cleared first, so replaying is already false while targets restore and the callback
        // runs.
        m_currentFrame = null;

        for (int i = 0; i < m_onReplayStartState.Count; i++) {
            FrameStateRecord snapshot = m_onReplayStartState[i];

            // Each target gets its pre-replay state back at the current game time, then
            // OnReplayEnd.
            snapshot.target.RestoreState(snapshot, Platform.gameTime, replaySpeed);

            snapshot.target.OnReplayEnd();
        }

        if (m_onComplete != null) {
            m_onComplete();
        }

        RecordIcon._.Hide();
    }

    /// <summary>
    /// Drops a replay in progress without restoring states or calling its callback, and also
    /// forgets every target.
    /// </summary>
    public void Reset() {
        m_records.Clear();

        m_targets.Clear();

        m_currentFrame = null;

        m_onReplayStartState.Clear();
        m_onComplete = null;

        replaySpeed = 1f;
		
        if (RecordIcon._ != null) {
            RecordIcon._.Hide();
        }
    }

    #region Recorder logging
    const string logFile = "GameRecorder.log";
    static bool firstLog = true;

    /// <summary>
    /// Calls to Log stay in the build only when BUILD_RELEASE, DEBUG_FACILITIES or BUILD_DEBUG is
    /// defined; either way the body does nothing.
    /// </summary>
    [Conditional ("BUILD_RELEASE")]
    [Conditional ("DEBUG_FACILITIES")]
    [Conditional("BUILD_DEBUG")]
    public static void Log(string msg) {
    }

    #endregion
}
