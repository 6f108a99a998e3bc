using System;
using System.Xml.Serialization;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// The ISyncFilter settings PELTERIAUser and SyncProfile share. The members saved under
	/// different element names in settings.pelteria are declared in the two classes themselves.
	/// </summary>
	public abstract class SyncFilter : DomainObject
	{
		#region Fields
		// The allow flags start as in DTOUserProfileInfo.
		private bool m_syncAllContacts;
		private bool m_syncClearedActivities;
		private bool m_oneWaySync;
		private bool m_allowExport = true;
		private bool m_allowSendAllData = true;
		private bool m_allowImport = true;
		private bool m_allowCalendarExport = true;
		private NumberHToSync m_numberHToSync;
		private NumberNToSync m_numberNToSync;
		private PELTERIANoteHistoryType[] m_nhTypesToSync = new PELTERIANoteHistoryType[0];
		private SyncActivitiesFor m_syncActivitiesFor;
		private SyncStartBefore m_syncActivitiesStarting;
		private SyncEndAfter m_syncActivitiesEnding;
		private string m_fullName = "";
		private DTOFieldInfo[] m_dtoFieldInfoList;
		private bool m_syncSecondaryContacts;
		private bool m_syncOpportunities;
		private DTOOpportunityFieldInfo[] m_dtoOpportunityFieldInfoList;
		private PELTERIAProcess[] m_processesToSync = new PELTERIAProcess[0];
		private string[] m_statusesToSync;
		private bool m_isSyncingScopeChanged;
		private bool m_isOneWaySyncChanged;
		private bool m_isAllowExportChanged;
		private bool m_isAllowSendAllDataChanged;
		private bool m_isAllowImportChanged;
		private bool m_isAllowCalendarExportChanged;
		private AccountTypeName m_accountTypeName;
		private bool m_securityPurchased;
		private PELTERIAPlusType m_pelteriaPlusType;
		private DBUserInfo[] m_userInfoList = new DBUserInfo[0];
		private DBOpportunityUserInfo[] m_opportunityUserInfoList = new DBOpportunityUserInfo[0];
		private bool m_filterByActivitesStartDate;
		private bool m_filterByOpenActivites;
		private bool m_alwaysSyncContactsCreatedByPELTERIA;
		private string[] m_groupsToSyncGUIDs = new string[0];
		private string m_groupForNewContactsGUID = "";
		#endregion

		#region ISyncFilter Members
		public bool SyncAllContacts
		{
			get { return m_syncAllContacts; }
			set { m_syncAllContacts = value; }
		}

		public bool SyncClearedActivities
		{
			get { return m_syncClearedActivities; }
			set { m_syncClearedActivities = value; }
		}

		public bool OneWaySync
		{
			get { return m_oneWaySync; }
			set { m_oneWaySync = value; }
		}

		public bool AllowExport
		{
			get { return m_allowExport; }
			set { m_allowExport = value; }
		}

		public bool AllowSendAllData
		{
			get { return m_allowSendAllData; }
			set { m_allowSendAllData = value; }
		}

		public bool AllowImport
		{
			get { return m_allowImport; }
			set { m_allowImport = value; }
		}

		public bool AllowCalendarExport
		{
			get { return m_allowCalendarExport; }
			set { m_allowCalendarExport = value; }
		}

		public NumberHToSync NumberHToSync
		{
			get { return m_numberHToSync; }
			set { m_numberHToSync = value; }
		}

		public NumberNToSync NumberNToSync
		{
			get { return m_numberNToSync; }
			set { m_numberNToSync = value; }
		}

		public PELTERIANoteHistoryType[] NHTypesToSync
		{
			get { return m_nhTypesToSync; }
			set { m_nhTypesToSync = value; }
		}

		public SyncActivitiesFor SyncActivitiesFor
		{
			get { return m_syncActivitiesFor; }
			set { m_syncActivitiesFor = value; }
		}

		public SyncStartBefore SyncActivitiesStarting
		{
			get { return m_syncActivitiesStarting; }
			set { m_syncActivitiesStarting = value; }
		}

		public SyncEndAfter SyncActivitiesEnding
		{
			get { return m_syncActivitiesEnding; }
			set { m_syncActivitiesEnding = value; }
		}

		public string FullName
		{
			get { return m_fullName; }
			set { m_fullName = value; }
		}

		[XmlIgnore]
		public DTOFieldInfo[] DTOFieldInfoList
		{
			get { return m_dtoFieldInfoList; }
			set { m_dtoFieldInfoList = value; }
		}

		public bool SyncSecondaryContacts
		{
			get { return m_syncSecondaryContacts; }
			set { m_syncSecondaryContacts = value; }
		}

		public bool SyncOpportunities
		{
			get { return m_syncOpportunities; }
			set { m_syncOpportunities = value; }
		}

		[XmlIgnore]
		public DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList
		{
			get { return m_dtoOpportunityFieldInfoList; }
			set { m_dtoOpportunityFieldInfoList = value; }
		}

		public PELTERIAProcess[] ProcessesToSync
		{
			get { return m_processesToSync; }
			set { m_processesToSync = value; }
		}

		public string[] StatusesToSync
		{
			get { return m_statusesToSync; }
			set { m_statusesToSync = value; }
		}

		public bool IsSyncingScopeChanged
		{
			get { return m_isSyncingScopeChanged; }
			set { m_isSyncingScopeChanged = value; }
		}

		public bool IsOneWaySyncChanged
		{
			get { return m_isOneWaySyncChanged; }
			set { m_isOneWaySyncChanged = value; }
		}

		public bool IsAllowExportChanged
		{
			get { return m_isAllowExportChanged; }
			set { m_isAllowExportChanged = value; }
		}

		public bool IsAllowSendAllDataChanged
		{
			get { return m_isAllowSendAllDataChanged; }
			set { m_isAllowSendAllDataChanged = value; }
		}

		public bool IsAllowImportChanged
		{
			get { return m_isAllowImportChanged; }
			set { m_isAllowImportChanged = value; }
		}

		public bool IsAllowCalendarExportChanged
		{
			get { return m_isAllowCalendarExportChanged; }
			set { m_isAllowCalendarExportChanged = value; }
		}

		public AccountTypeName AccountTypeName
		{
			get { return m_accountTypeName; }
			set { m_accountTypeName = value; }
		}

		public bool SecurityPurchased
		{
			get { return m_securityPurchased; }
			set { m_securityPurchased = value; }
		}

		public PELTERIAPlusType PELTERIAPlusType
		{
			get { return m_pelteriaPlusType; }
			set { m_pelteriaPlusType = value; }
		}

		public DBUserInfo[] UserInfoList
		{
			get { return m_userInfoList; }
			set { m_userInfoList = value; }
		}

		public DBOpportunityUserInfo[] OpportunityUserInfoList
		{
			get { return m_opportunityUserInfoList; }
			set { m_opportunityUserInfoList = value; }
		}

		public bool FilterByActivitesStartDate
		{
			get { return m_filterByActivitesStartDate; }
			set { m_filterByActivitesStartDate = value; }
		}

		public bool FilterByOpenActivites
		{
			get { return m_filterByOpenActivites; }
			set { m_filterByOpenActivites = value; }
		}

		public bool AlwaysSyncContactsCreatedByPELTERIA
		{
			get { return m_alwaysSyncContactsCreatedByPELTERIA; }
			set { m_alwaysSyncContactsCreatedByPELTERIA = value; }
		}

		public string[] GroupsToSyncGUIDs
		{
			get { return m_groupsToSyncGUIDs; }
			set { m_groupsToSyncGUIDs = value; }
		}

		public string GroupForNewContactsGUID
		{
			get { return m_groupForNewContactsGUID; }
			set { m_groupForNewContactsGUID = value; }
		}
		#endregion
	}
}
