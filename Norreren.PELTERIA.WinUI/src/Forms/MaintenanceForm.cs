/*
 * A dialog that lists one checkable row per user across the given database settings and applies
 * one of four modes to the ticked users: sync now, send all, erase data, or configure auto-sync.
 * On load it fills the list first, then attaches its check handlers, then sets the warning text,
 * title and OK label for the mode. Each row's Tag holds the user object taken from the caller's
 * settings array. SaveFormData therefore edits those same objects directly. In the three
 * non-auto-sync modes it also collects the ticked users' names, which the caller reads through
 * GetSelectedPELTERIAUserNamesList.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.Logging;
using Norreren.CommandManagement;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.WinUI.Forms
{
	public class MaintenanceForm : Norreren.PELTERIA.WinUI.BaseForms.BaseDialogForm
	{
        private static ILogger log = LogManager.GetLogger("MUP");
		/// <summary>
		/// Holds the caller's array itself; rows point at the users inside it, so saving changes
		/// the caller's data.
		/// </summary>
		private HHCDBSettings[] m_dbSettingsList = null;
		private Label lblWarning;
		private Label lblWarningDescription;
		private CheckBox cbSelectAll;
		private ListView lvMaintenance;
		private ColumnHeader colHeaderDatabase;
		private ColumnHeader colHeaderUserName;
		private ColumnHeader colHeaderSelect;
		private ColumnHeader colHeaderPELTERIAUser;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The constructor always overwrites this default, so the mode passed in is the one that
		/// counts.
		/// </summary>
		private string m_formMode = "SyncNow";
		/// <summary>
		/// SaveFormData only appends to this list; nothing in this class clears it.
		/// </summary>
		private ArrayList m_selectedPELTERIAUserNamesList = new ArrayList();
		/// <summary>
		/// mode must be exactly one of the four strings tested in OnForm_Load, or loading throws.
		/// dbSettingsList must not be null.
		/// </summary>
		public MaintenanceForm(string mode, HHCDBSettings[] dbSettingsList)
		{
			InitializeComponent();
			m_formMode = mode;
			m_dbSettingsList = dbSettingsList;
		}

		/// <summary>
		/// Disposes the designer's component container only on an explicit dispose, then lets the
		/// base form release the rest.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblWarning = new System.Windows.Forms.Label();
			this.lblWarningDescription = new System.Windows.Forms.Label();
			this.cbSelectAll = new System.Windows.Forms.CheckBox();
			this.lvMaintenance = new System.Windows.Forms.ListView();
			this.colHeaderSelect = new System.Windows.Forms.ColumnHeader();
			this.colHeaderDatabase = new System.Windows.Forms.ColumnHeader();
			this.colHeaderUserName = new System.Windows.Forms.ColumnHeader();
			this.colHeaderPELTERIAUser = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			//
			// pnlButtons
			//
			this.pnlButtons.Size = new System.Drawing.Size(522, 40);
			//
			// btnOKNext
			//
			this.btnOKNext.Location = new System.Drawing.Point(344, 8);
			//
			// btnCancel
			//
			this.btnCancel.Location = new System.Drawing.Point(432, 8);
			//
			// lblWarning
			//
			this.lblWarning.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWarning.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWarning.Location = new System.Drawing.Point(16, 8);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(72, 18);
			this.lblWarning.TabIndex = 1;
			this.lblWarning.Text = "WARNING:";
			//
			// lblWarningDescription
			//
			this.lblWarningDescription.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWarningDescription.Location = new System.Drawing.Point(16, 24);
			this.lblWarningDescription.Name = "lblWarningDescription";
			this.lblWarningDescription.Size = new System.Drawing.Size(496, 32);
			this.lblWarningDescription.TabIndex = 2;
			//
			// cbSelectAll
			//
			this.cbSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSelectAll.Location = new System.Drawing.Point(16, 200);
			this.cbSelectAll.Name = "cbSelectAll";
			this.cbSelectAll.Size = new System.Drawing.Size(220, 24);
			this.cbSelectAll.TabIndex = 4;
			this.cbSelectAll.Text = "Select all";
			//
			// lvMaintenance
			//
			this.lvMaintenance.CheckBoxes = true;
			this.lvMaintenance.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.colHeaderSelect,
																							this.colHeaderDatabase,
																							this.colHeaderUserName,
																							this.colHeaderPELTERIAUser});
			this.lvMaintenance.GridLines = true;
			this.lvMaintenance.Location = new System.Drawing.Point(16, 56);
			this.lvMaintenance.Name = "lvMaintenance";
			this.lvMaintenance.Size = new System.Drawing.Size(496, 144);
			this.lvMaintenance.TabIndex = 5;
			this.lvMaintenance.UseCompatibleStateImageBehavior = false;
			this.lvMaintenance.View = System.Windows.Forms.View.Details;
			//
			// colHeaderSelect
			//
			this.colHeaderSelect.Text = "Select";
			this.colHeaderSelect.Width = 50;
			//
			// colHeaderDatabase
			//
			this.colHeaderDatabase.Text = "Database";
			this.colHeaderDatabase.Width = 140;
			//
			// colHeaderUserName
			//
			this.colHeaderUserName.Text = "Act! User Name";
			this.colHeaderUserName.Width = 140;
			//
			// colHeaderPELTERIAUser
			//
			this.colHeaderPELTERIAUser.Text = "PELTERIA User Name";
			this.colHeaderPELTERIAUser.Width = 159;
			//
			// MaintenanceForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.ClientSize = new System.Drawing.Size(522, 266);
			this.Controls.Add(this.lvMaintenance);
			this.Controls.Add(this.cbSelectAll);
			this.Controls.Add(this.lblWarningDescription);
			this.Controls.Add(this.lblWarning);
			this.Name = "MaintenanceForm";
			this.Text = "Maintenance";
			this.Controls.SetChildIndex(this.lblWarning, 0);
			this.Controls.SetChildIndex(this.lblWarningDescription, 0);
			this.Controls.SetChildIndex(this.cbSelectAll, 0);
			this.Controls.SetChildIndex(this.lvMaintenance, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// Skips data loading and mode handling while the form is hosted by the designer.
			if (DesignMode) { return; }

			InitMaintenanceListView();

			// Handlers are attached only after the list is filled, so pre-ticking rows from SyncON
			// does not mark the form dirty.
			cbSelectAll.CheckedChanged += new EventHandler(OnSelectAll_CheckedChanged);
            lvMaintenance.ItemCheck += new ItemCheckEventHandler(OnMaintenance_ItemCheck);

			base.OnForm_Load(sender, e);

			SetFormTitle();

            // Matching is exact and case-sensitive.
            if (m_formMode.Equals("SyncNow"))
            {
                lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.sync_now");
                this.Text = WinUIUtils.getResourceString("maintenance.text.sync_now");
                btnOKNext.Text = WinUIUtils.getResourceString("maintenance.button_ok.label.sync_now");
            }
            else if (m_formMode.Equals("SendAll"))
            {
                lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.send_all");
                this.Text = WinUIUtils.getResourceString("maintenance.text.send_all");
                btnOKNext.Text = WinUIUtils.getResourceString("maintenance.button_ok.label.send_all");
            }
            else if (m_formMode.Equals("EraseData"))
            {
                lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.erase_data");
                this.Text = WinUIUtils.getResourceString("maintenance.text.erase_data");
                btnOKNext.Text = WinUIUtils.getResourceString("maintenance.button_ok.label.erase_data");
            }
            else if (m_formMode.Equals("ConfigureAutoSync"))
            {
                lblWarningDescription.Text = WinUIUtils.getResourceString("maintenance.warn.label.auto_sync");
                this.Text = WinUIUtils.getResourceString("maintenance.text.auto_sync");
            }
            else
            {
                // The resource text is used as a format string with the unknown mode as its first
                // argument.
                throw new InvalidOperationException(string.Format(WinUIUtils.getResourceString("maintenance.warn.label.error"), m_formMode));
            } 
		}
       
		/// <summary>
		/// Example: in SendAll mode with no rows ticked OK is disabled, and with two rows ticked it
		/// is enabled.
		/// </summary>
		protected override void UpdateCommandOK(Command  cmd)
		{
            if (m_formMode.Equals("ConfigureAutoSync"))
            {
                base.UpdateCommandOK(cmd);
                return;
            }

			// Outside auto-sync mode, OK stays disabled until at least one row is ticked. In
			// auto-sync mode no ticks is a valid answer (sync off for everyone), so the base rule
			// applies.
			cmd.Enabled = lvMaintenance.CheckedItems.Count > 0;
		}

		private void InitMaintenanceListView()
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				// Clearing first means a repeated load rebuilds the rows instead of adding
				// duplicates.
				lvMaintenance.Items.Clear();

				lvMaintenance.BeginUpdate();

				// Rows come out grouped by settings object and then by user: settings with 3 and 2
				// users give 5 rows, and an empty UserList adds none.
				foreach(HHCDBSettings dbSettings in m_dbSettingsList)
				{
					foreach(PELTERIAUser user in dbSettings.UserList)
					{
                        // The first cell is blank because it sits under the Select column, where
                        // the row's checkbox is drawn.
                        ListViewItem item = new ListViewItem(new string[] { "", dbSettings.CurrentDatabase, user.DBUserName, user.PELTERIAUserName });

                        // Only auto-sync mode starts with rows ticked. The other modes start
                        // empty, so the operator must choose users.
                        if (m_formMode.Equals("ConfigureAutoSync"))
                        {
                            item.Checked = user.SyncON;
                        }

						// SaveFormData casts Tag back and changes this same PELTERIAUser, so the edits
						// land in the objects held by m_dbSettingsList.
						item.Tag = user;

						lvMaintenance.Items.Add(item);
					}
				}

				lvMaintenance.EndUpdate();
			}
			finally
			{
				// Runs even if loading throws, so the wait cursor is never left showing.
				Cursor = Cursors.Default;
			}

		}

		/// <summary>
		/// This handler is attached only after loading, so the initial fill never fires it.
		/// </summary>
		private void OnSelectAll_CheckedChanged(Object sender, EventArgs e)
		{
			for(int i=0; i<lvMaintenance.Items.Count; i++) 
			{
				// Each change raises ItemCheck, so Select all marks the form dirty. Unticking it
				// clears every row.
				lvMaintenance.Items[i].Checked = cbSelectAll.Checked;
			}
		}

		protected override void SaveFormData()
		{
			PELTERIAUser user = null;

			// Rows are visited in list order, so names are collected in the same
			// database-then-user order the list was built in.
			for(int i=0; i<lvMaintenance.Items.Count; i++)
			{
				user = (PELTERIAUser)lvMaintenance.Items[i].Tag;

                // Auto-sync mode writes every row's tick state to SyncON, ticked or not, and
                // records no user names.
                if (m_formMode.Equals("ConfigureAutoSync"))
                {
                    user.SyncON = lvMaintenance.Items[i].Checked;
                    continue;
                }

				// Unticked rows are left unchanged and keep whatever request and SyncON value they
				// had before.
				if (lvMaintenance.Items[i].Checked)
				{
					// Example: in SendAll mode with rows A and C ticked out of A, B, C, only A and
					// C get SendAll and only their names are collected.
					if (m_formMode.Equals("SendAll"))
						user.SyncModeUIRequest = SyncModeUIRequest.SendAll;
					if (m_formMode.Equals("EraseData"))
					{
						user.SyncModeUIRequest = SyncModeUIRequest.UpdateHoH;
                        // This sits inside the ticked branch, so it always sets SyncON to false:
                        // erasing a user's data also turns off their automatic sync.
                        user.SyncON = !lvMaintenance.Items[i].Checked;

					}
					if (m_formMode.Equals("SyncNow"))
						user.SyncModeUIRequest = SyncModeUIRequest.NormalSync;

					m_selectedPELTERIAUserNamesList.Add(user.PELTERIAUserName);
				}
			}
		}

        /// <summary>
        /// This message comes from resources; it is the text the base dialog uses when the user
        /// abandons unsaved changes.
        /// </summary>
        protected override string DialogAbortedWarningMessage
        {
            get
            {
                return WinUIUtils.getResourceString("warn.changes.discarded");
            }
        }

        /// <summary>
        /// Any tick change sets the flag, even one that puts a row back to its starting state.
        /// </summary>
        private void OnMaintenance_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            IsFormDirty = true;
        }

		/// <summary>
		/// No extra checks run here; the only selection rule is the one UpdateCommandOK applies to
		/// the OK button.
		/// </summary>
		protected override bool ValidateFormData()
		{
			return true;
		}

		/// <summary>
		/// Returns the live list, not a copy; it stays empty until SaveFormData runs, and in
		/// auto-sync mode it always stays empty.
		/// </summary>
		public ArrayList GetSelectedPELTERIAUserNamesList()
		{
			return m_selectedPELTERIAUserNamesList;
		}
	}
}
