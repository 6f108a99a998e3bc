/*
 * Dialog that lists the configured databases and lets the user add, edit or remove them, keeping
 * each row's HHCDBSettings in its ListViewItem Tag. On load the list is filled from the
 * controller's ConfigurationManager.DBSettingsList. Add, edit and delete only change rows or tags
 * and set IsFormDirty. SaveFormData later writes every tag back as the new DBSettingsList. The
 * three actions are registered as commands bound to buttons, with edit and delete enabled only
 * while a row is selected. A mouse-move handler shows the hovered database's file name as a
 * tooltip.
 */
#region Using Directives
using Norreren.CommandManagement;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.WinUI.Wizard;
using System;
using System.Collections;
using System.Windows.Forms;
using Norreren.Logging;
#endregion

namespace Norreren.PELTERIA.WinUI.Forms
{
	public class SelectDatabaseForm : BaseDialogForm
	{
		private static ILogger log = Logging.LogManager.GetLogger("MUP");

		/// <summary>
		/// Supplies the last login info, the DB caches and the wizard runs, and owns the
		/// ConfigurationManager whose DBSettingsList is loaded and saved here.
		/// </summary>
		private MainController m_mainController;

		/// <summary>
		/// Compared by reference in OnlvDatabases_MouseMove, so the tooltip is only reset when the
		/// pointer moves to a different row or off the rows.
		/// </summary>
		private ListViewItem hoveredItem = null;
		private System.Windows.Forms.Label lblSelectDB;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.ListView lvDatabases;
		private System.Windows.Forms.ColumnHeader colHeaderDBName;
		private System.Windows.Forms.ColumnHeader colHeaderDBAdmin;
		private System.ComponentModel.IContainer components;
		#region Constructors and Destructor
		public SelectDatabaseForm(MainController controller)
		{
			InitializeComponent();
			m_mainController = controller;
		}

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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblSelectDB = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.lvDatabases = new System.Windows.Forms.ListView();
			this.colHeaderDBName = new System.Windows.Forms.ColumnHeader();
			this.colHeaderDBAdmin = new System.Windows.Forms.ColumnHeader();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Size = new System.Drawing.Size(346, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(184, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(264, 8);
			// 
			// lblSelectDB
			// 
			this.lblSelectDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSelectDB.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSelectDB.Location = new System.Drawing.Point(16, 8);
			this.lblSelectDB.Name = "lblSelectDB";
			this.lblSelectDB.Size = new System.Drawing.Size(318, 18);
			this.lblSelectDB.TabIndex = 0;
			this.lblSelectDB.Text = "Click on the list to select database";
			// 
			// btnAdd
			// 
			this.btnAdd.Enabled = false;
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Location = new System.Drawing.Point(262, 149);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "&Add...";
			this.btnAdd.Visible = false;
			// 
			// btnEdit
			// 
			this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnEdit.Location = new System.Drawing.Point(262, 25);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(75, 23);
			this.btnEdit.TabIndex = 3;
			this.btnEdit.Text = "&Edit...";
			// 
			// btnDelete
			// 
			this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDelete.Location = new System.Drawing.Point(262, 56);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(75, 23);
			this.btnDelete.TabIndex = 4;
			this.btnDelete.Text = "&Remove";
			// 
			// lvDatabases
			// 
			this.lvDatabases.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.colHeaderDBName,
																						   this.colHeaderDBAdmin});
			this.lvDatabases.FullRowSelect = true;
			this.lvDatabases.GridLines = true;
			this.lvDatabases.Location = new System.Drawing.Point(16, 24);
			this.lvDatabases.MultiSelect = false;
			this.lvDatabases.Name = "lvDatabases";
			this.lvDatabases.Size = new System.Drawing.Size(240, 200);
			this.lvDatabases.TabIndex = 1;
			this.lvDatabases.UseCompatibleStateImageBehavior = false;
			this.lvDatabases.View = System.Windows.Forms.View.Details;
			this.lvDatabases.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnlvDatabases_MouseMove);
			// 
			// colHeaderDBName
			// 
			this.colHeaderDBName.Text = "Database Name";
			this.colHeaderDBName.Width = 115;
			// 
			// colHeaderDBAdmin
			// 
			this.colHeaderDBAdmin.Text = "Administrator";
			this.colHeaderDBAdmin.Width = 115;
			// 
			// SelectDatabaseForm
			// 
			this.ClientSize = new System.Drawing.Size(346, 266);
			this.Controls.Add(this.lvDatabases);
			this.Controls.Add(this.lblSelectDB);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnEdit);
			this.Name = "SelectDatabaseForm";
			this.Text = "Select Database";
			this.Controls.SetChildIndex(this.btnEdit, 0);
			this.Controls.SetChildIndex(this.btnDelete, 0);
			this.Controls.SetChildIndex(this.btnAdd, 0);
			this.Controls.SetChildIndex(this.lblSelectDB, 0);
			this.Controls.SetChildIndex(this.lvDatabases, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Command Manager
		protected override void InitializeCommandManager()
		{
			// Base commands are registered first, then the three database commands are added by
			// name.
			base.InitializeCommandManager();

			// AddDB has no update handler, and its button is created disabled and invisible in
			// InitializeComponent.
			CommandManager.Commands.Add(new Command("AddDB",
				new Command.ExecuteHandler(OnCommandAddDatabase), null));
			CommandManager.Commands.Add(new Command("EditDB",
				new Command.ExecuteHandler(OnCommandEditDatabase),
				new Command.UpdateHandler(UpdateCommandEditDatabase)));
			CommandManager.Commands.Add(new Command("DeleteDB",
				new Command.ExecuteHandler(OnCommandDeleteDatabase),
				new Command.UpdateHandler(UpdateCommandDeleteDatabase)));

			// Buttons are looked up by the same string keys used above, so renaming a command
			// means changing both places.
			CommandManager.Commands["AddDB"].CommandInstances.Add(new object[] { btnAdd });
			CommandManager.Commands["EditDB"].CommandInstances.Add(new object[] { btnEdit });
			CommandManager.Commands["DeleteDB"].CommandInstances.Add(new object[] { btnDelete });
		}

		/// <summary>
		/// Prefills the wizard with the last login's file name and user name. A null result leaves
		/// everything unchanged. Otherwise the new file name is checked against the listed ones,
		/// and a duplicate is rejected before any row is added.
		/// </summary>
		private void OnCommandAddDatabase(Command cmd)
		{
			// Create the wizard with default data
			DTODBWizardData wizardData = new DTODBWizardData();
			DBLoginInfo loginInfo;
			loginInfo = m_mainController.GetLastLoginInfo();
			wizardData.DatabaseFileName	= loginInfo.CurrentDBFileName;
			wizardData.AdminUserName = loginInfo.CurrentUserName;

			// Run the wizard, ok to cancel
			HHCDBSettings newDBSettings = WizardHelper.RunDatabaseWizard(wizardData, m_mainController);

			// Create the List Item based on the database config and add to the list view
			if(newDBSettings != null)
			{
				// Make sure database does not exist
				if (DatabaseExist(newDBSettings.DatabaseFileName))
				{
					// The warning is formatted with the new file name, and the wizard result is
					// then dropped.
					GlobalUtils.Message(string.Format(WinUIUtils.getResourceString("warn.settings.database.exist"),newDBSettings.DatabaseFileName));
					return;
				}

				ListViewItem item = CreateDBListViewItem(newDBSettings);
				lvDatabases.Items.Add(item);
				IsFormDirty = true;
			}
		}

		// Is there another database with the same name?
		bool DatabaseExist(string databaseFileName)
		{
			foreach(ListViewItem _item in lvDatabases.Items)
			{
				string _filename = ((HHCDBSettings)_item.Tag).DatabaseFileName;

				// Case-insensitive through upper-casing both sides, so "Sales.db" and "SALES.DB"
				// count as the same. Every row's Tag must be an HHCDBSettings, or the cast throws.
				if(_filename.ToUpper().Equals(databaseFileName.ToUpper()))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Edits the first selected row by running the wizard as a dialog. This needs a DB cache
		/// for the row's CurrentDatabase; without one it warns and stops before the wizard opens.
		/// </summary>
		private void OnCommandEditDatabase(Command cmd)
		{
			// Get the selected database config, and convert it
			if(lvDatabases.SelectedItems == null)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("selectdb.noselected.warning"));
				return;
			}

			ListViewItem dbViewItem = lvDatabases.SelectedItems[0];
			// The wizard data is built from Clone() of the tag, and the tag itself is only
			// replaced if the wizard returns settings.
			HHCDBSettings originalDBConfig = ((HHCDBSettings)dbViewItem.Tag).Clone();

			DTODBCache _dtoDBCache = m_mainController.GetDBCache(originalDBConfig.CurrentDatabase);
			if(_dtoDBCache == null)
			{
                   string warnMsg = WinUIUtils.getResourceString("warn.database.doesnot.exist");
				   GlobalUtils.Message(warnMsg);
				   return;
			}
	
			// The two field-info lists come from the DB cache, and every other value comes from
			// the stored settings.
			DTODBWizardData convertedDBConfig = new DTODBWizardData(	originalDBConfig.DatabaseFileName,
																		originalDBConfig.AdminUserName,
																		originalDBConfig.AdminPassword,
																		originalDBConfig.SyncConfig.HHSyncSchedule.WeekdayMorn,
																		originalDBConfig.SyncConfig.HHSyncSchedule.WeekdayEve,
																		originalDBConfig.SyncConfig.HHSyncSchedule.Weekend,
																		originalDBConfig.DeleteFromDB,
				                           _dtoDBCache.DTOFieldInfoList,
																		originalDBConfig.ActivityTypeList,
																		originalDBConfig.Priorities,
																		originalDBConfig.CurrentHost,
																		originalDBConfig.CultureInfoName,
																		originalDBConfig.CurrencyISO,
																		originalDBConfig.ProcessList,
																		originalDBConfig.Products,
                                    _dtoDBCache.DTOOpportunityFieldInfoList
                                  );

			// Run the wizard, ok to cancel
            HHCDBSettings settings = WizardHelper.RunDatabaseWizardAsDialog(convertedDBConfig, 2, m_mainController);

			// Update the config and update the item's tag
			if(settings != null)
			{
				// Users, sync profiles, sync status and the last config save and sync times are
				// copied from the current tag onto the wizard result before it replaces the tag,
				// so these values survive the edit.
				settings.UserList =  ((HHCDBSettings)dbViewItem.Tag).UserList;
				settings.SyncProfilesList = ((HHCDBSettings)dbViewItem.Tag).SyncProfilesList;
				settings.SyncStatus = ((HHCDBSettings)dbViewItem.Tag).SyncStatus;
				settings.SyncConfig.LastTimeConfigSaved = ((HHCDBSettings)dbViewItem.Tag).SyncConfig.LastTimeConfigSaved;
				settings.SyncConfig.LastTimeConfigSync = ((HHCDBSettings)dbViewItem.Tag).SyncConfig.LastTimeConfigSync;
				
				dbViewItem.Tag = settings;
				IsFormDirty = true;
			}
		}

		/// <summary>
		/// Removes the first selected row only after a Yes answer. The configuration itself changes
		/// only when SaveFormData later rebuilds DBSettingsList.
		/// </summary>
		private void OnCommandDeleteDatabase(Command cmd)
		{
			if(lvDatabases.SelectedItems == null)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("selectdb.noselected.warning"));
				return;
			}

			ListViewItem dbViewItem = lvDatabases.SelectedItems[0];
			HHCDBSettings originalDBConfig = (HHCDBSettings)dbViewItem.Tag;

			// Give user a warning
			string warningMsg;
            // The file name and the length of UserList are the two format arguments for the
            // confirmation text.
            warningMsg = String.Format(WinUIUtils.getResourceString("selectdb.delete.confirmation"),
                                      originalDBConfig.DatabaseFileName, originalDBConfig.UserList.Length);
                                     
			DialogResult dr = GlobalUtils.Dialog(warningMsg,
				MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation);	

			if(dr == DialogResult.Yes)
			{
				// Remove the item from the list view
				dbViewItem.Remove();
				IsFormDirty = true;
			}
		}

		private void UpdateCommandEditDatabase(Command cmd)
		{
			// Edit and delete share one rule, so both buttons are enabled and disabled together.
			cmd.Enabled = EnableDatabaseCommand();
		}

		private void UpdateCommandDeleteDatabase(Command cmd)
		{
			cmd.Enabled = EnableDatabaseCommand();
		}
		#endregion

		#region Base Form Overrides
		protected override void OnForm_Load(object sender, System.EventArgs e)
		{
			// Returns in the designer before the controller is used.
			if( DesignMode ) 
			{
				return;
			}

			InitializeListView();
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override string DialogAbortedWarningMessage 
		{
			get
			{
				return WinUIUtils.getResourceString("warn.changes.discarded");
			}
		}

		/// <summary>
		/// Rebuilds the array in list order from every row's tag and replaces DBSettingsList as a
		/// whole, so removed rows drop out and added or edited ones take effect.
		/// </summary>
		protected override void SaveFormData()
		{
			// Save the data back to the config manager
			System.Collections.ArrayList extractedDBs = new ArrayList();
			for (int i = 0; i < lvDatabases.Items.Count; i++)
				extractedDBs.Add( (HHCDBSettings) lvDatabases.Items[i].Tag );

			this.m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[]) extractedDBs.ToArray(typeof(HHCDBSettings));
		}
		#endregion

		#region Private Methods
		private void InitializeListView()
		{
			//disable painting of listview while manipulating items
			lvDatabases.Items.Clear();
			// Items are cleared first, so running this again does not duplicate rows.
			lvDatabases.BeginUpdate();

			// Create HHCDBSettings to be displayed
			foreach(HHCDBSettings pelteriaDBSettings in this.m_mainController.ConfigurationManager.DBSettingsList)
			{
				ListViewItem item = CreateDBListViewItem(pelteriaDBSettings);				
				lvDatabases.Items.Add(item);
			}

			//renable painting of listview
			lvDatabases.EndUpdate();
		}
		
		private ListViewItem CreateDBListViewItem(HHCDBSettings dbSettings)
		{
			// The first column shows CurrentDatabase, not the file name. The file name appears
			// only in the hover tooltip.
			ListViewItem item = new ListViewItem( 
				new string[] { dbSettings.CurrentDatabase, 
					dbSettings.AdminUserName }
				);

			item.Tag = dbSettings;
			return item;
		}
		#endregion

		#region Private Event handlers
		private void OnlvDatabases_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListView list = (ListView)sender;
			ListViewItem item = list.GetItemAt(e.X, e.Y);
			// Index 1 is the administrator column. A row built by CreateDBListViewItem has two
			// subitems, and 2 > 1, so it gets the file-name tooltip.
			int TOOLTIP_COLUMN = 1;

			//checking if changed to avoid flicker
			if(!object.ReferenceEquals(item, this.hoveredItem))
			{
				this.hoveredItem = item;

				if(item == null)
				{
					// An empty string clears the tooltip once the pointer is over no row.
					ttTooltip.SetToolTip(list, "");
				}
				else if(item.SubItems.Count > TOOLTIP_COLUMN)
				{
					ttTooltip.SetToolTip(list, ((HHCDBSettings)(item.Tag)).DatabaseFileName);
				}
				else
				{
					ttTooltip.SetToolTip(list, "");
				}
			}
		}

		private bool EnableDatabaseCommand()
		{
			if(lvDatabases == null) return false;
			if(lvDatabases.SelectedItems == null) return false;
			// With nothing selected the count is 0, so edit and delete stay disabled.
			return (lvDatabases.SelectedItems.Count > 0);
		}
		#endregion

		#region Validation
		protected override bool ValidateFormData()
		{
			// Always accepts, since the list has no fields of its own to check.
			return true;
		}
		#endregion
	}
}
