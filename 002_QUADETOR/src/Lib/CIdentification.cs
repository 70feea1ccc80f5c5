/*
 * Builds and queries a device identity from three 16-bit codes: a props code, a device code and a
 * sub-device code. CreatePropsTypes is the single entry point that decodes these codes into an
 * ordered list of EDeviceType flags and then rebuilds the ArchiveList. The three code properties,
 * two constructors and SetByIdent all route through it or adjust its output. Every query reads
 * that list, including the isDeviceType overloads, the class and range lookups, the relay and I/O
 * counts, and the name builder. So the list must be rebuilt, by calling a setter or
 * CreatePropsTypes, before any of these queries means anything.
 */
namespace QUADETOR.Lib
{
	#region Using

	using System;
	using System.Collections.Generic;

	using QUADETOR.Types;

	using DevExpress.Xpo;
	using System.Xml.Serialization;

	#endregion

	/// <summary>
	/// Holds one decoded identity: the props code, the stored device and sub-device codes, the flag
	/// list derived from them, and an ArchiveList built for this instance. The static presets below
	/// double as patterns for comparison and range lookup.
	/// </summary>
	public class CIdentification
	{
		#region static

		/// <summary>
		/// Mask for the top four bits of an EDeviceType value. Entries with all four bits set count
		/// toward SubDeviceType; all other entries count toward deviceType.
		/// </summary>
		private const uint DT8Mask = 0xF0000000;

		/// <summary>
		/// Class markers checked by isSameDeviceClass. Two identities share a class when both lists
		/// contain at least one entry from this array. Order here does not change that result.
		/// </summary>
		public static EDeviceType[] Classes = new EDeviceType[] {
			EDeviceType.DT3_CLASS_SMP,
			EDeviceType.DT3_CLASS_SIMON,
			EDeviceType.DT1_SMC,
			EDeviceType.DT1_PA33,
			EDeviceType.DT3_CLASS_ELMER,
			EDeviceType.DT1_NOVAR,
			EDeviceType.DT1_SMY_SMZ,
			EDeviceType.DT1_SMM_SML_SMN,
			EDeviceType.DT3_CLASS_IOModules,
			EDeviceType.DT3_CLASS_SMCD
		};

		/// <summary>
		/// Preset identities, each decoded at type initialization through the two-argument
		/// constructor with a sub-device code of 0. For example, SMP passes device code 0x4000 into
		/// the SM branch, so its list gets DT1_SMP_SMP, DT2_SMP_44 and DT5_SMP_NormalCT. Each
		/// preset also builds its own ArchiveList during that call.
		/// </summary>
		public static readonly CIdentification
			SMV = new CIdentification((ushort)0x0030, (ushort)0x3000),
			SMP = new CIdentification((ushort)0x0030, (ushort)0x4000),
			SMQ = new CIdentification((ushort)0x0030, (ushort)0x6000),
			SML = new CIdentification((ushort)0x0030, (ushort)0x1000),
			SMM = new CIdentification((ushort)0x0030, (ushort)0x1001),
			SMN = new CIdentification((ushort)0x0030, (ushort)0x1002),
			SMY = new CIdentification((ushort)0x0030, (ushort)0x0900),
			SMZ = new CIdentification((ushort)0x0030, (ushort)0x1100),
			PA33 = new CIdentification((ushort)0x0030, (ushort)0xA000),
			NOVAR = new CIdentification((ushort)0x0040, (ushort)0x0002),
			SMC = new CIdentification((ushort)0x0050, (ushort)0x1100),
			SIMONPQ = new CIdentification((ushort)0x0018, (ushort)0x8000),
			KWZ = new CIdentification((ushort)0x1001, (ushort)0x0001),
			NRC = new CIdentification((ushort)0x0090, (ushort)0x0081),
			SMD = new CIdentification((ushort)0x0058, (ushort)0x2111),
			none = new CIdentification((ushort)0, (ushort)0);

		#endregion

		#region Общие

		//Тип объекта {HB, HC, HД, KB, KC, KД, + модификации }
		private EPropsType _propsType;

		/// <summary>
		/// Полный код типа объекта
		/// </summary>
		public EPropsType propsType
		{
			// Returns the code stored by the last decode. That code is EPropsType.SM when a zero
			// props code was passed together with a nonzero device code.
			get { return _propsType; }
			// Assigning re-decodes everything from the new props code plus the stored _deviceType
			// and _SubDeviceType. The flag list and aList are therefore replaced, not patched.
			set { CreatePropsTypes((ushort)value, _deviceType, _SubDeviceType); }
		}

		/// <summary>
		/// XmlSerializer skips this list, so a deserialized object gets its flags only by way of
		/// the property setters, each of which calls CreatePropsTypes.
		/// </summary>
		[XmlIgnore]
		public List<EDeviceType> deviceTypes = new List<EDeviceType>();

		/// <summary>
		/// Raw device code as last passed to CreatePropsTypes. The setters of the other two
		/// properties reuse it, while the deviceType getter does not read it.
		/// </summary>
		private ushort _deviceType;
		/// <summary>
		/// The getter ORs together every list entry whose top four bits are not all set, then casts
		/// the result to ushort, which drops bits 16 and up. The result is rebuilt from the flags
		/// rather than read back from _deviceType.
		/// </summary>
		public ushort deviceType {
			get {
				uint res = 0;
				for (int i = 0; i < deviceTypes.Count; i++) {
					if ((deviceTypes[i] & (EDeviceType)DT8Mask) != (EDeviceType)DT8Mask) {
                        res |= (uint)deviceTypes[i];
                    }
				}
                return (ushort)res;
			}
			// Re-decodes using the stored props and sub-device codes. If both the stored props
			// code and the new value are 0, the object is cleared instead.
			set { CreatePropsTypes((ushort)_propsType, value, _SubDeviceType); } 
		}
        
		/// <summary>
		/// Raw sub-device code. Only the SMP branch of CreatePropsTypes reads it, and
		/// ClearIdentification resets it to 0.
		/// </summary>
		private ushort _SubDeviceType;
		/// <summary>
		/// Mirror of the deviceType getter. It ORs only the entries whose top four bits are all
		/// set, then casts the result to ushort.
		/// </summary>
		public ushort SubDeviceType { 
			get {
				uint res = 0;
				for (int i = 0; i < deviceTypes.Count; i++) {
					if ((deviceTypes[i] & (EDeviceType)DT8Mask) == (EDeviceType)DT8Mask) {
						res |= (uint)deviceTypes[i];
					}
				}
				return (ushort)res;
			} 
			// If the stored props and device codes are both 0, CreatePropsTypes clears the object,
			// and this assigned value ends up as 0 in _SubDeviceType.
			set { CreatePropsTypes((ushort)_propsType, _deviceType, value); } 
		}

		/// <summary>
		/// Also excluded from XML. It is recreated by every decode and by ClearIdentification.
		/// </summary>
		[XmlIgnore]
		public ArchiveList aList = new ArchiveList();

		#endregion

		#region Constructor

		/// <summary>
		/// Leaves the list and aList empty and all codes at 0 until a setter or CreatePropsTypes
		/// runs.
		/// </summary>
		public CIdentification() { }

		/// <summary>
		/// Decodes immediately, so the list and aList are ready on return.
		/// </summary>
		public CIdentification(ushort PropsType, ushort DeviceType, ushort SubDeviceType)
		{
			CreatePropsTypes(PropsType, DeviceType, SubDeviceType);
		}

		public CIdentification(ushort PropsType, ushort DeviceType)
		{
			CreatePropsTypes(PropsType, DeviceType, 0);
		}

		/// <summary>
		/// Sets the props code and flags directly without decoding. The stored raw codes stay 0 and
		/// aList stays empty. That suits a pattern passed to isDeviceType(CIdentification), which
		/// compares only the props code and list membership.
		/// </summary>
		public CIdentification(EPropsType propsType, params EDeviceType[] devTypes) {
			_propsType = propsType;
			deviceTypes.AddRange(devTypes);
		}

		#endregion

		/// <summary>
		/// сброс идентификации устройства
		/// </summary>
		public void ClearIdentification()
		{
			/// Тип прибора
			_propsType = EPropsType.Undefined;
			/// DT тип устройства
			deviceTypes.Clear();
			/// 1.DEVICE TYPE
			deviceTypes.Add(EDeviceType.DT1_None);
			// Resets the sub-device code but not _deviceType, so the device code from the last
			// decode is kept.
			_SubDeviceType = 0;
			// After a clear, aList is a fresh ArchiveList built without this instance.
			aList = new ArchiveList();
		}

		/// <summary>
		/// Определение типа устройства по идентификатору
		/// </summary>
		public void SetByIdent(Structures.SMP.SmpIdentify ident)
		{
			// A missing identification record resets the object to the DT1_None state instead of
			// keeping stale flags.
			if (ident == null)
			{
				ClearIdentification();
				return;
			}

			// определение дополнительных модификаций EDeviceType.DT2_SMP_SMP_PLUS
			if ( isDeviceType(
				EDeviceType.DT1_SMP_SMP,
				EDeviceType.DT1_SMP_SMV
			) && (ident.SoftwareModules & 0x0001) == 0x0001)
			{
				// DT2_SMP_SMP_PLUS is placed directly after the SMP or SMV entry because
				// GetDeviceTypeString joins texts in list order. Its "+" then follows "SMP" or
				// "SMV", giving names such as "SMP+33 ...".
				int indx = deviceTypes.IndexOf(EDeviceType.DT1_SMP_SMP);
				if (indx == -1) {
					indx = deviceTypes.IndexOf(EDeviceType.DT1_SMP_SMV);
				}
				// An index of -1 cannot occur after the isDeviceType test succeeded, but the check
				// keeps Insert from receiving 0 by accident.
				if (indx != -1) {
					if(indx + 1 < deviceTypes.Count)
						deviceTypes.Insert(indx + 1, EDeviceType.DT2_SMP_SMP_PLUS);
					else
						deviceTypes.Add(EDeviceType.DT2_SMP_SMP_PLUS);
				}
			}

			// диспетчеризация прибора
			aList = new ArchiveList(this);
		}


		/// <summary>
		/// Генерация типа устройства по двум массивам битовых значений
		/// </summary>
		/// <param name="PropsType">Массив описывающий тип прибора и его группу</param>
		/// <param name="DeviceType">Массив описывающий тип устройства</param>
		public void CreatePropsTypes(ushort PropsType, ushort DeviceType, ushort SubDeviceType)
		{
			// The raw device code is stored before the zero test, so an all-zero call still leaves
			// _deviceType at 0.
			_deviceType = DeviceType;
			// Both codes being zero means "no device": the list becomes DT1_None only and the
			// method returns without running the switch.
			if (PropsType == 0 && DeviceType == 0)
			{
				ClearIdentification();
				return;
			}
			// Stored before decoding so that later setters of the other two properties re-decode
			// with the same sub-device code.
			_SubDeviceType = SubDeviceType;
			
			_propsType = (EPropsType)PropsType;

			// A zero props code with a nonzero device code is treated as the SM family.
			if ((ushort)_propsType == 0)
				_propsType = EPropsType.SM;

			// Each decode starts from an empty list, so no flags survive from a previous identity.
			deviceTypes.Clear();

			// SM and Simon return as soon as a family matches. The other cases, and SM or Simon
			// codes that match no family, fall through to the DT1_None check and the aList rebuild
			// at the end.
			switch (_propsType)
			{
				#region EPropsType.SM

				// Families are tested in a fixed order on the top bits of the device code. A code
				// from 0x1000 to 0x10FF becomes SML, SMM or SMN. A top nibble of 0 gives SMY, 1
				// gives SMZ, 0xA gives PA33, and 3, 4 or 6 give SMP. Because the SML test comes
				// first, 0x1000 to 0x10FF never reaches the SMZ branch.
				case EPropsType.SM:
					// A zero device code in the SM family is decoded as 0x4000, which is SMP.
					if (DeviceType == 0)
						DeviceType = 0x4000;

					// SML/SMM/SMN
					if ((DeviceType & 0xff00) == 0x1000)
					{
						/// 4.CM_RTU
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_SHORT);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_SMM_SML_SMN);

						/// 2.DEVICE TYPE
						if ((DeviceType & 0x000f) == 0x0000) deviceTypes.Add(EDeviceType.DT2_SML_33);
						// The low nibble picks the variant: 0 gives SML, 1 gives SMM and 2 gives
						// SMN. Other values leave the list without a DT2 entry.
						if ((DeviceType & 0x000f) == 0x0001) deviceTypes.Add(EDeviceType.DT2_SMM_33);
						if ((DeviceType & 0x000f) == 0x0002) deviceTypes.Add(EDeviceType.DT2_SMN_33);

						aList = new ArchiveList(this);
						return;
					}

					// SMY
					if ((DeviceType & 0xf000) == 0x0000)
					{
						/// 4.CM_RM
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_SHORT);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_SMY_SMZ);
						// SMY gets both the shared SMY/SMZ class entry and its own DT1 entry.
						// GetDeviceClassRange keys on the shared entry, while the name text comes
						// from DT1_SMY.
						deviceTypes.Add(EDeviceType.DT1_SMY);

						/// 2.DEVICE TYPE
						if ((DeviceType & 0x000f) == 0x0000) deviceTypes.Add(EDeviceType.DT2_SMY_33);
						if ((DeviceType & 0x000f) == 0x0001) deviceTypes.Add(EDeviceType.DT2_SMY_33T);
						if ((DeviceType & 0x000f) == 0x0002) deviceTypes.Add(EDeviceType.DT2_SMY_33R);
						if ((DeviceType & 0x000f) == 0x0003) deviceTypes.Add(EDeviceType.DT2_SMY_33RT);

						/// 4.MODIFICATION
						if ((DeviceType & 0x0f00) == 0x0b00) deviceTypes.Add(EDeviceType.DT2_SMY_CAN);
						// The interface is taken from bits 8 to 11: 0xB gives CAN, 0xD gives 485
						// and 0xF gives 232. Any other value adds no interface entry.
						if ((DeviceType & 0x0f00) == 0x0d00) deviceTypes.Add(EDeviceType.DT2_SMY_485);
						if ((DeviceType & 0x0f00) == 0x0f00) deviceTypes.Add(EDeviceType.DT2_SMY_232);

						aList = new ArchiveList(this);
						return;
					}

					// SMZ
					if ((DeviceType & 0xf000) == 0x1000)
					{
						/// 4.CM_RM
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_SHORT);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_SMY_SMZ);
						deviceTypes.Add(EDeviceType.DT1_SMZ);

						/// 2.DEVICE TYPE
						if ((DeviceType & 0x000f) == 0x0000) deviceTypes.Add(EDeviceType.DT2_SMZ_33);
						if ((DeviceType & 0x000f) == 0x0001) deviceTypes.Add(EDeviceType.DT2_SMZ_33T);
						if ((DeviceType & 0x000f) == 0x0002) deviceTypes.Add(EDeviceType.DT2_SMZ_33R);
						if ((DeviceType & 0x000f) == 0x0003) deviceTypes.Add(EDeviceType.DT2_SMZ_33RT);
						// The SMZ variant list extends SMY's with low nibbles 7 and 0xE. For
						// example, 0x1307 yields DT2_SMZ_33ERT plus DT2_SMZ_CAN.
						if ((DeviceType & 0x000f) == 0x0007) deviceTypes.Add(EDeviceType.DT2_SMZ_33ERT);
						if ((DeviceType & 0x000f) == 0x000e) deviceTypes.Add(EDeviceType.DT2_SMZ_33ERA);

						/// 4.MODIFICATION
						if ((DeviceType & 0x0f00) == 0x0300) deviceTypes.Add(EDeviceType.DT2_SMZ_CAN);
						if ((DeviceType & 0x0f00) == 0x0500) deviceTypes.Add(EDeviceType.DT2_SMZ_485);
						if ((DeviceType & 0x0f00) == 0x0700) deviceTypes.Add(EDeviceType.DT2_SMZ_232);

						aList = new ArchiveList(this);
						return;
					}

					// IO
					if ((DeviceType & 0xf000) == 0xa000)
					{
						/// 4.CM_RTU
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_SHORT);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_PA33);

						/// 2.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT2_PA33);

						// PA33 has no sub-variants, so the device code is not decoded past its top
						// nibble.
						aList = new ArchiveList(this);
						return;
					}

					// SMP
					if ((DeviceType & 0xF000) == 0x3000 ||
						(DeviceType & 0xF000) == 0x4000 ||
						(DeviceType & 0xF000) == 0x6000)
					{
						/// 4.CT_MODEL
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_LONG);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_SMP);

						/// 3.CLASS_DEVICE
						deviceTypes.Add(EDeviceType.DT3_CLASS_SMP);

						/// SMP Family
						/// SMV or SMP of SMQ
						if ((DeviceType & 0xF000) == 0x3000) deviceTypes.Add(EDeviceType.DT1_SMP_SMV);

						/// SMP
						if ((DeviceType & 0xF000) == 0x4000) deviceTypes.Add(EDeviceType.DT1_SMP_SMP);

						/// SMQ
						if ((DeviceType & 0xF000) == 0x6000) deviceTypes.Add(EDeviceType.DT1_SMP_SMPQ);

						/// 2.DEVICE TYPE
						if ((DeviceType & 0x0010) == 0x0000) deviceTypes.Add(EDeviceType.DT2_SMP_44);
						// Bit 4 selects 33 when set and 44 when clear, so every SMP identity gets
						// exactly one of the two.
						if ((DeviceType & 0x0010) == 0x0010) deviceTypes.Add(EDeviceType.DT2_SMP_33);

						/// SMP subdevice
						if ((SubDeviceType & 0x8000) == 0x8000) deviceTypes.Add(EDeviceType.DT5_SMP_MINUS);
						if ((SubDeviceType & 0x0010) == 0x0010) deviceTypes.Add(EDeviceType.DT5_SMP_2);
						if ((SubDeviceType & 0x0020) == 0x0020) deviceTypes.Add(EDeviceType.DT5_SMP_L);
						// Normal CT is added only when bit 7 and the low nibble of the sub-device
						// code are all zero. For sub-device 0x0080 this adds DT5_SMP_F instead,
						// and 0x0003 adds DT5_SMP_X050.
						if ((SubDeviceType & 0x008f) == 0x0000) deviceTypes.Add(EDeviceType.DT5_SMP_NormalCT);
						if ((SubDeviceType & 0x0080) == 0x0080) deviceTypes.Add(EDeviceType.DT5_SMP_F);
						// The low nibble maps 1 to 0xC onto the X-series flags. Values 0 and 0xD
						// to 0xF add none of them.
						if ((SubDeviceType & 0x000f) == 0x0001) deviceTypes.Add(EDeviceType.DT5_SMP_X005);
						if ((SubDeviceType & 0x000f) == 0x0002) deviceTypes.Add(EDeviceType.DT5_SMP_X025);
						if ((SubDeviceType & 0x000f) == 0x0003) deviceTypes.Add(EDeviceType.DT5_SMP_X050);
						if ((SubDeviceType & 0x000f) == 0x0004) deviceTypes.Add(EDeviceType.DT5_SMP_X075);
						if ((SubDeviceType & 0x000f) == 0x0005) deviceTypes.Add(EDeviceType.DT5_SMP_X100);
						if ((SubDeviceType & 0x000f) == 0x0006) deviceTypes.Add(EDeviceType.DT5_SMP_X150);
						if ((SubDeviceType & 0x000f) == 0x0007) deviceTypes.Add(EDeviceType.DT5_SMP_X200);
						if ((SubDeviceType & 0x000f) == 0x0008) deviceTypes.Add(EDeviceType.DT5_SMP_X250);
						if ((SubDeviceType & 0x000f) == 0x0009) deviceTypes.Add(EDeviceType.DT5_SMP_X300);
						if ((SubDeviceType & 0x000f) == 0x000A) deviceTypes.Add(EDeviceType.DT5_SMP_X400);
						if ((SubDeviceType & 0x000f) == 0x000B) deviceTypes.Add(EDeviceType.DT5_SMP_X500);
						if ((SubDeviceType & 0x000f) == 0x000C) deviceTypes.Add(EDeviceType.DT5_SMP_X600);

						/// SUB DEVICE 2.DEVICE TYPE SMP A/T
						if ((DeviceType & 0x0003) == 0x0001)
							deviceTypes.Add(EDeviceType.DT2_SMP_RR);
						// The low two bits give RR, II or RI, and 0 adds none. Example: device
						// 0x4313 with sub-device 0 decodes to SMP, 33, NormalCT, RI and ETH,
						// because 0x4313 & 0x000C is 0 and so neither A nor T is added.
						if ((DeviceType & 0x0003) == 0x0002)
							deviceTypes.Add(EDeviceType.DT2_SMP_II);
						if ((DeviceType & 0x0003) == 0x0003)
							deviceTypes.Add(EDeviceType.DT2_SMP_RI);

						/// SUB DEVICE 2.DEVICE TYPE SMP MODIFICATION
						if ((DeviceType & 0x0f00) == 0x0100)
							deviceTypes.Add(EDeviceType.DT2_SMP_485);
						if ((DeviceType & 0x0f00) == 0x0300)
							deviceTypes.Add(EDeviceType.DT2_SMP_ETH);
						if ((DeviceType & 0x0f00) == 0x0400)
							deviceTypes.Add(EDeviceType.DT2_SMP_Wifi);
						if ((DeviceType & 0x0f00) == 0x0600)
							deviceTypes.Add(EDeviceType.DT2_SMP_232);


						/// 2.DEVICE TYPE 2 SMP_T A/T
						if ((DeviceType & 0x000c) == 0x0008)
							deviceTypes.Add(EDeviceType.DT2_SMP_A);
						// Bits 2 and 3 select A when the value is 0x8 and T when it is 0xC. Values
						// 0x0 and 0x4 add neither.
						if ((DeviceType & 0x000c) == 0x000C)
							deviceTypes.Add(EDeviceType.DT2_SMP_T);

						// Every successful SM decode ends here or in an earlier early return, so
						// each of them rebuilds aList before returning.
						aList = new ArchiveList(this);
						return;
					}

					break;
				#endregion

				#region EPropsType.Simon

				// Simon codes branch on the top nibble: 0 gives SIMON PLUS, 8 gives SIMON PQ and 1
				// gives Bravo. Any other nibble leaves the list empty, so it becomes DT1_None.
				case EPropsType.Simon:
					// SIMON_Plus
					if ((DeviceType & 0xF000) == 0x0000)
					{
						/// 4.CT_MODEL
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_LONG);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_SMP);
						// SIMON PLUS shares DT3_CLASS_SMP with the SM family. isSameDeviceClass
						// and GetDeviceClassRange therefore treat it as SMP-class.
						deviceTypes.Add(EDeviceType.DT1_SMP_SIMON_PLUS);

						/// 3.CLASS_DEVICE
						deviceTypes.Add(EDeviceType.DT3_CLASS_SMP);

						/// 2.DEVICE TYPE
						if ((DeviceType & 0x0001) == 0x0001)
							deviceTypes.Add(EDeviceType.DT2_SIMON_PLUS_IS1);
						else
							deviceTypes.Add(EDeviceType.DT2_SIMON_PLUS_IS0);

						/// 2.DEVICE TYPE
						if ((DeviceType & 0x0002) == 0x0002)
							deviceTypes.Add(EDeviceType.DT2_SIMON_PLUS_D1);
						else
							deviceTypes.Add(EDeviceType.DT2_SIMON_PLUS_D0);

						/// 2.DEVICE TYPE
						if ((DeviceType & 0x0004) == 0x0004)
							deviceTypes.Add(EDeviceType.DT2_SIMON_PLUS_K1);
						else
							deviceTypes.Add(EDeviceType.DT2_SIMON_PLUS_K0);
						// Each of bits 0 to 2 adds one of two entries, so a SIMON PLUS list always
						// carries exactly three DT2 flags.
						aList = new ArchiveList(this);
						return;
					}
					// SIMON_PQ
					if ((DeviceType & 0xF000) == 0x8000)
					{
						/// 4.CT_MODEL
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_LONG);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_SMP);
						// SIMON PQ and Bravo belong to DT3_CLASS_SIMON instead of the SMP class.
						deviceTypes.Add(EDeviceType.DT1_SMP_SIMON_PQ);

						/// 3.CLASS_DEVICE
						deviceTypes.Add(EDeviceType.DT3_CLASS_SIMON);

						/// 2.DEVICE TYPE SMP_SIMON_PQ
						{
							/// INTERFACE Wifi
							if ((DeviceType & 0x0f00) == 0x0400)
								deviceTypes.Add(EDeviceType.DT2_SMP_Wifi);
							// T is added only when both bits 2 and 3 are set, the same test the
							// SMP branch uses.
							if ((DeviceType & 0x000c) == 0x000c)
								deviceTypes.Add(EDeviceType.DT2_SMP_T);
						}
						aList = new ArchiveList(this);
						return;
					}
					if ((DeviceType & 0xF000) == 0x1000)
					{
						/// 4.CT_MODEL
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_LONG);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_SMP);
						deviceTypes.Add(EDeviceType.DT1_SMP_BRAVO);

						/// 3.CLASS_DEVICE
						deviceTypes.Add(EDeviceType.DT3_CLASS_SIMON);

						/// 2.DEVICE TYPE SMP_Bravo
						{
							// Bits 8 to 15 select the Bravo model. For example, 0x1900 gives
							// 332-16, while 0x1200 adds no model entry.
							if ((DeviceType & 0xff00) == 0x1100)
								deviceTypes.Add(EDeviceType.DT2_BRAVO_304);
							if ((DeviceType & 0xff00) == 0x1700)
								deviceTypes.Add(EDeviceType.DT2_BRAVO_332_4);
							if ((DeviceType & 0xff00) == 0x1800)
								deviceTypes.Add(EDeviceType.DT2_BRAVO_332_8);
							if ((DeviceType & 0xff00) == 0x1900)
								deviceTypes.Add(EDeviceType.DT2_BRAVO_332_16);
							if ((DeviceType & 0xff00) == 0x1a00)
								deviceTypes.Add(EDeviceType.DT2_BRAVO_332_32);

							// The low bits are tested independently. 0x1909 adds 332-16, PT100
							// (bit 0) and D (bit 3), while Wifi2 needs a low nibble of exactly 4.
							if ((DeviceType & 0x000f) == 0x0004)
								deviceTypes.Add(EDeviceType.DT2_SMP_Wifi2);

							if ((DeviceType & 0x0001) == 0x0001)
								deviceTypes.Add(EDeviceType.DT2_BRAVO_PT100);
							if ((DeviceType & 0x0008) == 0x0008)
								deviceTypes.Add(EDeviceType.DT2_BRAVO_D);

						}
						aList = new ArchiveList(this);
						return;
					}
					break;
				#endregion

				#region EPropsType.Novar

				case EPropsType.Novar:
					// The mask keeps all 16 bits, so this matches only device code 0x1000 exactly.
					// That code returns early as the long-model M Novar, which carries no
					// DT1_NOVAR entry.
					if ((DeviceType & 0xffff) == 0x1000) /// Novar 101
					{
						/// 4.CT_MODEL
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_LONG);

						deviceTypes.Add(EDeviceType.DT1_SMP);
						deviceTypes.Add(EDeviceType.DT1_M_NOVAR);
						aList = new ArchiveList(this);
						return;
					}
					else // Novar 200
					{
						/// 4.CT_MODEL
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_SHORT);

						/// 1.DEVICE TYPE
						deviceTypes.Add(EDeviceType.DT1_NOVAR);

						// Any other device code gets DT1_NOVAR. A DT2 variant is added only for
						// the codes listed, so for example 0x0007 yields just the two base
						// entries.
						switch ((DeviceType & 0xffff))
						{
							/// 2.DEVICE TYPE <TYPE>[<NUMBER>]- К-при записи зафиксировать
							case 0x0002: deviceTypes.Add(EDeviceType.DT2_N_314); break;
							case 0x0003: deviceTypes.Add(EDeviceType.DT2_N_206); break;
							case 0x0004: deviceTypes.Add(EDeviceType.DT2_N_214); break;
							case 0x0005: deviceTypes.Add(EDeviceType.DT2_N_106); break;
							case 0x0006: deviceTypes.Add(EDeviceType.DT2_N_114); break;

							case 0x0012: deviceTypes.Add(EDeviceType.DT2_N_1312); break;
							case 0x0013: deviceTypes.Add(EDeviceType.DT2_N_1206); break;
							case 0x0014: deviceTypes.Add(EDeviceType.DT2_N_1214); break;
							case 0x0015: deviceTypes.Add(EDeviceType.DT2_N_1106); break;
							case 0x0016: deviceTypes.Add(EDeviceType.DT2_N_1114); break;

							case 0x0034: deviceTypes.Add(EDeviceType.DT2_N_1414); break;
						}
					}
					// Novar 200 leaves through break, so aList is rebuilt after the switch.
					break;
				#endregion

				#region EPropsType.SMC_Comar and EPropsType.SMD

				case EPropsType.SMC_Comar:
				// SMC_Comar and SMD share decoding; only the DT1 entry added in the 0x2000 branch
				// depends on which props code was given.
				case EPropsType.SMD:
					/// прибор переопределен в КондМСК
					deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_LONG);
					// DT4_CM_QUADETOR_LONG is added before this test. A device code outside the
					// 0x1 and 0x2 top nibbles therefore still leaves one entry, and DT1_None is
					// not added.
					if ((DeviceType & 0xf000) == 0x2000)
					{
						deviceTypes.Add(EDeviceType.DT3_CLASS_SMCD);
						/// 1.DEVICE TYPE
						if (_propsType == EPropsType.SMD)
							deviceTypes.Add(EDeviceType.DT1_SMD);
						if (_propsType == EPropsType.SMC_Comar)
							deviceTypes.Add(EDeviceType.DT1_SMCA);

						/// 2.DEVICE TYPE SMD TYPE
						if ((DeviceType & 0x000f) == 0x0001) 
							deviceTypes.Add(EDeviceType.DT2_SMC101_05);
						if ((DeviceType & 0x000f) == 0x0002) 
							deviceTypes.Add(EDeviceType.DT2_SMC101_15);
						if ((DeviceType & 0x000f) == 0x0003) 
							deviceTypes.Add(EDeviceType.DT2_SMC101_25);
						if ((DeviceType & 0x000f) == 0x0004)
							deviceTypes.Add(EDeviceType.DT2_SMC101_35);
						if ((DeviceType & 0x000f) == 0x0005)
							deviceTypes.Add(EDeviceType.DT2_SMC101_50);
						if ((DeviceType & 0x000f) == 0x0006)
							deviceTypes.Add(EDeviceType.DT2_SMC101_75);
						if ((DeviceType & 0x000f) == 0x0007) 
							deviceTypes.Add(EDeviceType.DT2_SMC101_100);
						if ((DeviceType & 0x000f) == 0x0008)
							deviceTypes.Add(EDeviceType.DT2_SMC101_150);
						if ((DeviceType & 0x000f) == 0x0009)
							deviceTypes.Add(EDeviceType.DT2_SMC101_200);
						if ((DeviceType & 0x000f) == 0x000A)
							deviceTypes.Add(EDeviceType.DT2_SMC101_250);
						if ((DeviceType & 0x000f) == 0x000B)
							deviceTypes.Add(EDeviceType.DT2_SMC101_300);
						if ((DeviceType & 0x000f) == 0x000C)
							deviceTypes.Add(EDeviceType.DT2_SMC101_400);
						if ((DeviceType & 0x000f) == 0x000D)
							deviceTypes.Add(EDeviceType.DT2_SMC101_500);
						if ((DeviceType & 0x000f) == 0x000E)
							deviceTypes.Add(EDeviceType.DT2_SMC101_600);

						/// 2.DEVICE TYPE SMD MODIFY IO
						if ((DeviceType & 0x0080) == 0x0080) 
							deviceTypes.Add(EDeviceType.DT2_SMC101_T);

						/// 2.DEVICE TYPE SMD INTERFACE
						if ((DeviceType & 0x0f00) == 0x0100) 
							deviceTypes.Add(EDeviceType.DT2_SMP_485);
						if ((DeviceType & 0x0f00) == 0x0600) 
							deviceTypes.Add(EDeviceType.DT2_SMP_232);
					}

					/// SMC FAMILY
					if ((DeviceType & 0xF000) == 0x1000)
					{
						/// есть модификации SM*E (CAN) и SM*(DDC) не зафиксированные в описании прибора
						deviceTypes.Add(EDeviceType.DT1_SMC);

						/// 2.DEVICE TYPE
						if ((DeviceType & 0xffff) == 0x1100) 
							deviceTypes.Add(EDeviceType.DT2_SMC_33);

						// SMC variants need the exact full code 0x1100, 0x1110 or 0x1118. Other
						// 0x1xxx codes get only DT1_SMC.
						if ((DeviceType & 0xffff) == 0x1110)
							deviceTypes.Add(EDeviceType.DT2_SMC_11);

						if ((DeviceType & 0xffff) == 0x1118)
							deviceTypes.Add(EDeviceType.DT2_SMC_11_C);
					}

					// Both props codes can reach this SMC family branch, since neither test checks
					// _propsType.
					break;
				#endregion

				#region EPropsType.Modem

				// The low nibble picks the product: 1 gives a GPRS modem and 2 gives an ES module.
				// Any other value adds nothing, so the list becomes DT1_None.
				case EPropsType.Modem:
					/// это тип модема
					if ((DeviceType & 0x000F) == 0x0001)
					{
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_LONG);
						deviceTypes.Add(EDeviceType.DT1_KM_GPRS);
					}

					/// это Сервер/преобразователь Протоколов - ESMODULE
					if ((DeviceType & 0x000F) == 0x0002)
					{
						deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_LONG);
						deviceTypes.Add(EDeviceType.DT1_ES_MODULE);
						// For an ES module, bits 4 to 7 equal to 2 select the Novar variant. Every
						// other value, including 1, selects the 485/232 line variant.
						if ((DeviceType & 0x00F0) == 0x0010) deviceTypes.Add(EDeviceType.DT2_ES_101_485_232Line);
						else if ((DeviceType & 0x00F0) == 0x0020) deviceTypes.Add(EDeviceType.DT2_ES_01_Novar);
						else deviceTypes.Add(EDeviceType.DT2_ES_101_485_232Line);
					}
					break;
				#endregion

				#region EPropsType.KWZ

				// These fixed families, KWZ, ZPA, NZR and IOd, ignore the device code entirely and
				// always get the same four entries.
				case EPropsType.KWZ:
					deviceTypes.Add(EDeviceType.DT4_CM_EL_MODBUS);
					deviceTypes.Add(EDeviceType.DT1_KWZ);
					deviceTypes.Add(EDeviceType.DT2_KWZ);
					deviceTypes.Add(EDeviceType.DT3_CLASS_ELMER);
					break;
				#endregion
				
				#region EPropsType.ZPA

				case EPropsType.ZPA:
					deviceTypes.Add(EDeviceType.DT4_CM_EL_TEXT);
					deviceTypes.Add(EDeviceType.DT1_ZPA);
					deviceTypes.Add(EDeviceType.DT2_ZPA);
					deviceTypes.Add(EDeviceType.DT3_CLASS_ELMER);
					break;
				#endregion

				#region EPropsType.NZR

				case EPropsType.NZR:
					deviceTypes.Add(EDeviceType.DT4_CM_EL_MBUS);
					deviceTypes.Add(EDeviceType.DT1_NZR);
					deviceTypes.Add(EDeviceType.DT2_NZR);
					deviceTypes.Add(EDeviceType.DT3_CLASS_ELMER);
					break;
				#endregion

				#region EPropsType.IOd

				case EPropsType.IOd:
					deviceTypes.Add(EDeviceType.DT4_CM_MODBUS);
					deviceTypes.Add(EDeviceType.DT1_IOd);
					deviceTypes.Add(EDeviceType.DT2_IOd);
					deviceTypes.Add(EDeviceType.DT3_CLASS_IOModules);
					break;
				#endregion

				#region EPropsType.RC

				// RC always gets the base, class and model entries. The NRC86-85 entry, which
				// enables the 8-input and 5-output limits below, is added only when the low byte
				// is 0x81.
				case EPropsType.RC:
					/// 4.CT_MODEL
					deviceTypes.Add(EDeviceType.DT4_CM_QUADETOR_SHORT);

					/// 1.DEVICE TYPE
					deviceTypes.Add(EDeviceType.DT1_NRC);

					/// 2.DEVICE TYPE
					if ((DeviceType & 0x00FF) == 0x0081)
						deviceTypes.Add(EDeviceType.DT2_NRC86_85);

					/// 3.CLASS_DEVICE
					deviceTypes.Add(EDeviceType.DT3_CLASS_IOModules);
					break;
				#endregion

				// An unknown props code adds nothing here and is caught by the empty-list check
				// below.
				default:
					break;
			}
			/// не опознанное изделие
			if (deviceTypes.Count == 0)
				deviceTypes.Add(EDeviceType.DT1_None);

			// Shared tail for every case that breaks out of the switch, so aList always matches
			// the final list.
			aList = new ArchiveList(this);

		}

		#region String's

		/// <summary>
		/// Строковое представление описания цифрового типа устройства
		/// </summary>
		public string deviceTypeToString(EDeviceType d)
		{
			// Returns the display fragment for one flag. Flags with no text, whether listed with
			// "" or not listed, return "" and are skipped by GetDeviceTypeString. Text before '|'
			// is the long form; text after it is the short form.
			switch (d)
			{
				#region EDeviceType.DT1

				// Family-level DT1 entries such as DT1_SMP map to "" so that only the more
				// specific entry names the device.
				case EDeviceType.DT1_SMP: return "";
				case EDeviceType.DT1_SMP_SIMON_PLUS: return "SIMON 341 PLUS ";
				case EDeviceType.DT1_SMP_SIMON_PQ: return "SIMON PQ";
				case EDeviceType.DT1_SMP_BRAVO: return "Simon/Bravo";
				case EDeviceType.DT1_SMP_SMV: return "SMV";
				case EDeviceType.DT1_SMP_SMP: return "SMP";
				case EDeviceType.DT1_SMP_SMPQ: return "SMPQ";
				case EDeviceType.DT1_SMY_SMZ: return "";
				case EDeviceType.DT1_SMY: return "SMY";
				case EDeviceType.DT1_SMZ: return "SMZ";
				case EDeviceType.DT1_NOVAR: return "";
				case EDeviceType.DT1_M_NOVAR: return "M Novar";
				case EDeviceType.DT1_SMM_SML_SMN: return "";
				case EDeviceType.DT1_KM_GPRS: return "KM GPRS 101";
				case EDeviceType.DT1_ES_MODULE: return "";
				case EDeviceType.DT1_KWZ: return "";
				case EDeviceType.DT1_ZPA: return "";
				case EDeviceType.DT1_PA33: return "";
				case EDeviceType.DT1_SMC: return "";
				case EDeviceType.DT1_SMCA: return "SMC101";
				case EDeviceType.DT1_SMD: return "SMD101";
				case EDeviceType.DT1_QUADETOR_SHORT: return "";
				case EDeviceType.DT1_None: return "Undefined";
				case EDeviceType.DT1_NZR: return ""; 

				#endregion

				#region EDeviceType.DT2

				case EDeviceType.DT2_SIMON_PLUS_IS0: return "";
				case EDeviceType.DT2_SIMON_PLUS_IS1: return "";
				// An entry such as "D|" has an empty short form, so GetDeviceTypeString includes
				// it only in the long name.
				case EDeviceType.DT2_SIMON_PLUS_D1: return "D|";
				case EDeviceType.DT2_SIMON_PLUS_K1: return "U|";
				case EDeviceType.DT2_SMP_A: return "A|";
				case EDeviceType.DT2_SMP_T: return "T|";
				case EDeviceType.DT2_SMP_485: return "4|";
				case EDeviceType.DT2_SMP_ETH: return "E|";
				case EDeviceType.DT2_SMP_Wifi: return "W|";
				case EDeviceType.DT2_SMP_232: return "2|";
				case EDeviceType.DT2_SIMON_PLUS_D0: return "";
				case EDeviceType.DT2_SMP_Wifi2: return "W|";
				case EDeviceType.DT2_SIMON_PLUS_K0: return "2|";
				case EDeviceType.DT2_SMP_44: return "44 ";
				case EDeviceType.DT2_SMP_RR: return "RR|";
				case EDeviceType.DT2_SMP_II: return "II|";
				case EDeviceType.DT2_SMP_RI: return "RI|";
				case EDeviceType.DT2_SMP_33: return "33 ";
				case EDeviceType.DT2_SMP_SMP_PLUS: return "+";
				case EDeviceType.DT2_BRAVO_PT100: return "T|";
				case EDeviceType.DT2_BRAVO_D: return "D|";
				case EDeviceType.DT2_BRAVO_304: return "304|";
				case EDeviceType.DT2_BRAVO_332_4: return "332-4|";
				case EDeviceType.DT2_BRAVO_332_8: return "332-8|";
				case EDeviceType.DT2_BRAVO_332_16: return "332-16|";
				case EDeviceType.DT2_BRAVO_332_32: return "332-32|";

				case EDeviceType.DT2_SMY_33: return "33 ";
				// "33 T|33" gives "33 T" in the long name and "33" in the short one. Trailing
				// spaces act as separators when fragments are joined.
				case EDeviceType.DT2_SMY_33T: return "33 T|33";
				case EDeviceType.DT2_SMY_33R: return "33 R|33";
				case EDeviceType.DT2_SMY_33RT: return "33 RT|33";
				case EDeviceType.DT2_SMY_CAN: return "C|";
				case EDeviceType.DT2_SMY_485: return "4|";
				case EDeviceType.DT2_SMY_232: return "2|";

				case EDeviceType.DT2_SMZ_33: return "33 ";
				case EDeviceType.DT2_SMZ_33T: return "33 T|33";
				case EDeviceType.DT2_SMZ_33R: return "33 R|33";
				case EDeviceType.DT2_SMZ_33RT: return "33 RT|33";
				case EDeviceType.DT2_SMZ_33ERT: return "33 RTE|33";
				case EDeviceType.DT2_SMZ_33ERA: return "33 ERA|33";
				case EDeviceType.DT2_SMZ_CAN: return "C|";
				case EDeviceType.DT2_SMZ_485: return "4|";
				case EDeviceType.DT2_SMZ_232: return "2|";

				case EDeviceType.DT2_N_314: return "Novar 314";
				case EDeviceType.DT2_N_206: return "Novar 206";
				case EDeviceType.DT2_N_214: return "Novar 214";
				case EDeviceType.DT2_N_106: return "Novar 106";
				case EDeviceType.DT2_N_114: return "Novar 114";
				case EDeviceType.DT2_N_1312: return "Novar 1312";
				case EDeviceType.DT2_N_1206: return "Novar 1206";
				case EDeviceType.DT2_N_1214: return "Novar 1214";
				case EDeviceType.DT2_N_1106: return "Novar 1106";
				case EDeviceType.DT2_N_1114: return "Novar 1114";
				case EDeviceType.DT2_N_1414: return "Novar 1414";
				case EDeviceType.DT2_NRC86_85: return "NRC86-85";

				case EDeviceType.DT2_SML_33: return "SML33";
				case EDeviceType.DT2_SMM_33: return "SMM33";
				case EDeviceType.DT2_SMN_33: return "SMN33";
				case EDeviceType.DT2_PA33: return "PA33";
				// ES entries carry a readable long form and a compact short form.
				case EDeviceType.DT2_ES_101_485_232Line: return "ES 101 (485/232 Line)|ES101";
				case EDeviceType.DT2_ES_01_Novar: return "ES 01 (NOVAR)|ES01";
				case EDeviceType.DT2_KWZ: return "KWZ";
				case EDeviceType.DT2_ZPA: return "ZPA";
				case EDeviceType.DT2_NZR: return "NZR";
				case EDeviceType.DT2_IOd: return "IO";
				case EDeviceType.DT2_SMC_33: return "SMC33";
				case EDeviceType.DT2_SMC_11: return "SMC11";
				case EDeviceType.DT2_SMC_11_C: return "SMC11 C";

				case EDeviceType.DT2_SMC101_05: return "-05 ";
				case EDeviceType.DT2_SMC101_15: return "-15 ";
				case EDeviceType.DT2_SMC101_25: return "-25 ";
				case EDeviceType.DT2_SMC101_35: return "-35 ";
				case EDeviceType.DT2_SMC101_50: return "-50 ";
				case EDeviceType.DT2_SMC101_75: return "-75 ";
				case EDeviceType.DT2_SMC101_100: return "-100 ";
				case EDeviceType.DT2_SMC101_150: return "-150 ";
				case EDeviceType.DT2_SMC101_200: return "-200 ";
				case EDeviceType.DT2_SMC101_250: return "-250 ";
				case EDeviceType.DT2_SMC101_300: return "-300 ";
				case EDeviceType.DT2_SMC101_400: return "-400 ";
				case EDeviceType.DT2_SMC101_500: return "-500 ";
				case EDeviceType.DT2_SMC101_600: return "-600 ";

				case EDeviceType.DT2_SMC101_T: return "T|";

				#endregion

				#region EDeviceType.DT5

				case EDeviceType.DT5_SMP_X005: return "X005 |";
				case EDeviceType.DT5_SMP_X025: return "X025 |";
				case EDeviceType.DT5_SMP_X050: return "X050 |";
				case EDeviceType.DT5_SMP_X075: return "X075 |";
				case EDeviceType.DT5_SMP_X100: return "X100 |";
				case EDeviceType.DT5_SMP_X150: return "X150 |";
				case EDeviceType.DT5_SMP_X200: return "X200 |";
				case EDeviceType.DT5_SMP_X250: return "X250 |";
				case EDeviceType.DT5_SMP_X300: return "X300 |";
				case EDeviceType.DT5_SMP_X400: return "X400 |";
				case EDeviceType.DT5_SMP_X500: return "X500 |";
				case EDeviceType.DT5_SMP_X600: return "X600 |";
				case EDeviceType.DT5_SMP_2: return "2 |";
				case EDeviceType.DT5_SMP_L: return "L |";
				case EDeviceType.DT5_SMP_F: return "F |";
				case EDeviceType.DT5_SMP_MINUS: return "-";


				#endregion
			}
			// Flags not listed in the switch reach this default and produce no text.
			return "";
		}

		/// <summary>
		/// Сборка наименования типа контроллера - а в одну строку
		/// </summary>
		public string GetDeviceTypeString(bool ShortVersion)
		{
			// Joins the fragments of all flags in list order, picking the short or long half of
			// each '|' pair. Fragments without '|' appear unchanged in both forms.
			string vRes = "";
			string vStr = "";
			foreach (EDeviceType i in deviceTypes)
			{
				vStr = deviceTypeToString(i);
				if (string.IsNullOrEmpty(vStr)) continue;
				// If the chosen half is empty, as with the short form of "RI|", that flag adds
				// nothing. Example: device 0x4313 with sub-device 0 gives "SMP33 RIE" in long form
				// and "SMP33" in short form.
				string[] str = vStr.Split(new Char[] { '|' });
				if (str.Length > 1)
				{
					if (ShortVersion)
						vStr = str[1];
					else
						vStr = str[0];
				}
				if (!string.IsNullOrEmpty(vStr))
					vRes += vStr;
			}
			if (!string.IsNullOrEmpty(vRes))
			{
				// A single Replace pass turns each pair of spaces into one, and Trim removes the
				// outer spaces that fragments such as "33 " leave behind.
				vRes = vRes.Replace("  ", " ");
				vRes = vRes.Trim();
			}
			// Runs even on an empty result. It moves a "+" in front of a preceding space, turning
			// " +" into "+ ".
			vRes = vRes.Replace(" +", "+ ");
			return vRes;
		}

		#endregion

		/// <summary>
		/// Проверяет принадлежность идентификатора к любому классу
		/// </summary>
		public bool isDeviceType(params EDeviceType[] d)
		{
			// True as soon as any requested flag is in the list. A null or empty argument gives
			// false.
			if (d == null)
				return false;
			for (int i = 0; i < d.Length; i++)
				for (int j = 0; j < deviceTypes.Count; j++)
					if (d[i] == deviceTypes[j])
						return true;
			return false;
		}

		/// <summary>
		/// Subset test: true when the props codes are equal and every flag of id also appears in
		/// this list. Duplicates in id do not matter, and an id with an empty list matches any
		/// identity with the same props code.
		/// </summary>
		public bool isDeviceType(CIdentification id) {
            if (id == null)
                return false;
			// Compares the decoded props codes, so a zero code that was decoded as SM matches SM.
			if (id.propsType != propsType)
				return false;
			bool result = false;
			// The first flag of id that is missing from this list ends the search with false.
			for (int i = 0; i < id.deviceTypes.Count; i++) {
				result = false;
				for (int j = 0; j < deviceTypes.Count; j++) {
                    if (id.deviceTypes[i] == deviceTypes[j])
                    {
						result = true;
						break;
					}
				}
				if (result == false)
					return false;
			}
			return true;
		}

		/// <summary>
		/// True when both identities carry at least one common marker from Classes. For example, an
		/// SMP preset and a SIMON PLUS identity match through DT3_CLASS_SMP. A null id gives false.
		/// </summary>
		public bool isSameDeviceClass(CIdentification id) {
			if (id == null)
				return false;
			// Each marker is tested on id first; this instance is checked only when id has that
			// marker.
			foreach (EDeviceType edt in Classes) {
				if (id.isDeviceType(edt))
					if (isDeviceType(edt))
						return true;
			}
			return false;
		}

		/// <summary>
		/// Bounds for device codes and props codes attached to a device class. Only the values are
		/// stored here; nothing in this class tests a code against them.
		/// </summary>
		public class Range {
			public ushort DeviceTypeMin;
			public ushort DeviceTypeMax;
			public ushort PropsTypeMin;
			public ushort PropsTypeMax;
			/// <summary>
			/// The two-argument form leaves both props bounds at 0.
			/// </summary>
			public Range(ushort min, ushort max) {
				DeviceTypeMin = min;
				DeviceTypeMax = max;
			}
            public Range(ushort DeviceTypeMin, ushort DeviceTypeMax, ushort PropsMin, ushort PropsMax) {
                this.DeviceTypeMin = DeviceTypeMin;
                this.DeviceTypeMax = DeviceTypeMax;
                this.PropsTypeMin = PropsMin;
                this.PropsTypeMax = PropsMax;
            }
            public Range(ushort DeviceTypeMin, ushort DeviceTypeMax, EPropsType PropsMin, EPropsType PropsMax) 
                : this(DeviceTypeMin, DeviceTypeMax, (ushort)PropsMin, (ushort)PropsMax) { }
        }


		/// <summary>
		/// Returns the code ranges for the first class that id matches, so the order of the checks
		/// decides the result. A null id returns null, and an identity that matches none of the
		/// classes gets an empty array.
		/// </summary>
		public static Range[] GetDeviceClassRange(CIdentification id) {
			if (id == null)
				return null;
			// DT1_SMC is checked before the SMP and Simon classes. An SMC-family identity never
			// carries those class entries, but any list holding several of these markers would get
			// only the first range.
			if (id.isDeviceType(EDeviceType.DT1_SMC))
				return new Range[] { 
				new Range((ushort)0x1100, (ushort)0x1618, (ushort)0x50, (ushort)0x50) 
				};
			if (id.isDeviceType(EDeviceType.DT3_CLASS_SMCD))
				return new Range[] { 
				new Range((ushort)0x2100, (ushort)0x2FFF, (ushort)0x50, (ushort)0x58) 
				};

			if (id.isDeviceType(EDeviceType.DT1_PA33))
				return new Range[] { 
                    new Range((ushort)0xA000, (ushort)0xA001, (ushort)0x30, (ushort)0x30),
                };

			// Entries that carry DT3_CLASS_SMP, including SIMON PLUS, get two ranges. The second
			// range is limited to props code 0x18.
			if (id.isDeviceType(EDeviceType.DT3_CLASS_SMP))
                return new Range[] { 
					new Range((ushort)0x2000, (ushort)0x6FFF),
					new Range((ushort)0x0128, (ushort)0x012F, (ushort)0x18, (ushort)0x18) //исторически для 48 модела из-за некорректного описания
			};

			if (id.isDeviceType(EDeviceType.DT3_CLASS_SIMON))
                return new Range[] { 
					new Range((ushort)0x8000, (ushort)0x8FFF),
					new Range((ushort)0x1000, (ushort)0x1FFF, (ushort)0x18, (ushort)0x18) //исторически для 48 модела из-за некорректного описания
			};

			if (id.isDeviceType(EDeviceType.DT3_CLASS_ELMER))
				return new Range[] { 
					new Range((ushort)0, (ushort)1, (ushort)0x1000, (ushort)0x1fff)
				};

			/// Novar
			if (id.isDeviceType(EDeviceType.DT1_NOVAR))
				return new Range[] {
					new Range((ushort)0x0002, (ushort)0x0034, (ushort)0x40, (ushort)0x40),
				};

			/// SMY/SMZ
			if (id.isDeviceType(EDeviceType.DT1_SMY_SMZ))
				return new Range[] {
					new Range((ushort)0x0900, (ushort)0x0FFF),
					new Range((ushort)0x1100, (ushort)0x1FFF)
				};

			/// SML/SMM/SMN
			if (id.isDeviceType(EDeviceType.DT1_SMM_SML_SMN))
				return new Range[] {
					new Range((ushort)0x1000, (ushort)0x10FF, (ushort)0x30, (ushort)0x30)
				};

			if (id.isDeviceType(EDeviceType.DT3_CLASS_IOModules))
				return new Range[] {
					new Range((ushort)0x0081, (ushort)0x0081, (ushort)0x90, (ushort)0x90),
					new Range((ushort)0, (ushort)0xffff, (ushort)0x2001, (ushort)0x2001),
				};
				// The fallback is an empty array, not null, so callers can iterate it without a
				// null check.
				return new Range[] { };
		}

		/// <summary>
		/// Опрашивать выходы для определения необходимости синхронизации
		/// </summary>
		public int GetNovarRelayCount() {
			// Returns the relay count for the Novar 200 variant in the list: 14 or 6. It returns
			// 255 for a non-Novar identity, for a Novar without a listed variant, and for Novar
			// 101, which lacks DT1_NOVAR.
			if (isDeviceType(EDeviceType.DT1_NOVAR)) {
				if (isDeviceType(EDeviceType.DT2_N_314))
					return 14;
				if (isDeviceType(EDeviceType.DT2_N_206))
					return 6;
				if (isDeviceType(EDeviceType.DT2_N_214))
					return 14;
				if (isDeviceType(EDeviceType.DT2_N_106))
					return 6;
				if (isDeviceType(EDeviceType.DT2_N_114))
					return 14;

				if (isDeviceType(EDeviceType.DT2_N_1312))
					return 14;
				if (isDeviceType(EDeviceType.DT2_N_1206))
					return 6;
				if (isDeviceType(EDeviceType.DT2_N_1214))
					return 14;
				if (isDeviceType(EDeviceType.DT2_N_1106))
					return 6;
				if (isDeviceType(EDeviceType.DT2_N_1114))
					return 14;

				if (isDeviceType(EDeviceType.DT2_N_1414))
					return 14;
			}
			// 255 is the single fallback for every case not matched above.
			return 255;
		}

		/// <summary>
		/// Returns 8 only for an NRC identity decoded with the NRC86-85 entry, and 255 otherwise.
		/// </summary>
		public int GetMaxInput() {
			if (isDeviceType(EDeviceType.DT1_NRC)) {
				if (isDeviceType(EDeviceType.DT2_NRC86_85))
					return 8;
			}
			return 255;
		}

		/// <summary>
		/// Same test as GetMaxInput: 5 for NRC86-85 and 255 otherwise.
		/// </summary>
		public int GetMaxOutputs() {
			if (isDeviceType(EDeviceType.DT1_NRC)) {
				if (isDeviceType(EDeviceType.DT2_NRC86_85))
					return 5;
			}
			return 255;
		}
		#region Clone

		/// <summary>
		/// MemberwiseClone copies the three codes. The flag list is then given its own copy, so
		/// decoding the clone does not change the original's list.
		/// </summary>
		public CIdentification Clone() {
			CIdentification result = MemberwiseClone() as CIdentification;
			result.deviceTypes = new List<EDeviceType>(deviceTypes);
			// The clone gets a new ArchiveList built without an owner, into which the entries of
			// the source's aList.list are added. It is not rebuilt from the clone.
			result.aList = new ArchiveList();
			result.aList.list.AddRange(aList.list);
			return result;
		}

		#endregion


		/// <summary>
		/// Uses the long name form, for example "SMP33 RIE" for device 0x4313.
		/// </summary>
		public override string ToString() {
			return GetDeviceTypeString(false);
		}
	}
}
