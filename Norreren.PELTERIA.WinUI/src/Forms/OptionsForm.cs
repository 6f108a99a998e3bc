using System;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// General options: the sync server (chosen with SelectSyncServerForm), log files, update
	/// notices and the wait before the service restarts.
	/// </summary>
	public class OptionsForm : BaseDialogForm
	{
		private Label lblServer;
		private TextBox tbServer;
		private Button btnServer;
		private Label lblLogLocation;
		private TextBox tbLogLocation;
		private Label lblLogSize;
		private NumericUpDown nudLogSize;
		private CheckBox cbExtensiveLogs;
		private CheckBox cbNotifyUpdates;
		private Label lblRestartAfter;
		private NumericUpDown nudRestartAfter;
		private PELTERIAAppSettingsMUP m_appSettings;

		public OptionsForm(PELTERIAAppSettingsMUP appSettings)
		{
			m_appSettings = appSettings;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblServer = new Label();
			this.tbServer = new TextBox();
			this.btnServer = new Button();
			this.lblLogLocation = new Label();
			this.tbLogLocation = new TextBox();
			this.lblLogSize = new Label();
			this.nudLogSize = new NumericUpDown();
			this.cbExtensiveLogs = new CheckBox();
			this.cbNotifyUpdates = new CheckBox();
			this.lblRestartAfter = new Label();
			this.nudRestartAfter = new NumericUpDown();

			this.lblServer.Location = new Point(12, 14);
			this.lblServer.Size = new Size(100, 18);
			this.lblServer.Text = "Sync server:";
			this.tbServer.Location = new Point(116, 12);
			this.tbServer.Size = new Size(156, 20);
			this.tbServer.ReadOnly = true;
			this.btnServer.FlatStyle = FlatStyle.System;
			this.btnServer.Location = new Point(278, 10);
			this.btnServer.Size = new Size(75, 23);
			this.btnServer.Text = "&Change...";
			this.btnServer.Click += new EventHandler(OnServer_Click);
			this.lblLogLocation.Location = new Point(12, 46);
			this.lblLogLocation.Size = new Size(100, 18);
			this.lblLogLocation.Text = "&Log files folder:";
			this.tbLogLocation.Location = new Point(116, 44);
			this.tbLogLocation.Size = new Size(236, 20);
			this.lblLogSize.Location = new Point(12, 74);
			this.lblLogSize.Size = new Size(100, 18);
			this.lblLogSize.Text = "Log file size (MB):";
			this.nudLogSize.Location = new Point(116, 72);
			this.nudLogSize.Size = new Size(60, 20);
			this.nudLogSize.Minimum = 1;
			this.nudLogSize.Maximum = 100;
			this.cbExtensiveLogs.Location = new Point(116, 100);
			this.cbExtensiveLogs.Size = new Size(236, 20);
			this.cbExtensiveLogs.Text = "Write &extensive log files";
			this.cbNotifyUpdates.Location = new Point(116, 124);
			this.cbNotifyUpdates.Size = new Size(236, 20);
			this.cbNotifyUpdates.Text = "Tell me about &new versions";
			this.lblRestartAfter.Location = new Point(12, 156);
			this.lblRestartAfter.Size = new Size(200, 18);
			this.lblRestartAfter.Text = "&Restart the service after (seconds):";
			this.nudRestartAfter.Location = new Point(216, 154);
			this.nudRestartAfter.Size = new Size(60, 20);
			this.nudRestartAfter.Maximum = 3600;

			this.Controls.AddRange(new Control[] { lblServer, tbServer, btnServer, lblLogLocation, tbLogLocation, lblLogSize, nudLogSize,
				cbExtensiveLogs, cbNotifyUpdates, lblRestartAfter, nudRestartAfter });
			this.Text = "Options";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			PELTERIAAppSettings settings = m_appSettings;
			tbServer.Text = settings.PELTERIAServer;
			tbLogLocation.Text = settings.LogFilesLocation;
			nudLogSize.Value = Math.Max(nudLogSize.Minimum, Math.Min(nudLogSize.Maximum, settings.LogFileSize));
			cbExtensiveLogs.Checked = settings.CreateExtensiveLogFiles;
			cbNotifyUpdates.Checked = settings.NotifyUpdates;
			nudRestartAfter.Value = Math.Min(nudRestartAfter.Maximum, m_appSettings.RestartServiceAfter);
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		private void OnServer_Click(object sender, EventArgs e)
		{
			SelectSyncServerForm serverForm = new SelectSyncServerForm(tbServer.Text);
			if (serverForm.ShowDialog() == DialogResult.OK && serverForm.IsServerChanged)
			{
				tbServer.Text = serverForm.ServerUrl;
				IsFormDirty = true;
			}
			serverForm.Dispose();
		}

		protected override bool ValidateFormData()
		{
			return FormValidator.FieldIsValid(epDialogErrorProvider, tbLogLocation, WinUIUtils.getResourceString("warn.logfiles.location.empty"),
				new FormValidator.ControlValidator(FormValidator.HasTextValidator));
		}

		protected override void SaveFormData()
		{
			PELTERIAAppSettings settings = m_appSettings;
			settings.PELTERIAServer = tbServer.Text;
			settings.LogFilesLocation = tbLogLocation.Text;
			settings.LogFileSize = (int)nudLogSize.Value;
			settings.CreateExtensiveLogFiles = cbExtensiveLogs.Checked;
			settings.NotifyUpdates = cbNotifyUpdates.Checked;
			m_appSettings.RestartServiceAfter = (int)nudRestartAfter.Value;
		}
	}
}
