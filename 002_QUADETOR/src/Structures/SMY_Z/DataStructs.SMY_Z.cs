/*
 * Parses and writes a 14-byte identification record for an SMY_Z device: device number, device
 * type, property type, software version and remote address, with unused bytes skipped by moving
 * the ByteArray counter. A device number of 65535 is replaced during parsing by one derived from
 * the remote address.
 */
using System.Runtime.CompilerServices;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using QUADETOR.Communication;

namespace QUADETOR.Structures.SMY_Z
{
	[NonPersistent]
	public class SmyzIdentify : QuadetorStructure
	{
		private ushort _DeviceNo;
		private ushort _DeviceType;
		private ushort _PropsType;
		private byte _SoftwareVersion;
		private byte _RemoteAddr;
		public ushort DeviceNo
		{
			get
			{
				return this._DeviceNo;
			}
			set
			{
				base.SetPropertyValue<ushort>("DeviceNo", ref this._DeviceNo, value);
			}
		}
		/// <summary>
		/// Assigned directly, without SetPropertyValue, unlike the other stored properties.
		/// </summary>
		public ushort DeviceType
		{
			get
			{
				return this._DeviceType;
			}
			set
			{
				this._DeviceType = value;
			}
		}
		public ushort PropsType
		{
			get
			{
				return this._PropsType;
			}
			set
			{
				base.SetPropertyValue<ushort>("PropsType", ref this._PropsType, value);
			}
		}
		public byte SoftwareVersion
		{
			get
			{
				return this._SoftwareVersion;
			}
			set
			{
				base.SetPropertyValue<byte>("SoftwareVersion", ref this._SoftwareVersion, value);
			}
		}
		public byte RemoteAddr
		{
			get
			{
				return this._RemoteAddr;
			}
			set
			{
				base.SetPropertyValue<byte>("RemoteAddr", ref this._RemoteAddr, value);
			}
		}
		/// <summary>
		/// Splits the version byte into nibbles, e.g. 0x23 gives "2.3".
		/// </summary>
		public string realSoftVersion
		{
			get
			{
				return string.Concat(new object[]
				{
					(this.SoftwareVersion & 240) >> 4,
					".",
					this.SoftwareVersion & 15
				});
			}
		}
		public SmyzIdentify()
		{
		}
		public SmyzIdentify(ByteArray structure)
		{
			this.fromByteArray(structure);
		}
		public override void fromByteArray(ByteArray structure)
		{
			ByteArray.checkNullAndLength(structure, "SmyzIdentify", 14);
			structure.counter = 0;
			this.DeviceNo = structure.read_u16();
			this.DeviceType = structure.read_u16();
			this.PropsType = structure.read_u16();
			this.SoftwareVersion = structure.read_u8();
			// Skips byte 7, so RemoteAddr is read from offset 8; bytes 9 to 13 are not read.
			structure.counter += 1;
			this.RemoteAddr = structure.read_u8();
			if (this.DeviceNo == 65535)
			{
				// 65535 becomes 65024 + RemoteAddr, e.g. address 5 gives 65029. toByteArray then
				// writes this derived number, not 65535.
				this.DeviceNo = (ushort)((int)this.RemoteAddr + 65024);
			}
		}
		public override ByteArray toByteArray()
		{
			ByteArray byteArray = new ByteArray(14);
			byteArray.counter = 0;
			byteArray.append_u16(this.DeviceNo);
			byteArray.append_u16(this.DeviceType);
			byteArray.append_u16(this.PropsType);
			byteArray.append_u8(this.SoftwareVersion);
			byteArray.counter += 1;
			byteArray.append_u8(this.RemoteAddr);
			// Advances past the last 5 bytes so the counter ends at 14, the full record length.
			byteArray.counter += 5;
			return byteArray;
		}
	}
}
