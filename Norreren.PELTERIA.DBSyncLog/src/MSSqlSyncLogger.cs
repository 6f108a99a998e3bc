using System;
using System.Collections;
using System.Data.SqlClient;
using System.Text;

using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.Logging;

namespace Norreren.PELTERIA.DBSyncLog
{
    /// <summary>
    /// The sync log on Microsoft SQL Server (syncLogType=MSSQL), issuing FbSyncLogger's statements in
    /// SQL Server's dialect with every value as a parameter. The keys are IDENTITY columns, so no
    /// generator or trigger is created, and the send-all-data calls insert each row at once instead of
    /// batching "execute block" text; the children staged in the hashtables are still inserted when
    /// the last contact is.
    /// </summary>
    public class MSSqlSyncLogger : SyncLogger
    {
        private static ILogger log = LogManager.GetLogger("DBSyncLog");

        private SqlConnection connection;

        private Hashtable htNH = new Hashtable();
        private Hashtable htActivities = new Hashtable();
        private Hashtable htOpportunities = new Hashtable();
        private Hashtable htOpportunityProducts = new Hashtable();
        private Hashtable htSecondaryContacts = new Hashtable();

        // The join and filter FbSyncLogger uses to find a user's rows.
        private const String ContactsOfUser = " inner join Users on Contacts.uid = Users.uid inner join Databases on Users.dbid = Databases.dbid where (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName)";
        private const String ContactOfUser = ContactsOfUser + " AND (Contacts.contactGUID = @contactGUID)";

        public override void Connect()
        {
            log.Debug("Connecting...");
            connection = new SqlConnection(this.ConnectionString);
            connection.Open();
            log.Debug("/Connected.");
        }

        public override void Disconnect()
        {
            log.Debug("Disconnecting from SQL Server.");
            connection.Close();
            SqlConnection.ClearAllPools();
        }

        public override void StartTransaction()
        {
            log.Debug("Begin transaction.");
        }

        public override void EndTransaction()
        {
            log.Debug("End transaction.");
        }

        public override void InserSecondaryContactsColumnsIfNotExist()
        {
            Execute("if COL_LENGTH('Users', 'secondarycontactsent') is null alter table Users add secondarycontactsent integer");
            Execute("if COL_LENGTH('Users', 'secondarycontactreceived') is null alter table Users add secondarycontactreceived integer");
        }

        public override void RemovePrimaryKeyForContactsTable() { Execute("alter table Contacts drop constraint PK_CONTACTS"); }
        public override void RemovePrimaryKeyForActivitiesTable() { Execute("alter table Activities drop constraint PK_ACTIVITIES"); }
        public override void RemovePrimaryKeyForNHistoriesTable() { Execute("alter table NHistories drop constraint PK_NHISTORIES"); }
        public override void RemovePrimaryKeyForOpportunitiesTable() { Execute("alter table SalesOpportunities drop constraint PK_SALESOPPORTUNITIES"); }
        public override void RemovePrimaryKeyForOpportunityProductsTable() { Execute("alter table OpportunityProducts drop constraint PK_OPPORTUNITYPRODUCTS"); }
        public override void AddPrimaryKeyForContactsTable() { Execute("alter table Contacts add constraint PK_CONTACTS primary key (cid)"); }
        public override void AddPrimaryKeyForActivitiesTable() { Execute("alter table Activities add constraint PK_ACTIVITIES primary key (aid)"); }
        public override void AddPrimaryKeyForNHistoriesTable() { Execute("alter table NHistories add constraint PK_NHISTORIES primary key (nhid)"); }
        public override void AddPrimaryKeyForOpportunitiesTable() { Execute("alter table SalesOpportunities add constraint PK_SALESOPPORTUNITIES primary key (soid)"); }
        public override void AddPrimaryKeyForOpportunityProductsTable() { Execute("alter table OpportunityProducts add constraint PK_OPPORTUNITYPRODUCTS primary key (opid)"); }

        public override void AddNHToHashtable(String nHId, String contactID)
        {
            if (!htNH.ContainsKey(nHId)) htNH.Add(nHId, contactID);
        }

        public override void AddOpportunitiesToHashtable(String oppId, String contactID)
        {
            if (!htOpportunities.ContainsKey(oppId)) htOpportunities.Add(oppId, contactID);
        }

        public override void AddOpportunityProductsToHashtable(String oppProductId, String oppID, String contactId)
        {
            if (!htOpportunityProducts.ContainsKey(oppProductId)) htOpportunityProducts.Add(oppProductId, new PELTERIATempOppProduct(contactId, oppID));
        }

        public override void AddSecondaryContactsToHashtable(String scId, String contactID)
        {
            if (!htSecondaryContacts.ContainsKey(scId)) htSecondaryContacts.Add(scId, contactID);
        }

        public override void AddActivitiesToHashtable(String aId, String contactID, bool isCleared)
        {
            Hashtable innerHT = new Hashtable();
            innerHT.Add(contactID, isCleared);
            if (!htActivities.ContainsKey(aId)) htActivities.Add(aId, innerHT);
        }

        public override void InsertDatabase(String dbName)
        {
            log.Debug("Inserting database: " + dbName);
            Execute("insert into Databases (dbName) values (@dbName)", "@dbName", dbName);
        }

        /// <summary>
        /// SecondaryContact.scid is an IDENTITY column, so there is nothing to create.
        /// </summary>
        public override void InsertTriggerAndGeneratorForSecondaryContacts(String dbName)
        {
            log.Debug("Inserting database: " + dbName);
        }

        public override void InsertDatabases(String[] dbNames)
        {
            for (int i = 0; i < dbNames.Length; i++) InsertDatabase(dbNames[i]);
        }

        public override void InsertUserGUID(String userGUID, String dbName, string pelteriaUserName)
        {
            log.Debug("Inserting userGUID:" + userGUID + " in database:" + dbName);
            long dbID = IsDBExist(dbName);
            if (dbID == -1)
            {
                throw new InvalidDBNameException();
            }
            Execute("insert into Users (dbid,userGUID,hhcusername) values (@dbid, @userGUID, @pelteriaUserName)",
                "@dbid", dbID, "@userGUID", userGUID, "@pelteriaUserName", pelteriaUserName);
        }

        public override void InsertUserGUIDs(String[] userGUIDs, String dbName, string pelteriaUserName)
        {
            for (int i = 0; i < userGUIDs.Length; i++) InsertUserGUID(userGUIDs[i], dbName, pelteriaUserName);
        }

        /// <summary>
        /// Inserts the contact; with islast, then the staged activities, notes, opportunities,
        /// products and secondary contacts, in that order.
        /// </summary>
        public override void InsertContactGUIDForSendAllData(String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool islast)
        {
            InsertContactGUID(contactGUID, userGUID, dbName, pelteriaUserName);
            if (!islast)
            {
                return;
            }
            foreach (DictionaryEntry activity in htActivities)
                foreach (DictionaryEntry contact in (Hashtable)activity.Value)
                    InsertActivityGUIDForSendAllData((String)activity.Key, (bool)contact.Value, (String)contact.Key, userGUID, dbName, pelteriaUserName, true);
            foreach (DictionaryEntry nh in htNH)
                InsertNHistoryGUIDForSendAllData((String)nh.Key, (String)nh.Value, userGUID, dbName, pelteriaUserName, true);
            foreach (DictionaryEntry opp in htOpportunities)
                InsertOpportunityGUIDForSendAllData((String)opp.Key, (String)opp.Value, userGUID, dbName, pelteriaUserName, true);
            foreach (DictionaryEntry product in htOpportunityProducts)
            {
                PELTERIATempOppProduct tempOpp = (PELTERIATempOppProduct)product.Value;
                InsertOpportunityProductGUIDForSendAllData((String)product.Key, tempOpp.OpportunityId, userGUID, dbName, pelteriaUserName, true, tempOpp.ContactId);
            }
            foreach (DictionaryEntry sc in htSecondaryContacts)
                InsertSecondaryContactsGUIDForSendAllData((String)sc.Key, (String)sc.Value, userGUID, dbName, pelteriaUserName, true);
        }

        public override void InsertContactGUIDs(String[] contactGUIDs, String userGUID, String dbName, string pelteriaUserName)
        {
            for (int i = 0; i < contactGUIDs.Length; i++) InsertContactGUID(contactGUIDs[i], userGUID, dbName, pelteriaUserName);
        }

        public override void InsertContactGUID(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            long userID = IsUserGUIDExist(userGUID, dbName, pelteriaUserName);
            if (userID == -1)
            {
                throw new InvalidUserIDException();
            }
            InsertRow("Contacts", "uid", userID, "contactGUID", contactGUID);
        }

        public override void InsertActivityGUIDForSendAllData(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool islast)
        {
            if (activityGUID == "")
            {
                return;
            }
            long contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                log.Warn("Invalid contactID - InsertActivityGUIDForSendAllData: " + contactGUID);
                return;
            }
            InsertActivity(activityGUID, isCleared, contactID);
        }

        public override void InsertActivityGUID(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            if (activityGUID == "")
            {
                return;
            }
            InsertActivity(activityGUID, isCleared, ContactKeyOrThrow(contactGUID, userGUID, dbName, pelteriaUserName));
        }

        public override void UpdateActivityClearGUID(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (activityGUID == "" || contactID == -1)
            {
                return;
            }
            Execute("update Activities set IsCleared = @isCleared where (Activities.activityGUID = @activityGUID) AND (Activities.cid = @cID)",
                "@isCleared", isCleared ? "1" : "0", "@activityGUID", activityGUID, "@cID", contactID);
        }

        public override void InsertActivityGUIDs(String[] activityGUIDs, bool[] isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            long contactID = ContactKeyOrThrow(contactGUID, userGUID, dbName, pelteriaUserName);
            for (int i = 0; i < activityGUIDs.Length; i++) InsertActivity(activityGUIDs[i], isCleared[i], contactID);
        }

        public override void InsertNHistoryGUIDForSendAllData(String nHistoryGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast)
        {
            InsertUnderContactOrWarn("NHistories", "nhistoryGUID", nHistoryGUID, contactGUID, userGUID, dbName, pelteriaUserName);
        }

        /// <summary>
        /// An unknown contact is skipped without an error, as in FbSyncLogger.
        /// </summary>
        public override void InsertNHistoryGUID(String nHistoryGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            long contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID != -1) InsertRow("NHistories", "cid", contactID, "nhistoryGUID", nHistoryGUID);
        }

        public override void InsertNHistoryGUIDs(String[] nHistoryGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            long contactID = ContactKeyOrThrow(contactGUID, userGUID, dbName, pelteriaUserName);
            for (int i = 0; i < nHistoryGUIDs.Length; i++) InsertRow("NHistories", "cid", contactID, "nhistoryGUID", nHistoryGUIDs[i]);
        }

        public override void InsertOpportunityGUIDForSendAllData(String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast)
        {
            InsertUnderContactOrWarn("SalesOpportunities", "salesOppGUID", salesOppGUID, contactGUID, userGUID, dbName, pelteriaUserName);
        }

        public override void InsertOpportunityGUID(String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            InsertRow("SalesOpportunities", "cid", ContactKeyOrThrow(contactGUID, userGUID, dbName, pelteriaUserName), "salesOppGUID", salesOppGUID);
        }

        public override void InsertOpportunityGUIDs(String[] salesOppGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            long contactID = ContactKeyOrThrow(contactGUID, userGUID, dbName, pelteriaUserName);
            for (int i = 0; i < salesOppGUIDs.Length; i++) InsertRow("SalesOpportunities", "cid", contactID, "salesOppGUID", salesOppGUIDs[i]);
        }

        public override void InsertOpportunityProductGUID(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            long soID = IsOpportunityGUIDExist(salesOppGUID, contactGUID, userGUID, dbName, pelteriaUserName);
            if (soID == -1)
            {
                throw new InvalidContactIDException();
            }
            InsertRow("OpportunityProducts", "soid", soID, "oppProductGUID", oppProductGUID);
        }

        public override void InsertOpportunityProductGUIDForSendAllData(String oppProductGUID, String salesOppGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast, String contactId)
        {
            long soID = IsOpportunityGUIDExist(salesOppGUID, contactId, userGUID, dbName, pelteriaUserName);
            if (soID == -1)
            {
                log.Warn("Invalid OpportunityID - InsertOpportunityProductGUIDForSendAllData: " + salesOppGUID);
                return;
            }
            InsertRow("OpportunityProducts", "soid", soID, "oppProductGUID", oppProductGUID);
        }

        public override void InsertSecondaryContactsGUIDForSendAllData(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast)
        {
            InsertUnderContactOrWarn("SecondaryContact", "secondaryContactGUID", secondaryContactGUID, contactGUID, userGUID, dbName, pelteriaUserName);
        }

        public override void InsertSecondaryContactGUID(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            InsertRow("SecondaryContact", "cid", ContactKeyOrThrow(contactGUID, userGUID, dbName, pelteriaUserName), "secondaryContactGUID", secondaryContactGUID);
        }

        public override void InsertSecondaryContactGUIDs(String[] secondaryContactGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            long contactID = ContactKeyOrThrow(contactGUID, userGUID, dbName, pelteriaUserName);
            for (int i = 0; i < secondaryContactGUIDs.Length; i++) InsertRow("SecondaryContact", "cid", contactID, "secondaryContactGUID", secondaryContactGUIDs[i]);
        }

        public override void InsertException(DateTime exceptionDate, String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            InsertExceptions(new ArrayList(new object[] { exceptionDate }), activityGUID, contactGUID, userGUID, dbName, pelteriaUserName);
        }

        public override void InsertExceptions(ArrayList exceptionDates, String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long activityID = IsActivityGUIDExist(activityGUID, contactGUID, userGUID, dbName, pelteriaUserName);
            if (activityID == -1)
            {
                throw new InvalidActivityIDException();
            }
            for (int i = 0; i < exceptionDates.Count; i++)
            {
                Execute("insert into Exceptions ( aid, exceptionDate ) values (@aid, @exceptionDate)", "@aid", activityID, "@exceptionDate", exceptionDates[i]);
            }
        }

        /// <summary>
        /// The same deletes as FbSyncLogger, children first. The primary keys stay: dropping them
        /// around a bulk delete is a Firebird measure.
        /// </summary>
        public override void DeleteALLDataForUser(String userGUID, String dbName, bool deleteUserGUID, bool syncSecondaryContacts, string pelteriaUserName)
        {
            log.Debug("Deleting all data for User");
            String[] deleteCmds = {
                "DELETE FROM Exceptions WHERE Exceptions.aid in (SELECT AID FROM Activities inner join Contacts on Activities.cid = Contacts.cid" + ContactsOfUser + ")",
                "DELETE FROM Activities WHERE Activities.cid in (SELECT CID FROM Contacts" + ContactsOfUser + ")",
                "DELETE FROM NHistories WHERE CID in (SELECT CID FROM Contacts" + ContactsOfUser + ")",
                "DELETE FROM OpportunityProducts WHERE OpportunityProducts.soid in (SELECT SOID FROM SalesOpportunities inner join Contacts on SalesOpportunities.cid = Contacts.cid" + ContactsOfUser + ")",
                "DELETE FROM SalesOpportunities WHERE CID in (SELECT CID FROM Contacts" + ContactsOfUser + ")",
                "DELETE FROM SecondaryContact WHERE CID in (SELECT CID FROM Contacts" + ContactsOfUser + ")",
                "DELETE FROM Contacts WHERE UID in (SELECT UID FROM Users inner join Databases on Users.dbid = Databases.dbid where (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname = @dbName))" };
            foreach (String deleteCmd in deleteCmds)
            {
                Execute(deleteCmd, "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName);
            }
        }

        public override void DeleteAllDataForContact(String contactGUID, String userGUID, String dbName, bool syncSecondaryContacts, string pelteriaUserName)
        {
            log.Debug("Deleting all data for contact");
            long contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            Execute("delete from Exceptions where Exceptions.aid in (select aid from Activities where Activities.cid = @cID)", "@cID", contactID);
            Execute("delete from Activities where (Activities.cid = @cID)", "@cID", contactID);
            Execute("delete from NHistories where (NHistories.cid = @cID)", "@cID", contactID);
            Execute("delete from OpportunityProducts where OpportunityProducts.soid in (select soid from SalesOpportunities where SalesOpportunities.cid = @cID)", "@cID", contactID);
            Execute("delete from SalesOpportunities where (SalesOpportunities.cid = @cID)", "@cID", contactID);
            if (syncSecondaryContacts)
            {
                Execute("delete from SecondaryContact where (SecondaryContact.cid = @cID)", "@cID", contactID);
            }
            Execute("delete from Contacts where (Contacts.cid = @cID)", "@cID", contactID);
        }

        public override void DeleteDatabase(String dbName)
        {
            if (IsDBExist(dbName) == -1)
            {
                throw new InvalidDBNameException();
            }
            Execute("delete from Databases where dbName = @dbName", "@dbName", dbName);
        }

        public override void DeleteAllDatabases()
        {
            Execute("delete from Databases");
        }

        public override void DeleteUserGUID(String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from Users where (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Users.dbid = @dbID)",
                "@userGUID", userGUID, "@pelteriaUserName", pelteriaUserName, "@dbID", IsDBExist(dbName));
        }

        public override void DeleteUserGUIDs(String dbName)
        {
            Execute("delete from Users where (Users.dbid = @dbID)", "@dbID", IsDBExist(dbName));
        }

        public override void DeleteContactGUID(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from Contacts where (Contacts.contactGUID = @contactGUID) AND (Contacts.uID = @uID)",
                "@contactGUID", contactGUID, "@uID", IsUserGUIDExist(userGUID, dbName, pelteriaUserName));
        }

        public override void DeleteActivityGUID(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from Activities where (Activities.activityGUID = @activityGUID) AND (Activities.cid = @cID)",
                "@activityGUID", activityGUID, "@cID", IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName));
        }

        public override void DeleteNHistoryGUID(String nHistoryGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from NHistories where (NHistories.nhistoryGUID = @nHistoryGUID) AND (NHistories.cID = @cID)",
                "@nHistoryGUID", nHistoryGUID, "@cID", IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName));
        }

        public override void DeleteOpportunityGUID(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from SalesOpportunities where (SalesOpportunities.salesOppGUID = @salesOppGUID) AND (SalesOpportunities.cID = @cID)",
                "@salesOppGUID", salesOppGUID, "@cID", IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName));
        }

        public override void DeleteOpportunityProductGUID(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from OpportunityProducts where (OpportunityProducts.oppProductGUID = @oppProductGUID) AND (OpportunityProducts.soid = @soID)",
                "@oppProductGUID", oppProductGUID, "@soID", OpportunityKey(salesOppGUID, contactGUID, userGUID, dbName, pelteriaUserName));
        }

        public override void DeleteSecondaryContactGUID(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from SecondaryContact where (SecondaryContact.secondaryContactGUID = @secondaryContactGUID) AND (SecondaryContact.cID = @cID)",
                "@secondaryContactGUID", secondaryContactGUID, "@cID", IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName));
        }

        public override void DeleteExceptions(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from Exceptions where (Exceptions.aid = @aID)", "@aID", IsActivityGUIDExist(activityGUID, contactGUID, userGUID, dbName, pelteriaUserName));
        }

        public override void DeleteOpportunityProducts(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            Execute("delete from OpportunityProducts where (OpportunityProducts.soid = @soID)", "@soID", OpportunityKey(salesOppGUID, contactGUID, userGUID, dbName, pelteriaUserName));
        }

        public override long IsDBExist(String dbName)
        {
            return Key("select dbid from Databases where dbName = @dbName", "@dbName", dbName);
        }

        public override long IsUserGUIDExist(String userGUID, String dbName, String pelteriaUserName)
        {
            return Key("select uid from Users inner join Databases on Users.dbid = Databases.dbid where (Users.userGUID = @userGUID) AND (Users.hhcusername = @pelteriaUserName) AND (Databases.dbname= @dbName)",
                "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName);
        }

        public override long IsContactGUIDExist(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return Key("select cid from Contacts" + ContactOfUser,
                "@contactGUID", contactGUID, "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName);
        }

        public override long IsActivityGUIDExist(String activityGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            bool isCleared = false;
            return IsActivityGUIDExist(activityGUID, contactGUID, userGUID, dbName, ref isCleared, pelteriaUserName);
        }

        public override long IsActivityGUIDExist(String activityGUID, String contactGUID, String userGUID, String dbName, ref bool isCleared, String pelteriaUserName)
        {
            long activityid = -1;
            using (SqlCommand command = Command("select aid, isCleared from Activities inner join Contacts on Activities.cid = Contacts.cid" + ContactOfUser + " AND (Activities.activityGUID = @activityGUID)",
                "@activityGUID", activityGUID, "@contactGUID", contactGUID, "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName))
            using (SqlDataReader dr = command.ExecuteReader())
            {
                if (dr.Read())
                {
                    activityid = Convert.ToInt64(dr.GetValue(0));
                    isCleared = dr.GetString(1) == "1";
                }
            }
            return activityid;
        }

        public override long IsNHistoryGUIDExist(String nHistoryGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return Key("select nhid from NHistories inner join Contacts on NHistories.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid where (NHistories.nhistoryGUID = @nHistoryGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.hhcusername = @pelteriaUserName)",
                "@nHistoryGUID", nHistoryGUID, "@contactGUID", contactGUID, "@pelteriaUserName", pelteriaUserName);
        }

        public override long IsOpportunityGUIDExist(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return Key("select soid from SalesOpportunities inner join Contacts on SalesOpportunities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid where (SalesOpportunities.salesOppGUID = @salesOppGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.hhcusername = @pelteriaUserName)",
                "@salesOppGUID", salesOppGUID, "@contactGUID", contactGUID, "@pelteriaUserName", pelteriaUserName);
        }

        public override long IsOpportunityProductGUIDExist(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return Key("select opid from OpportunityProducts inner join SalesOpportunities on OpportunityProducts.soid = SalesOpportunities.soid inner join Contacts on SalesOpportunities.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid where (OpportunityProducts.oppProductGUID = @oppProductGUID) AND (SalesOpportunities.salesOppGUID = @salesOppGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.hhcusername = @pelteriaUserName)",
                "@oppProductGUID", oppProductGUID, "@salesOppGUID", salesOppGUID, "@contactGUID", contactGUID, "@pelteriaUserName", pelteriaUserName);
        }

        public override long IsSecondaryContactGUIDExist(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return Key("select scid from SecondaryContact inner join Contacts on SecondaryContact.cid = Contacts.cid inner join Users on Contacts.uid = Users.uid where (SecondaryContact.secondaryContactGUID = @secondaryContactGUID) AND (Contacts.contactGUID = @contactGUID) AND (Users.hhcusername = @pelteriaUserName)",
                "@secondaryContactGUID", secondaryContactGUID, "@contactGUID", contactGUID, "@pelteriaUserName", pelteriaUserName);
        }

        public override String[] GetContactGUIDs(String userGUID, String dbName, string pelteriaUserName)
        {
            return (String[])Column("select contactGUID from Contacts" + ContactsOfUser,
                "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName).ToArray(typeof(String));
        }

        public override String[] GetActivityGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            bool[] isCleared = null;
            return GetActivityGUIDs(contactGUID, userGUID, dbName, ref isCleared, pelteriaUserName);
        }

        public override String[] GetActivityGUIDs(String contactGUID, String userGUID, String dbName, ref bool[] isCleared, string pelteriaUserName)
        {
            ArrayList result = new ArrayList();
            ArrayList result2 = new ArrayList();
            using (SqlCommand command = Command("select activityGUID, isCleared from Activities inner join Contacts on Activities.cid = Contacts.cid" + ContactOfUser,
                "@contactGUID", contactGUID, "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName))
            using (SqlDataReader dr = command.ExecuteReader())
            {
                while (dr.Read())
                {
                    result.Add(dr.GetString(0));
                    result2.Add(dr.GetString(1) == "1");
                }
            }
            isCleared = (bool[])result2.ToArray(typeof(bool));
            return (String[])result.ToArray(typeof(String));
        }

        public override ArrayList GetExceptions(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return Column("select exceptionDate from Exceptions inner join Activities on Exceptions.aid = Activities.aid inner join Contacts on Activities.cid = Contacts.cid" + ContactOfUser + " AND (Activities.activityGUID = @activityGUID)",
                "@activityGUID", activityGUID, "@contactGUID", contactGUID, "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName);
        }

        public override String[] GetNHistoryGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            return ChildGUIDs("select nhistoryGUID from NHistories inner join Contacts on NHistories.cid = Contacts.cid", contactGUID, userGUID, dbName, pelteriaUserName);
        }

        public override String[] GetOpportunityGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            return ChildGUIDs("select salesOppGUID from SalesOpportunities inner join Contacts on SalesOpportunities.cid = Contacts.cid", contactGUID, userGUID, dbName, pelteriaUserName);
        }

        public override String[] GetOpportunityProductsGUIDs(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return (String[])Column("select oppProductGUID from OpportunityProducts inner join SalesOpportunities on OpportunityProducts.soid = SalesOpportunities.soid inner join Contacts on SalesOpportunities.cid = Contacts.cid" + ContactsOfUser + " AND (SalesOpportunities.salesOppGUID = @salesOppGUID)",
                "@salesOppGUID", salesOppGUID, "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName).ToArray(typeof(String));
        }

        public override String[] GetSecondaryContactGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName)
        {
            return ChildGUIDs("select secondaryContactGUID from SecondaryContact inner join Contacts on SecondaryContact.cid = Contacts.cid", contactGUID, userGUID, dbName, pelteriaUserName);
        }

        public override SyncLogInfo GetUserSyncLogInfo(String userGUID, String dbName, string pelteriaUserName)
        {
            SyncLogInfo res = new SyncLogInfo();
            String[] contactGUIDs = this.GetContactGUIDs(userGUID, dbName, pelteriaUserName);
            res.contactIDHolder = new ContactIDHolder[contactGUIDs.Length];
            for (int i = 0; i < contactGUIDs.Length; i++)
            {
                res.contactIDHolder[i] = new ContactIDHolder();
                res.contactIDHolder[i].contactGUID = contactGUIDs[i];
                res.contactIDHolder[i].activityGUIDs = this.GetActivityGUIDs(contactGUIDs[i], userGUID, dbName, pelteriaUserName);
                res.contactIDHolder[i].nhistoryGUIDs = this.GetNHistoryGUIDs(contactGUIDs[i], userGUID, dbName, pelteriaUserName);
            }
            return res;
        }

        public override SyncLogInfo[] GetUsersSyncLogInfo(String[] userGUIDs, String dbName, String pelteriaUserName)
        {
            SyncLogInfo[] res = new SyncLogInfo[userGUIDs.Length];
            for (int i = 0; i < userGUIDs.Length; i++) res[i] = this.GetUserSyncLogInfo(userGUIDs[i], dbName, pelteriaUserName);
            return res;
        }

        protected override String createConnectionString(String databaseName)
        {
            return "Data Source=(local);Integrated Security=SSPI;Initial Catalog=" + databaseName;
        }

        public override String ConnectionString
        {
            get { return createConnectionString(Constants.PELTERIA_MSSQL_DATABASE); }
        }

        public override String MasterConnectionString
        {
            get { return createConnectionString("master"); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && connection != null)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Adds this run's counters to the stored ones (the secondary-contact counters are stored as
        /// passed) and counts one more sync, keyed by user GUID and database as in FbSyncLogger.
        /// </summary>
        public override void SetSyncStatus(UserSyncStatusInfo status, bool syncSecondaryContacts, String pelteriaUserName)
        {
            if (IsDBExist(status.DatabaseName) == -1)
            {
                throw new InvalidDBNameException();
            }
            if (IsUserGUIDExist(status.UserGUID, status.DatabaseName, pelteriaUserName) == -1)
            {
                throw new InvalidUserIDException();
            }
            String updateCmd = "update Users set ContactReceived = ContactReceived + @nContactReceived, ContactSent = ContactSent + @nContactSent, " +
                "ActivityReceived = ActivityReceived + @nActivityReceived, ActivitySent = ActivitySent + @nActivitySent, NHReceived = NHReceived + @nNHReceived, NHSent = NHSent + @nNHSent, " +
                "OpportunityReceived = OpportunityReceived + @nOpportunityReceived, OpportunitySent = OpportunitySent + @nOpportunitySent, " +
                (syncSecondaryContacts ? "SecondaryContactReceived = @nSecondaryContactsReceived, SecondaryContactSent = @nSecondaryContactsSent, " : "") +
                "NSync = NSync + 1 where (userGUID = @userGUID) AND (dbid = @dbid)";
            Execute(updateCmd, "@nContactReceived", status.ContactReceived, "@nContactSent", status.ContactSent,
                "@nActivityReceived", status.ActivityReceived, "@nActivitySent", status.ActivitySent, "@nNHReceived", status.NHReceived, "@nNHSent", status.NHSent,
                "@nOpportunityReceived", status.OpportunityReceived, "@nOpportunitySent", status.OpportunitySent,
                "@nSecondaryContactsReceived", status.SecondaryContactsReceived, "@nSecondaryContactsSent", status.SecondaryContactsSent,
                "@userGUID", status.UserGUID, "@dbid", IsDBExist(status.DatabaseName));
        }

        /// <summary>
        /// The same text as FbSyncLogger.GetSyncStatus: the total number of syncs, then per database
        /// its syncs, users and summed counters.
        /// </summary>
        public override String GetSyncStatus(bool syncSecondaryContacts)
        {
            String[] dbNames = GetDBNames();
            if (dbNames.Length == 0)
            {
                return ResourceMgr.getResourceString("status.alerts.NoDatabaseExist");
            }
            StringBuilder statusString = new StringBuilder();
            long totalNoSyncs = 0;
            foreach (String dbName in dbNames)
            {
                ArrayList values = new ArrayList();
                values.Add(dbName);
                using (SqlCommand command = Command("select isnull(sum(NSync),0), sum(case when NSync>0 then 1 else 0 end), isnull(sum(ContactReceived),0), isnull(sum(ContactSent),0), " +
                    "isnull(sum(ActivityReceived),0), isnull(sum(ActivitySent),0), isnull(sum(NHReceived),0), isnull(sum(NHSent),0), isnull(sum(OpportunityReceived),0), isnull(sum(OpportunitySent),0), " +
                    "isnull(sum(SecondaryContactReceived),0), isnull(sum(SecondaryContactSent),0), sum(case when NSync=0 then 1 else 0 end) from Users where dbid = @dbid",
                    "@dbid", IsDBExist(dbName)))
                using (SqlDataReader dr = command.ExecuteReader())
                {
                    dr.Read();
                    for (int i = 0; i < dr.FieldCount; i++) values.Add(dr.IsDBNull(i) ? 0 : dr.GetValue(i));
                }
                totalNoSyncs += Convert.ToInt64(values[1]);
                String[] keys = { "databaseName", "nSyncs", "nUserSyncing", "contactReceived", "contactSent", "activityReceived", "activitySent",
                                  "nhReceived", "nhSent", "oppReceived", "oppSent", "secondaryContactReceived", "secondaryContactSent", "nUserNotSynced" };
                statusString.Append(ResourceMgr.getResourceString("status.alerts.databaseLevelSyncs"));
                for (int i = 0; i < keys.Length; i++)
                {
                    if (syncSecondaryContacts || !keys[i].StartsWith("secondaryContact"))
                    {
                        statusString.AppendFormat(Environment.NewLine + ResourceMgr.getResourceString("status.alerts." + keys[i]), values[i]);
                    }
                }
                statusString.Append(Environment.NewLine);
            }
            return String.Format("\r\n" + ResourceMgr.getResourceString("status.alerts.totalNoSyncs"), totalNoSyncs) + "\r\n" + statusString;
        }

        public override void ResetSyncStatus(bool syncSecondaryContacts)
        {
            foreach (String dbName in GetDBNames()) ResetDBSyncStatus(dbName, syncSecondaryContacts);
        }

        public override void ResetDBSyncStatus(String dbName, bool syncSecondaryContacts)
        {
            long dbID = IsDBExist(dbName);
            if (dbID == -1)
            {
                throw new InvalidUserIDException();
            }
            Execute("update Users set ContactReceived = 0, ContactSent = 0, ActivityReceived = 0, ActivitySent = 0, NHReceived = 0, NHSent = 0, OpportunityReceived = 0, OpportunitySent = 0, " +
                (syncSecondaryContacts ? "SecondaryContactReceived = 0, SecondaryContactSent = 0, " : "") + "NSync = 0 where dbid = @dbid", "@dbid", dbID);
        }

        public override String[] GetDBNames()
        {
            return (String[])Column("select dbname from Databases").ToArray(typeof(String));
        }

        public override String[] getUserGUIDsNotSynced(String dbName)
        {
            return (String[])Column("select userGUID from Users where dbid = @dbid and NSync=0", "@dbid", IsDBExist(dbName)).ToArray(typeof(String));
        }

        private void InsertActivity(String activityGUID, bool isCleared, long contactID)
        {
            Execute("insert into Activities (cid,activityGUID, isCleared) values (@cid, @activityGUID, @isCleared)",
                "@cid", contactID, "@activityGUID", activityGUID, "@isCleared", isCleared ? "1" : "0");
        }

        /// <summary>
        /// Inserts a row of a table keyed by its parent; the table and column names are constants of
        /// this class, the values are parameters.
        /// </summary>
        private void InsertRow(String table, String parentColumn, long parentKey, String guidColumn, String guid)
        {
            Execute("insert into " + table + " (" + parentColumn + "," + guidColumn + ") values (@parentKey, @guid)", "@parentKey", parentKey, "@guid", guid);
        }

        private void InsertUnderContactOrWarn(String table, String guidColumn, String guid, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                log.Warn("Invalid ContactID - insert into " + table + ": " + contactGUID);
                return;
            }
            InsertRow(table, "cid", contactID, guidColumn, guid);
        }

        private long ContactKeyOrThrow(String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            long contactID = IsContactGUIDExist(contactGUID, userGUID, dbName, pelteriaUserName);
            if (contactID == -1)
            {
                throw new InvalidContactIDException();
            }
            return contactID;
        }

        private long OpportunityKey(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return Key("select soid from SalesOpportunities inner join Contacts on SalesOpportunities.cid = Contacts.cid" + ContactOfUser + " AND (SalesOpportunities.salesOppGUID = @salesOppGUID)",
                "@salesOppGUID", salesOppGUID, "@contactGUID", contactGUID, "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName);
        }

        private String[] ChildGUIDs(String selectFrom, String contactGUID, String userGUID, String dbName, String pelteriaUserName)
        {
            return (String[])Column(selectFrom + ContactOfUser,
                "@contactGUID", contactGUID, "@userGUID", userGUID, "@dbName", dbName, "@pelteriaUserName", pelteriaUserName).ToArray(typeof(String));
        }

        /// <summary>
        /// A command on the connection with the given name/value pairs as parameters.
        /// </summary>
        private SqlCommand Command(String commandText, params object[] parameters)
        {
            SqlCommand command = new SqlCommand(commandText, connection);
            for (int i = 0; i < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((String)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return command;
        }

        private int Execute(String commandText, params object[] parameters)
        {
            using (SqlCommand command = Command(commandText, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first row as a key, or -1 when there is no row.
        /// </summary>
        private long Key(String commandText, params object[] parameters)
        {
            using (SqlCommand command = Command(commandText, parameters))
            {
                object result = command.ExecuteScalar();
                return (result == null || result == DBNull.Value) ? -1 : Convert.ToInt64(result);
            }
        }

        private ArrayList Column(String commandText, params object[] parameters)
        {
            ArrayList result = new ArrayList();
            using (SqlCommand command = Command(commandText, parameters))
            using (SqlDataReader dr = command.ExecuteReader())
            {
                while (dr.Read())
                {
                    result.Add(dr.GetValue(0));
                }
            }
            return result;
        }
    }
}
