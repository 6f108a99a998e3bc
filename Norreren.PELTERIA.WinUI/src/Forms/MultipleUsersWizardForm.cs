/*
 * Runs a wizard that sets up several users of one contact database to sync with handhelds. It
 * moves through four steps: welcome, database account, user accounts, then per-user profile
 * settings. Controller.Data, cast to DTOMultipleUsersWizardData, is the shared state, and the item
 * selected in lbActDatabases acts as the current database for cache lookups, profile lists and the
 * final result. Each user added to lvUsers carries a DtoSyncProfilesInfo in its Tag; LoadUsers
 * gathers these as the rows of dgUserProfiles. GetWizardData then turns each row into a
 * PELTERIAUser stored on CurrentDBSetting. Buttons are wired through the command manager, whose
 * update handlers recompute the enabled state from the current field contents.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Norreren.Logging;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using System.Windows.Forms;
using System.Drawing;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.CommunicationManager;
using System.IO;
using Norreren.CommandManagement;
using Norreren.PELTERIA.WinUI.ColumnStyles;
using System.Diagnostics;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using System.ServiceProcess;
using Norreren.PELTERIA.WinUI.Forms;
using Norreren;
using DtoSyncProfilesInfo = Norreren.PELTERIA.DomainModel.DTOUserProfileInfo;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Wizard for adding the users of a database and assigning them sync profiles.
	/// </summary>
	public class MultipleUsersWizardForm : BaseWizardForm
	{
		/// <summary>
		/// Logger shared by every instance of the wizard; all debug and warning output of this form
		/// goes through it.
		/// </summary>
		private static ILogger log = LogManager.GetLogger("MUP");

		/// <summary>
		/// Drop-down column for the Profile field of the grid. CreateUserProfilesTableStyle builds
		/// a new one on every call, and the click and bool-change handlers always act on the newest
		/// instance.
		/// </summary>
		private Norreren.PELTERIA.WinUI.ColumnStyles.DataGridComboBoxColumn ComboTextCol;
		/// <summary>
		/// Row and column of the grid cell whose tooltip is showing, or -1 when none is.
		/// DisplayDataGridToolTip uses them to skip work while the mouse stays in the same cell.
		/// </summary>
		private int hitRow;
		private int hitColumn;
		/// <summary>
		/// Tooltip created in InitializeDataGridToolTip once the form has loaded; before that it is
		/// null, and DisplayDataGridToolTip checks for this.
		/// </summary>
		private System.Windows.Forms.ToolTip dataGridToolTip;
		/// <summary>
		/// The single table style on dgUserProfiles. It is kept so that the next rebuild can remove
		/// it before adding its replacement.
		/// </summary>
		private System.Windows.Forms.DataGridTableStyle tsUserProfiles;
		/// <summary>
		/// Account details from the last successful account status request in
		/// TestInternetConnection. CreateUserListViewItem copies them into each new user, so they
		/// describe the account checked just before that user was added.
		/// </summary>
		private bool m_securityPurchased = false;
		/// <summary>
		/// Becomes true only at the end of OnForm_Load. Until then, setting cbDeleteFromAct from
		/// code raises no warning.
		/// </summary>
		private bool m_isFormInitialized = false;
		private PELTERIAPlusType m_pelteriaPlusType;
		private Panel pnlAddDatabase;
		private Label lblDatabaseName;
		private Label lblDBAdminUserName;
		private Label lblDBAdminPassword;
		private TextBox tbDBAdminUserName;
		private TextBox tbDBAdminPassword;
		private Label lblPELTERIAUserName;
		private Label lblPELTERIAPassword;
		private Label lblDBUserName;
		private TextBox tbPELTERIAUserName;
		private TextBox tbPELTERIAPassword;
		private ComboBox cmbDBUserName;
		private Label lblDBPassword;
		private TextBox tbDBPassword;
		private LinkLabel llblRegister;
		private Button btnAdd;
		private Button btnRemove;
		private ListView lvUsers;
		private ColumnHeader colDBUserName;
		private ColumnHeader colPELTERIAUserName;
		/// <summary>
		/// Text of the last online login failure. It is set by TestInternetConnection and cleared
		/// after ValidatePELTERIAAccountData logs it.
		/// </summary>
		private string m_pelteriaConnectionErrorMessage = "";
		/// <summary>
		/// Text given to tbDBPassword's error icon and shown when the database login fails.
		/// TestDatabaseConnection sets it on every call, and ValidatePELTERIAAccountData clears it
		/// after showing it.
		/// </summary>
		private string m_dbConnectionErrorMessage = "";
		/// <summary>
		/// Rows of the profile grid. It starts empty so the grid can bind in OnForm_Load before any
		/// user is added, and LoadUsers replaces it with the users from lvUsers.
		/// </summary>
		private DTOUserProfileInfo[] dtoUserProfileInfoList = new DTOUserProfileInfo[0];
		/// <summary>
		/// Exception message from the last failed LoadDBCache. DoNext shows it in place of the
		/// generic login warning when it is not empty.
		/// </summary>
		private string errorMessageLoadDBCache = "";
		private Panel pnlProfile;
		private Panel pnlAddUsers;
		private DataGrid dgUserProfiles;
		private Panel pnlWelcome;
		private Label lblWelcome;
		private Button btnAddDB;
		private Label lblContacts;
		private Label lblDBAccount;
		private Label lblPELTERIAAccount;
		private Label lblWelcomeDescription;
		private Button btnCreateProfile;
		private Button btnAddDatabase;
		private TextBox tbDatabase;
		private Label lblDatabases;
		private ListBox lbActDatabases;
		private LinkLabel llblRetrievePassword;
		private LinkLabel llblAdminHelp;
		private CheckBox cbDeleteFromAct;
		private System.ComponentModel.IContainer components;
		public bool IsDefault = true;
		/// <summary>
		/// Only builds the controls. Loading data and wiring commands happen in the base class
		/// hooks overridden below, such as InitializeView, InitializeCommandManager and
		/// OnForm_Load.
		/// </summary>
		public MultipleUsersWizardForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Account type from the last account status request. It starts as TRIAL and is replaced
		/// only when a status response arrives.
		/// </summary>
		private AccountTypeName m_accountTypeName = AccountTypeName.TRIAL;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not when the finalizer
			// runs; the base class is disposed in either case.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultipleUsersWizardForm));
            this.pnlAddDatabase = new System.Windows.Forms.Panel();
            this.llblAdminHelp = new System.Windows.Forms.LinkLabel();
            this.btnAddDatabase = new System.Windows.Forms.Button();
            this.tbDatabase = new System.Windows.Forms.TextBox();
            this.lblDatabases = new System.Windows.Forms.Label();
            this.lbActDatabases = new System.Windows.Forms.ListBox();
            this.btnAddDB = new System.Windows.Forms.Button();
            this.tbDBAdminPassword = new System.Windows.Forms.TextBox();
            this.tbDBAdminUserName = new System.Windows.Forms.TextBox();
            this.lblDBAdminPassword = new System.Windows.Forms.Label();
            this.lblDBAdminUserName = new System.Windows.Forms.Label();
            this.lblDatabaseName = new System.Windows.Forms.Label();
            this.pnlProfile = new System.Windows.Forms.Panel();
            this.dgUserProfiles = new System.Windows.Forms.DataGrid();
            this.pnlAddUsers = new System.Windows.Forms.Panel();
            this.cbDeleteFromAct = new System.Windows.Forms.CheckBox();
            this.llblRetrievePassword = new System.Windows.Forms.LinkLabel();
            this.lvUsers = new System.Windows.Forms.ListView();
            this.colDBUserName = new System.Windows.Forms.ColumnHeader();
            this.colPELTERIAUserName = new System.Windows.Forms.ColumnHeader();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.llblRegister = new System.Windows.Forms.LinkLabel();
            this.tbDBPassword = new System.Windows.Forms.TextBox();
            this.lblDBPassword = new System.Windows.Forms.Label();
            this.cmbDBUserName = new System.Windows.Forms.ComboBox();
            this.tbPELTERIAPassword = new System.Windows.Forms.TextBox();
            this.tbPELTERIAUserName = new System.Windows.Forms.TextBox();
            this.lblDBUserName = new System.Windows.Forms.Label();
            this.lblPELTERIAPassword = new System.Windows.Forms.Label();
            this.lblPELTERIAUserName = new System.Windows.Forms.Label();
            this.pnlWelcome = new System.Windows.Forms.Panel();
            this.lblContacts = new System.Windows.Forms.Label();
            this.lblDBAccount = new System.Windows.Forms.Label();
            this.lblPELTERIAAccount = new System.Windows.Forms.Label();
            this.lblWelcomeDescription = new System.Windows.Forms.Label();
            this.lblWelcome = new System.Windows.Forms.Label();
            this.btnCreateProfile = new System.Windows.Forms.Button();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.pnlAddDatabase.SuspendLayout();
            this.pnlProfile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgUserProfiles)).BeginInit();
            this.pnlAddUsers.SuspendLayout();
            this.pnlWelcome.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCreateProfile);
            this.pnlButtons.Location = new System.Drawing.Point(0, 386);
            this.pnlButtons.Controls.SetChildIndex(this.btnBack, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnOKNext, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnCancel, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnCreateProfile, 0);
            // 
            // btnOKNext
            // 
            this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.None;
            // 
            // pnlAddDatabase
            // 
            this.pnlAddDatabase.Controls.Add(this.llblAdminHelp);
            this.pnlAddDatabase.Controls.Add(this.btnAddDatabase);
            this.pnlAddDatabase.Controls.Add(this.tbDatabase);
            this.pnlAddDatabase.Controls.Add(this.lblDatabases);
            this.pnlAddDatabase.Controls.Add(this.lbActDatabases);
            this.pnlAddDatabase.Controls.Add(this.btnAddDB);
            this.pnlAddDatabase.Controls.Add(this.tbDBAdminPassword);
            this.pnlAddDatabase.Controls.Add(this.tbDBAdminUserName);
            this.pnlAddDatabase.Controls.Add(this.lblDBAdminPassword);
            this.pnlAddDatabase.Controls.Add(this.lblDBAdminUserName);
            this.pnlAddDatabase.Controls.Add(this.lblDatabaseName);
            this.pnlAddDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAddDatabase.Location = new System.Drawing.Point(0, 0);
            this.pnlAddDatabase.Name = "pnlAddDatabase";
            this.pnlAddDatabase.Size = new System.Drawing.Size(570, 426);
            this.pnlAddDatabase.TabIndex = 3;
            // 
            // llblAdminHelp
            // 
            this.llblAdminHelp.AutoSize = true;
            this.llblAdminHelp.Location = new System.Drawing.Point(240, 253);
            this.llblAdminHelp.Name = "llblAdminHelp";
            this.llblAdminHelp.Size = new System.Drawing.Size(212, 13);
            this.llblAdminHelp.TabIndex = 11;
            this.llblAdminHelp.TabStop = true;
            this.llblAdminHelp.Text = "Forgot your Act! username and password?";
            this.llblAdminHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnAdminHelp_LinkClicked);
            // 
            // btnAddDatabase
            // 
            this.btnAddDatabase.Location = new System.Drawing.Point(214, 82);
            this.btnAddDatabase.Name = "btnAddDatabase";
            this.btnAddDatabase.Size = new System.Drawing.Size(23, 23);
            this.btnAddDatabase.TabIndex = 10;
            this.btnAddDatabase.Text = ">";
            this.btnAddDatabase.UseVisualStyleBackColor = true;
            this.btnAddDatabase.Visible = false;
            // 
            // tbDatabase
            // 
            this.tbDatabase.Location = new System.Drawing.Point(243, 82);
            this.tbDatabase.Name = "tbDatabase";
            this.tbDatabase.ReadOnly = true;
            this.tbDatabase.Size = new System.Drawing.Size(221, 21);
            this.tbDatabase.TabIndex = 9;
            // 
            // lblDatabases
            // 
            this.lblDatabases.AutoSize = true;
            this.lblDatabases.Location = new System.Drawing.Point(26, 59);
            this.lblDatabases.Name = "lblDatabases";
            this.lblDatabases.Size = new System.Drawing.Size(92, 13);
            this.lblDatabases.TabIndex = 8;
            this.lblDatabases.Text = "Act! database(s):";
            // 
            // lbActDatabases
            // 
            this.lbActDatabases.FormattingEnabled = true;
            this.lbActDatabases.Location = new System.Drawing.Point(29, 82);
            this.lbActDatabases.Name = "lbActDatabases";
            this.lbActDatabases.Size = new System.Drawing.Size(179, 160);
            this.lbActDatabases.TabIndex = 7;
            this.lbActDatabases.SelectedValueChanged += new System.EventHandler(this.OnActDatabases_SelectedValueChanged);
            // 
            // btnAddDB
            // 
            this.btnAddDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddDB.Location = new System.Drawing.Point(470, 82);
            this.btnAddDB.Name = "btnAddDB";
            this.btnAddDB.Size = new System.Drawing.Size(75, 23);
            this.btnAddDB.TabIndex = 6;
            this.btnAddDB.Text = "&Browse...";
            // 
            // tbDBAdminPassword
            // 
            this.tbDBAdminPassword.Location = new System.Drawing.Point(243, 221);
            this.tbDBAdminPassword.Name = "tbDBAdminPassword";
            this.tbDBAdminPassword.PasswordChar = '*';
            this.tbDBAdminPassword.Size = new System.Drawing.Size(221, 21);
            this.tbDBAdminPassword.TabIndex = 5;
            this.tbDBAdminPassword.TextChanged += new System.EventHandler(this.OnDBAdminPassword_TextChanged);
            // 
            // tbDBAdminUserName
            // 
            this.tbDBAdminUserName.Location = new System.Drawing.Point(243, 153);
            this.tbDBAdminUserName.Name = "tbDBAdminUserName";
            this.tbDBAdminUserName.Size = new System.Drawing.Size(221, 21);
            this.tbDBAdminUserName.TabIndex = 4;
            this.tbDBAdminUserName.TextChanged += new System.EventHandler(this.OnDBAdminUserName_TextChanged);
            // 
            // lblDBAdminPassword
            // 
            this.lblDBAdminPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBAdminPassword.Location = new System.Drawing.Point(240, 198);
            this.lblDBAdminPassword.Name = "lblDBAdminPassword";
            this.lblDBAdminPassword.Size = new System.Drawing.Size(261, 13);
            this.lblDBAdminPassword.TabIndex = 2;
            this.lblDBAdminPassword.Text = "Act! admin password (only if you have password):";
            this.lblDBAdminPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDBAdminUserName
            // 
            this.lblDBAdminUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBAdminUserName.Location = new System.Drawing.Point(240, 128);
            this.lblDBAdminUserName.Name = "lblDBAdminUserName";
            this.lblDBAdminUserName.Size = new System.Drawing.Size(101, 13);
            this.lblDBAdminUserName.TabIndex = 1;
            this.lblDBAdminUserName.Text = "Act! administrator:";
            this.lblDBAdminUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDatabaseName
            // 
            this.lblDatabaseName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDatabaseName.Location = new System.Drawing.Point(240, 61);
            this.lblDatabaseName.Name = "lblDatabaseName";
            this.lblDatabaseName.Size = new System.Drawing.Size(127, 13);
            this.lblDatabaseName.TabIndex = 0;
            this.lblDatabaseName.Text = "Selected Act! database:";
            this.lblDatabaseName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlProfile
            // 
            this.pnlProfile.Controls.Add(this.dgUserProfiles);
            this.pnlProfile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProfile.Location = new System.Drawing.Point(0, 0);
            this.pnlProfile.Name = "pnlProfile";
            this.pnlProfile.Size = new System.Drawing.Size(570, 426);
            this.pnlProfile.TabIndex = 4;
            // 
            // dgUserProfiles
            // 
            this.dgUserProfiles.CaptionVisible = false;
            this.dgUserProfiles.DataMember = "";
            this.dgUserProfiles.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgUserProfiles.Location = new System.Drawing.Point(24, 32);
            this.dgUserProfiles.Name = "dgUserProfiles";
            this.dgUserProfiles.Size = new System.Drawing.Size(524, 256);
            this.dgUserProfiles.TabIndex = 0;
            this.dgUserProfiles.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnUserProfiles_MouseMove);
            // 
            // pnlAddUsers
            // 
            this.pnlAddUsers.Controls.Add(this.cbDeleteFromAct);
            this.pnlAddUsers.Controls.Add(this.llblRetrievePassword);
            this.pnlAddUsers.Controls.Add(this.lvUsers);
            this.pnlAddUsers.Controls.Add(this.btnRemove);
            this.pnlAddUsers.Controls.Add(this.btnAdd);
            this.pnlAddUsers.Controls.Add(this.llblRegister);
            this.pnlAddUsers.Controls.Add(this.tbDBPassword);
            this.pnlAddUsers.Controls.Add(this.lblDBPassword);
            this.pnlAddUsers.Controls.Add(this.cmbDBUserName);
            this.pnlAddUsers.Controls.Add(this.tbPELTERIAPassword);
            this.pnlAddUsers.Controls.Add(this.tbPELTERIAUserName);
            this.pnlAddUsers.Controls.Add(this.lblDBUserName);
            this.pnlAddUsers.Controls.Add(this.lblPELTERIAPassword);
            this.pnlAddUsers.Controls.Add(this.lblPELTERIAUserName);
            this.pnlAddUsers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAddUsers.Location = new System.Drawing.Point(0, 72);
            this.pnlAddUsers.Name = "pnlAddUsers";
            this.pnlAddUsers.Size = new System.Drawing.Size(570, 314);
            this.pnlAddUsers.TabIndex = 5;
            // 
            // cbDeleteFromAct
            // 
            this.cbDeleteFromAct.Location = new System.Drawing.Point(24, 289);
            this.cbDeleteFromAct.Name = "cbDeleteFromAct";
            this.cbDeleteFromAct.Size = new System.Drawing.Size(290, 17);
            this.cbDeleteFromAct.TabIndex = 17;
            this.cbDeleteFromAct.Text = "When deleting from handheld, DELETE from Act!";
            this.cbDeleteFromAct.UseVisualStyleBackColor = true;
            this.cbDeleteFromAct.CheckedChanged += new System.EventHandler(this.DeleteFromAct_CheckedChanged);
            // 
            // llblRetrievePassword
            // 
            this.llblRetrievePassword.Enabled = false;
            this.llblRetrievePassword.Location = new System.Drawing.Point(309, 262);
            this.llblRetrievePassword.Name = "llblRetrievePassword";
            this.llblRetrievePassword.Size = new System.Drawing.Size(158, 20);
            this.llblRetrievePassword.TabIndex = 16;
            this.llblRetrievePassword.TabStop = true;
            this.llblRetrievePassword.Text = "Retrieve password";
            this.llblRetrievePassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnRetrievePassword_LinkClicked);
            // 
            // lvUsers
            // 
            this.lvUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDBUserName,
            this.colPELTERIAUserName});
            this.lvUsers.FullRowSelect = true;
            this.lvUsers.GridLines = true;
            this.lvUsers.Location = new System.Drawing.Point(312, 48);
            this.lvUsers.Name = "lvUsers";
            this.lvUsers.Size = new System.Drawing.Size(245, 190);
            this.lvUsers.TabIndex = 14;
            this.lvUsers.UseCompatibleStateImageBehavior = false;
            this.lvUsers.View = System.Windows.Forms.View.Details;
            // 
            // colDBUserName
            // 
            this.colDBUserName.Text = "Act! User Name";
            this.colDBUserName.Width = 120;
            // 
            // colPELTERIAUserName
            // 
            this.colPELTERIAUserName.Text = "PELTERIA User Name";
            this.colPELTERIAUserName.Width = 120;
            // 
            // btnRemove
            // 
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRemove.Location = new System.Drawing.Point(227, 167);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 13;
            this.btnRemove.Text = "< &Remove";
            // 
            // btnAdd
            // 
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAdd.Location = new System.Drawing.Point(227, 118);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 12;
            this.btnAdd.Text = "&Add >";
            // 
            // llblRegister
            // 
            this.llblRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.llblRegister.Location = new System.Drawing.Point(21, 262);
            this.llblRegister.Name = "llblRegister";
            this.llblRegister.Size = new System.Drawing.Size(248, 23);
            this.llblRegister.TabIndex = 15;
            this.llblRegister.TabStop = true;
            this.llblRegister.Text = "Register new Handheld Contact account";
            this.llblRegister.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnRegister_LinkClicked);
            // 
            // tbDBPassword
            // 
            this.tbDBPassword.Location = new System.Drawing.Point(24, 119);
            this.tbDBPassword.Name = "tbDBPassword";
            this.tbDBPassword.PasswordChar = '*';
            this.tbDBPassword.Size = new System.Drawing.Size(192, 21);
            this.tbDBPassword.TabIndex = 7;
            // 
            // lblDBPassword
            // 
            this.lblDBPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBPassword.Location = new System.Drawing.Point(24, 98);
            this.lblDBPassword.Name = "lblDBPassword";
            this.lblDBPassword.Size = new System.Drawing.Size(192, 18);
            this.lblDBPassword.TabIndex = 9;
            this.lblDBPassword.Text = "Act! password:";
            // 
            // cmbDBUserName
            // 
            this.cmbDBUserName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDBUserName.Location = new System.Drawing.Point(24, 67);
            this.cmbDBUserName.Name = "cmbDBUserName";
            this.cmbDBUserName.Size = new System.Drawing.Size(192, 21);
            this.cmbDBUserName.TabIndex = 6;
            this.cmbDBUserName.SelectedIndexChanged += new System.EventHandler(this.OnDBAdminUserName_SelectedIndexChanged);
            // 
            // tbPELTERIAPassword
            // 
            this.tbPELTERIAPassword.Location = new System.Drawing.Point(24, 217);
            this.tbPELTERIAPassword.Name = "tbPELTERIAPassword";
            this.tbPELTERIAPassword.PasswordChar = '*';
            this.tbPELTERIAPassword.Size = new System.Drawing.Size(192, 21);
            this.tbPELTERIAPassword.TabIndex = 10;
            this.tbPELTERIAPassword.TextChanged += new System.EventHandler(this.OnPELTERIAPassword_TextChanged);
            // 
            // tbPELTERIAUserName
            // 
            this.tbPELTERIAUserName.Enabled = false;
            this.tbPELTERIAUserName.Location = new System.Drawing.Point(24, 168);
            this.tbPELTERIAUserName.Name = "tbPELTERIAUserName";
            this.tbPELTERIAUserName.Size = new System.Drawing.Size(192, 21);
            this.tbPELTERIAUserName.TabIndex = 8;
            this.tbPELTERIAUserName.TextChanged += new System.EventHandler(this.OnPELTERIAUserName_TextChanged);
            // 
            // lblDBUserName
            // 
            this.lblDBUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblDBUserName.Location = new System.Drawing.Point(24, 48);
            this.lblDBUserName.Name = "lblDBUserName";
            this.lblDBUserName.Size = new System.Drawing.Size(192, 18);
            this.lblDBUserName.TabIndex = 5;
            this.lblDBUserName.Text = "Act! user name:";
            // 
            // lblPELTERIAPassword
            // 
            this.lblPELTERIAPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPELTERIAPassword.Location = new System.Drawing.Point(24, 198);
            this.lblPELTERIAPassword.Name = "lblPELTERIAPassword";
            this.lblPELTERIAPassword.Size = new System.Drawing.Size(192, 18);
            this.lblPELTERIAPassword.TabIndex = 3;
            this.lblPELTERIAPassword.Text = "Handheld Contact password:";
            // 
            // lblPELTERIAUserName
            // 
            this.lblPELTERIAUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPELTERIAUserName.Location = new System.Drawing.Point(24, 149);
            this.lblPELTERIAUserName.Name = "lblPELTERIAUserName";
            this.lblPELTERIAUserName.Size = new System.Drawing.Size(192, 18);
            this.lblPELTERIAUserName.TabIndex = 1;
            this.lblPELTERIAUserName.Text = "Handheld Contact user name:";
            // 
            // pnlWelcome
            // 
            this.pnlWelcome.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlWelcome.BackgroundImage")));
            this.pnlWelcome.Controls.Add(this.lblContacts);
            this.pnlWelcome.Controls.Add(this.lblDBAccount);
            this.pnlWelcome.Controls.Add(this.lblPELTERIAAccount);
            this.pnlWelcome.Controls.Add(this.lblWelcomeDescription);
            this.pnlWelcome.Controls.Add(this.lblWelcome);
            this.pnlWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWelcome.Location = new System.Drawing.Point(0, 0);
            this.pnlWelcome.Name = "pnlWelcome";
            this.pnlWelcome.Size = new System.Drawing.Size(570, 426);
            this.pnlWelcome.TabIndex = 6;
            // 
            // lblContacts
            // 
            this.lblContacts.BackColor = System.Drawing.Color.Transparent;
            this.lblContacts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblContacts.Location = new System.Drawing.Point(24, 184);
            this.lblContacts.Name = "lblContacts";
            this.lblContacts.Size = new System.Drawing.Size(304, 23);
            this.lblContacts.TabIndex = 8;
            this.lblContacts.Text = "3. Assign sync profile to each user";
            this.lblContacts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDBAccount
            // 
            this.lblDBAccount.BackColor = System.Drawing.Color.Transparent;
            this.lblDBAccount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDBAccount.Location = new System.Drawing.Point(24, 120);
            this.lblDBAccount.Name = "lblDBAccount";
            this.lblDBAccount.Size = new System.Drawing.Size(304, 23);
            this.lblDBAccount.TabIndex = 6;
            this.lblDBAccount.Text = "1. Select Act!  database to sync";
            this.lblDBAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPELTERIAAccount
            // 
            this.lblPELTERIAAccount.BackColor = System.Drawing.Color.Transparent;
            this.lblPELTERIAAccount.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPELTERIAAccount.Location = new System.Drawing.Point(24, 152);
            this.lblPELTERIAAccount.Name = "lblPELTERIAAccount";
            this.lblPELTERIAAccount.Size = new System.Drawing.Size(304, 23);
            this.lblPELTERIAAccount.TabIndex = 7;
            this.lblPELTERIAAccount.Text = "2. Add users";
            this.lblPELTERIAAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWelcomeDescription
            // 
            this.lblWelcomeDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblWelcomeDescription.Location = new System.Drawing.Point(16, 72);
            this.lblWelcomeDescription.Name = "lblWelcomeDescription";
            this.lblWelcomeDescription.Size = new System.Drawing.Size(360, 40);
            this.lblWelcomeDescription.TabIndex = 5;
            this.lblWelcomeDescription.Text = "This wizard will guide you through 3 easy steps to setup Act! users to sync with " +
                "Handheld Contact.";
            this.lblWelcomeDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblWelcome
            // 
            this.lblWelcome.BackColor = System.Drawing.Color.Transparent;
            this.lblWelcome.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWelcome.Location = new System.Drawing.Point(16, 40);
            this.lblWelcome.Name = "lblWelcome";
            this.lblWelcome.Size = new System.Drawing.Size(475, 18);
            this.lblWelcome.TabIndex = 0;
            this.lblWelcome.Text = "Welcome to the Handheld Contact Add Multiple Users Wizard.";
            // 
            // btnCreateProfile
            // 
            this.btnCreateProfile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCreateProfile.Location = new System.Drawing.Point(24, 10);
            this.btnCreateProfile.Name = "btnCreateProfile";
            this.btnCreateProfile.Size = new System.Drawing.Size(75, 23);
            this.btnCreateProfile.TabIndex = 7;
            this.btnCreateProfile.Text = "C&reate profile";
            // 
            // MultipleUsersWizardForm
            // 
            this.ClientSize = new System.Drawing.Size(570, 426);
            this.Controls.Add(this.pnlAddUsers);
            this.Controls.Add(this.pnlProfile);
            this.Controls.Add(this.pnlAddDatabase);
            this.Controls.Add(this.pnlWelcome);
            this.Name = "MultipleUsersWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Multiple Users Wizard";
            this.Controls.SetChildIndex(this.pnlWelcome, 0);
            this.Controls.SetChildIndex(this.pnlAddDatabase, 0);
            this.Controls.SetChildIndex(this.pnlProfile, 0);
            this.Controls.SetChildIndex(this.pnlWizardBanner, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.lblWizardStepName, 0);
            this.Controls.SetChildIndex(this.pnlAddUsers, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.pnlAddDatabase.ResumeLayout(false);
            this.pnlAddDatabase.PerformLayout();
            this.pnlProfile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgUserProfiles)).EndInit();
            this.pnlAddUsers.ResumeLayout(false);
            this.pnlAddUsers.PerformLayout();
            this.pnlWelcome.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Ties each named command to its button so that the command manager can run the execute
		/// handler and call the update handler to set the enabled state.
		/// </summary>
		protected override void InitializeCommandManager()
		{
			// OK gets no execute handler here, only UpdateCommandOK, so in this form the command
			// only sets whether the Next/OK button is enabled.
			CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(UpdateCommandOK)));
			CommandManager.Commands.Add(new Command("AddDB", new Command.ExecuteHandler(OnCommandAddDatabase), new Command.UpdateHandler(UpdateCommandAddDatabase)));
			CommandManager.Commands.Add(new Command("AddUser", new Command.ExecuteHandler(OnCommandAddUser), new Command.UpdateHandler(UpdateCommandAddUser)));
			CommandManager.Commands.Add(new Command("DeleteUser", new Command.ExecuteHandler(OnCommandRemoveUser), new Command.UpdateHandler(UpdateCommandRemoveUser)));
			CommandManager.Commands.Add(new Command("Profile", new Command.ExecuteHandler(OnCommandCreateProfile), new Command.UpdateHandler(UpdateCommandCreateProfile)));
			
			// Each CommandInstances entry names the control the command drives; a command with no
			// entry would change no button.
			CommandManager.Commands["OK"].CommandInstances.Add(new object[]{btnOKNext});
			CommandManager.Commands["AddDB"].CommandInstances.Add(new object[]{btnAddDB});
			CommandManager.Commands["AddUser"].CommandInstances.Add(new object[]{btnAdd});
			CommandManager.Commands["DeleteUser"].CommandInstances.Add(new object[]{btnRemove});
			CommandManager.Commands["Profile"].CommandInstances.Add(new object[]{btnCreateProfile});
		}

		/// <summary>
		/// Left empty, so the Browse button's enabled state is never changed by this command.
		/// </summary>
		private void UpdateCommandAddDatabase(Command cmd)
		{
		}

		/// <summary>
		/// Add is enabled only when an admin name, a user name and a password are filled in and a
		/// database user is picked in the combo. The database user's password may stay empty.
		/// </summary>
		private void UpdateCommandAddUser(Command cmd)
		{
			//if not empty then Enable else disabled
			cmd.Enabled = 
							   ((!tbDBAdminUserName.Text.Equals(""))
							   &&(!tbPELTERIAUserName.Text.Equals(""))
							   &&(!tbPELTERIAPassword.Text.Equals(""))
						       &&(cmbDBUserName.SelectedIndex > -1));		           	
		}

		/// <summary>
		/// Remove is enabled while at least one row of lvUsers is selected.
		/// </summary>
		private void UpdateCommandRemoveUser(Command cmd)
		{
			cmd.Enabled = (lvUsers.SelectedItems != null) && (lvUsers.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Fills the database user combo with the cache's users, which show through their own
		/// string form.
		/// </summary>
		private void InitializeUsersListBox(PELTERIAUser[] pelteriaUsersList)
		{
			// A null list leaves the combo as it was, while an empty array clears it.
			if (pelteriaUsersList == null)
			{
				return;
			}

			if ((cmbDBUserName.Items != null) && (cmbDBUserName.Items.Count > 0))
				cmbDBUserName.Items.Clear();

			for (int i = 0; i < pelteriaUsersList.Length; i++)
			{
				cmbDBUserName.Items.Add(pelteriaUsersList[i]);
			}
		}

		/// <summary>
		/// Adds database-step work in front of the base navigation: the database cache must load
		/// before the wizard moves on, because the next step lists that database's users.
		/// </summary>
		protected override void DoNext()
		{
			DTODBCache cache = null;
			string msgFilter = "";
			// The welcome branch only writes a debug line; moving on is left to base.DoNext.
			if (Controller.CurrentState.ID == (int)MultipleUsersWizardState.Welcome)
			{
				log.Debug("/InitActivitiesPanelControls");
			}		
			//if this is DBAccount stage: if database not exists then 
			//load DB cache, user acess testing, otherwise no cache load
			if (Controller.CurrentState.ID == (int)MultipleUsersWizardState.DbAccount)
			{
				PELTERIAUser[] users = null;
				// On failure the method returns before base.DoNext, so the wizard stays on the
				// database step and both admin fields get an error icon with the same text.
				if (!LoadDBCache())
				{
					if (errorMessageLoadDBCache.Equals(""))
						msgFilter = WinUIUtils.getResourceString("warn.settings.login.incorrect");
					else
						msgFilter = errorMessageLoadDBCache;

					FormValidator.ControlValidator fieldValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

					GlobalUtils.Message(msgFilter, System.Windows.Forms.MessageBoxIcon.Error);
								
					// Both fields are marked because a failed load can come from either the admin
					// name or the password.
					epDialogErrorProvider.SetError(tbDBAdminUserName, msgFilter);
					epDialogErrorProvider.SetError(tbDBAdminPassword, msgFilter);	
					return;	
				}
				else
				{
					epDialogErrorProvider.SetError(tbDBAdminUserName, "");
					epDialogErrorProvider.SetError(tbDBAdminPassword, "");				
				}

				//add this database info to Act! database list
				//otherwise automatically add the database to the database list box
				string databaseFileName = ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.DatabaseFileName;
				// The new database is added to the list only when its path is not already there.
				// Paths are compared without regard to case, so C:\Data\Sample.pad and
				// c:\data\SAMPLE.pad count as the same.
				if (!DatabaseExistInListBox(databaseFileName))
				{
					lbActDatabases.Items.Add(((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting);
					lbActDatabases.Enabled = true;
					lbActDatabases.Sorted = true;	
					lbActDatabases.SelectedItem = ((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting;
				}	
				
				// The list's selection wins over what RunLoadDBCacheThread stored. With an
				// existing entry for the same path, the listed settings object, with its saved
				// profiles and users, becomes CurrentDBSetting.
				if (lbActDatabases.SelectedItem != null)
				{
					((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting = (HHCDBSettings)lbActDatabases.SelectedItem;
				}

				// The cache is looked up through the list selection, which was set just above. The
				// combo then offers that database's users on the next step.
				cache = GetDatabaseCache();

				if (cache != null)
					users = cache.UserList;

				InitializeUsersListBox(users);

				// With at least one database listed, the panel switches to the wide layout so the
				// list fits to the left of the other controls.
				lbActDatabases.Visible = true;
				lblDatabaseName.Visible = true;
				int newX = 236;
				ChangeDBControlsLocation(newX);
				btnAddDB.Location = new System.Drawing.Point(472, 82);
				log.Debug("/InitActivitiesPanelControls");
			}		

			// Only reached on success, or in any state other than the database step.
			base.DoNext ();
		}

		//check if database is already for this handheldplus!
		private bool DatabaseExistInListBox(string databaseFileName)
		{
			MainController mainController = Controller.GetMainController();

			// Compares the path of every listed setting against the given path, ignoring case, and
			// returns true on the first match; an empty list gives false.
			for (int i = 0; i < lbActDatabases.Items.Count; i++)
			{
				string currentDatabasefileName = ((HHCDBSettings)lbActDatabases.Items[i]).DatabaseFileName;
				//names should be of format e.g. d:\act! contact devices\sample.pad = d:\act! contact
				//devices\SAMPLE.pad
				if (currentDatabasefileName.ToUpper().Equals(databaseFileName.ToUpper()))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns false, with the reason in errorMessageLoadDBCache, if showing the progress form
		/// or loading the cache throws. The work runs on the calling thread, so the dialog stays
		/// busy until it ends.
		/// </summary>
		private bool LoadDBCache()
		{
			try
			{
				string title = WinUIUtils.getResourceString("progressform.add.database");
				DisplayDBProgressForm(title);
				RunLoadDBCacheThread();
			}
			catch (Exception ex)
			{
				// The progress form is closed here on failure so that it does not stay open over
				// the error message DoNext shows next.
				ProgressForm.CloseForm();
				errorMessageLoadDBCache = ex.Message;
				log.Warn("LoadDBCache error: " + ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows a two-label progress form named after the database file, without folder or
		/// extension. For example, C:\Data\Sample.pad is shown as Sample.
		/// </summary>
		private void DisplayDBProgressForm(string title)
		{
			string initialMessage = "";

			// The typed or browsed path takes priority, and the list selection is used only when
			// the text box is empty. With both empty, the cast selection is null and reading its
			// file name throws.
			if (!tbDatabase.Text.Equals(""))
			{
				initialMessage = string.Format(WinUIUtils.getResourceString("loginform.database.name"), 
					Path.GetFileNameWithoutExtension(tbDatabase.Text));
			}
			else
			{
				initialMessage = string.Format(WinUIUtils.getResourceString("loginform.database.name"), 
					Path.GetFileNameWithoutExtension(((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName));
			}

			// Attaching the form as a subscriber lets the controller report progress to it while
			// the cache loads.
			ProgressForm.DisplayProgressForm(title, LayoutType.TwoLabels, initialMessage, false, "");	
			Controller.AttachSubscriber(ProgressForm.progressForm);
		}

		/// <summary>
		/// Loads the cache for the database typed on the database step and stores the resulting
		/// settings as CurrentDBSetting, filled with the lookup data that later steps need.
		/// </summary>
		private void RunLoadDBCacheThread()
		{
			HHCDBSettings dbSettings = null;

			// New settings are built from the three database fields, so a previously saved admin
			// name or password is not used unless those fields hold it.
			dbSettings = new HHCDBSettings(PELTERIAPluginMode.HandheldPlus);
			dbSettings.DatabaseFileName = tbDatabase.Text;
			dbSettings.AdminUserName = tbDBAdminUserName.Text;
			dbSettings.AdminPassword = new Password(tbDBAdminPassword.Text);

			// If this throws, CurrentDBSetting keeps its old value, and LoadDBCache reports the
			// failure.
			Controller.LoadDBCache(dbSettings);

			((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting = dbSettings;

			//create DBDATaCache for the given user and dbsetting
			MainController mainController = Controller.GetMainController();
			// The main controller holds the loaded cache under the database name. Its activity
			// types, priorities, currency, culture, processes and products are copied onto the
			// settings one by one.
			DTODBCache tempHHCDBCache = mainController.GetDBCache(dbSettings.CurrentDatabase);

			((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.ActivityTypeList = tempHHCDBCache.ActivityTypeList;
			((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.Priorities = tempHHCDBCache.Priorities;
			((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.CurrencyISO = tempHHCDBCache.CurrencyISO;
			((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.CultureInfoName = tempHHCDBCache.CultureInfoName;
			((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.ProcessList = tempHHCDBCache.ProcessList;
			((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.Products = tempHHCDBCache.Products;
			
		}

		/// <summary>
		/// The selected database becomes the result's CurrentDBSetting before the base class
		/// finishes the wizard.
		/// </summary>
		protected override void DoFinish()
		{
			DTOMultipleUsersWizardData userWizardData = (DTOMultipleUsersWizardData)Controller.Data;
			userWizardData.CurrentDBSetting = (HHCDBSettings)(lbActDatabases.SelectedItem);
			
			base.DoFinish ();
		}

		/// <summary>
		/// Shows the panel for the given step and sets the buttons for it. Outside wizard mode the
		/// Next button reads OK, since the dialog is used to edit settings.
		/// </summary>
		protected override void ActivateWizardView(int viewState)
		{
			// Back is disabled on the first two steps; from the database step there is no earlier
			// step that can be returned to here.
			if (viewState == (int) MultipleUsersWizardState.Welcome)
			{
				btnBack.Enabled = false;
				btnOKNext.Enabled = true;
				btnCreateProfile.Visible = false;
				btnOKNext.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("wizard.button.next");
				pnlWelcome.BringToFront();
			}
			else if (viewState == (int) MultipleUsersWizardState.DbAccount)
			{
				btnBack.Enabled = false;
				btnOKNext.Enabled = true;
				btnCreateProfile.Visible = false;

				// IsInWizardMode picks the button text on each step after the welcome.
				if (IsInWizardMode)
					btnOKNext.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("wizard.button.next");
				else
					btnOKNext.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("wizard.button.ok");

				pnlAddDatabase.BringToFront();
			}
			else if (viewState == (int)MultipleUsersWizardState.PelteriaAccount)
			{
				btnBack.Enabled = true;
				btnOKNext.Enabled = true;
				lblDBUserName.Enabled = true;
				cmbDBUserName.Enabled = true;
				btnCreateProfile.Visible = false;

				if (IsInWizardMode)
					btnOKNext.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("wizard.button.next");
				else
					btnOKNext.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("wizard.button.ok");

				pnlAddUsers.BringToFront();
			}
			else if (viewState == (int)MultipleUsersWizardState.Profiles)
			{
				btnBack.Enabled = true;
				btnOKNext.Enabled = true;

				if (IsInWizardMode)
				{
					btnOKNext.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("wizard.button.finish");
					btnCreateProfile.Enabled = false;
				}
				else
					btnOKNext.Text = Norreren.PELTERIA.Shared.Resources.ResourceMgr.getResourceString("wizard.button.ok");

				// LoadUsers runs before the grid panel is shown, so the grid lists exactly the
				// users now in lvUsers, including any added or removed after an earlier visit.
				LoadUsers();
				pnlProfile.BringToFront();
			}
			else
				GlobalUtils.Message("Unsupported MultipleUsersWizardState : " + viewState.ToString());
		}
		
		/// <summary>
		/// Fills the form from the wizard data. The admin name and password are set before
		/// InitDBAccountPanelControls, and selecting a saved database there overwrites them with
		/// that database's own admin details.
		/// </summary>
		protected override void InitializeView(object Data)
		{
			DTOMultipleUsersWizardData dtoUserWizardData = (DTOMultipleUsersWizardData)Data;

			tbDBAdminUserName.Text = dtoUserWizardData.DBAdminUserName;
			tbDBAdminPassword.Text = dtoUserWizardData.DBAdminPassword.getDecryptedText();

			// The database panel is set up first because the user panel reads CurrentDBSetting,
			// and list selection changes can replace the fields it fills.
			InitDBAccountPanelControls(dtoUserWizardData);
			InitPELTERIAAccountPanelControls(dtoUserWizardData);
		}

		/// <summary>
		/// Prefills the user fields when the current filter is a single PELTERIAUser. The register
		/// link shows only in wizard mode, and the delete checkbox follows the current database
		/// setting.
		/// </summary>
		private void InitPELTERIAAccountPanelControls(DTOMultipleUsersWizardData dtoUserWizardData)
		{
			log.Debug("InitPELTERIAAccountPanelInfo");

			// Any other filter type, or null, leaves the user fields empty.
			if (dtoUserWizardData.CurrentFilter is PELTERIAUser)
			{
				tbPELTERIAUserName.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).PELTERIAUserName;
				tbPELTERIAPassword.Text = ((PELTERIAUser)dtoUserWizardData.CurrentFilter).PELTERIAPassword.getDecryptedText();
			}	

			//if register account label visible in Wizard mode only
			if (IsInWizardMode)
				llblRegister.Visible = true;
			else
				llblRegister.Visible = false;

			if (dtoUserWizardData.CurrentDBSetting != null)
			{
				// This runs before OnForm_Load sets m_isFormInitialized, so the warning in
				// DeleteFromAct_CheckedChanged does not fire.
				cbDeleteFromAct.Checked = dtoUserWizardData.CurrentDBSetting.DeleteFromDB;
			}
			
			log.Debug("/InitPELTERIAAccountPanelInfo");
		}
		
		/// <summary>
		/// Text the base class shows when the wizard is cancelled.
		/// </summary>
		protected override string WizardAbortedWarningMessage
		{
			get
			{
				return WinUIUtils.getResourceString("muserwizard.aborted");
			}
		}
		protected override string DialogAbortedWarningMessage
		{
			get
			{
				return WinUIUtils.getResourceString("muserwizard.setting.aborted");
			}
		}
		/// <summary>
		/// Builds the result from the grid rows. Each row becomes a PELTERIAUser added to
		/// CurrentDBSetting: with default settings when its DefaultSettings flag is set, otherwise
		/// with the sync profile whose name matches the row's Profile.
		/// </summary>
		protected override object GetWizardData()
		{
			string dbAdminUserName = tbDBAdminUserName.Text;
			Password dbAdminPassword = new Password(tbDBAdminPassword.Text);

			DTOMultipleUsersWizardData currentWizardData = (DTOMultipleUsersWizardData)Controller.Data;

			// Rows are processed in grid order; an empty grid adds no users and returns the data
			// unchanged.
			for (int i = 0; i < dtoUserProfileInfoList.Length; i++)
			{
				DTOUserProfileInfo dtoUserProfileInfo = dtoUserProfileInfoList[i];
				ISyncFilter profile = null;

				// A new PELTERIAUser only marks "default settings" for the type check below. With
				// default settings no profile name is matched.
				if(dtoUserProfileInfo.DefaultSettings)
				{
					profile = new PELTERIAUser();
				}
				// The loop does not stop at a match, so if two profiles share a name the later one
				// in the list is used.
				for (int j = 0; j < currentWizardData.CurrentDBSetting.SyncProfilesList.Count; j++)
				{
					if (dtoUserProfileInfo.Profile == currentWizardData.CurrentDBSetting.SyncProfilesList[j].Name && !dtoUserProfileInfo.DefaultSettings)
					{
						profile = currentWizardData.CurrentDBSetting.SyncProfilesList[j];
					}
				}

				// A PELTERIAUser here marks the default-settings case. Outside wizard mode the
				// marker object is added directly to the selected database's settings, and the
				// delete flag is copied as well.
				if (profile is PELTERIAUser)
				{
					if (IsInWizardMode)
					{
						PELTERIAUser newPELTERIAUser = CreatePELTERIAUser(dtoUserProfileInfo);
						currentWizardData.CurrentDBSetting.AddPELTERIAUser(newPELTERIAUser);
					}
					else
					{
						// Outside wizard mode CurrentDBSetting is first switched to the database
						// selected in the list.
						currentWizardData.CurrentDBSetting = (HHCDBSettings)(lbActDatabases.SelectedItem);
						currentWizardData.CurrentDBSetting.AddPELTERIAUser((PELTERIAUser)profile);
						currentWizardData.CurrentDBSetting.DeleteFromDB = (cbDeleteFromAct.Checked);
					}
				}
				else
				{
					// A matched sync profile only adds a user in wizard mode; outside it, rows
					// with a profile change nothing here.
					if (IsInWizardMode)
					{
						PELTERIAUser newPELTERIAUser = CreatePELTERIAUser((SyncProfile)profile, dtoUserProfileInfo);
						currentWizardData.CurrentDBSetting.AddPELTERIAUser(newPELTERIAUser);
						currentWizardData.CurrentDBSetting.DeleteFromDB = (cbDeleteFromAct.Checked);
					}
				}
			}
			return currentWizardData;
		}

		/// <summary>
		/// Builds a user whose sync settings come from a saved profile. Identity and credentials
		/// come from the grid row and from the cache entry of the same database user name.
		/// </summary>
		private PELTERIAUser CreatePELTERIAUser(SyncProfile profile, DTOUserProfileInfo userData)
		{
			PELTERIAUser pelteriaUser = new PELTERIAUser();
			// The cache user supplies the database ID and full name. The lookup ignores case, so a
			// row for JSMITH finds jsmith.
			PELTERIAUser tempPELTERIAUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, userData.DBUserName);

			pelteriaUser.ID = tempPELTERIAUser.ID;
			pelteriaUser.FullName = tempPELTERIAUser.FullName;
			pelteriaUser.PELTERIAUserName = userData.PELTERIAUserName;
			pelteriaUser.PELTERIAPassword = new Password( userData.PELTERIAPassword);
			pelteriaUser.UseProfile = true;
			// UseProfile with the profile's ID links the user to that profile. The settings copied
			// below are the values the profile has right now.
			pelteriaUser.SyncProfileID = profile.ID;

			pelteriaUser.DBUserName = userData.DBUserName;
			pelteriaUser.DBPassword = new Password( userData.DBPassword);
			pelteriaUser.SyncPrivateContacts = userData.PrivateData;
			pelteriaUser.SyncSecondaryContacts = userData.SecondaryContacts;
			pelteriaUser.SyncClearedActivities = userData.SyncClearedActivities;
			pelteriaUser.OneWaySync = userData.OneWaySync;
			pelteriaUser.AllowExport = userData.AllowExport;
			pelteriaUser.AllowImport = userData.AllowImport;
			pelteriaUser.AllowCalendarExport = userData.AllowCalendarExport;
            pelteriaUser.AllowSendAllData = userData.AllowSendAllData;
			
			// Scalar settings and array references are assigned as they are; only the field map
			// lists go through FieldMapUtil clone calls.
			pelteriaUser.SyncAllContacts = profile.SyncAllContacts;
			
			pelteriaUser.GroupsToSyncGUIDs = profile.GroupsToSyncGUIDs;
			pelteriaUser.GroupForNewContactsGUID = profile.GroupForNewContactsGUID;
			pelteriaUser.SyncActivities = profile.SyncActivities;
			pelteriaUser.SyncActivitiesFor = profile.SyncActivitiesFor;
			pelteriaUser.SyncActivitiesStarting = profile.SyncActivitiesStarting;
			pelteriaUser.SyncActivitiesEnding = profile.SyncActivitiesEnding;
			pelteriaUser.NumberHToSync = profile.NumberHToSync;
			pelteriaUser.NumberNToSync = profile.NumberNToSync;
			
			pelteriaUser.ActivityTypesToSync = profile.ActivityTypesToSync;
			pelteriaUser.NHTypesToSync = profile.NHTypesToSync;
			
			pelteriaUser.AlwaysSyncContactsCreatedByPELTERIA = profile.AlwaysSyncContactsCreatedByPELTERIA;
			
			pelteriaUser.FilterActivitiesStartDate = profile.FilterActivitiesStartDate;
			pelteriaUser.FilterByActivitesStartDate = profile.FilterByActivitesStartDate;
			pelteriaUser.FilterByOpenActivites = profile.FilterByOpenActivites;
			
			pelteriaUser.UserInfoList = profile.UserInfoList;
			pelteriaUser.AccountTypeName = profile.AccountTypeName;
			pelteriaUser.SecurityPurchased = profile.SecurityPurchased;
			pelteriaUser.PELTERIAPlusType = profile.PELTERIAPlusType;

			// The four field map lists go through FieldMapUtil clone calls, one for each list.
			pelteriaUser.FieldInfoList = FieldMapUtil.CloneFieldInfoList(profile.FieldInfoList);
			pelteriaUser.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(profile.DTOFieldInfoList);

			pelteriaUser.ProcessesToSync = profile.ProcessesToSync;
			pelteriaUser.StatusesToSync = profile.StatusesToSync;
			pelteriaUser.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(profile.OpportunityFieldInfoList);
			pelteriaUser.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(profile.DTOOpportunityFieldInfoList);

			pelteriaUser.OpportunityUserInfoList = profile.OpportunityUserInfoList;

			return pelteriaUser;
		}

		/// <summary>
		/// Builds a user with default settings, without a profile. Account limits decide whether
		/// all contacts sync, and field maps come from the cache or are created by the main
		/// controller when none are found.
		/// </summary>
		private PELTERIAUser CreatePELTERIAUser(DTOUserProfileInfo userData)
		{
			PELTERIAUser pelteriaUser = new PELTERIAUser();
			PELTERIAUser tempPELTERIAUser = GetPELTERIAUserFromCache(GetDatabaseCache().UserList, userData.DBUserName);

			pelteriaUser.ID = tempPELTERIAUser.ID;
			pelteriaUser.FullName = tempPELTERIAUser.FullName;
			pelteriaUser.PELTERIAUserName = userData.PELTERIAUserName;
			pelteriaUser.PELTERIAPassword = new Password( userData.PELTERIAPassword);
			// UseProfile false marks the user as not tied to any saved profile.
			pelteriaUser.UseProfile = false;

			pelteriaUser.DBUserName = userData.DBUserName;
			pelteriaUser.DBPassword = new Password(userData.DBPassword);
			pelteriaUser.SyncPrivateContacts = userData.PrivateData;
			pelteriaUser.SyncSecondaryContacts = userData.SecondaryContacts;
			pelteriaUser.SyncClearedActivities = userData.SyncClearedActivities;
			pelteriaUser.OneWaySync = userData.OneWaySync;
			pelteriaUser.AllowExport = userData.AllowExport;
			pelteriaUser.AllowImport = userData.AllowImport;
			pelteriaUser.AllowCalendarExport = userData.AllowCalendarExport;
            pelteriaUser.AllowSendAllData = userData.AllowSendAllData;

			DTODBCache cache = GetDatabaseCache();
			
			pelteriaUser.AccountTypeName = userData.AccountTypeName;
			pelteriaUser.SecurityPurchased = userData.SecurityPurchased;
			pelteriaUser.PELTERIAPlusType = userData.PELTERIAPlusType;

			// A worked case: with no extra plan the limit is 15000. A database of 12000 contacts
			// passes 15000 >= 12000 and SyncAllContacts is set; one of 20000 does not, and the
			// flag keeps the value PELTERIAUser has when first built.
			int maxContacts = GetMaxContactsNo(pelteriaUser.AccountTypeName, pelteriaUser.PELTERIAPlusType);
			if (maxContacts >= cache.DBContactsNumber)
			{
				pelteriaUser.SyncAllContacts = true;
			}
			
			// Fills field maps, default activity and history types, groups, processes and statuses
			// from the cache before the check below.
			SetFieldInfoList(pelteriaUser);

			// If no field map was found, the main controller is asked to create field data for
			// this database user. The lists are then read from the cache user fetched at the
			// start, after that call and not before it.
			if (pelteriaUser.FieldInfoList == null || pelteriaUser.FieldInfoList.Length == 0)
			{
				MainController mainController = Controller.GetMainController();
				//update the synced database if the selected field in profile editor is empty
				mainController.CreateFieldInfoListDataForUser((HHCDBSettings)lbActDatabases.SelectedItem,pelteriaUser.DBUserName,pelteriaUser.DBPassword.getDecryptedText(), cache, false, pelteriaUser.AccountTypeName);	
				pelteriaUser.FieldInfoList = tempPELTERIAUser.FieldInfoList;
				pelteriaUser.DTOFieldInfoList = tempPELTERIAUser.DTOFieldInfoList;
			}

			return pelteriaUser;
		}

		/// <summary>
		/// Returns the most contacts a user may sync, depending on the extra contact allowance in
		/// pelteriaPlusType.
		/// </summary>
		private int GetMaxContactsNo(AccountTypeName accTypeName, PELTERIAPlusType pelteriaPlusType)
		{
			//check if the database allows the number of
			//contact rows in the "cache"
			int plus = 0;

			//maxcontactsonhandheldPlus can change as number of sync contacts changes
			if (pelteriaPlusType == PELTERIAPlusType.PELTERIAPlus15K)
			{
				// Only the two named plus types raise the limit; any other value leaves plus at 0.
				plus = 15000;
			}
			else if (pelteriaPlusType == PELTERIAPlusType.PELTERIAPlus30K)
			{
				plus = 30000;
			}

            // The limit is the base of 15000 plus the extra allowance for the plan. For example,
            // none gives 15000, PELTERIAPlus15K gives 30000 and PELTERIAPlus30K gives 45000.
            int maxContacts = 15000 + plus;
			return maxContacts;

		}

		/// <summary>
		/// True for the six listed account types and false for all others.
		/// </summary>
		private bool IsPELTERIAUserAccountNative(PELTERIAUser pelteriaUser)
		{
			if (pelteriaUser.AccountTypeName == AccountTypeName.HANDHELDPLUS ||
				pelteriaUser.AccountTypeName == AccountTypeName.GOLD ||
				pelteriaUser.AccountTypeName == AccountTypeName.OUTLOOK ||
				pelteriaUser.AccountTypeName == AccountTypeName.PALM ||
                pelteriaUser.AccountTypeName == AccountTypeName.GOOGLE_STARTER ||
                pelteriaUser.AccountTypeName == AccountTypeName.GOOGLE_STANDARD)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fills the sync settings of a new user that has no field map yet, using the cache of the
		/// current database. A user that already has a FieldInfoList, or a null user, is left
		/// unchanged.
		/// </summary>
		private void SetFieldInfoList(PELTERIAUser newPELTERIAUser)
		{
			DTOMultipleUsersWizardData wizardData = (DTOMultipleUsersWizardData)Controller.Data;
			//if the user has no field info list, copy the lists of the same database user from the cache
			if(newPELTERIAUser!= null)
			{
				PELTERIAFieldInfo[] fieldInfoList = newPELTERIAUser.FieldInfoList;
				DTOFieldInfo[] dtoFieldInfoList = newPELTERIAUser.DTOFieldInfoList;
				PELTERIAOpportunityFieldInfo[] opporFieldInfoList = newPELTERIAUser.OpportunityFieldInfoList;
				DTOOpportunityFieldInfo[] dtoOpporFieldInfoList = newPELTERIAUser.DTOOpportunityFieldInfoList;
			
				// All of the defaults below are applied only in this case, and only when a cache
				// is available.
				if (fieldInfoList == null)
				{
					DTODBCache pelteriaDBCache = GetDatabaseCache();
					if (pelteriaDBCache != null)
					{
						// The first cache user whose database name matches, ignoring case,
						// supplies all four lists. Setting i to the length ends the loop after
						// that match.
						for (int i = 0; i < pelteriaDBCache.UserList.Length; i++)
						{
							if (pelteriaDBCache.UserList[i].DBUserName.ToUpper() == newPELTERIAUser.DBUserName.ToUpper())
							{
								fieldInfoList = pelteriaDBCache.UserList[i].FieldInfoList;
								dtoFieldInfoList = pelteriaDBCache.UserList[i].DTOFieldInfoList;
								opporFieldInfoList = pelteriaDBCache.UserList[i].OpportunityFieldInfoList;
								dtoOpporFieldInfoList = pelteriaDBCache.UserList[i].DTOOpportunityFieldInfoList;
								i = pelteriaDBCache.UserList.Length;
							}
						}

						// Each pair of lists is filled only when its DTO list is empty, so a list
						// the user already has is kept. The copies come from FieldMapUtil clone
						// calls.
						if (newPELTERIAUser.DTOFieldInfoList == null)
						{
							newPELTERIAUser.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(dtoFieldInfoList);
							newPELTERIAUser.FieldInfoList = FieldMapUtil.CloneFieldInfoList(fieldInfoList);
						}
						if (newPELTERIAUser.DTOOpportunityFieldInfoList == null)
						{
							newPELTERIAUser.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(dtoOpporFieldInfoList);
							newPELTERIAUser.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(opporFieldInfoList);
						}

						//set the activity types to default
						ArrayList tempList = new ArrayList();
						// Only activity types the cache reports as default types are kept. The
						// note-history list below is filtered the same way.
						for (int i = 0; i < pelteriaDBCache.ActivityTypeList.Length; i++)
						{
							if (pelteriaDBCache.ActivityTypeList[i].IsDefaultType(pelteriaDBCache.ActivityTypeList[i].ActivityTypeId))
							{
								tempList.Add(pelteriaDBCache.ActivityTypeList[i]);
							}
						}
						newPELTERIAUser.ActivityTypesToSync = (PELTERIAActivityType[])tempList.ToArray(typeof(PELTERIAActivityType));
						tempList = new ArrayList();
						//set the note history types to default
						for (int i = 0; i < pelteriaDBCache.NHTypeList.Length; i++)
						{
							if (pelteriaDBCache.NHTypeList[i].IsDefaultType(pelteriaDBCache.NHTypeList[i].NHistoryTypeId))
							{
								tempList.Add(pelteriaDBCache.NHTypeList[i]);
							}
						}
						newPELTERIAUser.NHTypesToSync = (PELTERIANoteHistoryType[])tempList.ToArray(typeof(PELTERIANoteHistoryType));

						// The user syncs only the group that new contacts go into, and every
						// process in the cache. Only statuses named Open are kept.
						newPELTERIAUser.GroupsToSyncGUIDs = new String[]{newPELTERIAUser.GroupForNewContactsGUID};

						newPELTERIAUser.ProcessesToSync = pelteriaDBCache.ProcessList;
						newPELTERIAUser.StatusesToSync = new String[]{"Open"};
					}
				}
			}
		}
		/// <summary>
		/// Full validation for the given step, with messages and error icons. Only the database
		/// step checks anything; the other steps use helpers that always return true.
		/// </summary>
		protected override bool ValidateCurrentViewData(int viewState)
		{
			if (viewState == (int)MultipleUsersWizardState.DbAccount)
				return ValidateDBAccountData();
			else if (viewState == (int)MultipleUsersWizardState.PelteriaAccount)
				return ValidateUsersData();
			else if (viewState == (int)MultipleUsersWizardState.Profiles)
				return ValidateProfilesData();

			return true;
		}

		/// <summary>
		/// Returns false if the user name is empty or, in wizard mode, if any saved user of any
		/// database already has it, ignoring case. Otherwise it returns true, after warning about
		/// other sync software for some account types.
		/// </summary>
		private bool ValidatePELTERIAUserAccount()
		{
			if (tbPELTERIAUserName.Text.Equals(""))
			{
				return false;
			}
			// Outside wizard mode, saved names are not checked for duplicates.
			if (!IsInWizardMode)
				return true;
			MainController mainController = Controller.GetMainController();
			HHCDBSettings[] dbSettingsArray = mainController.ConfigurationManager.DBSettingsList;
			// Every configured database and every user in it is checked, so a name used in another
			// database also counts as taken.
			foreach (HHCDBSettings dbSettings in dbSettingsArray)
			{
				for (int i = 0; i < dbSettings.UserList.Length; i++)
				{
					PELTERIAUser user = (PELTERIAUser) dbSettings.UserList[i];
					if (user.PELTERIAUserName.ToUpper().Equals(tbPELTERIAUserName.Text.ToUpper()))
					{
						return false;
					}
				}
			}
			// m_accountTypeName is the one just fetched, because ValidatePELTERIAAccountData calls
			// TestInternetConnection before this method. The warning is advice only and does not
			// change the result.
			if ((m_accountTypeName != AccountTypeName.TRIAL)
				&& (m_accountTypeName != AccountTypeName.SINGLEUSER)
				&& (m_accountTypeName != AccountTypeName.HandheldPlusMUP)
				&& (m_accountTypeName != AccountTypeName.SINGLEUSERMUP)
				&& (m_accountTypeName != AccountTypeName.Outlook)
				&& (m_accountTypeName != AccountTypeName.GOOGLE_STARTER_MUP)
                && (m_accountTypeName != AccountTypeName.GOOGLE_STANDARD_MUP))
				GlobalUtils.Message("If you are currently using any other synchronization products, we \n" +
					"recommend turning them off before using Handheld Contact.\n\n" +
					"Failure to do so may duplicate or damage your information.",MessageBoxIcon.Warning);
			return true;
		}
		
		/// <summary>
		/// Checks the user name and password against the configured server and returns whether the
		/// login test passed. After a pass it also fetches the account type, security flag and plus
		/// type into the fields later used for new users.
		/// </summary>
		private bool TestInternetConnection(string userName, string pwd)
		{
			bool connectionSuccess = false;
			bool connectionErrored = false;
			string connectionErrorMessage = "";
			PELTERIAHttpManager pelteriaHttpMananger = null;

			try
			{
				string title = WinUIUtils.getResourceString("userwizard.testconnection.pb") + tbPELTERIAUserName.Text;
				DisplayProgressForm(title);
				Cursor.Current = Cursors.WaitCursor;
				pelteriaHttpMananger = new PELTERIAHttpManager();
				
				//check the proxy settings from the conf file..if false, set it to null
				//and use the ieproxy settings.
				MainController mainController = Controller.GetMainController();
				PELTERIAAppSettingsMUP appSettingsMup = (PELTERIAAppSettingsMUP)(mainController.ConfigurationManager.AppSettings);
				ProxySettings proxySettings = (ProxySettings)appSettingsMup.Proxy;

				// The proxy is a static setting on PELTERIAHttpManager. An enabled proxy from the
				// settings is used, a disabled one clears it, and missing proxy settings leave
				// whatever was set before.
				if (proxySettings != null)
				{
					if (proxySettings.Enabled)
						PELTERIAHttpManager.ProxySetting = proxySettings;
					else
						PELTERIAHttpManager.ProxySetting = null;
				}
				
				// A false result without an exception means the login was refused. The method then
				// returns false without showing a message here.
				if (pelteriaHttpMananger.TestLoginRequest(mainController.ConfigurationManager.AppSettings.PELTERIAServer, userName, pwd))
				{
					connectionSuccess = true;
					DTOAccountStatusResponse dtoAccountStatusResponse = new DTOAccountStatusResponse();
					// A failed status request is only logged. The login still counts as passed,
					// and the account fields keep their previous values.
					try
					{
						dtoAccountStatusResponse = pelteriaHttpMananger.AccountStatusRequest(mainController.ConfigurationManager.AppSettings.PELTERIAServer,
						userName, pwd);
						if (dtoAccountStatusResponse != null)
						{
							m_accountTypeName = dtoAccountStatusResponse.PELTERIAAccountTypeName;
							m_securityPurchased = dtoAccountStatusResponse.SecurityPurchased;
							m_pelteriaPlusType = dtoAccountStatusResponse.PELTERIAPlusType;
						}
					}
					catch (Exception exAccountStatusResponse)
					{
						log.Error("Error - testInternetConnection AccountStatusResponse error: " + exAccountStatusResponse.Message, exAccountStatusResponse);
					}
				}
			}
			catch(System.Exception ex)
			{
				// The error text is kept for ValidatePELTERIAAccountData and shown in the finally
				// block once the progress form has closed.
				connectionErrorMessage = WinUIUtils.getResourceString("userwizard.testconnection.error") + ex.Message;
				m_pelteriaConnectionErrorMessage = connectionErrorMessage;
				connectionErrored = true;
				log.Error("Error - testInternetConnection: " + ex.Message, ex);
			}
			finally
			{
				// Closes the progress form and restores the cursor after both success and failure,
				// before any message is shown.
				ProgressForm.CloseForm();

				if (connectionErrored)
				{
					GlobalUtils.Message(connectionErrorMessage, MessageBoxIcon.Warning);
				}
				Cursor.Current = Cursors.Default;
				pelteriaHttpMananger = null;
			}

			return connectionSuccess;
		}
		/// <summary>
		/// Full check before a user is added to the list: the online login, the name's uniqueness
		/// and the database login. Each result is stored in a control's Tag, where the IsDataValid
		/// validators read it, so every field gets its own error icon.
		/// </summary>
		private bool ValidatePELTERIAAccountData()
		{
			FormValidator.ControlValidator passwordValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

			//tb pelteria account test internet connection
			//if connection fails,hhcpassword has to be verified and modified
			FormValidator.ControlValidator pelteriaConnection = new FormValidator.ControlValidator(FormValidator.IsDataValid);
			FormValidator.ControlValidator dbConnection = new FormValidator.ControlValidator(FormValidator.IsDataValid);

			// The Tag holds the result of the online login check. The pelteriaConnection validator
			// reads it back from this control through IsDataValid.
			tbPELTERIAPassword.Tag = TestInternetConnection(tbPELTERIAUserName.Text, tbPELTERIAPassword.Text);

			//this control works as a delegate to the tbhhcpassword.tag, when datavalidator is validating this control
			//then it validates the hhcpassword.tag value and returns the result from hhcpassword.tag
			FormValidator.ControlValidator pelteriaValidator = new FormValidator.ControlValidator(FormValidator.IsDataValid);

			// Despite the variable name, true means the name is filled in and free.
			bool isPELTERIAUserExist = ValidatePELTERIAUserAccount();

			string databaseFileName = ((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName;

			// When the online login fails, the database login is not tried, and its Tag is set to
			// true so that only the online error is flagged.
			if (((bool)tbPELTERIAPassword.Tag) == false)
				tbDBPassword.Tag = true;
			else
				tbDBPassword.Tag = TestDatabaseConnection(cmbDBUserName.Text, tbDBPassword.Text, databaseFileName, m_accountTypeName);
			string warningMessage = "";

			if (isPELTERIAUserExist == false)
			{
				warningMessage = WinUIUtils.getResourceString("userwizard.validation.userexist");
			}
			// This check comes second, so an empty name replaces the "already used" text in
			// warningMessage.
			if (tbPELTERIAUserName.Text.Equals(""))
			{
				warningMessage = WinUIUtils.getResourceString("userwizard.validation.hhcuser");
			}

			// The Tag is true only when the name is filled in and is not already used by a saved
			// user. pelteriaValidator reads this value.
			tbPELTERIAUserName.Tag = ((isPELTERIAUserExist == true) && (!tbPELTERIAUserName.Text.Equals("")));
			
			// The single & evaluates all four checks, so every invalid field gets its error icon,
			// not just the first. tbPELTERIAPassword is checked twice: first for text, then for
			// the login result in its Tag.
			bool valid = ((FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAUserName, warningMessage, pelteriaValidator))
					  &(FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAPassword, WinUIUtils.getResourceString("userwizard.validation.hhcpasword"), passwordValidator))
					  &(FormValidator.FieldIsValid(epDialogErrorProvider, tbDBPassword, m_dbConnectionErrorMessage, dbConnection))
					  &(FormValidator.FieldIsValid(epDialogErrorProvider, tbPELTERIAPassword, m_pelteriaConnectionErrorMessage, pelteriaConnection)));

			// Only one message box is shown, picked in this order: duplicate name, empty name,
			// empty password, then the stored connection errors.
			if (!valid)
			{
				if (isPELTERIAUserExist == false)
				{	
					GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.userexist"), MessageBoxIcon.Warning);
				}
				else if (tbPELTERIAUserName.Text.Equals(""))
				{
					GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.hhcuser"), MessageBoxIcon.Warning);
				}
				else if (tbPELTERIAPassword.Text.Equals(""))
				{
					GlobalUtils.Message(WinUIUtils.getResourceString("userwizard.validation.hhcpasword"), MessageBoxIcon.Warning);
				}
				else
				{
					// The online error was already shown by TestInternetConnection, so here it is
					// only logged and cleared.
					if (m_pelteriaConnectionErrorMessage != "")
					{
						log.Warn("Connection error: " + m_pelteriaConnectionErrorMessage);
						m_pelteriaConnectionErrorMessage = "";
					}
					// The database error is shown here, then cleared.
					if (m_dbConnectionErrorMessage != "")
					{
						GlobalUtils.Message(m_dbConnectionErrorMessage);
						m_dbConnectionErrorMessage = "";
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// The user step counts as complete once at least one user is in the list.
		/// </summary>
		private bool ValidateAddUsers_next()
		{
			if (lvUsers.Items.Count > 0)
				return true;
			return false;
		}

		/// <summary>
		/// The profile step counts as complete when every row either uses default settings or names
		/// a profile; a row with an empty profile and no default blocks it.
		/// </summary>
		private bool ValidatesSyncProfiles_next()
		{ 
			for (int i = 0; i < dtoUserProfileInfoList.Length; i++)
			{
				if (dtoUserProfileInfoList[i].Profile == "" && !dtoUserProfileInfoList[i].DefaultSettings)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Checks that a database path and an admin name are entered. The single &amp; marks both
		/// fields, and the message box names the database first when both are missing.
		/// </summary>
		private bool ValidateDBAccountData()
		{
			string databaseFileName;

			if (lbActDatabases.SelectedItem != null)
				databaseFileName = ((HHCDBSettings)lbActDatabases.SelectedItem).DatabaseFileName;
			else
				databaseFileName = tbDatabase.Text;
			
			FormValidator.ControlValidator controlValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

			// The database check looks at tbDatabase's text, not at the list selection.
			bool valid = ((FormValidator.FieldIsValid(epDialogErrorProvider, tbDatabase, WinUIUtils.getResourceString("warn.database.cannot.empty"), controlValidator)) &
						  (FormValidator.FieldIsValid(epDialogErrorProvider, tbDBAdminUserName, WinUIUtils.getResourceString("warn.admin.cannot.empty"), controlValidator)));
		    
			if (!valid)
			{
				// With both fields empty, only the database message is shown, although both fields
				// get an icon.
				if (tbDatabase.Text == "")
				{
					GlobalUtils.Message(WinUIUtils.getResourceString("warn.database.cannot.empty"), MessageBoxIcon.Warning);
				}
				else
				{
					GlobalUtils.Message(WinUIUtils.getResourceString("warn.admin.cannot.empty"), MessageBoxIcon.Warning);
				}
			}  
			return valid;
		}

		/// <summary>
		/// Quiet version of the step checks, with no messages or icons. UpdateCommandOK uses it to
		/// enable Next as the fields change.
		/// </summary>
		private bool ValidateCurrentViewData_next(int viewState)
		{
			if (viewState == (int)MultipleUsersWizardState.DbAccount)
				return ValidateDBAccountData_next();
			else if (viewState == (int) MultipleUsersWizardState.PelteriaAccount)
				return ValidateAddUsers_next();
			else if (viewState == (int)MultipleUsersWizardState.Profiles)
				return ValidatesSyncProfiles_next();

			return true;
		}

		/// <summary>
		/// Same conditions as ValidateDBAccountData, calling the validator directly so that no
		/// error icon is set.
		/// </summary>
		private bool ValidateDBAccountData_next()
		{
			FormValidator.ControlValidator controlValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

			bool valid = ((controlValidator.Invoke(tbDatabase)) &
				(controlValidator.Invoke(tbDBAdminUserName)));

			return valid;	
		}

		private bool ValidateDatabaseData()
		{
			FormValidator.ControlValidator controlValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);
		
			return true;
		}

		private bool ValidateUsersData()
		{
			FormValidator.ControlValidator controlValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

			return true;
		}

		private bool ValidateProfilesData()
		{
			FormValidator.ControlValidator passwordValidator = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

			return true;
		}

		/// <summary>
		/// Builds the grid's table style before binding the empty row array, so the style's mapping
		/// name matches the bound list from the start. The state of the controls is set before the
		/// base load runs.
		/// </summary>
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			if (DesignMode)
			{
				return;
			}
			// The style maps by the name DTOUserProfileInfo[], the name the grid uses for the
			// bound array.
			CreateUserProfilesTableStyle();
				
			// The click handler is added here rather than in InitializeComponent; it runs the
			// checkbox toggle in OnProfiles_Click.
			dgUserProfiles.DataSource = dtoUserProfileInfoList;
			dgUserProfiles.Click+=new EventHandler(OnProfiles_Click);
			
			EnableDBControls();
			EnableUserControls();
			// m_isFormInitialized is set only after the base load and the tooltip setup, so
			// checkbox changes made while loading raise no warning.
			base.OnForm_Load (sender, e);

			SetFormTitle();
			InitializeDataGridToolTip();
			m_isFormInitialized = true;
		}

		/// <summary>
		/// Chooses between two layouts of the database panel. With no saved databases, the list and
		/// its label are hidden and the fields move left; otherwise the first database is selected
		/// if none is, and the list is shown.
		/// </summary>
		private void EnableDBControls()
		{
			int DB_PANEL_COLUMN_WIDTH_WIDE = 236;
			int DB_PANEL_COLUMN_WIDTH_NARROW = 125;

			//if there are no dbsettings rows - all the controls on the dbaccount panel
			//are visible(or usable)
			if (lbActDatabases.Items.Count >= 0)
			{
				SetDBControlsEnabled(true);

				// The narrow layout puts the field column at x 125 and the Browse button at x 369;
				// the wide layout below uses 236 and 472.
				if (lbActDatabases.Items.Count == 0)
				{
					lbActDatabases.Visible = false;
					lblDatabases.Visible = false;
					ChangeDBControlsLocation(DB_PANEL_COLUMN_WIDTH_NARROW);
					btnAddDB.Location = new System.Drawing.Point(369, 81);
				}
				else
				{
					//if no item selected, select the first item
					if (lbActDatabases.SelectedItem == null)
					{
						// Selecting index 0 raises SelectedValueChanged, which fills the path and
						// admin fields from that database.
						lbActDatabases.SelectedIndex = 0;
					}
					lbActDatabases.Visible = true;
					lblDatabases.Visible = true;
					ChangeDBControlsLocation(DB_PANEL_COLUMN_WIDTH_WIDE);
					btnAddDB.Location = new System.Drawing.Point(472, 81);
				}
			}
		}

		/// <summary>
		/// Moves the labels and fields of the database panel together to column x, keeping their
		/// fixed vertical positions.
		/// </summary>
		private void ChangeDBControlsLocation(int x)
		{
			lblDatabaseName.Location = new Point(x, 58);
			tbDatabase.Location = new Point(x, 82);
			lblDBAdminUserName.Location = new Point(x, 128);
			tbDBAdminUserName.Location = new Point(x, 153);
			lblDBAdminPassword.Location = new Point(x, 198);
			tbDBAdminPassword.Location = new Point(x, 221);
			llblAdminHelp.Location = new Point(x, 253);
		}

		/// <summary>
		/// The admin password box is enabled only while an admin name is entered, whatever the
		/// value of the enabled argument.
		/// </summary>
		private void SetDBControlsEnabled(bool enabled)
		{
			tbDBAdminUserName.Enabled = enabled;
			
			//if db username is empty! dbpassword cannot be filled in
			if (tbDBAdminUserName.Text.Equals(""))
				tbDBAdminPassword.Enabled = false;
			else
				tbDBAdminPassword.Enabled = true;
		}

		/// <summary>
		/// The database password box and the user controls are enabled only after a database user
		/// is picked in the combo.
		/// </summary>
		private void EnableUserControls()
		{
			if (cmbDBUserName.SelectedIndex < 0)
			{
				tbDBPassword.Enabled = false;
				SetUserControlsEnabled(false);
				return;
			}

			tbDBPassword.Enabled = true;

			SetUserControlsEnabled(true);
		}

		#region databases

		/// <summary>
		/// Like DatabaseExistInListBox, but checks the main controller's saved settings instead of
		/// the list box, comparing paths without regard to case.
		/// </summary>
		private bool DatabaseExist(string databaseFileName)
		{
			string currentDatabasefileName;

			MainController mainController = Controller.GetMainController();
			ArrayList dbSettingList = mainController.GetDBSettings();

			for (int i = 0; i<dbSettingList.Count; i++)
			{
				//names should be of format e.g. d:\act! contact devices\sample.pad =
				//d:\act! contact devices\SAMPLE.pad
				currentDatabasefileName = ((HHCDBSettings)dbSettingList[i]).DatabaseFileName;

				if (currentDatabasefileName.ToUpper().Equals(databaseFileName.ToUpper()))
				{
					return true;
				}
			}
			return false;
		}
		#endregion databases

		#region users
		/// <summary>
		/// The user name follows the enabled argument. The password box and the retrieve-password
		/// link are enabled only when a user name is typed, and each label follows its field.
		/// </summary>
		private void SetUserControlsEnabled(bool enabled)
		{
			lblDBPassword.Enabled  = tbDBPassword.Enabled;

			tbPELTERIAUserName.Enabled = enabled;
			lblPELTERIAUserName.Enabled = tbPELTERIAUserName.Enabled;

			// The password and link depend on the name's text, even when the name box itself is
			// disabled.
			if (!tbPELTERIAUserName.Text.Equals(""))
			{
				tbPELTERIAPassword.Enabled = true;
				llblRetrievePassword.Enabled = true;
			}
			else
			{
				tbPELTERIAPassword.Enabled = false;
				llblRetrievePassword.Enabled = false;
			}

			lblPELTERIAPassword.Enabled = tbPELTERIAPassword.Enabled;
		}

		/// <summary>
		/// The four text handlers below recompute control states after each keystroke.
		/// </summary>
		private void OnPELTERIAUserName_TextChanged(object sender, EventArgs e)
		{
			EnableUserControls();
		}
		private void OnPELTERIAPassword_TextChanged(object sender, EventArgs e)
		{
			EnableUserControls();
		}
		private void OnDBAdminUserName_TextChanged(object sender, EventArgs e)
		{
			EnableDBControls();
		}
		private void OnDBAdminPassword_TextChanged(object sender, EventArgs e)
		{
			EnableDBControls();
		}
		#endregion users

		/// <summary>
		/// Opens the account registration page in the default browser. The page depends on whether
		/// the configured server matches either of two fixed addresses, which differ only in
		/// scheme.
		/// </summary>
		private void OnRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
            MainController mainController = Controller.GetMainController();
            PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;
            if (appSettings.PELTERIAServer.Equals("https://sync.partner-portal.example/PELTERIA2007/") || appSettings.PELTERIAServer.Equals("http://sync.partner-portal.example/PELTERIA2007/"))
            {
                GlobalUtils.ProcessStart("https://sync.partner-portal.example/?hccomputerapp");
            }
            else
            {
                GlobalUtils.ProcessStart("http://www.mobile-sync.example/createaccount.php?ut=t");
            }
		}

		/// <summary>
		/// Allow a single boolean value per users profile
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnProfiles_Click(object sender, EventArgs e)
		{
			log.Debug("onProfileClick");
			// The click position is converted to grid coordinates so the hit test finds the cell
			// under the mouse.
			Point MyPoint = dgUserProfiles.PointToClient(Control.MousePosition);
			DataGrid.HitTestInfo MyHit = dgUserProfiles.HitTest(MyPoint);
			BindingManagerBase BindingCollection = this.BindingContext[dgUserProfiles.DataSource, dgUserProfiles.DataMember];

			if (MyHit.Type == DataGrid.HitTestType.Cell)
			{
				object o;
				bool boolValue;

				// Only cells holding a bool are toggled. Clicks on text cells, or in the Profile
				// column, return without changes.
				o = dgUserProfiles[MyHit.Row, MyHit.Column];
				//no need to proceed if not boolean cell clicked
				if (o.GetType() != System.Type.GetType("System.Boolean"))
					return;

				boolValue = !Convert.ToBoolean(o);
				// Column 2 is DefaultSettings, the third column CreateUserProfilesTableStyle adds.
				// That position does not change, because the optional Profile column comes after
				// it.
				if (MyHit.Column == 2)
				{
					// Turning default settings on hides the profile combo and lets the wizard go
					// on; turning them off shows the combo with the first profile selected and
					// disables Next until a profile is chosen.
					if (boolValue == true)
					{
						btnOKNext.Enabled = true;
						btnCreateProfile.Enabled = false;
						ComboTextCol.ColumnComboBox.Visible = false;
						ComboTextCol.ColumnComboBox.SendToBack();
						ComboTextCol.SetDefaultSettingsText();
						WinUIUtils.IsDefault = true;
					}
					else
					{
						btnOKNext.Enabled = false;
						btnCreateProfile.Enabled = true;
						ComboTextCol.ColumnComboBox.Visible = true;
						ComboTextCol.ColumnComboBox.BringToFront();
						ComboTextCol.ColumnComboBox.Focus();
						if ((ComboTextCol.ColumnComboBox.Items != null)
							&& (ComboTextCol.ColumnComboBox.Items.Count > 0)) ComboTextCol.ColumnComboBox.SelectedIndex = 0;
						ComboTextCol.strComboBoxOldText = ComboTextCol.ColumnComboBox.Text;
						WinUIUtils.IsDefault = false;
					}
				}
				// The new value is written only after the buttons and combo are set, and for every
				// bool column, not only column 2.
				dgUserProfiles[MyHit.Row, MyHit.Column] = boolValue;
				// The cells to the right of the clicked cell are repainted so the row shows the
				// new value.
				RefreshRow(MyHit.Row, MyHit.Column);
			} // end of if (MyHit.Type == DataGrid.HitTestType.Cell)
			log.Debug("/onProfileClick");
		}

		/// <summary>
		/// Opens the profile editor for the selected database and its cache. On OK the grid style
		/// is rebuilt so that the combo lists the new profile, and the form is marked dirty.
		/// </summary>
		private void OnCommandCreateProfile(Command cmd)
		{
			MainController mainController = Controller.GetMainController();

			ProfileEditorForm profileEditorForm = new ProfileEditorForm(
				(HHCDBSettings)lbActDatabases.SelectedItem,
				mainController.GetDBCache(((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase),
				mainController);

			DialogResult profileResult = profileEditorForm.ShowDialog();

			// The editor is disposed whatever the result, since it was shown modally and is not
			// used again.
			if (profileResult == DialogResult.OK)
			{
				CreateUserProfilesTableStyle();
				IsFormDirty = true;
			}
			profileEditorForm.Dispose();
		}
		/// <summary>
		/// Enables Create profile as soon as any row is not on default settings. It never disables
		/// the button, so that is left to the toggle handlers.
		/// </summary>
		private void UpdateCommandCreateProfile(Command cmd)
		{
			for (int row = 0; row < ((DtoSyncProfilesInfo[])dgUserProfiles.DataSource).Length; row++)
			{
				DtoSyncProfilesInfo profileInfo = ((DtoSyncProfilesInfo[])dgUserProfiles.DataSource)[row];

				// The scan stops at the first such row.
				if (profileInfo.DefaultSettings == false)
				{
					btnCreateProfile.Enabled = true;
					return;
				}
			}
		}

		/// <summary>
		/// Lets the user browse for a database file. The dialog opens in the folder of the last
		/// login if there was one, and a chosen file clears the admin name and password.
		/// </summary>
		private void OnCommandAddDatabase(Command cmd)
		{
			log.Debug("OnCommandAddDatabase");

			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.Title = "Act! Databases";
			fileDialog.Filter = "Act! Database files(*.pad)|*.pad";

			MainController mainController = Controller.GetMainController();
			DBLoginInfo dbLoginInfo = mainController.GetLastLoginInfo();

			if (dbLoginInfo != null)
			{
				// An empty last path leaves the dialog's default folder.
				if (dbLoginInfo.CurrentDBFileName != "")
					fileDialog.InitialDirectory = Path.GetDirectoryName(dbLoginInfo.CurrentDBFileName);
			}

			if(fileDialog.ShowDialog() == DialogResult.OK)
			{
				tbDatabase.Text = fileDialog.FileName;

				// Clearing the admin name fires its TextChanged handler, which disables the
				// password box until a new name is typed.
				tbDBAdminUserName.Text = "";
				tbDBAdminPassword.Text = "";
				
				tbDBAdminUserName.Focus();
				IsFormDirty = true;
			}
			log.Debug("/OnCommandAddDatabase");
		}

		/// <summary>
		/// Shows the user picker with no users and discards the result.
		/// </summary>
		private void OnCommandChangeDBAdmin(Command cmd)
		{
			SelectUserForm selectDBAdminForm = new SelectUserForm(null);
			selectDBAdminForm.ShowDialog();
			selectDBAdminForm.Dispose();
		}

		/// <summary>
		/// Adds the entered user only if no listed user has the same name and the full online and
		/// database checks pass. The fields are then cleared for the next entry.
		/// </summary>
		private void OnCommandAddUser(Command cmd)
		{
			//add to the list if the pelteria username entered is unique
			if (IsPELTERIAUnique(tbPELTERIAUserName.Text))
			{
				ListViewItem item = CreateUserListViewItem();
				lvUsers.Items.Add(item);
				ClearUserData();
				cmbDBUserName.Focus();
			}
		}

		/// <summary>
		/// Removes every selected user and puts the last one removed back into the input fields so
		/// it can be edited and added again. The sub-item order follows CreateUserListViewItem.
		/// </summary>
		private void OnCommandRemoveUser(Command cmd)
		{
			ListView.SelectedListViewItemCollection selItems = lvUsers.SelectedItems;
			ListViewItem item = new ListViewItem();
			
			if (lvUsers.SelectedItems.Count > 0)
			{
				foreach(ListViewItem it in lvUsers.SelectedItems)
				{
					item = it;
					lvUsers.Items.Remove(it);
				}
				// item starts as a new ListViewItem, so this is reached whenever something was
				// selected.
				if (item != null)
				{
					cmbDBUserName.Text = item.Text;
					tbDBPassword.Text = item.SubItems[2].Text;
					tbPELTERIAUserName.Text = item.SubItems[1].Text;
					tbPELTERIAPassword.Text = item.SubItems[3].Text;
				}
			}
		}

		/// <summary>
		/// Lets the user pick a database user from the cache. On OK with a selection, the admin
		/// name takes that user's name, and the current filter takes its ID and full name.
		/// </summary>
		private void OnCommandChangeUser(Command cmd)
		{
			DTODBCache cache = GetDatabaseCache();
			PELTERIAUser[] users = null;

			if (cache != null)
				users = cache.UserList;

			SelectUserForm selectUserForm = new SelectUserForm(users);
			DialogResult userSelectResult = selectUserForm.ShowDialog();

			if (userSelectResult == DialogResult.OK)
			{
				//if a user selected
				if (selectUserForm.SelectedUser != null)
				{
					tbDBAdminUserName.Text = selectUserForm.SelectedUser.DBUserName;
					// This needs CurrentFilter to be a PELTERIAUser; any other object makes the
					// cast in SetCurrentPELTERIAUserID throw.
					SetCurrentPELTERIAUserID(selectUserForm.SelectedUser.ID, selectUserForm.SelectedUser.FullName);
				}
				IsFormDirty = true;
			}
			selectUserForm.Dispose();
		}
		#region data grid tool tip
		/// <summary>
		/// No cell has a tooltip at the start, and the tip appears after 200 ms.
		/// </summary>
		private void InitializeDataGridToolTip()
		{
			hitRow = -1;
			hitColumn = -1;

			dataGridToolTip = new ToolTip();
			dataGridToolTip.InitialDelay = 200;
		}
		
		/// <summary>
		/// Shows a tooltip with the full text of a cell or column header that is wider than its
		/// column. For example, 140 pixels of text in a 110 pixel column gets a tip, and 90 pixels
		/// does not.
		/// </summary>
		private void DisplayDataGridToolTip(DataGrid dataGrid, Point hitPoint)
		{
			if (dataGrid.DataSource == null)
			{
				return;
			}
			
			DataGrid.HitTestInfo hitInfo = dataGrid.HitTest(hitPoint);
			BindingManagerBase bindingCollection = this.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
			

			Graphics graphics; 
			DataGridTableStyle tableStyle = null;
			DataGridColumnStyle columnStyle = null;

			string toolTipText = "";
			string cellText = "";

			//bindingCollection.Count does not represent the exact items in the grid
			if (hitInfo.Row >= bindingCollection.Count)
			{
				return;
			}

			graphics = dataGrid.CreateGraphics();

			if (hitInfo.Type == DataGrid.HitTestType.Cell ||
				hitInfo.Type == DataGrid.HitTestType.ColumnHeader)
			{
				// Staying in the cell that already has the tip does nothing, so the tip is not
				// reset on every mouse move.
				if (hitInfo.Row == hitRow && hitInfo.Column == hitColumn)
				{
					graphics.Dispose();
					return;
				}

				if (dataGridToolTip != null)
				{
					if (dataGridToolTip.Active)
					{
						dataGridToolTip.Active = false;
					}
				}

				// Uses the first table style, which is the only one because
				// CreateUserProfilesTableStyle removes the old style before adding a new one.
				tableStyle = dataGrid.TableStyles[0];
				columnStyle = tableStyle.GridColumnStyles[hitInfo.Column];

				if (hitInfo.Type == DataGrid.HitTestType.Cell)
				{
					cellText = dataGrid[hitInfo.Row, hitInfo.Column].ToString();

					int stringWidth;
					SizeF stringSize = graphics.MeasureString(cellText, dataGrid.Font);
					stringWidth = (int)stringSize.Width;

					// The text width is measured with the grid's font and compared to the column's
					// width in pixels.
					if (stringWidth > columnStyle.Width)
					{
						toolTipText = cellText;
					}
				}
				if (hitInfo.Type == DataGrid.HitTestType.ColumnHeader)
				{
					int headerWidth;
					headerWidth = (int)graphics.MeasureString(columnStyle.HeaderText, dataGrid.Font).Width;

					if (headerWidth > columnStyle.Width)
					{
						toolTipText = columnStyle.HeaderText;
					}
				}
				
				// The cell is remembered only when a tip is shown. Otherwise both indexes go back
				// to -1, so that cell is checked again on the next move.
				if (toolTipText != "")
				{
					hitRow = hitInfo.Row;
					hitColumn = hitInfo.Column;
					dataGridToolTip.SetToolTip(dataGrid, toolTipText);
					dataGridToolTip.Active = true;
				}
				else
				{
					hitRow = -1;
					hitColumn = -1;
				}
			}
			graphics.Dispose();
		}
		#endregion data grid tool tip

		#region helpers
		/// <summary>
		/// Builds the list row for the entered user. The columns are the database user, the user
		/// name, the database password, the user password and the account type; the two visible
		/// columns show the first two.
		/// </summary>
		private ListViewItem CreateUserListViewItem()
		{
			ListViewItem item = new ListViewItem(new string[]{cmbDBUserName.Text, tbPELTERIAUserName.Text, tbDBPassword.Text,tbPELTERIAPassword.Text, m_accountTypeName.ToString()});

			// The Tag holds the grid row for this user, with an empty profile name and the account
			// details from the last status request. LoadUsers later collects these Tags.
			item.Tag = new DtoSyncProfilesInfo(cmbDBUserName.Text, tbDBPassword.Text, tbPELTERIAUserName.Text,
				tbPELTERIAPassword.Text, "", true, false, false, true, m_accountTypeName, false, true, m_securityPurchased, true, m_pelteriaPlusType, true, true);
			return item;
		}

		/// <summary>
		/// Tries to log in to the database with the chosen user. On success it asks the main
		/// controller to create field map data for that user in the selected database.
		/// </summary>
		private bool TestDatabaseConnection(string dbUserName, string dbPwd, string dbName, AccountTypeName accType)
		{
			log.Debug("TestDatabaseConnection");
			string connecField = WinUIUtils.getResourceString("msg.test.login.failed");
			bool connectionSuccess = false;
			Cursor.Current = Cursors.WaitCursor;

			// An empty database path fails at once, with no progress form.
			if (dbName.Equals(""))
			{
				return false;
			}
			string title = string.Format(WinUIUtils.getResourceString("loginform.database.name"), 
				this.lbActDatabases.Text);
			DisplayProgressForm(title);
			MainController mainController = Controller.GetMainController();
			try
			{
				DTODBCache cache = GetDatabaseCache();

				DBLoginInfo dbLoginInfo = mainController.GetDBLoginInfo(dbName, dbUserName, dbPwd);
				
				if (dbLoginInfo != null)
				{
					connectionSuccess = true;
					// Field data is created only after a successful login, using the cache of the
					// selected database.
					mainController.CreateFieldInfoListDataForUser((HHCDBSettings)lbActDatabases.SelectedItem, dbUserName,dbPwd, cache, false, m_accountTypeName);
				}
			}
			catch (System.Exception ex)
			{
				connecField = ex.Message;
				log.Error("testDatabaseConnection error: " + ex.Message,ex);
			}
			finally
			{
				// The message is stored on every path: the generic login-failed text, or the
				// exception's message if one was thrown.
				m_dbConnectionErrorMessage = connecField;

				ProgressForm.CloseForm();
				
				Cursor.Current = Cursors.Default;
				log.Debug("/TestDatabaseConnection");
			}
			return connectionSuccess;
		}

		/// <summary>
		/// Shows a one-label progress form with a fixed title and the given message, and attaches
		/// it to the controller.
		/// </summary>
		private void DisplayProgressForm(string initialMessage)
		{
			string title = "Connecting...Please wait.";

			ProgressForm.DisplayProgressForm(title, LayoutType.OneLabel, initialMessage, false, "");	
			Controller.AttachSubscriber(ProgressForm.progressForm);
		}

		/// <summary>
		/// returns the cache of the selected database,
		/// or null if no database is selected in wizard mode
		/// </summary>
		/// <returns></returns>
		private DTODBCache GetDatabaseCache()
		{
			MainController mainController = Controller.GetMainController();
			
			// In wizard mode the cache follows the list selection, and it is null with nothing
			// selected. Otherwise it follows CurrentDBSetting.
			if (IsInWizardMode)
			{
				if (((HHCDBSettings)lbActDatabases.SelectedItem) != null)
				{
					return mainController.GetDBCache(
						((HHCDBSettings)lbActDatabases.SelectedItem).CurrentDatabase);
				}
				else
				{
					return null;
				}
			}
			else
			{
				return mainController.GetDBCache(((DTOMultipleUsersWizardData)Controller.Data).CurrentDBSetting.CurrentDatabase);
			}
		}

		/// <summary>
		/// Writes the ID and full name into the current filter, which must be a PELTERIAUser.
		/// </summary>
		private void SetCurrentPELTERIAUserID(string userId, string fullName)
		{
			((PELTERIAUser)(((DTOMultipleUsersWizardData)Controller.Data).CurrentFilter)).ID	= userId;
			((PELTERIAUser)(((DTOMultipleUsersWizardData)Controller.Data).CurrentFilter)).FullName = 
				fullName;
		}
		/// <summary>
		/// A null array gives the main controller's saved settings list; any other array is copied
		/// into a new ArrayList in the same order.
		/// </summary>
		private ArrayList GetDBSettingsAsArrayList(HHCDBSettings[] dbSettingsList)
		{
			ArrayList dbSettings = new ArrayList();
			MainController mainController = Controller.GetMainController();
			if (dbSettingsList == null)
			{
				return mainController.GetDBSettings();
			}
			for (int i = 0; i < dbSettingsList.Length; i++)
			{
				dbSettings.Add(dbSettingsList[i]);
			}
			return dbSettings;
		}

		/// <summary>
		/// Clears the user inputs after an add.
		/// </summary>
		private void ClearUserData()
		{
			tbPELTERIAUserName.Text = "";
			tbPELTERIAPassword.Text = "";
			// A SelectedIndex of -1 fires the combo's change handler, which disables the password
			// and user fields until another user is picked.
			cmbDBUserName.SelectedIndex = -1;
			
			tbDBPassword.Text = "";
		}
		/// <summary>
		/// First compares the name with the users already listed, then runs the full online and
		/// database checks.
		/// </summary>
		private bool IsPELTERIAUnique(string strPELTERIA)
		{
			// This comparison is exact and case-sensitive, while ValidatePELTERIAUserAccount
			// ignores case for saved users.
			foreach (ListViewItem lvi in lvUsers.Items)
			{
				if ( ((DtoSyncProfilesInfo)lvi.Tag).PELTERIAUserName == strPELTERIA)
				{
					return false;
				}
			}
			// Reached only for a name not yet listed. This is where the network and database
			// checks happen, with their progress forms.
			return ValidatePELTERIAAccountData();
		}

		/// <summary>
		/// Rebuilds the grid rows from the Tags of lvUsers, keeping the list's order, and rebinds
		/// the grid.
		/// </summary>
		private void LoadUsers()
		{
			int count = 0;
			dtoUserProfileInfoList = new DtoSyncProfilesInfo[lvUsers.Items.Count];
			foreach (ListViewItem lvi in lvUsers.Items)
			{
				dtoUserProfileInfoList[count] = (DtoSyncProfilesInfo)(lvi.Tag);
				count++;
			}
			dgUserProfiles.DataSource = dtoUserProfileInfoList;
		}

		/// <summary>
		/// Repaints a strip of the row from the right edge of the given cell across the grid's full
		/// width.
		/// </summary>
		private void RefreshRow(int row, int column)
		{
			Rectangle rect = dgUserProfiles.GetCellBounds(row, column);
			// The width is the whole grid width, larger than what is left of the row; the strip
			// still starts at the cell's right edge.
			rect = new Rectangle(rect.Right, rect.Top, dgUserProfiles.Width, rect.Height);
	        dgUserProfiles.Invalidate(rect);
		}

		/// <summary>
		/// construct the datagridtablestyle and then refresh the datagrid
		/// </summary>
		private void CreateUserProfilesTableStyle()
		{
			try
			{
				log.Debug("createUserProfilesTableStyle");
				// The old style is removed first, because the grid's TableStyles collection does
				// not accept two styles with the same mapping name.
				if (tsUserProfiles != null)
					if (dgUserProfiles.TableStyles.Contains(tsUserProfiles)) 
						dgUserProfiles.TableStyles.Remove(tsUserProfiles);
				int hWidth;

				// With the secondary-contacts column shown, the base width drops from 129 to 110
				// so that the extra column fits. Derived widths follow: for 110, the user name
				// column is 121, the narrow bool columns 72 and the wide ones 125.
				if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
				{
					hWidth = 110;
				}
				else
				{
					hWidth = 129;
				}

				tsUserProfiles = new DataGridTableStyle();
				// Must match the name of the bound array type for the grid to use this style.
				tsUserProfiles.MappingName = "DTOUserProfileInfo[]";
				tsUserProfiles.AlternatingBackColor = Color.LightGray;

				DataGridTextBoxColumn mappingNameCol = new DataGridTextBoxColumn();
				mappingNameCol.MappingName = "DBUserName";
				mappingNameCol.HeaderText = ResourceMgr.getResourceString("map.header.dbusername");
				mappingNameCol.Width = hWidth;
				mappingNameCol.ReadOnly = true;
				tsUserProfiles.GridColumnStyles.Add(mappingNameCol);

				mappingNameCol = new DataGridTextBoxColumn();
				mappingNameCol.MappingName = "PELTERIAUserName";
				mappingNameCol.HeaderText = ResourceMgr.getResourceString("map.header.hhcusername");
				mappingNameCol.Width = hWidth + 11;
				mappingNameCol.ReadOnly = true;
				tsUserProfiles.GridColumnStyles.Add(mappingNameCol);

				FormattableBooleanColumn defaultUserCol = new FormattableBooleanColumn();
				defaultUserCol.MappingName = "DefaultSettings";
				defaultUserCol.HeaderText = ResourceMgr.getResourceString("map.header.defaultsettings");
				// The DefaultSettings column reports its changes through BoolValueChanged, handled
				// by OnBoolDefaultSettingsCol_BoolValueChanged.
				defaultUserCol.Width = hWidth - 38;
				defaultUserCol.AllowNull = false;
				defaultUserCol.Alignment = HorizontalAlignment.Center;
				defaultUserCol.BoolValueChanged +=new BoolValueChangedEventHandler(OnBoolDefaultSettingsCol_BoolValueChanged);
				tsUserProfiles.GridColumnStyles.Add(defaultUserCol);

				// The combo column gets the wizard data; a change of profile in it enables Create
				// profile.
				ComboTextCol = new DataGridComboBoxColumn((DTOMultipleUsersWizardData)(Controller.Data));		
						
				ComboTextCol.DataGridComboBoxDataChanged+=new DataGridComboBoxDataChangedEventHandler(ComboTextCol_DataGridComboBoxDataChanged);
				ComboTextCol.MappingName = "Profile";
				ComboTextCol.HeaderText = ResourceMgr.getResourceString("map.header.profile");
				ComboTextCol.Width = hWidth;
				
				DTOMultipleUsersWizardData currentWizardData = ((DTOMultipleUsersWizardData)Controller.Data);

				//profiles can only be listed when a database is selected
				if (lbActDatabases.SelectedIndex >= 0)
				{
					// The combo lists the selected database's sync profiles by name, with none
					// selected at first.
					ComboTextCol.ColumnComboBox.DataSource = ((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList;
					ComboTextCol.ColumnComboBox.DisplayMember = "Name";
					ComboTextCol.ColumnComboBox.SelectedIndex = -1;
				}

				// The Profile column is added only when the selected database has at least one
				// profile, so with none the grid has no Profile column.
				if (lbActDatabases.SelectedIndex >= 0 &&
				    ((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList != null &&
				    ((HHCDBSettings)lbActDatabases.SelectedItem).SyncProfilesList.Count > 0)
					tsUserProfiles.GridColumnStyles.Add(ComboTextCol);	
				
				// Rows are made 4 pixels taller than the combo so it fits in a cell, even when the
				// Profile column is left out.
				tsUserProfiles.PreferredRowHeight = ComboTextCol.ColumnComboBox.Height + 4;	
				
				ComboTextCol.ColumnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				
				// The bool columns below are added in a fixed order. Only the secondary-contacts
				// column depends on configuration.
				FormattableBooleanColumn privateDataCol = new FormattableBooleanColumn();
				privateDataCol.MappingName = "PrivateData";
				privateDataCol.HeaderText = ResourceMgr.getResourceString("map.header.privatedata");
				privateDataCol.Width = hWidth - 38;
				privateDataCol.AllowNull = false;
				privateDataCol.Alignment = HorizontalAlignment.Center;
				tsUserProfiles.GridColumnStyles.Add(privateDataCol);
				
				
				FormattableBooleanColumn syncClearedActCol = new FormattableBooleanColumn();
				syncClearedActCol.MappingName = "SyncClearedActivities";
				syncClearedActCol.HeaderText = ResourceMgr.getResourceString("map.header.syncclearedactivities");
				syncClearedActCol.Width = hWidth + 15;
				syncClearedActCol.AllowNull = false;
				syncClearedActCol.Alignment = HorizontalAlignment.Center;
				tsUserProfiles.GridColumnStyles.Add(syncClearedActCol);


				// Shown only when the configuration enables syncing of secondary contacts; this is
				// the same check that chose hWidth.
				if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
				{
					FormattableBooleanColumn se = new FormattableBooleanColumn();
					se.MappingName = "SecondaryContacts";
					se.HeaderText = ResourceMgr.getResourceString("map.header.secondarycontacts");
					se.Width = hWidth - 38;
					se.AllowNull = false;
					se.Alignment = HorizontalAlignment.Center;
					tsUserProfiles.GridColumnStyles.Add(se);
				}

				FormattableBooleanColumn sync_onewaysync = new FormattableBooleanColumn();
				sync_onewaysync.MappingName = "OneWaySync";
				sync_onewaysync.HeaderText = "One way sync";
				sync_onewaysync.Width = hWidth + 15;
				sync_onewaysync.AllowNull = false;
				sync_onewaysync.Alignment = HorizontalAlignment.Center;
				tsUserProfiles.GridColumnStyles.Add(sync_onewaysync);

				FormattableBooleanColumn sync_allowexport = new FormattableBooleanColumn();
				sync_allowexport.MappingName = "AllowExport";
				sync_allowexport.HeaderText = "Allow contacts export on the phone";
				sync_allowexport.Width = hWidth + 15;
				sync_allowexport.AllowNull = false;
				sync_allowexport.Alignment = HorizontalAlignment.Center;
				tsUserProfiles.GridColumnStyles.Add(sync_allowexport);

				FormattableBooleanColumn sync_allowimport = new FormattableBooleanColumn();
				sync_allowimport.MappingName = "AllowImport";
				sync_allowimport.HeaderText = "Allow import contacts on the phone";
				sync_allowimport.Width = hWidth + 15;
				sync_allowimport.AllowNull = false;
				sync_allowimport.Alignment = HorizontalAlignment.Center;
				tsUserProfiles.GridColumnStyles.Add(sync_allowimport);

				FormattableBooleanColumn sync_allowcalendarexport = new FormattableBooleanColumn();
				sync_allowcalendarexport.MappingName = "AllowCalendarExport";
				sync_allowcalendarexport.HeaderText = "Allow activities export on the phone";
				sync_allowcalendarexport.Width = hWidth + 15;
				sync_allowcalendarexport.AllowNull = false;
				sync_allowcalendarexport.Alignment = HorizontalAlignment.Center;
				tsUserProfiles.GridColumnStyles.Add(sync_allowcalendarexport);
				
                FormattableBooleanColumn sync_allowsendalldata = new FormattableBooleanColumn();
                sync_allowsendalldata.MappingName = "AllowSendAllData";
                sync_allowsendalldata.HeaderText = "Allow request Send all data on the phone";
                sync_allowsendalldata.Width = hWidth + 15;
                sync_allowsendalldata.AllowNull = false;
                sync_allowsendalldata.Alignment = HorizontalAlignment.Center;
                tsUserProfiles.GridColumnStyles.Add(sync_allowsendalldata);

				// The new style is added only after all its columns are in place.
				dgUserProfiles.TableStyles.Add(tsUserProfiles);
				log.Debug("/createUserProfilesTableStyle");
			}
			catch (System.Exception ex)
			{
				// On an exception the error is logged. If it came after the old style was removed,
				// the grid has no custom style until the next rebuild.
				log.Warn("/createUserProfilesTableStyle: " + ex.Message);
			}
		}

		/// <summary>
		/// Picking a profile in the combo enables Create profile.
		/// </summary>
		private void ComboTextCol_DataGridComboBoxDataChanged()
		{
			btnCreateProfile.Enabled = true;
		}

		/// <summary>
		/// Reacts to a change in the DefaultSettings column with the same control changes as
		/// OnProfiles_Click.
		/// </summary>
		private void OnBoolDefaultSettingsCol_BoolValueChanged(object sender, BoolValueChangedEventArgs e)
		{
			// A false value here takes the path that a click turning default settings on takes;
			// true takes the other one.
			if (!e.BoolValue)
			{
				btnOKNext.Enabled = true;
				btnCreateProfile.Enabled = false;
				ComboTextCol.ColumnComboBox.Visible = false;
				ComboTextCol.ColumnComboBox.SendToBack();
				ComboTextCol.SetDefaultSettingsText();
				WinUIUtils.IsDefault = true;
			}
			else
			{
				btnOKNext.Enabled = false;
				btnCreateProfile.Enabled = true;
				ComboTextCol.ColumnComboBox.Visible = true;
				ComboTextCol.ColumnComboBox.BringToFront();
				ComboTextCol.ColumnComboBox.Focus();
				if ((ComboTextCol.ColumnComboBox.Items != null)
					&& (ComboTextCol.ColumnComboBox.Items.Count > 0)) ComboTextCol.ColumnComboBox.SelectedIndex = 0;
				ComboTextCol.strComboBoxOldText = ComboTextCol.ColumnComboBox.Text;
				WinUIUtils.IsDefault = false;
			}
		}

		/// <summary>
		/// Fills the database list from the saved settings. With none saved, the list is disabled
		/// and the path and admin name come from the last login, if any.
		/// </summary>
		private void InitDBAccountPanelControls(DTOMultipleUsersWizardData dtoUserWizardData)
		{
			MainController mainController = Controller.GetMainController();
			HHCDBSettings[] dbSettingsArray = mainController.ConfigurationManager.DBSettingsList;

			// A null array and an empty one are handled the same way.
			if ((dbSettingsArray == null) || (dbSettingsArray.Length == 0))
			{
				lbActDatabases.Enabled = false;
				
				// Only the path and user name are taken from the last login; the admin password
				// stays as InitializeView set it.
				DBLoginInfo dbLoginInfo = mainController.GetLastLoginInfo();
				if (dbLoginInfo != null)
				{
					tbDatabase.Text = dbLoginInfo.CurrentDBFileName;
					tbDBAdminUserName.Text = dbLoginInfo.CurrentUserName;
				}

				HHCDBSettings dbSettings = new HHCDBSettings();

				dbSettings.DatabaseFileName = tbDatabase.Text;
				dbSettings.AdminUserName = tbDBAdminUserName.Text;
				
				lbActDatabases.DisplayMember = "CurrentDatabase";
			}
			else
			{
				// The list is cleared before it is filled, so running this again does not add
				// entries twice.
				lbActDatabases.Enabled = true;
				lbActDatabases.Items.Clear();
				
				for (int i = 0; i < dbSettingsArray.Length; i++)
				{
					lbActDatabases.Items.Add(dbSettingsArray[i]);
				}
				// The list sorts its items, which can change their order from the saved settings
				// array.
				lbActDatabases.Sorted = true;
				lbActDatabases.DisplayMember = "CurrentDatabase";
				
				//set the first database as default
				if (lbActDatabases.SelectedItem == null)
				{
					// Selecting the first database fires OnActDatabases_SelectedValueChanged,
					// which replaces the path, the admin fields and the grid style with that
					// database's.
					lbActDatabases.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Returns the first cache user whose database name matches, ignoring case.
		/// </summary>
		private PELTERIAUser GetPELTERIAUserFromCache(PELTERIAUser[] userList, string dbUserName)
		{
			foreach (PELTERIAUser user in userList)
			{
				if (user.DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
				{
					return user;
				}
			}
			// Returns null when no user matches or the list is empty.
			return null;
		}
		#endregion helpers
		/// <summary>
		/// Sets whether Next/OK is enabled. Outside wizard mode it follows IsFormDirty. In wizard
		/// mode it is off on any step after the first while no database is listed; otherwise it
		/// follows the quiet check for the current step.
		/// </summary>
		protected override void UpdateCommandOK(Command cmd)
		{
			State currentState = ((MultipleUsersWizardController)Controller).CurrentState;

			// When editing existing settings, OK is enabled only after something has changed.
			if (!IsInWizardMode)
			{
				btnOKNext.Enabled = IsFormDirty;
				return;
			}

			if((lbActDatabases.Items.Count == 0) && (!currentState.IsFirst))
			{
				btnOKNext.Enabled = false;
				return;
			}

			// The quiet check sets no icons, so Next is enabled or disabled as fields change
			// without flagging anything.
			btnOKNext.Enabled = ValidateCurrentViewData_next(currentState.ID);
		}

		#region events

		/// <summary>
		/// Mouse move on grid to show the tooltip if column data exceeds column length
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnUserProfiles_MouseMove(object sender, MouseEventArgs e)
		{
			// Each mouse move is passed to the tooltip logic, which skips work while the mouse
			// stays in the same cell.
			DisplayDataGridToolTip(dgUserProfiles, new Point(e.X, e.Y));
		}

		/// <summary>
		/// Copies the selected database's path, admin name, decrypted password and delete flag into
		/// the fields, then rebuilds the grid style so the combo lists that database's profiles.
		/// </summary>
		private void OnActDatabases_SelectedValueChanged(object sender, EventArgs e)
		{
			if (lbActDatabases.Items.Count > 0)
			{
				if (lbActDatabases.SelectedItems.Count > 0)
					tbDatabase.Text = ((HHCDBSettings)lbActDatabases.SelectedItems[0]).DatabaseFileName;
			}
			// Does nothing when the selection is cleared, so the fields keep their last values.
			if (lbActDatabases.SelectedItem != null)
			{
				HHCDBSettings dbsettings = (HHCDBSettings)lbActDatabases.SelectedItem;
				tbDBAdminUserName.Text = dbsettings.AdminUserName;
				tbDBAdminPassword.Text = dbsettings.AdminPassword.getDecryptedText();
				cbDeleteFromAct.Checked = dbsettings.DeleteFromDB;
				// The rebuild is needed because the Profile column and its list depend on the
				// selected database.
				CreateUserProfilesTableStyle();
			}
		}
		/// <summary>
		/// Picking a database user turns on its password and the user name fields.
		/// </summary>
		private void OnDBAdminUserName_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableUserControls();
		}
		/// <summary>
		/// Opens the password reset page in the default browser. The page is chosen the same way as
		/// in OnRegister_LinkClicked, by comparing the configured server with two fixed addresses.
		/// </summary>
		private void OnRetrievePassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MainController mainController = Controller.GetMainController();
			PELTERIAAppSettingsMUP appSettings = (PELTERIAAppSettingsMUP)mainController.ConfigurationManager.AppSettings;

			if (appSettings.PELTERIAServer.Equals("https://sync.partner-portal.example/PELTERIA2007/") || appSettings.PELTERIAServer.Equals("http://sync.partner-portal.example/PELTERIA2007/"))
			{
				GlobalUtils.ProcessStart("https://sync.partner-portal.example/reset_password");
			}
			else
			{
				GlobalUtils.ProcessStart("http://www.mobile-sync.example/reset-password.php");
			}
		}
		/// <summary>
		/// Opens a fixed documentation page through Process.Start, not GlobalUtils.ProcessStart.
		/// </summary>
		private void OnHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("http://mobile-sync.example/resource.php?consoledocumentation");
		}
		#endregion events

		/// <summary>
		/// Opens a fixed help article about the admin name and password step.
		/// </summary>
		private void OnAdminHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			GlobalUtils.ProcessStart("http://support.mobile-sync.example/Knowledgebase/Article/View/68/0/when-i-am-setting-up-the-handheld-contact-software-i-get-stuck-on-the-act-administrator-and-password-screen");
		}

		/// <summary>
		/// The delete flag is stored per database in GetWizardData, so changing it affects every
		/// user of that database.
		/// </summary>
		private void DeleteFromAct_CheckedChanged(object sender, EventArgs e)
		{
			// No warning is shown while the form is loading, because the checkbox is set from code
			// then.
			if (m_isFormInitialized)
				GlobalUtils.Message("Changing this setting will affect all users in this database!", MessageBoxIcon.Warning);
		}
	}
}
