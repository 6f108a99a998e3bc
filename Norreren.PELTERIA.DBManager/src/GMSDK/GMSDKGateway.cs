/*
 * Implements the DBGateway contract over a lazily created GMAPIProxy, but only session members
 * reach the proxy: ReleaseFramework sends UnloadBDE, LogOff sends Logout when a session is
 * reported live, and IsConnectionLive reads the proxy class's static IsLoggedOn flag. Every
 * data-access override (users, groups, contacts, activities, note histories, opportunities,
 * products, e-mails, secondary contacts, custom fields) returns null, an empty string, zero, a
 * fixed boolean or a new empty object without touching the proxy, so callers must tolerate those
 * values. LogOn sends no logon command and only reports that static flag.
 */
using System.Collections;
using System.Collections.Generic;
using Norreren.Logging;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.DBManager.GMSDK;
using Norreren.PELTERIA.DBSyncLog;

namespace Norreren.PELTERIA.DBManager.GMSDK
{
    public class GMSDKGateway : DBGateway
    {
        /// <summary>
        /// Static, so every gateway instance logs through the same "DBManager" logger, obtained
        /// once when the class is initialised.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("DBManager");
        
        /// <summary>
        /// Backing field for the GMAPIProxy property; null until first read, after which the same
        /// proxy object is reused for this gateway's lifetime.
        /// </summary>
        private GMAPIProxy m_GMAPIProxy;
        
        #region constructors

        /// <summary>
        /// Only logs creation; no proxy is built and no session is opened here.
        /// </summary>
        public GMSDKGateway()
        {
            log.Info("DBManager:GoldMineSDKGatewayCreated");
        }

        #endregion //constructors

        #region properties

        /// <summary>
        /// Creates the proxy on first access, so a gateway that never releases or logs off never
        /// builds one.
        /// </summary>
        private GMAPIProxy GMAPIProxy
        {
            get
            {
                if( m_GMAPIProxy == null )
                {
                    m_GMAPIProxy = new GMAPIProxy();
                }
                
                return m_GMAPIProxy;
            }
        }

        #endregion //properties

        #region methods

        /// <summary>
        /// Sends UnloadBDE with the proxy's static session id; the proxy catches any exception from
        /// building or executing the command, so failures are not reported to the caller.
        /// </summary>
        public override void ReleaseFramework()
        {
            GMAPIProxy.Release();
        }

        /// <summary>
        /// Ignores the application object; nothing in this gateway keeps it.
        /// </summary>
        public override void SetApplicationObject(object oApplication)
        {
            //do nothing
        }

        #region db_gateway_interface_implementation

        /// <summary>
        /// IsLoggedOn is static on GMAPIProxy, so the value is shared by every proxy and gateway
        /// rather than tied to this instance's proxy.
        /// </summary>
        public override bool IsConnectionLive
        {
            get
            {
                return GMAPIProxy.IsLoggedOn;
            }
        }

        /// <summary>
        /// Ignores the credentials and sends no logon command; it returns true only when the shared
        /// IsLoggedOn flag is already set.
        /// </summary>
        public override bool LogOn( DBCredentials dbCredentials )
        {
            return IsConnectionLive;
        }

        /// <summary>
        /// Always reports success without using the credentials or contacting the database.
        /// </summary>
        public override bool TestLoginConnection(DBCredentials dbCredentials)
        {
            return true; 
        }

        /// <summary>
        /// Sends Logout only when the shared flag reports a live session, so calling it with no
        /// session does nothing; the proxy swallows any error from the command.
        /// </summary>
        public override void LogOff()
        {
            if( IsConnectionLive )
            {
                GMAPIProxy.LogoutUser();
            }
        }

        /// <summary>
        /// Returns null for any credentials and leaves errorMessage as the caller passed it, so
        /// callers must check the result for null.
        /// </summary>
        public override DBLoginInfo GetDBLoginInfo(DBCredentials dbCredentials, ref string errorMessage)
        {
            return null;
        }

        /// <summary>
        /// Returns a new default-constructed DBLoginInfo rather than null, so callers get an object
        /// holding only that type's defaults.
        /// </summary>
        public override DBLoginInfo GetLastLoginInfo()
        {
            return new DBLoginInfo();
        }

        /// <summary>
        /// Returns null; callers needing culture data must supply their own fallback.
        /// </summary>
        public override DBCultureInfo GetDBCultureInfo()
        {
            return null;
        }

        #region user methods

        /// <summary>
        /// Returns null rather than an empty array, so callers iterating the result must check for
        /// null first.
        /// </summary>
        public override PELTERIAUser[] GetPELTERIAUserList()
        {
            //do nothing
            return null;
        }

        public override DBUserInfo[] GetDBUserInfoList()
        {
            //do nothing
            return null;
        }

        public override DBOpportunityUserInfo[] GetAllDBUserInfoList()
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// Parameterless overload; like the credentials overload, it returns null.
        /// </summary>
        public override DBLoginInfo GetDBLoginInfo()
        {
            return null;
        }
        #endregion //user methods

        #region group methods

        /// <summary>
        /// Stores nothing and returns null rather than the input, so a caller expecting the saved
        /// group back gets null.
        /// </summary>
        public override PELTERIAGroup InsertGroup(PELTERIAGroup pelteriaGroup)
        {
            //do nothing
            return null;
        }

        public override PELTERIAGroup[] GetPELTERIAGroupList()
        {
            //do nothing
            return null;
        }

        public override PELTERIAGroup[] GetPELTERIAGroupList(string[] groupGUIDs)
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// Returns an empty string, not null, so a null check alone will not detect that no GUID
        /// was found.
        /// </summary>
        public override string GetDefaultGroupGUIDForNewContacts()
        {
            //do nothing
            return "";
        }

        public override PELTERIAGroup GetPELTERIAGroup(string groupGUID)
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// Creates nothing, so a later GetAutoSyncGroup call still returns null.
        /// </summary>
        public override void CreateAutoSyncGroupForPELTERIAUser(string fullUserName)
        {
            //do nothing
        }

        /// <summary>
        /// Returns null even when pelteriaGroupList holds groups; the list is not searched.
        /// </summary>
        public override PELTERIAGroup GetAutoSyncGroup(string fullUserName, PELTERIAGroup[] pelteriaGroupList)
        {
            //do nothing
            return null;
        }

        #endregion //group methods

        #region note history type methods

        /// <summary>
        /// Returns null; no history types are read.
        /// </summary>
        public override PELTERIANoteHistoryType[] GetPELTERIANoteHistoryTypeList()
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// Returns null, so no default history types are supplied.
        /// </summary>
        public override PELTERIANoteHistoryType[] GetDefaultHistoryTypes()
        {
            //do nothing
            return null;
        }

        #endregion //note history type methods

        #region contact methods

        
        /// <summary>
        /// Returns false for every GUID, so any contact is treated as still present.
        /// </summary>
        public override bool IsContactDeleted(string contactGuid)
        {
            //do nothing
            return false;
        }

        public override PELTERIAContact GetPELTERIAContact(string contactGuid, SortedList mappedFieldsList)
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// Reports zero contacts regardless of the database contents.
        /// </summary>
        public override int GetDBContactsNumber()
        {
            //do nothing
            return 0;
        }

        /// <summary>
        /// The ref contact is left unchanged and nothing is written.
        /// </summary>
        public override void InsertContact(ref PELTERIAContact pelteriaContact, PELTERIAGroup pelteriaGroup, SortedList mappedFieldList)
        {
            //do nothing
        }

        public override void UpdateContact(ref PELTERIAContact pelteriaContact, SortedList mappedFieldList)
        {
            //do nothing
        }

        public override void DeleteContact(PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        /// <summary>
        /// Returns an empty string, never null, for any GUID.
        /// </summary>
        public override string GetContactFullName(string contactGuid)
        {
            return "";
        }

        /// <summary>
        /// Leaves the ref userName unchanged and returns an empty string as the user ID.
        /// </summary>
        public override string GetCurrentUserIDAndName(ref string userName)
        {
            
            return "";
        }

        /// <summary>
        /// Ignores the filter, sync options, logger, user and database name and returns null, so a
        /// sync run gets no contacts from this gateway.
        /// </summary>
        public override PELTERIAContact[] GetContacts(DTOFilter filter, bool isSyncSecondaryContactsEnabled, SyncLogger syncLogger, bool syncClearedActivities, bool isSendAllDataMode, PELTERIAUser pelteriaUser, string currentDbName)
        {
            return null;
        }

        /// <summary>
        /// Returns null, not an empty array, for any GUID list.
        /// </summary>
        public override PELTERIAContact[] GetDeletedContacts(string[] contactGuids)
        {
            //do nothing
            return null;
        }

        #endregion //contact methods

        #region activity methods

        /// <summary>
        /// Leaves the ref clearedActivities array unchanged and returns null for the deleted list.
        /// </summary>
        public override PELTERIAActivity[] GetDeletedAndClearedActivities(string contactGuid, string userGuid, string[] activityGuids, ref PELTERIAActivity[] clearedActivities, AccountTypeName accTypeName)
        {
            //do nothing
            return null;
        }

        public override PELTERIANoteHistory[] GetDeletedNoteHistories(string contactGuid, string[] noteHistoriesGuids, DTOFilter filter)
        {
            //do nothing
            return null;
        }

        public override PELTERIAOpportunity[] GetDeletedOpportunities(string contactGuid, string[] noteHistoriesGuids)
        {
            //do nothing
            return null;
        }

        public override PELTERIAOpportunityProduct[] GetDeletedOpportunityProducts(string contactGuid, string[] noteHistoriesGuids)
        {
            //do nothing
            return null;
        }

        #endregion //activity methods

        #region activity type methods

        /// <summary>
        /// Returns true for every GUID, the opposite of IsContactDeleted, so any activity is
        /// treated as deleted.
        /// </summary>
        public override bool IsActivityDeleted(string activityGuid)
        {
            //do nothing
            return true;
        }

        public override PELTERIAActivityType[] GetDefaultActivityTypes()
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// The ref activity is left unchanged; nothing is written.
        /// </summary>
        public override void InsertActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName)
        {
            //do nothing
        }

        public override void UpdateActivity(ref PELTERIAActivity pelteriaActivity, PELTERIAContact pelteriaContact, AccountTypeName accTypeName)
        {
            //do nothing
        }

        public override void DeleteActivity(PELTERIAActivity pelteriaActivity, string contactGuid)
        {
            //do nothing
        }

        public override PELTERIAActivityType[] GetPELTERIAActivityTypeList()
        {
            //do nothing
            return null;
        }

        #endregion //activity type methods

        #region priority methods

        /// <summary>
        /// Returns null; no priorities are available.
        /// </summary>
        public override PELTERIAPriority[] GetPELTERIAPriorities()
        {
            //do nothing
            return null;
        }

        #endregion //priority methods

        #region process methods


        #region note history methods

        /// <summary>
        /// Returns null whether isNote is true or false.
        /// </summary>
        public override PELTERIANoteHistory GetPELTERIANoteHistory(string noteHistoryGuid, PELTERIAContact pelteriaContact, bool isNote)
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// The ref note history is left unchanged; nothing is written.
        /// </summary>
        public override void InsertNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        public override void UpdateNoteHistory(ref PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        public override void DeleteNoteHistory(PELTERIANoteHistory pelteriaNoteHistory, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        #endregion //note history methods

        #region opportunity methods

        /// <summary>
        /// The ref opportunity is left unchanged and the mapped field list is not read.
        /// </summary>
        public override void InsertOpportunity(ref PELTERIAOpportunity pelteriaNoteHistory, PELTERIAContact pelteriaContact, SortedList mappedFieldsList)
        {
            //do nothing
        }

        public override void UpdateOpportunity(ref PELTERIAOpportunity pelteriaNoteHistory, PELTERIAContact pelteriaContact, SortedList mappedFieldsList)
        {
            //do nothing
        }

        public override void DeleteOpportunity(PELTERIAOpportunity pelteriaNoteHistory, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        #endregion //opportunity methods

        /// <summary>
        /// Returns null; no processes are read.
        /// </summary>
        public override PELTERIAProcess[] GetPELTERIAProcessList()
        {
            //do nothing
            return null;
        }

        #endregion //process methods

        #region product methods

        /// <summary>
        /// Returns null; no products are read.
        /// </summary>
        public override PELTERIAProduct[] GetPELTERIAProducts()
        {
            //do nothing
            return null;
        }

        #endregion //product methods

        #region opportunity methods

        /// <summary>
        /// Ignores every argument, including the filter and send-all flag, and returns null.
        /// </summary>
        public override PELTERIAOpportunity GetPELTERIAOpportunity(string oppGuid, SortedList mappedFieldsList, DTOFilter filter, string pelteriaContactGUID, string currentUserGUID, string dbName, SyncLogger syncLogger, string pelteriaUserName, bool isSendAllData)
        {
            //do nothing
            return null;
        }

        #endregion //opportunity methods

        #region opportunity product methods

        /// <summary>
        /// The ref product is left unchanged; nothing is written for the opportunity or contact.
        /// </summary>
        public override void InsertOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        public override void UpdateOpportunityProduct(ref PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpportunity, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        public override void DeleteOpportunityProduct(PELTERIAOpportunityProduct pelteriaOppProduct, PELTERIAOpportunity pelteriaOpp, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        #endregion //opportunity product methods

        #region email methods

        /// <summary>
        /// Does not convert oEmail; returns null for any input.
        /// </summary>
        public override PELTERIAEmail GetPELTERIAEmail(object oEmail)
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// Returns null instead of the inserted email, so callers must not expect the input back.
        /// </summary>
        public override PELTERIAEmail InsertEmail(PELTERIAEmail pelteriaEmail)
        {
            //do nothing
            return null;
        }

        public override void UpdateEmail(PELTERIAEmail pelteriaEmail)
        {
            //do nothing
        }

        public override void DeleteEmail(PELTERIAEmail pelteriaEmail)
        {
            //do nothing
        }

        #endregion //email methods

        #region sec. contacts methods

        /// <summary>
        /// Does not convert oSecContacts; returns null for any input.
        /// </summary>
        public override PELTERIASecondaryContact GetPELTERIASecondaryContact(object oSecContacts)
        {
            //do nothing
            return null;
        }

        public override void InsertSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        public override void UpdateSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
        {      
         //do nothing
        }

        public override void DeleteSecondaryContact(PELTERIASecondaryContact pelteriaSecondaryContact, PELTERIAContact pelteriaContact)
        {
            //do nothing
        }

        /// <summary>
        /// Returns null for any GUID list.
        /// </summary>
        public override PELTERIASecondaryContact[] GetDeletedSecondaryContacts(string contactGuid, string[] secondaryContactsGuids)
        {
           //do nothing
            return null;
        }
        #endregion

        #region opp. user defined fielss

        /// <summary>
        /// Returns null for any field name, so callers get no field metadata.
        /// </summary>
        public override PELTERIAFieldStruct GetContactFieldStruct(string dbFieldName)
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// Returns null instead of an empty ArrayList.
        /// </summary>
        public override ArrayList GetContactCustomFields()
        {
            //do nothing
            return null;
        }

        public override PELTERIAFieldStruct GetOpportunityFieldStruct(string dbFieldName)
        {
            //do nothing
            return null;
        }

        /// <summary>
        /// Returns null instead of an empty ArrayList.
        /// </summary>
        public override ArrayList GetOpportunityCustomFields()
        {
            //do nothing
            return null;
        }
        
        /// <summary>
        /// The body is empty, so the contact table is left as it is.
        /// </summary>
        public override void AddIsCreatedByPELTERIAFieldToContactTable()
        {
            //do nothing
        }
        #endregion //opp. user defined fielss
        #endregion //db_gateway_interface_implementation
        #endregion //methods
    }
}
