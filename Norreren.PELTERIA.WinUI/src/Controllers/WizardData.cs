using System;

using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.Controllers
{
	/// <summary>
	/// The database and the user (or profile) the user wizard edits. A new wizard starts on a
	/// blank profile; the wizard swaps in a PELTERIAUser once an account name is entered.
	/// </summary>
	public class DTOUserWizardData
	{
		private HHCDBSettings m_currentDBSetting;
		private ISyncFilter m_currentFilter = new SyncProfile();

		public DTOUserWizardData()
		{
		}

		public DTOUserWizardData(HHCDBSettings currentDBSetting, ISyncFilter currentFilter)
		{
			m_currentDBSetting = currentDBSetting;
			m_currentFilter = currentFilter;
		}

		public HHCDBSettings CurrentDBSetting
		{
			get { return m_currentDBSetting; }
			set { m_currentDBSetting = value; }
		}

		public ISyncFilter CurrentFilter
		{
			get { return m_currentFilter; }
			set { m_currentFilter = value; }
		}
	}

	public class DTOMultipleUsersWizardData : DTOUserWizardData
	{
		private string m_dbAdminUserName = "";
		private Password m_dbAdminPassword = new Password("");

		/// <summary>
		/// The wizard shows the handheld login of its user: empty for a new one.
		/// </summary>
		public DTOMultipleUsersWizardData() : base(null, new PELTERIAUser())
		{
			((PELTERIAUser)CurrentFilter).PELTERIAPassword = new Password("");
		}

		public string DBAdminUserName
		{
			get { return m_dbAdminUserName; }
			set { m_dbAdminUserName = value; }
		}

		public Password DBAdminPassword
		{
			get { return m_dbAdminPassword; }
			set { m_dbAdminPassword = value; }
		}
	}

	/// <summary>
	/// An Act! database as the database wizard edits it.
	/// </summary>
	public class DTODBWizardData
	{
		private string m_databaseFileName = "";
		private string m_adminUserName = "";
		private Password m_adminPassword = new Password("");
		private int m_weekdayMorn;
		private int m_weekdayEve;
		private int m_weekend;
		private bool m_deleteFromDB;
		private DTOFieldInfo[] m_dtoFieldInfoList;
		private PELTERIAActivityType[] m_activityTypeList;
		private PELTERIAPriority[] m_priorities;
		private string m_currentHost = "";
		private string m_cultureInfoName = "";
		private string m_currencyISO = "";
		private PELTERIAProcess[] m_processList;
		private PELTERIAProduct[] m_products;
		private DTOOpportunityFieldInfo[] m_dtoOpportunityFieldInfoList;

		public DTODBWizardData()
		{
		}

		public DTODBWizardData(string databaseFileName, string adminUserName, Password adminPassword,
			int weekdayMorn, int weekdayEve, int weekend, bool deleteFromDB, DTOFieldInfo[] dtoFieldInfoList,
			PELTERIAActivityType[] activityTypeList, PELTERIAPriority[] priorities, string currentHost,
			string cultureInfoName, string currencyISO, PELTERIAProcess[] processList, PELTERIAProduct[] products,
			DTOOpportunityFieldInfo[] dtoOpportunityFieldInfoList)
		{
			m_databaseFileName = databaseFileName;
			m_adminUserName = adminUserName;
			m_adminPassword = adminPassword;
			m_weekdayMorn = weekdayMorn;
			m_weekdayEve = weekdayEve;
			m_weekend = weekend;
			m_deleteFromDB = deleteFromDB;
			m_dtoFieldInfoList = dtoFieldInfoList;
			m_activityTypeList = activityTypeList;
			m_priorities = priorities;
			m_currentHost = currentHost;
			m_cultureInfoName = cultureInfoName;
			m_currencyISO = currencyISO;
			m_processList = processList;
			m_products = products;
			m_dtoOpportunityFieldInfoList = dtoOpportunityFieldInfoList;
		}

		public string DatabaseFileName { get { return m_databaseFileName; } set { m_databaseFileName = value; } }
		public string AdminUserName { get { return m_adminUserName; } set { m_adminUserName = value; } }
		public Password AdminPassword { get { return m_adminPassword; } set { m_adminPassword = value; } }
		public int WeekdayMorn { get { return m_weekdayMorn; } set { m_weekdayMorn = value; } }
		public int WeekdayEve { get { return m_weekdayEve; } set { m_weekdayEve = value; } }
		public int Weekend { get { return m_weekend; } set { m_weekend = value; } }
		public bool DeleteFromDB { get { return m_deleteFromDB; } set { m_deleteFromDB = value; } }
		public DTOFieldInfo[] DTOFieldInfoList { get { return m_dtoFieldInfoList; } set { m_dtoFieldInfoList = value; } }
		public PELTERIAActivityType[] ActivityTypeList { get { return m_activityTypeList; } set { m_activityTypeList = value; } }
		public PELTERIAPriority[] Priorities { get { return m_priorities; } set { m_priorities = value; } }
		public string CurrentHost { get { return m_currentHost; } set { m_currentHost = value; } }
		public string CultureInfoName { get { return m_cultureInfoName; } set { m_cultureInfoName = value; } }
		public string CurrencyISO { get { return m_currencyISO; } set { m_currencyISO = value; } }
		public PELTERIAProcess[] ProcessList { get { return m_processList; } set { m_processList = value; } }
		public PELTERIAProduct[] Products { get { return m_products; } set { m_products = value; } }
		public DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList { get { return m_dtoOpportunityFieldInfoList; } set { m_dtoOpportunityFieldInfoList = value; } }
	}
}
