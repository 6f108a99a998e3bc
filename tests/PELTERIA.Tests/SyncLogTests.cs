using System;
using System.Collections;
using System.IO;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Xunit;

namespace PELTERIA.Tests
{
    /// <summary>
    /// FbSyncLogger against the embedded Firebird engine, each test on a fresh database that
    /// Connect creates in the install directory from the shipped PELTERIASyncLog.sql.
    /// </summary>
    public class SyncLogTests : IDisposable
    {
        private class TestFbSyncLogger : FbSyncLogger
        {
            private readonly String fileName;
            public TestFbSyncLogger(String fileName) { this.fileName = fileName; }
            public override String ConnectionString { get { return createConnectionString(fileName); } }
        }

        private const String Db = "ACT-db";
        private readonly String file;
        private readonly FbSyncLogger log;

        public SyncLogTests()
        {
            ConfigDataValues.LoadConfigDataValues();
            file = "SyncLogTests-" + Guid.NewGuid().ToString("N") + ".fdb";
            File.Delete(GlobalUtils.getInstallDir() + file);
            log = new TestFbSyncLogger(file);
            log.Connect();
            log.InsertDatabase(Db);
        }

        public void Dispose()
        {
            log.Disconnect();
            File.Delete(GlobalUtils.getInstallDir() + file);
        }

        /// <summary>One user's contact with an activity (and exceptions), a note, an opportunity with a
        /// product and a secondary contact, inserted one by one as SyncNow does.</summary>
        private void InsertSingly(String user, String hh)
        {
            log.InsertUserGUID(user, Db, hh);
            log.InsertContactGUID("c1", user, Db, hh);
            log.InsertActivityGUID("a1", true, "c1", user, Db, hh);
            log.InsertExceptions(new ArrayList { new DateTime(2026, 1, 5, 9, 0, 0), new DateTime(2026, 1, 12, 9, 0, 0) }, "a1", "c1", user, Db, hh);
            log.InsertNHistoryGUID("n1", "c1", user, Db, hh);
            log.InsertOpportunityGUID("o1", "c1", user, Db, hh);
            log.InsertOpportunityProductGUID("p1", "o1", "c1", user, Db, hh);
            log.InsertSecondaryContactGUID("s1", "c1", user, Db, hh);
        }

        private void AssertFound(bool expected, String user, String hh)
        {
            bool isCleared = false;
            Assert.Equal(expected, log.IsContactGUIDExist("c1", user, Db, hh) != -1);
            Assert.Equal(expected, log.IsActivityGUIDExist("a1", "c1", user, Db, ref isCleared, hh) != -1);
            Assert.Equal(expected, isCleared);
            Assert.Equal(expected ? 2 : 0, log.GetExceptions("a1", "c1", user, Db, hh).Count);
            Assert.Equal(expected, log.IsNHistoryGUIDExist("n1", "c1", user, Db, hh) != -1);
            Assert.Equal(expected, log.IsOpportunityGUIDExist("o1", "c1", user, Db, hh) != -1);
            Assert.Equal(expected, log.IsOpportunityProductGUIDExist("p1", "o1", "c1", user, Db, hh) != -1);
            Assert.Equal(expected, log.IsSecondaryContactGUIDExist("s1", "c1", user, Db, hh) != -1);
        }

        [Fact]
        public void ItemsInsertedOneByOne_AreFound_AndDeleted()
        {
            InsertSingly("u1", "hh1");
            AssertFound(true, "u1", "hh1");
            Assert.Equal(new[] { "c1" }, log.GetContactGUIDs("u1", Db, "hh1"));

            log.DeleteOpportunityProductGUID("p1", "o1", "c1", "u1", Db, "hh1");
            log.DeleteOpportunityGUID("o1", "c1", "u1", Db, "hh1");
            log.DeleteExceptions("a1", "c1", "u1", Db, "hh1");
            log.DeleteActivityGUID("a1", "c1", "u1", Db, "hh1");
            log.DeleteNHistoryGUID("n1", "c1", "u1", Db, "hh1");
            log.DeleteSecondaryContactGUID("s1", "c1", "u1", Db, "hh1");
            log.DeleteContactGUID("c1", "u1", Db, "hh1");
            AssertFound(false, "u1", "hh1");
            Assert.Empty(log.GetContactGUIDs("u1", Db, "hh1"));
        }

        [Fact]
        public void SendAllData_StagedChildren_AreWrittenWithTheLastContact()
        {
            log.InsertUserGUID("u1", Db, "hh1");
            log.AddActivitiesToHashtable("a1", "c1", true);
            log.AddNHToHashtable("n1", "c1");
            log.AddOpportunitiesToHashtable("o1", "c1");
            log.AddOpportunityProductsToHashtable("p1", "o1", "c1");
            log.AddSecondaryContactsToHashtable("s1", "c1");
            log.InsertContactGUIDForSendAllData("c1", "u1", Db, "hh1", false);
            Assert.Equal(-1, log.IsContactGUIDExist("c1", "u1", Db, "hh1"));
            log.InsertContactGUIDForSendAllData("c'2", "u1", Db, "hh1", true);

            Assert.NotEqual(-1, log.IsContactGUIDExist("c'2", "u1", Db, "hh1"));
            log.InsertExceptions(new ArrayList { new DateTime(2026, 1, 5, 9, 0, 0), new DateTime(2026, 1, 12, 9, 0, 0) }, "a1", "c1", "u1", Db, "hh1");
            AssertFound(true, "u1", "hh1");
        }

        [Fact]
        public void DeleteALLDataForUser_RemovesOnlyThatUsersRows()
        {
            InsertSingly("u1", "hh1");
            InsertSingly("u2", "hh2");

            log.DeleteALLDataForUser("u1", Db, true, true, "hh1");

            AssertFound(false, "u1", "hh1");
            AssertFound(true, "u2", "hh2");
            Assert.NotEqual(-1, log.IsUserGUIDExist("u1", Db, "hh1"));
        }

        [Fact]
        public void SyncStatus_CountsSyncs_AndResetClearsThem()
        {
            log.InsertUserGUID("u1", Db, "hh1");
            log.InsertUserGUID("u2", Db, "hh2");
            UserSyncStatusInfo status = new UserSyncStatusInfo();
            status.DatabaseName = Db;
            status.UserGUID = "u1";
            status.ContactSent = 40;
            log.SetSyncStatus(status, true, "hh1");
            status.ContactSent = 5;
            log.SetSyncStatus(status, true, "hh1");

            Assert.Equal(new[] { "u2" }, log.getUserGUIDsNotSynced(Db));
            String text = log.GetSyncStatus(true);
            Assert.Contains(String.Format(ResourceMgr.getResourceString("status.alerts.contactSent"), 45), text);
            Assert.Contains(String.Format(ResourceMgr.getResourceString("status.alerts.nSyncs"), 2), text);

            log.ResetSyncStatus(true);
            Assert.Equal(2, log.getUserGUIDsNotSynced(Db).Length);
            Assert.Contains(String.Format(ResourceMgr.getResourceString("status.alerts.contactSent"), 0), log.GetSyncStatus(true));
        }
    }
}
