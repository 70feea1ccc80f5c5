using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Client;
using QUADETOR.Lib;
using QUADETOR.Remoting.Structures;

namespace ENVIS.Tests
{
    /// <summary>
    /// The service stand-in (its state in statePath) answering on a free loopback port, and a shown main window
    /// that reached it through the registry's ServicePort, which is read when the window is made and put back
    /// at once.
    /// </summary>
    sealed class ServiceStandIn : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly EnvisService.Service Service;
        public readonly Devices_Form Main;

        public ServiceStandIn(string statePath, List<AvailableDevice> devices = null)
        {
            Service = new EnvisService.Service(statePath);
            if (devices != null)
                Service.Devices = devices;
            listener.Start();
            new Thread(() => Service.Run(listener)) { IsBackground = true }.Start();
            object oldPort = RegENVIS.Read("ServicePort");
            RegENVIS.writeInt("ServicePort", ((IPEndPoint)listener.LocalEndpoint).Port);
            try
            {
                Main = new Devices_Form();
            }
            finally
            {
                if (oldPort is int)
                    RegENVIS.writeInt("ServicePort", (int)oldPort);
                else
                    RegENVIS.RemoveValue(null, "ServicePort");
            }
            Main.Show();
        }

        public void Dispose()
        {
            Main.Dispose();
            listener.Stop();
        }
    }

    static class Ui
    {
        /// <summary>Runs the message loop until done() holds or the seconds are up; returns done().</summary>
        public static bool WaitFor(Func<bool> done, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>Runs click; each message box it shows is answered with its first button (OK, Yes) and its text returned.</summary>
        public static List<string> ClickAnswering(Action click)
        {
            List<string> texts = new List<string>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                        box.Controls.OfType<Button>().First().PerformClick();
                    }
                };
                timer.Start();
                click();
            }
            return texts;
        }
    }
}
