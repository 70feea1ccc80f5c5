using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using QUADETOR.Remoting.Message;

namespace Client
{
    /// <summary>
    /// Sends requests (Msg) to the ENVIS service over TCP and hands each reply Msg on through Received.
    /// Requests go one at a time, in the order sent, on a background thread, so Received is raised on
    /// that thread.
    /// Framing (the same in stubs/EnvisService): one XML document, a Msg written by XmlSerializer, per
    /// TCP connection each way. The client ends its request by shutting down its sending side; the
    /// service ends its reply by closing the connection.
    /// </summary>
    public class Queues
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Queues));
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Msg));
        private readonly BlockingCollection<Msg> pending = new BlockingCollection<Msg>();
        private int msgID;
        public readonly string ServiceAddress;
        public readonly int ServicePort;
        public event Action<Msg> Received;

        public Queues(string serviceAddress, int servicePort)
        {
            ServiceAddress = serviceAddress;
            ServicePort = servicePort;
            Thread worker = new Thread(Work);
            worker.IsBackground = true;
            worker.Name = "Queues";
            worker.Start();
        }

        public void Send(string request)
        {
            Send(request, new MsgBody());
        }

        public void Send(string request, MsgBody body)
        {
            Msg Mes = new Msg();
            Mes.hd.Req = request;
            Mes.hd.msgID = Interlocked.Increment(ref msgID);
            Mes.hd.ClAddr = Environment.MachineName;
            Mes.hd.Qname = "ENVIS.Client." + Process.GetCurrentProcess().Id;
            Mes.hd.SvAddr = ServiceAddress + ":" + ServicePort;
            Mes.bd = body;
            pending.Add(Mes);
        }

        private void Work()
        {
            foreach (Msg Mes in pending.GetConsumingEnumerable())
            {
                try
                {
                    Msg reply = Exchange(Mes);
                    Action<Msg> received = Received;
                    if (reply != null && received != null)
                        received(reply);
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Request {0} to the service at {1} failed", Mes.hd.Req, Mes.hd.SvAddr), ex);
                }
            }
        }

        private Msg Exchange(Msg Mes)
        {
            using (TcpClient client = new TcpClient())
            {
                client.ReceiveTimeout = 30000;
                client.Connect(ServiceAddress, ServicePort);
                NetworkStream stream = client.GetStream();
                serializer.Serialize(stream, Mes);
                client.Client.Shutdown(SocketShutdown.Send);
                MemoryStream reply = new MemoryStream();
                stream.CopyTo(reply);
                if (reply.Length == 0)
                    return null;
                reply.Position = 0;
                return (Msg)serializer.Deserialize(reply);
            }
        }
    }
}
