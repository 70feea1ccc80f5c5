namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// Statistics of an operation loop (element "Stats" of AutoScan, ArcPatch and RunningArcloop).
    /// </summary>
    public class LoopStats
    {
        public LoopStats()
        {
        }
    }
}
