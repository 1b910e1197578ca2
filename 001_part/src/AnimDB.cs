/*
 * Holds animation records and contact records and moves them to and from a flat binary stream.
 * AnimDB.Serialize writes the animation count, each AnimInfo, the contact count and each
 * ContactInfo, then 4096 fixed 32-bit words. Deserialize reads back in the same order and stops
 * before those words. Each record type writes its own fields, so its Serialize and Deserialize
 * must keep the same field order and types. Round walks both lists and applies the Round extension
 * to every stored float and vector, with a factor of 100 except 1000 for contact times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AnimDB
{
    public class AnimInfo
    {
        public int hash;
        public string name;
        public float clipLength;
        public float ballReleaseTime;
        public Vector3[] rootMotion;
        public Vector3[] ballMotion;

        /// <summary>
        /// The record is written as the hash (4 bytes), the name as a length-prefixed string, the
        /// two floats, then each motion array as an Int32 count followed by x, y, z floats per
        /// point. For example, a clip with a 3-character ASCII name and 10 root and 10 ball samples
        /// takes 4+4+4+4+4+120+4+120 = 264 bytes. A null name throws in BinaryWriter.Write, and a
        /// null array fails at its Length.
        /// </summary>
        public void Serialize(BinaryWriter w)
        {
            w.Write(hash);
            w.Write(name);
            w.Write(clipLength);
            w.Write(ballReleaseTime);
            w.Write(rootMotion.Length);
            for (int i=0; i<rootMotion.Length; i++)
            {
                w.Write(rootMotion[i].x);
                w.Write(rootMotion[i].y);
                w.Write(rootMotion[i].z);
            }
            w.Write(ballMotion.Length);
            for (int i = 0; i < ballMotion.Length; i++)
            {
                w.Write(ballMotion[i].x);
                w.Write(ballMotion[i].y);
                w.Write(ballMotion[i].z);
            }
        }
        /// <summary>
        /// Overwrites every field with what the stream holds and allocates fresh arrays sized by
        /// the stored counts, so an existing AnimInfo can be reused.
        /// </summary>
        public void Deserialize(BinaryReader r)
        {
            hash = r.ReadInt32();
            name = r.ReadString();
            clipLength = r.ReadSingle();
            ballReleaseTime = r.ReadSingle();
            int len = r.ReadInt32();
            rootMotion = new Vector3[len];
            for (int i=0; i<len; ++i)
            {
                float x = r.ReadSingle();
                float y = r.ReadSingle();
                float z = r.ReadSingle();
                rootMotion[i] = new Vector3(x, y, z);
            }
            len = r.ReadInt32();
            ballMotion = new Vector3[len];
            for (int i = 0; i < len; ++i)
            {
                float x = r.ReadSingle();
                float y = r.ReadSingle();
                float z = r.ReadSingle();
                ballMotion[i] = new Vector3(x, y, z);
            }
        }
        public void Round()
        {
            clipLength = clipLength.Round(100f);
            ballReleaseTime = ballReleaseTime.Round(100f);

            for (int i=0; i<rootMotion.Length; ++i)
            {
                rootMotion[i] = rootMotion[i].Round(100f);
            }
            for (int i=0; i<ballMotion.Length; ++i)
            {
                ballMotion[i] = ballMotion[i].Round(100f);
            }
        }
    }

    public class ContactInfo
    {
        /// <summary>
        /// Bits of flags beside the contact type (1 and 2 the foot, 4 a touch that does not hold
        /// the ball, 8 the release): DEFLECTION marks a contact that can only parry, scored behind
        /// the catches; VESTIGIAL one the keeper's search leaves out.
        /// </summary>
        public enum Flag { DEFLECTION = 16, VESTIGIAL = 32 }

        public int animIdx;
        public float time;
        public Vector3 position;
        public int flags;
        /// <summary>
        /// Serialize never writes the debug counters, so a contact built by AnimDB.Deserialize
        /// starts them all at zero.
        /// </summary>
        public int debugChosenCount = 0;
        public int debugTooLateCount = 0;
        public int debugOutOfPlayCount = 0;
        public int debugFailCount = 0;
        public int debugDeflectionCount = 0;
        public int debugGoodCount = 0;

        /// <summary>
        /// Writes a fixed 24-byte record: animIdx, time, position x, y, z, then flags, which
        /// carries the Flag bits.
        /// </summary>
        public void Serialize(BinaryWriter w)
        {
            w.Write(animIdx);
            w.Write(time);
            w.Write(position.x);
            w.Write(position.y);
            w.Write(position.z);
            w.Write(flags);
        }
        public void Deserialize(BinaryReader r)
        {
            animIdx = r.ReadInt32();
            time = r.ReadSingle();
            position.x = r.ReadSingle();
            position.y = r.ReadSingle();
            position.z = r.ReadSingle();
            flags = r.ReadInt32();
        }
        /// <summary>
        /// Time gets a factor of 1000, while the position and all AnimInfo values get 100.
        /// </summary>
        public void Round()
        {
            time = time.Round(1000f);
            position = position.Round(100f);
        }
    }


    public List<AnimInfo> anims = new List<AnimInfo>();
    public List<ContactInfo> contacts = new List<ContactInfo>();


    public void Round()
    {
        for (int i=0; i<anims.Count; ++i)
        {
            anims[i].Round();
        }
        for (int i=0; i<contacts.Count; ++i)
        {
            contacts[i].Round();
        }
    }
    public void Dump()
    {
        for (int i = 0; i < anims.Count; ++i)
        {
        }
        for (int i = 0; i < contacts.Count; ++i)
        {
        }
    }

    /// <summary>
    /// Gets the size by serializing into a MemoryStream. The flushes come before Length is read, so
    /// any buffered bytes are counted. The result includes the 16384 trailing bytes: with both
    /// lists empty it is 4 + 4 + 16384 = 16392.
    /// </summary>
    public long SerializeDataLength()
    {
        long size = 0;
        using (MemoryStream output = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(output))
            {
                this.Serialize(writer);
                writer.Flush();
                output.Flush();
                size = writer.BaseStream.Length;
            }
        }
        return size;
    }
    public void Serialize(BinaryWriter w)
    {
        w.Write(anims.Count);
        for (int i=0; i<anims.Count; ++i)
        {
            anims[i].Serialize(w);
        }
        w.Write(contacts.Count);
        for (int i=0; i<contacts.Count; ++i)
        {
            contacts[i].Serialize(w);
        }
        // Writes 4096 copies of a constant uint (16384 bytes) after the records; Deserialize does
        // not read them.
        for (int i=0; i<4096; ++i)
        {
            w.Write(0xABCDEF01u);
        }
    }
    /// <summary>
    /// Both lists are cleared before reading, so a load replaces their contents rather than
    /// appending to them.
    /// </summary>
    public void Deserialize(BinaryReader r)
    {
        anims.Clear();
        int num = r.ReadInt32();
        for (int i=0; i<num; ++i)
        {
            AnimInfo info = new AnimInfo();
            info.Deserialize( r );
            anims.Add( info );
        }
        contacts.Clear();
        num = r.ReadInt32();
        for (int i=0; i<num; ++i)
        {
            ContactInfo info = new ContactInfo();
            info.Deserialize( r );
            contacts.Add( info );
        }
    }
}
