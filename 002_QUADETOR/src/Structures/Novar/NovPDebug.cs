/*
 * Decodes a big-endian block of u32 counters, float values and a status byte into public fields.
 * It works in one direction only: toByteArray returns an empty ByteArray and SetCMD returns 0,
 * while GetCMD and HasPin override base members with constants.
 */
using System;
using QUADETOR.Types;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace QUADETOR.Structures.Novar
{
   [NonPersistent]
    public class NovPDebug : CMstructure
    {
        public uint[] OutputSwitchNo = new uint[18];
        public uint[] OutputSwitchOnTime = new uint[18];
        public uint Con_ActualSwitchState;
        public uint BadSteps;
        public float[] Ckmin = new float[4];
        public byte State;
        public uint Alarm;
        /// <summary>
        /// time is stamped when the object is created, not taken from the buffer. ok and Qnov are
        /// also never filled by fromByteArray.
        /// </summary>
        public System.DateTime time = DateTime.Now;
        public float fidest;
        public float fibw;
        public float[] fi = new float[3];
        public float[] Qdest = new float[4];
        public float[] Qbw = new float[4];
        public float[] Q = new float[3];
        public float[] P = new float[3];
        public float[] dQ = new float[3];
        public float[] RegTime = new float[4];
        public byte[] OverC = new byte[4];
        public bool ok;
        public float[] Qnov = new float[4];

        public NovPDebug()
        {
        }

        public NovPDebug(Session session)
            : base(session)
        {
        }

        public NovPDebug(ByteArray structure, Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }

        public NovPDebug(ByteArray structure)
        {
            this.fromByteArray(structure);
        }

        public static UInt16 GetLength()
        {
            return 285;
        }

        public override void fromByteArray(ByteArray ba)
        {
            // After the length check the cursor is reset, so decoding starts at byte 0.
            QUADETOR.Structures.ByteArray.checkNullAndLength(ba, this.ClassInfo.FullName, GetLength());
            ba.counter = 0;

            // The read order differs from the field order. The two u32 counters come first, then
            // both 18-entry u32 arrays at offsets 8 and 80, then State as a single byte at 152 and
            // Alarm at 153.
            Con_ActualSwitchState = ba.read_u32_BE();
            BadSteps = ba.read_u32_BE();
            // These loops follow each array's Length, so reassigning an array of another size
            // moves every later field.
            for (int i = 0; i < OutputSwitchNo.Length; i++)
            {
                OutputSwitchNo[i] = ba.read_u32_BE();
            }
            for (int i = 0; i < OutputSwitchOnTime.Length; i++)
            {
                OutputSwitchOnTime[i] = ba.read_u32_BE();
            }
            State = ba.read_u8();
            Alarm = ba.read_u32_BE();
            for (int i = 0; i < Ckmin.Length; i++)
            {
                Ckmin[i] = ba.read_float_be();
            }
            // Ckmin ends at offset 172, so fidest and fibw follow at 173 and 177.
            fidest = ba.read_float_be();
            fibw = ba.read_float_be();
            for (int i = 0; i < fi.Length; i++)
            {
                fi[i] = ba.read_float_be();
            }
            for (int i = 0; i < Qdest.Length; i++)
            {
                Qdest[i] = ba.read_float_be();
            }
            for (int i = 0; i < Qbw.Length; i++)
            {
                Qbw[i] = ba.read_float_be();
            }
            for (int i = 0; i < Q.Length; i++)
            {
                Q[i] = ba.read_float_be();
            }
            for (int i = 0; i < P.Length; i++)
            {
                P[i] = ba.read_float_be();
            }
            for (int i = 0; i < dQ.Length; i++)
            {
                dQ[i] = ba.read_float_be();
            }
            for (int i = 0; i < RegTime.Length; i++)
            {
                RegTime[i] = ba.read_float_be();
            }
            for (int i = 0; i < OverC.Length; i++)
            {
                OverC[i] = ba.read_u8();
            }
        }

        /// <summary>
        /// Returns an empty ByteArray, so nothing is serialized from these fields.
        /// </summary>
        public override ByteArray toByteArray()
        {
            return new ByteArray();
        }

        public override byte GetCMD()
        {
            return 0x43;
        }

        public override byte SetCMD()
        {
            return 0;
        }

        public override bool HasPin()
        {
            return false;
        }
    }
}
