/*
 * Defines frame-stamped game events that write themselves to a binary stream as an int type tag
 * followed by the frame and their own fields. DeserialiseByType reads the tag, creates the
 * matching empty event and lets Populate read the rest, so each Populate must read fields in the
 * same order its Serialise wrote them. The file also holds extension helpers over a turn-based
 * input channel and an immutable per-frame input record.
 */
using System;
using System.IO;
using UnityEngine;

public abstract class EventMessage : ProcMessage
{
    public int frame;

    public abstract void Serialise(BinaryWriter bw);
    public abstract void Populate(BinaryReader br);

    /// <summary>
    /// Any negative triggerFrame, not only -1, takes Frame.frameCount at the moment the event is
    /// constructed.
    /// </summary>
    public EventMessage(int triggerFrame) //-1 == at the next frame
    {
        frame = (triggerFrame >= 0) ? triggerFrame : Frame.frameCount;
    }

    /// <summary>
    /// The tag has already been consumed when Populate runs, which is why no Populate reads it; an
    /// unknown tag returns null after reading only those 4 bytes.
    /// </summary>
    public static EventMessage DeserialiseByType(BinaryReader br)
    {
        GameEventType eventType = (GameEventType)br.ReadInt32();
        EventMessage em = null;
        switch (eventType)
        {
            case GameEventType.TELEPORT_BALL:
                em = new GameEvent_TeleportBall();
                em.Populate(br);
                break;

            case GameEventType.FORCE_CLOCK:
                em = new GameEvent_ForceClock();
                em.Populate(br);
                break;

            case GameEventType.CHANGE_SCORE:
                em = new GameEvent_ChangeScore();
                em.Populate(br);
                break;
        }

        return em;
    }
}

public static class TurnBasedInputChannelExtensions
{
    /// <summary>
    /// Throws InvalidOperationException whenever TryGetNextFrame returns false, instead of
    /// returning an empty array.
    /// </summary>
    public static TInput[] GetNextFrame<TInput>(this ITurnBasedInputChannel<TInput> channel)
    {
        TInput[] frame;
        if (channel.TryGetNextFrame(out frame))
            return frame;
        else
            throw new InvalidOperationException("All players have not yet given their input for the next frame.");
    }

    /// <summary>
    /// Discards the inputs and throws in the same case as GetNextFrame.
    /// </summary>
    public static void MoveToNextFrame<TInput>(this ITurnBasedInputChannel<TInput> channel)
    {
        channel.GetNextFrame();
    }


    public static bool TryMoveToNextFrame<TInput>(this ITurnBasedInputChannel<TInput> channel)
    {
        TInput[] frame;
        return channel.TryGetNextFrame(out frame);
    }
}


/// <summary>
/// Read-only axes and packed button bits for one input; the constructor has to assign all three
/// fields.
/// </summary>
public struct InputState
{
    public readonly float AxisX;
    public readonly float AxisY;

    // encoded button state
    //        8  n  4  b
    //        6  m  5  v
    //        2 1 3  A c
    public readonly short Buttons;

    public InputState(float axisX, float axisY, short buttons)
    {
        AxisX = axisX;
        AxisY = axisY;
        Buttons = buttons;
    }
}

/// <summary>
/// Written as 24 bytes: tag, frame and side as 4-byte ints, then x, y and z as 4-byte floats.
/// </summary>
public class GameEvent_TeleportBall : EventMessage
{
    public Bridge.Side lastTouchSide;
    public Vector3 targetPos;

    /// <summary>
    /// Passing 0 to the base constructor avoids reading Frame.frameCount; Populate overwrites the
    /// frame anyway.
    /// </summary>
    public GameEvent_TeleportBall()
        : base(0)
    {
        lastTouchSide = Bridge.Side.home;
        targetPos = Vector3.zero;
    }

    public GameEvent_TeleportBall(Vector3 target, Bridge.Side lastTouch, int frame)
        : base(frame)
    {
        targetPos = target;
        lastTouchSide = lastTouch;
    }

    public override void Serialise(BinaryWriter bw)
    {
        bw.Write((int)GameEventType.TELEPORT_BALL);
        bw.Write(frame);
        bw.Write((int)lastTouchSide);
        bw.Write(targetPos.x);
        bw.Write(targetPos.y);
        bw.Write(targetPos.z);
    }

    /// <summary>
    /// Reads frame, side and the three coordinates in the order Serialise wrote them after the tag.
    /// </summary>
    public override void Populate(BinaryReader br)
    {
        frame = br.ReadInt32();
        lastTouchSide = (Bridge.Side)br.ReadInt32();
        targetPos.x = br.ReadSingle();
        targetPos.y = br.ReadSingle();
        targetPos.z = br.ReadSingle();
    }
}

/// <summary>
/// Written as 13 bytes: tag, frame and clockTimeSec as ints, then endMatch as a one-byte bool.
/// </summary>
public class GameEvent_ForceClock : EventMessage
{
    public int clockTimeSec;
    public bool endMatch;

    public GameEvent_ForceClock()
    : base(0)
    {
        clockTimeSec = 0;
        endMatch = false;
    }

    public GameEvent_ForceClock(int remainingTime, bool end, int frame)
    : base(frame)
    {
        clockTimeSec = remainingTime;
        endMatch = end;
    }

    public override void Serialise(BinaryWriter bw)
    {
        bw.Write((int)GameEventType.FORCE_CLOCK);
        bw.Write(frame);
        bw.Write(clockTimeSec);
        bw.Write(endMatch);
    }

    public override void Populate(BinaryReader br)
    {
        frame = br.ReadInt32();
        clockTimeSec = br.ReadInt32();
        endMatch = br.ReadBoolean();
    }
}

/// <summary>
/// Written as 13 bytes, with home before delta, so Populate reads the bool before the int.
/// </summary>
public class GameEvent_ChangeScore : EventMessage
{
    public int delta;
    public bool home;

    public GameEvent_ChangeScore()
        : base(0)
    {
        delta = 0;
        home = true;
    }

    public GameEvent_ChangeScore(bool home, int delta, int frame)
        : base(frame)
    {
        this.delta = delta;
        this.home = home;
    }

    /// <summary>
    /// Swapping the home and delta writes here without changing Populate would misread every stored
    /// score event.
    /// </summary>
    public override void Serialise(BinaryWriter bw)
    {
        bw.Write((int)GameEventType.CHANGE_SCORE);
        bw.Write(frame);
        bw.Write(home);
        bw.Write(delta);
    }

    public override void Populate(BinaryReader br)
    {
        frame = br.ReadInt32();
        home = br.ReadBoolean();
        delta = br.ReadInt32();
    }
}
