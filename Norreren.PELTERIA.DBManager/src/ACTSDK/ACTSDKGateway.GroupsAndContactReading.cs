/*
 * Builds and fills the current user's ACT! auto-sync group, and turns ACT! groups and contacts
 * into PELTERIA domain objects. PopulateAutoSyncGroup creates the group through
 * CreateActAutoSyncGroup and gathers the user's activities. It then collects the contacts linked
 * to those activities, plus contacts created by PELTERIA if the filter asks for them, and writes
 * them into the group as static members. Group conversion walks subgroups recursively. Contact
 * conversion copies each mapped field with a length cap and adds ID and create and edit times. It
 * shares instances through Registry, so one ACT! contact maps to one PELTERIAContact. The array
 * form also attaches activities, note histories, opportunities and secondary contacts, and sets
 * each contact's update type from the sync log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Norreren.Logging;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.Tapi2Lib;

using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Entities;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Lookups;
using Act.Framework.Users;
using System.Windows.Forms;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
	public partial class ACTSDKGateway : DBGateway
	{
        /// <summary>
        /// Returns the user's auto-sync group, or null if CreateActAutoSyncGroup could not make it.
        /// The filter may be changed for the length of the call. If SendAllData is false and no
        /// auto-sync group exists yet, SendAllData is set to true so the new group is built from
        /// scratch. It is set back to false before returning.
        /// </summary>
        private Group PopulateAutoSyncGroup(DTOFilter filter)
        {
            log.Info("Populate auto sync group for current user");
            Group retGroup = null;
            ContactList contactList;
            Activity actActivity;
            ActivityContact actActivityContact;
            ArrayList activityArray = null;
            ArrayList activityScheduledForArray = null;
            ActivityContactCollection actActivitiesContacts;
            SyncError syncError = null;
            Hashtable activityList = new Hashtable();
            ArrayList contactsGuidList = new ArrayList();
            String[] userGuids = null;
            bool isSendAllDataChanged = false;
            
            // The user's own record supplies the full name behind the group name and is the
            // fallback member when no contacts are found.
            Contact myRecord = PELTERIAActFramework.Contacts.GetMyRecord();
            // The existence check has to run before CreateActAutoSyncGroup, because after that
            // call the group exists and a first run could no longer be told apart.
            if (!filter.SendAllData)
            {
                Group actGroup = GetActGroupIfExist(
                    GetAutoSyncGroupName(myRecord.FullName));

                if (actGroup == null)
                {
                    isSendAllDataChanged = true;
                    filter.SendAllData = true;
                }
            }

            log.Debug("Before CreateActAutoSyncGroup");
            // Called on every run, not only the first. On failure it logs and returns null.
            retGroup = CreateActAutoSyncGroup(myRecord.FullName);
            log.Debug("After CreateActAutoSyncGroup");

            try
            {
                try
                {
                    log.Debug("\tGet activities for Contact");
                    // The same user GUID set feeds both activity queries below.
                    userGuids = CreateUserGuidsCollection(filter);

                    // Activities with contacts from the filter's start date onward, with no upper
                    // date bound and every visibility.
                    activityArray = GetActActivitiesScheduledWithContacts(
                        userGuids,
                        filter.FilterActivitiesStartDate,
                        DateTime.MaxValue, Visibility.All, DateTime.MinValue);

                    log.Debug("\tGet activities Scheduled For the current user");
                    // Scheduled-for activities are fetched only once and cached on the instance.
                    // On later calls the cached list is used.
                    if (this.ActivitiesScheduledForUsers == null)
                    {
                        this.ActivitiesScheduledForUsers =
                            GetActActivitiesScheduledForByUsers(
                            userGuids,
                            filter);
                    }
                    activityScheduledForArray = this.ActivitiesScheduledForUsers;

                    log.Debug("\tActivityArray");
                    // Merges into activityList keyed by ActivityId, so an activity returned by
                    // both queries is kept once. If FilterByOpenActivites is true, a cleared
                    // activity is skipped. If it is false, every activity is kept, cleared or not.
                    if (activityArray != null)
                    {
                        for (int i = 0; i < activityArray.Count; i++)
                        {
                            actActivity = (Activity)activityArray[i];
                            if (!actActivity.IsCleared || !filter.FilterByOpenActivites)
                            {
                                if (!activityList.ContainsKey(actActivity.ActivityId))
                                {
                                    activityList.Add
                                        (actActivity.ActivityId, actActivity);
                                }
                            }
                        }
                    }
                    log.Debug("\tActivityScheduleForArray");
                    // Same open/cleared rule as the first list. Only IDs not already taken from
                    // the first list are added.
                    if (activityScheduledForArray != null)
                    {
                        for (int i = 0; i < activityScheduledForArray.Count; i++)
                        {
                            actActivity = (Activity)activityScheduledForArray[i];
                            if (!actActivity.IsCleared || !filter.FilterByOpenActivites)
                            {
                                if (!activityList.ContainsKey(actActivity.ActivityId))
                                {
                                    activityList.Add
                                        (actActivity.ActivityId, actActivity);
                                }
                            }
                        }
                    }

                    log.Debug("ActivityTable");
                    // Gathers each distinct contact key across all kept activities. A contact
                    // linked to three activities is added once.
                    foreach (Guid guid in activityList.Keys)
                    {
                        actActivitiesContacts =
                            ((Activity)activityList[guid]).ActivityContacts;
                        for (int i = 0; i < actActivitiesContacts.Count; i++)
                        {
                            actActivityContact = actActivitiesContacts[i];
                            if (!contactsGuidList.Contains(actActivityContact.Key))
                            {
                                contactsGuidList.Add(actActivityContact.Key);
                            }
                        }
                    }
                    log.Debug("End");

                    // Contacts created by PELTERIA are appended to the same list, and keys already
                    // present are not added again.
                    if (filter.AlwaysSyncContactsCreatedByPELTERIA)
                    {
                        log.Debug("\tContactsList count before adding contacts created by PELTERIA: " +
                            contactsGuidList.Count.ToString());
                        AddContactsCreatedByPELTERIA(contactsGuidList, myRecord);
                        log.Debug("\tContactsList count after adding contacts created by PELTERIA: " +
                            contactsGuidList.Count.ToString());
                    }

                    // With no contacts found, the group still gets the user's own record, so it is
                    // never left with nothing appended on this path.
                    if (contactsGuidList.Count != 0)
                    {
                        log.Debug("\tcontactGuidList is not null"); 
                        Guid[] ids = (Guid[])contactsGuidList.ToArray(typeof(Guid));
                        contactList = PELTERIAActFramework.Contacts.GetContactsByID(null, ids);
                    }
                    else
                    {
                        log.Debug("\tcontactGuidList is null");
                        contactList = PELTERIAActFramework.Contacts.GetContactAsContactList(myRecord);
                    }

                    log.Debug("\tIf filter is send all data");
                    // When sending all data, the group is emptied and saved before the append, so
                    // it ends up holding only this run's contacts. Otherwise the new contacts are
                    // appended to the members it already has.
                    if (filter.SendAllData)
                    {
                        log.Debug("Filter is SendAllData");
                        retGroup.ClearStaticContacts();
                        retGroup.Update();
                    }
                    log.Debug("\tAppendStaticContacts");
                    retGroup.AppendStaticContacts(contactList);

                    log.Debug("\tUpdating auto sync group");
                    // Saves the appended members. Without this Update the append is not written
                    // back.
                    retGroup.Update();
                    log.Debug("\tDone updating");

                    // Restores the caller's filter on success. The finally block restores it again
                    // if the try is left early.
                    if (isSendAllDataChanged)
                    {
                        filter.SendAllData = false;
                    }
                }
                catch (Exception e)
                {
                    // The message includes the inner exception's full ToString when there is one.
                    string fullErrMsg = e.Message;
                    if (e.InnerException != null)
                    {
                        fullErrMsg = e.Message + " Inner exception is: " +
                            e.InnerException.ToString();
                    }
                    log.Warn("\tAuto sync group error: " + fullErrMsg);

                    // The SyncError is only filled in locally. The method carries on and returns
                    // retGroup as it stands.
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.ERROR;
                    syncError.Severity = SyncErrorSeverity.ERROR;
                    syncError.Category = SyncErrorCategory.POPULATE_AUTO_SYNC_GROUP_ERROR;
                    syncError.ErrorMessage = fullErrMsg;
                    syncError.ClassName =
                        typeof(ACTSDKGateway).Name;
                    syncError.MethodName = "PopulateAutoSyncGroup";

                    syncError.DatabaseName = CurrentDatabaseName;
                    syncError.DBUserName = CurrentUserName;
                }
            }
            finally
            {
                // Runs on every exit from the try, so a temporarily forced SendAllData never
                // outlives this call.
                if (isSendAllDataChanged)
                {
                    filter.SendAllData = false;
                }
            }
            log.Info("/Populate auto sync group for current user");
            return retGroup;
        }

        /// <summary>
        /// This adds to contactsGuids the IDs of contacts whose create-user name equals the current
        /// user and whose IsCreatedByPELTERIA field is checked, skipping duplicates. Any failure is
        /// logged and swallowed, so the list stays as it was.
        /// </summary>
        private void AddContactsCreatedByPELTERIA(ArrayList contactsGuids, Contact myRecord)
        {
            try
            {
                log.Debug("AddContactsCreatedByPELTERIA");

                ContactList contacts;
                CriteriaColumn column, isCreatedByPELTERIACriteria;
                ContactLookup lookup;
                ContactFieldDescriptor descr;

                //First we need real database table name for the PELTERIA table
                String tableId = GetTableName("CREATEUSERNAME");
                
                // Descriptor for the CREATEUSERNAME field in its real table. Its criteria column
                // drives the first condition, create user equals the user's full name.
                descr = PELTERIAActFramework.Contacts.GetContactFieldDescriptor
                    (tableId + ".CREATEUSERNAME", true);
                column = PELTERIAActFramework.Lookups.GetCriteriaColumn(descr);

                // The custom field's real database name is resolved first, because its table is
                // then looked up by that real name.
                String isCreatedByPELTERIAFieldRealName = GetIsCreatedByPELTERIAName
                    ("CUST_IsCreatedByPELTERIA");
                log.Debug("IsCreatedByPELTERIA real name: " + isCreatedByPELTERIAFieldRealName);

                //Then we need real database table name for the CUST_IsCreatedByPELTERIA table
                String isCreatedByPELTERIATableId = GetTableName(isCreatedByPELTERIAFieldRealName);

                log.Debug("IsCreatedByPELTERIA table name: " + tableId);


                // Criteria column for the custom checkbox field, which the second condition
                // compares with Checked.
                isCreatedByPELTERIACriteria = PELTERIAActFramework.Lookups.GetCriteriaColumn
                    (isCreatedByPELTERIATableId, isCreatedByPELTERIAFieldRealName, true);


                // The criteria form "create user = my full name AND IsCreatedByPELTERIA checked". The
                // last criterion must use LogicalOperator.End to close the expression.
                Criteria[] criteria = new Criteria[] {
					new Criteria(
						LogicalOperator.And, (byte)0, (byte)0, column, 
						OperatorEnum.EqualTo, myRecord.FullName),
                    new Criteria
                    (LogicalOperator.End, (byte)0, (byte)0, isCreatedByPELTERIACriteria,
                        OperatorEnum.EqualTo, ValueEnum.Checked)
                };


                // Runs the combined lookup. The contacts come back with no sort criteria.
                lookup = PELTERIAActFramework.Lookups.LookupContactsReplace(
                    criteria, true, false);

                contacts = lookup.GetContacts((SortCriteria[])null);
                log.Debug("\tContactList count: " + contacts.Count.ToString());
                if (contacts == null)
                {
                    return;
                }

                Contact aContact = null;

                // Each ID is read through the Entity cast. IDs already gathered from activities
                // are not added again, but every match is logged.
                for (int i = 0; i < contacts.Count; i++)
                {
                    aContact = contacts[i];
                    if (aContact != null)
                    {
                        if (!contactsGuids.Contains(((Entity)aContact).ID))
                        {
                            contactsGuids.Add(((Entity)aContact).ID);
                        }
                        log.Debug("\t\tContact created by PELTERIA added: " + aContact.FullName);
                    }    
                }
            }
            catch (Exception e)
            {
                // Failures are only logged here, so the caller goes on with the IDs it already
                // had.
                log.Warn("AddContactsCreatedByPELTERIA error: " + e.Message);
            }
            log.Debug("/AddContactsCreatedByPELTERIA");
        }

        /// <summary>
        /// Builds an PELTERIAGroup from an ACT! group, taking subgroups recursively. A null group gives
        /// null.
        /// </summary>
        private PELTERIAGroup CreatePELTERIAGroup(Group actGroup)
        {
            PELTERIAGroup pelteriaGroup = new PELTERIAGroup();

            if (actGroup == null)
            {
                return null;
            }

            // The ACT! Guid is stored in its string form.
            pelteriaGroup.ID = actGroup.ID.ToString();
            pelteriaGroup.Name = actGroup.Name;
            // The description comes from the raw TBL_GROUP.DESCRIPTION field through the
            // MutableEntity field indexer.
            pelteriaGroup.Description = (String)
                ((MutableEntity)actGroup).Fields["TBL_GROUP.DESCRIPTION", true];

            // SubGroupList is only built when ACT! reports subgroups. Otherwise it stays as
            // PELTERIAGroup leaves it.
            if (actGroup.HasSubGroups)
            {
                getSubGroups(pelteriaGroup, actGroup);
            }
            return pelteriaGroup;
        }

        /// <summary>
        /// Replaces the parent's SubGroupList with its direct children, sorted by name ascending
        /// and converted by CreatePELTERIAGroup. That call comes back here for its own children, so
        /// the whole tree is built depth first. A failure at any depth is thrown as
        /// ACTSDKGenericException carrying a SyncError. Each ancestor level catches it and throws a
        /// new one, so one bad subgroup ends the conversion of the whole tree.
        /// </summary>
        private void getSubGroups(PELTERIAGroup pelteriaGroup, Group actGroup)
        {
            SyncError syncError = null;

            try
            {
                pelteriaGroup.SubGroupList = new ArrayList();
                GroupList subGroups = PELTERIAActFramework.Groups.GetSubGroups(actGroup, (SortCriteria[])null);
                PELTERIAGroup aPELTERIAGroup;
                Group anActGroup;
                // The name field descriptor is fetched through the MutableEntityManager cast, and
                // its sort criterion orders the children.
                GroupFieldDescriptor nameFieldDescriptor =
                    ((MutableEntityManager)PELTERIAActFramework.Groups).GetFieldDescriptor
                    ("TBL_GROUP.NAME", true)
                    as GroupFieldDescriptor;
                SortCriteria[] sorter = new SortCriteria[] { new SortCriteria(nameFieldDescriptor, System.ComponentModel.ListSortDirection.Ascending) };
                subGroups.Sort(sorter);

                for (int i = 0; i < subGroups.Count; i++)
                {
                    anActGroup = subGroups[i];
                    aPELTERIAGroup = CreatePELTERIAGroup(anActGroup);
                    // Children that convert to null are left out of the list.
                    if (aPELTERIAGroup != null)
                    {
                        pelteriaGroup.SubGroupList.Add(aPELTERIAGroup);
                    }
                } // for
            } // try
            catch (Exception e)
            {
                log.Warn("Error retrieving subgroups: " + e.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR;
                syncError.Severity = SyncErrorSeverity.ERROR;
                syncError.Category = SyncErrorCategory.GET_SUBGROUPS_ERROR;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = typeof(ACTSDKGateway).Name;
                syncError.MethodName = "getSubGroups";

                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
                throw new ACTSDKGenericException("getSubGroups: " + e.Message, syncError, true);
            }
        }

        /// <summary>
        /// Picks the groups whose HierarchyLevel, turned into a string, equals hierarchyLevel
        /// exactly. Passing "1" keeps only groups whose level prints as "1". Null entries are
        /// skipped, and the result is an empty list, never null, when nothing matches or ACT!
        /// returns no groups.
        /// </summary>
        private ArrayList getGroupsByHierarchyLevel(String hierarchyLevel)
        {
            GroupList groups = null;

            groups = PELTERIAActFramework.Groups.GetGroups((SortCriteria[])null);

            Group aGroup;
            ArrayList foundGroups = new ArrayList();

            if (groups != null && groups.Count > 0)
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    aGroup = groups[i];
                    if (aGroup != null)
                    {
                        if (aGroup.HierarchyLevel.ToString().Equals(hierarchyLevel))
                        {
                            foundGroups.Add(aGroup);
                        }
                    }
                } // for
            } // if
            return foundGroups;
        }

        /// <summary>
        /// Looks for the user's auto-sync group in the full PELTERIA group list and returns its ID.
        /// Returns "" when there is no such group.
        /// </summary>
        public override string GetDefaultGroupGUIDForNewContacts()
        {
            Contact myRecord = PELTERIAActFramework.Contacts.GetMyRecord();
            PELTERIAGroup[] pelteriaGroupList = GetPELTERIAGroupList();
            PELTERIAGroup group = GetAutoSyncGroup(myRecord.FullName, pelteriaGroupList);
            if (group != null)
            {
                return group.ID;
            }
            return "";
        }

        /// <summary>
        /// Linear search returning the first group whose Name equals the auto-sync name exactly:
        /// the match is ordinal and case-sensitive. Null entries are skipped. Returns null when
        /// nothing matches.
        /// </summary>
        public override PELTERIAGroup GetAutoSyncGroup(string fullUserName, PELTERIAGroup[] pelteriaGroupList)
        {
            PELTERIAGroup pelteriaGroup = null;

            PELTERIAGroup foundGroup = null;
            for (int j = 0; j < pelteriaGroupList.Length; j++)
            {
                pelteriaGroup = pelteriaGroupList[j];
                if (pelteriaGroup != null)
                {
                    // The name is the same on every pass, because it depends only on fullUserName.
                    String aSGName = GetAutoSyncGroupName(fullUserName);
                    if (pelteriaGroup.Name.Equals(aSGName))
                    {
                        foundGroup = pelteriaGroup;
                        break;
                    }
                }
            }
            return foundGroup;
        }

        /// <summary>
        /// Name of a user's auto-sync group, "-Auto-Sync-PELTERIA-" + full name; "" when there is no
        /// name, so no group is made for it.
        /// </summary>
        private string GetAutoSyncGroupName(string fullUserName)
        {
            // Both null and "" give "". Otherwise, for example, "A B" gives "-Auto-Sync-PELTERIA-A
            // B".
            if (fullUserName == null || fullUserName.Equals(""))
            {
                return "";
            }
            return "-Auto-Sync-PELTERIA-" + fullUserName;
        }

        public override void CreateAutoSyncGroupForPELTERIAUser(string fullUserName)
        {
            // The ACT! group returned by creation is not used here.
            CreateActAutoSyncGroup(fullUserName);
        }
        
        /// <summary>
        /// First ensures the shared "-Auto-Sync-PELTERIA-" parent group exists, then inserts the
        /// per-user group under it. Errors are logged and produce a SyncError that is not thrown,
        /// so callers get null.
        /// </summary>
        private Group CreateActAutoSyncGroup(string fullUserName)
        {
            log.Debug("CreateActAutoSyncGroup");
            Group retGroup = null;
            Group actGroup = null;
            SyncError syncError = null;

            try
            {
                // A shared parent group that all users' auto-sync groups sit under.
                PELTERIAGroup group = new PELTERIAGroup();
                group.Name = "-Auto-Sync-PELTERIA-";
                group.Description = "Do not change these groups or manually add contacts to them";

                // The returned group's ID is used to fetch the ACT! group, which then becomes the
                // parent of the per-user group.
                group = this.InsertGroup(group);

                actGroup = FindGroupByGuid(group.ID);

                PELTERIAGroup actGroup2 = new PELTERIAGroup();
                actGroup2.Name = GetAutoSyncGroupName(fullUserName);
                actGroup2.Description = "PELTERIA Auto Sync group";

                // An empty user name creates only the parent, and the method returns null.
                if (!actGroup2.Name.Equals(""))
                {
                    actGroup2 = this.InsertGroup(actGroup2, actGroup);
                    retGroup = FindGroupByGuid(actGroup2.ID);
                }
            }
            catch (Exception e)
            {
                // The message includes the inner exception's full ToString when there is one.
                string actualErr = e.Message;
                if (e.InnerException != null)
                {
                    actualErr = e.Message + " Inner exception is: " +
                        e.InnerException.ToString();
                }
                log.Warn("Error creating autosync group:" + actualErr);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR;
                syncError.Severity = SyncErrorSeverity.ERROR;
                syncError.Category = SyncErrorCategory.AUTO_SYNC_GROUP_ERROR;
                syncError.ErrorMessage = actualErr;
                syncError.ClassName = typeof(ACTSDKGateway).Name;
                // The method name recorded is the public wrapper's, not this method's.
                syncError.MethodName = "CreateAutoSyncGroupForPELTERIAUser";

                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
            }
            log.Debug("/CreateActAutoSyncGroup");
            return retGroup;
        }

        /// <summary>
        /// Always reports "not deleted", whatever GUID is passed.
        /// </summary>
        public override bool IsContactDeleted(String contactGuid)
        {
            // No easy way to find out whether a contact is deleted or not.
            return false;
        }

        /// <summary>
        /// Returns PELTERIAContact for a given guid. 
        /// It is assumed that the caller will provide a valid guid of one contact.
        /// </summary>
        /// <param name="contactGuid">
        /// Length 32 guid of the contact.
        /// </param>
        /// <returns>
        /// PELTERIAContact populated with data from ACT!
        /// </returns>
        public override PELTERIAContact GetPELTERIAContact(String contactGuid, SortedList mappedFieldsList)
        {
            // The registry caches converted contacts so each ACT! contact maps to a single
            // PELTERIAContact instance. Only a cache miss reads ACT!.
            PELTERIAContact pelteriaContact = Registry.getPELTERIAContact(contactGuid);
            if (pelteriaContact == null)
            {
                // On a cache miss the contact is read from ACT! and converted, and the result is
                // stored in the registry for later calls.
                Contact c = GetActContact(contactGuid);
                pelteriaContact = CreatePELTERIAContact(c, mappedFieldsList);
                Registry.addPELTERIAContact(pelteriaContact);
            }

            return pelteriaContact;
        }

        public override PELTERIAOpportunity GetPELTERIAOpportunity(String oppGuid, SortedList mappedFieldsList,
            DTOFilter filter, String pelteriaContactGUID, String currentUserGUID, String dbName,
            SyncLogger syncLogger, String pelteriaUserName, bool isSendAllData)
        {
            // Same registry pattern as for contacts, keyed by the opportunity GUID. The extra
            // arguments only matter on a miss, where they are passed to the conversion.
            PELTERIAOpportunity pelteriaOpportunity = Registry.getPELTERIAOpportunity(oppGuid);
            if (pelteriaOpportunity == null)
            {
                Opportunity opp = GetActOpportunity(oppGuid);
                pelteriaOpportunity = CreatePELTERIAOpportunity(opp, mappedFieldsList, filter,
                    pelteriaContactGUID, currentUserGUID, dbName, syncLogger, pelteriaUserName,
                    isSendAllData);
                Registry.addPELTERIAOpportunity(pelteriaOpportunity);
            }

            return pelteriaOpportunity;
        }

        /// <summary>
        /// Returns PELTERIAContact for a given ACT! contact. 
        /// </summary>
        /// <param name="actContact">
        /// ACT! contact.
        /// </param>
        /// <returns>
        /// PELTERIAContact populated with data from ACT!
        /// </returns>
        private PELTERIAContact LoadPELTERIAContact(Contact actContact, SortedList mappedFieldsList)
        {
            // Keyed by the ID's string form, the same key GetPELTERIAContact looks up. actContact
            // must not be null, because its ID is read before any check.
            PELTERIAContact pelteriaContact = Registry.getPELTERIAContact(actContact.ID.ToString());
            if (pelteriaContact == null)
            {
                pelteriaContact = CreatePELTERIAContact(actContact, mappedFieldsList);
                Registry.addPELTERIAContact(pelteriaContact);
            }
            return pelteriaContact;
        }

        public override int GetDBContactsNumber()
        {
            // Counts by loading the whole contact list. Returns 0 when ACT! returns no list.
            ContactList contactList = PELTERIAActFramework.Contacts.GetContacts((SortCriteria[])null);
            if (contactList != null)
            {
                return contactList.Count;
            }
            return 0;
        }

        /// <summary>
        /// Builds an PELTERIAContact from the mapped fields plus ID, CTime and ETime. A failing mapped
        /// field is logged and skipped. A failure outside that loop makes the method return null.
        /// </summary>
        private PELTERIAContact CreatePELTERIAContact(Contact actContact, SortedList mappedFieldsList)
        {
            string val;
            string tableId;
            string fieldId = "";
            Hashtable pelteriaHash = new Hashtable();
            PELTERIAContact retContact;
            String tlmkMsgTruncateDB;
            SyncError syncError = null;
            object editDate;
            string add_info;

            // Read the message from resource bundle.
            tlmkMsgTruncateDB = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString
                ("msg.note.truncated");
            try
            {
                // A null contact gives null before anything is read.
                if (actContact == null)
                    return null;
                log.Info("Create Contact:" + actContact.FullName);

                // Retrieve all the mapped values for PELTERIAContact from ACTContact.
                foreach (string pelteriaCntFld in mappedFieldsList.Keys)
                {
                    try
                    {
                        Hashtable tmpHash = (Hashtable)mappedFieldsList[(object)pelteriaCntFld];
                        System.Collections.IDictionaryEnumerator enumerator = tmpHash.GetEnumerator();
                        PELTERIADataType dataType = PELTERIADataType.TYPE_STRING;
                        while (enumerator.MoveNext())
                        {
                            fieldId = (string)enumerator.Key;
                            dataType = (PELTERIADataType)enumerator.Value;
                        }

                        val = GetPropertyForContact(actContact, fieldId, dataType, false);
                        // An empty value is not added, so that PELTERIA field is left out of the
                        // contact.
                        if (val != "")
                        {
                            // Values of up to 256 characters are kept whole. A 300-character value
                            // becomes its first 236 characters, then the resource message, then
                            // "(RO)".
                            if (val.Length <= 256)
                            {
                                pelteriaHash.Add(pelteriaCntFld, val);
                            }
                            else
                            {
                                pelteriaHash.Add(pelteriaCntFld, val.Substring(0, 236)
                                    + tlmkMsgTruncateDB + "(RO)");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing field is logged and recorded locally, and the loop moves on to
                        // the next field.
                        log.Warn("Error retrieving contact field:" + e.Message);
                        syncError = SyncErrorFactory.CreateSyncError();
                        syncError.SyncStatus = SyncingStatus.ERROR;
                        syncError.Severity = SyncErrorSeverity.ERROR;
                        syncError.Category = SyncErrorCategory.CONTACT_FIELD_ERROR;
                        syncError.ErrorMessage = e.Message;
                        syncError.ClassName = typeof(ACTSDKGateway).Name;
                        syncError.MethodName = "CreatePELTERIAContact";

                        syncError.DatabaseName = CurrentDatabaseName;
                        syncError.DBUserName = CurrentUserName;
                    }
                }
                // The real table of CREATEUSERNAME is also used to qualify CREATEDATE and
                // EDITDATE.
                tableId = GetTableName("CREATEUSERNAME");
                pelteriaHash.Add("ID",
                    actContact.ID.ToString());
                // If CREATEDATE is null, ToString throws, the outer catch runs and the whole
                // contact comes back as null.
                pelteriaHash.Add("CTime", ((MutableEntity)actContact).Fields
                    [tableId + ".CREATEDATE", true].ToString());
                editDate = ((MutableEntity)actContact).Fields
                    [tableId + ".EDITDATE", true];
                // A missing edit date is replaced by the current local time, and the resource
                // message naming the contact is logged at debug level.
                if (editDate != null)
                {
                    pelteriaHash.Add("ETime", ((MutableEntity)actContact).Fields
                        [tableId + ".EDITDATE", true].ToString());
                }
                else
                {
                    pelteriaHash.Add("ETime", DateTime.Now.ToString());
                    add_info = String.Format(Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString
                        ("error.invalid.etime.contact"), 
                        actContact.FullName);
                    log.Debug("\t" + add_info);
                }
            }
            catch (Exception e)
            {
                log.Warn("Error creating contact:" + e.Message);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ERROR;
                syncError.Severity = SyncErrorSeverity.ERROR;
                syncError.Category = SyncErrorCategory.PELTERIA_CONTACT_FIELD_ERROR;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = typeof(ACTSDKGateway).Name;
                syncError.MethodName = "CreatePELTERIAContact";

                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
                // Any failure outside the field loop discards the partly built contact.
                return null;
            }

            retContact = new PELTERIAContact(pelteriaHash);
            return retContact;
        }

        /// <summary>
        /// Adds i^(1/root) for i from 1 to 9,999,999, computed as exp(ln i / root). With root 2 and
        /// i 4: ln 4 = 1.386, divided by 2 gives 0.693, and exp of that is 2. The division is in
        /// double, so root 0 gives NaN at i = 1 and the sum is NaN.
        /// </summary>
        public static double SumRootN(int root)
        {
            double ret = 0;
            for (int i = 1; i < 10000000; i++)
                ret += Math.Exp(Math.Log((double)i) / root);
            return ret;
        }

        /// <summary>
        /// Returns PELTERIAContact array for an array of ACT! contacts. 
        /// </summary>
        /// <param name="actContactArray">
        /// ArrayList of ACT! contacts.
        /// </param>
        /// <returns>
        /// PELTERIAContact array populated with data from ACT!
        /// </returns>
        private PELTERIAContact[] CreatePELTERIAContactArray(
            ArrayList actContactArray, DTOFilter filter, SyncLogger syncLogger,
            String currentUserGUID, String dbName, bool syncClearedActivities, 
            AccountTypeName accTypeName, String pelteriaUserName, bool isSendAllData)
        {
            int i;
            string val;
            string fieldId = "";
            // One hash slot per input contact, in input order.
            Hashtable[] pelteriaHashArray = new Hashtable[actContactArray.Count];
            ArrayList pelteriaContactArray = new ArrayList(actContactArray.Count);
            SyncError syncError = null;
            Contact actContact;
            SortedList mappedFieldLst = filter.MappedFieldsList;
            SortedList opportunityMappedFieldList = filter.OpportunityMappedFieldsList;
            PELTERIAContact pelteriaContact;

            Object editDate;

            string tlmkMsgTruncateDB;

            // Get activity filters.
            ActivitySortCriteria sorter = GetActivitySortCriteria();
            // Sorting and filter objects for activities, histories and opportunities are built
            // once and reused for every contact.
            IActivityFilterCriteria[] actFilter = GetActActivitiesFilter(filter);
            ActivityFilterClause[] nancActFilter = GetRecurringActActivitiesFilter(filter);

            // Get history filters
            bool isIncludeNote = false;
            int j;
            // Notes are included only if some configured history type is named exactly "Note".
            for (j = 0; j < filter.NHistoryTypes.Length; j++)
            {
                if (filter.NHistoryTypes[j].NHistoryTypeName.Equals("Note"))
                {
                    isIncludeNote = true;
                    break;
                }
            }

            HistorySortCriteria[] histSorter = GetHistorySortCriteriaByStartTime();
            NoteSortCriteria[] noteSorter = GetNotesSortCriteriaByDisplayDate();
            // isSendAllData goes into the history and note filters, so they can change their date
            // range when all data is sent.
            IFilterCriteria[] histFilter = GetHistoryFilterByStartTime(filter, isSendAllData);
            IFilterCriteria[] noteFilter = GetNotesFilterByDisplayDate(filter, isSendAllData);

            // Get opportunity filters
            SortCriteria[] oppSorter = GetOpportunitySortCriteria();
            IFilterCriteria[] oppFilter = GetOpportunityFilterByProcess(filter, isSendAllData);

            // Read the message from resource bundle.
            tlmkMsgTruncateDB = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString
                ("msg.note.truncated");

            bool isContactHistoryExist = false;

            // Go through the array of ACT! contacts
            int contListLen = actContactArray.Count;
            // Each contact is converted on its own. A failure in the field block skips only that
            // contact.
            for (i = 0; i < contListLen; i++)
            {
                try
                {
                    // An item that is not a Contact fails the cast, and that entry is skipped
                    // through the catch below.
                    actContact = (Contact)actContactArray[i];
                    pelteriaHashArray[i] = new Hashtable();
                    
                    if (actContact.FullName == "John Sample")
                    {
                        log.Debug("here");
                    }
                    log.Info("Create Contact " + i.ToString() + ": " + actContact.FullName);

                    // Retrieve all the mapped values for PELTERIAContact from ACTContact.
                    foreach (string pelteriaCntFld in mappedFieldLst.Keys)
                    {
                        try
                        {
                            Hashtable tmpHash = (Hashtable)mappedFieldLst[(object)pelteriaCntFld];
                            System.Collections.IDictionaryEnumerator enumerator = tmpHash.GetEnumerator();
                            PELTERIADataType dataType = PELTERIADataType.TYPE_STRING;
                            while (enumerator.MoveNext())
                            {
                                fieldId = (string)enumerator.Key;
                                dataType = (PELTERIADataType)enumerator.Value;
                            }

                            val = GetPropertyForContact(actContact, fieldId, dataType, false);
                            // Empty values are left out of the hash.
                            if (val != "")
                            {
                                if (val.Length <= 256)
                                {
                                    pelteriaHashArray[i].Add(pelteriaCntFld, val);
                                }
                                else
                                {
                                    // Same truncation rule as CreatePELTERIAContact: more than 256
                                    // characters become the first 236 plus the resource message
                                    // and "(RO)".
                                    pelteriaHashArray[i].Add(pelteriaCntFld, val.Substring(0, 236)
                                    + tlmkMsgTruncateDB + "(RO)");
                                }
                            }                            
                        }
                        catch (Exception e)
                        {
                            // A failing field is logged and the next field is tried. The contact
                            // itself is kept.
                            log.Warn("Error retrieving contact field:" + e.Message);
                            syncError = SyncErrorFactory.CreateSyncError();
                            syncError.SyncStatus = SyncingStatus.ERROR;
                            syncError.Severity = SyncErrorSeverity.ERROR;
                            syncError.Category = SyncErrorCategory.CONTACT_FIELD_ERROR;
                            syncError.ErrorMessage = e.Message;
                            syncError.ClassName = typeof(ACTSDKGateway).Name;
                            syncError.MethodName = "CreatePELTERIAContact";

                            syncError.DatabaseName = CurrentDatabaseName;
                            syncError.DBUserName = CurrentUserName;
                        }
                    }

                    //Finally, add PELTERIA-generated fields to the PELTERIA Contact
                    pelteriaHashArray[i].Add("ID",
                        actContact.ID.ToString());
                    pelteriaHashArray[i].Add("CTime", ((MutableEntity)actContact).Fields
                        ["TBL_CONTACT.CREATEDATE", true].ToString());


                    editDate = ((MutableEntity)actContact).Fields
                        ["TBL_CONTACT.EDITDATE", true];
                    if (editDate != null)
                    {
                        pelteriaHashArray[i].Add("ETime", ((MutableEntity)actContact).Fields
                            ["TBL_CONTACT.EDITDATE", true].ToString());
                    }
                    else
                    {
                        // A missing edit date falls back to the current local time, with a debug
                        // message.
                        pelteriaHashArray[i].Add("ETime", DateTime.Now.ToString());
                        String add_info;
                        add_info = String.Format(Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString
                            ("error.invalid.etime.contact"), 
                            actContact.FullName);
                        log.Debug("\t" + add_info);
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Error creating contact:" + e.Message);
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.ERROR;
                    syncError.Severity = SyncErrorSeverity.ERROR;
                    syncError.Category = SyncErrorCategory.PELTERIA_CONTACT_FIELD_ERROR;
                    syncError.ErrorMessage = e.Message;
                    syncError.ClassName = typeof(ACTSDKGateway).Name;
                    syncError.MethodName = "CreatePELTERIAContact";

                    syncError.DatabaseName = CurrentDatabaseName;
                    syncError.DBUserName = CurrentUserName;
                    // A contact whose basic fields fail gets no activities or other lists, and it
                    // is left out of the result.
                    continue;
                }


                //Only one ACT! contact should correspond to one PELTERIA Contact
                pelteriaContact = Registry.getPELTERIAContact(actContact.ID.ToString());
                if (pelteriaContact == null)
                {
                    pelteriaContact = new PELTERIAContact(pelteriaHashArray[i]);
                    Registry.addPELTERIAContact(pelteriaContact);
                }
                // When sending all data, every contact is marked "N" and the sync log is not
                // consulted.
                if (isSendAllData)
                {
                    pelteriaContact.UpdateType = "N";
                }
                else
                {
                    //Check if this contact exits in the sync log,
                    //which would indicate that it has been sent to PELTERIA before.
                    //In this case, return UPDATE;
                    //otherwise, return NEW.
                    if (syncLogger.IsContactGUIDExist(pelteriaContact.ID,
                        currentUserGUID, dbName, pelteriaUserName) > 0L)
                    {
                        isContactHistoryExist = true;
                    }
                    else
                    {
                        isContactHistoryExist = false;
                    }
                    SetUpdateType(pelteriaContact, filter.LastSyncTime,
                        filter.CurrentSyncTime, isContactHistoryExist);
                }
                
                // These four lookups run outside the try block, so an exception from any of them
                // is not caught in this method.
                PELTERIAActivity[] pelteriaActivityList = GetActivitiesForContact(
                        actContact, sorter, actFilter, nancActFilter, filter,
                        syncLogger, currentUserGUID, dbName,
                        pelteriaContact.ID, syncClearedActivities, accTypeName,
                        pelteriaUserName, isSendAllData);

                pelteriaContact.ActivityList = pelteriaActivityList;


                //Get associated note histories and their types
                pelteriaContact.NHistoryList = GetNoteHistoriesForContact
                    (actContact, histFilter, 
                     histSorter, isIncludeNote, noteFilter, noteSorter, filter,
                     syncLogger, currentUserGUID, dbName, pelteriaContact.ID, pelteriaUserName,
                     isSendAllData);

                //get opportunities associated with this contact
                pelteriaContact.OpportunityList = GetOpportunitiesForContact
                    (actContact, oppSorter, oppFilter, filter,
                     syncLogger, currentUserGUID, dbName, pelteriaContact.ID, pelteriaUserName,
                     isSendAllData);

                //get secondary contacts (if any) associated with this contact
                pelteriaContact.SecondaryContactsList = GetSecondaryContactsForContact
                    (actContact, filter,
                     syncLogger, currentUserGUID, dbName, pelteriaContact.ID, pelteriaUserName,
                     isSendAllData);

                // Contacts are returned in input order, with the skipped ones left out.
                pelteriaContactArray.Add(pelteriaContact);
            } // for
            return (PELTERIAContact[])pelteriaContactArray.ToArray(typeof(PELTERIAContact));
        }
	}
}
