/*
 * A dialog that asks for the administrator password, opened either from a menu or to turn off
 * admin protection; the flag given to the constructor picks the title and what saving does.
 * ValidateFormData runs IsCurrentPasswordCorrect, which compares the typed text with the password
 * held when the form was created, and shows the error provider's message on a mismatch.
 * SaveFormData either clears the public UsePassword field only, or sets UsePassword and
 * IsAdminSecurityChanged on the settings object. Callers read UsePassword after the dialog closes.
 */
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI;
using Norreren.PELTERIA.WinUI.BaseForms;
using System;
using System.Windows.Forms;

namespace Norreren.PELTERIA.WinUI.Forms
{
    public class DisableAdminSecurityForm : BaseDialogForm
    {
        PELTERIAAppSettingsMUP m_appSettings;
        Password m_oldPassword;
        bool m_isCalledFromMenu;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblAdminPassword;
        private System.Windows.Forms.TextBox txtAdminPassword;
        public bool UsePassword = true;

        public DisableAdminSecurityForm(PELTERIAAppSettingsMUP appSettings, bool isCalledFromMenu)
        {
            InitializeComponent();
            m_appSettings = appSettings;
            // Holds the Password object the settings had when the form was built;
            // IsCurrentPasswordCorrect compares against this one, not the current MUPPassword.
            m_oldPassword = m_appSettings.MUPPassword;
            m_isCalledFromMenu = isCalledFromMenu;
        }

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            base.OnForm_Load(sender, e);
            if (m_isCalledFromMenu)
            {
                Text = WinUIUtils.getResourceString("msg.admin.password");
            }
            else
            {
                Text = WinUIUtils.getResourceString("msg.admin.protection.disable");
            }
            SetFormTitle();
            ActiveControl = txtAdminPassword;
            txtAdminPassword.Focus();
        }

        protected override void SaveFormData()
        {
            // When not opened from the menu, only the form's field changes and the settings object
            // is left as it is.
            if (!m_isCalledFromMenu)
            {
                UsePassword = false;
                return;
            }

            UsePassword = true;
            m_appSettings.UsePassword = UsePassword;
            m_appSettings.IsAdminSecurityChanged = true;
        }

        private bool IsDataValid()
        {
            FormValidator.ControlValidator validator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            // The check runs first so its result is in the Tag before FieldIsValid is called with
            // the IsDataValid delegate and the error text.
            txtAdminPassword.Tag = IsCurrentPasswordCorrect();

            bool isDataValid = FormValidator.FieldIsValid(epDialogErrorProvider, txtAdminPassword,
                                                          WinUIUtils.getResourceString("msg.currentpassword.incorect"), validator);

            return isDataValid;
        }

        private bool IsPasswordDataValid()
        {
            if (txtAdminPassword.Text.Equals("")) return false;

            return true;
        }

        private bool IsCurrentPasswordCorrect()
        {
            // A password is required when UsePassword is on, or when a stored password exists that
            // is neither empty nor "PASSWORD" in any letter case; e.g. UsePassword off with
            // "password" stored skips the check and any input passes.
            if (m_appSettings.UsePassword ||
                (!m_appSettings.UsePassword &&
                 m_appSettings.MUPPassword != null &&
                 m_appSettings.MUPPassword.getDecryptedText() != "" &&
                 !m_appSettings.MUPPassword.getDecryptedText().ToUpper().Equals("PASSWORD")))
            {
                string oldMupPassword = m_oldPassword.getDecryptedText();
                if (!oldMupPassword.Equals(txtAdminPassword.Text))
                {
                    // Clearing the box makes the user retype the whole password after a mismatch.
                    txtAdminPassword.Text = "";
                    return false;
                }
                return true;
            }
            
            return true;
        }

        protected override bool ValidateFormData()
        {
            return IsDataValid();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblAdminPassword = new System.Windows.Forms.Label();
            this.txtAdminPassword = new System.Windows.Forms.TextBox();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 66);
            this.pnlButtons.Size = new System.Drawing.Size(370, 40);
            // 
            // lblAdminPassword
            // 
            this.lblAdminPassword.AutoSize = true;
            this.lblAdminPassword.Location = new System.Drawing.Point(25, 23);
            this.lblAdminPassword.Name = "lblAdminPassword";
            this.lblAdminPassword.Size = new System.Drawing.Size(124, 13);
            this.lblAdminPassword.TabIndex = 2;
            this.lblAdminPassword.Text = "Administrator password:";
            // 
            // txtAdminPassword
            // 
            this.txtAdminPassword.HideSelection = false;
            this.txtAdminPassword.Location = new System.Drawing.Point(167, 19);
            this.txtAdminPassword.Name = "txtAdminPassword";
            this.txtAdminPassword.PasswordChar = '*';
            this.txtAdminPassword.Size = new System.Drawing.Size(180, 21);
            this.txtAdminPassword.TabIndex = 1;
            // 
            // DisableAdminSecurityForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(370, 106);
            this.Controls.Add(this.lblAdminPassword);
            this.Controls.Add(this.txtAdminPassword);
            this.Name = "DisableAdminSecurityForm";
            this.Text = "Disable Administrator Protection";
            this.Controls.SetChildIndex(this.txtAdminPassword, 0);
            this.Controls.SetChildIndex(this.lblAdminPassword, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
