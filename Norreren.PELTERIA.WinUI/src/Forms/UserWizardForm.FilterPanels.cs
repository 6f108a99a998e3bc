/*
 * Fills the user wizard's filter panels from the controller's DTOUserWizardData and the database
 * cache returned by GetDatabaseCache. The panels are the group tree, activity types, notes/history
 * types, opportunity processes and statuses, and the field-mapping summaries. Each checked list is
 * filled with items first and then has the saved selections checked by name, all inside
 * BeginUpdate/EndUpdate. The m_isFormInitialized flag is cleared around each programmatic
 * SetChecked on the group tree, and m_selectedNewContactGroup holds the chosen new-contacts group.
 * The profile helpers turn a SyncProfile back into display text. LoadDBCache shows a progress
 * form, loads the cache and stores the resulting settings on Controller.Data.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.Shared;
using Norreren.ControlLib;
using Norreren.PELTERIA.ConfigurationManager;
namespace Norreren.PELTERIA.WinUI.Forms
{
	public partial class UserWizardForm : BaseWizardForm

	{
		/// <summary>
		/// Checks the saved groups in tstvGroups, then possibly the auto-sync group for fullName,
		/// then picks the group for new contacts. The last node touched ends up as SelectedNode.
		/// </summary>
		private void InitSelectedGroupsToSync(string fullName)
		{
			PELTERIAGroup pelteriaGroup;
			ArrayList alSelectedGroups = new ArrayList();


			// Collects the tree's tag groups whose IDs are among the saved GroupsToSyncGUIDs,
			// searching nested nodes as well.
			InitSelectedGroups(alSelectedGroups, tstvGroups.Nodes, ((DTOUserWizardData)Controller.Data).CurrentFilter.GroupsToSyncGUIDs);
			PELTERIAGroup[] pelteriaGroupList = (PELTERIAGroup[])alSelectedGroups.ToArray(typeof(PELTERIAGroup));
			if (pelteriaGroupList != null)
			{
				for (int i = 0; i < pelteriaGroupList.Length; i++)
				{
					pelteriaGroup = (PELTERIAGroup)pelteriaGroupList[i];				
					if(pelteriaGroup != null)
					{
						TreeNode node = GroupHelper.findGroupNode(pelteriaGroup, this.tstvGroups.Nodes);
						if(node != null)
						{
							// The flag is false only while this one programmatic check runs and is
							// restored right after, so anything that reads m_isFormInitialized
							// during the check sees the form as still initializing.
							m_isFormInitialized = false;								
							tstvGroups.SetChecked(node, ControlLib.CheckState.Checked);
							m_isFormInitialized = true;
							tstvGroups.SelectedNode = node;
						}
					}				
				}
			}

			// auto-sync

			pelteriaGroup = new PELTERIAGroup();
			// A probe group carrying only the auto-sync name is used to find the node. For
			// fullName "Admin" the name searched is "-Auto-Sync-PELTERIA-Admin".
			pelteriaGroup.Name = "-Auto-Sync-PELTERIA-" + fullName;
			pelteriaGroup.Description = "PELTERIA Auto Sync group";
			TreeNode node1 = GroupHelper.findGroupNode(pelteriaGroup, this.tstvGroups.Nodes);
			if(node1 != null)
			{
				m_isFormInitialized = false;
				// For Account Pro the auto-sync node is always checked. For other account types it
				// is checked only under the contact-limit or missing-group rule below.
				if (IsAccountPro(((DTOUserWizardData)Controller.Data).CurrentFilter.AccountTypeName))
				{
					tstvGroups.SetChecked(node1, ControlLib.CheckState.Checked);
				}
				else
				{
					DTODBCache dbCache = GetDatabaseCache();
					if (dbCache != null)
					{
						// The limit comes from the form fields m_accountTypeName and
						// m_pelteriaPlusType, not from the filter's AccountTypeName used just
						// above.
						int maxContactsNo = GetMaxContactsNo(m_accountTypeName, m_pelteriaPlusType);
						// This checks the node when the database exceeds the limit and no saved
						// group was found (e.g. 5000 contacts, limit 2000, 0 matches). It also
						// checks it when the matched count differs from the saved GUID count (e.g.
						// 3 GUIDs saved but only 2 found in the tree).
						if( (dbCache.DBContactsNumber > maxContactsNo && pelteriaGroupList.Length == 0) || (((DTOUserWizardData)Controller.Data).CurrentFilter.GroupsToSyncGUIDs != null && alSelectedGroups.Count != ((DTOUserWizardData)Controller.Data).CurrentFilter.GroupsToSyncGUIDs.Length))
						{
							tstvGroups.SetChecked(node1, ControlLib.CheckState.Checked);
						}
					}
				}
				log.Debug("Auto-sync group node checked: " + node1.Checked.ToString());
				m_isFormInitialized = true;
				tstvGroups.SelectedNode = node1;
			}

			
			
			// A saved new-contacts GUID is looked up only among the matched groups. If it is not
			// found, or no GUID is saved, the auto-sync node's group is used. With no auto-sync
			// node, m_selectedNewContactGroup and the text box are left unchanged.
			if (((DTOUserWizardData)Controller.Data).CurrentFilter.GroupForNewContactsGUID != null && 
				!((DTOUserWizardData)Controller.Data).CurrentFilter.GroupForNewContactsGUID.Equals(""))
			{				
				this.m_selectedNewContactGroup = GetPELTERIAGroup(((DTOUserWizardData)Controller.Data).CurrentFilter.GroupForNewContactsGUID, pelteriaGroupList);
				if(this.m_selectedNewContactGroup != null)
				{
					tbGroupForNewContacts.Text = this.m_selectedNewContactGroup.Name;
				}
				else
				{
					if(node1 != null)
					{
						this.m_selectedNewContactGroup = (PELTERIAGroup)node1.Tag;
						tbGroupForNewContacts.Text = node1.Text;
					}
				}
			}
			else
			{
				if(node1 != null)
				{
					this.m_selectedNewContactGroup = (PELTERIAGroup)node1.Tag;
					tbGroupForNewContacts.Text = node1.Text;
				}
			}
		}

		/// <summary>
		/// Returns the first group whose ID, as a string, equals guid exactly (case-sensitive), or
		/// null when none matches or the array is empty.
		/// </summary>
		private PELTERIAGroup GetPELTERIAGroup(string guid, PELTERIAGroup[] pelteriaGroupList)
		{
			for(int i=0; i<pelteriaGroupList.Length; i++)
			{
				if(pelteriaGroupList[i].ID.ToString().Equals(guid))
				{
					return pelteriaGroupList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Recursively collects the Tag groups whose ID is in pelteriaGroupGUIDs. An empty ID never
		/// matches. Children are searched only when the GUID array is non-null. Any exception, such
		/// as a node without an PELTERIAGroup tag, is logged and ends the walk early, so a partial list
		/// is kept.
		/// </summary>
		private void InitSelectedGroups(ArrayList alSelectedGroups, TreeNodeCollection nodes, string[] pelteriaGroupGUIDs)
		{
			try
			{
				PELTERIAGroup pelteriaGroup;
				TreeNode treeNode;
				string name = "";
				if (nodes != null)
				{
					for(int i = 0 ; i< nodes.Count ; i++)
					{					
						treeNode = nodes[i];
						pelteriaGroup = (PELTERIAGroup)treeNode.Tag;
						if(pelteriaGroupGUIDs != null)
						{
							// Each array entry is compared separately, so a GUID listed twice adds
							// the same group twice.
							for(int j=0; j<pelteriaGroupGUIDs.Length; j++)
							{
								name = pelteriaGroupGUIDs[j];
								if (pelteriaGroup.ID == name && pelteriaGroup.ID != "")
								{
									alSelectedGroups.Add(pelteriaGroup);
								}

							}

							if (treeNode.Nodes.Count > 0)
							{
								InitSelectedGroups(alSelectedGroups, treeNode.Nodes, pelteriaGroupGUIDs);
							}
						}
					}
				}
			}
			catch(Exception exception)
			{
				string errMsg = "Error saving selected groups: " + exception.Message;
				log.Warn(errMsg);
			}
		}

		/// <summary>
		/// Binds the three combos to resource lists, showing Data and using EnumValue as the value.
		/// DataSource must be set before SelectedValue, because the value is looked up among the
		/// bound items. The saved enums are cast to int to match EnumValue.
		/// </summary>
		private void InitActivitiesPanelControls(DTOUserWizardData dtoUserWizardData)
		{
			log.Debug("InitActivitiesPanelControls");

			cmbScheduled.DataSource = ResourceUtils.createScheduledForList();
			cmbScheduled.DisplayMember = "Data";
			cmbScheduled.ValueMember = "EnumValue";

			cmbStarting.DataSource = ResourceUtils.createActivityStartingList();
			cmbStarting.DisplayMember = "Data";
			cmbStarting.ValueMember = "EnumValue";

			cmbEnding.DataSource = ResourceUtils.createActivityEndingList();
			cmbEnding.DisplayMember = "Data";
			cmbEnding.ValueMember = "EnumValue";

			cbSyncActivities.Checked = dtoUserWizardData.CurrentFilter.SyncActivities;
			cmbScheduled.SelectedValue = (int)dtoUserWizardData.CurrentFilter.SyncActivitiesFor;
			cmbStarting.SelectedValue = (int)dtoUserWizardData.CurrentFilter.SyncActivitiesStarting;			
			cmbEnding.SelectedValue = (int)dtoUserWizardData.CurrentFilter.SyncActivitiesEnding;			
			cbSyncClearedActivities.Checked = dtoUserWizardData.CurrentFilter.SyncClearedActivities;

			// Without a database cache, the activity type list is left as it was.
			DTODBCache dbCache = GetDatabaseCache();
			if (dbCache != null)
			{
				InitActivityTypes(dbCache.ActivityTypeList, dtoUserWizardData.CurrentFilter.ActivityTypesToSync);
			}
			log.Debug("/InitActivitiesPanelControls");
		}

		/// <summary>
		/// Rebuilds clbActivities from the cache list, skipping entries whose ActivityTypeId is -1.
		/// Saved selections are checked only after all items are added. A null selection leaves
		/// every item unchecked.
		/// </summary>
		private void InitActivityTypes(PELTERIAActivityType[] pelteriaActivityTypeList, PELTERIAActivityType[] selectedActivityTypeList)
		{
			log.Debug("InitActivityTypes");
			this.clbActivities.Items.Clear();
			this.clbActivities.BeginUpdate();
			PELTERIAActivityType pelteriaActivityType;
			for(int i=0; i<pelteriaActivityTypeList.Length; i++)
			{
				pelteriaActivityType = pelteriaActivityTypeList[i];
				if(pelteriaActivityType.ActivityTypeId!=-1)
				{
					this.clbActivities.Items.Add(pelteriaActivityType);
				}
			}

			if (selectedActivityTypeList != null)
			{
				InitSelectedActivityTypesToSync(selectedActivityTypeList);
			}
			
			this.clbActivities.EndUpdate();
			log.Debug("/InitActivityTypes");
		}

		/// <summary>
		/// Matches saved types to list items by ActivityTypeName with case-sensitive string
		/// equality. Every list item with a matching name gets checked, and saved types missing
		/// from the list are ignored.
		/// </summary>
		private void InitSelectedActivityTypesToSync(PELTERIAActivityType[] selectedActivityTypeList)
		{
			log.Debug("InitSelectedActivityTypesToSync");
			PELTERIAActivityType userActivityType;
			PELTERIAActivityType listEntryActivityType;
			for(int i=0; i<selectedActivityTypeList.Length; i++)
			{
				userActivityType = selectedActivityTypeList[i];
				for(int j=0; j<this.clbActivities.Items.Count; j++)
				{
					listEntryActivityType = (PELTERIAActivityType)this.clbActivities.Items[j];
					if(listEntryActivityType.ActivityTypeName == userActivityType.ActivityTypeName)
					{
						this.clbActivities.SetItemChecked(j, true);
					}
				}
			}
			log.Debug("/InitSelectedActivityTypesToSync");
		}

		/// <summary>
		/// cbSyncNH is unchecked only when both the history count and the notes count are None. Any
		/// other combination checks it.
		/// </summary>
		private void InitNotesHistoryPanelControls(DTOUserWizardData dtoUserWizardData)
		{
			log.Debug("InitNotesHistoryPanelControls");
			cmbNumberHToSync.DataSource = ResourceUtils.createNoHToSyncList();
			cmbNumberHToSync.DisplayMember = "Data";
			cmbNumberHToSync.ValueMember = "EnumValue";

			cmbNumberNToSync.DataSource = ResourceUtils.createNoNToSyncList();
			cmbNumberNToSync.DisplayMember = "Data";
			cmbNumberNToSync.ValueMember = "EnumValue";

			if(dtoUserWizardData.CurrentFilter.NumberHToSync.Equals(NumberHToSync.None) &&
				dtoUserWizardData.CurrentFilter.NumberNToSync.Equals(NumberNToSync.None))
			{
				cbSyncNH.Checked = false;
			}
			else
			{
				cbSyncNH.Checked = true;
			}

			cmbNumberHToSync.SelectedValue = (int)dtoUserWizardData.CurrentFilter.NumberHToSync;
			// If the saved value has no matching EnumValue, SelectedValue stays null and the
			// second entry (index 1) is chosen instead, which needs at least two entries in the
			// list.
			if (cmbNumberHToSync.SelectedValue == null)
				cmbNumberHToSync.SelectedIndex = 1;
			
			cmbNumberNToSync.SelectedValue = (int)dtoUserWizardData.CurrentFilter.NumberNToSync;
			if (cmbNumberNToSync.SelectedValue == null)
				cmbNumberNToSync.SelectedIndex = 1;
			
			DTODBCache dbCache = GetDatabaseCache();
			if (dbCache != null)
			{
				InitNHTypes(dbCache.NHTypeList, dtoUserWizardData.CurrentFilter.NHTypesToSync);
			}
			log.Debug("/InitNotesHistoryPanelControls");
		}

		/// <summary>
		/// Unlike activity types, every notes/history type from the cache is added, with no ID
		/// filtering.
		/// </summary>
		private void  InitNHTypes(PELTERIANoteHistoryType[] pelteriaNHTypeList, PELTERIANoteHistoryType[] selectedNHTypeList)
		{
			log.Debug("InitNHTypes");
			this.clbNHistories.Items.Clear();
			this.clbNHistories.BeginUpdate();
			PELTERIANoteHistoryType pelteriaNoteHistoryType;

			for (int i=0;i<pelteriaNHTypeList.Length;i++)
			{
				pelteriaNoteHistoryType = pelteriaNHTypeList[i];
				this.clbNHistories.Items.Add(pelteriaNoteHistoryType);
				
			}
			if (selectedNHTypeList != null)
			{
				InitSelectedNoteHistoryTypesToSync(selectedNHTypeList);
			}
			
			this.clbNHistories.EndUpdate();
		    log.Debug("/InitNHTypes");
		}

		/// <summary>
		/// Same name-based matching as for activity types, here on NHistoryTypeName.
		/// </summary>
		private void InitSelectedNoteHistoryTypesToSync(PELTERIANoteHistoryType[] selectedNHTypeList)
		{
			log.Debug("InitSelectedNoteHistoryTypesToSync");
			PELTERIANoteHistoryType userNHType;
			PELTERIANoteHistoryType listEntryNHType;
			for(int i=0; i<selectedNHTypeList.Length; i++)
			{
				userNHType = selectedNHTypeList[i];
				for(int j=0; j<this.clbNHistories.Items.Count; j++)
				{
					listEntryNHType = (PELTERIANoteHistoryType)this.clbNHistories.Items[j];
					if(listEntryNHType.NHistoryTypeName == userNHType.NHistoryTypeName)
					{
						this.clbNHistories.SetItemChecked(j, true);
					}
				}
			}
			log.Debug("/InitSelectedNoteHistoryTypesToSync");
		}
		
		/// <summary>
		/// Shows the opportunity field-mapping summary and mapped fields for the new user. The
		/// three controls are enabled only while opportunity sync is checked. The field lists come
		/// from the user, or, when the user has none, from the cache user whose DBUserName matches
		/// tbDBUserName ignoring case.
		/// </summary>
		private void InitOpportunityMappingInfoPane()
		{
			DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)Controller.Data;
			PELTERIAUser pelteriaUser = ((UserWizardController)Controller).GetNewUser();

			this.tbOppMappedFields.Enabled = cbSyncOpportunities.Checked;
			this.lbOppMappedFields.Enabled = this.cbSyncOpportunities.Checked;
			this.llblChangeOppFieldMapping.Enabled = this.cbSyncOpportunities.Checked;				

			if(pelteriaUser != null)
			{
				PELTERIAOpportunityFieldInfo[] opportunityFieldInfoList = pelteriaUser.OpportunityFieldInfoList;
				DTOOpportunityFieldInfo[] dtoOpportunityFieldInfoList =	pelteriaUser.DTOOpportunityFieldInfoList;

				if (opportunityFieldInfoList == null)
				{						
					DTODBCache dbCache = GetDatabaseCache();
					if (dbCache != null)
					{
						// Setting i to the length stops at the first case-insensitive name match.
						for (int i = 0; i < dbCache.UserList.Length; i++)
						{
							if (dbCache.UserList[i].DBUserName.ToUpper() == tbDBUserName.Text.ToUpper())
							{
								opportunityFieldInfoList =	dbCache.UserList[i].OpportunityFieldInfoList;
								dtoOpportunityFieldInfoList = dbCache.UserList[i].DTOOpportunityFieldInfoList;
								i = dbCache.UserList.Length;
							}
						}

						if (pelteriaUser.DTOOpportunityFieldInfoList == null)
						{
							// The cache lists are stored on the new user through the FieldMapUtil
							// clone helpers, but only when the user had no DTO list yet.
							pelteriaUser.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(dtoOpportunityFieldInfoList);
							pelteriaUser.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(opportunityFieldInfoList);
						}
					}
				}

				if (opportunityFieldInfoList != null)
				{
					// The summary needs the plain field info list. The mapped-field list box is
					// filled later from the user's DTO list.
					int noMappedFields = FieldMapUtil.CountOpportunityMappedFields(opportunityFieldInfoList);
					StringBuilder fieldMapTextBuilder = new StringBuilder();
					int calcMaxListSize = 0;
					int calcAvgListSize = 0;
					// Both sizes are filled by reference, and only the average and the maximum are
					// used in the summary lines.
					FieldMapUtil.CheckOpportunityDropDownListsSize(ref calcMaxListSize, ref calcAvgListSize,
						opportunityFieldInfoList);

					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text1"), 
						new Object[] {noMappedFields, opportunityFieldInfoList.Length, System.Environment.NewLine}));
					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text2"), 
						new Object[] {FieldMapUtil.CountOpportunityFieldsWithDropDownItems(opportunityFieldInfoList), System.Environment.NewLine}));
					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text3"), 
						new Object[] {calcAvgListSize, System.Environment.NewLine}));
					// The maximum list size is turned into a percentage text, with the "not set"
					// warning string passed along for FieldMapUtil to use.
					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text4"), 
						new Object[] {FieldMapUtil.CalculateDropDownSizeInPercentage(calcMaxListSize,
						WinUIUtils.getResourceString("warn.configsize.notset")), System.Environment.NewLine}));
					// This fifth summary line has only a line break as its argument; the
					// contact-field summary stops after four lines.
					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text5"), 
						new Object[] {System.Environment.NewLine}));

					this.tbOppMappedFields.Text = fieldMapTextBuilder.ToString();
						
					// Runs when the user already had a field info list but no DTO list. In that
					// case only the DTO list is taken from the cache and stored on the user.
					if (dtoOpportunityFieldInfoList == null)
					{						
						DTODBCache dbCache = GetDatabaseCache();
						if (dbCache != null)
						{
							for (int i = 0; i < dbCache.UserList.Length; i++)
							{
								if (dbCache.UserList[i].DBUserName.ToUpper() == tbDBUserName.Text.ToUpper())
								{
									opportunityFieldInfoList =	dbCache.UserList[i].OpportunityFieldInfoList;
									dtoOpportunityFieldInfoList = dbCache.UserList[i].DTOOpportunityFieldInfoList;
									i = dbCache.UserList.Length;
								}
							}

							if (pelteriaUser.DTOOpportunityFieldInfoList == null)
							{
								pelteriaUser.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(dtoOpportunityFieldInfoList);
							}
						}
					}
				}
				else
				{
					this.tbOppMappedFields.Text = "";
				}

				// The list box is rebuilt from the user's DTO list, not the local variables, so it
				// shows only what was stored on the user. UserDefinedName is shown for each entry.
				lbOppMappedFields.Items.Clear();

				if(pelteriaUser.DTOOpportunityFieldInfoList != null)
				{
					for(int j=0; j<pelteriaUser.DTOOpportunityFieldInfoList.Length; j++)
					{
						if(pelteriaUser.DTOOpportunityFieldInfoList[j].IsMapped)
						{
							this.lbOppMappedFields.Items.Add(pelteriaUser.DTOOpportunityFieldInfoList[j]);
						}
					}
				}

				this.lbOppMappedFields.DisplayMember = "UserDefinedName";
			}

		}


		/// <summary>
		/// Follows the same steps as the opportunity pane for contact fields, filling tbFieldMap
		/// and lbMappedFields. It enables no controls and writes a four-line summary.
		/// </summary>
		private void InitMappingInfoPane()
		{
			DTOUserWizardData dtoUserWizardData = (DTOUserWizardData)Controller.Data;
			PELTERIAUser pelteriaUser = ((UserWizardController)Controller).GetNewUser();

			if(pelteriaUser != null)
			{
				PELTERIAFieldInfo[] fieldInfoList = pelteriaUser.FieldInfoList;
				DTOFieldInfo[] dtoFieldInfoList =	pelteriaUser.DTOFieldInfoList;

				if (fieldInfoList == null)
				{						
					DTODBCache dbCache = GetDatabaseCache();
					if (dbCache != null)
					{
						for (int i = 0; i < dbCache.UserList.Length; i++)
						{
							if (dbCache.UserList[i].DBUserName.ToUpper() == tbDBUserName.Text.ToUpper())
							{
								fieldInfoList =	dbCache.UserList[i].FieldInfoList;
								dtoFieldInfoList = dbCache.UserList[i].DTOFieldInfoList;
								i = dbCache.UserList.Length;
							}
						}

						if (pelteriaUser.DTOFieldInfoList == null)
						{
							pelteriaUser.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(dtoFieldInfoList);
							pelteriaUser.FieldInfoList = FieldMapUtil.CloneFieldInfoList(fieldInfoList);
						}
					}
				}

				if (fieldInfoList != null)
				{
					// Text1 receives the mapped count and the total, e.g. 12 mapped of 40 fields,
					// plus a line break.
					int noMappedFields = FieldMapUtil.CountMappedFields(fieldInfoList);
					StringBuilder fieldMapTextBuilder = new StringBuilder();
					int calcMaxListSize = 0;
					int calcAvgListSize = 0;
					FieldMapUtil.CheckDropDownListsSize(ref calcMaxListSize, ref calcAvgListSize,
						fieldInfoList);

					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text1"), 
						new Object[] {noMappedFields, fieldInfoList.Length, System.Environment.NewLine}));
					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text2"), 
						new Object[] {FieldMapUtil.CountFieldsWithDropDownItems(fieldInfoList), System.Environment.NewLine}));
					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text3"), 
						new Object[] {calcAvgListSize, System.Environment.NewLine}));
					fieldMapTextBuilder.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping-summary.text4"), 
						new Object[] {FieldMapUtil.CalculateDropDownSizeInPercentage(calcMaxListSize,
						WinUIUtils.getResourceString("warn.configsize.notset")), System.Environment.NewLine}));

					this.tbFieldMap.Text = fieldMapTextBuilder.ToString();
						
					if (dtoFieldInfoList == null)
					{						
						DTODBCache dbCache = GetDatabaseCache();
						if (dbCache != null)
						{
							for (int i = 0; i < dbCache.UserList.Length; i++)
							{
								if (dbCache.UserList[i].DBUserName.ToUpper() == tbDBUserName.Text.ToUpper())
								{
									fieldInfoList =	dbCache.UserList[i].FieldInfoList;
									dtoFieldInfoList = dbCache.UserList[i].DTOFieldInfoList;
									i = dbCache.UserList.Length;
								}
							}

							if (pelteriaUser.DTOFieldInfoList == null)
							{
								pelteriaUser.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(dtoFieldInfoList);
							}
						}
					}
				}
				else
				{
					this.tbFieldMap.Text = "";
				}

				lbMappedFields.Items.Clear();

				if(pelteriaUser.DTOFieldInfoList != null)
				{
					for(int j=0; j<pelteriaUser.DTOFieldInfoList.Length; j++)
					{
						if(pelteriaUser.DTOFieldInfoList[j].IsMapped)
						{
							this.lbMappedFields.Items.Add(pelteriaUser.DTOFieldInfoList[j]);
						}
					}
				}

				this.lbMappedFields.DisplayMember = "UserDefinedName";
			}

		}

		/// <summary>
		/// Walks groups and their SubGroupList recursively, adding the names of groups whose
		/// non-empty ID is in guids to namesList. The text box shows the group whose ID equals the
		/// profile's new-contacts GUID, and the last matching write wins. The cache user lookup and
		/// the Account Pro check run again at every level.
		/// </summary>
		private void GetGroupNamesFromGuids(string[] guids, PELTERIAGroup[] groups, ArrayList namesList, SyncProfile profile)
		{
			PELTERIAUser servUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, tbDBUserName.Text);
			string loginUser = servUser.FullName;

			foreach(PELTERIAGroup group in groups)
			{
				if (group != null)
				{
					
					if(IsGroupInGuidsList(group.ID, guids) && group.ID != "")
					{
						namesList.Add(group.Name);
						if (group.ID == profile.GroupForNewContactsGUID)
						{
							this.tbGroupForNewContacts.Text = group.Name;
						}
					}

					if(group.SubGroupList != null)
					{
						// Subgroups are held in an ArrayList, so they are turned into an array
						// before recursing.
						GetGroupNamesFromGuids(guids, (PELTERIAGroup[])group.SubGroupList.ToArray(typeof(PELTERIAGroup)), namesList, profile);
					}
				}
			}
			// For Account Pro with no new-contacts group saved, the auto-sync group name built
			// from the login user is shown. A null GroupForNewContactsGUID counts as none saved.
			if (IsAccountPro(profile.AccountTypeName))
			{
				if (profile.GroupForNewContactsGUID == null || profile.GroupForNewContactsGUID.Equals(""))
				{
					this.tbGroupForNewContacts.Text = "-Auto-Sync-PELTERIA-" + loginUser;
				}
			}
		}

		/// <summary>
		/// Copies guidList into an ArrayList and uses Contains, so the match is an exact,
		/// case-sensitive Equals. guidList must be non-null, because foreach over null throws.
		/// </summary>
		private bool IsGroupInGuidsList(string guid, string[] guidList)
		{
			ArrayList GUIDlist = new ArrayList();
			foreach(string groupGUID in guidList)
			{
				GUIDlist.Add(groupGUID);
			}

			if (GUIDlist.Contains(guid))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the saved activity type names in order, or an empty array when the profile has
		/// none.
		/// </summary>
		private string[] GetActivityTypeNames(SyncProfile profile)
		{
			ArrayList namesList = new ArrayList();
			if (profile.ActivityTypesToSync != null)
			{
				for (int i=0; i<profile.ActivityTypesToSync.Length; i++)
				{
					namesList.Add(profile.ActivityTypesToSync[i].ActivityTypeName);	
				}		
			}

			string[] namesText = (string[])namesList.ToArray(typeof(string));
			return namesText;
		}

		/// <summary>
		/// Rebuilds the scheduled-for resource list and returns the Data of the entry whose
		/// EnumValue equals the profile value as an int. Returns an empty string when no entry
		/// matches.
		/// </summary>
		private string GetScheduledForText(SyncProfile profile)
		{
			ArrayList listSource = ResourceUtils.createScheduledForList();											
			int val = (int)profile.SyncActivitiesFor;
			for (int i=0; i<listSource.Count; i++)
			{
				if (((EnumeratedDataSource)listSource[i]).EnumValue.Equals(val))
				{
					return ((EnumeratedDataSource)listSource[i]).Data;				
				}
			}
			return "";
		}

		/// <summary>
		/// Same lookup as GetScheduledForText, against the activity starting list.
		/// </summary>
		private string GetStartingText(SyncProfile profile)
		{
			ArrayList listSource = ResourceUtils.createActivityStartingList();											
			int val = (int)profile.SyncActivitiesStarting;
			for (int i=0; i<listSource.Count; i++)
			{
				if (((EnumeratedDataSource)listSource[i]).EnumValue.Equals(val))
				{
					return ((EnumeratedDataSource)listSource[i]).Data;				
				}
			}
			return "";
		}

		/// <summary>
		/// Same lookup again, against the activity ending list.
		/// </summary>
		private string GetEndingText(SyncProfile profile)
		{
			ArrayList listSource = ResourceUtils.createActivityEndingList();										
			int val = (int)profile.SyncActivitiesEnding;
			for (int i=0; i<listSource.Count; i++)
			{
				if (((EnumeratedDataSource)listSource[i]).EnumValue.Equals(val))
				{
					return ((EnumeratedDataSource)listSource[i]).Data;				
				}
			}
			return "";
		}

		/// <summary>
		/// Returns the saved notes/history type names, or an empty array when none are saved.
		/// </summary>
		private string[] GetNHTypeNames(SyncProfile profile)
		{
			ArrayList namesList = new ArrayList();
			if (profile.NHTypesToSync != null)
			{
				for (int i=0; i<profile.NHTypesToSync.Length; i++)
				{
					namesList.Add(profile.NHTypesToSync[i].NHistoryTypeName);	
				}		
			}

			string[] namesText = (string[])namesList.ToArray(typeof(string));
			return namesText;
		}
		
		private void InitOpportunityPanelControls(DTOUserWizardData dtoUserWizardData)
		{
			log.Debug("InitOpportunityPanelControls");
			cbSyncOpportunities.Checked = dtoUserWizardData.CurrentFilter.SyncOpportunities;
			// The status list is usable only when security is purchased and opportunity sync is
			// on. Both come from the saved filter state at init time.
			clbOppsStatus.Enabled = dtoUserWizardData.CurrentFilter.SecurityPurchased && cbSyncOpportunities.Checked;

			DTODBCache dbCache = GetDatabaseCache();
			if (dbCache != null)
			{
				// Processes are filled only when a cache exists, but statuses are always
				// initialized because they use the list's existing items.
				InitProcesses(dbCache.ProcessList, dtoUserWizardData.CurrentFilter.ProcessesToSync);
			}
			InitStatuses(dtoUserWizardData.CurrentFilter.StatusesToSync);
			log.Debug("/InitOpportunityPanelControls");
		}

		/// <summary>
		/// Rebuilds clbProcesses from the cache. With saved processes, those are checked by name.
		/// With none saved, every process and the select-all box are checked in wizard mode only,
		/// and nothing is checked otherwise.
		/// </summary>
		private void  InitProcesses(PELTERIAProcess[] pelteriaProcessList, PELTERIAProcess[] selectedProcessList)
		{
			log.Debug("InitProcesses");
			clbProcesses.Items.Clear();
			clbProcesses.BeginUpdate();
			PELTERIAProcess process;
			for(int i=0; i<pelteriaProcessList.Length; i++)
			{
				process = pelteriaProcessList[i];
				{
					this.clbProcesses.Items.Add(process);
				}
			}

			if (selectedProcessList != null)
			{
				InitSelectedProcessesToSync(selectedProcessList);
			}
			else if(IsInWizardMode)
			{
				for (int i=0; i<clbProcesses.Items.Count; i++)
				{
					clbProcesses.SetItemChecked(i, true);
				}
				cbSelectAllProcesses.Checked = true;
			}
			
			this.clbProcesses.EndUpdate();
			log.Debug("/InitNHTypes");
		}

		/// <summary>
		/// Checks each list process whose ProcessName equals a saved one, with case-sensitive
		/// equality.
		/// </summary>
		private void InitSelectedProcessesToSync(PELTERIAProcess[] selectedProcessList)
		{
			log.Debug("InitSelectedProcessesToSync");
			PELTERIAProcess userProcess;
			PELTERIAProcess listEntryProcess;
			for(int i=0; i<selectedProcessList.Length; i++)
			{
				userProcess = selectedProcessList[i];
				for(int j=0; j<this.clbProcesses.Items.Count; j++)
				{
					listEntryProcess = (PELTERIAProcess)this.clbProcesses.Items[j];
					if(listEntryProcess.ProcessName == userProcess.ProcessName)
					{
						this.clbProcesses.SetItemChecked(j, true);
					}
				}
			}
			log.Debug("/InitSelectedProcessesToSync");
		}

		/// <summary>
		/// Items are neither cleared nor added here, so the saved status strings are matched
		/// against whatever clbOppsStatus already holds. With no saved statuses, only the first
		/// item is checked, which needs at least one item.
		/// </summary>
		private void InitStatuses(string[] selectedStatuses)
		{
			log.Debug("InitStatus");
			this.clbOppsStatus.BeginUpdate();
			if (selectedStatuses != null)
			{
				string userStatus;
				string listEntryStatus;
				for(int i=0; i<selectedStatuses.Length; i++)
				{
					userStatus = selectedStatuses[i];
					for(int j=0; j<this.clbOppsStatus.Items.Count; j++)
					{
						listEntryStatus = (string)this.clbOppsStatus.Items[j];
						if(listEntryStatus.ToString() == userStatus)
						{
							this.clbOppsStatus.SetItemChecked(j, true);
						}
					}
				}
			}
			else
			{
				clbOppsStatus.SetItemChecked(0, true);
			}
			
			this.clbOppsStatus.EndUpdate();
			log.Debug("/InitStatus");
		}

		/// <summary>
		/// Returns false when showing the progress form or loading throws. In that case the
		/// progress form is closed and the message is kept in errorMessageLoadDBCache for the
		/// caller. On success this method leaves the progress form open.
		/// </summary>
		private bool LoadDBCache()
		{
			try
			{
				string title = WinUIUtils.getResourceString("progressform.add.database");
				DisplayDBProgressForm(title);
				RunLoadDBCacheThread();
			}
			catch(Exception exception)
			{
				ProgressForm.CloseForm();
				errorMessageLoadDBCache = exception.Message;
				string errMsg = "LoadDBCache error: " + exception.Message;
				log.Warn(errMsg);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The label uses the typed database path when tbDatabase has text, and otherwise the
		/// selected lbActDatabases entry. Only the file name without its extension is shown, e.g.
		/// "C:\Data\Sales.pad" gives "Sales". An exception here is caught by LoadDBCache.
		/// </summary>
		private void DisplayDBProgressForm(string title)
		{
			string name = "";
			if (!tbDatabase.Text.Equals(""))
			{				
				name = string.Format(WinUIUtils.getResourceString("loginform.database.name"), 
					Path.GetFileNameWithoutExtension(tbDatabase.Text));
			}
			else
			{
				name = string.Format(WinUIUtils.getResourceString("loginform.database.name"), 
					Path.GetFileNameWithoutExtension(((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName));
			
			}
			// After the form is displayed, it is attached to the controller as a subscriber.
			ProgressForm.DisplayProgressForm(title, LayoutType.TwoLabels, name, false, "");
			((UserWizardController)Controller).AttachSubscriber(ProgressForm.progressForm);
		}

		private void RunLoadDBCacheThread()
		{
			HHCDBSettings dbSettings = null;

			// For a changed admin login, the selected list item's settings object is reused and
			// its admin name and password are overwritten in place. Otherwise a new settings
			// object is built from the typed database path.
			if (IsChangedDBAdminLogin)
			{
				dbSettings = (HHCDBSettings)lbActDatabases.SelectedItem;
				dbSettings.DatabaseFileName = dbSettings.DatabaseFileName;
				dbSettings.AdminUserName = tbDBAdmin.Text;
				dbSettings.AdminPassword = new Password(tbAdminPassword.Text);
				
			}
			else
			{
				dbSettings = new HHCDBSettings(PELTERIAPluginMode.ProviderPlugin);
				dbSettings.DatabaseFileName = tbDatabase.Text;
				dbSettings.AdminUserName = tbDBAdmin.Text;
				dbSettings.AdminPassword = new Password(tbAdminPassword.Text);

			}
			((UserWizardController)Controller).LoadDBCache(dbSettings);

			((DTOUserWizardData)Controller.Data).CurrentDBSetting = dbSettings;

			MainController mainController = ((UserWizardController)Controller).GetMainController();
			DTODBCache dtoDBCache = mainController.GetDBCache(dbSettings.CurrentDatabase);
			((DTOUserWizardData)Controller.Data).CurrentDBSetting.ActivityTypeList = dtoDBCache.ActivityTypeList;
			((DTOUserWizardData)Controller.Data).CurrentDBSetting.Priorities = dtoDBCache.Priorities;
			((DTOUserWizardData)Controller.Data).CurrentDBSetting.ProcessList = dtoDBCache.ProcessList;
			((DTOUserWizardData)Controller.Data).CurrentDBSetting.Products = dtoDBCache.Products;
		}

		
	}
}
