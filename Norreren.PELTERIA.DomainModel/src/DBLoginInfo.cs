namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// What a log-on to a database tells: the database file, host and name, the user logged on
	/// and his own contact record.
	/// </summary>
	public class DBLoginInfo
	{
		private string m_currentDBFileName = "";
		private string m_currentUserName = "";
		private string m_myRecordID = "";
		private string m_myRecordFullName = "";
		private string m_currentHost = "";
		private string m_currentDatabase = "";

		public DBLoginInfo()
		{
		}

		public string CurrentDBFileName
		{
			get { return m_currentDBFileName; }
			set { m_currentDBFileName = value; }
		}

		public string CurrentUserName
		{
			get { return m_currentUserName; }
			set { m_currentUserName = value; }
		}

		public string MyRecordID
		{
			get { return m_myRecordID; }
			set { m_myRecordID = value; }
		}

		public string MyRecordFullName
		{
			get { return m_myRecordFullName; }
			set { m_myRecordFullName = value; }
		}

		public string CurrentHost
		{
			get { return m_currentHost; }
			set { m_currentHost = value; }
		}

		public string CurrentDatabase
		{
			get { return m_currentDatabase; }
			set { m_currentDatabase = value; }
		}
	}
}
