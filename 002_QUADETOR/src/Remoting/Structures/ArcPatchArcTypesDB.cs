namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// One archive type of an archive patch (element "ArcParams" of ArcPatch).
    /// </summary>
    public class ArcPatchArcTypesDB
    {
        public ArcPatchArcTypesDB()
        {
        }
    }
}
