namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// A drive of the service's machine and the free space limit the service keeps on it
    /// (GETDRIVESINFO reply, shown by FRM_ApplicationSetup).
    /// </summary>
    public class MyDriveInfo
    {
        public string Name { get; set; }
        public string VolumeLabel { get; set; }
        public long TotalSize { get; set; }
        public long TotalFreeSpace { get; set; }
        public int DriveSpaceLimit { get; set; }

        public MyDriveInfo()
        {
        }
    }
}
