using System;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// Settings of one synced database: its file and administrator login, its users and sync
	/// profiles, its sync configuration and status, and the lookup lists read from it. Saved in
	/// settings.pelteria by XmlSerializer under the element names ProfileLoader reads.
	/// </summary>
	public class HHCDBSettings : IHHCNode
	{
		#region Fields
		private string m_databaseFileName = "";
		private string m_adminUserName = "";
		private Password m_adminPassword;
		private string m_currentHost = "";
		private string m_cultureInfoName = "";
		private string m_currencyISO = "";
		private bool m_deleteFromDB;
		private bool m_isSetForSendAllData;
		private DateTime m_lastTimeSaved;
		private PELTERIAUser[] m_userList = new PELTERIAUser[0];
		private SyncConfig m_syncConfig = new SyncConfigMUP();
		private SyncStatus m_syncStatus = new SyncStatus();
		private SyncProfilesList m_syncProfilesList = new SyncProfilesList();
		private PELTERIAActivityType[] m_activityTypeList;
		private PELTERIAPriority[] m_priorities;
		private PELTERIAProcess[] m_processList;
		private PELTERIAProduct[] m_products;
		#endregion

		#region Constructors
		public HHCDBSettings()
		{
		}

		/// <summary>
		/// The console builds new database settings in its own mode; every mode it runs in keeps
		/// the MUP sync configuration, as ProfileLoader reads it.
		/// </summary>
		public HHCDBSettings(PELTERIAPluginMode pluginMode) : this()
		{
		}
		#endregion

		#region Properties
		public string DatabaseFileName
		{
			get { return m_databaseFileName; }
			set { m_databaseFileName = value; }
		}

		/// <summary>
		/// The database's name: its file name without folder and extension, so
		/// "C:\Data\Sales.PAD" gives "Sales". Users, caches and sync logs are kept under it.
		/// </summary>
		public string CurrentDatabase
		{
			get
			{
				string name = m_databaseFileName;
				name = name.Substring(name.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
				int dot = name.LastIndexOf('.');
				if (dot > 0)
				{
					name = name.Substring(0, dot);
				}
				return name;
			}
		}

		public string AdminUserName
		{
			get { return m_adminUserName; }
			set { m_adminUserName = value; }
		}

		public Password AdminPassword
		{
			get { return m_adminPassword; }
			set { m_adminPassword = value; }
		}

		public string CurrentHost
		{
			get { return m_currentHost; }
			set { m_currentHost = value; }
		}

		public string CultureInfoName
		{
			get { return m_cultureInfoName; }
			set { m_cultureInfoName = value; }
		}

		public string CurrencyISO
		{
			get { return m_currencyISO; }
			set { m_currencyISO = value; }
		}

		public bool DeleteFromDB
		{
			get { return m_deleteFromDB; }
			set { m_deleteFromDB = value; }
		}

		public bool IsSetForSendAllData
		{
			get { return m_isSetForSendAllData; }
			set { m_isSetForSendAllData = value; }
		}

		public DateTime LastTimeSaved
		{
			get { return m_lastTimeSaved; }
			set { m_lastTimeSaved = value; }
		}

		public PELTERIAUser[] UserList
		{
			get { return m_userList; }
			set { m_userList = value; }
		}

		public SyncConfig SyncConfig
		{
			get { return m_syncConfig; }
			set { m_syncConfig = value; }
		}

		public SyncStatus SyncStatus
		{
			get { return m_syncStatus; }
			set { m_syncStatus = value; }
		}

		public SyncProfilesList SyncProfilesList
		{
			get { return m_syncProfilesList; }
			set { m_syncProfilesList = value; }
		}

		public PELTERIAActivityType[] ActivityTypeList
		{
			get { return m_activityTypeList; }
			set { m_activityTypeList = value; }
		}

		public PELTERIAPriority[] Priorities
		{
			get { return m_priorities; }
			set { m_priorities = value; }
		}

		public PELTERIAProcess[] ProcessList
		{
			get { return m_processList; }
			set { m_processList = value; }
		}

		public PELTERIAProduct[] Products
		{
			get { return m_products; }
			set { m_products = value; }
		}
		#endregion

		#region IHHCNode Members
		/// <summary>
		/// A database node of the profile tree lists the database's profiles.
		/// </summary>
		public PELTERIANodeType NodeType
		{
			get { return PELTERIANodeType.Database; }
		}

		public string NodeText
		{
			get { return this.CurrentDatabase; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns null when no profile of this database has the ID.
		/// </summary>
		public SyncProfile GetSyncProfileByID(string profileID)
		{
			if (m_syncProfilesList != null)
			{
				for (int i = 0; i < m_syncProfilesList.Count; i++)
				{
					if (m_syncProfilesList[i].ID == profileID)
					{
						return m_syncProfilesList[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An edited user (the same object, or one equal to it) replaces the one in the list; any
		/// other is added at the end.
		/// </summary>
		public void AddPELTERIAUser(PELTERIAUser pelteriaUser)
		{
			for (int i = 0; i < m_userList.Length; i++)
			{
				if (ReferenceEquals(m_userList[i], pelteriaUser) || m_userList[i].Equals(pelteriaUser))
				{
					m_userList[i] = pelteriaUser;
					return;
				}
			}
			PELTERIAUser[] userList = new PELTERIAUser[m_userList.Length + 1];
			Array.Copy(m_userList, userList, m_userList.Length);
			userList[m_userList.Length] = pelteriaUser;
			m_userList = userList;
		}

		/// <summary>
		/// Removes the handheld account pelteriaUserName of the database user pelteriaUser.
		/// </summary>
		public void RemovePELTERIAUser(PELTERIAUser pelteriaUser, string pelteriaUserName)
		{
			PELTERIAUser[] userList = Array.FindAll(m_userList, delegate(PELTERIAUser user)
			{
				return !(user.ID == pelteriaUser.ID && user.PELTERIAUserName == pelteriaUserName);
			});
			m_userList = userList;
		}

		/// <summary>
		/// The handheld account name the database user has in dbSettings, or "" if he has none.
		/// </summary>
		public string GetPELTERIAUserName(PELTERIAUser pelteriaUser, HHCDBSettings dbSettings)
		{
			foreach (PELTERIAUser user in dbSettings.UserList)
			{
				if (user.ID == pelteriaUser.ID)
				{
					return user.PELTERIAUserName;
				}
			}
			return "";
		}

		/// <summary>
		/// These settings hold no desktop sync schedule for SUP mode (only the handheld's, in
		/// SyncConfig), and ConfigurationMgr never loads SUP, so a timer never syncs in SUP mode.
		/// </summary>
		public bool IsSUPSyncScheduled()
		{
			return false;
		}

		/// <summary>
		/// Copies the settings; lists and sync objects are shared with the original.
		/// </summary>
		public HHCDBSettings Clone()
		{
			return (HHCDBSettings)this.MemberwiseClone();
		}
		#endregion
	}
}
