/*
 * Declares the contract for device communication: connecting and disconnecting by DeviceUrl,
 * reading data into QuadetorStructure results chosen by a Type argument, writing values, sending
 * reset codes and downloading SMP archives. Methods are grouped by device family (SMP, SMY, ZPA,
 * Modbus) beside the generic DeviceManager-based calls. The interface fixes no call order, so any
 * need to Connect before reading rests with each implementation.
 */
namespace QUADETOR.Communication
{
    using System;
    using System.Collections.Generic;
    using QUADETOR.Lib;
    using QUADETOR.Structures;
    using QUADETOR.Structures.SMP;

    public interface IQuadetorDeviceOperations
    {
        void Connect(DeviceUrl deviceUrl);

        void Disconnect(DeviceUrl deviceUrl);

        T GetData<T>(DeviceManager devM);

        T GetData<T>(DeviceManager devM, object InputData);

        /// <summary>
        /// Non-generic form of GetData: the caller names the wanted structure type at run time and
        /// gets the common QuadetorStructure base back, which it must cast.
        /// </summary>
        QuadetorStructure GetData(DeviceManager devM, Type t, object InputData);
        bool SetData(DeviceManager devM, object InputData, ulong pin);
        bool ResetCmd(DeviceManager devM, SmpDevice.SmpResetCodes resetCMD);

        QuadetorStructure GetZPAData(DeviceUrl deviceUrl, Type typ, object InputData);

        //SMP
        QuadetorStructure GetSmpData(AbstractChannel commChanel, byte deviceAddress, Type typ);
        QuadetorStructure GetSmpData(DeviceUrl deviceUrl, Type typ);
        QuadetorStructure GetSmpData(DeviceUrl deviceUrl, Type typ, object InputData);
        QuadetorStructure GetSmpData(AbstractChannel commChanel, byte deviceAddress, Type typ, object InputData);
        bool SetSmpData(DeviceUrl deviceUrl, object InputData, ulong pin);
        bool resetSmp(DeviceUrl deviceUrl, SmpDevice.SmpResetCodes resetCMD);


        List<SmpArchiveBase> getSmpArchive(DownloadRequest DR);

        //SMY
        QuadetorStructure GetSmyData(DeviceUrl deviceUrl, Type typ);
        QuadetorStructure GetSmyData(DeviceUrl deviceUrl, Type typ, object InputData);
        bool SetSmyData(DeviceUrl deviceUrl, object InputData);

        //MODBUS
        ByteArray GetModbusData(DeviceUrl deviceUrl, int fnc, int start, int cnt);
        bool SetModbusData(DeviceUrl deviceUrl, int start, object data);

        CommunicationControl ComControl { get; set; }
    }
}
