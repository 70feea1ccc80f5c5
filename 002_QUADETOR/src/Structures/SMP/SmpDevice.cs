/*
 * Holds the SMP reset codes and translates an archive type into the code that clears that archive.
 * Codes 0 to 9 name individual archives, the remaining members select other resets and
 * sub-operations, and NONE (100) marks that no code applies.
 */
using System;
using QUADETOR.Lib;
using log4net;
using QUADETOR.Lib.Resources;
using QUADETOR.Types;
using QUADETOR.Structures.SMP;
using QUADETOR.Structures.SMU;

namespace QUADETOR.Structures.SMP
{
    public class SmpDevice
    {
        public static readonly UInt16 CommBufLength = 7400;

        /// <summary>
        /// Each member's numeric value is the code itself, so renumbering any member changes what
        /// it selects; 7 is not assigned.
        /// </summary>
        public enum SmpResetCodes : uint
        {
            RESET_MAIN = 0,
            RESET_SPROFILE = 1,
            RESET_MPROFILE = 2,
            RESET_LOG = 3,
            RESET_PQMAIN = 4,
            RESET_PQEVENTS = 5,
            RESET_ELMER = 6,
            RESET_PQOSCILOGRAM = 8,
            RESET_PQEVENTTRENDARCHIVE = 9,
                                                        
            RESET_TO_CALIBR = 0x6C6163FF, /* RESTART a prechod do rezimu pro kalibraci */
            RESET_TO_CALIBR_I1_SIMON = 0x554163BA,
            RESET_TO_CALIBR_I2_SIMON = 0x554163BF,
            RESET_TO_CALIBR_I2_FLEX = 0x5A4C63BF, 

            RESET_DEVICE = 0x736572FF,          /* NERESTARTUJ, ale vypni vsechno co jde a pak uspej */
            RESET_TO_UPGRADE = 0x757067FF,      /* restart do rezimu pro upgrade Firmware  (bootloader) */

            RESET_INFO_TIMES = 0x6D6974FF,
            RESET_INFO_TOU = 0x656851FF,
            RESET_ERASE_ALL = 0x625AB766,    /* to test the bootloader procedures */

            RESET_TO_CALIBR_A = 0x6C6163FE, /* RESTART a prechod do rezimu pro kalibraci */
            RESET_TO_CALIBR_T = 0x6C6163FD, /* RESTART a prechod do rezimu pro kalibraci */

            RESET_ARCH_DEBUG = 0x123FB365,  
            RESET_ZAHORENI = 0x2A6E892F, 

            RESET_ERASE_FLASH = 0x3A21FFC5,


            // all following are not real resets just  by POPProcessor subOperation calls
            RESET_ACT_ELMER = 256,  // only in POPProcessor
            /// <summary>
            /// These multiples of 256 lie above the archive codes 0 to 9, so they cannot collide
            /// with an archive reset.
            /// </summary>
            RESET_PAVG_MAX_CMLM = 512,
            RESET_PAVG_MAX_TOT = 768,
            RESET_GRAPHS = 1024,
            RESET_MAX_DB1 = 1280,
            RESET_MAX_DB2 = 1536,
            RESET_TEN_MINS = 13,    // to RefreshData...
            RESET_PQ_TABLE = 14,
            RESET_SUSPEND_RECORD = 0x256AA120,
            RESET_RESUME_RECORD = 0x256AA121,
            RESET_WIFIBD = 0x155A51AF,
            /// <summary>
            /// NONE is what GetResetCode returns for archives without a reset; 100 sits apart from
            /// every other member.
            /// </summary>
            NONE = 100,
        };

        /// <summary>
        /// Maps each archive type to its own reset code, except PmaxArchive, which gets the
        /// sub-operation RESET_PAVG_MAX_CMLM rather than an archive reset. Example:
        /// EArchiveType.PQEvents gives RESET_PQEVENTS (5).
        /// </summary>
        public static SmpResetCodes GetResetCode(EArchiveType archive)
        {
            switch (archive)
            {
                case EArchiveType.MainArchive:
                    return SmpResetCodes.RESET_MAIN;
                case EArchiveType.SProfile:
                    return SmpResetCodes.RESET_SPROFILE;
                case EArchiveType.MProfile:
                    return SmpResetCodes.RESET_MPROFILE;
                case EArchiveType.LOG:
                    return SmpResetCodes.RESET_LOG;
                case EArchiveType.PQMainArchive:
                    return SmpResetCodes.RESET_PQMAIN;
                case EArchiveType.PQEvents:
                    return SmpResetCodes.RESET_PQEVENTS;
                case EArchiveType.ElmerArchive:
                    return SmpResetCodes.RESET_ELMER;
                case EArchiveType.PmaxArchive:
                    return SmpResetCodes.RESET_PAVG_MAX_CMLM;
                case EArchiveType.PQOscilogram:
                    return SmpResetCodes.RESET_PQOSCILOGRAM;
                case EArchiveType.PQEventTrendArchive:
                    return SmpResetCodes.RESET_PQEVENTTRENDARCHIVE;
                // Undefined and any archive type not listed here fall through to NONE, so callers
                // can test for NONE before issuing a reset.
                case EArchiveType.Undefined:
                default:
                    return SmpResetCodes.NONE;

            }
        }
    }
}
