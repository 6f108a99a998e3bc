/*
 * Edits SMTP mail settings: OnForm_Load copies the stored EmailSettings into the controls, the
 * test button checks the fields and sends a test mail, and SaveFormData copies the edited values
 * into public fields for the caller to read after the dialog closes. The fields and the settings
 * object are not written back by this form. The private flag m_isTestMessageSent and the inherited
 * IsFormDirty flag link the parts. OnTestEmail_Click and IsEmailSettingsValid set them,
 * UpdateCommandOK reads them to enable or disable OK, and ValidateFormData uses the flag to skip a
 * second send. A test must succeed before the dialog can be accepted.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.WinUI;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.Logging;
using Norreren.PELTERIA.CommunicationManager;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Summary description for MUPEmailSettingsForm
	/// </summary>
	public class MUPEmailSettingsForm : Norreren.PELTERIA.WinUI.BaseForms.BaseDialogForm
	{
		#region Data Members

        /// <summary>
        /// Public fields filled by SaveFormData; the settings object is not written by this form.
        /// </summary>
        public string SmtpServer = "";
        public string SmtpPort = "";
        public string EmailUsername = "";
        public string EmailPassword = "";
        public string SentFromName = "";
        public string SentFromEMail = "";

        /// <summary>
        /// Filled only by SaveFormData from the combo's SelectedValue; until then it holds the
        /// enum's default value.
        /// </summary>
        public SMTPAuthenticationMode AuthenticationMode;

        /// <summary>
        /// Read in OnForm_Load, which dereferences it and its EmailSettings, so both must be
        /// non-null before the form is shown.
        /// </summary>
        public PELTERIAAppSettingsMUP mupAppSettings=null;

        /// <summary>
        /// Becomes true only after TestMailServer returns without throwing, and false after a
        /// failed send or a failed test run. Edits do not reset it.
        /// </summary>
        private bool m_isTestMessageSent = false;
        private System.Windows.Forms.Label lblSMTPServer;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblFromName;
        private System.Windows.Forms.Label lblFromEMail;
        private System.Windows.Forms.Label lblSMTPPort;
        private System.Windows.Forms.TextBox txtSMTPServer;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtFromName;
        private System.Windows.Forms.TextBox txtFromEMail;
        private System.Windows.Forms.TextBox txtSMTPPort;
        private System.Windows.Forms.ToolTip toolTipEmailSettings;
        private System.Windows.Forms.Button btnTestEMail;
        private System.Windows.Forms.TextBox txtTestStatus;
        private System.Windows.Forms.ComboBox cmbSMTPAuthenticationMode;
        private System.Windows.Forms.Label lblAuthentication;
        private System.ComponentModel.IContainer components;

        #endregion Data Members

        #region Constructor Logic

        public MUPEmailSettingsForm(PELTERIAAppSettingsMUP mupSettings)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Only the reference is kept here; nothing is read from it until OnForm_Load.
            mupAppSettings = mupSettings;
		}
		#endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MUPEmailSettingsForm));
            this.lblSMTPServer = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblFromName = new System.Windows.Forms.Label();
            this.lblFromEMail = new System.Windows.Forms.Label();
            this.lblSMTPPort = new System.Windows.Forms.Label();
            this.txtSMTPServer = new System.Windows.Forms.TextBox();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtFromName = new System.Windows.Forms.TextBox();
            this.txtFromEMail = new System.Windows.Forms.TextBox();
            this.txtSMTPPort = new System.Windows.Forms.TextBox();
            this.toolTipEmailSettings = new System.Windows.Forms.ToolTip(this.components);
            this.btnTestEMail = new System.Windows.Forms.Button();
            this.txtTestStatus = new System.Windows.Forms.TextBox();
            this.lblAuthentication = new System.Windows.Forms.Label();
            this.cmbSMTPAuthenticationMode = new System.Windows.Forms.ComboBox();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            // 
            // lblSMTPServer
            // 
            this.lblSMTPServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblSMTPServer, "lblSMTPServer");
            this.lblSMTPServer.Name = "lblSMTPServer";
            // 
            // lblUserName
            // 
            this.lblUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblUserName, "lblUserName");
            this.lblUserName.Name = "lblUserName";
            // 
            // lblPassword
            // 
            this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";
            // 
            // lblFromName
            // 
            this.lblFromName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblFromName, "lblFromName");
            this.lblFromName.Name = "lblFromName";
            // 
            // lblFromEMail
            // 
            this.lblFromEMail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblFromEMail, "lblFromEMail");
            this.lblFromEMail.Name = "lblFromEMail";
            // 
            // lblSMTPPort
            // 
            this.lblSMTPPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblSMTPPort, "lblSMTPPort");
            this.lblSMTPPort.Name = "lblSMTPPort";
            // 
            // txtSMTPServer
            // 
            resources.ApplyResources(this.txtSMTPServer, "txtSMTPServer");
            this.txtSMTPServer.Name = "txtSMTPServer";
            // 
            // txtUsername
            // 
            resources.ApplyResources(this.txtUsername, "txtUsername");
            this.txtUsername.Name = "txtUsername";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // txtFromName
            // 
            resources.ApplyResources(this.txtFromName, "txtFromName");
            this.txtFromName.Name = "txtFromName";
            // 
            // txtFromEMail
            // 
            resources.ApplyResources(this.txtFromEMail, "txtFromEMail");
            this.txtFromEMail.Name = "txtFromEMail";
            // 
            // txtSMTPPort
            // 
            resources.ApplyResources(this.txtSMTPPort, "txtSMTPPort");
            this.txtSMTPPort.Name = "txtSMTPPort";
            // 
            // btnTestEMail
            // 
            resources.ApplyResources(this.btnTestEMail, "btnTestEMail");
            this.btnTestEMail.Name = "btnTestEMail";
            this.toolTipEmailSettings.SetToolTip(this.btnTestEMail, resources.GetString("btnTestEMail.ToolTip"));
            this.btnTestEMail.Click += new System.EventHandler(this.OnTestEmail_Click);
            // 
            // txtTestStatus
            // 
            resources.ApplyResources(this.txtTestStatus, "txtTestStatus");
            this.txtTestStatus.Name = "txtTestStatus";
            this.txtTestStatus.ReadOnly = true;
            this.txtTestStatus.TabStop = false;
            // 
            // lblAuthentication
            // 
            this.lblAuthentication.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblAuthentication, "lblAuthentication");
            this.lblAuthentication.Name = "lblAuthentication";
            // 
            // cmbSMTPAuthenticationMode
            // 
            this.cmbSMTPAuthenticationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbSMTPAuthenticationMode, "cmbSMTPAuthenticationMode");
            this.cmbSMTPAuthenticationMode.Name = "cmbSMTPAuthenticationMode";
            // 
            // MUPEmailSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.cmbSMTPAuthenticationMode);
            this.Controls.Add(this.lblAuthentication);
            this.Controls.Add(this.txtTestStatus);
            this.Controls.Add(this.txtSMTPPort);
            this.Controls.Add(this.txtFromEMail);
            this.Controls.Add(this.txtFromName);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.txtSMTPServer);
            this.Controls.Add(this.btnTestEMail);
            this.Controls.Add(this.lblSMTPPort);
            this.Controls.Add(this.lblFromEMail);
            this.Controls.Add(this.lblFromName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.lblSMTPServer);
            this.Name = "MUPEmailSettingsForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Controls.SetChildIndex(this.lblSMTPServer, 0);
            this.Controls.SetChildIndex(this.lblUserName, 0);
            this.Controls.SetChildIndex(this.lblPassword, 0);
            this.Controls.SetChildIndex(this.lblFromName, 0);
            this.Controls.SetChildIndex(this.lblFromEMail, 0);
            this.Controls.SetChildIndex(this.lblSMTPPort, 0);
            this.Controls.SetChildIndex(this.btnTestEMail, 0);
            this.Controls.SetChildIndex(this.txtSMTPServer, 0);
            this.Controls.SetChildIndex(this.txtUsername, 0);
            this.Controls.SetChildIndex(this.txtPassword, 0);
            this.Controls.SetChildIndex(this.txtFromName, 0);
            this.Controls.SetChildIndex(this.txtFromEMail, 0);
            this.Controls.SetChildIndex(this.txtSMTPPort, 0);
            this.Controls.SetChildIndex(this.txtTestStatus, 0);
            this.Controls.SetChildIndex(this.lblAuthentication, 0);
            this.Controls.SetChildIndex(this.cmbSMTPAuthenticationMode, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

		/// <summary>
		/// The data source and its members are bound before the stored values are loaded, so the
		/// authentication mode can be selected by index.
		/// </summary>
		protected override void OnForm_Load(object sender, System.EventArgs e)
		{
            cmbSMTPAuthenticationMode.DataSource = Norreren.PELTERIA.Shared.Resources.ResourceUtils.createSMTPAuthenticationModesList();
            cmbSMTPAuthenticationMode.DisplayMember = "Data";
            // With ValueMember set to EnumValue, SelectedValue returns the item's enum value,
            // which SaveFormData and IsEmailSettingsValid cast to SMTPAuthenticationMode.
            cmbSMTPAuthenticationMode.ValueMember = "EnumValue";

            txtSMTPServer.Text = mupAppSettings.EmailSettings.SmtpServer;
            txtSMTPPort.Text = mupAppSettings.EmailSettings.SmtpPort;
            txtUsername.Text = mupAppSettings.EmailSettings.EmailUsername;
            // The stored password is decrypted for editing and comes back as plain text through
            // EmailPassword.
            txtPassword.Text = mupAppSettings.EmailSettings.EmailPassword.getDecryptedText();                              
            txtFromName.Text = mupAppSettings.EmailSettings.SentFromName;
            txtFromEMail.Text = mupAppSettings.EmailSettings.SentFromEMail;
            // The enum value is used as the list index, so the list order from
            // createSMTPAuthenticationModesList must match the SMTPAuthenticationMode values.
            cmbSMTPAuthenticationMode.SelectedIndex = (int)mupAppSettings.EmailSettings.AuthenticationMode;
            base.OnForm_Load(sender, e);
            this.SetFormTitle();
		}

        protected override void SaveFormData()
        {
            this.SmtpServer = this.txtSMTPServer.Text;
            this.SmtpPort = this.txtSMTPPort.Text;
            this.EmailUsername = this.txtUsername.Text;
            // This is the plain text as typed, because the stored password was decrypted into the
            // box on load.
            this.EmailPassword = this.txtPassword.Text;
            this.SentFromName = this.txtFromName.Text;
            this.SentFromEMail = this.txtFromEMail.Text;
            // The cast works only because ValueMember makes SelectedValue the boxed enum value,
            // not the display text.
            this.AuthenticationMode = (SMTPAuthenticationMode)this.cmbSMTPAuthenticationMode.SelectedValue;
        }

        /// <summary>
        /// OK is enabled only after a test mail has been sent and nothing has been edited since;
        /// any edit disables it until the next test.
        /// </summary>
        protected override void UpdateCommandOK(Norreren.CommandManagement.Command cmd)
        {
            this.btnOKNext.Enabled = !this.IsFormDirty && m_isTestMessageSent;
        }


        #region Validation Methods

        private bool IsEmailSettingsDataValid()
        {
            // The server, username, password and from-name fields only need some text, so they use
            // HasTextValidator.
            FormValidator.ControlValidator isNotNullNotEmptyValidtor
                      = new FormValidator.ControlValidator(
                                                  FormValidator.HasTextValidator);

            // The port and from-address checks go through IsDataValid, which reads the Tag set
            // just below, while the other fields only need non-empty text.
            FormValidator.ControlValidator IsDataValidtor
                      = new FormValidator.ControlValidator(
                                                  FormValidator.IsDataValid);
            this.txtFromEMail.Tag = this.IsEmailAddressDataValid();
            this.txtSMTPPort.Tag = this.IsPortDataValid();

            // Non-short-circuit & evaluates every field, so all invalid fields are flagged
            // together.
            bool result = true
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtSMTPServer,
                                                       WinUIUtils.getResourceString("emailsettings.validation.smtp"),
                                                       isNotNullNotEmptyValidtor)
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtUsername,
                                                       WinUIUtils.getResourceString("emailsettings.validation.username"),
                                                       isNotNullNotEmptyValidtor)
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtPassword,
                                                       WinUIUtils.getResourceString("emailsettings.validation.password"),
                                                       isNotNullNotEmptyValidtor)
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtFromName,
                                                       WinUIUtils.getResourceString("emailsettings.validation.fromname"),
                                                       isNotNullNotEmptyValidtor)
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtSMTPPort,
                                                       WinUIUtils.getResourceString("msg.proxy.port.data.invalid"),
                                                       IsDataValidtor)
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtFromEMail,
                                                       WinUIUtils.getResourceString("warn.emailaddress.notvalid"),
                                                       IsDataValidtor);
            // The result is true only if all six checks pass. For example, an empty server and the
            // port "abc" both get error icons, and the result is false.
            return result;
        }

        private bool IsEmailAddressDataValid()
        {
            // Only the from address is checked as an email address; the username is accepted as
            // any non-empty text.
            return GlobalUtils.IsEmailAddress(txtFromEMail.Text.ToString());
        }

        /// <summary>
        /// Only the port being present and numeric is checked here; no range is enforced.
        /// </summary>
        private bool IsPortDataValid()
        {
            // Empty text is rejected before the numeric check.
            if (this.txtSMTPPort.Text.Equals(""))
            {
                return false;
            }

            // For example, "587" passes and "smtp" fails; "0" would also pass, since no range is
            // checked.
            if (!GlobalUtils.isNumeric(this.txtSMTPPort.Text))
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// The button is disabled while the synchronous test runs so it cannot be clicked again;
        /// the finally block restores the button and cursor even if the test throws.
        /// </summary>
        private void OnTestEmail_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            this.btnTestEMail.Enabled = false;
            // Clearing the status first keeps the result of an earlier test from showing while
            // this one runs.
            this.txtTestStatus.Text = "";

            try
            {
                // False covers both failed field validation and a failed send; the status text
                // does not tell them apart.
                if (this.IsEmailSettingsValid())
                {
                    // The flag was already set to true inside IsEmailSettingsValid, so only the
                    // status is updated here.
                    this.txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.succesful");
                }
                else
                {
                    // Needed because IsEmailSettingsValid leaves the flag unchanged when field
                    // validation fails, so an earlier success would otherwise keep OK enabled.
                    this.m_isTestMessageSent = false;
                    this.txtTestStatus.Text = WinUIUtils.getResourceString("smtp.test.unsuccessful");
                }
            }
            finally
            {
                this.btnTestEMail.Enabled = true;
                // Clearing the dirty flag after a test lets UpdateCommandOK enable OK when the
                // test succeeded; a failed test leaves m_isTestMessageSent false, so OK stays
                // disabled.
                this.IsFormDirty = false;
                // The command argument is not read by the override, so null is passed.
                this.UpdateCommandOK(null);
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Logs the settings being tested, without the password, then sends a test mail through
        /// PELTERIAMailManager; it returns true only if field validation passes and no exception is
        /// thrown.
        /// </summary>
        private bool IsEmailSettingsValid()
        {
			bool ret = false;
			log.Info("Testing email settings");
			log.Info(string.Format("\tServer:{0}", this.txtSMTPServer.Text));
			log.Info(string.Format("\tUser:{0}", this.txtUsername.Text));
			log.Info(string.Format("\tFrom name:{0}", this.txtFromName.Text));
			log.Info(string.Format("\tFrom e-mail:{0}", this.txtFromEMail.Text));
			log.Info(string.Format("\tPort:{0}", this.txtSMTPPort.Text));
			// The password box is deliberately left out of these log lines; only the other
			// settings are written.
			log.Info(string.Format("\tAuthentication:{0}", (SMTPAuthenticationMode)this.cmbSMTPAuthenticationMode.SelectedValue));
			// Invalid fields skip the send entirely and leave m_isTestMessageSent unchanged.
			if (this.IsEmailSettingsDataValid())
			{
				// Built from the text boxes as they are now, with the port passed as a string and
				// the password as plain text, not from the stored settings.
				EMailSettings emailSetttings = new EMailSettings(txtSMTPServer.Text,
				txtSMTPPort.Text,
				txtUsername.Text,
				txtPassword.Text,
				txtFromName.Text,
				txtFromEMail.Text,
				(SMTPAuthenticationMode)this.cmbSMTPAuthenticationMode.SelectedValue);
				try
				{
					// Any exception from the send counts as a failure; its message is logged and
					// shown to the user.
					PELTERIAMailManager.TestMailServer(emailSetttings);
					// Both values are set only when the call returns normally; any exception skips
					// them and goes to the catch.
					ret = true;
                    m_isTestMessageSent = true;
				}
				catch (Exception ex)
				{
					log.Error(ex.Message, ex);
					// The message box appears while the wait cursor set by OnTestEmail_Click is
					// still active.
					GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
                    m_isTestMessageSent = false;
				}
			}
			// The closing log line is written for every outcome: invalid fields, a successful send
			// or a failed send.
			log.Info("/Testing email settings");
			return ret;
        }
        /// <summary>
        /// A test that already succeeded is accepted without sending again; otherwise saving
        /// triggers one test mail first.
        /// </summary>
        protected override bool ValidateFormData()
        {
            // Because edits do not clear the flag, a successful earlier test is enough here; the
            // OK button's enabled state is what reflects edits.
            if (this.m_isTestMessageSent == true)
            {
                return true;
            }

            // Sends one test mail now; on success it also sets the flag, so a later validation
            // skips the send.
            if (this.IsEmailSettingsValid() == true)
            {
                return true;
            }

            // Reached when a field failed, with its error icon set, or when the send threw, with
            // the warning already shown.
            return false;
        }

		/// <summary>
		/// A single static logger shared by all instances; only IsEmailSettingsValid writes to it.
		/// </summary>
		private static ILogger log = LogManager.GetLogger("MUP");
	}
}
