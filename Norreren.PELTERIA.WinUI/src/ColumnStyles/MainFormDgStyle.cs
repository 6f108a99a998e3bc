/*
 * Builds the data table and the matching DataGrid table style for the user-accounts grid.
 * CreateUsersAccountsDataTable defines the columns, keys the table on ID, fills it with one row
 * per user of every database settings entry, and keeps the result in the static m_dt before
 * returning it. CreateUserAccountsTableStyle adds column styles with the same mapping names and is
 * tied to the table through TableName. Both take the secondary-contacts flag, and passing the same
 * value to both keeps the optional SecondaryContactsNo column in step. AddUserInfoToTable turns
 * each user's counters into "sent/received" text and reports a failed row in a message box instead
 * of throwing.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.DomainModel;

namespace Norreren.PELTERIA.WinUI.ColumnStyles
{
	/// <summary>
	/// DataGrid for users account within a database.
	/// </summary>
	public sealed class MainFormDgStyle
	{
		#region User Accounts
		public const string TableName = "PELTERIAUsers";
		/// <summary>
		/// Holds the table from the last CreateUsersAccountsDataTable call; it stays null until
		/// that method has run, and GetSyncResult reads it.
		/// </summary>
		public static DataTable m_dt;
		public static DataTable CreateUsersAccountsDataTable(HHCDBSettings[] dbSettingsList, bool isSyncingSecondaryContactsEnabled)
		{
			DataTable dtUserAccounts = new DataTable(TableName);

			// SyncStatus is the only Int32 column; dates and counters are stored as strings, so
			// sorting those columns compares text.
			dtUserAccounts.Columns.Add(CreateTableColumn("SyncStatus", Type.GetType("System.Int32")));
			dtUserAccounts.Columns.Add(CreateTableColumn("DBName", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("DBUserName", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("PELTERIAUserName", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("LastTimeSynced", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("LastTimeDataReceived", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("ContactsNo", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("ActivitiesNo", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("NHNo", Type.GetType("System.String")));
			dtUserAccounts.Columns.Add(CreateTableColumn("OpportunitiesNo", Type.GetType("System.String")));
			
			// The optional column sits between OpportunitiesNo and LastSyncResult, matching the
			// order of the grid style.
			if (isSyncingSecondaryContactsEnabled)
			{
				dtUserAccounts.Columns.Add(CreateTableColumn("SecondaryContactsNo", Type.GetType("System.String")));
			}
            
			dtUserAccounts.Columns.Add(CreateTableColumn("LastSyncResult", Type.GetType("System.String")));

			// Kept in a variable so the same DataColumn instance can be used as the primary key
			// below.
			DataColumn column = CreateTableColumn("ID", Type.GetType("System.String"));
			dtUserAccounts.Columns.Add(column);
			
			// PELTERIAUserName is written into ID, so two users with the same handheld name, even in
			// different databases, violate the key and the second row is skipped with a message.
			dtUserAccounts.PrimaryKey = new DataColumn[] { column };
			
			LoadTableData(dtUserAccounts, dbSettingsList, isSyncingSecondaryContactsEnabled);
            // Assigned only after the fill, so GetSyncResult sees the complete table.
            m_dt = dtUserAccounts;
			return dtUserAccounts;
		}

		/// <summary>
		/// Creates the table column.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		private static DataColumn CreateTableColumn(string columnName, Type type)
		{
			DataColumn column = new DataColumn();
			// If Type.GetType cannot resolve the name it returns null, and the column keeps
			// DataColumn's default String type.
			if (type != null)
			{
				column.DataType = type;
			}
			column.ColumnName = columnName;
			return column;
		}

		private static void LoadTableData(DataTable dtUserAccounts, HHCDBSettings[] dbSettingsList, bool isSyncingSecondaryContactsEnabled)
		{
			
			HHCDBSettings dbSettings;

			dtUserAccounts.Clear();
			// Only per-row failures are caught, inside AddUserInfoToTable; an exception from the
			// loop itself, such as a null list, propagates to the caller.
			for (int i = 0; i < dbSettingsList.Length; i++)
			{
                dbSettings = dbSettingsList[i];
                
                foreach (PELTERIAUser user in dbSettings.UserList)
                {
                    AddUserInfoToTable(dtUserAccounts, user, dbSettings.CurrentDatabase, isSyncingSecondaryContactsEnabled);
                }
			}
		}


		private static void AddUserInfoToTable(DataTable dt, PELTERIAUser pelteriaUser, string currentDatabase, bool isSyncingSecondaryContactsEnabled)
		{
		    DataRow dataRow;
		    try
			{
		        dataRow = dt.NewRow();

				// Four codes: SecurityPurchased selects the 17/18 pair, otherwise 0/1, and SyncON
				// picks the higher value of the pair; CreateGridColumn draws this column with
				// SyncStatusDataGridColumn.
				if (pelteriaUser.SecurityPurchased)
				{
				    dataRow["SyncStatus"] = (pelteriaUser.SyncON) ? 18 : 17;
				}
				else
				{
				    dataRow["SyncStatus"] = (pelteriaUser.SyncON) ? 1 : 0;
				}

				dataRow["DBName"] = currentDatabase;
				dataRow["DBUserName"] = pelteriaUser.DBUserName;
			    dataRow["PELTERIAUserName"] = pelteriaUser.PELTERIAUserName;
				
                // Unset dates show the "text.notset" resource string; set dates are written with
                // ToString, so their text follows the current culture.
                if (GlobalUtils.IsDateSet(pelteriaUser.LastTimeSync))
				{
				    dataRow["LastTimeSynced"] = pelteriaUser.LastTimeSync.ToString();
				}
				else
				{
				    dataRow["LastTimeSynced"] = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("text.notset");
				}
		        if (GlobalUtils.IsDateSet(pelteriaUser.LastTimeDataReceived))
				{
                    dataRow["LastTimeDataReceived"] = pelteriaUser.LastTimeDataReceived.ToString();
				}
				else
				{
				    dataRow["LastTimeDataReceived"] = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("text.notset");
				}
			    // Each counter column joins sent and received with a slash, e.g. ContactsSent 5
			    // and ContactsReceived 12 give "5/12".
			    dataRow["ContactsNo"] = pelteriaUser.ContactsSent.ToString() + "/" + pelteriaUser.ContactsReceived.ToString();
				dataRow["ActivitiesNo"] = pelteriaUser.ActivitiesSent.ToString() + "/" + pelteriaUser.ActivitiesReceived.ToString();
				dataRow["NHNo"] = pelteriaUser.NHSent.ToString() + "/" + pelteriaUser.NHReceived.ToString();
				dataRow["OpportunitiesNo"] = pelteriaUser.OpportunitiesSent.ToString() + "/" + pelteriaUser.OpportunitiesReceived.ToString();
				
                // Without this guard the write would throw, because the column exists only when
                // the flag was set at table creation.
                if (isSyncingSecondaryContactsEnabled)
				{
				    dataRow["SecondaryContactsNo"] = pelteriaUser.SecondaryContactsSent.ToString() + "/" + pelteriaUser.SecondaryContactsReceived.ToString();
				}
			    dataRow["LastSyncResult"] = pelteriaUser.LastTimeSyncedStatus;
				// "Id" still reaches the ID column because DataRow lookup by name falls back to a
				// case-insensitive match.
				dataRow["Id"] = pelteriaUser.PELTERIAUserName;
				dt.Rows.Add(dataRow);
			}
			catch (Exception ex)
			{
				// The row is not added, and LoadTableData goes on with the next user.
				GlobalUtils.Message("addUserInfoToSyncDisplayTable: " + ex.Message, MessageBoxIcon.Exclamation);
			}
		}
		#endregion

		#region MainForm Grid

		#region Create DataGrid table styles
		/// <summary>
		/// Contruct table style for users account datagrid.
		/// </summary>
		/// <returns></returns>
		public static DataGridTableStyle CreateUserAccountsTableStyle(bool isSyncingSecondaryContactsEnabled)
		{
			// Header texts come from resources, so the grid headings follow the UI language.
			string strSyncStatusHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.syncstatus");
			string strDbHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("text.dbname");
			string strDbUser = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("text.act.user.name");
			string strUserHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("text.pelteria.user.name");
			string strStatusHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.time.sent");
			string strLastTimeDataReceivedHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.time.received");
			string strContactsHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.contacts");
			string strActivitiesHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.activities");
			string strNhHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.nh");
			string strOppHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.opportunities");
			string strSecondaryContactsHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.secondarycontacts");
			string strCaseHeader = Norreren.PELTERIA.WinUI.WinUIUtils.getResourceString("sync.header.syncresult");

			DataGridTableStyle tableStyle = new DataGridTableStyle();
			
			// Only SyncStatus passes true and gets the icon column; the last argument is the
			// column width.
			tableStyle.GridColumnStyles.Add(CreateGridColumn(true, "SyncStatus", strSyncStatusHeader, 70));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "DBName", strDbHeader, 120));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "DBUserName", strDbUser, 120));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "PELTERIAUserName", strUserHeader, 120));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "LastTimeSynced", strStatusHeader, 120));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "LastTimeDataReceived", strLastTimeDataReceivedHeader, 120));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "ContactsNo", strContactsHeader, 120));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "ActivitiesNo", strActivitiesHeader, 120));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "NHNo", strNhHeader, 120));
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "OpportunitiesNo", strOppHeader, 120));

			if (isSyncingSecondaryContactsEnabled)
			{
				tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "SecondaryContactsNo", strSecondaryContactsHeader, 120));
			}
			tableStyle.GridColumnStyles.Add(CreateGridColumn(false, "LastSyncResult", strCaseHeader, 100));

			tableStyle.HeaderForeColor = SystemColors.ControlText;
			// The DataGrid applies this style only to a bound table whose name matches, so this
			// must stay equal to the name given in CreateUsersAccountsDataTable.
			tableStyle.MappingName = TableName;
			tableStyle.RowHeadersVisible = false;
			tableStyle.AlternatingBackColor = Color.LemonChiffon;
			// Together with the per-column ReadOnly flags, this makes the grid display-only.
			tableStyle.ReadOnly = true;

			return tableStyle;
		}

		/// <summary>
		/// The casts to FormattableTextBoxColumn below hold only because none of the names they
		/// test comes with isIconColumn true; passing a text mapping name with true would throw
		/// InvalidCastException.
		/// </summary>
		private static DataGridColumnStyle CreateGridColumn(bool isIconColumn, string mappingName, string headerText, int colWidth)
		{
			DataGridColumnStyle  gridColumn = null;
			if (isIconColumn)
			{
				gridColumn = new SyncStatusDataGridColumn();
			}
			else
			{
				gridColumn = new FormattableTextBoxColumn();
			}
			gridColumn.MappingName = mappingName;
			gridColumn.HeaderText = headerText;
			// A null cell shows the header text rather than an empty string.
			gridColumn.NullText = headerText;
			gridColumn.Width = colWidth;
			gridColumn.ReadOnly = true;
			// Both date columns get the short-date format "d" and the cell-format handler.
			if (gridColumn.MappingName.Equals("LastTimeSynced")
				|| gridColumn.MappingName.Equals("LastTimeDataReceived"))
			{
				((FormattableTextBoxColumn)gridColumn).Format = "d";
				((FormattableTextBoxColumn)gridColumn).SetCellFormat += new FormatCellEventHandler(SetCellFormat);

			}
			// Centre is the default and stays for SyncStatus and the date columns; the checks
			// below switch the counters to right and the text columns to left.
			gridColumn.Alignment = HorizontalAlignment.Center;
			if (gridColumn.MappingName.Equals("ContactsNo")
				|| gridColumn.MappingName.Equals("ActivitiesNo")
				|| gridColumn.MappingName.Equals("NHNo")
				|| gridColumn.MappingName.Equals("OpportunitiesNo")
				|| gridColumn.MappingName.Equals("SecondaryContactsNo"))
			{
				gridColumn.Alignment = HorizontalAlignment.Right;
				((FormattableTextBoxColumn)gridColumn).SetCellFormat += new FormatCellEventHandler(SetCellFormat);
			
			}
			if (gridColumn.MappingName.Equals("DBName")
				|| gridColumn.MappingName.Equals("PELTERIAUserName")
                || gridColumn.MappingName.Equals("LastSyncResult")
                || gridColumn.MappingName.Equals("DBUserName"))
			{
				gridColumn.Alignment = HorizontalAlignment.Left;
				((FormattableTextBoxColumn)gridColumn).SetCellFormat += new FormatCellEventHandler(SetCellFormat);
			}
			gridColumn.ReadOnly = true;

			return gridColumn;
		}
		#region Cell format events
		/// <summary>
		/// Attached to every text column's SetCellFormat event; its body is empty, so the handler
		/// does nothing.
		/// </summary>
		private static void SetCellFormat(object sender, DataGridFormatCellEventArgs e)
		{
		}

		/// <summary>
		/// The row index is taken in DefaultView order, so it follows any sort or filter on the
		/// view; an index outside the view throws.
		/// </summary>
		private static string GetSyncResult(int row)
		{
			string result = "";
			DataView dataView = m_dt.DefaultView;
			result = dataView[row]["LastSyncResult"].ToString();
			return result;
		}

		#endregion
		#endregion
		#endregion
	}
}
