/*
 * Turns a received M-Bus telegram into the SMP-style structures used elsewhere: an identity, a
 * notebook and an ElmerData energy block. fromByteArray runs the MBUSdecoder and stops early,
 * leaving ident, notebookSMP and ElmerData null, when decoding fails or the medium is not
 * electricity. Otherwise it fills every energy slot with uint.MaxValue as "no value", then copies
 * in the energy records that the telegram carries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using QUADETOR.Structures;
using QUADETOR.Lib;
using QUADETOR.Structures.SMP;
using QUADETOR.Structures.MBUS;

namespace QUADETOR.Structures.MBUS
{
	public class MBUSmeters : QuadetorStructure
	{
		public SmpIdentify ident;
		public SmpNotebook notebookSMP;
		public SmpElmerActData ElmerData;
		public MBUSdecoder decodedData;

		public string name = "";

		public MBUSmeters()
		{

		}

		/// <summary>
		/// Decodes at once. Callers must check ElmerData or ident for null to know whether the
		/// telegram was a usable electricity meter.
		/// </summary>
		public MBUSmeters(ByteArray ba)
		{
			fromByteArray(ba);
		}

		// Read only: a meter's telegram is never sent back.
		public override ByteArray toByteArray()
		{
			return null;
		}

		public override void fromByteArray(ByteArray ba)
		{
			decodedData = new MBUSdecoder();

			if (!decodedData.TryDecodeElmerData(ba)) return;

			if (decodedData.medium != MBUSdecoder.MBUSmedium.electricity) return;

			ident = new SmpIdentify();
			// The notebook's objekt is a fixed category, and measName combines the manufacturer
			// with the primary and secondary addresses so that each meter gets its own name.
			ident.Identifycation = new CIdentification(4099, 1);

			notebookSMP = new SmpNotebook(new ByteArray(64));
			notebookSMP.measName = decodedData.Manufacturer + " ADR:" + decodedData.PrimaryAddres + " SADR:" + decodedData.SecondaryAddres;
			notebookSMP.objekt = "Electricity Meters";

			ElmerData = new SmpElmerActData();
			ElmerData.MTN = 1;
			ElmerData.MTP = 1;
			ElmerData.MTNN = 1;
			ElmerData.MTPN = 1;
			ElmerData.I = new uint[3];
			ElmerData.E = new uint[3];
			ElmerData.L = new uint[3];
			ElmerData.C = new uint[3];

			ElmerData.IT = new uint[3];
			ElmerData.ET = new uint[3];
			ElmerData.LT = new uint[3];
			ElmerData.CT = new uint[3];

			ElmerData.LM_I = new uint[3];
			ElmerData.LM_E = new uint[3];
			ElmerData.LM_L = new uint[3];
			ElmerData.LM_C = new uint[3];

			ElmerData.LM_IT = new uint[3];
			ElmerData.LM_ET = new uint[3];
			ElmerData.LM_LT = new uint[3];
			ElmerData.LM_CT = new uint[3];

			// Four groups of three maximum-average entries, each set to zero with an invalid time,
			// so that consumers find populated arrays even though M-Bus supplies no such data
			// here.
			ElmerData.PavgMax = new QUADETOR.Types.FloatMaxValueTime[4][];
			for (int q = 0; q < 4; q++)
			{
				ElmerData.PavgMax[q] = new QUADETOR.Types.FloatMaxValueTime[3];
			}
			for (int q = 0; q < 4; q++)
			{
				for (int w = 0; w < 3; w++)
				{
					ElmerData.PavgMax[q][w] = new QUADETOR.Types.FloatMaxValueTime(0, QUADETOR.Types.QUADETORTime.QuadetorInvalidTime);
				}
			}

			for (int q = 0; q < 3; q++)
			{
				ElmerData.I[q] = uint.MaxValue;
				ElmerData.E[q] = uint.MaxValue;
				ElmerData.L[q] = uint.MaxValue;
				ElmerData.C[q] = uint.MaxValue;

				ElmerData.IT[q] = uint.MaxValue;
				ElmerData.ET[q] = uint.MaxValue;
				ElmerData.LT[q] = uint.MaxValue;
				ElmerData.CT[q] = uint.MaxValue;

				ElmerData.LM_I[q] = uint.MaxValue;
				ElmerData.LM_E[q] = uint.MaxValue;
				ElmerData.LM_L[q] = uint.MaxValue;
				ElmerData.LM_C[q] = uint.MaxValue;

				ElmerData.LM_IT[q] = uint.MaxValue;
				ElmerData.LM_ET[q] = uint.MaxValue;
				ElmerData.LM_LT[q] = uint.MaxValue;
				ElmerData.LM_CT[q] = uint.MaxValue;
			}

			List<MBUSdecoder.VDB> list = new List<MBUSdecoder.VDB>();

			// The device number comes from the first FabricationNo record, if there is one.
			list = decodedData.Contain(MBUSdecoder.VDB.EContainedData.FabricationNo);
			if (list.Count > 0)
			{
				ident.DeviceNo = (uint)list[0].containedDataValueI;
			}

			list = decodedData.Contain(MBUSdecoder.VDB.EContainedData.Energy);
			// The first pass only detects whether any energy record has a phase or a tariff,
			// because that decides how every record is mapped in the second pass.
			bool isphase = false;
			bool isTarif = false;
			foreach (MBUSdecoder.VDB vd in list)
			{
				if (vd.containedDataValueTUS.phase != 0) isphase = true;
				if (vd.containedDataValueTUS.tariff != 0) isTarif = true;
			}
			foreach (MBUSdecoder.VDB vd in list)
			{
				// With neither phase nor tariff, only current records (storage number 0) are used.
				// deviceUnit 0 goes to I[0] and any other unit to E[0]. If there are several
				// records, the last one wins.
				if (!isphase && !isTarif)
				{
					if (vd.containedDataValueTUS.storageNumber != 0) continue;
					if (vd.containedDataValueTUS.deviceUnit == 0)
					{
						ElmerData.I[0] = (uint)vd.containedDataValueTUS.value;
					}
					else
					{
						ElmerData.E[0] = (uint)vd.containedDataValueTUS.value;
					}
				}
				else
				{
					if (isTarif)
					{
						if (vd.containedDataValueTUS.storageNumber != 0) continue;
						if (vd.containedDataValueTUS.deviceUnit == 0)
						{
							// Tariffs 1 to 3 with phase 0 map to slots 0 to 2, so a record with
							// tariff 2, deviceUnit 1 and value 500 sets ET[1] = 500. Other tariffs
							// are dropped.
							if (vd.containedDataValueTUS.tariff > 0 && vd.containedDataValueTUS.tariff <= 3 && vd.containedDataValueTUS.phase == 0) ElmerData.IT[vd.containedDataValueTUS.tariff - 1] = (uint)vd.containedDataValueTUS.value;
						}
						else
						{
							if (vd.containedDataValueTUS.tariff > 0 && vd.containedDataValueTUS.tariff <= 3 && vd.containedDataValueTUS.phase == 0) ElmerData.ET[vd.containedDataValueTUS.tariff - 1] = (uint)vd.containedDataValueTUS.value;
						}
					}
					if (isphase)
					{
						if (vd.containedDataValueTUS.storageNumber != 0) continue;
						if (vd.containedDataValueTUS.deviceUnit == 0)
						{
							if (vd.containedDataValueTUS.phase > 0 && vd.containedDataValueTUS.phase <= 3) ElmerData.I[vd.containedDataValueTUS.phase - 1] = (uint)vd.containedDataValueTUS.value;
						}
						else
						{
							if (vd.containedDataValueTUS.phase > 0 && vd.containedDataValueTUS.phase <= 3) ElmerData.E[vd.containedDataValueTUS.phase - 1] = (uint)vd.containedDataValueTUS.value;
						}
					}
				}
			}
		}
	}
}
