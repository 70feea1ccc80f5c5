using System;
using System.Text;
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Structures.SMP;

namespace QUADETOR.Structures.ZPA
{
	/// <summary>
	/// Wraps the text readout of a ZPA electricity meter (DT4_CM_EL_TEXT, IEC 62056-21 style) as the
	/// system's identification and notebook, like MBUSmeters does for M-Bus: the identification line
	/// "/ZPA4ident" gives the notebook name, a data line "C.1.0(serial)" (or "0.0.0(...)") the
	/// device number.
	/// </summary>
	public class ZPAidentify : QuadetorStructure
	{
		public SmpIdentify ident;
		public SmpNotebook notebookSMP;
		public string text = "";

		public ZPAidentify()
		{
		}

		public ZPAidentify(ByteArray ba)
		{
			fromByteArray(ba);
		}

		public override void fromByteArray(ByteArray ba)
		{
			ByteArray.checkNullAndLength(ba, "ZPAidentify");
			text = Encoding.ASCII.GetString(ba.bytes);
			string[] lines = text.Split(new char[] { '\r', '\n', '\x02' }, StringSplitOptions.RemoveEmptyEntries);
			// "/" + 3 letters of the maker + baud rate character + identification
			if (lines.Length == 0 || lines[0].Length < 5 || lines[0][0] != '/')
				throw new InvalidStructureException("ZPAidentify", ba);

			ident = new SmpIdentify();
			ident.Identifycation = new CIdentification((ushort)EPropsType.ZPA, 1);
			foreach (string line in lines)
			{
				int end = line.IndexOf(')');
				uint no;
				if ((line.StartsWith("C.1.0(") || (line.StartsWith("0.0.0(") && ident.DeviceNo == 0)) && end > 6
					&& uint.TryParse(line.Substring(6, end - 6), out no))
					ident.DeviceNo = no;
			}

			notebookSMP = new SmpNotebook(new ByteArray(64));
			notebookSMP.measName = lines[0].Substring(1, 3) + " " + lines[0].Substring(5);
			notebookSMP.objekt = "Electricity Meters";
		}

		public override ByteArray toByteArray()
		{
			return new ByteArray(Encoding.ASCII.GetBytes(text));
		}
	}
}
