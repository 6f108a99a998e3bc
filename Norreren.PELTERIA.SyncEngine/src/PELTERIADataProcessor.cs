using System;
using System.Collections;
using System.IO;
using System.Text;

using Norreren.Logging;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.ConfigurationManager;

namespace Norreren.PELTERIA.SyncEngine
{
    /// <summary>
    /// Glue between the database gateway, the sync log and PELTERIAXmlManager: collects the
    /// user's data, turns it into the Xml sent to mWare and back, applies the handheld's changes
    /// to the database and keeps the sync log in step. Each document is kept as a .tmp file in
    /// Upload\ (sent) or Download\ (received) until it is moved into Log\.
    /// </summary>
    public class PELTERIADataProcessor
    {
        private static ILogger log = LogManager.GetLogger("SyncEngine");

        private SyncLogger m_syncLogger;
        private PELTERIAXmlManager m_xmlManager = new PELTERIAXmlManager();

        private const string SentDataFile = @"Upload\userdata.tmp";
        private const string ConfigDataFile = @"Upload\configdata.tmp";
        private const string AcknowledgeDataFile = @"Upload\acknowledgedata.tmp";
        private const string ReceivedDataFile = @"Download\receiveddata.tmp";

        public PELTERIADataProcessor()
        {
        }

        public void SetSyncLogger(SyncLogger syncLogger)
        {
            m_syncLogger = syncLogger;
        }

        #region Xml

        public PELTERIAUserXmlData SerializeUserData(PELTERIADataHolder pelteriaDataHolder, SyncMode syncMode,
            PELTERIAPluginMode pluginMode, SyncConfig syncConfig, PELTERIAUser pelteriaUser, string pelteriaServer,
            string hasAllUsersData)
        {
            PELTERIAUserXmlData userXmlData = m_xmlManager.FormatUserDataAsXml(pelteriaDataHolder, hasAllUsersData,
                                                                                pluginMode, syncConfig, pelteriaUser);
            SetUserAndServer(userXmlData, pelteriaUser, pelteriaServer);
            userXmlData.ExecuteSyncMode = syncMode.ToString();
            WriteDataFile(SentDataFile, userXmlData.UserXmlData);
            return userXmlData;
        }

        public PELTERIADataHolder DeserializeUserData(PELTERIAUserXmlData userXmlData)
        {
            WriteDataFile(ReceivedDataFile, userXmlData.UserXmlData);
            return m_xmlManager.ReadContactPackages(userXmlData.UserXmlData);
        }

        public PELTERIAUserXmlData SerializeAcknowledgeUserData(PELTERIADataHolder pelteriaDataHolder,
            PELTERIAUser pelteriaUser, string pelteriaServer)
        {
            PELTERIAUserXmlData userXmlData = m_xmlManager.FormatAcknowledgeDataAsXml(pelteriaDataHolder, pelteriaUser);
            SetUserAndServer(userXmlData, pelteriaUser, pelteriaServer);
            WriteDataFile(AcknowledgeDataFile, userXmlData.UserXmlData);
            return userXmlData;
        }

        public PELTERIAUserXmlData PrepareConfigDataToSend(DTOSyncConfig dtoSyncConfig)
        {
            PELTERIAUserXmlData userXmlData = m_xmlManager.FormatConfigDataAsXml(dtoSyncConfig);
            WriteDataFile(ConfigDataFile, userXmlData.UserXmlData);
            return userXmlData;
        }

        public void MoveSentDataToLog()
        {
            MoveDataFileToLog(SentDataFile, "sent");
        }

        public void MoveReceivedDataToLog()
        {
            MoveDataFileToLog(ReceivedDataFile, "received");
        }

        public void MoveAcknowledgeDataToLog()
        {
            MoveDataFileToLog(AcknowledgeDataFile, "acknowledge");
        }

        public void MoveConfigDataToLog()
        {
            MoveDataFileToLog(ConfigDataFile, "config");
        }

        public void DeleteAcknowledgeDataToLog()
        {
            string fileName = GlobalUtils.getInstallDir() + AcknowledgeDataFile;
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        private void SetUserAndServer(PELTERIAUserXmlData userXmlData, PELTERIAUser pelteriaUser, string pelteriaServer)
        {
            userXmlData.URL = pelteriaServer;
            userXmlData.UserName = pelteriaUser.PELTERIAUserName;
            userXmlData.UserPassword = pelteriaUser.PELTERIAPassword.getDecryptedText();
        }

        private void WriteDataFile(string relativeName, string xml)
        {
            string fileName = GlobalUtils.getInstallDir() + relativeName;
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, xml, Encoding.UTF8);
        }

        private void MoveDataFileToLog(string relativeName, string kind)
        {
            string fileName = GlobalUtils.getInstallDir() + relativeName;
            if (!File.Exists(fileName))
            {
                return;
            }
            string logDir = GlobalUtils.getInstallDir() + @"Log\";
            Directory.CreateDirectory(logDir);
            File.Copy(fileName, logDir + kind + DateTime.Now.ToString("_yyyyMMdd_HHmmss_fff") + ".xml", true);
            File.Delete(fileName);
        }

        #endregion

        #region Database data

        /// <summary>
        /// Reads the user's contacts (with their activities, notes/histories, opportunities and
        /// secondary contacts) through the gateway. Returns [PELTERIADataHolder, DTOFilter].
        /// </summary>
        public ArrayList CreateUserSyncData(SyncMode syncMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser,
            ConfigurationMgr configMgr, DBGateway dbGateway)
        {
            ISyncFilter syncFilter = pelteriaUser;
            if (pelteriaUser.UseProfile)
            {
                syncFilter = pelteriaDBSettings.GetSyncProfileByID(pelteriaUser.SyncProfileID);
            }

            DTOFilter filter = CreateDTOFilter(syncMode, pelteriaUser, syncFilter, dbGateway);

            PELTERIAContact[] contacts = dbGateway.GetContacts(filter, ConfigurationMgr.IsSyncSecondaryContactsEnabled(),
                                                m_syncLogger, pelteriaUser.SyncClearedActivities,
                                                syncMode == SyncMode.SendAllData, pelteriaUser,
                                                pelteriaDBSettings.CurrentDatabase);

            PELTERIADataHolder pelteriaDataHolder = new PELTERIADataHolder();
            pelteriaDataHolder.ContactsList = contacts;
            pelteriaDataHolder.AccountTypeName = pelteriaUser.AccountTypeName;
            pelteriaDataHolder.SecurityPurchased = pelteriaUser.SecurityPurchased;

            ArrayList arrTypeData = new ArrayList();
            arrTypeData.Add(pelteriaDataHolder);
            arrTypeData.Add(filter);
            return arrTypeData;
        }

        private DTOFilter CreateDTOFilter(SyncMode syncMode, PELTERIAUser pelteriaUser, ISyncFilter syncFilter, DBGateway dbGateway)
        {
            DTOFilter filter = new DTOFilter();
            filter.MappedFieldsList = CreateMappedFieldsList(syncFilter);
            filter.OpportunityMappedFieldsList = CreateOpportunityMappedFieldsList(syncFilter);
            filter.LastSyncTime = pelteriaUser.LastTimeSync;
            filter.CurrentSyncTime = DateTime.Now;
            filter.IncludeAllContacts = syncFilter.SyncAllContacts;
            filter.Groups = dbGateway.GetPELTERIAGroupList(syncFilter.GroupsToSyncGUIDs == null ? new string[0] : syncFilter.GroupsToSyncGUIDs);
            if (filter.Groups == null)
            {
                filter.Groups = new PELTERIAGroup[0];
            }
            filter.ActivityStartTime = WindowDate(syncFilter.SyncActivitiesStarting.ToString(), DateTime.MinValue);
            filter.ActivityEndTime = WindowDate(syncFilter.SyncActivitiesEnding.ToString(), DateTime.MaxValue);
            filter.ActivityTypes = syncFilter.ActivityTypesToSync;
            filter.NHistoryTypes = syncFilter.NHTypesToSync == null ? new PELTERIANoteHistoryType[0] : syncFilter.NHTypesToSync;
            filter.HistoryNumber = Count(syncFilter.NumberHToSync.ToString());
            filter.NotesNumber = Count(syncFilter.NumberNToSync.ToString());
            filter.SendAllData = syncMode == SyncMode.SendAllData;
            filter.SyncClearedActivities = syncFilter.SyncClearedActivities;
            filter.SyncActivitiesFor = syncFilter.SyncActivitiesFor;
            filter.FilterByActivitiesStartDate = syncFilter.FilterByActivitesStartDate;
            filter.FilterActivitiesStartDate = syncFilter.FilterActivitiesStartDate;
            filter.FilterByOpenActivites = syncFilter.FilterByOpenActivites;
            if (syncFilter.UserInfoList != null)
            {
                foreach (DBUserInfo userInfo in syncFilter.UserInfoList)
                {
                    filter.UserInfoList[userInfo.UserID] = userInfo.UserName;
                }
            }
            if (syncFilter.OpportunityUserInfoList != null)
            {
                foreach (DBOpportunityUserInfo userInfo in syncFilter.OpportunityUserInfoList)
                {
                    filter.OpportunityUserInfoList[userInfo.UserID] = userInfo.UserName;
                }
            }
            // the user's own record is always one of the opportunity users, as the gateway's
            // activity users hold it (CreateUserGuidsCollection)
            string myRecordName = "";
            string myRecordID = dbGateway.GetCurrentUserIDAndName(ref myRecordName);
            filter.OpportunityUserInfoList[myRecordID] = myRecordName;
            filter.MaxContactsToSyncNo = ConfigDataValues.MaxContactsToSyncNo;
            filter.SyncActivities = syncFilter.SyncActivities;
            filter.AlwaysSyncContactsCreatedByPELTERIA = syncFilter.AlwaysSyncContactsCreatedByPELTERIA;
            filter.SyncSecondaryContacts = syncFilter.SyncSecondaryContacts;
            filter.SyncOpportunities = syncFilter.SyncOpportunities;
            filter.IsSyncingScopeChanged = pelteriaUser.IsSyncingScopeChanged;
            filter.AccountTypeName = syncFilter.AccountTypeName;
            filter.Processes = syncFilter.ProcessesToSync;
            filter.Statuses = syncFilter.StatusesToSync;
            return filter;
        }

        /// <summary>
        /// The number a NumberNToSync/NumberHToSync value names ("_5" is 5; None is 0).
        /// </summary>
        private static int Count(string name)
        {
            int count;
            return int.TryParse(name.TrimStart('_'), out count) ? count : 0;
        }

        /// <summary>
        /// The day a SyncStartBefore/SyncEndAfter value names, or the given date for "any".
        /// </summary>
        private static DateTime WindowDate(string name, DateTime any)
        {
            switch (name)
            {
                case "Yesterday": return DateTime.Today.AddDays(-1);
                case "LastWeek": return DateTime.Today.AddDays(-7);
                case "LastMonth": return DateTime.Today.AddMonths(-1);
                case "ThisDay": return DateTime.Today;
                case "Tomorrow": return DateTime.Today.AddDays(1);
                case "NextWeek": return DateTime.Today.AddDays(7);
                case "NextMonth": return DateTime.Today.AddMonths(1);
                default: return any;
            }
        }

        /// <summary>
        /// Handheld field name -> { database field name -> data type } for every mapped field.
        /// </summary>
        private SortedList CreateMappedFieldsList(ISyncFilter syncFilter)
        {
            SortedList mappedFieldsList = new SortedList();
            if (syncFilter.FieldInfoList != null)
            {
                foreach (PELTERIAFieldInfo fieldInfo in syncFilter.FieldInfoList)
                {
                    if (fieldInfo.IsMapped && !mappedFieldsList.ContainsKey(fieldInfo.HHName))
                    {
                        Hashtable field = new Hashtable();
                        field.Add(fieldInfo.DBName, fieldInfo.PELTERIADataType);
                        mappedFieldsList.Add(fieldInfo.HHName, field);
                    }
                }
            }
            return mappedFieldsList;
        }

        private SortedList CreateOpportunityMappedFieldsList(ISyncFilter syncFilter)
        {
            SortedList mappedFieldsList = new SortedList();
            if (syncFilter.OpportunityFieldInfoList != null)
            {
                foreach (PELTERIAOpportunityFieldInfo fieldInfo in syncFilter.OpportunityFieldInfoList)
                {
                    if (fieldInfo.IsMapped && !mappedFieldsList.ContainsKey(fieldInfo.HHName))
                    {
                        Hashtable field = new Hashtable();
                        field.Add(fieldInfo.DBName, fieldInfo.PELTERIADataType);
                        mappedFieldsList.Add(fieldInfo.HHName, field);
                    }
                }
            }
            return mappedFieldsList;
        }

        /// <summary>
        /// A full send presents every entity to the handheld as new; otherwise the update types
        /// the gateway derived from the sync log stand.
        /// </summary>
        public void SetUpdateTypeForEntities(SyncMode syncMode, PELTERIADataHolder pelteriaDataHolder, string userGUID,
            string dbName, bool isSync, bool syncClearedActivities, string pelteriaUserName)
        {
            if (syncMode != SyncMode.SendAllData || pelteriaDataHolder == null)
            {
                return;
            }
            foreach (PELTERIAContact contact in pelteriaDataHolder.ContactsList)
            {
                if (contact.UpdateType == PELTERIAEntity.UPDATETYPE_Ignore)
                {
                    continue;
                }
                contact.UpdateType = PELTERIAEntity.UPDATETYPE_New;
                foreach (PELTERIAEntity child in GetChildren(contact))
                {
                    child.UpdateType = PELTERIAEntity.UPDATETYPE_New;
                }
            }
        }

        /// <summary>
        /// Removes the entities marked to be ignored (update type I) from the holder.
        /// </summary>
        public void ClearIgnoredEntities(PELTERIADataHolder pelteriaDataHolder)
        {
            if (pelteriaDataHolder == null)
            {
                return;
            }
            ArrayList contacts = new ArrayList();
            foreach (PELTERIAContact contact in pelteriaDataHolder.ContactsList)
            {
                if (contact.UpdateType == PELTERIAEntity.UPDATETYPE_Ignore)
                {
                    continue;
                }
                contact.ActivityList = (PELTERIAActivity[])WithoutIgnored(contact.ActivityList, typeof(PELTERIAActivity));
                contact.NHistoryList = (PELTERIANoteHistory[])WithoutIgnored(contact.NHistoryList, typeof(PELTERIANoteHistory));
                contact.OpportunityList = (PELTERIAOpportunity[])WithoutIgnored(contact.OpportunityList, typeof(PELTERIAOpportunity));
                contact.SecondaryContactsList = (PELTERIASecondaryContact[])WithoutIgnored(contact.SecondaryContactsList, typeof(PELTERIASecondaryContact));
                contacts.Add(contact);
            }
            pelteriaDataHolder.ContactsList = (PELTERIAContact[])contacts.ToArray(typeof(PELTERIAContact));
        }

        private Array WithoutIgnored(PELTERIAEntity[] entities, Type type)
        {
            ArrayList kept = new ArrayList();
            if (entities != null)
            {
                foreach (PELTERIAEntity entity in entities)
                {
                    if (entity != null && entity.UpdateType != PELTERIAEntity.UPDATETYPE_Ignore)
                    {
                        kept.Add(entity);
                    }
                }
            }
            return kept.ToArray(type);
        }

        private ArrayList GetChildren(PELTERIAContact contact)
        {
            ArrayList children = new ArrayList();
            if (contact.ActivityList != null) children.AddRange(contact.ActivityList);
            if (contact.NHistoryList != null) children.AddRange(contact.NHistoryList);
            if (contact.SecondaryContactsList != null) children.AddRange(contact.SecondaryContactsList);
            if (contact.OpportunityList != null)
            {
                foreach (PELTERIAOpportunity opportunity in contact.OpportunityList)
                {
                    children.Add(opportunity);
                    if (opportunity.OpportunityProductList != null) children.AddRange(opportunity.OpportunityProductList);
                }
            }
            return children;
        }

        #endregion

        #region Applying the handheld's changes

        /// <summary>
        /// Writes the contacts and child records received from mWare into the database: N inserts,
        /// M updates, D deletes; a U contact only carries child records.
        /// </summary>
        public void ApplyUpdatesFromMWare(bool enableGenericCommand, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser,
            PELTERIADataHolder pelteriaSendDataHolder, PELTERIADataHolder pelteriaReceivedDataHolder, DBGateway dbGateway)
        {
            if (pelteriaReceivedDataHolder == null || pelteriaReceivedDataHolder.ContactsList.Length == 0)
            {
                return;
            }
            ISyncFilter syncFilter = pelteriaUser;
            if (pelteriaUser.UseProfile)
            {
                syncFilter = pelteriaDBSettings.GetSyncProfileByID(pelteriaUser.SyncProfileID);
            }
            SortedList mappedFieldsList = CreateMappedFieldsList(syncFilter);
            SortedList oppMappedFieldsList = CreateOpportunityMappedFieldsList(syncFilter);
            PELTERIAGroup groupForNewContacts = null;
            if (syncFilter.GroupForNewContactsGUID != null && syncFilter.GroupForNewContactsGUID != "")
            {
                groupForNewContacts = dbGateway.GetPELTERIAGroup(syncFilter.GroupForNewContactsGUID);
            }

            // Contacts created on the handheld are marked in the database's IsCreatedByPELTERIA
            // field, which is added to the contact table when missing.
            foreach (PELTERIAContact contact in pelteriaReceivedDataHolder.ContactsList)
            {
                if (contact.UpdateType == PELTERIAEntity.UPDATETYPE_New)
                {
                    dbGateway.AddIsCreatedByPELTERIAFieldToContactTable();
                    break;
                }
            }

            for (int i = 0; i < pelteriaReceivedDataHolder.ContactsList.Length; i++)
            {
                PELTERIAContact contact = pelteriaReceivedDataHolder.ContactsList[i];
                try
                {
                    switch (contact.UpdateType)
                    {
                        case PELTERIAEntity.UPDATETYPE_New:
                            dbGateway.InsertContact(ref contact, groupForNewContacts, mappedFieldsList);
                            break;
                        case PELTERIAEntity.UPDATETYPE_Modified:
                            dbGateway.UpdateContact(ref contact, mappedFieldsList);
                            break;
                        case PELTERIAEntity.UPDATETYPE_Deleted:
                            dbGateway.DeleteContact(contact);
                            continue;
                    }
                    pelteriaReceivedDataHolder.ContactsList[i] = contact;
                    ApplyChildren(enableGenericCommand, pelteriaUser, contact, oppMappedFieldsList, dbGateway);
                    if (pelteriaSendDataHolder != null && IsCreatedOnHandheld(contact))
                    {
                        AddToSendData(pelteriaSendDataHolder, contact);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Applying the updates of contact " + contact.ID + " failed", ex);
                    SyncError syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Continuum;
                    syncError.Severity = SyncErrorSeverity.Medium;
                    syncError.Category = SyncErrorCategory.ApplyUpdatesFromMWareFailed;
                    syncError.ErrorMessage = ex.Message;
                    syncError.ClassName = "PELTERIADataProcessor";
                    syncError.MethodName = "ApplyUpdatesFromMWare";
                    syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    syncError.DBUserName = pelteriaUser.DBUserName;
                }
            }
        }

        private void ApplyChildren(bool enableGenericCommand, PELTERIAUser pelteriaUser, PELTERIAContact contact,
            SortedList oppMappedFieldsList, DBGateway dbGateway)
        {
            if (contact.ActivityList != null)
            {
                for (int i = 0; i < contact.ActivityList.Length; i++)
                {
                    PELTERIAActivity activity = contact.ActivityList[i];
                    if (activity.UpdateType == PELTERIAEntity.UPDATETYPE_New)
                        dbGateway.InsertActivity(ref activity, contact, pelteriaUser.AccountTypeName);
                    else if (activity.UpdateType == PELTERIAEntity.UPDATETYPE_Modified)
                        dbGateway.UpdateActivity(ref activity, contact, pelteriaUser.AccountTypeName);
                    else if (activity.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                        dbGateway.DeleteActivity(activity, contact.ID);
                    contact.ActivityList[i] = activity;
                }
            }
            if (contact.NHistoryList != null)
            {
                for (int i = 0; i < contact.NHistoryList.Length; i++)
                {
                    PELTERIANoteHistory noteHistory = contact.NHistoryList[i];
                    if (noteHistory.UpdateType == PELTERIAEntity.UPDATETYPE_New)
                        dbGateway.InsertNoteHistory(ref noteHistory, contact);
                    else if (noteHistory.UpdateType == PELTERIAEntity.UPDATETYPE_Modified)
                        dbGateway.UpdateNoteHistory(ref noteHistory, contact);
                    else if (noteHistory.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                        dbGateway.DeleteNoteHistory(noteHistory, contact);
                    contact.NHistoryList[i] = noteHistory;
                }
            }
            if (contact.OpportunityList != null)
            {
                for (int i = 0; i < contact.OpportunityList.Length; i++)
                {
                    PELTERIAOpportunity opportunity = contact.OpportunityList[i];
                    if (opportunity.UpdateType == PELTERIAEntity.UPDATETYPE_New)
                        dbGateway.InsertOpportunity(ref opportunity, contact, oppMappedFieldsList);
                    else if (opportunity.UpdateType == PELTERIAEntity.UPDATETYPE_Modified)
                        dbGateway.UpdateOpportunity(ref opportunity, contact, oppMappedFieldsList);
                    else if (opportunity.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                    {
                        dbGateway.DeleteOpportunity(opportunity, contact);
                        continue;
                    }
                    contact.OpportunityList[i] = opportunity;
                    if (opportunity.OpportunityProductList == null)
                    {
                        continue;
                    }
                    for (int j = 0; j < opportunity.OpportunityProductList.Length; j++)
                    {
                        PELTERIAOpportunityProduct product = opportunity.OpportunityProductList[j];
                        if (product.UpdateType == PELTERIAEntity.UPDATETYPE_New)
                            dbGateway.InsertOpportunityProduct(ref product, opportunity, contact);
                        else if (product.UpdateType == PELTERIAEntity.UPDATETYPE_Modified)
                            dbGateway.UpdateOpportunityProduct(ref product, opportunity, contact);
                        else if (product.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                            dbGateway.DeleteOpportunityProduct(product, opportunity, contact);
                        opportunity.OpportunityProductList[j] = product;
                    }
                }
            }
            if (enableGenericCommand && contact.SecondaryContactsList != null)
            {
                foreach (PELTERIASecondaryContact secondaryContact in contact.SecondaryContactsList)
                {
                    if (secondaryContact.UpdateType == PELTERIAEntity.UPDATETYPE_New)
                        dbGateway.InsertSecondaryContact(secondaryContact, contact);
                    else if (secondaryContact.UpdateType == PELTERIAEntity.UPDATETYPE_Modified)
                        dbGateway.UpdateSecondaryContact(secondaryContact, contact);
                    else if (secondaryContact.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                        dbGateway.DeleteSecondaryContact(secondaryContact, contact);
                }
            }
        }

        /// <summary>
        /// True when the contact or one of its records came new from the handheld (has a BBID):
        /// the handheld learns the database IDs given to them only from the next upload.
        /// </summary>
        private bool IsCreatedOnHandheld(PELTERIAContact contact)
        {
            if (contact.BBID != -1)
            {
                return true;
            }
            foreach (PELTERIAEntity child in GetChildren(contact))
            {
                if (child.BBID != -1)
                {
                    return true;
                }
            }
            return false;
        }

        private void AddToSendData(PELTERIADataHolder pelteriaSendDataHolder, PELTERIAContact contact)
        {
            foreach (PELTERIAContact sent in pelteriaSendDataHolder.ContactsList)
            {
                if (sent.ID == contact.ID)
                {
                    return;
                }
            }
            ArrayList contacts = new ArrayList(pelteriaSendDataHolder.ContactsList);
            contacts.Add(contact);
            pelteriaSendDataHolder.ContactsList = (PELTERIAContact[])contacts.ToArray(typeof(PELTERIAContact));
        }

        #endregion

        #region Sync log

        /// <summary>
        /// Removes everything logged for the user in the database (send all data, erase).
        /// </summary>
        public void ClearSyncLoggerForUser(string dbName, PELTERIAUser pelteriaUser, bool deleteUserGUID, bool syncSecondaryContacts)
        {
            if (m_syncLogger.IsUserGUIDExist(pelteriaUser.ID, dbName, pelteriaUser.PELTERIAUserName) == -1)
            {
                return;
            }
            m_syncLogger.DeleteALLDataForUser(pelteriaUser.ID, dbName, deleteUserGUID, syncSecondaryContacts,
                                                pelteriaUser.PELTERIAUserName);
        }

        /// <summary>
        /// Logs every entity of a full send, in the batched form of the sync logger.
        /// </summary>
        public void PopulateSyncLogger(string dbName, string userGUID, PELTERIADataHolder pelteriaDataHolder, string pelteriaUserName)
        {
            EnsureUserLogged(dbName, userGUID, pelteriaUserName);
            PELTERIAContact[] contacts = pelteriaDataHolder.ContactsList;
            for (int i = 0; i < contacts.Length; i++)
            {
                PELTERIAContact contact = contacts[i];
                if (contact.ActivityList != null)
                {
                    foreach (PELTERIAActivity activity in contact.ActivityList)
                    {
                        m_syncLogger.AddActivitiesToHashtable(activity.ID, contact.ID, IsCleared(activity));
                    }
                }
                if (contact.NHistoryList != null)
                {
                    foreach (PELTERIANoteHistory noteHistory in contact.NHistoryList)
                    {
                        m_syncLogger.AddNHToHashtable(noteHistory.ID, contact.ID);
                    }
                }
                if (contact.OpportunityList != null)
                {
                    foreach (PELTERIAOpportunity opportunity in contact.OpportunityList)
                    {
                        m_syncLogger.AddOpportunitiesToHashtable(opportunity.ID, contact.ID);
                        if (opportunity.OpportunityProductList != null)
                        {
                            foreach (PELTERIAOpportunityProduct product in opportunity.OpportunityProductList)
                            {
                                m_syncLogger.AddOpportunityProductsToHashtable(product.ID, opportunity.ID, contact.ID);
                            }
                        }
                    }
                }
                if (contact.SecondaryContactsList != null)
                {
                    foreach (PELTERIASecondaryContact secondaryContact in contact.SecondaryContactsList)
                    {
                        m_syncLogger.AddSecondaryContactsToHashtable(secondaryContact.ID, contact.ID);
                    }
                }
                m_syncLogger.InsertContactGUIDForSendAllData(contact.ID, userGUID, dbName, pelteriaUserName, i == contacts.Length - 1);
            }
        }

        /// <summary>
        /// Brings the sync log in line with a holder that was sent (or received and applied):
        /// new entities are logged, deleted ones removed.
        /// </summary>
        public void UpdateSyncLogger(HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, PELTERIADataHolder pelteriaDataHolder,
            DBGateway dbGateway, DTOFilter filter, SyncLogger syncLogger, bool isReceivedData)
        {
            string db = pelteriaDBSettings.CurrentDatabase;
            string user = pelteriaUser.ID;
            string name = pelteriaUser.PELTERIAUserName;
            EnsureUserLogged(db, user, name);

            foreach (PELTERIAContact contact in pelteriaDataHolder.ContactsList)
            {
                string cid = contact.ID;
                if (cid == "" || contact.UpdateType == PELTERIAEntity.UPDATETYPE_Ignore)
                {
                    continue;
                }
                if (contact.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                {
                    if (syncLogger.IsContactGUIDExist(cid, user, db, name) != -1)
                    {
                        syncLogger.DeleteAllDataForContact(cid, user, db, ConfigurationMgr.IsSyncSecondaryContactsEnabled(), name);
                        syncLogger.DeleteContactGUID(cid, user, db, name);
                    }
                    continue;
                }
                if (syncLogger.IsContactGUIDExist(cid, user, db, name) == -1)
                {
                    syncLogger.InsertContactGUID(cid, user, db, name);
                }
                if (contact.ActivityList != null)
                {
                    foreach (PELTERIAActivity activity in contact.ActivityList)
                    {
                        if (activity.ID == "") continue;
                        bool exists = syncLogger.IsActivityGUIDExist(activity.ID, cid, user, db, name) != -1;
                        if (activity.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                        {
                            if (exists) syncLogger.DeleteActivityGUID(activity.ID, cid, user, db, name);
                        }
                        else if (!exists)
                        {
                            syncLogger.InsertActivityGUID(activity.ID, IsCleared(activity), cid, user, db, name);
                        }
                        else
                        {
                            syncLogger.UpdateActivityClearGUID(activity.ID, IsCleared(activity), cid, user, db, name);
                        }
                    }
                }
                if (contact.NHistoryList != null)
                {
                    foreach (PELTERIANoteHistory noteHistory in contact.NHistoryList)
                    {
                        if (noteHistory.ID == "") continue;
                        bool exists = syncLogger.IsNHistoryGUIDExist(noteHistory.ID, cid, user, db, name) != -1;
                        if (noteHistory.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                        {
                            if (exists) syncLogger.DeleteNHistoryGUID(noteHistory.ID, cid, user, db, name);
                        }
                        else if (!exists)
                        {
                            syncLogger.InsertNHistoryGUID(noteHistory.ID, cid, user, db, name);
                        }
                    }
                }
                if (contact.OpportunityList != null)
                {
                    foreach (PELTERIAOpportunity opportunity in contact.OpportunityList)
                    {
                        if (opportunity.ID == "") continue;
                        bool exists = syncLogger.IsOpportunityGUIDExist(opportunity.ID, cid, user, db, name) != -1;
                        if (opportunity.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                        {
                            if (exists)
                            {
                                syncLogger.DeleteOpportunityProducts(opportunity.ID, cid, user, db, name);
                                syncLogger.DeleteOpportunityGUID(opportunity.ID, cid, user, db, name);
                            }
                            continue;
                        }
                        if (!exists)
                        {
                            syncLogger.InsertOpportunityGUID(opportunity.ID, cid, user, db, name);
                        }
                        if (opportunity.OpportunityProductList == null) continue;
                        foreach (PELTERIAOpportunityProduct product in opportunity.OpportunityProductList)
                        {
                            if (product.ID == "") continue;
                            bool productExists = syncLogger.IsOpportunityProductGUIDExist(product.ID, opportunity.ID, cid, user, db, name) != -1;
                            if (product.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                            {
                                if (productExists) syncLogger.DeleteOpportunityProductGUID(product.ID, opportunity.ID, cid, user, db, name);
                            }
                            else if (!productExists)
                            {
                                syncLogger.InsertOpportunityProductGUID(product.ID, opportunity.ID, cid, user, db, name);
                            }
                        }
                    }
                }
                if (contact.SecondaryContactsList != null)
                {
                    foreach (PELTERIASecondaryContact secondaryContact in contact.SecondaryContactsList)
                    {
                        if (secondaryContact.ID == "") continue;
                        bool exists = syncLogger.IsSecondaryContactGUIDExist(secondaryContact.ID, cid, user, db, name) != -1;
                        if (secondaryContact.UpdateType == PELTERIAEntity.UPDATETYPE_Deleted)
                        {
                            if (exists) syncLogger.DeleteSecondaryContactGUID(secondaryContact.ID, cid, user, db, name);
                        }
                        else if (!exists)
                        {
                            syncLogger.InsertSecondaryContactGUID(secondaryContact.ID, cid, user, db, name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the gateway which logged entities are gone from the database and adds them to the
        /// holder as deletes (a contact still present carries its deleted children as a U
        /// contact). Their log entries are removed.
        /// </summary>
        public void DetectDeletedEntities(PELTERIAUser pelteriaUser, PELTERIADataHolder pelteriaDataHolder,
            HHCDBSettings pelteriaDBSettings, DBGateway dbGateway, DTOFilter filter)
        {
            string db = pelteriaDBSettings.CurrentDatabase;
            string user = pelteriaUser.ID;
            string name = pelteriaUser.PELTERIAUserName;
            if (m_syncLogger.IsUserGUIDExist(user, db, name) == -1)
            {
                return;
            }
            ArrayList contacts = new ArrayList(pelteriaDataHolder.ContactsList);
            string[] contactGUIDs = m_syncLogger.GetContactGUIDs(user, db, name);
            if (contactGUIDs == null || contactGUIDs.Length == 0)
            {
                return;
            }

            // Notes and histories are looked up without the sync's date window: one dated before
            // the last sync still exists and must not be reported deleted.
            DTOFilter noteHistoryFilter = new DTOFilter();
            noteHistoryFilter.Visibility = filter.Visibility;
            noteHistoryFilter.NHistoryTypes = filter.NHistoryTypes;

            ArrayList deletedContactGUIDs = new ArrayList();
            PELTERIAContact[] deletedContacts = dbGateway.GetDeletedContacts(contactGUIDs);
            if (deletedContacts != null)
            {
                foreach (PELTERIAContact deleted in deletedContacts)
                {
                    if (deleted == null) continue;
                    deleted.UpdateType = PELTERIAEntity.UPDATETYPE_Deleted;
                    contacts.Add(deleted);
                    deletedContactGUIDs.Add(deleted.ID);
                    m_syncLogger.DeleteAllDataForContact(deleted.ID, user, db, ConfigurationMgr.IsSyncSecondaryContactsEnabled(), name);
                    m_syncLogger.DeleteContactGUID(deleted.ID, user, db, name);
                }
            }

            foreach (string contactGUID in contactGUIDs)
            {
                if (deletedContactGUIDs.Contains(contactGUID))
                {
                    continue;
                }
                ArrayList activities = new ArrayList();
                ArrayList noteHistories = new ArrayList();
                ArrayList opportunities = new ArrayList();
                ArrayList secondaryContacts = new ArrayList();

                string[] activityGUIDs = m_syncLogger.GetActivityGUIDs(contactGUID, user, db, name);
                if (activityGUIDs != null && activityGUIDs.Length > 0)
                {
                    PELTERIAActivity[] cleared = null;
                    PELTERIAActivity[] deleted = dbGateway.GetDeletedAndClearedActivities(contactGUID, user, activityGUIDs,
                                                                                ref cleared, pelteriaUser.AccountTypeName);
                    if (deleted != null)
                    {
                        foreach (PELTERIAActivity activity in deleted)
                        {
                            if (activity == null) continue;
                            activity.UpdateType = PELTERIAEntity.UPDATETYPE_Deleted;
                            activities.Add(activity);
                            m_syncLogger.DeleteActivityGUID(activity.ID, contactGUID, user, db, name);
                        }
                    }
                }
                string[] noteHistoryGUIDs = m_syncLogger.GetNHistoryGUIDs(contactGUID, user, db, name);
                if (noteHistoryGUIDs != null && noteHistoryGUIDs.Length > 0)
                {
                    PELTERIANoteHistory[] deleted = dbGateway.GetDeletedNoteHistories(contactGUID, noteHistoryGUIDs, noteHistoryFilter);
                    if (deleted != null)
                    {
                        foreach (PELTERIANoteHistory noteHistory in deleted)
                        {
                            if (noteHistory == null) continue;
                            noteHistory.UpdateType = PELTERIAEntity.UPDATETYPE_Deleted;
                            noteHistories.Add(noteHistory);
                            m_syncLogger.DeleteNHistoryGUID(noteHistory.ID, contactGUID, user, db, name);
                        }
                    }
                }
                string[] opportunityGUIDs = m_syncLogger.GetOpportunityGUIDs(contactGUID, user, db, name);
                if (opportunityGUIDs != null && opportunityGUIDs.Length > 0)
                {
                    PELTERIAOpportunity[] deleted = dbGateway.GetDeletedOpportunities(contactGUID, opportunityGUIDs);
                    if (deleted != null)
                    {
                        foreach (PELTERIAOpportunity opportunity in deleted)
                        {
                            if (opportunity == null) continue;
                            opportunity.UpdateType = PELTERIAEntity.UPDATETYPE_Deleted;
                            opportunities.Add(opportunity);
                            m_syncLogger.DeleteOpportunityProducts(opportunity.ID, contactGUID, user, db, name);
                            m_syncLogger.DeleteOpportunityGUID(opportunity.ID, contactGUID, user, db, name);
                        }
                    }
                }
                if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
                {
                    string[] secondaryContactGUIDs = m_syncLogger.GetSecondaryContactGUIDs(contactGUID, user, db, name);
                    if (secondaryContactGUIDs != null && secondaryContactGUIDs.Length > 0)
                    {
                        PELTERIASecondaryContact[] deleted = dbGateway.GetDeletedSecondaryContacts(contactGUID, secondaryContactGUIDs);
                        if (deleted != null)
                        {
                            foreach (PELTERIASecondaryContact secondaryContact in deleted)
                            {
                                if (secondaryContact == null) continue;
                                secondaryContact.UpdateType = PELTERIAEntity.UPDATETYPE_Deleted;
                                secondaryContacts.Add(secondaryContact);
                                m_syncLogger.DeleteSecondaryContactGUID(secondaryContact.ID, contactGUID, user, db, name);
                            }
                        }
                    }
                }
                if (activities.Count + noteHistories.Count + opportunities.Count + secondaryContacts.Count == 0)
                {
                    continue;
                }

                PELTERIAContact contact = null;
                foreach (PELTERIAContact sent in contacts)
                {
                    if (sent.ID == contactGUID) contact = sent;
                }
                if (contact == null)
                {
                    contact = new PELTERIAContact();
                    contact.ID = contactGUID;
                    contact.UpdateType = PELTERIAEntity.UPDATETYPE_UnModified;
                    contacts.Add(contact);
                }
                contact.ActivityList = (PELTERIAActivity[])Joined(contact.ActivityList, activities, typeof(PELTERIAActivity));
                contact.NHistoryList = (PELTERIANoteHistory[])Joined(contact.NHistoryList, noteHistories, typeof(PELTERIANoteHistory));
                contact.OpportunityList = (PELTERIAOpportunity[])Joined(contact.OpportunityList, opportunities, typeof(PELTERIAOpportunity));
                contact.SecondaryContactsList = (PELTERIASecondaryContact[])Joined(contact.SecondaryContactsList, secondaryContacts, typeof(PELTERIASecondaryContact));
            }
            pelteriaDataHolder.ContactsList = (PELTERIAContact[])contacts.ToArray(typeof(PELTERIAContact));
        }

        private Array Joined(Array present, ArrayList added, Type type)
        {
            ArrayList all = new ArrayList();
            if (present != null) all.AddRange(present);
            all.AddRange(added);
            return all.ToArray(type);
        }

        private void EnsureUserLogged(string dbName, string userGUID, string pelteriaUserName)
        {
            if (m_syncLogger.IsDBExist(dbName) == -1)
            {
                m_syncLogger.InsertDatabase(dbName);
            }
            if (m_syncLogger.IsUserGUIDExist(userGUID, dbName, pelteriaUserName) == -1)
            {
                m_syncLogger.InsertUserGUID(userGUID, dbName, pelteriaUserName);
            }
        }

        private bool IsCleared(PELTERIAActivity activity)
        {
            string cleared = activity.getString("Cleared");
            return cleared != null && cleared.ToLower() == "true";
        }

        #endregion
    }
}
