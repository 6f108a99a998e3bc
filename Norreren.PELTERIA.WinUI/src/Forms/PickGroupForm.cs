using System;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Picks the group new contacts from the handheld are added to.
	/// </summary>
	public class PickGroupForm : BaseDialogForm
	{
		private ListBox lbGroups;
		private Label lblGroups;
		private PELTERIAGroup[] m_groups;

		public PELTERIAGroup SelectedGroup;

		public PickGroupForm(PELTERIAGroup[] groups)
		{
			m_groups = groups;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblGroups = new Label();
			this.lbGroups = new ListBox();
			this.lblGroups.Location = new Point(12, 12);
			this.lblGroups.Size = new Size(340, 18);
			this.lblGroups.Text = "Add new contacts from the handheld to group:";
			this.lbGroups.Location = new Point(12, 34);
			this.lbGroups.Size = new Size(340, 180);
			this.lbGroups.DoubleClick += new EventHandler(OnGroups_DoubleClick);
			this.Controls.Add(this.lblGroups);
			this.Controls.Add(this.lbGroups);
			this.Text = "Pick Group";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			if (m_groups != null)
				lbGroups.Items.AddRange(m_groups);
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override void UpdateCommandOK(Norreren.CommandManagement.Command cmd)
		{
			btnOKNext.Enabled = lbGroups.SelectedItem != null;
		}

		private void OnGroups_DoubleClick(object sender, EventArgs e)
		{
			if (lbGroups.SelectedItem != null)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		protected override void SaveFormData()
		{
			SelectedGroup = (PELTERIAGroup)lbGroups.SelectedItem;
		}
	}
}
