/*
 * A dialog for picking one user from a supplied array. On load the available users fill a sorted
 * left list. Add copies the selected user into a right list that holds at most one entry, Remove
 * takes that entry out, and OK is enabled only while the right list has an entry. Each button is
 * bound by name to a command in the base form's command manager, whose update handlers set its
 * enabled state. Validation requires the right list to have items, and SaveFormData exposes its
 * entry through SelectedUser.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Norreren.PELTERIA.DomainModel;

using Norreren.PELTERIA.WinUI.BaseForms;

using Norreren.CommandManagement;

using Norreren.Logging;

namespace Norreren.PELTERIA.WinUI.Forms
{
	public class SelectUserForm : BaseDialogForm
	{
		private static readonly ILogger log = LogManager.GetLogger("MUP");
		private PELTERIAUser[] m_pelteriaUsersList;

        /// <summary>
        /// Assigned only by SaveFormData and stays null until that runs.
        /// </summary>
        public PELTERIAUser SelectedUser;
		#region SelectUserForm Fields
		private System.Windows.Forms.Label lblAllUsers;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Label lblSelectedUser;
		private System.Windows.Forms.ListBox lbSelectedUser;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.ListBox lbAvailableUsers;
		#endregion
		
		#region SelectUserForm Methods
		#region Constructor
		/// <summary>
		/// The array is only stored here; it is read when the form loads.
		/// </summary>
		public SelectUserForm(PELTERIAUser[] pelteriaUsers)
		{
			InitializeComponent();

			m_pelteriaUsersList = pelteriaUsers;
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblAllUsers = new System.Windows.Forms.Label();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lblSelectedUser = new System.Windows.Forms.Label();
            this.lbSelectedUser = new System.Windows.Forms.ListBox();
            this.lbAvailableUsers = new System.Windows.Forms.ListBox();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Size = new System.Drawing.Size(418, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(244, 8);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(325, 8);
            // 
            // lblAllUsers
            // 
            this.lblAllUsers.Location = new System.Drawing.Point(24, 8);
            this.lblAllUsers.Name = "lblAllUsers";
            this.lblAllUsers.Size = new System.Drawing.Size(211, 18);
            this.lblAllUsers.TabIndex = 2;
            this.lblAllUsers.Text = "Available users to select from:";
            // 
            // btnAdd
            // 
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAdd.Location = new System.Drawing.Point(176, 88);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "&Add >";
            // 
            // btnRemove
            // 
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRemove.Location = new System.Drawing.Point(176, 128);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 4;
            this.btnRemove.Text = "< &Remove";
            // 
            // lblSelectedUser
            // 
            this.lblSelectedUser.Location = new System.Drawing.Point(264, 8);
            this.lblSelectedUser.Name = "lblSelectedUser";
            this.lblSelectedUser.Size = new System.Drawing.Size(136, 18);
            this.lblSelectedUser.TabIndex = 6;
            this.lblSelectedUser.Text = "Selected user:";
            // 
            // lbSelectedUser
            // 
            this.lbSelectedUser.Location = new System.Drawing.Point(264, 24);
            this.lbSelectedUser.Name = "lbSelectedUser";
            this.lbSelectedUser.Size = new System.Drawing.Size(136, 199);
            this.lbSelectedUser.TabIndex = 7;
            // 
            // lbAvailableUsers
            // 
            this.lbAvailableUsers.Location = new System.Drawing.Point(24, 24);
            this.lbAvailableUsers.Name = "lbAvailableUsers";
            this.lbAvailableUsers.Size = new System.Drawing.Size(136, 199);
            this.lbAvailableUsers.TabIndex = 8;
            // 
            // SelectUserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(418, 266);
            this.Controls.Add(this.lbAvailableUsers);
            this.Controls.Add(this.lbSelectedUser);
            this.Controls.Add(this.lblSelectedUser);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.lblAllUsers);
            this.Name = "SelectUserForm";
            this.Text = "Select User";
            this.Controls.SetChildIndex(this.lblAllUsers, 0);
            this.Controls.SetChildIndex(this.btnAdd, 0);
            this.Controls.SetChildIndex(this.btnRemove, 0);
            this.Controls.SetChildIndex(this.lblSelectedUser, 0);
            this.Controls.SetChildIndex(this.lbSelectedUser, 0);
            this.Controls.SetChildIndex(this.lbAvailableUsers, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region Base Methods Overriden

		/// <summary>
		/// OK is registered with an update handler only, which decides when it is enabled. The
		/// bindings below look commands up by name, so those names must match the ones added here.
		/// </summary>
		protected override void InitializeCommandManager() {
			CommandManager.Commands
				.Add(new Command("OK", null, 
					new Norreren.CommandManagement.Command.UpdateHandler(UpdateCommandOK)));

			CommandManager.Commands
				.Add(new Command("AddUser", 
					new Norreren.CommandManagement.Command.ExecuteHandler(OnCommandAddUser),
					new Norreren.CommandManagement.Command.UpdateHandler(UpdateCommandAddUser)));
			
			CommandManager.Commands
				.Add(new Command("DeleteUser", 
					new Norreren.CommandManagement.Command.ExecuteHandler(OnCommandRemoveUser),
					new Norreren.CommandManagement.Command.UpdateHandler(UpdateCommandRemoveUser)));

			CommandManager.Commands["AddUser"]
				.CommandInstances.Add(new object[] {this.btnAdd});

			CommandManager.Commands["DeleteUser"]
				.CommandInstances.Add(new object[] {this.btnRemove});

			CommandManager.Commands["OK"]
				.CommandInstances.Add(new object[] {this.btnOKNext});
		}

		#region base Command Handling Methods (2)

		private void OnCommandAddUser(Command cmd) {
			// Takes only the first selected item, which exists because Add is enabled only when
			// something is selected. The user is copied, not moved, so it stays in the available
			// list.
			PELTERIAUser user = (PELTERIAUser) this.lbAvailableUsers.SelectedItems[0];
			this.lbSelectedUser.Items.Add(user);
			IsFormDirty = true;
		}

		private void OnCommandRemoveUser(Command cmd) {
			// Removes index 0, which is the only possible entry because Add is disabled once the
			// right list holds one item.
			this.lbSelectedUser.Items.RemoveAt(0);
			IsFormDirty = true;
		}

		#endregion


		#region base Command Update Methods (3)

		private void UpdateCommandAddUser(Command cmd) {
			// The Count < 1 term limits the selection to a single user.
			cmd.Enabled = (this.lbAvailableUsers.Items.Count > 0) && 
				(this.lbAvailableUsers.SelectedItems.Count > 0) &&
				(this.lbSelectedUser.Items.Count < 1);
		}

		private void UpdateCommandRemoveUser(Command cmd) {
			cmd.Enabled = (this.lbSelectedUser.Items.Count > 0) && 
				(this.lbSelectedUser.SelectedIndex > -1);
		}

		protected override void UpdateCommandOK(Command cmd) {
			cmd.Enabled = (this.lbSelectedUser.Items.Count > 0);
		}
		#endregion
		
		protected override void OnForm_Load(object sender, EventArgs e) {
			#region Vital
			// At design time the method returns before the user array is read.
			if (this.DesignMode) return;
			#endregion

			InitializeUsersListBox();

			base.OnForm_Load (sender, e);

			SetFormTitle();
		}

        protected override void SaveFormData()
        {
            // Reads Items[0], which relies on the list being non-empty. OK's update rule and
            // ValidateFormData both require an entry.
            this.SelectedUser = (PELTERIAUser)lbSelectedUser.Items[0];
        }


		protected override string DialogAbortedWarningMessage {
			get { 
				return WinUIUtils.getResourceString("warn.changes.discarded");
			}
		}

		private void InitializeUsersListBox() {
			// pelteriaUsers must not be null. An empty array leaves the list empty, which keeps Add
			// disabled.
			for (int i = 0; i < m_pelteriaUsersList.Length; i++) {
				this.lbAvailableUsers.Items.Add(m_pelteriaUsersList[i]);
			}

			// Setting Sorted after the items are added reorders them alphabetically by their
			// displayed text.
			this.lbAvailableUsers.Sorted = true;
		}

		/// <summary>
		/// Validates Form data as per the Business Rules
		/// </summary>
		/// <returns>Outcome of Validation</returns>
		protected override bool ValidateFormData()
		{
			#region Field validations

			//Select atleast one user
			FormValidator.ControlValidator validateSelectUser = new FormValidator.ControlValidator(FormValidator.HasItemsValidator);
			// When the list is empty, the error provider flags lbSelectedUser with the resource
			// message and the result is false.
			bool selectUserValid = FormValidator.FieldIsValid(
				this.epDialogErrorProvider, 
				this.lbSelectedUser,
				WinUIUtils.getResourceString("selectuser.validation.nouser"),
				validateSelectUser);
				
			return selectUserValid;
			#endregion
		}
		#endregion

		#endregion
		
	}
}
