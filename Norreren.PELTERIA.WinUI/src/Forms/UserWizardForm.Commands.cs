/*
 * Connects the user wizard form's controls to named commands and supplies the handlers those
 * commands run. InitializeCommandManager first creates each command with an optional execute
 * handler and an optional update handler, then binds controls to commands by looking them up by
 * name, so creation has to come first. Execute handlers mostly open modal dialogs and copy their
 * results into text boxes, shared app settings or the mobile-permission fields. Handlers that
 * accept a change set IsFormDirty, which UpdateCommandOK reads outside wizard mode to enable the
 * OK/Next button. Update handlers recompute which dependent controls are enabled or visible from
 * checkbox state, account type and contact counts.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Norreren.CommandManagement;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms{
    public partial class UserWizardForm : BaseWizardForm {
        #region Command management

        ///
        /// Initializes the command manager.
        ///
        protected override void InitializeCommandManager() {
            #region Commands creation

                // OK has no execute handler; its update handler only decides whether btnOKNext is
                // enabled.
                CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(UpdateCommandOK)));

                // These three sync checkboxes have only update handlers, which enable or disable
                // the controls that depend on each checkbox.
                CommandManager.Commands.Add(new Command("SyncActivities", null, new Command.UpdateHandler(UpdateCommandSyncActivities)));
                CommandManager.Commands.Add(new Command("SyncNHistories", null, new Command.UpdateHandler(UpdateCommandNHistories)));
                CommandManager.Commands.Add(new Command("SyncOpportunities", null, new Command.UpdateHandler(UpdateCommandSyncOpportunities)));

                // The two contact radio buttons also have only update handlers; between them they
                // switch the group-based contact controls through EnableContactsControls.
                CommandManager.Commands.Add(new Command("SyncAllContacts", null, new Command.UpdateHandler(UpdateCommandSyncAllContacts)));
                CommandManager.Commands.Add(new Command("SyncGroups", null, new Command.UpdateHandler(UpdateCommandSyncGroups)));

                // "AddDB" browses for a database file on disk, while "AddDatabase" further down
                // copies the file name of the item selected in lbActDatabases; the two names must
                // not be confused when binding.
                CommandManager.Commands.Add(new Command("AddDB", new Command.ExecuteHandler(OnCommandAddDatabase), new Command.UpdateHandler(UpdateCommandAddDatabase)));
                CommandManager.Commands.Add(new Command("ChangeUser", new Command.ExecuteHandler(OnCommandChangeUser), new Command.UpdateHandler(UpdateCommandChangeUser)));
                CommandManager.Commands.Add(new Command("Profile", new Command.ExecuteHandler(OnCommandCreateProfile), new Command.UpdateHandler(UpdateCommandCreateProfile)));
                // Commands registered with a null update handler get no enablement logic from this
                // file.
                CommandManager.Commands.Add(new Command("Advanced", new Command.ExecuteHandler(OnCommandAdvanced), null));
                CommandManager.Commands.Add(new Command("AdvancedMobile", new Command.ExecuteHandler(OnCommandAdvancedMobileSettings), null));
                CommandManager.Commands.Add(new Command("UseEncryption", new Command.ExecuteHandler(OnCommandUseEncryption), null));
                CommandManager.Commands.Add(new Command("AdvancedCalendar", new Command.ExecuteHandler(OnCommandAdvancedCalendar), new Command.UpdateHandler(UpdateCommandAdvancedCalendar)));
                CommandManager.Commands.Add(new Command("AdvancedOpportunity", new Command.ExecuteHandler(OnCommandAdvancedOpportunity), new Command.UpdateHandler(UpdateCommandAdvancedOpportunity)));
                CommandManager.Commands.Add(new Command("TestPelteriaAccount", new Command.ExecuteHandler(OnCommandTestPelteriaAccount), null));
                CommandManager.Commands.Add(new Command("TestActAccount", new Command.ExecuteHandler(OnCommandTestActAccount), null));
                CommandManager.Commands.Add(new Command("AddDatabase", new Command.ExecuteHandler(OnCommandAdd), null));
                CommandManager.Commands.Add(new Command("AddUser", new Command.ExecuteHandler(OnCommandAddUser), null));
                // The UseProfile execute handler does nothing; the profile controls are driven
                // entirely by UpdateCommandUseProfile.
                CommandManager.Commands.Add(new Command("UseProfile", new Command.ExecuteHandler(OnCommandUseProfile), new Command.UpdateHandler(UpdateCommandUseProfile)));
                CommandManager.Commands.Add(new Command("Proxy", new Command.ExecuteHandler(OnCommandProxy), null));

                // Default and Custom have empty execute handlers, so selecting either radio button
                // changes no state here.
                CommandManager.Commands.Add(new Command("Default", new Command.ExecuteHandler(OnCommandDefault), null));
                CommandManager.Commands.Add(new Command("Custom", new Command.ExecuteHandler(OnCommandCustom), null));
            #endregion


            #region Controls binding

                // Commands are fetched by the names used when they were created above, so each
                // name here must match its creation string exactly.
                CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });

                //sync database info
                CommandManager.Commands["SyncActivities"].CommandInstances.Add(new object[] { cbSyncActivities });
                CommandManager.Commands["SyncNHistories"].CommandInstances.Add(new object[] { cbSyncNH });
                CommandManager.Commands["SyncOpportunities"].CommandInstances.Add(new object[] { cbSyncOpportunities });
                
                CommandManager.Commands["SyncAllContacts"].CommandInstances.Add(new object[] { rbSyncAllContacts });
                CommandManager.Commands["SyncGroups"].CommandInstances.Add(new object[] { rbSyncContactsInGroups });

                // Both controls bound here belong to commands whose update handlers set their own
                // Enabled or Visible state directly.
                CommandManager.Commands["AddDB"].CommandInstances.Add(new object[] { btnAddDatabase });
                CommandManager.Commands["Profile"].CommandInstances.Add(new object[] { btnCreateProfile });

                CommandManager.Commands["Advanced"].CommandInstances.Add(new object[] { btnAdvanced });
                CommandManager.Commands["AdvancedCalendar"].CommandInstances.Add(new object[] { btnAdvancedCalendar });
                CommandManager.Commands["AdvancedOpportunity"].CommandInstances.Add(new object[] { btnAdvancedOpportunity });
                CommandManager.Commands["AdvancedMobile"].CommandInstances.Add(new object[] { btnAdvancedMobile });
                CommandManager.Commands["UseEncryption"].CommandInstances.Add(new object[] { cbUseEncryption });
                CommandManager.Commands["UseProfile"].CommandInstances.Add(new object[] { cbUseProfile });
                
                // The two test buttons each have their own command, so PELTERIA and Act! logins
                // are checked separately.
                CommandManager.Commands["TestPelteriaAccount"].CommandInstances.Add(new object[] { btnTestPelteriaLogin });
                CommandManager.Commands["TestActAccount"].CommandInstances.Add(new object[] { btnTestActLogin });

                CommandManager.Commands["Proxy"].CommandInstances.Add(new object[] { btnProxy });

                // The Default and Custom radio buttons are bound last, after every other command
                // already exists.
                CommandManager.Commands["Default"].CommandInstances.Add(new object[] { rbDefault });
                CommandManager.Commands["Custom"].CommandInstances.Add(new object[] { rbCustom });
            #endregion
        }

        #region Command handlers


        ///
        /// Event handler for the "AddDB" command
        ///
        private void OnCommandAddDatabase(Command cmd) {
            // Entry and exit are logged as a pair, with the exit line prefixed by "/", as in the
            // other handlers in this file.
            log.Info("OnCommandAddDatabase");
            OpenFileDialog d = new OpenFileDialog();

			d.Title = "Act! Databases";
			// Only files with the .pad extension are offered in the dialog.
			d.Filter = "Act! Database files(*.pad)|*.pad";

            // The dialog starts in the folder of the last database used, when there is one.
            MainController m = ((UserWizardController)Controller).GetMainController();
			DBLoginInfo lastLogin = m.GetLastLoginInfo();

			// Skipped when there is no previous login or its file name is empty, because
			// Path.GetDirectoryName needs a real path; the dialog then opens in its default
			// folder.
			if (lastLogin != null && lastLogin.CurrentDBFileName != "") {
				string curDir = Path.GetDirectoryName(lastLogin.CurrentDBFileName);
				d.InitialDirectory = curDir;
			}

			// Cancelling the dialog leaves every field and the dirty flag unchanged.
			if (d.ShowDialog() == DialogResult.OK) {
                tbDatabase.Text = d.FileName;

                // The admin name and password belong to the previously chosen database, so they
                // are cleared when a new file is picked.
                tbDBAdmin.Text = "";
                tbAdminPassword.Text = "";

				tbDBUserName.Focus();
				// Marking the form dirty lets UpdateCommandOK enable OK when the form is not in
				// wizard mode.
				IsFormDirty = true;
			}
            log.Info("/OnCommandAddDatabase");
        }

        ///
        /// Event handler for the "AddDatabase" command
        ///
        private void OnCommandAdd(Command cmd) {
            // Reads the first selected item, so at least one item must be selected and it must be
            // an HHCDBSettings.
            tbDatabase.Text = ((HHCDBSettings)lbActDatabases.SelectedItems[0]).DatabaseFileName;
        }

        ///
        /// Event handler for the "AddUser" command
        ///
        private void OnCommandAddUser(Command cmd) {
            // Needs at least one selected user in lbUsers, and the item must be a PELTERIAUser.
            tbDBUserName.Text =  ((PELTERIAUser)lbUsers.SelectedItems[0]).DBUserName; 	
        }

        ///
        /// Event handler for the "UseProfile" command
        ///
        private void OnCommandUseProfile(Command cmd) {
        }

        ///
        /// Event handler for the "UseEncryption" command
        ///
        private void OnCommandUseEncryption(Command cmd) {
            // Any exception raised while reading or writing settings is shown as a warning instead
            // of propagating.
            try {
                MainController mc = ((UserWizardController)Controller).GetMainController();
                PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)mc.ConfigurationManager.AppSettings;
                // Writes the server chosen by index in cmbSelectServer into the shared application
                // settings that the main controller holds.
                appSettings.PELTERIAServer = getSyncServer(cmbSelectServer.SelectedIndex);
            }
            catch (Exception e) {
                GlobalUtils.Message(e.Message, MessageBoxIcon.Warning);
            }
        }


        ///
        /// Event handler for the "Proxy" command
        ///
        private void OnCommandProxy(Command cmd) {
            try {
                MainController mc = ((UserWizardController)Controller).GetMainController();
                PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)mc.ConfigurationManager.AppSettings;
                // The proxy dialog starts from the current proxy settings.
                MUPSyncProxySettinsForm proxyForm = new MUPSyncProxySettinsForm(appSettings.Proxy);

                // The settings are replaced only when the dialog is confirmed; on cancel the
                // existing proxy is kept.
                if (proxyForm.ShowDialog() == DialogResult.OK) {
                    appSettings.Proxy = proxyForm.ProxySettings;
                }

                // Forms shown with ShowDialog are not disposed when they close, so they are
                // disposed here.
                proxyForm.Dispose();
            }
            catch (Exception e) {
                GlobalUtils.Message(e.Message, MessageBoxIcon.Warning);
            }
        }


        ///
        /// Event handler for the "Default" command
        ///
        private void OnCommandDefault(Command cmd) {
        }
        ///
        /// Event handler for the "Custom" command
        ///
        private void OnCommandCustom(Command cmd) {
        }

        ///
        /// Event handler for the "ChangeUser" command
        ///
        private void OnCommandChangeUser(Command cmd) {
            log.Info("OnCommandChangeUser");
            MainController mc = ((UserWizardController)Controller).GetMainController();
            // The cache is looked up by the text of the database list; with no cache the user gets
            // a warning and no dialog opens.
            DTODBCache dbCache = mc.GetDBCache(this.lbActDatabases.Text);
            PELTERIAUser[] userList = null;

            if (dbCache == null) {
                GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.doesnot.exist"));
                return;
            }

            userList = dbCache.UserList;

            // The user selection dialog lists the users held in the database cache.
            SelectUserForm sf = new SelectUserForm(userList);

            if (sf.ShowDialog() == DialogResult.OK) {
                // A confirmed dialog can still return no user; the dirty flag below is set in that
                // case too.
                if (sf.SelectedUser != null) {
                    PELTERIAUser hu = ((UserWizardController)Controller).GetNewUser();
                    // When a different database user is chosen, both field info lists on the
                    // wizard's new user are cleared so field data from the previous user is not
                    // carried over.
                    if (hu.DBUserName != sf.SelectedUser.DBUserName) {
                        hu.DTOFieldInfoList = null;
                        hu.FieldInfoList = null;
                    }

                    this.tbDBUserName.Text = sf.SelectedUser.DBUserName;
                    // Both the user ID and full name of the chosen user are passed on to
                    // SetCurrentPELTERIAUserID.
                    this.SetCurrentPELTERIAUserID( sf.SelectedUser.ID, sf.SelectedUser.FullName );
                }
                
                IsFormDirty = true;
            }
            // Disposed after both confirm and cancel.
            sf.Dispose();
            log.Info("/OnCommandChangeUser");
        }

        ///
        /// Event handler for the "Profile" command
        ///
        private void OnCommandCreateProfile(Command cmd) {
            log.Info("OnCommandCreateProfile");
            MainController m = ((UserWizardController)Controller).GetMainController();
            // The profile editor receives the selected database settings, that database's cache
            // and the main controller.
            ProfileEditorForm pef = new ProfileEditorForm( (HHCDBSettings)this.lbActDatabases.SelectedItem, m.GetDBCache(this.lbActDatabases.Text), m);

            DialogResult dr = pef.ShowDialog();
            if (dr == DialogResult.OK) {
                
				// DataSource is reassigned from the settings' profile list so that a profile added
				// in the editor appears, and DisplayMember must be set before SelectedItem so the
				// combo shows names and can locate the newly created profile.
				cmbProfile.DataSource = ((HHCDBSettings)this.lbActDatabases.SelectedItem).SyncProfilesList;
				cmbProfile.DisplayMember = "Name";
				cmbProfile.SelectedItem = pef.CreatedProfile;
                
                IsFormDirty = true;
            }
            pef.Dispose();
            log.Info("/OnCommandCreateProfile");
        }

        ///
        /// Event handler to the testing PELTERIA PLus account
        ///
        private void OnCommandTestPelteriaAccount( Command cmd ) {
            // On success the confirm icon is shown and any error on the password box is cleared;
            // on failure the cancel icon is shown along with the text held in
            // m_pelteriaConnectionErrorMessage.
            if ( this.TestInternetConnection( this.tbPELTERIAUserName.Text, tbPELTERIAPassword.Text, false ) ) {
                this.pbTestPelteriaLogin.Image = WinUIUtils.getResourceImage( "icon.general.confirm" );
                this.epDialogErrorProvider.SetError( this.tbPELTERIAPassword, "" );
            }
            else {
                this.pbTestPelteriaLogin.Image = WinUIUtils.getResourceImage( "icon.general.cancel" );
                GlobalUtils.Message( m_pelteriaConnectionErrorMessage, MessageBoxIcon.Error );
            }
        }

        ///
        /// Event handler to the testing act account
        ///
        private void OnCommandTestActAccount( Command cmd ) {
            // With no database selected the test still runs, with an empty file name.
            string databaseFileName = "";

            if (this.lbActDatabases.SelectedItem != null)
                databaseFileName = ( (HHCDBSettings)this.lbActDatabases.SelectedItem ).DatabaseFileName;

            // Mirrors the PELTERIA test above, using the Act! user name, password and database
            // file.
            if ( this.TestDatabaseConnection( this.tbDBUserName.Text, tbDBPassword.Text, databaseFileName, false) ) {
                this.pbTestActLogin.Image = WinUIUtils.getResourceImage( "icon.general.confirm" );
                this.epDialogErrorProvider.SetError( this.tbDBPassword, "" );
            }
            else {
                this.pbTestActLogin.Image = WinUIUtils.getResourceImage( "icon.general.cancel" );
                // The shown text is whatever m_dbConnectionErrorMessage holds when the test fails.
                GlobalUtils.Message( m_dbConnectionErrorMessage, MessageBoxIcon.Error );
            }
        }

        ///
        /// Event handler for the "SyncDataInfo" command
        ///
        private void OnCommandSyncDataInfo(Command cmd) {
            log.Info("OnCommandSyncDataInfo");
            MainController mc = ((UserWizardController)Controller).GetMainController();
            // The current filter and database setting come from the controller's wizard data.
            DTOUserWizardData data = (DTOUserWizardData)Controller.Data;
            ISyncFilter syncFilter = data.CurrentFilter;
            HHCDBSettings dbSettings = data.CurrentDBSetting; 
            // The details dialog receives the current dirty flag, the stored sync summary, the
            // main controller, the PELTERIA user name and the current database setting.
            DBDetailsForm dbdf = new DBDetailsForm(IsFormDirty, m_syncSummaryDTO, mc, tbPELTERIAUserName.Text, dbSettings );
            dbdf.ShowDialog();
            log.Info("/OnCommandSyncDataInfo");
        }
       
        /// <summary>
        /// Event handler for the "Advanced" command
        /// </summary> 
        private void OnCommandAdvanced(Command cmd) {
            log.Info("OnCommandAdvanced");
            MainController m = ((UserWizardController)Controller).GetMainController();
            // The cache's user list is read right away, so GetDatabaseCache must return a non-null
            // cache before this dialog can open.
            DTODBCache dbCache = GetDatabaseCache();
            DTOUserWizardData data = (DTOUserWizardData)Controller.Data;
            ISyncFilter syncFilter = data.CurrentFilter;
            DBUserInfo[] dbUsers = dbCache.DBUserInfoList;
            HHCDBSettings dbSettings = data.CurrentDBSetting; 

            // The dialog works on the current filter and database setting; confirming marks the
            // form dirty so the change can be saved.
            AdvancedUserSettingsForm asf = new AdvancedUserSettingsForm(syncFilter, dbSettings, dbUsers, m);
            if( asf.ShowDialog() == DialogResult.OK ) {
                IsFormDirty = true;
            }
            asf.Dispose();
            log.Info("/OnCommandAdvanced");
        }


        /// <summary>
        /// Event handler for the "AdvancedCalendar" command
        /// </summary> 
        private void OnCommandAdvancedCalendar(Command cmd) {
            log.Info("OnCommandAdvancedCalendar");
            MainController m = ((UserWizardController)Controller).GetMainController();
            // Same pattern as the Advanced command, but opens the calendar settings dialog.
            DTODBCache dbCache = GetDatabaseCache();
            DTOUserWizardData data = (DTOUserWizardData)Controller.Data;
            ISyncFilter syncFilter = data.CurrentFilter;
            DBUserInfo[] dbUsers = dbCache.DBUserInfoList;
            HHCDBSettings dbSettings = data.CurrentDBSetting; 

            AdvancedCalendarForm asf = new AdvancedCalendarForm(syncFilter, dbSettings, dbUsers, m);
            if( asf.ShowDialog() == DialogResult.OK ) {
                IsFormDirty = true;
            }
            asf.Dispose();
            log.Info("/OnCommandAdvancedCalendar");
        }


        /// <summary>
        /// Event handler for the "AdvancedOpportunity" command
        /// </summary> 
        private void OnCommandAdvancedOpportunity(Command cmd) {
            log.Info("OnCommandAdvancedOpportunity");
            MainController m = ((UserWizardController)Controller).GetMainController();
            DTODBCache dbCache = GetDatabaseCache();
            DTOUserWizardData data = (DTOUserWizardData)Controller.Data;
            ISyncFilter syncFilter = data.CurrentFilter;
            // Unlike the other advanced dialogs, this one receives the opportunity user list from
            // the cache instead of the database user list.
            DBOpportunityUserInfo[] dbOpportunityUsers = dbCache.DBOpportunityUserInfoList;
            HHCDBSettings dbSettings = data.CurrentDBSetting; 

            AdvancedOpportunityForm asf = new AdvancedOpportunityForm(syncFilter, dbSettings, dbOpportunityUsers, m);
            if( asf.ShowDialog() == DialogResult.OK ) {
                IsFormDirty = true;
            }
            asf.Dispose();
            log.Info("/OnCommandAdvancedOpportunity");
        }


        

        
        /// <summary>
        /// Event handler for the "AdvancedMobile" command
        /// </summary> 
        private void OnCommandAdvancedMobileSettings( Command cmd ) {
            log.Info("OnCommandAdvancedMobileSettings");
            MainController m = ((UserWizardController)Controller).GetMainController();
            // App settings are read here because UsePassword helps decide the export permissions
            // below.
            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m.ConfigurationManager.AppSettings;

            ISyncFilter syncFilter = null;
            PELTERIAUser currentUser = null;

            // Outside wizard mode each permission field is reloaded from the current user, but
            // only if the user has not already changed it in the mobile dialog; in wizard mode the
            // fields keep their current values.
            if ( !this.IsInWizardMode ) {
                // The current filter is cast to PELTERIAUser in each check below, so it must
                // actually be a PELTERIAUser outside wizard mode.
                DTOUserWizardData data = (DTOUserWizardData)Controller.Data;
                syncFilter = data.CurrentFilter;
                
                if ( !this.m_isAllowExportChanged ) {
                    // Export is forced off when security is purchased and the app uses a password;
                    // for example SecurityPurchased true, UsePassword true and AllowExport true
                    // still gives m_AllowExport false.
                    if ( ((PELTERIAUser)syncFilter).SecurityPurchased && appSettings.UsePassword )  //SecurityPurchased
                        m_AllowExport = false;
                    else
                        m_AllowExport = ((PELTERIAUser)syncFilter).AllowExport;
                }

                if ( !this.m_isAllowImportChanged ) {
                    m_AllowImport = ((PELTERIAUser)syncFilter).AllowImport;
                }

                if ( !this.m_isOneWaySyncChanged ) {
                    m_OneWaySync = ((PELTERIAUser)syncFilter).OneWaySync;
                }

                // Calendar export follows the same rule as export: forced off under purchased
                // security combined with password use.
                if ( !m_isAllowCalendarExportChanged ) {
                    if ( ((PELTERIAUser)syncFilter).SecurityPurchased && appSettings.UsePassword ) //SecurityPurchased
                        m_AllowCalendarExport = false;
                    else
                        m_AllowCalendarExport = ((PELTERIAUser)syncFilter).AllowCalendarExport;
                }

                if( !this.m_isAllowSendAllDataChanged ) {
                    m_AllowSendAllData = ((PELTERIAUser)syncFilter).AllowSendAllData;
                }
            }

            // This is a local variable, false in wizard mode and otherwise read from the current
            // user.
            bool m_SecurityPurchased = false;

            if ( !this.IsInWizardMode ) {
                m_SecurityPurchased = ((PELTERIAUser)syncFilter).SecurityPurchased;
            }

            // Argument order is one-way sync, export, import, calendar export, security purchased
            // and send-all-data.
            AdvancedMobileSettingsForm amsf = new AdvancedMobileSettingsForm( m_OneWaySync, m_AllowExport, m_AllowImport, m_AllowCalendarExport, m_SecurityPurchased, m_AllowSendAllData);

            if( amsf.ShowDialog() == DialogResult.OK ) {
                // The changed flags are stored so that the next time the dialog opens, these
                // edited values are kept instead of being reloaded from the user.
                this.m_isAllowExportChanged = amsf.IsAllowExportChanged;
                this.m_isAllowImportChanged = amsf.IsAllowImportChanged;
                this.m_isAllowCalendarExportChanged = amsf.IsAllowCalendarExportChanged;
                this.m_isOneWaySyncChanged = amsf.IsOneWaySyncChanged;
                this.m_isAllowSendAllDataChanged = amsf.IsAllowSendAllDataChanged;

                // The new values are kept only in this form's fields; cancelling keeps both the
                // values and the flags as they were.
                this.m_OneWaySync = amsf.OneWaySync;
                this.m_AllowExport = amsf.AllowExport;
                this.m_AllowImport = amsf.AllowImport;
                this.m_AllowCalendarExport = amsf.AllowCalendarExport;
                this.m_AllowSendAllData = amsf.AllowSendAllData;
                this.IsFormDirty = true;
            }

            // Disposed whether the dialog was confirmed or cancelled.
            amsf.Dispose();


            log.Info("/OnCommandAdvancedMobileSettings");
        }

        #endregion


        #region  Command update methods


        /// 
        /// Update event handler for the "OK" command
        ///
        protected override void UpdateCommandOK( Command cmd ) {
            // Outside wizard mode OK just follows IsFormDirty; in wizard mode it is disabled on
            // any step after the first while no databases are listed, and otherwise the current
            // step's validation decides. For example, an empty list on the first step still runs
            // the validation.
            State currentState = ((UserWizardController)Controller).CurrentState;

            if (!IsInWizardMode) {
                this.btnOKNext.Enabled = IsFormDirty;
            }
            else {
                if (lbActDatabases.Items.Count == 0 && !currentState.IsFirst) {
                    btnOKNext.Enabled = false;
                }
                else {
                    btnOKNext.Enabled = ValidateCurrentViewData_next(currentState.ID);
                }
            }
        }

        /// 
        /// Update event handler for the "SyncActivities" command
        ///
        private void UpdateCommandSyncActivities( Command cmd ) {
            // The schedule combos, the activity list, the cleared-activities checkbox and Select
            // All all follow the SyncActivities checkbox.
            bool enabled = cbSyncActivities.Checked;

            cmbScheduled.Enabled = enabled;
            cmbStarting.Enabled = enabled;
            cmbEnding.Enabled = enabled;
            clbActivities.Enabled = enabled;

            // While the list is disabled, checked items are shown as Indeterminate;
            // CheckedListBox.GetItemChecked counts Indeterminate as checked, so re-enabling
            // restores exactly those items to Checked and clears the rest.
            if (!clbActivities.Enabled) {
                for (int i = 0; i < clbActivities.Items.Count; i++) {
                    if (clbActivities.GetItemChecked(i)) {
                        clbActivities.SetItemCheckState(i, CheckState.Indeterminate);
                    }
                }
            }
            else {
                for (int i = 0; i < clbActivities.Items.Count; i++) {
                    if (clbActivities.GetItemChecked(i)) {
                        clbActivities.SetItemCheckState(i, CheckState.Checked);
                    }
                    else {
                        clbActivities.SetItemCheckState(i, CheckState.Unchecked);
                    }
                }
            }
            this.cbSyncClearedActivities.Enabled = enabled;
            this.cbSelectAll.Enabled = enabled;
        }

        ///
        /// Update event handler for the "SyncNHistories" command
        ///
        private void UpdateCommandNHistories( Command cmd ) {
            // Both count combos follow cbSyncNH.
            bool enabled = cbSyncNH.Checked;

            cmbNumberHToSync.Enabled = enabled;
            cmbNumberNToSync.Enabled = enabled;

            // Index 0 in cmbNumberHToSync disables the history list even when syncing is on.
            if (this.cmbNumberHToSync.SelectedIndex == 0)
                this.clbNHistories.Enabled = false;
            else
                this.clbNHistories.Enabled = enabled;

            // Uses the same Indeterminate technique as the activity list, so selections survive
            // the list being disabled and enabled again.
            if (!clbNHistories.Enabled) {
                for (int i = 0; i < clbNHistories.Items.Count; i++) {
                    if (clbNHistories.GetItemChecked(i)) {
                        clbNHistories.SetItemCheckState(i, CheckState.Indeterminate);
                    }
                }
            }
            else {
                for (int i = 0; i < this.clbNHistories.Items.Count; i++) {
                    if (clbNHistories.GetItemChecked(i)) {
                        clbNHistories.SetItemCheckState(i, CheckState.Checked);
                    }
                    else {
                        clbNHistories.SetItemCheckState(i, CheckState.Unchecked);
                    }
                }
            }
        }

        ///
        /// Update event handler for the "SyncOpportunities" command
        ///
        private void UpdateCommandSyncOpportunities( Command cmd ) {
            bool syncOpportunities = cbSyncOpportunities.Checked;

            // The process list and its Select All follow cbSyncOpportunities, with the same
            // Indeterminate handling while disabled.
            this.clbProcesses.Enabled = syncOpportunities;
            if (!clbProcesses.Enabled) {
                for (int i = 0; i < clbProcesses.Items.Count; i++) {
                    if (clbProcesses.GetItemChecked(i)) {
                        clbProcesses.SetItemCheckState(i, CheckState.Indeterminate);
                    }
                }
            }
            else {
                for (int i = 0; i < clbProcesses.Items.Count; i++) {
                    if (clbProcesses.GetItemChecked(i)) {
                        clbProcesses.SetItemCheckState(i, CheckState.Checked);
                    }
                    else {
                        clbProcesses.SetItemCheckState(i, CheckState.Unchecked);
                    }
                }
            }

            this.cbSelectAllProcesses.Enabled = syncOpportunities;

            // The status list also requires m_securityPurchased; for example opportunities checked
            // but security not purchased keeps it disabled, with checked items shown as
            // Indeterminate.
            this.clbOppsStatus.Enabled = syncOpportunities && m_securityPurchased;
            if (!clbOppsStatus.Enabled) {
                for (int i = 0; i < clbOppsStatus.Items.Count; i++) {
                    if (clbOppsStatus.GetItemChecked(i)) {
                        clbOppsStatus.SetItemCheckState(i, CheckState.Indeterminate);
                    }
                }
            }
            else {
                for (int i = 0; i < clbOppsStatus.Items.Count; i++) {
                    if (clbOppsStatus.GetItemChecked(i)) {
                        clbOppsStatus.SetItemCheckState(i, CheckState.Checked);
                    }
                    else {
                        clbOppsStatus.SetItemCheckState(i, CheckState.Unchecked);
                    }
                }
            }
        }

        ///
        /// Update event handler for the "SyncAllContacts" command
        ///
        private void UpdateCommandSyncAllContacts(Command cmd) {
            // Without a cache the all-contacts radio keeps its current enabled state and only the
            // contact controls are updated.
            DTODBCache dbCache = GetDatabaseCache();

            if (dbCache != null) {
                // For example, with no Plus tier the limit is 15000: a database with 20000
                // contacts disables "all contacts", forces the group option and shows the limit,
                // while exactly 15000 still allows it.
                int maxUsersNo = this.GetMaxContactsNo(m_accountTypeName, m_pelteriaPlusType);

                if (dbCache.DBContactsNumber > maxUsersNo) {
                    this.rbSyncAllContacts.Enabled = false;
                    this.rbSyncContactsInGroups.Checked = true;

                    this.lblMaxContactsNumber.Visible = true;
                    // The resource string is formatted with the limit as its only argument.
                    this.lblMaxContactsNumber.Text = string.Format(WinUIUtils.getResourceString("message.syncallcontacts.maxcontactsnumber"), maxUsersNo);
                }
                else {
                    this.rbSyncAllContacts.Enabled = true;
                    this.lblMaxContactsNumber.Visible = false;
                }
            }

            bool enabled = this.rbSyncAllContacts.Checked;

            // The group-related contact controls are enabled only when "all contacts" is not
            // selected; this runs after any forced switch to groups above.
            this.EnableContactsControls( !enabled );
        }

        ///
        /// Gets max number of users
        ///
        private int GetMaxContactsNo(AccountTypeName accTypeName, PELTERIAPlusType pelteriaPlusType) {
            // Only the PELTERIA Plus type decides the limit; any type not listed below adds nothing to
            // the base.
            int maxUserNo = 0;

            if (pelteriaPlusType.Equals(PELTERIAPlusType.PELTERIAPlus15)) {
                maxUserNo = 15000;
            }
            else if (pelteriaPlusType.Equals(PELTERIAPlusType.PELTERIAPlus30)) {
                maxUserNo = 30000;
            }

            // The result is a base of 15000 plus the tier amount: 15000 for PELTERIAPlus15 (total
            // 30000), 30000 for PELTERIAPlus30 (total 45000), and 0 for any other type (total 15000).
            return 15000 + maxUserNo;
        }

        ///
        /// Update event handler for the "SyncContactsInGroups" command
        ///
        private void UpdateCommandSyncGroups(Command cmd) {
            // Enables the group-related contact controls while the groups option is checked, the
            // counterpart of the all-contacts handler.
            bool enabled = this.rbSyncContactsInGroups.Checked;

            this.EnableContactsControls(enabled);
        }

        ///
        /// Update event handler for the "Profile" command
        ///
        private void UpdateCommandCreateProfile(Command cmd) {
        }

        ///
        /// Update event handler for the "ChangeUser" command
        ///
        private void UpdateCommandChangeUser(Command cmd) {
            // ChangeUser is enabled only while the database list has non-empty text, which is also
            // the key OnCommandChangeUser uses to find the cache.
            cmd.Enabled = lbActDatabases.Text.Length > 0;
        }

        ///
		/// Update event handler for the "UserProfile" command
		/// 
		private void UpdateCommandUseProfile(Command cmd) {
			// A profile can only be used once both the PELTERIA user name and password are filled in.
			if (!tbPELTERIAUserName.Text.Equals("") && !tbPELTERIAPassword.Text.Equals("")) {
				cbUseProfile.Enabled = true;
			}
			else {
				cbUseProfile.Enabled = false;
			}
			// These profile controls follow the Checked state alone; disabling cbUseProfile above
			// does not uncheck it.
			cmbProfile.Enabled = cbUseProfile.Checked;
			btnCreateProfile.Enabled = cbUseProfile.Checked;
			lblSelectProfile.Enabled = cbUseProfile.Checked;
		}

        ///
        /// Update event handler for the "AdvancedCalendar" command
        ///
        private void UpdateCommandAdvancedCalendar(Command cmd) {
            // The advanced calendar button is enabled only when IsAccountPro accepts the current
            // account type.
            if ( this.IsAccountPro( this.m_accountTypeName ) ) {
                this.btnAdvancedCalendar.Enabled = true;
            }
            else {
                this.btnAdvancedCalendar.Enabled = false;
            }
        }

        ///
        /// Update event handler for the "AdvancedOpportunity" command
        ///
        private void UpdateCommandAdvancedOpportunity(Command cmd) {
            // Uses the same account check as the calendar button.
            if ( this.IsAccountPro( this.m_accountTypeName ) ) {
                this.btnAdvancedOpportunity.Enabled = true;
            }
            else {
                this.btnAdvancedOpportunity.Enabled = false;
            }
        }

		
		///
		/// Update event handler for the "AddDatabase" command
		///
		private void UpdateCommandAddDatabase(Command cmd) {
            // The browse-database button and the admin help link are visible only in wizard mode.
            if (this.IsInWizardMode) {
                this.btnAddDatabase.Visible = true;
                this.llblAdminInfoHelp.Visible = true;
            }
            else {
                this.btnAddDatabase.Visible = false;
                this.llblAdminInfoHelp.Visible = false;
            }
		}
        #endregion
        #endregion   
		
        


        /// <summary>
        /// The database and user controls are enabled before the base load runs.
        /// </summary>
        protected override void OnForm_Load(Object sender, EventArgs e) {
            this.EnableDBControls();
            this.EnableUserControls();

			base.OnForm_Load(sender, e);

            // The initialized flag is set only after the base load returns, so it is still false
            // while base.OnForm_Load runs.
            m_isFormInitialized = true;

            // The secondary contacts controls are shown or hidden from the configuration before
            // the title is set.
            this.SetSecondaryContactsControlsVisible( ConfigurationMgr.IsSyncSecondaryContactsEnabled() );

            this.SetFormTitle();
        }
    }
}
