using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Which e-mail alerts the engine sends (errors, daily status, new versions), to whom, and
	/// through which mail server (MUPEmailSettingsForm); addresses are added with MUPAddEmailForm.
	/// </summary>
	public class EmailAlertsForm : BaseDialogForm
	{
		private CheckBox cbErrorAlerts;
		private CheckBox cbStatusAlerts;
		private CheckBox cbUpgradeAlerts;
		private Label lblSendTo;
		private ListBox lbSendTo;
		private Button btnAddEmail;
		private Button btnRemoveEmail;
		private Button btnEmailSettings;
		private PELTERIAAppSettingsMUP m_appSettings;
		private EMailSettings m_emailSettings;

		public EmailAlertsForm(PELTERIAAppSettingsMUP appSettings)
		{
			m_appSettings = appSettings;
			m_emailSettings = appSettings.EmailSettings;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.cbErrorAlerts = new CheckBox();
			this.cbStatusAlerts = new CheckBox();
			this.cbUpgradeAlerts = new CheckBox();
			this.lblSendTo = new Label();
			this.lbSendTo = new ListBox();
			this.btnAddEmail = new Button();
			this.btnRemoveEmail = new Button();
			this.btnEmailSettings = new Button();

			this.cbErrorAlerts.Location = new Point(16, 12);
			this.cbErrorAlerts.Size = new Size(336, 20);
			this.cbErrorAlerts.Text = "Send an e-mail when a sync &fails";
			this.cbStatusAlerts.Location = new Point(16, 36);
			this.cbStatusAlerts.Size = new Size(336, 20);
			this.cbStatusAlerts.Text = "Send a &status e-mail";
			this.cbUpgradeAlerts.Location = new Point(16, 60);
			this.cbUpgradeAlerts.Size = new Size(336, 20);
			this.cbUpgradeAlerts.Text = "Send an e-mail when a &new version is available";
			this.lblSendTo.Location = new Point(16, 90);
			this.lblSendTo.Size = new Size(200, 18);
			this.lblSendTo.Text = "Send &to:";
			this.lbSendTo.Location = new Point(16, 110);
			this.lbSendTo.Size = new Size(248, 82);
			this.btnAddEmail.FlatStyle = FlatStyle.System;
			this.btnAddEmail.Location = new Point(272, 110);
			this.btnAddEmail.Size = new Size(80, 23);
			this.btnAddEmail.Text = "&Add...";
			this.btnAddEmail.Click += new EventHandler(OnAddEmail_Click);
			this.btnRemoveEmail.FlatStyle = FlatStyle.System;
			this.btnRemoveEmail.Location = new Point(272, 138);
			this.btnRemoveEmail.Size = new Size(80, 23);
			this.btnRemoveEmail.Text = "&Remove";
			this.btnRemoveEmail.Click += new EventHandler(OnRemoveEmail_Click);
			this.btnEmailSettings.FlatStyle = FlatStyle.System;
			this.btnEmailSettings.Location = new Point(16, 200);
			this.btnEmailSettings.Size = new Size(140, 23);
			this.btnEmailSettings.Text = "&E-mail Server...";
			this.btnEmailSettings.Click += new EventHandler(OnEmailSettings_Click);

			this.Controls.AddRange(new Control[] { cbErrorAlerts, cbStatusAlerts, cbUpgradeAlerts, lblSendTo, lbSendTo,
				btnAddEmail, btnRemoveEmail, btnEmailSettings });
			this.Text = "E-mail Alerts";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			cbErrorAlerts.Checked = m_appSettings.ErrorAlerts.SendAlerts;
			cbStatusAlerts.Checked = m_appSettings.StatusAlerts.SendAlerts;
			cbUpgradeAlerts.Checked = m_appSettings.UpgradeAlerts.SendAlerts;
			foreach (string[] list in new string[][] { m_appSettings.ErrorAlerts.SendToList, m_appSettings.StatusAlerts.SendToList, m_appSettings.UpgradeAlerts.SendToList })
				if (list != null)
					foreach (string address in list)
						if (!lbSendTo.Items.Contains(address))
							lbSendTo.Items.Add(address);
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		private void OnAddEmail_Click(object sender, EventArgs e)
		{
			MUPAddEmailForm addEmailForm = new MUPAddEmailForm();
			if (addEmailForm.ShowDialog() == DialogResult.OK && !lbSendTo.Items.Contains(addEmailForm.EmailAddress))
			{
				lbSendTo.Items.Add(addEmailForm.EmailAddress);
				IsFormDirty = true;
			}
			addEmailForm.Dispose();
		}

		private void OnRemoveEmail_Click(object sender, EventArgs e)
		{
			if (lbSendTo.SelectedItem != null)
			{
				lbSendTo.Items.Remove(lbSendTo.SelectedItem);
				IsFormDirty = true;
			}
		}

		private void OnEmailSettings_Click(object sender, EventArgs e)
		{
			MUPEmailSettingsForm emailSettingsForm = new MUPEmailSettingsForm(m_appSettings);
			if (emailSettingsForm.ShowDialog() == DialogResult.OK)
			{
				m_emailSettings = new EMailSettings(emailSettingsForm.SmtpServer, emailSettingsForm.SmtpPort, emailSettingsForm.EmailUsername,
					emailSettingsForm.EmailPassword, emailSettingsForm.SentFromName, emailSettingsForm.SentFromEMail, emailSettingsForm.AuthenticationMode);
				IsFormDirty = true;
			}
			emailSettingsForm.Dispose();
		}

		protected override void SaveFormData()
		{
			string[] sendTo = new string[lbSendTo.Items.Count];
			lbSendTo.Items.CopyTo(sendTo, 0);
			m_appSettings.ErrorAlerts.SendAlerts = cbErrorAlerts.Checked;
			m_appSettings.StatusAlerts.SendAlerts = cbStatusAlerts.Checked;
			m_appSettings.UpgradeAlerts.SendAlerts = cbUpgradeAlerts.Checked;
			m_appSettings.ErrorAlerts.SendToList = sendTo;
			m_appSettings.StatusAlerts.SendToList = sendTo;
			m_appSettings.UpgradeAlerts.SendToList = sendTo;
			m_appSettings.EmailSettings = m_emailSettings;
		}
	}
}
