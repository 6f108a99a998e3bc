using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using FirebirdSql.Data.FirebirdClient;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.SyncEngine;
using Norreren.PELTERIA.WinUI.Forms;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>
    /// The sync engine as the service starts it (SyncEngineService.OnStart: SyncInitializer with the sync
    /// manager and data sender over MSMQ), driven like the console through its queues, against the ACT! stand-in's file, the
    /// Firebird sync log and the PELTERIA server stand-in started here.
    /// </summary>
    public class SyncEngineFixture : IDisposable
    {
        public readonly string InstallDir = GlobalUtils.getInstallDir();
        public readonly string ServerDir = Path.Combine(Path.GetTempPath(), "pelteria-server-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = FreePort();
        public readonly ConsoleSide Console = new ConsoleSide();
        private readonly Process server;
        private readonly MessageDispatcher dispatcher;
        private readonly PELTERIAService.SyncEngineService service = new PELTERIAService.SyncEngineService();

        public SyncEngineFixture()
        {
            server = Process.Start(new ProcessStartInfo("mono", "\"" + InstallDir + "PELTERIAServer.exe\" " + Port + " \"" + ServerDir + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            typeof(PELTERIAService.SyncEngineService).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(service, new object[] { new string[0] });
            while (SyncInitializer.SyncManager == null || SyncInitializer.SyncManager.SyncTimer == null) Thread.Sleep(100);
            Thread.Sleep(1000);
            dispatcher = new MessageDispatcher(SenderType.MUP, Console, true);
            foreach (string action in ConsoleSide.Actions) dispatcher.AddCallBackMethod(action, action);
            Console.Dispatcher = dispatcher;
        }

        /// <summary>
        /// Sets a user's account on the server stand-in the way its data folder keeps it (read on every
        /// request): <serverDir>/<user>/account.xml, a new user's record with the given field/value pairs,
        /// e.g. "Password", "secret", "AccountTypeName", "Professional", "SecurityPurchased", "true".
        /// </summary>
        public static void SetAccount(string serverDir, string user, params string[] fieldsAndValues)
        {
            XmlDocument account = new XmlDocument();
            account.LoadXml("<Account><Password/><AccountTypeName>Free</AccountTypeName><SecurityPurchased>false</SecurityPurchased>"
                + "<PELTERIAPlusType>none</PELTERIAPlusType><Expired>false</Expired><IsMobileDisabled>false</IsMobileDisabled></Account>");
            for (int i = 0; i < fieldsAndValues.Length; i += 2) account.DocumentElement[fieldsAndValues[i]].InnerText = fieldsAndValues[i + 1];
            Directory.CreateDirectory(Path.Combine(serverDir, user));
            account.Save(Path.Combine(serverDir, user, "account.xml"));
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            dispatcher.Dispose();
            service.Dispose();
            server.Kill();
        }
    }

    /// <summary>The console's side of the queues: sends commands, records the engine's notifications.</summary>
    public class ConsoleSide
    {
        public static readonly string[] Actions = { "SyncInProcess", "SyncFailed", "SyncStatusInfo", "ReviewData", "ReviewInProcess", "ReviewFailed" };
        public MessageDispatcher Dispatcher;
        private readonly List<KeyValuePair<string, UIMessage>> seen = new List<KeyValuePair<string, UIMessage>>();

        public void SyncInProcess(object body) { Add("SyncInProcess", body); }
        public void SyncFailed(object body) { Add("SyncFailed", body); }
        public void SyncStatusInfo(object body) { Add("SyncStatusInfo", body); }
        public void ReviewData(object body) { Add("ReviewData", body); }
        public void ReviewInProcess(object body) { Add("ReviewInProcess", body); }
        public void ReviewFailed(object body) { Add("ReviewFailed", body); }

        private void Add(string action, object body)
        {
            lock (seen) { seen.Add(new KeyValuePair<string, UIMessage>(action, (UIMessage)body)); Monitor.PulseAll(seen); }
        }

        public void Clear()
        {
            lock (seen) seen.Clear();
        }

        public void Send(string action, object body)
        {
            Clear();
            IPCMessage message = new IPCMessage();
            message.Action = action;
            message.Body = body;
            message.Sender = "HHCMUP";
            message.Receiver = "PELTERIASyncManager";
            message.SentTime = DateTime.Now;
            Dispatcher.Send(message, false);
        }

        public UIMessage Seen(string action)
        {
            lock (seen) return seen.Find(pair => pair.Key == action).Value;
        }

        public List<UIMessage> SeenAll(string action)
        {
            lock (seen) return seen.FindAll(pair => pair.Key == action).ConvertAll(pair => pair.Value);
        }

        /// <summary>Waits for the first notification with one of the given actions other than a heartbeat.</summary>
        public KeyValuePair<string, UIMessage> WaitFor(params string[] actions)
        {
            DateTime end = DateTime.Now.AddSeconds(120);
            lock (seen)
            {
                while (DateTime.Now < end)
                {
                    foreach (KeyValuePair<string, UIMessage> pair in seen)
                    {
                        if (Array.IndexOf(actions, pair.Key) >= 0 && pair.Value.Notification != ProcessingType.Syncing
                            && pair.Value.Notification != ProcessingType.Reviewing)
                            return pair;
                    }
                    Monitor.Wait(seen, 1000);
                }
            }
            throw new TimeoutException("no " + string.Join("/", actions));
        }
    }

    [CollectionDefinition("SyncEngine", DisableParallelization = true)]
    public class SyncEngineCollection : ICollectionFixture<SyncEngineFixture> { }

    [Collection("SyncEngine")]
    public class SyncEngineTests
    {
        private const string MyRecord = "11111111-1111-1111-1111-111111111111";
        private const string Contact1 = "22222222-2222-2222-2222-222222222222";
        private const string Contact2 = "33333333-3333-3333-3333-333333333333";
        private readonly SyncEngineFixture env;
        private readonly string name;
        private readonly string actFile;

        public SyncEngineTests(SyncEngineFixture env)
        {
            this.env = env;
            name = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            actFile = env.InstallDir + name + ".xml";
            WriteActDatabase(DateTime.Now.AddDays(-2));
        }

        private static string D(DateTime t) { return t.ToString("yyyy-MM-ddTHH:mm:ss"); }

        private void WriteActDatabase(DateTime edited, bool withBob = true)
        {
            string old = D(DateTime.Now.AddDays(-3));
            File.WriteAllText(actFile,
                "<ActDatabase Name=\"" + name + "\" Host=\"\" Culture=\"en-US\">"
                + "<User><F n=\"ID\" t=\"g\">" + MyRecord + "</F><F n=\"UserLogOn\">Chris</F><F n=\"Password\">pw</F>"
                + "<F n=\"Role\">Administrator</F><F n=\"ContactId\" t=\"g\">" + MyRecord + "</F></User>"
                + "<ActivityType><F n=\"ID\" t=\"i\">1</F><F n=\"Name\">Call</F><F n=\"IsActive\" t=\"b\">true</F></ActivityType>"
                + Contact(MyRecord, "Chris", "Sample", "User", old, old)
                + Contact(Contact1, "Ann", "Archer", "Person", old, D(edited))
                + (withBob ? Contact(Contact2, "Bob", "Baker", "Person", old, old) : "")
                + "<Activity><F n=\"ID\" t=\"g\">55555555-5555-5555-5555-555555555555</F><F n=\"TypeId\" t=\"i\">1</F>"
                + "<F n=\"StartTime\" t=\"d\">" + D(DateTime.Today.AddDays(1).AddHours(9)) + "</F><F n=\"EndTime\" t=\"d\">" + D(DateTime.Today.AddDays(1).AddHours(10)) + "</F>"
                + "<F n=\"Regarding\">Call Ann</F><F n=\"CreateDate\" t=\"d\">" + old + "</F><F n=\"EditDate\" t=\"d\">" + old + "</F>"
                + "<F n=\"OrganizeUserId\" t=\"g\">" + MyRecord + "</F><F n=\"Contacts\" t=\"gl\">" + Contact1 + "</F></Activity>"
                + "<Note><F n=\"ID\" t=\"g\">66666666-6666-6666-6666-666666666666</F><F n=\"NoteText\">Met Ann</F><F n=\"DisplayDate\" t=\"d\">" + old + "</F>"
                + "<F n=\"CreateDate\" t=\"d\">" + old + "</F><F n=\"EditDate\" t=\"d\">" + old + "</F><F n=\"Contacts\" t=\"gl\">" + Contact1 + "</F></Note>"
                + "</ActDatabase>");
        }

        private static string Contact(string id, string first, string last, string type, string created, string edited)
        {
            return "<Contact><F n=\"ID\" t=\"g\">" + id + "</F><F n=\"ContactType\">" + type + "</F><F n=\"AccessType\">Public</F>"
                + "<F n=\"TBL_CONTACT.FULLNAME\">" + first + " " + last + "</F><F n=\"TBL_CONTACT.FIRSTNAME\">" + first + "</F>"
                + "<F n=\"TBL_CONTACT.LASTNAME\">" + last + "</F><F n=\"TBL_CONTACT.CREATEDATE\" t=\"d\">" + created + "</F>"
                + "<F n=\"TBL_CONTACT.EDITDATE\" t=\"d\">" + edited + "</F></Contact>";
        }

        /// <summary>settings.pelteria (and review.pelteria) of the console: MUP, one ACT! database, one user.</summary>
        private void WriteSettings(string server, Action<PELTERIAUser> change)
        {
            ConfigurationMgr config = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "1.0");
            config.AppSettings.PELTERIAServer = server ?? "http://127.0.0.1:" + env.Port + "/PELTERIA2005/";
            HHCDBSettings db = new HHCDBSettings(PELTERIAPluginMode.MUP);
            db.DatabaseFileName = actFile;
            PELTERIAUser user = new PELTERIAUser();
            user.ID = MyRecord;
            user.PELTERIAUserName = name;
            user.PELTERIAPassword = new Password("secret");
            user.DBUserName = "Chris";
            user.DBPassword = new Password("pw");
            user.SyncAllContacts = true;
            user.SyncActivities = true;
            user.ActivityTypesToSync = new[] { new PELTERIAActivityType() };
            user.ActivityTypesToSync[0].ActivityTypeId = 1;
            user.ActivityTypesToSync[0].ActivityTypeName = "Call";
            user.SyncActivitiesFor = SyncActivitiesFor.CorporateUser;
            user.UserInfoList = new[] { new DBUserInfo() };
            user.UserInfoList[0].UserID = MyRecord;
            user.UserInfoList[0].UserName = "Chris Sample";
            user.NumberNToSync = NumberNToSync._5;
            user.NHTypesToSync = new[] { new PELTERIANoteHistoryType() };
            user.NHTypesToSync[0].NHistoryTypeName = "Note";
            user.FieldInfoList = PELTERIAAppSettings.getInitFieldList(false, null, user.AccountTypeName);
            if (change != null) change(user);
            db.UserList = new[] { user };
            config.DBSettingsList = new[] { db };
            Assert.True(config.SaveConfigurationToXML(env.InstallDir + "settings.pelteria"));
            Assert.True(config.SaveConfigurationToXML(env.InstallDir + "review.pelteria"));
        }

        private static PELTERIAUser SavedUser()
        {
            return ConfigurationMgr.loadConfigurationFromXML(false).DBSettingsList[0].UserList[0];
        }

        private void Send(string action)
        {
            SyncParams syncParams = new SyncParams();
            syncParams.DatabaseNamesList = new ArrayList { name };
            syncParams.PELTERIAUserNamesList = new ArrayList { name };
            env.Console.Send(action, syncParams);
        }

        private KeyValuePair<string, UIMessage> Run(string action)
        {
            Send(action);
            return env.Console.WaitFor(action == "MUPReviewData" ? new[] { "ReviewInProcess", "ReviewFailed" } : new[] { "SyncInProcess", "SyncFailed" });
        }

        private XmlDocument Handheld()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(env.ServerDir, name, "handheld.xml"));
            return doc;
        }

        private object[] UserRow()
        {
            using (FbConnection connection = new FbConnection(new FbSyncLogger().ConnectionString))
            {
                connection.Open();
                FbCommand command = new FbCommand("select u.contactsent, u.contactreceived, u.nsync, (select count(*) from contacts c where c.uid = u.uid) "
                    + "from users u where u.hhcusername = @name", connection);
                command.Parameters.AddWithValue("@name", name);
                using (FbDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read()) return null;
                    object[] row = new object[4];
                    reader.GetValues(row);
                    return row;
                }
            }
        }

        private void SendAll()
        {
            WriteSettings(null, null);
            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSendAllData").Value.Notification);
        }

        [Fact]
        public void Service_StartsAnEngineThatAnswersTheConsole_AndWritesItsLogs()
        {
            WriteSettings(null, null);

            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSyncNow").Value.Notification);
            Assert.True(new FileInfo(env.InstallDir + "Log/syncengine.log").Length > 0);
            Assert.True(new FileInfo(env.InstallDir + "Log/hhcservice.log").Length > 0);
        }

        [Fact]
        public void SendAllData_UploadsContactsWithActivityAndNote_LogsThemAndSavesSettings()
        {
            SendAll();

            XmlDocument copy = Handheld();
            Assert.Equal(3, copy.SelectNodes("/handheld/ContactInfo").Count);
            XmlElement ann = (XmlElement)copy.SelectSingleNode("/handheld/ContactInfo[@ID='" + Contact1 + "']");
            Assert.NotNull(ann.SelectSingleNode("Activity"));
            Assert.NotNull(ann.SelectSingleNode("NotesHistory"));
            Assert.True(File.Exists(Path.Combine(env.ServerDir, name, "config.xml")));
            Assert.Equal(new object[] { 3, 0, 1, 3L }, UserRow());
            Assert.True(SavedUser().IsConfigSent);
        }

        [Fact]
        public void SendAllData_TheOpenConsolesRowOfTheUserShowsTheNewLastSyncedAndCounts()
        {
            WriteSettings(null, null);
            MainController controller = new MainController();
            MainForm form = new MainForm(controller);
            controller.Dispose(); // the notifications go to the console side of the fixture, not to the window's own listener
            try
            {
                Invoke(form, "InitializeUserAccountsDatagrid");
                DateTime start = DateTime.Now.AddSeconds(-1);

                Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSendAllData").Value.Notification);
                // as the console's Actions hands the engine's notifications to the main window
                foreach (UIMessage message in env.Console.SeenAll("SyncStatusInfo"))
                    Invoke(form, "UpdateSyncStatusInvoked", message);

                DataRow row = ((DataTable)form.GetType().GetField("m_userAccountsTable", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Rows.Find(name);
                Assert.True(DateTime.Parse((string)row["LastTimeSynced"]) >= start);
                Assert.Equal(new object[] { "3/0", "1/0", "1/0" }, new[] { row["ContactsNo"], row["ActivitiesNo"], row["NHNo"] });
            }
            finally
            {
                form.Dispose();
            }
        }

        private static void Invoke(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>The user's own sales process with one stage and an open opportunity "Deal" of contact 1.</summary>
        private static string OpenDeal(string Opp, string Stage, string old)
        {
            return "<Process><F n=\"ID\" t=\"g\">" + MyRecord + "</F><F n=\"Name\">Sales</F></Process><Stage><F n=\"ID\" t=\"g\">" + Stage
                + "</F><F n=\"ProcessId\" t=\"g\">" + MyRecord + "</F><F n=\"Name\">Lead</F></Stage><Opportunity><F n=\"ID\" t=\"g\">" + Opp
                + "</F><F n=\"TBL_OPPORTUNITY.NAME\">Deal</F><F n=\"TBL_OPPORTUNITY.STATUSNUM\" t=\"i\">0</F><F n=\"TBL_OPPORTUNITY.CREATEDATE\" t=\"d\">"
                + old + "</F><F n=\"TBL_OPPORTUNITY.EDITDATE\" t=\"d\">" + old + "</F><F n=\"TBL_OPPORTUNITY.MANAGEUSERID\" t=\"g\">" + MyRecord
                + "</F><F n=\"StageId\" t=\"g\">" + Stage + "</F><F n=\"Contacts\" t=\"gl\">" + Contact1 + "</F></Opportunity>";
        }

        [Fact]
        public void SendAllData_UploadsAnOpportunityWithItsProductAndASecondaryContact_AndLogsThem()
        {
            const string Opp = "77777777-7777-7777-7777-777777777777", Line = "88888888-8888-8888-8888-888888888888";
            const string Stage = "99999999-9999-9999-9999-999999999999", Sec = "44444444-4444-4444-4444-444444444444";
            string old = D(DateTime.Now.AddDays(-3));
            File.WriteAllText(actFile, File.ReadAllText(actFile).Replace("</ActDatabase>",
                OpenDeal(Opp, Stage, old)
                + "<OpportunityProduct><F n=\"ID\" t=\"g\">" + Line + "</F><F n=\"OpportunityId\" t=\"g\">" + Opp + "</F><F n=\"Name\">Widget</F>"
                + "<F n=\"ItemNumber\">W-1</F><F n=\"Quantity\" t=\"m\">2</F><F n=\"CreateDate\" t=\"d\">" + old + "</F><F n=\"EditDate\" t=\"d\">" + old
                + "</F></OpportunityProduct>" + Contact(Sec, "Sue", "Second", "Person", old, old).Replace("</Contact>", "<F n=\"ParentId\" t=\"g\">" + Contact1
                + "</F></Contact>") + "</ActDatabase>"));
            WriteSettings(null, user =>
            {
                // as the console's wizard sets a user that syncs opportunities: processes, statuses, managers, field map
                user.SyncOpportunities = user.SyncSecondaryContacts = true;
                user.ProcessesToSync = new[] { new PELTERIAProcess() };
                user.ProcessesToSync[0].ProcessName = "Sales";
                user.StatusesToSync = new[] { "Open" };
                user.OpportunityUserInfoList = new[] { new DBOpportunityUserInfo() };
                user.OpportunityUserInfoList[0].UserID = MyRecord;
                user.OpportunityFieldInfoList = PELTERIAAppSettings.getOpportunityInitFieldList(false, null, user.AccountTypeName);
            });

            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSendAllData").Value.Notification);

            XmlElement ann = (XmlElement)Handheld().SelectSingleNode("/handheld/ContactInfo[@ID='" + Contact1 + "']");
            Assert.Equal("Deal", ann.SelectSingleNode("Opportunity[@ID='" + Opp + "'][OpportunityProduct/@ID='" + Line + "']/Name").InnerText);
            Assert.Equal("Sue", ann.SelectSingleNode("SecondaryContact[@ID='" + Sec + "']/FirstName").InnerText);
            using (FbConnection connection = new FbConnection(new FbSyncLogger().ConnectionString))
            {
                connection.Open();
                string mine = " cid in (select c.cid from contacts c join users u on u.uid = c.uid where u.hhcusername = @n)";
                FbCommand command = new FbCommand("select (select list(salesoppguid) from salesopportunities where salesoppguid = @o and" + mine + ") || ' ' || (select "
                    + "list(oppproductguid) from opportunityproducts where oppproductguid = @l and soid in (select soid from salesopportunities where" + mine + ")) || ' ' || (select list(secondarycontactguid) "
                    + "from secondarycontact where secondarycontactguid = @s and" + mine + ") from rdb$database", connection);
                command.Parameters.AddWithValue("@n", name);
                command.Parameters.AddWithValue("@o", Opp);
                command.Parameters.AddWithValue("@l", Line);
                command.Parameters.AddWithValue("@s", Sec);
                Assert.Equal(Opp + " " + Line + " " + Sec, command.ExecuteScalar());
            }
        }

        [Fact]
        public void SendAllData_WithOrganizerOnlyAndNoHistories_FromTheConsolesLists_SendsTheUsersActivityAndNoHistory()
        {
            File.WriteAllText(actFile, File.ReadAllText(actFile).Replace("</ActDatabase>",
                "<HistoryType><F n=\"ID\" t=\"i\">101</F><F n=\"Name\">Call Completed</F><F n=\"ActivityTypeID\" t=\"i\">1</F></HistoryType>"
                + "<History><F n=\"ID\" t=\"g\">77777777-7777-7777-7777-777777777777</F><F n=\"HistoryTypeId\" t=\"i\">101</F><F n=\"Regarding\">Called Ann</F>"
                + "<F n=\"StartTime\" t=\"d\">" + D(DateTime.Now.AddDays(-3)) + "</F><F n=\"Contacts\" t=\"gl\">" + Contact1 + "</F></History></ActDatabase>"));
            WriteSettings(null, user =>
            {
                // as the user wizard stores its combo choices: "Organizer only", and the first history count
                foreach (EnumeratedDataSource item in Norreren.PELTERIA.Shared.Resources.ResourceUtils.createScheduledForList())
                    if (item.Data == "Organizer only") user.SyncActivitiesFor = (SyncActivitiesFor)item.EnumValue;
                user.NumberHToSync = (NumberHToSync)((EnumeratedDataSource)Norreren.PELTERIA.Shared.Resources.ResourceUtils.createNoHToSyncList()[0]).EnumValue;
                user.NHTypesToSync = new[] { user.NHTypesToSync[0], new PELTERIANoteHistoryType() };
                user.NHTypesToSync[1].NHistoryTypeName = "Call Completed";
                user.NHTypesToSync[1].NHistoryTypeId = 101;
            });

            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSendAllData").Value.Notification);

            XmlElement ann = (XmlElement)Handheld().SelectSingleNode("/handheld/ContactInfo[@ID='" + Contact1 + "']");
            Assert.Equal("Call Ann", ann.SelectSingleNode("Activity/Regarding").InnerText);
            XmlNodeList notesHistories = ann.SelectNodes("NotesHistory/Regarding");
            Assert.Equal(1, notesHistories.Count);
            Assert.Equal("Met Ann", notesHistories[0].InnerText);
        }

        [Fact]
        public void SendAllData_ForAnAccountWithTheSecurityPurchase_SendsTheUsersOwnOpenOpportunity()
        {
            const string Opp = "77777777-7777-7777-7777-777777777777", Stage = "99999999-9999-9999-9999-999999999999";
            string old = D(DateTime.Now.AddDays(-3));
            File.WriteAllText(actFile, File.ReadAllText(actFile).Replace("</ActDatabase>",
                OpenDeal(Opp, Stage, old) + "</ActDatabase>"));
            SyncEngineFixture.SetAccount(env.ServerDir, name, "Password", "secret", "SecurityPurchased", "true");
            WriteSettings(null, user =>
            {
                // as the console's wizard leaves a user whose Advanced (opportunity users) button is disabled
                user.SecurityPurchased = user.SyncOpportunities = true;
                user.ProcessesToSync = new[] { new PELTERIAProcess() };
                user.ProcessesToSync[0].ProcessName = "Sales";
                user.StatusesToSync = new[] { "Open" };
                user.OpportunityFieldInfoList = PELTERIAAppSettings.getOpportunityInitFieldList(false, null, user.AccountTypeName);
            });

            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSendAllData").Value.Notification);

            XmlElement ann = (XmlElement)Handheld().SelectSingleNode("/handheld/ContactInfo[@ID='" + Contact1 + "']");
            Assert.Equal("Deal", ann.SelectSingleNode("Opportunity[@ID='" + Opp + "']/Name").InnerText);
            Assert.True(SavedUser().SecurityPurchased);
        }

        [Fact]
        public void SyncNow_SendsOnlyTheChangedContact_AndAppliesTheHandheldChange()
        {
            SendAll();
            int uploads = Directory.GetFiles(Path.Combine(env.ServerDir, name, "uploads")).Length;
            WriteActDatabase(DateTime.Now.AddSeconds(1));
            Thread.Sleep(1500);
            File.WriteAllText(Path.Combine(env.ServerDir, name, "outbox", "1.xml"),
                "<actsync><ContactInfo ID=\"M" + Contact2 + "\" ETime=\"" + GlobalUtils.ConvertToMWareDateFormat(DateTime.Now.AddMinutes(1).ToString())
                + "\"><Title>Buyer</Title></ContactInfo><ContactInfo BBID=\"N17\"><FirstName>Dana</FirstName><LastName>Hand</LastName></ContactInfo></actsync>");

            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSyncNow").Value.Notification);

            string[] sent = Directory.GetFiles(Path.Combine(env.ServerDir, name, "uploads"));
            Assert.Equal(uploads + 1, sent.Length);
            Array.Sort(sent);
            XmlDocument chunk = new XmlDocument();
            chunk.Load(sent[sent.Length - 1]);
            XmlNodeList contacts = chunk.SelectNodes("/actsync/ContactInfo");
            Assert.Equal(2, contacts.Count);
            Assert.Equal("M" + Contact1, ((XmlElement)contacts[0]).GetAttribute("ID"));
            Assert.Equal("N17", ((XmlElement)contacts[1]).GetAttribute("BBID"));
            Assert.StartsWith("U", ((XmlElement)contacts[1]).GetAttribute("ID"));
            Assert.Contains("Buyer", File.ReadAllText(actFile));
            Assert.Contains("Dana", File.ReadAllText(actFile));
            Assert.Single(Handheld().SelectNodes("/handheld/ContactInfo[FirstName='Dana']"));
            Assert.True(File.Exists(Path.Combine(env.ServerDir, name, "outbox", "acknowledged", "1.xml")));
            object[] row = UserRow();
            Assert.Equal(new object[] { 5, 2, 2, 4L }, row);
        }

        [Fact]
        public void SyncNow_OfAUserAddedWithTheWizard_SendsItsContactsFieldsAndActivities()
        {
            // the console with this database (and a sales process, which the wizard lists) and no
            // user yet; the Add User wizard adds Chris
            File.WriteAllText(actFile, File.ReadAllText(actFile).Replace("</ActDatabase>",
                "<Process><F n=\"ID\" t=\"g\">" + MyRecord + "</F><F n=\"Name\">Sales</F></Process></ActDatabase>"));
            ConfigurationMgr config = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, "1.0");
            config.AppSettings.PELTERIAServer = "http://127.0.0.1:" + env.Port + "/PELTERIA2005/";
            HHCDBSettings db = new HHCDBSettings(PELTERIAPluginMode.MUP);
            db.DatabaseFileName = actFile;
            db.AdminUserName = "Chris";
            db.AdminPassword = new Password("pw");
            config.DBSettingsList = new[] { db };
            StringBuilder messages = new StringBuilder();
            using (MainController controller = new MainController(config))
            {
                HHCDBSettings result = WizardTests.Drive<UserWizardForm>(delegate (UserWizardForm form)
                {
                    WizardTests.Call(form, "DoNext");
                    WizardTests.Get<System.Windows.Forms.ListBox>(form, "lbUsers").SelectedIndex = 0;
                    WizardTests.Set(form, "tbDBPassword", "pw");
                    WizardTests.Call(form, "DoNext");
                    WizardTests.Set(form, "tbPELTERIAUserName", name);
                    WizardTests.Set(form, "tbPELTERIAPassword", "secret");
                    WizardTests.Call(form, "DoNext");
                    WizardTests.Call(form, "DoNext");
                    WizardTests.Get<System.Windows.Forms.CheckBox>(form, "cbSyncActivities").Checked = true;
                    while (WizardTests.State(form) != 8) WizardTests.Call(form, "DoNext");
                    WizardTests.Call(form, "DoFinish");
                }, () => Norreren.PELTERIA.WinUI.Wizard.WizardHelper.RunUserWizard(new DTOUserWizardData(), controller), messages);
                Assert.True(result != null, messages.ToString());
                config.DBSettingsList = new[] { result };
                Assert.True(config.SaveConfigurationToXML(env.InstallDir + "settings.pelteria"));
            }

            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSyncNow").Value.Notification);

            XmlElement ann = (XmlElement)Handheld().SelectSingleNode("/handheld/ContactInfo[@ID='" + Contact1 + "']");
            Assert.Equal("Ann", ann.SelectSingleNode("FirstName").InnerText);
            Assert.Equal("Archer", ann.SelectSingleNode("LastName").InnerText);
            Assert.NotNull(ann.SelectSingleNode("Activity"));
        }

        [Fact]
        public void SyncNow_SendsAContactDeletedInACT_AsADelete()
        {
            SendAll();
            WriteActDatabase(DateTime.Now.AddDays(-2), false);

            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSyncNow").Value.Notification);

            Assert.Null(Handheld().SelectSingleNode("/handheld/ContactInfo[@ID='" + Contact2 + "']"));
            Assert.NotNull(Handheld().SelectSingleNode("/handheld/ContactInfo[@ID='" + Contact1 + "']/NotesHistory"));
            Assert.Equal(2L, UserRow()[3]);
        }

        [Fact]
        public void EraseAllData_SendsAnEmptyFlushAndClearsTheUsersSyncLog()
        {
            SendAll();
            ConfigurationMgr config = ConfigurationMgr.loadConfigurationFromXML(false);
            config.DBSettingsList[0].UserList[0].SyncModeUIRequest = SyncModeUIRequest.EraseAllData;
            config.SaveConfigurationToXML(env.InstallDir + "settings.pelteria");

            Assert.Equal(ProcessingType.ProcessingContinues, Run("MUPSyncNow").Value.Notification);

            Assert.Equal(0, Handheld().SelectNodes("/handheld/ContactInfo").Count);
            Assert.Equal(0L, UserRow()[3]);
            Assert.Equal(SyncModeUIRequest.Synchronize, SavedUser().SyncModeUIRequest);
        }

        [Fact]
        public void ReviewData_ReportsCountsWithoutTouchingServerOrSyncLog()
        {
            WriteSettings(null, null);
            KeyValuePair<string, UIMessage> done = Run("MUPReviewData");

            Assert.Equal(ProcessingType.ReviewCompleted, done.Value.Notification);
            SyncSummary summary = env.Console.Seen("ReviewData").SyncSummary;
            Assert.Equal(3, summary.ContactCount);
            Assert.Equal(1, summary.ActivityCount);
            Assert.Equal(1, summary.NoteHistoryCount);
            Assert.False(Directory.Exists(Path.Combine(env.ServerDir, name)));
            Assert.Null(UserRow());
        }

        [Fact]
        public void ReviewData_FromTheConsole_ReadsTheConfigurationTheConsoleSavedForIt_WithNoBackupFile()
        {
            WriteSettings(null, null);
            MainController controller = new MainController();
            controller.InitializeActionManager(null, null);
            File.Delete(env.InstallDir + "review.pelteria");
            File.Delete(env.InstallDir + "settings.pelteria.bkp");
            env.Console.Clear();

            controller.ReviewData(new ArrayList { name }, new ArrayList { name }, null);
            controller.Dispose(); // the engine's answer goes to the console side of the fixture

            Assert.Equal(ProcessingType.ReviewCompleted, env.Console.WaitFor("ReviewInProcess", "ReviewFailed").Value.Notification);
            Assert.Equal(3, env.Console.Seen("ReviewData").SyncSummary.ContactCount);
        }

        [Fact]
        public void Sync_RefusedByTheServersAccountAnswer_EndsInTheErrorNotification()
        {
            SyncEngineFixture.SetAccount(env.ServerDir, name, "Password", "secret", "Expired", "true");
            WriteSettings(null, null);

            KeyValuePair<string, UIMessage> done = Run("MUPSendAllData");

            Assert.Equal("SyncFailed", done.Key);
            Assert.Contains("402", done.Value.FormattedErrorDescription);
            Assert.Empty(Directory.GetFiles(Path.Combine(env.ServerDir, name, "uploads")));
            Assert.Null(UserRow());
        }

        [Fact]
        public void Sync_WithUnreachableServer_EndsInTheErrorNotification()
        {
            WriteSettings("http://127.0.0.1:" + SyncEngineFixture.FreePort() + "/PELTERIA2005/", null);

            Assert.Equal("SyncFailed", Run("MUPSendAllData").Key);
            Assert.False(SyncInitializer.SyncManager.SyncInProcess);
        }

        [Fact]
        public void CancelSendAllData_StopsTheRunningSync()
        {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            WriteSettings("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/PELTERIA2005/", null);
            Send("MUPSendAllData");
            while (!SyncInitializer.SyncManager.SyncInProcess) Thread.Sleep(100);
            Thread.Sleep(2000);

            env.Console.Send("CancelSendAllData", null);
            Assert.Equal("SyncFailed", env.Console.WaitFor("SyncInProcess", "SyncFailed").Key);
            silent.Stop();
            Thread.Sleep(2000);

            Assert.False(SyncInitializer.SyncManager.SyncInProcess);
            Assert.Equal(0, Convert.ToInt32(GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "SyncInProcess")));
            Assert.Null(UserRow());
        }
    }
}
