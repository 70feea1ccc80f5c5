using System;

namespace QUADETOR.Lib
{
    //dll pro automatickou kontrolu zmen my dllek v programu

    public static class VersionInformation
    {
        public const string WCREV = "5028"; //informace prohnana z automatickeho createProjectFile (strukurovany puvodni soubor, ktery se meni a podsouvam program SubWCRev)
        public const string MajorVersion = "1.1";
        public const string MinorVersion = "0.5028";
        public const string AssemblyFileVersion = "1.1.0.5028";
        public const string AssemblyVersion = "1.1.0.0"; // revize SW
        public const string WCDATE = "2011/11/09 17:14:24";
        public const string WCBUILD = "2011/12/19 08:35:10";
        public const string ReleaseType = "R";
        public const string AssemblyName = "QUADETOR-Lib";


        public static string FullVersionInfo
        {
            get
            {
                //vrat verzi assemblies a revizi
                return String.Format("{0} rev. {1} ({3}) {2}", VersionInformation.AssemblyName, VersionInformation.AssemblyVersion, VersionInformation.ReleaseType, VersionInformation.AssemblyFileVersion);
            }
        }
    }
}
