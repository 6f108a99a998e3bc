/*
 * Handles the main window's commands for user accounts, profiles, sync scheduling and data import,
 * and decides when each command is enabled, from the grid selection, unsaved changes, sync flags
 * and the connection state. Most handlers open a modal dialog or wizard, write the result into the
 * controller's configuration, and then raise OnConfigurationUpdated on the controller with a
 * subject string. Window size, position, panel states and grid column layout are saved to and
 * restored from the current user's registry hive. Sync requests run through SendSyncRequest, which
 * marks a sync as in process before handing the users and their databases to the controller.
 */
using System;
using System.Data;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.ServiceProcess;

using Norreren.Logging;
using Norreren.CommandManagement;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.ConnectionManagement;
using ConnectionState = Norreren.PELTERIA.Shared.ConnectionManagement.ConnectionState;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.WinUI.BaseForms;
using SteepValley.Windows.Forms.ThemedControls;
using Norreren.PELTERIA.WinUI.Wizard;

using Norreren.ControlLib;
using Norreren.PELTERIA.CommunicationManager;

namespace Norreren.PELTERIA.WinUI.Forms
{
	public partial class MainForm : BaseForm
	{
		#region methods

		// *********************************************************************
		private void OnCommandQuickHelp(Command cmd)
		{
			Process.Start("http://vendor.example/resource.php?consoledocumentation");
		}

        // *********************************************************************
        private void OnCommandExit(Command cmd)
        {
            // Closing the form goes through the normal form-closing path, so any closing handlers
            // on this form run before the window goes away.
            Close();
		}

		// *********************************************************************
		private void OnCommandAddUser(Command cmd)
        {
            log.Info("OnCommandAddUser");
			DTOUserWizardData dtoUserWizardData = new DTOUserWizardData();

			// The list is fetched before the wizard runs. The wizard's result is then merged into
			// it, so the configuration receives every existing database entry plus at most one new
			// one.
			ArrayList pelteriaDBSettingsList = m_mainController.GetDBSettings();
            HHCDBSettings pNewDBSettings = WizardHelper.RunUserWizard(dtoUserWizardData, m_mainController);
			// A null result means the wizard was cancelled or produced nothing, so neither the
			// configuration nor the UI is touched.
			if (pNewDBSettings == null) { return; }

            // ArrayList.Contains compares with Equals, so a result equal to an existing entry is
            // not added a second time. The existing entry stays in the list.
            if(!pelteriaDBSettingsList.Contains(pNewDBSettings))
            {
                pelteriaDBSettingsList.Add(pNewDBSettings);
            }
            // The merged ArrayList is turned back into a typed array, because the configuration's
            // property holds HHCDBSettings[].
            m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])pelteriaDBSettingsList.ToArray(typeof(HHCDBSettings));

            // The table is rebuilt here directly. OnConfigurationUpdated in this class has no
            // branch for the "adduser" subject raised below.
            CreateUsersAccountsDataTable();
			InitMainFormControls();

			m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("adduser"));

            log.Info("/OnCommandAddUser");
		}

        // *********************************************************************
        private void OnCommandDeleteUser(Command cmd)
		{
            log.Info("OnCommandDeleteUser");
            PELTERIAUser selectedUser = GetSelectedUser();

			// The generic text is the fallback. When a user is selected, it is replaced by the
			// formatted text that names that user.
			string msg = WinUIUtils.getResourceString("msg.delete.selected.user");
			string formatMsg = WinUIUtils.getResourceString("msg.delete.user");
			if (selectedUser != null)
			{
				msg = string.Format(formatMsg, selectedUser.PELTERIAUserName);
			}
			
			// The confirmation appears even when no user is selected. In that case it shows the
			// generic text.
			DialogResult result = GlobalUtils.Dialog(msg, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

			if (result == DialogResult.Yes)
			{
				// The user is deleted before the controller is notified, so listeners see the
				// configuration without that user. The notification uses the command's Tag as its
				// subject.
				DeleteSelectedUser();
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
				InitMainFormControls();
			}

            log.Info("/OnCommandDeleteUser");
		}

		// *********************************************************************
		private void OnCommandAddMultipleUsers(Command cmd)
		{
            log.Info("OnCommandAddMultipleUsers");
			DTOMultipleUsersWizardData dtoMultipleUsersWizardData = new DTOMultipleUsersWizardData();
			ArrayList pelteriaDBSettingsList = m_mainController.GetDBSettings();
			// Same merge-and-save sequence as OnCommandAddUser. The wizard returns a single
			// settings object, which is added only if no equal entry is already in the list.
			HHCDBSettings pNewDBSettings = WizardHelper.RunMultipleUsersWizard(dtoMultipleUsersWizardData, m_mainController);
			if (pNewDBSettings == null) { return; }

            if (!pelteriaDBSettingsList.Contains(pNewDBSettings))
            {
                pelteriaDBSettingsList.Add(pNewDBSettings);
            }
			m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])pelteriaDBSettingsList.ToArray(typeof(HHCDBSettings));

            CreateUsersAccountsDataTable();
            InitMainFormControls();

            m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("adduser"));

            log.Info("/OnCommandAddMultipleUsers");
		}

		// *********************************************************************
		private void OnCommandManageDatabases(Command cmd)
		{
			SelectDatabaseForm pSelectDatabaseForm = new SelectDatabaseForm(m_mainController);
			// Only OK counts as a change. Any other result leaves the configuration untouched and
			// raises no notification.
			DialogResult dr = pSelectDatabaseForm.ShowDialog();
			if (dr == DialogResult.OK)
			{
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
			}
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here
			// once its result has been read.
			pSelectDatabaseForm.Dispose();
		}

		// *********************************************************************
		private void OnCommandManageProfiles(Command cmd)
		{
			ProfileEditorForm pProfileEditorForm = new ProfileEditorForm(m_mainController);
			DialogResult dr = pProfileEditorForm.ShowDialog();
			if (dr == DialogResult.OK)
			{
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
			}
			pProfileEditorForm.Dispose();
		}

		// *********************************************************************
		private void OnCommandSyncDataInfo(Command cmd)
		{
			SyncDataInfo();
		}

		// *********************************************************************
		private void OnCommandConfigureAutoSyncing(Command cmd)
        {
            log.Info("OnCommandConfigureAutoSyncing");

			// The command's Tag is passed into the dialog and is also used as the notification
			// subject. The subject "ConfigureAutoSync" is one that makes OnConfigurationUpdated
			// rebuild the user table.
			MaintenanceForm pMaintenanceForm = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);

            if (pMaintenanceForm.ShowDialog() == DialogResult.OK)
            {
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
			}
			pMaintenanceForm.Dispose();

            log.Info("/OnCommandConfigureAutoSyncing");
		}

		// *********************************************************************
		private void OnCommandCustomizeSyncSchedule(Command cmd)
        {
            log.Info("OnCommandCustomizeSyncSchedule");

			// The cast requires the app settings to be a PELTERIAAppSettingsMUP. Any other type
			// throws InvalidCastException here, before the dialog opens.
			PELTERIAAppSettingsMUP pelteriaSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
			SchedulingForm pScheduleForm = new SchedulingForm(pelteriaSettings);
			if (pScheduleForm.ShowDialog() == DialogResult.OK)
			{
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
			}
			pScheduleForm.Dispose();

            log.Info("/OnCommandCustomizeSyncSchedule");
		}

		// *********************************************************************
		private void OnCommandImportData(Command cmd)
        {
			// For every configured database, the cached copy of that database's users is fetched.
			// Each configured user then takes its sync settings from the matching cached user.
			for(int dbI=0; dbI < m_mainController.ConfigurationManager.DBSettingsList.Length; dbI++)
			{
                DTODBCache dtoDBCache = m_mainController.GetDBCache(m_mainController.ConfigurationManager.DBSettingsList[dbI].CurrentDatabase);

				for(int userI=0; userI < m_mainController.ConfigurationManager.DBSettingsList[dbI].UserList.Length; userI++)
				{
					PELTERIAUser user = m_mainController.ConfigurationManager.DBSettingsList[dbI].UserList[userI];
					PELTERIAUser dbUser = null;
					for(int i=0; i < dtoDBCache.UserList.Length; i++)
					{
						// The match ignores case; when several cached users match, the last one
						// wins, and a user with no match keeps its own settings.
						if(dtoDBCache.UserList[i].DBUserName.ToUpper().Equals(user.DBUserName.ToUpper()))
						{
							dbUser = dtoDBCache.UserList[i];
						}
					}
					if (dbUser == null)
						continue;

					// These six assignments copy references from the cached user rather than
					// cloning the values. Field mappings, sync types and group choices become
					// those of the cache.
					user.FieldInfoList = dbUser.FieldInfoList;
					user.ActivityTypesToSync = dbUser.ActivityTypesToSync;
					user.DTOFieldInfoList = dbUser.DTOFieldInfoList;
					user.NHTypesToSync = dbUser.NHTypesToSync;
					user.GroupForNewContactsGUID = dbUser.GroupForNewContactsGUID;
					user.GroupsToSyncGUIDs = dbUser.GroupsToSyncGUIDs;
				}
			}
			// The whole configuration is saved once, after every database and user has been
			// processed. The false argument is passed through as is.
			m_mainController.ConfigurationManager.SaveConfigurationFromUI(false);
		}

		// *********************************************************************
		private void OnCommandUserStatistics(Command cmd)
        {
			DisplayUserStatistics();
		}

		// *********************************************************************
        private void OnCommandCreateProfile(Command cmd)
        {
            log.Info("OnCommandCreateProfile");

			// The selected user is stored in the shared field, so the profile editor and the
			// marking loop below work on the same object.
			m_selectedPELTERIAUser = GetSelectedUser();

			if( m_selectedPELTERIAUser == null)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.actuser.doesnot.exist"));
				return;
			}

			// The user must accept the warning before the profile editor opens. Cancel ends the
			// method with nothing changed.
			DialogResult dr = GlobalUtils.Dialog(WinUIUtils.getResourceString("msg.mainform.createprofile"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
			if( dr == DialogResult.OK )
			{
				HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
				ProfileEditorForm pProfileEditorForm = new ProfileEditorForm(m_mainController, m_selectedPELTERIAUser, dbSettings.CurrentDatabase);
				if( pProfileEditorForm.ShowDialog() == DialogResult.OK )
				{
                    m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ChangeProfile"));

                    // The profile is looked up by the selected user's SyncProfileID in that user's
                    // database settings.
                    SyncProfile profile = dbSettings.GetSyncProfileByID(m_selectedPELTERIAUser.SyncProfileID);

                    // If no profile is found, the label and the scope flags are left as they are,
                    // but the form controls are still reinitialised.
                    if (profile != null)
                    {
                        profile.IsSyncingScopeChanged = true;

                        // Every user of the same database who has UseProfile set and references
                        // this profile is flagged, not only the selected user. Example: three
                        // users share profile P and one has UseProfile off, so two are flagged.
                        for (int i = 0; i < dbSettings.UserList.Length; i++)
                        {
                            if (dbSettings.UserList[i].UseProfile && dbSettings.UserList[i].SyncProfileID.Equals(profile.ID))
                            {
                                dbSettings.UserList[i].IsSyncingScopeChanged = true;
                            }
                        }

                        llblChangeProfile.Text = profile.Name;
                    }

                    InitMainFormControls();
				}
				pProfileEditorForm.Dispose();
			}

            log.Info("/OnCommandCreateProfile");
		}

		// *********************************************************************
        private void OnCommandResetPassword(Command cmd)
        {
            log.Info("OnCommandResetPassword");

			m_selectedPELTERIAUser = GetSelectedUser();

			if( m_selectedPELTERIAUser == null)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("warn.actuser.doesnot.exist"));
				return;
			}

			GetDBSettingsForSelectedUser();

            bool IsMobileDisabled = false;

            // The account status is asked from the server before the reset dialog, so the warning
            // shown depends on whether mobile use is already disabled.
            PELTERIAHttpManager pHttpMgr = new PELTERIAHttpManager();
            DTOAccountStatusResponse statusResponse = new DTOAccountStatusResponse();
            try
            {
                statusResponse = pHttpMgr.AccountStatusRequest(m_mainController.ConfigurationManager.AppSettings.PELTERIAServer,
                                                               m_selectedPELTERIAUser.PELTERIAUserName,
                                                               m_selectedPELTERIAUser.PELTERIAPassword.getDecryptedText());
                // If the request throws, or returns null, IsMobileDisabled stays false. The
                // account is then treated as active and gets the stronger confirmation.
                if (statusResponse != null)
                {
                    IsMobileDisabled = statusResponse.IsMobileDisabled;
                }
            }
            catch (Exception ex)
            {
                log.Error("Error - testInternetConnection AccountStatusResponse error: " + ex.Message, ex);
            }

            // A mobile-disabled account goes straight to the reset dialog. An active one first
            // needs a Yes to the warning in the else branch.
            if (IsMobileDisabled)
            {
                
				ResetPasswordForm pResetPassForm = new ResetPasswordForm(m_mainController, m_selectedPELTERIAUser);
				if( pResetPassForm.ShowDialog() == DialogResult.OK )
				{
					// The new password is stored on the shared user object only after OK. The
					// controller is then notified with "ResetPassword".
					m_selectedPELTERIAUser.PELTERIAPassword = new Password(pResetPassForm.NewUserPassword);
                    
					m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ResetPassword"));
                    InitMainFormControls();
                }
        
				pResetPassForm.Dispose();
            }
            else
            {
                DialogResult dr1 = GlobalUtils.Dialog("This account is active and resetting the password will prevent the end user from using the mobile app. Are you sure you want to reset the password for account " + m_selectedPELTERIAUser.PELTERIAUserName + "?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dr1 == DialogResult.Yes)
                {

                    ResetPasswordForm pResetPassForm = new ResetPasswordForm(m_mainController, m_selectedPELTERIAUser);
                    if (pResetPassForm.ShowDialog() == DialogResult.OK)
                    {
                        m_selectedPELTERIAUser.PELTERIAPassword = new Password(pResetPassForm.NewUserPassword);

                        m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ResetPassword"));
                        InitMainFormControls();
                    }

                    pResetPassForm.Dispose();
                }
            }
            log.Info("/OnCommandResetPassword");
		}

		// *********************************************************************
		private void UpdateCommandSave(Command cmd)
		{
			// Save is available only while the controller reports unsaved changes.
			cmd.Enabled = m_mainController.IsDataDirty;
		}

		// *********************************************************************
		private void UpdateCommandSaveAsProfile(Command cmd)
		{
			cmd.Enabled = UserAccountsDataSourceExist();
		}

		// *********************************************************************
		private void UpdateCommandSendAll(Command cmd)
		{
			// Send All, Erase Data and Sync Now share one rule, taken from EnableSyncingCommands.
			cmd.Enabled = EnableSyncingCommands();
		}

		// *********************************************************************
		private void UpdateCommandEraseData(Command cmd)
		{
			cmd.Enabled = EnableSyncingCommands();
		}

		// *********************************************************************
		private void UpdateCommandSyncNow(Command cmd)
		{
			cmd.Enabled = EnableSyncingCommands();
		}
        
        // *********************************************************************
        private void UpdateCommandRestartService(Command cmd)
        {
        }

		// *********************************************************************
		private void UpdateCommandUserSyncNow(Command cmd)
        {
            // Convert.ToInt16 turns a missing (null) registry value into 0, so an absent
            // SyncInProcess entry counts as no sync running. A value too large for Int16 throws
            // instead.
            object obj = GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "SyncInProcess");
			int syncInProcess = Convert.ToInt16(obj);
			// Both the in-memory flag and the registry flag must show no sync. The data must also
			// be saved, a user selected and the connection in the Connected state.
			cmd.Enabled = ((m_mainController.IsSyncInProcess == false) && (syncInProcess==0) && (m_mainController.IsDataDirty == false) && IsUserSelected() && m_mainController.CurrentState.Equals(ConnectionState.Connected));
		}

		// *********************************************************************
		private void UpdateCommandFindUser(Command cmd)
		{
			cmd.Enabled = UserAccountsDataSourceExist();
		}

		// *********************************************************************
        private void UpdateCommandConfigureAutoSyncing(Command cmd)
        {
			cmd.Enabled = UserAccountsDataSourceExist();
		}

		// *********************************************************************
		private void UpdateCommandEditUser(Command cmd)
		{
			cmd.Enabled = IsUserSelected();
		}

		// *********************************************************************
		private void UpdateCommandDeleteUser(Command cmd)
		{
			cmd.Enabled = IsUserSelected();
		}

		// *********************************************************************
		private void UpdateCommandSyncDataInfo(Command cmd)
		{
			object obj = GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "SyncInProcess");
			int syncInProcess = Convert.ToInt16(obj);
			// Unlike the user sync command, this one ignores unsaved changes and the connection
			// state. It only needs a selected user and no sync running by either flag.
			cmd.Enabled = (IsUserSelected() && !m_mainController.IsSyncInProcess && syncInProcess==0);
		}

		// *********************************************************************
		private void UpdateCommandUserStatistics(Command cmd)
		{
			cmd.Enabled = IsUserSelected();
		}

		// *********************************************************************
		private void UpdateCommandCreateProfile(Command cmd)
		{
			cmd.Enabled = IsUserSelected();
		}

		// *********************************************************************
		private void UpdateCommandResetPassword(Command cmd)
		{
			// This updater does not set cmd.Enabled itself. It calls
			// setResetUserPasswordVisibility instead.
			setResetUserPasswordVisibility();
		}

		// *********************************************************************
        private void UpdateCommandCustomizeSyncSchedule(Command cmd)
        {
			cmd.Enabled = UserAccountsDataSourceExist();
		}

		// *********************************************************************
        private void UpdateCommandEmailAlerts(Command cmd)
        {
			cmd.Enabled = UserAccountsDataSourceExist();
		}

		// *********************************************************************
		private void UpdateCommandManageProfiles(Command cmd)
		{
			// Managing profiles needs both a user data source and at least one existing profile.
			cmd.Enabled = (UserAccountsDataSourceExist() && HasProfiles());
		}

		private void UpdateCommandChangeDBAdminLogin(Command cmd)
		{
			cmd.Enabled = (UserAccountsDataSourceExist());
		}
		
		#endregion


        #region Restore / Save UI Settings

		// *********************************************************************
		private void RestoreSizeMainForm()
        {
            log.Debug("RestoreSizeMainForm");
            RegistryKey RegHHCUI = null;
			try
			{
				// Registry key names are case-insensitive, so this path names the same key that
				// SaveUISettings writes. A missing key means nothing was saved yet, and the form
				// keeps its default size and position.
				RegHHCUI = Registry.CurrentUser.OpenSubKey(@"Software\NorreRen\HHCUI");
				if( RegHHCUI == null){ return; }

				int size_x = 0;
				int size_y = 0;
				object regObj;

				regObj = RegHHCUI.GetValue("MainForm_size_X");
				if (regObj != null)
				{
					// Values are read with Convert.ToInt16, so anything above 32767 throws. The
					// error is then reported by the catch block below.
					size_x = Convert.ToInt16(regObj);
				}
				regObj = RegHHCUI.GetValue("MainForm_size_Y");
				if (regObj != null)
				{
					size_y = Convert.ToInt16(regObj);
				}

				// Size is applied only when both dimensions are positive. A missing value stays 0
				// and leaves the default size in place.
				if ((size_x > 0) && (size_y > 0))
					Size = new Size(size_x, size_y);

				int pos_x = -1;
				int pos_y = -1;

				regObj = RegHHCUI.GetValue("MainForm_pos_X");
				if (regObj != null)
				{
					pos_x = Convert.ToInt16(regObj);
				}

				regObj = RegHHCUI.GetValue("MainForm_pos_Y");
				if (regObj != null)
				{
					pos_y = Convert.ToInt16(regObj);
				}

				// Position is applied only when both coordinates are 0 or more. A saved location
				// of (-8, -8), for example, is ignored and the default position stays.
				if ((pos_x > -1) && (pos_y > -1))
				{
					// StartPosition must be Manual, or the form's start-position logic would
					// override the assigned Location when the form is shown.
					StartPosition = FormStartPosition.Manual;
					Location = new Point(pos_x, pos_y);
				}
			}
			catch (Exception ex)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("msg.setting.restoring.error") + ' ' + ex.Message);
				log.Error(ex.Message, ex);
			}
			finally
			{
				// The key is closed in finally, so it is released both on the early return for a
				// missing key and after an exception.
				if (RegHHCUI != null)
					RegHHCUI.Close();
                
                log.Debug("/RestoreSizeMainForm");
			}
		}

		// *********************************************************************
		private void RestoreUISettings()
        {
            log.Debug("RestoreUISettings");
			RegistryKey regHHCUI = null;
			RegistryKey regPELTERIACols = null;
			try
			{
				regHHCUI = Registry.CurrentUser.OpenSubKey(@"Software\NorreRen\HHCUI");
				// Both keys are opened before the null check. The Columns key may be missing even
				// when the main key exists, and the column step below allows for that.
				regPELTERIACols = Registry.CurrentUser.OpenSubKey(@"Software\Norreren\HHCUI\Columns");
				if (regHHCUI == null) { return; }

				if (regHHCUI.GetValue("WindowState") != null)
				{
					// SaveUISettings writes WindowState with Convert.ToInt32, so it comes back as
					// a boxed int that casts directly to the enum.
					WindowState = (FormWindowState)regHHCUI.GetValue("WindowState");
				}

				object regObj = regHHCUI.GetValue("SyncDisplaySplitterY");
				if (regObj != null)
				{
					splSyncDisplay.SplitPosition = (int)regObj;
				}

				// Restored columns are placed in this array by their saved position. An index that
				// is out of range throws, and the catch block reports it.
				DataGridColumnStyle[] columnStyles = new DataGridColumnStyle[15];
				ArrayList unsavedColumns = new ArrayList();
				DataGridTableStyle tableStyle = dgUserAccounts.TableStyles["PELTERIAUsers"];
				// A Columns key without values (saved while the grid had no table style) restores nothing.
				if ((regPELTERIACols != null) && (tableStyle != null) && (regPELTERIACols.ValueCount > 0))
				{
					foreach (DataGridColumnStyle column in tableStyle.GridColumnStyles)
					{
						regObj = regPELTERIACols.GetValue("Col_" + column.MappingName + "_width");
						if (regObj != null)
						{
							// A saved width of 0 hides the column. Its header text is moved into
							// NullText and the header is blanked, so the column shows no title.
							column.Width = (int)Convert.ToInt16(regObj);

                            if(column.Width == 0)
                            {
								column.NullText = column.HeaderText;
								column.HeaderText = "";
							}

							// The position is read only for columns that have a saved width. Both
							// values are written together in SaveUISettings.
							regObj = regPELTERIACols.GetValue("Col_" + column.MappingName + "_Pos");
							columnStyles[(int)Convert.ToInt16(regObj)] = column;
						}
						else
						{
							unsavedColumns.Add(column);
						}
					}
					// Only slots below the current column count are re-added, so a column whose
					// saved position is at or past that count is dropped from the grid; two
					// columns saved at the same position leave only the later one. Columns with
					// no saved width (e.g. added since the save) follow the restored ones.
					int colCount = tableStyle.GridColumnStyles.Count;
					tableStyle.GridColumnStyles.Clear();
					for (int i = 0; i < colCount; i++)
					{
						if (columnStyles[i] != null)
						{
							tableStyle.GridColumnStyles.Add(columnStyles[i]);
						}
					}
					foreach (DataGridColumnStyle column in unsavedColumns)
					{
						tableStyle.GridColumnStyles.Add(column);
					}
				}

				// Each expandable panel is restored only when its value exists. A missing value
				// leaves the panel in its designer state.
				regObj = regHHCUI.GetValue("xpContacts");
				if (regObj != null)
				{
					if ((bool)Convert.ToBoolean(regObj))
					{
						xpContactsInfo.Expand();
					}
					else
					{
						xpContactsInfo.Collapse();
					}
				}

				regObj = regHHCUI.GetValue("xpActivities");
				if (regObj != null)
				{
					if ((bool)Convert.ToBoolean(regObj))
					{
						xpActivitiesInfo.Expand();
					}
					else
					{
						xpActivitiesInfo.Collapse();
					}
				}

				regObj = regHHCUI.GetValue("xpNHistories");
				if (regObj != null)
				{
					if ((bool)Convert.ToBoolean(regObj))
					{
						xpNHistoriesInfo.Expand();
					}
					else
					{
						xpNHistoriesInfo.Collapse();
					}
				}

				regObj = regHHCUI.GetValue("xpOpportunity");
				if (regObj != null)
				{
					if ((bool)Convert.ToBoolean(regObj))
					{
						xpOpportunityInfo.Expand();
					}
					else
					{
						xpOpportunityInfo.Collapse();
					}
				}

				regObj = regHHCUI.GetValue("xpMappingInfo");
				if (regObj != null)
				{
					if ((bool)Convert.ToBoolean(regObj))
					{
						xpMappingInfo.Expand();
					}
					else
					{
						xpMappingInfo.Collapse();
					}
				}

				regObj = regHHCUI.GetValue("xpOpportunityMappingInfo");
				if (regObj != null)
				{
					if ((bool)Convert.ToBoolean(regObj))
					{
						xpOpportunityMappingInfo.Expand();
					}
					else
					{
						xpOpportunityMappingInfo.Collapse();
					}
				}

				// The menu check mark and the visibility of the panel and splitter are set
				// together, so they stay consistent with each other.
				regObj = regHHCUI.GetValue("SyncDisplay");
				if (regObj != null)
				{
					if ((bool)Convert.ToBoolean(regObj))
					{
						mnuSyncDisplay.Checked = true;
						pnlSyncDisplay.Show();
						splSyncDisplay.Show();
					}
					else
					{
						mnuSyncDisplay.Checked = false;
						pnlSyncDisplay.Hide();
						splSyncDisplay.Hide();
					}
				}
			}
			catch (Exception ex)
			{
				GlobalUtils.Message(WinUIUtils.getResourceString("msg.setting.restoring.error") + ' ' + ex.Message);
				log.Error(ex.Message, ex);
			}
			finally
			{
				if (regHHCUI != null)
					regHHCUI.Close();
				if (regPELTERIACols != null)
					regPELTERIACols.Close();
                
                log.Debug("/RestoreUISettings");
			}
		}

		// *********************************************************************
		private void SaveUISettings()
        {
			log.Info("SaveUISettings");
			try
			{
				// CreateSubKey opens the key or creates it, so the first save works on a machine
				// with no stored settings.
				RegistryKey RegHHCUI = Registry.CurrentUser.CreateSubKey(@"Software\NorreRen\HHCUI");
				RegistryKey RegPELTERIACols = Registry.CurrentUser.CreateSubKey(@"Software\Norreren\HHCUI\Columns");

				RegHHCUI.SetValue("xpContacts", xpContactsInfo.IsExpanded);
				RegHHCUI.SetValue("xpActivities", xpActivitiesInfo.IsExpanded);
				RegHHCUI.SetValue("xpNHistories", xpNHistoriesInfo.IsExpanded);
				RegHHCUI.SetValue("xpOpportunity", xpOpportunityInfo.IsExpanded);
				RegHHCUI.SetValue("xpMappingInfo", xpMappingInfo.IsExpanded);
				RegHHCUI.SetValue("xpOpportunityMappingInfo", xpOpportunityMappingInfo.IsExpanded);

				// Every value written here has a matching reader in RestoreSizeMainForm or
				// RestoreUISettings under the same name.
				RegHHCUI.SetValue("SyncDisplaySplitterY", splSyncDisplay.SplitPosition);
				RegHHCUI.SetValue("SyncDisplay", mnuSyncDisplay.Checked);

				RegHHCUI.SetValue("MainForm_size_X", Size.Width);
				RegHHCUI.SetValue("MainForm_size_Y", Size.Height);
				RegHHCUI.SetValue("MainForm_pos_X", Location.X);
				RegHHCUI.SetValue("MainForm_pos_Y", Location.Y);

				DataGridTableStyle tableStyle = dgUserAccounts.TableStyles["PELTERIAUsers"];
				// Positions are written as 0, 1, 2 and so on in the grid's current display order.
				// RestoreUISettings uses them as indexes to rebuild that order.
				int colPos = 0;
				if (tableStyle != null)
				{
					foreach (DataGridColumnStyle column in tableStyle.GridColumnStyles)
					{
						RegPELTERIACols.SetValue("Col_" + column.MappingName + "_width", column.Width);
						RegPELTERIACols.SetValue("Col_" + column.MappingName + "_Pos", colPos);
						colPos++;
					}
				}

				// A minimized state is never saved, so the previous value stays and the next start
				// is never minimized.
				if (this.WindowState != FormWindowState.Minimized)
				{
					RegHHCUI.SetValue("WindowState", Convert.ToInt32(this.WindowState));
				}

				RegHHCUI.Close();
				RegPELTERIACols.Close();
			}
			catch (Exception ex)
			{
				// On an exception the error is shown to the user and logged. The keys are not
				// closed on this path.
				GlobalUtils.Message(WinUIUtils.getResourceString("msg.setting.saving.error") + ' ' + ex.Message);
				log.Error(ex.Message, ex);
			}
			
			log.Info("/SaveUISettings");
		}

		#endregion

		#region Events

		// *********************************************************************
		private void SendSyncRequest(string tag, ArrayList selectedUserNamesList)
        {
			string commandText = "";

			// Each recognised tag picks the display text used in the "sync in process" warning.
			// "UserSyncNow" matches none of these checks, so its text stays empty.
			if(tag.Equals("SyncNow"))
			{
				commandText = WinUIUtils.getResourceString("mainform.sync.cmd_sync_now");
			}
			if(tag.Equals("SendAll"))
			{
                commandText = WinUIUtils.getResourceString("mainform.sync.cmd_send_all");
			}
			if(tag.Equals("EraseData"))
			{
				commandText = WinUIUtils.getResourceString("mainform.sync.cmd_erase_data");
			}

			// The question repeats for as long as the controller still reports a sync. Yes asks
			// again, No saves and leaves without sending, and Cancel leaves with nothing done.
			while(m_mainController.IsSyncInProcess)
			{
				string warn = string.Format(WinUIUtils.getResourceString("warn.mainform.sync.inprocess"), commandText);
				DialogResult dr1 = GlobalUtils.Dialog(warn, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
				if (dr1 == DialogResult.No)
				{
                    // On No, the controller is notified with the tag as its subject and the data
                    // is saved, but no sync request is sent.
                    m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(tag));
                    OnCommandSave(null);
                    return;
				}
				else if(dr1 == DialogResult.Cancel)
				{
					return;
				}
			}

			// The in-process flag is set before the status display and the dispatch, so the Update
			// handlers disable the syncing commands at once.
			m_mainController.SetSyncInProcess(true);

			DisplaySendSyncRequest(tag);

			// "SyncNow" and "UserSyncNow" both lead to SyncNow. They differ only in which user
			// names the caller passes in.
			if(tag.Equals("SyncNow"))
                SyncNow(selectedUserNamesList);
            
            if (tag.Equals("SendAll"))
            {
                SendAll(selectedUserNamesList);
            }

            if (tag.Equals("EraseData"))
                EraseData(selectedUserNamesList);
            
            if (tag.Equals("UserSyncNow"))
                SyncNow(selectedUserNamesList);
		}

		// *********************************************************************
		private void EraseData(ArrayList pelteriaUserNamesList)
        {
			// Erase saves pending changes first, so the controller works from the saved
			// configuration. SendAll and SyncNow do not save first.
			OnCommandSave(null);
			// The database names are looked up from the user names and passed alongside them to
			// the controller.
			ArrayList dbNamesList = GetDatabaseNamesForUsers(pelteriaUserNamesList);
            m_mainController.EraseData(dbNamesList, pelteriaUserNamesList);
		}

		// *********************************************************************
		private void SendAll(ArrayList pelteriaUserNamesList)
        {
			ArrayList dbNamesList = GetDatabaseNamesForUsers(pelteriaUserNamesList);
			m_mainController.SendAll(dbNamesList, pelteriaUserNamesList);
		}

		// *********************************************************************
		private void SyncNow(ArrayList pelteriaUserNamesList)
        {
			ArrayList dbNamesList = GetDatabaseNamesForUsers(pelteriaUserNamesList);
			m_mainController.SyncNow(dbNamesList, pelteriaUserNamesList);
		}

		// *********************************************************************
		private void DisplaySendSyncRequest(string tag)
        {
			string syncString = WinUIUtils.getResourceString("statusbar.sync.inprogress");
			sbpSyncStatus.Text = syncString;

			// The next-scheduled text is cleared while a request is running. The sync log box is
			// emptied, then gets a line with the tag and the local time.
			sbpNextSyncSchedule.Text = "";

			string syncDisplayString = string.Format("Command {0} sent at {1}", tag, DateTime.Now);
			tbSyncDisplay.Clear();
			UpdateSyncDisplay(syncDisplayString);
		}

		// *********************************************************************
		private bool EnableSyncingCommands()
		{
			// A missing registry value converts to 0, so it counts as no sync running, the same as
			// in UpdateCommandUserSyncNow.
			object obj = GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "SyncInProcess");
			int syncInProcess = Convert.ToInt16(obj);

			// The sync commands need saved data, no sync running by either flag, a loaded user
			// data source and a Connected state.
			return (m_mainController.IsDataDirty == false) && (m_mainController.IsSyncInProcess == false) && (syncInProcess==0)
					&& UserAccountsDataSourceExist() && m_mainController.CurrentState.Equals(ConnectionState.Connected);
		}

		// *********************************************************************
		private string GetDBNameForSelectedUser()
        {
			DataRow dr = GetCurrentRow();

			// Returns null when the grid has no current row. Otherwise it returns the row's DBName
			// column.
			if (dr == null){ return null; }

			return (string) dr["DBName"];
		}

		// *********************************************************************
		private DTOUserWizardData CreateDTOUserWizardData()
		{
            PELTERIAUser user = GetSelectedUser();
			// With no selected user there is nothing to describe, so null is returned and no
			// settings lookup is made.
			if (user == null){ return null; }

			HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
			DTOUserWizardData userWizData = DTOUserWizardDataFactory.GetDTOUserWizardDataForUser(user, dbSettings);

			return userWizData;
		}

		// *********************************************************************
		private void OnConfigurationUpdated(object sender, ControllerDataUpdatedArgs e)
		{
            log.Info("OnConfigurationUpdated");

            // These subjects change which users or databases exist, so the data table is rebuilt
            // before the controls are refreshed.
            if ((e.SubjectName.Equals("ConfigureAutoSync")) || (e.SubjectName.Equals("ManageDatabases")))
            {
                CreateUsersAccountsDataTable();
                InitMainFormControls();
            }

            // These subjects change user content but not the set of users. They only set the
            // reload flag and reinitialise the controls. Subjects in neither list are logged and
            // otherwise ignored.
            if (e.SubjectName.Equals("ContactsChanged") || e.SubjectName.Equals("ActivitiesChanged") || e.SubjectName.Equals("NHChanged") ||
                e.SubjectName.Equals("OpportunityChanged") || e.SubjectName.Equals("PELTERIAUserInfoChanged") ||
                e.SubjectName.Equals("DBUserInfoChanged") || e.SubjectName.Equals("UserSummary") || e.SubjectName.Equals("ChangeProfile") ||
                e.SubjectName.Equals("ManageProfiles") || e.SubjectName.Equals("FieldMapping") || e.SubjectName.Equals("OpportunityFieldMapping") ||
                e.SubjectName.Equals("Load"))
            {
				m_isReloadGrid = true;
                InitMainFormControls();
            }

			log.Info("/OnConfigurationUpdated");
		}

		// *********************************************************************
		private void SetSelectedUser(PELTERIAUser pelteriaUser)
        {
			SetSelectedUser(pelteriaUser, false);
		}

		// *********************************************************************
		private void SetSelectedUser(PELTERIAUser pelteriaUser, bool RefreshGrid)
		{
			// The current row is remembered, so it can be restored if no row matches the given
			// user.
			int CurrentRowBeforeFind = dgUserAccounts.CurrentRowIndex;
			int r = 0;
			// Each row is made current and selected in turn, and the row's user is compared with
			// the target by both DB user name and PELTERIA user name.
			for(; r<m_userAccountsTable.Rows.Count; ++r)
			{
				dgUserAccounts.UnSelect(dgUserAccounts.CurrentRowIndex);

				// Unless RefreshGrid is set, the cell-changed handler is detached while the row
				// moves, so stepping through rows does not run selection logic for every row.
				if(!RefreshGrid)
					dgUserAccounts.CurrentCellChanged -= new EventHandler(OnUserAccounts_CurrentCellChanged);
				dgUserAccounts.CurrentRowIndex = r;
				if(!RefreshGrid)
					dgUserAccounts.CurrentCellChanged += new EventHandler(OnUserAccounts_CurrentCellChanged);

				dgUserAccounts.Select(r);
				// A match sets r to 1000 to end the loop, and the ++r step makes it 1001. Example:
				// three rows with a match on row 1 give r = 1001, and row 1 stays current.
				if((GetSelectedUser().DBUserName == pelteriaUser.DBUserName)&&(GetSelectedUser().PELTERIAUserName == pelteriaUser.PELTERIAUserName))
					r = 1000;
			}
			// Without a match, r ends equal to the row count (3 rows give 3). The previous current
			// row is then restored.
			if(r < 1000)
			{
				if(dgUserAccounts.CurrentRowIndex != CurrentRowBeforeFind)
				{
					dgUserAccounts.UnSelect(dgUserAccounts.CurrentRowIndex);
					dgUserAccounts.CurrentRowIndex = CurrentRowBeforeFind;
				}
			}
			dgUserAccounts.Refresh();
		}

		// *********************************************************************
		private string GetSelectedUserName()
        {
			// Returns the current row's "DBUserName" value. It returns an empty string when no
			// user is selected or there is no current row.
			if (IsUserSelected() == false) { return ""; }

			string dbUserName = "";
			DataRow dr = GetCurrentRow();
            if (dr == null)
            {
                return ""; 
            }

			dbUserName = (string) dr["DBUserName"];
			return dbUserName;
		}

		// *********************************************************************
		private string GetSelectedPELTERIAUserName()
        {
			// Same checks as GetSelectedUserName, but reads the "PELTERIAUserName" column.
			if (IsUserSelected() == false) { return ""; }

			string htcUserName = "";
			DataRow dr = GetCurrentRow();
            if (dr == null)
            {
                return ""; 
            }
			htcUserName = (string) dr["PELTERIAUserName"];
			return htcUserName;
		}

        // *********************************************************************
        private PELTERIAUser GetSelectedUser()
        {
            if (IsUserSelected() == false)
            {
                return null;
            }

            DataRow dr = GetCurrentRow();
            if (dr == null){ return null; }

            // The user object is resolved by its PELTERIA user name through the overload that
            // takes a name.
            string pelteriaUserName = (string)dr["PELTERIAUserName"];
            return GetSelectedUser(pelteriaUserName);
        }
		
		#endregion
	}
}
