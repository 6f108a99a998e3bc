using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

// This is for ACT Framework
using Act.Framework;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Contacts;
using Act.Framework.Opportunities;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Phones;
using Act.Shared.Collections;

using Norreren.PELTERIA.Shared;
using Resources = Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.Shared.Exceptions;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.Logging;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
    /// <summary>
    /// Provides implementation of DBGateway using the ACT SDK.
    /// </summary>
    public partial class ACTSDKGateway : DBGateway
    {
        #region Interface Implementation
        #region Public Methods
        /// <summary>
        /// Looks up one opportunity by its GUID string and returns the first match, or null when
        /// the framework finds none; a null or malformed string makes the Guid constructor throw
        /// before any lookup.
        /// </summary>
        private Opportunity GetActOpportunity(string oppGuid)
        {
            OpportunityList opportunities;

            
            // The framework lookup takes an array of IDs, so the single GUID is wrapped in a
            // one-element array.
            Guid[] opportunityIDs = new Guid[] { new Guid(oppGuid) };

            opportunities = PELTERIAActFramework.Opportunities.GetOpportunitiesByID(null, opportunityIDs);

            if (opportunities.Count != 0)
            {
                return opportunities[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Does an exact-match lookup on the FULLNAME column and returns the first result whose
        /// ContactType is Person; null or empty names short-circuit to null without querying.
        /// </summary>
        private Act.Framework.Contacts.Contact GetActContactByName(string fullName)
        {
            if ((fullName == null) || (fullName.Length == 0))
            {
                return null;
            }

            ContactList contacts;
            CriteriaColumn criteriaColumn;
            ContactLookup contactLookup;
            string tableName = GetTableName("FULLNAME");
            criteriaColumn = PELTERIAActFramework.Lookups.GetCriteriaColumn(tableName, "FULLNAME", true);
            contactLookup = PELTERIAActFramework.Lookups.LookupContactsReplace(fullName, OperatorEnum.Equals,
                criteriaColumn, true, true);
            contacts = contactLookup.GetContacts(null);
            
            if (contacts.Count != 0)
            {
                // Results that are not of type Person are skipped, so a name that matches only
                // other contact types yields null, the same as no match at all.
                for (int i = 0; i < contacts.Count; i++)
                {
                    if(contacts[i].ContactType.Equals(ContactType.Person))
                    {
                        return contacts[i];
                    }
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The result is the empty string, not null, when GetActContact returns null, so callers
        /// can use it directly as text.
        /// </summary>
        public override string GetContactFullName(string contactGuid)
        {
            Contact contact = null;
            string contactFullName = "";
 
            contact = GetActContact(contactGuid);

            if (contact != null)
                contactFullName = contact.FullName;

            return contactFullName;
        }

        /// <summary>
        /// Same pattern as GetActOpportunity: one GUID, first match or null, and the Guid
        /// constructor throws on a malformed string.
        /// </summary>
        private Group GetActGroup(string groupGuid)
        {
            GroupList groups;

            Guid[] groupIDs = new Guid[] { new Guid(groupGuid) };

            groups = PELTERIAActFramework.Groups.GetGroupsByID(null, groupIDs);

            if (groups.Count != 0)
            {
                return groups[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up groups whose TBL_GROUP.NAME equals the given name; when several groups share
        /// that name, only the first returned one is used.
        /// </summary>
        private Group GetActGroupByName(string groupName)
        {
            GroupFieldDescriptor fieldDescriptor = null;
            GroupLookup lookup = null;
            GroupList groupList = null;

            fieldDescriptor = PELTERIAActFramework.Groups.GetGroupFieldDescriptor("TBL_GROUP.NAME", true);

            lookup = PELTERIAActFramework.Lookups.LookupGroupsReplace(groupName, OperatorEnum.Equals, fieldDescriptor);
                
            groupList = lookup.GetGroups(null);

            if (groupList.Count != 0)
            {
             
                return groupList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Every string is converted before the single batched lookup, so one malformed GUID throws
        /// a FormatException and no contacts are fetched.
        /// </summary>
        private ContactList GetActContacts(string[] contactGuids)
        {
            ContactList contacts;
            Guid[] contactIDs = null;

            contactIDs = new Guid[contactGuids.Length];
            for (int i = 0; i < contactGuids.Length; i++)
            {
                contactIDs[i] = new Guid(contactGuids[i]);
            }

            contacts = PELTERIAActFramework.Contacts.GetContactsByID(null, contactIDs);

            return contacts;
        }

        /// <summary>
        /// Returns every contact for Visibility.All. Any other value runs a lookup for ISPRIVATE
        /// equal to false, so only non-private contacts are returned. Failures are logged and leave
        /// the list empty rather than throwing, and null entries are dropped.
        /// </summary>
        private ArrayList GetActContacts(Visibility visibility)
        {
     
#region Get GMContacts

            ContactList contacts = null;
            ArrayList contactArray = new ArrayList();

            SyncError syncError = null;

            try
            {
                if (visibility == Visibility.All)
                {
                    contacts = PELTERIAActFramework.Contacts.GetContacts(null);
                }
                else
                {
                    CriteriaColumn cc;
                    ContactLookup contactLookup;
                    ValueEnum value = ValueEnum.False;
                    string tableName = GetTableName("ISPRIVATE");
                    cc = PELTERIAActFramework.Lookups.GetCriteriaColumn(tableName, "ISPRIVATE", true);
                    contactLookup = PELTERIAActFramework.Lookups.LookupContactsReplace(value, OperatorEnum.Equals,cc, true, true);
                    contacts = contactLookup.GetContacts(null);
                }
            }
            catch (Exception e)
            {
                // When retrieval throws, contacts stays null, so the caller receives an empty
                // ArrayList.
                log.Warn("Retrieving contacts failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Partial;
                syncError.Category = SyncErrorCategory.DBGateway;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetActContacts";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }

            if(contacts != null)
            {
                for (int i = 0; i < contacts.Count; i++)
                {
                    if (contacts[i] != null)
                    {
                        contactArray.Add(contacts[i]);
                    }
                }
            }

#endregion

            return contactArray;
        }

        /// <summary>
        /// Builds the contact set for a sync. It resolves the selected groups and their subgroups,
        /// takes the union of their members, removes private contacts for a Public filter, and
        /// outside send-all mode finds the contacts the sync logger does not know. Null is returned
        /// when groups is null, and also when GetActGroups failed before creating its list.
        /// </summary>
        private ArrayList GetActContacts(PELTERIAGroup[] groups, DTOFilter filter, SyncLogger syncLogger, string userID, string dbName, bool isSendAllDataMode, string pelteriaUserName)
        {
            if (groups == null)
            {
                return null;
            }

            log.Info("GetActContacts ");
            ArrayList groupArray = GetActGroups(groups, filter);
 
            log.Info("groupArray retrieved ");

            ArrayList contactArray;

            if (groupArray != null)
            {
                contactArray = GetMemberContacts(groupArray);
            }
            else
            {
                return null;
            }
            
            // Only Visibility.Public removes anything here; another non-All value walks the list
            // without changing it.
            if (filter.Visibility != Visibility.All)
            {
                log.Info("GetActContacts visibility ");
                Contact contact;

                bool isPrivate;
                string isPrivateTableName = GetTableName("ISPRIVATE");

                for (int i = 0; i < contactArray.Count; i++)
                {
                    contact = (Contact)contactArray[i];
                    // The cast to bool throws if the stored value is null or not a boolean, and
                    // nothing in this method catches that.
                    isPrivate = (bool)contact.Fields[isPrivateTableName + ".ISPRIVATE", true];

                    if (filter.Visibility == Visibility.Public)
                    {
                        if (isPrivate)
                        {
                            // Decrementing i after RemoveAt makes the loop re-check the slot that
                            // the next element just moved into. For example, with [A private, B
                            // public], i=0 removes A, i becomes -1, and the increment brings it
                            // back to 0, where B is checked.
                            contactArray.RemoveAt(i);
                            i--;
                        }
                    }
                }
                log.Info("GetActContacts visibility end");
            }
            // do not filter contacts if we are sending all data
            if (!isSendAllDataMode)
            {
                log.Info("GetActContacts sync now ");

                // Getting updated contacts in database since last sync.
                ArrayList updatedContactsList = new ArrayList();
 
                // Contacts for which IsContactGUIDExist returns -1 are collected as new or
                // regrouped since the last sync; any other return value leaves a contact out of
                // this list.
                for (int i = 0; i < contactArray.Count; i++)
                {
                    Contact contact = (Contact)contactArray[i];
                    
                    if(syncLogger.IsContactGUIDExist(contact.ID.ToString(), userID, dbName, pelteriaUserName) == -1)
                    {
                        log.Debug("Contact doesn't exist or groups are updated: " + contact.FullName);
                        updatedContactsList.Add(contact);
                    }
                }

                log.Info("GetActContacts updated ");
                // When the syncing scope changed and some contacts are new, only those are
                // returned and m_isGroupUpdated is set. When the scope changed but none are new,
                // the full list is returned. For example, with 10 contacts of which 2 are unknown,
                // a changed scope returns the 2, and an unchanged scope returns all 10.
                if (filter.IsSyncingScopeChanged)
                {
                    log.Debug("Syncing scope is changed.");
                    if (updatedContactsList.Count > 0)
                    {
                        log.Debug("updatedContactsList not empty.");
                        m_isGroupUpdated = true;
                        return updatedContactsList;
                    }
                }
                else
                {
                    if (updatedContactsList.Count > 0)
                    {
                        log.Info("GetActContacts updated ");
                        // Keep existing contacts to group
                        for (int i = 0; i < updatedContactsList.Count; i++)
                        {
                            // With an unchanged scope, the new contacts are appended to the shared
                            // field while the full list is still returned; nothing in this method
                            // clears that field between calls.
                            m_ExistingContactsAddedToGroupArrayList.Add(updatedContactsList[i]);
                        }
                        log.Info("GetActContacts updated end");
                    }
                }
            }
            log.Info("/GetActContacts ");
            return contactArray;
        }

        /// <summary>
        /// Turns the PELTERIA group tree into Act groups. It collects unique GUIDs depth first,
        /// loads those groups, drops any with the current user's auto-sync group name, and then
        /// appends the group from PopulateAutoSyncGroup unless the filter is native and that group
        /// was not among those loaded.
        /// </summary>
        private ArrayList GetActGroups(PELTERIAGroup[] groups, DTOFilter filter)
        {

            ArrayList actGroupArray = new ArrayList();
            Guid[] groupIDs = null;
            Group group = null;
            GroupList actGroups = null;
            ArrayList actGroupList = null;
            SyncError syncError = null;
            string autoGroupName = "";

            try
            {
                for (int i = 0; i < groups.Length; i++)
                {
                    GetGroupGuidArray(groups[i], actGroupArray);
                }

                // With no GUIDs collected, groupIDs stays null and nothing is fetched, so
                // actGroups is null. The check at the end then adds the auto-sync group, and the
                // result holds only that group.
                if (actGroupArray.Count != 0)
                {
                    groupIDs = new Guid[actGroupArray.Count];
                    for (int j = 0; j < actGroupArray.Count; j++)
                    {
                        groupIDs[j] = new Guid((string)actGroupArray[j]);
                    }
                }

                if (groupIDs != null)
                {
                    actGroups = PELTERIAActFramework.Groups.GetGroupsByID(null, groupIDs);
                    // The auto-sync name is built from the full name of the user's own record,
                    // read through GetMyRecord.
                    autoGroupName = GetAutoSyncGroupName(PELTERIAActFramework.Contacts.GetMyRecord().FullName);
                }
                actGroupList = new ArrayList();

                if (actGroups != null)
                {
                    for (int i = 0; i < actGroups.Count; i++)
                    {
                        // Fetched groups with the auto-sync name are removed here, and the group
                        // from PopulateAutoSyncGroup is added separately below.
                        if ((actGroups[i] != null) && (actGroups[i].Name != autoGroupName))
                        {
                            actGroupList.Add(actGroups[i]);
                        }
                    }
                }

                group = PopulateAutoSyncGroup(filter);
                // Contains is checked against the fetched groups before the name filtering. For
                // native-type filters, the auto-sync group is added only when it was fetched as
                // one of the selected groups; for other account types it is added in every case.
                // It may be null, which GetMemberContacts ignores.
                if ((IsFilterNative(filter)) && (actGroups != null) && (!actGroups.Contains(group)))
                {
                    log.Info("Syncs to Native WM and auto sync group is not selected");
                }
                else
                {
                    actGroupList.Add(group);
                }
            }

            catch (Exception e)
            {
                // If the exception came before actGroupList was created, the method returns null;
                // if it came later, it returns the groups gathered so far.
                log.Warn("\tRetrieving groups failed: " + e.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Partial;
                syncError.Category = SyncErrorCategory.DBGetGroups;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetActGroups";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }

            return actGroupList;
        }
        #region Auto sync filter methods
        /// <summary>
        /// Six account types count as native: Native, AutoSync and BackUp, each with and without
        /// the HHCDB variant. A null AccountTypeName throws on Equals.
        /// </summary>
        private bool IsFilterNative(DTOFilter filter)
        {
            if (filter.AccountTypeName.Equals(AccountTypeName.Native) ||
                filter.AccountTypeName.Equals(AccountTypeName.NativeHHCDB) ||
                filter.AccountTypeName.Equals(AccountTypeName.AutoSync) ||
                filter.AccountTypeName.Equals(AccountTypeName.AutoSyncHHCDB) ||
                filter.AccountTypeName.Equals(AccountTypeName.BackUp) ||
                filter.AccountTypeName.Equals(AccountTypeName.BackUpHHCDB))
            {
                return true;
            }
            return false;
        }
        #endregion Auto sync filter methods

        #region AddFieldsToContactTable
        /// <summary>
        /// Turns the empty-string result of GetIsCreatedByPELTERIAName into null, so null means the
        /// custom field is missing from the database.
        /// </summary>
        private string GetIsCreatedByPELTERIARealName()
        {
            log.Debug("GetPELTERIACustomField");
            string isCreatedByPELTERIAName = GetIsCreatedByPELTERIAName("CUST_IsCreatedByPELTERIA");
            if (isCreatedByPELTERIAName != "")
            {
                return isCreatedByPELTERIAName;
            }


            log.Warn("\tCustom field IsCreatedByPELTERIA does not exist.");
            log.Debug("/GetPELTERIACustomField");

            return null;
        }

        /// <summary>
        /// This method adds a field called IsCreatedByPELTERIA to Contacts table. 
        /// </summary>
        public override void AddIsCreatedByPELTERIAFieldToContactTable()
        {
            // Creates the IsCreatedByPELTERIA checkbox field on contacts unless it already exists.
            // The database is locked with the Utility reason for the schema change and unlocked in
            // the finally block.
            log.Debug("\tAddFieldToContactTable");
            
            string fieldName = "IsCreatedByPELTERIA";


            try
            {
                string isCreatedByPELTERIAFieldName = GetIsCreatedByPELTERIARealName();


                if (isCreatedByPELTERIAFieldName != null)
                {
                    log.Debug("PELTERIACustomField: " + isCreatedByPELTERIAFieldName.ToString());
                    // Returning here still runs the finally block, which unlocks only when the
                    // lock flag is set.
                    return;
                }
      
                // The flag is set before LockDatabase is called, so the finally block also
                // attempts an unlock when LockDatabase itself throws.
                m_isDatabaseLockedByPELTERIA = true;

                DatabaseLockReason reason = DatabaseLockReason.Utility;
                PELTERIAActFramework.Database.LockDatabase(reason);

                FieldDescriptor fieldDescriptor = null;
                fieldDescriptor = new FieldDescriptor(fieldName, RecordType.Contact, FieldDataType.CheckBox);
                PELTERIAActFramework.Fields.Save(fieldDescriptor);

                fieldDescriptor.IsPrimary = false;
                fieldDescriptor.IsTracked = false;
                fieldDescriptor.AllowEmpty = false;

                log.Debug("\tField added to Contacts table: " + fieldName);
            }
            catch (Exception e)
            {
                log.Warn("\tRetrieving contact PELTERIA custom field failed:" + e.Message);
                // Any failure surfaces as PELTERIAException after the finally block has tried to
                // unlock.
                throw new PELTERIAException(e.Message);
            }
            finally
            {
                try
                {
                    if (m_isDatabaseLockedByPELTERIA)
                    {
                        PELTERIAActFramework.Database.UnlockDatabase();
                        // The flag is cleared only after a successful unlock; if UnlockDatabase
                        // throws, it stays true and a later pass through this finally block tries
                        // again.
                        m_isDatabaseLockedByPELTERIA = false;
                    }
                }
                catch (Exception ex)
                {
                    // We do not want to have an exception here because we are in a finally block
                    // while closing the locked connection.
                    log.Error("An error occurred while trying to unlock database.", ex);
                }
            }
            // Logged only after the field was created, because the early return and the rethrow
            // both leave before this line.
            log.Debug("\t/AddFieldToContactTable");
        }
        #endregion
        #endregion
        #region Private Helper Methods
        /// <summary>
        /// Merges the members of all groups into one list. The first non-null member list is copied
        /// as it is, and later groups add only non-null contacts that ArrayList.Contains does not
        /// already find. For example, groups {x, y} and {y, z} give [x, y, z].
        /// </summary>
        private ArrayList GetMemberContacts(ArrayList groupArray)
        {
            Group group;
            ContactList memberContacts;
            ArrayList contactArray = new ArrayList();

            log.Info("GetMemberContacts");

            for (int i = 0; i < groupArray.Count; i++)
            {
                group = (Group)groupArray[i];
                
                if (group != null)
                {
                    memberContacts = group.GetContacts(null);
                    if (memberContacts != null)
                    {
                        // While the merged list is still empty, whether because this is the first
                        // group or because earlier groups had no members, the whole member list is
                        // copied, including any null entries.
                        if (contactArray.Count == 0)
                        {
                            contactArray = new ArrayList(memberContacts);
                        }
                        else
                        {
                            for (int j = 0; j < memberContacts.Count; j++)
                            {
                                if ((memberContacts[j] != null) && !contactArray.Contains(memberContacts[j]))
                                {
                                    contactArray.Add(memberContacts[j]);
                                }
                            }
                        }
                    }
                }
            }
            log.Info("/GetMemberContacts");
            return contactArray;
        }

        /// <summary>
        /// Sets UpdateType to "N" (new), "M" (modified) or "U" (unchanged) from the CTime and ETime
        /// strings, the time window and whether the entity already exists in the database. A
        /// missing or unparsable time is caught and logged, and UpdateType is left as it was.
        /// </summary>
        private void SetUpdateType(PELTERIAEntity entity, DateTime lastSyncTime, DateTime currentSyncTime,
            bool isEntityExistInDatabase)
        {

            string cTime;
            string eTime;
            DateTime cDateTime, eDateTime;
            string firstName;

            SyncError syncError = null;

            try
            {
                if (entity == null)
                {
                    return;
                }

                cTime = (string)entity.Properties["CTime"];
                eTime = (string)entity.Properties["ETime"];
                firstName = (string)entity.Properties["FirstName"];
                cDateTime = DateTime.Parse(cTime);
                eDateTime = DateTime.Parse(eTime);

                // For example, with a window from 10:00 to 11:00, an entity created at 10:30 that
                // is not yet in the database is "N". One created at 09:00 and edited at 10:15 is
                // "M", and one created at 09:00 and edited at 09:30 is "U".
                if ((cDateTime.CompareTo(lastSyncTime) >= 0) && (cDateTime.CompareTo(currentSyncTime) < 0)
                    && (!isEntityExistInDatabase))
                {
                    entity.UpdateType = "N";
                }
                // custom fields are not added by PELTERIA to Native WM databases so we can't check that field
                // so we PELTERIASecondaryContact objects added to PELTERIA are considered new only if they do 
                // not exist in database
                else if ((entity is PELTERIASecondaryContact) && (!isEntityExistInDatabase))
                {
                    entity.UpdateType = "N";
                }
                else if ((eDateTime.CompareTo(lastSyncTime) >= 0) && (cDateTime.CompareTo(currentSyncTime) < 0))
                {
                    entity.UpdateType = "M";
                }
                else
                {
                    entity.UpdateType = "U";
                }
            }
            catch (Exception e)
            {
                log.Warn("\tSetting update type failed: " + e.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Partial;
                syncError.Category = SyncErrorCategory.DBGetGroups;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "SetUpdateType";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }
        }

        /// <summary>
        /// Walks a group and its subgroups depth first and appends each ID once, in first-visit
        /// order; IDs that are the empty string are skipped, and a null group adds nothing.
        /// </summary>
        private void GetGroupGuidArray(PELTERIAGroup group, ArrayList guidArray)
        {
            if (group != null)
            {
                if (!guidArray.Contains(group.ID) && group.ID != "")
                {
                    guidArray.Add(group.ID);
                }
                if (group.SubGroupList != null)
                {
                    for (int i = 0; i < group.SubGroupList.Count; i++)
                    {
                        GetGroupGuidArray((PELTERIAGroup)group.SubGroupList[i], guidArray);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a new contact to ACT database and then add it to related groups.
        /// </summary>
        /// <param name="pelteriaContact">The contact that should be added to ACT database.</param>
        /// <param name="pelteriaGroup">The group which the contact should be added to.</param>
        public override void InsertContact(ref PELTERIAContact pelteriaContact, PELTERIAGroup pelteriaGroup, SortedList mappedFieldsList)
        {
            // The new contact is filled in and saved by setContactProperties before it is linked
            // to a group. The contact is passed by reference because setContactProperties may set
            // its ID, UpdateType and IsCreatedByPELTERIA.
            log.Debug("InsertContact");
            Contact contact = PELTERIAActFramework.Contacts.CreateContact();

            setContactProperties(contact, pelteriaContact, mappedFieldsList);

            if (pelteriaGroup != null)
            {
                AppendContactToGroup(contact, pelteriaGroup);
            }
            log.Debug("/InsertContact");
        }

        /// <summary>
        /// Append contact to a group of ACT. If the group does not exists, a new one will be created.
        /// </summary>
        /// <param name="contact">The ACT contact that the PELTERIA contact maps to</param>
        /// <param name="pelteriaGroup">The group which the contact should be appended to.</param>
        private void AppendContactToGroup(Contact contact, PELTERIAGroup pelteriaGroup)
        {
            // Finds the target group by ID and creates it with the PELTERIA name and description
            // when it is missing. The ID must be a valid GUID string, because GetActGroup throws
            // on anything else before this fallback is reached.
            Group group = null;
            group = GetActGroup(pelteriaGroup.ID);
            if (group == null)
            {
                group = PELTERIAActFramework.Groups.CreateGroup();
                group.Name = pelteriaGroup.Name;
                MutableEntityFieldDescriptor groupDescription = PELTERIAActFramework.GetFieldDescriptor("TBL_GROUP.DESCRIPTION", true);
                groupDescription.SetValue(group, pelteriaGroup.Description);
            }
            ContactList contactList = PELTERIAActFramework.Contacts.GetContactAsContactList(contact);

            // A single Update call saves both a newly created group and the new static membership.
            group.AppendStaticContacts(contactList);
            group.Update();
        }

        /// <summary>
        /// Update an existing contact in ACT database.
        /// </summary>
        /// <param name="pelteriaContact">The contact that should be saved to ACT database.</param>
        public override void UpdateContact(ref PELTERIAContact pelteriaContact, SortedList mappedFieldsList)
        {
            // Writes incoming values only when the PELTERIA edit time is not older than the stored
            // EDITDATE, so the newer side wins. For example, ETime 12:00 against EDITDATE 11:30
            // writes, and ETime 11:00 leaves the stored contact as it is. A missing contact with
            // no ID is inserted without a group.
            Contact contact = GetActContact(pelteriaContact.ID);
            if (contact == null)
            {
                if ((pelteriaContact.ID == null) || (pelteriaContact.ID.Equals("")))
                {
                    InsertContact(ref pelteriaContact, null, mappedFieldsList);
                }
                else
                {
                    // Contact doesn't exist in ACT because it is private and the user might be a different one.
                    log.Warn("Contact has been deleted from database");
                }
                return;
            }
            else
            {
                string tableName = GetTableName("EDITDATE");

                object editDate = contact.Fields[tableName + ".EDITDATE", true];
                if (editDate != null)
                {
                    // The cast assumes that a non-null EDITDATE value is a DateTime and throws
                    // otherwise.
                    DateTime currentACTEditDate = (DateTime)editDate;
                    if ((pelteriaContact.ETime).CompareTo(currentACTEditDate) >= 0)
                    {
                        setContactProperties(contact, pelteriaContact, mappedFieldsList);
                    }
                }
                else
                {
                    // Without a stored edit date there is nothing to compare against, so the
                    // incoming values are written.
                    setContactProperties(contact, pelteriaContact, mappedFieldsList);
                }
            }
        }
        #endregion
        #region new
        /// <summary>
        /// Delete a contact from ACT database.
        /// </summary>
        /// <param name="pelteriaContact">The contact that should be deleted.</param>
        public override void DeleteContact(PELTERIAContact pelteriaContact)
        {
            // UpdateType is set to "D" even when the contact was not found, so a contact that no
            // longer exists in the database is still reported as deleted.
            Contact contact = GetActContact(pelteriaContact.ID);
            if (contact != null)
            {
                PELTERIAActFramework.Contacts.DeleteContact(contact);
            }
            pelteriaContact.UpdateType = "D";
        }
        #endregion
        /// <summary>
        /// Converts the value to the type the field expects before writing. Conversion errors, such
        /// as a non-numeric string for a number field, are thrown to setContactProperties, which
        /// logs them per field. Phone fields are handled separately by SetPhoneNumber.
        /// </summary>
        private void setContactProperty(Contact actContact, string dbName, object newValue, PELTERIADataType dataType)
        { 
            string tableName = GetTableName(dbName);
            
            ContactFieldDescriptor cDescriptor = PELTERIAActFramework.Contacts.GetContactFieldDescriptor(tableName + "." + dbName);

            if (IsNumberField(dataType))
            {
                cDescriptor.SetValue(actContact, Convert.ToInt32(newValue));
            }
            else if (IsDecimalField(dataType))
            {
                cDescriptor.SetValue(actContact, Convert.ToDecimal(newValue));
            }
            else if (IsDateTimeField(dataType))
            {
                cDescriptor.SetValue(actContact, GlobalUtils.ConvertFromACTDateFormat(newValue.ToString()));
            }
            else if (IsBooleanField(dataType))
            {
                cDescriptor.SetValue(actContact, Convert.ToBoolean(newValue));
            }
            else if (IsMemoField(dataType))
            { 
                // Check if not truncated
                string truncatedMessage = Resources.ResourceMgr.getResourceString("msg.data.truncated");
                string truncatedMessageReadOnly = Resources.ResourceMgr.getResourceString("msg.data.truncated.ro");
                // A memo value ending with either truncation message from the resources is not
                // written, so the stored full text is not replaced by a shortened copy.
                if (!(newValue.ToString().EndsWith(truncatedMessageReadOnly) || newValue.ToString().EndsWith(truncatedMessage)))
                {
                            cDescriptor.SetValue(actContact, newValue);   
                }
                else
                {
                    log.Warn("Cannot write the value - text is truncated!");
                }
            }
            else
            {
                cDescriptor.SetValue(actContact, newValue);
            }
        }

        /// <summary>
        /// Set the value for every mapped properties of a contact.
        /// </summary>
        /// <param name="contact">The ACT Contact object</param>
        /// <param name="pelteriaContact">The PELTERIA Contact object</param>
        private void setContactProperties(Contact contact, PELTERIAContact pelteriaContact,SortedList mappedFieldsList)
        {
            // Applies every PELTERIA property that resolves to a column and differs from the
            // stored value. First and last names are buffered in ContactNameParts, a failure on
            // one field is logged without stopping the others, and a single contact.Update() at
            // the end saves everything.
            string dbName = "";
            string newValString, currentValString;

            ContactNameParts CNameParts = new ContactNameParts();

            SyncError syncError = null;
            PELTERIADataType dataType = PELTERIADataType.String;
            // This will look that the contact is created by PELTERIA
            if (pelteriaContact.BBID != -1)
            {
                // Id will not be empty after the first sync because this contact is already stored
                // in HH.
                pelteriaContact.UpdateType = "U";
                // The ID is taken from the Act contact before any field is written, so a freshly
                // created contact reports its new GUID back through the ref parameter.
                pelteriaContact.ID = contact.ID.ToString();
                pelteriaContact.IsCreatedByPELTERIA = true;
            }

            IDictionaryEnumerator propertyEnumerator = pelteriaContact.Properties.GetEnumerator();

            while (propertyEnumerator.MoveNext())
            {
                String propName = (String)propertyEnumerator.Key;

                dbName = "";
                // IsCreatedByPELTERIA is not in the mapping list, so its column name is looked up
                // directly and always treated as a checkbox.
                if(propName.Equals("IsCreatedByPELTERIA"))
                {
                    // This is a special field outside of the mapping file and we need to find dbname for this field
                    // because this field is not included in the mapping file.
                    dbName = GetIsCreatedByPELTERIADbName();
                    // If the custom field is missing, GetIsCreatedByPELTERIADbName returns null,
                    // and the check below skips the property.
                    dataType = PELTERIADataType.CheckBox;
                }
                else
                {
                    // A property with no mapping entry leaves dbName empty and is skipped;
                    // dataType may still hold the previous property's type, but it is not used for
                    // a skipped property.
                    Hashtable content = (Hashtable)mappedFieldsList[propName];

                    if (content != null)
                    {
                        IDictionaryEnumerator fieldEnumerator;
                        fieldEnumerator = content.GetEnumerator();
                        while (fieldEnumerator.MoveNext())
                        {
                            // If a mapping entry holds several columns, the one enumerated last
                            // from the Hashtable is used.
                            dbName = (string)fieldEnumerator.Key;
                            dataType = (PELTERIADataType)fieldEnumerator.Value;
                        }

                    }
                }
                
                try
                {
                    if (dbName != null && !dbName.Equals(""))
                    {
                        object sValue = pelteriaContact.Properties[propName];
                        // A null property value throws here and is handled by the per-field catch.
                        String sNewValue = sValue.ToString();
                        // FIRSTNAME and LASTNAME are only recorded here, and updateNameParts
                        // applies them after the loop instead of writing them as ordinary fields.
                        if (!IsContactNamePartUpdated(dbName, sNewValue, ref CNameParts))
                        {
                            string fieldValue = GetPropertyForContact(contact, dbName, dataType, false);
                            
                            // Values are compared as strings in the form GetPropertyForContact
                            // produces, so phones compare as "[code]digits" and unchanged values
                            // cause no write.
                            if (!fieldValue.Equals(sNewValue))
                            {
                                if (IsPhoneField(dataType))
                                {
                                    SetPhoneNumber(contact, dbName, sNewValue);
                                }
                                else
                                {
                                    setContactProperty(contact, dbName, sValue, dataType);
                                }
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    string message = string.Format("Setting contact properties for field: {0} failed. Error is: {1}", propName, e.Message);

                    log.Warn(message);
                    
                    syncError = SyncErrorFactory.CreateSyncError();
                    
                    syncError.SyncStatus = SyncingStatus.Failed;
                    syncError.Severity = SyncErrorSeverity.Partial;
                    syncError.Category = SyncErrorCategory.DBSetContacts;
                    syncError.ErrorMessage = e.Message;
                    syncError.ClassName = "ACTSDKGateway";
                    syncError.MethodName = "setContactProperties";
                    syncError.DatabaseName = CurrentDatabaseName;
                    syncError.DBUserName = CurrentUserName;
                }
            }

            // Update name parts
            try
            {
                // Name-part errors are logged at Info level and ignored, so the contact is still
                // saved with its other fields.
                CNameParts.updateNameParts(contact);
                log.Info("\tName parts updated");
            }
            catch (Exception e)
            {
                log.Info("\tName parts not updated: " + e.Message);
            }

        
            // Unlike the per-field errors, an exception from Update is not caught here and reaches
            // the caller.
            contact.Update();
            log.Info("/Set contact properties for contact");
        }


        #region Private Helper Methods
        /// <summary>
        /// Returns the database name of the IsCreatedByPELTERIA column, or null with a warning when
        /// the field does not exist.
        /// </summary>
        private string GetIsCreatedByPELTERIADbName()
        {
            string isCreatedByPELTERIAName = "";

            isCreatedByPELTERIAName = GetIsCreatedByPELTERIARealName();
            if (isCreatedByPELTERIAName != null)
            {
                return isCreatedByPELTERIAName;
            }

            string message = string.Format("Contact field IsCreatedByPELTERIA does not exist.");
            log.Warn(message);

            SyncError syncError = SyncErrorFactory.CreateSyncError();

            syncError.SyncStatus = SyncingStatus.Failed;
            syncError.Severity = SyncErrorSeverity.Error;
            syncError.Category = SyncErrorCategory.DBException;
            syncError.ErrorMessage = message;
            syncError.ClassName = "ACTSDKGateway";
            syncError.MethodName = "GetIsCreatedByPELTERIADbName";
            syncError.DatabaseName = CurrentDatabaseName;
            syncError.DBUserName = CurrentUserName;
            return null;
        }

        
        
        /// <summary>
        /// Matches the column names exactly and with case, so only "FIRSTNAME" and "LASTNAME" are
        /// diverted into the name parts, and true means the value was buffered rather than written.
        /// </summary>
        private bool IsContactNamePartUpdated(string dbName, string sValue, ref ContactNameParts cNameParts)
        {
            if (dbName.Equals("FIRSTNAME"))
            {
                cNameParts.FirstName = sValue;
                return true;
            }
            else if (dbName.Equals("LASTNAME"))
            {
                cNameParts.LastName = sValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Failures are logged and rethrown as a plain Exception whose message starts with
        /// "GetPropertyForActiveContact: ".
        /// </summary>
        private string GetPropertyForActiveContact(string dbFieldName, PELTERIADataType dataType, Contact myRecord, bool isSampleData)
        {
            SyncError syncError = null;
            try
            {
                return GetPropertyForContact(myRecord, dbFieldName, dataType, isSampleData);
            }
            catch (Exception e)
            { 
                log.Warn("\tGetting contact properties failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Partial;
                syncError.Category = SyncErrorCategory.DBGetContacts;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPropertyForActiveContact";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;

                throw new Exception("GetPropertyForActiveContact: " + e.Message);
            }
        }

        
        /// <summary>
        /// Gets the property value from an ACT contact object. Flag parameters are set from ACT mapping file.
        /// </summary>
        /// <param name="actContact"></param>
        /// <param name="dbFieldName"></param>
        /// <param name="dataType"></param>
        /// <param name="isSampleData"></param>
        /// <returns></returns>
        private string GetPropertyForContact(Contact actContact, string dbFieldName, PELTERIADataType dataType, bool isSampleData)
        {
            // Returns "" for a null contact or an empty column name, so callers comparing values
            // treat those cases as an empty stored value.
            if (actContact == null || dbFieldName == null || dbFieldName.Equals(""))
            {
                return "";
            }


            // Phones are returned as "[countrycode]number". The number is recomputed from
            // FormattedNumber and is used whenever RawNumber is null or differs from it.
            if (IsPhoneField(dataType))
            {
                object objPhone = GetPhoneNumber(actContact, dbFieldName);

                if (objPhone != null)
                {
                    PhoneNumber phoneNumber = (PhoneNumber)objPhone;
                    if (phoneNumber.FormattedNumber == null)
                    {
                        log.Debug("FormattedNumber is null");
                    }
                    // calculate the raw number
                    string calculatedRawNumber = GetCalculatedRawNumber(phoneNumber.FormattedNumber);
                    // For example, if '-' is one of PELTERIAPhoneFormattingSymbols,
                    // FormattedNumber "[44]117-234" gives "117234"; RawNumber "117234" then yields
                    // "[44]117234" from the else branch, and any other RawNumber yields the same
                    // string from this branch.
                    if (phoneNumber.RawNumber == null || !phoneNumber.RawNumber.Equals(calculatedRawNumber))
                    {
                        // this is format for PELTERIA phone:
                        // [44]117234545454
                        return String.Format("[{0}]{1}", phoneNumber.CountryCode, calculatedRawNumber);
                    }
                    else
                    {
                        //	ADD THE CODE TO THE PHONE NUMBER 		
                        return String.Format("[{0}]{1}", phoneNumber.CountryCode, phoneNumber.RawNumber);
                    }
                }
                else
                {
                    return "";
                }
            }
            else //string 
            {
                object myObj;
                string tableName = GetTableName(dbFieldName);

                // An empty table name means no contact field descriptor has this column, and the
                // value is reported as empty.
                if (tableName.Equals(""))
                {
                    log.Warn("User doesn't have access to field: " + dbFieldName);
                    myObj = null;
                }
                else
                {
                    myObj = actContact.Fields[tableName + "." + dbFieldName, true];
                }


                if (myObj == null)
                {
                    return "";
                }

                if (IsDateTimeField(dataType))
                {
                    // For sample data the raw date text is returned; otherwise it is converted
                    // with ConvertToMWareDateFormat.
                    if (isSampleData)
                    {
                        return myObj.ToString();
                    }

                    return GlobalUtils.ConvertToMWareDateFormat(myObj.ToString());
                }

                return myObj.ToString();
            }
        }

        /// <summary>
        /// Keeps every character after the first ']' that is not one of
        /// PELTERIAPhoneFormattingSymbols; when there is no ']', IndexOf returns -1 and the scan
        /// starts at index 0. Null gives "", and an exception returns the input unchanged.
        /// </summary>
        private string GetCalculatedRawNumber(string pelteriaPhoneNumber)
        {
            if (pelteriaPhoneNumber == null)
            {
                return "";
            }

            int index = pelteriaPhoneNumber.IndexOf("]");
            StringBuilder number = new StringBuilder();
            try
            {
                for (int i = index + 1; i < pelteriaPhoneNumber.Length; i++)
                {
                    string numberChar = pelteriaPhoneNumber.Substring(i, 1);

                    // A character is kept only when it is not in PELTERIAPhoneFormattingSymbols. For
                    // example, "[44]1172" with no formatting symbols gives "1172".
                    if (numberChar.IndexOfAny(PELTERIAPhoneFormattingSymbols) == -1)
                    {
                        number.Append(numberChar);
                    }
                }
                return number.ToString();
            }
            catch (Exception e)
            {
                log.Warn("GetCalculatedRawNumber error - " + e.Message);
            }
            return pelteriaPhoneNumber;
        }

        /// <summary>
        /// Scans all contact field descriptors on every call and returns the table of the first one
        /// whose ColumnName matches exactly, or "" when none does; setContactProperties calls it at
        /// least once for each written field.
        /// </summary>
        private string GetTableName(string dbFieldName)
        {
            ContactFieldDescriptor[] cfd = PELTERIAActFramework.Contacts.GetContactFieldDescriptors();
            for (int i = 0; i < cfd.GetLength(0); i++)
            {
                if (dbFieldName == cfd[i].ColumnName)
                {
                    return (cfd[i].TableName);
                }
            }
            return "";
        }
        private string GetPropertyForActiveOpportunity(string dbFieldName, PELTERIADataType dataType, Contact myRecord, bool isSampleData)
        {
            SyncError syncError = null;
            try
            {
                return "";
            }
            catch (Exception e)
            {
                log.Warn("\tGetting contact properties failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                
                syncError.SyncStatus = SyncingStatus.Failed;
                syncError.Severity = SyncErrorSeverity.Partial;
                syncError.Category = SyncErrorCategory.DBGetContacts;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPropertyForActiveContact";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;

                throw new Exception("GetPropertyForActiveContact: " + e.Message);
            }
        }
        #endregion

      
        #endregion
    }
}
