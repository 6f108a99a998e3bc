using System;
using System.Windows.Forms;
using Norreren.Logging;

using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	public class AdvancedOpportunityForm : BaseDialogForm
	{
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		
		private void InitializeComponent()
		{
			this.btnHelp = new System.Windows.Forms.Button();
			this.gbAdvancedOpps = new System.Windows.Forms.GroupBox();
			this.cbCheckAllUsers = new System.Windows.Forms.CheckBox();
			this.clbAllUsers = new System.Windows.Forms.CheckedListBox();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.gbAdvancedOpps.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add(this.btnHelp);
			this.pnlButtons.Location = new System.Drawing.Point(0, 299);
			this.pnlButtons.Size = new System.Drawing.Size(295, 40);
			this.pnlButtons.Controls.SetChildIndex(this.btnOKNext, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnCancel, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnHelp, 0);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(31, 5);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(111, 5);
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point(192, 5);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(75, 23);
			this.btnHelp.TabIndex = 2;
			this.btnHelp.Text = "Help";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new System.EventHandler(this.OnHelp_Click);
			// 
			// gbAdvancedOpps
			// 
			this.gbAdvancedOpps.Controls.Add(this.cbCheckAllUsers);
			this.gbAdvancedOpps.Controls.Add(this.clbAllUsers);
			this.gbAdvancedOpps.Location = new System.Drawing.Point(27, 12);
			this.gbAdvancedOpps.Name = "gbAdvancedOpps";
			this.gbAdvancedOpps.Size = new System.Drawing.Size(240, 280);
			this.gbAdvancedOpps.TabIndex = 1;
			this.gbAdvancedOpps.TabStop = false;
			this.gbAdvancedOpps.Text = "Include opportunities for these users";
			// 
			// cbCheckAllUsers
			// 
			this.cbCheckAllUsers.AutoSize = true;
			this.cbCheckAllUsers.Location = new System.Drawing.Point(17, 247);
			this.cbCheckAllUsers.Name = "cbCheckAllUsers";
			this.cbCheckAllUsers.Size = new System.Drawing.Size(117, 17);
			this.cbCheckAllUsers.TabIndex = 1;
			this.cbCheckAllUsers.Text = "Check all / uncheck";
			this.cbCheckAllUsers.UseVisualStyleBackColor = true;
			this.cbCheckAllUsers.CheckedChanged += new System.EventHandler(this.OnCheckAllUsers_CheckStateChanged);
			// 
			// clbAllUsers
			// 
			this.clbAllUsers.CheckOnClick = true;
			this.clbAllUsers.FormattingEnabled = true;
			this.clbAllUsers.Location = new System.Drawing.Point(17, 20);
			this.clbAllUsers.Name = "clbAllUsers";
			this.clbAllUsers.Size = new System.Drawing.Size(208, 212);
			this.clbAllUsers.TabIndex = 0;
			this.clbAllUsers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnAllUsers_ItemCheck);
			// 
			// AdvancedOpportunityForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(295, 339);
			this.Controls.Add(this.gbAdvancedOpps);
			this.Name = "AdvancedOpportunityForm";
			this.Text = "Advanced opportunities ";
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.Controls.SetChildIndex(this.gbAdvancedOpps, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.gbAdvancedOpps.ResumeLayout(false);
			this.gbAdvancedOpps.PerformLayout();
			this.ResumeLayout(false);

		}
		#region members

		private static ILogger log = LogManager.GetLogger("MUP");
		
		private System.ComponentModel.IContainer components;
			
		private Button btnHelp;
		private GroupBox gbAdvancedOpps;
		private CheckedListBox clbAllUsers;
		private CheckBox cbCheckAllUsers;
		private SyncSummary m_syncSummaryDTO;
		private ISyncFilter m_currentFilter;
		private HHCDBSettings m_currentDB;
		private DBOpportunityUserInfo[] m_userInfoList;
		private MainController m_mainController;

		#endregion
		
		
		
		public AdvancedOpportunityForm(
			ISyncFilter currentFilter,
			HHCDBSettings currentDB,
			DBOpportunityUserInfo[] userInfoList,
			MainController mainController)
		{

			InitializeComponent();
			m_currentDB = currentDB;
			m_currentFilter = currentFilter;
			m_userInfoList = userInfoList;
			if ((currentFilter as PELTERIAUser) != null) this.Text += ((PELTERIAUser)currentFilter).FullName;
			m_mainController = mainController;
		}

		/// <summary>
		/// Initializes form's user interface elements with data.
		/// </summary>
		private void InitFormControls() {
			log.Debug("InitFormControls");
			try {
				//Clear the checked list box
				this.clbAllUsers.Items.Clear();

				//Get the current settings
				DBOpportunityUserInfo[] selected = m_currentFilter.OpportunityUserInfoList;

				//Iterate through the userlist
				if (m_userInfoList.Length > 0) {
					DBOpportunityUserInfo user = new DBOpportunityUserInfo();

					//Fill the checked list box with the available users				
					foreach (object o in m_userInfoList) {
						user = (DBOpportunityUserInfo)o;
						clbAllUsers.Items.Add(user);
						int pos = clbAllUsers.Items.IndexOf(user);
						//Get the current selection
						if (m_currentFilter as PELTERIAUser != null) {
							if (user.UserID == ((PELTERIAUser)m_currentFilter).ID) {
								clbAllUsers.SetItemChecked(pos, true);
							}
						}
					}//foreach

					clbAllUsers.Sorted = true;

					#region Selecting saved configured users
					try 
					{
						if(selected != null)
						{
							for(int i = 0; i < selected.Length; i++)
							{
								user = (DBOpportunityUserInfo)selected.GetValue(i);
								int pos = clbAllUsers.Items.IndexOf(user);
								if(pos < 0) continue;
								if(user.Equals(clbAllUsers.Items[pos]))
								{
									clbAllUsers.SetItemChecked(pos, true);
								}
								if(m_currentFilter as PELTERIAUser != null)
								{
									if(user.UserID == ((PELTERIAUser)m_currentFilter).ID)
									{
										clbAllUsers.SetItemChecked(pos, true);
									}
								}
							}
						}
					}
					catch(Exception ex)
					{
						log.Warn("Error loading selected opp users: " + ex.Message);
					}
					#endregion
				}
				else
				{
					log.Warn("User list opp is null");
				}
			}
			catch(Exception ex)
			{
				log.Warn("onFormLoad - AdvancedOppForm: " + ex.Message);
			}
			log.Debug("/InitFormControls");
		}

		protected override Control.ControlCollection EditableControls {
			get	{ return Controls; }
		}

		protected override void OnForm_Load(object sender, EventArgs e) {
			if(DesignMode) return;
			InitFormControls();
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override void SaveFormData()
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			for(int i = 0; i < clbAllUsers.CheckedItems.Count; i++)
				list.Add((DBOpportunityUserInfo)clbAllUsers.CheckedItems[i]);

			//Update all Objects!
			m_currentFilter.OpportunityUserInfoList = (DBOpportunityUserInfo[])list.ToArray(typeof(DBOpportunityUserInfo));
		}
	
		protected override bool ValidateFormData()
		{
			return true;
		}

		protected override string DialogAbortedWarningMessage {
			get { return WinUIUtils.getResourceString("warn.usersetting.aborted"); }
		}

		private void OnAllUsers_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if(e.NewValue == CheckState.Unchecked)
			{
				DBOpportunityUserInfo userinfo = ((DBOpportunityUserInfo)clbAllUsers.Items[e.Index]);
				if(m_currentFilter as PELTERIAUser != null)
				{
					if(userinfo.UserID == ((PELTERIAUser)m_currentFilter).ID)
					{
						GlobalUtils.Message(WinUIUtils.getResourceString("settings.advanced.myrecord.uncheck"));
						e.NewValue = CheckState.Checked;
					}
				}
			}
		}

		private void OnCheckAllUsers_CheckStateChanged(object sender, System.EventArgs e)
		{
			log.Debug("OnCheckAllUsers_CheckStateChanged");
			try
			{
				for(int i = 0; i < m_userInfoList.Length; i++)
				{
					if(cbCheckAllUsers.Checked)
					{
						clbAllUsers.SetItemChecked(i, true);
					}
					else
					{
						DBOpportunityUserInfo userinfo = ((DBOpportunityUserInfo)clbAllUsers.Items[i]);
						//If filtered by user, 
						if(m_currentFilter as PELTERIAUser != null) 
						{
							//...uncheck all but current user
							if(userinfo.UserID != ((PELTERIAUser)m_currentFilter).ID)
							{
								clbAllUsers.SetItemChecked(i, false);
							}
						}
						//if not filtered by user
						else
						{
							//...uncheck everyone
							clbAllUsers.SetItemChecked(i, false);
						}
					}
				}
			}
			catch(Exception ex)
			{
				log.Warn("onCheckAllUsersCheckStateChanged: " + ex.Message);
			}
			log.Debug("/OnCheckAllUsers_CheckStateChanged");
		}

		private void OnHelp_Click(object sender, EventArgs e)
		{
			GlobalUtils.ProcessStart("http://help.example/resource.php?consoledocumentation");
		}		
	}
}
