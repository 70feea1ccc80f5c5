/*
 * Marks properties with a configuration name and a bit mask, and folds the marks found on a list
 * of properties into one attribute through GetByProperty. A mark that has a name replaces the
 * running result. A mark without a name adds its bits to that result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
namespace QUADETOR
{
    namespace Structures
    {
        namespace SMP
        {
            
            public class ArcConfigAtrAttribute : System.Attribute
            {
                private string _cnfg;
                public string cnfg
                {
                    get
                    {
                        return _cnfg;
                    }
                }
                private uint _mask;
                public uint mask { get { return _mask; }
                    set { _mask = value; }
                }

                public ArcConfigAtrAttribute(string cnfg,uint mask)
                {
                    _cnfg = cnfg;_mask = mask;
                }

                /// <summary>
                /// Walks the properties in list order and uses only the first ArcConfigAtrAttribute
                /// each one declares. The first mark found starts the result. A later mark with a
                /// non-null cnfg replaces it and drops the bits gathered so far. A mark with a null
                /// cnfg ORs its mask into the current result, which changes that attribute object.
                /// Example: a named mask 0x01 followed by an unnamed 0x04 gives 0x05. An empty
                /// list, or one with no marked property, returns null.
                /// </summary>
                public static ArcConfigAtrAttribute GetByProperty(List<PropertyInfo> pr)
                {
                    ArcConfigAtrAttribute atr = null;
                    ArcConfigAtrAttribute result = null;
                    object[] attributeArray;
                    foreach (PropertyInfo refInfo in pr)
                    {
                        attributeArray = refInfo.GetCustomAttributes(typeof(ArcConfigAtrAttribute), false);
                        if ((attributeArray.Length > 0) &&
                            (attributeArray[0] is ArcConfigAtrAttribute))
                        {
                            result = attributeArray[0] as ArcConfigAtrAttribute;
                            if (atr == null)
                            {
                                atr = result;
                            }
                            else if(result.cnfg != null){
                                atr = result; 
                            }
                            else
                            {
                                atr.mask |= result.mask;
                            }
                        }
                    }
                    return atr;
                }
            }
        }
    }
}
