using System.Collections;

namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// What the console has read from one database: its users, groups, lookup lists, field lists
	/// and field structures, culture and size.
	/// </summary>
	public class DTODBCache
	{
		private PELTERIAUser[] m_userList;
		private DBUserInfo[] m_dbUserInfoList;
		private DBOpportunityUserInfo[] m_dbOpportunityUserInfoList;
		private PELTERIAGroup[] m_groupList;
		private PELTERIAActivityType[] m_activityTypeList;
		private PELTERIANoteHistoryType[] m_nhTypeList;
		private PELTERIAProcess[] m_processList;
		private PELTERIAProduct[] m_products;
		private PELTERIAPriority[] m_priorities;
		private DTOFieldInfo[] m_dtoFieldInfoList;
		private DTOOpportunityFieldInfo[] m_dtoOpportunityFieldInfoList;
		private PELTERIAFieldInfo[] m_fieldInfoList;
		private PELTERIAOpportunityFieldInfo[] m_opportunityFieldInfoList;
		private Hashtable m_fieldStructTable;
		private Hashtable m_opportunityFieldStructTable;
		private string m_cultureInfoName = "";
		private string m_currencyISO = "";
		private string m_currentHost = "";
		private string m_databaseFileName = "";
		private int m_dbContactsNumber;

		public DTODBCache()
		{
		}

		public PELTERIAUser[] UserList
		{
			get { return m_userList; }
			set { m_userList = value; }
		}

		public DBUserInfo[] DBUserInfoList
		{
			get { return m_dbUserInfoList; }
			set { m_dbUserInfoList = value; }
		}

		public DBOpportunityUserInfo[] DBOpportunityUserInfoList
		{
			get { return m_dbOpportunityUserInfoList; }
			set { m_dbOpportunityUserInfoList = value; }
		}

		public PELTERIAGroup[] GroupList
		{
			get { return m_groupList; }
			set { m_groupList = value; }
		}

		public PELTERIAActivityType[] ActivityTypeList
		{
			get { return m_activityTypeList; }
			set { m_activityTypeList = value; }
		}

		public PELTERIANoteHistoryType[] NHTypeList
		{
			get { return m_nhTypeList; }
			set { m_nhTypeList = value; }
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

		public PELTERIAPriority[] Priorities
		{
			get { return m_priorities; }
			set { m_priorities = value; }
		}

		public DTOFieldInfo[] DTOFieldInfoList
		{
			get { return m_dtoFieldInfoList; }
			set { m_dtoFieldInfoList = value; }
		}

		public DTOOpportunityFieldInfo[] DTOOpportunityFieldInfoList
		{
			get { return m_dtoOpportunityFieldInfoList; }
			set { m_dtoOpportunityFieldInfoList = value; }
		}

		public PELTERIAFieldInfo[] FieldInfoList
		{
			get { return m_fieldInfoList; }
			set { m_fieldInfoList = value; }
		}

		public PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList
		{
			get { return m_opportunityFieldInfoList; }
			set { m_opportunityFieldInfoList = value; }
		}

		public Hashtable FieldStructTable
		{
			get { return m_fieldStructTable; }
			set { m_fieldStructTable = value; }
		}

		public Hashtable OpportunityFieldStructTable
		{
			get { return m_opportunityFieldStructTable; }
			set { m_opportunityFieldStructTable = value; }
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

		public string CurrentHost
		{
			get { return m_currentHost; }
			set { m_currentHost = value; }
		}

		public string DatabaseFileName
		{
			get { return m_databaseFileName; }
			set { m_databaseFileName = value; }
		}

		public int DBContactsNumber
		{
			get { return m_dbContactsNumber; }
			set { m_dbContactsNumber = value; }
		}
	}
}
