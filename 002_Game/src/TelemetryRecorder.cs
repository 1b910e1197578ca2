/*
 * Base class for telemetry sources: each one owns a byte buffer wrapped in a MemoryStream and
 * switches between a writer and a reader over that same stream. SetRecordMode and SetPlaybackMode
 * rewind the stream and swap the active accessor. Save and Load copy the recorded bytes to or from
 * an external stream with a name and length header. Registered consumers are called in
 * registration order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;


//A demo, editable, replayable, testable, verifiable game
public partial class TelemetryRecorder
{
    public abstract class Source<T> : ISource
    {
        protected List<IConsumer<T>> m_handlers;

        /// <summary>
        /// Backing array for mstream; Save and Load read and write it directly by offset.
        /// </summary>
        protected byte[] bdata;
        protected MemoryStream mstream;
        protected BinaryWriter bw;
        protected BinaryReader br;

        public Source()
        {
            m_handlers = new List<IConsumer<T>>();
        }

        // Generic R/W
        public int length { get; protected set; }
        public string name { get; protected set; }
        public string info { get; protected set; }
        public abstract void Record();
        public abstract bool Playback();
        public abstract bool Verify();
        
        public void SetRecordMode()
        {
            // Closing the reader also drops any writer left open, so only one accessor survives a
            // switch.
            if (br != null)
            {
                br.Close();
                br = null;

                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }
            }

            // Writers are created with leaveOpen true, so closing them never closes mstream. A
            // writer that is already open is kept, and its position is not rewound.
            if (bw == null)
            {
                mstream.Seek(0, SeekOrigin.Begin);
                bw = new BinaryWriter(mstream, new UTF8Encoding(), true);
            }
        }

        public void SetPlaybackMode(bool pm)
        {
            if (pm)
                SetPlaybackMode();
            else
                SetRecordMode();
        }

        public void SetPlaybackMode()
        {
            if (bw != null)
            {
                bw.Close();
                bw = null;

                if (br != null)
                {
                    br.Close();
                    br = null;
                }
            }

            // Only a new reader starts at offset 0; calling this again while already in playback
            // keeps the current read position.
            if (br == null)
            {
                mstream.Seek(0, SeekOrigin.Begin);
                br = new BinaryReader(mstream, new UTF8Encoding(), true);
            }
        }

        public void Save(BinaryWriter savebw)
        {
            if (bw == null)
                throw new Exception("Can only save when in record mode");

            // Saved layout is the name string, an Int32 length, then that many raw bytes from the
            // start of bdata.
            length = (int)bw.BaseStream.Position;
            savebw.Write(name);
            savebw.Write(length);
            savebw.Write(bdata, 0, length);
        }

        public void Load(BinaryReader loadbr)
        {
            if (br == null)
                throw new Exception("can only load when in playback mode");

            name = loadbr.ReadString();
            length = loadbr.ReadInt32();
            // The bytes are copied into bdata at offset 0 without moving the reader; a length
            // larger than bdata makes CopyTo throw.
            byte[] fromstream = loadbr.ReadBytes(length);
            fromstream.CopyTo(bdata, 0);
        }

        public void Flush()
        {
            if (mstream != null)
                mstream.Flush();

            if (bw != null)
                bw.Flush();
        }

        // Event handling
        public void RegisterHandler(IConsumer<T> handler)
        {
            // Contains uses equality, so registering the same handler twice has no effect.
            if (!m_handlers.Contains(handler))
            {
                m_handlers.Add(handler);
            }
        }

        public void CallHandlers(T telemetry)
        {
            // Handlers run in the order they were registered.
            for (int i = 0; i < m_handlers.Count; i++)
            {
                if (m_handlers != null)
                {
                    m_handlers[i].OnTelemetryRecorded(telemetry);
                }
            }
        }
    }
}
