using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Shared;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>
    /// The console (Actions, SenderType.MUP) and the engine side (SenderType.Client/Server/SDS, as
    /// SyncManager and PELTERIADataSender create them) over Mono's System.Messaging on RabbitMQ. The
    /// queue names are fixed in CommunicationMgr, so every test that uses them is in one collection.
    /// </summary>
    [Collection("MSMQ queues")]
    public class CommunicationTests
    {
        /// <summary>Stands where SyncManager / PELTERIADataSender stand: the callbacks they register.</summary>
        public class EngineSide
        {
            public readonly ManualResetEvent Called = new ManualResetEvent(false);
            public SyncParams Params;
            public MessageDispatcher Dispatcher;

            public void MUPSyncNow(SyncParams syncParams) { Params = syncParams; Called.Set(); }

            public void ReceiveDataFromMWare(object data, string messageID)
            {
                IPCMessage reply = new IPCMessage();
                reply.Body = "reply to " + data;
                reply.MessageID = messageID;
                Dispatcher.SendBack(reply);
            }

            public void Notify(string action, ProcessingType notification)
            {
                IPCMessage message = new IPCMessage();
                message.Action = action;
                message.Body = new UIMessage { Notification = notification, SyncSummary = new SyncSummary() };
                Dispatcher.Send(message);
            }
        }

        private UIMessage finished;
        private readonly ManualResetEvent finishedEvent = new ManualResetEvent(false);

        private Actions NewConsole()
        {
            return new Actions(null, delegate (UIMessage m) { finished = m; finishedEvent.Set(); });
        }

        [Fact]
        public void CorrelatedRequestGetsItsReply()
        {
            EngineSide sender = new EngineSide();
            sender.Dispatcher = new MessageDispatcher(SenderType.SDS, sender, true);
            sender.Dispatcher.AddCallBackMethod("ReceiveDataFromMWare", "ReceiveDataFromMWare");
            MessageDispatcher server = new MessageDispatcher(SenderType.Server, this, true);
            server.ClearQueues();
            try
            {
                IPCMessage request = new IPCMessage();
                request.Action = "ReceiveDataFromMWare";
                request.Body = "user data";

                IPCMessage reply = server.Send(request, true);

                Assert.NotNull(reply);
                Assert.Equal("reply to user data", reply.Body);
            }
            finally
            {
                server.Dispose();
                sender.Dispatcher.Dispose();
            }
        }

        [Fact]
        public void WatchdogReportsConnectionNotAliveWhenNothingAnswers()
        {
            Actions console = NewConsole();
            try
            {
                console.SyncNow(new ArrayList(), new ArrayList());

                Assert.True(finishedEvent.WaitOne(30000));
                Assert.Equal(ProcessingType.ConnectionNotAlive, finished.Notification);
            }
            finally
            {
                console.FinalizeMessageDispatcher();
            }
        }

        /// <summary>The engine's heartbeat (SyncManager: "SyncInProcess"/Syncing every 10 s) keeps the
        /// watchdog quiet; its clean end ("SyncInProcess"/ProcessingContinues) finishes the sync.</summary>
        [Fact]
        public void WatchdogStaysQuietWhileEngineAnswers()
        {
            EngineSide engine = new EngineSide();
            engine.Dispatcher = new MessageDispatcher(SenderType.Client, engine, true);
            Actions console = NewConsole();
            try
            {
                console.SyncNow(new ArrayList(), new ArrayList());
                for (int i = 0; i < 6; i++)
                {
                    engine.Notify("SyncInProcess", ProcessingType.Syncing);
                    Assert.False(finishedEvent.WaitOne(5000));
                }

                engine.Notify("SyncInProcess", ProcessingType.ProcessingContinues);

                Assert.True(finishedEvent.WaitOne(15000));
                Assert.Equal(ProcessingType.ProcessingContinues, finished.Notification);
            }
            finally
            {
                console.FinalizeMessageDispatcher();
                engine.Dispatcher.Dispose();
            }
        }
    }

    /// <summary>
    /// A newer version placed where the updater's manifest points is found, downloaded and activated
    /// by the service-hosted DetectNewSoftware, which mails the update alert to a local SMTP server.
    /// </summary>
    public class UpdateAlertTests
    {
        [Fact]
        public void NewVersionSendsUpdateAlertMail()
        {
            string installDir = GlobalUtils.getInstallDir();
            string updates = Path.Combine(installDir, "updates");
            Directory.CreateDirectory(Path.Combine(updates, "7.1.0"));
            File.WriteAllText(Path.Combine(updates, "7.1.0", "PELTERIA_Version.txt"), "7.1.0\n");
            File.WriteAllText(Path.Combine(updates, "manifest.xml"),
                "<manifest id=\"PELTERIA-7.1.0-" + Guid.NewGuid().ToString("N") + "\"><description>PELTERIA 7.1.0</description>" +
                "<files base=\"7.1.0/\"><file source=\"PELTERIA_Version.txt\" /></files></manifest>");
            GlobalUtils.setRegistryValue(@"Software\Norreren\PELTERIA", "Version", "7.0.0");

            TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
            smtp.Start();
            PELTERIAAppSettingsMUP settings = new PELTERIAAppSettingsMUP();
            settings.EmailSettings = new EMailSettings("127.0.0.1", ((IPEndPoint)smtp.LocalEndpoint).Port.ToString(),
                "", "", "PELTERIA", "pelteria@localhost", SMTPAuthenticationMode.Anonymous);
            settings.UpgradeAlerts.SendAlerts = true;
            settings.UpgradeAlerts.SendToList = new string[] { "admin@localhost" };

            DetectNewSoftware detect = new DetectNewSoftware(settings);
            detect.Start();
            try
            {
                string mail = ReceiveOneMail(smtp);

                Assert.Contains("RCPT TO:<admin@localhost>", mail);
                Assert.Contains("http://www.product-vendor.example/downloads.php", mail);
                Assert.Equal("7.1.0", GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "VersionAvailable"));
            }
            finally
            {
                detect.GoOffline();
                smtp.Stop();
            }
        }

        /// <summary>A minimal SMTP sink: answers one session and returns what the client sent.</summary>
        private static string ReceiveOneMail(TcpListener listener)
        {
            IAsyncResult accept = listener.BeginAcceptTcpClient(null, null);
            Assert.True(accept.AsyncWaitHandle.WaitOne(30000), "no SMTP connection");
            StringBuilder session = new StringBuilder();
            using (TcpClient client = listener.EndAcceptTcpClient(accept))
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream))
            using (StreamWriter writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
            {
                writer.WriteLine("220 localhost");
                bool inData = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    session.AppendLine(line);
                    if (inData)
                    {
                        if (line == ".") { inData = false; writer.WriteLine("250 queued"); }
                    }
                    else if (line.StartsWith("DATA")) { inData = true; writer.WriteLine("354 go ahead"); }
                    else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else { writer.WriteLine("250 ok"); }
                }
            }
            return session.ToString();
        }
    }
}
