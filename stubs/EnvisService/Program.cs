// Stands in for the ENVIS data-acquisition service, which is another program and not in this repository.
// It listens on loopback TCP and answers the client's requests from its own state, kept in
// EnvisService.state.xml beside it, and reports the devices listed in EnvisService.devices.xml there.
// It holds no licence and talks to no device.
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
using QUADETOR.Remoting.Message;
using QUADETOR.Remoting.Structures;

namespace EnvisService
{
    /// <summary>
    /// What the client set and the service keeps.
    /// </summary>
    public class State
    {
        public MailStruct MailStruct;
        public int DriveSpaceLimit = 100;
        public List<AlarmsStruct> Alarms = new List<AlarmsStruct>(); // alarm loop of each device, by DevUrl
    }

    public class Service
    {
        private static readonly XmlSerializer msgSerializer = new XmlSerializer(typeof(Msg));
        private static readonly XmlSerializer stateSerializer = new XmlSerializer(typeof(State));
        private readonly string statePath;
        private State state = new State();
        private List<AvailableDevice> devices = new List<AvailableDevice>(); // from EnvisService.devices.xml beside the state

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
            string devicesPath = Path.Combine(Path.GetDirectoryName(statePath), "EnvisService.devices.xml");
            if (File.Exists(devicesPath))
                using (FileStream f = File.OpenRead(devicesPath))
                    devices = (List<AvailableDevice>)new XmlSerializer(typeof(List<AvailableDevice>)).Deserialize(f);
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
                case "GETDEVICES":
                    reply.bd.AvailableDevices = devices;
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

        private void Save()
        {
            using (FileStream f = File.Create(statePath))
                stateSerializer.Serialize(f, state);
        }
    }
}
