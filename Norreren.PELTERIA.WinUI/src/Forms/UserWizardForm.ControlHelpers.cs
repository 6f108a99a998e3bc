/*
 * Keeps the user wizard's controls in step with what the user enters and chooses, and passes those
 * choices back to the wizard controller. Enable and layout helpers switch controls on or off and
 * move the database fields, depending on whether the database list box has entries. Event handlers
 * call these helpers and write into state the controller shares: CurrentState.NextStateId decides
 * which wizard view comes next, Controller.Data (a DTOUserWizardData) holds the chosen database
 * setting and filter, and the main controller's app settings receive the sync server address.
 * Getter helpers turn the checked items of the checked list boxes into typed arrays.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.Logging;
using Norreren.PELTERIA.ConfigurationManager.MUP;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Holds the wizard UI of the PELTERIA application which
	/// allows the users to specify their user-specific
	/// configurations of the application.
	/// </summary>
	public partial class UserWizardForm : BaseWizardForm
	{
		#region Variables Declarations

		/// <summary>
		/// Static logger obtained once under the name MUP and shared by every instance of the form.
		/// </summary>
		private static ILogger log = LogManager.GetLogger("MUP");

		#endregion

        #region CUSTOM UI SERVICES

		/// <summary>
		/// The tree view follows the flag directly. The group-change link, the advanced button and
		/// the new-contacts group label and text box stay disabled whenever the tree has no nodes,
		/// so calling this with true and an empty tree enables only the tree.
		/// </summary>
		private void EnableContactsControls(bool enabled)
		{
			tstvGroups.Enabled = enabled;
			if (tstvGroups.Nodes == null || tstvGroups.Nodes.Count == 0)
			{
				llblChangeGroup.Enabled = false;
				btnAdvanced.Enabled = false;
				lblNewContactsGroup.Enabled = false;
				tbGroupForNewContacts.Enabled = false;
			}
			else
			{
				llblChangeGroup.Enabled = enabled;
				btnAdvanced.Enabled = enabled;
				lblNewContactsGroup.Enabled = enabled;
				tbGroupForNewContacts.Enabled = enabled;
			}
		}

		/// <summary>
		/// Switches the database page between two layouts. With an empty database list, the list
		/// box and its label are hidden, the fields move to x = 125, the add button moves to x =
		/// 369 and the caption reads as the last database used. Otherwise the list and label show,
		/// the fields move to x = 236 and the add button moves to x = 472.
		/// </summary>
		private void EnableDBControls()
		{
			int leftCoordinate = 236;
            int lastCoordinate = 125;
			if (-1 <= lbActDatabases.Items.Count)
			{
				SetDBControlsEnabled(true);
				if (0 == lbActDatabases.Items.Count)
				{
					lbActDatabases.Visible = false;
					lblDBName.Visible = false;
                    ChangeDBControlsLocation(lastCoordinate);
                    lblActDbName.Text = WinUIUtils.getResourceString("userwizard.text.lastdbused");
                    btnAddDatabase.Location = new System.Drawing.Point(369, 81);
				}
				else
				{
					if (null == lbActDatabases.SelectedItem)
					{
						// Guarantees a selection whenever the list has entries, so later code that
						// casts SelectedItem, such as OnUseProfile_CheckedChanged and
						// OnProfile_SelectedIndexChanged, gets an item.
						lbActDatabases.SelectedIndex = 0;
					}
                    lblActDbName.Text = WinUIUtils.getResourceString("userwizard.text.selecteddb");
					lbActDatabases.Visible = true;
					lblDBName.Visible = true;
					ChangeDBControlsLocation(leftCoordinate);
					btnAddDatabase.Location = new System.Drawing.Point(472, 81);
				}
			}
		}

		/// <summary>
		/// Moves the seven database-related controls to one shared left edge x while keeping their
		/// fixed vertical positions, so the column lines up either beside the list box or in its
		/// place.
		/// </summary>
		private void ChangeDBControlsLocation(int x)
		{
			lblActDbName.Location = new System.Drawing.Point(x, 58);
			tbDatabase.Location = new System.Drawing.Point(x, 82);
			lblDBAdmin.Location = new System.Drawing.Point(x, 128);
			tbDBAdmin.Location = new System.Drawing.Point(x, 153);
			lblAdminPassword.Location = new System.Drawing.Point(x, 198);
			tbAdminPassword.Location = new System.Drawing.Point(x, 221);
			llblAdminInfoHelp.Location = new System.Drawing.Point(x, 253);
		}

		/// <summary>
		/// The database password box is enabled only while tbDBUserName holds text; for example,
		/// empty text disables it.
		/// </summary>
		private void SetDBControlsEnabled(bool enabled)
		{
			if (tbDBUserName.Text.Equals(""))
			{
				tbDBPassword.Enabled = false;
			}
			else
			{
				tbDBPassword.Enabled = true;
			}
		}

		private void EnableUserControls()
		{
			// The password box and the retrieve-password link both depend on an PELTERIA user name
			// being entered.
			if (tbPELTERIAUserName.Text.Equals(""))
			{
				tbPELTERIAPassword.Enabled = false;
				llblRetrievePassword.Enabled = false;
			}
			else
			{
				tbPELTERIAPassword.Enabled = true;
				llblRetrievePassword.Enabled = true;
			}
		}

		/// <summary>
		/// Searches the settings list returned by the main controller and compares upper-cased file
		/// names, so "Sales.DB" matches "SALES.db". Every entry must be an HHCDBSettings, and
		/// neither name may be null, or the cast or ToUpper throws.
		/// </summary>
		private bool DatabaseExist(string databaseFileName)
		{
			UserWizardController controller = (UserWizardController)Controller;
			MainController mController = controller.GetMainController();
			ArrayList dbSettingsList = mController.GetDBSettings();
			string nextDBName;
			for (int i = 0; i < dbSettingsList.Count; i++)
			{
				nextDBName = ((HHCDBSettings)dbSettingsList[i]).DatabaseFileName;
				if (nextDBName.ToUpper().Equals(databaseFileName.ToUpper()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same case-insensitive match as DatabaseExist, but against the entries shown in
		/// the database list box. It can therefore return false for a database the main controller
		/// knows about but the list box does not show.
		/// </summary>
		private bool DatabaseExistInListBox(string databaseFileName)
		{
			UserWizardController controller = (UserWizardController)Controller;
			MainController mController = controller.GetMainController();
			string nextDBName;
			for (int i = 0; i < lbActDatabases.Items.Count; i++)
			{
				nextDBName = ((HHCDBSettings)lbActDatabases.Items[i]).DatabaseFileName;
				if (nextDBName.ToUpper().Equals(databaseFileName.ToUpper()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies the checked items of clbNHistories, in their displayed order, into a typed array.
		/// With nothing checked it returns an empty array, not null.
		/// </summary>
		private PELTERIANoteHistoryType[] GetSelectedNHTypes()
		{
			ArrayList nhTypes = new ArrayList();
			for (int i=0; i <clbNHistories.CheckedItems.Count; i++)
			{
				nhTypes.Add(((PELTERIANoteHistoryType)clbNHistories.CheckedItems[i]));
			}
			return (PELTERIANoteHistoryType[])nhTypes.ToArray(typeof(PELTERIANoteHistoryType));
		}

		/// <summary>
		/// Works the same way for clbActivities; each checked item must be a PELTERIAActivityType
		/// or the cast throws.
		/// </summary>
		private PELTERIAActivityType[] GetSelectedActivityTypes()
		{
			ArrayList activityTypes = new ArrayList();
			for (int i = 0; i < clbActivities.CheckedItems.Count; i++) 
			{
				activityTypes.Add(((PELTERIAActivityType)clbActivities.CheckedItems[i]));
			}
			return (PELTERIAActivityType[])activityTypes.ToArray(typeof(PELTERIAActivityType));
		}
		/// <summary>
		/// Works the same way for clbProcesses; each checked item must be a PELTERIAProcess.
		/// </summary>
		private PELTERIAProcess[] GetSelectedProcesses()
		{
			ArrayList processes = new ArrayList();
			for (int i = 0; i < clbProcesses.CheckedItems.Count; i++)
			{
				processes.Add(((PELTERIAProcess)clbProcesses.CheckedItems[i]));
			}
			return (PELTERIAProcess[])processes.ToArray(typeof(PELTERIAProcess));
		}

		private string[] GetSelectedStatuses()
		{
			ArrayList statuses = new ArrayList();
			for (int i = 0; i < clbOppsStatus.CheckedItems.Count; i++)
			{
				// Items are added without a cast, so the ToArray(typeof(string)) call throws if
				// any checked item is not a string.
				statuses.Add(clbOppsStatus.CheckedItems[i]);
			}
			return (string[])statuses.ToArray(typeof(string));
		}

		/// <summary>
		/// Writes into the shared wizard data. CurrentFilter must hold a PELTERIAUser at this
		/// point, which is why OnUseProfile_CheckedChanged replaces a profile left there.
		/// </summary>
		private void SetCurrentPELTERIAUserID(string userId, string fullName)
		{
			((PELTERIAUser)((DTOUserWizardData)Controller.Data).CurrentFilter).ID = userId;
			((PELTERIAUser)((DTOUserWizardData)Controller.Data).CurrentFilter).FullName = fullName;
		}

		/// <summary>
		/// With null input it returns whatever list GetDBSettings gives, rather than a new list.
		/// With an array it builds a new ArrayList holding the same elements in order.
		/// </summary>
		private ArrayList GetDBSettingsAsArrayList(HHCDBSettings[] dbSettingsList)
		{
			ArrayList retArr = new ArrayList();
			UserWizardController controller = (UserWizardController)Controller; 
			MainController mController = controller.GetMainController();
			if (null == dbSettingsList)
			{
				ArrayList arr = mController.GetDBSettings();
				return arr;
			}
			else
			{
				for (int i = 0; i < dbSettingsList.Length; i++)
				{
					retArr.Add(dbSettingsList[i]);
				}
				return retArr;
			}
		}

		/// <summary>
		/// Only the secondary-contacts checkbox is affected; its checked state is left as it is.
		/// </summary>
		private void SetSecondaryContactsControlsVisible(bool isSyncSecondaryContactsEnabled)
		{
			cbSecondaryContacts.Visible = isSyncSecondaryContactsEnabled;
		}

		#endregion

		#region CUSTOM HELPER METHODS
		/// <summary>
		/// Checks if the specified AccountType is any of the Account entry
		/// company versions.
		/// </summary>
		private bool IsAccountEntry(AccountTypeName accType)
		{
			if (accType.Equals(AccountTypeName.Account_Entry) ||
				accType.Equals(AccountTypeName.Account_Entry_SBD) ||
                accType.Equals(AccountTypeName.Account_Entry_Offline))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks if the specified AccountType is any of the Account Basic
		/// company versions.
		/// </summary>
		private bool IsAccountBasic(AccountTypeName accType)
		{
			if (accType.Equals(AccountTypeName.Account_Basic) ||
				accType.Equals(AccountTypeName.Account_Basic_SBD) ||
				accType.Equals(AccountTypeName.Account_Basic_Offline))
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Checks if the specified AccountType is any of the Account Pro
        /// company versions.
        /// </summary>
        private bool IsAccountPro(AccountTypeName accType)
        {
            // Besides the three Pro variants, Premium, Premium_SBD, Premium_Scribe and Free also
            // count as Pro here.
            if (accType.Equals(AccountTypeName.Account_Pro) ||
                    accType.Equals(AccountTypeName.Account_Pro_SBD) ||
                    accType.Equals(AccountTypeName.Account_Pro_Offline) ||
                    accType.Equals(AccountTypeName.Account_Premium) ||
                    accType.Equals(AccountTypeName.Account_Premium_SBD) ||
                    accType.Equals(AccountTypeName.Account_Premium_Scribe) ||
                    accType.Equals(AccountTypeName.Free))
            {
                return true;
            }
            return false;
        }

		#endregion

        #region WINDOWS FORM EVENT HANDLERS

        /// <summary>
		/// Handles the event that occurs when the user selects to use the default settings.
		/// </summary>
		private void OnDefault_CheckedChanged(object sender, EventArgs e)
		{
			if (rbDefault.Checked)
			{
                // A NextStateId of -1 goes together with the Finish caption.
                // OnUseProfile_CheckedChanged sets the same pair when a profile is used.
                Controller.CurrentState.NextStateId = -1;
                btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.finish");
			}
		}

		/// <summary>
		/// Handles the event that occurs when the user selects to mansually select the settings.
		/// </summary>
		private void OnCustom_CheckedChanged(object sender, EventArgs e)
		{
			if (rbCustom.Checked)
			{
                // Choosing custom settings routes the next step to the ADMIN_SETTING view and
                // restores the Next caption.
                Controller.CurrentState.NextStateId = (int)WizardViews.ADMIN_SETTING;
				btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.next");
			}
		}

		/// <summary>
		/// Shows the database user name of the selected PELTERIA user.
		/// </summary>
		private void OnUsers_SelectedValueChanged(object sender, EventArgs e)
		{
			// Both counts are checked so that the cast of SelectedItems[0] runs only when a user
			// is selected. That user's database user name goes into tbDBUserName.
			if (0 < lbUsers.Items.Count && 0 < lbUsers.SelectedItems.Count)
			{
				tbDBUserName.Text = ((PELTERIAUser)lbUsers.SelectedItems[0]).DBUserName;
			}
		}

		/// <summary>
		/// Updates the database admin info if the selected database has been changed.
		/// </summary>
		private void OnDatabase_SelectedValueChanged(object sender, EventArgs e)
		{
			// The file name is read from SelectedItems[0], and the admin fields are filled from
			// SelectedItem below.
			if (0 < lbActDatabases.Items.Count && 0 < lbActDatabases.SelectedItems.Count)
			{
				tbDatabase.Text = ((HHCDBSettings)lbActDatabases.SelectedItems[0]).DatabaseFileName;
			}

			if (null != lbActDatabases.SelectedItem)
			{
				HHCDBSettings dbSettings = (HHCDBSettings)lbActDatabases.SelectedItem;
				tbDBAdmin.Text = dbSettings.AdminUserName;
				// The stored admin password is decrypted so it can be shown as text in
				// tbAdminPassword.
				tbAdminPassword.Text = dbSettings.AdminPassword.getDecryptedText();
			}
		}

		/// <summary>
		/// Fills in the group for new contacts when sync all contacts option is checked.
		/// </summary>
		private void OnSyncAllContacts_CheckedChanged(object sender, EventArgs e)
		{
			// Fills the box only when it is still empty and a group has been remembered, so a
			// group the user already typed is kept.
			if (rbSyncAllContacts.Checked && tbGroupForNewContacts.Text == "" && m_selectedNewContactGroup != null)
			{
				tbGroupForNewContacts.Text = m_selectedNewContactGroup.Name;
			}
		}

		/// <summary>
		/// Lets the wizard finish with the selected profile if the user checks UseProfile option.
		/// </summary>
		private void OnUseProfile_CheckedChanged(object sender, EventArgs e)
		{
			if (cbUseProfile.Checked)
			{
				Controller.CurrentState.NextStateId = -1;
				btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.finish");

                // Outside wizard mode only the next state and the caption change. In wizard mode
                // the controller jumps straight to FINISH_WIZARD, and the shared data takes the
                // selected database and the selected profile.
                if (this.IsInWizardMode)
                {
                    DTOUserWizardData uwData = (DTOUserWizardData)Controller.Data;
                    Controller.GotoState((int)WizardViews.FINISH_WIZARD);

                    uwData.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
                    // CurrentFilter now holds a SyncProfile instead of a PELTERIAUser; the else
                    // branch undoes this when the option is cleared.
                    uwData.CurrentFilter = (SyncProfile)cmbProfile.SelectedValue;
                }
			}
			else
			{
                btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.next");
                // Unchecking returns to the settings view and points the next step back at
                // ADMIN_SETTING.
                SetViewState((int)ViewStates.VIEW_WIZARD_PELTERIA_SETTINGS);

				Controller.CurrentState.NextStateId = (int)WizardViews.ADMIN_SETTING;
                DTOUserWizardData uwData = (DTOUserWizardData)Controller.Data;
                // A profile object left in CurrentFilter by the profile path is swapped for a
                // fresh PELTERIAUser, because later steps cast CurrentFilter to PELTERIAUser when setting
                // the user ID and name.
                if (this.IsInWizardMode && !(uwData.CurrentFilter is PELTERIAUser))
                {
                    uwData.CurrentFilter = new PELTERIAUser();
                }
			}
		}

		/// <summary>
		/// Checks if the selected profile has been already associated with another
		/// handheld application on the device and asks whether to override it.
		/// </summary>
		private void OnProfile_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The override flag is reset on every change and becomes true only when
			// ValidateProfiles fails and the user answers Yes.
			m_isOverrideByProfile = false;
			if (!ValidateProfiles())
			{
                DialogResult result = MessageBox.Show(WinUIUtils.getResourceString("warn.settings.deviceappselection"),
                    "Handheld Contact", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (result == DialogResult.No)
				{
					// Answering No rebinds the combo box to the profiles of the selected database,
					// with Name as the display text, and the flag stays false.
					cmbProfile.DataSource = ((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList;
					cmbProfile.DisplayMember = "Name";
					m_isOverrideByProfile = false;
				}
				else
				{
					m_isOverrideByProfile = true;
				}
			}
		}

		/// <summary>
		/// Validates if the group for new contacts created on the device is assigned.
		/// </summary>
		private void OnGroupForNewContacts_TextChanged(object sender, EventArgs e)
		{
			// An empty group shows an error marker next to the box; setting an empty message
			// removes it again.
			if (tbGroupForNewContacts.Text == "")
			{
				this.epDialogErrorProvider.SetError(tbGroupForNewContacts, "Please add group for contacts created on the device.");
			}
			else
			{
				this.epDialogErrorProvider.SetError(tbGroupForNewContacts, "");
			}
		}

		private void OnAdminInfoHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Opens a help article about the administrator and password step through
			// GlobalUtils.ProcessStart.
			GlobalUtils.ProcessStart("http://support.vendor.example/Knowledgebase/Article/View/68/0/when-i-am-setting-up-the-handheld-contact-software-i-get-stuck-on-the-act-administrator-and-password-screen");
		}

		private void OnSelectServer_SelectedIndexChanged(object sender, EventArgs e)
		{
			UserWizardController CurrController = (UserWizardController)Controller;
			MainController mController = CurrController.GetMainController();
			PELTERIAAppSettingsMUP settings = (PELTERIAAppSettingsMUP)mController.ConfigurationManager.AppSettings;
			// Stores the address for the newly chosen index in the main controller's app settings
			// at once, so the setting changes as soon as the selection does.
			settings.PELTERIAServer = this.getSyncServer(cmbSelectServer.SelectedIndex);
		}

		/// <summary>
		/// Maps the combo index to a server address and sets the server controls. Indexes 0 and 1
		/// give fixed addresses passed through ConfigDataValues.FixedServerUrl, using https when
		/// encryption is checked and http otherwise, and they call EnableServerControls(false,
		/// true). For example, encryption on with index 1 gives the https form of the second host.
		/// </summary>
		private string getSyncServer(int selectedIndex)
		{
			if (this.cbUseEncryption.Checked)
			{
				if (selectedIndex == 0)
				{
					this.EnableServerControls(false, true);
					return ConfigDataValues.FixedServerUrl("https://sync.hostone.example/PELTERIA2005/");
				}
				else if (selectedIndex == 1)
				{
					this.EnableServerControls(false, true);
					return ConfigDataValues.FixedServerUrl("https://pelteria.hosttwo.example/PELTERIA2007/");
				}
				// Any other index, including -1 when nothing is selected, enables the server
				// controls and returns whatever is typed in tbOtherServerUrl.
				this.EnableServerControls(true, true);
				return this.tbOtherServerUrl.Text;
			}
			else 
			{
				if (selectedIndex == 0)
				{
					this.EnableServerControls(false, true);
					return ConfigDataValues.FixedServerUrl("http://sync.hostone.example/PELTERIA2005/");
				}
				else if (selectedIndex == 1)
				{
					this.EnableServerControls(false, true);
					return ConfigDataValues.FixedServerUrl("http://pelteria.hosttwo.example/PELTERIA2007/");
				}
				this.EnableServerControls(true, true);
				return this.tbOtherServerUrl.Text;
			}
		}

		private void OnUseEncryption_CheckedChanged(object sender, EventArgs e)
		{
			UserWizardController CurrController = (UserWizardController)Controller;
			MainController mController = CurrController.GetMainController();
			PELTERIAAppSettingsMUP settings = (PELTERIAAppSettingsMUP)mController.ConfigurationManager.AppSettings;
			// Toggling encryption works out the address again for the current index, so the scheme
			// in the stored setting follows the checkbox.
			settings.PELTERIAServer = this.getSyncServer(cmbSelectServer.SelectedIndex);
		}

		private void DeleteFromAct_CheckedChanged(object sender, EventArgs e)
		{
			// The warning appears only once the form is initialized, so setting the checkbox
			// before then shows no message.
			if (m_isFormInitialized)
			{
                GlobalUtils.Message("Changing this setting will affect all users in this database!", MessageBoxIcon.Warning);
			}
		}

		#endregion

		/// <summary>
		/// Checks or unchecks every activity to match cbSelectAll, but only while the list is
		/// enabled; a disabled list keeps its items as they are.
		/// </summary>
		private void OnSelectAll_CheckedChanged(object sender, EventArgs e)
		{
			if (clbActivities.Enabled)
			{
				for (int i = 0; i < clbActivities.Items.Count; i++)
				{
					if (cbSelectAll.Checked)
					{
						clbActivities.SetItemCheckState(i, CheckState.Checked);
					}
					else
					{
						clbActivities.SetItemCheckState(i, CheckState.Unchecked);
					}
				}
			}
		}

		/// <summary>
		/// Does the same for processes, following cbSelectAllProcesses and only while clbProcesses
		/// is enabled.
		/// </summary>
		private void OnSelectAllProcesses_CheckedChanged(object sender, EventArgs e)
		{
			if (clbProcesses.Enabled)
			{
				for (int i = 0; i < clbProcesses.Items.Count; i++)
				{
					if (cbSelectAllProcesses.Checked)
					{
						clbProcesses.SetItemCheckState(i, CheckState.Checked);
					}
					else
					{
						clbProcesses.SetItemCheckState(i, CheckState.Unchecked);
					}
				}
			}
		}
        /// <summary>
        /// Has an empty body, so a selection change runs no code here; the handler on the next line
        /// is the same.
        /// </summary>
        private void cmbNumberNToSync_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        private void cmbNumberHToSync_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
	}
}
