/*
 * Carries three options as one object: whether to replace the list, whether to overwrite existing
 * devs, and a file path; the empty constructor leaves all three at their defaults.
 */
namespace QUADETOR.Remoting.Structures
{
    public class LoadDevSetting
    {
        public bool ReplaceList { get; set; }
        public bool OverwriteExistingDevs { get; set; }
        public string PathToFile { get; set; }
        public LoadDevSetting() { }
        public LoadDevSetting(bool Replace, bool Overwrite, string Path)
        {
            ReplaceList = Replace;
            OverwriteExistingDevs = Overwrite;
            PathToFile = Path;
        }
    }
}
