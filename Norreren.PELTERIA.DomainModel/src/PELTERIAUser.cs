using System;
using System.Xml.Serialization;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// A database user synced to a handheld: his logins, his sync filter and the counters and
	/// times of his last syncs. Saved in settings.pelteria by XmlSerializer; the element names
	/// SyncActivites, FieldInfo and OpportunityFieldInfo are the ones ProfileLoader reads.
	/// </summary>
	public class PELTERIAUser : SyncFilter, ISyncFilter
	{
		#region Fields
		private string m_pelteriaUserName = "";
		private Password m_pelteriaPassword;
		private string m_dbUserName = "";
		private Password m_dbPassword;
		private UserStatus m_userStatus = UserStatus.Enabled;

		private int m_contactsSent;
		private int m_contactsReceived;
		private int m_activitiesSent;
		private int m_activitiesReceived;
		private int m_nhSent;
		private int m_nhReceived;
		private int m_opportunitiesSent;
		private int m_opportunitiesReceived;
		private int m_secondaryContactsSent;
		private int m_secondaryContactsReceived;

		private bool m_syncON;
		private bool m_syncPrivateContacts = true;
		private bool m_useProfile;
		private string m_syncProfileID = "";
		private bool m_isSetForSendAllData;
		private bool m_isConfigSent;
		private SyncModeUIRequest m_syncModeUIRequest = SyncModeUIRequest.NoSync;
		private DateTime m_lastTimeSync;
		private DateTime m_lastTimeDataReceived;
		private DateTime m_lastTimeConfigSync;
		private DateTime m_lastTimeConfigSaved;
		private DateTime m_lastRemoteDBSyncTime;
		private string m_lastTimeSyncedStatus = "";

		// The ISyncFilter members saved under this class's own element names; the rest are in SyncFilter.
		private bool m_syncActivities;
		private PELTERIAActivityType[] m_activityTypesToSync = new PELTERIAActivityType[0];
		// Field lists stay null until set: ProfileLoader then falls back to the database's lists.
		private PELTERIAFieldInfo[] m_fieldInfoList;
		private PELTERIAOpportunityFieldInfo[] m_opportunityFieldInfoList;
		private DateTime m_filterActivitiesStartDate;
		#endregion

		public PELTERIAUser()
		{
		}

		#region Properties
		public string PELTERIAUserName
		{
			get { return m_pelteriaUserName; }
			set { m_pelteriaUserName = value; }
		}

		public Password PELTERIAPassword
		{
			get { return m_pelteriaPassword; }
			set { m_pelteriaPassword = value; }
		}

		public string DBUserName
		{
			get { return m_dbUserName; }
			set { m_dbUserName = value; }
		}

		public Password DBPassword
		{
			get { return m_dbPassword; }
			set { m_dbPassword = value; }
		}

		public UserStatus UserStatus
		{
			get { return m_userStatus; }
			set { m_userStatus = value; }
		}

		public int ContactsSent
		{
			get { return m_contactsSent; }
			set { m_contactsSent = value; }
		}

		public int ContactsReceived
		{
			get { return m_contactsReceived; }
			set { m_contactsReceived = value; }
		}

		public int ActivitiesSent
		{
			get { return m_activitiesSent; }
			set { m_activitiesSent = value; }
		}

		public int ActivitiesReceived
		{
			get { return m_activitiesReceived; }
			set { m_activitiesReceived = value; }
		}

		public int NHSent
		{
			get { return m_nhSent; }
			set { m_nhSent = value; }
		}

		public int NHReceived
		{
			get { return m_nhReceived; }
			set { m_nhReceived = value; }
		}

		public int OpportunitiesSent
		{
			get { return m_opportunitiesSent; }
			set { m_opportunitiesSent = value; }
		}

		public int OpportunitiesReceived
		{
			get { return m_opportunitiesReceived; }
			set { m_opportunitiesReceived = value; }
		}

		public int SecondaryContactsSent
		{
			get { return m_secondaryContactsSent; }
			set { m_secondaryContactsSent = value; }
		}

		public int SecondaryContactsReceived
		{
			get { return m_secondaryContactsReceived; }
			set { m_secondaryContactsReceived = value; }
		}

		public bool SyncON
		{
			get { return m_syncON; }
			set { m_syncON = value; }
		}

		public bool SyncPrivateContacts
		{
			get { return m_syncPrivateContacts; }
			set { m_syncPrivateContacts = value; }
		}

		public bool UseProfile
		{
			get { return m_useProfile; }
			set { m_useProfile = value; }
		}

		public string SyncProfileID
		{
			get { return m_syncProfileID; }
			set { m_syncProfileID = value; }
		}

		public bool IsSetForSendAllData
		{
			get { return m_isSetForSendAllData; }
			set { m_isSetForSendAllData = value; }
		}

		public bool IsConfigSent
		{
			get { return m_isConfigSent; }
			set { m_isConfigSent = value; }
		}

		public SyncModeUIRequest SyncModeUIRequest
		{
			get { return m_syncModeUIRequest; }
			set { m_syncModeUIRequest = value; }
		}

		public DateTime LastTimeSync
		{
			get { return m_lastTimeSync; }
			set { m_lastTimeSync = value; }
		}

		/// <summary>
		/// The time a sync that is being finished counts as done at; it becomes LastTimeSync once
		/// the user's data has been delivered.
		/// </summary>
		[XmlIgnore]
		public DateTime CurrentTimeSync
		{
			get { return DateTime.Now; }
		}

		public DateTime LastTimeDataReceived
		{
			get { return m_lastTimeDataReceived; }
			set { m_lastTimeDataReceived = value; }
		}

		public DateTime LastTimeConfigSync
		{
			get { return m_lastTimeConfigSync; }
			set { m_lastTimeConfigSync = value; }
		}

		public DateTime LastTimeConfigSaved
		{
			get { return m_lastTimeConfigSaved; }
			set { m_lastTimeConfigSaved = value; }
		}

		public DateTime LastRemoteDBSyncTime
		{
			get { return m_lastRemoteDBSyncTime; }
			set { m_lastRemoteDBSyncTime = value; }
		}

		/// <summary>
		/// Text shown in the console's last sync result column until a sync reports a new one.
		/// </summary>
		public string LastTimeSyncedStatus
		{
			get { return m_lastTimeSyncedStatus; }
			set { m_lastTimeSyncedStatus = value; }
		}
		#endregion

		#region ISyncFilter Members
		[XmlElement("SyncActivites")]
		public bool SyncActivities
		{
			get { return m_syncActivities; }
			set { m_syncActivities = value; }
		}

		public PELTERIAActivityType[] ActivityTypesToSync
		{
			get { return m_activityTypesToSync; }
			set { m_activityTypesToSync = value; }
		}

		[XmlElement("FieldInfo")]
		public PELTERIAFieldInfo[] FieldInfoList
		{
			get { return m_fieldInfoList; }
			set { m_fieldInfoList = value; }
		}

		[XmlElement("OpportunityFieldInfo")]
		public PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList
		{
			get { return m_opportunityFieldInfoList; }
			set { m_opportunityFieldInfoList = value; }
		}

		public DateTime FilterActivitiesStartDate
		{
			get { return m_filterActivitiesStartDate; }
			set { m_filterActivitiesStartDate = value; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The list boxes draw users by their database login.
		/// </summary>
		public override string ToString()
		{
			return DBUserName;
		}

		/// <summary>
		/// Users are equal when both the database user ID and the handheld account name match,
		/// so the same user read from two settings files is found again; anything that is not a
		/// PELTERIAUser is unequal.
		/// </summary>
		public override bool Equals(object pelteriaUser)
		{
			PELTERIAUser user = pelteriaUser as PELTERIAUser;
			if (user == null)
				return false;
			return this.ID == user.ID && this.PELTERIAUserName == user.PELTERIAUserName;
		}

		public override int GetHashCode()
		{
			return (this.ID == null) ? 0 : this.ID.GetHashCode();
		}
		#endregion
	}
}
