using QUADETOR.Lib;

namespace QUADETOR.Structures.SMY_Z
{
    /// <summary>
    /// Total harmonic distortion and harmonic amplitudes of the three phases
    /// </summary>
    public class SmyzTHDAHar : QuadetorStructure
    {
        /// <summary>
        /// Total Harmonic Distortion
        /// </summary>
        private byte[] _THD;
        /// <summary>
        /// Harmonics Amplitude
        /// </summary>
        private byte[,] _Har;

        /// <summary>
        /// From a ByteArray
        /// </summary>
        /// <param name="structure"></param>
        public SmyzTHDAHar(ByteArray structure)
        {
            fromByteArray(structure);
        }

        /// <summary>
        /// From a ByteArray
        /// </summary>
        /// <param name="structure"></param>
        public override void fromByteArray(ByteArray structure)
        {
            // The layout is 75 bytes: 3 THD bytes followed by 3 phases of 24 harmonic bytes (3 +
            // 3*24 = 75). Shorter input is rejected before anything is read.
            ByteArray.checkNullAndLength(structure, "SmyzTHDAHar", 75);
            structure.counter = 0;
            THD = new byte[3];
            THD = structure.read_ByteArray(3).bytes;
            // The harmonic bytes are stored phase-major: all 24 harmonics of phase 0 come first,
            // then phase 1, then phase 2.
            Har = new byte[3, 24];
            for (byte iPhase = 0; iPhase < 3; iPhase++)
            {
                for (byte iHarmonic = 0; iHarmonic < 24; iHarmonic++)
                {
                    Har[iPhase,iHarmonic] = structure.read_u8();
                }
            }
        }

        /// <summary>
        /// Total Harmonic Distortion
        /// </summary>
        public byte[] THD
        {
            get { return _THD; }
            set { SetPropertyValue("THD", ref _THD, value); }
        }

        /// <summary>
        /// Harmonics Amplitude
        /// </summary>
        public byte[,] Har
        {
            get { return _Har; }
            set { SetPropertyValue("Har", ref _Har, value); }
        }

        /// <summary>
        /// As ByteArray with length of 75
        /// </summary>
        public override ByteArray toByteArray()
        {
            // Writes the same layout fromByteArray reads. THD is expected to hold exactly 3 bytes,
            // and Har to be 3 by 24.
            ByteArray result = new ByteArray(75);
            result.counter = 0;
            result.append_ByteArray(THD);
            for (byte iPhase = 0; iPhase < 3; iPhase++)
            {
                for (byte iHarmonic = 0; iHarmonic < 24; iHarmonic++)
                {
                    result.append_u8(Har[iPhase,iHarmonic]);
                }
            }
            return result;
        }
    }
}
