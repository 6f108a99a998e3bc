using System;
using System.Collections;
using System.Drawing;

using Norreren.Logging;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.ConnectionManagement;
using Norreren.PELTERIA.Shared.Publisher;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.Controllers
{
	public delegate void DelegateDetectInternetConnection(object sender, ConnectionStateChangedEventArgs e);

	/// <summary>
	/// The console's controller: holds the configuration and the database caches, tells the
	/// windows what changed, watches the network connection and sends the sync commands to the
	/// engine through the action manager.
	/// </summary>
	public class MainController : IDisposable
	{
		private static ILogger log = LogManager.GetLogger("MUP");

		private ConfigurationMgr m_configurationManager;
		private Actions m_actions;
		private Hashtable m_dbCaches = Hashtable.Synchronized(new Hashtable());
		private EventChannel m_eventChannel = new EventChannel();
		private ConnectionManagerBuilder m_connectionManagerBuilder;
		private ConnectionState m_currentState = (ConnectionState)(-1);
		private bool m_isSyncInProcess;
		private bool m_isDataDirty;

		public DetectNewSoftware m_detectNewSoftware;

		public event DelegateConfigurationUpdated ConfigurationUpdated;
		public event DelegateDetectInternetConnection DetectInternetConnectionEventHandler;

		/// <summary>
		/// Loads settings.pelteria of the install directory (or a new MUP configuration when there
		/// is none) and starts watching the network.
		/// </summary>
		public MainController() : this(ConfigurationMgr.GetConfiguration())
		{
		}

		public MainController(ConfigurationMgr configurationManager)
		{
			ConfigurationManager = configurationManager;
			m_connectionManagerBuilder = new ConnectionManagerBuilder();
			m_connectionManagerBuilder.ConnectionManager.ConnectionStateChanged += new ConnectionStateChangedEventHandler(OnConnectionStateChanged);
			m_connectionManagerBuilder.Start();
		}

		#region Configuration

		public ConfigurationMgr ConfigurationManager
		{
			get { return m_configurationManager; }
			set
			{
				m_configurationManager = value;
				m_configurationManager.ConfigurationSaved += new DelegateConfigurationSaved(OnConfigurationSaved);
			}
		}

		public bool IsDataDirty
		{
			get { return m_isDataDirty; }
		}

		public void SetDataSaved()
		{
			m_isDataDirty = false;
		}

		/// <summary>
		/// A window changed the configuration: the windows hear of it (the data is dirty meanwhile),
		/// then it is saved, so the engine reads the change on its next run.
		/// </summary>
		public void OnConfigurationUpdated(ControllerDataUpdatedArgs e)
		{
			m_isDataDirty = true;
			if (ConfigurationUpdated != null)
				ConfigurationUpdated(this, e);
			m_configurationManager.SaveConfigurationFromUI(false);
		}

		/// <summary>
		/// Reads the settings again, e.g. after the engine wrote a sync's results into them.
		/// </summary>
		public void ReloadConfigurationManager()
		{
			ConfigurationManager = ConfigurationMgr.GetConfiguration();
			SetDataSaved();
		}

		public ArrayList GetDBSettings()
		{
			return new ArrayList(m_configurationManager.DBSettingsList);
		}

		private void OnConfigurationSaved(object sender, ConfigurationSavedArgs e)
		{
			SetDataSaved();
		}

		/// <summary>
		/// The first time after lastSync that the sync schedule lets the engine run: the interval
		/// between syncs later, at the first hour the weekly grid allows.
		/// </summary>
		public DateTime GetNextScheduledSync(DateTime lastSync)
		{
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_configurationManager.AppSettings;
			DateTime next = lastSync.AddMinutes(m_configurationManager.GetMinutesBetweenSync());
			if (next < DateTime.Now)
				next = DateTime.Now;
			for (int i = 0; i < 7 * 24; i++)
			{
				if (appSettings.SyncSchedule.DailySchedule[(int)next.DayOfWeek][next.Hour])
					return next;
				next = next.Date.AddHours(next.Hour + 1);
			}
			return next;
		}

		#endregion

		#region Database caches

		public DatabaseManager DatabaseMgr
		{
			get { return DatabaseManager.GetInstance(); }
		}

		/// <summary>
		/// The cache of a database (by its CurrentDatabase name), or null when none was built.
		/// </summary>
		public DTODBCache GetDBCache(string dbName)
		{
			if (dbName == null)
				return null;
			return (DTODBCache)m_dbCaches[dbName];
		}

		/// <summary>
		/// Builds the cache of every configured database, telling subscribers each step.
		/// </summary>
		public void CreateDatabaseCacheRegistry()
		{
			HHCDBSettings[] dbSettingsList = m_configurationManager.DBSettingsList;
			for (int i = 0; i < dbSettingsList.Length; i++)
				LoadDBCache(dbSettingsList[i]);
			m_eventChannel.PublishEvent(new LoginEvent("Finished", new DbCacheInfo("", ActionType.Finished)));
		}

		/// <summary>
		/// Logs on to the database with its admin login and caches its users, groups, types,
		/// processes, products, culture and contact count.
		/// </summary>
		public void LoadDBCache(HHCDBSettings dbSettings)
		{
			string dbName = dbSettings.CurrentDatabase;
			DBGateway gateway = DatabaseMgr.DBGateway;

			PublishCacheStep(dbName, ActionType.LoggingOn);
			gateway.LogOn(new DBCredentials(dbSettings.DatabaseFileName, dbSettings.AdminUserName,
				dbSettings.AdminPassword.getDecryptedText(), dbSettings.CurrentHost));
			try
			{
				DTODBCache cache = new DTODBCache();
				cache.DatabaseFileName = dbSettings.DatabaseFileName;
				cache.CurrentHost = dbSettings.CurrentHost;

				PublishCacheStep(dbName, ActionType.RetrieveUsers);
				cache.UserList = gateway.GetPELTERIAUserList();
				cache.DBUserInfoList = gateway.GetDBUserInfoList();
				cache.DBOpportunityUserInfoList = gateway.GetAllDBUserInfoList();

				PublishCacheStep(dbName, ActionType.RetrieveGroup);
				cache.GroupList = gateway.GetPELTERIAGroupList();

				PublishCacheStep(dbName, ActionType.RetrieveNoteHistory);
				cache.NHTypeList = gateway.GetPELTERIANoteHistoryTypeList();
				cache.ActivityTypeList = gateway.GetPELTERIAActivityTypeList();
				cache.Priorities = gateway.GetPELTERIAPriorities();

				PublishCacheStep(dbName, ActionType.RetrieveOpportunities);
				cache.ProcessList = gateway.GetPELTERIAProcessList();
				cache.Products = gateway.GetPELTERIAProducts();

				DBCultureInfo cultureInfo = gateway.GetDBCultureInfo();
				cache.CultureInfoName = cultureInfo.CultureInfoName;
				cache.CurrencyISO = cultureInfo.CurrencyISO;
				cache.DBContactsNumber = gateway.GetDBContactsNumber();

				m_dbCaches[dbName] = cache;
				PublishCacheStep(dbName, ActionType.EndUpdate);
			}
			finally
			{
				gateway.LogOff();
			}
		}

		private void PublishCacheStep(string dbName, ActionType actionType)
		{
			m_eventChannel.PublishEvent(new LoginEvent(actionType.ToString(), new DbCacheInfo(dbName, actionType)));
		}

		/// <summary>
		/// Logs on as the Act! user and fills the cache with the field lists of the account type:
		/// the handheld fields with the database's custom fields, and the map options per field.
		/// </summary>
		public void CreateFieldInfoListDataForUser(HHCDBSettings dbSettings, string dbUserName, string dbPassword,
			DTODBCache dbCache, bool addCustomFields, AccountTypeName accountTypeName)
		{
			DBGateway gateway = DatabaseMgr.DBGateway;
			gateway.LogOn(new DBCredentials(dbSettings.DatabaseFileName, dbUserName, dbPassword, dbSettings.CurrentHost));
			try
			{
				ArrayList customFields = gateway.GetContactCustomFields();
				ArrayList opportunityCustomFields = gateway.GetOpportunityCustomFields();
				dbCache.FieldInfoList = PELTERIAAppSettings.getInitFieldList(true, customFields, accountTypeName);
				Hashtable mapOptions = PELTERIAAppSettings.getMapOptions(true, customFields, accountTypeName);
				dbCache.FieldStructTable = CreateFieldStructTable(gateway, mapOptions, false);
				dbCache.OpportunityFieldInfoList = PELTERIAAppSettings.getOpportunityInitFieldList(true, opportunityCustomFields, accountTypeName);
				Hashtable opportunityMapOptions = PELTERIAAppSettings.getOpportunityMapOptions(true, opportunityCustomFields, accountTypeName);
				dbCache.OpportunityFieldStructTable = CreateFieldStructTable(gateway, opportunityMapOptions, true);
				dbCache.DTOFieldInfoList = CreateDTOFieldInfoList(dbCache.FieldInfoList, mapOptions, dbCache.FieldStructTable);
				dbCache.DTOOpportunityFieldInfoList = CreateDTOOpportunityFieldInfoList(dbCache.OpportunityFieldInfoList, opportunityMapOptions, dbCache.OpportunityFieldStructTable);
				// a configured user shows its own saved field maps (the grid rows are not saved)
				for (int i = 0; dbSettings.UserList != null && i < dbSettings.UserList.Length; i++)
				{
					PELTERIAUser user = dbSettings.UserList[i];
					if (user.DBUserName.ToUpper() == dbUserName.ToUpper() && user.FieldInfoList != null)
						user.DTOFieldInfoList = CreateDTOFieldInfoList(user.FieldInfoList, mapOptions, dbCache.FieldStructTable);
					if (user.DBUserName.ToUpper() == dbUserName.ToUpper() && user.OpportunityFieldInfoList != null)
						user.DTOOpportunityFieldInfoList = CreateDTOOpportunityFieldInfoList(user.OpportunityFieldInfoList, opportunityMapOptions, dbCache.OpportunityFieldStructTable);
				}
				// the wizards and the main window take the new user's field maps from its cached user
				for (int i = 0; dbCache.UserList != null && i < dbCache.UserList.Length; i++)
				{
					if (dbCache.UserList[i].DBUserName.ToUpper() == dbUserName.ToUpper() && Array.IndexOf(dbSettings.UserList ?? new PELTERIAUser[0], dbCache.UserList[i]) < 0)
					{
						dbCache.UserList[i].FieldInfoList = FieldMapUtil.CloneFieldInfoList(dbCache.FieldInfoList);
						dbCache.UserList[i].DTOFieldInfoList = FieldMapUtil.CreateNewFieldMappingDataSource(dbCache.DTOFieldInfoList);
						dbCache.UserList[i].OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(dbCache.OpportunityFieldInfoList);
						dbCache.UserList[i].DTOOpportunityFieldInfoList = FieldMapUtil.CreateNewOpportunityFieldMappingDataSource(dbCache.DTOOpportunityFieldInfoList);
					}
				}
			}
			finally
			{
				gateway.LogOff();
			}
		}

		/// <summary>
		/// The structures of the database fields that the map options offer, by field name.
		/// </summary>
		private static Hashtable CreateFieldStructTable(DBGateway gateway, Hashtable mapOptions, bool isOpportunity)
		{
			Hashtable fieldStructTable = new Hashtable();
			foreach (ArrayList options in mapOptions.Values)
				foreach (string dbName in options)
					if (!fieldStructTable.ContainsKey(dbName))
					{
						PELTERIAFieldStruct fs = isOpportunity ? gateway.GetOpportunityFieldStruct(dbName) : gateway.GetContactFieldStruct(dbName);
						if (fs != null)
							fieldStructTable[dbName] = fs;
					}
			return fieldStructTable;
		}

		/// <summary>
		/// The mapping rows of the fields: each field with the map options of its handheld name and
		/// the structure of its database field.
		/// </summary>
		internal static DTOFieldInfo[] CreateDTOFieldInfoList(PELTERIAFieldInfo[] fieldInfoList, Hashtable mapOptions, Hashtable fieldStructTable)
		{
			DTOFieldInfo[] dtoList = new DTOFieldInfo[fieldInfoList.Length];
			for (int i = 0; i < fieldInfoList.Length; i++)
			{
				PELTERIAFieldInfo fi = fieldInfoList[i];
				dtoList[i] = new DTOFieldInfo(mapOptions[fi.HHName] as ArrayList ?? new ArrayList());
				SetFieldStruct(dtoList[i], fieldStructTable[fi.DBName] as PELTERIAFieldStruct);
				dtoList[i].RecNo = i + 1;
				dtoList[i].HHName = fi.HHName;
				dtoList[i].DBName = fi.DBName;
				dtoList[i].DisplayName = fi.DBName;
				dtoList[i].UserDefinedName = fi.UserDefinedName;
				dtoList[i].SyncDropDown = fi.SyncDropDown;
				dtoList[i].FieldAccess = fi.FieldAccess;
				dtoList[i].PELTERIADataType = fi.PELTERIADataType;
				dtoList[i].AllowEmpty = fi.AllowEmpty;
				dtoList[i].AllowMultiSelect = fi.AllowMultiSelect;
			}
			return dtoList;
		}

		internal static DTOOpportunityFieldInfo[] CreateDTOOpportunityFieldInfoList(PELTERIAOpportunityFieldInfo[] fieldInfoList, Hashtable mapOptions, Hashtable fieldStructTable)
		{
			DTOOpportunityFieldInfo[] dtoList = new DTOOpportunityFieldInfo[fieldInfoList.Length];
			for (int i = 0; i < fieldInfoList.Length; i++)
			{
				PELTERIAOpportunityFieldInfo fi = fieldInfoList[i];
				dtoList[i] = new DTOOpportunityFieldInfo(mapOptions[fi.HHName] as ArrayList ?? new ArrayList());
				SetFieldStruct(dtoList[i], fieldStructTable[fi.DBName] as PELTERIAFieldStruct);
				dtoList[i].RecNo = i + 1;
				dtoList[i].HHName = fi.HHName;
				dtoList[i].DBName = fi.DBName;
				dtoList[i].DisplayName = fi.DBName;
				dtoList[i].UserDefinedName = fi.UserDefinedName;
				dtoList[i].SyncDropDown = fi.SyncDropDown;
				dtoList[i].FieldAccess = fi.FieldAccess;
				dtoList[i].PELTERIADataType = fi.PELTERIADataType;
				dtoList[i].AllowEmpty = fi.AllowEmpty;
				dtoList[i].AllowMultiSelect = fi.AllowMultiSelect;
			}
			return dtoList;
		}

		/// <summary>
		/// Gives a mapping row the structure of its database field, with the field's sample value
		/// and drop-down list name (none for an unmapped row).
		/// </summary>
		internal static void SetFieldStruct(DTOFieldInfo row, PELTERIAFieldStruct fs)
		{
			row.SetFieldStruct(fs);
			row.SampleData = fs != null ? fs.SampleData : "";
			row.DropDownListName = fs != null && fs.DropDown != null ? fs.DropDown.Name : "";
		}

		public DBLoginInfo GetLastLoginInfo()
		{
			return DatabaseMgr.DBGateway.GetLastLoginInfo();
		}

		public DBLoginInfo GetDBLoginInfo(string dbFileName, string userName, string password)
		{
			string errorMessage = "";
			return DatabaseMgr.DBGateway.GetDBLoginInfo(new DBCredentials(dbFileName, userName, password, ""), ref errorMessage);
		}

		public void AttachSubscriber(ISubscriber subscriber)
		{
			m_eventChannel.AttachSubscriber(subscriber);
		}

		public void DetachSubscriber(ISubscriber subscriber)
		{
			m_eventChannel.DetachSubscriber(subscriber);
		}

		#endregion

		#region Engine commands

		/// <summary>
		/// Creates the action manager, which reports the engine's sync messages to the two
		/// delegates, and opens the queues to the engine.
		/// </summary>
		public void InitializeActionManager(DelegateUpdateSyncStatus delUpdateSyncStatus, DelegateUpdateSyncFinished delUpdateSyncFinished)
		{
			m_actions = new Actions(delUpdateSyncStatus, delUpdateSyncFinished);
			m_actions.InitiateMessageDispatcher();
		}

		public bool IsSyncInProcess
		{
			get { return m_isSyncInProcess; }
		}

		public void SetSyncInProcess(bool isSyncInProcess)
		{
			m_isSyncInProcess = isSyncInProcess;
		}

		public void SyncNow(ArrayList dbNames, ArrayList pelteriaUserNames)
		{
			log.Info("SyncNow sent for " + pelteriaUserNames.Count + " user(s)");
			m_actions.SyncNow(dbNames, pelteriaUserNames);
		}

		public void SendAll(ArrayList dbNames, ArrayList pelteriaUserNames)
		{
			log.Info("SendAll sent for " + pelteriaUserNames.Count + " user(s)");
			m_actions.SendAllData(dbNames, pelteriaUserNames);
		}

		/// <summary>
		/// The engine erases per user: the users' saved SyncModeUIRequest asks for it, and a
		/// sync of those users carries it out.
		/// </summary>
		public void EraseData(ArrayList dbNames, ArrayList pelteriaUserNames)
		{
			log.Info("EraseData sent for " + pelteriaUserNames.Count + " user(s)");
			m_actions.SyncNow(dbNames, pelteriaUserNames);
		}

		/// <summary>
		/// The engine reviews from review.pelteria, so the configuration is written there first.
		/// </summary>
		public void ReviewData(ArrayList dbNames, ArrayList pelteriaUserNames, DelegateUpdateReviewFinished delUpdateReviewFinished)
		{
			m_configurationManager.SaveConfigurationFromUI(true);
			m_actions.ReviewData(dbNames, pelteriaUserNames, delUpdateReviewFinished);
		}

		public void CancelReviewData()
		{
			m_actions.CancelReviewData(true);
		}

		public void CancelSync()
		{
			m_actions.CancelSync(true);
		}

		#endregion

		#region Connection

		public ConnectionState CurrentState
		{
			get { return m_currentState; }
		}

		public string GetConnectionStatus()
		{
			if (m_currentState == ConnectionState.Connected)
				return ResourceMgr.getResourceString("connection.status.online");
			return ResourceMgr.getResourceString("connection.status.offline");
		}

		public Icon GetConnectionIcon()
		{
			if (m_currentState == ConnectionState.Connected)
				return ResourceMgr.getResourceIcon("connection.icon.online");
			return ResourceMgr.getResourceIcon("connection.icon.offline");
		}

		private void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs args)
		{
			m_currentState = args.ConnectionState;
			if (DetectInternetConnectionEventHandler != null)
				DetectInternetConnectionEventHandler(this, args);
		}

		#endregion

		public void Dispose()
		{
			m_connectionManagerBuilder.Stop();
			if (m_actions != null)
				m_actions.FinalizeMessageDispatcher();
			if (m_detectNewSoftware != null)
				m_detectNewSoftware.Stop();
			m_eventChannel.Dispose();
		}
	}
}
