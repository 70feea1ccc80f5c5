/*
 * Resolves dotted member paths such as "A.B.C" against XPO objects and plain CLR objects by
 * reflection, reading and writing values and building the lists of property paths that carry a
 * QuantityDescriptAttribute. A trailing "[n[m" suffix selects one element of a jagged array or
 * IHarmA value at the end of a path. PropertyFunctions works with PropertyInfo lists, while
 * PropertyDescEx and its subclasses hold the same kind of path as a PropertyDescriptor array and
 * add element indexing and value scaling. Attribute lookups and descriptor collections are cached
 * in static dictionaries that persist for the process. UInt16MaxValueTime pairs a 16-bit value
 * with a timestamp and converts to and from a ten-byte ByteArray.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Structures;
using System.Reflection;
using ZedGraph;
using QUADETOR.Structures.SMP;
using QUADETOR.Lib;
using DevExpress.Xpo;
using System.ComponentModel;

namespace QUADETOR.Types
{
    /// <summary>
    /// Stateless static helpers, apart from the two attribute caches below, for walking member
    /// paths and for collecting and filtering property paths by their QuantityDescriptAttribute.
    /// </summary>
    public class PropertyFunctions
    {
        /// <summary>
        /// Caches the QuantityDescriptAttribute found on each PropertyInfo. A null entry is also
        /// stored, so a property without the attribute is not scanned again.
        /// </summary>
        private static Dictionary<PropertyInfo, QuantityDescriptAttribute> QuantDir = new Dictionary<PropertyInfo, QuantityDescriptAttribute>();
        /// <summary>
        /// Same caching scheme as QuantDir, for ArcConfigAtrAttribute.
        /// </summary>
        private static Dictionary<PropertyInfo, ArcConfigAtrAttribute> ArcDir = new Dictionary<PropertyInfo, ArcConfigAtrAttribute>();
        /// <summary>
        /// Reads a dotted path that may end in "[i1[i2". For example, "Harm[3[5" gives li =
        /// {"Harm","3","5"}; Harm is read, and element [2][4] is returned.
        /// </summary>
        public static object GetMemberValueAdv(XPLiteObject obj, string str)
        {
            // The path part before the first '[' goes to GetMemberValue unchanged. The remaining
            // pieces are the two index strings.
            string[] li = str.Split('[');
            object objekt = GetMemberValue(obj, li[0]);
            int i1, i2;
            // Indexing is applied only when at least two integers follow. Otherwise the whole
            // member value is returned, including when an index fails to parse.
            if (li.Length >= 3 && int.TryParse(li[1], out i1) && int.TryParse(li[2], out i2))
            {
                // Indexes in the path string count from 1, so positive values are lowered by one.
                // A written 0 stays 0, so "[0" and "[1" both select the first element.
                if (i1 > 0)
                { i1--; }
                if (i2 > 0)
                { i2--; }
                IHarmA tst;
                // An IHarmA value does its own indexing with the already adjusted pair. A plain
                // jagged array is checked against its bounds below.
                if ((tst = objekt as IHarmA) != null)
                {
                    return tst[i1, i2];
                }
                else if (objekt is Array)
                {
                    // An index past the end of either dimension yields null instead of an
                    // exception. A negative index is not bounds-checked here.
                    Array arr = objekt as Array;
                    if (arr == null)
                    { return null; }
                    else if (i1 >= arr.GetLength(0))
                    { return null; }
                    // The outer element must itself be an array, as in float[][]. Any other
                    // element type also yields null.
                    arr = arr.GetValue(i1) as Array;
                    if (arr == null)
                    { return null; }
                    else if (i2 >= arr.GetLength(0))
                    { return null; }
                    else
                    { return arr.GetValue(i2); }
                }
            }
            // Returned both for paths without indexes and for values that are neither IHarmA nor
            // Array.
            return objekt;
            
        }
        /// <summary>
        /// Walks each dot-separated segment in turn. Segments on XPLiteObject instances use XPO's
        /// own GetMemberValue, and segments on other objects use the public property of that name.
        /// A segment that matches no public property makes GetProperty return null and the call
        /// throws a NullReferenceException.
        /// </summary>
        public static object GetMemberValue(XPLiteObject obj, string str)
        {
            object objekt = obj;
            string[] split = str.Split(new char[] { '.' });
            // All segments except the last are intermediate hops. Each hop replaces objekt with
            // the next member's value.
            for (int i = 0; i < split.Length - 1; i++)
            {
                if (objekt is XPLiteObject)
                {
                    objekt = (objekt as XPLiteObject).GetMemberValue(split[i]);
                }
                else
                { objekt = objekt.GetType().GetProperty(split[i]).GetValue(objekt, null); }
                // A null intermediate value ends the walk with null, so "A.B" returns null when A
                // is null.
                if (objekt == null)
                {
                    return null;
                }
            }
            // The last segment uses the same XPO-or-reflection choice as the intermediate hops.
            if (objekt is XPLiteObject)
            {
                objekt = (objekt as XPLiteObject).GetMemberValue(split[split.Length - 1]);
            }
            else
            {
                Type typ = objekt.GetType();
                PropertyInfo info = typ.GetProperty(split[split.Length - 1]);
                objekt = info.GetValue(objekt, null);
            }
            return objekt;
        }
        /// <summary>
        /// Same walk as the string overload, but the path arrives already split. SetMemberValue
        /// uses the same walk, and SetMemberValueAdv calls the string overload.
        /// </summary>
        public static object GetMemberValue(XPLiteObject obj, string[] strs)
        {
            object objekt = obj;
            for (int i = 0; i < strs.Length - 1; i++)
            {
                if (objekt is XPLiteObject)
                {
                    objekt = (objekt as XPLiteObject).GetMemberValue(strs[i]);
                }
                else
                { objekt = objekt.GetType().GetProperty(strs[i]).GetValue(objekt, null); }
                if (objekt == null)
                {
                    return null;
                }
            }
            if (objekt is XPLiteObject)
            {
                objekt = (objekt as XPLiteObject).GetMemberValue(strs[strs.Length - 1]);
            }
            else
            {
                Type typ = objekt.GetType();
                PropertyInfo info = typ.GetProperty(strs[strs.Length - 1]);
                objekt = info.GetValue(objekt, null);
            }
            return objekt;
        }
        /// <summary>
        /// Splits on '.' and delegates. Any "[" index suffix is not handled here and becomes part
        /// of the last member name.
        /// </summary>
        public static bool SetMemberValue(XPLiteObject obj, string str, object Value)
        {
            return SetMemberValue(obj, str.Split(new char[] { '.' }), Value);
        }

        /// <summary>
        /// Walks to the owner of the last member, converts Value to that member's type and assigns
        /// it. Returns true on success and false when an intermediate value is null, the property
        /// is read-only, or any step throws, including a missing member or a failed
        /// Convert.ChangeType.
        /// </summary>
        public static bool SetMemberValue(XPLiteObject obj, string[] strs, object Value)
        {
            try
            {
                // The whole body sits inside the try, so reflection and conversion errors surface
                // only as a false result.
                object objekt = obj;
                for (int i = 0; i < strs.Length - 1; i++)
                {
                    if (objekt is XPLiteObject)
                    {
                        objekt = (objekt as XPLiteObject).GetMemberValue(strs[i]);
                    }
                    else
                    { objekt = objekt.GetType().GetProperty(strs[i]).GetValue(objekt, null); }
                    if (objekt == null)
                    {
                        return false;
                    }
                }
                // Name of the member to assign on the object reached by the walk.
                string str = strs[strs.Length - 1];
                if (objekt is XPLiteObject)
                {
                    XPLiteObject xpo = objekt as XPLiteObject;
                    Type typ = xpo.ClassInfo.GetMember(str).MemberType;
                    // A double aimed at a DateTime member is taken as a ZedGraph XDate value. NaN
                    // or infinity becomes QUADETORTime.QuadetorInvalidTime, so no conversion is
                    // attempted on them.
                    if (typ == typeof(DateTime) && Value is double)
                    {
                        double d = (double)Value;
                        if (double.IsNaN(d) || double.IsInfinity(d))
                        {
                            Value = QUADETORTime.QuadetorInvalidTime;
                        }
                        else
                        { Value = ZedGraph.XDate.XLDateToDateTime((double)Value); }
                    }
                    // Convert.ChangeType converts values such as a double into a float member.
                    // Types that cannot convert throw, and the catch turns that into false.
                    xpo.SetMemberValue(str, Convert.ChangeType(Value, typ));
                }
                else
                {
                    Type typ = objekt.GetType();
                    // Same DateTime conversion of double values as the XPO branch above, using the
                    // reflected property type.
                    if (typ.GetProperty(strs[strs.Length - 1]).PropertyType == typeof(DateTime) && Value is double)
                    {
                        double d = (double)Value;
                        if (double.IsNaN(d) || double.IsInfinity(d))
                        {
                            Value = QUADETORTime.QuadetorInvalidTime;
                        }
                        else
                        { Value = ZedGraph.XDate.XLDateToDateTime((double)Value); }
                    }
                    // Checked before assigning, so a read-only property returns false rather than
                    // throwing.
                    PropertyInfo info = typ.GetProperty(strs[strs.Length - 1]);
                    if (!info.CanWrite)
                        return false;

                    typ = info.PropertyType;
                    info.SetValue(objekt, Convert.ChangeType(Value, typ), null);
                }
                return true;
            }
            catch (Exception)
            { return false; }
        }
        /// <summary>
        /// Writes either a plain dotted path or one jagged-array element chosen by a "[i1[i2"
        /// suffix. A null or empty path returns false at once.
        /// </summary>
        public static bool SetMemberValueAdv(XPLiteObject obj, string str, object Value)
        {
            if (string.IsNullOrEmpty(str))
            { return false; }
            string[] li = str.Split('[');
            int count = li.Length;
            // count is 1 when the path has no '[' and 3 when it has two indexes. Any other count
            // falls through to false.
            if (count == 1)
            {
                return SetMemberValue(obj, str.Split(new char[] { '.' }), Value);
            }
            else if (count == 3)
            {
                // Indexes are adjusted from 1-based exactly as in GetMemberValueAdv. Unlike the
                // read side, only an Array target is written here, not an IHarmA.
                int i1, i2;
                if (int.TryParse(li[1], out i1) && int.TryParse(li[2], out i2))
                {
                    if (i1 > 0)
                    { i1--; }
                    if (i2 > 0)
                    { i2--; }
                    // The element is stored with Array.SetValue without Convert.ChangeType, so
                    // Value must already match the element type or SetValue throws.
                    object objekt = GetMemberValue(obj, li[0]);
                    if (objekt is Array)
                    {
                        Array arr = objekt as Array;
                        if (arr == null)
                        { return false; }
                        else if (i1 >= arr.GetLength(0))
                        { return false; }
                        arr = arr.GetValue(i1) as Array;
                        if (arr == null)
                        { return false; }
                        else if (i2 >= arr.GetLength(0))
                        { return false; }
                        else
                        { arr.SetValue(Value, i2); return true; }
                    }
                }
            }
            // Reached for unparsable indexes, non-array targets and paths with a count other than
            // 1 or 3.
            return false;
        }
        /// <summary>
        /// Follows the declared property types along the dotted path, without an instance, and
        /// returns the PropertyInfo of the last segment. It returns null when the last name is not
        /// found, and throws when an intermediate name is not found.
        /// </summary>
        public static PropertyInfo GetProperty(Type typ, string str)
        {
            Type objType = typ;
            string[] split = str.Split(new char[] { '.' });
            for (int i = 0; i < split.Length - 1; i++)
            {
                objType = objType.GetProperty(split[i]).PropertyType;
                if (objType == null)
                {
                    return null;
                }
            }
            return objType.GetProperty(split[split.Length - 1]);
        }
        /// <summary>
        /// Applies a path built by GetPropertyPath or GetProperties to an instance. An empty list
        /// returns obj itself, and any null along the way returns null.
        /// </summary>
        public static object GetValue(object obj, List<PropertyInfo> propsPath)
        {
            int count = propsPath.Count;
            object ret = obj;
            for (int i = 0; i < count; i++)
            {
                ret = propsPath[i].GetValue(ret,null);
                if (ret == null)
                { return null;}
            }
            return ret;
        }
        /// <summary>
        /// Builds the PropertyInfo chain for a dotted path on a type. When the last name does not
        /// resolve, it is left out, so the list can be one shorter than the path; callers can
        /// compare counts.
        /// </summary>
        public static List<PropertyInfo> GetPropertyPath(Type typ, string str)
        {
            List<PropertyInfo> list = new List<PropertyInfo>();
            PropertyInfo info;
            Type objType = typ;
            string[] split = str.Split(new char[] { '.' });
            for (int i = 0; i < split.Length - 1; i++)
            {
                info = objType.GetProperty(split[i]);
                objType = info.PropertyType;
                if (objType == null)
                {
                    return list;
                }
                list.Add(info);
            }
            // Only the final lookup is null-checked. An unknown intermediate name throws at
            // info.PropertyType above.
            info = objType.GetProperty(split[split.Length - 1]);
            if (info != null)
            {
                list.Add(info);
            }
            return list;
        }
        /// <summary>
        /// Lists every leaf property path under typ without arc-config filtering.
        /// </summary>
        public static List<List<PropertyInfo>> GetProperties(Type typ)
        {
            return GetProperties(typ, null);
        }
        /// <summary>
        /// Entry point for the recursive collector. cfg starts as null and is passed by ref through
        /// every recursion level, so a value stored by IsPropertyMeasuredByArc stays visible to
        /// later properties.
        /// </summary>
        public static List<List<PropertyInfo>> GetProperties(Type typ, SmpArcConfig arccfg)
        {
            ArcConfigAtrAttribute cfg = null;

            List<List<PropertyInfo>> propertyLists = new List<List<PropertyInfo>>();
            GetProperties(typ, arccfg, propertyLists, new List<PropertyInfo>(), ref cfg);
            return propertyLists;
        }
        /// <summary>
        /// Removes, in place, each path whose value on objekt is null or a NaN float. Non-float
        /// values and infinite floats are kept.
        /// </summary>
        public static void GetByData(XPLiteObject objekt, ref List<List<PropertyInfo>> props)
        {
            if (props != null)
            {
                for (int i = 0; i < props.Count; i++)
                {
                    object o = GetValue(objekt, props[i]);
                    if (o == null || (o is float && float.IsNaN((float)o)))
                    {
                        props.RemoveAt(i);
                        // Stepping back after RemoveAt makes the loop examine the element that
                        // shifted into position i.
                        i--;
                    }
                }
            }
        }
        public static void GetByData(XPLiteObject objekt, ref List<PropertyDescEx> props)
        {
            if (props != null)
            {
                for (int i = 0; i < props.Count; i++)
                {
                    object o = props[i].GetValue(objekt);
                    if (o == null || (o is float && float.IsNaN((float)o)))
                    {
                        props.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
        /// <summary>
        /// Looks up the attribute with inherit set to false, so only attributes declared on the
        /// property itself count. The first match is cached. With no match, null is cached and
        /// returned.
        /// </summary>
        public static QuantityDescriptAttribute GetQuantAtr(PropertyInfo prop)
        {
            if (QuantDir.ContainsKey(prop))
            {
                return QuantDir[prop];
            }
            // GetCustomAttributes with a type filter yields only matching instances. The loop
            // returns the first one.
            foreach (QuantityDescriptAttribute atr in (prop.GetCustomAttributes(typeof(QuantityDescriptAttribute), false)))
            {
                if (atr != null)
                {
                    QuantDir.Add(prop, atr);
                    return atr;
                }
            }
            // Caching null means a later call for the same property returns null from the
            // dictionary, without reflection.
            QuantDir.Add(prop, null);
            return null;
        }
        /// <summary>
        /// Same cached lookup as GetQuantAtr, for ArcConfigAtrAttribute.
        /// </summary>
        public static ArcConfigAtrAttribute GetArcAtr(PropertyInfo prop)
        {
            if (ArcDir.ContainsKey(prop))
            {
                return ArcDir[prop];
            }
            foreach (ArcConfigAtrAttribute atr in (prop.GetCustomAttributes(typeof(ArcConfigAtrAttribute), false)))
            {
                if (atr != null)
                {
                    ArcDir.Add(prop, atr);
                    return atr;
                }
            }
            // Null results are cached here as well.
            ArcDir.Add(prop, null);
            return null;
        }
        /// <summary>
        /// Depth-first collector. Each public property with a QuantityDescriptAttribute extends a
        /// copy of the current path. The copy keeps sibling branches from sharing one list.
        /// </summary>
        private static void GetProperties(Type typ, SmpArcConfig arccfg, List<List<PropertyInfo>> propertyLists, List<PropertyInfo> propertyList, ref ArcConfigAtrAttribute cfg)
        {
            QuantityDescriptAttribute d;
            // With no arc config, every attributed property is taken. Otherwise
            // IsPropertyMeasuredByArc must also accept it.
            if (arccfg == null)
            {
                foreach (PropertyInfo info in typ.GetProperties())
                {
                    d = GetQuantAtr(info);
                    if (d != null)
                    {
                        List<PropertyInfo> props = new List<PropertyInfo>(propertyList);
                        props.Add(info);
                        // When userName is null or c is set, the property is a container and the
                        // collector descends into its type. Otherwise the path ends here and is
                        // recorded. For example, a property A of type B with userName null, where
                        // B has a property X with userName "x", yields the single path [A, X].
                        if (d.userName == null || d.c)
                        {
                            // munkás atribútum
                            GetProperties(info.PropertyType, arccfg, propertyLists, props, ref cfg);
                        }
                        else
                        {
                            propertyLists.Add(props);
                        }
                    }
                }
            }
            else
            {
                foreach (PropertyInfo info in typ.GetProperties())
                {
                    d = GetQuantAtr(info);
                    if (d != null)
                    {
                        // Each container is tested before its children are visited, so rejecting a
                        // container drops its whole subtree.
                        if (SmpArcConfig.IsPropertyMeasuredByArc(info, arccfg, ref cfg))
                        {
                            List<PropertyInfo> props = new List<PropertyInfo>(propertyList);
                            props.Add(info);
                            if (d.userName == null || d.c)
                            {
                                // munkás atribútum
                                GetProperties(info.PropertyType, arccfg, propertyLists, props, ref cfg);
                            }
                            else
                            {
                                propertyLists.Add(props);
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Lists property paths to persisted members, recursing into container properties in the
        /// same way as GetProperties.
        /// </summary>
        public static List<List<PropertyInfo>> GetPropertiesSavedToDB(Type typ)
        {
            List<List<PropertyInfo>> properties = new List<List<PropertyInfo>>();
            GetPropertiesSavedToDB(typ, properties, new List<PropertyInfo>());
            return properties;
        }
        /// <summary>
        /// Depth-first walk. Each recorded path ends at a writable member that is not excluded
        /// below.
        /// </summary>
        private static void GetPropertiesSavedToDB(Type typ, List<List<PropertyInfo>> propertyLists, List<PropertyInfo> propertyList)
        {
            object[] atrs;
            bool work = false;
            foreach (PropertyInfo info in typ.GetProperties())
            {
                work = false;
                // Skips read-only properties, any property named "id" in any letter case, and
                // properties marked NonPersistent.
                if (info.CanWrite
                    && info.Name.ToLower() != "id"
                    && info.GetCustomAttributes(typeof(NonPersistentAttribute), false).Length <= 0)
                {
                    atrs = info.GetCustomAttributes(typeof(QuantityDescriptAttribute), false);
                    if (atrs.Length > 0 && atrs[0] is QuantityDescriptAttribute)
                    {
                        QuantityDescriptAttribute d = atrs[0] as QuantityDescriptAttribute;
                        if (d.userName == null || d.c)
                        {
                            //munkás atribútum
                            work = true;
                        }
                    }
                    // A reference to another XPLiteObject type is skipped unless it is a
                    // container. All other property types are kept, with or without a
                    // QuantityDescriptAttribute.
                    if (work || !info.PropertyType.IsSubclassOf(typeof(XPLiteObject)))
                    {
                        List<PropertyInfo> props = new List<PropertyInfo>(propertyList);
                        props.Add(info);
                        // A container whose own type is marked NonPersistent is recorded as a
                        // single leaf instead of being expanded.
                        if (work && info.PropertyType.GetCustomAttributes(typeof(NonPersistentAttribute), false).Length == 0)
                        {
                            // munkás atribútum
                            GetPropertiesSavedToDB(info.PropertyType, propertyLists, props);
                        }
                        else
                        {
                            propertyLists.Add(props);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins the property names with dots. For example, [Phase, U] gives "Phase.U", and an
        /// empty list gives "".
        /// </summary>
        public static string GetFieldName(List<PropertyInfo> p)
        {
            string retStr = "";
            for (int i = 0; i < p.Count - 1; i++)
            {
                retStr += p[i].Name + ".";
            }
            // The last name is appended without a trailing dot.
            if (p.Count > 0)
            {
                retStr += p[p.Count - 1].Name;
            }
            return retStr;
        }
        /// <summary>
        /// Filters paths in place by device identification. Nothing is removed unless the device
        /// matches DT1_NOVAR. The comparisons are case-sensitive and use the full dotted name from
        /// GetFieldName.
        /// </summary>
        public static void GetByIdent(SmpIdentify ident,ref List<List<PropertyInfo>> props)
        {
            if (props == null)
            { return; }
            // For a DT2_N_1414 device with SoftwareVersion 20 or above, HarmI* and the named
            // C-suffixed quantities are dropped. For any other DT1_NOVAR device, names starting
            // with "Phase" are dropped.
            if (ident.Identifycation.isDeviceType(EDeviceType.DT1_NOVAR))
            {
                if (ident.Identifycation.isDeviceType(EDeviceType.DT2_N_1414) && ident.SoftwareVersion >= 20)
                {
                    // RemoveAt is followed by i-- so that the element moved into slot i is also
                    // checked.
                    for (int i = 0; i < props.Count; i++)
                    {
                        string x = GetFieldName(props[i]);
                        if (x.StartsWith("HarmI") || x == "ThdIC" ||
                            x == "fiC" || x == "iC" || x == "i50C")
                        {
                            props.RemoveAt(i);
                            i--;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < props.Count; i++)
                    {
                        string x = GetFieldName(props[i]);
                        if (x.StartsWith("Phase"))
                        {
                            props.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same filtering as the PropertyInfo overload above, comparing names from
        /// PropertyDescEx.GetName.
        /// </summary>
        public static void GetByIdent(SmpIdentify ident, ref List<PropertyDescEx> props)
        {
            if (props == null)
            { return; }
            string x;
            if (ident.Identifycation.isDeviceType(EDeviceType.DT1_NOVAR))
            {
                if (ident.Identifycation.isDeviceType(EDeviceType.DT2_N_1414) && ident.SoftwareVersion >= 20)
                {
                    for (int i = 0; i < props.Count; i++)
                    {
                        x = props[i].GetName();
                        if (x.StartsWith("HarmI") || x == "ThdIC" ||
                            x == "fiC" || x == "iC" || x == "i50C")
                        {
                            props.RemoveAt(i);
                            i--;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < props.Count; i++)
                    {
                        x = props[i].GetName();
                        if (x.StartsWith("Phase"))
                        {
                            props.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Holds a member path as PropertyDescriptor objects, together with the path's
    /// QuantityDescriptAttribute, and reads, writes and names it. Subclasses override GetValue and
    /// naming to add array indexing and scaling.
    /// </summary>
    public class PropertyDescEx
    {
        /// <summary>
        /// Descriptor chain from the root type to the final member, in path order.
        /// </summary>
        internal PropertyDescriptor[] Props;
        /// <summary>
        /// Taken from QuantityDescriptAttribute.GetQuantityDescriptAttribute when the descriptor
        /// array is supplied. The Mul subclasses copy it from their source.
        /// </summary>
        public QuantityDescriptAttribute QuantityAtribute;
        /// <summary>
        /// Leaves Props null, so subclasses that use this constructor must assign Props themselves
        /// before any other member is called.
        /// </summary>
        public PropertyDescEx()
        { }
        /// <summary>
        /// Rejects a null array with an exception. For the string constructor, this is how an
        /// unresolved path (GetProps returning null) is reported.
        /// </summary>
        public PropertyDescEx(PropertyDescriptor[] Props)
        {
            if (Props == null)
            { throw new NullReferenceException("Props can't be NULL!"); }
            this.Props = Props;
            // Computed after Props is set, since the attribute lookup receives this instance.
            this.QuantityAtribute = QuantityDescriptAttribute.GetQuantityDescriptAttribute(this);
        }
        /// <summary>
        /// Resolves the dotted path against typ through GetProps, then runs the array constructor.
        /// </summary>
        public PropertyDescEx(string Property, Type typ):this(GetProps(Property, typ))
        {

        }
        /// <summary>
        /// Applies each descriptor in turn. A null at any step returns null.
        /// </summary>
        public virtual object GetValue(object objekt)
        {
            foreach (PropertyDescriptor desc in Props)
            {
                objekt = desc.GetValue(objekt);
                if (objekt == null)
                {
                    return null;
                }
            }
            return objekt;
        }
        /// <summary>
        /// Walks to the owner of the last member and assigns value directly, with no type
        /// conversion. Returns false only when an intermediate value is null.
        /// </summary>
        public virtual bool SetValue(object objekt, object value)
        {
            // count is the index of the last descriptor. The loop stops before it so that the
            // owner object remains.
            int count = Props.Length - 1;
            for (int i = 0; i < count; i++)
            {
                objekt = Props[i].GetValue(objekt);
                if (objekt == null)
                {
                    return false;
                }
            }
            // Descriptor SetValue errors, such as a type mismatch, are not caught here.
            Props[count].SetValue(objekt, value);
            return true;
        }
        /// <summary>
        /// Builds "A.B.C" from the descriptor names. A dot is added after each name and the final
        /// one removed.
        /// </summary>
        public virtual string GetName()
        {
            string retStr = "";
            foreach (PropertyDescriptor desc in Props)
            {
                retStr += desc.Name + ".";
            }
            return retStr.Remove(retStr.Length-1);
        }
        /// <summary>
        /// Builds a display name from QuantityAtribute through QuantityDescriptAttribute.Translate,
        /// or returns null without an attribute. SimonPQ is not used in this base version.
        /// </summary>
        public virtual string GetUserName(bool temp, bool SimonPQ)
        {
            QuantityDescriptAttribute atr = QuantityAtribute;
            if (atr == null)
            { return null; }
            // With temp set and subgroup "Analog", the result is the translated userName, a dot,
            // and the translation of "Temp".
            if (temp && atr.subgroup == "Analog")
            { return QuantityDescriptAttribute.Translate(atr.userName) + "." + QuantityDescriptAttribute.Translate("Temp"); }
            else
            {
                // These subgroups, and an empty subgroup, show only the translated userName.
                if (atr.subgroup == null || atr.subgroup == "" || atr.subgroup == "status" || atr.subgroup == "Ih" || atr.subgroup == "Uh")
                { return QuantityDescriptAttribute.Translate(atr.userName); }
                else
                {
                    // A userName ending in "fh" is joined to the subgroup without a dot. For
                    // example, subgroup "U" with userName "x" gives "U.x" after translation.
                    string s2 = atr.userName.EndsWith("fh")?"":".";
                    return QuantityDescriptAttribute.Translate(atr.subgroup) + s2 + QuantityDescriptAttribute.Translate(atr.userName);
                }
            }
        }
        /// <summary>
        /// Appends the attribute's unit in square brackets. Without an attribute, GetUserName
        /// returns null, and the concatenation yields an empty string.
        /// </summary>
        public virtual string GetUserNameWithUnit(bool temp, bool SimonPQ)
        {
            return GetUserName(temp, SimonPQ) + (QuantityAtribute == null ? "" : "[" + QuantityAtribute.unit + "]");
        }
        /// <summary>
        /// Type of the last descriptor in the chain, which is the type GetValue returns.
        /// </summary>
        public virtual Type GetReturnType()
        {
            return Props[Props.Length - 1].PropertyType;
        }
        /// <summary>
        /// ComponentType of the first descriptor, the type the path starts from.
        /// </summary>
        public Type GetBaseType()
        {
            return Props[0].ComponentType;
        }
        /// <summary>
        /// Parses a name in the format GetName produces. A plain "A.B" gives a PropertyDescEx, and
        /// "A.B[i1[i2" gives a PropertyDescExArray2. Other shapes, bad integers or unknown members
        /// give null.
        /// </summary>
        public static PropertyDescEx GetByName(string Name, Type typ)
        {
            string[] split1 = Name.Split('[');
            if (split1.Length == 1)
            {
                PropertyDescriptor[] props = GetProps(split1[0], typ);
                if (props != null)
                {
                    return new PropertyDescEx(props);
                }
            }
            else if (split1.Length == 3)
            {
                // The parsed indexes are stored as given, with no 1-based adjustment. This lets
                // GetName output round-trip through this method.
                int i1;
                if (!int.TryParse(split1[1], out i1))
                { return null; }
                int i2;
                if (!int.TryParse(split1[2], out i2))
                { return null; }
                PropertyDescriptor[] props = GetProps(split1[0], typ);
                if (props != null)
                {
                    return new PropertyDescExArray2(props, i1, i2);
                }
            }
            return null;
        }
        /// <summary>
        /// Collects one PropertyDescEx for each leaf property path under typ. A non-null arccfg
        /// also filters by ArcConfigAtrAttribute.
        /// </summary>
        public static List<PropertyDescEx> GetProperties(Type typ, QUADETOR.Structures.SMP.SmpArcConfig arccfg)
        {
            ArcConfigAtrAttribute cfg = null;
            List<PropertyDescEx> propertyLists = new List<PropertyDescEx>();
            if (arccfg == null)
            {
                GetProperties(typ, propertyLists, new List<PropertyDescriptor>());
            }
            else
            {
                GetProperties(typ, arccfg, propertyLists, new List<PropertyDescriptor>(), ref cfg);
            }
            return propertyLists;
        }
        /// <summary>
        /// Descriptor-based counterpart of PropertyFunctions.GetProperties. It copies lastProps for
        /// each branch and descends into container properties, where userName is null or c is set.
        /// </summary>
        private static void GetProperties(Type typ, List<PropertyDescEx> propertyLists, List<PropertyDescriptor> lastProps)
        {
            QuantityDescriptAttribute atr;
            foreach (PropertyDescriptor desc in GetPropertyCol(typ))
            {
                atr = desc.Attributes[typeof(QuantityDescriptAttribute)] as QuantityDescriptAttribute;
                if (atr != null)
                {
                    List<PropertyDescriptor> props = new List<PropertyDescriptor>(lastProps);
                    props.Add(desc);
                    if (atr.userName == null || atr.c)
                    {
                        // munkás atribútum
                        GetProperties(desc.PropertyType, propertyLists, props);
                    }
                    else
                    {
                        propertyLists.Add(new PropertyDescEx(props.ToArray()));
                    }
                }
            }
        }
        /// <summary>
        /// Same walk with arc filtering. cfg is shared by ref across the whole recursion, and a
        /// rejected container removes its whole subtree.
        /// </summary>
        private static void GetProperties(Type typ, QUADETOR.Structures.SMP.SmpArcConfig arccfg, List<PropertyDescEx> propertyLists, List<PropertyDescriptor> lastProps, ref ArcConfigAtrAttribute cfg)
        {
            AttributeCollection atrs;
            QuantityDescriptAttribute quant;
            foreach (PropertyDescriptor desc in GetPropertyCol(typ))
            {
                atrs = desc.Attributes;
                quant = atrs[typeof(QuantityDescriptAttribute)] as QuantityDescriptAttribute;
                if (quant != null)
                {
                    // The ArcConfigAtrAttribute is read from the descriptor's attribute
                    // collection, not from the PropertyInfo cache. It may be null when the
                    // property has none.
                    if (QUADETOR.Structures.SMP.SmpArcConfig.IsPropertyMeasuredByArc(atrs[typeof(ArcConfigAtrAttribute)] as ArcConfigAtrAttribute, arccfg, ref cfg))
                    {
                        List<PropertyDescriptor> props = new List<PropertyDescriptor>(lastProps);
                        props.Add(desc);
                        if (quant.userName == null || quant.c)
                        {
                            // munkás atribútum
                            GetProperties(desc.PropertyType, arccfg, propertyLists, props, ref cfg);
                        }
                        else
                        {
                            propertyLists.Add(new PropertyDescEx(props.ToArray()));
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Descriptor collections per type, filled on first request and shared by GetPropertyCol
        /// and GetProps.
        /// </summary>
        private static Dictionary<Type, PropertyDescriptorCollection> Cache = new Dictionary<Type, PropertyDescriptorCollection>();
        private static PropertyDescriptorCollection GetPropertyCol(Type typ)
        {
            if (Cache.ContainsKey(typ))
            {
                return Cache[typ];
            }
            // TypeDescriptor.GetProperties runs once per type. Later calls return the stored
            // collection.
            PropertyDescriptorCollection col = TypeDescriptor.GetProperties(typ);
            Cache.Add(typ, col);
            return col;
        }
        /// <summary>
        /// Resolves each dotted segment on the current type and moves to that segment's property
        /// type. Returns null as soon as a name is not found. Names are looked up in the collection
        /// by the descriptor indexer.
        /// </summary>
        internal static PropertyDescriptor[] GetProps(string Property, Type typ)
        {
            string[] strs = Property.Split('.');
            PropertyDescriptor[] props = new PropertyDescriptor[strs.Length];
            for (int i = 0;i<strs.Length;i++)
            {
                PropertyDescriptorCollection col;
                // Same cache-or-fill step as GetPropertyCol, written inline.
                if (Cache.ContainsKey(typ))
                {
                    col = Cache[typ];
                }
                else
                {
                    col = TypeDescriptor.GetProperties(typ);
                    Cache.Add(typ, col);
                }
                PropertyDescriptor desc = col[strs[i]];
                if (desc == null)
                { return null; }
                props[i] = desc;
                // The next segment is looked up on the declared property type, not on the runtime
                // type of any value.
                typ = desc.PropertyType;
            }
            return props;
        }

        /// <summary>
        /// Uses GetName, so subclasses that override GetName also change ToString.
        /// </summary>
        public override string ToString()
        {
            return GetName();
        }
    }
    /// <summary>
    /// A property path that ends in an IHarmA value or a jagged array, with one element selected by
    /// the zero-based indexes i1 and i2.
    /// </summary>
    public class PropertyDescExArray2 : PropertyDescEx
    {
        /// <summary>
        /// Used as given, with no 1-based adjustment. GetName writes them back in the "[i1[i2"
        /// form.
        /// </summary>
        public int i1, i2;
        public PropertyDescExArray2()
        { }
        public PropertyDescExArray2(PropertyDescriptor[] Props, int index1, int index2)
            : base(Props)
        {
            this.i1 = index1;
            this.i2 = index2;
        }
        public PropertyDescExArray2(PropertyDescEx Prop, int index1, int index2)
            : base(Prop.Props)
        {
            this.i1 = index1;
            this.i2 = index2;
        }
        public PropertyDescExArray2(string Property, Type typ, int index1, int index2)
            : base(PropertyDescEx.GetProps(Property, typ))
        {
            this.i1 = index1;
            this.i2 = index2;
        }
        /// <summary>
        /// Walks the chain as in the base class, then picks element [i1][i2].
        /// </summary>
        public override object GetValue(object objekt)
        {
            foreach (PropertyDescriptor desc in Props)
            {
                objekt = desc.GetValue(objekt);
                if (objekt == null)
                {
                    return null;
                }
            }
            // IHarmA values are indexed directly. A plain jagged array is bounds-checked below and
            // returns null when an index is past the end.
            IHarmA harm = objekt as IHarmA;

            if (harm != null)
            {
                return harm[i1, i2];
            }

            // Any final value that is neither IHarmA nor Array gives null.
            Array arr = objekt as Array;
            if (arr == null)
            { return null; }
            else if (i1 >= arr.GetLength(0))
            { return null; }
            arr = arr.GetValue(i1) as Array;
            if (arr == null)
            { return null; }
            else if (i2 >= arr.GetLength(0))
            { return null; }
            else
            { return arr.GetValue(i2); }
        }
        /// <summary>
        /// For example, path "Harm" with i1 = 2 and i2 = 4 gives "Harm[2[4", which GetByName parses
        /// back to the same indexes.
        /// </summary>
        public override string GetName()
        {
            return base.GetName()+"["+i1.ToString()+"["+i2.ToString();
        }
        /// <summary>
        /// Builds a compact label from the subgroup and both indexes. i1 is split into a position
        /// in a group of four (newi1) and a group number (newi2), both counted from 1. A null
        /// attribute or null subgroup falls back to the base name.
        /// </summary>
        public override string GetUserName(bool temp, bool SimonPQ)
        {
            // For example, i1 = 6 gives newi1 = 3 and newi2 = 2.
            int newi1 = i1 % 4 + 1;
            int newi2 = i1 / 4 + 1;
            string pre = "";
            if (this.QuantityAtribute == null || this.QuantityAtribute.subgroup == null)
            { return base.GetUserName(temp, SimonPQ); }
            string qaunt = this.QuantityAtribute.subgroup;
            // The "F<group>." prefix is added only in SimonPQ mode and only for subgroups that do
            // not contain a capital "U".
            if (SimonPQ && !qaunt.Contains("U"))
            {
                pre = "F" + newi2.ToString() + "."; }
            else
            { pre = ""; }
            string sufix = "";
            // "ih" is tested first because any name ending in "ih" also ends in "h". The tests are
            // case-sensitive, so "Ih" gets the suffix "h".
            if (qaunt.EndsWith("ih"))
            { sufix = "ih";  }
            else if (qaunt.EndsWith("h"))
            { sufix = "h"; }
            if (sufix != "")
            {
                qaunt = qaunt.Remove(qaunt.Length - sufix.Length);
            }
            // For example, subgroup "Ih" with i1 = 6, i2 = 4 and SimonPQ set gives "F2.I3h,5".
            return pre + qaunt + newi1.ToString() + sufix + "," + (i2 + 1).ToString();
        }
        /// <summary>
        /// Element type float for a float[][] member or an IHarmA member. Any other member type
        /// gives null.
        /// </summary>
        public override Type GetReturnType()
        {
            Type typ = base.GetReturnType();
            if (typ == typeof(float[][]))
            { return typeof(float); }
            else if (typeof(IHarmA).IsAssignableFrom(typ))
            {
                return typeof(float);
            }
            return null;
        }
    }
    /// <summary>
    /// Wraps a path and multiplies finite float results by mul. The result then becomes a double,
    /// not a float.
    /// </summary>
    public class PropertyDescExMul : PropertyDescEx
    {
        /// <summary>
        /// Defaults to 1.0, so the one-argument constructor scales by one.
        /// </summary>
        public double mul = 1.0;
        public PropertyDescExMul(PropertyDescEx prop, double mul)
        {
            this.Props = prop.Props;
            this.QuantityAtribute = prop.QuantityAtribute;
            this.mul = mul;
        }
        public PropertyDescExMul(PropertyDescEx prop)
        {
            this.Props = prop.Props;
            this.QuantityAtribute = prop.QuantityAtribute;
        }
        /// <summary>
        /// Null, non-float and NaN or infinite float values are returned unchanged. A finite float
        /// f becomes the double mul * f; for example, 2.5f with mul 1000 gives 2500.0.
        /// </summary>
        public override object GetValue(object objekt)
        {
            object obj = base.GetValue(objekt);
            if (obj is float)
            {
                float f = (float)obj;
                // The float is passed to QUADETORConvert.IsNaNorInfinity, and only when that
                // returns false is it multiplied.
                if(!QUADETORConvert.IsNaNorInfinity(f))
                { obj = mul * f; }
            }
            return obj;
        }
        /// <summary>
        /// Returns a scaling wrapper for Prop. An instance that already scales is updated in place
        /// and returned, so every holder of that instance sees the new factor.
        /// </summary>
        public static PropertyDescEx CreateMulProp(PropertyDescEx Prop, double mul)
        {
            // PropertyDescExArray2Mul derives from PropertyDescExArray2 and not from
            // PropertyDescExMul, so it is tested before plain PropertyDescExArray2. Otherwise an
            // existing Array2Mul would be wrapped again instead of updated.
            if (Prop is PropertyDescExMul)
            {
                (Prop as PropertyDescExMul).mul = mul;
                return Prop;
            }
            else if (Prop is PropertyDescExArray2Mul)
            {
                (Prop as PropertyDescExArray2Mul).mul = mul;
                return Prop;
            }
            else if (Prop is PropertyDescExArray2)
            {
                // The array form keeps i1 and i2 by copying them into the new wrapper.
                return new PropertyDescExArray2Mul(Prop as PropertyDescExArray2, mul);
            }
            else {
            return new PropertyDescExMul(Prop,mul);
            }
        }
    }
    /// <summary>
    /// Array-element path whose finite float results are multiplied by mul, as in
    /// PropertyDescExMul.
    /// </summary>
    public class PropertyDescExArray2Mul : PropertyDescExArray2
    {
        public double mul = 1.0;
        public PropertyDescExArray2Mul(PropertyDescExArray2 prop)
        {
            this.Props = prop.Props;
            this.QuantityAtribute = prop.QuantityAtribute;
            this.i1 = prop.i1;
            this.i2 = prop.i2;
        }
        public PropertyDescExArray2Mul(PropertyDescExArray2 prop, double mul)
        {
            this.Props = prop.Props;
            this.QuantityAtribute = prop.QuantityAtribute;
            this.i1 = prop.i1;
            this.i2 = prop.i2;
            this.mul = mul;
        }
        /// <summary>
        /// base.GetValue returns the selected element. Finite floats are then scaled to double, and
        /// any other value passes through unchanged.
        /// </summary>
        public override object GetValue(object objekt)
        {
            object obj = base.GetValue(objekt);
            if (obj is float)
            {
                float f = (float)obj;
                if (!QUADETORConvert.IsNaNorInfinity(f))
                { obj = mul * f; }
            }
            return obj;
        }
    }
    /// <summary>
    /// A 16-bit value paired with a DateTime, convertible to and from a big-endian ByteArray.
    /// </summary>
    public class UInt16MaxValueTime
    {
        private UInt16 _value;
        private DateTime _Time;
        public UInt16 value
        {
            get { return _value; }
            set { _value = value; }
        }
        public DateTime Time
        {
            get { return _Time; }
            set { _Time = value; }
        }
        public UInt16MaxValueTime(UInt16 value, DateTime time)
        {
            _value = value;
            _Time = time;
        }
        public UInt16MaxValueTime()
            : this((UInt16)0, DateTime.Now)
        {
        }
        /// <summary>
        /// Reads from the start of structure: a u16 value, then a u64 millisecond count turned into
        /// a DateTime by QUADETORTime.milisecondsToTime.
        /// </summary>
        public UInt16MaxValueTime(ByteArray structure)
        {
            // Resets the read position, so the constructor reads from offset 0 wherever the caller
            // left the counter.
            structure.counter = 0;
            this.value = structure.read_u16_BE();
            this.Time = QUADETORTime.milisecondsToTime(structure.read_u64_BE());
        }
        /// <summary>
        /// Writes the same layout the ByteArray constructor reads: the u16 value, then the time as
        /// a u64 millisecond count from QUADETORTime.timeToMiliseconds.
        /// </summary>
        public ByteArray toByteArray()
        {
            // Ten bytes hold one 16-bit value plus one 64-bit value.
            ByteArray str = new ByteArray((UInt16)10);
            str.counter = 0;
            str.append_u16_BE(this.value);
            str.append_u64_BE(QUADETORTime.timeToMiliseconds(this.Time));
            return str;
        }
    }
}
