using System;
using System.ComponentModel;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Selection word of the actual data message (0x3A), sent in the request and echoed at the
    /// start of the answer. Bits 0-3 phases L1, L2, L3, N; bit 4 actual data; bit 5 phasors;
    /// bits 8-12 harmonic U, I, phase shift, interharmonic U, I; bit 14 odd orders; bits 16-23
    /// harmonic count; bits 24-31 wave sample channels 0-7.
    /// </summary>
    [TypeConverter(typeof(SmpMsgCfgIntConverter))]
    public class SmpMsgCfgInt
    {
        private UInt32 _value;

        public SmpMsgCfgInt(UInt32 value)
        {
            _value = value;
        }

        public UInt32 Value
        {
            get { return _value; }
            set { _value = value; }
        }

        private bool isBit(int bit) { return (_value & (1u << bit)) != 0; }

        public bool isPhase(byte phase) { return phase < 4 && isBit(phase); }
        public bool isWavesamples(byte channel) { return channel < 8 && isBit(24 + channel); }

        public bool isActualData { get { return isBit(4); } }
        public bool isPhasors { get { return isBit(5); } }
        public bool isHarmonicVoltage { get { return isBit(8); } }
        public bool isHarmonicCurrent { get { return isBit(9); } }
        public bool isHarmonicPhaseShift { get { return isBit(10); } }
        public bool isInterharmonicVoltage { get { return isBit(11); } }
        public bool isInterharmonicCurrent { get { return isBit(12); } }
        public bool isOdd { get { return isBit(14); } }

        /// <summary>
        /// Number of harmonic orders per table; the tables of SmpActData hold 64.
        /// </summary>
        public byte HarmonicCount { get { return (byte)(_value >> 16); } }
    }
}
