using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Dialog for changing the administrator e-mail address.
	/// </summary>
	public class MUPAdminChangeEmailForm : BaseDialogForm
	{
		private PELTERIAAppSettingsMUP mupAppSettings = null;
		private Password m_oldPassword = null;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Public variable to return the new administrator e-mail.
		/// </summary>
		public string NewAdminEmail = "";

		private System.Windows.Forms.Label lblAdminPwd;
		private System.Windows.Forms.Label lblAdminEmail;
		private System.Windows.Forms.TextBox tbAdminPwd;
		private System.Windows.Forms.TextBox tbAdminEmail;

		public MUPAdminChangeEmailForm(PELTERIAAppSettingsMUP appSettings)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mupAppSettings = appSettings;
			// The stored password is captured at construction, so the check uses the value as it
			// was when the dialog opened.
			m_oldPassword = mupAppSettings.MUPPassword;		
		}
		 
		protected override void OnForm_Load(object sender, EventArgs e)
		{			
			base.OnForm_Load(sender, e);
			// set UI values 
			if ((mupAppSettings.UsePassword) || 
				((!mupAppSettings.UsePassword) && 
				(mupAppSettings.MUPPassword != null) &&
				(mupAppSettings.MUPPassword.getDecryptedText() != "") &&
				(!mupAppSettings.MUPPassword.getDecryptedText().ToUpper().Equals("PASSWORD"))))
			{
				this.tbAdminPwd.Enabled = true;
				// The title must be set before SetFormTitle, which runs after it.
				Text = WinUIUtils.getResourceString("text.adminemail.change");
			}
			else 
			{
				this.tbAdminPwd.Enabled = false;
				Text = WinUIUtils.getResourceString("text.adminpemail.add");
			}
			
			SetFormTitle();
		}

		protected override void SaveFormData()
		{
			NewAdminEmail = tbAdminEmail.Text;	
		}
		
		private bool IsEmailAddressValid()
		{

			return GlobalUtils.IsEmailAddress(tbAdminEmail.Text.ToString());

		}

		private bool IsDataValid()
		{
			// First you create an alibi ControlValidator delegate instance pointing to 
			// the validation method.
			FormValidator.ControlValidator alibi = new FormValidator.ControlValidator(FormValidator.IsDataValid);
			// Next you put some necessary field validation boolean member into the alibi store.
			tbAdminPwd.Tag = IsCurrentPasswordCorrect();
			// Both checks run before validation so each control's Tag holds its own result for the
			// shared FormValidator.IsDataValid delegate.
			tbAdminEmail.Tag = IsEmailAddressValid();

			// Then you use the static validation method passing it a control, a test,
			// and the validation delegate alibi.  The validation function publishes the error
			// on the tool tip of the control.
			// The command returns true when the data is valid and false when invalid.	
			bool valid =  (FormValidator.FieldIsValid(epDialogErrorProvider, tbAdminPwd, 
				WinUIUtils.getResourceString("msg.currentpassword.incorect"), alibi) 
				& FormValidator.FieldIsValid(epDialogErrorProvider, tbAdminEmail, 
				WinUIUtils.getResourceString("warn.email.notvalid"), alibi));
			return valid;
		}
		private bool IsPasswordDataValid()
		{
			// data is not valid if any fields have empty strings.
			if(tbAdminEmail.Text.Equals(""))
			{
				return false;			
			}
			return true;
		}

		private bool IsCurrentPasswordCorrect()
		{
			//if the Administrator Wasn't previously given a  password yet, no need to validate the field.
			if ((mupAppSettings.UsePassword) || ((!mupAppSettings.UsePassword) && (mupAppSettings.MUPPassword != null) &&
				(mupAppSettings.MUPPassword.getDecryptedText() != "") &&
				(!mupAppSettings.MUPPassword.getDecryptedText().ToUpper().Equals("PASSWORD"))))
			{
				// check to see if the original passwords match
				string password = m_oldPassword.getDecryptedText();
				// A wrong entry clears the password box so the user must retype it.
				if (!password.Equals(tbAdminPwd.Text.ToString()))
				{
					tbAdminPwd.Text = "";			
					return false;
				}
				return true;
			}
			else
				return true;
		}

		protected override bool ValidateFormData()
		{
			return IsDataValid();
		}
 
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{		
				if(components != null)
				{
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
            lblAdminPwd = new Label();
            lblAdminEmail = new Label();
            tbAdminPwd = new TextBox();
            tbAdminEmail = new TextBox();
            pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(epDialogErrorProvider)).BeginInit();
            SuspendLayout();
            // 
            // pnlButtons
            // 
            pnlButtons.Location = new Point(0, 71);
            pnlButtons.Size = new Size(408, 40);
            // 
            // btnOKNext
            // 
            btnOKNext.Location = new Point(215, 8);
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(308, 8);
            // 
            // lblAdminPwd
            // 
            lblAdminPwd.AutoSize = true;
            lblAdminPwd.Location = new Point(15, 16);
            lblAdminPwd.Name = "lblAdminPwd";
            lblAdminPwd.Size = new Size(124, 13);
            lblAdminPwd.TabIndex = 1;
            lblAdminPwd.Text = "Administrator password:";
            // 
            // lblAdminEmail
            // 
            lblAdminEmail.AutoSize = true;
            lblAdminEmail.Location = new Point(33, 43);
            lblAdminEmail.Name = "lblAdminEmail";
            lblAdminEmail.Size = new Size(106, 13);
            lblAdminEmail.TabIndex = 2;
            lblAdminEmail.Text = "Administrator e-mail:";
            // 
            // tbAdminPwd
            // 
            tbAdminPwd.Location = new Point(145, 12);
            tbAdminPwd.Name = "tbAdminPwd";
            tbAdminPwd.PasswordChar = '*';
            tbAdminPwd.Size = new Size(238, 21);
            tbAdminPwd.TabIndex = 3;
            // 
            // tbAdminEmail
            // 
            tbAdminEmail.Location = new Point(145, 39);
            tbAdminEmail.Name = "tbAdminEmail";
            tbAdminEmail.Size = new Size(238, 21);
            tbAdminEmail.TabIndex = 4;
            // 
            // MUPAdminChangeEmailForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(408, 111);
            Controls.Add(tbAdminPwd);
            Controls.Add(lblAdminEmail);
            Controls.Add(tbAdminEmail);
            Controls.Add(lblAdminPwd);
            Name = "MUPAdminChangeEmailForm";
            Text = "Change Administrator E-mail";
            Controls.SetChildIndex(lblAdminPwd, 0);
            Controls.SetChildIndex(tbAdminEmail, 0);
            Controls.SetChildIndex(lblAdminEmail, 0);
            Controls.SetChildIndex(tbAdminPwd, 0);
            Controls.SetChildIndex(pnlButtons, 0);
            pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(epDialogErrorProvider)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
		#endregion
	}

}
