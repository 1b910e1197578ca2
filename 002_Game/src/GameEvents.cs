/*
 * Declares the consumer and source contracts of TelemetryRecorder and a GameEvents source that
 * stores the messages EventsManager holds in a fixed in-memory buffer and later replays them. In
 * record mode Record serialises the current message. In playback mode Playback feeds deserialised
 * messages back into EventsManager, and Verify compares the replayed event with the current one.
 */
using System;

public partial class TelemetryRecorder
{
    /// <summary>
    /// Receives each item of type T that a Source passes to CallHandlers.
    /// </summary>
    public interface IConsumer<T>
    {
        void OnTelemetryRecorded(T telemetry);
    }

    public interface ISource
    {
        // Generalised interface for data that can be recorded : DONT DEPEND ON T
        int length { get; }
        string name { get; }
        string info { get; }

        // playback and recording
        void Record();
        /// <summary>
        /// Returns false once the recorded data is used up, so callers can tell the end of playback
        /// from a replayed step.
        /// </summary>
        bool Playback();
        bool Verify();
        void SetRecordMode();
        void SetPlaybackMode();
        void SetPlaybackMode(bool pm);
        void Save(System.IO.BinaryWriter bw);
        void Load(System.IO.BinaryReader br);
        void Flush();
    }

    public class GameEvents : Source<EventMessage>
    {
        EventMessage currentEvent;

        public GameEvents()
        {
            name = "GameEvents";
            // MemoryStream over a fixed array cannot grow, so recording more than 432000 bytes
            // makes the writes throw.
            bdata = new byte[432000];
            mstream = new System.IO.MemoryStream(bdata);
        }

        public override void Record()
        {
            if (bw == null)
                throw new Exception("Can only record when in record mode");

            // Frames with no pending message write nothing, so the recording only holds real
            // events.
            if (EventsManager.eventMessage != null)
            {
                EventsManager.eventMessage.Serialise(bw);
                // Length tracks the writer position, so Playback and Save later read exactly the
                // bytes written so far.
                length = (int)bw.BaseStream.Position;
            }
        }

        public override bool Playback()
        {
            if (br == null)
                throw new Exception("Can only playback when in playback mode");

            // Stops at the recorded length rather than the end of the buffer, which is larger and
            // mostly unused.
            if (br.BaseStream.Position >= length)
                return false;

            // Only injects a new event when EventsManager has none pending, so a replayed event is
            // not overwritten before it is handled.
            if (EventsManager.eventMessage == null)
            {
                currentEvent = EventMessage.DeserialiseByType(br);
                if (currentEvent != null)
                    EventsManager.AddEvent(currentEvent);
                else
                    throw new System.Exception("Invalid event found in the telemetry");
            }
            
            return true;
        }

        public override bool Verify()
        {
            // An exhausted recording counts as verified, so checks past the end never fail.
            if (!Playback())
                return true;

            bool verified = currentEvent == EventsManager.eventMessage;
            if (!verified)
                info = name + ": " + currentEvent.ToString() + " vs. " + EventsManager.eventMessage.ToString();
            return verified;
        }
    }
}
