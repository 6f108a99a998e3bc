using System;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// The advanced contact options of a user or profile.
	/// </summary>
	public class AdvancedUserSettingsForm : BaseDialogForm
	{
		private CheckBox cbSyncSecondaryContacts;
		private CheckBox cbAlwaysSyncCreatedContacts;
		private ISyncFilter m_filter;

		public AdvancedUserSettingsForm(ISyncFilter filter, HHCDBSettings dbSettings, DBUserInfo[] dbUsers, MainController mainController)
		{
			m_filter = filter;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.cbSyncSecondaryContacts = new CheckBox();
			this.cbAlwaysSyncCreatedContacts = new CheckBox();
			this.cbSyncSecondaryContacts.Location = new Point(16, 16);
			this.cbSyncSecondaryContacts.Size = new Size(336, 20);
			this.cbSyncSecondaryContacts.Text = "Sync &secondary contacts";
			this.cbAlwaysSyncCreatedContacts.Location = new Point(16, 44);
			this.cbAlwaysSyncCreatedContacts.Size = new Size(336, 36);
			this.cbAlwaysSyncCreatedContacts.Text = "&Always sync contacts created on the handheld, whatever groups are synced";
			this.Controls.Add(this.cbSyncSecondaryContacts);
			this.Controls.Add(this.cbAlwaysSyncCreatedContacts);
			this.ClientSize = new Size(368, 140);
			this.Text = "Advanced Contact Settings";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			cbSyncSecondaryContacts.Checked = m_filter.SyncSecondaryContacts;
			cbSyncSecondaryContacts.Enabled = ConfigurationMgr.IsSyncSecondaryContactsEnabled();
			cbAlwaysSyncCreatedContacts.Checked = m_filter.AlwaysSyncContactsCreatedByPELTERIA;
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override void SaveFormData()
		{
			if (m_filter.SyncSecondaryContacts != cbSyncSecondaryContacts.Checked
				|| m_filter.AlwaysSyncContactsCreatedByPELTERIA != cbAlwaysSyncCreatedContacts.Checked)
				m_filter.IsSyncingScopeChanged = true;
			m_filter.SyncSecondaryContacts = cbSyncSecondaryContacts.Checked;
			m_filter.AlwaysSyncContactsCreatedByPELTERIA = cbAlwaysSyncCreatedContacts.Checked;
		}
	}
}
