using System;
using System.Collections;

namespace Norreren.PELTERIA.DBSyncLog
{
    /// <summary>
    /// Base of the sync log stores (FbSyncLogger, MSSqlSyncLogger), created by SyncLoggerFactory.
    /// It records which items each handheld user has synchronised from each CRM database, plus the
    /// per-user sent and received counters.
    /// </summary>
    public abstract class SyncLogger : IDisposable
    {
        public abstract void Connect();
        public abstract void Disconnect();
        public abstract void StartTransaction();
        public abstract void EndTransaction();
        public abstract void InserSecondaryContactsColumnsIfNotExist();

        public abstract void RemovePrimaryKeyForContactsTable();
        public abstract void RemovePrimaryKeyForActivitiesTable();
        public abstract void RemovePrimaryKeyForNHistoriesTable();
        public abstract void RemovePrimaryKeyForOpportunitiesTable();
        public abstract void RemovePrimaryKeyForOpportunityProductsTable();
        public abstract void AddPrimaryKeyForContactsTable();
        public abstract void AddPrimaryKeyForActivitiesTable();
        public abstract void AddPrimaryKeyForNHistoriesTable();
        public abstract void AddPrimaryKeyForOpportunitiesTable();
        public abstract void AddPrimaryKeyForOpportunityProductsTable();

        public abstract void AddNHToHashtable(String nHId, String contactID);
        public abstract void AddOpportunitiesToHashtable(String oppId, String contactID);
        public abstract void AddOpportunityProductsToHashtable(String oppProductId, String oppID, String contactId);
        public abstract void AddSecondaryContactsToHashtable(String scId, String contactID);
        public abstract void AddActivitiesToHashtable(String aId, String contactID, bool isCleared);

        public abstract void InsertDatabase(String dbName);
        public abstract void InsertTriggerAndGeneratorForSecondaryContacts(String dbName);
        public abstract void InsertDatabases(String[] dbNames);
        public abstract void InsertUserGUID(String userGUID, String dbName, string pelteriaUserName);
        public abstract void InsertUserGUIDs(String[] userGUIDs, String dbName, string pelteriaUserName);

        public abstract void InsertContactGUIDForSendAllData(String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool islast);
        public abstract void InsertContactGUIDs(String[] contactGUIDs, String userGUID, String dbName, string pelteriaUserName);
        public abstract void InsertContactGUID(String contactGUID, String userGUID, String dbName, string pelteriaUserName);

        public abstract void InsertActivityGUIDForSendAllData(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool islast);
        public abstract void InsertActivityGUID(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract void UpdateActivityClearGUID(String activityGUID, bool isCleared, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void InsertActivityGUIDs(String[] activityGUIDs, bool[] isCleared, String contactGUID, String userGUID, String dbName, string pelteriaUserName);

        public abstract void InsertNHistoryGUIDForSendAllData(String nHistoryGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast);
        public abstract void InsertNHistoryGUID(String nHistoryGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract void InsertNHistoryGUIDs(String[] nHistoryGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName);

        public abstract void InsertOpportunityGUIDForSendAllData(String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast);
        public abstract void InsertOpportunityGUID(String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract void InsertOpportunityGUIDs(String[] salesOppGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract void InsertOpportunityProductGUID(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract void InsertOpportunityProductGUIDForSendAllData(String oppProductGUID, String salesOppGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast, String contactId);

        public abstract void InsertSecondaryContactsGUIDForSendAllData(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName, bool isLast);
        public abstract void InsertSecondaryContactGUID(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract void InsertSecondaryContactGUIDs(String[] secondaryContactGUIDs, String contactGUID, String userGUID, String dbName, string pelteriaUserName);

        public abstract void InsertException(DateTime exceptionDate, String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void InsertExceptions(ArrayList exceptionDates, String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);

        public abstract void DeleteALLDataForUser(String userGUID, String dbName, bool deleteUserGUID, bool syncSecondaryContacts, string pelteriaUserName);
        public abstract void DeleteAllDataForContact(String contactGUID, String userGUID, String dbName, bool syncSecondaryContacts, string pelteriaUserName);
        public abstract void DeleteDatabase(String dbName);
        public abstract void DeleteAllDatabases();
        public abstract void DeleteUserGUID(String userGUID, String dbName, String pelteriaUserName);
        public abstract void DeleteUserGUIDs(String dbName);
        public abstract void DeleteContactGUID(String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void DeleteActivityGUID(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void DeleteNHistoryGUID(String nHistoryGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void DeleteOpportunityGUID(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void DeleteOpportunityProductGUID(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void DeleteSecondaryContactGUID(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void DeleteExceptions(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract void DeleteOpportunityProducts(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);

        /// <summary>
        /// The Is...Exist lookups return the row's key, or -1 when there is none.
        /// </summary>
        public abstract long IsDBExist(String dbName);
        public abstract long IsUserGUIDExist(String userGUID, String dbName, String pelteriaUserName);
        public abstract long IsContactGUIDExist(String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract long IsActivityGUIDExist(String activityGUID, String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract long IsActivityGUIDExist(String activityGUID, String contactGUID, String userGUID, String dbName, ref bool isCleared, String pelteriaUserName);
        public abstract long IsNHistoryGUIDExist(String nHistoryGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract long IsOpportunityGUIDExist(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract long IsOpportunityProductGUIDExist(String oppProductGUID, String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract long IsSecondaryContactGUIDExist(String secondaryContactGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);

        public abstract String[] GetContactGUIDs(String userGUID, String dbName, string pelteriaUserName);
        public abstract String[] GetActivityGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract String[] GetActivityGUIDs(String contactGUID, String userGUID, String dbName, ref bool[] isCleared, string pelteriaUserName);
        public abstract ArrayList GetExceptions(String activityGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract String[] GetNHistoryGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract String[] GetOpportunityGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract String[] GetOpportunityProductsGUIDs(String salesOppGUID, String contactGUID, String userGUID, String dbName, String pelteriaUserName);
        public abstract String[] GetSecondaryContactGUIDs(String contactGUID, String userGUID, String dbName, string pelteriaUserName);
        public abstract SyncLogInfo GetUserSyncLogInfo(String userGUID, String dbName, string pelteriaUserName);
        public abstract SyncLogInfo[] GetUsersSyncLogInfo(String[] userGUIDs, String dbName, String pelteriaUserName);

        protected abstract String createConnectionString(String databaseName);
        public abstract String ConnectionString { get; }
        public abstract String MasterConnectionString { get; }

        public abstract void SetSyncStatus(UserSyncStatusInfo status, bool syncSecondaryContacts, String pelteriaUserName);
        public abstract String GetSyncStatus(bool syncSecondaryContacts);
        public abstract void ResetSyncStatus(bool syncSecondaryContacts);
        public abstract void ResetDBSyncStatus(String dbName, bool syncSecondaryContacts);
        public abstract String[] GetDBNames();
        public abstract String[] getUserGUIDsNotSynced(String dbName);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }
}
