/*
 * Drives a multi-page dialog that configures a sync user or a sync profile for one database, and
 * works both as a step-by-step wizard and as a single settings dialog. DoNext fills the controls
 * of the coming page from Controller.Data and the database cache, and may pick a different
 * NextStateId so that pages are skipped by account type or when a profile is used. DoBack and
 * DoFinish handle the same skips in the other direction. ActivateWizardView shows the panel for a
 * state, and ValidateCurrentViewData checks it. GetWizardData then copies every control back into
 * the filter held in Controller.Data and registers it with the selected database setting. All of
 * them share Controller.CurrentState, cbUseProfile, lbActDatabases and the m_ permission and
 * account fields.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Norreren.ControlLib;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Microsoft.Win32;
using Norreren.Logging;
using System.Collections;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.DBManager;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Wizards UI guides users through an ordered set of steps (one per control) leading to completion of a task.
	/// </summary>
	public partial class UserWizardForm : BaseWizardForm
	{
		#region UserWizardForm Methods

		/// <summary>
		/// Runs before leaving the current page. Each block keys on Controller.CurrentState.ID, the
		/// page being left. State 0 is the database page, 1 the database account, 2 the sync
		/// account, 3 contacts, 4 activities, 5 notes/history, 6 field mapping, 7 opportunities and
		/// 8 opportunity field mapping. The blocks prepare the controls of later pages and may set
		/// NextStateId before base.DoNext or GotoState moves on.
		/// </summary>
		protected override void DoNext()
		{
			DTODBCache tmpCache = null;
			pnlWizardBanner.Visible = true;
			lblWizardStepName.Visible = true;

			// The database page checks the admin login first. Only after that does it fill the
			// database, activity and user controls that later pages read.
			if (Controller.CurrentState.ID == 0)
			{
				// [validation] Validate the information is correct.
				if (!LoadDBCache())
				{
					// [error message] When the validation information error, popup a message dialog for user.
					string adminErrorMessage = "";
					// An empty message from LoadDBCache falls back to the generic wrong-login
					// text.
					if (errorMessageLoadDBCache.Equals(""))
					{
                        adminErrorMessage = WinUIUtils.getResourceString("warn.settings.login.incorrect");
                    }
					else
					{
						adminErrorMessage = errorMessageLoadDBCache;
					}
					FormValidator.ControlValidator hasValueValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
					// initialize ControlValidator with a validation method
					Norreren.PELTERIA.Shared.GlobalUtils.Message(adminErrorMessage, MessageBoxIcon.Error);
					// Both admin fields are marked because the failure cannot be tied to one of
					// them. Returning here skips base.DoNext, so the wizard stays on the database
					// page.
					this.epDialogErrorProvider.SetError(tbDBAdmin, adminErrorMessage);
					this.epDialogErrorProvider.SetError(tbAdminPassword, adminErrorMessage);
					return;
				}
				else
				{
					// [error message] If the validation correct, clear the error message.
					this.epDialogErrorProvider.SetError(tbDBAdmin, "");
					this.epDialogErrorProvider.SetError(tbAdminPassword, "");
				}
				// A database entered by file name is added to the list and selected if it is not
				// already listed, so the list always has an entry for the current setting.
				string dbFile = ((DTOUserWizardData)Controller.Data).CurrentDBSetting.DatabaseFileName;
				// [DB_Data_file]
				if (!DatabaseExistInListBox(dbFile))
				{
					lbActDatabases.Items.Add(((DTOUserWizardData)Controller.Data).CurrentDBSetting);
					lbActDatabases.Enabled = true;
					lbActDatabases.Sorted = true;
					lbActDatabases.SelectedItem = ((DTOUserWizardData)Controller.Data).CurrentDBSetting;
				}
				// The data object is set to follow the list selection, so later pages and
				// GetWizardData work on the listed setting object.
				if (lbActDatabases.SelectedItem != null)
				{
					((DTOUserWizardData)Controller.Data).CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
				}
				// The two radio buttons stand for the filter's single SyncAllContacts flag.
				if (((DTOUserWizardData)Controller.Data).CurrentFilter.SyncAllContacts)
				{
					rbSyncAllContacts.Checked = true;
				}
				else
				{
					rbSyncContactsInGroups.Checked = true;
				}

				cbSyncActivities.Checked = ((DTOUserWizardData)Controller.Data).CurrentFilter.SyncActivities;
				cmbScheduled.SelectedValue = (int)((DTOUserWizardData)Controller.Data).CurrentFilter.SyncActivitiesFor;
				cmbStarting.SelectedValue = (int)((DTOUserWizardData)Controller.Data).CurrentFilter.SyncActivitiesStarting;
				cmbEnding.SelectedValue = (int)((DTOUserWizardData)Controller.Data).CurrentFilter.SyncActivitiesEnding;
				cbSyncClearedActivities.Checked = ((DTOUserWizardData)Controller.Data).CurrentFilter.SyncClearedActivities;

				// Notes/history sync counts as off only when both counts are zeroOption. For
				// example, NumberHToSync at zeroOption with NumberNToSync at any other value still
				// checks the box.
				if (((DTOUserWizardData)Controller.Data).CurrentFilter.NumberHToSync.Equals(NumberHToSync.zeroOption) &&
					((DTOUserWizardData)Controller.Data).CurrentFilter.NumberNToSync.Equals(NumberNToSync.zeroOption))
				{
					cbSyncNH.Checked = false;
				}
				else
				{
					cbSyncNH.Checked = true;
				}
				// When the box is unchecked, the combos show value 1 instead of the stored zero,
				// so re-checking the box starts from a usable count.
				cmbNumberHToSync.SelectedValue = cbSyncNH.Checked ? (int)((DTOUserWizardData)Controller.Data).CurrentFilter.NumberHToSync : 1;
				cmbNumberNToSync.SelectedValue = cbSyncNH.Checked ? (int)((DTOUserWizardData)Controller.Data).CurrentFilter.NumberNToSync : 1;
				cbSyncOpportunities.Checked = ((DTOUserWizardData)Controller.Data).CurrentFilter.SyncOpportunities;

				//check for Users in the Database
				lbUsers.Enabled = true;
				// The list is cleared before the cache users are added again, so returning to this
				// page does not duplicate entries.
				lbUsers.Items.Clear();

				tmpCache = GetDatabaseCache();
				for (int i = 0; i < tmpCache.UserList.Length; i++)
				{
					lbUsers.Items.Add(tmpCache.UserList[i]);
					lbUsers.DrawItem += new DrawItemEventHandler(OnUsers_DrawItem);
				}
				lbUsers.DisplayMember = "DBUserName";
				lbUsers.Sorted = true;

				// When the sorted list has no selection, the first user becomes the default.
				if (lbUsers.SelectedItem == null)
				{
					lbUsers.SelectedIndex = 0;
				}

				lbActDatabases.Visible = true;
				lblDBName.Visible = true;
				// These are fixed pixel positions for the database controls once the database list
				// is shown.
				int yTab = 236;
				ChangeDBControlsLocation(yTab);
				btnAddDatabase.Location = new Point(472, 82);
				// The label says "last used" when the list is empty and "selected" otherwise.
				if (lbActDatabases.Items.Count == 0)
				{
					lblActDbName.Text = WinUIUtils.getResourceString("userwizard.text.lastdbused");
				}
				else
				{
					lblActDbName.Text = WinUIUtils.getResourceString("userwizard.text.selecteddb");
				}
				log.Debug("/InitActivitiesPanelControls");
			}
			// Leaving the database account page loads the profiles of the selected database into
			// the profile combo.
			if (Controller.CurrentState.ID == 1)
			{
				cmbProfile.DataSource = ((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList;
				cmbProfile.DisplayMember = "Name";
				// Only a user filter with a non-empty SyncProfileID has a profile to preselect. A
				// SyncProfile filter or a detached user leaves the combo's default selection.
				if (((DTOUserWizardData)Controller.Data).CurrentFilter is PELTERIAUser &&
					((PELTERIAUser)((DTOUserWizardData)Controller.Data).CurrentFilter).SyncProfileID.Length != 0)
				{
					string syncProfileID = ((PELTERIAUser)((DTOUserWizardData)Controller.Data).CurrentFilter).SyncProfileID;
					cmbProfile.SelectedItem = ((DTOUserWizardData)Controller.Data).CurrentDBSetting.GetSyncProfileByID(syncProfileID);
				}
			}

			// Leaving the sync account page builds the group, activity type, notes/history type
			// and process choices for the user named in tbDBUserName. If no cached user has that
			// name, these choices are not initialized.
			if (Controller.CurrentState.ID == 2)
			{
				tmpCache = GetDatabaseCache();
				PELTERIAUser newCurrentFilter = GetPELTERIAUserFromCache(tmpCache.UserList, tbDBUserName.Text);
				// GetPELTERIAUserFromCache gives null when the name is not found, so the Init
				// calls are skipped in that case.
				if (newCurrentFilter != null)
				{
					InitGroups(tmpCache.GroupList, newCurrentFilter.FullName);
					InitActivityTypes(tmpCache.ActivityTypeList, newCurrentFilter.ActivityTypesToSync);
					InitNHTypes(tmpCache.NHTypeList, newCurrentFilter.NHTypesToSync);
					InitProcesses(tmpCache.ProcessList, newCurrentFilter.ProcessesToSync);
				}
				// NextStateId -1 marks the profile shortcut, which DoFinish checks to finish
				// without the remaining pages.
				if (IsInWizardMode)
				{
					rbSyncAllContacts.Checked = true;
					if (cbUseProfile.Checked)
					{
						Controller.CurrentState.NextStateId = -1;
					}
				}
			}

			// Entry accounts go from contacts straight to field mapping (6), skipping activities
			// and notes/history. Other accounts continue to activities (4).
			if (Controller.CurrentState.ID == 3)
			{
				if (IsAccountEntry(m_accountTypeName))
				{
					Controller.CurrentState.NextStateId = 6;
					InitMappingInfoPane();
				}
				else
				{
					Controller.CurrentState.NextStateId = 4;
				}
			}
			// Basic accounts go from activities to field mapping (6), skipping notes/history.
			// Other accounts continue to notes/history (5).
			if (Controller.CurrentState.ID == 4)
			{
				if (IsAccountBasic(m_accountTypeName))
				{
					Controller.CurrentState.NextStateId = 6;
					InitMappingInfoPane();
				}
				else
				{
					Controller.CurrentState.NextStateId = 5;
				}
			}
			// Notes/history is the last page before field mapping for the remaining accounts, so
			// the mapping pane is prepared here.
			if (Controller.CurrentState.ID == 5)
			{
				InitMappingInfoPane();
			}
			// Leaving the opportunities page prepares the opportunity field mapping shown on page
			// 8.
			if (Controller.CurrentState.ID == 7)
			{
				InitOpportunityMappingInfoPane();
			}

			DTOUserWizardData dtDataIReallyWants = (DTOUserWizardData)Controller.Data;
			// In wizard mode the filter stays a SyncProfile until the account page is passed
			// without a profile; it is swapped for a fresh PELTERIAUser here so the later pages and
			// GetWizardData fill in a user record instead of changing the profile.
			if (!cbUseProfile.Checked && Controller.CurrentState.ID == 2 && IsInWizardMode
				&& !(dtDataIReallyWants.CurrentFilter is PELTERIAUser))
			{
				// in wizard mode, currentFilter will be a syncProfile untill the user enters a name
				dtDataIReallyWants.CurrentFilter = new PELTERIAUser();
			}

			// With a profile on the sync account page in wizard mode, the wizard jumps to field
			// mapping (6) and the filter becomes the chosen SyncProfile. Outside wizard mode this
			// case neither jumps nor calls base.DoNext.
			if (cbUseProfile.Checked && Controller.CurrentState.ID == 2)
			{
				if (IsInWizardMode)
				{
					Controller.GotoState(6);
					dtDataIReallyWants.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
					dtDataIReallyWants.CurrentFilter = (SyncProfile)cmbProfile.SelectedValue;
				}
			}
			else
			{
				// Every other case lets the base form move to the state chosen above.
				base.DoNext();
			}
		}

		/// <summary>
		/// Handles Back from the last page (8) in wizard mode. A profile user returns to the
		/// database account page (1). Without a profile, a basic account returns to activities (4)
		/// and an entry account returns to contacts (3), mirroring the skips in DoNext. The profile
		/// check comes first, so a basic account that uses a profile goes to 1.
		/// </summary>
		protected override void DoBack()
		{
			if (cbUseProfile.Checked && Controller.CurrentState.ID == 8)
			{
				if (IsInWizardMode)
				{
					SetViewState(1);
				}
			}
			else if (IsAccountBasic(m_accountTypeName) && !cbUseProfile.Checked && Controller.CurrentState.ID == 8)
			{
				if (IsInWizardMode)
				{
					SetViewState(4);
				}
			}
			else if (IsAccountEntry(m_accountTypeName) && !cbUseProfile.Checked && Controller.CurrentState.ID == 8)
			{
				if (IsInWizardMode)
				{
					SetViewState(3);
				}
			}
			else
			{
				// All other pages, and these cases outside wizard mode, use the base form's Back
				// handling.
				base.DoBack();
			}
		}

		/// <summary>
		/// Dialog mode finishes at once. In wizard mode, finishing is allowed either through the
		/// profile shortcut or from the last page (8).
		/// </summary>
		protected override void DoFinish()
		{
			if (!IsInWizardMode)
			{
				base.DoFinish();
				return;
			}

			// If a profile has been selected, skip the password and filter pages.
			// No viewstate is set on NExt since they are expecting to go to 6 but 
			// going to -1 instead.
			// Because of this the dataValidateText is still set based on viewstate 0.
			// in the base dependant on these values we also need to skip the validation.
			// This explains why the "bad" placement of this validation is here.
			if (cbUseProfile.Checked && Controller.CurrentState.NextStateId == -1)
			{
				// The IsInWizardMode checks inside this branch always hold, because dialog mode
				// has already returned above.
				bool isValid = true;
				if (IsInWizardMode)
				{
					isValid = ValidatePELTERIAAccountData();
				}
				if (isValid)
				{
					if (IsInWizardMode)
					{
						//Get new set of group, accountname, profiles, usersdata
						DTOUserWizardData data = (DTOUserWizardData)Controller.Data;
						// The profile shortcut never passes through GetWizardData's user branch,
						// so the selected database and profile are put into the data object here
						// before the base form finishes.
						data.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
						data.CurrentFilter = (SyncProfile)cmbProfile.SelectedValue;
					}
					base.DoFinish();
				}
				else
				{
					// A failed account validation keeps the wizard open without finishing.
					return;
				}
			}

			// In wizard mode, finishing without the profile shortcut is accepted only from page 8.
			if (Controller.CurrentState.ID == 8 || !IsInWizardMode)
			{
				base.DoFinish();
			}
		}

		/// <summary>
		/// Every panel is filled from the same data object whether or not it will be shown.
		/// </summary>
		protected override void InitializeView(object Data)
		{
			DTOUserWizardData TmpData = (DTOUserWizardData)Data;
			InitDatabasePanelControls(TmpData);
			InitDBAccountPanelControls(TmpData);
			InitPELTERIAAccountPanelControls(TmpData);
			InitContactsPanelControls(TmpData);
			InitActivitiesPanelControls(TmpData);
			InitNotesHistoryPanelControls(TmpData);
			InitOpportunityPanelControls(TmpData);
			// In dialog mode the existing filter's permission flags are kept in fields, so
			// GetWizardData writes them back unchanged unless they are edited. In wizard mode
			// these fields are not loaded here.
			if (!IsInWizardMode)
			{
				ISyncFilter syncFilter = TmpData.CurrentFilter;
				m_OneWaySync = syncFilter.OneWaySync;
				m_AllowExport = syncFilter.AllowExport;
				m_AllowImport = syncFilter.AllowImport;
				m_AllowCalendarExport = syncFilter.AllowCalendarExport;
				m_AllowSendAllData = syncFilter.AllowSendAllData;
			}
		}

		/// <summary>
		/// Shows the panel for a state and sets the buttons. Wizard mode shows Back/Next and ends
		/// with Finish on page 8. Dialog mode shows a single OK button with Back disabled.
		/// </summary>
		protected override void ActivateWizardView(int state)
		{
			pnlWizardBanner.Visible = true;
			lblWizardStepName.Visible = true;
			// The database page has its own button setup. In wizard mode Back is disabled, and the
			// add-database and help links are shown. In dialog mode the login test button is shown
			// and IsChangedDBAdminLogin is set to true.
			if (state == 0)
			{
				if (IsInWizardMode)
				{
					btnBack.Enabled = false;
					btnOKNext.Enabled = true;
					btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.next");
					btnAddDatabase.Visible = true;
					llblAdminInfoHelp.Visible = true;
					btnTestActLogin.Visible = false;
					IsChangedDBAdminLogin = false;
				}
				else
				{
					btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.ok");
					btnAddDatabase.Visible = false;
					llblAdminInfoHelp.Visible = false;
					btnTestActLogin.Visible = true;
					IsChangedDBAdminLogin = true;
				}
				pnlAddDatabase.BringToFront();
				return;
			}
			// On the later wizard pages Next starts disabled and Back is enabled.
			if (IsInWizardMode)
			{
				btnBack.Enabled = true;
				btnBack.Visible = true;
				btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.next");
				btnOKNext.Enabled = false;
			}
			else
			{
				btnBack.Enabled = false;
				btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.ok");
			}
			if (state == 1)
			{
				pnlDBAccount.BringToFront();
				return;
			}
			if (state == 2)
			{
				pnlPELTERIAAccount.BringToFront();
				return;
			}
			if (state == 3)
			{
				pnlContacts.BringToFront();
				return;
			}
			if (state == 4)
			{
				pnlActivities.BringToFront();
				return;
			}
			if (state == 5)
			{
				pnlNotesHistory.BringToFront();
				return;
			}
			if (state == 6)
			{
				pnlFieldMapping.BringToFront();
				return;
			}
			if (state == 7)
			{
				pnlOpportunities.BringToFront();
				return;
			}
			// Page 8 is the last one, so in wizard mode the Next button reads Finish.
			if (state == 8)
			{
				if (IsInWizardMode)
				{
					btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.finish");
				}
				pnlOppFieldMapping.BringToFront();
				return;
			}
		}

		protected override string WizardAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("warn.uwizard.aborted"); }
		}

		protected override string DialogAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("warn.uwizard.dialog.aborted"); }
		}

		/// <summary>
		/// Each page has its own validator. Page 6, page 8 and any other value have none and pass.
		/// </summary>
		protected override bool ValidateCurrentViewData(int viewState)
		{
			if (viewState == 0)
			{
				return ValidateDatabaseData();
			}

			if (viewState == 1)
			{
				return ValidateDBAccountData();
			}

			if (viewState == 2)
			{
				return ValidatePELTERIAAccountData();
			}

			if (viewState == 3)
			{
				return ValidateContactsData();
			}

			if (viewState == 4)
			{
				return ValidateActivitiesData();
			}

			if (viewState == 5)
			{
				return ValidateNHData();
			}

			if (viewState == 7)
			{
				return ValidateOpportunitiesData();
			}
			return true;
		}

		/// <summary>
		/// Writes the dialog's controls into Controller.Data and returns it. The filter is updated
		/// from the controls only in dialog mode or when no profile is used. In wizard mode with a
		/// profile, the SyncProfile set by DoNext or DoFinish is used as it is and turned into a
		/// user at the end.
		/// </summary>
		protected override object GetWizardData()
		{
			log.Debug("GetWizardData");
			DTOUserWizardData WizardData = (DTOUserWizardData)Controller.Data;

			//at first getDTO
			ISyncFilter syncFilter = WizardData.CurrentFilter;
			MainController theMainController = ((UserWizardController)Controller).GetMainController();
			PELTERIAAppSettingsMUP pelteriaAppSettings = (PELTERIAAppSettingsMUP)(theMainController.ConfigurationManager.AppSettings);
			// Set the information what the group and user need to synchronize.
			// if the user choice is not wizard or not using the profile.
			if (!IsInWizardMode || !cbUseProfile.Checked)
			{
				// User filters get the account, permission and login fields. Profile filters skip
				// them and only receive the shared sync settings below.
				if (syncFilter is PELTERIAUser)
				{
					// If the user moved to another database, their record is removed from the old
					// setting before the new one is taken. The old record is found by DBUserName
					// in the old database's cache.
					if (WizardData.CurrentDBSetting != null)
					{
						// Chekc if the user has change the actDB within the wizard.
						if (!WizardData.CurrentDBSetting.CurrentDatabase.Equals(((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase))
						{
							// if changed the actDB in the wizard Get the Last PELTERIAUser
							MainController theController = ((UserWizardController)Controller).GetMainController();
							DTODBCache lastDTODBCache = theController.GetDBCache(WizardData.CurrentDBSetting.CurrentDatabase);
							PELTERIAUser lastPELTERIAUser = GetPELTERIAUserFromCache(lastDTODBCache.UserList, ((PELTERIAUser)WizardData.CurrentFilter).DBUserName);
							// Get the PELTERIAUserName from the Database
							if (lastPELTERIAUser.PELTERIAUserName.Equals(""))
							{
								lastPELTERIAUser.PELTERIAUserName = WizardData.CurrentDBSetting.GetPELTERIAUserName(lastPELTERIAUser, WizardData.CurrentDBSetting);
							}
							WizardData.CurrentDBSetting.RemovePELTERIAUser(lastPELTERIAUser, lastPELTERIAUser.PELTERIAUserName);
						}
						WizardData.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
					}
					// The ID and full name come from the cached user whose database login matches
					// tbDBUserName.
					PELTERIAUser pelteriaUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, tbDBUserName.Text);
					if (pelteriaUser != null)
					{
						((PELTERIAUser)syncFilter).ID = pelteriaUser.ID;
						((PELTERIAUser)syncFilter).FullName = pelteriaUser.FullName;
					}
					// A user whose calendar users were never chosen (AdvancedCalendarForm, which
					// preselects the user) syncs the activities of the user itself.
					if (syncFilter.UserInfoList == null || syncFilter.UserInfoList.Length == 0)
					{
						// With no calendar users chosen, the list defaults to the user itself.
						DBUserInfo ownUserInfo = new DBUserInfo();
						ownUserInfo.UserID = pelteriaUser.ID;
						ownUserInfo.UserName = pelteriaUser.FullName;
						syncFilter.UserInfoList = new DBUserInfo[] { ownUserInfo };
					}
					syncFilter.AccountTypeName = m_accountTypeName;
					syncFilter.SecurityPurchased = m_securityPurchased;
					((PELTERIAUser)syncFilter).PELTERIAUserName = tbPELTERIAUserName.Text.TrimStart();
					((PELTERIAUser)syncFilter).PELTERIAPassword = new Password(tbPELTERIAPassword.Text);
					bool wasUsingProfile = ((PELTERIAUser)syncFilter).UseProfile;
					((PELTERIAUser)syncFilter).UseProfile = cbUseProfile.Checked;
					((PELTERIAUser)syncFilter).OneWaySync = m_OneWaySync;
					// With security purchased and the password setting on, export and calendar
					// export are forced off whatever the dialog held. Import and send-all-data are
					// always copied.
					if (((PELTERIAUser)syncFilter).SecurityPurchased && pelteriaAppSettings.UsePassword)
					{
						((PELTERIAUser)syncFilter).AllowExport = false;
					}
					else
					{
						((PELTERIAUser)syncFilter).AllowExport = m_AllowExport;
					}

					((PELTERIAUser)syncFilter).AllowImport = m_AllowImport;
					((PELTERIAUser)syncFilter).AllowSendAllData = m_AllowSendAllData;
					if (((PELTERIAUser)syncFilter).SecurityPurchased && pelteriaAppSettings.UsePassword)
					{
						((PELTERIAUser)syncFilter).AllowCalendarExport = false;
					}
					else
					{
						((PELTERIAUser)syncFilter).AllowCalendarExport = m_AllowCalendarExport;
					}
					((PELTERIAUser)syncFilter).IsOneWaySyncChanged = m_isOneWaySyncChanged;
					((PELTERIAUser)syncFilter).IsAllowExportChanged = m_isAllowExportChanged;
					((PELTERIAUser)syncFilter).IsAllowImportChanged = m_isAllowImportChanged;
					((PELTERIAUser)syncFilter).IsAllowCalendarExportChanged = m_isAllowCalendarExportChanged;
					((PELTERIAUser)syncFilter).IsAllowSendAllDataChanged = m_isAllowSendAllDataChanged;
					((PELTERIAUser)syncFilter).PELTERIAPlusType = m_pelteriaPlusType;

					// Unticking the profile for a user that had one asks for confirmation. Cancel
					// closes the dialog with Cancel and returns the data with the fields above
					// already written, but without the group and activity settings and without
					// re-registering the user.
					if (wasUsingProfile && !cbUseProfile.Checked &&
						Norreren.PELTERIA.Shared.GlobalUtils.Dialog(ResourceMgr.getResourceString("warn.profile.detached"), MessageBoxButtons.OKCancel,
						 MessageBoxIcon.Warning) != DialogResult.OK)
					{
						DialogResult = DialogResult.Cancel;
						return WizardData;
					}
					// A user that keeps the profile stores the profile's ID. A detached user
					// stores an empty ID, which the profile preselection in DoNext reads as no
					// profile.
					if (cbUseProfile.Checked)
					{
						if ((SyncProfile)cmbProfile.SelectedValue != null)
						{
							((PELTERIAUser)syncFilter).SyncProfileID = ((SyncProfile)cmbProfile.SelectedValue).ID;
						}
					}
					else
					{
						((PELTERIAUser)syncFilter).SyncProfileID = String.Empty;
					}
					((PELTERIAUser)syncFilter).DBUserName = tbDBUserName.Text;
					((PELTERIAUser)syncFilter).DBPassword = new Password(tbDBPassword.Text);
					((PELTERIAUser)syncFilter).SyncPrivateContacts = cbPrivateContacts.Checked;
					((PELTERIAUser)syncFilter).SyncSecondaryContacts = cbSecondaryContacts.Checked;
				}
				// The flag is reset first, so it is true only when the all-contacts radio is
				// checked.
				syncFilter.SyncAllContacts = false;
				if (rbSyncAllContacts.Checked)
				{
					syncFilter.SyncAllContacts = true;
				}
				// FindSelectedGroups collects the selected groups from the tree into groupsToSync.
				ArrayList groupsToSync = new ArrayList();
				FindSelectedGroups(groupsToSync, tstvGroups.Nodes);
				string id = "";
				ArrayList grpIDList = new ArrayList();
				for (int i = 0; i < groupsToSync.Count; i++)
				{
					if (syncFilter is SyncProfile)
					{
						// In a profile, an auto-sync group is stored by its name prefix instead of
						// its ID. Non-Pro accounts get the prefix, Pro accounts an empty string.
						// For example, a non-Pro profile with a selected group named
						// "-Auto-Sync-PELTERIA-Sales" stores "-Auto-Sync-PELTERIA-". User filters
						// always store group IDs.
						if (((PELTERIAGroup)groupsToSync[i]).Name.StartsWith("-Auto-Sync-PELTERIA-"))
						{
							if (!IsAccountPro(syncFilter.AccountTypeName))
							{
								id = "-Auto-Sync-PELTERIA-";
							}
							else
							{
								id = "";
							}
							grpIDList.Add(id);
						}
						else
						{
							id = ((PELTERIAGroup)groupsToSync[i]).ID;
							grpIDList.Add(id);
						}
					}
					else
					{
						id = ((PELTERIAGroup)groupsToSync[i]).ID;
						grpIDList.Add(id);
					}
				}
				syncFilter.GroupsToSyncGUIDs = (string[])grpIDList.ToArray(typeof(string));
				// m_selectedNewContactGroup has to be set by now, since its ID is read
				// unconditionally.
				syncFilter.GroupForNewContactsGUID = m_selectedNewContactGroup.ID;

				// Entry accounts never sync activities, which matches DoNext skipping the
				// activities page for them.
				if (IsAccountEntry(syncFilter.AccountTypeName))
				{
					syncFilter.SyncActivities = false;
				}
				else
				{
					syncFilter.SyncActivities = cbSyncActivities.Checked;
				}
				syncFilter.SyncClearedActivities = cbSyncClearedActivities.Checked;
				// A combo with no selection keeps the filter's previous value.
				if (cmbScheduled.SelectedValue != null)
				{
					syncFilter.SyncActivitiesFor = (SyncActivitiesFor)cmbScheduled.SelectedValue;
				}
				if (cmbStarting.SelectedValue != null)
				{
					syncFilter.SyncActivitiesStarting = (SyncStartBefore)cmbStarting.SelectedValue;
				}
				if (cmbEnding.SelectedValue != null)
				{
					syncFilter.SyncActivitiesEnding = (SyncEndAfter)cmbEnding.SelectedValue;
				}

				// An unchecked notes/history box stores zeroOption for both counts, which is the
				// state DoNext reads back as unchecked.
				if (!cbSyncNH.Checked)
				{
					syncFilter.NumberHToSync = NumberHToSync.zeroOption;
					syncFilter.NumberNToSync = NumberNToSync.zeroOption;
				}
				else
				{
					if (cmbNumberHToSync.SelectedValue != null)
					{
						syncFilter.NumberHToSync = (NumberHToSync)cmbNumberHToSync.SelectedValue;
					}
					if (cmbNumberNToSync.SelectedValue != null)
					{
						syncFilter.NumberNToSync = (NumberNToSync)cmbNumberNToSync.SelectedValue;
					}
				}
				syncFilter.SyncOpportunities = ((CheckBox)cbSyncOpportunities).Checked;
				syncFilter.ActivityTypesToSync = GetSelectedActivityTypes();
				syncFilter.NHTypesToSync = GetSelectedNHTypes();
				syncFilter.ProcessesToSync = GetSelectedProcesses();
				syncFilter.StatusesToSync = GetSelectedStatuses();

				m_isFirstUser = false;
				theMainController = ((UserWizardController)Controller).GetMainController();
				// A user needs both field lists for the mapping. Without a saved DTO list they are
				// built from the cached user record, and otherwise the user's own DTO lists are
				// pushed again to keep its column layout.
				if (syncFilter is PELTERIAUser)
				{
					if (syncFilter.DTOFieldInfoList == null) //dto dependant.
					{
						DTODBCache dbDTOCache = GetDatabaseCache();
						PELTERIAUser syncPELTERIAUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, tbDBUserName.Text);
						//do not bother that the newdto will not be exact for the internal one, needs to sitll call setfieldinfolist
						if (syncPELTERIAUser.DTOFieldInfoList == null || syncPELTERIAUser.DTOOpportunityFieldInfoList == null)
						{
							// The field info data for the cached user is created only when one of
							// its two DTO lists is missing.
							theMainController.CreateFieldInfoListDataForUser((HHCDBSettings)lbActDatabases.SelectedItem,
								tbDBUserName.Text, tbDBPassword.Text, dbDTOCache, false, syncFilter.AccountTypeName);
						}
						((HHCDBSettings)lbActDatabases.SelectedItem).SyncConfig.setFieldInfoList(syncPELTERIAUser.DTOFieldInfoList,
							(ISyncFilter)syncPELTERIAUser);
						// FieldInfoList is read only after setFieldInfoList has been given the
						// same cached user.
						syncFilter.FieldInfoList = syncPELTERIAUser.FieldInfoList;
						((HHCDBSettings)lbActDatabases.SelectedItem).SyncConfig.setOpportunityFieldInfoList(
							syncPELTERIAUser.DTOOpportunityFieldInfoList, (ISyncFilter)syncPELTERIAUser);
						syncFilter.OpportunityFieldInfoList = syncPELTERIAUser.OpportunityFieldInfoList;
					}
					else
					{
						//else set previous values in dbsetting for this user to retain the user column structure.
						((HHCDBSettings)lbActDatabases.SelectedItem).SyncConfig.setFieldInfoList(((PELTERIAUser)syncFilter).DTOFieldInfoList,
							(ISyncFilter)(PELTERIAUser)syncFilter);
						//put fieldinfolist and dto in for both workcases.
						syncFilter.FieldInfoList = ((PELTERIAUser)syncFilter).FieldInfoList;
						((HHCDBSettings)lbActDatabases.SelectedItem).SyncConfig.setOpportunityFieldInfoList(
							((PELTERIAUser)syncFilter).DTOOpportunityFieldInfoList, (ISyncFilter)(PELTERIAUser)syncFilter);
						syncFilter.OpportunityFieldInfoList = ((PELTERIAUser)syncFilter).OpportunityFieldInfoList;
					}
				}
				else
				{
					//In admin nonwizardmode(like activating security, just take the old admin values...give error otherwise
					if ((syncFilter.DTOFieldInfoList == null) && !IsInWizardMode)
					{
						// In dialog mode a profile without field lists borrows the lists of the
						// database's admin user. In wizard mode the profile keeps null lists.
						DTODBCache dbDTOCache = GetDatabaseCache();
						//do not bother that the newdto will not be exact for the internal one, needs to sitll call setfieldinfolist
						PELTERIAUser syncPELTERIAUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList,
							WizardData.CurrentDBSetting.AdminUserName);
						syncFilter.FieldInfoList = syncPELTERIAUser.FieldInfoList;
						syncFilter.DTOFieldInfoList = syncPELTERIAUser.DTOFieldInfoList;
					}
					if ((syncFilter.DTOOpportunityFieldInfoList == null) && !IsInWizardMode)
					{
						DTODBCache dbDTOCache = GetDatabaseCache();
						//do not bother that the newdto will not be exact for the internal one, needs to sitll call setfieldinfolist
						PELTERIAUser syncPELTERIAUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList,
							WizardData.CurrentDBSetting.AdminUserName);
						syncFilter.OpportunityFieldInfoList = syncPELTERIAUser.OpportunityFieldInfoList;
						syncFilter.DTOOpportunityFieldInfoList = syncPELTERIAUser.DTOOpportunityFieldInfoList;
					}
				}
			}
			// The cache supplies the culture and currency that are stored on the database setting.
			DTODBCache dbCache = GetDatabaseCache();
			if (syncFilter is PELTERIAUser)
			{
				// A user is added to the selected database setting along with the delete option,
				// culture and currency.
				WizardData.CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
				WizardData.CurrentDBSetting.AddPELTERIAUser((PELTERIAUser)syncFilter);
				WizardData.CurrentDBSetting.DeleteFromDB = cbDeleteFromAct.Checked;
				// Set the Culture information for setting to DateTime pattern
				WizardData.CurrentDBSetting.CultureInfoName = dbCache.CultureInfoName;
				WizardData.CurrentDBSetting.CurrencyISO = dbCache.CurrencyISO;
			}
			else
			{
				// In wizard mode a profile is turned into a new user and registered the same way.
				// In dialog mode a profile leaves the database setting as it is.
				if (IsInWizardMode)
				{
					PELTERIAUser syncPELTERIAUser = CreatePELTERIAUser((SyncProfile)syncFilter);
					WizardData.CurrentDBSetting.AddPELTERIAUser(syncPELTERIAUser);
					WizardData.CurrentDBSetting.DeleteFromDB = cbDeleteFromAct.Checked;
					// Set the Culture information for setting to DateTime pattern
					WizardData.CurrentDBSetting.CultureInfoName = dbCache.CultureInfoName;
					WizardData.CurrentDBSetting.CurrencyISO = dbCache.CurrencyISO;
				}
			}
			log.Debug("/GetWizardData");
			return WizardData;
		}

		#endregion UserWizardForm Methods
	}
}
