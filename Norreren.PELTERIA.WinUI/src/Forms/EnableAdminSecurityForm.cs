/*
 * Dialog that collects an administrator email and a password typed twice. The constructor keeps
 * the shared settings object and a first-time flag. Load puts the cursor in the email box.
 * ValidateFormData runs one check per text box and reports each failure through the dialog's error
 * provider. SaveFormData copies the entries into the public fields, and only when the first-time
 * flag is set does it also write them into the settings object; otherwise the caller must read the
 * fields.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Norreren.PELTERIA.WinUI;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.CommandManagement;

namespace Norreren.PELTERIA.WinUI.Forms
{
	public class EnableAdminSecurityForm : Norreren.PELTERIA.WinUI.BaseForms.BaseDialogForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblAdminProtection;
        private System.Windows.Forms.Label lblAdminEmail;
        private System.Windows.Forms.Label lblAdminPassword;
		private System.Windows.Forms.Label lblConfirmPassword;
		private System.Windows.Forms.TextBox txtAdminEmail;
        private System.Windows.Forms.TextBox txtAdminPassword;
		private System.Windows.Forms.TextBox txtConfirmPassword;

        private PELTERIAAppSettingsMUP mupAppSettings;

        /// <summary>
        /// Public results that the caller reads after the dialog closes; SaveFormData refills all
        /// three on every save.
        /// </summary>
        public bool UsePassword = false;
        public string NewAdminPassword = "";
        public string NewAdminEmail = "";
        /// <summary>
        /// Decides whether SaveFormData writes into the shared settings object or leaves it
        /// untouched.
        /// </summary>
        private bool bIsFirstTime;

		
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
			this.lblAdminProtection = new System.Windows.Forms.Label();
            this.lblAdminEmail = new System.Windows.Forms.Label();
            this.lblAdminPassword = new System.Windows.Forms.Label();
			this.lblConfirmPassword = new System.Windows.Forms.Label();
            this.txtAdminEmail = new System.Windows.Forms.TextBox();
            this.txtAdminPassword = new System.Windows.Forms.TextBox();
			this.txtConfirmPassword = new System.Windows.Forms.TextBox();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Location = new System.Drawing.Point(0, 183);
			this.pnlButtons.Size = new System.Drawing.Size(393, 40);
			// 
			// lblAdminProtection
			// 
			this.lblAdminProtection.Location = new System.Drawing.Point(22, 19);
			this.lblAdminProtection.Name = "lblAdminProtection";
			this.lblAdminProtection.Size = new System.Drawing.Size(338, 55);
			this.lblAdminProtection.TabIndex = 1;
			this.lblAdminProtection.Text = "Email and password added for Administrator protection are not associated with you" +
				"r Handheld Contact account and Act! accounts.  They are independent to this Handh" +
				"eld Contact computer application.";
			// 
			// lblAdminEmail
			// 
			this.lblAdminEmail.AutoSize = true;
			this.lblAdminEmail.Location = new System.Drawing.Point(47, 90);
			this.lblAdminEmail.Name = "lblAdminEmail";
            this.lblAdminEmail.Size = new System.Drawing.Size(102, 13);
			this.lblAdminEmail.TabIndex = 2;
            this.lblAdminEmail.Text = "Administrator email:";
			// 
			// lblAdminPassword
			// 
			this.lblAdminPassword.AutoSize = true;
            this.lblAdminPassword.Location = new System.Drawing.Point(25, 117);
            this.lblAdminPassword.Name = "lblAdminPassword";
            this.lblAdminPassword.Size = new System.Drawing.Size(124, 13);
            this.lblAdminPassword.TabIndex = 3;
            this.lblAdminPassword.Text = "Administrator password:";
			// 
			// lblConfirmPassword
			// 
			this.lblConfirmPassword.AutoSize = true;
            this.lblConfirmPassword.Location = new System.Drawing.Point(52, 144);
            this.lblConfirmPassword.Name = "lblConfirmPassword";
            this.lblConfirmPassword.Size = new System.Drawing.Size(97, 13);
			this.lblConfirmPassword.TabIndex = 4;
			this.lblConfirmPassword.Text = "Confirm password:";
			// 
			// txtAdminEmail
			// 
			this.txtAdminEmail.Location = new System.Drawing.Point(157, 86);
            this.txtAdminEmail.Name = "txtAdminEmail";
            this.txtAdminEmail.Size = new System.Drawing.Size(201, 21);
			this.txtAdminEmail.TabIndex = 5;
			// 
			// txtAdminPassword
			// 
			this.txtAdminPassword.Location = new System.Drawing.Point(157, 113);
            this.txtAdminPassword.Name = "txtAdminPassword";
            this.txtAdminPassword.PasswordChar = '*';
            this.txtAdminPassword.Size = new System.Drawing.Size(201, 21);
			this.txtAdminPassword.TabIndex = 6;
			// 
			// txtConfirmPassword
			// 
			this.txtConfirmPassword.Location = new System.Drawing.Point(157, 140);
			this.txtConfirmPassword.Name = "txtConfirmPassword";
			this.txtConfirmPassword.PasswordChar = '*';
			this.txtConfirmPassword.Size = new System.Drawing.Size(201, 21);
			this.txtConfirmPassword.TabIndex = 7;
			// 
            // EnableAdminSecurityForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(393, 223);
			this.Controls.Add(this.lblAdminEmail);
			this.Controls.Add(this.txtConfirmPassword);
			this.Controls.Add(this.txtAdminEmail);
			this.Controls.Add(this.lblAdminProtection);
			this.Controls.Add(this.txtAdminPassword);
			this.Controls.Add(this.lblAdminPassword);
			this.Controls.Add(this.lblConfirmPassword);
            this.Name = "EnableAdminSecurityForm";
            this.Text = "Enable Administrator Protection";
			this.Controls.SetChildIndex(this.lblConfirmPassword, 0);
			this.Controls.SetChildIndex(this.lblAdminPassword, 0);
			this.Controls.SetChildIndex(this.txtAdminPassword, 0);
			this.Controls.SetChildIndex(this.lblAdminProtection, 0);
			this.Controls.SetChildIndex(this.txtAdminEmail, 0);
			this.Controls.SetChildIndex(this.txtConfirmPassword, 0);
            this.Controls.SetChildIndex(this.lblAdminEmail, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
        #endregion

        #region Constructor Logic

        public EnableAdminSecurityForm(PELTERIAAppSettingsMUP appSettings, bool isFirstTime)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.mupAppSettings = appSettings;
            this.bIsFirstTime = isFirstTime;
        }
        #endregion


        protected override void OnForm_Load(object sender, System.EventArgs e)
        {
            base.OnForm_Load(sender, e);
            this.SetFormTitle();

            // Setting ActiveControl as well as calling Focus makes typing start in the email box.
            this.ActiveControl = txtAdminEmail;
            txtAdminEmail.Focus();
        }

        protected override void SaveFormData()
        {
            // Reset on each save, so on the non-first-time path the caller sees false even though
            // the email and password fields are filled.
            this.UsePassword = false;
            this.NewAdminEmail = this.txtAdminEmail.Text;
            this.NewAdminPassword = this.txtAdminPassword.Text;

            if (this.bIsFirstTime)
            {
                // These settings are changed only on this path, and all four together, including
                // the changed flag.
                this.UsePassword = true;
                this.mupAppSettings.UsePassword = this.UsePassword;
                this.mupAppSettings.MUPEmail = this.NewAdminEmail;
                this.mupAppSettings.MUPPassword = new Password(this.NewAdminPassword);
                this.mupAppSettings.IsAdminSecurityChanged = true;
            }
        }

        #region Validation Methods

        private bool IsEmailAddressValid()
        {
            bool ret;

            ret = GlobalUtils.IsEmailAddress(this.txtAdminEmail.Text.ToString());

            return ret;
        }

        private bool IsDataValid()
        {
            FormValidator.ControlValidator isNotNullNotEmptyValidtor
                      = new FormValidator.ControlValidator(
                                                  FormValidator.IsDataValid);

            // Each box's Tag gets its own check's boolean just before FieldIsValid is called on
            // it. IsNewPasswordConfirmed runs after IsPasswordDataValid, and on a mismatch it
            // empties the confirm box first.
            this.txtAdminEmail.Tag = this.IsEmailAddressValid();
            this.txtAdminPassword.Tag = this.IsPasswordDataValid();
            this.txtConfirmPassword.Tag = this.IsNewPasswordConfirmed();

            // The non-short-circuit & makes all three FieldIsValid calls run, so every failing box
            // can get its message at once instead of stopping at the first failure.
            bool result = true
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtAdminPassword,
                                                       WinUIUtils.getResourceString("msg.newpassword.length"),
                                                       isNotNullNotEmptyValidtor)
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtConfirmPassword,
                                                       WinUIUtils.getResourceString("msg.newpassword.confirm"),
                                                       isNotNullNotEmptyValidtor)
                          & FormValidator.FieldIsValid(epDialogErrorProvider,
                                                       this.txtAdminEmail,
                                                       WinUIUtils.getResourceString("warn.email.notvalid"),
                                                       isNotNullNotEmptyValidtor);
            return result;
        }

		private bool IsPasswordDataValid()
		{
			if(this.txtAdminPassword.Text.Equals(""))
			{
				return false;
			}

			// The allowed length is 4 to 20 characters inclusive: "abc" (3) fails, a 20-character
			// password passes, and 21 fails.
			if(this.txtAdminPassword.Text.Length < 4 || this.txtAdminPassword.Text.Length > 20)
			{
				return false;
			}

			return true;
		}

		private bool IsNewPasswordConfirmed()
		{
			// The comparison is exact and case-sensitive. Two empty boxes count as confirmed, but
			// the length check still rejects that entry.
			if (this.txtAdminPassword.Text.Equals(this.txtConfirmPassword.Text))
			{
				return true;
			}

			// Clearing the box on a mismatch makes the user retype the confirmation rather than
			// edit a wrong one.
			this.txtConfirmPassword.Text = "";

			return false;
		}
		#endregion

        /// <summary>
        /// The only validation this dialog adds is IsDataValid.
        /// </summary>
        protected override bool ValidateFormData()
        {
            return IsDataValid();
        }

	}
}
