namespace Norreren.PELTERIA.WinUI.Forms
{
    partial class SecurityForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.lblProtectionInfo = new System.Windows.Forms.Label();
            this.btnDisableProtection = new System.Windows.Forms.Button();
            this.gbAdminDetails = new System.Windows.Forms.GroupBox();
            this.lblAdminPassword = new System.Windows.Forms.Label();
            this.lblAdminPasswordDescription = new System.Windows.Forms.Label();
            this.lblAdminEmail = new System.Windows.Forms.Label();
            this.btnChangePassword = new System.Windows.Forms.Button();
            this.btnChangeEmail = new System.Windows.Forms.Button();
            this.lblAdminEmailDescription = new System.Windows.Forms.Label();
            this.cmbDisableApp = new System.Windows.Forms.ComboBox();
            this.cmbLockApp = new System.Windows.Forms.ComboBox();
            this.cbWipeData = new System.Windows.Forms.CheckBox();
            this.lblDisable = new System.Windows.Forms.Label();
            this.lblLockApp = new System.Windows.Forms.Label();
            this.lblAdminNotifications = new System.Windows.Forms.Label();
            this.cbSendEmailWhenDisabled = new System.Windows.Forms.CheckBox();
            this.cbSendEmailWhenEnabled = new System.Windows.Forms.CheckBox();
            this.cbSendEmailWhenExpires = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.gbAdminDetails.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 393);
            this.pnlButtons.Size = new System.Drawing.Size(625, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(403, 5);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(495, 5);
            // 
            // lblProtectionInfo
            // 
            this.lblProtectionInfo.AutoSize = true;
            this.lblProtectionInfo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProtectionInfo.Location = new System.Drawing.Point(31, 23);
            this.lblProtectionInfo.Name = "lblProtectionInfo";
            this.lblProtectionInfo.Size = new System.Drawing.Size(208, 13);
            this.lblProtectionInfo.TabIndex = 1;
            this.lblProtectionInfo.Text = "Administrator protection is enabled";
            // 
            // btnDisableProtection
            // 
            this.btnDisableProtection.Location = new System.Drawing.Point(495, 23);
            this.btnDisableProtection.Name = "btnDisableProtection";
            this.btnDisableProtection.Size = new System.Drawing.Size(75, 23);
            this.btnDisableProtection.TabIndex = 2;
            this.btnDisableProtection.Text = "Disable...";
            this.btnDisableProtection.UseVisualStyleBackColor = true;
            this.btnDisableProtection.Click += new System.EventHandler(this.OnDisableProtection_Click);
            // 
            // gbAdminDetails
            // 
            this.gbAdminDetails.Controls.Add(this.lblAdminPassword);
            this.gbAdminDetails.Controls.Add(this.lblAdminPasswordDescription);
            this.gbAdminDetails.Controls.Add(this.lblAdminEmail);
            this.gbAdminDetails.Controls.Add(this.btnChangePassword);
            this.gbAdminDetails.Controls.Add(this.btnChangeEmail);
            this.gbAdminDetails.Controls.Add(this.lblAdminEmailDescription);
            this.gbAdminDetails.Location = new System.Drawing.Point(25, 60);
            this.gbAdminDetails.Name = "gbAdminDetails";
            this.gbAdminDetails.Size = new System.Drawing.Size(576, 78);
            this.gbAdminDetails.TabIndex = 3;
            this.gbAdminDetails.TabStop = false;
            this.gbAdminDetails.Text = "Administrator details";
            // 
            // lblAdminPassword
            // 
            this.lblAdminPassword.AutoSize = true;
            this.lblAdminPassword.Location = new System.Drawing.Point(95, 44);
            this.lblAdminPassword.Name = "lblAdminPassword";
            this.lblAdminPassword.Size = new System.Drawing.Size(73, 13);
            this.lblAdminPassword.TabIndex = 6;
            this.lblAdminPassword.Text = "***********";
            // 
            // lblAdminPasswordDescription
            // 
            this.lblAdminPasswordDescription.AutoSize = true;
            this.lblAdminPasswordDescription.Location = new System.Drawing.Point(32, 44);
            this.lblAdminPasswordDescription.Name = "lblAdminPasswordDescription";
            this.lblAdminPasswordDescription.Size = new System.Drawing.Size(57, 13);
            this.lblAdminPasswordDescription.TabIndex = 5;
            this.lblAdminPasswordDescription.Text = "Password:";
            // 
            // lblAdminEmail
            // 
            this.lblAdminEmail.AutoSize = true;
            this.lblAdminEmail.Location = new System.Drawing.Point(92, 20);
            this.lblAdminEmail.Name = "lblAdminEmail";
            this.lblAdminEmail.Size = new System.Drawing.Size(86, 13);
            this.lblAdminEmail.TabIndex = 4;
            this.lblAdminEmail.Text = "admin@mail.example";
            // 
            // btnChangePassword
            // 
            this.btnChangePassword.Location = new System.Drawing.Point(470, 44);
            this.btnChangePassword.Name = "btnChangePassword";
            this.btnChangePassword.Size = new System.Drawing.Size(75, 23);
            this.btnChangePassword.TabIndex = 3;
            this.btnChangePassword.Text = "Change...";
            this.btnChangePassword.UseVisualStyleBackColor = true;
            this.btnChangePassword.Click += new System.EventHandler(this.OnChangePassword_Click);
            // 
            // btnChangeEmail
            // 
            this.btnChangeEmail.Location = new System.Drawing.Point(470, 10);
            this.btnChangeEmail.Name = "btnChangeEmail";
            this.btnChangeEmail.Size = new System.Drawing.Size(75, 23);
            this.btnChangeEmail.TabIndex = 2;
            this.btnChangeEmail.Text = "Change...";
            this.btnChangeEmail.UseVisualStyleBackColor = true;
            this.btnChangeEmail.Click += new System.EventHandler(this.OnChangeEmail_Click);
            // 
            // lblAdminEmailDescription
            // 
            this.lblAdminEmailDescription.AutoSize = true;
            this.lblAdminEmailDescription.Location = new System.Drawing.Point(9, 20);
            this.lblAdminEmailDescription.Name = "lblAdminEmailDescription";
            this.lblAdminEmailDescription.Size = new System.Drawing.Size(80, 13);
            this.lblAdminEmailDescription.TabIndex = 0;
            this.lblAdminEmailDescription.Text = "E-mail address:";
            // 
            // cmbDisableApp
            // 
            this.cmbDisableApp.FormattingEnabled = true;
            this.cmbDisableApp.Location = new System.Drawing.Point(315, 71);
            this.cmbDisableApp.Name = "cmbDisableApp";
            this.cmbDisableApp.Size = new System.Drawing.Size(230, 21);
            this.cmbDisableApp.TabIndex = 4;
            this.cmbDisableApp.SelectedIndexChanged += new System.EventHandler(this.OnDesableApp_SelectedIndexChanged);
            // 
            // cmbLockApp
            // 
            this.cmbLockApp.FormattingEnabled = true;
            this.cmbLockApp.Location = new System.Drawing.Point(315, 43);
            this.cmbLockApp.Name = "cmbLockApp";
            this.cmbLockApp.Size = new System.Drawing.Size(230, 21);
            this.cmbLockApp.TabIndex = 3;
            // 
            // cbWipeData
            // 
            this.cbWipeData.AutoSize = true;
            this.cbWipeData.Enabled = false;
            this.cbWipeData.Location = new System.Drawing.Point(6, 105);
            this.cbWipeData.Name = "cbWipeData";
            this.cbWipeData.Size = new System.Drawing.Size(428, 17);
            this.cbWipeData.TabIndex = 2;
            this.cbWipeData.Text = "Wipe data stored in Handheld Contact mobile app when app is permanently disabled";
            this.cbWipeData.UseVisualStyleBackColor = true;
            // 
            // lblDisable
            // 
            this.lblDisable.AutoSize = true;
            this.lblDisable.Location = new System.Drawing.Point(6, 79);
            this.lblDisable.Name = "lblDisable";
            this.lblDisable.Size = new System.Drawing.Size(250, 13);
            this.lblDisable.TabIndex = 1;
            this.lblDisable.Text = "Permanently disable Handheld Contact mobile app:";
            // 
            // lblLockApp
            // 
            this.lblLockApp.AutoSize = true;
            this.lblLockApp.Location = new System.Drawing.Point(6, 51);
            this.lblLockApp.Name = "lblLockApp";
            this.lblLockApp.Size = new System.Drawing.Size(239, 13);
            this.lblLockApp.TabIndex = 0;
            this.lblLockApp.Text = "Automatically lock Handheld Contact mobile app:";
            // 
            // lblAdminNotifications
            // 
            this.lblAdminNotifications.AutoSize = true;
            this.lblAdminNotifications.Location = new System.Drawing.Point(6, 147);
            this.lblAdminNotifications.Name = "lblAdminNotifications";
            this.lblAdminNotifications.Size = new System.Drawing.Size(132, 13);
            this.lblAdminNotifications.TabIndex = 5;
            this.lblAdminNotifications.Text = "Administrator notifications";
            // 
            // cbSendEmailWhenDisabled
            // 
            this.cbSendEmailWhenDisabled.Location = new System.Drawing.Point(6, 170);
            this.cbSendEmailWhenDisabled.Name = "cbSendEmailWhenDisabled";
            this.cbSendEmailWhenDisabled.Size = new System.Drawing.Size(564, 17);
            this.cbSendEmailWhenDisabled.TabIndex = 6;
            this.cbSendEmailWhenDisabled.Text = "Send e-mail when Handheld Contact mobile app has been disabled after too many failed sign-in attempts";
            this.cbSendEmailWhenDisabled.UseVisualStyleBackColor = true;
            // 
            // cbSendEmailWhenEnabled
            // 
            this.cbSendEmailWhenEnabled.AutoSize = true;
            this.cbSendEmailWhenEnabled.Location = new System.Drawing.Point(6, 195);
            this.cbSendEmailWhenEnabled.Name = "cbSendEmailWhenEnabled";
            this.cbSendEmailWhenEnabled.Size = new System.Drawing.Size(439, 17);
            this.cbSendEmailWhenEnabled.TabIndex = 7;
            this.cbSendEmailWhenEnabled.Text = "Send e-mail when Handheld Contact mobile app has switched from disabled to enabled";
            this.cbSendEmailWhenEnabled.UseVisualStyleBackColor = true;
            // 
            // cbSendEmailWhenExpires
            // 
            this.cbSendEmailWhenExpires.AutoSize = true;
            this.cbSendEmailWhenExpires.Checked = true;
            this.cbSendEmailWhenExpires.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSendEmailWhenExpires.Enabled = false;
            this.cbSendEmailWhenExpires.Location = new System.Drawing.Point(6, 226);
            this.cbSendEmailWhenExpires.Name = "cbSendEmailWhenExpires";
            this.cbSendEmailWhenExpires.Size = new System.Drawing.Size(309, 17);
            this.cbSendEmailWhenExpires.TabIndex = 8;
            this.cbSendEmailWhenExpires.Text = "Send e-mail when Handheld Contact user's account expires";
            this.cbSendEmailWhenExpires.UseVisualStyleBackColor = true;
            this.cbSendEmailWhenExpires.Visible = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cmbDisableApp);
            this.groupBox1.Controls.Add(this.lblLockApp);
            this.groupBox1.Controls.Add(this.cmbLockApp);
            this.groupBox1.Controls.Add(this.lblDisable);
            this.groupBox1.Controls.Add(this.cbWipeData);
            this.groupBox1.Controls.Add(this.cbSendEmailWhenDisabled);
            this.groupBox1.Controls.Add(this.cbSendEmailWhenExpires);
            this.groupBox1.Controls.Add(this.cbSendEmailWhenEnabled);
            this.groupBox1.Controls.Add(this.lblAdminNotifications);
            this.groupBox1.Location = new System.Drawing.Point(25, 150);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(576, 223);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Secure+ settings (apply to users who have Handheld Contact Secure+ subscription)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Mobile app security";
            // 
            // SecurityForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(625, 433);
            this.Controls.Add(this.gbAdminDetails);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnDisableProtection);
            this.Controls.Add(this.lblProtectionInfo);
            this.Name = "SecurityForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Security Settings";
            this.Controls.SetChildIndex(this.lblProtectionInfo, 0);
            this.Controls.SetChildIndex(this.btnDisableProtection, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.gbAdminDetails, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.gbAdminDetails.ResumeLayout(false);
            this.gbAdminDetails.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblProtectionInfo;
        private System.Windows.Forms.Button btnDisableProtection;
        private System.Windows.Forms.GroupBox gbAdminDetails;
        private System.Windows.Forms.Label lblAdminEmail;
        private System.Windows.Forms.Button btnChangePassword;
        private System.Windows.Forms.Button btnChangeEmail;
        private System.Windows.Forms.Label lblAdminEmailDescription;
        private System.Windows.Forms.ComboBox cmbDisableApp;
        private System.Windows.Forms.ComboBox cmbLockApp;
        private System.Windows.Forms.CheckBox cbWipeData;
        private System.Windows.Forms.Label lblDisable;
        private System.Windows.Forms.Label lblLockApp;
        private System.Windows.Forms.Label lblAdminPassword;
        private System.Windows.Forms.Label lblAdminPasswordDescription;
        private System.Windows.Forms.Label lblAdminNotifications;
        private System.Windows.Forms.CheckBox cbSendEmailWhenDisabled;
        private System.Windows.Forms.CheckBox cbSendEmailWhenEnabled;
        private System.Windows.Forms.CheckBox cbSendEmailWhenExpires;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
    }
}
