using System;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// The proxy the console and the engine reach the sync server through.
	/// </summary>
	public class MUPSyncProxySettinsForm : BaseDialogForm
	{
		private CheckBox cbEnabled;
		private Label lblAddress;
		private TextBox tbAddress;
		private Label lblPort;
		private TextBox tbPort;
		private CheckBox cbAuthorization;
		private Label lblUserName;
		private TextBox tbUserName;
		private Label lblPassword;
		private TextBox tbPassword;
		private CheckBox cbHttp11;
		private ProxySettings m_proxySettings;

		public MUPSyncProxySettinsForm(ProxySettings proxySettings)
		{
			m_proxySettings = proxySettings;
			InitializeComponent();
		}

		public ProxySettings ProxySettings
		{
			get { return m_proxySettings; }
		}

		private void InitializeComponent()
		{
			this.cbEnabled = new CheckBox();
			this.lblAddress = new Label();
			this.tbAddress = new TextBox();
			this.lblPort = new Label();
			this.tbPort = new TextBox();
			this.cbAuthorization = new CheckBox();
			this.lblUserName = new Label();
			this.tbUserName = new TextBox();
			this.lblPassword = new Label();
			this.tbPassword = new TextBox();
			this.cbHttp11 = new CheckBox();

			this.cbEnabled.Location = new Point(12, 12);
			this.cbEnabled.Size = new Size(300, 20);
			this.cbEnabled.Text = "&Use a proxy server";
			this.lblAddress.Location = new Point(28, 42);
			this.lblAddress.Size = new Size(80, 18);
			this.lblAddress.Text = "&Address:";
			this.tbAddress.Location = new Point(112, 40);
			this.tbAddress.Size = new Size(236, 20);
			this.lblPort.Location = new Point(28, 70);
			this.lblPort.Size = new Size(80, 18);
			this.lblPort.Text = "P&ort:";
			this.tbPort.Location = new Point(112, 68);
			this.tbPort.Size = new Size(60, 20);
			this.cbAuthorization.Location = new Point(28, 98);
			this.cbAuthorization.Size = new Size(300, 20);
			this.cbAuthorization.Text = "The proxy requires a &login";
			this.lblUserName.Location = new Point(44, 126);
			this.lblUserName.Size = new Size(64, 18);
			this.lblUserName.Text = "User &name:";
			this.tbUserName.Location = new Point(112, 124);
			this.tbUserName.Size = new Size(236, 20);
			this.lblPassword.Location = new Point(44, 154);
			this.lblPassword.Size = new Size(64, 18);
			this.lblPassword.Text = "&Password:";
			this.tbPassword.Location = new Point(112, 152);
			this.tbPassword.Size = new Size(236, 20);
			this.tbPassword.PasswordChar = '*';
			this.cbHttp11.Location = new Point(28, 184);
			this.cbHttp11.Size = new Size(300, 20);
			this.cbHttp11.Text = "Use &HTTP 1.1 through the proxy";

			this.Controls.AddRange(new Control[] { cbEnabled, lblAddress, tbAddress, lblPort, tbPort, cbAuthorization,
				lblUserName, tbUserName, lblPassword, tbPassword, cbHttp11 });
			this.Text = "Proxy Settings";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			cbEnabled.Checked = m_proxySettings.Enabled;
			tbAddress.Text = m_proxySettings.Address;
			tbPort.Text = m_proxySettings.Port;
			cbAuthorization.Checked = m_proxySettings.AuthorizationRequired;
			tbUserName.Text = m_proxySettings.ProxyUserName;
			tbPassword.Text = m_proxySettings.ProxyPassword.getDecryptedText();
			cbHttp11.Checked = m_proxySettings.ProtocolVersion == HttpProtocolVersion.v1_1;
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		protected override bool ValidateFormData()
		{
			if (cbEnabled.Checked)
			{
				if (!FormValidator.FieldIsValid(epDialogErrorProvider, tbAddress, WinUIUtils.getResourceString("warn.proxy.address.empty"), new FormValidator.ControlValidator(FormValidator.HasTextValidator)))
					return false;
				if (!GlobalUtils.isNumeric(tbPort.Text))
				{
					epDialogErrorProvider.SetError(tbPort, WinUIUtils.getResourceString("warn.proxy.port.notvalid"));
					return false;
				}
			}
			return true;
		}

		protected override void SaveFormData()
		{
			m_proxySettings = new ProxySettings(cbEnabled.Checked, tbAddress.Text, tbPort.Text, cbAuthorization.Checked,
				tbUserName.Text, tbPassword.Text, cbHttp11.Checked ? HttpProtocolVersion.v1_1 : HttpProtocolVersion.v1_0);
		}
	}
}
