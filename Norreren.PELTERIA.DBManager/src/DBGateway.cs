using System;
using System.Collections;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DBManager
{
    /// <summary>
    /// Base of the database gateways (ACT SDK, GoldMine): the members the sync engine and the
    /// console call, plus the state the gateways share. DBGatewayFactory builds the concrete one.
    /// </summary>
    public abstract class DBGateway : IDisposable
    {
        private RegistryCache m_registry = new RegistryCache();

        /// <summary>
        /// Per-sync cache of the converted handheld objects.
        /// </summary>
        protected RegistryCache Registry
        {
            get { return m_registry; }
        }

        public void ClearRegistry()
        {
            m_registry.ClearTables();
        }

        public ArrayList ActivitiesScheduledForUsers;

        public ArrayList ActivitiesScheduledByUsers;

        public string CurrentUserID;

        public string CurrentHost;

        /// <summary>
        /// Name of the database logged on to; the sync log and the errors are keyed by it.
        /// </summary>
        public string CurrentDatabaseName;

        /// <summary>
        /// Logon name of the database user logged on.
        /// </summary>
        public string CurrentUserName;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public abstract void ReleaseFramework();
        public abstract void SetApplicationObject(object oApplication);
        public abstract bool IsConnectionLive { get; }
        public abstract bool LogOn(DBCredentials dbCredentials);
        public abstract bool TestLoginConnection(DBCredentials dbCredentials);
        public abstract void LogOff();
        public abstract DBLoginInfo GetDBLoginInfo(DBCredentials dbCredentials, ref string errorMessage);
        public abstract DBLoginInfo GetLastLoginInfo();
        public abstract DBCultureInfo GetDBCultureInfo();
        public abstract PELTERIAUser[] GetPELTERIAUserList();
        public abstract DBUserInfo[] GetDBUserInfoList();
        public abstract DBOpportunityUserInfo[] GetAllDBUserInfoList();
        public abstract DBLoginInfo GetDBLoginInfo();
        public abstract PELTERIAGroup InsertGroup(PELTERIAGroup pelteriaGroup);
        public abstract PELTERIAGroup[] GetPELTERIAGroupList();
        public abstract PELTERIAGroup[] GetPELTERIAGroupList(string[] groupGUIDs);
        public abstract string GetDefaultGroupGUIDForNewContacts();
        public abstract PELTERIAGroup GetPELTERIAGroup(string groupGUID);
        public abstract void CreateAutoSyncGroupForPELTERIAUser(string fullUserName);
        public abstract PELTERIAGroup GetAutoSyncGroup(string fullUserName, PELTERIAGroup[] pelteriaGroupList);
        public abstract PELTERIANoteHistoryType[] GetPELTERIANoteHistoryTypeList();
        public abstract PELTERIANoteHistoryType[] GetDefaultHistoryTypes();
        public abstract bool IsContactDeleted(string contactGuid);
        public abstract PELTERIAContact GetPELTERIAContact(string contactGuid, SortedList mappedFieldsList);
        public abstract int GetDBContactsNumber();
        public abstract void InsertContact(ref PELTERIAContact pelteriaContact, PELTERIAGroup pelteriaGroup, SortedList mappedFieldList);
        public abstract void UpdateContact(ref PELTERIAContact pelteriaContact, SortedList mappedFieldList);
        public abstract void DeleteContact(PELTERIAContact pelteriaContact);
        public abstract string GetContactFullName(string contactGuid);
        public abstract string GetCurrentUserIDAndName(ref string userName);
        public abstract PELTERIAContact[] GetContacts(DTOFilter filter, bool isSyncSecondaryContactsEnabled, SyncLogger syncLogger, bool syncClearedActivities, bool isSendAllDataMode, PELTERIAUser pelteriaUser, string currentDbName);
        public abstract PELTERIAContact[] GetDeletedContacts(string[] contactGuids);
        public abstract PELTERIAActivity[] GetDeletedAndClearedActivities(string contactGuid, string userGuid, string[] activityGuids, ref PELTERIAActivity[] clearedActivities, AccountTypeName accTypeName);
        public abstract PELTERIANoteHistory[] GetDeletedNoteHistories(string contactGuid, string[] noteHistoriesGuids, DTOFilter filter);
        public abstract PELTERIAOpportunity[] GetDeletedOpportunities(string contactGuid, string[] oppGuids);
        public abstract PELTERIAOpportunityProduct[] GetDeletedOpportunityProducts(string oppGuid, string[] oppProductsGuids);
        public abstract bool IsActivityDeleted(string activityGuid);
        public abstract PELTERIAActivityType[] GetDefaultActivityTypes();
        public abstract void InsertActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName);
        public abstract void UpdateActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName);
        public abstract void DeleteActivity(PELTERIAActivity pelteriaActivity, string contactGuid);
        public abstract PELTERIAActivityType[] GetPELTERIAActivityTypeList();
        public abstract PELTERIAPriority[] GetPELTERIAPriorities();
        public abstract PELTERIANoteHistory GetPELTERIANoteHistory(string noteHistoryGuid, PELTERIAContact pelteriaContact, bool isNote);
        public abstract void InsertNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact);
        public abstract void UpdateNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact);
        public abstract void DeleteNoteHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact);
        public abstract void InsertOpportunity(ref PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact, SortedList mappedFieldsList);
        public abstract void UpdateOpportunity(ref PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact, SortedList mappedFieldsList);
        public abstract void DeleteOpportunity(PELTERIAOpportunity pelteriaOpp, PELTERIAContact pelteriaContact);
        public abstract PELTERIAProcess[] GetPELTERIAProcessList();
        public abstract PELTERIAProduct[] GetPELTERIAProducts();
        public abstract PELTERIAOpportunity GetPELTERIAOpportunity(string oppGuid, SortedList mappedFieldsList, DTOFilter filter, string pelteriaContactGUID, string currentUserGUID, string dbName, SyncLogger syncLogger, string pelteriaUserName, bool isSendAllData);
        public abstract void InsertOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact);
        public abstract void UpdateOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact);
        public abstract void DeleteOpportunityProduct(PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpp, PELTERIAContact pelteriaContact);
        public abstract PELTERIAEmail GetPELTERIAEmail(object oEmail);
        public abstract PELTERIAEmail InsertEmail(PELTERIAEmail pelteriaEmail);
        public abstract void UpdateEmail(PELTERIAEmail pelteriaEmail);
        public abstract void DeleteEmail(PELTERIAEmail pelteriaEmail);
        public abstract PELTERIASecondaryContact GetPELTERIASecondaryContact(object oSecContacts);
        public abstract void InsertSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact);
        public abstract void UpdateSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact);
        public abstract void DeleteSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact);
        public abstract PELTERIASecondaryContact[] GetDeletedSecondaryContacts(string contactGuid, string[] secondaryContactsGuids);
        public abstract PELTERIAFieldStruct GetContactFieldStruct(string dbFieldName);
        public abstract ArrayList GetContactCustomFields();
        public abstract PELTERIAFieldStruct GetOpportunityFieldStruct(string dbFieldName);
        public abstract ArrayList GetOpportunityCustomFields();
        public abstract void AddIsCreatedByPELTERIAFieldToContactTable();
    }
}
