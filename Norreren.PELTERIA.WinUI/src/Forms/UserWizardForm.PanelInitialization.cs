/*
 * Fills the panels of a user setup wizard that links a database login to a sync account, and
 * handles the edits made on them. The Init methods copy the current filter held in the
 * controller's DTOUserWizardData, plus the configured database settings, into text boxes, lists
 * and the group tree, with visibility depending on IsInWizardMode. The event handlers write the
 * user's choices back: mapping dialogs rebuild the filter's field lists, the group picker sets the
 * group for new contacts, and text edits re-evaluate which controls are enabled. Several handlers
 * look up the cached user whose name matches a text box, ignoring case.
 * InitPELTERIAAccountPanelControls stores the account type in a field that the mapping and
 * group-check handlers read later, and changes after initialization set IsFormDirty.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;

using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.ControlLib;
using Norreren.Logging;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Edit User Setting Form
	/// </summary>
	public partial class UserWizardForm : BaseWizardForm
	{
		#region Event Handlers

		/// <summary>
		/// Opens the field mapping dialog for the current filter. If the filter has no field lists
		/// yet, they are first taken from a cached user whose name matches a text box. On OK the
		/// handler stores the edited DTO list, rebuilds the runtime list, refreshes the mapping
		/// pane and marks the form dirty.
		/// </summary>
		private void OnChangeFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DTOUserWizardData data = (DTOUserWizardData)Controller.Data;
            // The cache may be null. In that case both lookups below are skipped and the dialog
            // receives a null cache.
            DTODBCache dbCache = ((UserWizardController)this.Controller).GetDBCache(data.CurrentDBSetting.CurrentDatabase);

            // These locals are captured before the lookups. If the first loop assigns a DTO list
            // to the filter, the second loop's test still sees the original null and runs as well.
            PELTERIAFieldInfo[] fieldMapInfoList = data.CurrentFilter.FieldInfoList;
            DTOFieldInfo[] dtoFieldMapInfoList = data.CurrentFilter.DTOFieldInfoList;

            string pelteriaUserId = "";

            if (data.CurrentFilter is PELTERIAUser)
            {
                pelteriaUserId = ((PELTERIAUser)data.CurrentFilter).ID;
            }


            if (fieldMapInfoList == null && dbCache != null)  
            {

                // The loop does not stop at a match. Every cached user whose sync account name
                // matches overwrites the lists and the ID, so the last match in the array wins.
                for (int i = 0;i < dbCache.UserList.Length;i++)
                {
                    if (dbCache.UserList[i].PELTERIAUserName.ToUpper() == tbPELTERIAUserName.Text.ToUpper())
                    {
                        PELTERIAUser pelteriaUser = dbCache.UserList[i];

                        data.CurrentFilter.FieldInfoList = pelteriaUser.FieldInfoList;
                        data.CurrentFilter.DTOFieldInfoList = pelteriaUser.DTOFieldInfoList;

                        pelteriaUserId = pelteriaUser.ID;
                    }

                }
            }

            // This runs after the sync-name lookup. When a database user name matches, it replaces
            // whatever the first lookup assigned, so the database-name match takes precedence.
            if (dtoFieldMapInfoList == null && dbCache != null)  
            {

                for (int i = 0; i < dbCache.UserList.Length; i++)
                {
                    if (dbCache.UserList[i].DBUserName.ToUpper() == tbDBUserName.Text.ToUpper())
                    {
                        PELTERIAUser pelteriaUser = dbCache.UserList[i];

                        data.CurrentFilter.FieldInfoList = pelteriaUser.FieldInfoList;
                        data.CurrentFilter.DTOFieldInfoList = pelteriaUser.DTOFieldInfoList;

                        pelteriaUserId = pelteriaUser.ID;
                    }

                }
            }


            // Copies the account type and security flag loaded by InitPELTERIAAccountPanelControls
            // onto the filter before the filter is handed to the dialog.
            data.CurrentFilter.AccountTypeName = m_accountTypeName;
            data.CurrentFilter.SecurityPurchased = m_securityPurchased;

            FieldMappingForm frmFieldMapping = new FieldMappingForm(dbCache, data.CurrentFilter);

            // ShowDialog blocks until the dialog closes. Any result other than OK leaves the
            // filter's lists as they were after the lookups above.
            DialogResult result = frmFieldMapping.ShowDialog();

            if (result == DialogResult.OK)
            {
                DTOFieldInfo[] dtoList = frmFieldMapping.GetDTOFieldInfoList();
                data.CurrentFilter.DTOFieldInfoList = dtoList;
                // The DTO list from the dialog is the source. The runtime field list is rebuilt
                // from it, the previous list and the user ID. The ID is empty when the filter is
                // not an PELTERIAUser and no cached user matched.
                data.CurrentFilter.FieldInfoList = FieldMapUtil.CreateFieldInfoList(dtoList, data.CurrentFilter.FieldInfoList, pelteriaUserId);
                this.InitMappingInfoPane();
                IsFormDirty = true;
            }

            // The dialog is disposed after both OK and Cancel.
            frmFieldMapping.Dispose();


		}

        /// <summary>
        /// Follows the same steps as OnChangeFieldMapping_LinkClicked, but for the opportunity
        /// field lists. It does not copy the account type or security flag onto the filter before
        /// opening the dialog.
        /// </summary>
        private void OnChangeOpportunityFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DTOUserWizardData data = (DTOUserWizardData)Controller.Data;
            DTODBCache dbCache = ((UserWizardController)this.Controller).GetDBCache(data.CurrentDBSetting.CurrentDatabase);

            // Captured before the lookups, so the second lookup's null test uses the original DTO
            // list even if the first lookup assigned one.
            PELTERIAOpportunityFieldInfo[] fieldMapInfoList = data.CurrentFilter.OpportunityFieldInfoList;
            DTOOpportunityFieldInfo[] dtoFieldMapInfoList = data.CurrentFilter.DTOOpportunityFieldInfoList;

            string pelteriaUserId = "";

            if (data.CurrentFilter is PELTERIAUser)
            {
                pelteriaUserId = ((PELTERIAUser)data.CurrentFilter).ID;
            }


            if (fieldMapInfoList == null && dbCache != null) 
            {

                // Every cached user with a matching sync account name overwrites the lists and ID,
                // so the last match wins.
                for (int i = 0; i < dbCache.UserList.Length; i++)
                {
                    if (dbCache.UserList[i].PELTERIAUserName.ToUpper() == tbPELTERIAUserName.Text.ToUpper())
                    {
                        PELTERIAUser pelteriaUser = dbCache.UserList[i];

                        data.CurrentFilter.OpportunityFieldInfoList = pelteriaUser.OpportunityFieldInfoList;
                        data.CurrentFilter.DTOOpportunityFieldInfoList = pelteriaUser.DTOOpportunityFieldInfoList;

                        pelteriaUserId = pelteriaUser.ID;
                    }

                }
            }

            if (dtoFieldMapInfoList == null && dbCache != null) 
            {

                // A database user name match found here replaces the result of the sync-name
                // lookup.
                for (int i = 0; i < dbCache.UserList.Length; i++)
                {
                    if (dbCache.UserList[i].DBUserName.ToUpper() == tbDBUserName.Text.ToUpper())
                    {
                        PELTERIAUser pelteriaUser = dbCache.UserList[i];

                        data.CurrentFilter.OpportunityFieldInfoList = pelteriaUser.OpportunityFieldInfoList;
                        data.CurrentFilter.DTOOpportunityFieldInfoList = pelteriaUser.DTOOpportunityFieldInfoList;

                        pelteriaUserId = pelteriaUser.ID;
                    }

                }
            }

            OpportunityFieldMappingForm frmFieldMapping = new OpportunityFieldMappingForm(dbCache, data.CurrentFilter);

            DialogResult result = frmFieldMapping.ShowDialog();

            if (result == DialogResult.OK)
            {
                DTOOpportunityFieldInfo[] dtoList = frmFieldMapping.GetDTOOpportunityFieldInfoList();
                data.CurrentFilter.DTOOpportunityFieldInfoList = dtoList;
                // The opportunity runtime list is rebuilt from the dialog's DTO list, the previous
                // runtime list and the user ID. The ID stays empty when the filter is not a
                // PELTERIAUser and no cached user matched.
                data.CurrentFilter.OpportunityFieldInfoList = FieldMapUtil.CreateOpportunityFieldInfoList(dtoList, data.CurrentFilter.OpportunityFieldInfoList, pelteriaUserId);
                this.InitOpportunityMappingInfoPane();
                IsFormDirty = true;
            }

            frmFieldMapping.Dispose();


        }

        /// <summary>
        /// Opens the account creation page in the browser. Which page opens depends on whether the
        /// configured server equals one of two fixed values.
        /// </summary>
        private void OnRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MainController controller = ((UserWizardController)this.Controller).GetMainController();
            // The cast requires AppSettings to be a PELTERIAAppSettingsMUP. Any other type throws
            // InvalidCastException.
            PELTERIAAppSettingsMUP appConfig = (PELTERIAAppSettingsMUP)controller.ConfigurationManager.AppSettings;

            // Equals compares ordinally and case-sensitively. A server value that differs in case
            // or in any character falls through to the default page.
            if (appConfig.PELTERIAServer.Equals("https://sync.partner-portal.example/PELTERIA2007/") 
                || appConfig.PELTERIAServer.Equals("http://sync.partner-portal.example/PELTERIA2007/"))
            {
                GlobalUtils.ProcessStart("https://sync.partner-portal.example/?hccomputerapp");
                return;
            }

            GlobalUtils.ProcessStart("http://www.vendor-portal.example/createaccount.php?ut=t");
        }

        /// <summary>
        /// Opens the password reset page. The page is chosen by the same exact comparison of the
        /// configured server as in OnRegister_LinkClicked.
        /// </summary>
        private void OnRetrievePassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MainController controller = ((UserWizardController)this.Controller).GetMainController();
            PELTERIAAppSettingsMUP appConfig = (PELTERIAAppSettingsMUP)controller.ConfigurationManager.AppSettings;

            if (appConfig.PELTERIAServer.Equals("https://sync.partner-portal.example/PELTERIA2007/") 
                || appConfig.PELTERIAServer.Equals("http://sync.partner-portal.example/PELTERIA2007/"))
            {
                GlobalUtils.ProcessStart("https://sync.partner-portal.example/reset_password");
                return;
            }

            GlobalUtils.ProcessStart("http://www.vendor-portal.example/reset-password.php");
        }

		/// <summary>
		/// Lets the user choose the group for new contacts from among the groups currently checked
		/// in the tree. With no checked groups, a warning is shown instead of the picker.
		/// </summary>
		private void OnChangeGroup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
            ArrayList list = new ArrayList();
            // ToArray with typeof(PELTERIAGroup) below requires every entry FindSelectedGroups
            // adds to be a PELTERIAGroup. Otherwise it throws, and the catch block reports the
            // error.
            FindSelectedGroups(list, tstvGroups.Nodes);

            try
            {
                if (list.Count > 0)
                {
                    PickGroupForm pickGroupForm=null;
                    pickGroupForm = new PickGroupForm((PELTERIAGroup[])list.ToArray(typeof(PELTERIAGroup)));
                   
                    DialogResult result = pickGroupForm.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        // The box is cleared first. When the picker returns no group, the box
                        // stays empty while m_selectedNewContactGroup keeps its earlier value.
                        tbGroupForNewContacts.Text = "";

                        if (pickGroupForm.SelectedGroup != null)
                        {
                            m_selectedNewContactGroup = pickGroupForm.SelectedGroup;
                            tbGroupForNewContacts.Text = m_selectedNewContactGroup.Name;
                        }

                        // Any OK result marks the form dirty, including one that selected no
                        // group.
                        IsFormDirty = true;
                    }

                    pickGroupForm.Dispose();
                }
                else
                {
                    GlobalUtils.Message((string)WinUIUtils.getResourceString("warn.settings.parentgroup"), MessageBoxIcon.Warning);
                }


            }
            catch (Exception ex)
            {
                // Errors from the picker or the array conversion are logged as warnings and shown
                // to the user. They do not propagate.
                log.Warn("PickGroupFor NewContacts: " + ex.Message);
                Norreren.PELTERIA.Shared.GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.changegroup.error") + " " + ex.Message);
            }
		}

		private void OnDBUserName_TextChanged(object sender, System.EventArgs e)
		{
			// Every edit to the database user name re-evaluates which database controls are
			// enabled.
			EnableDBControls();
		}

		private void OnDBPassword_TextChanged(object sender, System.EventArgs e)
		{
			// Every edit to the database password re-evaluates the same database controls.
			EnableDBControls();
		}

		private void OnPELTERIAPassword_TextChanged(object sender, System.EventArgs e)
		{
			// Every edit to the sync account password re-evaluates which account controls are
			// enabled.
			EnableUserControls();
		}

		private void OnPELTERIAUserName_TextChanged(object sender, System.EventArgs e)
		{
			// Every edit to the sync account user name re-evaluates the same account controls.
			EnableUserControls();
		}

		/// <summary>
		/// Runs before a group node's check state changes. It blocks unchecking this user's auto
		/// sync group for Pro accounts once the form is initialized. It also sets the global
		/// Constants.IsProfileUsed on every call that gets past the cache check.
		/// </summary>
		private void OnGroupsBeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
            log.Debug("onTVGroupsBeforeCheck");

            // The sender must be a TriStateTreeView. The cast throws for any other control.
            TriStateTreeView tv = (TriStateTreeView)sender;

            string pelteriaName = "";

            DTODBCache cache = GetDatabaseCache();

            // Without a cache the handler returns before IsProfileUsed is set, and the check
            // change is never cancelled.
            if (cache == null)
                return;

            PELTERIAUser[] users = cache.UserList;
            PELTERIAUser user = null;

            // Matches case-insensitively on database user name and takes the first hit. With no
            // match, pelteriaName stays empty and the group name compared is the bare prefix plus
            // nothing.
            for (int i = 0; i < users.Length; i++)
            {
                user = users[i];
                if (user.DBUserName.ToUpper().Equals(tbDBUserName.Text.ToUpper()))
                {
                    pelteriaName = user.FullName;
                    break;
                }
            }

            string autoSyncGroup = "";
            DTOUserWizardData data = (DTOUserWizardData)Controller.Data;

            if (data.CurrentFilter is PELTERIAUser)
            {
                // Example: a full name "Ann Lee" gives the node name "-Auto-Sync-PELTERIA-Ann Lee", the
                // child created in InitGroups.
                autoSyncGroup = "-Auto-Sync-PELTERIA-" + pelteriaName;
                // This flag is set on each before-check event, whether or not the event is
                // cancelled. It is false for a user filter and true for any other filter.
                Constants.IsProfileUsed = false;
            }
            else
            {
                // For a non-user filter, the only protected node is one whose text is the bare
                // prefix.
                autoSyncGroup = "-Auto-Sync-PELTERIA-";
                Constants.IsProfileUsed = true;
            }

            // The handler acts only when the tree reports IsCheckedEventRaised. Otherwise the
            // check change goes through unchanged.
            if (tv.IsCheckedEventRaised)
            {
                tstvGroups.BeginUpdate();

                log.Debug(String.Format("\tNode: {0} checked: {1}: ",e.Node.Text,e.Node.Checked.ToString()));

                // e.Node.Checked is the state before the change, so this matches an attempt to
                // uncheck the node. The text must equal the expected name exactly, including case.
                if (e.Node.Checked && e.Node.Text.Equals(autoSyncGroup))
                {
                    log.Debug("m_isFormInitialized: " + m_isFormInitialized.ToString());

                    // In wizard mode the account type comes from the field loaded in
                    // InitPELTERIAAccountPanelControls. When editing, it comes from the stored filter.
                    // Only Pro accounts are blocked, and only after the form has finished
                    // initializing, so the initial load can set any state.
                    if (IsInWizardMode)
                    {
                        if (m_isFormInitialized && IsAccountPro(m_accountTypeName))
                        {
                            GlobalUtils.Message((string)WinUIUtils.getResourceString("warn.autosyncgroup.uncheck"), MessageBoxIcon.Warning);
                            // Cancelling keeps the node checked, and OnGroupsAfterCheck then does
                            // not run for this attempt.
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        if (m_isFormInitialized && IsAccountPro(data.CurrentFilter.AccountTypeName))
                        {
                            GlobalUtils.Message((string)WinUIUtils.getResourceString("warn.autosyncgroup.uncheck"), MessageBoxIcon.Warning);
                            e.Cancel = true;
                        }
                    }
                }

                // Pairs with BeginUpdate above on every path inside the block, so tree redraw is
                // resumed.
                tstvGroups.EndUpdate();
            }

            log.Debug("/onTVGroupsBeforeCheck");
		}

        /// <summary>
        /// Runs after a node's check state changes. It selects that node, marks the form dirty only
        /// once initialization is done, and clears the new-contact group box when no group is left
        /// checked.
        /// </summary>
        private void OnGroupsAfterCheck(object sender, TreeViewEventArgs e)
        {
            log.Debug("onTVGroupsAfterCheck");

            TriStateTreeView tv = (TriStateTreeView)sender;

            if (tv.IsCheckedEventRaised)
            {
                tstvGroups.SelectedNode = e.Node;

                log.Debug("\tSelected node: " + e.Node.Text);

                // Checks set while the form loads raise this event too. This test keeps them from
                // marking the form dirty.
                if (m_isFormInitialized)
                {
                    IsFormDirty = true;
                }

                ArrayList list = new ArrayList();
                FindSelectedGroups(list, tstvGroups.Nodes);

                if (list.Count == 0)
                {
                    // Only the text is cleared. m_selectedNewContactGroup is left unchanged.
                    tbGroupForNewContacts.Text = "";
                }
            }
            log.Debug("/onTVGroupsAfterCheck");
        }

		/// <summary>
		/// Copies the selected setting's admin name and decrypted admin password into the boxes,
		/// overwriting anything typed there. A null selection, such as after the list is cleared,
		/// changes nothing.
		/// </summary>
		private void OnDatabase_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lbActDatabases.SelectedItem != null)
			{
				HHCDBSettings selectedSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
				tbDBAdmin.Text = selectedSetting.AdminUserName;
				tbAdminPassword.Text = selectedSetting.AdminPassword.getDecryptedText();
			}
		}
		#endregion

		#region Initialize Controls
		/// <summary>
		/// Two sources are possible. With no configured database settings, the list is disabled and
		/// the fields come from the last login. Otherwise the list is filled and an entry is
		/// selected, which can load the admin credentials through OnDatabase_SelectedIndexChanged.
		/// </summary>
		private void InitDatabasePanelControls(DTOUserWizardData dtoUserWizardData)
		{
			log.Debug("InitDatabasePanelControls");
            
            MainController mainController = ((UserWizardController)this.Controller).GetMainController();
            HHCDBSettings[] dbSettingsList = mainController.ConfigurationManager.DBSettingsList;
           
            bool dbLoaded = false;
            if (dbSettingsList == null || dbSettingsList.Length==0)
            {
                lbActDatabases.Enabled = false;

                // Only reached when no settings are configured, so this last login supplies the
                // database file and admin name shown.
                DBLoginInfo info = mainController.GetLastLoginInfo();
                tbDatabase.Text = info.CurrentDBFileName;
                tbDBAdmin.Text = info.CurrentUserName;

                HHCDBSettings dbSetting = new HHCDBSettings();
                dbSetting.DatabaseFileName = tbDatabase.Text;
                dbSetting.AdminUserName = tbDBAdmin.Text;

                lbActDatabases.DisplayMember = "CurrentDatabase";
                // dbLoaded is true only on this branch. It tells the user-filter block below to
                // keep the admin values taken from the last login.
                dbLoaded = true;
            }
            else
            {
                lbActDatabases.Enabled = true;

                lbActDatabases.Items.Clear();
                for (int i = 0; i < dbSettingsList.Length; i++)
                {
                    lbActDatabases.Items.Add(dbSettingsList[i]);
                }

                // Setting Sorted after the items are added sorts them, so index 0 below is the
                // first entry in sorted order rather than the first configured one.
                lbActDatabases.Sorted = true;
                lbActDatabases.DisplayMember = "CurrentDatabase";

                if (lbActDatabases.SelectedItem == null)
                {
                    // Selecting index 0 can raise OnDatabase_SelectedIndexChanged, which fills the
                    // admin name and password from that setting.
                    lbActDatabases.SelectedIndex = 0;
                }
            }

			if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
			{
                // On the no-settings branch the list is empty and disabled, so SelectedItem is
                // null and tbDatabase keeps the last login file name.
                if (lbActDatabases.SelectedItem != null)
                {
                    tbDatabase.Text = ((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase;
                }

                if (!dbLoaded)
                {
                    // When settings exist, the stored user's database name and password replace
                    // the admin values that the list selection may have loaded.
                    tbDBAdmin.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBUserName;
                    tbAdminPassword.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBPassword.getDecryptedText();
                }
			}

            // The add-database button and the admin help link are shown only while running as a
            // wizard.
            if (IsInWizardMode)
			{
				btnAddDatabase.Visible = true;
				llblAdminInfoHelp.Visible = true;
            }
			else
			{
				btnAddDatabase.Visible = false;
				llblAdminInfoHelp.Visible = false;
			}
			log.Debug("/InitDatabasePanelControls");

		}

        /// <summary>
        /// Owner-draw handler for lbUsers. The text comes from each item's ToString, not from
        /// DisplayMember, so the drawn text follows PELTERIAUser.ToString.
        /// </summary>
        private void OnUsers_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Brush brush = SystemBrushes.ControlText;
            Font font = e.Font;

            // Every list item must be an PELTERIAUser. Disabled users are drawn gray, and bold when
            // selected. Enabled selected users use the highlight text color.
            if (((PELTERIAUser)lbUsers.Items[e.Index]).UserStatus == UserStatus.Disabled)
            {
                brush = Brushes.Gray;
                // A non-zero result of the flag test means the item is drawn in the selected
                // state.
                if ((e.State & DrawItemState.Selected) > 0)
                    font = new Font(font.FontFamily, font.Size, FontStyle.Bold);
            }
            else
            {
                if ((e.State & DrawItemState.Selected) > 0)
                    brush = SystemBrushes.HighlightText;
            }

            e.Graphics.DrawString(lbUsers.Items[e.Index].ToString(),
                font, brush, e.Bounds);
        }

		/// <summary>
		/// When editing, fills lbUsers from the cache and selects the stored user. In both modes it
		/// then loads the stored database credentials and sync options.
		/// </summary>
		private void InitDBAccountPanelControls(DTOUserWizardData dtoUserWizardData)
		{
			log.Debug("InitDBAccountPanelControls");
            
            if (!IsInWizardMode)
            {
                lbUsers.Items.Clear();
                DTODBCache cache = GetDatabaseCache();
                PELTERIAUser[] users = cache.UserList;
                for (int i = 0; i < users.Length; i++)
                {
                    lbUsers.Items.Add(users[i]);
                    lbUsers.DrawItem += new DrawItemEventHandler(OnUsers_DrawItem);
                }

                lbUsers.DisplayMember = "DBUserName";
                // Sorting happens before the search below, so index i refers to sorted order and
                // the found index is the one displayed.
                lbUsers.Sorted = true;

                if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
                {
                    for (int i = 0; i < lbUsers.Items.Count; i++)
                    {
                        // This match compares case-sensitively and stops at the first hit, unlike
                        // the ToUpper lookups elsewhere in the form.
                        if (((PELTERIAUser)lbUsers.Items[i]).DBUserName.Equals(((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBUserName))
                        {
                            lbUsers.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }

            // Setting SelectedItem can raise OnDatabase_SelectedIndexChanged. That refills the
            // admin name and password from this setting. A new user has none yet and keeps the
            // database selected on the first page.
            if (dtoUserWizardData.CurrentDBSetting != null)
                lbActDatabases.SelectedItem = dtoUserWizardData.CurrentDBSetting;

			if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
			{
                tbDBUserName.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBUserName;
                tbDBPassword.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).DBPassword.getDecryptedText();
                cbPrivateContacts.Checked = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).SyncPrivateContacts;
                cbSecondaryContacts.Checked = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).SyncSecondaryContacts;
            }

            // The test-login button for the database is shown only when editing an existing user.
            if (IsInWizardMode)
			{
				btnTestActLogin.Visible = false;
			}
			else
			{
				btnTestActLogin.Visible = true;
			}

            // The delete-from-database option is taken from the current setting. When there is no
            // setting, the checkbox keeps its current state.
            if (dtoUserWizardData.CurrentDBSetting != null)
                cbDeleteFromAct.Checked = dtoUserWizardData.CurrentDBSetting.DeleteFromDB;


			log.Debug("/InitDBAccountPanelControls");
		}

		/// <summary>
		/// Loads the sync account credentials and profile choice for a user filter. For any filter
		/// it caches the account type, security flag and plus type in fields. It then sets which
		/// links, server selectors and test button appear for the current mode.
		/// </summary>
		private void InitPELTERIAAccountPanelControls(DTOUserWizardData dtoUserWizardData)
		{
			log.Debug("InitPELTERIAAccountPanelInfo");
			if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
			{
				tbPELTERIAUserName.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).PELTERIAUserName;
				tbPELTERIAPassword.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).PELTERIAPassword.getDecryptedText();
                cbUseProfile.Checked = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).UseProfile;

                if (dtoUserWizardData.CurrentDBSetting != null)
                {
                    // DataSource is bound before SelectedItem is set, so the profile found by ID
                    // can be located among the bound items.
                    cmbProfile.DataSource = dtoUserWizardData.CurrentDBSetting.SyncProfilesList;
                    cmbProfile.DisplayMember = "Name";
                    cmbProfile.SelectedItem = dtoUserWizardData.CurrentDBSetting.GetSyncProfileByID(((PELTERIAUser)dtoUserWizardData.CurrentFilter).SyncProfileID);
                }
			}

            // These are read for every filter type. OnChangeFieldMapping_LinkClicked copies the
            // first two back onto the filter, and OnGroupsBeforeCheck uses the account type in
            // wizard mode.
            m_accountTypeName = dtoUserWizardData.CurrentFilter.AccountTypeName;
            m_securityPurchased = dtoUserWizardData.CurrentFilter.SecurityPurchased;
            m_pelteriaPlusType = dtoUserWizardData.CurrentFilter.PELTERIAPlusType;

			if (IsInWizardMode)
			{
                MainController mainController = ((UserWizardController)this.Controller).GetMainController();
                ConfigurationMgr config = mainController.ConfigurationManager;
                
                // The first user is recognized only when the settings list exists and is empty. A
                // null list takes the else branch, which shows the register links and hides the
                // server selectors.
                if (config.DBSettingsList!=null && config.DBSettingsList.Length==0)
                {
                    llblRegister.Visible = false;
                    llblRetrievePassword.Visible = false;
                    m_isFirstUser = true;


                    // The server list shows each entry's Data and uses its EnumValue as the
                    // selected value.
                    cmbSelectServer.DataSource = ResourceUtils.createSyncServersList();
                    cmbSelectServer.DisplayMember = "Data";
                    cmbSelectServer.ValueMember = "EnumValue";
                    // The other-server box starts with the fixed default server address passed
                    // through FixedServerUrl.
                    tbOtherServerUrl.Text = ConfigDataValues.FixedServerUrl("https://sync.default-server.example/PELTERIA2005/");
                    EnableServerControls(false,false);

                }
                else
                {
                    llblRegister.Visible = true;
                    llblRetrievePassword.Visible = true;
                    cmbSelectServer.Visible = false;
                    tbOtherServerUrl.Visible = false;
                }


				btnTestPelteriaLogin.Visible = false;
                // The test button is placed at y 176 in wizard mode and at y 137 when editing. It
                // is hidden in wizard mode anyway.
                btnTestPelteriaLogin.Location = new Point(369, 176);
				btnProxy.Visible = true;
                // Both branches pass false, so the profile controls end up hidden here in either
                // mode.
                SetProfileControlsVisible(false);
			}
			else
			{
				llblRegister.Visible = false;
				llblRetrievePassword.Visible = false;

				btnTestPelteriaLogin.Visible = true;
                btnTestPelteriaLogin.Location = new Point(369, 137);
				btnProxy.Visible = false;
				SetProfileControlsVisible(false);
			}

			log.Debug("/InitPELTERIAAccountPanelInfo");
		}

		/// <summary>
		/// The argument applies only when no database settings are configured. With any settings
		/// present, all four profile controls are hidden regardless of the value passed.
		/// </summary>
		private void SetProfileControlsVisible(bool visible)
		{
            MainController mainController = ((UserWizardController)this.Controller).GetMainController();
            HHCDBSettings[] dbSettingsList = mainController.ConfigurationManager.DBSettingsList;

            if (dbSettingsList == null || dbSettingsList.Length == 0)
            {
                cbUseProfile.Visible = visible;
                btnCreateProfile.Visible = visible;
                cmbProfile.Visible = visible;
                lblSelectProfile.Visible = visible;
            }
            else
            {
                cbUseProfile.Visible = false;
                btnCreateProfile.Visible = false;
                cmbProfile.Visible = false;
                lblSelectProfile.Visible = false;
            }
		}

		/// <summary>
		/// Sets the contact scope radio buttons from the filter. Advanced is enabled only for
		/// syncing by groups, and the group tree is built when a cache and a filter exist.
		/// </summary>
		private void InitContactsPanelControls(DTOUserWizardData dtoUserWizardData)
		{
			log.Debug("InitContactsPanelControls");

			DTODBCache dbCache = GetDatabaseCache();

            if (dtoUserWizardData.CurrentFilter.SyncAllContacts)
            {
                rbSyncAllContacts.Checked = true;
            }
            else
            {
                rbSyncContactsInGroups.Checked = true;
            }

            // Read after the radio buttons are set, so Advanced is enabled exactly when sync-all
            // is off.
            btnAdvanced.Enabled = !rbSyncAllContacts.Checked;
            
            if (dbCache != null)
            {
                // The filter is read from Controller.Data rather than from the parameter.
                ISyncFilter currentFilter = ((DTOUserWizardData)Controller.Data).CurrentFilter;

                // FullName may be empty. InitGroups then creates only the parent auto sync group,
                // with no child.
                if (currentFilter != null)
                    InitGroups(dbCache.GroupList, currentFilter.FullName);
            }
			log.Debug("/InitContactsPanelControls");
		}
		#endregion


		#region Helper Methods
        /// <summary>
        /// Builds the group tree so that exactly one "-Auto-Sync-PELTERIA-" parent holds this user's
        /// child. Other groups whose names contain the marker are left out, and duplicates are
        /// dropped by Contains.
        /// </summary>
        private void InitGroups(PELTERIAGroup[] pelteriaGroupList,string fullName)
        {
            log.Debug("InitGroups");
            // The tree is cleared before BeginUpdate, and every node shown afterwards comes from
            // loadTreeView below.
            tstvGroups.Nodes.Clear();

            tstvGroups.BeginUpdate();

            //Check to see if we have our auto sync group, if not create it!
            PELTERIAGroup currentGroup = null;
            ArrayList aList = new ArrayList();

            PELTERIAGroup autoSyncGroup = null;

            PELTERIAGroup autoSyncChildGroup = null;

            // The first pass keeps the marker parent and every ordinary group. It skips other
            // names that contain the marker and looks under the parent for this user's child.
            for (int i = 0; i < pelteriaGroupList.Length; i++)
            {
                currentGroup = pelteriaGroupList[i];
                if (currentGroup != null)
                {
                    if (currentGroup.Name.Equals("-Auto-Sync-PELTERIA-"))
                    {

                        // If several children match the expected name, the last one found is kept.
                        if (currentGroup.SubGroupList!=null)
                        {
                            for (int j = 0; j < currentGroup.SubGroupList.Count; j++)
                            {
                                autoSyncChildGroup = (PELTERIAGroup)currentGroup.SubGroupList[j];

                                // The child must equal the prefix plus the full name exactly, for
                                // example "-Auto-Sync-PELTERIA-Ann Lee".
                                if (autoSyncChildGroup != null && autoSyncChildGroup.Name.Equals("-Auto-Sync-PELTERIA-" + fullName))
                                {
                                    autoSyncGroup = autoSyncChildGroup;
                                }
                            }
                        }
                    }
                    else if (currentGroup.Name.IndexOf("-Auto-Sync-PELTERIA-") != -1)
                    {
                        // For example, a top-level group named "-Auto-Sync-PELTERIA-Bob" is not
                        // added in this pass.
                        continue;
                    }

                    // Contains compares using the group's Equals, so an entry repeated in the
                    // input array is listed once.
                    if (!aList.Contains(currentGroup))
                    {
                        aList.Add(currentGroup);
                    }
                }
            }

            // The remaining steps run only when this user's child is missing. They create the
            // missing group objects for the tree.
            if (autoSyncGroup == null)
            {

                // With an empty full name, no child is created. Only a parent is ensured.
                if (!fullName.Equals(""))
                {
                    autoSyncGroup = new PELTERIAGroup();
                    autoSyncGroup.Name = "-Auto-Sync-PELTERIA-" + fullName;
                    autoSyncGroup.Description = "PELTERIA Auto Sync group";

                    PELTERIAGroup parentAutoSyncGroup = new PELTERIAGroup();
                    parentAutoSyncGroup.Name = "-Auto-Sync-PELTERIA-";
                    parentAutoSyncGroup.Description = "Do not change these groups or manually add contacts to them";

                    if (parentAutoSyncGroup.SubGroupList == null)
                        parentAutoSyncGroup.SubGroupList = new ArrayList();

                    parentAutoSyncGroup.SubGroupList.Add(autoSyncGroup);


                    bool foundParent = false;
                    // The loop does not stop at the first hit. The new child is added to every
                    // listed group named exactly like the parent.
                    for (int i = 0; i < aList.Count; i++)
                    {
                        if (((PELTERIAGroup)aList[i]).Name.Equals(parentAutoSyncGroup.Name))
                        {
                            foundParent = true;

                            if (((PELTERIAGroup)aList[i]).SubGroupList == null)
                                ((PELTERIAGroup)aList[i]).SubGroupList = new ArrayList();

                            ((PELTERIAGroup)aList[i]).SubGroupList.Add(autoSyncGroup);

                        }
                    }

                    // The new parent is added only if no group with that name was already listed,
                    // so at most one new parent is added here.
                    if (!foundParent)
                    {
                        aList.Add(parentAutoSyncGroup);
                    }
                }
                else
                {
                    PELTERIAGroup parentAutoSyncGroup = new PELTERIAGroup();
                    parentAutoSyncGroup.Name = "-Auto-Sync-PELTERIA-";
                    parentAutoSyncGroup.Description = "Do not change these groups or manually add contacts to them";

                    if (parentAutoSyncGroup.SubGroupList == null)
                        parentAutoSyncGroup.SubGroupList = new ArrayList();

                    bool foundParent = false;
                    for (int i = 0; i < aList.Count; i++)
                    {
                        if (((PELTERIAGroup)aList[i]).Name.Equals(parentAutoSyncGroup.Name))
                        {
                            foundParent = true;

                            if (((PELTERIAGroup)aList[i]).SubGroupList == null)
                                ((PELTERIAGroup)aList[i]).SubGroupList = new ArrayList();

                        }
                    }

                    if (!foundParent)
                    {
                        aList.Add(parentAutoSyncGroup);
                    }
                }

                // Runs only when the child was missing. It adds back every original entry not yet
                // listed, including the marker-named groups skipped in the first pass.
                for (int i = 0; i < pelteriaGroupList.Length; i++)
                {
                    if (!aList.Contains(pelteriaGroupList[i]))
                        aList.Add(pelteriaGroupList[i]);
                }
            }

            // The tree is built from the final list. The cast requires every entry to be a
            // PELTERIAGroup.
            GroupHelper.loadTreeView((PELTERIAGroup[])aList.ToArray(typeof(PELTERIAGroup)), tstvGroups);

            // Check states are restored only after the tree is loaded, and still inside
            // BeginUpdate, so the tree is redrawn once at EndUpdate.
            InitSelectedGroupsToSync(fullName);


            tstvGroups.EndUpdate();
            log.Debug("/InitGroups");


        }

        /// <summary>
        /// Returns the first cached user whose database user name matches ignoring case, or null
        /// when none does. userList and each user's DBUserName must be non-null.
        /// </summary>
        private PELTERIAUser GetPELTERIAUserFromCache(PELTERIAUser[] userList,string dbUserName)
        {

            for (int i = 0; i < userList.Length; i++)
            {
                PELTERIAUser user = userList[i];

                if (user.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                {
                    return user;
                }
            }

            return null;
        }

        #endregion

    }
}
