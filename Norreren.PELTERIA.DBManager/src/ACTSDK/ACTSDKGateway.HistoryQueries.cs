/*
 * Reads activity priorities, activity types and note/history types from the Act framework and
 * converts them to PELTERIA domain objects, and also loads notes, histories, opportunities and
 * opportunity products for a given contact or opportunity. Each note or history becomes a
 * PELTERIANoteHistory built from a Hashtable of its fields. Single-item lookups check Registry
 * first and store newly built objects there, so an ID that is already cached is returned from
 * Registry and not rebuilt. For bulk reads, GetNoteHistoriesForContact fetches histories and notes
 * with caller-supplied filter and sort criteria, converts each list, and appends the two into one
 * array. Failures are logged and recorded in a SyncError; the type-list readers and the history
 * filter builder then throw, while the per-item and per-contact readers return null.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.CalendarDelegates;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Histories;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.Logging;
using PELTERIAActivity = Norreren.PELTERIA.DomainModel.PELTERIAActivity;
using PELTERIAContact = Norreren.PELTERIA.DomainModel.PELTERIAContact;
using PELTERIAOpportunity = Norreren.PELTERIA.DomainModel.PELTERIAOpportunity;
using PELTERIAOpportunityProduct = Norreren.PELTERIA.DomainModel.PELTERIAOpportunityProduct;
using PELTERIAUser = Norreren.PELTERIA.DomainModel.PELTERIAUser;

namespace Norreren.PELTERIA.DBManager.ACTSDK
{
    public partial class ACTSDKGateway : DBGateway
    {
        /// <summary>
        /// Looks the activity up by ID among the given contact's activities. When none is found the
        /// call does nothing and reports no error. Otherwise the deletion is passed the current
        /// user's delegation grantor, taken from CalendarDelegates just before the delete.
        /// </summary>
        public override void DeleteActivity(PELTERIAActivity pelteriaActivity, string contactGuid)
        {
            Act.Framework.Activities.Activity activityToDelete = null;
            activityToDelete = GetActActivityForContact(pelteriaActivity.ID, contactGuid);
            if (activityToDelete != null)
            {
                CalendarDelegateGrantor calendarDelegate = PELTERIAActFramework.CalendarDelegates.UserAsDelegationGrantor();
                PELTERIAActFramework.Activities.DeleteActivity(activityToDelete, calendarDelegate, true);
            }
        }

        /// <summary>
        /// Maps each SDK activity priority to a PELTERIAPriority, in the order the SDK returns
        /// them. The priority GUID becomes a string ID, and the name, numeric id and active flag
        /// are copied. Any failure is logged, recorded in a SyncError and rethrown as
        /// ACTSDKGenericException with the method name as a prefix, so callers never receive a
        /// partial array.
        /// </summary>
        public override PELTERIAPriority[] GetPELTERIAPriorities()
        {
            var priorityList = new ArrayList();
            SyncError syncError = null;

            try
            {
                var prilist = PELTERIAActFramework.Activities.GetActivityPriorities(false);
                PELTERIAPriority hPriority = null;
                for (int i = 0; i < prilist.Length; i++)
                {
                    hPriority = new PELTERIAPriority()
                                    {
                                        ID = prilist[i].ActivityPriorityGuid.ToString(),
                                        PriorityName = prilist[i].Name,
                                        PriorityId = prilist[i].Id,
                                        IsActive = prilist[i].IsActive
                                    };
                    priorityList.Add(hPriority);
                }
            }
            catch (Exception e)
            {
                log.Warn("Retrieving activity types failed:" + e.Message);

                // The SyncError records status, severity, category, the exception message and the
                // current database and user names, and the same message goes into the rethrown
                // exception.
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ItemError;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.GetActivityTypeList;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAPriorityTypeList";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;

                throw (new ACTSDKGenericException("GetPELTERIAPriorities: " + e.Message));
            }
            // ToArray(typeof(...)) turns the ArrayList into a typed array, which is empty when the
            // SDK returns no priorities.
            return (PELTERIAPriority[])priorityList.ToArray(typeof(PELTERIAPriority));
        }

        /// <summary>
        /// Builds the full type list first. For each entry it then looks the SDK type up again by
        /// name and keeps the entry only when IsDefaultType accepts that SDK ActivityTypeId. An
        /// entry whose name the SDK does not resolve (a null result) is dropped. Exceptions from
        /// GetPELTERIAActivityTypeList propagate unchanged.
        /// </summary>
        public override PELTERIAActivityType[] GetDefaultActivityTypes()
        {
            var typeTemps = GetPELTERIAActivityTypeList();
            var typeList = new ArrayList();
            if (typeTemps != null)
            {
                foreach (PELTERIAActivityType temp in typeTemps)
                {
                    if (temp != null)
                    {
                        var actType = PELTERIAActFramework.Activities.GetActivityType(temp.ActivityTypeName);
                        if (actType != null && temp.IsDefaultType(actType.ActivityTypeId))
                        {
                            typeList.Add(temp);
                        }
                    }
                }
            }
            return (PELTERIAActivityType[])typeList.ToArray(typeof(PELTERIAActivityType));
        }

        /// <summary>
        /// Each SDK activity type becomes a PELTERIAActivityType carrying its own note/history
        /// types, fetched with GetHistoryTypes(type, true, true). After the loop one extra "Other"
        /// entry with ActivityTypeId -1 is appended, so the result always has one more entry than
        /// the SDK type count. Example: three SDK types give four entries, with "Other" last. Any
        /// failure is logged and rethrown as ACTSDKGenericException.
        /// </summary>
        public override PELTERIAActivityType[] GetPELTERIAActivityTypeList()
        {
            var typeList = new ArrayList();
            SyncError syncError = null;

            try
            {
                var acttypes = PELTERIAActFramework.Activities.GetActivityTypes(true);
                PELTERIAActivityType hActivityType = null;
                for (int i = 0; i < acttypes.Length; i++)
                {
                    hActivityType = new PELTERIAActivityType()
                                    {
                                        ID = acttypes[i].ActivityTypeGuid.ToString(),
                                        ActivityTypeName = acttypes[i].Name,
                                        ActivityTypeId = acttypes[i].ActivityTypeId,
                                        IsActive = acttypes[i].IsActive
                                    };

                    var nhtypes = PELTERIAActFramework.Histories.GetHistoryTypes(acttypes[i], true, true);
                    // nHTypeList is created anew for each activity type, so each
                    // NoteHistoryTypeList holds only that type's history types.
                    var nHTypeList = new ArrayList();
                    for (int j = 0; j < nhtypes.Length; j++)
                    {
                        var pelteriaNhTypes = new PELTERIANoteHistoryType()
                                            {
                                                ID = nhtypes[j].HistoryTypeGuid.ToString(),
                                                NHistoryTypeName = nhtypes[j].Name,
                                                NHistoryTypeId = nhtypes[j].HistoryTypeId,
                                                IsActive = nhtypes[j].IsActive
                                            };
                        nHTypeList.Add(pelteriaNhTypes);
                    }

                    // An activity type with no history types gets an empty array here, not null.
                    hActivityType.NoteHistoryTypeList = (PELTERIANoteHistoryType[])nHTypeList.ToArray(typeof(PELTERIANoteHistoryType));
                    typeList.Add(hActivityType);
                }

                // This overload lists history types across all activity types. The -1 test below
                // keeps only those whose ActivityTypeID matches the -1 given to the "Other" entry.
                var actOtherTypes = PELTERIAActFramework.Histories.GetHistoryTypes(true, true);
                // Unlike the SDK-backed entries, "Other" gets no ID and no IsActive value, so both
                // keep PELTERIAActivityType's defaults.
                var hActivityTypeOther = new PELTERIAActivityType() {ActivityTypeName = "Other", ActivityTypeId = -1};
                var nHTypeOtherList = new ArrayList();
                for (int j = 0; j < actOtherTypes.Length; j++)
                {
                    if (actOtherTypes[j].ActivityTypeID.Equals(-1))
                    {
                        var pelteriaNhTypes = new PELTERIANoteHistoryType()
                        {
                            ID = actOtherTypes[j].HistoryTypeGuid.ToString(),
                            NHistoryTypeName = actOtherTypes[j].Name,
                            NHistoryTypeId = actOtherTypes[j].HistoryTypeId,
                            IsActive = actOtherTypes[j].IsActive
                        };
                        nHTypeOtherList.Add(pelteriaNhTypes);
                    }
                }
                hActivityTypeOther.NoteHistoryTypeList = (PELTERIANoteHistoryType[])nHTypeOtherList.ToArray(typeof(PELTERIANoteHistoryType));
                typeList.Add(hActivityTypeOther);
            }
            catch (Exception e)
            {
                log.Warn("Retrieving activity types failed:" + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ItemError;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.GetActivityTypeList;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIAActivityTypeList";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;

                throw (new ACTSDKGenericException("GetPELTERIAActivityTypeList: " + e.Message));
            }
            return (PELTERIAActivityType[])typeList.ToArray(typeof(PELTERIAActivityType));
        }

        /// <summary>
        /// Returns one PELTERIANoteHistoryType for each SDK history type from the parameterless
        /// GetHistoryTypes. Each entry carries the GUID as a string, the name and the id, but no
        /// IsActive value. Failures are logged and rethrown as ACTSDKGenericException.
        /// </summary>
        public override PELTERIANoteHistoryType[] GetPELTERIANoteHistoryTypeList()
        {
            var typeList = new ArrayList();
            SyncError syncError = null;

            try
            {
                var acthtypes = PELTERIAActFramework.Histories.GetHistoryTypes();
                PELTERIANoteHistoryType pelteriaType =
                    new PELTERIANoteHistoryType() { ID = (-1).ToString(), NHistoryTypeName = "Note", NHistoryTypeId = -50 };
                for (int i = 0; i < acthtypes.Length; i++)
                {
                    pelteriaType = new PELTERIANoteHistoryType()
                    {
                        ID = acthtypes[i].HistoryTypeGuid.ToString(),
                        NHistoryTypeName = acthtypes[i].Name,
                        NHistoryTypeId = acthtypes[i].HistoryTypeId
                    };
                    typeList.Add(pelteriaType);
                }
            }
            catch (Exception e)
            {
                log.Warn("Retrieving noteHistories types failed:" + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ItemError;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.GetNoteHistoryTypeList;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetPELTERIANoteHistoryTypeList";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;

                throw (new ACTSDKGenericException("GetPELTERIANoteHistoryTypeList: " + e.Message));
            }
            return (PELTERIANoteHistoryType[])typeList.ToArray(typeof(PELTERIANoteHistoryType));
        }

        /// <summary>
        /// Narrows the list from GetPELTERIANoteHistoryTypeList to the entries that IsDefaultType
        /// accepts, keeping list order. A null or empty list yields an empty array.
        /// </summary>
        public override PELTERIANoteHistoryType[] GetDefaultHistoryTypes()
        {
            var nTypeTemps = GetPELTERIANoteHistoryTypeList();
            var nTypeList = new ArrayList();
            if (nTypeTemps != null)
            {
                foreach (PELTERIANoteHistoryType temp in nTypeTemps)
                {
                    if (temp != null)
                    {
                        var nType = PELTERIAActFramework.Histories.GetHistoryType(temp.NHistoryTypeName);
                        // The name returned by GetPELTERIANoteHistoryTypeList is looked up again to get
                        // the SDK history type id that IsDefaultType checks.
                        if (temp.IsDefaultType(nType.HistoryTypeId))
                        {
                            nTypeList.Add(temp);
                        }
                    }
                }
            }
            return (PELTERIANoteHistoryType[])nTypeList.ToArray(typeof(PELTERIANoteHistoryType));
        }

        /// <summary>
        /// Returns the cached object when Registry already knows the GUID. Otherwise it searches
        /// the contact's notes or histories for that GUID, builds the object and stores it in
        /// Registry before returning it. isNote decides whether notes or histories are searched, so
        /// a history GUID passed with isNote true is not found.
        /// </summary>
        public override PELTERIANoteHistory GetPELTERIANoteHistory(string noteHistoryGuid, PELTERIAContact pelteriaContact, bool isNote)
        {
            var pelteriaNoteHistory = Registry.getPELTERIANoteHistory(noteHistoryGuid);
            if (pelteriaNoteHistory == null)
            {
                var actNoteOrHistory = GetActHistoryOrNoteForContact(noteHistoryGuid, pelteriaContact, isNote);
                pelteriaNoteHistory = CreatePELTERIANoteHistory(actNoteOrHistory, isNote);
                Registry.addPELTERIANoteHistory(pelteriaNoteHistory);
            }
            return pelteriaNoteHistory;
        }

        /// <summary>
        /// Uses the same cache-then-create steps as GetPELTERIANoteHistory, but for an SDK Note or
        /// History already in hand, so no contact search is needed. isNote selects the cast: a Note
        /// passed with isNote false throws InvalidCastException, which is not caught here. A null
        /// input returns null before Registry is touched.
        /// </summary>
        private PELTERIANoteHistory LoadPELTERIANoteHistory(object actNoteOrHistory, bool isNote)
        {
            var id = "";
            if (actNoteOrHistory == null)
            {
                return null;
            }
            if (!isNote)
            {
                id = ((History) actNoteOrHistory).ID.ToString();
            }
            else
            {
                id = ((Note) actNoteOrHistory).ID.ToString();
            }

            // This method and GetPELTERIANoteHistory both look the registry up by the item's ID
            // string.
            var pelteriaNoteHistory = Registry.getPELTERIANoteHistory(id);
            if (pelteriaNoteHistory == null)
            {
                pelteriaNoteHistory = CreatePELTERIANoteHistory(actNoteOrHistory, isNote);
                Registry.addPELTERIANoteHistory(pelteriaNoteHistory);
            }
            return pelteriaNoteHistory;
        }

        /// <summary>
        /// Copies selected SDK fields into a Hashtable keyed by property name and builds the
        /// PELTERIANoteHistory from it. Histories get ID, CTime, ETime, MTime, StartTime,
        /// DurationMins, Type, Regarding, Details and ContactList. Notes get ID, the times,
        /// DisplayDate, a fixed Type, their text as Regarding, and ContactList. Any exception is
        /// logged, recorded in a SyncError and turned into a null return.
        /// </summary>
        private PELTERIANoteHistory CreatePELTERIANoteHistory(object actNoteOrHistory, bool isNote)
        {
            object txtValue;
            History actHistory;
            Note actNote;
            // Hashtable.Add throws on a repeated key, so each key is added at most once per
            // branch. A second Add of the same key would fall into the catch and make the whole
            // item null.
            var htProperties = new Hashtable();
            PELTERIANoteHistory pelteriaNoteHistory;
            SyncError syncError = null;
            var durationInMinutes = "";
            try
            {
                if (actNoteOrHistory == null)
                {
                    return null;
                }
                if (!isNote)
                {
                    actHistory = (History) actNoteOrHistory;
                    txtValue = actHistory.ID;
                    if (txtValue != null)
                    {
                        htProperties.Add("ID", txtValue.ToString());
                    }

                    txtValue = actHistory.CreateDate;
                    if (txtValue != null)
                    {
                        htProperties.Add("CTime", txtValue.ToString());
                    }

                    txtValue = actHistory.EditDate;
                    if (txtValue != null)
                    {
                        // ETime and MTime both take EditDate, so the two values are always equal
                        // for items built here.
                        htProperties.Add("ETime", txtValue.ToString());
                        htProperties.Add("MTime", txtValue.ToString());
                    }

                    txtValue = actHistory.StartTime;
                    if (txtValue != null)
                    {
                        htProperties.Add("StartTime", txtValue.ToString());
                    }

                    // The duration is end minus start in total minutes, formatted with ToString.
                    // Example: 10:00 to 11:30 gives "90", and 10:00 to 10:00:30 gives "0.5". An
                    // end before the start gives "0" instead of a negative value.
                    var actHistoryStartTime = actHistory.StartTime;
                    var actHistoryEndTime = actHistory.EndTime;
                    if (actHistoryEndTime.CompareTo(actHistoryStartTime) >= 0)
                    {
                        var duration = actHistoryEndTime.Subtract(actHistoryStartTime);
                        durationInMinutes = duration.TotalMinutes.ToString();
                    }
                    else
                    {
                        durationInMinutes = "0";
                    }
                    htProperties.Add("DurationMins", durationInMinutes);
              
                    // HistoryType is used without a null check. A NullReferenceException here is
                    // caught below and the item becomes null.
                    txtValue = actHistory.HistoryType.Name;
                    if (txtValue != null)
                    {
                        htProperties.Add("Type", txtValue.ToString());
                    }

                    // Regarding and Details are always added, as empty strings when the SDK value
                    // is null, so these keys exist for every history built here.
                    txtValue = actHistory.Regarding;
                    if (txtValue != null)
                    {
                        htProperties.Add("Regarding", txtValue.ToString());
                    }
                    else
                    {
                        htProperties.Add("Regarding", "");
                    }

                    txtValue = actHistory.Details;
                    if (txtValue != null)
                    {
                        // Details is stored as the raw object, while most other fields are stored
                        // through ToString.
                        htProperties.Add("Details", txtValue);
                    }
                    else
                    {
                        htProperties.Add("Details", "");
                    }

                    GetHistoryContactList(actHistory, htProperties);
                }
                else
                {
                    actNote = (Note) actNoteOrHistory;
                    txtValue = actNote.ID;
                    if (txtValue != null)
                    {
                        htProperties.Add("ID", txtValue.ToString());
                    }

                    txtValue = actNote.CreateDate;
                    if (txtValue != null)
                    {
                        htProperties.Add("CTime", txtValue.ToString());
                    }

                    txtValue = actNote.EditDate;
                    if (txtValue != null)
                    {
                        htProperties.Add("ETime", txtValue.ToString());
                        htProperties.Add("MTime", txtValue.ToString());
                    }

                    txtValue = actNote.DisplayDate;
                    if (txtValue != null)
                    {
                         htProperties.Add("DisplayDate", txtValue.ToString());
                    }

                    // Every note is labelled "Note" and its NoteText fills Regarding. Notes get no
                    // Details, StartTime or DurationMins keys.
                    htProperties.Add("Type", "Note");

                    txtValue = actNote.NoteText;
                    if (txtValue != null)
                    {
                        htProperties.Add("Regarding", txtValue);
                    }
                    else
                    {
                        htProperties.Add("Regarding", "");
                    }

                    // ContactList is added only when the note has one; see GetNoteContactList.
                    GetNoteContactList(actNote, htProperties);
                }
            }
            catch (Exception e)
            {
                log.Error("Creating PELTERIANoteHistory failed:" + e.Message, e);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ItemError;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.LoadPELTERIANoteHistory;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "CreatePELTERIANoteHistory";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;

                return null;
            }
            pelteriaNoteHistory = new PELTERIANoteHistory(htProperties);
            return pelteriaNoteHistory;
        }

        /// <summary>
        /// Loads every history (newest start time first) or every note (newest display date first)
        /// of the contact without a filter. It returns the first item whose ID.ToString() exactly
        /// equals the given string, comparing case-sensitively, or null. An unknown contact also
        /// gives null.
        /// </summary>
        private object GetActHistoryOrNoteForContact(string noteHistoryGuid, PELTERIAContact pelteriaContact, bool isNote)
        {
            var actContact = GetActContact(pelteriaContact.ID);
            if (actContact == null)
            {
                return null;
            }
            if (!isNote)
            {
                var actHistories = PELTERIAActFramework.Histories.GetHistories(GetHistorySortCriteriaByStartTime(), actContact);
                for (int i = 0; i < actHistories.Count; i++)
                {
                    if (actHistories[i] != null && actHistories[i].ID.ToString() == noteHistoryGuid)
                    {
                        return actHistories[i];
                    }
                }
            }
            else
            {
                var actNotes = PELTERIAActFramework.Notes.GetNotes(GetNotesSortCriteriaByDisplayDate(), actContact);
                for (int i = 0; i < actNotes.Count; i++)
                {
                    if (actNotes[i] != null && actNotes[i].ID.ToString() == noteHistoryGuid)
                    {
                        return actNotes[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the contact's histories, newest start time first. They are restricted by
        /// GetHistoryFilterByStartTime with isSendAllData false, so the time criterion applies
        /// unless filter.IsSyncingScopeChanged is set. Returns null for an unknown contact, and
        /// errors from building the filter propagate.
        /// </summary>
        private HistoryList GetActHistoriesForContact(string contactGuid, DTOFilter filter)
        {
            var actContact = GetActContact(contactGuid);
            if (actContact == null)
            {
                return null;
            }
            if (actContact.FullName == "Jane Sample")
            {
                log.Debug("here");
            }
            var actHistories = PELTERIAActFramework.Histories.GetHistories(GetHistorySortCriteriaByStartTime(), actContact,
                                                                      GetHistoryFilterByStartTime(filter, false));
            return actHistories;
        }

        /// <summary>
        /// Same steps as for histories, but for notes, sorted by display date and filtered by
        /// GetNotesFilterByDisplayDate. Returns null for an unknown contact.
        /// </summary>
        private NoteList GetActNotesForContact(string contactGuid, DTOFilter filter)
        {
            var actContact = GetActContact(contactGuid);
            if (actContact == null)
            {
                return null;
            }
            var actNotes = PELTERIAActFramework.Notes.GetNotes(GetNotesSortCriteriaByDisplayDate(), actContact,
                                                          GetNotesFilterByDisplayDate(filter, false));
            return actNotes;
        }

        /// <summary>
        /// Returns the contact's opportunities sorted by GetOpportunitySortCriteria and with no
        /// filter. The null is cast so the call resolves to the overload taking IFilterCriteria[].
        /// Returns null for an unknown contact.
        /// </summary>
        private OpportunityList GetActOpportunitiesForContact(string contactGuid)
        {
            var actContact = GetActContact(contactGuid);
            if (actContact == null)
            {
                return null;
            }
            var actOpportunities = PELTERIAActFramework.Opportunities.GetOpportunitiesByContact(actContact.ID,
                                                                                           GetOpportunitySortCriteria(),
                                                                                           (IFilterCriteria[])null);
            return actOpportunities;
        }

        /// <summary>
        /// Returns every product of the opportunity without sorting. The typed null selects the
        /// SortCriteria[] overload of GetProducts. Returns null when the opportunity is not found.
        /// </summary>
        private CustomEntityList<OpportunityProduct> GetActOpportunityProductsForOpportunity(string oppGuid)
        {
            var actOpportunity = GetActOpportunity(oppGuid);
            if (actOpportunity == null)
            {
                return null;
            }
            var actProducts = actOpportunity.GetProducts((Act.Shared.Collections.SortCriteria[])null);
            return actProducts;
        }

        /// <summary>
        /// Scans every product of the opportunity without stopping at a match, so if two products
        /// shared an ID string the later one would be returned. Returns null when either the
        /// opportunity or the product is absent.
        /// </summary>
        private OpportunityProduct GetActOpportunityProductForOpportunity(string oppGuid, string oppProductGuid)
        {
            OpportunityProduct foundProduct = null;
            OpportunityProduct actProduct = null;
            var actOpportunity = GetActOpportunity(oppGuid);
            if (actOpportunity == null)
            {
                return null;
            }
            var actProducts = actOpportunity.GetProducts((Act.Shared.Collections.SortCriteria[])null);
            if (actProducts != null && actProducts.Count > 0)
            {
                for (int i = 0; i < actProducts.Count; i++)
                {
                    actProduct = actProducts[i];
                    if (actProduct.ID.ToString() == oppProductGuid)
                    {
                        foundProduct = actProduct;
                    }
                }
            }
            return foundProduct;
        }

        #region Manage Histories, Notes, and their associations

        /// <summary>
        /// Builds the combined note/history list for one contact during a sync. HistoryNumber and
        /// NotesNumber act as switches: zero for both returns an empty array at once, and zero for
        /// one leaves that SDK list null. Both lists, null or not, then go to the Create…List
        /// converters with the sync context, and their results are joined by
        /// CreateNotesHistoryList. An exception inside is logged, recorded in a SyncError, and
        /// gives null, so callers can get null as well as an empty array.
        /// </summary>
        private PELTERIANoteHistory[] GetNoteHistoriesForContact(Contact contact,
                                                               IFilterCriteria[] historyFilter,
                                                               HistorySortCriteria[] historySortCriteria,
                                                               bool isNoteTypeSelected,
                                                               IFilterCriteria[] noteFilter,
                                                               NoteSortCriteria[] noteSortCriteria,
                                                               DTOFilter filter, 
                                                               SyncLogger syncLogger, string currentUserGUID, 
                                                               string dbName, string pelteriaContactGUID, string pelteriaUserName, bool isSendAllData)
        {
            SyncError syncError = null;
            PELTERIANoteHistory[] notesList = null;
            PELTERIANoteHistory[] historyList = null;
            PELTERIANoteHistory[] mergedList = null;
            log.Debug("GetNoteHistoriesForContact: " + contact.FullName);
            if (contact.FullName == "Jane Sample")
            {
                log.Debug("Here");
            }

            try
            {
                if ((filter.HistoryNumber == 0) && (filter.NotesNumber == 0))
                {
                    return new PELTERIANoteHistory[0];
                } else
                {
                    HistoryList actHistories = null;
                    // Only whether the count is positive matters for this fetch; the filter,
                    // including the counts, is passed on to the converters.
                    if (filter.HistoryNumber > 0)
                    {
                        actHistories = GetHistoriesForContact(contact, historyFilter, historySortCriteria);
                    }
                    NoteList actNotes = null;
                    if (filter.NotesNumber > 0)
                    {
                        actNotes = GetNotesForContact(contact, noteFilter, noteSortCriteria);
                    }
                    // Notes are converted before histories. A converter receives null when its
                    // fetch was skipped, and also when GetHistoriesForContact caught an error.
                    notesList = CreateNotesListByDisplayDate(actNotes, filter, pelteriaContactGUID, dbName, currentUserGUID, syncLogger, pelteriaUserName, isSendAllData);
                    historyList = CreateHistoryListByStartTime(actHistories, filter, pelteriaContactGUID, dbName, currentUserGUID, syncLogger, pelteriaUserName, isSendAllData);
                }

                mergedList = CreateNotesHistoryList(notesList, historyList);
            }
            catch (Exception e)
            {
                log.Warn("Retrieving noteHistories failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ItemError;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.GetNoteHistoryListForContact;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetNoteHistoriesForContact";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;

                return null;
            }

            log.Debug("/GetNoteHistoriesForContact: " + contact.FullName + "; " + mergedList.Length);
            return mergedList;
        }

        /// <summary>
        /// Joins the two arrays without re-sorting: all notes first, then all histories, each in
        /// its own order. Example: notes [n1, n2] and histories [h1] give [n1, n2, h1]. When one
        /// side is null or empty the other argument is returned as is, as the same instance and not
        /// a copy.
        /// </summary>
        private PELTERIANoteHistory[] CreateNotesHistoryList(PELTERIANoteHistory[] notesList,
                                                        PELTERIANoteHistory[] historyList)
        {
            var mergedList = new PELTERIANoteHistory[0];

            // Both null, or both non-null and empty, end here with a new empty array.
            if ((notesList == null && historyList == null) ||
                ((notesList != null && notesList.Length == 0) && 
                (historyList!= null && historyList.Length == 0)))
            {
                return mergedList;
            }

            if (notesList == null || notesList.Length == 0)
            {
                //if notes are empty, then return all histories
                return historyList;
            }

            if (historyList == null || historyList.Length == 0)
            {
                //if histories are empty, then return all notes
                return notesList;
            }

            //if neither are empty, then combine the two
            var combined = new ArrayList();
            for (int i = 0; i < notesList.Length; i++)
            {
                combined.Add(notesList[i]);
            }
            for (int i = 0; i < historyList.Length; i++)
            {
                combined.Add(historyList[i]);
            }
            mergedList = (PELTERIANoteHistory[])combined.ToArray(typeof(PELTERIANoteHistory));
            return mergedList;
        }

        /// <summary>
        /// Sorts histories by the STARTTIME field, newest first. A new one-element criteria array
        /// is built on every call.
        /// </summary>
        private HistorySortCriteria[] GetHistorySortCriteriaByStartTime()
        {
            var historyStartTime = PELTERIAActFramework.Histories.GetFieldDescriptor("STARTTIME") as HistoryFieldDescriptor;
            HistorySortCriteria[] hsc = {new HistorySortCriteria(historyStartTime, ListSortDirection.Descending)};
            return hsc;
        }

        /// <summary>
        /// Collects up to three criteria for a history query. They are the history type ids from
        /// filter.NHistoryTypes, the privacy criterion from filter.Visibility, and a STARTTIME
        /// range bounded by filter.LastSyncTime. The time criterion is skipped when isSendAllData
        /// is true or filter.IsSyncingScopeChanged is set, so those queries are not limited by
        /// start time.
        /// </summary>
        private IFilterCriteria[] GetHistoryFilterByStartTime(DTOFilter filter, bool isSendAllData)
        {
            var historyFilterList = new ArrayList();
            SyncError syncError;
            IFilterCriteria[] hsc = null;
            try
            {
                //build note type filter
                var actHType = PELTERIAActFramework.Histories.GetFieldDescriptor("HistoryTypeID") as HistoryFieldDescriptor;
                // filter.NHistoryTypes must be non-null. Otherwise the exception is logged below
                // and passed on to the caller.
                var htypeIdArray = new int[filter.NHistoryTypes.Length];
                for (int i = 0; i < filter.NHistoryTypes.Length; i++)
                {
                    // Example: types with ids 1, 4 and 7 give the array {1, 4, 7}. The In
                    // criterion then admits only histories whose HistoryTypeID is one of those.
                    htypeIdArray[i] = filter.NHistoryTypes[i].NHistoryTypeId;
                }
                var htypeFilter = new InFilterCriteria(actHType, htypeIdArray);
                if (htypeFilter != null)
                {
                    historyFilterList.Add(htypeFilter);
                }

                //build privacy filter
                ACTFilterCriteria visibility = new PrivateFilterCriteria(filter.Visibility);
                // The privacy criterion is added only when GetClause returns a clause; a null
                // clause leaves it out of the list.
                var visibilityClause = visibility.GetClause();
                if (visibilityClause != null)
                {
                    historyFilterList.Add(visibility);
                }

                //build time filter
                var fdescriptorStartTime = PELTERIAActFramework.Histories.GetFieldDescriptor("STARTTIME") as HistoryFieldDescriptor;
                
                // fromTime, a fixed DateTime, is passed after filter.LastSyncTime as the other
                // bound of the STARTTIME criterion.
                var fromTime = new DateTime(2050, 6, 6);

                var timeFilter = new DateFilterCriteria(fdescriptorStartTime, filter.LastSyncTime, fromTime);

                //if we are using a sync mode, we want to send all data across
                //if we are, ignore the start time filter
                if (!isSendAllData)
                {
                    if (!filter.IsSyncingScopeChanged)
                    {
                        if (timeFilter != null)
                        {
                            historyFilterList.Add(timeFilter);
                        }
                    }
                }

                // With no criteria collected, null is returned rather than an empty array. A
                // failure is passed on to the caller instead.
                if (historyFilterList.Count > 0)
                {
                    hsc = (IFilterCriteria[]) historyFilterList.ToArray(typeof (IFilterCriteria));
                }
            }
            catch (Exception e)
            {
                log.Warn("GetHistoryFilter by StartTime failed: " + e.Message);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ItemError;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.GetNoteHistoryListForContact;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetHistoryFilterByStartTime";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;
                // throw; rethrows the same exception with its original stack trace once the
                // SyncError is filled in.
                throw;
            }
            return hsc;
        }

        /// <summary>
        /// Copies the ID of each contact on the history, up to the first 1000, into a new ArrayList
        /// stored under "ContactList". Example: 1500 linked contacts yield 1000 IDs, indices 0 to
        /// 999, while the loop still visits all 1500. A null ContactList adds no key at all, so the
        /// property can be absent.
        /// </summary>
        private void GetHistoryContactList(History actHistory, Hashtable properties)
        {
            var contactGuids = new ArrayList();
            if (actHistory.ContactList == null)  // a list of contact guids
            {
                return;
            }

            //limit the amount of contacts in one history to 1000
            for (int i = 0; i < actHistory.ContactList.Count; i++)
            {
                if (i < 1000)
                {
                    contactGuids.Add(actHistory.ContactList[i].ID);
                }
            }

            properties.Add("ContactList", contactGuids);
        }

        /// <summary>
        /// Follows the same rules as GetHistoryContactList for a note's contacts: at most the first
        /// 1000 IDs, and no "ContactList" key when the note's ContactList is null.
        /// </summary>
        private void GetNoteContactList(Note actNote, Hashtable properties)
        {
            var contactGuids = new ArrayList();
            if (actNote.ContactList == null) //a list of contact guids
            {
                return;
            }

            //limit the amount of contacts in one note to 1000
            for (int i = 0; i < actNote.ContactList.Count; i++)
            {
                if (i < 1000)
                {
                    contactGuids.Add(actNote.ContactList[i].ID);
                }
            }

            properties.Add("ContactList", contactGuids);
        }

        /// <summary>
        /// Runs the history query with the given sort and filter criteria. On failure it logs the
        /// message together with the inner exception's message, or an empty string when there is
        /// none. It then fills a SyncError and returns null instead of throwing, so
        /// GetNoteHistoriesForContact carries on with notes only.
        /// </summary>
        private HistoryList GetHistoriesForContact(Contact contact, IFilterCriteria[] filters, HistorySortCriteria[] sortCriteria)
        {
            HistoryList histories = null;
            SyncError syncError = null;
            var innerExMsg = "";
            try
            {
                histories = PELTERIAActFramework.Histories.GetHistories(sortCriteria, contact, filters);
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    innerExMsg = e.InnerException.Message;
                }
                log.Warn("Retrieving histories failed: " + e.Message + " Inner exception is: " + innerExMsg);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.ItemError;
                syncError.Severity = SyncErrorSeverity.Error;
                syncError.Category = SyncErrorCategory.GetNoteHistoryListForContact;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "ACTSDKGateway";
                syncError.MethodName = "GetHistoriesForContact";
                syncError.DatabaseName = CurrentDatabaseName;
                syncError.DBUserName = CurrentUserName;

                return null;
            }
            return histories;
        }

        /// <summary>
        /// Sorts notes by the DISPLAYDATE field, newest first, in the same way histories are sorted
        /// by STARTTIME.
        /// </summary>
        private NoteSortCriteria[] GetNotesSortCriteriaByDisplayDate()
        {
            var noteDisplayDate = PELTERIAActFramework.Notes.GetFieldDescriptor("DISPLAYDATE") as NoteFieldDescriptor;
            NoteSortCriteria[] nsc = { new NoteSortCriteria(noteDisplayDate, ListSortDirection.Descending) };
            return nsc;
        }
        #endregion

    }
}
