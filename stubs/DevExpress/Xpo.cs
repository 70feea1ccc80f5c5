// Stand-in for DevExpress XPO: the base classes, session and data-layer types that QUADETOR names.
// Nothing here persists: the project uses XPO only as a base class and for member access by name.
using System;
using System.Reflection;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
  public class Session : IDisposable
  {
    /// <summary>
    /// In this stub, Disconnect and Dispose do nothing, whereas XPO's Session closes its data-layer
    /// connection and releases its objects.
    /// </summary>
    public void Disconnect() { }
    public void Dispose() { }
  }

  public class SimpleDataLayer
  {
    public SimpleDataLayer(IDataStore provider) { DataStore = provider; }
    public IDataStore DataStore { get; private set; }
  }

  public static class XpoDefault
  {
    public static SimpleDataLayer DataLayer { get; set; }
    public static Session Session { get; set; } = new Session();
  }

  /// <summary>Base of the persistent classes: session, class info and member access by name.</summary>
  public abstract class XPBaseObject
  {
    readonly Session session;
    XPClassInfo classInfo;

    protected XPBaseObject() : this(null) { }
    protected XPBaseObject(Session session) { this.session = session ?? XpoDefault.Session; }
    protected XPBaseObject(Session session, XPClassInfo classInfo) : this(session) { this.classInfo = classInfo; }

    public Session Session { get { return session; } }
    public XPClassInfo ClassInfo { get { return classInfo ?? (classInfo = new XPClassInfo(GetType())); } }

    public virtual void AfterConstruction() { }
    protected virtual void OnLoaded() { }

    /// <summary>
    /// This stub only assigns the value and reports whether it changed; XPO's SetPropertyValue also
    /// raises the object's change notification, which never happens here.
    /// </summary>
    protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
    {
      bool changed = !Equals(propertyValueHolder, newValue);
      propertyValueHolder = newValue;
      return changed;
    }

    public object GetMemberValue(string propertyName)
    {
      return ClassInfo.GetMember(propertyName).GetValue(this);
    }

    public void SetMemberValue(string propertyName, object newValue)
    {
      ClassInfo.GetMember(propertyName).SetValue(this, newValue);
    }
  }

  public abstract class XPLiteObject : XPBaseObject
  {
    protected XPLiteObject() { }
    protected XPLiteObject(Session session) : base(session) { }
    protected XPLiteObject(Session session, XPClassInfo classInfo) : base(session, classInfo) { }
  }

  public abstract class XPObject : XPBaseObject
  {
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
  public sealed class NonPersistentAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public sealed class KeyAttribute : Attribute
  {
    public KeyAttribute(bool autoGenerate) { AutoGenerate = autoGenerate; }
    public bool AutoGenerate { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public sealed class NullValueAttribute : Attribute
  {
    public NullValueAttribute(object value) { Value = value; }
    public object Value { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public sealed class DbTypeAttribute : Attribute
  {
    public DbTypeAttribute(string dbColumnTypeName) { DbColumnTypeName = dbColumnTypeName; }
    public string DbColumnTypeName { get; private set; }
  }
}

namespace DevExpress.Xpo.Metadata
{
  /// <summary>Class information of a persistent class, read by reflection.</summary>
  public class XPClassInfo
  {
    readonly Type type;
    public XPClassInfo(Type type) { this.type = type; }
    public string FullName { get { return type.FullName; } }

    /// <summary>The public property or field of that name; an unknown name throws.</summary>
    public XPMemberInfo GetMember(string memberName)
    {
      MemberInfo member = (MemberInfo)type.GetProperty(memberName) ?? type.GetField(memberName);
      if (member == null)
        throw new ArgumentException("Member '" + memberName + "' not found in class " + FullName);
      return new XPMemberInfo(member);
    }
  }

  public class XPMemberInfo
  {
    readonly MemberInfo member;
    public XPMemberInfo(MemberInfo member) { this.member = member; }

    public Type MemberType
    {
      get { return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType; }
    }

    public object GetValue(object theObject)
    {
      return member is PropertyInfo ? ((PropertyInfo)member).GetValue(theObject, null) : ((FieldInfo)member).GetValue(theObject);
    }

    public void SetValue(object theObject, object theValue)
    {
      if (member is PropertyInfo)
        ((PropertyInfo)member).SetValue(theObject, theValue, null);
      else
        ((FieldInfo)member).SetValue(theObject, theValue);
    }
  }
}

namespace DevExpress.Xpo.DB
{
  public enum AutoCreateOption { DatabaseAndSchema, SchemaOnly, None, SchemaAlreadyExists }
  public enum UpdateSchemaResult { SchemaExists, FirstTableNotExists }

  public class DBTable { }
  public class SelectStatement { }
  public class SelectedData { }
  public class ModificationStatement { }

  public class ParameterValue
  {
    public ParameterValue(int tag) { Tag = tag; }
    public int Tag { get; private set; }
  }

  public class ModificationResult
  {
    public ModificationResult(ParameterValue[] identities) { Identities = identities; }
    public ParameterValue[] Identities { get; private set; }
  }

  public interface IDataStore
  {
    UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables);
    SelectedData SelectData(params SelectStatement[] selects);
    ModificationResult ModifyData(params ModificationStatement[] dmlStatements);
    AutoCreateOption AutoCreateOption { get; }
  }
}
