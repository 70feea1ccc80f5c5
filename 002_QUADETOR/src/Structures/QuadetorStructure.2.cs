/*
 * Abstract XPO base, marked NonPersistent, for binary device blocks: subclasses parse with
 * fromByteArray and serialize with toByteArray, with or without a Session.
 */
using System.Windows.Forms;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace QUADETOR.Structures
{
    [NonPersistent()]
    public abstract class QuadetorStructure : XPCustomObject
    {
        public QuadetorStructure() : base() { }
        public QuadetorStructure(Session session) : base(session) { }


        abstract public void fromByteArray(ByteArray structure);


        abstract public ByteArray toByteArray();


    }
}
