using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using log4net;
using QUADETOR.Structures;
using QUADETOR.Types;

namespace QUADETOR.Structures
{
  /// <summary>
  /// I don't use it as interface, because I want to save some list of criterias in one column.
  /// f.e. to serialize and save to database - and only interface can't be serialized.
  /// </summary>
  [Serializable]
  [NonPersistentAttribute]
  abstract public class QuadetorStructure : XPLiteObject, IDisposable
  {
    static protected readonly ILog log = LogManager.GetLogger(typeof(QuadetorStructure));
    public static byte ReadErrorCountMax = 10;

    #region deklaracja metod, properties itp
    #region abstract

    abstract public ByteArray toByteArray();
    abstract public void fromByteArray(ByteArray structure);

    #endregion

    public QuadetorStructure(Session session) : base(session) 
    {
    }

    public QuadetorStructure(Session session, XPClassInfo cInfo) : base(session, cInfo) { }

    public QuadetorStructure()
    {
    }

    /// <summary>
    /// Pozwala przekazywnaie informacji o rozszerzeniu konkretniej wersji ramki
    /// </summary>
    /// <param name="extended"></param>
    /// <returns></returns>
    public virtual ByteArray toByteArray(bool extended)
    {
      // The extended flag is ignored by default; subclasses that support an extended frame
      // override this method.
      return toByteArray();
    }

    /// <summary>
    /// Wczytuje strukturę z danego strumienia
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="structureType"></param>
    public static QuadetorStructure loadStructureFromStream(Stream stream, Type structureType)
    {
      try
      {
        XmlSerializer xS = new XmlSerializer(structureType);

        // Returns null when the deserialized object is not a QuadetorStructure.
        return xS.Deserialize(stream) as QuadetorStructure;
      }
      catch (Exception e)
      {
        log.Info("Unexpected problem when deserializing structure");
        log.Fatal(e);
      }
      // Any deserialization failure is logged and reported to the caller as null rather than
      // thrown.
      return null;
    }

    /// <summary>
    /// Zapisuje strukturę <paramref name="serializableStructure"/> do podanego strumienia <paramref name="stream"/>
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="serializableStructure"></param>
    public static void saveStructureToStream(Stream stream, QuadetorStructure serializableStructure)
    {
      
      try
      {
        Type strucType = serializableStructure.GetType();
        XmlSerializer xS = new XmlSerializer(strucType);
        xS.Serialize(stream,serializableStructure);
      } 
      catch (Exception)
      {
        // The original exception is dropped here, so the caller sees only the type name.
        throw new Exception("Structure of type " + serializableStructure.GetType() + " not supported");
      }
    }

    public static void saveStructureToStream(Stream stream, QuadetorStructure serializableStructure, Type OutputType)
    {
      try
      {
        // The source is converted only when its type differs from OutputType, because the
        // serializer is built for OutputType.
        if(OutputType != serializableStructure.GetType())
        {
          serializableStructure = ConvertXPLite(serializableStructure, OutputType) as QuadetorStructure;
        }

        XmlSerializer xS = new XmlSerializer(OutputType);
        xS.Serialize(stream, serializableStructure);
      }
      catch (Exception)
      {
        throw new Exception("Structure of type " + serializableStructure.GetType() + " not supported");
      }
    }


    /// <summary>
    /// Kopiuje wartości publicznych właściwości i pól obiektu do nowego obiektu podanego typu.
    /// </summary>
    /// <param name="obj">obiekt, którego wartości będą kopiowane</param>
    /// <param name="returnType">typ zwracanego obiektu</param>
    /// <returns></returns>
    public static object ConvertXPLite(object obj, Type returnType)
    {

      #region obsługa typów enumerujących i prostych
      //obiekt bez Referencji nie jest tworzony
      if (obj == null)
      {
        return null;
      }

      object[] param = null;
      //inicjalizowanie obiektu, którego referencje będzie zwracana
      object message = null;

      Type objType = obj.GetType();
      ConstructorInfo cI = null;

      #region Tworzenie array
      // Arrays are rebuilt element by element with the target element type, so each element goes
      // through the same conversion as a top-level object.
      if (objType.IsArray && returnType.IsArray)
      {
        cI = returnType.GetConstructor(new Type[] { typeof(int) });
        Int32 length = (obj as Array).Length;
        param = new object[] { length };
        message = cI.Invoke(param);

        for (int i = 0; i < length; i++)
        {
          object element = (obj as Array).GetValue(i);
          element = QuadetorStructure.ConvertXPLite(element, returnType.GetElementType());
          (message as Array).SetValue(element, i);
        }
        return message;
      }
      #endregion

      if(cI == null)
      {
        cI = returnType.GetConstructor(new Type[] { typeof(Session) });
      }

      // The parameterless constructor is used when the target has no Session constructor;
      // otherwise the source's Session, or the default session, is passed as the argument.
      if (cI == null)
      {
        cI = returnType.GetConstructor(new Type[] {  });
        if (cI == null && returnType.IsInstanceOfType(obj))
        {
          return obj;
        }
      }
      else
      {
        param = new object[] { obj is XPBaseObject ? (obj as XPBaseObject).Session : XpoDefault.Session };
      }

      message = cI.Invoke(param);
      #endregion

      #region Kopiowanie publicznych propertisów

      PropertyInfo[] pInfo = obj.GetType().GetProperties();
      PropertyInfo pO, pM;
      object value;
      foreach (PropertyInfo pI in pInfo)
      {
        pO = returnType.GetProperty(pI.Name);
        if (pO != null)
        {
          // Read-only target properties are skipped, and source properties with no same-named
          // target property are ignored.
          if (pO.CanWrite)
          {
            value = pI.GetValue(obj, null);
            //Jeśli nie znajdzie odpowiedniej definicji klasy - zwróci typ tej samej klasy, ale nie ta sama instancja.
            if(value != null && value.GetType() != pO.PropertyType)
            {
              value = ConvertXPLite(value, pO.PropertyType);
            }
            pO.SetValue(message, value, null);
          }
        }
      }
      #endregion
  
      #region Kopiowanie publicznych pól
      FieldInfo[] fInfo = obj.GetType().GetFields();
      FieldInfo fO;
      foreach(FieldInfo fi in fInfo)
      {
        fO = returnType.GetField(fi.Name);
        if (fO != null)
        {
          // Constants cannot be set by reflection, so literal fields are skipped.
          if(!fO.IsLiteral)
          {
            value = fi.GetValue(obj);
            if(value != null && !fO.FieldType.IsInstanceOfType(value))
            {
              value = ConvertXPLite(value, fO.FieldType);
            }
            fO.SetValue(message, value);
          }
        }
      }
      #endregion
      return message;
    }

    /// <summary>
    /// Sumuje floaty. wynik: NaN->NaN, nieskończoność (dowolnego znaku) -> -Inf
    /// </summary>
    /// <param name="f"></param>
    /// <returns></returns>
    public float FloatSum(params float[] f)
    {
      // An empty array returns 0. The first NaN returns NaN at once, even if an infinity comes
      // later; the first infinity of either sign returns negative infinity. Example: {1, +Inf,
      // NaN} gives -Inf.
      float result = 0.0F;
      for (int i = 0; i < f.Length; i++)
      {
        if (Single.IsNaN(f[i]))
        {
          return Single.NaN;
        }
        if (Single.IsInfinity(f[i]))
          return Single.NegativeInfinity;
        result += f[i];
      }
      return result;
    }

    /// <summary>
    /// Pomija wartości NaN, plus nieskończoność i minus nieskończoność jako wartości wejściowe.
    /// </summary>
    /// <param name="f"></param>
    /// <returns></returns>
    public float FloatSum2(params float[] f)
    {
      // Starts as NaN so that an empty array, or one holding only NaN and infinities, returns NaN
      // rather than 0. Example: {NaN, 1, +Inf, 2} gives 3.
      float result = Single.NaN;
      for (int i = 0; i < f.Length; i++)
      {
        if (!Single.IsNaN(f[i]) && !Single.IsInfinity(f[i]))
        {
          if(Single.IsNaN(result))
          {
            result = 0.0F;
          }
          result += f[i];
        }
      }

      return result;
    }

    #endregion
    #region IDisposable Members

    public void Dispose()
    {
    }
    #endregion

    public virtual bool IsPowerFail()
    {
      return false;
    }

    public virtual DateRange GetDateRange()
    {
      return null;
    }

    public virtual int GetRecordPeriod()
    {
      return 0;
    }


    /// <summary>
    /// Each set bit i of value appends binaries[i], comma separated, low bit first; bits at or
    /// above binaries.Length are ignored. Example: value 5 with {"A","B","C"} gives "A,C". No set
    /// bit within range gives "OK".
    /// </summary>
    public static string ConvertBinaryToString(string[] binaries, int value)
    {
      string result = "";
      for(int i = 0; i < binaries.Length; i++)
      {
        if((value & (1 << i))>0)
          result += (result.Length==0?"":",") + binaries[i];
      }
      if (result.Length == 0)
        result = "OK";
      return result;
    }

    public override void AfterConstruction() {}
  }  
}
