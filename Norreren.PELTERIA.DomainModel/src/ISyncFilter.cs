using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using System.Xml.Serialization;
using System;

namespace Norreren.PELTERIA.DomainModel
{
    /// <summary>
    /// Per-user filter deciding what data is sent to the handheld and which settings apply to it.
    /// </summary>
    public interface ISyncFilter
    {
        #region Properties

        /// <summary>
        /// true if all contacts are being sync-ed to device
        /// false if a group of contacts is being sync-ed to device
        /// </summary>
        bool SyncAllContacts { get; set; }

        /// <summary>
        /// true if activities are being sync-ed to device
        /// false if activities are not being sync-ed to device
        /// </summary>
        bool SyncActivities { get; set; }

        /// <summary>
        /// true if cleared activities are being sync-ed to device
        /// false if they are not being sync-ed
        /// </summary>
        bool SyncClearedActivities { get; set; }

        /// <summary>
        /// OneWaySync, AllowExport, AllowSendAllData, AllowImport and AllowCalendarExport mirror
        /// the same settings in DTOUserProfileInfo.
        /// </summary>
        bool OneWaySync { get; set; }

        bool AllowExport { get; set; }

        bool AllowSendAllData { get; set; }

        bool AllowImport { get; set; }
        bool AllowCalendarExport { get; set; }

        /// <summary>
        /// an array of Activity Types (PELTERIAActivityType) being sync-ed to device
        /// </summary>
        PELTERIAActivityType[] ActivityTypesToSync { get; set; }

        /// <summary>
        /// number of those activities that have associated writting pad
        /// These notes are what being sync-ed
        /// </summary>
        NumberHToSync NumberHToSync { get; set; }


        /// <summary>
        /// Count limit for note histories, paired with NumberHToSync.
        /// </summary>
        NumberNToSync NumberNToSync { get; set; }

        /// <summary>
        /// array of note history types (see NoteHistoryType class)
        /// these note histories are being sync-ed to device
        /// </summary>
        PELTERIANoteHistoryType[] NHTypesToSync { get; set; }

        /// <summary>
        /// Who's activities (self, all)
        /// </summary>
        SyncActivitiesFor SyncActivitiesFor { get; set; }

        /// <summary>
        /// Start time filter (none, 12.01AM today, 12:01AM yesterday, tomorrow, in 3 days)
        /// </summary>
        SyncStartBefore SyncActivitiesStarting { get; set; }

        /// <summary>
        /// End time filter (beginning today, in3, ...)
        /// </summary>
        SyncEndAfter SyncActivitiesEnding { get; set; }

        /// <summary>
        /// The login name of the user this filter is for.
        /// </summary>
        string FullName { get; set; }

        /// <summary>
        /// Contacts Tab: A list of PELTERIAFieldInfo objects with db name and display names for all
        /// fields
        /// </summary>
        PELTERIAFieldInfo[] FieldInfoList { get; set; }

        /// <summary>
        /// Complete list of selected fields for the user. This is a serialized object
        /// sent to HH.
        /// </summary>
        [XmlIgnore]
        DTOFieldInfo[] DTOFieldInfoList { get; set; }

        /// <summary>
        /// Secondary Contacts (partners, etc.)
        /// </summary>
        bool SyncSecondaryContacts { get; set; }

        /// <summary>
        /// Opportunities
        /// </summary>
        bool SyncOpportunities { get; set; }

        /// <summary>
        /// Opportunities Tab: A list of PELTERIAFieldInfo objects with db name and display names for all
        /// fields
        /// </summary>
        PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList { get; set; }

        /// <summary>
        /// Complete list of selected oppty fields for the user. This is a serialized object
        /// sent to HH.
        /// </summary>
        [XmlIgnore]
        DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList { set; get; }

        /// <summary>
        /// Opportunity Process
        /// </summary>
        PELTERIAProcess[] ProcessesToSync { get; set; }

        /// <summary>
        /// Opportunity Status
        /// </summary>
        string[] StatusesToSync { get; set; }

        /// <summary>
        /// Each Is...Changed flag records whether the matching setting was altered, so the change
        /// can be acted on separately from the setting's value.
        /// </summary>
        bool IsSyncingScopeChanged { get; set; }
        bool IsOneWaySyncChanged { get; set; }
        bool IsAllowExportChanged { get; set; }

        bool IsAllowSendAllDataChanged { get; set; }
        bool IsAllowImportChanged { get; set; }
        bool IsAllowCalendarExportChanged { get; set; }
        AccountTypeName AccountTypeName { get; set; }
        bool SecurityPurchased { get; set; }
        PELTERIAPlusType PELTERIAPlusType { get; set; }
        /// <summary>
        /// Lists of database users for the contact and opportunity settings.
        /// </summary>
        DBUserInfo[] UserInfoList { get; set; }
        DBOpportunityUserInfo[] OpportunityUserInfoList { get; set; }

        /// <summary>
        /// value to check wheteher sync should be based on StartDate and DateCompleted
        /// </summary>
        bool FilterByActivitesStartDate { get; set; }
        /// <summary>
        /// Used only when FilterByActivitesStartDate is true.
        /// </summary>
        DateTime FilterActivitiesStartDate { get; set; }
        bool FilterByOpenActivites { get; set; }
        bool AlwaysSyncContactsCreatedByPELTERIA { get; set; }
        /// <summary>
        /// Groups are referenced by GUID string. GroupForNewContactsGUID names the group that
        /// receives contacts created on the handheld.
        /// </summary>
        string[] GroupsToSyncGUIDs { get; set; }
        string GroupForNewContactsGUID { get; set; }

        #endregion
    }
}
