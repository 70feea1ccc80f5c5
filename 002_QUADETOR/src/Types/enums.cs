/*
 * Selects the archive kind, the download mode, the export file format and the destination.
 */
namespace QUADETOR.Types
{
    #region Archives

    public enum EArchiveType : byte
    {
        MainArchive,
        SProfile,
        MProfile,
        LOG,
        PQMainArchive,
        PQEvents,
        ElmerArchive,
        PmaxArchive,
        PQOscilogram,
        PQEventTrendArchive,
        /// <summary>
        /// Codes 0 to 9 and 50 match eGetRangeFlag, so the two enums cast to each other by value.
        /// Undefined, at 100, has no counterpart there.
        /// </summary>
        DebugArchive=50,
        Undefined=100
    }

    public enum EZpusobStahovani
    {
        FromLastInDB,
        FromTime, FromRec, FindMissing, AllData, GPRS_AutoScan
    }
    #endregion

    #region Export na grafy
    public enum EFileType
    {
        cea, xls, csv, txt
    }

    public enum EDestinationStahovani
    {
        DB,
        File
    }
    #endregion
}
