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
	public class AdvancedCalendarForm : BaseDialogForm
	{
		private static ILogger log = LogManager.GetLogger("MUP");
		private System.ComponentModel.IContainer components;
		private GroupBox gbSearchAllActivities;
		private CheckedListBox clbAllUsers;
		private CheckBox cbCheckAllUsers;
        private Button btnHelp;
        private HelpProvider hpAdvancedCalendarHelp;
        private ToolTip toolTipAdvancedCalendar;

		private SyncSummary m_syncSummaryDTO;
		private ISyncFilter m_currentFilter;
		private HHCDBSettings m_currentDB;
		private DBUserInfo[] m_userInfoList;
		private MainController m_mainController;

		public AdvancedCalendarForm(
			ISyncFilter currentFilter,
			HHCDBSettings currentDB,
			DBUserInfo[] userInfoList,
			MainController mainController)
		{

			InitializeComponent();
			m_currentDB = currentDB;
			m_currentFilter = currentFilter;
			m_userInfoList = userInfoList;
			if ((currentFilter as PELTERIAUser) != null) this.Text += ((PELTERIAUser)currentFilter).FullName;
			m_mainController = mainController;

		}

		private void InitFormControls()
		{
			log.Debug("InitFormControls");
			try
			{
				//Clear the checked list box
				this.clbAllUsers.Items.Clear();

				//Get the current settings
				DBUserInfo[] selected = m_currentFilter.UserInfoList;

				//Iterate through the userlist
				if (m_userInfoList.Length > 0)
				{
					DBUserInfo user = new DBUserInfo();

					//Fill the checked list box with the available users				
					foreach (object o in m_userInfoList)
					{
						user = (DBUserInfo)o;
						clbAllUsers.Items.Add(user);
						int pos = clbAllUsers.Items.IndexOf(user);
						//Get the current selection
						if (m_currentFilter as PELTERIAUser != null)
						{
                            if (user.UserID == ((PELTERIAUser)m_currentFilter).ID)
							{
								clbAllUsers.SetItemChecked(pos, true);
							}
						}
					}//foreach

					clbAllUsers.Sorted = true;

					#region Selecting saved configured users
					try
					{
						if (selected != null)
						{
							for (int i = 0; i < selected.Length; i++)
							{
								user = (DBUserInfo)selected.GetValue(i);
								int pos = clbAllUsers.Items.IndexOf(user);
								if (pos < 0) continue;
								
								if (user.Equals(clbAllUsers.Items[pos]))
								{
									clbAllUsers.SetItemChecked(pos, true);
								}
								if (m_currentFilter as PELTERIAUser != null)
								{
									if (user.UserID == ((PELTERIAUser)m_currentFilter).ID)
									{
										clbAllUsers.SetItemChecked(pos, true);
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						log.Warn("Error loading selected users: " + ex.Message);
					}
					#endregion
				}
				else
				{
					log.Warn("User list is null");
				}
			}
			catch (Exception ex)
			{
				log.Warn("onFormLoad - AdvancedCalendarForm: " + ex.Message);
			}
			log.Debug("/InitFormControls");
		}

		protected override Control.ControlCollection EditableControls {
			get	{ return Controls; }
		}

		protected override void OnForm_Load(object sender, EventArgs e) {
			if (DesignMode) return;
			InitFormControls();
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override void SaveFormData()
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			for (int i = 0; i < clbAllUsers.CheckedItems.Count; i++)
				list.Add((DBUserInfo)clbAllUsers.CheckedItems[i]);

			//Update all Objects!
            m_currentFilter.UserInfoList = (DBUserInfo[])list.ToArray(typeof(DBUserInfo));
		}
	
		protected override bool ValidateFormData() {
			return true;
		}

        protected override string DialogAbortedWarningMessage
        {
            get { return WinUIUtils.getResourceString("warn.usersetting.aborted"); }
        }
		private void OnAllUsers_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if(e.NewValue == CheckState.Unchecked)
			{
				DBUserInfo userinfo = ((DBUserInfo)clbAllUsers.Items[e.Index]);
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
						DBUserInfo userinfo = ((DBUserInfo)clbAllUsers.Items[i]);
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.gbSearchAllActivities = new System.Windows.Forms.GroupBox();
			this.cbCheckAllUsers = new System.Windows.Forms.CheckBox();
			this.clbAllUsers = new System.Windows.Forms.CheckedListBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.hpAdvancedCalendarHelp = new System.Windows.Forms.HelpProvider();
            this.toolTipAdvancedCalendar = new System.Windows.Forms.ToolTip(this.components);
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.gbSearchAllActivities.SuspendLayout();
			this.SuspendLayout();
			this.pnlButtons.Controls.Add(this.btnHelp);
			this.pnlButtons.Location = new System.Drawing.Point(0, 299);
			this.pnlButtons.Size = new System.Drawing.Size(295, 40);
			this.pnlButtons.Controls.SetChildIndex(this.btnCancel, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnOKNext, 0);
			this.pnlButtons.Controls.SetChildIndex(this.btnHelp, 0);
			this.btnOKNext.Location = new System.Drawing.Point(31, 5);
			this.btnCancel.Location = new System.Drawing.Point(111, 5);
			this.gbSearchAllActivities.Controls.Add(this.cbCheckAllUsers);
			this.gbSearchAllActivities.Controls.Add(this.clbAllUsers);
			this.gbSearchAllActivities.Location = new System.Drawing.Point(27, 12);
			this.gbSearchAllActivities.Name = "gbSearchAllActivities";
			this.gbSearchAllActivities.Size = new System.Drawing.Size(240, 280);
			this.gbSearchAllActivities.TabIndex = 1;
			this.gbSearchAllActivities.TabStop = false;
			this.gbSearchAllActivities.Text = "Include activities for these Act! users";
			this.cbCheckAllUsers.AutoSize = true;
			this.cbCheckAllUsers.Location = new System.Drawing.Point(17, 247);
			this.cbCheckAllUsers.Name = "cbCheckAllUsers";
			this.cbCheckAllUsers.Size = new System.Drawing.Size(117, 17);
			this.cbCheckAllUsers.TabIndex = 1;
			this.cbCheckAllUsers.Text = "Check all / uncheck";
			this.cbCheckAllUsers.UseVisualStyleBackColor = true;
			this.cbCheckAllUsers.CheckStateChanged += new System.EventHandler(this.OnCheckAllUsers_CheckStateChanged);
			this.clbAllUsers.CheckOnClick = true;
			this.clbAllUsers.HorizontalScrollbar = true;
			this.clbAllUsers.Location = new System.Drawing.Point(17, 20);
			this.clbAllUsers.Name = "clbAllUsers";
			this.clbAllUsers.Size = new System.Drawing.Size(208, 212);
			this.clbAllUsers.TabIndex = 0;
			this.ttTooltip.SetToolTip(this.clbAllUsers, "Act! users");
			this.clbAllUsers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnAllUsers_ItemCheck);
			this.btnHelp.Location = new System.Drawing.Point(192, 5);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(75, 23);
			this.btnHelp.TabIndex = 2;
			this.btnHelp.Text = "Help";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new System.EventHandler(this.OnHelp_Click);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(295, 339);
			this.Controls.Add(this.gbSearchAllActivities);
			this.Name = "AdvancedCalendarForm";
			this.Text = "Advanced Calendar ";
			this.Controls.SetChildIndex(this.gbSearchAllActivities, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.gbSearchAllActivities.ResumeLayout(false);
			this.gbSearchAllActivities.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
