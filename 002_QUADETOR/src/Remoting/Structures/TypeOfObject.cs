/*
 * Records a type by its full name string so that the record can be XML-serialized and compared
 * later. The write-only ObjektType setter stores that name, and the one-argument constructor goes
 * through it. isSameType and Equals compare only that string.
 */
using System;

namespace QUADETOR.Remoting.Structures
{
    public class TypeOfObject
    {
        public string PluginTypeStringSerializationOnly { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public object ObjektType { set { PluginTypeStringSerializationOnly = (value as Type).FullName; } }

        public TypeOfObject(object ObjectType)
        {
            ObjektType = ObjectType;
        }

        public TypeOfObject() 
        { }

        public bool isSameType(Type typ)
        {
            if (typ == null)
                return false;
            if (typ.FullName == PluginTypeStringSerializationOnly)
                return true;
            return false;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TypeOfObject))
                return false;
            if ((obj as TypeOfObject).PluginTypeStringSerializationOnly == this.PluginTypeStringSerializationOnly)
                return true;
            return false;
        }
    }
}
