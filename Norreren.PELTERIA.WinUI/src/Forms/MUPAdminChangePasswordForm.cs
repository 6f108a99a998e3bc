/*
 * A dialog that adds or changes the administrator password. OnForm_Load chooses between the two
 * modes with the same condition that IsCurrentPasswordCorrect uses, and enables the old-password
 * box and sets the title only in change mode. ValidateFormData stores three checks in the Tags of
 * the old, new and confirm boxes, then runs FieldIsValid on each so every failing field gets its
 * own error message. SaveFormData only copies the new text into the public NewAdminPassword field;
 * the form itself writes nothing to the settings object.
 */
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;
using System;
using System.Windows.Forms;

namespace Norreren.PELTERIA.WinUI.Forms
{
    public class MUPAdminChangePasswordForm : BaseDialogForm
    {
        PELTERIAAppSettingsMUP mupAppSettings;
        /// <summary>
        /// Captured at construction; the current-password check compares against this object.
        /// </summary>
        Password m_oldPassword;
        private System.Windows.Forms.TextBox txtOldPassword;
        private System.Windows.Forms.Label lblOldPassword;
        private System.Windows.Forms.TextBox txtNewPassword;
        private System.Windows.Forms.Label lblNewPassword;
        private System.Windows.Forms.TextBox txtConfirmNewPassword;
        private System.Windows.Forms.Label lblConfirmNewPassword;
        private System.Windows.Forms.ToolTip toolTipChangePwd;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Stays empty until SaveFormData runs, so callers should read it only after the dialog has
        /// been accepted.
        /// </summary>
        public string NewAdminPassword = "";

        public MUPAdminChangePasswordForm(PELTERIAAppSettingsMUP appSettings)
        {
            InitializeComponent();
            mupAppSettings = appSettings;
            m_oldPassword = mupAppSettings.MUPPassword;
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MUPAdminChangePasswordForm));
            this.txtOldPassword = new System.Windows.Forms.TextBox();
            this.lblOldPassword = new System.Windows.Forms.Label();
            this.txtNewPassword = new System.Windows.Forms.TextBox();
            this.lblNewPassword = new System.Windows.Forms.Label();
            this.txtConfirmNewPassword = new System.Windows.Forms.TextBox();
            this.lblConfirmNewPassword = new System.Windows.Forms.Label();
            this.toolTipChangePwd = new System.Windows.Forms.ToolTip(this.components);
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // 
            // txtOldPassword
            // 
            resources.ApplyResources(this.txtOldPassword, "txtOldPassword");
            this.txtOldPassword.Name = "txtOldPassword";
            // 
            // lblOldPassword
            // 
            this.lblOldPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblOldPassword, "lblOldPassword");
            this.lblOldPassword.Name = "lblOldPassword";
            // 
            // txtNewPassword
            // 
            resources.ApplyResources(this.txtNewPassword, "txtNewPassword");
            this.txtNewPassword.Name = "txtNewPassword";
            // 
            // lblNewPassword
            // 
            this.lblNewPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblNewPassword, "lblNewPassword");
            this.lblNewPassword.Name = "lblNewPassword";
            // 
            // txtConfirmNewPassword
            // 
            resources.ApplyResources(this.txtConfirmNewPassword, "txtConfirmNewPassword");
            this.txtConfirmNewPassword.Name = "txtConfirmNewPassword";
            // 
            // lblConfirmNewPassword
            // 
            this.lblConfirmNewPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lblConfirmNewPassword, "lblConfirmNewPassword");
            this.lblConfirmNewPassword.Name = "lblConfirmNewPassword";
            // 
            // MUPAdminChangePasswordForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblOldPassword);
            this.Controls.Add(this.lblConfirmNewPassword);
            this.Controls.Add(this.txtOldPassword);
            this.Controls.Add(this.lblNewPassword);
            this.Controls.Add(this.txtConfirmNewPassword);
            this.Controls.Add(this.txtNewPassword);
            this.Name = "MUPAdminChangePasswordForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Controls.SetChildIndex(this.txtNewPassword, 0);
            this.Controls.SetChildIndex(this.txtConfirmNewPassword, 0);
            this.Controls.SetChildIndex(this.lblNewPassword, 0);
            this.Controls.SetChildIndex(this.txtOldPassword, 0);
            this.Controls.SetChildIndex(this.lblConfirmNewPassword, 0);
            this.Controls.SetChildIndex(this.lblOldPassword, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            base.OnForm_Load(sender, e);

            // disable getting current pwd if password was not added
            if (mupAppSettings.UsePassword ||
                (!mupAppSettings.UsePassword &&
                 mupAppSettings.MUPPassword != null &&
                 mupAppSettings.MUPPassword.getDecryptedText() != "" &&
                 !mupAppSettings.MUPPassword.getDecryptedText().ToUpper().Equals("PASSWORD")))
            {
                txtOldPassword.Enabled = true;
                this.Text = WinUIUtils.getResourceString("text.adminpassword.change");
            }
            else
            {
                txtOldPassword.Enabled = false;
                this.Text = WinUIUtils.getResourceString("text.adminpassword.add");
            }
            SetFormTitle();
        }

        protected override void SaveFormData()
        {
            NewAdminPassword = txtNewPassword.Text;
        }

        private bool IsDataValid()
        {
            FormValidator.ControlValidator validator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            // All three Tags are set before any FieldIsValid call, so each validator sees fresh
            // results.
            txtOldPassword.Tag = IsCurrentPasswordCorrect();
            txtNewPassword.Tag = IsPasswordDataValid();
            txtConfirmNewPassword.Tag = IsNewPasswordConfirmed();

            // The non-short-circuit & runs all three FieldIsValid calls even after one fails, so
            // every invalid field is flagged at once.
            bool isDataValid =  FormValidator.FieldIsValid(epDialogErrorProvider, txtNewPassword,
                                WinUIUtils.getResourceString("msg.newpassword.length"), validator) &
                                FormValidator.FieldIsValid(epDialogErrorProvider, txtConfirmNewPassword,
                                WinUIUtils.getResourceString("msg.newpassword.confirm"), validator) &
                                FormValidator.FieldIsValid(epDialogErrorProvider, txtOldPassword,
                                WinUIUtils.getResourceString("msg.currentpassword.incorect"), validator);

            return isDataValid;
        }

        private bool IsPasswordDataValid()
        {
            if (txtNewPassword.Text.Equals("")) return false;
            // The length must be 4 to 20 characters inclusive: "abc" fails, "abcd" and a
            // 20-character text pass, a 21-character text fails.
            if (txtNewPassword.Text.Length < 4 || txtNewPassword.Text.Length > 20) return false;

            return true;
        }

        private bool IsNewPasswordConfirmed()
        {
            // The comparison is exact and case-sensitive; on a mismatch the confirm box is cleared
            // so it must be typed again.
            if (txtNewPassword.Text.Equals(txtConfirmNewPassword.Text)) return true;

            txtConfirmNewPassword.Text = "";
            return false;
        }

        private bool IsCurrentPasswordCorrect()
        {
            // Same condition as in OnForm_Load; when it is false there is no real password yet and
            // any old-password input is accepted.
            if (mupAppSettings.UsePassword ||
                (!mupAppSettings.UsePassword &&
                 mupAppSettings.MUPPassword != null &&
                 mupAppSettings.MUPPassword.getDecryptedText() != "" &&
                 !mupAppSettings.MUPPassword.getDecryptedText().ToUpper().Equals("PASSWORD")))
            {
                string oldMupPassword = m_oldPassword.getDecryptedText();
                if (!oldMupPassword.Equals(txtOldPassword.Text))
                {
                    // Clears the wrong entry so the user has to type the current password again.
                    txtOldPassword.Text = "";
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
    }
}
