/*
 * Drives the main window's side panes and status bar from the account selected in the user grid.
 * Each Init method reloads the shared m_selectedPELTERIAUser field through GetSelectedUser. It
 * then uses the account type and sync settings to decide whether a collapsible pane shows its
 * detail labels and text boxes or a single syncing label. The Add and Remove helpers swap those
 * child controls in and out and resize the pane. Status bar methods read the controller, the
 * configuration and the registry to show sync, connection and upgrade state. The filter helpers
 * look up rows of m_userAccountsTable, and DeleteSelectedUser removes an account, rebuilds that
 * table and reselects a row.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Diagnostics;

using Microsoft.Win32;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.ConnectionManagement;
using ConnectionState = Norreren.PELTERIA.Shared.ConnectionManagement.ConnectionState;
using Norreren.PELTERIA.Shared.Resources;
using System.Collections.Generic;
using Norreren.PELTERIA.ConfigurationManager;
using System.Runtime.Remoting.Activation;
using System.Windows.Forms.Design;


namespace Norreren.PELTERIA.WinUI.Forms
{
	public partial class MainForm : BaseForm
	{
        /// <summary>
        /// Resizing collapsible panel
        /// </summary>
        /// 
        private void RemoveActivitiesControls() {
            // Swaps the activity detail labels and boxes out for the single lblSyncing label. The
            // final height depends on expansion: 90 when expanded, leaving room for the syncing
            // message, and 40 when collapsed.
            xpActivitiesInfo.Size = this.GetXPActivitiesDefaultSize();
            this.xpActivitiesInfo.Controls.Remove(this.lblScheduled);
            this.xpActivitiesInfo.Controls.Remove(this.lblStarting);
            this.xpActivitiesInfo.Controls.Remove(this.lblEnding);
            this.xpActivitiesInfo.Controls.Remove(this.lblActivityTypes);
            this.xpActivitiesInfo.Controls.Remove(this.tbScheduled);
            this.xpActivitiesInfo.Controls.Remove(this.tbStarting);
            this.xpActivitiesInfo.Controls.Remove(this.tbEnding);
            this.xpActivitiesInfo.Controls.Remove(this.tbActivityTypes);
            this.xpActivitiesInfo.Controls.Add(this.lblSyncing);
            if (this.xpActivitiesInfo.IsExpanded) {
                xpActivitiesInfo.Size = new Size(183, 90);
            } else {
                xpActivitiesInfo.Size = new Size(183, 40);
            }
            // tbActivityTypes is parked at the top of the pane while it is detached;
            // AddActivitiesControls moves it back to (72, 127).
            tbActivityTypes.Location = new Point(72, 2);
            this.xpActivitiesInfo.Refresh();
        }

        private void AddActivitiesControls() {
            // Reverses RemoveActivitiesControls: the detail controls come back, lblSyncing goes,
            // and all eight are made visible. The height is 215 when expanded; when collapsed, the
            // 232 default set first is left in place.
            xpActivitiesInfo.Size = GetXPActivitiesDefaultSize();
            this.xpActivitiesInfo.Controls.Add(this.lblScheduled);
            this.xpActivitiesInfo.Controls.Add(this.lblStarting);
            this.xpActivitiesInfo.Controls.Add(this.lblEnding);
            this.xpActivitiesInfo.Controls.Add(this.lblActivityTypes);
            this.xpActivitiesInfo.Controls.Add(this.tbScheduled);
            this.xpActivitiesInfo.Controls.Add(this.tbStarting);
            this.xpActivitiesInfo.Controls.Add(this.tbEnding);
            this.xpActivitiesInfo.Controls.Add(this.tbActivityTypes);
            this.xpActivitiesInfo.Controls.Remove(this.lblSyncing);
            SetActivityControlsVisible(true);
            if (this.xpActivitiesInfo.IsExpanded) {
                xpActivitiesInfo.Size = new Size(183, 215);
            }

            // Undoes the (72, 2) parking position set by RemoveActivitiesControls and fixes the
            // box at 96 by 56.
            tbActivityTypes.Location = new Point(72, 127);
            tbActivityTypes.Size = new Size(96, 56);
            this.xpActivitiesInfo.Refresh();
        }

        private void AddOpportunityControls() {
            // Same pattern for the opportunity pane with its two labels and two text boxes; the
            // expanded height is 185, otherwise the 232 default stays.
            xpOpportunityInfo.Size = GetXPOpportunityDefaultSize();
            this.xpOpportunityInfo.Controls.Add(this.lblProcesses);
            this.xpOpportunityInfo.Controls.Add(this.lblStatuses);
            this.xpOpportunityInfo.Controls.Add(this.tbProcesses);
            this.xpOpportunityInfo.Controls.Add(this.tbStatuses);
            this.xpOpportunityInfo.Controls.Remove(this.lblOpportunitySyncing);
            SetOpportunityControlsVisible(true);
            if (this.xpOpportunityInfo.IsExpanded) {
                xpOpportunityInfo.Size = new Size(183, 185);
            }

            // Both boxes were parked at (72, 2) by RemoveOpportunityControls; these lines put
            // Processes (y 55, 64 high, ending at 119) above Statuses (y 129, 28 high).
            tbProcesses.Location = new Point(72, 55);
            tbProcesses.Size = new Size(96, 64);
            tbStatuses.Location = new Point(72, 129);
            tbStatuses.Size = new Size(96, 28);
            this.xpOpportunityInfo.Refresh();
        }

        /// <summary>
        /// Both this pane and the activities pane default to 183 by 232; the Add and Remove methods
        /// apply it first and then override the height where expansion calls for it.
        /// </summary>
        private Size GetXPOpportunityDefaultSize() {
            Size xpOpportunityInfoDefaultSize = new Size(183, 232);
            return xpOpportunityInfoDefaultSize;
        }

        private Size GetXPActivitiesDefaultSize() {
            Size xpActivitiesInfoDefaultSize = new Size(183, 232);
            return xpActivitiesInfoDefaultSize;
        }

        /// <summary>
        /// Only toggles visibility; whether the controls are children of the pane is handled by the
        /// Add and Remove methods.
        /// </summary>
        private void SetOpportunityControlsVisible(bool visible) {
            lblProcesses.Visible = visible;
            lblStatuses.Visible = visible;
            tbProcesses.Visible = visible;
            tbStatuses.Visible = visible;
        }

        private void SetActivityControlsVisible(bool visible) {
            lblScheduled.Visible = visible;
            lblStarting.Visible = visible;
            lblEnding.Visible = visible;
            lblActivityTypes.Visible = visible;
            tbScheduled.Visible = visible;
            tbStarting.Visible = visible;
            tbEnding.Visible = visible;
            tbActivityTypes.Visible = visible;
        }

		/// <summary>
		/// Update display components
		/// </summary>
		private void InitMappingInfo()
		{
			// Refreshes the shared field that the Fill and Init methods read; if no user is
			// selected, the summary box keeps its previous text.
			m_selectedPELTERIAUser = GetSelectedUser();
			if (m_selectedPELTERIAUser != null)
			{
				// The mapped count and the two ref counters are worked out before the null check
				// on FieldInfoList; the counters start at zero, and CheckDropDownListsSize fills
				// the values used by text3 and text4 below.
				int mappedFields =FieldMapUtil.CountMappedFields(m_selectedPELTERIAUser.FieldInfoList);
				StringBuilder sb = new StringBuilder();
				int dropDownItemsTotal = 0;
				int noDropDownsWithItemsDefined = 0;
				
				FieldMapUtil.CheckDropDownListsSize(ref dropDownItemsTotal, 
					ref noDropDownsWithItemsDefined, m_selectedPELTERIAUser.FieldInfoList);
				// With no field list the summary becomes empty. With one, every account gets the
				// mapped-of-total line, and only Pro accounts get the three drop-down lines.
				if(m_selectedPELTERIAUser.FieldInfoList != null) 
				{
					sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"), 
						mappedFields, 
						m_selectedPELTERIAUser.FieldInfoList.Length, 
						Environment.NewLine));
					if (IsPELTERIAUserAccountPro(m_selectedPELTERIAUser)) {
						sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"), 
							FieldMapUtil.CountFieldsWithDropDownItems(m_selectedPELTERIAUser.FieldInfoList), 
							Environment.NewLine));
						sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"), 
							noDropDownsWithItemsDefined, 
							Environment.NewLine));
						// The drop-down item total goes to CalculateDropDownSizeInPercentage
						// together with the not-set warning text, and the result fills text4.
						sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"),  
							FieldMapUtil.CalculateDropDownSizeInPercentage(dropDownItemsTotal, 
							WinUIUtils.getResourceString("warn.configsize.notset")), 
							Environment.NewLine));

					}
				}
				tbMappingSummary.Text = sb.ToString();
			}
		}
		
		/// <summary>
		/// Sets up the histories pane from NumberHToSync and NumberNToSync: either count being
		/// non-zero means syncing is on, and both ZERO means it is off. The account-type check that
		/// follows can override this. Native accounts have both counts forced to ZERO on the
		/// in-memory user, and the pane's link and label are disabled.
		/// </summary>
		private void InitNHInfo()
		{
			log.Debug("\tInitNHInfo");
			m_selectedPELTERIAUser = GetSelectedUser();
			// A missing user ends the method after the status is set, so no pane control is
			// touched.
			if (m_selectedPELTERIAUser == null) {
				this.SetSyncStatusUserDoesNotExist();
				return;
			}			
			if (!m_selectedPELTERIAUser.NumberHToSync.Equals(NumberHToSync.ZERO)
				|| !m_selectedPELTERIAUser.NumberNToSync.Equals(NumberNToSync.ZERO))
			{
				llblNHChange.Enabled = true;
				lblNHSyncing.Enabled = true;
				// Controls are only added and filled while the pane is open; when it is collapsed,
				// only tbNHTypes is detached.
				if (this.xpNHistoriesInfo.IsExpanded) {
					// AddNHistoriesControls calls SetNHistoriesControlsVisible, which checks
					// tbMostRecent.Text before FillMostRecentHTextBox runs on the next line, so
					// that check sees the text from the previous fill.
					this.AddNHistoriesControls();
					this.FillMostRecentHTextBox();
					this.FillMostRecentNTextBox();
					this.FillNHTypesTextBox();
				} else {
					this.xpNHistoriesInfo.Controls.Remove(this.tbNHTypes);
				}
			}
			else
			{
				// With syncing off, the message is set only when the pane is expanded, but the
				// detail controls are removed either way.
				if (this.xpNHistoriesInfo.IsExpanded) {
					lblNHSyncing.Visible = true;
					lblNHSyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
				}
				RemoveNHistoriesControls();
			}
			// Runs after the branch above, so native accounts always end with the link and label
			// disabled, even when the first branch enabled them.
			if (IsPELTERIAUserAccountNative(m_selectedPELTERIAUser)) {
				if (!m_selectedPELTERIAUser.NumberHToSync.Equals(NumberHToSync.ZERO)
					|| !m_selectedPELTERIAUser.NumberNToSync.Equals(NumberNToSync.ZERO)) {
					// Changes the selected user object itself, not just the display: for example,
					// a non-zero H setting with N at ZERO ends with both at ZERO.
					m_selectedPELTERIAUser.NumberHToSync = NumberHToSync.ZERO;
					m_selectedPELTERIAUser.NumberNToSync = NumberNToSync.ZERO;
					if (this.xpNHistoriesInfo.IsExpanded) {
						lblNHSyncing.Visible = true;
						lblNHSyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
					}
					RemoveNHistoriesControls();
				}
				llblNHChange.Enabled = false;
				lblNHSyncing.Enabled = false;
			} else {
				llblNHChange.Enabled = true;
				lblNHSyncing.Enabled = true;
			}
			log.Debug("\t/InitNHInfo");
		}

        /// <summary>
        /// Same shape as InitNHInfo, but keyed on SyncOpportunities, with the three Entry account
        /// types as the override that turns syncing off.
        /// </summary>
        private void InitOpportunityInfo() {
            log.Debug("InitOpportunityInfo");            
            m_selectedPELTERIAUser = GetSelectedUser();
            if (m_selectedPELTERIAUser == null) {
                this.SetSyncStatusUserDoesNotExist();
                return;
            }
            if (m_selectedPELTERIAUser.SyncOpportunities) {
                llblOpportunityChange.Enabled = true;
                lblOpportunitySyncing.Enabled = true;
                // When collapsed, only the two text boxes are detached; the two labels stay
                // children of the pane.
                if (this.xpOpportunityInfo.IsExpanded) {
                    this.AddOpportunityControls();
                    this.FillProcessesTextBox();
                    this.FillStatusesTextBox();
                } else {
                    this.xpOpportunityInfo.Controls.Remove(this.tbProcesses);
                    this.xpOpportunityInfo.Controls.Remove(this.tbStatuses);
                }
                
            } else {
                // Unlike InitNHInfo, the collapsed case here also detaches the syncing label that
                // RemoveOpportunityControls has just added.
                this.RemoveOpportunityControls();
                if (this.xpOpportunityInfo.IsExpanded) {
                    lblOpportunitySyncing.Visible = true;
                    lblOpportunitySyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                } else {
                    this.xpOpportunityInfo.Controls.Remove(this.lblOpportunitySyncing);
                }
            }            
            if (IsPELTERIAUserAccountEntry(m_selectedPELTERIAUser)) {
                // Writes false to the in-memory user, which InitOpportunityMappingInfo reads if it
                // runs afterwards.
                m_selectedPELTERIAUser.SyncOpportunities = false;
                if (this.xpOpportunityInfo.IsExpanded) {
                    lblOpportunitySyncing.Visible = true;
                    lblOpportunitySyncing.Text = WinUIUtils.getResourceString("text.syncing.disabled");
                }
                this.RemoveOpportunityControls();
                llblOpportunityChange.Enabled = false;
                lblOpportunitySyncing.Enabled = false;
            } else {                
                llblOpportunityChange.Enabled = true;
                lblOpportunitySyncing.Enabled = true;
            }            
            log.Debug("/InitOpportunityInfo");
        }

        /// <summary>
        /// Builds the opportunity mapping summary the same way InitMappingInfo builds its summary,
        /// but from OpportunityFieldInfoList and with a fifth line for Pro accounts. The summary is
        /// shown only when SyncOpportunities is true; otherwise a fixed two-sentence message
        /// replaces it and the whole mapping pane is disabled.
        /// </summary>
        private void InitOpportunityMappingInfo()
        {            
            m_selectedPELTERIAUser = GetSelectedUser();
            if (m_selectedPELTERIAUser != null) {
                int mappedFields = FieldMapUtil.CountOpportunityMappedFields(m_selectedPELTERIAUser.OpportunityFieldInfoList);
                StringBuilder sb = new StringBuilder();
                int dropDownItemsTotal = 0;
                int noDropDownsWithItemsDefined = 0;

                FieldMapUtil.CheckOpportunityDropDownListsSize(ref dropDownItemsTotal,
                    ref noDropDownsWithItemsDefined, m_selectedPELTERIAUser.OpportunityFieldInfoList);
                if (m_selectedPELTERIAUser.OpportunityFieldInfoList != null) {
                    sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"),
                        mappedFields,
                        m_selectedPELTERIAUser.OpportunityFieldInfoList.Length,
                        Environment.NewLine));
                    if (IsPELTERIAUserAccountPro(m_selectedPELTERIAUser)) {
                        sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"),
                            FieldMapUtil.CountOpportunityFieldsWithDropDownItems(m_selectedPELTERIAUser.OpportunityFieldInfoList),
                            Environment.NewLine));
                        sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"),
                            noDropDownsWithItemsDefined,
                            Environment.NewLine));
                        sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"),
                          FieldMapUtil.CalculateDropDownSizeInPercentage(dropDownItemsTotal,
                          WinUIUtils.getResourceString("warn.configsize.notset")),
                            Environment.NewLine));
                        sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text5"),                            
                            Environment.NewLine));

                    }
                }
                if (m_selectedPELTERIAUser.SyncOpportunities) {
                    tbOpportunityMappingSummary.Text = sb.ToString();
                    xpOpportunityMappingInfo.Enabled = true;
                }
                else {
                    // Clear discards the resource-built lines, so only the fixed message remains.
                    sb.Clear();
                    sb.Append(string.Format("Opportunity field mapping is not available. ",                        
                            Environment.NewLine));                                             
                    sb.Append(string.Format("Syncing opportunities is disabled",                        
                            Environment.NewLine));
                    tbOpportunityMappingSummary.Text = sb.ToString();
                    xpOpportunityMappingInfo.Enabled = false;
                }
                
            }
        }

		/// <summary>
		/// True for the three Basic and three Entry account types, the same six that
		/// IsPELTERIAUserAccountBasic and IsPELTERIAUserAccountEntry cover between them.
		/// </summary>
		private bool IsPELTERIAUserAccountNative(PELTERIAUser pelteriaUser) {
			if (pelteriaUser.AccountTypeName.Equals(AccountTypeName.PalmBasic)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.BlackBerryBasic)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.PalmEntry)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.BlackBerryEntry)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.WindowsMobileEntry)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.WindowsMobileBasic)) 
			{
				return true;
			}
			return false;

		}
        
        /// <summary>
        /// True for the three Entry types only; InitOpportunityInfo uses it to turn opportunity
        /// syncing off.
        /// </summary>
        private bool IsPELTERIAUserAccountEntry(PELTERIAUser pelteriaUser) {
			if (pelteriaUser.AccountTypeName.Equals(AccountTypeName.PalmEntry)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.BlackBerryEntry)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.WindowsMobileEntry)) 
			{
				return true;
			}
			return false;
            
		}

		/// <summary>
		/// True for the three Basic types only.
		/// </summary>
		private bool IsPELTERIAUserAccountBasic(PELTERIAUser pelteriaUser) {
			if (pelteriaUser.AccountTypeName.Equals(AccountTypeName.PalmBasic)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.BlackBerryBasic)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.WindowsMobileBasic)) 
			{
				return true;
			}
			return false;

		}

		/// <summary>
		/// This list, not the opposite of IsPELTERIAUserAccountNative, decides Pro status. A type in
		/// neither list gets neither treatment.
		/// </summary>
		private bool IsPELTERIAUserAccountPro(PELTERIAUser pelteriaUser) {
			// Seven types count as Pro; InitMappingInfo and InitOpportunityMappingInfo add their
			// drop-down lines only for these.
			if (pelteriaUser.AccountTypeName.Equals(AccountTypeName.Palm)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.BlackBerry)
				|| pelteriaUser.AccountTypeName.Equals(AccountTypeName.WindowsMobile)
                || pelteriaUser.AccountTypeName.Equals(AccountTypeName.Nexus)
                || pelteriaUser.AccountTypeName.Equals(AccountTypeName.Android)
                || pelteriaUser.AccountTypeName.Equals(AccountTypeName.WindowsMobilePlus)
                || pelteriaUser.AccountTypeName.Equals(AccountTypeName.BlackBerryPlus))
			{
                return true;
				
			}
			return false;

		}

		/// <summary>
		/// Update InteractionHistory display components
		/// </summary>
		private void FillMostRecentHTextBox() 
		{
			// Finds the display text for the user's NumberHToSync by comparing each entry's
			// EnumValue with the enum's integer value. If several entries match, the last one
			// wins; if none does, tbMostRecent keeps its old text.
			ArrayList intControlOptions = Norreren.PELTERIA.Shared.Resources.ResourceUtils.createNoHToSyncList();
			int indx = (int)m_selectedPELTERIAUser.NumberHToSync;
			for(int i=0; i<intControlOptions.Count; i++) 
			{
				if (((EnumeratedDataSource)intControlOptions[i]).EnumValue.Equals(indx)) 
				{
					tbMostRecent.Text = ((EnumeratedDataSource)intControlOptions[i]).Data;
				}
			}
		}

		private void FillMostRecentNTextBox() {
			// Same lookup against the notes list for NumberNToSync, writing to tbMostRecentNotes.
			ArrayList intControlOptions = Norreren.PELTERIA.Shared.Resources.ResourceUtils.createNoNToSyncList();
			int indx = (int)m_selectedPELTERIAUser.NumberNToSync;
			for(int i=0; i<intControlOptions.Count; i++) {
				if (((EnumeratedDataSource)intControlOptions[i]).EnumValue.Equals(indx)) {
					tbMostRecentNotes.Text = ((EnumeratedDataSource)intControlOptions[i]).Data;
				}
			}
		}

		private void FillNHTypesTextBox()
		{
			// A null list leaves tbNHTypes unchanged. Every type is followed by a CRLF, the last
			// one included, so two types A and B give A\r\nB\r\n.
			if (m_selectedPELTERIAUser.NHTypesToSync != null) {
				StringBuilder sb = new StringBuilder();
				for (int i=0; i<m_selectedPELTERIAUser.NHTypesToSync.Length; i++) {                    
					sb.Append(m_selectedPELTERIAUser.NHTypesToSync[i]);
					sb.Append("\r\n");
				}
				tbNHTypes.Text = sb.ToString();
				sb = null;
			}
		}

		/// <summary>
		/// Histories counterpart of RemoveActivitiesControls: detail controls out, lblNHSyncing in,
		/// height 114 when expanded and 64 when collapsed, and tbNHTypes parked at (72, 2).
		/// </summary>
		private void RemoveNHistoriesControls()
		{
			xpNHistoriesInfo.Size = this.GetXPNHDefaultSize();
			this.xpNHistoriesInfo.Controls.Remove(this.lblMostRecent);
			this.xpNHistoriesInfo.Controls.Remove(this.lblMostRecentNote);
			this.xpNHistoriesInfo.Controls.Remove(this.lblNHTypes);
			this.xpNHistoriesInfo.Controls.Remove(this.tbMostRecent);
			this.xpNHistoriesInfo.Controls.Remove(this.tbMostRecentNotes);
			this.xpNHistoriesInfo.Controls.Remove(this.tbNHTypes);
			this.xpNHistoriesInfo.Controls.Add(this.lblNHSyncing);
			if (this.xpNHistoriesInfo.IsExpanded) {
				xpNHistoriesInfo.Size = new Size(183, 114);
			} else {
				xpNHistoriesInfo.Size = new Size(183, 64);
			}
            tbNHTypes.Location = new Point(72, 2);
			this.xpNHistoriesInfo.Refresh();
		}

        /// <summary>
        /// Opportunity counterpart of RemoveActivitiesControls; both text boxes are parked at (72,
        /// 2), and AddOpportunityControls moves them back.
        /// </summary>
        private void RemoveOpportunityControls() {
            xpOpportunityInfo.Size = this.GetXPOpportunityDefaultSize();
            this.xpOpportunityInfo.Controls.Remove(this.lblProcesses);
            this.xpOpportunityInfo.Controls.Remove(this.lblStatuses);            
            this.xpOpportunityInfo.Controls.Remove(this.tbProcesses);
            this.xpOpportunityInfo.Controls.Remove(this.tbStatuses);
            this.xpOpportunityInfo.Controls.Add(this.lblOpportunitySyncing);
            if (this.xpOpportunityInfo.IsExpanded) {
                xpOpportunityInfo.Size = new Size(183, 90);
            } else {
                xpOpportunityInfo.Size = new Size(183, 40);
            }
            tbProcesses.Location = new Point(72, 2);
            tbStatuses.Location = new Point(72, 2);
            this.xpOpportunityInfo.Refresh();
        }

		/// <summary>
		/// Unlike the activities and opportunity versions, the final size here is 199 high whether
		/// or not the pane is expanded, overriding the 216 default set first.
		/// </summary>
		private void AddNHistoriesControls()
		{
			xpNHistoriesInfo.Size = GetXPNHDefaultSize();
			this.xpNHistoriesInfo.Controls.Add(this.lblMostRecent);
			this.xpNHistoriesInfo.Controls.Add(this.lblMostRecentNote);
			this.xpNHistoriesInfo.Controls.Add(this.lblNHTypes);
			this.xpNHistoriesInfo.Controls.Add(this.tbMostRecent);
			this.xpNHistoriesInfo.Controls.Add(this.tbMostRecentNotes);
			this.xpNHistoriesInfo.Controls.Add(this.tbNHTypes);
			this.xpNHistoriesInfo.Controls.Remove(this.lblNHSyncing);
			SetNHistoriesControlsVisible(true);
			xpNHistoriesInfo.Size = new Size(183, 199);
			tbNHTypes.Location = new Point(72, 104);
			tbNHTypes.Size = new Size(96, 56);
			this.xpNHistoriesInfo.Refresh();
		}

		private Size GetXPNHDefaultSize() 
		{
			// 216 high, against 232 for the other two panes.
			Size xpNHistoriesInfoDefaultSize = new Size(183, 216);
			return xpNHistoriesInfoDefaultSize;
		}

		/// <summary>
		/// Besides visibility, the types label and box are disabled while tbMostRecent reads
		/// exactly "None" (an ordinal, case-sensitive compare), and enabled for any other text,
		/// empty text included.
		/// </summary>
		private void SetNHistoriesControlsVisible(bool visible) {
			lblMostRecent.Visible = visible;
			lblMostRecentNote.Visible = visible;
			lblNHTypes.Visible = visible;
			tbMostRecent.Visible = visible;
			tbMostRecentNotes.Visible = visible;
			tbNHTypes.Visible = visible;
			if (tbMostRecent.Text == "None") {
				lblNHTypes.Enabled = false;
				tbNHTypes.Enabled = false;
			} else {
				lblNHTypes.Enabled = true;
				tbNHTypes.Enabled = true;
			}
		}

		/// <summary>
		/// Initialization methods
		/// </summary>
		private void InitializeStatusBar()
		{
            string syncStatusText = "";
            // SyncInProcess is read from the registry as a second sign of a running sync;
            // Convert.ToInt16 turns a missing (null) value into 0, while a non-numeric value would
            // throw.
            object syncIndicatorValue = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "SyncInProcess");
            int syncIndicator = Convert.ToInt16(syncIndicatorValue);
            // Either source reporting a sync is enough; while a sync runs, the next-sync panel is
            // blanked rather than computed.
            if (this.m_mainController.IsSyncInProcess || syncIndicator == 1)
            {
                syncStatusText = WinUIUtils.getResourceString("statusbar.sync.inprogress");
                sbpNextSyncSchedule.Text = "";
            }
            else
            {
                syncStatusText = WinUIUtils.getResourceString("statusbar.sync.idle");
                SetStatusBarNextScheduledSyncTime();
            }
			sbpSyncStatus.Text = syncStatusText;
		}

		private void SetUpgradeBar()
	    {        
			// With NotifyUpdates on, the detector is started and the upgrades panel is put in
			// place and filled; with it off, the panel is taken out.
			if (this.m_mainController.ConfigurationManager.AppSettings.NotifyUpdates) 
			{
				this.m_mainController.m_detectNewSoftware.Start();
                // A panel that is not in this status bar but still has a Parent is swapped for a
                // new one of the same width before it is added; its text and icon need not carry
                // over because both are set just below.
                if (sbarMainForm.Panels.IndexOf(sbpUpgrades) < 0)
                {
                    if (sbpUpgrades.Parent != null)
                    {
                        StatusBarPanel newUpgradesStatusBar = new StatusBarPanel();
                        newUpgradesStatusBar.Width = sbpUpgrades.Width;
                        sbpUpgrades = newUpgradesStatusBar;
                    }
                    sbarMainForm.Panels.Add(sbpUpgrades);
                }

				// The casts expect string registry values. If the installed and available versions
				// are equal, or the available one is missing, the panel is cleared. If the
				// installed version is missing while an available one exists, the notice shows,
				// since string != compares values and null differs from any string.
				string installedVersion = (string)GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "Version");
				string availableVersion = (string)GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "VersionAvailable");
                
				if ((installedVersion != availableVersion) && (availableVersion != null)){
                    //installedVersion is not equal to synch versin and isn't null
					sbpUpgrades.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("upgrade.status.available");
					sbpUpgrades.Icon = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceIcon("notification.available");
				} else {
					sbpUpgrades.Text = "";
					sbpUpgrades.Icon = null;
				}
			} else {
                if (sbarMainForm.Panels.Contains(sbpUpgrades))
                {
				    sbarMainForm.Panels.Remove(sbpUpgrades);
                }
				
				// This expects AppSettings to be an PELTERIAAppSettingsMUP; any other settings type
				// throws here. With NotifyUpdates off, the detector runs only while e-mail upgrade
				// alerts are on.
				EMailAlerts upgradeAlerts = ((PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings).UpgradeAlerts;
				if (upgradeAlerts.SendAlerts) {
					this.m_mainController.m_detectNewSoftware.Start();
				} else {
					this.m_mainController.m_detectNewSoftware.Stop();
				}
			}
		}

		private void SetStatusBarNextScheduledSyncTime() 
		{
			string nextSyncTime = "";
			// A stored year below 1000, as in DateTime.MinValue, is read as never synced, and the
			// panel shows the not-set text instead of a computed time.
			DateTime lastSynced = m_mainController.ConfigurationManager.LastTimeSynced;
			if (lastSynced.Year < 1000) {
				lastSynced = DateTime.Now;
				nextSyncTime = WinUIUtils.getResourceString("text.notset");
			} else {
				// The controller works out the next run from the last sync time, and the resource
				// string supplies its display format.
				DateTime nextSync = m_mainController.GetNextScheduledSync(lastSynced);
				nextSyncTime = String.Format(WinUIUtils.getResourceString("statusbar.sync.nexttime"), nextSync);
			}
			sbpNextSyncSchedule.Text = nextSyncTime;
		}

		/// <summary>
		/// ONLINE shows the online text and icon; every other state shows the offline ones.
		/// </summary>
		public void UpdateState(ConnectionState state) 
		{
			if (state == ConnectionState.ONLINE) {
				sbpConnectionStatus.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("connection.status.online");
				sbpConnectionStatus.Icon = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceIcon("connection.icon.online");
			} else {
				sbpConnectionStatus.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("connection.status.offline");
				sbpConnectionStatus.Icon = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceIcon("connection.icon.offline");
			}
		}

		/// <summary>
		/// Returns the DataRow behind the grid's current position by asking the form's
		/// BindingContext for the CurrencyManager of the grid's DataSource and DataMember. Any
		/// failure, such as an empty list where Current throws or a current item that is not a
		/// DataRowView, is logged and returns null.
		/// </summary>
		private DataRow GetCurrentRow() {
			try {			
				CurrencyManager gridMgr = (CurrencyManager)this.dgUserAccounts.BindingContext[dgUserAccounts.DataSource, dgUserAccounts.DataMember];
				DataRowView drv = (DataRowView)gridMgr.Current;
				return drv.Row;
			} catch(Exception e) {
                log.Error("GetCurrentRow Error:" + e.Message, e);
			}
			return null;
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted DataTable.Select literal; for
		/// example, it's becomes it''s. Null passes through, and string.Format then writes it as
		/// nothing, giving ''.
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			if (value == null) {
				return null;
			}
			return value.Replace("'", "''");
		}

		private DataRow FilterTableByDBUser(string dbName, string dbUserName)
		{
			// Example: dbName Sales and user ann give DBName = 'Sales' AND PELTERIAUserName =
			// 'ann'; only the first matching row is returned.
			string dbExpression = string.Format("{0} = '{1}'", "DBName", EscapeFilterValue(dbName));
			string dbUserExpression = string.Format("{0} = '{1}'", "PELTERIAUserName", EscapeFilterValue(dbUserName));
			string expression = dbExpression + " AND " + dbUserExpression;
			// With no database name but a user name given, the filter matches on PELTERIAUserName
			// alone. With both empty, the combined expression matches only rows whose DBName and
			// PELTERIAUserName are empty strings.
			if (dbName == "" || dbName == null) {
				// A null user name also differs from "", so with no database it leads to the
				// user-only filter, which then matches an empty name.
				if (dbUserName != "") {
					expression = dbUserExpression;
				}
			}
		
			DataRow[] foundRows = m_userAccountsTable.Select(expression);
			if (foundRows == null || foundRows.Length == 0) {
				log.Warn("User not found in datatable: " + dbUserName);
				return null;
			}
			return foundRows[0];
		}

		/// <summary>
		/// Returns null, with a warning logged, when no row carries the name.
		/// </summary>
		private DataRow FilterTableByPELTERIAUser(string pelteriaUser)
		{
			string dbUserExpression = string.Format("{0} = '{1}'", "PELTERIAUserName", EscapeFilterValue(pelteriaUser));
			string expression = dbUserExpression;
			if (pelteriaUser != "") {
				expression = dbUserExpression;
			}
		
			// This matches on PELTERIAUserName only, with no database, so the first row with that name
			// is returned.
			DataRow[] foundRows = m_userAccountsTable.Select(expression);
			if (foundRows == null || foundRows.Length == 0) {
				log.Warn("User not found in datatable: " + pelteriaUser);
				return null;
			}
			return foundRows[0];
		}

		/// <summary>
		/// Unlike the single-row filters, this returns every row for the database, and null rather
		/// than an empty array when there are none, so callers must check for null before using
		/// Length.
		/// </summary>
		private DataRow[] FilterTableByDB(string dbName)
		{
			string dbExpression = string.Format("{0} = '{1}'", "DBName", EscapeFilterValue(dbName));
			string expression = dbExpression;
		
			DataRow[] foundRows = m_userAccountsTable.Select(expression);
			if (foundRows == null || foundRows.Length == 0) {
				log.Warn("DB not found in datatable: " + dbName);
				return null;
			}
			return foundRows;
		}

		/// <summary>
		/// Removes the selected account from its database settings and drops that database from the
		/// configured list once it has no users left. It then rebuilds the accounts table and grid.
		/// </summary>
		private void DeleteSelectedUser()
		{
			// The row index is saved before the table is rebuilt, so the selection can be moved
			// afterwards.
			int index = dgUserAccounts.CurrentRowIndex;

			// The user, its database settings and its name are all read before anything is
			// removed.
			PELTERIAUser selectedUser = GetSelectedUser();
			HHCDBSettings dbSettings = GetDBSettingsForSelectedUser();
			string pelteriaUserName = GetSelectedPELTERIAUserName();

            dbSettings.RemovePELTERIAUser(selectedUser, pelteriaUserName);
			
			// remove database from display list if empty
			if (dbSettings.UserList.Length == 0) {

				ArrayList pelteriaDBSettingsList = new ArrayList();
				// Builds a new list that keeps every settings object except the one equal to the
				// now-empty database.
				foreach(HHCDBSettings settings in m_mainController.ConfigurationManager.DBSettingsList) 
				{
					if (settings.Equals(dbSettings)) 
					{
						if (dbSettings.UserList.Length > 0) {
							pelteriaDBSettingsList.Add(settings);
						}
					}
					else {
						pelteriaDBSettingsList.Add(settings);
					}
				}
			
				// Assigning the property replaces the whole array in the configuration.
				m_mainController.ConfigurationManager.DBSettingsList = (HHCDBSettings[])pelteriaDBSettingsList.ToArray(typeof(HHCDBSettings));
			}
			
			// recreate the PELTERIAUser table
			CreateUsersAccountsDataTable();
			dgUserAccounts.Refresh();
			// Example: deleting the row at index 3 selects index 2; deleting row 0 leaves the grid
			// at its default position after the rebuild.
			if (index > 0) {
				dgUserAccounts.CurrentRowIndex = (index-1);
			}
			// Reinitialises the form's controls for whichever user is now selected.
			InitMainFormControls();
		}

		/// <summary>
		/// Appends the message as given; callers supply any line breaks.
		/// </summary>
		private void UpdateSyncDisplay(string message) {
			tbSyncDisplay.AppendText(message);
		}
	}
}
