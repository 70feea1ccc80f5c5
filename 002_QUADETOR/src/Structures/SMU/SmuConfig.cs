/*
 * Holds the device's measurement, communication and display settings and converts them to and from
 * a 35-byte big-endian record. fromByteArray rewinds the buffer and reads fifteen fields in a
 * fixed order, and toByteArray writes them back in that same order, so the two must change
 * together. The fields fill the first 30 bytes; the last 5 are never read and are skipped on
 * output. The ByteArray constructor only delegates to fromByteArray.
 */
using System;

using QUADETOR.Types;
using QUADETOR.Communication;

namespace QUADETOR.Structures.SMU
{
    public class SmuConfig : QuadetorStructure
    {
        private UInt16 _MTN;
        private UInt16 _MTNN;
        private UInt16 _MTP;
        private UInt16 _MTPN;
        private UInt16 _defFreq;
        private byte _MeasureMethod;
        private byte _DeviceAddr;
        private byte _RemoteBdRate;
        private byte _Protocol;
        private UInt32 _IPAddress;
        private UInt16 _Port;
        private float _NomU;
        private float _NomPwr;
        private byte _DisplayManner;
        private byte _DisplayResolution;


        public SmuConfig(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // The record name and its 35-byte size go to checkNullAndLength before any read, and
            // counter is reset so decoding starts at byte 0.
            ByteArray.checkNullAndLength(structure, "SmuConfig", 35);
            structure.counter = 0;
            // Five 16-bit values fill bytes 0 to 9, then four single bytes fill bytes 10 to 13.
            MTN = structure.read_u16_BE();
            MTNN = structure.read_u16_BE();
            MTP = structure.read_u16_BE();
            MTPN = structure.read_u16_BE();
            defFreq = structure.read_u16_BE();
            MeasureMethod = structure.read_u8();
            DeviceAddr = structure.read_u8();
            RemoteBdRate = structure.read_u8();
            Protocol = structure.read_u8();
            // IPAddress is a single 32-bit big-endian integer at bytes 14 to 17, followed by Port
            // at 18 to 19.
            IPAddress = structure.read_u32_BE();
            Port = structure.read_u16_BE();
            // The two floats take 4 bytes each, at 20 to 23 and 24 to 27, and the two display
            // bytes sit at 28 and 29.
            NomU = structure.read_float_be();
            NomPwr = structure.read_float_be();
            DisplayManner = structure.read_u8();
            DisplayResolution = structure.read_u8();
        }

        public UInt16 MTN
        {
            get { return _MTN; }
            set { SetPropertyValue<UInt16>("MTN", ref _MTN, value); }
        }

        public UInt16 MTNN
        {
            get { return _MTNN; }
            set { SetPropertyValue<UInt16>("MTNN", ref _MTNN, value); }
        }

        public UInt16 MTP
        {
            get { return _MTP; }
            set { SetPropertyValue<UInt16>("MTP", ref _MTP, value); }
        }

        public UInt16 MTPN
        {
            get { return _MTPN; }
            set { SetPropertyValue<UInt16>("MTPN", ref _MTPN, value); }
        }

        public UInt16 defFreq
        {
            get { return _defFreq; }
            set { SetPropertyValue<UInt16>("defFreq", ref _defFreq, value); }
        }

        public byte MeasureMethod
        {
            get { return _MeasureMethod; }
            set { SetPropertyValue<byte >("MeasureMethod", ref _MeasureMethod, value); }
        }

        public byte DeviceAddr
        {
            get { return _DeviceAddr; }
            set { SetPropertyValue<byte>("DeviceAddr", ref _DeviceAddr, value); }
        }

        public byte RemoteBdRate
        {
            get { return _RemoteBdRate; }
            set { SetPropertyValue<byte>("RemoteBdRate", ref _RemoteBdRate, value); }
        }

        public byte Protocol
        {
            get { return _Protocol; }
            set { SetPropertyValue<byte>("Protocol", ref _Protocol, value); }
        }

        public UInt32 IPAddress
        {
            get { return _IPAddress; }
            set { SetPropertyValue<UInt32>("IPAddress", ref _IPAddress, value); }
        }

        public UInt16 Port
        {
            get { return _Port; }
            set { SetPropertyValue<UInt16>("Port", ref _Port, value); }
        }

        public float NomU
        {
            get { return _NomU; }
            set { SetPropertyValue<float>("NomU", ref _NomU, value); }
        }

        public float NomPwr
        {
            get { return _NomPwr; }
            set { SetPropertyValue<float>("NomPwr", ref _NomPwr, value); }
        }

        public byte DisplayManner
        {
            get { return _DisplayManner; }
            set { SetPropertyValue<byte>("DisplayManner", ref _DisplayManner, value); }
        }

        public byte DisplayResolution
        {
            get { return _DisplayResolution; }
            set { _DisplayResolution = value; }
        }

        public override ByteArray toByteArray()
        {
            // The buffer is sized to the full 35-byte record even though only 30 bytes of fields
            // are written.
            ByteArray output = new ByteArray(35);
            
            output.counter = 0;
            // The appends must match the read order in fromByteArray byte for byte, or a round
            // trip would shift every later field.
            output.append_u16_BE(MTN);
            output.append_u16_BE(MTNN);
            output.append_u16_BE(MTP);
            output.append_u16_BE(MTPN);
            output.append_u16_BE(defFreq);
            output.append_u8(MeasureMethod);
            output.append_u8(DeviceAddr);
            output.append_u8(RemoteBdRate);
            output.append_u8(Protocol);
            output.append_u32_BE(IPAddress);
            output.append_u16_BE(Port);
            output.append_float_be(NomU);
            output.append_float_be(NomPwr);
            output.append_u8(DisplayManner);
            output.append_u8(DisplayResolution);
            // Advancing counter by 5 steps past the unused tail so the counter ends at 35, the
            // record length; those 5 bytes keep whatever the new ByteArray held.
            output.counter += 5;
            return output;
        }
    }
}
