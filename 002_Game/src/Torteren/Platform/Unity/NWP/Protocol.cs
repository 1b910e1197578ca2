/*
 * Batches commands into binary messages built in two fixed buffers. Start names a group, and Add
 * writes a command id followed by each argument through a per-type handler. Finish appends the
 * group as a frame to the final buffer: 4 bytes of group key, 4 bytes of payload length, then the
 * payload; it then resets the staging writer and the group. Commit takes everything gathered in
 * the final buffer as one transaction and resets it. All state is static, so only one group can be
 * open at a time.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Torteren.Platform.Unity.NWP
{
    using MyTypeHandler = Action<object>;

    public class Protocol
    {
        private static Torteren.Base.Hash group = Torteren.Base.Hash.None;
        /// <summary>
        /// A MemoryStream over a fixed array cannot expand, so a write past this capacity throws
        /// NotSupportedException.
        /// </summary>
        private const int MAXBUF = 1000000;
        private const int MAXBUFFINAL = 1000000;

        //MemoryStream stops writing if the buffer is exceeded.
        // Its not a file system based buffer

        private static int bufferLength = 0;
        public static byte[] currentBuffer = null;

        private static byte[] buffer = new byte[MAXBUF];
        private static byte[] bufferFinal = new byte[MAXBUFFINAL];

        private static MemoryStream memoryStream = new MemoryStream(buffer);
        private static BinaryWriter binaryWriter = new BinaryWriter(memoryStream);

        //This is for commands that require to be sent together with distinct sub blocks
        private static MemoryStream memoryStreamFinal = new MemoryStream(bufferFinal);
        private static BinaryWriter binaryWriterFinal = new BinaryWriter(memoryStreamFinal);

        /// <summary>
        /// Add looks handlers up by exact runtime type, so any other type, such as double, has no
        /// entry and makes Add throw.
        /// </summary>
        private static Dictionary<Type, MyTypeHandler> typeHandler = new Dictionary<Type, MyTypeHandler>
        {
            {typeof(bool), bool_Handler},
            {typeof(Torteren.Base.Hash), hash_Handler},
            {typeof(float), float_Handler},
            {typeof(int), int_Handler},
            {typeof(Torteren.Platform.Unity.NWP.Types.Vector3), Vector3_Handler},
            {typeof(Torteren.Platform.Unity.NWP.Types.Color), Color_Handler},
            {typeof(Torteren.Platform.Unity.NWP.Types.Screen_instance), Screen_Handler}
        };

        //command group, These get executed in order
        [Conditional("USE_NWP")]
        public static void Finish()
        {
            // Position gives how many bytes this group wrote since the staging stream was last
            // recreated.
            bufferLength = (int)binaryWriter.BaseStream.Position;
            if (bufferLength > 0)
            {
                // A group holding one int command id and one float argument has an 8-byte payload,
                // so currentBuffer is 16 bytes.
                currentBuffer = new byte[bufferLength + 8];
                // BitConverter uses machine byte order, which is little-endian on common
                // platforms.
                byte[] groupBytes = BitConverter.GetBytes((int)group);
                byte[] length = BitConverter.GetBytes(bufferLength);

                Array.Copy((Array)groupBytes, 0, (Array)currentBuffer, 0, 4);
                Array.Copy((Array)length, 0, (Array)currentBuffer, 4, 4);
                Array.Copy((Array)buffer, 0, (Array)currentBuffer, 8, bufferLength);

                binaryWriterFinal.Write(currentBuffer, 0, currentBuffer.Length);
            }
            else
            {
                currentBuffer = new byte[0];
            }
            // Closing the writer closes its stream too; a new stream over the same array starts
            // again at offset 0, and old bytes are overwritten.
            binaryWriter.Flush();
            binaryWriter.Close();
            memoryStream.Close();
            memoryStream = new MemoryStream(buffer);
            binaryWriter = new BinaryWriter(memoryStream);
            group = Torteren.Base.Hash.None;
        }

        //one or more command groups sent as 1 transaction
        public static void Commit()
        {
            // Position, not the array size, bounds the bytes taken for this transaction.
            int bufferFinalLength = (int)binaryWriterFinal.BaseStream.Position;
            byte[] sendBuffer = new byte[bufferFinalLength];
            Array.Copy((Array)bufferFinal, 0, sendBuffer, 0, bufferFinalLength);

            memoryStreamFinal.Flush();
            binaryWriterFinal.Close();
            memoryStreamFinal.Close();
            memoryStreamFinal = new MemoryStream(bufferFinal);
            binaryWriterFinal = new BinaryWriter(memoryStreamFinal);
            group = Torteren.Base.Hash.None;
        }

        /// <summary>
        /// With USE_NWP undefined, calls to Start, Add and Finish are removed at compile time, but
        /// Commit still runs.
        /// </summary>
        [Conditional("USE_NWP")]
        public static void Start(Torteren.Base.Hash key)
        {
            // Throws if a group is still open, that is, if neither Finish nor Commit has run since
            // the last Start.
            if (group != Torteren.Base.Hash.None)
                throw new SystemException("Already in progress");

            group = key;
        }

        [Conditional("USE_NWP")]
        public static void Add(int comid, params object[] args)
        {
            binaryWriter.Write(comid);
            foreach (object arg in args)
            {
                // A null argument throws here, since GetType needs an instance.
                if (!typeHandler.ContainsKey(arg.GetType()))
                    throw new Exception("no handler for " + arg.GetType());

                typeHandler[arg.GetType()](arg);
            }
        }

        public static void LogBufferStart()
        {
            string outBuffer = string.Empty;
            for (int i = 0; i < 4; i++)
            {
                outBuffer += buffer[i] + " ";
            }
        }

        private static void bool_Handler(object o) { binaryWriter.Write((bool)o); }
        /// <summary>
        /// A hash is written as its int value.
        /// </summary>
        private static void hash_Handler(object o) { binaryWriter.Write((int)(Torteren.Base.Hash)o); }
        private static void float_Handler(object o) { binaryWriter.Write((float)o); }
        private static void int_Handler(object o) { binaryWriter.Write((int)o); }
        private static void Vector3_Handler(object o) 
        {
            // Components are written in x, y, z order, and colours below in r, g, b, a order.
            binaryWriter.Write(((Types.Vector3)o).x);
            binaryWriter.Write(((Types.Vector3)o).y);
            binaryWriter.Write(((Types.Vector3)o).z);
        }

        private static void Color_Handler(object o)
        {
            binaryWriter.Write(((Types.Color)o).r);
            binaryWriter.Write(((Types.Color)o).g);
            binaryWriter.Write(((Types.Color)o).b);
            binaryWriter.Write(((Types.Color)o).a);
        }

        private static void Screen_Handler(object o)
        {
            Exporter.Serialise(binaryWriter, (Types.Screen_instance)o);
        }
    }
}
