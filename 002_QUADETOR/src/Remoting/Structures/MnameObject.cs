/*
 * Serializable pair of an MName and an Object string, with optional aliases and an SmpIdentify;
 * equality compares only the two main strings, ignoring case.
 */
using QUADETOR.Structures.SMP;
using System;

namespace QUADETOR.Remoting.Structures
{
	[Serializable]
	public class MnameObject
	{
		public string MName
		{
			get;
			set;
		}
		public string MNameAlias
		{
			get;
			set;
		}
		public string Object
		{
			get;
			set;
		}
		public string ObjectAlias
		{
			get;
			set;
		}
		public SmpIdentify SmpIdentify
		{
			get;
			set;
		}
		public MnameObject(string mname, string obj)
		{
			this.MName = mname;
			this.Object = obj;
		}
		public MnameObject(string mname, string mnamealias, string obj, string objalias, SmpIdentify smpIdentify)
		{
			this.MName = mname;
			this.MNameAlias = mnamealias;
			this.Object = obj;
			this.ObjectAlias = objalias;
			this.SmpIdentify = smpIdentify;
		}
		public MnameObject()
		{
		}
		/// <summary>
		/// Prints Object, a backslash, then MName, with a dash for either one when it is null; e.g.
		/// Object "A" with a null MName gives A\-.
		/// </summary>
		public override string ToString()
		{
			string text = this.Object ?? "-";
			text += "\\";
			return text + (this.MName ?? "-");
		}
		/// <summary>
		/// Aliases and SmpIdentify are ignored. Object and MName must be non-null on both
		/// instances, since ToLowerInvariant is called on each.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			MnameObject mnameObject = obj as MnameObject;
			return !(mnameObject == null) && !(mnameObject.Object.ToLowerInvariant() != this.Object.ToLowerInvariant()) && !(mnameObject.MName.ToLowerInvariant() != this.MName.ToLowerInvariant());
		}
	}
}
