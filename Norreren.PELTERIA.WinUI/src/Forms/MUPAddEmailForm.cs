/*
 * Dialog that asks for one e-mail address and hands it back through the public EmailAddress field.
 * ValidateFormData checks the text box using GlobalUtils.IsEmailAddress and the shared
 * FormValidator, and reports a resource warning through the dialog's error provider. SaveFormData
 * then copies the text into EmailAddress.
 */
#region Using Directives
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;
using System;
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;
#endregion

namespace Norreren.PELTERIA.WinUI.Forms
{
	#region Public Class
	public class MUPAddEmailForm : BaseDialogForm
	{
		/// <summary>
		/// Stays empty until SaveFormData copies the text box into it, so a caller reading it
		/// before a save gets "".
		/// </summary>
		public string EmailAddress = "";    
    private System.Windows.Forms.Label lblNewEmail;
    private System.Windows.Forms.TextBox txtEMail;
    private System.Windows.Forms.ToolTip tooltipAddEmail;
    private System.ComponentModel.IContainer components;

    #region Constructor
	  public MUPAddEmailForm()
		{
			InitializeComponent();
		}
	  #endregion

    #region Destructor
    protected override void Dispose(bool disposing)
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
    #endregion

    #region Form Controls
    private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MUPAddEmailForm));
      this.lblNewEmail = new System.Windows.Forms.Label();
      this.txtEMail = new System.Windows.Forms.TextBox();
      this.tooltipAddEmail = new System.Windows.Forms.ToolTip(this.components);
      this.pnlButtons.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // pnlButtons
      // 
      resources.ApplyResources(this.pnlButtons, "pnlButtons");
      // 
      // btnOKNext
      // 
      resources.ApplyResources(this.btnOKNext, "btnOKNext");
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      // 
      // lblNewEmail
      // 
      this.lblNewEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.lblNewEmail, "lblNewEmail");
      this.lblNewEmail.Name = "lblNewEmail";
      // 
      // txtEMail
      // 
      resources.ApplyResources(this.txtEMail, "txtEMail");
      this.txtEMail.Name = "txtEMail";
      // 
      // tooltipAddEmail
      // 
      this.tooltipAddEmail.Active = false;
      // 
      // MUPAddEmailForm
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.txtEMail);
      this.Controls.Add(this.lblNewEmail);
      this.Name = "MUPAddEmailForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Controls.SetChildIndex(this.lblNewEmail, 0);
      this.Controls.SetChildIndex(this.txtEMail, 0);
      this.Controls.SetChildIndex(this.pnlButtons, 0);
      this.pnlButtons.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #region Methods
    private bool IsEmailAddressValid()
		{
			// Text is already a string, and the e-mail check itself is left to
			// GlobalUtils.IsEmailAddress.
			return GlobalUtils.IsEmailAddress(this.txtEMail.Text.ToString());
		}

		/// <summary>
		/// Save the entered e-mail address.
		/// </summary>
		protected override void SaveFormData()
		{
			EmailAddress = txtEMail.Text;
		}

		/// <summary>
		/// Validate the e-mail address
		/// </summary>
		protected override bool ValidateFormData()
		{
			FormValidator.ControlValidator _controlValidatorEmailAddress   = new FormValidator.ControlValidator(FormValidator.IsDataValid);

			// The check result is stored on the control's Tag before FieldIsValid is called with
			// that same control and the IsDataValid delegate.
			this.txtEMail.Tag = IsEmailAddressValid();

			bool noErrorsDetected = (
				FormValidator.FieldIsValid(epDialogErrorProvider, txtEMail,
				WinUIUtils.getResourceString("warn.email.notvalid"), _controlValidatorEmailAddress)

				);

			return noErrorsDetected;
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// Puts the caret in the e-mail box before the base load logic runs and the title is
			// set.
			txtEMail.Select();
			txtEMail.Focus();
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}
		#endregion
		#endregion
  }
}
