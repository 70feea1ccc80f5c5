/*
 * Abstract XPO base for structures that subclasses read from and write to a ByteArray, with a
 * caller-supplied config byte choosing the layout.
 */
using DevExpress.Xpo;

namespace QUADETOR.Structures
{
    public abstract class QuadetorStructureByteConfig : XPLiteObject
    {
        public QuadetorStructureByteConfig(Session session) : base(session) { }
        public QuadetorStructureByteConfig() : base() { }
        public abstract void fromByteArray(ByteArray data, byte configByte);
        public abstract void toByteArray(ref ByteArray data, byte configByte);
    }
}
