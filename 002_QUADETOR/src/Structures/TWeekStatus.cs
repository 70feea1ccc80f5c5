/*
 * Holds one week's results for three phases: data validity, status, measurement count, frequency
 * and unbalance values, voltages, THD, harmonics, flicker and a pass flag for each quantity. Float
 * results start as NaN, so an unfilled value can be told apart from a real zero. The pass flags
 * and BadConfig start as true. TPQStatus records only a start time, an end time and a status.
 */
using System;
using QUADETOR.Structures.SMP;

namespace QUADETOR.Structures
{
    public class TWeekStatus
    {
        public enum Esource{
            PQ,
            Main,
            Universal,
            None
        }
        public SmpPqSettings pqSet;
        public DateTime CasZacatkuTydne;
        public DateTime CasKonceTydne;
        public bool PlatnaData;
        public EPQStatusTydne Status;
        public int PocetMereni;            // Pocet namerenych hodnot
        public float f_vzdy;
        public float f_vetsinou;
        public float UNB_vzdy;
        public float UNB_vetsinou;
        public bool OK;
        public bool BadConfig = true;
        public float[] U_vzdy = new float[3];
        public float[] U_vetsinou = new float[3];
        public float[] THD = new float[3];
        public float[] Harm = new float[3];
        /// <summary>
        /// A jagged array with one 25-element row per phase, indexed as Harm2[phase][index]. The
        /// rows are allocated in the constructor.
        /// </summary>
        public float[][] Harm2 = new float[3][];
        public float[] flicker = new float[3];
        public OKvalues OKv= new OKvalues();
        public Esource Vsource = Esource.None;
 
        /// <summary>
        /// Sets every scalar float and every array slot to NaN. PocetMereni stays 0, and of the
        /// bools only BadConfig is true, since OK and PlatnaData stay false.
        /// </summary>
        public TWeekStatus() {
            f_vetsinou = float.NaN;
            f_vzdy = float.NaN;
            UNB_vetsinou = float.NaN;
            UNB_vzdy = float.NaN;

            for (int i = 0; i < 3; i++) {
                U_vzdy[i] = float.NaN;
                U_vetsinou[i] = float.NaN;

                THD[i] = float.NaN;
                Harm[i] = float.NaN;

                flicker[i] = float.NaN;

                Harm2[i] = new float[25];
                for (int j = 0; j < 25; j++) {
                    Harm2[i][j] = float.NaN;
                }
            }
        }

        /// <summary>
        /// Holds one pass flag per checked quantity. The parameterless constructor sets all of them
        /// to true, and the other constructor sets them all to the given value.
        /// </summary>
        public class OKvalues
        {
            public bool uLL1;
            public bool uLL2;
            public bool uLL3;

            public bool uLN1;
            public bool uLN2;
            public bool uLN3;
            
            public bool f;

            public bool UNBuc;

            public bool HarmU;
            public bool HarmU1;
            public bool HarmU2;
            public bool HarmU3;
            
            public bool uTHD;
            public bool uTHD1;
            public bool uTHD2;
            public bool uTHD3;

            public bool flicker;

            public OKvalues(bool b) {
                set(b);
            }

            public OKvalues() {
                clear();
            }

            public void clear() {
                set(true);
            }

            /// <summary>
            /// A chained assignment gives all 17 flags the same value.
            /// </summary>
            public void set(bool b) {
                uLL1 = uLL2 = uLL3 =
                uLN1 = uLN2 = uLN3 =
                f = UNBuc =
                HarmU = HarmU1 = HarmU2 = HarmU3 =
                uTHD = uTHD1 = uTHD2 = uTHD3 =
                flicker = b;
            }

        }

    }

    /// <summary>
	/// Struktura TPQStatus Status kvality za vybrany extremni tyden.
	/// Jsou zde obsazeny tolerance a doba, beh ktere status prislusi.
	/// </summary>
	public class TPQStatus
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public EPQStatusTydne Status;
    }
}
