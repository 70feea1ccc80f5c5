using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using QUADETOR.Structures.SMP;

namespace QUADETOR.Structures
{
    /// <summary>
    /// Base for main archive record parts whose wire layout depends on the whole archive
    /// configuration; the same configuration must be passed to read and write so the field order
    /// matches.
    /// </summary>
    public abstract class QuadetorStructureArcConfig : XPLiteObject
    {
        public QuadetorStructureArcConfig(Session session) : base(session) { }
        public QuadetorStructureArcConfig(Session session, XPClassInfo classInfo) : base(session, classInfo) { }
        public QuadetorStructureArcConfig() : base() { }
        public abstract void fromByteArray(ByteArray data, SmpArcConfig ac);
        public abstract void toByteArray(ref ByteArray data, SmpArcConfig ac);
    }
}
