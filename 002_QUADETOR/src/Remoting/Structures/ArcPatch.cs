/*
 * Groups a list of ArcPatchArcTypesDB entries, a DeviceUrl, loop statistics, a download method, a
 * loop repeat time, pause and run-now flags and a progress value for XML serialization. The
 * two-argument constructor sets only the list and the device URL, so every other member keeps its
 * default.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QUADETOR.Communication;
using QUADETOR.Types;

namespace QUADETOR.Remoting.Structures
{
    public class ArcPatch
    {
        public ArcPatch()
        { }

        public ArcPatch(List<ArcPatchArcTypesDB> ArcTypesDBs, DeviceUrl DeviceUrl)
        {
            ArcTypeDB = ArcTypesDBs;
            DevUrl = DeviceUrl;
        }

        /// <summary>
        /// With XmlElement on a list, the entries are written as repeated ArcParams elements
        /// directly under the parent, with no wrapping element.
        /// </summary>
        [XmlElement("ArcParams")]
        public List<ArcPatchArcTypesDB> ArcTypeDB;

        [XmlElement("Stats")]
        public LoopStats LoopStats;

        [XmlElement("DeviceUrl")]
        public DeviceUrl DevUrl;

        [XmlElement("Down_Method")]
        public EZpusobStahovani DownMethod { get; set; }

        public int LoopRepeatTime { get; set; }

        public bool isPaused { get; set; }

        public bool Now { get; set; }

        public Progress Progress { get; set; }
    }
}
