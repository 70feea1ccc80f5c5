/*
 * Two checks of the client's mail settings. One runs ServiceStandIn's main form, stores settings
 * through its queues with SETMAILNTF, and waits for the settings dialog to show them. The other
 * round-trips a Msg through XmlSerializer and checks that the typed password never appears in the
 * XML.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using Client;
using QUADETOR.Lib;
using QUADETOR.Remoting.Message;
using QUADETOR.Remoting.Structures;
using Xunit;

namespace ENVIS.Tests
{
    public class ClientStartTests
    {
        // The main form's queues store mail settings in a service stand-in on a free loopback
        // port (registry ServicePort), and the settings dialog shows what GETMAILNTF brings back.
        [Fact]
        public void SettingsDialogShowsMailSettingsStoredInTheService()
        {
            // A fresh state file for each run under the temp directory, deleted in finally even
            // when an assertion fails.
            string statePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                using (ServiceStandIn service = new ServiceStandIn(statePath))
                {
                    Devices_Form main = service.Main;
                    MsgBody body = new MsgBody();
                    body.MailStruct = new MailStruct { sender = "envis@example.com", smtp_IP = "smtp.example.com", smtp_Port = 587, login = "user", PasswordD = "secret" };
                    main.queues.Send("SETMAILNTF", body);
                    using (FRM_ApplicationSetup setup = new FRM_ApplicationSetup(null, "en-GB", main, 0))
                    {
                        setup.Show();
                        // The dialog's settings may not be there when Show returns, so the test
                        // polls until the sender appears before asserting the rest.
                        Ui.WaitFor(() => setup.MailConfig.sender == "envis@example.com");
                        MailStruct shown = setup.MailConfig;
                        Assert.Equal("envis@example.com", shown.sender);
                        Assert.Equal("smtp.example.com", shown.smtp_IP);
                        Assert.Equal(587, shown.smtp_Port);
                        Assert.Equal("secret", shown.PasswordD);
                    }
                }
            }
            finally
            {
                File.Delete(statePath);
            }
        }

        // A Msg with a body survives the XML round trip, and the mail password travels encrypted and comes back as typed.
        [Fact]
        public void MsgWithBodyRoundTripsThroughXml()
        {
            Msg mes = new Msg();
            mes.hd.Req = "SETMAILNTF";
            mes.hd.msgID = 7;
            mes.bd.MailStruct = new MailStruct { sender = "envis@example.com", PasswordD = "Heslo-é42" };
            mes.bd.Int = 500;
            XmlSerializer serializer = new XmlSerializer(typeof(Msg));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, mes);
            // "Heslo" begins the password, so any plain copy of it in the XML fails this check.
            Assert.DoesNotContain("Heslo", xml.ToString());

            Msg back = (Msg)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal("SETMAILNTF", back.hd.Req);
            Assert.Equal(7, back.hd.msgID);
            Assert.Equal("envis@example.com", back.bd.MailStruct.sender);
            // The é makes the round trip cover a non-ASCII character through the encryption.
            Assert.Equal("Heslo-é42", back.bd.MailStruct.PasswordD);
            Assert.Equal(500, back.bd.Int);
        }
    }
}
