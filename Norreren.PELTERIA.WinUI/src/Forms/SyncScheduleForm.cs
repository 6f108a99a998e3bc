/*
 * A dialog with three drop-down lists (weekdays, weeknights, weekends), each choosing a sync
 * interval for one period of the week. The constructor only stores the schedule; binding and
 * preselection wait for OnForm_Load, so the lists have items only after the form has loaded.
 * ValidateFormData rejects a schedule with every list at 0. SaveFormData then copies each
 * selection into the schedule through its setters. The caller reads the result back through
 * GetSyncSchedule, which returns the same object it passed in.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.Logging;
using FormValidator = Norreren.PELTERIA.WinUI.FormValidator;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Dialog that edits a handheld sync schedule in place: the same HHSyncSchedule instance passed
    /// in is changed by SaveFormData and handed back by GetSyncSchedule.
    /// </summary>
    public class SyncScheduleForm : BaseDialogForm
    {
        #region Member variables
        /// <summary>
        /// Read once at load to preselect the three lists, and written by SaveFormData; no other
        /// member touches it.
        /// </summary>
        private HHSyncSchedule m_syncSchedule;
        #endregion

        #region Constructors
        /// <summary>
        /// No binding happens here, so passing a null schedule fails only later, when OnForm_Load
        /// reads its fields.
        /// </summary>
        public SyncScheduleForm(HHSyncSchedule syncSchedule)
        {
            InitializeComponent();

            // Store member variables
            m_syncSchedule = syncSchedule ;
        }
        #endregion

        #region Windows Form Designer generated code
        private GroupBox gbSyncSchedule;
        private ComboBox cmbWeekends;
        private ComboBox cmbWeeknights;
        private ComboBox cmbWeekdays;
        private Label lblWeekends;
        private Label lblWeeknights;
        private Label lblWeekdays;
        private Label lblTimeWeekend;
        private Label lblTimeWeeknight;
        private Label lblTimeWeekday;
        private System.ComponentModel.IContainer components;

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


        private void InitializeComponent()
        {
            this.gbSyncSchedule = new System.Windows.Forms.GroupBox();
            this.lblTimeWeekend = new System.Windows.Forms.Label();
            this.lblTimeWeeknight = new System.Windows.Forms.Label();
            this.lblTimeWeekday = new System.Windows.Forms.Label();
            this.cmbWeekends = new System.Windows.Forms.ComboBox();
            this.cmbWeeknights = new System.Windows.Forms.ComboBox();
            this.cmbWeekdays = new System.Windows.Forms.ComboBox();
            this.lblWeekends = new System.Windows.Forms.Label();
            this.lblWeeknights = new System.Windows.Forms.Label();
            this.lblWeekdays = new System.Windows.Forms.Label();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.gbSyncSchedule.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(200, 8);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(285, 8);
            // 
            // gbSyncSchedule
            // 
            this.gbSyncSchedule.Controls.Add(this.lblTimeWeekend);
            this.gbSyncSchedule.Controls.Add(this.lblTimeWeeknight);
            this.gbSyncSchedule.Controls.Add(this.lblTimeWeekday);
            this.gbSyncSchedule.Controls.Add(this.cmbWeekends);
            this.gbSyncSchedule.Controls.Add(this.cmbWeeknights);
            this.gbSyncSchedule.Controls.Add(this.cmbWeekdays);
            this.gbSyncSchedule.Controls.Add(this.lblWeekends);
            this.gbSyncSchedule.Controls.Add(this.lblWeeknights);
            this.gbSyncSchedule.Controls.Add(this.lblWeekdays);
            this.gbSyncSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbSyncSchedule.Location = new System.Drawing.Point(8, 16);
            this.gbSyncSchedule.Name = "gbSyncSchedule";
            this.gbSyncSchedule.Size = new System.Drawing.Size(352, 200);
            this.gbSyncSchedule.TabIndex = 1;
            this.gbSyncSchedule.TabStop = false;
            this.gbSyncSchedule.Text = "Handheld sync schedule";
            // 
            // lblTimeWeekend
            // 
            this.lblTimeWeekend.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTimeWeekend.Location = new System.Drawing.Point(8, 160);
            this.lblTimeWeekend.Name = "lblTimeWeekend";
            this.lblTimeWeekend.Size = new System.Drawing.Size(203, 18);
            this.lblTimeWeekend.TabIndex = 15;
            this.lblTimeWeekend.Text = "6:01 PM Fri - 6:59 AM Mon";
            this.lblTimeWeekend.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTimeWeeknight
            // 
            this.lblTimeWeeknight.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTimeWeeknight.Location = new System.Drawing.Point(8, 112);
            this.lblTimeWeeknight.Name = "lblTimeWeeknight";
            this.lblTimeWeeknight.Size = new System.Drawing.Size(192, 18);
            this.lblTimeWeeknight.TabIndex = 14;
            this.lblTimeWeeknight.Text = "6:01 PM - 6:59 AM Mon - Thu";
            this.lblTimeWeeknight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTimeWeekday
            // 
            this.lblTimeWeekday.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTimeWeekday.Location = new System.Drawing.Point(8, 64);
            this.lblTimeWeekday.Name = "lblTimeWeekday";
            this.lblTimeWeekday.Size = new System.Drawing.Size(192, 18);
            this.lblTimeWeekday.TabIndex = 13;
            this.lblTimeWeekday.Text = "7:00 AM - 6:00 PM Mon - Fri";
            this.lblTimeWeekday.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbWeekends
            // 
            this.cmbWeekends.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWeekends.Location = new System.Drawing.Point(160, 136);
            this.cmbWeekends.Name = "cmbWeekends";
            this.cmbWeekends.Size = new System.Drawing.Size(176, 21);
            this.cmbWeekends.TabIndex = 12;
            this.cmbWeekends.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // cmbWeeknights
            // 
            this.cmbWeeknights.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWeeknights.Location = new System.Drawing.Point(160, 88);
            this.cmbWeeknights.Name = "cmbWeeknights";
            this.cmbWeeknights.Size = new System.Drawing.Size(176, 21);
            this.cmbWeeknights.TabIndex = 11;
            this.cmbWeeknights.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // cmbWeekdays
            // 
            this.cmbWeekdays.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWeekdays.Location = new System.Drawing.Point(160, 40);
            this.cmbWeekdays.Name = "cmbWeekdays";
            this.cmbWeekdays.Size = new System.Drawing.Size(176, 21);
            this.cmbWeekdays.TabIndex = 10;
            this.cmbWeekdays.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // lblWeekends
            // 
            this.lblWeekends.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblWeekends.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWeekends.Location = new System.Drawing.Point(8, 138);
            this.lblWeekends.Name = "lblWeekends";
            this.lblWeekends.Size = new System.Drawing.Size(144, 18);
            this.lblWeekends.TabIndex = 9;
            this.lblWeekends.Text = "Weekends:";
            this.lblWeekends.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWeeknights
            // 
            this.lblWeeknights.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblWeeknights.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWeeknights.Location = new System.Drawing.Point(8, 90);
            this.lblWeeknights.Name = "lblWeeknights";
            this.lblWeeknights.Size = new System.Drawing.Size(144, 18);
            this.lblWeeknights.TabIndex = 8;
            this.lblWeeknights.Text = "Weeknights:";
            this.lblWeeknights.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWeekdays
            // 
            this.lblWeekdays.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblWeekdays.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWeekdays.Location = new System.Drawing.Point(8, 42);
            this.lblWeekdays.Name = "lblWeekdays";
            this.lblWeekdays.Size = new System.Drawing.Size(144, 18);
            this.lblWeekdays.TabIndex = 7;
            this.lblWeekdays.Text = "Weekdays:";
            this.lblWeekdays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SyncScheduleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(368, 266);
            this.Controls.Add(this.gbSyncSchedule);
            this.Name = "SyncScheduleForm";
            this.Text = "Handheld Sync Schedule";
            this.Controls.SetChildIndex(this.gbSyncSchedule, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.gbSyncSchedule.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Support methods
        /// <summary>
        /// All three lists get their own list instance, so choosing a value in one combo box does
        /// not move the selection in the others.
        /// </summary>
        private void InitSyncScheduleControls()
        {
            log.Debug("InitSyncScheduleControls");
            this.cmbWeekdays.DataSource = ResourceUtils.createSyncingIntervalsList();
            this.cmbWeekdays.DisplayMember = "Data";
            // "Data" is the text the user sees. "EnumValue" is what SelectedValue returns, and it
            // is the value that SaveFormData and IsSyncScheduleValid turn into an integer.
            this.cmbWeekdays.ValueMember = "EnumValue";
            this.cmbWeeknights.DataSource = ResourceUtils.createSyncingIntervalsList();
            this.cmbWeeknights.DisplayMember = "Data";
            this.cmbWeeknights.ValueMember = "EnumValue";
            this.cmbWeekends.DataSource = ResourceUtils.createSyncingIntervalsList();
            this.cmbWeekends.DisplayMember = "Data";
            this.cmbWeekends.ValueMember = "EnumValue";
            log.Debug("/InitSyncScheduleControls");
            // Selected values are set only after DataSource and ValueMember are in place, because
            // SelectedValue matches against ValueMember and would find nothing before binding.
            this.cmbWeekdays.SelectedValue = this.m_syncSchedule.WeekdayMorn;
            // Binding and setting SelectedValue can both raise SelectedIndexChanged, so
            // OnSelectedIndexChanged may already have enabled OK before the user changes anything.
            this.cmbWeeknights.SelectedValue = this.m_syncSchedule.WeekdayEve;
            this.cmbWeekends.SelectedValue = this.m_syncSchedule.Weekend;
        }
        #endregion

        #region Abstract methods - BaseForm
        /// <summary>
        /// Static, so all instances share this one logger; in this class only
        /// InitSyncScheduleControls writes to it.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");
        /// <summary>
        /// Design mode returns before binding, so the designer never touches m_syncSchedule, which
        /// would be null there.
        /// </summary>
        protected override void OnForm_Load(object sender, EventArgs e)
        {
            // don't run this in design mode
            if (this.DesignMode)
            {
                return;
            }

            // set drop down list items
            InitSyncScheduleControls();

            // let base form do its thing
            base.OnForm_Load(sender, e);
            // Runs after the base load, so the title is set once the base form has finished its
            // own setup.
            this.SetFormTitle();
        }

        /// <summary>
        /// A combo box with no selection leaves the matching schedule field unchanged instead of
        /// writing a value.
        /// </summary>
        protected override void SaveFormData()
        {
            if (this.cmbWeekdays.SelectedValue != null)
            {
                // Convert.ToInt32 turns the boxed EnumValue into the integer the setter takes. For
                // example, an item whose EnumValue is 0 stores 0, which counts as no sync for this
                // period.
                m_syncSchedule.setWeekdayMorn(Convert.ToInt32(this.cmbWeekdays.SelectedValue));
            }
            if (this.cmbWeeknights.SelectedValue != null)
            {
                m_syncSchedule.setWeekdayEve(Convert.ToInt32(this.cmbWeeknights.SelectedValue));
            }
            if (this.cmbWeekends.SelectedValue != null)
            {
                m_syncSchedule.setWeekend(Convert.ToInt32(this.cmbWeekends.SelectedValue));
            }
        }
        #endregion

        #region Special event handlers
        /// <summary>
        /// Any change to any of the three lists turns OK back on.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            this.btnOKNext.Enabled = true;
        }
        #endregion

        #region Public methods
        public HHSyncSchedule GetSyncSchedule()
        {
            // The returned object holds the user's choices only after SaveFormData has run; before
            // that it still has the values from the constructor.
            return this.m_syncSchedule;
        }
        #endregion

        /// <summary>
        /// The validity result is passed to FormValidator through cmbWeekdays.Tag, so the error
        /// icon always appears next to the weekday list, even when all three lists are off.
        /// </summary>
        protected override bool ValidateFormData()

        {
            FormValidator.ControlValidator ctlValidator =
                  new FormValidator.ControlValidator(FormValidator.IsDataValid);
            String errorMsg = WinUIUtils.getResourceString("warn.settings.nosync");
            bool isSyncScheduleValid = IsSyncScheduleValid();
            // Must be set before FieldIsValid is called, because the Tag is the only channel
            // through which the computed result reaches the validator.
            cmbWeekdays.Tag = isSyncScheduleValid;
            bool isValid = FormValidator.FieldIsValid(this.epDialogErrorProvider, cmbWeekdays,
                                                      errorMsg, ctlValidator);

            return isValid;

        }

        /// <summary>
        /// A value of 0 in every list means no active sync period, which is rejected. The casts
        /// throw if a list has no selection.
        /// </summary>
        private bool IsSyncScheduleValid()
        {
            // Example: selections 0, 0, 2 pass because the weekend list is active. Selections 0,
            // 0, 0 fail and show warn.settings.nosync. The unboxing casts need each SelectedValue
            // to be a boxed Int32.
            if ((Int32) this.cmbWeekdays.SelectedValue == 0 && (Int32) this.cmbWeeknights.SelectedValue == 0 && (Int32) this.cmbWeekends.SelectedValue == 0)
            {
                return false;
            }
            // One non-zero list is enough for the whole schedule to count as valid; the other two
            // are not checked.
            return true;
        }
    }
}
