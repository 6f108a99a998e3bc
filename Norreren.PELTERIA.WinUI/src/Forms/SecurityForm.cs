/*
 * Lets the administrator edit admin protection, the admin e-mail and password, and mobile-app
 * lock, disable, wipe and notification options held in a PELTERIAAppSettingsMUP object. The
 * constructor copies the e-mail, password and protection flag into fields, and InitSecurity fills
 * the controls from the settings on load. The change, enable and disable dialogs update only those
 * fields and mark the form dirty. In this file only SaveFormData writes back to the settings
 * object, either copying the pending values or resetting everything when protection is off.
 */
using System;
using System.Windows.Forms;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.Logging;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.WinUI.Forms
{
    public partial class SecurityForm : BaseDialogForm
    {
		private PELTERIAAppSettingsMUP m_appSettings;
        /// <summary>
        /// Pending admin e-mail; it is shown in lblAdminEmail and stored only by SaveFormData.
        /// </summary>
        private string m_MUPEmail = "";
        private Password m_MUPPassword;
        private bool m_isAdminSecurityChanged = false;
        /// <summary>
        /// Pending protection state, flipped by the enable/disable dialogs; it decides which branch
        /// SaveFormData takes.
        /// </summary>
        private bool m_usePassword = true;

        private static ILogger log = LogManager.GetLogger("MUP");

		public SecurityForm(PELTERIAAppSettingsMUP appSettings)
        {
            InitializeComponent();

            m_appSettings = appSettings;
            m_MUPEmail = appSettings.MUPEmail;
            m_MUPPassword = appSettings.MUPPassword;
            m_usePassword = appSettings.UsePassword;
        }

        /// <summary>
        /// The controls are filled from the settings before the base load handler runs, and the
        /// title is set after it.
        /// </summary>
        protected override void OnForm_Load(object sender, EventArgs e)
        {
            InitSecurity();

            base.OnForm_Load(sender, e);

            SetFormTitle();
        }
        
        protected override System.Windows.Forms.Control.ControlCollection EditableControls
        {
            get { return this.Controls; }
        }

        protected override string DialogAbortedWarningMessage
        { get { return (WinUIUtils.getResourceString("warn.changes.discarded")); } }

        #region Initialization
        private void InitSecurity()
        {
            log.Debug("initSecurityForm");

            // DisplayMember and ValueMember are set before SelectedValue below, so the stored
            // LockAfter/DisableAfter values are matched against the EnumValue of each list item.
            cmbLockApp.DataSource = ResourceUtils.createLockAfterList();
            cmbLockApp.DisplayMember = "Data";
            cmbLockApp.ValueMember = "EnumValue";

            cmbDisableApp.DataSource = ResourceUtils.createDisableAfterList();
            cmbDisableApp.DisplayMember = "Data";
            cmbDisableApp.ValueMember = "EnumValue";
            
            cmbLockApp.SelectedValue = m_appSettings.PELTERIASecurity.LockAfter;
            // Changing the selection here raises OnDesableApp_SelectedIndexChanged, so
            // cbWipeData's enabled state follows the stored DisableAfter value.
            cmbDisableApp.SelectedValue = m_appSettings.PELTERIASecurity.DisableAfter;

            cbWipeData.Checked = m_appSettings.PELTERIASecurity.WipeData;

            lblAdminEmail.Text = m_appSettings.MUPEmail;
            // A fixed mask is shown, so the real password length is not revealed.
            lblAdminPassword.Text = "**************";

            cbSendEmailWhenDisabled.Checked = m_appSettings.SendEmailWhenDisabled;
            cbSendEmailWhenEnabled.Checked = m_appSettings.SendEmailWhenEnabled;

            log.Debug("/initSecurityForm");
        }
        #endregion

        #region Event Handling

        private void OnChangePassword_Click(object sender, EventArgs e)
        {
            log.Debug("Changing admin password");

            MUPAdminChangePasswordForm f = new MUPAdminChangePasswordForm(m_appSettings);
            if (f.ShowDialog() == DialogResult.OK)
            {
                // The new password stays in the field until SaveFormData copies it to the
                // settings.
                m_MUPPassword = new Password(f.NewAdminPassword);
                IsFormDirty = true;
            }
            f.Dispose();
        }

        protected override void SaveFormData()
        {
            // This comparison must run before the assignments below, or every value would already
            // match. Changes to the password, lock, disable or wipe options alone do not set
            // IsAdminSecurityChanged.
            if (m_appSettings.UsePassword != m_usePassword ||
                m_appSettings.MUPEmail != m_MUPEmail ||
                m_appSettings.SendEmailWhenDisabled != cbSendEmailWhenDisabled.Checked ||
                m_appSettings.SendEmailWhenEnabled != cbSendEmailWhenEnabled.Checked)
            {
                m_appSettings.IsAdminSecurityChanged = true;
            }

            m_appSettings.UsePassword = m_usePassword;

            if (m_usePassword)
            {
                m_appSettings.MUPEmail = m_MUPEmail;
                m_appSettings.MUPPassword = m_MUPPassword;
                
                // A null SelectedValue means no item is selected, and the stored value is left
                // unchanged.
                if (cmbLockApp.SelectedValue != null)
                    m_appSettings.PELTERIASecurity.setLockAfter(Convert.ToInt32(cmbLockApp.SelectedValue));
                
                if (cmbDisableApp.SelectedValue != null)
                    m_appSettings.PELTERIASecurity.setDisableAfter(Convert.ToInt32(cmbDisableApp.SelectedValue));
                
                m_appSettings.PELTERIASecurity.setWipeData(cbWipeData.Checked);

                m_appSettings.SendEmailWhenDisabled = cbSendEmailWhenDisabled.Checked;
                m_appSettings.SendEmailWhenEnabled = cbSendEmailWhenEnabled.Checked;
            }
            else
            {
                // With protection off, the combo and checkbox states are ignored and fixed values
                // are stored: lock 1, disable 0, no wipe, no notifications.
                if (m_appSettings.MUPEmail != "")
                    m_appSettings.MUPEmail = "";
                if (m_appSettings.MUPPassword != null)
                    m_appSettings.MUPPassword = null;
                
                m_appSettings.PELTERIASecurity.setLockAfter(1);
                m_appSettings.PELTERIASecurity.setDisableAfter(0);
                m_appSettings.PELTERIASecurity.setWipeData(false);

                m_appSettings.SendEmailWhenDisabled = false;
                m_appSettings.SendEmailWhenEnabled = false;
            }
        }

        /// <summary>
        /// Returns true for any input, so saving is never blocked here.
        /// </summary>
        protected override bool ValidateFormData()
        {
            FormValidator.ControlValidator validateTrue = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            FormValidator.ControlValidator validateTwo = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            return true;
        }

        /// <summary>
        /// Returns false only when protection is on and the password is missing or decrypts to an
        /// empty string.
        /// </summary>
        private bool IsPasswordSet()
        {
            if (m_usePassword)
            {
                if (m_MUPPassword == null || m_MUPPassword.getDecryptedText().Equals(""))
                {
                    return false;
                }
            }
            return true;
        }

        private void OnChangeEmail_Click(object sender, EventArgs e)
        {
            log.Debug("Change admin email");

            MUPAdminChangeEmailForm f = new MUPAdminChangeEmailForm(m_appSettings);
            if (f.ShowDialog() == DialogResult.OK)
            {
                m_MUPEmail = f.NewAdminEmail;
                lblAdminEmail.Text = m_MUPEmail;

                IsFormDirty = true;
            }
            f.Dispose();
        }

        private void OnDisableProtection_Click(object sender, EventArgs e)
        {
            log.Debug("Disable admin protection");
            
            // The branch is chosen by the button's caption, which the designer sets to
            // "Disable...". After a confirmed disable the button is greyed out, so protection
            // cannot be re-enabled in the same session.
            if (btnDisableProtection.Text.Equals("Disable..."))
            {
                DisableAdminSecurityForm d = new DisableAdminSecurityForm(m_appSettings, false);
                if (d.ShowDialog() == DialogResult.OK)
                {
                    m_usePassword = false;

                    lblProtectionInfo.Text = WinUIUtils.getResourceString("msg.admin.protection.disabled");
                    
                    btnDisableProtection.Text = WinUIUtils.getResourceString("msg.enable");
                    btnDisableProtection.Enabled = false;

                    IsFormDirty = true;
                }
                d.Dispose();
            }
            else
            {
                EnableAdminSecurityForm e1 = new EnableAdminSecurityForm(m_appSettings, false);
                if (e1.ShowDialog() == DialogResult.OK)
                {
                    m_usePassword = true;
                    // Enabling takes both the e-mail and the password from the dialog, replacing
                    // any pending values.
                    m_MUPEmail = e1.NewAdminEmail;
                    m_MUPPassword = new Password(e1.NewAdminPassword);

                    lblProtectionInfo.Text = WinUIUtils.getResourceString("msg.admin.protection.enabled");
                    btnDisableProtection.Text = WinUIUtils.getResourceString("msg.disable");
                    
                    IsFormDirty = true;
                }
                e1.Dispose();
            }
        }

        /// <summary>
        /// Wipe is selectable only when an entry other than the first is chosen. For example, index
        /// 2 enables it and index 0 greys it out, but the checked state is kept and still saved.
        /// </summary>
        private void OnDesableApp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbDisableApp.SelectedIndex != 0)
                cbWipeData.Enabled = true;
            else
                cbWipeData.Enabled = false;
        }
        #endregion
    }
}
