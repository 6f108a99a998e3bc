/*
 * Drives the main form's user-accounts grid and the collapsible panels that show the selected
 * user's sync settings. A change of current cell resolves the grid row to a user through
 * GetSelectedUser and stores it in m_selectedPELTERIAUser. It then calls InitMainFormControls,
 * which refills the panels through the Init* methods; each of these rereads the selected user and
 * looks up that user's database cache with GetDBCache. CreateUsersAccountsDataTable rebuilds the
 * bound table from the configured DB settings, restores the previous row and sort, and gives a
 * failure status to rows whose user cannot be resolved. The opportunity field-mapping link loads
 * field information, shows a mapping dialog and writes the chosen fields back into the sync
 * configuration.
 */
#region Using Directives

#region

using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Security;
using System.Text;
using System.Windows.Forms;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.WinUI.ColumnStyles;

using System.ServiceProcess;
using SHDocVw;

using Norreren.PELTERIA.DBManager;

#endregion

#endregion

namespace Norreren.PELTERIA.WinUI.Forms
{
    public partial class MainForm : BaseForm
    {
        /// <summary>
        /// Opens OpportunityFieldMappingForm to select fields for mapping
        /// </summary>
        private void OnChangeOpportunityFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The UseProfile flag is read before the dialog opens, so the later warning and detach
            // step use the state at the time of the click, even though m_selectedPELTERIAUser is
            // read again below.
            String dbName = GetDBNameForSelectedUser();
            HHCDBSettings settings = GetDBSettingsForSelectedUser();
            bool profileUsed = m_selectedPELTERIAUser.UseProfile;

            DTODBCache cache = m_mainController.GetDBCache(dbName);

            // The progress form stays open only while CreateFieldInfoListDataForUser runs. That
            // call receives the same cache object that is then passed to the mapping dialog.
            ProgressForm.DisplayProgressForm("Loading field information. Please wait...", LayoutType.OneLabel,
                WinUIUtils.getResourceString("msg.fields.loading"), false, "");

            m_mainController.CreateFieldInfoListDataForUser(settings, m_selectedPELTERIAUser.DBUserName, m_selectedPELTERIAUser.DBPassword.getDecryptedText(),
                                                                                  cache, false, m_selectedPELTERIAUser.AccountTypeName);

            ProgressForm.CloseForm();

            // The user is read from the grid again before the dialog is built, so the dialog and
            // the writes that follow use the row that is current now.
            m_selectedPELTERIAUser = GetSelectedUser();
            OpportunityFieldMappingForm fmf = new OpportunityFieldMappingForm(cache,
                                                                              m_selectedPELTERIAUser);
            DialogResult result = fmf.ShowDialog();
            if (result == DialogResult.OK)
            {
                // For a user tied to a profile, saving a mapping detaches the user from that
                // profile, so the user must confirm first. Any answer other than OK returns and
                // leaves the stored mapping unchanged.
                if (profileUsed)
                {
                    if (GlobalUtils.Dialog(ResourceMgr.getResourceString("warn.profile.detached"),
                                           MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                    {
                        return;
                    }
                }

                // The chosen fields are stored on the user object and also in the database's sync
                // configuration. UseProfile is then cleared, and the controller is told the
                // configuration changed under the key "OpportunityFieldMapping".
                DTOOpportunityFieldInfo[] oppFieldInfoList = fmf.GetDTOOpportunityFieldInfoList();
                m_selectedPELTERIAUser.DTOOpportunityFieldInfoList = oppFieldInfoList;
                settings.SyncConfig.setOpportunityFieldInfoList(m_selectedPELTERIAUser.DTOOpportunityFieldInfoList, m_selectedPELTERIAUser);

                if (profileUsed)
                {
                    m_selectedPELTERIAUser.UseProfile = false; // pelteriaUser detaches from profile
                }
                m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("OpportunityFieldMapping"));

            }
            fmf.Dispose();
        }

        /// <summary>
        /// Populates controls with selected PELTERIAUser data
        /// </summary>
        private void OnUserAccounts_CurrentCellChanged(object sender, EventArgs e)
        {
            // With no current row, every panel is disabled and no user is read.
            DataRow drUserInfo = GetCurrentRow();
            if (drUserInfo == null)
            {               
                xpAccountInfo.Enabled = false;
                xpContactsInfo.Enabled = false;
                xpActivitiesInfo.Enabled = false;
                xpNHistoriesInfo.Enabled = false;
                xpMappingInfo.Enabled = false;
                xpOpportunityInfo.Enabled = false;
                xpOpportunityMappingInfo.Enabled = false;
                return;
            }
            xpAccountInfo.Enabled = true;

            // A row whose user cannot be resolved is marked in the grid by
            // SetSyncStatusUserDoesNotExist. That method also disables the panels, including
            // xpAccountInfo, which was enabled just above.
            m_selectedPELTERIAUser = GetSelectedUser();
            if (m_selectedPELTERIAUser == null)
            {
                SetSyncStatusUserDoesNotExist();
                return;
            }

            HHCDBSettings settings = GetDBSettingsForSelectedUser();
            // The profile link shows the profile's name when the user's SyncProfileID matches a
            // profile in the database settings, and the default resource label otherwise.
            // InitUserAccountInfo, reached through InitMainFormControls, can overwrite this text.
            SyncProfile profile = settings.GetSyncProfileByID(m_selectedPELTERIAUser.SyncProfileID);
            if (profile != null)
            {
                llblChangeProfile.Text = profile.Name;
            }
            else
            {
                llblChangeProfile.Text = WinUIUtils.getResourceString("mainform.changeprofile.label");
            }
            
            InitMainFormControls();
        }

        private void SetSyncStatusUserDoesNotExist()
        {
            // The row is found by database name and user name, not by grid position. When no row
            // matches, the method returns without changing the grid or the panels.
            DataRow drUserInfo = FilterTableByDBUser(GetDBNameForSelectedUser(), GetSelectedPELTERIAUserName());
            if (drUserInfo == null)
            {
                return;
            }
            String dbName = (string)drUserInfo["DBName"];
            DTODBCache cache = m_mainController.GetDBCache(dbName);

            // The status separates two failures: no cache for the row's database gives
            // DatabaseNotFound, and a cache that does not contain the user gives UserNotFound.
            // BeginEdit and EndEdit wrap the write into a single edit of the row.
            drUserInfo.BeginEdit();
            if (cache == null)
            {
                drUserInfo["SyncStatus"] = (FakeUserAccountSyncStatus.DatabaseNotFound);
            }
            else
            {
                drUserInfo["SyncStatus"] = (FakeUserAccountSyncStatus.UserNotFound);
            }
            drUserInfo.EndEdit();

            // Unlike DisableXPControls, this only disables the panels and does not collapse them.
            xpAccountInfo.Enabled = false;
            xpContactsInfo.Enabled = false;
            xpActivitiesInfo.Enabled = false;
            xpNHistoriesInfo.Enabled = false;
            xpOpportunityInfo.Enabled = false;
            xpMappingInfo.Enabled = false;
            xpOpportunityMappingInfo.Enabled = false;
        }

        /// <summary>
        /// Both collapsing and expanding rerun InitActivitiesInfo, because that method decides
        /// which controls to add or remove from xpActivitiesInfo.IsExpanded. When there is no data
        /// source, only the expand handler removes the activity controls.
        /// </summary>
        private void OnActivitiesInfo_Collapsed(object sender, EventArgs e)
        {
            if (UserAccountsDataSourceExist())
            {
                InitActivitiesInfo();
            }
        }

        private void OnActivitiesInfo_Expanded(object sender, EventArgs e)
        {
            if (UserAccountsDataSourceExist())
            {
                InitActivitiesInfo();
            }
            else
            {
                RemoveActivitiesControls();
            }
        }

        /// <summary>
        /// The NHistories handlers mirror the activity ones, except that here the collapse handler
        /// removes the controls when no data source exists.
        /// </summary>
        private void OnNHistoriesInfo_Collapsed(object sender, EventArgs e)
        {
            if (UserAccountsDataSourceExist())
            {
                InitNHInfo();
            }
            else
            {
                RemoveNHistoriesControls();
            }
        }

        private void OnNHistoriesInfo_Expanded(object sender, EventArgs e)
        {
            if (UserAccountsDataSourceExist())
            {
                InitNHInfo();
            }
        }

        /// <summary>
        /// The Opportunity handlers follow the NHistories pattern: collapsing without a data source
        /// removes the opportunity controls, and both events otherwise rerun InitOpportunityInfo.
        /// </summary>
        private void OnOpportunityInfo_Collapsed(object sender, EventArgs e)
        {
            if (UserAccountsDataSourceExist())
            {
                InitOpportunityInfo();
            }
            else
            {
                RemoveOpportunityControls();
            }
        }

        private void OnOpportunityInfo_Expanded(object sender, EventArgs e)
        {
            if (UserAccountsDataSourceExist())
            {
                InitOpportunityInfo();
            }
        }

        /// <summary>
        /// Selects the DataGridRow and the DataGridCell that are clicked by a user
        /// </summary>
        private void OnUserAccounts_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a left-button release over a data cell moves the selection. Releases over
            // headers, captions or empty grid space leave the current cell and selection as they
            // are.
            Point p = new Point(e.X, e.Y);
            DataGrid.HitTestInfo hti = dgUserAccounts.HitTest(p);
            if (hti.Type == DataGrid.HitTestType.Cell && e.Button == MouseButtons.Left)
            {
                // Setting CurrentCell raises CurrentCellChanged when the cell differs, which
                // refills the panels for the clicked user. Select then highlights the whole row.
                dgUserAccounts.CurrentCell = new DataGridCell(hti.Row, hti.Column);
                dgUserAccounts.Select(hti.Row);
            }
        }

        private void OnUserAccountsTable_ItemChanged(object sender, ItemChangedEventArgs args)
        {
            // When the bound row list changes, the selection is set back to the user held in
            // m_selectedPELTERIAUser, so the grid keeps pointing at that user.
            if (m_selectedPELTERIAUser != null)
            {
                // This handler is attached to the table's currency manager at the end of
                // CreateUsersAccountsDataTable.
                SetSelectedUser(m_selectedPELTERIAUser);
            }
        }

        /// <summary>
        /// Disable XP controls in MainForm
        /// </summary>
        private void DisableXPControls()
        {
            // All seven panels are disabled, and six of them are collapsed; xpAccountInfo is
            // disabled but stays expanded. InitMainFormControls uses this when no user is selected
            // or no database settings exist.
            xpAccountInfo.Enabled = false;
            xpContactsInfo.Enabled = false;
            xpActivitiesInfo.Enabled = false;
            xpNHistoriesInfo.Enabled = false;
            xpOpportunityInfo.Enabled = false;
            xpMappingInfo.Enabled = false;
            xpOpportunityMappingInfo.Enabled = false;
            xpContactsInfo.Collapse();
            xpActivitiesInfo.Collapse();
            xpNHistoriesInfo.Collapse();
            xpOpportunityInfo.Collapse();
            xpMappingInfo.Collapse();
            xpOpportunityMappingInfo.Collapse();
        }

        /// <summary>
        /// Initializes User Accounts datagrid
        /// </summary>
        private void InitializeUserAccountsDatagrid()
        {
            log.Info("\tInitializeUserAccountsDatagrid");

            // The table style and the data table both read IsSyncSecondaryContactsEnabled, so the
            // column styles and the columns of the bound table are built for the same setting.
            dgUserAccounts.TableStyles.Clear();
            dgUserAccounts.TableStyles.Add(MainFormDgStyle.CreateUserAccountsTableStyle(ConfigurationMgr.IsSyncSecondaryContactsEnabled()));
            CreateUsersAccountsDataTable();

            log.Info("\t/InitializeUserAccountsDatagrid");
        }

        /// <summary>
        /// Initializes variables pertaining to the datagrid's tool tip
        /// </summary>
        private void InitializeDataGridToolTip()
        {
            // Both hit coordinates start at -1, which lies outside any valid row or column index.
            hitRow = -1;
            hitColumn = -1;

            dataGridToolTip = new ToolTip();
            // The tooltip appears after the pointer rests for 200 milliseconds.
            dataGridToolTip.InitialDelay = 200;
        }

        /// <summary>
        /// Create users accounts datatable
        /// </summary>
        private void CreateUsersAccountsDataTable()
        {
            log.Info("\tCreateUsersAccountsDataTable");

            // The current row index and the view's sort are saved before the table is replaced,
            // because the new table comes with its own DefaultView. With no current row (index
            // -1), the saved sort stays empty and is not reapplied.
            int row = dgUserAccounts.CurrentRowIndex;

            String sort = "";
            if (row >= 0)
            {
                sort = m_userAccountsTable.DefaultView.Sort;
            }

            bool isSyncSecondaryContactsEnabled = ConfigurationMgr.IsSyncSecondaryContactsEnabled();
            m_userAccountsTable = MainFormDgStyle.CreateUsersAccountsDataTable(m_mainController.ConfigurationManager.DBSettingsList, isSyncSecondaryContactsEnabled);
            m_userAccountsTable.DefaultView.AllowNew = false;

            // On the first run, the view is sorted by DBUserName before it is bound.
            if (m_isFirstTimeRun)
            {
                m_userAccountsTable.DefaultView.Sort = "[DBUserName]";
            }
            dgUserAccounts.DataSource = m_userAccountsTable.DefaultView;
            dgUserAccounts.Focus();

            // The saved sort is applied to the new view and the saved index is made current again.
            // For example, if row 3 was current under a DBName sort, the new view is sorted by
            // DBName and row 3 is selected. The CurrentCellChanged handler is detached around this
            // step so that restoring the row does not refill every panel.
            if (row >= 0)
            {
                m_userAccountsTable.DefaultView.Sort = sort;
                dgUserAccounts.CurrentCellChanged -= OnUserAccounts_CurrentCellChanged;
                dgUserAccounts.CurrentRowIndex = row;
                dgUserAccounts.CurrentCellChanged += OnUserAccounts_CurrentCellChanged;
            }

            // Mono's grid reports row 0 as current even when the table is empty.
            if (dgUserAccounts.CurrentRowIndex >= 0 && m_userAccountsTable.Rows.Count > 0)
            {
                m_selectedPELTERIAUser = GetSelectedUser();
                dgUserAccounts.Select(dgUserAccounts.CurrentRowIndex);
            }

            // Every row whose PELTERIAUserName cannot be resolved to a user gets a failure status.
            // This is the same rule SetSyncStatusUserDoesNotExist applies to a single row:
            // DatabaseNotFound when the database has no cache, UserNotFound otherwise.
            for (int i = 0; i < m_userAccountsTable.Rows.Count; i++)
            {
                DataRow dataRow = m_userAccountsTable.Rows[i];
                String pelteriaUserName = (string)dataRow["PELTERIAUserName"];
                if (GetSelectedUser(pelteriaUserName) == null)
                {
                    String dbName = (string)dataRow["DBName"];
                    DTODBCache cache = m_mainController.GetDBCache(dbName);

                    dataRow.BeginEdit();
                    if (cache == null)
                    {
                        dataRow["SyncStatus"] = (FakeUserAccountSyncStatus.DatabaseNotFound);
                    }
                    else
                    {
                        dataRow["SyncStatus"] = (FakeUserAccountSyncStatus.UserNotFound);
                    }
                    dataRow.EndEdit();                    
                }
            }

            // The table's currency manager is fetched through the grid's binding context, and
            // ItemChanged is subscribed so that the selection returns to m_selectedPELTERIAUser
            // after the list changes.
            m_dataTableCurrencyManager = ((CurrencyManager)dgUserAccounts.BindingContext[m_userAccountsTable]);
            m_dataTableCurrencyManager.ItemChanged += OnUserAccountsTable_ItemChanged;

            log.Info("\t/CreateUsersAccountsDataTable");
        }

        /// <summary>
        /// When asked, this moves to the first row, then calls the current-cell handler directly
        /// with null arguments, which that handler does not read. Any exception from either step is
        /// caught and discarded.
        /// </summary>
        private void ResetDataGrid(bool selectFirstRow)
        {
            try
            {
                if (selectFirstRow)
                {
                    dgUserAccounts.CurrentRowIndex = 0;
                }
                OnUserAccounts_CurrentCellChanged(null, null);
            }
            catch { }
        }

        /// <summary>
        /// Initializes controls in MainForm
        /// </summary>
        private void InitMainFormControls()
        {
            log.Info("\tInitMainFormControls");

            // RestoreUISettings runs on the first call only, guarded by m_hasFormBeenOpened.
            if (!m_hasFormBeenOpened)
            {
                RestoreUISettings();
                m_hasFormBeenOpened = true;
            }

            // Without a selected user, both account labels are reset to the not-set text and the
            // panels are disabled and collapsed.
            if (IsUserSelected() == false)
            {
                ClearUserAccountInfo();
                DisableXPControls();
                return;
            }

            // m_isReloadGrid requests a one-time rebuild of the grid's table, and the flag is
            // cleared once the rebuild is done.
            if (m_isReloadGrid)
            {
                CreateUsersAccountsDataTable();
                m_isReloadGrid = false;
            }

            // A null or empty DBSettingsList disables the panels. Otherwise all seven panels are
            // enabled and each Init method refills its own panel, each rereading the selected
            // user.
            if (m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
            {
                DisableXPControls();
            }
            else
            {
                xpAccountInfo.Enabled = true;
                xpContactsInfo.Enabled = true;
                xpActivitiesInfo.Enabled = true;
                xpNHistoriesInfo.Enabled = true;
                xpMappingInfo.Enabled = true;
                xpOpportunityInfo.Enabled = true;
                xpOpportunityMappingInfo.Enabled = true;

                InitUserAccountInfo();
                InitContactsInfo();
                InitActivitiesInfo();
                InitNHInfo();
                InitMappingInfo();
                InitOpportunityInfo();
                InitOpportunityMappingInfo();
            }
            // The Activities, NHistories and Opportunity panels are repainted after their Init
            // methods have added or removed controls.
            xpActivitiesInfo.Refresh();
            xpNHistoriesInfo.Refresh();
            xpOpportunityInfo.Refresh();
            SetUpgradeBar();

            log.Info("\t/InitMainFormControls");
        }

        private void ClearUserAccountInfo()
        {
            llblPELTERIAUserInfo.Text = WinUIUtils.getResourceString("text.notset");
            llblDBUserInfo.Text = WinUIUtils.getResourceString("text.notset");
        }

        /// <summary>
        /// Initializes controls values of User Account panel
        /// </summary>
        private void InitUserAccountInfo()
        {
            log.Debug("InitUserAccountInfo");

            try
            {
                // The user is read from the grid again. If it is null, the labels keep their
                // earlier text.
                m_selectedPELTERIAUser = GetSelectedUser();

                if (m_selectedPELTERIAUser == null)
                {
                    return;
                }

                llblPELTERIAUserInfo.Text = m_selectedPELTERIAUser.PELTERIAUserName;
                llblDBUserInfo.Text = m_selectedPELTERIAUser.DBUserName;

                // The change-profile link is enabled only while the user is on a profile.
                llblChangeProfile.Enabled = m_selectedPELTERIAUser.UseProfile;

                // If the user's profile ID no longer resolves to a profile, the user is switched
                // to its own settings in memory (UseProfile set to false) and labelled "Custom".
                // The account type label then comes from the user instead of the profile.
                if (m_selectedPELTERIAUser.UseProfile)
                {
                    HHCDBSettings settings = GetDBSettingsForSelectedUser();
                    SyncProfile profile = settings.GetSyncProfileByID(m_selectedPELTERIAUser.SyncProfileID);
                    if (profile != null)
                    {
                        llblChangeProfile.Text = profile.Name;
                        InitAccountTypeNameText(profile);
                    }
                    else
                    {
                        m_selectedPELTERIAUser.UseProfile = false;
                        llblChangeProfile.Text = "Custom";
                        InitAccountTypeNameText(m_selectedPELTERIAUser);
                    }
                }
                else
                {
                    InitAccountTypeNameText(m_selectedPELTERIAUser);
                    llblChangeProfile.Text = "Custom";
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown in a message and logged, not rethrown, so
                // InitMainFormControls goes on to fill the other panels.
                GlobalUtils.Message(ex.Message);
                log.Error(ex.Message, ex);
            }
            log.Debug("InitUserAccountInfo");
        }

        private void InitAccountTypeNameText(ISyncFilter syncFilter)
        {
            // Both a profile and a user can be passed here as ISyncFilter. Their account type is
            // matched in order against the listed types, and each type gets its own resource key.
            // Any type not listed falls through to the "text.bb.pro" label.
            if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryEntry))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.bb.entry");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryBasic))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.bb.basic");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.WindowsMobileEntry))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.wm.entry");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.WindowsMobileBasic))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.wm.basic");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.WindowsMobilePro))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.wm.pro");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryiPhoneEntry))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPhone.entry");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryiPhoneBasic))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPhone.basic");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryiPhonePro))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPhone.pro");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.ANDROID))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.android");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.iPad))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.iPad");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.PlayBook))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.playbook");
            }
            else if (syncFilter.AccountTypeName.Equals(AccountTypeName.BlackBerryQnx))
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.bb.qnx");
            }
            else
            {
                lblAcountTypeName.Text = WinUIUtils.getResourceString("text.bb.pro");
            }
        }

        /// <summary>
        /// Initializes controls values of Contacts panel
        /// </summary>
        private void InitContactsInfo()
        {
            log.Debug("InitContactsInfo");

            // tbNewContactGroup is cleared first because the group lookups below set it only when
            // a group matches. The auto-sync fallback at the end of the method tests for this
            // empty text.
            m_selectedPELTERIAUser = GetSelectedUser();
            tbNewContactGroup.Text = "";

            if (m_selectedPELTERIAUser == null)
            {
                SetSyncStatusUserDoesNotExist();
                return;
            }

            // With SyncAllContacts, the groups box is disabled, the label is bolded, and the
            // new-contact group's name is looked up by GUID in the database's group tree.
            if (m_selectedPELTERIAUser.SyncAllContacts)
            {
                tbGroups.Enabled = false;
                lblGroups.Text = WinUIUtils.getResourceString("sync.allcontacts");
                lblGroups.Font = new Font(lblGroups.Font, lblGroups.Font.Style | FontStyle.Bold);
                DTODBCache dtodbCache = m_mainController.GetDBCache(GetDBNameForSelectedUser());
                // GetGroupNameFromGuid returns at once for a null group list, which leaves the
                // new-contact box empty.
                GetGroupNameFromGuid(m_selectedPELTERIAUser.GroupForNewContactsGUID, dtodbCache.GroupList);
                // When the new-contact GUID is empty, the box shows the auto-sync name: for a full
                // name F, "-Auto-Sync-PELTERIA-" followed by F.
                if (!IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) || (IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) && m_selectedPELTERIAUser.UseProfile))
                {
                    // An empty new-contact group ID means the auto-sync group "-Auto-Sync-PELTERIA-"
                    // plus the user's full name is shown.
                    if (m_selectedPELTERIAUser.GroupForNewContactsGUID.Equals(""))
                    {
                        tbNewContactGroup.Text = "-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName;
                    }
                }
                else
                {
                    if (m_selectedPELTERIAUser.GroupForNewContactsGUID.Equals(""))
                    {
                        tbNewContactGroup.Text = "-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName;
                    }
                }
                tbGroups.Text = "";
            }
            else
            {
                tbGroups.Enabled = true;
                lblGroups.Text = WinUIUtils.getResourceString("mainform.groups.selected.label");
                lblGroups.Font = new Font(lblGroups.Font, lblGroups.Font.Style);
                String dbName = GetDBNameForSelectedUser();
                // With no database name, the method returns and tbGroups keeps its previous text;
                // only the new-contact box has been cleared.
                if (dbName == null)
                {
                    return;
                }
                DTODBCache dtodbCache = m_mainController.GetDBCache(dbName);
                ArrayList arrayList = new ArrayList();
                // The group tree is walked to collect the names of groups listed in
                // GroupsToSyncGUIDs. The walk also sets tbNewContactGroup when it reaches the
                // new-contact group.
                GetGroupNamesFromGuids(m_selectedPELTERIAUser.GroupsToSyncGUIDs, dtodbCache.GroupList, arrayList);
                // The auto-sync name is added once when any of three cases holds: the account is
                // not native; the account is native with a profile and no group was matched; or
                // the number of names found differs from the number of stored GUIDs. For example,
                // 3 stored GUIDs with only 2 found in the tree adds it as a third line.
                if(!IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) // Non-Native device
                    || (IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) && m_selectedPELTERIAUser.UseProfile && arrayList.Count == 0) // Native device with profile
                    || (arrayList.Count != m_selectedPELTERIAUser.GroupsToSyncGUIDs.Length)) // Group is in sync list but not present
                {
                    if (!arrayList.Contains("-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName))
                    {
                        arrayList.Add("-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName);
                    }
                }
                // Each name ends in CRLF, so the box shows one group per line and ends with a line
                // break.
                StringBuilder strBuilder = new StringBuilder();
                for (int i = 0; i < arrayList.Count; i++)
                {
                    strBuilder.Append(arrayList[i] + "\r\n");
                }
                tbGroups.Text = strBuilder.ToString();
                strBuilder = null;
                // Because && binds tighter than ||, this reads as: not native, or native with a
                // profile, or exactly one listed name. In any of these cases an empty new-contact
                // box falls back to the auto-sync name.
                if (!IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) ||
                    (IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) && m_selectedPELTERIAUser.UseProfile || arrayList.Count == 1))
                {
                    if (tbNewContactGroup.Text.Equals(""))
                    {
                        tbNewContactGroup.Text = "-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName;
                    }
                }
            }
            log.Debug("/InitContactsInfo");
        }

        /// <summary>
        /// Sets guids to group names representations
        /// </summary>
        /// <param name="guids">array of group guids</param>
        /// <param name="groups">actual groups of database that is represented as a tree</param>
        /// <param name="namesList">arraylist to which all names will be added</param>
        private void GetGroupNamesFromGuids(string[] guids, PELTERIAGroup[] groups, ArrayList namesList)
        {
            // The tree is walked depth-first, so names are added in tree order, each parent before
            // its children. Null groups are skipped. A group with an empty ID is never added, but
            // its subgroups are still searched.
            foreach (PELTERIAGroup group in groups)
            {
                if (group != null)
                {
                    if (IsGroupInGuidsList(group.ID, guids) && group.ID != "")
                    {
                        namesList.Add(group.Name);
                        if (group.ID == m_selectedPELTERIAUser.GroupForNewContactsGUID)
                        {
                            tbNewContactGroup.Text = group.Name;
                        }
                    }
                    if (group.SubGroupList != null)
                    {
                        GetGroupNamesFromGuids(guids, ((PELTERIAGroup[])group.SubGroupList.ToArray(typeof(PELTERIAGroup))), namesList);
                    }
                }
            }
            // This check runs after the loop at every level of the recursion. When the stored GUID
            // is empty or equals the bare marker, it replaces whatever group name the loop placed
            // in the new-contact box.
            if (!IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) ||
                    (IsPELTERIAUserAccountNative(m_selectedPELTERIAUser) && m_selectedPELTERIAUser.UseProfile))
            {
                // An empty ID or the bare "-Auto-Sync-PELTERIA-" marker both stand for the auto-sync
                // group. For non-native or profile users it is shown with the user's full name
                // appended.
                if (m_selectedPELTERIAUser.GroupForNewContactsGUID.Equals("") || // was selected no group for new contacts
                    m_selectedPELTERIAUser.GroupForNewContactsGUID.Equals("-Auto-Sync-PELTERIA-")) // was selected auto-sync group for new contacts
                {
                    tbNewContactGroup.Text = "-Auto-Sync-PELTERIA-" + m_selectedPELTERIAUser.FullName;
                }
            }
        }

        /// <summary>
        /// Sets guid to group name representation
        /// </summary>
        /// <param name="guid">group guid</param>
        /// <param name="groups">actual groups of database that is represented as a tree</param>
        private void GetGroupNameFromGuid(string guid, PELTERIAGroup[] groups)
        {
            // A null group array returns with the box unchanged.
            if (groups == null)
            {
                return;
            }
            foreach (PELTERIAGroup group in groups)
            {
                if (group != null)
                {
                    // The search is depth-first. The return ends only the current level, so after
                    // a match in a subtree the parent's loop goes on with the following siblings,
                    // and a later match there would overwrite the box.
                    if (group.ID.Equals(guid))
                    {
                        tbNewContactGroup.Text = group.Name;
                        return;
                    }
                    if (group.SubGroupList != null)
                    {
                        GetGroupNameFromGuid(guid, ((PELTERIAGroup[])group.SubGroupList.ToArray(typeof(PELTERIAGroup))));
                    }
                }
            }
        }

        /// <summary>
        /// Checks if group is in guids list
        /// </summary>
        /// <param name="guid">group guid</param>
        /// <param name="guidList">guids list</param>
        /// <returns></returns>
        private bool IsGroupInGuidsList(string guid, string[] guidList)
        {
            // A null list means no group is listed, so the result is false. The array is copied
            // into an ArrayList whose Contains uses Equals, so the match is an exact,
            // case-sensitive string comparison.
            if (guidList == null)
            {
                return false;
            }
            ArrayList listOfGuids = new ArrayList();
            foreach (string groupId in guidList)
            {
                listOfGuids.Add(groupId);
            }
            if (listOfGuids.Contains(guid))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Initializes controls values of Activities panel
        /// </summary>
        private void InitActivitiesInfo()
        {
            log.Debug("InitActivitiesInfo");

            // As in the other panels, the user is reread, and a user that cannot be resolved is
            // marked in the grid before returning.
            m_selectedPELTERIAUser = GetSelectedUser();

            if (m_selectedPELTERIAUser == null)
            {
                SetSyncStatusUserDoesNotExist();
                return;
            }

            // When activities sync and the panel is expanded, the detail controls are added and
            // filled. When it is collapsed, only tbActivityTypes is removed from the panel.
            if (m_selectedPELTERIAUser.SyncActivities)
            {
                if (xpActivitiesInfo.IsExpanded)
                {
                    AddActivitiesControls();
                    FillScheduledTextBox();
                    FillStartingTextBox();
                    FillEndingTextBox();
                    FillActivityTypesTextBox();
                }
                else
                {
                    xpActivitiesInfo.Controls.Remove(tbActivityTypes);
                }
            }
            else
            {
                // With syncing off, the detail controls are removed. If the panel is expanded,
                // lblSyncing shows the disabled text; if it is collapsed, lblSyncing is removed
                // from the panel.
                RemoveActivitiesControls();

                if (xpActivitiesInfo.IsExpanded)
                {
                    lblSyncing.Visible = true;
                    lblSyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                }
                else
                {
                    xpActivitiesInfo.Controls.Remove(lblSyncing);
                }
            }

            // For Entry accounts, activity sync is forced off on the user object whatever was
            // shown above. The controls are removed and the change link and label are disabled;
            // all other account types have them enabled again.
            if(IsPELTERIAUserAccountEntry(m_selectedPELTERIAUser))
            {
                m_selectedPELTERIAUser.SyncActivities = false;
                if (xpAccountInfo.IsExpanded)
                {
                    lblSyncing.Visible = true;
                    lblSyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                }
                RemoveActivitiesControls();
                llblActivitiesChange.Enabled = false;
                lblSyncing.Enabled = false;
            }
            else
            {
                llblActivitiesChange.Enabled = true;
                lblSyncing.Enabled = true;
            }
            
            log.Debug("/InitActivitiesInfo");
        }

        /// <summary>
        /// Fills Activity Scheduled textbox representation
        /// </summary>
        private void FillScheduledTextBox()
        {
            // Finds the list entry whose EnumValue equals the user's SyncActivitiesFor cast to
            // int, and shows that entry's Data text. With no match the box keeps its previous
            // text; with several matches the last one wins.
            ArrayList arrayList = ResourceUtils.createScheduledForList();
            int enumValue = (int)m_selectedPELTERIAUser.SyncActivitiesFor;
            for (int i = 0; i < arrayList.Count; i++)
            {
                if (((EnumeratedDataSource)arrayList[i]).EnumValue.Equals(enumValue))
                {
                    tbScheduled.Text = ((EnumeratedDataSource)arrayList[i]).Data;
                }
            }
        }

        /// <summary>
        /// Fills Activity Starting date textbox representation
        /// </summary>
        private void FillStartingTextBox()
        {
            // Same lookup as the scheduled box, keyed on SyncActivitiesStarting.
            ArrayList arrayList = ResourceUtils.createActivityStartingList();
            int enumValue = (int)m_selectedPELTERIAUser.SyncActivitiesStarting;
            for (int i = 0; i < arrayList.Count; i++)
            {
                if (((EnumeratedDataSource)arrayList[i]).EnumValue.Equals(enumValue))
                {
                    tbStarting.Text = ((EnumeratedDataSource)arrayList[i]).Data;
                }
            }
        }

        /// <summary>
        /// Fills Activity Ending date textbox representation
        /// </summary>
        private void FillEndingTextBox()
        {
            // Same lookup again, keyed on SyncActivitiesEnding.
            ArrayList arrayList = ResourceUtils.createActivityEndingList();
            int enumValue = (int)m_selectedPELTERIAUser.SyncActivitiesEnding;
            for (int i = 0; i < arrayList.Count; i++)
            {
                if (((EnumeratedDataSource)arrayList[i]).EnumValue.Equals(enumValue))
                {
                    tbEnding.Text = ((EnumeratedDataSource)arrayList[i]).Data;
                }
            }
        }

        /// <summary>
        /// Fills Activity Types textbox representation
        /// </summary>
        private void FillActivityTypesTextBox()
        {
            // A stored list is shown with each entry's string form on its own line. When no list
            // is stored and activities sync, the defaults from the database cache are computed and
            // saved on the user before being shown, so later calls take this first branch.
            if (m_selectedPELTERIAUser.ActivityTypesToSync != null)
            {
                StringBuilder strBuilder = new StringBuilder();
                for (int i = 0; i < m_selectedPELTERIAUser.ActivityTypesToSync.Length; i++)
                {
                    strBuilder.Append(m_selectedPELTERIAUser.ActivityTypesToSync[i] + "\r\n");
                }
                tbActivityTypes.Text = strBuilder.ToString();
                strBuilder = null;
            }
            else
            {
                if (m_selectedPELTERIAUser.SyncActivities)
                {
                    String dbName = GetDBNameForSelectedUser();
                    
                    // With no database name, the box keeps its previous text and no defaults are
                    // saved.
                    if (dbName == null)
                    {
                        return;
                    }
                    DTODBCache dtodbCache = m_mainController.GetDBCache(dbName);
                    m_selectedPELTERIAUser.ActivityTypesToSync = GetDefaultActivityTypes(dtodbCache.ActivityTypeList);
                    StringBuilder strBuilder = new StringBuilder();
                    for (int i = 0; i < m_selectedPELTERIAUser.ActivityTypesToSync.Length; i++)
                    {
                        strBuilder.Append(m_selectedPELTERIAUser.ActivityTypesToSync[i] + "\r\n");
                    }
                    tbActivityTypes.Text = strBuilder.ToString();
                    strBuilder = null;
                }
            }
        }

        /// <summary>
        /// Gets default activity types
        /// </summary>
        /// <param name="pelteriaActivityTypes">all Activity Types</param>
        /// <returns>array of dafault Activity Types</returns>
        private PELTERIAActivityType[] GetDefaultActivityTypes(PELTERIAActivityType[] pelteriaActivityTypes)
        {
            // Keeps the types for which IsDefaultType returns true for their own ActivityTypeId. A
            // null input or no matches gives an empty array, not null.
            ArrayList defaultActTypes = new ArrayList();
            if (pelteriaActivityTypes != null)
            {
                foreach (PELTERIAActivityType pelteriaActivityType in pelteriaActivityTypes)
                {
                    if (pelteriaActivityType != null)
                    {
                        if (pelteriaActivityType.IsDefaultType(pelteriaActivityType.ActivityTypeId))
                        {
                            defaultActTypes.Add(pelteriaActivityType);
                        }
                    }
                }
            }
            return (PELTERIAActivityType[])defaultActTypes.ToArray(typeof(PELTERIAActivityType));
        }

        private PELTERIAProcess[] GetDefaultProcesses(PELTERIAProcess[] pelteriaProcesses)
        {
            // Unlike the activity version, every non-null process is kept. The result is a new
            // array without null entries, and it is empty for a null input.
            ArrayList defaultActTypes = new ArrayList();
            if (pelteriaProcesses != null)
            {
                foreach (PELTERIAProcess pelteriaProcess in pelteriaProcesses)
                {
                    if (pelteriaProcess != null)
                    {
                        defaultActTypes.Add(pelteriaProcess);
                    }
                }
            }
            return (PELTERIAProcess[])defaultActTypes.ToArray(typeof(PELTERIAProcess));
        }

        /// <summary>
        /// Fills Processes textbox representation
        /// </summary>
        private void FillProcessesTextBox()
        {
            // Same pattern as the activity types, driven by SyncOpportunities. The defaults saved
            // on the user are every non-null process in the database cache.
            if (m_selectedPELTERIAUser.ProcessesToSync != null)
            {
                StringBuilder strBuilder = new StringBuilder();
                for (int i = 0; i < m_selectedPELTERIAUser.ProcessesToSync.Length; i++)
                {
                    strBuilder.Append(m_selectedPELTERIAUser.ProcessesToSync[i] + "\r\n");
                }
                tbProcesses.Text = strBuilder.ToString();
                strBuilder = null;
            }
            else
            {
                if (m_selectedPELTERIAUser.SyncOpportunities)
                {
                    String dbName = GetDBNameForSelectedUser();
                    
                    if (dbName == null)
                    {
                        return;
                    }
                    DTODBCache dtodbCache = m_mainController.GetDBCache(dbName);
                    m_selectedPELTERIAUser.ProcessesToSync = GetDefaultProcesses(dtodbCache.ProcessList);
                    StringBuilder strBuilder = new StringBuilder();
                    for (int i = 0; i < m_selectedPELTERIAUser.ProcessesToSync.Length; i++)
                    {
                        strBuilder.Append(m_selectedPELTERIAUser.ProcessesToSync[i] + "\r\n");
                    }
                    tbProcesses.Text = strBuilder.ToString();
                    strBuilder = null;
                }
            }
        }

        /// <summary>
        /// Fills Statuses textbox representation
        /// </summary>
        private void FillStatusesTextBox()
        {
            // When no statuses are stored and opportunities sync, the box shows the literal "Open"
            // and nothing is saved on the user, so each call takes this branch again.
            if (m_selectedPELTERIAUser.StatusesToSync != null)
            {
                StringBuilder strBuilder = new StringBuilder();
                for (int i = 0; i < m_selectedPELTERIAUser.StatusesToSync.Length; i++)
                {
                    strBuilder.Append(m_selectedPELTERIAUser.StatusesToSync[i] + "\r\n");
                }
                tbStatuses.Text = strBuilder.ToString();
                strBuilder = null;
            }
            else
            {
                if (m_selectedPELTERIAUser.SyncOpportunities)
                {
                    String dbName = GetDBNameForSelectedUser();
                    
                    if (dbName == null)
                    {
                        return;
                    }
                    m_mainController.GetDBCache(dbName);
                    tbStatuses.Text = "Open";
                }
            }
        }
    }
}
