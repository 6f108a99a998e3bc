/*
 * Runs a Windows Forms wizard that either adds a database file with its admin login, or changes
 * the admin login of a database already saved in the configuration. Four docked panels share one
 * area, and ActivateWizardView brings one to the front for each state ID: 1 is file and login, 2
 * is summary, 3 is change admin, and any other value is welcome. On Next from state 1 or Finish
 * from state 3, the entered login loads the database cache through the controller. The cache's
 * field lists, culture and lookup lists then return through the controller's data-updated event
 * into its DTODBWizardData. GetWizardData builds the result from either the first page or the
 * selected saved database, depending on IsChangedDBAdminLogin.
 */
using System;
using System.Timers;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Norreren.CommandManagement;
using Norreren.Logging;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.WinUI.UserControlls;

namespace Norreren.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Summary description for DatabaseWizardForm.
    /// </summary>
    public class DatabaseWizardForm : BaseWizardForm
    {
        /// <summary>
        /// One static logger is shared by every instance of the form; it records entry and exit
        /// traces and the load and login errors.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");

        /// <summary>
        /// Starts false, so a form that never shows state 3 reads only the first page's file and
        /// login fields.
        /// </summary>
        private bool IsChangedDBAdminLogin = false;
        /// <summary>
        /// The four panel fields all dock to fill the client area, so only the panel last brought
        /// to front can be seen.
        /// </summary>
        private Panel pnlAddDatabase;
        private Panel pnlChangeDBAdmin;
        private Panel pnlDatabaseSummary;
        private Button btnAddDatabase;
        private TextBox tbDatabase;
        private Label lblDatabase;
        private GroupBox gbSyncSchedule;
        private GroupBox gbFieldMapping;
        private LinkLabel llblChangeFieldMapping;
        private TextBox tbFieldMappingSummary;
        private TextBox tbDBPassword;
        private TextBox tbDBUserName;
        private Label lblDBPassword;
        private Label lblDBUserName;
        private CheckBox cbDeleteFromDB;
        private Panel pnlWelcome;
        private Label lblWelcome;
        private LinkLabel llblSyncScheduleChange;
        /// <summary>
        /// Shows the three schedule labels written by InitializeSyncSchedule.
        /// </summary>
        private SyncScheduleSummaryPane ssspSyncScheduleSummaryPane;
        private LinkLabel llblDBUserName;
        private TextBox tbDBSummaryUserName;
        private Label lblDBWizard;
        /// <summary>
        /// Bound in InitializeView to the saved database settings; several handlers cast its
        /// SelectedValue straight to HHCDBSettings.
        /// </summary>
        private ComboBox cmbDatabases;
        private Label lblDatabases;
        private Label lblAdminName;
        private TextBox tbAdmin;
        private Label lblAdminPwd;
        private TextBox tbAdminPassword;
        private Button btnTestLogin;
        /// <summary>
        /// Shows a confirm or cancel image after Test Login, and its tooltip holds the last test
        /// message.
        /// </summary>
        private PictureBox pbTestLogin;
        private Label lblActUserName;
        /// <summary>
        /// Designer container; it is disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        // private errorMessage Used to save errors that happen in the database sync.
        string errorMessageLoadDBCache = "";


        /// <summary>
        /// Only builds the controls and sets the blink style here; InitializeView fills the pages
        /// with data.
        /// </summary>
        public DatabaseWizardForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // This suppresses repeating error sound
            epDialogErrorProvider.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
        }
       

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit dispose, but the base class
            // always gets the call so it can free its own resources.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseWizardForm));
            this.pnlAddDatabase = new System.Windows.Forms.Panel();
            this.btnAddDatabase = new System.Windows.Forms.Button();
            this.tbDBPassword = new System.Windows.Forms.TextBox();
            this.tbDBUserName = new System.Windows.Forms.TextBox();
            this.tbDatabase = new System.Windows.Forms.TextBox();
            this.lblDBPassword = new System.Windows.Forms.Label();
            this.lblDBUserName = new System.Windows.Forms.Label();
            this.lblDatabase = new System.Windows.Forms.Label();
            this.pnlChangeDBAdmin = new System.Windows.Forms.Panel();
            this.pbTestLogin = new System.Windows.Forms.PictureBox();
            this.btnTestLogin = new System.Windows.Forms.Button();
            this.tbAdminPassword = new System.Windows.Forms.TextBox();
            this.lblAdminPwd = new System.Windows.Forms.Label();
            this.tbAdmin = new System.Windows.Forms.TextBox();
            this.lblAdminName = new System.Windows.Forms.Label();
            this.lblDatabases = new System.Windows.Forms.Label();
            this.cmbDatabases = new System.Windows.Forms.ComboBox();
            this.pnlDatabaseSummary = new System.Windows.Forms.Panel();
            this.lblActUserName = new System.Windows.Forms.Label();
            this.tbDBSummaryUserName = new System.Windows.Forms.TextBox();
            this.llblDBUserName = new System.Windows.Forms.LinkLabel();
            this.cbDeleteFromDB = new System.Windows.Forms.CheckBox();
            this.gbFieldMapping = new System.Windows.Forms.GroupBox();
            this.tbFieldMappingSummary = new System.Windows.Forms.TextBox();
            this.llblChangeFieldMapping = new System.Windows.Forms.LinkLabel();
            this.gbSyncSchedule = new System.Windows.Forms.GroupBox();
            this.llblSyncScheduleChange = new System.Windows.Forms.LinkLabel();
            this.ssspSyncScheduleSummaryPane = new Norreren.PELTERIA.WinUI.UserControlls.SyncScheduleSummaryPane();
            this.pnlWelcome = new System.Windows.Forms.Panel();
            this.lblDBWizard = new System.Windows.Forms.Label();
            this.lblWelcome = new System.Windows.Forms.Label();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.pnlAddDatabase.SuspendLayout();
            this.pnlChangeDBAdmin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbTestLogin)).BeginInit();
            this.pnlDatabaseSummary.SuspendLayout();
            this.gbFieldMapping.SuspendLayout();
            this.gbSyncSchedule.SuspendLayout();
            this.pnlWelcome.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 386);
            // 
            // btnOKNext
            // 
            this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.None;
            // 
            // pnlAddDatabase
            // 
            this.pnlAddDatabase.Controls.Add(this.btnAddDatabase);
            this.pnlAddDatabase.Controls.Add(this.tbDBPassword);
            this.pnlAddDatabase.Controls.Add(this.tbDBUserName);
            this.pnlAddDatabase.Controls.Add(this.tbDatabase);
            this.pnlAddDatabase.Controls.Add(this.lblDBPassword);
            this.pnlAddDatabase.Controls.Add(this.lblDBUserName);
            this.pnlAddDatabase.Controls.Add(this.lblDatabase);
            this.pnlAddDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAddDatabase.Location = new System.Drawing.Point(0, 0);

            this.pnlAddDatabase.Name = "pnlAddDatabase";
            this.pnlAddDatabase.Size = new System.Drawing.Size(570, 426);
            this.pnlAddDatabase.TabIndex = 3;
            // 
            // btnAddDatabase
            // 
            this.btnAddDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddDatabase.Location = new System.Drawing.Point(376, 95);

            this.btnAddDatabase.Name = "btnAddDatabase";
            this.btnAddDatabase.Size = new System.Drawing.Size(75, 23);
            this.btnAddDatabase.TabIndex = 13;
            this.btnAddDatabase.Text = "B&rowse...";

            // 
            // tbDBPassword
            // 
            
            this.tbDBPassword.Location = new System.Drawing.Point(128, 192);
            this.tbDBPassword.Name = "tbDBPassword";
            this.tbDBPassword.PasswordChar = '*';
            this.tbDBPassword.Size = new System.Drawing.Size(240, 21);
            this.tbDBPassword.TabIndex = 12;
            
            // 
            // tbDBUserName
            // 
            
            this.tbDBUserName.Location = new System.Drawing.Point(128, 144);
            this.tbDBUserName.Name = "tbDBUserName";
            this.tbDBUserName.Size = new System.Drawing.Size(240, 21);
            this.tbDBUserName.TabIndex = 11;
            this.tbDBUserName.TextChanged += new System.EventHandler(this.OnDBUserName_TextChanged);
            // 
            // tbDatabase
            // 
            
            this.tbDatabase.Location = new System.Drawing.Point(128, 96);

            this.tbDatabase.Name = "tbDatabase";
            this.tbDatabase.ReadOnly = true;
            this.tbDatabase.Size = new System.Drawing.Size(240, 21);
            this.tbDatabase.TabIndex = 10;
            this.tbDatabase.TextChanged += new System.EventHandler(this.OnDatabase_TextChanged);
            // 
            // lblDBPassword
            // 
            this.lblDBPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;

            this.lblDBPassword.Location = new System.Drawing.Point(128, 176);
            this.lblDBPassword.Name = "lblDBPassword";
            this.lblDBPassword.Size = new System.Drawing.Size(290, 18);
            this.lblDBPassword.TabIndex = 9;

            this.lblDBPassword.Text = "Act! admin password (only if you have password):";
            this.lblDBPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDBUserName
            // 
            this.lblDBUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBUserName.Location = new System.Drawing.Point(128, 128);
            this.lblDBUserName.Name = "lblDBUserName";
            this.lblDBUserName.Size = new System.Drawing.Size(237, 18);
            this.lblDBUserName.TabIndex = 8;

            this.lblDBUserName.Text = "Act! administrator:";			
            this.lblDBUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDatabase
            // 
            this.lblDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;

            this.lblDatabase.Location = new System.Drawing.Point(128, 80);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new System.Drawing.Size(237, 18);
            this.lblDatabase.TabIndex = 7;

            this.lblDatabase.Text = "Act! database:";

            this.lblDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlChangeDBAdmin
            // 
            this.pnlChangeDBAdmin.Controls.Add(this.pbTestLogin);
            this.pnlChangeDBAdmin.Controls.Add(this.btnTestLogin);
            this.pnlChangeDBAdmin.Controls.Add(this.tbAdminPassword);
            this.pnlChangeDBAdmin.Controls.Add(this.lblAdminPwd);
            this.pnlChangeDBAdmin.Controls.Add(this.tbAdmin);
            this.pnlChangeDBAdmin.Controls.Add(this.lblAdminName);
            this.pnlChangeDBAdmin.Controls.Add(this.lblDatabases);
            this.pnlChangeDBAdmin.Controls.Add(this.cmbDatabases);
            this.pnlChangeDBAdmin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlChangeDBAdmin.Location = new System.Drawing.Point(0, 0);

            this.pnlChangeDBAdmin.Name = "pnlChangeDBAdmin";
            this.pnlChangeDBAdmin.Size = new System.Drawing.Size(570, 426);
            this.pnlChangeDBAdmin.TabIndex = 30;
            // 
            // pbTestLogin
            // 
            this.pbTestLogin.Location = new System.Drawing.Point(458, 194);
            this.pbTestLogin.Name = "pbTestLogin";
            this.pbTestLogin.TabIndex = 7;
            this.pbTestLogin.TabStop = false;
            this.pbTestLogin.Size = new System.Drawing.Size(16, 16);

            // 
            // btnTestLogin
            // 
            this.btnTestLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTestLogin.Location = new System.Drawing.Point(376, 191);
            this.btnTestLogin.Name = "btnTestLogin";
            this.btnTestLogin.Size = new System.Drawing.Size(75, 23);
            this.btnTestLogin.TabIndex = 6;
            this.btnTestLogin.Text = "&Test Login";
            this.btnTestLogin.Click += new System.EventHandler(this.OnTestLogin_Click);
            // 
            // tbAdminPassword
            // 
            this.tbAdminPassword.Location = new System.Drawing.Point(104, 192);
            this.tbAdminPassword.Name = "tbAdminPassword";
            this.tbAdminPassword.PasswordChar = '*';
            this.tbAdminPassword.Size = new System.Drawing.Size(256, 21);
            this.tbAdminPassword.TabIndex = 5;
            // 
            // lblAdminPwd
            // 
            this.lblAdminPwd.Location = new System.Drawing.Point(104, 176);
            this.lblAdminPwd.Name = "lblAdminPwd";
            this.lblAdminPwd.Size = new System.Drawing.Size(256, 18);
            this.lblAdminPwd.TabIndex = 4;
            this.lblAdminPwd.Text = "Act! admin password (only if you have password):";
            // 
            // tbAdmin
            // 
            this.tbAdmin.Location = new System.Drawing.Point(104, 144);
            this.tbAdmin.Name = "tbAdmin";
            this.tbAdmin.Size = new System.Drawing.Size(256, 21);
            this.tbAdmin.TabIndex = 3;
            // 
            // lblAdminName
            // 
            this.lblAdminName.Location = new System.Drawing.Point(104, 128);
            this.lblAdminName.Name = "lblAdminName";
            this.lblAdminName.Size = new System.Drawing.Size(256, 18);
            this.lblAdminName.TabIndex = 2;
            this.lblAdminName.Text = "Act! administrator:";
            // 
            // lblDatabases
            // 
            this.lblDatabases.Location = new System.Drawing.Point(104, 78);
            this.lblDatabases.Name = "lblDatabases";
            this.lblDatabases.Size = new System.Drawing.Size(256, 18);
            this.lblDatabases.TabIndex = 1;
            this.lblDatabases.Text = "Act! database(s):";
            // 
            // cmbDatabases
            // 
            this.cmbDatabases.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDatabases.Location = new System.Drawing.Point(104, 96);
            this.cmbDatabases.Name = "cmbDatabases";
            this.cmbDatabases.Size = new System.Drawing.Size(256, 21);
            this.cmbDatabases.TabIndex = 0;
            this.cmbDatabases.SelectedIndexChanged += new System.EventHandler(this.OnDatabases_SelectedIndexChanged);
            // 
            // pnlDatabaseSummary
            // 
            this.pnlDatabaseSummary.Controls.Add(this.lblActUserName);			
            this.pnlDatabaseSummary.Controls.Add(this.tbDBSummaryUserName);
            this.pnlDatabaseSummary.Controls.Add(this.llblDBUserName);
            this.pnlDatabaseSummary.Controls.Add(this.cbDeleteFromDB);
            this.pnlDatabaseSummary.Controls.Add(this.gbFieldMapping);
            this.pnlDatabaseSummary.Controls.Add(this.gbSyncSchedule);
            this.pnlDatabaseSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDatabaseSummary.Location = new System.Drawing.Point(0, 0);

            this.pnlDatabaseSummary.Name = "pnlDatabaseSummary";
            this.pnlDatabaseSummary.Size = new System.Drawing.Size(570, 426);
            this.pnlDatabaseSummary.TabIndex = 4;
            // 
            // lblActUserName
            // 
            this.lblActUserName.AutoSize = true;
            this.lblActUserName.Location = new System.Drawing.Point(18, 48);
            this.lblActUserName.Name = "lblActUserName";
            this.lblActUserName.Size = new System.Drawing.Size(84, 13);
            this.lblActUserName.TabIndex = 5;
            this.lblActUserName.Text = "Act! user name:";
            // 
            // tbDBSummaryUserName
            // 
            this.tbDBSummaryUserName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tbDBSummaryUserName.Location = new System.Drawing.Point(21, 72);
            this.tbDBSummaryUserName.Name = "tbDBSummaryUserName";
            this.tbDBSummaryUserName.ReadOnly = true;
            this.tbDBSummaryUserName.Size = new System.Drawing.Size(240, 21);
            this.tbDBSummaryUserName.TabIndex = 4;
            // 
            // llblDBUserName
            // 
            this.llblDBUserName.Enabled = false;
            this.llblDBUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblDBUserName.Location = new System.Drawing.Point(24, 23);
            this.llblDBUserName.Name = "llblDBUserName";
            this.llblDBUserName.Size = new System.Drawing.Size(223, 18);
            this.llblDBUserName.TabIndex = 3;
            this.llblDBUserName.TabStop = true;
            this.llblDBUserName.Text = "Act! User Name:";
            this.llblDBUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.llblDBUserName.Visible = false;
            this.llblDBUserName.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnDBUserName_LinkClicked);
            // 
            // cbDeleteFromDB
            // 
            this.cbDeleteFromDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbDeleteFromDB.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

            this.cbDeleteFromDB.Location = new System.Drawing.Point(271, 63);
            this.cbDeleteFromDB.Name = "cbDeleteFromDB";
            this.cbDeleteFromDB.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbDeleteFromDB.Size = new System.Drawing.Size(296, 39);
            this.cbDeleteFromDB.TabIndex = 2;
            this.cbDeleteFromDB.Text = "When deleting from handheld, DELETE from Act!";
             
            // 
            // gbFieldMapping
            // 
            this.gbFieldMapping.Controls.Add(this.tbFieldMappingSummary);
            this.gbFieldMapping.Controls.Add(this.llblChangeFieldMapping);
            this.gbFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;

            this.gbFieldMapping.Location = new System.Drawing.Point(27, 237);			

            this.gbFieldMapping.Name = "gbFieldMapping";
            this.gbFieldMapping.Size = new System.Drawing.Size(528, 136);
            this.gbFieldMapping.TabIndex = 1;
            this.gbFieldMapping.TabStop = false;
            this.gbFieldMapping.Text = "Field mapping summary";
            this.gbFieldMapping.Visible = false;
            // 
            // tbFieldMappingSummary
            // 
            this.tbFieldMappingSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tbFieldMappingSummary.Location = new System.Drawing.Point(24, 16);
            this.tbFieldMappingSummary.Multiline = true;
            this.tbFieldMappingSummary.Name = "tbFieldMappingSummary";
            this.tbFieldMappingSummary.ReadOnly = true;
            this.tbFieldMappingSummary.Size = new System.Drawing.Size(480, 88);
            this.tbFieldMappingSummary.TabIndex = 4;
            // 
            // llblChangeFieldMapping
            // 
            this.llblChangeFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblChangeFieldMapping.Location = new System.Drawing.Point(448, 112);
            this.llblChangeFieldMapping.Name = "llblChangeFieldMapping";
            this.llblChangeFieldMapping.Size = new System.Drawing.Size(56, 16);
            this.llblChangeFieldMapping.TabIndex = 3;
            this.llblChangeFieldMapping.TabStop = true;
            this.llblChangeFieldMapping.Text = "Change...";
            this.llblChangeFieldMapping.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeFieldMapping.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeFieldMapping_LinkClicked);
            // 
            // gbSyncSchedule
            // 
            this.gbSyncSchedule.Controls.Add(this.llblSyncScheduleChange);
            this.gbSyncSchedule.Controls.Add(this.ssspSyncScheduleSummaryPane);
            this.gbSyncSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;

            this.gbSyncSchedule.Location = new System.Drawing.Point(21, 116);
            this.gbSyncSchedule.Name = "gbSyncSchedule";
            this.gbSyncSchedule.Size = new System.Drawing.Size(528, 104);
            this.gbSyncSchedule.TabIndex = 0;
            this.gbSyncSchedule.TabStop = false;
            this.gbSyncSchedule.Text = "Handheld sync schedule summary";
            
            // 
            // llblSyncScheduleChange
            // 
            this.llblSyncScheduleChange.Location = new System.Drawing.Point(448, 80);
            this.llblSyncScheduleChange.Name = "llblSyncScheduleChange";
            this.llblSyncScheduleChange.Size = new System.Drawing.Size(74, 16);
            this.llblSyncScheduleChange.TabIndex = 1;
            this.llblSyncScheduleChange.TabStop = true;
            this.llblSyncScheduleChange.Text = "Change...";
            this.llblSyncScheduleChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblSyncScheduleChange.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnSyncScheduleChange_LinkClicked);
            // 
            // ssspSyncScheduleSummaryPane
            // 
            this.ssspSyncScheduleSummaryPane.Location = new System.Drawing.Point(6, 24);
            this.ssspSyncScheduleSummaryPane.Name = "ssspSyncScheduleSummaryPane";
            this.ssspSyncScheduleSummaryPane.Size = new System.Drawing.Size(480, 72);
            this.ssspSyncScheduleSummaryPane.TabIndex = 0;
            // 
            // pnlWelcome
            // 
            this.pnlWelcome.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlWelcome.BackgroundImage")));

            this.pnlWelcome.Controls.Add(this.lblDBWizard);
            this.pnlWelcome.Controls.Add(this.lblWelcome);
            this.pnlWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWelcome.Location = new System.Drawing.Point(0, 0);

            this.pnlWelcome.Name = "pnlWelcome";
            this.pnlWelcome.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.pnlWelcome.Size = new System.Drawing.Size(570, 426);
            this.pnlWelcome.TabIndex = 5;
            // 
            // lblDBWizard
            // 
            this.lblDBWizard.BackColor = System.Drawing.Color.Transparent;
            this.lblDBWizard.Location = new System.Drawing.Point(21, 69);
            this.lblDBWizard.Name = "lblDBWizard";
            this.lblDBWizard.Size = new System.Drawing.Size(353, 48);
            this.lblDBWizard.TabIndex = 1;
            this.lblDBWizard.Text = "This wizard will help you to select database to sync with Handheld Contact.";
            this.lblDBWizard.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWelcome
            // 
            this.lblWelcome.BackColor = System.Drawing.Color.Transparent;
            this.lblWelcome.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblWelcome.Location = new System.Drawing.Point(24, 8);
            this.lblWelcome.Name = "lblWelcome";
            this.lblWelcome.Size = new System.Drawing.Size(353, 57);
            this.lblWelcome.TabIndex = 0;
            this.lblWelcome.Text = "Welcome to the Handheld Contact Add Act! Database Wizard.";
            this.lblWelcome.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DatabaseWizardForm
            // 
            this.ClientSize = new System.Drawing.Size(570, 426);
            this.Controls.Add(this.pnlAddDatabase);
            this.Controls.Add(this.pnlChangeDBAdmin);
            this.Controls.Add(this.pnlDatabaseSummary);
            this.Controls.Add(this.pnlWelcome);
            this.Name = "DatabaseWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;
            this.Text = "Database Wizard";
            this.Controls.SetChildIndex(this.pnlWelcome, 0);
            this.Controls.SetChildIndex(this.pnlDatabaseSummary, 0);
            this.Controls.SetChildIndex(this.pnlChangeDBAdmin, 0);
            this.Controls.SetChildIndex(this.pnlAddDatabase, 0);
            this.Controls.SetChildIndex(this.pnlWizardBanner, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.lblWizardStepName, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.pnlAddDatabase.ResumeLayout(false);
            this.pnlAddDatabase.PerformLayout();
            this.pnlChangeDBAdmin.ResumeLayout(false);
            this.pnlChangeDBAdmin.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbTestLogin)).EndInit();
            this.pnlDatabaseSummary.ResumeLayout(false);
            this.pnlDatabaseSummary.PerformLayout();
            this.gbFieldMapping.ResumeLayout(false);
            this.gbFieldMapping.PerformLayout();
            this.gbSyncSchedule.ResumeLayout(false);
            this.pnlWelcome.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        #region BaseWizardForm methods

        /// <summary>
        /// Registers two commands. OK has only an update handler, UpdateCommandOK, which sets the
        /// Next/OK button state. AddDB has only an execute handler.
        /// </summary>
        protected override void InitializeCommandManager()
        {
            // Add Commands
            CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(UpdateCommandOK)));
            // AddDB is the only command bound to a control here: the Browse button, whose click
            // runs OnCommandAddDatabase.
            CommandManager.Commands.Add(new Command("AddDB", new Command.ExecuteHandler(OnCommandAddDatabase), null));

            // Bind Commands to Command Instances
            CommandManager.Commands["AddDB"].CommandInstances.Add(new object[] { btnAddDatabase });
        }

        /// <summary>
        /// Lets the user pick a database file. A confirmed choice replaces the first page's file
        /// and clears its login fields.
        /// </summary>
        private void OnCommandAddDatabase(Command cmd)
        {
            log.Info("OnCommandAddDatabase");

            // The filter limits the list to .pad files.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Act! Databases";
            ofd.Filter = "Act! Database files(*.pad)|*.pad";

            // The controller is cast to DBWizardController to reach the main controller; a
            // controller of another type throws InvalidCastException.
            MainController mainController = ((DBWizardController)Controller).GetMainController();
            DBLoginInfo lastLoginInfo = mainController.GetLastLoginInfo();
            // The file dialog starts in the folder of the last database used, when there is one.
            if (lastLoginInfo != null && lastLoginInfo.CurrentDBFileName != "")
                ofd.InitialDirectory = System.IO.Path.GetDirectoryName(lastLoginInfo.CurrentDBFileName);

            // Cancelling the dialog leaves all three text boxes as they were.
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // tbDatabase is read-only to the user, but setting Text in code still raises
                // OnDatabase_TextChanged, which enables the user name box.
                tbDatabase.Text = ofd.FileName;
                // A new file clears any old credentials, and focus moves to the user box so the
                // login can be entered next.
                tbDBUserName.Text = "";
                tbDBPassword.Text = "";
                tbDBUserName.Focus();

            }
            // Matching exit trace; it is written whether or not a file was chosen.
            log.Info("/OnCommandAddDatabase");
        }


        /// <summary>
        /// Fills every page from the DTODBWizardData passed in. The cast throws
        /// InvalidCastException if Data is another type.
        /// </summary>
        protected override void InitializeView(object Data)
        {
            DTODBWizardData wizData = (DTODBWizardData)Data;

            // First Page
            tbDatabase.Text = wizData.DatabaseFileName;
            // Setting these boxes raises their TextChanged handlers, so EnableDBControls runs and
            // the enabled states follow the loaded values.
            tbDBUserName.Text = wizData.AdminUserName;
            // getDecryptedText puts the stored password back in clear text into the masked box so
            // it can be edited or resent.
            tbDBPassword.Text = wizData.AdminPassword.getDecryptedText();

            // Second page
            MainController mainController = ((DBWizardController)Controller).GetMainController();
            // The saved databases from the configuration feed the change-admin page.
            HHCDBSettings[] dbSettingsList = mainController.ConfigurationManager.DBSettingsList;

            // With no saved databases the combo box stays disabled and the admin boxes keep their
            // empty designer text.
            if (dbSettingsList == null || dbSettingsList.Length == 0)
            {
                cmbDatabases.Enabled = false;
            }
            else
            {
                // With no ValueMember set, SelectedValue returns the whole HHCDBSettings item, and
                // the casts in this form depend on that.
                cmbDatabases.Enabled = true;
                cmbDatabases.DataSource = dbSettingsList;
                // DisplayMember only chooses the property shown in the list.
                cmbDatabases.DisplayMember = "CurrentDatabase";
                // The saved database of the wizard's file is selected; without one the admin
                // fields show whatever item the data binding selected first.
                foreach (HHCDBSettings dbSettings in dbSettingsList)
                    if (dbSettings.DatabaseFileName == wizData.DatabaseFileName) cmbDatabases.SelectedItem = dbSettings;
                // Same lookup as OnDatabases_SelectedIndexChanged. It runs here so the admin boxes
                // match the selection even if the loop made no new choice. A null selection would
                // throw here.
                tbAdmin.Text = ((HHCDBSettings)cmbDatabases.SelectedValue).AdminUserName;
                tbAdminPassword.Text = ((HHCDBSettings)cmbDatabases.SelectedValue).AdminPassword.getDecryptedText();
            }

            // Third page
            cbDeleteFromDB.Checked = wizData.DeleteFromDB;

            // Fourth page
            HHSyncSchedule syncSchedule = new HHSyncSchedule();
            // The three stored intervals are copied into a schedule object, so
            // InitializeSyncSchedule can write them back and show their labels.
            syncSchedule.WeekdayMorn = wizData.WeekdayMorn;
            syncSchedule.WeekdayEve = wizData.WeekdayEve;
            syncSchedule.Weekend = wizData.Weekend;
            // Both initializers also write their values into Controller.Data, so the summary and
            // the controller data agree from the start.
            InitializeSyncSchedule(syncSchedule);
            InitializeFieldMappingSummary(wizData.DTOFieldInfoList);
            // The summary page shows the stored admin user name until DoNext replaces it after a
            // successful load.
            tbDBSummaryUserName.Text = wizData.AdminUserName;
            

            // The event is hooked up after the views are filled, so the initial
            // InitializeSyncSchedule and field mapping calls above do not raise it. Each call to
            // InitializeView adds another handler.
            Controller.ControllerDataUpdated += new DelegateControllerDataUpdated(OnControllerDataUpdated);
        }

        /// <summary>
        /// Shows the panel for the given state ID and sets the Back and Next/OK buttons. States 1
        /// and 2 label the button by mode, and state 3 always shows OK.
        /// </summary>
        protected override void ActivateWizardView(int state)
        {
            switch (state)
            {
                // Database view
                case 1:
                    // Database view: both buttons are enabled here. UpdateCommandOK can still
                    // disable Next later when the fields are empty.
                    btnBack.Enabled = true;
                    btnOKNext.Enabled = true;
                    if (IsInWizardMode)
                    {
                        btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.next");
                    }
                    else
                    {
                        btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.ok");
                    }
                    // BringToFront is needed because all four panels fill the same area; the front
                    // panel hides the others.
                    pnlAddDatabase.BringToFront();
                    break;
                // Summary view
                case 2:
                    // Summary view: same button setup as the database view, but the wizard-mode
                    // label reads continue rather than next.
                    btnBack.Enabled = true;
                    btnOKNext.Enabled = true;
                    if (IsInWizardMode)
                    {
                        btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.continue");
                    }
                    else
                    {
                        btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.ok");
                    }
                    pnlDatabaseSummary.BringToFront();
                    break;
                // Change DB Admin view
                case 3:
                    // The Back button is hidden rather than disabled, because this view is reached
                    // outside the wizard sequence.
                    btnBack.Visible = false;
                    btnOKNext.Enabled = true;
                    // OK is shown whether or not the form is in wizard mode.
                    btnOKNext.Text = ResourceMgr.getResourceString("wizard.button.ok");
                    pnlChangeDBAdmin.BringToFront();
                    // Entering this view switches GetWizardData and RunLoadDBCacheThread to the
                    // saved-database path for the rest of the form's life.
                    IsChangedDBAdminLogin = true;
                    break;
                // Welcome view
                default:
                    // Welcome view: there is no earlier page, so Back is off. The Next button text
                    // is left as the last state set it.
                    btnBack.Enabled = false;
                    btnOKNext.Enabled = true;
                    pnlWelcome.BringToFront();
                    break;
            }
        }

        /// <summary>
        /// Resource text for the abort warning in wizard mode; DialogAbortedWarningMessage is the
        /// text for dialog mode.
        /// </summary>
        protected override string WizardAbortedWarningMessage
        {
            get
            {
                return WinUIUtils.getResourceString("dbwizard.aborted");
            }
        }

        protected override string DialogAbortedWarningMessage
        {
            get
            {
                return WinUIUtils.getResourceString("dbwizard.dialog.aborted");
            }
        }

        // Overridden method provides view specific validation.
        protected override bool ValidateCurrentViewData(int viewState)
        {
            // Only the database view and the change-admin view are checked, and both set error
            // icons. The summary, welcome and any other state pass.
            switch (viewState)
            {

                case 1:								// Database View
                    return ValidateDatabaseData();
                case 3:								// Change Admin View
                    return ValidateAdminLogin();
                default:
                    return true;
            }
        }

        // Overridden method provides view specific processing.
        protected override object GetWizardData()
        {
            // Every output starts at an empty, zero or null default; exactly one branch below
            // fills the values.
            string dbFileName = "";
            string adminUserName = "";
            Password adminPassword = new Password();
            // The delete flag always comes from the checkbox, in both modes.
            bool deleteFromDB = cbDeleteFromDB.Checked;
            int weekdayMorn = 0;
            int weekdayEve = 0;
            int weekend = 0;
            string cultureInfoName = "";
            string ISOCurrencyCode = "";
            DTOFieldInfo[] dtoFieldInfoList = null;
            PELTERIAActivityType[] activityTypeList = null;
            PELTERIAPriority[] priorities = null;
            PELTERIAProcess[] processList = null;
            PELTERIAProduct[] products = null;
            string serverName = "";
            DTOOpportunityFieldInfo[] dtoOppFieldInfoList = null;

            // IsChangedDBAdminLogin is set once state 3 is activated and never cleared, so after
            // that every result comes from the selected saved database and the change-admin
            // fields.
            if (IsChangedDBAdminLogin == false)
            {
                dbFileName = tbDatabase.Text;
                adminUserName = tbDBUserName.Text;
                adminPassword = new Password(tbDBPassword.Text);
                // Schedule, field lists, culture and lookup lists come from the controller's data.
                // InitializeView, the change links and RunLoadDBCacheThread keep that data
                // current.
                weekdayMorn = ((DTODBWizardData)(Controller.Data)).WeekdayMorn;
                weekdayEve = ((DTODBWizardData)(Controller.Data)).WeekdayEve;
                weekend = ((DTODBWizardData)(Controller.Data)).Weekend;
                cultureInfoName = ((DTODBWizardData)(Controller.Data)).CultureInfoName;
                ISOCurrencyCode = ((DTODBWizardData)(Controller.Data)).CurrencyISO;
                dtoFieldInfoList = ((DTODBWizardData)(Controller.Data)).DTOFieldInfoList;
                dtoOppFieldInfoList = ((DTODBWizardData)(Controller.Data)).DTOOpportunityFieldInfoList;
                activityTypeList = ((DTODBWizardData)(Controller.Data)).ActivityTypeList;
                priorities = ((DTODBWizardData)(Controller.Data)).Priorities;
                processList = ((DTODBWizardData)(Controller.Data)).ProcessList;
                products = ((DTODBWizardData)(Controller.Data)).Products;
                serverName = ((DTODBWizardData)(Controller.Data)).CurrentHost;


            }
            else
            {
                // Needs a selected database: a null selection makes dbSettings null, and the next
                // line throws NullReferenceException.
                HHCDBSettings dbSettings = (HHCDBSettings)cmbDatabases.SelectedValue;
                dbFileName = dbSettings.DatabaseFileName;
                adminUserName = tbAdmin.Text;
                adminPassword = new Password(tbAdminPassword.Text);
                // The schedule is read from the saved database's own sync configuration, not from
                // the controller data.
                weekdayMorn = dbSettings.SyncConfig.HHSyncSchedule.WeekdayMorn;
                weekdayEve = dbSettings.SyncConfig.HHSyncSchedule.WeekdayEve;
                weekend = dbSettings.SyncConfig.HHSyncSchedule.Weekend;


                // Field lists, culture and lookup lists come from the existing cache of the saved
                // database, so a login change keeps its mappings.
                DTODBCache oldDBCache = ((DBWizardController)Controller).GetDBCache(dbSettings.CurrentDatabase);

                dtoFieldInfoList = oldDBCache.DTOFieldInfoList;
                dtoOppFieldInfoList = oldDBCache.DTOOpportunityFieldInfoList;
                cultureInfoName = oldDBCache.CultureInfoName;
                ISOCurrencyCode = oldDBCache.CurrencyISO;
                activityTypeList = oldDBCache.ActivityTypeList;
                priorities = oldDBCache.Priorities;
                processList = oldDBCache.ProcessList;
                products = oldDBCache.Products;
                serverName = oldDBCache.CurrentHost;





            }
            // The constructor order differs from the order the locals are declared in: activity
            // types, priorities and server name come before culture and currency, and the
            // opportunity list comes last.
            DTODBWizardData dbwd = new DTODBWizardData(dbFileName, adminUserName, adminPassword, weekdayMorn, weekdayEve, weekend, deleteFromDB, dtoFieldInfoList, activityTypeList, priorities, serverName, cultureInfoName, ISOCurrencyCode, processList, products, dtoOppFieldInfoList);

            return dbwd;
        }

        /// <summary>
        /// Only state 1 has work before it advances. It loads the cache with the entered login, and
        /// a failure keeps the wizard on this page.
        /// </summary>
        protected override void DoNext()
        {
            string errorMessage = "";

            // Process Database state
            if (Controller.CurrentState.ID == 1)
            {
                // LoadDBCache returns false after catching any load error, and it stores that
                // error's text in errorMessageLoadDBCache.
                if (!LoadDBCache())
                {
                    // return the caught message #35618
                    if (errorMessageLoadDBCache.Equals(""))
                        errorMessage = WinUIUtils.getResourceString("warn.settings.login.incorrect");
                    else
                        errorMessage = errorMessageLoadDBCache;
                    // Both login boxes get the same error icon, since either the user name or the
                    // password may be the cause.
                    epDialogErrorProvider.SetError(tbDBUserName, errorMessage);
                    epDialogErrorProvider.SetError(tbDBPassword, errorMessage);
                    return;
                }
                else
                {
                    // An empty message clears the icons left by an earlier failed attempt.
                    epDialogErrorProvider.SetError(tbDBUserName, "");
                    epDialogErrorProvider.SetError(tbDBPassword, "");
                }
                // The summary page then shows the user name that just loaded.
                tbDBSummaryUserName.Text = tbDBUserName.Text;
            }
            // Reached only when the state was not 1 or the load succeeded.
            base.DoNext();
        }

        /// <summary>
        /// In the change-admin state, the new login must load the cache before the base class
        /// finishes. A failure marks both admin boxes and returns. Unlike DoNext, it always shows
        /// the fixed resource message.
        /// </summary>
        protected override void DoFinish()
        {
            // Process State
            if (Controller.CurrentState.ID == 3)
            {
                if (!LoadDBCache())
                {
                    epDialogErrorProvider.SetError(tbAdmin, WinUIUtils.getResourceString("warn.settings.login.incorrect"));
                    epDialogErrorProvider.SetError(tbAdminPassword, WinUIUtils.getResourceString("warn.settings.login.incorrect"));
                    return;
                }
                else
                {
                    epDialogErrorProvider.SetError(tbAdmin, "");
                    epDialogErrorProvider.SetError(tbAdminPassword, "");
                }
            }
            // States other than 3 finish with no extra check.
            base.DoFinish();
        }

        /// <summary>
        /// Runs each time the OK command is updated, and decides whether the Next/OK button is
        /// enabled for the current state and mode.
        /// </summary>
        protected override void UpdateCommandOK(Command cmd)
        {
            State curState = Controller.CurrentState;

            // Dialog mode: OK needs unsaved edits, so reopening and pressing OK at once is not
            // possible.
            if (!IsInWizardMode)
            {
                if (curState.ID == 3)
                {
                    // Outside wizard mode, the change-admin view needs both a database and an
                    // admin name, and unsaved edits, before OK is enabled. The other views need
                    // only edits.
                    btnOKNext.Enabled = ValidateEmptyAdminLogin() && IsFormDirty;
                }
                else
                {
                    btnOKNext.Enabled = IsFormDirty;
                }
            }
            else
            {
                // The first wizard page (the welcome view) can always go on.
                if (curState.IsFirst)
                {
                    // Returns early, so the welcome page never reaches the validation below.
                    btnOKNext.Enabled = true;
                    return;
                }
                // Validation here uses the *_next variants, which set no error icons, because this
                // runs on every command update.
                btnOKNext.Enabled = ValidateCurrentViewData_next(curState.ID);
            }
        }

        /// <summary>
        /// Only the database view has a silent check; the change-admin and summary views pass here.
        /// </summary>
        private bool ValidateCurrentViewData_next(int viewState)
        {
            switch (viewState)
            {

                case 1:								// Database View
                    return ValidateDatabaseData_next();
                default:
                    return true;
            }
        }


        #endregion BaseWizardForm methods

        /// <summary>
        /// validateDatabaseData_next will validate the data without creating error icons in the UI.
        /// Because we create an error icon in the Post form it interferes with the potential
        /// error icons that might occur because of a login error on the Act! Database.
        /// </summary>
        private bool ValidateDatabaseData_next()
        {
            // Same two checks as ValidateDatabaseData, but the text check is called directly so no
            // icon is set. Because &= does not short-circuit, both fields are always evaluated,
            // and one empty field makes the result false.
            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool isValid = true;

            isValid &= hasTextValidator(tbDatabase);
            isValid &= hasTextValidator(tbDBUserName);
            return isValid;
        }

        // validates the database fields for Database.
        private bool ValidateDatabaseData()
        {
            // Each field goes through FieldIsValid with the form's error provider and its own
            // resource message. &= evaluates both, so an empty file and an empty user name are
            // each reported in the same pass.
            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool isValid = true;

            isValid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbDatabase, WinUIUtils.getResourceString("warn.database.cannot.empty"), hasTextValidator);
            isValid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbDBUserName, WinUIUtils.getResourceString("warn.admin.cannot.empty"), hasTextValidator);

            return isValid;
        }

        private bool ValidateAdminLogin()
        {
            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool isValid = true;

            // The combo box is checked by its text, so a disabled, empty list fails the database
            // check.
            isValid &= FormValidator.FieldIsValid(epDialogErrorProvider, cmbDatabases, WinUIUtils.getResourceString("warn.database.cannot.empty"), hasTextValidator);
            isValid &= FormValidator.FieldIsValid(epDialogErrorProvider, tbAdmin, WinUIUtils.getResourceString("warn.admin.cannot.empty"), hasTextValidator);

            return isValid;
        }

        /// <summary>
        /// Silent version of ValidateAdminLogin, used by UpdateCommandOK on every command update.
        /// </summary>
        private bool ValidateEmptyAdminLogin()
        {
            FormValidator.ControlValidator hasTextValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
            bool isValid = true;

            // HasTextValidator is applied to the combo box, so its displayed text is what gets
            // checked.
            isValid &= hasTextValidator(cmbDatabases);
            isValid &= hasTextValidator(tbAdmin);
            return isValid;
        }

        /// <summary>
        /// Tries a login with the given user, password and database file, and returns true only
        /// when the gateway returns login info. A progress form shows during the attempt, and the
        /// test icon's tooltip gets the success text or the exception text.
        /// </summary>
        private bool TestDatabaseConnection(string dbUserName, string dbPwd, string dbName)
        {
            // Starts as the resource failure text; the gateway may overwrite it by ref, and an
            // exception replaces it.
            string message = WinUIUtils.getResourceString("msg.test.login.failed");
            bool isLoginOK = false;
            // The wait cursor is set before the progress form opens and reset in the finally
            // block.
            Cursor.Current = Cursors.WaitCursor;
            string title = WinUIUtils.getResourceString("msg.uwizard.progressform");

            try
            {
                DisplayProgressForm(title);

                // The fourth credential value is passed as an empty string.
                DBCredentials dbCredential = new DBCredentials(dbName, dbUserName, dbPwd, "");
                MainController mainController = ((DBWizardController)Controller).GetMainController();
                // A null result means the login failed. The gateway may fill in the message, but
                // it is only shown when an exception is thrown.
                DBLoginInfo info = mainController.DatabaseMgr.DBGateway.GetDBLoginInfo(dbCredential, ref message);

                // A null result leaves isLoginOK false, and the tooltip keeps its earlier text.
                if (info != null)
                {
                    isLoginOK = true;
                    ttTooltip.SetToolTip(pbTestLogin, WinUIUtils.getResourceString("msg.test.login.success"));
                }

            }
            catch (Exception ex)
            {
                // Any exception counts as a failed login and is not rethrown, so the caller only
                // sees false.
                message = ex.Message;
                // A 10-second pop-up delay gives time to read the exception text; this change
                // persists for later tooltips.
                ttTooltip.AutoPopDelay = 10000;
                ttTooltip.SetToolTip(pbTestLogin, message);
                log.Error("testDatabaseConnection error: " + ex.Message, ex);
            }
            finally
            {
                // The finally block always closes the progress form and restores the cursor, even
                // when the login test throws.
                ProgressForm.CloseForm();
                Cursor.Current = Cursors.Default;
            }
            // True only on the non-null path above; every exception path returns false.
            return isLoginOK;
        }

        // OVERRIDE for load the database.
        protected override void OnForm_Load(object sender, System.EventArgs e)
        {
            // Controls are enabled before base loading, so the first view shows correct states,
            // and the title is set afterwards.
            EnableDBControls();
            // The base load runs between the two calls, and the title is set only after it
            // finishes.
            base.OnForm_Load(sender, e);
            SetFormTitle();
        }

        /// <summary>
        /// Any change to the file path rechecks which login controls are enabled.
        /// </summary>
        private void OnDatabase_TextChanged(object sender, System.EventArgs e)
        {
            EnableDBControls();
        }

        /// <summary>
        /// Typing a user name enables or disables the password box.
        /// </summary>
        private void OnDBUserName_TextChanged(object sender, System.EventArgs e)
        {
            EnableDBControls();
        }

        /// <summary>
        /// Opens the field mapping dialog for the cache of the first page's database. A confirmed
        /// result is sent through the controller event rather than stored here.
        /// </summary>
        private void OnChangeFieldMapping_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // The field mapping cache is keyed by the file name without its folder or extension,
            // for example C:\x\Sales.pad gives Sales.
            string qualifiedName = System.IO.Path.GetFileNameWithoutExtension(tbDatabase.Text.Trim());
            // Trim removes surrounding spaces before the name is taken, so " C:\x\Sales.pad " also
            // gives Sales.
            DTODBCache dtoCache = ((DBWizardController)Controller).GetDBCache(qualifiedName);

            // The second constructor argument is passed as null.
            FieldMappingForm frmFldMapping = new FieldMappingForm(dtoCache, null);
            DialogResult result = frmFldMapping.ShowDialog();
            if (result == DialogResult.OK)
            {
                DTOFieldInfo[] dtoFieldInfoList = frmFldMapping.GetDTOFieldInfoList();
                // Raising the event through the controller lets OnControllerDataUpdated rebuild
                // the summary and store the new list in the controller data.
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("fieldmapping", dtoFieldInfoList));
            }
            // The dialog is disposed explicitly, because ShowDialog forms are not disposed when
            // they close.
            frmFldMapping.Dispose();
        }

        /// <summary>
        /// Edits the handheld sync schedule, starting from the three intervals in the controller
        /// data. A confirmed result goes out through the controller event.
        /// </summary>
        private void OnSyncScheduleChange_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            HHSyncSchedule hhSyncSch = new HHSyncSchedule();
            hhSyncSch.WeekdayMorn = ((DTODBWizardData)(Controller.Data)).WeekdayMorn;
            hhSyncSch.WeekdayEve = ((DTODBWizardData)(Controller.Data)).WeekdayEve;
            hhSyncSch.Weekend = ((DTODBWizardData)(Controller.Data)).Weekend;

            // The dialog gets a fresh copy built from the controller data, so cancelling leaves
            // that data unchanged.
            SyncScheduleForm frmSyncSchedule = new SyncScheduleForm(hhSyncSch);
            DialogResult result = frmSyncSchedule.ShowDialog();
            if (result == DialogResult.OK)
            {
                hhSyncSch = frmSyncSchedule.GetSyncSchedule();
                // OnControllerDataUpdated picks this up as syncschedule and calls
                // InitializeSyncSchedule, which stores the values and refreshes the labels.
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("syncschedule", hhSyncSch));
            }
            // Disposed after either result, like the field mapping dialog.
            frmSyncSchedule.Dispose();
        }

        /// <summary>
        /// Keeps the first page's fields in order: a user name needs a database, and a password
        /// needs both.
        /// </summary>
        private void EnableDBControls()
        {
            // The password depends on both the database and the user name. For example, with a
            // file chosen and no user, only the user box is enabled.
            tbDBUserName.Enabled = !tbDatabase.Text.Equals("");
            tbDBPassword.Enabled = (!tbDatabase.Text.Equals("")) && (!tbDBUserName.Text.Equals(""));
            // Each label follows its text box, so a disabled field also looks disabled.
            lblDBUserName.Enabled = tbDBUserName.Enabled;
            lblDBPassword.Enabled = tbDBPassword.Enabled;

        }

        /// <summary>
        /// Intervals are in minutes: 15, 30, 60, 360, 720 and 1440 each have a label. Any other
        /// value, 0 included, shows as no sync.
        /// </summary>
        private string GetScheduleAsString(int interval)
        {
            // Matching is exact, so a value such as 45 or a negative number falls through to the
            // no-sync label.
            if (interval == 15)
            {
                return ResourceMgr.getResourceString("sync.interval.15min");
            }
            else if (interval == 30)
            {
                return ResourceMgr.getResourceString("sync.interval.30min");
            }
            else if (interval == 60)
            {
                return ResourceMgr.getResourceString("sync.interval.1hour");
            }
            else if (interval == 360)
            {
                return ResourceMgr.getResourceString("sync.interval.6hour");
            }
            else if (interval == 720)
            {
                return ResourceMgr.getResourceString("sync.interval.12hour");
            }
            else if (interval == 1440)
            {
                return ResourceMgr.getResourceString("sync.interval.24hour");
            }
            else
            {
                return ResourceMgr.getResourceString("sync.interval.nosync");
            }
        }

        // This method modifies controller's local copy only, the respective changes
        // are actually saved (in configmgr's memory) later during DoFinish
        private void InitializeSyncSchedule(HHSyncSchedule syncSchedule)
        {
            ((DTODBWizardData)Controller.Data).WeekdayMorn = syncSchedule.WeekdayMorn;
            ((DTODBWizardData)Controller.Data).WeekdayEve = syncSchedule.WeekdayEve;
            ((DTODBWizardData)Controller.Data).Weekend = syncSchedule.Weekend;

            // Each of the three intervals becomes a label on its own; for example morning 60,
            // evening 0 and weekend 1440 show the one-hour, no-sync and 24-hour labels.
            string weekdayMornValue = GetScheduleAsString(syncSchedule.WeekdayMorn);
            string weekdayEveValue = GetScheduleAsString(syncSchedule.WeekdayEve);
            string weekendValue = GetScheduleAsString(syncSchedule.Weekend);

            // Only the display is set here; the values were already written into the controller
            // data above.
            ssspSyncScheduleSummaryPane.SetControlsText(weekdayMornValue, weekdayEveValue, weekendValue);
        }

        private void InitializeFieldMappingSummary(DTOFieldInfo[] dtoFieldInfoList)
        {
            // Cleared first so the summary is rebuilt rather than added to, and so a null list
            // leaves it blank.
            tbFieldMappingSummary.Clear();
            // A null list leaves the summary empty and does not touch the stored field list.
            if (dtoFieldInfoList == null)
                return;

            // save controller's local copy (see comment to InitializeSyncSchedule)

            ((DTODBWizardData)Controller.Data).DTOFieldInfoList = dtoFieldInfoList;

            // Both start at zero and are filled by reference in the next call.
            int maxDropDownSizeBefore = 0;
            int maxDropDownSizeAfter = 0;
            // Both maximum sizes are returned through ref. The "before" size is used for the
            // percentage and the "after" size is shown.
            WinUIUtils.CheckDropDownListsSize(ref maxDropDownSizeBefore, ref maxDropDownSizeAfter, dtoFieldInfoList);
            // Counts fields whose IsMapped is true. For example, 12 of 40 gives the numbers 12 and
            // 40 for the first line.
            int mappedFieldCount = CountMappedFields(dtoFieldInfoList);

            // Each resource string is a format pattern. The first takes the mapped count, the
            // total count and a line break, and the others take one value and a line break.
            tbFieldMappingSummary.AppendText(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"), mappedFieldCount, dtoFieldInfoList.Length, System.Environment.NewLine));
            tbFieldMappingSummary.AppendText(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"), CountFieldsWithDropDownItems(dtoFieldInfoList), System.Environment.NewLine));
            tbFieldMappingSummary.AppendText(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"), maxDropDownSizeAfter, System.Environment.NewLine));
            // May throw ApplicationException when the config size limit is zero, after the first
            // three lines have already been added.
            tbFieldMappingSummary.AppendText(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"), CalculateDropDownSizeInPercentage(maxDropDownSizeBefore), System.Environment.NewLine));
        }

        /// <summary>
        /// Counts fields whose drop-down list has at least one entry; a size of zero or less does
        /// not count.
        /// </summary>
        private int CountFieldsWithDropDownItems(DTOFieldInfo[] dtoFIList)
        {
            int count = 0;
            // A null list throws here. InitializeFieldMappingSummary only calls this after its own
            // null check.
            foreach (DTOFieldInfo dtoFI in dtoFIList)
            {
                if (dtoFI.DropDownSize > 0)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Counts the fields flagged as mapped; an empty list gives 0.
        /// </summary>
        private int CountMappedFields(DTOFieldInfo[] dtoFIList)
        {
            int count = 0;
            foreach (DTOFieldInfo dtoFI in dtoFIList)
            {
                if (dtoFI.IsMapped)
                    count++;
            }

            return count;
        }

        private double CalculateDropDownSizeInPercentage(int totalDropDownSize)
        {

            // The limit is read each time from ConfigDataValues.
            int maxConfigDataSize = ConfigDataValues.MaxConfigDataSize;

            if (maxConfigDataSize == 0)
                throw new ApplicationException(WinUIUtils.getResourceString("warn.configsize.notset"));

            // Gives the share of the config budget used. For example, 2500 of 10000 gives 25.0. A
            // limit of 0 throws so the division by zero is never reached.
            return (double)totalDropDownSize / (double)maxConfigDataSize * 100;
        }

        /// <summary>
        /// Subjects are matched by exact, case-sensitive string. An unknown name is ignored, and a
        /// payload of the wrong type throws InvalidCastException.
        /// </summary>
        private void OnControllerDataUpdated(object sender, ControllerDataUpdatedArgs e)
        {
            // Only the first two subjects also refresh the summary; the rest only store the
            // payload in the controller data.
            if (e.SubjectName.Equals("syncschedule"))
            {
                HHSyncSchedule syncSchedule = (HHSyncSchedule)e.Data;
                InitializeSyncSchedule(syncSchedule);
            }
            else if (e.SubjectName.Equals("fieldmapping"))
            {
                DTOFieldInfo[] dtoFieldInfoList = (DTOFieldInfo[])e.Data;
                InitializeFieldMappingSummary(dtoFieldInfoList);
            }
            // These are separate if statements, but a subject has one name, so at most one branch
            // runs for an event.
            if (e.SubjectName.Equals("opportunityfieldmapping"))
            {
                DTOOpportunityFieldInfo[] dtoFieldInfoList = (DTOOpportunityFieldInfo[])e.Data;
                ((DTODBWizardData)Controller.Data).DTOOpportunityFieldInfoList = dtoFieldInfoList;
            }
            // Begin capturing data from a custom DB
            if (e.SubjectName.Equals("CurrentHost"))
            {
                string currentHost = (string)e.Data;
                ((DTODBWizardData)Controller.Data).CurrentHost = currentHost;
            }

            if (e.SubjectName.Equals("CultureInfoName"))
            {
                string s = (string)e.Data;
                ((DTODBWizardData)Controller.Data).CultureInfoName = s;
            }

            if (e.SubjectName.Equals("CurrencyISO"))
            {
                string c = (string)e.Data;
                ((DTODBWizardData)Controller.Data).CurrencyISO = c;
            }

            if (e.SubjectName.Equals("ActivityTypeList"))
            {
                PELTERIAActivityType[] atl = (PELTERIAActivityType[])e.Data;
                ((DTODBWizardData)Controller.Data).ActivityTypeList = atl;
            }

            if (e.SubjectName.Equals("Priorities"))
            {
                PELTERIAPriority[] p = (PELTERIAPriority[])e.Data;
                ((DTODBWizardData)Controller.Data).Priorities = p;
            }

            if (e.SubjectName.Equals("ProcessList"))
            {
                PELTERIAProcess[] pl = (PELTERIAProcess[])e.Data;
                ((DTODBWizardData)Controller.Data).ProcessList = pl;
            }
            if (e.SubjectName.Equals("Products"))
            {
                PELTERIAProduct[] productsList = (PELTERIAProduct[])e.Data;
                ((DTODBWizardData)Controller.Data).Products = productsList;
            }
            // End capturing data from a custom DB
        }

        ///<summary>
        /// This method relaods the Database Cache
        /// </summary>
        private bool LoadDBCache()
        {
            // Returns true when RunLoadDBCacheThread completes without throwing. On any exception
            // it closes the progress form, keeps the message and returns false.
            try
            {
                string title = WinUIUtils.getResourceString("progressform.add.database");
                DisplayProgressForm(title);
                RunLoadDBCacheThread();
            }
            catch (Exception exc)
            {
                ProgressForm.CloseForm();
                // Kept for DoNext, which shows it instead of the generic login message when it is
                // not empty.
                errorMessageLoadDBCache = exc.Message;
                log.Warn("LoadDBCache error: " + exc.Message);
                return false;
            }
            return true;
        }
        ///<summary>
        /// This method displays the progress form to show progress of the Reloading database.
        /// </summary>
        private void DisplayProgressForm(string title)
        {
            // Shows the progress form with a second line naming the database, and attaches it to
            // the controller.
            string dbFileName = "";
            // The database name for the progress text comes from the first page when a file is
            // chosen. Otherwise it comes from the combo box, which throws if nothing is selected.
            if (!tbDatabase.Text.Equals(""))
                dbFileName = string.Format(WinUIUtils.getResourceString("loginform.database.name"), System.IO.Path.GetFileNameWithoutExtension(tbDatabase.Text));
            else
                dbFileName = string.Format(WinUIUtils.getResourceString("loginform.database.name"), System.IO.Path.GetFileNameWithoutExtension(((HHCDBSettings)cmbDatabases.SelectedValue).DatabaseFileName));
            // Uses the two-label layout; the database line built above is the third argument.
            ProgressForm.DisplayProgressForm(title, LayoutType.TwoLabels, dbFileName, false, "");

            ((DBWizardController)Controller).AttachSubscriber(ProgressForm.progressForm);
        }

        /// <summary>
        /// Builds the settings to load from the current mode, loads the cache through the
        /// controller, and sends each part of the cache back through the controller event.
        /// Exceptions reach LoadDBCache.
        /// </summary>
        private void RunLoadDBCacheThread()
        {
            HHCDBSettings dbSettings = null;
            // In change-admin mode a copy of the settings held by the combo box takes the new
            // admin login, so a login that fails leaves the saved database as it was.
            if (IsChangedDBAdminLogin == true)
            {
                // The copy takes the new login, so the settings held by the combo box keep their
                // stored admin values.
                dbSettings = ((HHCDBSettings)cmbDatabases.SelectedValue).Clone();
                // The file name is assigned to itself and has no effect; the name is kept as
                // stored.
                dbSettings.DatabaseFileName = dbSettings.DatabaseFileName;
                dbSettings.AdminUserName = tbAdmin.Text;
                dbSettings.AdminPassword = new Password(tbAdminPassword.Text);
            }
            else
            {
                // In add mode a fresh settings object is built from the first page's fields, so
                // the saved list is left untouched until the wizard finishes.
                dbSettings = new HHCDBSettings(PELTERIAPluginMode.PELTERIA);
                // Only the file and login are set on the new settings; its other values come from
                // its constructor.
                dbSettings.DatabaseFileName = tbDatabase.Text;
                dbSettings.AdminUserName = tbDBUserName.Text;
                dbSettings.AdminPassword = new Password(tbDBPassword.Text);
            }
            ((DBWizardController)Controller).LoadDBCache(dbSettings);
            // Begin capturing data from a custom DB

            try
            {
                // The cache is looked up by CurrentDatabase, not by the file name. The values are
                // then pushed through the controller event so that OnControllerDataUpdated copies
                // them into the wizard data. The order follows the event list.
                DTODBCache dtoCache = ((DBWizardController)Controller).GetDBCache(dbSettings.CurrentDatabase);

                // Both field lists are read before the events are raised, because the cache is
                // used again below.
                DTOFieldInfo[] dtoFieldInfoList = dtoCache.DTOFieldInfoList;
                DTOOpportunityFieldInfo[] dtoOppFieldInfoList = dtoCache.DTOOpportunityFieldInfoList;
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("fieldmapping", dtoFieldInfoList));
                // The host name is read from the settings object, not from the cache.
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("CurrentHost", dbSettings.CurrentHost));
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("CultureInfoName", dtoCache.CultureInfoName));
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("CurrencyISO", dtoCache.CurrencyISO));
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("ActivityTypeList", dtoCache.ActivityTypeList));
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("Priorities", dtoCache.Priorities));
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("opportunityfieldmapping", dtoOppFieldInfoList));
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("ProcessList", dtoCache.ProcessList));
                Controller.OnControllerDataUpdated(new ControllerDataUpdatedArgs("Products", dtoCache.Products));

                // End capturing data from a custom DB
            }
            catch (Exception excp)
            {
                // Rethrowing with "throw excp" resets the stack trace; LoadDBCache catches it and
                // keeps only the message.
                throw excp;
            }
        }

        /// <summary>
        /// Returns to the database view, state 1. The link is hidden and disabled in the designer.
        /// </summary>
        private void OnDBUserName_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            SetViewState(1);
        }

        /// <summary>
        /// Replaces any typed admin values with the saved ones of the newly selected database, with
        /// the password decrypted. A null SelectedValue throws.
        /// </summary>
        private void OnDatabases_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            tbAdmin.Text = ((HHCDBSettings)cmbDatabases.SelectedValue).AdminUserName;
            tbAdminPassword.Text = ((HHCDBSettings)cmbDatabases.SelectedValue).AdminPassword.getDecryptedText();
        }

        private void OnTestLogin_Click(object sender, System.EventArgs e)
        {

            // Stays empty when no saved database is selected.
            string dbName = "";

            // With no saved database selected, the test runs with an empty database name and
            // reports a failure through the icon.
            if (cmbDatabases.SelectedValue != null)
                dbName = ((HHCDBSettings)cmbDatabases.SelectedValue).DatabaseFileName;
            // A success clears the error on the password box only; the error on the admin box
            // stays until finish succeeds.
            if (TestDatabaseConnection(tbAdmin.Text, tbAdminPassword.Text, dbName))
            {
                // The icon shows the result of the last test; a later test replaces it.
                pbTestLogin.Image = WinUIUtils.getResourceImage("icon.general.confirm");
                epDialogErrorProvider.SetError(tbAdminPassword, "");
            }
            else
                pbTestLogin.Image = WinUIUtils.getResourceImage("icon.general.cancel");
        }
    }
}
