using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Norreren.CommandManagement;
using Norreren.Logging;

using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.CommunicationManager;


namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Sets a new password for a handheld user on the server. NewUserPassword holds the current
	/// decrypted password until a reset succeeds, then the new one.
	/// </summary>
	public class ResetPasswordForm : BaseDialogForm
	{
		private static ILogger log = LogManager.GetLogger("MUP");
		public string NewUserPassword = "";

        private System.ComponentModel.IContainer components;
        private Label lblDescription;
        private Label lblNewPassword;
        private Label lblConfirmPassword;
        private TextBox tbNewPassword;
        private TextBox tbConfirmPassword;

        private MainController m_mainController;
        private PELTERIAUser m_pelteriaUser;

        private bool m_isPasswordResetted;
        private bool m_isDataValid;


		public ResetPasswordForm(MainController mainController, PELTERIAUser user)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            m_mainController = mainController;
            m_pelteriaUser = user;
            NewUserPassword = user.PELTERIAPassword.getDecryptedText();
		}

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
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblNewPassword = new System.Windows.Forms.Label();
            this.lblConfirmPassword = new System.Windows.Forms.Label();
            this.tbNewPassword = new System.Windows.Forms.TextBox();
            this.tbConfirmPassword = new System.Windows.Forms.TextBox();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 128);
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(18, 21);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(329, 39);
            this.lblDescription.TabIndex = 1;
            this.lblDescription.Text = "Note: You will be required to update password on the mobile device to continue us" +
    "ing Handheld Contact.";
            // 
            // lblNewPassword
            // 
            this.lblNewPassword.AutoSize = true;
            this.lblNewPassword.Location = new System.Drawing.Point(57, 67);
            this.lblNewPassword.Name = "lblNewPassword";
            this.lblNewPassword.Size = new System.Drawing.Size(81, 13);
            this.lblNewPassword.TabIndex = 2;
            this.lblNewPassword.Text = "New password:";
            // 
            // lblConfirmPassword
            // 
            this.lblConfirmPassword.AutoSize = true;
            this.lblConfirmPassword.Location = new System.Drawing.Point(18, 93);
            this.lblConfirmPassword.Name = "lblConfirmPassword";
            this.lblConfirmPassword.Size = new System.Drawing.Size(120, 13);
            this.lblConfirmPassword.TabIndex = 3;
            this.lblConfirmPassword.Text = "Confirm new password:";
            // 
            // tbNewPassword
            // 
            this.tbNewPassword.Location = new System.Drawing.Point(144, 63);
            this.tbNewPassword.Name = "tbNewPassword";
            this.tbNewPassword.PasswordChar = '*';
            this.tbNewPassword.Size = new System.Drawing.Size(203, 21);
            this.tbNewPassword.TabIndex = 4;
            // 
            // tbConfirmPassword
            // 
            this.tbConfirmPassword.Location = new System.Drawing.Point(144, 89);
            this.tbConfirmPassword.Name = "tbConfirmPassword";
            this.tbConfirmPassword.PasswordChar = '*';
            this.tbConfirmPassword.Size = new System.Drawing.Size(203, 21);
            this.tbConfirmPassword.TabIndex = 5;
            // 
            // ResetPasswordForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(368, 168);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.tbConfirmPassword);
            this.Controls.Add(this.tbNewPassword);
            this.Controls.Add(this.lblConfirmPassword);
            this.Controls.Add(this.lblNewPassword);
            this.Name = "ResetPasswordForm";
            this.Text = "Reset user password";
            this.Controls.SetChildIndex(this.lblNewPassword, 0);
            this.Controls.SetChildIndex(this.lblConfirmPassword, 0);
            this.Controls.SetChildIndex(this.tbNewPassword, 0);
            this.Controls.SetChildIndex(this.tbConfirmPassword, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        protected override void OnForm_Load(object sender, System.EventArgs e)
        {
            base.OnForm_Load(sender, e);
            SetFormTitle();
        }
		protected override void InitializeCommandManager()
		{
            // No execute handler is given; the server call runs from ValidateFormData when the
            // dialog closes with OK.
            CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(UpdateCommandOKNext)));
            CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
		}
        private void UpdateCommandOKNext(Command cmd)
        {
            btnOKNext.Enabled = IsFormDirty;
        }

		protected override void SaveFormData()
		{
            if (m_isPasswordResetted)
            {
                NewUserPassword = tbNewPassword.Text;
            }
		}

        private bool IsDataValid()
        {
            FormValidator.ControlValidator evaluationCriteria = new FormValidator.ControlValidator(FormValidator.IsDataValid);


            // Tag carries each field's pass or fail result for the shared FormValidator check.
            tbNewPassword.Tag = IsPasswordDataValid();
            tbConfirmPassword.Tag = IsNewPasswordConfirmed();

            // The non-short-circuit & evaluates both fields, so both get their error markers shown
            // at once.
            bool result = FormValidator.FieldIsValid(epDialogErrorProvider, tbNewPassword, WinUIUtils.getResourceString("msg.newpasswordreset.length"), evaluationCriteria) &
                          FormValidator.FieldIsValid(epDialogErrorProvider, tbConfirmPassword, WinUIUtils.getResourceString("msg.newpassword.confirm"), evaluationCriteria);

            m_isDataValid = result;

            return result;
        }

        private bool IsPasswordDataValid()
        {
            if (tbNewPassword.Text.Equals(""))
            {
                return false;
            }
            // Accepted length is 4 to 8 characters; for example "abc" fails and "abcd1234" passes.
            if ((tbNewPassword.Text.Length < 4) || (tbNewPassword.Text.Length > 8))
            {
                return false;
            }

            return true;
        }

        private bool IsNewPasswordConfirmed()
        {
            if (tbNewPassword.Text.Equals(tbConfirmPassword.Text))
            {
                return true;
            }
            else
            {
                // A mismatched confirmation is cleared so the user must type it again.
                tbConfirmPassword.Text = "";
                return false;
            }
        }

		/// <summary>
		/// The server is called only when the last IsDataValid passed; an exception is reported to
		/// the user and counts as failure, so the dialog stays open.
		/// </summary>
		private bool IsResetPasswordSuccessful()
		{
            if (!m_isDataValid)
                return false;
            PELTERIAHttpManager HttpMgr = new PELTERIAHttpManager();
            try
            {
                if (HttpMgr.ResetPasswordRequest(m_mainController.ConfigurationManager.AppSettings.PELTERIAServer,
                                        m_pelteriaUser.PELTERIAUserName, m_pelteriaUser.PELTERIAPassword.getDecryptedText(),
                                        tbNewPassword.Text))
                {
                    m_isPasswordResetted = true;
                    GlobalUtils.Message("Password for user " + m_pelteriaUser.PELTERIAUserName + " changed successfully!");
                    return true;
                }
                else
                {
                    m_isPasswordResetted = false;
                }
            }
            catch (Exception Ex)
            {
                GlobalUtils.Message("Error reseting password: " + Ex.Message);
            }
            return false;
		}

		/// <summary>
		/// Validation also performs the reset, so OK closes the dialog only when the server
		/// accepted the new password.
		/// </summary>
		protected override bool ValidateFormData() //if validataion passes..
		{
            return IsDataValid() && IsResetPasswordSuccessful();
		}
	}
}
