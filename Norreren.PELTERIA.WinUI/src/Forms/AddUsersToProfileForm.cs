/*
 * Shows a dialog that lists the users passed to the constructor, one row per user with its
 * database name and PELTERIA name, and returns the user the person selects. The constructor stores
 * the array, and on load InitUsersListBox builds a row from each user and keeps that user in the
 * row's Tag. Selecting a row enables OK. The OK command then replaces PELTERIAUsersList with the
 * selected users, so callers read that field after the dialog closes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norreren.CommandManagement;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.Logging;


namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Summary description for AddUserToProfileForm.
	/// </summary>
	public class AddUsersToProfileForm : BaseDialogForm
	{
		/// <summary>
		/// Holds the input users until OK runs, then the selected ones; because MultiSelect is
		/// false, the result has at most one element.
		/// </summary>
		public PELTERIAUser[] PELTERIAUsersList;
		private System.Windows.Forms.ListView lvUsers;
		private System.Windows.Forms.ColumnHeader colHeaderDBUserName;
		private System.Windows.Forms.ColumnHeader colHeaderPELTERIAUserName;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AddUsersToProfileForm(PELTERIAUser[] userList, string title)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			PELTERIAUsersList = userList;
			this.Text = title;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lvUsers = new System.Windows.Forms.ListView();
			this.colHeaderDBUserName = new System.Windows.Forms.ColumnHeader();
			this.colHeaderPELTERIAUserName = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(242, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(48, 8);
			this.btnOKNext.Name = "btnOKNext";
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(141, 8);
			this.btnCancel.Name = "btnCancel";
			// 
			// lvUsers
			// 
			this.lvUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.colHeaderDBUserName,
																					  this.colHeaderPELTERIAUserName});
			this.lvUsers.HideSelection = false;
			this.lvUsers.Location = new System.Drawing.Point(8, 8);
			this.lvUsers.MultiSelect = false;
			this.lvUsers.Name = "lvUsers";
			this.lvUsers.Size = new System.Drawing.Size(224, 208);
			this.lvUsers.TabIndex = 2;
			this.lvUsers.View = System.Windows.Forms.View.Details;
			this.lvUsers.SelectedIndexChanged += new System.EventHandler(this.OnUsers_SelectedIndexChanged);
			// 
			// colHeaderDBUserName
			// 
			this.colHeaderDBUserName.Text = "Act! User Name";
			this.colHeaderDBUserName.Width = 100;
			// 
			// colHeaderPELTERIAUserName
			// 
			this.colHeaderPELTERIAUserName.Text = "PELTERIA User Name";
			this.colHeaderPELTERIAUserName.Width = 100;
			// 
			// AddUsersToProfileForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(242, 266);
			this.Controls.Add(this.lvUsers);
			this.Name = "AddUsersToProfileForm";
			this.Text = "Add Users to Profile";
			this.Controls.SetChildIndex(this.lvUsers, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Binds the OK command to btnOKNext so that pressing the button runs OnCommandOK.
		/// </summary>
		protected override void InitializeCommandManager()
		{
			CommandManager.Commands.Add(
				new Command("OK", new Command.ExecuteHandler(OnCommandOK), null));

			// data for command inputs
			CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
		}


		/// <summary>
		/// With no row selected, the result is an empty array rather than null.
		/// </summary>
		protected override void OnCommandOK(Command cmd)
		{
			// first build list of selected users
			ArrayList userList = new ArrayList();
			for (int i = 0; i < lvUsers.SelectedItems.Count; i ++)
			{
				// Each row's Tag holds the PELTERIAUser it was built from, so the selected object is
				// returned as-is.
				userList.Add((PELTERIAUser)lvUsers.SelectedItems[i].Tag);
			}

			// convert to array
			PELTERIAUsersList = (PELTERIAUser[])userList.ToArray(typeof(PELTERIAUser));
		}


		protected override void OnForm_Load(object sender, EventArgs e)
		{
			//
			// Users (listview)
			//
			InitUsersListBox();

			base.OnForm_Load(sender, e);
			SetFormTitle();
		}


		/// <summary>
		/// Initialize users list box
		/// </summary>
		private void InitUsersListBox()
		{
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// Clearing first keeps a repeated load from adding every row twice.
				lvUsers.Items.Clear();

				// BeginUpdate and EndUpdate hold back repainting while the rows are added.
				lvUsers.BeginUpdate();
				PELTERIAUser user;
				for (int i=0; i < PELTERIAUsersList.Length; i ++)
				{
					user = PELTERIAUsersList[i];
					ListViewItem item = new ListViewItem(
						new string[] {user.DBUserName, user.PELTERIAUserName});
					item.Tag = user;
					lvUsers.Items.Add(item);
				}	// end for
				lvUsers.EndUpdate();
			}
			finally
			{
				// The finally block resets the cursor even when filling the list throws.
				this.Cursor = Cursors.Default;
			}
		}


		/// <summary>
		/// Any selection change enables OK, including one that leaves no row selected; nothing here
		/// disables it again.
		/// </summary>
		private void OnUsers_SelectedIndexChanged(object sender, EventArgs e)
		{
			btnOKNext.Enabled = true;
		}
	}
}
