using System;
using System.Collections;
using System.Collections.Generic;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DBManager
{
    /// <summary>
    /// Sync filter settings passed between the settings step and the sync task. The constructor
    /// sets the defaults.
    /// </summary>
    public class DTOFilter
    {
        public DTOFilter()
        {
            MappedFieldsList = null;
            this.Visibility = DBManager.Visibility.All;
            this.IncludeAllContacts = false;
            this.Groups = null;
            this.NHistoryTypes = null;
            this.HistoryNumber = 0;
            this.NotesNumber = 0;
            this.SendAllData = false;
            this.FilterByActivitiesStartDate = false;
            // Defaults to January 1 of the previous calendar year; for example, during 2024 this
            // gives 1/1/2023. It applies only when FilterByActivitiesStartDate is true.
            this.FilterActivitiesStartDate = new DateTime(DateTime.Now.Year- 1, 1, 1); //Default is 1/1/last year
            this.FilterByOpenActivites = false;
            // Both user info tables start empty rather than null, so callers can add to them
            // without a null check.
            this.UserInfoList = new Hashtable();
            this.OpportunityUserInfoList = new Hashtable();
            // Sync-everything flags default to true, while opportunities and cleared activities
            // are opt-in.
            this.SyncActivities = true;
            this.AlwaysSyncContactsCreatedByPELTERIA = true;
            this.SyncSecondaryContacts = true;
            this.IsSyncingScopeChanged = false;
            this.SyncClearedActivities = false;
            // Fields not set here, such as Statuses, ActivityTypes, MaxContactsToSyncNo and the
            // sync times, keep their .NET defaults: null, 0 or DateTime.MinValue.
            this.AccountTypeName = AccountTypeName.All;
            this.SyncOpportunities = false;
            this.Processes = null;
            this.OpportunityMappedFieldsList = null;
        }

        /// <summary>
        /// List of the Custom Field Mapped Parameters, to be used to synchronize CF with PELTERIA.
        /// </summary>
        public SortedList MappedFieldsList;

        public SortedList OpportunityMappedFieldsList;

        /// <summary>
        /// Designates the time of the last sync performed. (set in SyncSettings and used 
        /// by SyncTask). *** This filter IS NOT USED for the first sync ***
        /// </summary>
        public DateTime LastSyncTime;

        /// <summary>
        /// Sets the time of the current sync.  This is reset during SyncSettings.
        /// </summary>
        public DateTime CurrentSyncTime;

        /// <summary>
        /// Private contacts, public contacts, or all
        /// </summary>
        public Visibility Visibility;

        /// <summary>
        /// All contacts or only subscibed
        /// </summary>
        public bool IncludeAllContacts = false;

        /// <summary>
        /// Groups array
        /// </summary>
        public PELTERIAGroup[] Groups;

        /// <summary>
        /// Group to be used for the new contacts
        /// </summary>
        public PELTERIAGroup GroupForNewContacts;

        /// <summary>
        /// Activities start time filter
        /// </summary>
        public DateTime ActivityStartTime;

        /// <summary>
        /// Activities end time filter
        /// </summary>
        public DateTime ActivityEndTime;

        /// <summary>
        /// Activitie types
        /// </summary>
        public PELTERIAActivityType[] ActivityTypes;

        /// <summary>
        /// NoteHistory types
        /// </summary>
        public PELTERIANoteHistoryType[] NHistoryTypes;

        /// <summary>
        /// Processes types
        /// </summary>
        public PELTERIAProcess[] Processes;

        /// <summary>
        /// Statuses types
        /// </summary>
        public string[] Statuses;

        /// <summary>
        /// Number of the history to synchronize
        /// </summary>
        public int HistoryNumber;

        /// <summary>
        /// Number of notes to synchronize
        /// </summary>
        public int NotesNumber;

        /// <summary>
        /// To resynchronize all the data on the next sync.
        /// </summary>
        public bool SendAllData;

        /// <summary>
        /// Synchronizes "cleared" activities.
        /// </summary>
        public bool SyncClearedActivities;

        /// <summary>
        /// Designates if only Activities, Notes, or All information should be sent to the HandHeld.
        /// </summary>
        public SyncActivitiesFor SyncActivitiesFor;

        /// <summary>
        /// Filters activities by their start date.
        /// </summary>
        public bool FilterByActivitiesStartDate;

        /// <summary>
        /// Date to use as a start date for Activities synchronized.
        /// </summary>
        public DateTime FilterActivitiesStartDate;

        /// <summary>
        /// Only syncs open activities
        /// </summary>
        public bool FilterByOpenActivites;

        /// <summary>
        /// User info list used for validations by -OWN/REP/MGR filters
        /// </summary>
        public Hashtable UserInfoList;

        /// <summary>
        /// Opportunity User info list used for validations by -OWN/REP/MGR filters
        /// </summary>
        public Hashtable OpportunityUserInfoList;

        /// <summary>
        /// Synchronizes the specific certain number of contacts
        /// </summary>
        public int MaxContactsToSyncNo;

        /// <summary>
        /// Sync all activities, or only passed from the Windows Client. If true - then all activities 
        /// will be synchronized.
        /// </summary>
        public bool SyncActivities;

        /// <summary>
        /// Sync all contacts or only passed from the Windows Client. If true - then all contacts will
        /// be synchronized, including the ones created by the HandHeld Client.
        /// </summary>
        public bool AlwaysSyncContactsCreatedByPELTERIA;

        /// <summary>
        /// Sync secondary contacts
        /// </summary>
        public bool SyncSecondaryContacts;

        /// <summary>
        /// Sync opportunities
        /// </summary>
        public bool SyncOpportunities;

        /// <summary>
        /// If true - refreshes Registry Cache and send contacts.
        /// </summary>
        public bool IsSyncingScopeChanged;

        /// <summary>
        /// Sync only People, Company, or All
        /// </summary>
        public AccountTypeName AccountTypeName;
    }
}
