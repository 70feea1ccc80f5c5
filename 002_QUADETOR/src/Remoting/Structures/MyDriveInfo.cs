using System;
using System.IO;
using System.Xml.Serialization;

namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// One drive of the service's machine (GETDRIVESINFO reply) and the free space limit in MB
    /// below which the service stops storing data (SETDRIVESINFO sets it).
    /// </summary>
    public class MyDriveInfo
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("VolumeLabel")]
        public string VolumeLabel { get; set; }

        /// <summary>Bytes.</summary>
        [XmlElement("TotalSize")]
        public long TotalSize { get; set; }

        /// <summary>Bytes.</summary>
        [XmlElement("FreeSpace")]
        public long TotalFreeSpace { get; set; }

        /// <summary>MB.</summary>
        [XmlElement("DriveSpaceLimit")]
        public int DriveSpaceLimit { get; set; }

        public MyDriveInfo()
        {
        }

        public MyDriveInfo(DriveInfo drive, int driveSpaceLimit)
        {
            Name = drive.Name;
            VolumeLabel = drive.VolumeLabel;
            TotalSize = drive.TotalSize;
            TotalFreeSpace = drive.TotalFreeSpace;
            DriveSpaceLimit = driveSpaceLimit;
        }
    }
}
