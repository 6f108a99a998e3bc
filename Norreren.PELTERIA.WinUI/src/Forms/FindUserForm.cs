/*
 * Searches a users DataTable supplied by the caller for text found in either of two name columns
 * and lists the matching rows. The chosen row's position in that table is stored in
 * SelectedUserIndex. Search and OK are registered with the base form's command manager and bound
 * to buttons. Their update handlers enable them from the query text and the list selection.
 * Choosing a row by OK, by double-click or through SaveFormData takes the row's first-column name
 * and looks it up in the table to get the row position.
 */
#region Using Directives
using Norreren.CommandManagement;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.Logging;
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using System.Text.RegularExpressions;
#endregion

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Dialog for searching the given users table by either user name and returning the chosen
	/// row's position in that table.
	/// </summary>
	public class FindUserForm : BaseDialogForm
	{
		#region Private Members
		/// <summary>
		/// Receives search exceptions and warnings about names that are not found in the table.
		/// </summary>
		private ILogger log = Logging.LogManager.GetLogger("MUP");
		private DataTable m_dtUsers;
		#endregion
		#region Constructor
		/// <summary>
		/// With this constructor m_dtUsers stays null, so a search fails inside OnCommandSearch and
		/// is reported by its catch block.
		/// </summary>
		public FindUserForm()
		{
			InitializeComponent();
			// Must run after InitializeComponent, because the commands are bound to btnSearch and
			// btnOKNext, which are created there.
			InitializeCommandManager();
		}
		public FindUserForm(DataTable dtUsers)
		{
			InitializeComponent();
			InitializeCommandManager();
			// The caller's table is kept, not copied; search results and SelectedUserIndex both
			// refer to its row order.
			this.m_dtUsers = dtUsers;
		}
		#endregion

		#region Private methods
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindUserForm));
			this.ColumnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.ColumnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.lvResults = new System.Windows.Forms.ListView();
			this.ColumnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.lblFindWhat = new System.Windows.Forms.Label();
			this.txtQuery = new System.Windows.Forms.TextBox();
			this.btnSearch = new System.Windows.Forms.Button();
			this.lblFindDescription = new System.Windows.Forms.Label();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			resources.ApplyResources(this.pnlButtons, "pnlButtons");
			// 
			// btnOKNext
			// 
			resources.ApplyResources(this.btnOKNext, "btnOKNext");
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			// 
			// ColumnHeader1
			// 
			resources.ApplyResources(this.ColumnHeader1, "ColumnHeader1");
			// 
			// ColumnHeader3
			// 
			resources.ApplyResources(this.ColumnHeader3, "ColumnHeader3");
			// 
			// lvResults
			// 
			resources.ApplyResources(this.lvResults, "lvResults");
			this.lvResults.Columns.AddRange(new ColumnHeader[] {
																   this.ColumnHeader1,
																   this.ColumnHeader2,
																   this.ColumnHeader3});
			this.lvResults.FullRowSelect = true;
			this.lvResults.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.lvResults.MultiSelect = false;
			this.lvResults.Name = "lvResults";
			this.lvResults.UseCompatibleStateImageBehavior = false;
			this.lvResults.View = View.Details;
			this.lvResults.DoubleClick += new EventHandler(this.lvResults_DoubleClick);
			// 
			// ColumnHeader2
			// 
			resources.ApplyResources(this.ColumnHeader2, "ColumnHeader2");
			// 
			// lblFindWhat
			// 
			resources.ApplyResources(this.lblFindWhat, "lblFindWhat");
			this.lblFindWhat.Name = "lblFindWhat";
			// 
			// txtQuery
			// 
			resources.ApplyResources(this.txtQuery, "txtQuery");
			this.txtQuery.Name = "txtQuery";
			this.txtQuery.Validating += new CancelEventHandler(this.OnQuery_Validating);
			// 
			// btnSearch
			// 
			resources.ApplyResources(this.btnSearch, "btnSearch");
			this.btnSearch.Name = "btnSearch";
			// 
			// lblFindDescription
			// 
			this.lblFindDescription.FlatStyle = FlatStyle.System;
			resources.ApplyResources(this.lblFindDescription, "lblFindDescription");
			this.lblFindDescription.Name = "lblFindDescription";
			// 
			// FindUserForm
			// 
			this.AcceptButton = this.btnSearch;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblFindDescription);
			this.Controls.Add(this.txtQuery);
			this.Controls.Add(this.btnSearch);
			this.Controls.Add(this.lvResults);
			this.Controls.Add(this.lblFindWhat);
			this.Name = "FindUserForm";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.Controls.SetChildIndex(this.lblFindWhat, 0);
			this.Controls.SetChildIndex(this.lvResults, 0);
			this.Controls.SetChildIndex(this.btnSearch, 0);
			this.Controls.SetChildIndex(this.txtQuery, 0);
			this.Controls.SetChildIndex(this.lblFindDescription, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		protected override void InitializeCommandManager()
		{
			// The names "Search" and "OK" are the keys used below to bind the buttons, so they
			// must match exactly.
			CommandManager.Commands.Add(new Command("Search",
				new Command.ExecuteHandler(OnCommandSearch),
				new Command.UpdateHandler(UpdateCommandSearch)));
			CommandManager.Commands.Add(new Command("OK",
				new Command.ExecuteHandler(OnCommandOK),
				new Command.UpdateHandler(UpdateCommandOK)));

			CommandManager.Commands["Search"].CommandInstances.Add(new object[] { btnSearch });
			CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
		}

		private void OnCommandSearch(Command cmd)
		{
			// A query of only spaces leaves the previous results in place, even though Search is
			// enabled for it.
			if(txtQuery.Text.Trim() == String.Empty)
			{
				return;
			}

			lvResults.Items.Clear();

			try
			{
				string DBUserNameCriteria = "";
        string PELTERIAUserNameCriteria = "";
        string sortCriteria = "";
				// Single quotes are doubled so the text can sit inside a quoted Select literal,
				// e.g. O'Brien becomes O''Brien.
				string escapedQuery = txtQuery.Text.Replace("'", "''");

				// For a query of an, this builds DBUserName  LIKE '%an%'.
				DBUserNameCriteria = String.Format("DBUserName  LIKE '%{0}%'", escapedQuery);
				PELTERIAUserNameCriteria = String.Format("PELTERIAUserName LIKE '%{0}%'", escapedQuery);
        // A row matches when the text appears anywhere in either name.
        sortCriteria = DBUserNameCriteria + " OR " + PELTERIAUserNameCriteria;

				System.Data.DataRow[] UsersResults = m_dtUsers.Select(sortCriteria);

				foreach(DataRow drUser in UsersResults)
				{
					// PELTERIAUserName goes in the first column because GetSelectedUserIndex reads
					// the name back from SubItems[0].
					ListViewItem _lviUser = new ListViewItem(
							new string [] {
								(string)drUser["PELTERIAUserName"],
								(string)drUser["DBUserName"], 
								(string)drUser["DBName"]
							}
						);
				
					lvResults.Items.Add(_lviUser);
				}
				
				// The placeholder row has an empty first column, which UpdateCommandOK and
				// GetSelectedUserIndex treat as not selectable.
				if(lvResults.Items.Count == 0)
				{
					ListViewItem _lvi = new ListViewItem(
						new string [] {
							String.Empty,
							WinUIUtils.getResourceString("findusers.search"),
							String.Empty
						}
					);
					lvResults.Items.Add(_lvi);
				}
			}
			catch(Exception exc)
			{
				// If an error occurs part way through, rows added before it stay in the list.
				GlobalUtils.Message(exc.Message, MessageBoxIcon.Error);
				log.Error(exc.Message, exc);
			}
		}

		public bool IsValidEntry(string strToCheck)
		{
      // Only letters, digits, '@', '.', '_' and '-' are allowed; an empty string passes because
      // nothing can match.
      Regex _regex = new Regex("[^a-zA-Z0-9@._-]");
			return (!_regex.IsMatch(strToCheck));
		}

		/// <summary>
		/// The index is recomputed from the current selection when OK runs.
		/// </summary>
		protected override void OnCommandOK(Command cmd)
		{
			SelectedUserIndex = GetSelectedUserIndex();
		}

		private void UpdateCommandSearch(Command cmd)
		{
			cmd.Enabled = !txtQuery.Text.Equals("");
		}

		protected override void UpdateCommandOK(Command cmd)
		{
			if( (lvResults.SelectedItems.Count > 0) &&
				(lvResults.SelectedItems[0].SubItems[0].Text != String.Empty) )
			{
				cmd.Enabled = true;
			}
			else
			{
				cmd.Enabled = false;
			}

			// This runs on every command update, so emptying the query box clears the results at
			// once.
			if(txtQuery.Text.Equals(""))
			{
				lvResults.Items.Clear();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void lvResults_DoubleClick(object sender, EventArgs e)
		{
			// This uses the same test as UpdateCommandOK, so double-clicking the placeholder row
			// or empty space does not close the dialog.
			if( (lvResults.SelectedItems.Count == 0) ||
				(lvResults.SelectedItems[0].SubItems[0].Text == String.Empty) )
			{
				return;
			}
			this.DialogResult = DialogResult.OK;
			Close();
			SelectedUserIndex = GetSelectedUserIndex();
		}

		/// <summary>
		/// Returns the current SelectedUserIndex unchanged when nothing is selected or the lookup
		/// throws. Otherwise it finds the row by the name in the selected item's first column.
		/// </summary>
		private int GetSelectedUserIndex()
		{
			if(lvResults.SelectedItems.Count > 0)
			{
				try
				{
					// Selecting the placeholder row leaves the previous index unchanged.
					if( lvResults.SelectedItems[0].SubItems[0].Text == String.Empty )
					{
							return SelectedUserIndex;
					}

					pelteriaUserName = lvResults.SelectedItems[0].SubItems[0].Text;
					// A name of O'Neil gives the filter PELTERIAUserName = 'O''Neil'.
					string sFilter = String.Format("PELTERIAUserName = '{0}'", pelteriaUserName.Replace("'", "''"));
					DataRow[] drTest = m_dtUsers.Select(sFilter);

					DataRow drUser = null;
					if( drTest == null || drTest.Length == 0 )
					{
						log.Warn("User not found in datatable: " + pelteriaUserName);
						// When no row has this name, the index becomes 1, and since drUser stays
						// null the loop below is skipped.
						SelectedUserIndex = 1;
					}
					else
					{
						drUser = drTest[0];
					}

					if(drUser != null)
					{
						// The result is a position in m_dtUsers.Rows, not in the list view; the
						// loop does not stop, so the last matching row wins.
						for( int i=0; i<m_dtUsers.Rows.Count; i++)
						{
							DataRow drTemp = m_dtUsers.Rows[i];
							if(drTemp["PELTERIAUserName"] == drUser["PELTERIAUserName"])
							{
								SelectedUserIndex = i;
							}
						}
					}
				}
				catch(Exception exc)
				{
					log.Error(exc.Message, exc);
				}
			}

			return SelectedUserIndex;
		}
		#endregion

		#region Protected methods
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// Puts keyboard focus in the query box so the user can type straight away.
			txtQuery.Select();
		}

		protected override void SaveFormData()
		{
			// Refreshes the index from the current selection, in the same way as OnCommandOK.
			SelectedUserIndex = GetSelectedUserIndex();
		}

		private void OnQuery_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( !IsValidEntry(txtQuery.Text) )
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("findusers.validate"), MessageBoxIcon.Warning);
				// Cancelling keeps focus in the query box until the text passes IsValidEntry.
				e.Cancel = true;
			}
		}

		protected override bool ValidateFormData()
		{
			// Query text is checked only by OnQuery_Validating, so form-level validation passes
			// every time.
			return true;
		}
		#endregion
		/// <summary>
		/// Holds a position in m_dtUsers.Rows. It starts at 0 and keeps its last value whenever no
		/// row is resolved.
		/// </summary>
		public int SelectedUserIndex;
		/// <summary>
		/// Holds the first-column name of the most recently resolved selection.
		/// </summary>
		public string pelteriaUserName;
	internal System.Windows.Forms.ColumnHeader ColumnHeader1;
	internal System.Windows.Forms.ColumnHeader ColumnHeader3;
	internal System.Windows.Forms.ListView lvResults;
	internal System.Windows.Forms.ColumnHeader ColumnHeader2;
	internal System.Windows.Forms.Label lblFindWhat;
	internal System.Windows.Forms.TextBox txtQuery;
	private System.Windows.Forms.Button btnSearch;
	private System.Windows.Forms.Label lblFindDescription;
	/// <summary>
	/// Remains null unless something assigns it, which is why Dispose checks it before use.
	/// </summary>
	private System.ComponentModel.Container components = null;

}
}
