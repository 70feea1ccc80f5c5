/*
 * Describes a measured quantity by display name, unit, group and subgroup, and combines the
 * descriptions found along a chain of properties. The lookup methods take the chain's attributes
 * in the order given, add each one to the running result with the + operator, and, unless a path
 * segment is not found, finish with ConvertULL, which rewrites line-to-line voltage names. The
 * sortProps overloads use the combined group to reorder lists of properties. Translate maps a
 * fixed set of English labels to localised resource strings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QUADETOR.Structures
{
    /// <summary>
    /// The four descriptive values are set only through the constructors; only ConvertULL writes
    /// them later, and it does so on its own fresh copy.
    /// </summary>
    public class QuantityDescriptAttribute : System.Attribute
    {
        /// <summary>
        /// When two attributes are added this flag is combined with a logical AND, so the sum is
        /// true only if both parts are true.
        /// </summary>
        public bool c;
        private string _group;
        private string _subgroup;
        private string _userName;
        private string _unit;

        /// <summary>
        /// Joins an outer description a with an inner description b; the order matters, because
        /// placeholders and concatenations are resolved from a towards b.
        /// </summary>
        public static QuantityDescriptAttribute operator + (QuantityDescriptAttribute a, QuantityDescriptAttribute b)
        {
            // If one side is null, the other operand is returned as the same instance, not as a
            // copy; the lookups start from null, so the first attribute they find comes back
            // unchanged.
            if (a == null) return b;
            if (b == null) return a;

            String name = null;
            // A "{}" in the inner name is replaced by the outer name with its own "{}" removed,
            // e.g. a = "L1" and b = "U{}" give "UL1"; this branch wins when both names hold a
            // placeholder.
            if (((b.userName != null) && (b.userName.Contains("{}"))) && (!String.IsNullOrEmpty(a.userName)))
            {
                name = b.userName.Replace("{}", (a.userName == null) ? null : a.userName.Replace("{}", ""));
            }
            else if (((a.userName != null) && (a.userName.Contains("{}"))) && (!String.IsNullOrEmpty(b.userName)))
            {
                // Otherwise a placeholder in the outer name takes the whole inner name, e.g. "P{}"
                // plus "avg" gives "Pavg".
                name = a.userName.Replace("{}", b.userName);
            }
            else
            {
                // Without a usable placeholder the names are simply concatenated, with a null side
                // counting as empty, so two null names give an empty string rather than null.
                name = a.userName + b.userName;
            }
            // Group and unit are concatenated, and they stay null only when both sides are null.
            String group = ((a.group != null) || (b.group != null)) ? a.group + b.group : null;
            String subgroup = null;
            // Two non-empty subgroups are joined with a dot, e.g. "max" and "L1" give "max.L1"; if
            // one is empty or null, the two are concatenated without a separator.
            if ((!String.IsNullOrEmpty(a.subgroup)) && (!String.IsNullOrEmpty(b.subgroup)))
            {
                subgroup = a.subgroup + "." + b.subgroup;
            }
            else if ((a.subgroup != null) || (b.subgroup != null))
            {
                subgroup = a.subgroup + b.subgroup;
            }
            if (subgroup != null)
            {
                // A placeholder left in the subgroup is filled with the outer name as it is,
                // including any "{}" that name holds; a null outer name just removes the
                // placeholder.
                if (subgroup.Contains("{}")) subgroup = subgroup.Replace("{}", a.userName);
            }
            String unit = ((a.unit != null) || (b.unit != null)) ? a.unit + b.unit : null;
            // The sum is always a new attribute, so neither operand is modified.
            return new QuantityDescriptAttribute(name, unit, group, subgroup, a.c & b.c);
        }

        public string group{get{return _group;}}
        public string subgroup {get{return _subgroup;}}
        public string userName { get{return _userName;}}
        public string unit { get { return _unit; } }

        public QuantityDescriptAttribute(string userName, string unit)
            : this(userName, unit, (String)null, (String)null) { }
        public QuantityDescriptAttribute(string userName, string unit, string group)
            : this(userName, unit, group, (String)null) { }

        public QuantityDescriptAttribute(string userName, string unit, string group, string subgroup)
        {
            this._userName = userName;
            this._unit = unit;
            this._group = group;
            this._subgroup = subgroup;
        }

        public QuantityDescriptAttribute(string userName, string unit, string group, string subgroup, bool c)
            : this(userName, unit, group, subgroup)
        {
            this.c = c;
        }

        /// <summary>
        /// Return unit string with removed string in brackets
        /// </summary>
        /// <returns></returns>
        public string GetUnitStr()
        {
            // Removes only the span from the first '(' to the first ')', e.g. "var(ind)" becomes
            // "var"; if the first ')' does not come after the first '(', the unit is returned
            // unchanged.
            string result = unit;
            int from = result.IndexOf('(');
            int till = result.IndexOf(')');
            if (from >= 0 && till > from)
                result = result.Remove(from, till - from + 1);
            return result;
        }



        /// <summary>
        /// Labels must match exactly and case-sensitively, which is why "time" and "Time" need
        /// separate cases; any other string, null included, falls to default and is returned as
        /// passed.
        /// </summary>
        public static string Translate(string str)
        {
            switch (str)
            {
                case "record time": str = Lib.Resources.TranslationValue.RecordTime; break;
                case "Harmonics": str = Lib.Resources.TranslationValue.Harmonics; break;
                case "Time": str = Lib.Resources.TranslationValue.Time; break;
                case "time": str = Lib.Resources.TranslationValue.Time; break;
                case "avg": str = Lib.Resources.TranslationValue.Avg; break;
                case "Flags": str = Lib.Resources.TranslationValue.Flags; break;
                case "Overflow": str = Lib.Resources.TranslationValue.Overflow; break;
                case "Underflow": str = Lib.Resources.TranslationValue.Underflow; break;
                case "Fund. Harmonic": str = Lib.Resources.TranslationValue.FundHarmonic; break;
                case "Other": str = Lib.Resources.TranslationValue.Other; break;
                case "Description": str = Lib.Resources.TranslationValue.Description; break;
                case "Start time": str = Lib.Resources.TranslationValue.StartTime; break;
                case "End time": str = Lib.Resources.TranslationValue.EndTime; break;
                case "Duration": str = Lib.Resources.TranslationValue.Duration; break;
                case "Extreme": str = Lib.Resources.TranslationValue.Extreme; break;
                case "Phase": str = Lib.Resources.TranslationValue.Phase; break;
                case "type": str = Lib.Resources.TranslationValue.Type; break;
                case "Per Phase": str = Lib.Resources.TranslationValue.PerPhase; break;
                case "Inductive": str = Lib.Resources.TranslationValue.Inductive; break;
                case "Capacitive": str = Lib.Resources.TranslationValue.Capacitive; break;
                case "Per Tariff(3phase)": str = Lib.Resources.TranslationValue.PerTariff3phase; break;

                case "set1.": str = Lib.Resources.TranslationValue.Set1; break;
                case "set2.": str = Lib.Resources.TranslationValue.Set2; break;
                case "set3.": str = Lib.Resources.TranslationValue.Set3; break;
                case "set4.": str = Lib.Resources.TranslationValue.Set4; break;
                case "set5.": str = Lib.Resources.TranslationValue.Set5; break;
                case "set6.": str = Lib.Resources.TranslationValue.Set6; break;
                case "Time of Event": str = Lib.Resources.TranslationValue.TimeOfEvent; break;
                case "Out of limits": str = Lib.Resources.TranslationValue.OutOfLimits; break;
                case "ReadError": str = Lib.Resources.TranslationValue.ReadError; break;
                case "RelayState": str = Lib.Resources.TranslationValue.RelayState; break;
                case "Temp": str = Lib.Resources.TranslationValue.Temp; break;
                case "Error status": str = Lib.Resources.TranslationValue.ErrorStatus; break;
                case "NonConfigured": str = Lib.Resources.TranslationValue.NonConfigured; break;
                case "EEPROM Restored": str = Lib.Resources.TranslationValue.EEPROMRestored; break;
                case "Frequency": str = Lib.Resources.TranslationValue.Frequency; break;
                case "Power": str = Lib.Resources.TranslationValue.Power; break;
                case "Power-": str = Lib.Resources.TranslationValue.PowerMinus; break;
                case "Unbalance": str = Lib.Resources.TranslationValue.Unbalance; break;
                case "Source": str = Lib.Resources.TranslationValue.Source; break;
                case "PmaxMonth": str = Lib.Resources.TranslationValue.PmaxMonth; break;
                case "Import": str = Lib.Resources.TranslationValue.Import; break;
                case "Export": str = Lib.Resources.TranslationValue.Export; break;
                default:
                    break;
            }
            return str;
        }

        /// <summary>
        /// Adds the attribute of every descriptor in property.Props in list order and skips
        /// descriptors that have none; if no descriptor has one, the result stays null and
        /// ConvertULL leaves it null.
        /// </summary>
        public static QuantityDescriptAttribute GetQuantityDescriptAttribute(QUADETOR.Types.PropertyDescEx property)
        {
            QuantityDescriptAttribute result = null;
            QuantityDescriptAttribute cur; 

            foreach (System.ComponentModel.PropertyDescriptor prop in property.Props)
            {
                cur = prop.Attributes[typeof(QuantityDescriptAttribute)] as QuantityDescriptAttribute;
                if (cur != null)
                    result += cur;
            }
            ConvertULL(ref result);
            return result;
        }
        /// <summary>
        /// Follows a dotted path such as "A.B" from typ: each segment is looked up as a public
        /// property of the previous segment's property type, and its attribute, if any, is added.
        /// </summary>
        public static QuantityDescriptAttribute GetQuantityDescriptAttribute(Type typ, string str)
        {
            QuantityDescriptAttribute atr = null;
            QuantityDescriptAttribute next;

            Type curTyp = typ;
            PropertyInfo pi;
            string[] propNames = str.Split(new char[] { '.' });
            foreach (string s in propNames)
            {
                pi = curTyp.GetProperty(s);
                // An unknown segment ends the walk: the attributes gathered so far are returned as
                // they are, without the ULL renaming.
                if (pi == null)
                    return atr;
                next = QUADETOR.Types.PropertyFunctions.GetQuantAtr(pi);
                if (next != null) atr += next;
                curTyp = pi.PropertyType;
            }
            ConvertULL(ref atr);
            return atr;
        }

        /// <summary>
        /// Uses the same folding as the descriptor overload, but gets each property's attribute
        /// from PropertyFunctions.GetQuantAtr.
        /// </summary>
        public static QuantityDescriptAttribute GetQuantityDescriptAttribute(List<System.Reflection.PropertyInfo> property)
        {
            QuantityDescriptAttribute result = null;
            QuantityDescriptAttribute cur;
            foreach (System.Reflection.PropertyInfo prop in property)
            {
                cur = QUADETOR.Types.PropertyFunctions.GetQuantAtr(prop);
                if (cur != null)
                    result += cur;
            }
            ConvertULL(ref result);
            return result;
        }
        /// <summary>
        /// For group "U" names that start with "ULL", every "LL" is removed and the next phase in
        /// the cycle is appended, so "ULL1" becomes "U12", "ULL2" becomes "U23" and "ULL3" becomes
        /// "U31".
        /// </summary>
        private static void ConvertULL(ref QuantityDescriptAttribute atr)
        {
            if (atr == null) return;
            if ((atr._group == "U") && (atr._userName.StartsWith("ULL")))
            {
                // The rename works on a fresh copy, so the instance passed in is never altered;
                // after a single match that instance is the very attribute read from the property.
                atr = new QuantityDescriptAttribute(atr._userName, atr._unit, atr._group, atr._subgroup, atr.c);
                string str = atr._userName.Replace("LL", "");
                // Names shorter than two characters get no suffix, and a second character other
                // than '1' to '3' leaves the name as it is, so "ULLN" ends up as "UN".
                if (str.Length > 1)
                {
                    switch (str[1])
                    {
                        case '1':
                            str += "2"; break;
                        case '2':
                            str += "3"; break;
                        case '3':
                            str += "1"; break;
                    }
                }
                atr._userName = str;
            }
        }
        /// <summary>
        /// Groups listed in order come first, in that order, followed by groups not listed there in
        /// the order they are first met; within a group, lists keep their input order. Example:
        /// order {"P","U"} with groups U, I, P, U gives the items at positions 2, 0, 3, 1.
        /// </summary>
        public static List<List<System.Reflection.PropertyInfo>> sortProps(List<List<System.Reflection.PropertyInfo>> props, string[] order)
        {
            #region sorting
            if (props == null) return null;

            List<List<System.Reflection.PropertyInfo>> sorted_props
                = new List<List<System.Reflection.PropertyInfo>>();
            int len = props.Count;
            string[] groups = new string[len];
            bool[] sorting = new bool[len];
            QuantityDescriptAttribute atr;

            for (int j = 0; j < props.Count; j++)
            {
                atr = GetQuantityDescriptAttribute(props[j]);
                // The "ULLN" entry and entries whose name starts with '3' or '∑' and whose
                // subgroup contains min or max keep a null group, and a null group never joins
                // order_list, so these entries are dropped unless order itself lists null.
                if (atr.userName == "ULLN") continue;
                if ((atr.userName.IndexOf('3') == 0 || atr.userName.IndexOf('∑') == 0) && atr.subgroup != null && (atr.subgroup.Contains("min") || atr.subgroup.Contains("max"))) continue;

                groups[j] = atr.group;

                sorting[j] = false;
            }
            List<string> order_list = new List<string>(order);

            // Appends each group that is not in the list yet, in first-seen order; the ==
            // comparison makes the matching exact and case-sensitive.
            foreach (string s in groups)
            {
                bool b = true;
                foreach (string t in order_list)
                {
                    if (t == s) b = false;
                }
                if (b && s != null) order_list.Add(s);
            }

            foreach (string s in order_list)
            {
                for (int i = 0; i < len; i++)
                {
                    if (groups[i] == s)
                    {
                        sorted_props.Add(props[i]);
                        sorting[i] = true;
                    }
                }
            }
            for (int i = 0; i < len; i++)
            {
                if (!sorting[i]) 
                    if (groups[i] != null)
                        sorted_props.Add(props[i]);
            }

            return sorted_props;
            #endregion
        }
        /// <summary>
        /// Orders the entries the same way as the overload above, but takes each entry's
        /// QuantityAtribute directly instead of combining the attributes of a property chain.
        /// </summary>
        public static List<QUADETOR.Types.PropertyDescEx> sortProps(List<QUADETOR.Types.PropertyDescEx> props, string[] order)
        {
            #region sorting
            if (props == null) return null;

            List<QUADETOR.Types.PropertyDescEx> sorted_props
                = new List<QUADETOR.Types.PropertyDescEx>();
            int len = props.Count;
            string[] groups = new string[len];
            bool[] sorting = new bool[len];
            QuantityDescriptAttribute atr;

            for (int j = 0; j < props.Count; j++)
            {
                atr = props[j].QuantityAtribute;
                if (atr.userName == "ULLN") continue;
                if ((atr.userName.IndexOf('3') == 0 || atr.userName.IndexOf('∑') == 0) && atr.subgroup != null && (atr.subgroup.Contains("min") || atr.subgroup.Contains("max"))) continue;

                groups[j] = atr.group;

                sorting[j] = false;
            }
            List<string> order_list = new List<string>(order);

            foreach (string s in groups)
            {
                bool b = true;
                foreach (string t in order_list)
                {
                    if (t == s) b = false;
                }
                if (b && s != null) order_list.Add(s);
            }

            foreach (string s in order_list)
            {
                for (int i = 0; i < len; i++)
                {
                    if (groups[i] == s)
                    {
                        sorted_props.Add(props[i]);
                        sorting[i] = true;
                    }
                }
            }
            for (int i = 0; i < len; i++)
            {
                if (!sorting[i])
                    if (groups[i] != null)
                        sorted_props.Add(props[i]);
            }

            return sorted_props;
            #endregion
        }
    }




}
