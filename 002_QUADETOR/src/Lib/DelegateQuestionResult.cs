namespace QUADETOR.Lib
{
    /// <summary>
    /// Reply codes of DelegateTryAgainSkipBadRecordsSkipWholeArchiveQuestion (Types/Delegates/DelegatesTypes.cs).
    /// </summary>
    public enum DelegateQuestionResult
    {
        TryAgain = 0,
        SkipBadArchives = 1,
        SkipArchive = 2,
        SkipArchiveAndBad = 3
    }
}
