namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// Time range of an archive download (ArcDown) or of a device status (DeviceStatus).
    /// </summary>
    public class TimeRange
    {
        public TimeRange()
        {
        }
    }
}
