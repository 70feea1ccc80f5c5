/*
 * Builds and reads short device frames laid out as an address byte, a length byte, a message-type
 * byte, an optional body and one checksum byte at the index the length byte names. Each factory
 * method fills a byte array by hand or through makeMessage, wraps it in a MessageQuadetorShort and
 * calls genSum as its last step before returning, so callers get a finished frame. Requests
 * without a body are four bytes long with a length of 3, and every body byte adds one to both.
 * Received frames are checked by isAnswer, which relies on the same length-byte rule and on the
 * inherited checkSum.
 */
using System;

using QUADETOR.Structures.SMP;
using QUADETOR.Structures.Novar;
using QUADETOR.Structures.SMY_Z;
using QUADETOR.Structures.PA33;
using QUADETOR.Types;
using QUADETOR.Structures.SML_M_N;

namespace QUADETOR.Structures
{
    public class MessageQuadetorShort : Message
    {
        #region Konstruktory        
        /// <summary>
        /// Delegates to the base Message with the slice bounds; the factory methods below all use
        /// the whole-array form.
        /// </summary>
        public MessageQuadetorShort(byte[] bytes, ushort start, ushort stop)
            : base(bytes, start, stop) { }

        public MessageQuadetorShort(byte[] bytes)
            : this(bytes, 0, (ushort)bytes.Length) { }
        #endregion konstruktory

        #region zaměnitelnost dat
        /// <summary>
        /// Byte 0 of the frame; the setter passes index 0 to append_u8.
        /// </summary>
        public byte deviceAddress
        {
            get { return read_u8(0); }
            set { append_u8(0, value); }
        }

        /// <summary>
        /// Byte 1 holds the index of the checksum byte, which is one less than the full frame
        /// length; a 4-byte request carries 3 here.
        /// </summary>
        public byte messageLength
        {
            get { return read_u8(1); }
            set { append_u8(1, value); }
        }

        /// <summary>
        /// Byte 2, where every factory method places its command code.
        /// </summary>
        public byte messageType
        {
            get { return read_u8(2); }
            set { append_u8(2, value); }
        }

        /// <summary>
        /// The checksum sits at the position named by messageLength, so the length byte must be
        /// correct before this property is used.
        /// </summary>
        public UInt16 messageCheckSum
        {
            get
            {
                // A length byte that points past the buffer, for example 9 in a 5-byte array,
                // raises IndexOutOfRangeException here before any read.
                if ((messageLength + 1) > bytes.Length)
                    throw new IndexOutOfRangeException();
                else
                    return read_u8((ushort)messageLength);
            }
            set
            {
                // Only the low byte of the ushort is stored, so 0x1234 would be written as 0x34.
                append_u8((ushort)messageLength, (byte)value);
            }
        }
        #endregion zamenitelnost dat

        /// <summary>
        /// A whole frame: as many bytes as the length byte gives and a matching checksum.
        /// </summary>
        public override bool isAnswer()
        {
            // Because the length test comes first, a short or padded buffer fails without checkSum
            // being run; a 4-byte buffer passes only if its byte 1 is 3.
            return bytes.Length == messageLength + 1 && checkSum();
        }

        #region Tvoreni Zprav
        /// <summary>
        /// Picks one of two request shapes depending on data.HasPin(); the command code always
        /// comes from the structure's GetCMD.
        /// </summary>
        public static MessageQuadetorShort getData(byte address, CMstructure data)
        {
            if (data.HasPin())
            {

                // Five bytes with length 4: the extra byte 3 is fixed at 0x01 and the checksum
                // slot moves to index 4.
                byte[] bytes = { address, 0x04, data.GetCMD(), 0x01, 0x00 };
                MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
                retVal.genSum();
                return retVal;
            }
            else
            {
                // Four bytes with length 3, so the checksum slot is index 3, right after the
                // command code.
                byte[] bytes = { address, 0x03, data.GetCMD(), 0x00 };
                MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
                retVal.genSum();
                return retVal;

            }


        }



        public static MessageQuadetorShort getIdentify(byte address)
        {
            // Bodiless request: the address, length 3, the identify code and a zero checksum slot.
            byte[] bytes = { address, 0x03, SmpMessageCmIdentify, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        public static MessageQuadetorShort resetSmy(byte address, uint resetCommand)
        {
            // A fixed 16-byte frame; the length byte 15 puts the checksum in the last position.
            byte[] bytes = new byte[16];
            bytes[0] = address;
            bytes[1] = 15;
            // Every byte not set here stays zero, including byte 2 and bytes 3 to 10.
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            // The 32-bit command goes big-endian into bytes 11 to 14, directly ahead of the
            // checksum at 15; 0x01020304 is written as 01 02 03 04.
            retVal.append_u32_BE(0x0B, resetCommand);
            retVal.genSum();
            return retVal;
        }
        /// <summary>
        /// Ziskani Dat
        /// </summary>
        /// <param name="address"></param>
        /// <param name="msgCfgInt"></param>
        /// <returns></returns>

        public static MessageQuadetorShort getActualData(byte address, SmpMsgCfgInt msgCfgInt)
        {
            // A null configuration falls back to all 32 bits set, 0xffffffff.
            if (msgCfgInt == null)
                msgCfgInt = new SmpMsgCfgInt(0xffffffff);
            // Eight bytes with length 7: bytes 3 to 6 are placeholders for the configuration word
            // and byte 7 is the checksum slot.
            byte[] bytes = { address, 0x07, SmpMessageCmGetAllActData, 0x00, 0x00, 0x00, 0x00, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            // Written big-endian over the placeholders, so a value of 0x00000005 ends with 05 at
            // byte 6.
            retVal.append_u32_BE(3, msgCfgInt.Value);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Nastaveni Dat
        /// </summary>
        /// <param name="address"></param>
        /// <param name="KalibrationPhase"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setKalibrationPA33(byte address, SimonI2KalibrationPhase KalibrationPhase, ulong pin)
        {
            ByteArray bytes = new ByteArray(8);
            // The pin is written as eight big-endian bytes at the start of the body.
            bytes.append_u64_BE(pin);

            // The body is the pin bytes joined to the phase bytes with ByteArray's + operator,
            // framed by makeMessage under SmpMessageCmKalibrationSIMON_I_2_SET.
            byte[] Creator = makeMessage(address, SmpMessageCmKalibrationSIMON_I_2_SET, (bytes + KalibrationPhase.toByteArray()).bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Nastaveni kalibrace
        /// </summary>
        /// <param name="address"></param>
        /// <param name="KalibrationPhase"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setKalibrationPA33(byte address, PAKalibration KalibrationPhase, ulong pin)
        {
            // The body is only the serialised calibration, framed with the literal code 0x57.
            byte[] Creator = makeMessage(address, 0x57, KalibrationPhase.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;

        }
        /// <summary>
        /// Nastaveni Analogove kalibrace
        /// </summary>
        /// <param name="address"></param>
        /// <param name="KalibrationPhase"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setKalibrationPA33Analog(byte address, PAKalibrationAnalog KalibrationPhase, ulong pin)
        {
            // Same framing as the 0x57 overload, but with the literal code 88 (0x58) and the
            // analog calibration as the body.
            byte[] Creator = makeMessage(address, 88, KalibrationPhase.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;


        }


        
        /// <summary>
        /// Ziskani kalibrace
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getKalibrationPA33(byte address)
        {
            // Bodiless four-byte request with the literal code 0x55.
            byte[] bytes = { address, 0x03, 0x55, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;


        }

        /// <summary>
        /// Ziskani kalibrace
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getPAKalibration(byte address)
        {
            // Differs from getKalibrationPA33 only in the literal code 0x56.
            byte[] Creator = { address, 0x03, 0x56, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;


        }

        /// <summary>
        /// Ziskani Stavoveho slova SMYZ
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMYZStatus(byte address)
        {
            // Four-byte status request; as in the other bodiless getters, only the command code
            // changes.
            byte[] bytes = { address, 0x03, SmpMessageCmGetStatus, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }
        /// <summary>
        /// Ziskani Profil statusu
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMYZProfilStatus(byte address)
        {
            // Sends SmpMessageCmGetProfileStatus, while getSMYZProfilStatus2 sends the literal
            // 0x39 in the same layout.
            byte[] bytes = { address, 0x03, SmpMessageCmGetProfileStatus, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Ziskani Profil statusu
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMYZProfilStatus2(byte address)
        {
            byte[] bytes = { address, 0x03, 0x39, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Ziskani Datoveho statusu pro SMYZ
        /// </summary>
        /// <param name="address"></param>
        /// <param name="part"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMYZNotebook(byte address, byte part)
        {
            // The part number sits at byte 3, so the length is 4 and the checksum slot is byte 4.
            byte[] bytes = { address, 0x04, SmpMessageCmGetNotebook, part, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Ziskani konfigurace
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getConfig(byte address)
        {
            // Produces the same bytes as getSMLMNConfig, since both send
            // SmpMessageCmGetInstallConfig with no body.
            byte[] bytes = { address, 0x03, SmpMessageCmGetInstallConfig, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Generic bodiless request for any code the caller supplies; getData(address, 0x55) yields
        /// the same frame as getKalibrationPA33.
        /// </summary>
        public static MessageQuadetorShort getData(byte address, byte code)
        {
            byte[] bytes = { address, 0x03, code, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }
        ///<summary>
        ///Generický setter
        ///</summary>
        public static MessageQuadetorShort setData(byte address, byte code, QuadetorStructure data)
        {
            // Any structure's toByteArray output becomes the body, so a 10-byte structure gives a
            // 14-byte frame with length 13.
            byte[] Creator = makeMessage(address, code, data.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }


        /// <summary>
        /// Nastaveni konfigurace pro SMYZ
        /// </summary>
        /// <param name="address"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setSMYZConfig(byte address, SmyzConfig c)
        {
            // Sends the install-config code with the SMY-Z configuration as the body; setSMYConfig
            // builds an identical frame from the same type.
            byte[] Creator = makeMessage(address, SmpMessageCmSetInstallConfig, c.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Nastaveni CM structury
        /// </summary>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setData(byte address, CMstructure data)
        {
            // Unlike the fixed-code setters, the command code comes from the structure's own
            // SetCMD and is paired with its serialisation.
            byte[] Creator = makeMessage(address, data.SetCMD(), data.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }

        public static MessageQuadetorShort setSMLMNConfig(byte address, SmlmnConfig c)
        {
            // Reuses the install-config code, with the SmlmnConfig serialisation as the body.
            byte[] Creator = makeMessage(address, SmpMessageCmSetInstallConfig, c.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }
        /// <summary>
        /// Nastaveni konfigurace Novaru Pro Gprs
        /// </summary>
        /// <param name="address"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setNOVARConfig(byte address, NovConfig c)
        {
            // Framed under the literal code 0x17 with the configuration's serialisation as the
            // body.
            byte[] Creator = makeMessage(address, 0x17, c.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Nastaveni Konstant Novaru
        /// </summary>
        /// <param name="address"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setNOVARConstants(byte address, NovarKonstants c)
        {
            // Literal code 0x1B, with the constants' serialisation as the body.
            byte[] Creator = makeMessage(address, 0x1B, c.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }


        /// <summary>
        /// nastaveni kalibrace Novaru
        /// </summary>
        /// <param name="address"></param>
        /// <param name="nbr"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setNovarKalibrace(byte address, NovarKonstants2 nbr)
        {
            // Not framed through makeMessage: a five-byte frame carries the single nbr byte at
            // index 3 under code 0x1D.
            byte[] bytes = { address, 0x04, 0x1D, nbr.nbr, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }



        /// <summary>
        /// Nastaveni konfigurace Sumyru
        /// </summary>
        /// <param name="address"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setSMYConfig(byte address, SmyzConfig c)
        {
            byte[] Creator = makeMessage(address, SmpMessageCmSetInstallConfig, c.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Nastaveni konfigurace PA
        /// </summary>
        /// <param name="address"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setPAConfig(byte address, PA33Config c)
        {
            // The PA33 configuration shares the install-config command code with the SMY-Z and SML
            // M/N setters.
            byte[] Creator = makeMessage(address, SmpMessageCmSetInstallConfig, c.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Nastaveni konfigurace vystupu SMYZ
        /// </summary>
        /// <param name="address"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setSMYOutputConfig(byte address, SmyzOutputConfig c)
        {
            // The body comes from SmyzOutputConfig and is sent under the output-device config
            // code.
            byte[] Creator = makeMessage(address, SmpMessageCmSetOutputDeviceConfig, c.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Nastaveni Stavoveho slova SMYZ
        /// </summary>
        /// <param name="address"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setSMYStatus(byte address, SmyzStatus c)
        {
            // The body comes from SETSIMON rather than toByteArray and is sent under
            // SmpMessageCmSetArcConfig.
            byte[] Creator = makeMessage(address, SmpMessageCmSetArcConfig, c.SETSIMON().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }


        public static MessageQuadetorShort setSMY_RTCtime(byte address, SmpRTCTime c)
        {
            // Uses the SMY-specific serialisation toByteArray_SMY of the RTC value.
            byte[] Creator = makeMessage(address, SmpMessageCmSetRTC, c.toByteArray_SMY().bytes);
            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);

            retVal.genSum();
            return retVal;
        }

        public static MessageQuadetorShort setSMY_ElmerTarif(byte address, SmyzElmerTarif c)
        {
            // The tariff's serialisation is framed under SmpMessageCmSetElmerTarif.
            byte[] Creator = makeMessage(address, SmpMessageCmSetElmerTarif, c.toByteArray().bytes);
            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);

            retVal.genSum();
            return retVal;
        }

        public static MessageQuadetorShort getSMYZOutputConfig(byte address)
        {
            // Bodiless request under SmpMessageCmGetOutputDeviceConfig.
            byte[] bytes = { address, 0x03, SmpMessageCmGetOutputDeviceConfig, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }
        public static MessageQuadetorShort getSMYZ_RTCtime(byte address)
        {
            // Gives the same four bytes as getSMYZtime for a given address.
            byte[] bytes = { address, 0x03, SmpMessageCmGetRTC, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }
        public static MessageQuadetorShort getSMYZ_ElmerTarif(byte address)
        {
            // Gives the same four bytes as getSMYZElmerTarif.
            byte[] bytes = { address, 0x03, SmpMessageCmGetElmerTarif, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        public static MessageQuadetorShort getModemString(byte address)
        {
            // Bodiless request under SmpMessageCmGetModemInitString.
            byte[] bytes = { address, 0x03, SmpMessageCmGetModemInitString, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }
        public static MessageQuadetorShort getSMYZElmerActData(byte address)
        {
            // Shares SmpMessageCmGetElmer with getSMYZElmerConfig, so both produce the same frame.
            byte[] bytes = { address, 0x03, SmpMessageCmGetElmer, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }


        /// <summary>
        /// Ziskani Stavoveho slova Novar
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getNovarState(byte address)
        {
            // Length 4, with the parameter byte 0x01 at index 3 and the checksum slot at index 4.
            byte[] bytes = { address, 0x04, 0x30, 0x01, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;

        }
        /// <summary>
        /// Ziskani konfigurace Novaru
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getNovarConfig(byte address)
        {
            // Same layout as getNovarState, with code 0x16 and parameter 0x01.
            byte[] bytes = { address, 0x04, 0x16, 0x01, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Ziskani konstant Novaru
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getNovarConstants(byte address)
        {
            // Six bytes with length 5: the two parameter bytes 0x82 and 0x40 sit at indexes 3 and
            // 4, before the checksum slot.
            byte[] bytes = { address, 0x05, 0x1A, 0x82, 0x40, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Ziskani stavoveho slova Novaru
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getNovarEEState(byte address)
        {
            // Plain four-byte request under the literal code 0x14.
            byte[] bytes = { address, 0x03, 0x14, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// zisteni konfigurace SMLMN
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMLMNConfig(byte address)
        {
            // Gives the same four bytes as getConfig.
            byte[] bytes = { address, 0x03, SmpMessageCmGetInstallConfig, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }


        /// <summary>
        /// Zisteni Started aktualnich dat
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMLMNActData(byte address)
        {
            // Identical to getSMYZActData; unlike getActualData it carries no configuration word,
            // so the frame is only four bytes.
            byte[] bytes = { address, 0x03, SmpMessageCmGetAllActData, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }


        /// <summary>
        /// Zisteni Started aktualnich dat
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMYZActData(byte address)
        {
            byte[] bytes = { address, 0x03, SmpMessageCmGetAllActData, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }
        /// <summary>
        /// Získej archivní data reléového profilu v daném rozsahu paměti pro daný typ 
        /// archivu a komunikační kanál (RS-485, RS-232, SIMON PA433 či SIMON TCP/IP)
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <param name="archiveType">0x60-Data, 0x61-udalosti, 0x62-parametry</param>
        /// <param name="archiveStartAddress">adresa v pameti, na ktere se zacina cist blok archivu</param>
        /// <param name="archivesLength">poocet vycitanych dat (0x00 vycte vsechny polozky)</param>
        /// <returns></returns>
        public static MessageQuadetorShort getArchive(byte deviceAddress, byte archiveType, uint archiveStartAddress, ushort archivesLength)
        {
            // Nine bytes with length 8: archive type at 3, a zero byte at 4, start address at 5
            // and 6, count at 7 and the checksum slot at 8.
            byte[] bytes = { deviceAddress, 0x08, SmpMessageCmGetRecord, archiveType, 0x00, 0, 0, 0, 0x00 };
            // Only the low 16 bits of the start address are sent, high byte first, so 0x012345 is
            // written as 0x23, 0x45.
            bytes[5] = (byte)(archiveStartAddress >> 8);
            bytes[6] = (byte)(archiveStartAddress);
            // Only the low byte of the count is sent, so 300 goes out as 44.
            bytes[7] = (byte)(archivesLength);
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        public static MessageQuadetorShort SMYZBlockingMessage(byte address)
        {
            // Five bytes with a zero parameter at index 3, under the literal code 0x1C.
            byte[] bytes = { address, 0x04, 0x1C, 0x00, 0x00 };

            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Ziskani Elmer Tarif
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMYZElmerTarif(byte address)
        {
            byte[] bytes = { address, 0x03, SmpMessageCmGetElmerTarif, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }
        /// <summary>
        /// Ziskani konfigurace elméru
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static MessageQuadetorShort getSMYZElmerConfig(byte address)
        {
            byte[] bytes = { address, 0x03, SmpMessageCmGetElmer, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }


        /// <summary>
        /// Získej čas SMY
        /// </summary>
        /// <returns></returns>
        public static MessageQuadetorShort getSMYZtime(byte address)
        {
            byte[] bytes = { address, 0x03, SmpMessageCmGetRTC, 0x00 };
            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes);
            retVal.genSum();
            return retVal;
        }

        public static MessageQuadetorShort setSMYZtime(byte address, DateTime time)
        {
            // The frame is assembled by appending to a ByteArray rather than through makeMessage.
            ByteArray bytes = new ByteArray(10);

            bytes.append_u8(address);
            // The length byte is taken from the array length at this moment, before the command
            // and time bytes are appended, so it depends on how ByteArray(10) sizes its array.
            bytes.append_u8((byte)(bytes.bytes.Length - 1));
            bytes.append_u8(SmpMessageCmSetRTC);
            // The time bytes come from QUADETORTime.dateTimeToSMYZtime and follow the command
            // code.
            bytes.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(time));

            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes.bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Vyvolani synchro pro SMY-Z
        /// </summary>
        /// <param name="address">adresa SMY-Z</param>
        /// <returns>zprava kterou je treba odeslat pro vyvolani synchronizace</returns>
        public static MessageQuadetorShort timeSynchroSmyz(byte address)
        {
            ByteArray bytes = new ByteArray(7);
            DateTime act = DateTime.Now;
            // Only the position within the current hour is sent, from 0 to 3599 seconds; at
            // 12:34:56 it is 34*60+56 = 2096.
            int SmyzSeconds = act.Minute * 60 + act.Second;//zjisteni celkoveho casu v sekundach

            bytes.append_u8(address);
            bytes.append_u8(0x06);
            bytes.append_u8(SmpMessageCmAdjustTime);
            // Sent high byte first, so 2096 = 0x0830 goes out as 0x08 and then 0x30.
            bytes.append_u8((byte)(SmyzSeconds >> 8));
            bytes.append_u8((byte)(SmyzSeconds));
            // A fixed sixth byte of 7; the length byte 6 places the checksum slot just after it.
            bytes.append_u8(7);//povel pro SMY-Z

            MessageQuadetorShort retVal = new MessageQuadetorShort(bytes.bytes);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Nastaveni Datoveho statusu pro SMYZ
        /// </summary>
        /// <param name="address"></param>
        /// <param name="nazevMereni"></param>
        /// <param name="objekt"></param>
        /// <returns></returns>
        public static MessageQuadetorShort setSMYZNotebook(byte address, string nazevMereni, string objekt)
        {
            // A blank 129-byte buffer seeds the notebook, so only the two strings come from the
            // caller and its other fields come from that buffer.
            SmyzNotebook notebook = new SmyzNotebook( new ByteArray(129));
            notebook.nazevMereni = nazevMereni;
            notebook.objekt = objekt;
            byte[] Creator = makeMessage(address, SmpMessageCmSetNotebook, notebook.toByteArray().bytes);

            MessageQuadetorShort retVal = new MessageQuadetorShort(Creator);
            retVal.genSum();
            return retVal;
        }

        /// <summary>
        /// Frames any body: the result is the body length plus 4 bytes, and the final byte is left
        /// 0 as the checksum slot.
        /// </summary>
        public static byte[] makeMessage(byte address, byte messageType, byte[] msgBody)
        {
            byte[] Creator = new byte[msgBody.Length + 4];

            Creator[0] = address;
            // The length byte is the index of the checksum slot, so a 5-byte body gives a 9-byte
            // array with 8 here; the byte cast wraps for bodies longer than 252 bytes, where 253 +
            // 3 = 256 becomes 0.
            Creator[1] = (byte)(msgBody.Length + 3);
            Creator[2] = messageType;

            // Copies the body into indexes 3 through body length + 2 and leaves the last index
            // untouched.
            for (int i = 3; i < msgBody.Length + 3; i++)
            {
                Creator[i] = msgBody[i - 3];
            }

            return Creator;
        }
        #endregion
    }
}
