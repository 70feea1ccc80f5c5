using System.Drawing;
using System.Windows.Forms;
using QUADETOR.Remoting.Structures;

namespace Client.Panels
{
    /// <summary>
    /// One drive of the service's machine: name and label, a bar of the used space and the free
    /// and total size in GB.
    /// </summary>
    public class PNL_DriveInfo : UserControl
    {
        private Label LBL_Name = new Label();
        private ProgressBar PB_Used = new ProgressBar();
        private Label LBL_Space = new Label();

        public PNL_DriveInfo(MyDriveInfo drive)
        {
            const double GB = 1024.0 * 1024.0 * 1024.0;
            Size = new Size(360, 44);
            LBL_Name.SetBounds(4, 4, 150, 16);
            LBL_Name.Text = drive.VolumeLabel == drive.Name ? drive.Name : drive.Name + " " + drive.VolumeLabel;
            LBL_Space.SetBounds(160, 4, 190, 16);
            LBL_Space.Text = string.Format("{0:0.0} {1} {2:0.0} GB", drive.TotalFreeSpace / GB, Resources.Translation.FreeOf, drive.TotalSize / GB);
            PB_Used.SetBounds(4, 22, 340, 14);
            PB_Used.Maximum = 1000;
            if (drive.TotalSize > 0)
            {
                PB_Used.Value = (int)((drive.TotalSize - drive.TotalFreeSpace) * 1000 / drive.TotalSize);
            }
            Controls.Add(LBL_Name);
            Controls.Add(LBL_Space);
            Controls.Add(PB_Used);
        }
    }
}
