/*
 * Backs the main form's user-account screen: it finds the selected user and its database settings,
 * handles the link-label edits that run the user wizard, profile editor or field mapping form, and
 * handles form load and close. Each edit handler rebuilds the controller's DBSettingsList from a
 * fresh ArrayList, then refetches the selected user into m_selectedPELTERIAUser, and then raises
 * OnConfigurationUpdated with its own change tag. The edit handlers read m_selectedPELTERIAUser
 * before they refetch it, so they expect a user to be selected already. Restarting the sync
 * service uses two thread-pool work items that share _resetEvent and the registry flags checked
 * before the restart.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Threading;
using Norreren.ControlLib;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.Logging;
using Norreren.PELTERIA.WinUI.Wizard;

namespace Norreren.PELTERIA.WinUI.Forms
{
    public partial class MainForm : BaseForm
    {
        /// <summary>
        /// Finds the configured user by PELTERIA user name across all databases and fills FullName and
        /// any missing field lists from that database's cache. It returns null when the name is not
        /// configured, when the database has no cache, or when the cache lacks the matching DB
        /// user. Each case returns null even if the configured user exists. The name match is
        /// case-sensitive.
        /// </summary>
        private PELTERIAUser GetSelectedUser(string pelteriaUserName)
        {
            // dbSettings and user are reused across iterations, so after the loops they hold the
            // last entry scanned. They are not a result; only the early return hands back a user.
            HHCDBSettings dbSettings = null;
            PELTERIAUser user = null;

            // This is a linear scan over every database and its users. If a name matches but the
            // cache lookup fails, the scan goes on into later databases instead of stopping.
            for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
            {
                dbSettings = m_mainController.ConfigurationManager.DBSettingsList[i];
                for (int j = 0; j < dbSettings.UserList.Length; j++)
                {
                    user = dbSettings.UserList[j];
                    if (user.PELTERIAUserName.Equals(pelteriaUserName))
                    {
                        // The cache is looked up by the database of the settings the user was
                        // found in, so the same PELTERIA name in two databases returns the first
                        // database that also has a cached match.
                        DTODBCache dbCache = m_mainController.GetDBCache(dbSettings.CurrentDatabase);
                        if (dbCache != null)
                        {
                            // The cache user is matched by the configured user's DB user name, not
                            // by its PELTERIA name.
                            PELTERIAUser pelteriaUser = GetPELTERIAUserFromCache(dbCache.UserList, user.DBUserName);

                            if (pelteriaUser != null)
                            {
                                // FullName is always overwritten from the cache, but the field
                                // lists are only filled when the configured user has none. Lists
                                // the user already holds are kept as they are.
                                user.FullName = pelteriaUser.FullName;
                                if (user.DTOFieldInfoList == null)
                                {
                                    user.DTOFieldInfoList = pelteriaUser.DTOFieldInfoList;
                                }

                                if (user.DTOOpportunityFieldInfoList == null)
                                {
                                    user.DTOOpportunityFieldInfoList = pelteriaUser.DTOOpportunityFieldInfoList;
                                }
                                // The configured user object itself is returned and changed in
                                // place, so callers get the instance that lives in DBSettingsList.
                                return user;
                            }                            
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// DB user names are compared case-insensitively here, unlike the PELTERIA user name match in
        /// GetSelectedUser. The first match wins, and null means no cached user has that name.
        /// </summary>
        private PELTERIAUser GetPELTERIAUserFromCache(PELTERIAUser[] userList, string dbUserName)
        {
            for (int i = 0; i < userList.Length; i++)
            {
                PELTERIAUser user1 = userList[i];
                if (user1.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                {
                    user1.DTOFieldInfoList = userList[i].DTOFieldInfoList;
                    user1.DTOOpportunityFieldInfoList = userList[i].DTOOpportunityFieldInfoList;

                    // This is the cache's own instance; GetSelectedUser only copies fields from it
                    // onto the configured user.
                    return user1;
                }
            }
            return null;
        }
        private HHCDBSettings GetDBSettingsForSelectedUser()
        {
            // This needs a bound, populated grid and a current row; otherwise there is no
            // selection to resolve.
            if (!IsUserSelected()) return null;

            DataRow row = GetCurrentRow();
            if (row == null) return null;

            string pelteriaUserName = (string)row["PELTERIAUserName"];
            // The settings are chosen by the database name of the selected row, not by the user
            // name read above.
            string selectedDBName = GetDBNameForSelectedUser();
            HHCDBSettings dbSettings = null;
            for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
            {
                dbSettings = m_mainController.ConfigurationManager.DBSettingsList[i];
                // The database name match is case-sensitive and the first entry wins, so two
                // settings with the same CurrentDatabase resolve to the earlier one in the list.
                if (dbSettings.CurrentDatabase.Equals(selectedDBName))
                {
                    return dbSettings;
                }
            }
            return null;
        }
        private bool IsUserSelected()
        {
            // A grid without the expected table style or data rows counts as no selection, even if
            // the grid still reports a current row.
            if (!UserAccountsDataSourceExist()) return false;

            if (this.GetCurrentRow() == null) return false;

            return true;
        }
        private void enableSecurityOptions()
        {
            // This sets the export permissions for every configured user. No user is skipped for
            // being unselected.
            HHCDBSettings[] dbSettings = this.m_mainController.ConfigurationManager.DBSettingsList;
            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)this.m_mainController.ConfigurationManager.AppSettings;
            HHCDBSettings dbSetting = null;
            PELTERIAUser pelteriaUser = null;

            for (int i = 0; i < dbSettings.Length; i++)
            {
                dbSetting = dbSettings[i];
                // Null settings entries and empty or null user lists are skipped; a null user
                // inside a non-empty list is not checked.
                if (dbSetting != null
                    && dbSetting.UserList != null
                    && dbSetting.UserList.Length > 0)
                {
                    for (int j = 0; j < dbSetting.UserList.Length; j++)
                    {
                        pelteriaUser = dbSetting.UserList[j];
                        // Only a user with SecurityPurchased set, while password use is on in the
                        // app settings, loses both export permissions. Every other case grants
                        // both. AllowSendAllData ends up true for every user reached.
                        if (pelteriaUser.SecurityPurchased)
                        {
                            if (appSettings.UsePassword)
                            {
                                pelteriaUser.AllowExport = false;
                                pelteriaUser.AllowCalendarExport = false;
                                pelteriaUser.AllowSendAllData = true;
                            }
                            else
                            {
                                pelteriaUser.AllowExport = true;
                                pelteriaUser.AllowCalendarExport = true;
                                pelteriaUser.AllowSendAllData = true;
                            }
                        }
                        else
                        {
                            pelteriaUser.AllowExport = true;
                            pelteriaUser.AllowCalendarExport = true;
                            pelteriaUser.AllowSendAllData = true;
                        }
                    }
                }
            }
        }
        private void setResetUserPasswordVisibility()
        {
            // The reset button is hidden whenever no user is selected, before the app settings are
            // read.
            if (!IsUserSelected())
            {
                this.btnResetUserPassword.Visible = false;
                return;
            }
            else
            {
                // The button is shown only when all of three things hold: password use is on, the
                // selected user resolves, and that user has SecurityPurchased.
                bool isUsePassword = ((PELTERIAAppSettingsMUP)this.m_mainController.ConfigurationManager.AppSettings).UsePassword;

                if (isUsePassword)
                {
                    PELTERIAUser user = GetSelectedUser();
                    // A null result means the selected row's user could not be resolved against a
                    // cache, and the button is then hidden.
                    if (user != null && user.SecurityPurchased)
                    {
                        this.btnResetUserPassword.Visible = true;
                    }
                    else
                    {
                        this.btnResetUserPassword.Visible = false;
                    }
                }
                else
                {
                    this.btnResetUserPassword.Visible = false;
                }
            }
        }
        /// <summary>
        /// A grid counts as populated only when it is bound, has the "PELTERIAUsers" table style and its
        /// underlying table has rows. The data source is assumed to be a DataView.
        /// </summary>
        private bool UserAccountsDataSourceExist()
        {
            if ((dgUserAccounts.DataSource == null)
                || !dgUserAccounts.TableStyles.Contains("PELTERIAUsers"))
            {
                return false;
            }

            // The cast throws if the grid is bound to anything other than a DataView.
            DataView dv = (DataView)dgUserAccounts.DataSource;
            // The count comes from the underlying table, not the view. So a row filter that hides
            // every row still returns true.
            return (dv.Table.Rows.Count > 0);
        }
        private bool HasProfiles()
        {
            // Assigning the controller's manager here means the property getter returns it rather
            // than creating a separate manager.
            this.ProfileConfigurationManager = m_mainController.ConfigurationManager;

            if (this.ProfileConfigurationManager.DBSettingsList != null
                && this.ProfileConfigurationManager.DBSettingsList.Length > 0)
            {
                for (int i = 0; i < this.ProfileConfigurationManager.DBSettingsList.Length; i++)
                {
                    HHCDBSettings dbSettings = this.ProfileConfigurationManager.DBSettingsList[i];
                    // This returns true at the first database with at least one sync profile.
                    // Databases with a null or empty profile list do not count.
                    if (dbSettings.SyncProfilesList != null
                        && dbSettings.SyncProfilesList.Count > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            log.Info("OnForm_Load");
            // The login and first-time setup run only on the first load. Later loads only rebuild
            // the grid, when m_isReloadGrid asks for it.
            if (m_isFirstTimeRun == true)
            {
                this.DisableXPControls();

                // Cancelling the login closes the main form before any configuration is touched.
                if (this.DisplayLoginForm() == DialogResult.Cancel)
                {
                    this.Close();
                    return;
                }
                // With no database configured yet, the user wizard must produce one before the
                // form can go on.
                if(m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
                {
                    log.Info("OnCommandAddUser");
                    DTOUserWizardData dtoUserWizardData = new DTOUserWizardData();
                    ArrayList dbSettings = m_mainController.GetDBSettings();
                    HHCDBSettings dbSetting = WizardHelper.RunUserWizard(dtoUserWizardData, m_mainController);
                    // A cancelled wizard closes the form through BeginInvoke, which queues the
                    // Close to run after this Load handler has returned.
                    if (dbSetting == null)
                    {
                        this.BeginInvoke(new MethodInvoker(this.Close));
                        return;
                    }
                    // The wizard's settings are appended only if the list does not already hold an
                    // equal entry, so the same settings are not added twice.
                    if (!dbSettings.Contains(dbSetting))
                    {
                        dbSettings.Add(dbSetting);
                    }
                    // The table is rebuilt and the controls are initialised only after
                    // DBSettingsList has been replaced, so both see the new database.
                    m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])dbSettings.ToArray(typeof(HHCDBSettings));
                    CreateUsersAccountsDataTable();
                    InitMainFormControls();   
                    m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("adduser"));
                    log.Info("/OnCommandAddUser");
                }
                PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
                string str = ((PELTERIAAppSettings)appSettings).LogFilesLocation;
                // This replaces an older folder-name segment in the log files path and writes the
                // result back into the settings.
                if (str.Contains("IXREFEN Technologies"))
                {
                    str = str.Replace("IXREFEN Technologies", "Norreren");
                    ((PELTERIAAppSettings)appSettings).LogFilesLocation = str;
                }
                // These three updates run against the loaded configuration, and the save after
                // them persists whatever they changed.
                this.UpdateNoteHistoriesWithNHTypeID(m_mainController);
                this.UpdateActivityTypesAndPriorities(m_mainController);
                this.UpdateDBCultureInfo(m_mainController);
                this.OnCommandSave(null);               
                this.InitializeUserAccountsDatagrid();
                // The grid was just initialised here, so the reload flag is cleared to stop the
                // rebuild below from repeating it.
                m_isReloadGrid = false;
            }

            if (m_isReloadGrid == true)
            {
                this.CreateUsersAccountsDataTable();
            }
            m_isFirstTimeRun = false;
            m_isReloadGrid = false;

            // These initialisers run on every load, both on the first run and on later reloads.
            this.InitMainFormControls();
            this.InitializeStatusBar();
            this.InitializeDataGridToolTip();
            Text = "";

            base.OnForm_Load(sender, e);
            // The connection status is read after the base load has run.
            sbpConnectionStatus.Text = m_mainController.GetConnectionStatus();
            sbpConnectionStatus.Icon = m_mainController.GetConnectionIcon();
            log.Info("/OnForm_Load");
        }
        private void OnForm_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing prompts only when the controller reports unsaved changes.
                if (m_mainController.IsDataDirty)
                {
                    DialogResult dialogResult = GlobalUtils.Dialog(WinUIUtils.getResourceString("mainform.save.confirmation"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                    if (dialogResult == DialogResult.Cancel)
                    {
                        // Cancel keeps the form open and also skips SaveUISettings.
                        e.Cancel = true;
                        return;
                    }
                    // No discards the changes but still falls through to SaveUISettings.
                    if (dialogResult == DialogResult.Yes)
                    {
                        OnCommandSave(null);
                    }
                }
                SaveUISettings();
            }
            catch (Exception ex)
            {
                // The exception is reported and logged, but e.Cancel stays unset, so the form
                // still closes.
                GlobalUtils.Message(WinUIUtils.getResourceString("msg.mainform.closing.error") + ex.Message);
                log.Error(ex.Message, ex);
            }
        }

        private void OnPELTERIAUserInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData dtoUserWizardData = CreateDTOUserWizardData();
            // A null wizard data object means there is nothing to edit, so the handler does
            // nothing.
            if (dtoUserWizardData == null) return;

            // This handler passes its own wizard argument; each link handler uses a different
            // value.
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 2, m_mainController);

            if (dbSettings != null)
            {
                ArrayList updatedDBSettings = m_mainController.GetDBSettings();
                // An equal entry is removed before the wizard's settings are appended, so the
                // edited database moves to the end of the list. GetSelectedUser scans in list
                // order, so this changes which database it checks first.
                if (updatedDBSettings.Contains(dbSettings))
                {
                    updatedDBSettings.Remove(dbSettings);
                }
                updatedDBSettings.Add(dbSettings);
                
                m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])updatedDBSettings.ToArray(typeof(HHCDBSettings));

                // The cached selection is refetched because DBSettingsList was just replaced and
                // the old reference may no longer be in it.
                m_selectedPELTERIAUser = GetSelectedUser();

                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("PELTERIAUserInfoChanged"));
            }
        }

        private void OnDBUserInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Apart from its wizard argument and change tag, this follows the same rebuild steps
            // as the PELTERIA user info handler. It also marks the refetched user's syncing scope
            // as changed.
            DTOUserWizardData dtoUserWizardData = CreateDTOUserWizardData();

            if (dtoUserWizardData == null) return;

            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 1, m_mainController);
            if (dbSettings != null)
            {
                ArrayList updatedDBSettings = m_mainController.GetDBSettings();
                if (updatedDBSettings.Contains(dbSettings))
                {
                    updatedDBSettings.Remove(dbSettings);
                }
                updatedDBSettings.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])updatedDBSettings.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                // The user is flagged so that the change to its DB login is treated as a change of
                // syncing scope.
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;

                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("DBUserInfoChanged"));
            }
        }
        private void OnChangeProfile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            PELTERIAUser user = GetSelectedUser();
            HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
            // The profile is looked up by the user's SyncProfileID inside the selected user's own
            // database settings.
            SyncProfile originalSyncProfile = dbSettings.GetSyncProfileByID(user.SyncProfileID); 

            // A profile without its own field list is given the user's list, so the editor opens
            // with fields to show.
            if (originalSyncProfile.DTOFieldInfoList == null)
            {
                originalSyncProfile.DTOFieldInfoList = user.DTOFieldInfoList;
            }

            ProfileEditorForm profileEditorForm = new ProfileEditorForm(m_mainController, dbSettings.CurrentDatabase, originalSyncProfile);
            DialogResult dialogResult = profileEditorForm.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                SyncProfile syncProfile = null;
                // After an OK from the editor, the matching profile and every user in this
                // database that both uses profiles and points at that profile ID are flagged as
                // scope-changed.
                for (int i = 0; i < dbSettings.SyncProfilesList.Count; i++)
                {                    
                    syncProfile = dbSettings.SyncProfilesList[i];
                    if (syncProfile.ID.Equals(originalSyncProfile.ID))
                    {
                        syncProfile.IsSyncingScopeChanged = true;
                        
                        for (int j = 0; j < dbSettings.UserList.Length; j++)
                        {
                            if (dbSettings.UserList[j].UseProfile && dbSettings.UserList[j].SyncProfileID.Equals(syncProfile.ID))
                            {
                                dbSettings.UserList[j].IsSyncingScopeChanged = true;
                            }
                        }
                    }
                }              
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ChangeProfile"));                
            }            
            // The editor is disposed whether it returned OK or not.
            profileEditorForm.Dispose();
        }
        private void OnContactsChange_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Info("OnContactsChange_LinkClicked");
            DTOUserWizardData dtoUserWizardData = CreateDTOUserWizardData();
            // UseProfile is read before the wizard runs, because the user is refetched afterwards
            // and the flag must come from the state before the edit.
            bool isuseProfile = m_selectedPELTERIAUser.UseProfile;
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 3, m_mainController);
            if (dbSettings != null)
            {
                ArrayList updatedDBSettings = m_mainController.GetDBSettings();
                // The wizard may return an object that is not equal to any listed entry. In that
                // case the first entry with the same DatabaseFileName is removed instead, so each
                // database file still appears once. For example, with entries for files A and B
                // and new settings for B, the old B entry is removed and the new one appended.
                if (updatedDBSettings.Contains(dbSettings))
                {
                    updatedDBSettings.Remove(dbSettings);
                }
                else
                {
                    //Update Accounts Datagrid from other database
                    for (int i = 0; i < updatedDBSettings.Count; i++)
                    {
                        if (((HHCDBSettings)updatedDBSettings[i]).DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                        {
                            // The loop breaks right after removing, so it never goes on indexing
                            // the list it has just shrunk.
                            updatedDBSettings.Remove((HHCDBSettings)updatedDBSettings[i]);
                            break;
                        }
                    }
                }
                updatedDBSettings.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])updatedDBSettings.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                // A user who followed a profile is detached from it, because this section now
                // holds the user's own settings.
                if (isuseProfile)
                {
                    m_selectedPELTERIAUser.UseProfile = false;
                }
                // This is set on the refetched user, so the flag lands on the instance that is now
                // in DBSettingsList.
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ContactsChanged"));
            }
            log.Info("/OnContactsChange_LinkClicked");
        }
        private void OnActivitiesChange_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData dtoUserWizardData = CreateDTOUserWizardData();
            // This handler follows the same replace, refetch and detach steps as the contacts
            // handler, with its own wizard argument and change tag.
            bool isuseProfile = m_selectedPELTERIAUser.UseProfile;
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 4, m_mainController);
            if (dbSettings != null)
            {
                ArrayList updatedDBSettings = m_mainController.GetDBSettings();
                if (updatedDBSettings.Contains(dbSettings))
                {
                    updatedDBSettings.Remove(dbSettings);
                }
                else
                {
                    //Update Accounts Datagrid from other database
                    for (int i = 0; i < updatedDBSettings.Count; i++)
                    {
                        if (((HHCDBSettings)updatedDBSettings[i]).DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                        {
                            updatedDBSettings.Remove((HHCDBSettings)updatedDBSettings[i]);
                            break;
                        }
                    }
                }
                updatedDBSettings.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])updatedDBSettings.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                if (isuseProfile)
                {
                    m_selectedPELTERIAUser.UseProfile = false;
                }
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("ActivitiesChanged"));
            }
        }
        private void OnNHChange_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData dtoUserWizardData = CreateDTOUserWizardData();
            // This is the same replace, refetch and detach flow as the contacts handler, with its
            // own wizard argument and change tag.
            bool isuseProfile = m_selectedPELTERIAUser.UseProfile;
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 5, m_mainController);
            if (dbSettings != null)
            {
                ArrayList updatedDBSettings = m_mainController.GetDBSettings();
                if (updatedDBSettings.Contains(dbSettings))
                {
                    updatedDBSettings.Remove(dbSettings);
                }
                else
                {
                    //Update Accounts Datagrid from other database
                    for (int i = 0; i < updatedDBSettings.Count; i++)
                    {
                        if (((HHCDBSettings)updatedDBSettings[i]).DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                        {
                            updatedDBSettings.Remove((HHCDBSettings)updatedDBSettings[i]);
                            break;
                        }
                    }
                }
                updatedDBSettings.Add(dbSettings);
                m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])updatedDBSettings.ToArray(typeof(HHCDBSettings));

                m_selectedPELTERIAUser = GetSelectedUser();
                if (isuseProfile)
                {
                    m_selectedPELTERIAUser.UseProfile = false;
                }
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("NHChanged"));

                // The types controls are enabled from tbMostRecent's text as it reads after the
                // configuration update has been raised. The literal "None" disables them; any
                // other text enables them.
                if (tbMostRecent.Text.Equals("None"))
                {
                    lblNHTypes.Enabled = false;
                    tbNHTypes.Enabled = false;
                }
                else
                {
                    lblNHTypes.Enabled = true;
                    tbNHTypes.Enabled = true;
                }
            }
        }
        private void OnOpportunityChanged_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData dtoUserWizardData = CreateDTOUserWizardData();
            // This is the same replace, refetch and detach flow as the contacts handler, with its
            // own wizard argument and change tag.
            bool isUseProfile = m_selectedPELTERIAUser.UseProfile;
            HHCDBSettings dbSettings = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 7, m_mainController);
            if (dbSettings != null)
            {
                ArrayList updatedDBSettings = m_mainController.GetDBSettings();
                if (updatedDBSettings.Contains(dbSettings))
                {
                    updatedDBSettings.Remove(dbSettings);
                }
                else
                {
                    //Update Accounts Datagrid from other database
                    for (int i = 0; i < updatedDBSettings.Count; i++)
                    {
                        if (((HHCDBSettings)updatedDBSettings[i]).DatabaseFileName.Equals(dbSettings.DatabaseFileName))
                        {
                            updatedDBSettings.Remove((HHCDBSettings)updatedDBSettings[i]);
                            break;
                        }
                    }
                }
                updatedDBSettings.Add(dbSettings);

                m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])updatedDBSettings.ToArray(typeof(HHCDBSettings));
                
                m_selectedPELTERIAUser = GetSelectedUser();
                if (isUseProfile)
                {
                    m_selectedPELTERIAUser.UseProfile = false;
                }
                m_selectedPELTERIAUser.IsSyncingScopeChanged = true;
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("OpportunityChanged"));
            }
        }
        private void OnChangeFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The database name, settings and cache all come from the selected grid row, while the
            // user data comes from m_selectedPELTERIAUser.
            string selectedDBName = GetDBNameForSelectedUser();
            HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
            // UseProfile is captured before the field info is rebuilt and the user is refetched
            // below.
            bool isUseProfile = m_selectedPELTERIAUser.UseProfile;

            DTODBCache dbCache = m_mainController.GetDBCache(selectedDBName);
            
            // The progress form covers the field info load and is closed straight after it.
            ProgressForm.DisplayProgressForm("Loading field information. Please wait...", LayoutType.OneLabel, WinUIUtils.getResourceString("msg.fields.loading"), false, "");
            // The field info is rebuilt against the selected database, using the user's DB login
            // with its password decrypted, and the cache fetched above.
            m_mainController.CreateFieldInfoListDataForUser(dbSettings, m_selectedPELTERIAUser.DBUserName, m_selectedPELTERIAUser.DBPassword.getDecryptedText(), dbCache, false, m_selectedPELTERIAUser.AccountTypeName);
            ProgressForm.CloseForm();
            
            // The user is refetched after the field info is built, so the mapping form gets the
            // instance currently held in the settings.
            m_selectedPELTERIAUser = GetSelectedUser();

            FieldMappingForm fieldMappingForm = new FieldMappingForm(dbCache, m_selectedPELTERIAUser);

            DialogResult dlrResult = fieldMappingForm.ShowDialog();
            if (dlrResult == DialogResult.OK)
            {      
                // For a user on a profile, applying the new mapping needs a second confirmation.
                // Cancelling it leaves the mapping and the profile link unchanged.
                if (isUseProfile)
                {
                    if (GlobalUtils.Dialog(Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("warn.profile.detached"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                    {
                        return;
                    }

                }

                DTOFieldInfo[] fieldMappings = fieldMappingForm.GetDTOFieldInfoList();        
                m_selectedPELTERIAUser.DTOFieldInfoList = fieldMappings;
                // The new mapping is stored both on the user and in the database's sync config for
                // that user.
                dbSettings.SyncConfig.setFieldInfoList(m_selectedPELTERIAUser.DTOFieldInfoList, m_selectedPELTERIAUser);
                
                if (isUseProfile)
                {
                    m_selectedPELTERIAUser.UseProfile = false;
                }
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("FieldMapping"));
            }

            fieldMappingForm.Dispose();
        }

        #region supporting functions
        private ConfigurationMgr ProfileConfigurationManager
        {
            get
            {
                // The registry version is read on every get, but it is only used when no manager
                // exists yet.
                string sMajorVersion = (string)GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "Version");
                // The manager is created lazily for the MUP plugin mode on first access. After
                // that it is reused until the setter replaces it.
                if (m_profileConfigMgr == null) m_profileConfigMgr = ConfigurationMgr.Create(PELTERIAPluginMode.MUP, sMajorVersion);
                return m_profileConfigMgr;
            }
            set
            {
                m_profileConfigMgr = value;
            }
        }
        private void RestartSyncService()
        {
            ServiceController sc = null;
            try
            {
                // The stop and restart happen only if the registry shows no sync or review
                // running, or if the user chooses to go ahead anyway.
                if (IsSyncEngineServiceStoppable())
                {
                    sc = new ServiceController("PELTERIA7Service");
                    // Stop is requested only for a service that is running; the wait below polls
                    // until the status is Stopped.
                    if (sc != null && sc.Status.Equals(ServiceControllerStatus.Running))
                    {
                        sc.Stop();
                    }

                    // The first work item polls until the service stops, then starts it again and
                    // signals _resetEvent. If it fails, it still sets the event, so the waiting
                    // item is released.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            StopServiceAndWait(sc);
                        }
                        catch (System.Exception ex)
                        {
                            log.Warn("RestartSyncService: " + ex.Message);
                            _resetEvent.Set();
                        }
                    }
                    );
                    // This work item only blocks on _resetEvent until StopServiceAndWait sets it
                    // after restarting the service, or until the restart fails. Nothing else waits
                    // on this item's completion.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        ResetEvent();
                    }
                    );                    
                }
            }
            catch (System.Exception ex)
            {
                log.Warn("RestartSyncService: " + ex.Message);
                GlobalUtils.Message(WinUIUtils.getResourceString("warn.restart.service.error") + ex.Message, MessageBoxIcon.Exclamation);
            }           
        }
        private void StopServiceAndWait(ServiceController sc)
        {
            // Once Stopped is seen, the service is started again in the same call; a service that
            // never reports Stopped keeps this loop running.
            Console.WriteLine("Doing somthing.");

            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
            
            while(true)
            {
                // Status is checked before Refresh, so the first pass sees the status cached when
                // Stop was issued.
                if (sc.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    break;
                }
                else
                {
                    sc.Refresh();
                    // While the service is not yet stopped, each pass clears the in-process state
                    // in the controller and resets both registry flags to 0.
                    m_mainController.SetSyncInProcess(false);
                    GlobalUtils.setRegistryValue("Software\\Norreren\\PELTERIA", "SyncInProcess", 0);
                    GlobalUtils.setRegistryValue("Software\\Norreren\\PELTERIA", "ReviewInProcess", 0);
                    // RestartServiceAfter is in seconds, so a value of 5 sleeps 5000 ms between
                    // polls and a value of 0 polls with no pause.
                    Thread.Sleep(appSettings.RestartServiceAfter * 1000);
                }
            }

            sc.Start();
            sc.Dispose();
            sc = null;

            // Setting the event releases the second work item, which waits in ResetEvent.
            _resetEvent.Set();

        }
        private void ResetEvent()
        {
            // This blocks its thread-pool thread until StopServiceAndWait or the failure handler
            // sets _resetEvent.
            _resetEvent.WaitOne();
        }
        private bool IsSyncEngineServiceStoppable()
        {
            object objRestarting = null;
            object objReviewing = null;

            objRestarting = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "SyncInProcess");
            objReviewing = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "ReviewInProcess");

            // A missing registry value is null, and Convert turns null into 0. Text that does not
            // parse as a number throws, and RestartSyncService's catch reports it.
            int restarting = Convert.ToInt16(objRestarting);
            int reviewing = Convert.ToInt16(objReviewing);

            // The service counts as stoppable only when both flags are 0. With any non-zero flag,
            // the Yes/No dialog decides.
            if (restarting == 0 && reviewing == 0)
            {
                return true;
            }
            else
            {
                String strMsg = WinUIUtils.getResourceString("msg.syncinprocess");
                DialogResult result = GlobalUtils.Dialog(strMsg, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (result == DialogResult.Yes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        private DialogResult DisplayLoginForm()
        {
            MUPLoginForm loginForm = new MUPLoginForm(m_mainController);
            // The login form is subscribed to the controller only while it is shown modally, and
            // it is detached once the dialog returns.
            m_mainController.AttachSubscriber(loginForm);
            DialogResult dlrResult = loginForm.ShowDialog();
            // The main form is repainted once the modal login dialog has closed, before the
            // subscriber is detached.
            this.Refresh();
            m_mainController.DetachSubscriber(loginForm);

            return dlrResult;
        }
        /// <summary>
        /// Returns each database that holds any listed PELTERIA user once, in settings order.
        /// </summary>
        private ArrayList GetDatabaseNamesForUsers(ArrayList pelteriaUserNamesList)
        {
            ArrayList databaseNamesList = new ArrayList();
            HHCDBSettings[] dbSettingsList = m_mainController.ConfigurationManager.DBSettingsList;
            foreach (HHCDBSettings dbsetting in dbSettingsList)
            {
                foreach (PELTERIAUser user in dbsetting.UserList)
                {
                    // ArrayList.Contains compares the names with string equality, so the match is
                    // case-sensitive. For example, listed names {a} with databases X and Y that
                    // both hold user a give [X, Y]; X holding two listed users still gives X once.
                    if (pelteriaUserNamesList.Contains(user.PELTERIAUserName) && (!databaseNamesList.Contains(dbsetting.CurrentDatabase)))
                    {
                        databaseNamesList.Add(dbsetting.CurrentDatabase);
                    }
                }
            }

            return databaseNamesList;
        }
        private void DisplayDataGridToolTip(System.Windows.Forms.DataGrid dataGrid, Point hitPoint)
        {
            // An unbound grid has no rows or columns to hit-test, so no tip is shown.
            if (dataGrid.DataSource == null) return;

            DataGrid.HitTestInfo hitInfo;
            BindingManagerBase bindingManager;
            Graphics gfx;
            DataGridTableStyle dgTableStyle;
            DataGridColumnStyle dgColumnStyle;
            string tiptext = "";
            string dataItemText = "";

            hitInfo = dataGrid.HitTest(hitPoint);
            // The binding manager gives the row count of the grid's current data source and
            // member, which is used to reject hits past the last data row.
            bindingManager = this.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
            gfx = dataGrid.CreateGraphics();

            // A hit at or past the row count is ignored, and the graphics object is released
            // before returning.
            if (hitInfo.Row >= bindingManager.Count) { gfx.Dispose(); return; }

            if (hitInfo.Type == DataGrid.HitTestType.Cell || hitInfo.Type == DataGrid.HitTestType.ColumnHeader)
            {
                // Moving within the cell whose tip is already showing changes nothing; only a
                // different cell or header recomputes the tip.
                if (!(hitInfo.Row == hitRow && hitInfo.Column == hitColumn))
                {
                    //Turn off tooltip
                    if (dataGridToolTip != null && dataGridToolTip.Active)
                    {
                        dataGridToolTip.Active = false;
                    }

                    //Get Column Style and calculate display string length
                    dgTableStyle = dataGrid.TableStyles[0];
                    dgColumnStyle = dgTableStyle.GridColumnStyles[hitInfo.Column];
                    int nTextItemWidth;
                    if (hitInfo.Type == DataGrid.HitTestType.Cell)
                    {
                        dataItemText = dataGrid[hitInfo.Row, hitInfo.Column].ToString();
                        SizeF measuredStringSize = gfx.MeasureString(dataItemText, dataGrid.Font);
                        nTextItemWidth = (int)measuredStringSize.Width;
                        // A truncated cell shows its full text as the tip. For example, text
                        // measuring 120 pixels in an 80-pixel column becomes the tip.
                        if (nTextItemWidth > dgColumnStyle.Width)
                        {
                            tiptext = dataItemText;
                        }
                        else
                        {
                            // Text that fits is checked against fixed codes, each of which picks a
                            // resource string. Any other value that fits leaves the tip empty.
                            if (dataItemText.Equals("0"))
                            {
                                tiptext = WinUIUtils.getResourceString("tooltip.autosync.off");
                            }

                            if (dataItemText.Equals("1"))
                            {
                                tiptext = WinUIUtils.getResourceString("tooltip.autosync.on");
                            }

                            if (dataItemText.Equals("2")
                                || dataItemText.Equals("3")
                                || dataItemText.Equals("4")
                                || dataItemText.Equals("5")
                                || dataItemText.Equals("6"))
                            {
                                tiptext = WinUIUtils.getResourceString("tooltip.sync.inprocess");
                            }

                            if (dataItemText.Equals("15"))
                            {
                                tiptext = WinUIUtils.getResourceString("tooltip.user.doesnot.exist");
                            }

                            if (dataItemText.Equals("16"))
                            {
                                tiptext = WinUIUtils.getResourceString("tooltip.invalid.logon");
                            }

                            if (dataItemText.Equals("17"))
                            {
                                tiptext = WinUIUtils.getResourceString("tooltip.autosync.off.secure");
                            }

                            if (dataItemText.Equals("18"))
                            {
                                tiptext = WinUIUtils.getResourceString("tooltip.autosync.on.secure");
                            }

                        }
                    }

                    if (hitInfo.Type == DataGrid.HitTestType.ColumnHeader)
                    {
                        // A header gets a tip only when its text is wider than the column; headers
                        // that fit get none.
                        nTextItemWidth = (int)gfx.MeasureString(dgColumnStyle.HeaderText, dataGrid.Font).Width;
                        if (nTextItemWidth > dgColumnStyle.Width)
                        {
                            tiptext = dgColumnStyle.HeaderText;
                        }
                    }

                    // Remembering the cell stops the tip from being rebuilt while the pointer
                    // stays there.
                    if (tiptext != "")
                    {
                        //Activate tooltip
                        hitRow = hitInfo.Row;
                        hitColumn = hitInfo.Column;
                        if (dataGridToolTip != null)
                        {
                            dataGridToolTip.SetToolTip(dataGrid, tiptext);
                            dataGridToolTip.Active = true;
                        }
                    }
                    else
                    {
                        // With no tip, the remembered cell is reset to -1, so the next hit
                        // anywhere is treated as new.
                        hitRow = -1;
                        hitColumn = -1;
                    }
                }
            }
            // The graphics object from CreateGraphics is released on every path that reaches the
            // end of the method.
            gfx.Dispose();
        }
        #endregion supporting functions
    }
}
