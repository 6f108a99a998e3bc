using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Norreren.CommandManagement;

using Norreren.PELTERIA.WinUI;
using Norreren.PELTERIA.WinUI.Forms;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.WinUI.BaseForms
{
	/// <summary>
	/// Base for modal dialogs: OK is enabled only after an edit, OK closes only when validation
	/// passes, and any other close asks before discarding edits.
	/// </summary>
	public class BaseDialogForm : BaseForm
	{
        private CommandManager m_cmdMgr;
        protected Panel pnlButtons;
		protected Button btnOKNext;
        protected ErrorProvider epDialogErrorProvider;
        protected Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set by any change event from a watched control, even a change back to the old value;
		/// nothing here clears it.
		/// </summary>
		protected bool IsFormDirty = false; //this only indicates if user has made changes to UI controls.
		
		public BaseDialogForm()
		{
			InitializeComponent();
            m_cmdMgr = new CommandManager();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseDialogForm));
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOKNext = new System.Windows.Forms.Button();
            this.epDialogErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOKNext);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 226);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(368, 40);
            this.pnlButtons.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(272, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            // 
            // btnOKNext
            // 
            this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOKNext.Enabled = false;
            this.btnOKNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOKNext.Location = new System.Drawing.Point(192, 8);
            this.btnOKNext.Name = "btnOKNext";
            this.btnOKNext.Size = new System.Drawing.Size(75, 23);
            this.btnOKNext.TabIndex = 0;
            this.btnOKNext.Text = "&OK";
            // 
            // epDialogErrorProvider
            // 
            this.epDialogErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
            this.epDialogErrorProvider.ContainerControl = this;
            // 
            // BaseDialogForm
            // 
            this.AcceptButton = this.btnOKNext;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(368, 266);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseDialogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BaseForm -  v.1.0.0.0";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnForm_Closing);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
		protected bool DialogAbortConfirmed() 
		{
			//for now let's use default abort warning message..
			DialogResult dlgResult = 
				GlobalUtils.Dialog(DialogAbortedWarningMessage,
										MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

			// OK is accepted as well as Yes in case the message helper returns OK for a
			// confirmation.
			if( (dlgResult == DialogResult.Yes) || (dlgResult == DialogResult.OK) ) return true;

			return false;
		}
		protected virtual string DialogAbortedWarningMessage
		{
            get { return WinUIUtils.getResourceString("warn.dialog.aborted"); }
		}
        /// <summary>
        /// Override to watch a narrower set of controls for edits; by default every control on the
        /// form, including the button panel, is scanned.
        /// </summary>
        protected virtual Control.ControlCollection EditableControls
        {
            get
            {
                return this.Controls;
            }
        }

        protected CommandManager CommandManager
        {
            get
            {
                return m_cmdMgr;
            }
        }
        /// <summary>
        /// Overwrite this method to add your commands to Command Manager inorder to enable/disable/process 
        ///  parent dalog's OK Button.
        /// </summary>
        protected virtual void InitializeCommandManager()
        {
            // The command manager calls UpdateCommandOK to decide whether btnOKNext is enabled, so
            // OK stays disabled until the form is dirty.
            CommandManager.Commands.Add(new Command("OK", new Command.ExecuteHandler(OnCommandOK), new Command.UpdateHandler(UpdateCommandOK)));
            CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });
        }
        protected virtual void OnCommandOK(Command cmd) { }
        protected virtual void UpdateCommandOK(Command cmd)
        {
            btnOKNext.Enabled = IsFormDirty;
        }

        protected void EnableFormUpdatingListeners(Control.ControlCollection controlColl)
        {
            foreach (Control ctr in controlColl)
            {
                // Any control that has children is treated as a container and only its children
                // get listeners, so a control with child controls is never itself watched.
                if (ctr.Controls.Count > 0) //search for sub controls
                    EnableFormUpdatingListeners(ctr.Controls);
                else if (ctr is TextBox)
                    ctr.TextChanged += new EventHandler(onFormUpdated);
                else if (ctr is ComboBox || ctr is ListBox || ctr is CheckedListBox)
                    ((ListControl)ctr).SelectedValueChanged += new EventHandler(onFormUpdated);
                else if (ctr is CheckBox)
                    ((CheckBox)ctr).CheckedChanged += new EventHandler(onFormUpdated);
                else if (ctr is RadioButton)
                    ((RadioButton)ctr).CheckedChanged += new EventHandler(onFormUpdated);
                else if (ctr is DateTimePicker)
                    ((DateTimePicker)ctr).ValueChanged += new EventHandler(onFormUpdated);
            }
        }

        /// <summary>
        /// The check order differs from EnableFormUpdatingListeners, which tests for children
        /// first, so a watched type that has children is handled differently by the two methods.
        /// </summary>
        protected void DisableFormUpdatingListeners(Control.ControlCollection controlColl)
        {
            foreach (Control ctr in controlColl)
            {
                if (ctr is TextBox)
                    ctr.TextChanged -= new EventHandler(onFormUpdated);
                else if (ctr is ComboBox || ctr is ListBox || ctr is CheckedListBox)
                    ((ListControl)ctr).SelectedValueChanged -= new EventHandler(onFormUpdated);
                else if (ctr is CheckBox)
                    ((CheckBox)ctr).CheckedChanged -= new EventHandler(onFormUpdated);
                else if (ctr is RadioButton)
                    ((RadioButton)ctr).CheckedChanged -= new EventHandler(onFormUpdated);
                else if (ctr is DateTimePicker)
                    ((DateTimePicker)ctr).ValueChanged -= new EventHandler(onFormUpdated);
                else
                    DisableFormUpdatingListeners(ctr.Controls); 
            }
        }

        void onFormUpdated(object sender, EventArgs e)
        {
            IsFormDirty = true;
        }

		/// <summary>
		/// Commands must be registered before listeners are attached, so the first edit already has
		/// an OK command to enable.
		/// </summary>
		protected override void OnForm_Load(object sender, EventArgs e)
		{
            InitializeCommandManager();
			EnableFormUpdatingListeners(this.EditableControls);
		}
        /// <summary>
        /// Cancelling here keeps the dialog open: a failed validation leaves it up for correction,
        /// and a declined discard prompt keeps the user's edits.
        /// </summary>
        protected virtual void OnForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//if DialogResult Ok then SaveData
			if(this.DialogResult  == DialogResult.OK)
			{
				// SaveFormData runs only after ValidateFormData returns true, so subclasses may do
				// side-effecting work in validation and rely on it in save.
				if(ValidateFormData()) SaveFormData();
				else
				{
					e.Cancel = true;
				}
			}
			else //form is closing not by Ok button click
			{
				if(IsFormDirty) //user has made some changes to the UI controls..
				{
					if(!DialogAbortConfirmed()) //user doesn't want to abort the operation
					{
						e.Cancel = true;
					}
				}
			}
		}

		//overwrite these methods as necessary to save and validate Dialog
		protected virtual void SaveFormData() { }
		protected virtual bool ValidateFormData() { return true; }
    }
}
