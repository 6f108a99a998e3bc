/*
 * Shows five options for the mobile app as checkboxes, filled from the values passed to the
 * constructor and read back by the caller after the dialog closes. On load, InitFormControls
 * copies the stored values into the boxes, then the base load runs and the title is set. Each
 * box's CheckedChanged handler raises a matching Is...Changed flag, and the caller reads those
 * flags together with the live checkbox states through the public properties. SaveFormData does
 * nothing and ValidateFormData returns true, so the dialog's result is held only in the controls
 * and the flags.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.Logging;
using Norreren.CommandManagement;


namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Summary description for AdvancedMobileSettingsForm.
	/// </summary>
	public class AdvancedMobileSettingsForm : BaseDialogForm
	{

        /// <summary>
        /// In this class the logger only writes debug markers on entry to and exit from
        /// InitFormControls.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");

        /// <summary>
        /// These five flags start false and are only set to true by the checkbox handlers; the
        /// caller can clear them through the public properties.
        /// </summary>
        private bool m_isOneWaySyncChanged;
        private bool m_isAllowExportChanged;
        private bool m_isAllowImportChanged;
        private bool m_isAllowCalendarExportChanged;
        private bool m_isAllowSendAllDataChanged;
        private bool m_oneWaySync;
        private bool m_isSecurityPurchased;

        /// <summary>
        /// These true defaults match the designer's checked boxes, but the constructor overwrites
        /// all four before the form loads.
        /// </summary>
        private bool m_allowExport = true;
        private bool m_allowImport = true;
        private bool m_allowCalendarExport = true;
        private bool m_allowSendAllData = true;

        private System.Windows.Forms.CheckBox cbOneWaySync;
        private System.Windows.Forms.CheckBox cbAllowExport;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.CheckBox cbAllowImport;
        private System.Windows.Forms.CheckBox cbAllowCalendarExport;
        private System.Windows.Forms.CheckBox cbAllowSendAllData;


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Takes the starting values for the five options; the checkboxes are only set from them
        /// when the form loads, not here.
        /// </summary>
        public AdvancedMobileSettingsForm(bool oneWaySync, bool allowExport, bool allowImport, bool allowCalendarExport, bool isSecurityPurchased, bool allowSendAllData)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

 			m_oneWaySync = oneWaySync;
			m_allowExport = allowExport;
			m_allowImport = allowImport;
            m_allowCalendarExport = allowCalendarExport;
            m_isSecurityPurchased = isSecurityPurchased;
            m_allowSendAllData = allowSendAllData;
        }        


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.cbOneWaySync = new System.Windows.Forms.CheckBox();
			this.cbAllowExport = new System.Windows.Forms.CheckBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblNote = new System.Windows.Forms.Label();
			this.cbAllowImport = new System.Windows.Forms.CheckBox();
			this.cbAllowCalendarExport = new System.Windows.Forms.CheckBox();
			this.cbAllowSendAllData = new System.Windows.Forms.CheckBox();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Location = new System.Drawing.Point(0, 199);
			this.pnlButtons.Size = new System.Drawing.Size(452, 40);
			// 
			// cbOneWaySync
			// 
			this.cbOneWaySync.AutoSize = true;
			this.cbOneWaySync.Location = new System.Drawing.Point(18, 61);
			this.cbOneWaySync.Name = "cbOneWaySync";
			this.cbOneWaySync.Size = new System.Drawing.Size(233, 17);
			this.cbOneWaySync.TabIndex = 1;
			this.cbOneWaySync.Text = "One way sync (from Act! to handheld only)";
			this.cbOneWaySync.UseVisualStyleBackColor = true;
			this.cbOneWaySync.CheckedChanged += new System.EventHandler(this.cbOneWaySync_CheckedChanged);
			// 
			// cbAllowExport
			// 
			this.cbAllowExport.AutoSize = true;
			this.cbAllowExport.Checked = true;
			this.cbAllowExport.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAllowExport.Location = new System.Drawing.Point(18, 84);
			this.cbAllowExport.Name = "cbAllowExport";
			this.cbAllowExport.Size = new System.Drawing.Size(411, 17);
			this.cbAllowExport.TabIndex = 2;
			this.cbAllowExport.Text = "Allow exporting Handheld Contact contacts to the native Contacts on the phone";
			this.cbAllowExport.UseVisualStyleBackColor = true;
			this.cbAllowExport.CheckedChanged += new System.EventHandler(this.cbAllowExport_CheckedChanged);
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSize = true;
			this.lblDescription.Location = new System.Drawing.Point(15, 26);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(300, 13);
			this.lblDescription.TabIndex = 3;
			this.lblDescription.Text = "These settings will apply on the mobile Handheld Contact app";
			// 
			// lblNote
			// 
			this.lblNote.AutoSize = true;
			this.lblNote.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblNote.Location = new System.Drawing.Point(15, 9);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new System.Drawing.Size(36, 13);
			this.lblNote.TabIndex = 4;
			this.lblNote.Text = "Note:";
			// 
			// cbAllowImport
			// 
			this.cbAllowImport.AutoSize = true;
			this.cbAllowImport.Checked = true;
			this.cbAllowImport.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAllowImport.Location = new System.Drawing.Point(18, 133);
			this.cbAllowImport.Name = "cbAllowImport";
			this.cbAllowImport.Size = new System.Drawing.Size(362, 17);
			this.cbAllowImport.TabIndex = 5;
			this.cbAllowImport.Text = "Allow importing native Contacts from your phone to Handheld Contact";
			this.cbAllowImport.UseVisualStyleBackColor = true;
			this.cbAllowImport.CheckedChanged += new System.EventHandler(this.cbAllowImport_CheckedChanged);
			// 
			// cbAllowCalendarExport
			// 
			this.cbAllowCalendarExport.AutoSize = true;
			this.cbAllowCalendarExport.Checked = true;
			this.cbAllowCalendarExport.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAllowCalendarExport.Location = new System.Drawing.Point(18, 107);
			this.cbAllowCalendarExport.Name = "cbAllowCalendarExport";
			this.cbAllowCalendarExport.Size = new System.Drawing.Size(412, 17);
			this.cbAllowCalendarExport.TabIndex = 6;
			this.cbAllowCalendarExport.Text = "Allow exporting Handheld Contact activities to the native Calendar on the phone";
			this.cbAllowCalendarExport.UseVisualStyleBackColor = true;
			this.cbAllowCalendarExport.CheckedChanged += new System.EventHandler(this.cbAllowCalendarExport_CheckedChanged);
			// 
			// cbAllowSendAllData
			// 
			this.cbAllowSendAllData.AutoSize = true;
			this.cbAllowSendAllData.Checked = true;
			this.cbAllowSendAllData.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAllowSendAllData.Location = new System.Drawing.Point(18, 157);
			this.cbAllowSendAllData.Name = "cbAllowSendAllData";
			this.cbAllowSendAllData.Size = new System.Drawing.Size(276, 17);
			this.cbAllowSendAllData.TabIndex = 7;
			this.cbAllowSendAllData.Text = "Allow user to request Send all data from your phone";
			this.cbAllowSendAllData.UseVisualStyleBackColor = true;
			this.cbAllowSendAllData.CheckedChanged += new System.EventHandler(this.cbAllowSendAllData_CheckedChanged);
			// 
			// AdvancedMobileSettingsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(452, 239);
			this.Controls.Add(this.cbAllowSendAllData);
			this.Controls.Add(this.cbAllowCalendarExport);
			this.Controls.Add(this.cbAllowImport);
			this.Controls.Add(this.cbAllowExport);
			this.Controls.Add(this.lblNote);
			this.Controls.Add(this.cbOneWaySync);
			this.Controls.Add(this.lblDescription);
			this.Name = "AdvancedMobileSettingsForm";
			this.Text = "Advanced settings";
			this.Controls.SetChildIndex(this.lblDescription, 0);
			this.Controls.SetChildIndex(this.cbOneWaySync, 0);
			this.Controls.SetChildIndex(this.lblNote, 0);
			this.Controls.SetChildIndex(this.cbAllowExport, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.Controls.SetChildIndex(this.cbAllowImport, 0);
			this.Controls.SetChildIndex(this.cbAllowCalendarExport, 0);
			this.Controls.SetChildIndex(this.cbAllowSendAllData, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


        /// <summary>
        /// Initializes UI for update date.
        /// </summary>
        private void InitFormControls()
        {
            log.Debug("InitFormControls"); 
            // Assigning Checked raises CheckedChanged, so any value that differs from the designer
            // default (all checked except one-way sync) sets its Is...Changed flag during load,
            // before the user touches anything.
            cbOneWaySync.Checked = m_oneWaySync;
            cbAllowExport.Checked = m_allowExport;
            cbAllowImport.Checked = m_allowImport;
            cbAllowCalendarExport.Checked = m_allowCalendarExport;
            cbAllowSendAllData.Checked = m_allowSendAllData;

            // all these options are disabled for untrusted/restricted users!
            cbAllowExport.Enabled = m_allowExport;
            // Only the export and calendar-export boxes are locked, and only when their starting
            // value is false, so the user cannot turn them on; import and send-all-data stay
            // editable either way. Example: allowExport false leaves the box unchecked and
            // disabled, so AllowExport returns false whatever the user does.
            cbAllowCalendarExport.Enabled = m_allowCalendarExport;
            
            log.Debug("/InitFormControls");
            
        }

        protected override System.Windows.Forms.Control.ControlCollection EditableControls
        {
            // Returns the form's whole Controls collection, so the labels and the button panel
            // count as editable along with the five checkboxes.
            get { return Controls; }
        }


		protected override void OnForm_Load(object sender, System.EventArgs e)
		{
            // Skips loading in the designer so the form can be opened there without running
            // InitFormControls.
            if (DesignMode)      // This is a workaround for Designer issue
            {
                return;
            }

            // Controls are filled before the base load runs, so the base class sees the loaded
            // values and not the designer defaults.
            InitFormControls();
   
			base.OnForm_Load(sender, e);

			SetFormTitle();
		}


		/// <summary>
		/// overrides how formdata gets saved, must be overidden
		/// </summary>
		protected override void SaveFormData()
		{
		}


		protected override bool ValidateFormData()
		{
            // no need to validate yet. but may need it in the future.
			return true;
		}


		protected override string DialogAbortedWarningMessage
		{
			// The warning text is looked up by resource key, so changes to its wording belong in
			// the resources.
			get { return WinUIUtils.getResourceString("warn.usersetting.aborted"); }
		}



        #region Input handlers


        private void cbOneWaySync_CheckedChanged(object sender, System.EventArgs e)
        {
            // The flag only records that CheckedChanged fired; toggling a box twice leaves it true
            // although the value is back where it started.
            m_isOneWaySyncChanged = true;
        }


        private void cbAllowExport_CheckedChanged(object sender, System.EventArgs e)
        {
            m_isAllowExportChanged = true;
        }


        private void cbAllowImport_CheckedChanged(object sender, System.EventArgs e)
        {
            m_isAllowImportChanged = true;
        }


        private void cbAllowCalendarExport_CheckedChanged(object sender, System.EventArgs e)
        {
            m_isAllowCalendarExportChanged = true;
        }


        /// <summary>
        /// Like the other handlers, this also fires during load when the stored value differs from
        /// the designer default. Example: allowSendAllData false changes the box from checked to
        /// unchecked in InitFormControls, so IsAllowSendAllDataChanged is true before the user has
        /// clicked anything.
        /// </summary>
        private void cbAllowSendAllData_CheckedChanged(object sender, System.EventArgs e)
        {
            m_isAllowSendAllDataChanged = true;
        }


        #endregion



		#region Public properties

		/// <summary>
		/// The Is...Changed flags have public setters so the caller can clear them.
		/// </summary>
		public bool IsOneWaySyncChanged
		{
            get { return m_isOneWaySyncChanged; }
            set { m_isOneWaySyncChanged = value; }
        }

        public bool IsAllowExportChanged
        {
            get { return m_isAllowExportChanged; }
            set { m_isAllowExportChanged = value; }
        }

        public bool IsAllowCalendarExportChanged
        {
            get { return m_isAllowCalendarExportChanged; }
            set { m_isAllowCalendarExportChanged = value; }
        }

        public bool IsAllowImportChanged
        {
            get { return m_isAllowImportChanged; }
            set { m_isAllowImportChanged = value; }
        }

        public bool IsAllowSendAllDataChanged
        {
            get { return m_isAllowSendAllDataChanged; }
            set { m_isAllowSendAllDataChanged = value; }
        }


        /// <summary>
        /// The option values are read live from the checkboxes, not from the fields passed to the
        /// constructor.
        /// </summary>
        public bool OneWaySync
		{
			// Until the form has loaded, the boxes still hold the designer defaults, so reading
			// OneWaySync before the dialog is shown returns false even when true was passed to the
			// constructor.
			get { return cbOneWaySync.Checked; }
		}


        public bool AllowExport
        {
            // This returns the box's current state, which the user can only change while the box
            // is enabled, that is, when the starting value was true.
            get { return cbAllowExport.Checked; }
        }

        public bool AllowCalendarExport
        {
            get { return cbAllowCalendarExport.Checked; }
        }


        public bool AllowImport
        {
            get { return cbAllowImport.Checked; }
        }

        public bool AllowSendAllData
        {
            get { return cbAllowSendAllData.Checked; }
        }

		#endregion


    }
}
