using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>
    /// The ACT! gateway, built by DBGatewayFactory from the shipped DBManager.dll.config, on an ACT!
    /// stand-in database file written by each test.
    /// </summary>
    public class DBManagerTests : IDisposable
    {
        private const string Chris = "11111111-0000-0000-0000-000000000001", Betty = "11111111-0000-0000-0000-000000000002",
            Alice = "22222222-0000-0000-0000-000000000001", Carl = "22222222-0000-0000-0000-000000000002",
            Customers = "33333333-0000-0000-0000-000000000001";
        private readonly string path = Path.Combine(Path.GetTempPath(), "DBManagerTests-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly string logFile = "DBManagerTests-" + Guid.NewGuid().ToString("N") + ".fdb";
        private readonly StringBuilder db = new StringBuilder();
        private const string Telephony = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony";

        public DBManagerTests()
        {
            Rec("User", "ID", Chris, "g", "UserLogOn", "Chris", "", "Password", "secret", "", "Role", "Administrator", "");
            Rec("User", "ID", Betty, "g", "UserLogOn", "Betty", "", "Password", "b", "", "Role", "Browse", "");
            string created = "TBL_CONTACT.CREATEDATE", date = "2025-01-01T10:00:00";
            Rec("Contact", "ID", Chris, "g", "TBL_CONTACT.FULLNAME", "Chris Huffman", "", created, date, "d");
            Rec("Contact", "ID", Alice, "g", "TBL_CONTACT.FIRSTNAME", "Alice", "", "TBL_CONTACT.LASTNAME", "Adams", "",
                "TBL_CONTACT.FULLNAME", "Alice Adams", "", "TBL_CONTACT.BUSINESS_PHONE", "(555) 555-0100", "p", created, date, "d");
            Rec("Contact", "ID", Carl, "g", "TBL_CONTACT.FULLNAME", "Carl Cole", "", "TBL_CONTACT.FIRSTNAME", "Carl", "", created, date, "d");
            Rec("Group", "ID", Customers, "g", "TBL_GROUP.NAME", "Customers", "", "Members", Alice, "gl");
            Rec("ActivityType", "ID", "1", "i", "Name", "Call", "");
            Rec("ActivityType", "ID", "2", "i", "Name", "Meeting", "");
            Rec("HistoryType", "ID", "101", "i", "Name", "Call Completed", "", "ActivityTypeID", "1", "i");
            Rec("HistoryType", "ID", "201", "i", "Name", "Meeting Held", "", "ActivityTypeID", "2", "i");
            Rec("Activity", "TypeId", "1", "i", "Regarding", "Call Alice", "", "StartTime", "2030-03-01T09:00:00", "d",
                "EndTime", "2030-03-01T09:30:00", "d", "OrganizeUserId", Chris, "g", "CreateUserId", Chris, "g", "Contacts", Alice, "gl");
            Rec("Activity", "TypeId", "2", "i", "Regarding", "Meet Alice", "", "StartTime", "2030-03-02T09:00:00", "d",
                "EndTime", "2030-03-02T10:00:00", "d", "OrganizeUserId", Chris, "g", "Contacts", Alice, "gl");
            Rec("History", "HistoryTypeId", "101", "i", "Regarding", "Called Alice", "", "StartTime", "2025-02-01T09:00:00", "d", "Contacts", Alice, "gl");
            Rec("History", "HistoryTypeId", "201", "i", "Regarding", "Met Alice", "", "StartTime", "2025-02-02T09:00:00", "d", "Contacts", Alice, "gl");
            Rec("Note", "NoteText", "Likes widgets", "", "DisplayDate", "2025-02-03T09:00:00", "d", "Contacts", Alice, "gl");
            Rec("Process", "ID", Customers.Replace('3', '4'), "g", "Name", "Sales", "");
            Rec("Stage", "ID", Customers.Replace('3', '5'), "g", "ProcessId", Customers.Replace('3', '4'), "g", "Name", "Prospect", "");
            Rec("Opportunity", "TBL_OPPORTUNITY.NAME", "Widgets deal", "", "Contacts", Alice, "gl", "StageId", Customers.Replace('3', '5'), "g",
                "TBL_OPPORTUNITY.MANAGEUSERID", Chris, "g", "TBL_OPPORTUNITY.STATUSNUM", "0", "i",
                "TBL_OPPORTUNITY.CREATEDATE", "2025-01-05T10:00:00", "d", "TBL_OPPORTUNITY.EDITDATE", "2025-01-05T10:00:00", "d");
            File.WriteAllText(path, "<ActDatabase Name=\"TestDB\" Culture=\"en-US\">" + db + "</ActDatabase>");
        }

        public void Dispose()
        {
            File.Delete(path);
            File.Delete(GlobalUtils.getInstallDir() + logFile);
            Registry.LocalMachine.DeleteSubKeyTree(Telephony, false);
        }

        private void Rec(string kind, params string[] f)
        {
            db.Append("<" + kind + ">");
            for (int i = 0; i < f.Length; i += 3)
            {
                db.Append("<F n=\"" + f[i] + "\"" + (f[i + 2] == "" ? "" : " t=\"" + f[i + 2] + "\"") + ">" + f[i + 1] + "</F>");
            }
            db.Append("</" + kind + ">");
        }

        private DBGateway LogOn()
        {
            DBGateway review = null;
            DBGateway gateway = DBGatewayFactory.CreateDBGateway(ref review);
            Assert.True(gateway.LogOn(new DBCredentials(path, "Chris", "secret", "")));
            return gateway;
        }

        private static SortedList Mapped()
        {
            SortedList mapped = new SortedList();
            mapped.Add("FirstName", new Hashtable { { "FIRSTNAME", PELTERIADataType.String } });
            mapped.Add("LastName", new Hashtable { { "LASTNAME", PELTERIADataType.String } });
            mapped.Add("BusinessPhone", new Hashtable { { "BUSINESS_PHONE", PELTERIADataType.Phone } });
            return mapped;
        }

        private class TestFbSyncLogger : FbSyncLogger
        {
            private readonly string fileName;
            public TestFbSyncLogger(string fileName) { this.fileName = fileName; }
            public override string ConnectionString { get { return createConnectionString(fileName); } }
        }

        [Fact]
        public void LogOn_TakesValidUser_RefusesWrongPasswordAndBrowseUser()
        {
            DBGateway gateway = DatabaseManager.GetInstance().DBGateway;
            Assert.True(gateway.LogOn(new DBCredentials(path, "Chris", "secret", "")));
            Assert.Equal("TestDB", gateway.CurrentDatabaseName);
            Assert.Equal("Chris", gateway.CurrentUserName);

            Assert.Throws<PELTERIAInvalidLogonException>(() => gateway.LogOn(new DBCredentials(path, "Chris", "wrong", "")));
            Assert.Throws<PELTERIAInvalidLogonException>(() => gateway.LogOn(new DBCredentials(path, "Betty", "b", "")));
            Assert.False(gateway.IsConnectionLive);
        }

        /// <summary>A first sync of handheld user hh1 of Chris, as the engine runs it, with the sync log.</summary>
        private PELTERIAContact[] GetContacts(Action<DTOFilter> scope)
        {
            DBGateway gateway = LogOn();
            ConfigDataValues.LoadConfigDataValues();
            FbSyncLogger syncLogger = new TestFbSyncLogger(logFile);
            syncLogger.Connect();
            DTOFilter filter = new DTOFilter();
            filter.MappedFieldsList = Mapped();
            filter.OpportunityMappedFieldsList = new SortedList { { "Name", new Hashtable { { "NAME", PELTERIADataType.String } } } };
            filter.ActivityTypes = new[] { new PELTERIAActivityType { ActivityTypeName = "Call", ActivityTypeId = 1 } };
            filter.NHistoryTypes = new[] { new PELTERIANoteHistoryType { NHistoryTypeName = "Note" },
                new PELTERIANoteHistoryType { NHistoryTypeName = "Call Completed", NHistoryTypeId = 101 } };
            filter.HistoryNumber = filter.NotesNumber = 10;
            filter.SendAllData = filter.SyncOpportunities = true;
            filter.MaxContactsToSyncNo = 100;
            filter.ActivityEndTime = DateTime.MaxValue;
            filter.UserInfoList.Add(Chris, "Chris Huffman");
            filter.OpportunityUserInfoList.Add(Chris, "Chris Huffman");
            filter.CurrentSyncTime = DateTime.Now;
            scope(filter);
            PELTERIAUser user = new PELTERIAUser { PELTERIAUserName = "hh1" };
            try
            {
                return gateway.GetContacts(filter, true, syncLogger, false, false, user, gateway.CurrentDatabaseName);
            }
            finally
            {
                syncLogger.Disconnect();
            }
        }

        [Fact]
        public void GetContacts_ForOneUser_ReturnsGroupContactsWithTheirItems()
        {
            PELTERIAContact[] contacts = GetContacts(f => f.Groups = new[] { new PELTERIAGroup { ID = Customers } });

            Assert.DoesNotContain(contacts, c => c.ID == Carl);
            PELTERIAContact alice = contacts.Single(c => c.ID == Alice);
            Assert.Equal("Adams", alice.Properties["LastName"]);
            Assert.Equal("[0]5555550100", alice.Properties["BusinessPhone"]);
            Assert.Equal(new[] { "Call Alice" }, alice.ActivityList.Select(a => a.getString("Regarding")));
            Assert.Equal(2, alice.NHistoryList.Length);
            Assert.Equal("Widgets deal", alice.OpportunityList.Single().Properties["Name"]);
        }

        [Fact]
        public void GetContacts_OfAllPublicContacts_SkipsPrivateOnes()
        {
            File.WriteAllText(path, File.ReadAllText(path).Replace("<F n=\"TBL_CONTACT.FIRSTNAME\">Carl</F>",
                "<F n=\"TBL_CONTACT.ISPRIVATE\" t=\"b\">True</F>"));
            PELTERIAContact[] contacts = GetContacts(f => { f.IncludeAllContacts = true; f.Visibility = Visibility.Public; });
            Assert.Contains(contacts, c => c.ID == Alice);
            Assert.DoesNotContain(contacts, c => c.ID == Carl);
        }

        [Fact]
        public void HandheldChanges_CreateAndUpdateContactAndActivity_InTheSavedFile()
        {
            DBGateway gateway = LogOn();
            gateway.AddIsCreatedByPELTERIAFieldToContactTable();
            PELTERIAContact contact = new PELTERIAContact(new Hashtable { { "FirstName", "Dora" }, { "LastName", "Diaz" },
                { "BusinessPhone", "[1](555)555-0199" }, { "BBID", 7 } });
            gateway.InsertContact(ref contact, null, Mapped());
            Assert.Equal("U", contact.UpdateType);
            PELTERIAActivity activity = new PELTERIAActivity(new Hashtable { { "Type", "Meeting" }, { "Regarding", "Demo" },
                { "StartTime", "2030-04-01 10:00" }, { "DurationMins", 60 }, { "BBID", 8 } });
            gateway.InsertActivity(ref activity, contact, AccountTypeName.ACT2008);

            contact.Properties["LastName"] = "Diaz-Ortiz";
            contact.ETime = DateTime.Now.AddMinutes(1);
            gateway.UpdateContact(ref contact, Mapped());
            activity.Properties["Regarding"] = "Demo moved";
            activity.ETime = DateTime.Now.AddMinutes(1);
            gateway.UpdateActivity(ref activity, contact, AccountTypeName.ACT2008);

            XElement saved = XElement.Load(path).Elements("Contact").Single(e => e.Elements().Any(f => f.Value == contact.ID));
            Assert.Equal("Diaz-Ortiz", saved.Elements().Single(f => (string)f.Attribute("n") == "TBL_CONTACT.LASTNAME").Value);
            Assert.Equal("True", saved.Elements().Single(f => ((string)f.Attribute("n")).StartsWith("TBL_CONTACT.CUST_IsCreatedByPELTERIA")).Value);
            PELTERIAContact read = LogOn().GetPELTERIAContact(contact.ID, Mapped());
            Assert.Equal("Dora", read.Properties["FirstName"]);
            Assert.Equal("[1]5555550199", read.Properties["BusinessPhone"]);
            XElement act = XElement.Load(path).Elements("Activity").Single(e => e.Elements().Any(f => f.Value == activity.ID));
            Assert.Contains(act.Elements(), f => f.Value == "Demo moved");
            Assert.Contains(act.Elements(), f => (string)f.Attribute("n") == "TypeId" && f.Value == "2");

            // A handheld number without a [country code] takes the country of the dialing location.
            using (RegistryKey location = Registry.LocalMachine.CreateSubKey(Telephony + @"\Locations\Location1"))
                location.SetValue("Country", 44);
            using (RegistryKey country = Registry.LocalMachine.CreateSubKey(Telephony + @"\Country List\44"))
                country.SetValue("CountryCode", 44);
            contact.Properties["BusinessPhone"] = "020 7946 0018";
            contact.ETime = DateTime.Now.AddMinutes(2);
            gateway.UpdateContact(ref contact, Mapped());
            saved = XElement.Load(path).Elements("Contact").Single(e => e.Elements().Any(f => f.Value == contact.ID));
            Assert.Equal("44", (string)saved.Elements().Single(f => (string)f.Attribute("n") == "TBL_CONTACT.BUSINESS_PHONE").Attribute("cc"));

            // The handheld's Public is the inverse of ACT!'s ISPRIVATE, on insert and on update.
            PELTERIASecondaryContact second = new PELTERIASecondaryContact(new Hashtable { { "FirstName", "Eli" }, { "LastName", "Diaz" },
                { "Public", "True" }, { "BBID", 9 } });
            gateway.InsertSecondaryContact(second, contact);
            Func<string> isPrivate = () => XElement.Load(path).Elements("Contact").Single(e => e.Elements().Any(f => f.Value == second.ID))
                .Elements().Single(f => (string)f.Attribute("n") == "TBL_CONTACT.ISPRIVATE").Value;
            Assert.Equal("False", isPrivate());
            second.Properties["Public"] = "False";
            second.ETime = DateTime.Now.AddMinutes(1);
            gateway.UpdateSecondaryContact(second, contact);
            Assert.Equal("True", isPrivate());
        }

        [Fact]
        public void GetDeletedContacts_ReportsOnlyTheMissingOnes()
        {
            DBGateway gateway = LogOn();
            string gone = Guid.NewGuid().ToString();
            PELTERIAContact[] deleted = gateway.GetDeletedContacts(new[] { Alice, gone });
            Assert.Equal(gone, deleted.Single().ID);
            Assert.Equal("D", deleted.Single().UpdateType);
            Assert.Null(gateway.GetDeletedContacts(new[] { Alice }));
        }
    }
}
