/*
 * Binds the main window's named commands to their handlers and to the menu items, toolbar buttons
 * and buttons that fire them, then holds those handlers. Most handlers open a modal form, act only
 * when it returns OK, and end by telling the controller through OnConfigurationUpdated so other
 * views pick up the change. Loading a profile is the longest path: it swaps in a new configuration
 * manager, builds the database caches, fills settings from those caches, then reruns the form's
 * load routine to rebuild the grid. Sync, send and erase share one path into SendSyncRequest, told
 * apart only by the command's Tag and whether a confirmation is asked.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;

using Norreren.CommandManagement;
using Norreren.PELTERIA.WinUI;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Publisher;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.WinUI.Wizard;
using Norreren.Logging;

namespace Norreren.PELTERIA.WinUI.Forms
{
	public partial class MainForm:BaseForm
	{
		#region Private Methods

		/// <summary>
		/// Every command is first added under a string name with its execute handler and, where
		/// given, an update handler; the second block then looks each command up by that same
		/// string and attaches its controls. The lookups only work after the matching Add has run,
		/// and the strings must match exactly, including "SyncSchedlue".
		/// </summary>
		private void InitializeCommandManager()
		{
			log.Debug("InitializeCommandManager");
			m_cmdMgr = new CommandManager();
			m_cmdMgr.Commands.Add(new Command("Save", new Command.ExecuteHandler (OnCommandSave), new Command.UpdateHandler(UpdateCommandSave)));
			m_cmdMgr.Commands.Add(new Command("SaveAsProfile", new Command.ExecuteHandler (OnCommandSaveAsProfile), new Command.UpdateHandler(UpdateCommandSaveAsProfile)));
			// Commands built with null in place of an UpdateHandler get no update callback.
			m_cmdMgr.Commands.Add(new Command("Load", new Command.ExecuteHandler (OnCommandLoad), null));
			m_cmdMgr.Commands.Add(new Command("Exit", new Command.ExecuteHandler (OnCommandExit), null));
			m_cmdMgr.Commands.Add(new Command("UserSyncNow", new Command.ExecuteHandler (OnCommandUserSyncNow), new Command.UpdateHandler(UpdateCommandUserSyncNow)));
			
			m_cmdMgr.Commands.Add(new Command("SyncNow", new Command.ExecuteHandler (OnCommandSyncNow), new Command.UpdateHandler(UpdateCommandSyncNow)));
			m_cmdMgr.Commands.Add(new Command("SendAll", new Command.ExecuteHandler (OnCommandSendAll), new Command.UpdateHandler(UpdateCommandSendAll)));
			m_cmdMgr.Commands.Add(new Command("EraseData", new Command.ExecuteHandler (OnCommandEraseData), new Command.UpdateHandler(UpdateCommandEraseData)));
			m_cmdMgr.Commands.Add(new Command("ConfigureAutoSync", new Command.ExecuteHandler (OnCommandConfigureAutoSyncing), new Command.UpdateHandler(UpdateCommandConfigureAutoSyncing)));
			m_cmdMgr.Commands.Add(new Command("SyncSchedlue", new Command.ExecuteHandler (OnCommandCustomizeSyncSchedule), new Command.UpdateHandler(UpdateCommandCustomizeSyncSchedule)));
			m_cmdMgr.Commands.Add(new Command("ViewSyncDisplay", new Command.ExecuteHandler (OnCommandViewSyncDisplay), null));
			m_cmdMgr.Commands.Add(new Command("CustomizeColumns", new Command.ExecuteHandler (OnCommandCustomizeColumns), null));
			m_cmdMgr.Commands.Add(new Command("FindUser", new Command.ExecuteHandler (OnCommandFindUser), new Command.UpdateHandler(UpdateCommandFindUser)));
			m_cmdMgr.Commands.Add(new Command("RestartService", new Command.ExecuteHandler (OnCommandRestartService), new Command.UpdateHandler(UpdateCommandRestartService)));

			m_cmdMgr.Commands.Add(new Command("ChangeAdminLogin", new Command.ExecuteHandler (OnCommandChangeDBAdminLogin), new Command.UpdateHandler(UpdateCommandChangeDBAdminLogin)));
			m_cmdMgr.Commands.Add(new Command("AddUser", new Command.ExecuteHandler (OnCommandAddUser), null));
			m_cmdMgr.Commands.Add(new Command("DeleteUser", new Command.ExecuteHandler (OnCommandDeleteUser), new Command.UpdateHandler(UpdateCommandDeleteUser)));
			m_cmdMgr.Commands.Add(new Command("ManageDatabases", new Command.ExecuteHandler (OnCommandManageDatabases), null));
			m_cmdMgr.Commands.Add(new Command("ManageProfiles", new Command.ExecuteHandler (OnCommandManageProfiles), new Command.UpdateHandler(UpdateCommandManageProfiles)));
			m_cmdMgr.Commands.Add(new Command("EmailAlerts", new Command.ExecuteHandler (OnCommandEmailAlerts), new Command.UpdateHandler(UpdateCommandEmailAlerts)));
			m_cmdMgr.Commands.Add(new Command("Options", new Command.ExecuteHandler (OnCommandOptions), null));
			m_cmdMgr.Commands.Add(new Command("Security", new Command.ExecuteHandler (OnCommandSecurity), null));
			m_cmdMgr.Commands.Add(new Command("Update", new Command.ExecuteHandler (OnCommandUpdates), null));
			m_cmdMgr.Commands.Add(new Command("SyncDataInfo", new Command.ExecuteHandler (OnCommandSyncDataInfo), new Command.UpdateHandler(UpdateCommandSyncDataInfo)));
			m_cmdMgr.Commands.Add(new Command("ShowStatistics", new Command.ExecuteHandler (OnCommandUserStatistics), new Command.UpdateHandler(UpdateCommandUserStatistics)));

			m_cmdMgr.Commands.Add(new Command("ImportData", new Command.ExecuteHandler (OnCommandImportData), null));
			
			m_cmdMgr.Commands.Add(new Command("About", new Command.ExecuteHandler (OnCommandAbout), null));
			m_cmdMgr.Commands.Add(new Command("KnowledgeBase", new Command.ExecuteHandler (OnCommandKnowledgeBase), null));
			

			m_cmdMgr.Commands.Add(new Command("AddMultipleUsers", new Command.ExecuteHandler (OnCommandAddMultipleUsers), null)); 
			m_cmdMgr.Commands.Add(new Command("Profile", new Command.ExecuteHandler (OnCommandCreateProfile), new Command.UpdateHandler(UpdateCommandCreateProfile))); 
			m_cmdMgr.Commands.Add(new Command("ResetPassword", new Command.ExecuteHandler (OnCommandResetPassword), new Command.UpdateHandler(UpdateCommandResetPassword)));

			// One command can drive several controls: Exit, for example, is attached to both
			// mnuExit and tbbtnExit, so either one runs OnCommandExit.
			m_cmdMgr.Commands["SaveAsProfile"].CommandInstances.Add(new object[] {mnuSaveAs});
			m_cmdMgr.Commands["Load"].CommandInstances.Add(new object[] {mnuLoad});
			m_cmdMgr.Commands["Exit"].CommandInstances.Add(new object[] {mnuExit, tbbtnExit});
			m_cmdMgr.Commands["SyncNow"].CommandInstances.Add(new object[] {mnuSynchronizeUsers});
			m_cmdMgr.Commands["SendAll"].CommandInstances.Add(new object[] {mnuSendAll});
			m_cmdMgr.Commands["EraseData"].CommandInstances.Add(new object[] {mnuEraseData});
			m_cmdMgr.Commands["ConfigureAutoSync"].CommandInstances.Add(new object[] {mnuConfigureAutoSync});
			m_cmdMgr.Commands["SyncSchedlue"].CommandInstances.Add(new object[] {mnuCustomizeSyncSchedule});
			m_cmdMgr.Commands["AddUser"].CommandInstances.Add(new object[] {mnuAddUser, tbbtnAddUser});
			m_cmdMgr.Commands["DeleteUser"].CommandInstances.Add(new object[] {mnuDeleteUser});
			m_cmdMgr.Commands["AddMultipleUsers"].CommandInstances.Add(new object[] {mnuMultipleUsers, tbbtnAddMultipleUsers});
			m_cmdMgr.Commands["ManageDatabases"].CommandInstances.Add(new object[] {mnuDatabases});
			m_cmdMgr.Commands["ManageProfiles"].CommandInstances.Add(new object[] {mnuProfiles});
			m_cmdMgr.Commands["EmailAlerts"].CommandInstances.Add(new object[] {mnuEmailAlerts});
			m_cmdMgr.Commands["SyncDataInfo"].CommandInstances.Add(new object[] {mnuSyncDataInfo, tbbtnCalculateDataToSync});
			m_cmdMgr.Commands["ShowStatistics"].CommandInstances.Add(new object[] {mnuStatistics, tbbtnStatistics});
			m_cmdMgr.Commands["Options"].CommandInstances.Add(new object[] {mnuOptions});
			m_cmdMgr.Commands["Security"].CommandInstances.Add(new object[] {mnuSecurity});
			m_cmdMgr.Commands["Update"].CommandInstances.Add(new object[] {mnuUpdate});
			m_cmdMgr.Commands["RestartService"].CommandInstances.Add(new object[] {mnuRestartService});
			m_cmdMgr.Commands["ChangeAdminLogin"].CommandInstances.Add(new object[] {mnuChangeDBAdminLogin});
			m_cmdMgr.Commands["About"].CommandInstances.Add(new object[] {mnuAbout});
			m_cmdMgr.Commands["KnowledgeBase"].CommandInstances.Add(new object[] {mnuKnowledgeBase});
			

			m_cmdMgr.Commands["ViewSyncDisplay"].CommandInstances.Add(new object[] {mnuSyncDisplay});
			m_cmdMgr.Commands["CustomizeColumns"].CommandInstances.Add(new object[] {mnuCustomizeColumns});

			m_cmdMgr.Commands["FindUser"].CommandInstances.Add(new object[] {mnuFindUser, tbbtnFind});
			m_cmdMgr.Commands["UserSyncNow"].CommandInstances.Add(new object[] {btnUserSyncNow});
			m_cmdMgr.Commands["Profile"].CommandInstances.Add(new object[] {btnCreateProfile});
			m_cmdMgr.Commands["ResetPassword"].CommandInstances.Add(new object[] {btnResetUserPassword});
			log.Debug("/InitializeCommandManager");
		}
		/// <summary>
		/// Saves the settings now shown in the UI through the controller's current configuration
		/// manager.
		/// </summary>
		private void OnCommandSave(Command cmd)
		{
			m_mainController.ConfigurationManager.SaveConfigurationFromUI(false);
		}
		/// <summary>
		/// Nothing is written unless the dialog returns OK with a non-empty file name.
		/// ProfileConfigurationManager is pointed at the controller's live manager before that
		/// manager's state is written out as XML.
		/// </summary>
		private void OnCommandSaveAsProfile(Command cmd)
		{
			sfdSaveProfile.InitialDirectory = Shared.GlobalUtils.getInstallDir();
			if (sfdSaveProfile.ShowDialog() == DialogResult.OK)
				if (!sfdSaveProfile.FileName.Equals(""))
			{
				ProfileConfigurationManager = m_mainController.ConfigurationManager;
				ProfileConfigurationManager.SaveConfigurationToXML(sfdSaveProfile.FileName);
			}

		}
		private void OnCommandLoad(Command cmd)
		{
			log.Info("OnCommandLoad");
			// GetDirectoryName drops the last path segment: for an install directory such as
			// C:\App\bin the dialog opens at C:\App, while a path with a trailing separator stays
			// in the same folder.
			ofdLoadProfile.InitialDirectory = System.IO.Path.GetDirectoryName(Shared.GlobalUtils.getInstallDir());
			if (ofdLoadProfile.ShowDialog() == DialogResult.OK)
				if (!ofdLoadProfile.FileName.Equals(""))
			{
				// The loaded profile replaces the controller's manager outright, so
				// OnConfigurationSaved is hooked onto the new instance here.
				m_mainController.ConfigurationManager = ConfigurationManager.ConfigurationMgr.loadProfile(ofdLoadProfile.FileName);
				m_mainController.ConfigurationManager.ConfigurationSaved += new DelegateConfigurationSaved(OnConfigurationSaved);

				String msgKey = WinUIUtils.getResourceString("msg.load.settings");
				ProgressForm.DisplayProgressForm(msgKey, LayoutType.OneLabel, WinUIUtils.getResourceString("msg.settings.loading"), false, "");
				// The progress form subscribes to the controller before the caches are built, so
				// messages sent while they load reach it.
				m_mainController.AttachSubscriber(ProgressForm.progressForm);

				// The caches must exist before the three Update calls below, because each reads
				// them through GetDBCache.
				m_mainController.CreateDatabaseCacheRegistry();

				// We need to go out here and update the note history type id's in the app settings, looking them up
				// in the db caches.
				this.UpdateNoteHistoriesWithNHTypeID(m_mainController);
	
				// We need to go out here and update the activity types & priorities in the app settings, looking them up
				// in the db caches.
				this.UpdateActivityTypesAndPriorities(m_mainController);
	
				// We need to go out here and update the culture info dropdown lists
				// in the app settings, looking them up in the db caches.
				this.UpdateDBCultureInfo(m_mainController);				

				// Closed before the grid is rebuilt: under Mono the progress form's thread takes the
				// X events that the grid waits for when it scrolls, and the console hung.
				ProgressForm.CloseForm();
				// The flag is set before OnForm_Load is called with null sender and arguments, so
				// the form's own load routine is reused to rebuild the view for the new settings.
				m_isReloadGrid = true;
				OnForm_Load(null, null);
				// The progress form is detached only after it has been closed, so it stays
				// subscribed to controller messages while the caches load.
				m_mainController.DetachSubscriber(ProgressForm.progressForm);
				xpAccountInfo.Expand();
				// The "LoadSettings" tag tells subscribers that a whole profile was replaced.
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("LoadSettings"));
			}
			log.Info("/OnCommandLoad");
		}
		/// <summary>
		/// For each database's users, fills in any note history type that still has NHistoryTypeId
		/// 0, taking the id from the cache entry whose ID matches. For example, a type with ID "A"
		/// and id 0, against a cache entry "A" with id 12, ends with id 12. Ids that are already
		/// non-zero are left alone, and if several cache entries match, the last one wins. The
		/// method returns without change when the controller, its manager or the settings list is
		/// null or empty. The parameter has the same name as the form's field and hides it.
		/// </summary>
		private void UpdateNoteHistoriesWithNHTypeID(MainController m_mainController)
		{
			HHCDBSettings pelteriaDBSettings = null;
			PELTERIAUser user = null;
			DTODBCache dtoDbCache;
			PELTERIANoteHistoryType nht;
			PELTERIANoteHistoryType nh;

			if (m_mainController == null || m_mainController.ConfigurationManager == null)
			{
				return;
			}
			if (m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
			{
				return;
			}

			for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
			{
				pelteriaDBSettings = (HHCDBSettings) m_mainController.ConfigurationManager.DBSettingsList[i];
				if (pelteriaDBSettings == null)
					continue;
																	
				// The cache is looked up by the settings' CurrentDatabase. When none is found,
				// every user of that database is skipped.
				for (int j = 0; j < pelteriaDBSettings.UserList.Length; j++)
				{
					user = (PELTERIAUser)pelteriaDBSettings.UserList[j];
					dtoDbCache = m_mainController.GetDBCache( pelteriaDBSettings.CurrentDatabase );
					if (dtoDbCache == null)
						continue;
					if (user == null)
						continue;
					if (user.NHTypesToSync == null)
						continue;
					for (int k = 0; k < user.NHTypesToSync.Length; k++)
					{
						nh = user.NHTypesToSync[k];
						// Only ids still at zero are looked up; non-zero ids are kept.
						if (nh.NHistoryTypeId == 0)
						{
							for (int m = 0; m < dtoDbCache.NHTypeList.Length; m++)
							{
								nht = dtoDbCache.NHTypeList[m];
								if (nh.ID.Equals(nht.ID))
								{
									nh.NHistoryTypeId = nht.NHistoryTypeId;
								}
							}
						}
					}
				}
			}
		}  

		/// <summary>
		/// Each database's activity type, priority, process and product lists are filled from the
		/// cache only where they are still null, so lists already in the settings are kept. Then,
		/// for each activity type a user syncs, the ActivityTypeId and NoteHistoryTypeList are
		/// copied from the cache entry with the same ID. This copy happens whatever the current
		/// values are, unlike the zero check used for note histories. Example: a user type "Call"
		/// takes id 7 and its note list from a cache entry "Call" with id 7.
		/// </summary>
		private void UpdateActivityTypesAndPriorities(MainController m_mainController)
		{
			
			HHCDBSettings pelteriaDBSettings = null;
			PELTERIAActivityType at;
			PELTERIAActivityType actt;
			DTODBCache dtoDbCache;
			PELTERIAUser user = null;

			if (m_mainController == null || m_mainController.ConfigurationManager == null)
			{
				return;
			}
			if (m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
			{
				return;
			}

			for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
			{
				pelteriaDBSettings = (HHCDBSettings) m_mainController.ConfigurationManager.DBSettingsList[i];
				if (pelteriaDBSettings == null)
					continue;

				dtoDbCache = m_mainController.GetDBCache( pelteriaDBSettings.CurrentDatabase );
				if (dtoDbCache != null)
				{
					if (pelteriaDBSettings.ActivityTypeList == null)
						pelteriaDBSettings.ActivityTypeList = dtoDbCache.ActivityTypeList;
					if (pelteriaDBSettings.Priorities == null)
						pelteriaDBSettings.Priorities = dtoDbCache.Priorities;
					if (pelteriaDBSettings.ProcessList == null)
						pelteriaDBSettings.ProcessList = dtoDbCache.ProcessList;
					if (pelteriaDBSettings.Products == null)
						pelteriaDBSettings.Products = dtoDbCache.Products;
				}
																			
				// The user loop runs even when no cache was found, but the check below then skips
				// every user.
				for (int j = 0; j < pelteriaDBSettings.UserList.Length; j++)
				{
					user = (PELTERIAUser)pelteriaDBSettings.UserList[j];
					if (dtoDbCache == null)
						continue;
					if (user == null)
						continue;
					if (user.ActivityTypesToSync == null)
						continue;
					for (int k = 0; k < user.ActivityTypesToSync.Length; k++)
					{
						at = user.ActivityTypesToSync[k];
						for (int m = 0; m < dtoDbCache.ActivityTypeList.Length; m++)
						{
							actt = dtoDbCache.ActivityTypeList[m];
							if (at.ID.Equals(actt.ID))
							{
								at.ActivityTypeId = actt.ActivityTypeId;
								at.NoteHistoryTypeList = actt.NoteHistoryTypeList;
							}
						}

					}
				}
			}
		}

		/// <summary>
		/// Hands each user's DTOFieldInfoList, and then each sync profile's, to the database's
		/// SyncConfig.setFieldInfoList together with the object that owns the list. No cache is
		/// read here. Null users and null profiles are skipped.
		/// </summary>
		private void UpdateDropDownLists(MainController m_mainController)
		{
			HHCDBSettings pelteriaDBSettings = null;
			PELTERIAUser user = null;
			SyncProfile syncProfile;
			
			if (m_mainController == null || m_mainController.ConfigurationManager == null)
			{
				return;
			}
			if (m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
			{
				return;
			}

			for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
			{
				pelteriaDBSettings = (HHCDBSettings) m_mainController.ConfigurationManager.DBSettingsList[i];
				if (pelteriaDBSettings == null)
					continue;
																	
				for (int j = 0; j < pelteriaDBSettings.UserList.Length; j++)
				{
					user = (PELTERIAUser)pelteriaDBSettings.UserList[j];
					if (user == null)
						continue;
					pelteriaDBSettings.SyncConfig.setFieldInfoList(user.DTOFieldInfoList, user);
				}

				for (int j = 0; j < pelteriaDBSettings.SyncProfilesList.Count; j++)
				{
					syncProfile = pelteriaDBSettings.SyncProfilesList[j];
					if (syncProfile == null)
						continue;
					pelteriaDBSettings.SyncConfig.setFieldInfoList(syncProfile.DTOFieldInfoList, syncProfile);
				}
			}

		}

		/// <summary>
		/// Where a cache is found, CultureInfoName and CurrencyISO are always overwritten with the
		/// cache's values. Databases with no cache keep what the profile held.
		/// </summary>
		private void UpdateDBCultureInfo(MainController m_mainController)
		{
			HHCDBSettings pelteriaDBSettings = null;
			DTODBCache dtoDbCache;

			if (m_mainController == null || m_mainController.ConfigurationManager == null)
			{
				return;
			}
			if (m_mainController.ConfigurationManager.DBSettingsList == null || m_mainController.ConfigurationManager.DBSettingsList.Length == 0)
			{
				return;
			}

			for (int i = 0; i < m_mainController.ConfigurationManager.DBSettingsList.Length; i++)
			{
				pelteriaDBSettings = (HHCDBSettings) m_mainController.ConfigurationManager.DBSettingsList[i];
				if (pelteriaDBSettings != null)
				{
					dtoDbCache = m_mainController.GetDBCache(pelteriaDBSettings.CurrentDatabase);
					if (dtoDbCache != null)
					{
						pelteriaDBSettings.CultureInfoName = dtoDbCache.CultureInfoName;
						pelteriaDBSettings.CurrencyISO = dtoDbCache.CurrencyISO;
					}
				}
			}
		}		

		/// <summary>
		/// The MaintenanceForm chooses the users. Data is erased only after both an OK from that
		/// form and a Yes to the confirmation. The form is disposed on every path.
		/// </summary>
		private void OnCommandEraseData(Command cmd)
		{
			MaintenanceForm maintenanceForm = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);
			if (maintenanceForm.ShowDialog() == DialogResult.OK)
			{
				DialogResult result = GlobalUtils.Dialog(WinUIUtils.getResourceString("mainform.erasedata.confirmation"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
				if (result == DialogResult.Yes)
					SendSyncRequest(cmd.Tag, maintenanceForm.GetSelectedPELTERIAUserNamesList());
			};
			maintenanceForm.Dispose();
		}

		/// <summary>
		/// Follows the same path as erase, with its own confirmation text. The command's Tag is
		/// what tells SendSyncRequest which request to make.
		/// </summary>
		private void OnCommandSendAll(Command cmd)
		{
			log.Info("OnCommandSendAll");
			MaintenanceForm maintenanceForm = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);
			if (maintenanceForm.ShowDialog() == DialogResult.OK)
			{
				DialogResult result = GlobalUtils.Dialog(WinUIUtils.getResourceString("mainform.senddata.confirmation"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
				if (result == DialogResult.Yes)
					SendSyncRequest(cmd.Tag, maintenanceForm.GetSelectedPELTERIAUserNamesList());
			};
			maintenanceForm.Dispose();
			log.Info("/OnCommandSendAll");
		}

		/// <summary>
		/// Unlike send and erase, asks for no confirmation once users are chosen.
		/// </summary>
		private void OnCommandSyncNow(Command cmd)
		{
			log.Info("OnCommandSyncNow");
			
			MaintenanceForm maintenanceForm = new MaintenanceForm(cmd.Tag, m_mainController.ConfigurationManager.DBSettingsList);
			if (maintenanceForm.ShowDialog() == DialogResult.OK)
			{
				SendSyncRequest(cmd.Tag, maintenanceForm.GetSelectedPELTERIAUserNamesList());
			};
			maintenanceForm.Dispose();
			log.Info("/OnCommandSyncNow");
		}

		/// <summary>
		/// Syncs only the grid's selected user. It refuses, with a message, when no user is
		/// selected or when the controller reports a sync already running.
		/// </summary>
		private void OnCommandUserSyncNow(Command cmd)
		{
			log.Info("OnCommandUserSyncNow");
			String strMsg;
			PELTERIAUser selectedUser = GetSelectedUser();

			if (selectedUser == null)
			{
				strMsg = WinUIUtils.getResourceString("msg.sync.selectuser") + " " + WinUIUtils.getResourceString("warn.actuser.doesnot.exist");
				GlobalUtils.Message(strMsg);
				return;
			}

			if (this.m_mainController.IsSyncInProcess)
			{
				strMsg = WinUIUtils.getResourceString("msg.sync.inprocess");
				GlobalUtils.Message(strMsg);
				return;
			}
				
			// A one-item list of user names, the same shape that GetSelectedPELTERIAUserNamesList
			// gives the other sync handlers.
			ArrayList pelteriaUsers = new ArrayList();
			pelteriaUsers.Add(selectedUser.PELTERIAUserName);
			SendSyncRequest(cmd.Tag, pelteriaUsers);
			log.Info("/OnCommandUserSyncNow");

		}
		/// <summary>
		/// The menu item's Checked state is the record of visibility. The panel and its splitter
		/// are always shown or hidden together.
		/// </summary>
		private void OnCommandViewSyncDisplay(Command cmd)
		{
			if (mnuSyncDisplay.Checked)
			{
				mnuSyncDisplay.Checked = false;
				pnlSyncDisplay.Hide();
				splSyncDisplay.Hide();
			}
			else
			{
				mnuSyncDisplay.Checked = true;
				pnlSyncDisplay.Show();
				splSyncDisplay.Show();
			}
		}
		/// <summary>
		/// Runs only when the grid has the "PELTERIAUsers" table style. The grid is passed by ref
		/// and its layout is suspended while the dialog is open. The refresh runs only on OK, but
		/// layout is always resumed.
		/// </summary>
		private void OnCommandCustomizeColumns(Command cmd)
		{
			
			if (dgUserAccounts.TableStyles["PELTERIAUsers"] != null)
			{
				CustomizeColumnsForm colCustomizeForm = new CustomizeColumnsForm(ref dgUserAccounts, ConfigurationMgr.IsSyncSecondaryContactsEnabled());
				dgUserAccounts.SuspendLayout();
				DialogResult diaCustColumns = colCustomizeForm.ShowDialog();
				if (diaCustColumns == DialogResult.OK)
				{
					dgUserAccounts.Refresh();
				}
				dgUserAccounts.ResumeLayout(true);
			}
		}
		/// <summary>
		/// The search runs over m_userAccountsTable. On OK, the chosen user name is resolved to a
		/// user, and the grid selection moves only when that lookup succeeds.
		/// </summary>
		private void OnCommandFindUser(Command cmd)
		{
			log.Info("OnCommandFindUser");
			FindUserForm findUserForm = new FindUserForm(m_userAccountsTable);
			if (findUserForm.ShowDialog() == DialogResult.OK)
			{
				PELTERIAUser selectedUser = GetSelectedUser(findUserForm.pelteriaUserName);
				if (selectedUser != null)
					SetSelectedUser(selectedUser, true);
			}
			log.Info("/OnCommandFindUser");
		}

		private void OnCommandOptions(Command cmd)
		{
			// The cast throws InvalidCastException if AppSettings is not a PELTERIAAppSettingsMUP.
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
			OptionsForm optionsForm = new OptionsForm(appSettings);
			if (optionsForm.ShowDialog() == DialogResult.OK)
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));

			optionsForm.Dispose();
			// Runs whatever the dialog returned.
			SetUpgradeBar();			
		}

		/// <summary>
		/// The first form depends on whether a password is in use. When it is,
		/// DisableAdminSecurityForm must return OK; when it is not, EnableAdminSecurityForm must.
		/// Only then does SecurityForm open. After SecurityForm closes, enableSecurityOptions runs
		/// and the update is raised whatever SecurityForm returned.
		/// </summary>
		private void OnCommandSecurity(Command cmd)
		{
			
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;

			if (appSettings.UsePassword)
			{
				// Make sure how to disable the password.
				DisableAdminSecurityForm disableSecurityForm = new DisableAdminSecurityForm(appSettings, true);
				if (disableSecurityForm.ShowDialog() == DialogResult.OK)
				{
					SecurityForm securityForm = new SecurityForm(appSettings);
					if (securityForm.ShowDialog() == DialogResult.OK)
						m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
					securityForm.Dispose();
					enableSecurityOptions();
					m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
				}
				disableSecurityForm.Dispose();
			}
			else
			{
				// enter a password
				EnableAdminSecurityForm enableSecurityForm = new EnableAdminSecurityForm(appSettings, true);
				if (enableSecurityForm.ShowDialog() == DialogResult.OK)
				{
					SecurityForm securityForm = new SecurityForm(appSettings);
					if (securityForm.ShowDialog() == DialogResult.OK)
						m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
					securityForm.Dispose();
					enableSecurityOptions();
					m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
				}
				enableSecurityForm.Dispose();
			}

			SetUpgradeBar();
		}

		private void OnCommandUpdates(Command cmd)
		{
			// The work is left to the DetectNewSoftware constructor, which is given true and the
			// notification window's skin and close images.
			DetectNewSoftware newUpdates = new DetectNewSoftware(true, ResourceMgr.getResourceImage("NotificationWindow.Skin"), ResourceMgr.getResourceImage("NotificationWindow.Close"));
		}
		
		/// <summary>
		/// Follows the same pattern as Options: the controller is told only on OK, and the upgrade
		/// bar is refreshed either way.
		/// </summary>
		private void OnCommandEmailAlerts(Command cmd)
		{
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings;
			EmailAlertsForm optionsForm = new EmailAlertsForm(appSettings);
			if (optionsForm.ShowDialog() == DialogResult.OK)
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs(cmd.Tag));
			optionsForm.Dispose();
			SetUpgradeBar();	
		}

		private void OnCommandAbout(Command cmd)
		{
			AboutForm aboutForm = new AboutForm();
			aboutForm.ShowDialog();
			aboutForm.Dispose();
		}

		/// <summary>
		/// Opens a fixed help page through GlobalUtils.ProcessStart.
		/// </summary>
		private void OnCommandKnowledgeBase(Command cmd)
		{
			GlobalUtils.ProcessStart("http://www.sync-vendor.example/faqs.php");

		}
		/// <summary>
		/// Asks for confirmation first. The wait cursor is shown only while RestartSyncService
		/// runs.
		/// </summary>
		private void OnCommandRestartService(Command cmd)
		{
			log.Info("OnCommandRestartService");
			DialogResult result = GlobalUtils.Dialog(WinUIUtils.getResourceString("msg.restart.service"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if (result == DialogResult.Yes)
			{
				Cursor.Current = Cursors.WaitCursor;
				RestartSyncService();
				Cursor.Current = Cursors.Default;
			}
			log.Info("/OnCommandRestartService");
		}
		/// <summary>
		/// WizardHelper.RunDatabaseWizardAsDialog is called with 3, and a null result leaves
		/// everything unchanged. Otherwise the admin name and password are copied into every
		/// settings entry whose DatabaseFileName equals the wizard's. The list is written back
		/// before "DBUserInfoChanged" is raised, so subscribers read the new logins.
		/// </summary>
		private void OnCommandChangeDBAdminLogin(Command cmd)
		{
			DTODBWizardData dtoData = new DTODBWizardData();
			HHCDBSettings dbSettings = WizardHelper.RunDatabaseWizardAsDialog(dtoData, 3, m_mainController);										  
			if (dbSettings != null)
			{
				ArrayList dbSettingsArray = m_mainController.GetDBSettings();
				for (int i = 0; i < dbSettingsArray.Count; i ++)
				{
					HHCDBSettings currDBSettings = (HHCDBSettings) dbSettingsArray[i];
					if (currDBSettings.DatabaseFileName.Equals(dbSettings.DatabaseFileName))
					{
						currDBSettings.AdminUserName = dbSettings.AdminUserName;
						currDBSettings.AdminPassword = dbSettings.AdminPassword;
					}

				}
				// ToArray with typeof(HHCDBSettings) throws InvalidCastException if any entry is
				// of another type.
				m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])dbSettingsArray.ToArray(typeof(HHCDBSettings));
				// The selected user is fetched again after the settings array has been replaced.
				m_selectedPELTERIAUser = GetSelectedUser();
				m_mainController.OnConfigurationUpdated(new ControllerDataUpdatedArgs("DBUserInfoChanged"));
			}
			
		}
		#endregion
	}
}
