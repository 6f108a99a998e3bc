using System;
using System.Collections;
using System.Windows.Forms;

namespace Norreren.ControlLib
{
	/// <summary>
	/// What a combo box column offers: the "do not map" entry followed by the names of the field
	/// table, the warning shown before the first change, and the grid it edits.
	/// </summary>
	public class DTODatagridComboBox
	{
		private bool m_showChangeWarning;
		private bool m_sorted;
		private string m_changeWarning;
		private string m_doNotMapText;
		private DataGrid m_dataGrid;
		private string m_applicationName;
		private Hashtable m_fieldStructTable;
		private string m_userID;

		public DTODatagridComboBox(bool showChangeWarning, bool sorted, string changeWarning, string doNotMapText,
			ref DataGrid dataGrid, string applicationName, Hashtable fieldStructTable, string userID)
		{
			m_showChangeWarning = showChangeWarning;
			m_sorted = sorted;
			m_changeWarning = changeWarning;
			m_doNotMapText = doNotMapText;
			m_dataGrid = dataGrid;
			m_applicationName = applicationName;
			m_fieldStructTable = fieldStructTable;
			m_userID = userID;
		}

		public bool ShowChangeWarning { get { return m_showChangeWarning; } }
		public string ChangeWarning { get { return m_changeWarning; } }
		public string DoNotMapText { get { return m_doNotMapText; } }
		public DataGrid DataGrid { get { return m_dataGrid; } }
		public string ApplicationName { get { return m_applicationName; } }
		public Hashtable FieldStructTable { get { return m_fieldStructTable; } }
		public string UserID { get { return m_userID; } }

		/// <summary>
		/// The entries of the drop-down: "do not map" first, then the field names.
		/// </summary>
		public string[] GetItems()
		{
			ArrayList names = new ArrayList();
			if (m_fieldStructTable != null)
				foreach (object key in m_fieldStructTable.Keys)
					names.Add(key.ToString());
			if (m_sorted)
				names.Sort();
			if (m_doNotMapText != null)
				names.Insert(0, m_doNotMapText);
			return (string[])names.ToArray(typeof(string));
		}
	}

	public class DTOOpportunityDatagridComboBox : DTODatagridComboBox
	{
		public DTOOpportunityDatagridComboBox(bool showChangeWarning, bool sorted, string changeWarning, string doNotMapText,
			ref DataGrid dataGrid, string applicationName, Hashtable fieldStructTable, string userID)
			: base(showChangeWarning, sorted, changeWarning, doNotMapText, ref dataGrid, applicationName, fieldStructTable, userID)
		{
		}
	}
}
