/*
 * Connects PELTERIA to an Act! database through the Act! SDK, then reads users, culture, login
 * details and groups and converts them into PELTERIA domain objects. Most members work on one
 * shared ActFramework, created lazily by PELTERIAActFramework, so LogOn must succeed before the
 * data readers are useful. LogOff, ReleaseFramework and SetApplicationObject end or replace that
 * session. TestLoginConnection and the credential overload of GetDBLoginInfo use their own
 * short-lived ActFramework and log it off before returning, which leaves the shared session
 * untouched. Act! logon and lock failures become PELTERIA exceptions, and group lookup failures
 * are either logged as a SyncError or rethrown inside ACTSDKGenericException.
 */
using System;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.ActDatabase;
using Act.Framework.MutableEntities;
using Act.Framework.Entities;
using Act.Shared.Collections;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Framework.Histories;
using Act.Framework.Groups;
using Act.Framework.Users;
using Act.Framework.CalendarDelegates;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.Logging;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
    public partial class ACTSDKGateway:DBGateway
    {
        #region Class Members

        private bool m_isDatabaseLockedByPELTERIA;
        /// <summary>
        /// The single session behind almost every member. It is read through PELTERIAActFramework
        /// so it exists on first use, replaced by SetApplicationObject and cleared by
        /// ReleaseFramework.
        /// </summary>
        public Act.Framework.ActFramework m_actFramework;
        private bool m_isGroupUpdated;
        private ArrayList m_ExistingContactsAddedToGroupArrayList = new ArrayList();
        private bool m_isRemoteDBSynced;// For remote dbs in SendData

        #endregion

        public ACTSDKGateway()
        {
            log.Info("DBManager:ACTSDKGatewayCreated");
        }
        
        #region private/protected members
        /// <summary>
        /// Creates the ActFramework object on first access but does not log it on. IsConnectionLive
        /// stays false until LogOn succeeds against this instance.
        /// </summary>
        private ActFramework PELTERIAActFramework
        {
            get 
            {
                if (this.m_actFramework==null)
                {
                    this.m_actFramework = new ActFramework();
                }
                return this.m_actFramework;
            }
        }
        #endregion

        #region Database gateway memebers

        /// <summary>
        /// Only drops the reference and never calls LogOff. The next access through
        /// PELTERIAActFramework builds a fresh, logged-off instance, so IsConnectionLive reads
        /// false afterwards.
        /// </summary>
        public override void ReleaseFramework()
        {
            this.m_actFramework = null;
        }

        /// <summary>
        /// Replaces the framework with one supplied by the host. Anything other than an
        /// ActFramework fails the cast with InvalidCastException, and null makes the next
        /// PELTERIAActFramework access build a new instance.
        /// </summary>
        public override void SetApplicationObject(object oApplication)
        {
            this.m_actFramework = (ActFramework)oApplication;
        }
        /// <summary>
        /// Logs on by full database path. Act! logon and lock failures are turned into PELTERIA
        /// exceptions here, so callers only see the PELTERIA types or a plain Exception.
        /// </summary>
        private bool logOn(ActFramework actFramework,
                            string sUserName,
                            string sUserPassword,
                            string sDbFullPath)
        {
            log.Info(string.Format("Connecting to ACT - DB:{0}; user:{1}", sDbFullPath, sUserName));
            log.Debug("DBName: " + sDbFullPath);
            log.Debug("UserName: " + sUserName);

            if (actFramework == null)
            {
                log.Debug("ActFramework is null.");
            }
            else
            {
                log.Debug("ActFramework is not null.");
            }
            try
            {
                // The path overload passes database path, user and password, in that order. The
                // host overload below uses a different argument order.
                actFramework.LogOn(sDbFullPath, sUserName, sUserPassword);
                // Browse and Restricted users can log on but cannot create groups, which the sync
                // needs for its auto-sync group. They are rejected right after logon, and the
                // session is closed again.
                if (actFramework.CurrentUser.Role.Name == "Browse" || 
                    actFramework.CurrentUser.Role.Name == "Restricted")
                {
                    actFramework.LogOff();
                    // This plain Exception is not matched by the specific catches below, so it
                    // leaves this method as is. LogOn turns it into PELTERIAInvalidLogonException, and
                    // TestLoginConnection turns it into a false result.
                    throw new Exception("Security role of this user is: " + 
                        actFramework.CurrentUser.Role.Name + 
                        ". User doesn't have permissions to create groups. "
                        + "Handheld Contact cannot sync. Change the role of the user in order to continue.");
                }
                // Only this path-based overload copies the host onto the gateway. The host-based
                // overload leaves CurrentHost as it was.
                this.CurrentHost = actFramework.CurrentHost;
                return true;
            }
            catch (Act.Framework.InvalidLogonException ile)
            {
                log.Error("\tLogon Failed:" + ile.Message, ile);
                throw new PELTERIAInvalidLogonException(string.Format("Act! logon for database {0} failed! Exception is:" + ile.Message,sDbFullPath));
            }
            catch (System.Threading.ThreadAbortException threadAbortExc)
            {
                log.Error("\tLogon Failed - thread aborted:" + threadAbortExc.Message, threadAbortExc);
                throw threadAbortExc;
            }
            catch (LockedDatabaseException ldbe)
            {
                // Message, host, user name and lock reason from the Act! lock information are
                // supplied as format arguments 0 to 3 of the resource string.
                string sMsg = ResourceMgr.getResourceString("error.login.failed.lockexception");
                sMsg = string.Format(sMsg,
                    ldbe.Message,
                    ldbe.LockInformation.Host,
                    ldbe.LockInformation.UserName,
                    ldbe.LockInformation.LockReason);

                log.Error(sMsg, ldbe); 

                throw new PELTERIALockDatabaseException(sMsg);
            }
            catch (PendingLockDatabaseException pe)
            {
                // Same handling as a held lock, but for a lock that is still pending. Both cases
                // surface to callers as PELTERIALockDatabaseException.
                string sMsg = ResourceMgr.getResourceString("error.login.failed.pendinglockexception");
                sMsg = string.Format(sMsg,
                    pe.Message,
                    pe.LockInformation.Host,
                    pe.LockInformation.UserName,
                    pe.LockInformation.LockReason);

                log.Error(sMsg, pe); 

                throw new PELTERIALockDatabaseException(sMsg);
            }

        }
        /// <summary>
        /// Logs on by server host and database name instead of by file path. The public LogOn
        /// passes the file name without its extension here. The role check and the exception
        /// mapping match the path overload.
        /// </summary>
        private bool logOn(ActFramework actFramework,
                            string sUserName,
                            string sUserPassword,
                            string sDbName,
                            string sCurrentHost)
        {
            log.Debug("UserName: " + sUserName);
            try
            {
                // The argument order here is user, password, host, database, unlike the path form
                // of LogOn used above.
                actFramework.LogOn(sUserName, sUserPassword, sCurrentHost, sDbName);
                if (actFramework.CurrentUser.Role.Name == "Browse" || 
                    actFramework.CurrentUser.Role.Name == "Restricted")
                {
                    actFramework.LogOff();
                    throw new Exception("Security role of this user is: " + 
                        actFramework.CurrentUser.Role.Name + 
                        ". User doesn't have permissions to create groups. "
                        + "Handheld Contact cannot sync. Change the role of the user in order to continue.");

                }
                return true;
            }
            catch (Act.Framework.InvalidLogonException ile)
            {
                log.Error("\tLogon Failed:" + ile.Message, ile);
                throw new PELTERIAInvalidLogonException(string.Format("Act! logon for database {0} failed! Exception is:" + ile.Message,sDbName));
            }
            catch (System.Threading.ThreadAbortException threadAbortExc)
            {
                log.Error("\tLogon Failed - thread aborted:" + threadAbortExc.Message, threadAbortExc);
                throw threadAbortExc;
            }
            catch (LockedDatabaseException ldbe)
            {
                string sMsg = ResourceMgr.getResourceString("error.login.failed.lockexception");
                sMsg = string.Format(sMsg,
                    ldbe.Message,
                    ldbe.LockInformation.Host,
                    ldbe.LockInformation.UserName,
                    ldbe.LockInformation.LockReason);

                log.Error(sMsg, ldbe); 

                throw new PELTERIALockDatabaseException(sMsg);
            }
            catch (PendingLockDatabaseException pe)
            {
                string sMsg = ResourceMgr.getResourceString("error.login.failed.pendinglockexception");
                sMsg = string.Format(sMsg,
                    pe.Message,
                    pe.LockInformation.Host,
                    pe.LockInformation.UserName,
                    pe.LockInformation.LockReason);

                log.Error(sMsg, pe); 

                throw new PELTERIALockDatabaseException(sMsg);
            }

        }
        /// <summary>
        /// Opens the shared session from the credentials and returns IsConnectionLive afterwards.
        /// Every failure leaves as a PELTERIA exception, except ThreadAbortException, which is
        /// rethrown after logging.
        /// </summary>
        public override bool LogOn(DBCredentials dbCredentials)
        {
            string sDbFullPath = dbCredentials.DBFileNameFullPath;
            string sUserName = dbCredentials.UserName;
            string sUserPassword = dbCredentials.Password;
            string sCurrentHost = dbCredentials.CurrentHost;

            try
            {
                // Any session already open is closed first, so a second LogOn with other
                // credentials replaces the first instead of stacking on it.
                if (IsConnectionLive)
                {
                    LogOff();
                }

                // With no host, the full path is used. With a host, only the database name goes to
                // Act!: for example "C:\Data\Sales.db" becomes "Sales".
                if((sCurrentHost == null) || (sCurrentHost == ""))
                {
                    logOn(PELTERIAActFramework,sUserName,sUserPassword,sDbFullPath);
                }
                else
                {
                    logOn(PELTERIAActFramework,sUserName,sUserPassword,Path.GetFileNameWithoutExtension(sDbFullPath),sCurrentHost);
                }
                // Only reached after a successful logon, so these names describe the session just
                // opened.
                this.CurrentDatabaseName = PELTERIAActFramework.CurrentDatabase;
                this.CurrentUserName = PELTERIAActFramework.CurrentUser.UserLogOn;
            }
            catch(Act.Framework.InvalidLogonException ile)
            {
                log.Error("\tLogon Failed:" + ile.Message, ile);
                throw new PELTERIAInvalidLogonException("Logon Failed:" + ile.Message,dbCredentials);
            }
            catch(System.Threading.ThreadAbortException threadAbortExc)
            {
                log.Error("\tLogon Failed - thread aborted:" + threadAbortExc.Message, threadAbortExc);
                throw threadAbortExc;
            }
            catch(PELTERIALockDatabaseException lockDbEx)
            {
                // There is a LockedDatabaseException wrapped in the message
                log.Error(lockDbEx.Message, lockDbEx);
                // Rethrown as a new exception carrying only the message, which already holds the
                // formatted lock details built in logOn.
                throw new PELTERIALockDatabaseException(lockDbEx.Message);
            }
            catch(Exception exc)
            {
                // Catches the role rejection and anything else not matched above. When there is an
                // inner exception its message is appended, as in "X Inner exception is: Y".
                log.Error("\tLogon Failed - Exception is:" + exc.Message, exc);
                string sExcMessage = exc.Message;
                if (exc.InnerException != null) 
                {
                    sExcMessage = exc.Message + " Inner exception is: "+exc.InnerException.Message.ToString();
                }
                
                throw new PELTERIAInvalidLogonException("Logon Failed - Exception is:" + sExcMessage);
            }
            return(IsConnectionLive);
        }

        /// <summary>
        /// Verifies if a database is accesible with a set of login credentials.
        /// </summary>
        public override bool TestLoginConnection(DBCredentials dbCredentials)
        {
            string sDbFullPath = dbCredentials.DBFileNameFullPath;
            string sUserName = dbCredentials.UserName;
            string sUserPassword = dbCredentials.Password;
            ActFramework objACTSDKGateway = null;

            try
            {
                // A separate ActFramework is used, so testing credentials never disturbs the
                // gateway's own session.
                objACTSDKGateway = new ActFramework();
                logOn(objACTSDKGateway,sUserName, sUserPassword, sDbFullPath);
                return true;
            }
            catch (Act.Framework.InvalidLogonException ile)
            {
                throw new PELTERIAInvalidLogonException("TestLoginConnection: " + ile.Message,dbCredentials);
            }
            catch (System.Threading.ThreadAbortException threadAbortExc)
            {
                throw threadAbortExc;
            }
            catch(Exception exc)
            {
                // Every failure not handled by the earlier clauses, including the
                // Browse/Restricted role rejection, is logged and reported as false instead of
                // thrown.
                log.Error("\tTest connection Failed:" + exc.Message, exc);
                return false;
            }
            finally
            {
                // The temporary session is logged off whatever the outcome, because the framework
                // is discarded when the method returns.
                if(objACTSDKGateway.IsLoggedOn)
                {
                    objACTSDKGateway.LogOff();
                }
            }
        }

        public override void LogOff()
        {
            log.Info("Disconnecting from ACT");

            // Calling LogOff with no open session is harmless; it only writes a log line.
            if(IsConnectionLive)
            {    
                PELTERIAActFramework.LogOff();
                log.Info("/LogOFF");
            }
            else
            {
                log.Info("/Connection is not live");
            }
        }

        public override bool IsConnectionLive
        {
            get
            {
                // Reading this property creates the framework if needed, so it never reports on a
                // released instance. After ReleaseFramework it simply returns false.
                return PELTERIAActFramework.IsLoggedOn;
            }
        }

        public override DBCultureInfo GetDBCultureInfo()
        {
            // Get Culture info object
            CultureInfo actCulture = this.PELTERIAActFramework.ActDatabase.Culture;
            
            string sCultureInfo = actCulture.Name;
            string sCulturePhone = actCulture.NumberFormat.CurrencySymbol;

            // Takes the country part of a specific culture name such as "en-US": characters 3 and
            // 4 give "US", RegionInfo("US") then gives CurrencyISO "USD". The name must have that
            // form, with at least five characters.
            string sCountry = sCultureInfo.Substring(3,2);
            RegionInfo regInfo = new RegionInfo(sCountry);

            DBCultureInfo pelteriaDBCultureInfo = new DBCultureInfo();
            pelteriaDBCultureInfo.CultureInfoName = sCultureInfo;
            if (regInfo != null)
            {
                pelteriaDBCultureInfo.CurrencyISO = regInfo.ISOCurrencySymbol;
            }

            return pelteriaDBCultureInfo;
        }
        
        /// <summary>
        /// Builds one PELTERIAUser for every contact that is a database user. Each user gets the default
        /// history and activity types, and its group for new contacts is the "-Auto-Sync-PELTERIA-" +
        /// full name group when that group exists.
        /// </summary>
        public override PELTERIAUser[] GetPELTERIAUserList()
        {
            log.Debug("Get PELTERIAUsers list");
            ContactList contactNamesList = this.PELTERIAActFramework.Contacts.GetContactsUsers(null);
            PELTERIAUser pelteriaUserItem;
            System.Collections.ArrayList userList = new ArrayList();

            Act.Framework.Users.User dbUserInfo;

            PELTERIANoteHistoryType[] pelteriaNHTypes;
            PELTERIAActivityType[] pelteriaACTypes;
            PELTERIAGroup[] pelteriaPELTERIAGroups;

            // The defaults are fetched once, and the same arrays are assigned to every user built
            // below.
            pelteriaNHTypes = GetDefaultHistoryTypes();
            pelteriaACTypes = GetDefaultActivityTypes();

            //Calling GetPELTERIAGroupList even if we don't need it now for CASE#2370 fix, in order to create the -Auto-Sync-PELTERIA- group, in anticipation
            pelteriaPELTERIAGroups = GetPELTERIAGroupList();

            // A mismatch is only logged. The list is still built from the contact users.
            if (contactNamesList.Count != this.PELTERIAActFramework.Users.Users.Length)
            {
                log.Warn("Number of users in Contacts table and in User table is not equal!!! Please contact your Act! administrator.");
            }

            for (int i = 0; i < contactNamesList.Count; i++)
            {
                Contact contactItem = contactNamesList[i];
                if(contactItem!=null)
                {
                    pelteriaUserItem = new Norreren.PELTERIA.DomainModel.PELTERIAUser();
                    // The Act! user is looked up by the contact's ID. When none is found,
                    // DBUserName, ID and UserStatus keep their defaults and the user is still
                    // added.
                    dbUserInfo = this.PELTERIAActFramework.Users.GetUser(contactItem.ID);
                    if(dbUserInfo!=null)
                    {
                        pelteriaUserItem.DBUserName = dbUserInfo.UserLogOn;
                        pelteriaUserItem.ID = dbUserInfo.ID.ToString();
                        // Act! logon state maps to PELTERIA status: LoggedOn gives Disabled,
                        // LoggedOff gives Enabled, and any other status gives NotDefined.
                        if(dbUserInfo.Status==Status.LoggedOn)
                        {
                            pelteriaUserItem.UserStatus = UserStatus.Disabled;
                        }
                        else if(dbUserInfo.Status==Status.LoggedOff)
                        {
                            pelteriaUserItem.UserStatus = UserStatus.Enabled;
                        }
                        else
                        {
                            pelteriaUserItem.UserStatus = UserStatus.NotDefined;
                        }
                    }

                    pelteriaUserItem.FullName = contactItem.FullName;
                    pelteriaUserItem.NHTypesToSync = pelteriaNHTypes;

                    //US2418167 Assign PELTERIAUser.GroupForNewContactsGUID if the PELTERIAGroup -Auto-Sync-PELTERIA-User name already exists in DB
                    PELTERIAGroup autoSyncGroup = GetAutoSyncGroup(contactItem.FullName, pelteriaPELTERIAGroups);
                    if(autoSyncGroup != null)
                    {
                        pelteriaUserItem.GroupForNewContactsGUID = autoSyncGroup.ID;
                    }
                    else
                    {
                        pelteriaUserItem.GroupForNewContactsGUID = "";
                    }
                     // Always a one-element array holding the new-contacts group GUID, which is ""
                     // when no auto-sync group was found for the user.
                     pelteriaUserItem.GroupsToSyncGUIDs = new string[1] {pelteriaUserItem.GroupForNewContactsGUID};

                    pelteriaUserItem.ActivityTypesToSync = pelteriaACTypes;

                    userList.Add(pelteriaUserItem);
                }

            }
            log.Debug(string.Format("/Get Users list - count:{0}",userList.Count));
            return (PELTERIAUser[])userList.ToArray(typeof(PELTERIAUser));
        }

        // Returns all users with allow call home permissions in ACT.
        public override DBUserInfo[] GetDBUserInfoList()
        {
            log.Debug("Get DBUsers list");
            ContactList contactNamesList = this.PELTERIAActFramework.Contacts.GetContactsUsers(null);
            DBUserInfo dBUserInfo;
            System.Collections.ArrayList dbUserList = new ArrayList();

            // The delegation grantor list is read once and then scanned in full for each contact,
            // giving contacts × grantors comparisons.
            GrantorList delegationList = PELTERIAActFramework.CalendarDelegates.UsersDelegationGrantorList(null, null);
            CalendarDelegateGrantor grantorItem;
            CalendarDelegateGrantor delegatingGrantor = null;

            for (int i = 0; i < contactNamesList.Count; i++)
            {
                Contact contactItem = contactNamesList[i];
                if (contactItem != null)
                {
                    dBUserInfo = new Norreren.PELTERIA.DomainModel.DBUserInfo();

                    if (contactItem.FullName == null)
                    {
                        dBUserInfo.UserName = "";
                    }
                    else
                    {
                        dBUserInfo.UserName = contactItem.FullName;
                    }

                    dBUserInfo.UserID = contactItem.ID.ToString();

                    // Reset for each contact. When several grantors carry the same contact ID, the
                    // last one in the list wins.
                    delegatingGrantor = null;
                    for (int j = 0; j < delegationList.Count; j++)
                    {
                        grantorItem = delegationList[j];
                        if (grantorItem.ContactId.ToString() == dBUserInfo.UserID)
                        {
                            delegatingGrantor = grantorItem;
                        }
                    }

                    // A contact is returned only when a matching grantor exists and grants AddEdit
                    // calendar access. Contacts without a grantor entry are left out.
                    if (delegatingGrantor != null && delegatingGrantor.CalendarAccessLevel == CalendarAccessLevel.AddEdit)
                    {
                        dbUserList.Add(dBUserInfo);
                    }
                }
            }
            log.Debug(string.Format("/Get DBUsers list - count:{0}", dbUserList.Count));
            return (DBUserInfo[])dbUserList.ToArray(typeof(DBUserInfo));
        }

        public override DBOpportunityUserInfo[] GetAllDBUserInfoList()
        {
            log.Debug("Get allDBUsers list");
            // Unlike GetDBUserInfoList, every contact user is returned, with no delegation filter.
            // A null FullName becomes "".
            ContactList contactNamesList = this.PELTERIAActFramework.Contacts.GetContactsUsers(null);
            DBOpportunityUserInfo dBUserInfo;
            System.Collections.ArrayList userList = new ArrayList();

            for (int i = 0; i < contactNamesList.Count; i++)
            {
                Contact contactItem = contactNamesList[i];
                if (contactItem != null)
                {
                    dBUserInfo = new Norreren.PELTERIA.DomainModel.DBOpportunityUserInfo();

                    if (contactItem.FullName == null)
                    {
                        dBUserInfo.UserName = "";
                    }
                    else
                    {
                        dBUserInfo.UserName = contactItem.FullName;
                    }

                    dBUserInfo.UserID = contactItem.ID.ToString();

                    userList.Add(dBUserInfo);
                }
            }
            log.Debug(string.Format("/Get allDBUsers list - count:{0}", userList.Count));
            return (DBOpportunityUserInfo[])userList.ToArray(typeof(DBOpportunityUserInfo));
        }
        
        public override DBLoginInfo GetDBLoginInfo()
        {
            log.Debug("Get DBLoginInfo");
            DBLoginInfo newDBLoginInfo = new DBLoginInfo();
            // Reads from the shared session, so LogOn must have succeeded. The My Record contact
            // supplies the ID and full name below.
            Contact myContact = this.PELTERIAActFramework.Contacts.GetMyRecord();
            ActDatabaseManager actDB = this.PELTERIAActFramework.ActDatabase;
            // Only the extension is replaced: for example "C:\Data\Sales.db" becomes
            // "C:\Data\Sales.PAD".
            string actDBFileName = System.IO.Path.ChangeExtension(actDB.DatabasePath,"PAD");
            // Getting the user currently logged.
            Act.Framework.Users.User myUser = this.PELTERIAActFramework.CurrentUser;
            newDBLoginInfo.MyRecordID = myContact.ID.ToString();
            newDBLoginInfo.MyRecordFullName = myContact.FullName;
            newDBLoginInfo.CurrentDBFileName = actDBFileName;
            newDBLoginInfo.CurrentUserName = myUser.UserLogOn;
            newDBLoginInfo.CurrentHost = this.PELTERIAActFramework.CurrentHost;
            newDBLoginInfo.CurrentDatabase = this.PELTERIAActFramework.CurrentDatabase;
            log.Debug("/Get DBLoginInfo");
            return newDBLoginInfo;
        }

        /// <summary>
        /// Use this method when supplied username and password are maybe different than the ones stored in registry.
        /// We use this method in SendData mechanism for the local DB file name which is the remote DB too.
        /// We logon the pelteRia to this database using the supplied username and password. Then we get the information 
        /// we need (local DB name, host and my record) and then log off.
        /// </summary>
        public override DBLoginInfo GetDBLoginInfo(DBCredentials dbCredentials, ref string errorMessage)
        {
            log.Info("GetDBLoginInfo");
            string sDbFullPath = dbCredentials.DBFileNameFullPath;
            string sUserName = dbCredentials.UserName;
            string sUserPassword = dbCredentials.Password;
            DBLoginInfo dbLoginInfo = null;
            ActFramework objACTSDKGateway = null;

            log.Debug("\tDatabaseFullPath:" + sDbFullPath);
            log.Debug("\tUserName:" + sUserName);

            try
            {
                // A private ActFramework keeps this logon separate from the gateway's own session.
                // Logon exceptions from logOn propagate to the caller after the finally block.
                objACTSDKGateway = new ActFramework();
                logOn(objACTSDKGateway,sUserName,sUserPassword,sDbFullPath);
                Contact myContact = objACTSDKGateway.Contacts.GetMyRecord();
                dbLoginInfo = new DBLoginInfo();
                dbLoginInfo.CurrentHost = objACTSDKGateway.CurrentHost;
                dbLoginInfo.CurrentDatabase = objACTSDKGateway.CurrentDatabase;
                // Here the supplied path is stored as given, whereas the parameterless overload
                // stores the path with its extension changed to PAD.
                dbLoginInfo.CurrentDBFileName = sDbFullPath;
                dbLoginInfo.MyRecordID = myContact.ID.ToString();
                dbLoginInfo.MyRecordFullName = myContact.FullName;
            }
            finally
            {
                // Logs off the temporary session on success and on failure alike, then writes the
                // closing log line.
                if (objACTSDKGateway.IsLoggedOn)
                {
                    objACTSDKGateway.LogOff();
                }
                log.Info("/GetDBLoginInfo");
            }
             
            return dbLoginInfo;
        }

        public override DBLoginInfo GetLastLoginInfo()
        {
            DBLoginInfo lastLoginInfo = new DBLoginInfo();
            // Both values come from the Software\Act registry key, LastDBFileUsed and LastUser,
            // and are passed through GlobalUtils.returnIfExists.
            lastLoginInfo.CurrentDBFileName = GlobalUtils.returnIfExists(
                GlobalUtils.getRegistryValue(@"Software\Act","LastDBFileUsed"));
            lastLoginInfo.CurrentUserName = GlobalUtils.returnIfExists(
                                GlobalUtils.getRegistryValue(@"Software\Act","LastUser"));
            return lastLoginInfo;
        }

        private string GetCurrentUserID()
        {
            Contact myRecord = this.PELTERIAActFramework.Contacts.GetMyRecord();
            // Returns "" rather than null when the session has no My Record.
            if(myRecord!=null)
            {
                return myRecord.ID.ToString();
            }
            else
            {
                return "";
            }
        }

        public override string GetCurrentUserIDAndName(ref string name)
        {
            Contact myRecord = this.PELTERIAActFramework.Contacts.GetMyRecord();
            // When there is no My Record, name keeps whatever value the caller passed in and "" is
            // returned.
            if(myRecord!=null)
            {
                name = myRecord.FullName;
                return myRecord.ID.ToString();
            }
            else
            {
                return "";
            }
        }
        #endregion

        #region GroupsMembers

        /// <summary>
        /// Returns the first group whose Name equals the argument exactly. The seed from index 0 is
        /// never returned; with no match, or an empty list, the result is null.
        /// </summary>
        private Group GetActGroupIfExist(string sGroupName)
        {
            GroupList groupsCollection = this.PELTERIAActFramework.Groups.GetGroups(null);
            Group itemGroup = null;
            if (groupsCollection.Count!=0)
            {
                itemGroup = groupsCollection[0];
                for (int i = 0; i < groupsCollection.Count; i++)
                {
                    if(groupsCollection[i]!=null)
                    {
                        if (groupsCollection[i].Name == sGroupName)
                        {
                            itemGroup = (Group)groupsCollection[i];
                            return itemGroup;
                        }
                    }
                }
            }
            return null;
        }
        public override PELTERIAGroup InsertGroup(PELTERIAGroup pelteriaGroup)
        {
            log.Debug("Insert new group:"+pelteriaGroup.Name);
            string sName = pelteriaGroup.Name;
            string sDescription = pelteriaGroup.Description;

            // Searches for an existing group with the requested name before creating one. With
            // duplicates, the last match in the list is kept.
            GroupList groupsCollection = this.PELTERIAActFramework.Groups.GetGroups(null);
            Group resultGroup = null;
            if (groupsCollection.Count != 0)
            {
                resultGroup = groupsCollection[0];
                for (int i = 0; i < groupsCollection.Count; i++)
                {
                    if (groupsCollection[i] != null)
                    {
                        if (groupsCollection[i].Name == sName)
                        {
                            resultGroup = groupsCollection[i];
                        }
                    }
                }
            }
            log.Debug("Insert new group: after first if");
            // resultGroup starts as the first group, so the name has to be compared again. With
            // groups [A, B] and name "C", A is left and a new group is created; with name "A", the
            // existing A is reused.
            if (resultGroup == null || resultGroup.Name != sName)
            {
                // DI22671: Insert group is not working with ACT2008.
                // In ACT2008 we must call PELTERIAActFramework groups create group instead of PELTERIAActFramework.ActDatabase.
                resultGroup = this.PELTERIAActFramework.Groups.CreateGroup();
                resultGroup.Name = sName;
                // The description is written through the TBL_GROUP.DESCRIPTION field descriptor.
                // Update then stores the new group together with its name and description.
                MutableEntityFieldDescriptor mutDescriptorDescription = this.PELTERIAActFramework.GetFieldDescriptor("TBL_GROUP.DESCRIPTION",true);
                mutDescriptorDescription.SetValue(resultGroup,sDescription);
                resultGroup.Update();
            }
            log.Debug("/Insert new group");
            return this.CreatePELTERIAGroup(resultGroup);            
        }

        /// <summary>
        /// Finds or creates a group like the public InsertGroup and then places it under
        /// parentGroup. Here names are matched on each group's ToString() rather than on Name.
        /// </summary>
        private PELTERIAGroup InsertGroup(PELTERIAGroup pelteriaGroup, Group parentGroup)
        {
            log.Debug("Insert new group 2:" + pelteriaGroup.Name);
            string sName = pelteriaGroup.Name;
            string sDescription = pelteriaGroup.Description;

            GroupList groupsCollection = this.PELTERIAActFramework.Groups.GetGroups(null);
            Group resultGroup = null;
            if (groupsCollection.Count != 0)
            {
                resultGroup = groupsCollection[0];
                for (int i = 0; i < groupsCollection.Count; i++)
                {
                    if (groupsCollection[i] != null)
                    {
                        if (groupsCollection[i].ToString() == sName)
                        {
                            resultGroup = groupsCollection[i];
                        }
                    }
                }
            }

            if (resultGroup == null || resultGroup.ToString() != sName)
            {
                // DI22671: Insert group is not working with ACT2008.
                // In ACT2008 we must call PELTERIAActFramework groups create group instead of PELTERIAActFramework.ActDatabase.
                resultGroup = this.PELTERIAActFramework.Groups.CreateGroup();
                resultGroup.Name = sName;
                resultGroup.SetParent(parentGroup);
                MutableEntityFieldDescriptor mutDescriptorDescription = 
                    this.PELTERIAActFramework.GetFieldDescriptor("TBL_GROUP.DESCRIPTION", true);
                mutDescriptorDescription.SetValue(resultGroup, sDescription);
                resultGroup.Update();
            }
            // Runs for found and new groups alike, so an existing group with the same name is
            // moved under parentGroup and saved again.
            resultGroup.SetParent(parentGroup);
            resultGroup.Update();
            
            log.Debug("/Insert new group 2");
            return this.CreatePELTERIAGroup(resultGroup);
        }

      
        /// <summary>
        /// Gets an array of PELTERIAGroup objects to be used by the sync module
        /// </summary>
        /// <returns></returns>
        public override PELTERIAGroup[] GetPELTERIAGroupList()
        {
            log.Debug("Get PELTERIA Groups");
            ArrayList pelteriaGroups = new ArrayList();
            SyncError syncError = null;
            try
            {
                // Groups from getGroupsByHierarchyLevel("0") are sorted ascending with
                // ActGroupComparer before conversion, so the result keeps that order.
                ArrayList groups = getGroupsByHierarchyLevel("0");
                groups.Sort(new ActGroupComparer(SortDirection.Ascending));
                {
                    for (int i = 0; i < groups.Count; i++)
                    {
						Group group = (Group)groups[i];
                        PELTERIAGroup pelteriaGroup = this.CreatePELTERIAGroup(group);
                        // Groups that CreatePELTERIAGroup turns into null are left out of the
                        // result.
                        if(pelteriaGroup!=null)
                        {
                            pelteriaGroups.Add(pelteriaGroup);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                 // Unlike the other group readers, this one rethrows. The SyncError describing the
                 // failure travels inside ACTSDKGenericException, and GetPELTERIAUserList lets it
                 // propagate.
                 log.Warn("\tRetrieving group list failed: " + exc.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Error;
                syncError.Severity = SyncErrorSeverity.High;
                syncError.Category = SyncErrorCategory.DBGetGroupListFailed;
                syncError.ErrorMessage = exc.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAGroupList";
                syncError.DatabaseName = this.CurrentDatabaseName;
                syncError.DBUserName = this.CurrentUserName;
                throw new ACTSDKGenericException("GetPELTERIAGroupList: " + exc.Message, syncError,true);
            }
            log.Debug(string.Format("/Get PELTERIA Groups - count:{0}",pelteriaGroups.Count));
            return (PELTERIAGroup[])pelteriaGroups.ToArray(typeof(PELTERIAGroup));
        }

        public override PELTERIAGroup[] GetPELTERIAGroupList(string[] groupGUIDs)
        {
            ArrayList pelteriaGroups = new ArrayList();
            SyncError syncError = null;
            try
            {
                PELTERIAGroup pelteriaGroupItem;
                string guid = "";

                // Entries are resolved one at a time, and unresolved GUIDs are skipped, so the
                // result can be shorter than the input.
                for (int i = 0; i < groupGUIDs.Length; i++)
                {
                    guid = groupGUIDs[i];
                    // The token "-Auto-Sync-PELTERIA-" stands for the current user's own auto-sync
                    // group. It is resolved by name, as "-Auto-Sync-PELTERIA-" + My Record full name,
                    // because its GUID is not stored.
                    if (guid == "-Auto-Sync-PELTERIA-")
                    {//-Auto-Sync-PELTERIA-UserName
                        Contact myUser = this.PELTERIAActFramework.Contacts.GetMyRecord();
                        string groupName = "-Auto-Sync-PELTERIA-" + myUser.FullName;
                        pelteriaGroupItem = GetPELTERIAGroupByName(groupName);
                    }
                    else
                    {
                        pelteriaGroupItem = GetPELTERIAGroup(guid);
                    }
                    if(pelteriaGroupItem!=null)
                    {
                        pelteriaGroups.Add(pelteriaGroupItem);
                    }
                }
            }
            catch (Exception exc)
            {
                // The failure is logged but nothing is thrown. Groups resolved before the failure
                // are returned, and a null groupGUIDs array gives an empty result.
                log.Warn("\tRetrieving group list failed: " + exc.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Error;
                syncError.Severity = SyncErrorSeverity.High;
                syncError.Category = SyncErrorCategory.DBGetGroupListFailed;
                syncError.ErrorMessage = exc.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAGroupList";
                syncError.DatabaseName = this.CurrentDatabaseName;
                syncError.DBUserName = this.CurrentUserName;
            }
            return (PELTERIAGroup[])pelteriaGroups.ToArray(typeof(PELTERIAGroup));
        }

        public override PELTERIAGroup GetPELTERIAGroup(string groupGUID)
        {
            Group group;
            PELTERIAGroup pelteriaGroup = null;
            SyncError syncError = null;
            try
            {
                // Yields null both when no group has the GUID and when the lookup throws, since
                // the catch only logs.
                group = this.FindGroupByGuid(groupGUID);
                if (group != null)
                {
                    pelteriaGroup = this.CreatePELTERIAGroup(group);
                }
            }
            catch (Exception exc)
            {
                log.Warn("\tRetrieving group failed: " + exc.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Error;
                syncError.Severity = SyncErrorSeverity.High;
                syncError.Category = SyncErrorCategory.DBGetGroupListFailed;
                syncError.ErrorMessage = exc.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAGroup";
                syncError.DatabaseName = this.CurrentDatabaseName;
                syncError.DBUserName = this.CurrentUserName;
            }
            return pelteriaGroup;
        }
        /// <summary>
        /// Same contract as GetPELTERIAGroup, but looks the group up by exact name.
        /// </summary>
        private PELTERIAGroup GetPELTERIAGroupByName(string name)
        {
            Group group;
            PELTERIAGroup pelteriaGroup = null;
            SyncError syncError = null;
            try
            {
                group = this.FindGroupByName(name);
                if (group != null)
                {
                    pelteriaGroup = this.CreatePELTERIAGroup(group);
                }
            }
            catch (Exception exc)
            {
                log.Warn("\tRetrieving group failed: " + exc.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Error;
                syncError.Severity = SyncErrorSeverity.High;
                syncError.Category = SyncErrorCategory.DBGetGroupListFailed;
                syncError.ErrorMessage = exc.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAGroupByName";
                syncError.DatabaseName = this.CurrentDatabaseName;
                syncError.DBUserName = this.CurrentUserName;
            }
            return pelteriaGroup;
        }

        private Group FindGroupByGuid(string guid)
        {
            GroupList actGroups = this.PELTERIAActFramework.Groups.GetGroups(null);
            for (int i = 0; i < actGroups.Count; i++)
            {
                // An exact, case-sensitive string comparison with ID.ToString(), so the caller's
                // GUID text must be formatted the same way. The first match is returned.
                if (actGroups[i].ID.ToString().Equals(guid))
                {
                    return actGroups[i];
                }
            }
            return null;
        }
        private Group FindGroupByName(string name)
        {
            GroupList actGroups = this.PELTERIAActFramework.Groups.GetGroups(null);
            for (int i = 0; i < actGroups.Count; i++)
            {
                // Exact, case-sensitive name match returning the first group found.
                // GetPELTERIAGroupList uses it for the "-Auto-Sync-PELTERIA-" + full name group.
                if (actGroups[i].Name.ToString().Equals(name))
                {
                    return actGroups[i];
                }
            }
            return null;
        }
        
        #endregion

        #region Private utility methods
        private string[] CreateUserGuidsCollection(DTOFilter filter)
        {
            string[] userIDsCollection = null;
            int uidsIndex = 0;
            // With zero or one entry the filter is ignored and only the current user's ID is
            // returned, even when that single key names another user.
            if (filter.UserInfoList == null 
                || filter.UserInfoList.Keys.Count == 0 
                || filter.UserInfoList.Keys.Count == 1)
            {
                return new string[1]{this.CurrentUserID};
            }
            else
            {
                // With several entries, every key is copied in dictionary enumeration order. For
                // example, three keys give a three-element array.
                userIDsCollection = new string[filter.UserInfoList.Keys.Count];
                foreach (string userID in filter.UserInfoList.Keys)
                {
                    userIDsCollection[uidsIndex] = userID;
                    uidsIndex++;
                }
                return userIDsCollection;
            }
        }
      
        #endregion
    }
}
