// Stands in for the ENVIS data-acquisition service, which is another program and not in this repository.
// It listens on loopback TCP and answers the client's requests from its own state, kept in
// EnvisService.state.xml beside it, and its device list from EnvisService.devices.xml beside it (a list of
// AvailableDevice as XmlSerializer writes it; none when the file is missing). It holds no licence and talks to
// no device.
// Framing (the same as the client's Queues): one XML document, a Msg written by XmlSerializer, per TCP
// connection each way. The client ends its request by shutting down its sending side; the service ends
// its reply by closing the connection.
// Usage: EnvisService.exe [port]   (default 9631, the client's default ServicePort)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Remoting.Message;
using QUADETOR.Remoting.Structures;
using QUADETOR.Types;

namespace EnvisService
{
    /// <summary>
    /// What the client set and the service keeps.
    /// </summary>
    public class State
    {
        public MailStruct MailStruct;
        public int DriveSpaceLimit = 100;
        public DBExport DBExport;
        public List<AlarmsStruct> Alarms = new List<AlarmsStruct>(); // alarm loop of each device, by DevUrl
    }

    public class Service
    {
        private static readonly XmlSerializer msgSerializer = new XmlSerializer(typeof(Msg));
        private static readonly XmlSerializer stateSerializer = new XmlSerializer(typeof(State));
        private readonly string statePath;
        private State state = new State();
        /// <summary>
        /// The devices the service holds, read from the devices file beside the state file.
        /// </summary>
        public List<AvailableDevice> Devices = new List<AvailableDevice>();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9631;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("ENVIS service stand-in listening on " + listener.LocalEndpoint);
            new Service(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EnvisService.state.xml")).Run(listener);
        }

        public Service(string statePath)
        {
            this.statePath = statePath;
            if (File.Exists(statePath))
                using (FileStream f = File.OpenRead(statePath))
                    state = (State)stateSerializer.Deserialize(f);
            string devicesPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(statePath)), "EnvisService.devices.xml");
            if (File.Exists(devicesPath))
                using (FileStream f = File.OpenRead(devicesPath))
                    Devices = (List<AvailableDevice>)new XmlSerializer(typeof(List<AvailableDevice>)).Deserialize(f);
        }

        /// <summary>
        /// Answers one connection after another until the listener is stopped.
        /// </summary>
        public void Run(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (client)
                    {
                        NetworkStream stream = client.GetStream();
                        MemoryStream request = new MemoryStream();
                        stream.CopyTo(request);
                        request.Position = 0;
                        msgSerializer.Serialize(stream, Answer((Msg)msgSerializer.Deserialize(request)));
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }

        public Msg Answer(Msg request)
        {
            Msg reply = new Msg();
            reply.hd = request.hd;
            switch (request.hd.Req)
            {
                case "GETMAILNTF":
                    reply.bd.MailStruct = state.MailStruct;
                    break;
                case "SETMAILNTF":
                    state.MailStruct = request.bd.MailStruct;
                    Save();
                    break;
                case "GETDRIVESINFO":
                    reply.bd.DrivesInfo = new List<MyDriveInfo>();
                    foreach (DriveInfo drive in DriveInfo.GetDrives())
                    {
                        if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                            continue;
                        MyDriveInfo info = new MyDriveInfo();
                        info.Name = drive.Name;
                        info.VolumeLabel = drive.VolumeLabel;
                        info.TotalSize = drive.TotalSize;
                        info.TotalFreeSpace = drive.TotalFreeSpace;
                        info.DriveSpaceLimit = state.DriveSpaceLimit;
                        reply.bd.DrivesInfo.Add(info);
                    }
                    break;
                case "SETDRIVESINFO":
                    state.DriveSpaceLimit = request.bd.Int;
                    Save();
                    break;
                case "GETDBEXPORT":
                    reply.bd.DBExport = state.DBExport;
                    break;
                case "SETDBEXPORT":
                    state.DBExport = request.bd.DBExport;
                    Export(state.DBExport);
                    Save();
                    reply.bd.DBExport = state.DBExport;
                    break;
                case "GETLICENSE":
                    reply.bd.MACs = new List<byte[]>();
                    foreach (MyEthInterface eth in new MyETH().ETH)
                        reply.bd.MACs.Add(eth.MAC.GetAddressBytes());
                    reply.bd.ServiceVersion = "ENVIS service stand-in, " + VersionInformation.FullVersionInfo;
                    // It holds no licence: no device is licensed.
                    reply.bd.LicensedDevices = new List<uint[]>();
                    reply.bd.UsedDevices = new List<uint[]>();
                    foreach (AvailableDevice device in Devices)
                    {
                        if (device.Identify == null)
                            continue;
                        uint[] dev = { device.Identify.Identifycation.deviceType, (uint)device.Identify.Identifycation.propsType };
                        uint[] used = reply.bd.UsedDevices.Find(u => u[0] == dev[0] && u[1] == dev[1]);
                        if (used == null)
                            reply.bd.UsedDevices.Add(new uint[] { dev[0], dev[1], 1 });
                        else
                            used[2]++;
                    }
                    break;
                case "LOADLICENSE":
                    // A licence stand-in: the file is read as a licence, and whatever it holds it is refused.
                    try
                    {
                        new EncryptDecryptLicense().Decrypt_DeserializeLicense(request.bd.LicenseFile);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("Licence file not readable: " + ex.Message);
                    }
                    reply.bd.LicenseLoaded = false;
                    break;
                case "GETDEVICES":
                    reply.bd.AvailableDevices = Devices;
                    break;
                case "SETALARMS":
                    // The loop starts again now; this stand-in reaches no device, so it has no readings.
                    AlarmsStruct set = request.bd.AlarmsStruct;
                    state.Alarms.RemoveAll(a => a.DevUrl.UrlString == set.DevUrl.UrlString);
                    set.LastCheckTime = DateTime.Now.Ticks;
                    foreach (Alarms al in set.Alarms)
                    {
                        al.ActualValue = float.NegativeInfinity;
                        al.ActualValueDigital = 255;
                    }
                    state.Alarms.Add(set);
                    Save();
                    goto case "GETALARMS";
                case "GETALARMS":
                    AlarmsStruct alarms = state.Alarms.Find(a => a.DevUrl.UrlString == request.bd.AlarmsStruct.DevUrl.UrlString);
                    if (alarms == null)
                        alarms = new AlarmsStruct { DevUrl = request.bd.AlarmsStruct.DevUrl, Alarms = new List<Alarms>() };
                    // The loop checks every LoopRepeatTime seconds: the last check is the latest one due.
                    long period = TimeSpan.TicksPerSecond * alarms.LoopRepeatTime, now = DateTime.Now.Ticks;
                    if (period > 0 && now - alarms.LastCheckTime >= period)
                        alarms.LastCheckTime = now - (now - alarms.LastCheckTime) % period;
                    reply.bd.AlarmsStruct = alarms;
                    break;
                default:
                    Console.Error.WriteLine("Unknown request " + request.hd.Req);
                    break;
            }
            return reply;
        }

        /// <summary>
        /// Carries an export job out: the service holds no measurements, so the file gets the object list
        /// (its devices) when the job asks for it, one line each, separated by ';' (csv) or tabs (other types).
        /// </summary>
        private void Export(DBExport job)
        {
            string separator = job.FileType == EFileType.csv ? ";" : "\t";
            using (StreamWriter w = new StreamWriter(job.filename))
            {
                w.WriteLine(string.Join(separator, "DeviceUrl", "Device"));
                if (job.InstrumentList)
                    foreach (AvailableDevice device in Devices)
                        w.WriteLine(string.Join(separator, device.DeviceUrl, device));
            }
            job.LastFileName = job.filename;
            job.LastTime = DateTime.Now;
        }

        private void Save()
        {
            using (FileStream f = File.Create(statePath))
                stateSerializer.Serialize(f, state);
        }
    }
}
