/*
 * Serializable configuration for dashboard gadgets. A GadgetConfig bundles three arrays of
 * settings: plain graphs, database graphs and live-data views. Plain graphs and live-data views
 * list AlarmDev entries that point at devices. Database graphs list Gadget_GraphConfigDB_Descr
 * entries. Each Color property is marked XmlIgnore and reads or writes a companion ARGB int
 * property, so only the int goes into the XML.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Structures.SMP;
using System.Xml.Serialization;
using QUADETOR.Types;
using QUADETOR.Structures;
using System.Drawing;
using QUADETOR.Lib;

namespace QUADETOR.Remoting.Structures
{
	public class GadgetConfig
	{
		public bool Enabled { get; set; }
		public Gadget_GraphConfig[] GraphConfig { get; set; }
		public Gadget_ActDataConfig[] ActDataConfig { get; set; }
		public Gadget_GraphConfigDB[] GraphConfigDB { get; set; }
		public GadgetConfig()
		{
		}

		/// <summary>
		/// Stores the three array references as given, without copying them. Enabled keeps its
		/// default of false.
		/// </summary>
		public GadgetConfig(Gadget_GraphConfig[] graph, Gadget_ActDataConfig[] act, Gadget_GraphConfigDB[] graphDB)
		{
			GraphConfig = graph;
			GraphConfigDB = graphDB;
			ActDataConfig = act;
		}
	}

	/// <summary>
	/// Names one monitored value on a device (alarm type, device URL, identity, notebook and device
	/// id) and builds its display text.
	/// </summary>
	public class AlarmDev
	{
		/// <summary>
		/// Holds the line colour as a packed ARGB int for XML. The default 0 reads back through
		/// Color_Line as fully transparent black.
		/// </summary>
		public int Color_LineInt { get; set; }
		[XmlIgnore]
		public Color Color_Line
		{
			get
			{
				return Color.FromArgb(Color_LineInt);
			}
			set
			{
				Color_LineInt = value.ToArgb();
			}
		}

		public AlarmsTypes.AlarmTypes Type { get; set; }
		public string DevUrl { get; set; }
		public SmpIdentify Ident { get; set; }
		public SmpNotebook Notebook { get; set; }
		public int DevID { get; set; }

		public AlarmDev()
		{
		}
		public AlarmDev(AlarmsTypes.AlarmTypes type, string devurl)
		{
			this.Type = type;
			this.DevUrl = devurl;
		}

		public AlarmDev(AlarmsTypes.AlarmTypes type, string devurl, SmpIdentify id, int devid, SmpNotebook ntb)
		{
			this.Type = type;
			this.DevUrl = devurl;
			this.Ident = id;
			this.DevID = devid;
			this.Notebook = ntb;
		}

		/// <summary>
		/// Without a Notebook the result is "". Otherwise it starts as "objekt\measName". Identity
		/// text is appended only when both notebook fields are "DEFAULT", so the placeholder name
		/// is not shown alone. Example: a notebook of DEFAULT/DEFAULT with an Ident gives
		/// "DEFAULT\DEFAULT, &lt;IdentifyStringL&gt;, Adr. &lt;DeviceAddr&gt;", and without an
		/// Ident it gives "DEFAULT\DEFAULT, NoIdent".
		/// </summary>
		public string ToShortString()
		{
			string str = "";

			if (Notebook != null) str = string.Format("{0}\\{1}", Notebook.objekt, Notebook.measName);
			if (string.IsNullOrEmpty(str) || (Notebook != null && (Notebook.objekt == "DEFAULT" && Notebook.measName == "DEFAULT")))
			{
				if (Ident != null) str += (Notebook == null ? "" : ", " + Ident.IdentifyStringL + ", Adr. " + Ident.DeviceAddr);
				else str += (Notebook == null ? "" : ", " + "NoIdent");
			}

			return str;
		}
		/// <summary>
		/// Builds the same measurement prefix as ToShortString, then adds two spaces, the
		/// alarm-type description and a bracketed type text, giving "&lt;meas&gt;
		/// &lt;description&gt;[&lt;typeStrL&gt;]".
		/// </summary>
		public override string ToString()
		{
			string identify = "";
			string description = "";
			string meas = "";
			string typeStrL = "";

			if (Notebook != null) meas = string.Format("{0}\\{1}", Notebook.objekt, Notebook.measName);
			if (string.IsNullOrEmpty(meas) || (Notebook != null && (Notebook.objekt == "DEFAULT" && Notebook.measName == "DEFAULT")))
			{
				if (Ident != null) meas += (Notebook == null ? "" : ", " + Ident.IdentifyStringL + ", Adr. " + Ident.DeviceAddr);
				else meas += (Notebook == null ? "" : ", " + "NoIdent");
			}
			// typeStrL starts empty and is passed by ref, so the call can set the text that
			// appears inside the brackets.
			description = AlarmsTypes.AlarmTypeToString(Ident, Type, ref typeStrL);
			identify = meas + "  " + description + "[" + typeStrL + "]";

			return identify;
		}
	}



	/// <summary>
	/// Settings for one graph gadget: an integer type and range, background and line colours stored
	/// as ARGB ints, and the AlarmDev entries to plot.
	/// </summary>
	public class Gadget_GraphConfig
	{
		public int Type { get; set; }
		public int Range { get; set; }
		public int Color_BackgroundInt { get; set; }
		public int Color_LinesInt { get; set; }

		[XmlIgnore]
		public Color Color_Lines
		{
			get
			{
				return Color.FromArgb(Color_LinesInt);
			}
			set
			{
				Color_LinesInt = value.ToArgb();
			}
		}
		[XmlIgnore]
		public Color Color_Background
		{
			get
			{
				return Color.FromArgb(Color_BackgroundInt);
			}
			set
			{
				Color_BackgroundInt = value.ToArgb();
			}
		}

		public List<AlarmDev> List { get; set; }
		public Gadget_GraphConfig()
		{
		}
	}

	/// <summary>
	/// Settings for a graph fed from the database. Its layout matches Gadget_GraphConfig, but its
	/// series are Gadget_GraphConfigDB_Descr entries.
	/// </summary>
	public class Gadget_GraphConfigDB
	{
		public int Color_BackgroundInt { get; set; }
		public int Color_LinesInt { get; set; }

		[XmlIgnore]
		public Color Color_Lines
		{
			get
			{
				return Color.FromArgb(Color_LinesInt);
			}
			set
			{
				Color_LinesInt = value.ToArgb();
			}
		}
		[XmlIgnore]
		public Color Color_Background
		{
			get
			{
				return Color.FromArgb(Color_BackgroundInt);
			}
			set
			{
				Color_BackgroundInt = value.ToArgb();
			}
		}
		
		public int Type { get; set; }
		public int Range { get; set; }
		public List<Gadget_GraphConfigDB_Descr> List { get; set; }
		public Gadget_GraphConfigDB()
		{
		}
	}

	/// <summary>
	/// Describes one database series: the group, subgroup, name, value name and unit of a quantity,
	/// plus the DB and MnameObject it is read from.
	/// </summary>
	public class Gadget_GraphConfigDB_Descr
	{
		public int Color_LineInt { get; set; }

		[XmlIgnore]
		public Color Color_Line
		{
			get
			{
				return Color.FromArgb(Color_LineInt);
			}
			set
			{
				Color_LineInt = value.ToArgb();
			}
		}
		
		public string Name { get; set; }
		public string Group { get; set; }
		public string Subgroup { get; set; }
		public string Unit { get; set; }
		
		public string Valuename { get; set; }

		public ToDB DB { get; set; }
		public MnameObject MnameObject { get; set; }
		public Gadget_GraphConfigDB_Descr()
		{ }
		public Gadget_GraphConfigDB_Descr(string group, string subgroup, string unit, string valuename, string name, ToDB db, MnameObject mno)
		{
			this.Group = group;
			this.Subgroup = subgroup;
			this.Unit = unit;
			this.Valuename = valuename;
			this.Name = name;
			this.DB = db;
			this.MnameObject = mno;
		}
		/// <summary>
		/// Returns "" when there is no MnameObject. Otherwise it returns the MnameObject text, two
		/// spaces, the translated Valuename, then the unit in brackets, for example "&lt;object&gt;
		/// &lt;translated name&gt;[V]".
		/// </summary>
		public override string ToString()
		{
			if (MnameObject == null) return "";
			return MnameObject + "  " + QuantityDescriptAttribute.Translate(Valuename) + "[" + Unit + "]";
		}
		/// <summary>
		/// Two descriptors match only when both have a non-null MnameObject and the two are equal,
		/// the other's DB is non-null and equal to this DB, and Group, Name and Subgroup are equal
		/// as strings. Unit, Valuename and colour are ignored. An instance whose MnameObject is
		/// null matches nothing, not even itself.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is Gadget_GraphConfigDB_Descr == false) return false;
			if ((obj as Gadget_GraphConfigDB_Descr) == null) return false;
			if ((obj as Gadget_GraphConfigDB_Descr).MnameObject == null) return false;
			if (MnameObject == null) return false;
			if ((obj as Gadget_GraphConfigDB_Descr).MnameObject.Equals(MnameObject) == false) return false;
			if ((obj as Gadget_GraphConfigDB_Descr).DB == null) return false;
			if ((obj as Gadget_GraphConfigDB_Descr).DB.Equals(DB) == false) return false;
			if ((obj as Gadget_GraphConfigDB_Descr).Group != Group ||
				(obj as Gadget_GraphConfigDB_Descr).Name != Name ||
				(obj as Gadget_GraphConfigDB_Descr).Subgroup != Subgroup) return false;
			return true;
		}
	}

	/// <summary>
	/// Settings for a live-data gadget: an integer type, a Reload value, colours stored as ARGB
	/// ints, and the AlarmDev entries to show.
	/// </summary>
	public class Gadget_ActDataConfig
	{
		public int Color_BackgroundInt { get; set; }
		public int Color_LinesInt { get; set; }

		[XmlIgnore]
		public Color Color_Lines
		{
			get
			{
				return Color.FromArgb(Color_LinesInt);
			}
			set
			{
				Color_LinesInt = value.ToArgb();
			}
		}
		[XmlIgnore]
		public Color Color_Background
		{
			get
			{
				return Color.FromArgb(Color_BackgroundInt);
			}
			set
			{
				Color_BackgroundInt = value.ToArgb();
			}
		}
		
		public int Type { get; set; }
		public int Reload { get; set; }
		public List<AlarmDev> List { get; set; }
		public Gadget_ActDataConfig()
		{
		}
	}
}
