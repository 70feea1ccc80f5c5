#region using

using System;

#endregion

namespace QUADETOR.Types
{
    /// <summary>
    /// Detailed information about archive source
    /// </summary>
    public class CAdvancedArchiveInformation
    {
        #region Public field
        /// <summary>
        /// Archive source
        /// </summary>
        public EArchiveType Archive = EArchiveType.Undefined;

        /// <summary>
        /// Is circaulr archive or limited
        /// </summary>
        public bool isCycling = false;

        /// <summary>
        /// First record number
        /// </summary>
        public int Rec_0 = 0;

        /// <summary>
        /// Time of first record
        /// </summary>
        public DateTime TimeOfRec_0;

        /// <summary>
        /// Last record number
        /// </summary>
        public int Rec_MAX = 0;

        /// <summary>
        /// Time of last record
        /// </summary>
        public DateTime TimeOfRec_MAX;

        /// <summary>
        /// Start manual record number
        /// </summary>
        public int Rec_Start = 0;

        /// <summary>
        /// Time of start manual record
        /// </summary>
        public DateTime TimeOfRec_Start;

        /// <summary>
        /// Actual manual record number
        /// </summary>
        public int Rec_Last = 0;

        /// <summary>
        /// Time of actual manual record
        /// </summary>
        public DateTime TimeOfRec_Last;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public CAdvancedArchiveInformation()
        {
        }
        #endregion
    }
}
