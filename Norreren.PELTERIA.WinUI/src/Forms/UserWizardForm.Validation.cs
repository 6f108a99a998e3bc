/*
 * Validates each page of the user setup wizard, tests the database and sync-server logins, and
 * builds the final user object. Each page has two checks. The quick "_next" check only tests
 * required text and checked items. The full check marks controls through epDialogErrorProvider and
 * shows a message box for the first problem it finds. The account pages store live connection
 * results in control Tags before FormValidator runs. The connection tests also set shared fields
 * (account type, error messages, server setting) that later checks read, so TestInternetConnection
 * has to run before ValidateProfiles and before the account-type warning.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Publisher;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.Logging;

namespace Norreren.PELTERIA.WinUI.Forms
{
    public partial class UserWizardForm : BaseWizardForm
    {
        /// <summary>
        /// Constructs the user account with present UI data.
        /// Assigns the settings data of the database profile.
        /// </summary>
        private PELTERIAUser CreatePELTERIAUser(SyncProfile profile)
        {
            // The ID and full name come from the cached user whose DB user name matches
            // tbDBUserName. Everything else comes from the page controls, the wizard's m_ flags,
            // or the given profile.
            log.Debug("CreatePELTERIAUser");
                 
            PELTERIAUser user = new PELTERIAUser();
            // The cache lookup uses the DB user name typed on the account page, so that page must
            // already be filled in.
            PELTERIAUser existingUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, tbDBUserName.Text);

            user.ID = existingUser.ID;
            user.FullName = existingUser.FullName;

            // Both passwords are wrapped in Password objects built from the raw text box contents.
            user.PELTERIAUserName = tbPELTERIAUserName.Text;
            user.PELTERIAPassword = new Password(tbPELTERIAPassword.Text);
            user.UseProfile = cbUseProfile.Checked;
            user.OneWaySync = m_OneWaySync;
            user.AllowExport = m_AllowExport;
            user.AllowImport = m_AllowImport;
            user.AllowCalendarExport = m_AllowCalendarExport;
            user.AllowSendAllData = m_AllowSendAllData;

            // SyncProfileID holds the selected profile's ID only when the profile box is ticked;
            // otherwise it is set to an empty string.
            if (user.UseProfile)
            {
                // This cast assumes cmbProfile has a selection whenever cbUseProfile is checked.
                // ValidateProfiles rejects the case where it does not.
                user.SyncProfileID = ((SyncProfile)cmbProfile.SelectedValue).ID;
            }
            else
            {
                user.SyncProfileID = "";
            }

            user.DBUserName = tbDBUserName.Text;
            user.DBPassword = new Password(tbDBPassword.Text);

            user.SyncPrivateContacts = cbPrivateContacts.Checked;
            user.SyncSecondaryContacts = cbSecondaryContacts.Checked;

            // From here on, the sync settings are taken from the profile argument rather than from
            // the page controls.
            user.SyncAllContacts = profile.SyncAllContacts;
           
            user.GroupsToSyncGUIDs = profile.GroupsToSyncGUIDs;
            user.GroupForNewContactsGUID = profile.GroupForNewContactsGUID;

            //Handling activites sync
            user.SyncActivities = profile.SyncActivities;
            user.SyncActivitiesFor = profile.SyncActivitiesFor;
            user.SyncActivitiesStarting = profile.SyncActivitiesStarting;
            user.SyncActivitiesEnding = profile.SyncActivitiesEnding;
            user.SyncClearedActivities = profile.SyncClearedActivities;

            //Handling notes & histories sync
            user.NumberHToSync = profile.NumberHToSync;
            user.NumberNToSync = profile.NumberNToSync;
            user.ActivityTypesToSync = profile.ActivityTypesToSync;
            user.NHTypesToSync = profile.NHTypesToSync;
            user.FieldInfoList = profile.FieldInfoList;

            //Handling opporunities sync
            user.OpportunityFieldInfoList = profile.OpportunityFieldInfoList;

            // The opportunity and filter settings are assigned straight from the profile, like the
            // activity and note settings above.
            user.SyncOpportunities = profile.SyncOpportunities;
            user.ProcessesToSync = profile.ProcessesToSync;
            user.StatusesToSync = profile.StatusesToSync;
            user.AlwaysSyncContactsCreatedByPELTERIA = profile.AlwaysSyncContactsCreatedByPELTERIA;
            user.FilterActivitiesStartDate = profile.FilterActivitiesStartDate;
            user.FilterByActivitesStartDate = profile.FilterByActivitesStartDate;
            user.FilterByOpenActivites = profile.FilterByOpenActivites;            
            user.UserInfoList = profile.UserInfoList;
            user.AccountTypeName = profile.AccountTypeName;

            // These four assignments replace FieldInfoList and OpportunityFieldInfoList, which
            // were set above, with the results of the FieldMapUtil clone calls. They also fill the
            // two DTO lists from the same calls.
            user.FieldInfoList = FieldMapUtil.CloneFieldInfoList(profile.FieldInfoList);
            user.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(profile.DTOFieldInfoList);
            user.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(profile.OpportunityFieldInfoList);
            user.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(profile.DTOOpportunityFieldInfoList);

            // OpportunityUserInfoList is assigned directly from the profile, without a clone call.
            user.OpportunityUserInfoList = profile.OpportunityUserInfoList;
            
            log.Debug("/CreatePELTERIAUser");
            return user;
        }

        /// <summary>
        /// Maps the wizard page index to its quick check. Pages 0–5 and 7 have checks. Page 6, and
        /// any index not listed, passes with true. For example, viewState 4 routes to the
        /// activities check.
        /// </summary>
        private bool ValidateCurrentViewData_next(int viewState)
        {
            if (viewState == 0)
            {
                return ValidateDatabaseData_next();
            }
            if (viewState == 1)
            {
                return ValidateDBAccountData_next();
            }
            if (viewState == 2)
            {
                return ValidatePELTERIAAccountData_next();
            }
            if (viewState == 3)
            {
                return ValidateContactsData_next();
            }
            if (viewState == 4)
            {
                return ValidateActivitiesData_next();
            }
            if (viewState == 5)
            {
                return ValidateNHData_next();
            }
            if (viewState == 7)
            {
                return ValidateOpportunitiesData_next();
            }
            return true;
        }

        /// <summary>
        /// The quick database-page check: the database name and admin boxes must both be non-empty.
        /// It shows no message box.
        /// </summary>
        private bool ValidateDatabaseData_next()
        {
            FormValidator.ControlValidator nonEmptyText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

            // The single & evaluates both validators, so each empty box is checked even when the
            // first one already fails.
            bool isValid = nonEmptyText(tbDatabase) &
                nonEmptyText(tbDBAdmin);

            return isValid;
        }

        /// <summary>
        /// The quick DB-account check requires only the DB user name. The password is not checked
        /// until the full ValidateDBAccountData runs.
        /// </summary>
        private bool ValidateDBAccountData_next()
        {
            FormValidator.ControlValidator nonEmptyText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

            bool isValid = nonEmptyText(tbDBUserName); 

            return isValid;
        }

        /// <summary>
        /// The quick sync-account check requires a non-empty user name and password. It does not
        /// contact the server.
        /// </summary>
        private bool ValidatePELTERIAAccountData_next() {
            FormValidator.ControlValidator nonEmptyText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool isValid = nonEmptyText(tbPELTERIAUserName) &
                nonEmptyText(tbPELTERIAPassword);
            
            return isValid;
        }

        /// <summary>
        /// The quick contacts check requires only the group name for new contacts; group selection
        /// is not tested here.
        /// </summary>
        private bool ValidateContactsData_next() {
            FormValidator.ControlValidator nonEmptyText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool isValid = nonEmptyText(tbGroupForNewContacts);
            
            return isValid;
        }

        /// <summary>
        /// The activity list needs at least one checked item only when activity sync is enabled.
        /// With sync off, the page passes.
        /// </summary>
        private bool ValidateActivitiesData_next()
        {
            bool bActValid = true;
            if (cbSyncActivities.Checked)
            {
                FormValidator.ControlValidator hasCheckedItems = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);
                bActValid = hasCheckedItems(clbActivities);
            }

            return bActValid;
        }

        /// <summary>
        /// Same rule as the activities check, applied to the notes and histories list when cbSyncNH
        /// is checked.
        /// </summary>
        private bool ValidateNHData_next() {
            bool bNHValid = true;
            if (cbSyncNH.Checked)
            {
                FormValidator.ControlValidator hasCheckedItems = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);
                bNHValid = hasCheckedItems(clbNHistories);                
            }
        
            return bNHValid;
        }

        /// <summary>
        /// When opportunity sync is on, both the process list and the status list need at least one
        /// checked item. Single &amp; evaluates both lists.
        /// </summary>
        private bool ValidateOpportunitiesData_next()
        {
            bool isValid = true;
            if (cbSyncOpportunities.Checked)
            {
                FormValidator.ControlValidator hasCheckedItems = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);

                isValid = hasCheckedItems(clbProcesses) &
                    hasCheckedItems(clbOppsStatus);
            }

            return isValid;
        }

        /// <summary>
        /// The full database-page check. Both fields are marked through the error provider, and one
        /// message box names the first empty field.
        /// </summary>
        private bool ValidateDatabaseData()
        {
            FormValidator.ControlValidator nonEmptyText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

            bool isValid = FormValidator.FieldIsValid(epDialogErrorProvider, tbDatabase,
                                                      WinUIUtils.getResourceString("warn.database.cannot.empty"),
                                                      nonEmptyText) &
                           FormValidator.FieldIsValid(epDialogErrorProvider, tbDBAdmin,
                                                      WinUIUtils.getResourceString("warn.admin.cannot.empty"),
                                                      nonEmptyText);
            if (!isValid)
            {
                // If both boxes are empty, only the database message is shown, because the
                // database name is tested first.
                if (tbDatabase.Text == "")
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.cannot.empty"), MessageBoxIcon.Exclamation);
                }
                else
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("warn.admin.cannot.empty"), MessageBoxIcon.Exclamation);
                }

            }
            
            return isValid;
        }

        /// <summary>
        /// Runs a real database login and fails the page if the user name is empty or the login
        /// fails.
        /// </summary>
        private bool ValidateDBAccountData()
        {
            string dbName = "";
            // A database picked in lbActDatabases takes priority over the name typed in
            // tbDatabase.
            if (lbActDatabases.SelectedItem != null)
            {
                dbName = ((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName;
            }
            else
            {
                dbName = tbDatabase.Text;
            }
           

            FormValidator.ControlValidator nonEmptyText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator dataIsValid = new FormValidator.ControlValidator(FormValidator.IsDataValid);

            // The login result is stored in the password box's Tag, and that same box is then
            // checked with the IsDataValid validator. The test has to run before FieldIsValid, or
            // the Tag would hold a stale result.
            tbDBPassword.Tag = TestDatabaseConnection(tbDBUserName.Text, tbDBPassword.Text, dbName);

            // Single & runs both FieldIsValid calls, so both controls get their error-provider
            // state updated.
            bool isValid = FormValidator.FieldIsValid(epDialogErrorProvider, tbDBUserName,
                                                      WinUIUtils.getResourceString("warn.admin.cannot.empty"),
                                                      nonEmptyText) &
                           FormValidator.FieldIsValid(epDialogErrorProvider, tbDBPassword,
                                                      m_dbConnectionErrorMessage,
                                                      dataIsValid);
            if (!isValid)
            {
                // TestDatabaseConnection is called with displayError true and has already shown
                // its own message box, so this path only logs.
                if (m_dbConnectionErrorMessage != "")
                {
                    log.Warn("DB connection error");
                }
                else
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("warn.admin.cannot.empty"), MessageBoxIcon.Exclamation);
                }
            }

            return isValid;
        }

        /// <summary>
        /// The full sync-account check. On a first-user setup with the server choice hidden, it
        /// checks the account on both fixed servers. It then runs a login test, checks that the
        /// user name is free and the profile is acceptable, and validates five controls together.
        /// It shows a single message box for the highest-priority failure.
        /// </summary>
        private bool ValidatePELTERIAAccountData()
        {
            FormValidator.ControlValidator nonEmptyText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator dataIsValidForPELTERIA = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            FormValidator.ControlValidator testProfile = new FormValidator.ControlValidator(FormValidator.IsDataValid);

            // Is member trying to login with username that already exists in the server?
            DTOAccountStatusResponse response = new DTOAccountStatusResponse();
            // Any exception from the server lookups is caught below. The progress form is closed,
            // and validation continues with the flags as they stood.
            try
            {
                // The two-server lookup runs only for the first user and only while
                // cmbSelectServer is hidden. Otherwise the both-servers flag is reset in the else
                // branch.
                if (m_isFirstUser && !cmbSelectServer.Visible)
                {
                    string label = "Validating username " + tbPELTERIAUserName.Text;
                    // This progress form is closed once both status requests have returned, or in
                    // the catch block below.
                    DisplayProgressForm(label);

                    PELTERIAHttpManager httpManager = new PELTERIAHttpManager();
                    
                    // first check the primary server
                    response = httpManager.AccountStatusRequest(ConfigDataValues.FixedServerUrl("https://server-one.example/PELTERIA2005/"), tbPELTERIAUserName.Text, tbPELTERIAPassword.Text);
                    // A null response counts the same as a response saying the account does not
                    // exist.
                    if (response == null || (response != null && !response.IsAccountExistOnServer))
                    {
                        // nope, not there. 
                        m_isUserExistInPELTERIAServer = false; 
                    }

                    // now check the german pelteria server
                    response = httpManager.AccountStatusRequest(ConfigDataValues.FixedServerUrl("https://server-two.example/PELTERIA2007/"), tbPELTERIAUserName.Text, tbPELTERIAPassword.Text);
                    // The configuration object fetched here is the one whose PELTERIAServer
                    // setting is rewritten below.
                    MainController mainController = ((UserWizardController)this.Controller).GetMainController();
                    PELTERIAAppSettingsMUP m_config = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;
                    
                    if (response == null || (response != null && !response.IsAccountExistOnServer))
                    {
                        // nope, not there. 
                        m_isUserExistInGermanServer = false;                                        
                    }
                    ProgressForm.CloseForm();

                    // The combo's current index sets the server first. The block below overrides
                    // it when the account is not on both servers.
                    m_config.PELTERIAServer = getSyncServer(cmbSelectServer.SelectedIndex);

                    // Both flags must hold for the account to count as present on both servers.
                    // Only in that case is the user asked to choose a server.
                    m_isUserExistInBothServers = m_isUserExistInPELTERIAServer && m_isUserExistInGermanServer;
                
                    // if this is not the case, lets just get to really validating a user before
                    // going any further
                    if (!m_isUserExistInBothServers)
                    {
                        // disable the controls because we know we have a unique user account
                        EnableServerControls(false, false);
                        // The account goes to the second server if it exists there; in every other
                        // case it goes to the first server.
                        if (m_isUserExistInGermanServer)
                        {
                            m_config.PELTERIAServer = ConfigDataValues.FixedServerUrl("https://server-two.example/PELTERIA2007/");
                        }
                        else
                        {
                            m_config.PELTERIAServer = ConfigDataValues.FixedServerUrl("https://server-one.example/PELTERIA2005/");
                        }

                    }
                }
                else
                {
                    // Clearing this flag keeps cmbSelectServer.Tag true below, so the server combo
                    // cannot fail validation on this path.
                    m_isUserExistInBothServers = false;
                }
            }
            catch (Exception ex)
            {
                // The progress form is closed here as well, so a failure in either request does
                // not leave it open.
                ProgressForm.CloseForm();
                log.Error("Error detecting if account exists in both servers: " + ex.Message, ex);
            }

            // The login test runs against the server chosen above. It refreshes m_accountTypeName,
            // m_pelteriaPlusType and m_pelteriaConnectionErrorMessage, which ValidateProfiles and
            // the account-type check below depend on.
            tbPELTERIAPassword.Tag = TestInternetConnection(tbPELTERIAUserName.Text, tbPELTERIAPassword.Text);

            // This checks for an empty name and, in wizard mode, for a name already used in any
            // configured database. It does not check the server.
            bool isUserValid = ValidatePELTERIAUserAccount();
            // The profile rule is evaluated after the login test because it compares the profile's
            // account type with the m_accountTypeName just fetched.
            cmbProfile.Tag = ValidateProfiles();

            // If the name is empty, the empty-name message overrides the name-taken message
            // because it is assigned second.
            string strPELTERIAUserNameMessage = "";
            if (!isUserValid)
            {
                strPELTERIAUserNameMessage = WinUIUtils.getResourceString("userwizard.validation.userexist");
            }
            if (tbPELTERIAUserName.Text.Equals(""))
            {
                strPELTERIAUserNameMessage = WinUIUtils.getResourceString("userwizard.validation.hhcuser");
            }
            // Each Tag here feeds the IsDataValid validator for its control. The name passes only
            // if it is non-empty and free; the server combo fails when the account exists on both
            // servers.
            tbPELTERIAUserName.Tag = (isUserValid && !tbPELTERIAUserName.Text.Equals(""));
            cmbSelectServer.Tag = (!m_isUserExistInBothServers);

            // All five FieldIsValid calls run because of single &, so every failing control is
            // marked. tbPELTERIAPassword is checked twice: once for emptiness and once against the
            // login result in its Tag.
            bool isValid = FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAUserName,
                                                     strPELTERIAUserNameMessage,
                                                      dataIsValidForPELTERIA) &
                           FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAPassword,
                                                      WinUIUtils.getResourceString("userwizard.validation.hhcpasword"),
                                                      nonEmptyText) &
                           FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAPassword, 
                                                      m_pelteriaConnectionErrorMessage,
                                                      dataIsValidForPELTERIA) &
                           FormValidator.FieldIsValid(epDialogErrorProvider, cmbSelectServer,
                                                      "Select the Handheld Contact sync server you want to use.",
                                                      dataIsValidForPELTERIA) &
                           FormValidator.FieldIsValid(epDialogErrorProvider, cmbProfile,
                                                      WinUIUtils.getResourceString("userwizard.validation.profile"),
                                                      testProfile);
            // Only one message is shown, chosen in this priority order: name taken, name empty,
            // profile mismatch, password empty, then account on both servers. A plain connection
            // failure only logs, because the login test has already shown its own message box.
            if (!isValid)
            {
                // if test user name failed, this means there is already an account on the server 
                // that cannot be overwritten. Stop the user with this message. 
                if (!isUserValid)
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.userexist"), MessageBoxIcon.Exclamation);
                }
                // add this in here since there are several chances for isValid to return false
                // when the validation fails
                else if(tbPELTERIAUserName.Text.Equals("")) {
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.hhcuser"), MessageBoxIcon.Exclamation);
                }
                else if(!ValidateProfiles()) {
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.profile"), MessageBoxIcon.Exclamation);
                }
                else if(tbPELTERIAPassword.Text.Equals("")) {
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.hhcpasword"), MessageBoxIcon.Exclamation);
                    
                }

                // test for multiple accounts on PELTERIA boxes
                else if (m_isUserExistInBothServers)
                {
                    // The server label and combo are made visible so the user can pick a server.
                    // cmbSelectServer.Visible then makes the next attempt skip the two-server
                    // lookup.
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.multipleserveraccounts"), MessageBoxIcon.Exclamation);
                    EnableServerControls(false, true);
                }
                else
                {
                    if (m_pelteriaConnectionErrorMessage != "")
                    {
                        log.Warn("Connection error: " + m_pelteriaConnectionErrorMessage);
                        // Clearing the message keeps a later successful attempt from logging a
                        // stale error.
                        m_pelteriaConnectionErrorMessage = "";
                    }
                }
            }
            // The warning is shown only after validation passes, and only when the account type
            // returned by the login test is none of the seven listed types.
            if (isValid && (
                !m_accountTypeName.Equals(AccountTypeName.Professional)
                && !m_accountTypeName.Equals(AccountTypeName.Professional_Upgrade)
                && !m_accountTypeName.Equals(AccountTypeName.Professional_2_Users)
                && !m_accountTypeName.Equals(AccountTypeName.Professional_3_Users)
                && !m_accountTypeName.Equals(AccountTypeName.Professional_8_Users)
                && !m_accountTypeName.Equals(AccountTypeName.Premium)
                && !m_accountTypeName.Equals(AccountTypeName.Premium_Upgrade))) {
                GlobalUtils.Message("If you are currently using any other synchronization products, we \nrecommend turning them off before using Handheld Contact.\n\nFailure to do so may duplicate or damage your information.", MessageBoxIcon.Exclamation);
            }

            return isValid;
        }
       
        /// <summary>
        /// The preference page passes when either the default or the custom option is selected.
        /// </summary>
        private bool ValidatePreferenceSetup() {
            //if neither default nor customize is chosen return false
            if(!(rbDefault.Checked || rbCustom.Checked))
                return false;
            return true;
        }
        
        /// <summary>
        /// Fails when a profile is required but none is selected, or, in wizard mode, when the
        /// selected profile's account type differs from the account's. m_isOverrideByProfile lets a
        /// mismatch pass. An unticked profile box always passes.
        /// </summary>
        private bool ValidateProfiles() {
            // false if Use Profile is checked and no profie was selected 
            if (cbUseProfile.Checked && cmbProfile.SelectedValue == null)
                return false;
            // false if account type not matched and not overridden by profile 
            else if (IsInWizardMode && cbUseProfile.Checked && !((SyncProfile)cmbProfile.SelectedValue).AccountTypeName.Equals(m_accountTypeName)) {
                // Reaching this branch means the selected profile was built for a different
                // account type than the one the login test reported.
                if (m_isOverrideByProfile) 
                { 
                    return true; 
                }
                else 
                { 
                    return false; 
                }
            }
            // This covers an unticked profile box, edit mode, and a matching account type.
            return true;
        }
        
        /// <summary>
        /// Returns false for an empty name. In wizard mode it also returns false when any user in
        /// any configured database already has this sync user name. Outside wizard mode, any
        /// non-empty name passes.
        /// </summary>
        private bool ValidatePELTERIAUserAccount() {
            // first test the current form boxes to see if they are empty
            if (tbPELTERIAUserName.Text.Equals(""))
            {
                return false;
            }

            // When editing an existing user, its own name would match itself, so the uniqueness
            // scan is skipped.
            if (!IsInWizardMode)
                return true;

            MainController mainController = ((UserWizardController)this.Controller).GetMainController();
            HHCDBSettings[] dbs = mainController.ConfigurationManager.DBSettingsList;
            PELTERIAUser[] users;
            PELTERIAUser user;
            int c;

            // Every user list of every configured database is scanned, and the first match ends
            // the search.
            foreach (HHCDBSettings hhcdb in dbs) {
                users = hhcdb.UserList;
                for (c = 0; c < users.Length; c++) {
                    user = users[c];

                    // using case insensitive comparison
                    if (user.PELTERIAUserName.ToUpper().Equals(tbPELTERIAUserName.Text.ToUpper())) {
                        // Both sides are upper-cased, so "abc" and "ABC" count as the same name.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The full contacts check. For a pro account it may first warn that the database has too
        /// many contacts. In group mode it requires at least one checked group and always requires
        /// a group for new contacts.
        /// </summary>
        private bool ValidateContactsData() {
            FormValidator.ControlValidator nonEmptyText = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool isValid;
            
            // The contact-count warning is informational only and does not affect isValid.
            if (m_isFormInitialized && IsAccountPro(this.m_accountTypeName))
            {
                int maxContactsNo = GetMaxContactsNo(this.m_accountTypeName, this.m_pelteriaPlusType);
                DTODBCache dtocache = GetDatabaseCache();
                // This compares the whole database's contact count, not the count in the selected
                // groups, against the limit for this account and plus type.
                if (dtocache.DBContactsNumber > maxContactsNo)
                {
                    GlobalUtils.Message("If your combined contacts count in selected groups exceeds " + GetMaxContactsNo(this.m_accountTypeName, this.m_pelteriaPlusType) + " contacts, syncing will not work!!!", MessageBoxIcon.Asterisk);
                }
            }

            // The checked groups are gathered before the mode is known, but the count is used only
            // in the groups-only mode.
            ArrayList selectedGroups = new ArrayList();
            FindSelectedGroups(selectedGroups, tstvGroups.Nodes);
            if (rbSyncContactsInGroups.Checked)
            {
                // && skips the group count when the new-contact group is empty, though
                // FieldIsValid has already marked that box.
                isValid = FormValidator.FieldIsValid(epDialogErrorProvider, tbGroupForNewContacts,
                                                      WinUIUtils.getResourceString("userwizard.validation.group.newcontacts"),
                                                      nonEmptyText) && selectedGroups.Count > 0;
            }
            else
            {
                isValid = FormValidator.FieldIsValid(epDialogErrorProvider, tbGroupForNewContacts,
                                                      WinUIUtils.getResourceString("userwizard.validation.group.newcontacts"),
                                                      nonEmptyText);
            }
            
            if (!isValid)
            {
                // An empty new-contact group takes priority. Otherwise the failure must be that no
                // group is checked, so the group-selection message is shown.
                if (tbGroupForNewContacts.Text == "")
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.group.newcontacts"), MessageBoxIcon.Exclamation);
                }
                else
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.group"), MessageBoxIcon.Exclamation);
                }
            }

            return isValid;
        }

        /// <summary>
        /// The full activities check: with sync on, at least one activity type must be checked, and
        /// the error provider and a message box report it.
        /// </summary>
        private bool ValidateActivitiesData() {
            // Assume valid for unchecked box
            bool bActValid = true;
            if (cbSyncActivities.Checked)
            {
                FormValidator.ControlValidator hasCheckedItems = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);

                bActValid = FormValidator.FieldIsValid(epDialogErrorProvider, clbActivities,
                                                      WinUIUtils.getResourceString("userwizard.validation.activity"),
                                                      hasCheckedItems);
                if (!bActValid)
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.activity"), MessageBoxIcon.Exclamation);
                }
            }
            return bActValid;
        }
        /// <summary>
        /// The full notes and histories check. Both count combos get their range result in Tag
        /// before the checkbox is tested, so their Tags are refreshed even when sync is off.
        /// </summary>
        private bool ValidateNHData() {
            bool bNHValid = true;
            FormValidator.ControlValidator numbersWithinRange = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            cmbNumberNToSync.Tag = isSelectedValueInRange();
            cmbNumberHToSync.Tag = isSelectedValueInRange();
            //Assume valid if checkbox is unchecked
            if (cbSyncNH.Checked)
            {
                FormValidator.ControlValidator hasCheckedItems = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);
                // Single & runs all three checks: at least one item type is checked, and each
                // combo's range Tag. The two combos share one range result, so both pass or fail
                // together.
                bNHValid = FormValidator.FieldIsValid(epDialogErrorProvider, clbNHistories,
                                                      WinUIUtils.getResourceString("userwizard.validation.na"),
                                                      hasCheckedItems) & FormValidator.FieldIsValid(epDialogErrorProvider, cmbNumberNToSync, "You can sync maximum 5 most recent items combined per contact in total.", numbersWithinRange) &
                                                      FormValidator.FieldIsValid(epDialogErrorProvider, cmbNumberHToSync, "You can sync maximum 5 most recent items combined per contact in total.", numbersWithinRange);
                if (!bNHValid)
                {
                    // A range failure is reported before a missing item-type selection.
                    if (!isSelectedValueInRange())
                    {
                        GlobalUtils.Message("You can sync maximum 5 most recent items combined (notes and histories) per contact in total. Please update your selection so that total number does not exceed 5.", MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.na"), MessageBoxIcon.Exclamation);
                    }
                }
            }
            return bNHValid;
        }

        /// <summary>
        /// Adds the two combos' SelectedIndex values, not their displayed items. For example,
        /// indexes 3 and 3 give 6, which is over 5 and fails, while 2 and 3 give 5 and pass. A
        /// combo with no selection contributes −1.
        /// </summary>
        private bool isSelectedValueInRange() {
            bool isValid = true;
            if(cmbNumberNToSync.SelectedIndex + cmbNumberHToSync.SelectedIndex > 5)
                isValid = false;
            else 
                isValid = true;
            return isValid;
        }
   
        /// <summary>
        /// The full opportunities check: with sync on, both the process list and the status list
        /// need at least one checked item, and each is marked separately.
        /// </summary>
        private bool ValidateOpportunitiesData()
        {
            bool isValid = true;
            if (cbSyncOpportunities.Checked)
            {
                FormValidator.ControlValidator hasCheckedItems = new FormValidator.ControlValidator(FormValidator.HasCheckedItemsValidator);

                isValid = FormValidator.FieldIsValid(epDialogErrorProvider, clbProcesses, 
                                                    WinUIUtils.getResourceString("userwizard.validation.opportunity"),
                                                    hasCheckedItems) &
                            FormValidator.FieldIsValid(epDialogErrorProvider, clbOppsStatus, 
                                                    WinUIUtils.getResourceString("userwizard.validation.opportunitystatus"),
                                                    hasCheckedItems);
                if (!isValid)
                {
                    // When both lists are empty, the process message wins because it is tested
                    // first.
                    if (clbProcesses.CheckedItems.Count == 0)
                    {
                        GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.opportunity"), MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.opportunitystatus"), MessageBoxIcon.Exclamation);
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Returns the same fixed address that ValidatePELTERIAAccountData uses for the first
        /// server.
        /// </summary>
        private string getServerUrl() {
            return "https://server-one.example/PELTERIA2005/";
        }

        //////////////////////////////////////////////////////////////////////
        //
        // Start New Visual Controls Stuff - Tree View
        //
        //////////////////////////////////////////////////////////////////////

        private void FindSelectedGroups(ArrayList alGroups, TreeNodeCollection nodes)
        {
            // Recursively collects the PELTERIAGroup stored in the Tag of every checked node in
            // the tree.
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    // Whether or not a node is checked, its children are searched, so checked
                    // descendants of an unchecked parent are still collected.
                    if (tstvGroups.GetChecked(node) == Norreren.ControlLib.CheckState.Checked)
                    {
                        // if a node is checked  then add it to arraylist
                        // This will also add any of its child that have been checked
                        PELTERIAGroup group = (PELTERIAGroup)node.Tag;
                        // Node Tags are cast to PELTERIAGroup, so every node in tstvGroups is
                        // expected to carry one.
                        alGroups.Add(group);

                        if (node.Nodes.Count > 0)
                        {
                            FindSelectedGroups(alGroups, node.Nodes);
                        }
                    }
                    else
                    {
                        // continue searching
                        FindSelectedGroups(alGroups, node.Nodes);
                    }
                }
            }
        }

        /// <summary>
        /// Shows any login error in a message box rather than a tooltip.
        /// </summary>
        private bool TestInternetConnection(string userName, string pwd) {
            return TestInternetConnection(userName, pwd, true);
        }

        /// <summary>
        /// Returns true when the login works, even if the account status lookup fails after that.
        /// On an exception or a failed login the error is kept in m_pelteriaConnectionErrorMessage.
        /// </summary>
        private bool TestInternetConnection(string userName, string pwd, bool displayError) {
            // displayErrorMessage and connectionErrorMessage carry the outcome from the try and
            // catch blocks into the finally block, which decides between a message box and a
            // tooltip.
            bool isSuccessful = false;
            bool displayErrorMessage = false;
            string connectionErrorMessage = "";

            PELTERIAHttpManager localHttpManager = null;

            try {
                string label = WinUIUtils.getResourceString("userwizard.testconnection.pb")
                    + tbPELTERIAUserName.Text;
                DisplayProgressForm(label);

                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                localHttpManager = new PELTERIAHttpManager();
                MainController mainController = ((UserWizardController)this.Controller).GetMainController();
                // Proxy settings are read from the same application settings that supply the
                // server address.
                PELTERIAAppSettingsMUP m_config = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;
                // Proxy settings
                ProxySettings ps = m_config.Proxy;
                // The proxy is a static setting on PELTERIAHttpManager, so it affects every instance.
                // It is left unchanged when no proxy is configured.
                if (ps != null)
                {
                    // If no ProxySettings object exists at all, the static proxy keeps its earlier
                    // value.
                    if (ps.Enabled)
                    {
                        PELTERIAHttpManager.ProxySetting = ps;
                    }
                    else
                        PELTERIAHttpManager.ProxySetting = null;
                }


                // The login goes to whichever server is currently in AppSettings.PELTERIAServer,
                // which ValidatePELTERIAAccountData may have just rewritten.
                if (localHttpManager.TestLoginRequest(mainController.ConfigurationManager.AppSettings.PELTERIAServer, userName, pwd)) 
                    
                { 
                    isSuccessful = true;
                    DTOAccountStatusResponse response = new DTOAccountStatusResponse();
                    try
                    {
                        // A null or failed status response leaves m_accountTypeName,
                        // m_securityPurchased and m_pelteriaPlusType as they were.
                        response = localHttpManager.AccountStatusRequest(mainController.ConfigurationManager.AppSettings.PELTERIAServer, userName, pwd);
                        if (response != null) {
                            m_accountTypeName = response.PELTERIAAccountTypeName;
                            m_securityPurchased = response.SecurityPurchased;
                            m_pelteriaPlusType = response.PELTERIAPlusType;
                        }
                    }
                    catch(Exception exr){
                        log.Error("Error - testInternetConnection AccountStatusResponse error: " + exr.Message, exr);
                    }
                    
                    string dbName = (string)lbActDatabases.Text;
                    // The field-map data is built with the account type just fetched, or the
                    // earlier value if the status lookup gave nothing.
                    mainController.CreateFieldInfoListDataForUser((HHCDBSettings)lbActDatabases.SelectedItem, tbDBUserName.Text, tbDBPassword.Text, GetDatabaseCache(), false, m_accountTypeName);
                    
                }
                else
                {
                    connectionErrorMessage = WinUIUtils.getResourceString("msg.test.login.failed");
                    // On failure the message is kept in the field for the caller's validator. On
                    // success this method leaves the field untouched.
                    m_pelteriaConnectionErrorMessage = connectionErrorMessage;
                    displayErrorMessage = true;
                }
            }
            catch (Exception ex) {
                // The exception text is appended to the localized prefix and becomes the error
                // shown to the user.
                connectionErrorMessage = WinUIUtils.getResourceString("userwizard.testconnection.error")
                    + ex.Message;
                m_pelteriaConnectionErrorMessage = connectionErrorMessage;
                displayErrorMessage = true;
                log.Error("Error - testInternetConnection: " + ex.Message, ex);
            }
            finally {
                // Runs on every path, so the progress form is closed and the cursor reset even
                // after an exception.
                ProgressForm.CloseForm();

                if (displayErrorMessage) {
                    // displayError chooses between a modal message box, followed by bringing this
                    // form back to the front, and a tooltip on the test button with a 10-second
                    // auto-pop delay.
                    if (displayError) {
                        GlobalUtils.Message(connectionErrorMessage, MessageBoxIcon.Exclamation);
                        this.BringToFront();
                    }
                    else {
                        ttTooltip.AutoPopDelay = 10000;
                        ttTooltip.SetToolTip(pbTestPelteriaLogin, connectionErrorMessage);
                    }
                }
                else {
                    // On success the test button's tooltip is replaced with the localized success
                    // text.
                    ttTooltip.SetToolTip(pbTestPelteriaLogin,
                        WinUIUtils.getResourceString("msg.test.login.success"));
                }
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                localHttpManager = null;

                log.Debug("/TestInternetConnection");
            }

            return isSuccessful;
        }

        /// <summary>
        /// Returns the first cached user whose DB user name matches tbDBUserName, ignoring case, or
        /// null when none matches.
        /// </summary>
        private PELTERIAUser GetDBUserFromCache(DTODBCache dtoDBCache)
        {
            foreach (PELTERIAUser user in dtoDBCache.UserList)
            {
                if (user.DBUserName.ToUpper().Equals(tbDBUserName.Text.ToUpper()))
                {
                    return user;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false only when both the DB user name and the decrypted DB password match the
        /// controller's current user. Both are compared after upper-casing, so a change of case
        /// alone does not count as a change.
        /// </summary>
        private bool IsUserInfoChanged()
        {
            PELTERIAUser currUser = (PELTERIAUser)((DTOUserWizardData)Controller.Data).CurrentFilter;
            if (currUser.DBUserName.ToUpper().Equals(tbDBUserName.Text.ToUpper())
                && currUser.DBPassword.getDecryptedText().ToUpper().Equals(tbDBPassword.Text.ToUpper()))
            {
                return false;
            }            
            return true;
        }

        private DTODBCache GetDatabaseCache()
        {
            MainController mainController = ((UserWizardController)this.Controller).GetMainController();
            
            // In wizard mode the cache follows the database picked in lbActDatabases and is null
            // when nothing is picked. When editing, it follows the controller's current database
            // setting.
            if (IsInWizardMode)
            {
                if ((HHCDBSettings)lbActDatabases.SelectedItem != null)
                {
                    return mainController.GetDBCache(((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase);
                }

                return null;
            }

            return mainController.GetDBCache(((DTOUserWizardData)Controller.Data).CurrentDBSetting.CurrentDatabase);
        }

        /// <summary>
        /// Shows any login error in a message box rather than a tooltip.
        /// </summary>
        private bool TestDatabaseConnection(string dbUserName, string dbPwd, string dbName)
        {
            return TestDatabaseConnection(dbUserName, dbPwd, dbName, true);
        }

        private bool TestDatabaseConnection(string dbUserName, string dbPwd, string dbName, bool displayError)
        {
            log.Debug("TestDatabaseConnection");

            // message starts as the login-failed text and is replaced only by an exception
            // message. The finally block copies it into m_dbConnectionErrorMessage on every path
            // through the try, including success.
            string message = WinUIUtils.getResourceString("msg.test.login.failed");
            bool isValid = false;
            bool showMessage = false;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // This return comes before the try, so no progress form is shown and
            // m_dbConnectionErrorMessage keeps its previous value.
            if (dbName.Equals(""))
            {
                return false;
            }

            // The progress label shows the list box's text, which can differ from dbName when the
            // name came from tbDatabase.
            string progressFormLabel = string.Format(WinUIUtils.getResourceString("loginform.database.name"), lbActDatabases.Text);

            DisplayProgressForm(progressFormLabel);

            MainController mainController = ((UserWizardController)this.Controller).GetMainController();
            try
            {
                DTODBCache dtoDBCache = GetDatabaseCache();

                // A non-null login info means the credentials were accepted. A null result fails
                // without an exception and shows the default text.
                DBLoginInfo info = mainController.GetDBLoginInfo(dbName, tbDBUserName.Text, tbDBPassword.Text);
                if (info != null)
                {
                    isValid = true;
                    // After a successful login, field-map data is built with the Professional
                    // account type passed explicitly.
                    mainController.CreateFieldInfoListDataForUser((HHCDBSettings)lbActDatabases.SelectedItem, tbDBUserName.Text, tbDBPassword.Text, dtoDBCache, false, AccountTypeName.Professional);
                }
                else
                {
                    showMessage = true;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                showMessage = true;

                log.Error("testDatabaseConnection error: " + ex.Message, ex);
            }
            finally
            {
                m_dbConnectionErrorMessage = message;
                ProgressForm.CloseForm();

                // Follows the same display rule as the internet test: a message box with a Hand
                // icon when displayError is set, otherwise a tooltip on the database test button.
                if (showMessage)
                {
                    if (displayError)
                    {
                        GlobalUtils.Message(message, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        ttTooltip.AutoPopDelay = 10000;
                        ttTooltip.SetToolTip(pbTestActLogin, message);
                    }
                }
                else
                {
                    ttTooltip.SetToolTip(pbTestActLogin, WinUIUtils.getResourceString("msg.test.login.success"));
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                log.Debug("/TestDatabaseConnection");
            }

            return isValid;
        }

        /// <summary>
        /// Shows the shared progress form with a localized title and the given line, then registers
        /// it as a subscriber with the wizard controller. Callers close it through
        /// ProgressForm.CloseForm.
        /// </summary>
        private void DisplayProgressForm(string initialMessage)
        {
            string label = WinUIUtils.getResourceString("msg.uwizard.progressform");
            ProgressForm.DisplayProgressForm(label, LayoutType.OneLabel, initialMessage, false, "");
            ((UserWizardController)this.Controller).AttachSubscriber(ProgressForm.progressForm);
        }

        /// <summary>
        /// Only the server label and combo follow the visible argument. The encryption checkbox and
        /// the other-server URL controls are always hidden, and the URL box is disabled.
        /// </summary>
        private void EnableServerControls(bool isOtherServerSelected, bool visible) {
            lblSelectServer.Visible = visible;
            cmbSelectServer.Visible = visible;

            cbUseEncryption.Visible = false;
            lblOtherServerUrl.Visible = false;
            tbOtherServerUrl.Visible = false;
            tbOtherServerUrl.Enabled = false;
        }
    }
}
