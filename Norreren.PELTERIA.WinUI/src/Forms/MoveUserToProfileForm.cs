using System;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Picks the profile a user is moved to.
	/// </summary>
	public class MoveUserToProfileForm : BaseDialogForm
	{
		private ListBox lbProfiles;
		private Label lblProfiles;
		private SyncProfilesList m_profiles;

		public SyncProfile SelectedProfile;

		public MoveUserToProfileForm(SyncProfilesList profiles)
		{
			m_profiles = profiles;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblProfiles = new Label();
			this.lbProfiles = new ListBox();
			this.lblProfiles.Location = new Point(12, 12);
			this.lblProfiles.Size = new Size(340, 18);
			this.lblProfiles.Text = "Move the user to profile:";
			this.lbProfiles.Location = new Point(12, 34);
			this.lbProfiles.Size = new Size(340, 180);
			this.lbProfiles.DisplayMember = "Name";
			this.Controls.Add(this.lblProfiles);
			this.Controls.Add(this.lbProfiles);
			this.Text = "Move User to Profile";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			if (m_profiles != null)
				for (int i = 0; i < m_profiles.Count; i++)
					lbProfiles.Items.Add(m_profiles[i]);
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override void UpdateCommandOK(Norreren.CommandManagement.Command cmd)
		{
			btnOKNext.Enabled = lbProfiles.SelectedItem != null;
		}

		protected override void SaveFormData()
		{
			SelectedProfile = (SyncProfile)lbProfiles.SelectedItem;
		}
	}
}
