/*
 * Edits synchronization profiles through a tree whose top nodes are databases, with HHCDBSettings
 * in Tag, and whose children are profiles, with SyncProfile in Tag. Selecting a node swaps the tab
 * pages, fills the summary panes, and lists either the database's profiles or the profile's users.
 * Commands add, rename and remove profiles and attach or detach users. Each link label opens a
 * wizard or mapping dialog, then copies the edited profile onto every user bound to it.
 * SaveFormData writes each database's profile list back from the tree, and the constructor used
 * decides which node OnCommandOKNext reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.Data;
using System.Drawing;

using Norreren.Logging;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.WinUI.UserControlls;
using Norreren.PELTERIA.WinUI.Wizard;
using Norreren.CommandManagement;


namespace Norreren.PELTERIA.WinUI.Forms
{
    public class ProfileEditorForm : Norreren.PELTERIA.WinUI.BaseForms.BaseDialogForm
    {

        #region Delegates
        #endregion

        #region Member vars

        /// <summary>
        /// Static, so the static CheckDropDownListsSize can log through it as well as the instance
        /// methods.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");
        private MainController m_mainController = null;
        private HHCDBSettings m_userWizardDBSettings = null;
        private DTODBCache m_userWizardDBCache = null;
        private string m_currentDBName = "";
        /// <summary>
        /// Node for the profile this dialog creates or was opened for. InitProfilesTreeView and
        /// FindCreatedNode match it by Text under m_currentDBName, the field-mapping links borrow
        /// its profile's DTO lists, and OnCommandOKNext reads its Tag into CreatedProfile. It is a
        /// detached node after the second and third constructors, and a node inside tvProfiles
        /// after Add Profile or CreateNewProfile.
        /// </summary>
        private TreeNode m_createdNode = null;
        /// <summary>
        /// Set only by the user-based constructor, after CreateNewProfile has filled the tree;
        /// while true, OnForm_Load keeps the existing tree instead of rebuilding it.
        /// </summary>
        private bool m_isNodeCreated = false;
        /// <summary>
        /// Display name of the group that receives new contacts, passed to the contacts pane.
        /// GetGroupNamesFromGuids overwrites it with the matching group's name, or resets it to
        /// this literal when the profile has no new-contacts GUID, so its value follows the last
        /// profile shown.
        /// </summary>
        private string m_groupForNewContactsName = "-Auto-Sync-PELTERIA-";
        private PELTERIAUser m_currentPELTERIAUser = null;

        /// <summary>
        /// Result for the caller once OK runs: it is replaced by the created node's profile
        /// whenever m_createdNode is set. If that never happens, as in the first constructor with
        /// no profile added, the empty SyncProfile from this initializer stays.
        /// </summary>
        public SyncProfile CreatedProfile = new SyncProfile();
        /// <summary>
        /// Assigned only here, so every profile added through the Add Profile command gets this
        /// account type, and the cache's field lists are loaded for it.
        /// </summary>
        private AccountTypeName m_accTypeName = AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_PROFESSIONAL;

        private System.Windows.Forms.TreeView tvProfiles;
        private System.Windows.Forms.Panel pnlProfile;
        private System.Windows.Forms.TabControl ProfileEditorTabControl;
        private System.Windows.Forms.TabPage tpContacts;
        private System.Windows.Forms.TabPage tpActivities;
        private System.Windows.Forms.TabPage tpNoteHistories;
        private System.Windows.Forms.GroupBox gbContactsSummary;
        private System.Windows.Forms.GroupBox gbActivitiesSummary;
        private System.Windows.Forms.GroupBox gbNHSummary;
        private Norreren.PELTERIA.WinUI.UserControlls.ContactsSummaryPane cspContactsSummary;
        private Norreren.PELTERIA.WinUI.UserControlls.ActivitiesSummaryPane aspActivitiesSummary;
        private Norreren.PELTERIA.WinUI.UserControlls.NHSummaryPane nhspNHSummary;
        private System.Windows.Forms.LinkLabel llblChangeContacts;
        private System.Windows.Forms.LinkLabel llblChangeNH;
        private System.Windows.Forms.LinkLabel llblChangeActivities;
        private System.Windows.Forms.Label lblSyncAllContacts;
        private System.Windows.Forms.ContextMenu mnuProfile;
        private System.Windows.Forms.ContextMenu mnuDB;
        private System.Windows.Forms.MenuItem mnuItemRenameProfile;
        private System.Windows.Forms.MenuItem mnuItemRemoveProfile;
        private System.Windows.Forms.Label lblProfileInfo;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem mnuItemAddUserToProfile;
        private System.Windows.Forms.MenuItem mnuItemRemoveUserFromProfile;
        private System.Windows.Forms.TabPage tpInfo;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem mainMenuItemTools;
        private System.Windows.Forms.MenuItem mainMenuItemRemoveProfile;
        private System.Windows.Forms.MenuItem mainMenuItemAddUsersToProfile;
        private System.Windows.Forms.MenuItem mainMenuItemHelp;
        private System.Windows.Forms.MenuItem mainMenuItemQuickHelp;
        private System.Windows.Forms.MenuItem mainMenuItemAbout;
        private System.Windows.Forms.MenuItem mainMenuItemMoveUserToProfile;
        private System.Windows.Forms.MenuItem mainMenuItemRenameProfile;
        private System.Windows.Forms.ContextMenu mnuUsers;
        private System.Windows.Forms.MenuItem mnuItemMoveUserToProfile;
        private System.Windows.Forms.TextBox tbSyncAllContacts;
        private System.Windows.Forms.ListView lvUsersProfiles;
        private System.Windows.Forms.TabPage tpMappingFields;
        private System.Windows.Forms.GroupBox gbFieldMapping;
        private Norreren.PELTERIA.WinUI.UserControlls.FieldMappingSummaryPane FMSummaryPanel;
        private System.Windows.Forms.LinkLabel llblChangeFM;
        private System.Windows.Forms.HelpProvider hpHelpProvider;
        private System.Windows.Forms.MenuItem mainMenuItemRemoveUsersFromProfile;
        private System.Windows.Forms.TabPage tpOpportunities;
        private System.Windows.Forms.TabPage tpOpportunityMappingFields;
        private System.Windows.Forms.GroupBox gbOpportunitiesSummary;
        private System.Windows.Forms.LinkLabel llblChangeOpportunities;
        private Norreren.PELTERIA.WinUI.UserControlls.OpportunitiesSummaryPane ospOpportunitiesSummary;
        private System.Windows.Forms.GroupBox gbOpportunityFieldMapping;
        private Norreren.PELTERIA.WinUI.UserControlls.OpportunityFieldMappingSummaryPane OppFMSummaryPanel;
        private System.Windows.Forms.LinkLabel llblChangeOppFM;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Public methods

        /// <summary>
        /// Mode for editing the profiles of every configured database. m_createdNode stays null
        /// until a profile is added, so the load-time tree has nothing preselected.
        /// </summary>
        public ProfileEditorForm(MainController mainController): base()
        {
            InitializeComponent();
            m_mainController = mainController;
        }

        /// <summary>
        /// Mode for opening the editor on an existing profile. The detached node carries the
        /// profile and its name. When the tree is built, the profile of the same name under
        /// currentDBName is selected and receives this profile's one-way, import, export,
        /// calendar-export and send-all flags.
        /// </summary>
        public ProfileEditorForm(MainController mainController, string currentDBName, SyncProfile profile)
            : base()
        {
            InitializeComponent();
            m_mainController = mainController;
            m_createdNode = new TreeNode();
            m_createdNode.Tag = profile;
            m_createdNode.Text = profile.Name;
            m_currentDBName = currentDBName;

        }

        /// <summary>
        /// Wizard mode: the tree shows only dbSettings' database, GetDatabaseCache returns dbCache
        /// instead of asking the controller, and SaveFormData stores into m_userWizardDBSettings
        /// rather than the configuration. The created node starts with a null Tag, so OK yields a
        /// null CreatedProfile unless a profile is added here.
        /// </summary>
        public ProfileEditorForm(HHCDBSettings dbSettings, DTODBCache dbCache,MainController mainController): base()
        {
            InitializeComponent();
            m_userWizardDBCache = dbCache;
            m_userWizardDBSettings = dbSettings;
            m_currentDBName = dbSettings.CurrentDatabase;
            m_mainController = mainController;
            m_createdNode = new TreeNode();
        }

        /// <summary>
        /// Builds a new profile from pelteriaUser's current settings before the form loads.
        /// m_isNodeCreated is set afterwards so that OnForm_Load does not rebuild the tree and
        /// discard the new node. m_currentPELTERIAUser is assigned last, and on OK that user is switched
        /// to the new profile.
        /// </summary>
        public ProfileEditorForm(MainController mainController, PELTERIAUser pelteriaUser, string dbName): base()
        {
            InitializeComponent();
            m_mainController = mainController;
            m_currentDBName = dbName;
            // m_mainController and m_currentDBName are assigned before this call because
            // CreateNewProfile rebuilds the tree from the controller's configuration.
            // m_createdNode is still null here, so that rebuild selects nothing and
            // CreateNewProfile picks the database node itself.
            this.CreateNewProfile(pelteriaUser, dbName);
            m_isNodeCreated = true;
            m_currentPELTERIAUser = pelteriaUser;
        }
        
        #endregion

        #region protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnForm_Load(object sender, EventArgs e)
        {
            // When the user-based constructor has already built the tree and added the new
            // profile, the rebuild is skipped. The rebuild starts with Nodes.Clear, which would
            // drop that unsaved node.
            if (m_isNodeCreated == false)
            {
                this.InitProfilesTreeView();
            }
            base.OnForm_Load(sender, e);
            this.SetFormTitle();
        }
        
        /// <summary>
        /// Writes the tree back: for each database node, a new SyncProfilesList is filled with the
        /// Tags of its profile children in tree order and assigned to that node's HHCDBSettings.
        /// Users whose profile no longer resolves then lose their profile flag through
        /// UpdateUsersProfiles.
        /// </summary>
        protected override void SaveFormData()
        {
            log.Debug("SaveFormData");
            PELTERIATreeNode dbNode = null;
            PELTERIATreeNode profileNode = null;
            HHCDBSettings dbSettings = null;
            ArrayList arrDBSettings = new ArrayList();
            //get profiles
            for (int i = 0; i < this.tvProfiles.Nodes.Count; i++)
            {
                dbNode = (PELTERIATreeNode)tvProfiles.Nodes[i];
                SyncProfilesList profilesList = new SyncProfilesList();
                // Only database nodes are read, and every child of one is taken as a profile,
                // relying on the tree having just two levels.
                if (dbNode.NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
                {
                    dbSettings = (HHCDBSettings)dbNode.Tag;
                    for (int j = 0; j < dbNode.Nodes.Count; j++)
                    {
                        profileNode = (PELTERIATreeNode)dbNode.Nodes[j];
                        profilesList.Add((SyncProfile)profileNode.Tag);
                    }
                    dbSettings.SyncProfilesList = profilesList;
                    arrDBSettings.Add(dbSettings);
                }
            }
            // Without wizard settings, the array of database settings, in tree order, replaces the
            // controller's whole DBSettingsList, so it holds exactly the databases present in the
            // tree.
            if (m_userWizardDBSettings == null)
            {
                //no database is passed, we are editing profiles for all databses
                HHCDBSettings[] dbList = (HHCDBSettings[])arrDBSettings.ToArray(typeof(HHCDBSettings));
                //update users
                for (int i = 0; i < dbList.Length; i++)
                {
                    UpdateUsersProfiles(dbList[i]);
                }
                m_mainController.ConfigurationManager.DBSettingsList = dbList;
            }
            else
            {
                // In wizard mode the tree holds a single database node, so dbSettings is the one
                // set inside the loop above.
                UpdateUsersProfiles(dbSettings);
                m_userWizardDBSettings = dbSettings;
            }
            log.Debug("/SaveFormData");
        }
        /// <summary>
        /// Clears UseProfile for each user whose SyncProfileID matches no profile in dbSettings, or
        /// matches one with an empty name; the ID itself is left as it was. For example, a flagged
        /// user whose ID names no profile in the list just rebuilt by SaveFormData falls back to
        /// its own settings, while users of existing named profiles are untouched.
        /// </summary>
        private void UpdateUsersProfiles(HHCDBSettings dbSettings)
        {
            log.Debug("UpdateUsersProfiles");
            
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser user = dbSettings.UserList[i];
                    if (user.UseProfile == true)
                    {
                        SyncProfile profile = dbSettings.GetSyncProfileByID(user.SyncProfileID);
                        if (profile == null || profile.Name.Length == 0)
                        {
                            user.UseProfile = false;
                        }
                    }
                
            }
            log.Debug("/UpdateUsersProfiles");
        }

        /// <summary>
        /// Registers each command with an execute handler and an update handler that sets Enabled
        /// from the current tree or list selection. It then binds the context-menu items, main-menu
        /// items, OK button and About item to those commands. About has no update handler.
        /// </summary>
        protected override void InitializeCommandManager()
        {
            CommandManager.Commands.Add(
                new Command("RemoveProfile", 
                new Command.ExecuteHandler(OnCommandRemoveProfile),
                new Command.UpdateHandler(UpdateCommandRemoveProfile)));

            CommandManager.Commands.Add(
                new Command("AddProfile",
                new Command.ExecuteHandler(OnCommandAddProfile),
                new Command.UpdateHandler(UpdateCommandAddProfile)));

            CommandManager.Commands.Add(
                new Command("RenameProfile",
                new Command.ExecuteHandler(OnCommandRenameProfile),
                new Command.UpdateHandler(UpdateCommandRenameProfile)));

            CommandManager.Commands.Add(
                new Command("AddUserToProfile",
                new Command.ExecuteHandler(OnCommandAddUserToProfile),
                new Command.UpdateHandler(UpdateCommandAddUserToProfile)));

            CommandManager.Commands.Add(
                new Command("RemoveUserFromProfile",
                new Command.ExecuteHandler(OnCommandRemoveUserFromProfile),
                new Command.UpdateHandler(UpdateCommandRemoveUserFromProfile)));

            CommandManager.Commands.Add(
                new Command("MoveUserToProfile",
                new Command.ExecuteHandler(OnCommandMoveUserToProfile),
                new Command.UpdateHandler(UpdateCommandMoveUserToProfile)));
            CommandManager.Commands.Add(
                new Command("OK", 
                new Command.ExecuteHandler(OnCommandOKNext),
                new Command.UpdateHandler(UpdateCommandOKNext)));

            CommandManager.Commands.Add(
                new Command("About", 
                new Command.ExecuteHandler(OnCommandAbout), null));

            
            // mnuDB is built empty in InitializeComponent, so its only item is created here. It
            // must exist before the next line, which binds MenuItems[0] to AddProfile.
            this.mnuDB.MenuItems.Add("Add Profile");
            CommandManager.Commands["AddProfile"].CommandInstances.Add(new object[] { this.mnuDB.MenuItems[0] });
            CommandManager.Commands["RemoveProfile"].CommandInstances.Add(new object[] { this.mnuItemRemoveProfile, this.mainMenuItemRemoveProfile });
            CommandManager.Commands["RenameProfile"].CommandInstances.Add(new object[] { this.mnuItemRenameProfile, this.mainMenuItemRenameProfile });
            CommandManager.Commands["AddUserToProfile"].CommandInstances.Add(new object[] { this.mnuItemAddUserToProfile, this.mainMenuItemAddUsersToProfile });
            CommandManager.Commands["RemoveUserFromProfile"].CommandInstances.Add(new object[] { this.mnuItemRemoveUserFromProfile, this.mainMenuItemRemoveUsersFromProfile });
            CommandManager.Commands["MoveUserToProfile"].CommandInstances.Add(new object[] { this.mnuItemMoveUserToProfile, this.mainMenuItemMoveUserToProfile });
            CommandManager.Commands["OK"].CommandInstances.Add(new object[] { this.btnOKNext });
            CommandManager.Commands["About"].CommandInstances.Add(new object[] { this.mainMenuItemAbout });
        }
        #endregion

        #region private methods

        /// <summary>
        /// Builds the layout: a 192-pixel tree on the left, and on the right a panel holding the
        /// tab control and the users/profiles list docked at the bottom. The tree allows label
        /// editing on every node, and OnProfiles_AfterLabelEdit cancels it for non-profile nodes.
        /// Only tree events, list events and link-label clicks are wired here; menus are bound to
        /// commands in InitializeCommandManager.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileEditorForm));
            this.tvProfiles = new System.Windows.Forms.TreeView();
            this.pnlProfile = new System.Windows.Forms.Panel();
            this.lvUsersProfiles = new System.Windows.Forms.ListView();
            this.ProfileEditorTabControl = new System.Windows.Forms.TabControl();
            this.tpContacts = new System.Windows.Forms.TabPage();
            this.gbContactsSummary = new System.Windows.Forms.GroupBox();
            this.tbSyncAllContacts = new System.Windows.Forms.TextBox();
            this.lblSyncAllContacts = new System.Windows.Forms.Label();
            this.llblChangeContacts = new System.Windows.Forms.LinkLabel();
            this.cspContactsSummary = new Norreren.PELTERIA.WinUI.UserControlls.ContactsSummaryPane();
            this.tpActivities = new System.Windows.Forms.TabPage();
            this.gbActivitiesSummary = new System.Windows.Forms.GroupBox();
            this.llblChangeActivities = new System.Windows.Forms.LinkLabel();
            this.aspActivitiesSummary = new Norreren.PELTERIA.WinUI.UserControlls.ActivitiesSummaryPane();
            this.tpNoteHistories = new System.Windows.Forms.TabPage();
            this.gbNHSummary = new System.Windows.Forms.GroupBox();
            this.llblChangeNH = new System.Windows.Forms.LinkLabel();
            this.nhspNHSummary = new Norreren.PELTERIA.WinUI.UserControlls.NHSummaryPane();
            this.tpInfo = new System.Windows.Forms.TabPage();
            this.lblProfileInfo = new System.Windows.Forms.Label();
            this.tpMappingFields = new System.Windows.Forms.TabPage();
            this.gbFieldMapping = new System.Windows.Forms.GroupBox();
            this.FMSummaryPanel = new Norreren.PELTERIA.WinUI.UserControlls.FieldMappingSummaryPane();
            this.llblChangeFM = new System.Windows.Forms.LinkLabel();
            this.tpOpportunities = new System.Windows.Forms.TabPage();
            this.gbOpportunitiesSummary = new System.Windows.Forms.GroupBox();
            this.llblChangeOpportunities = new System.Windows.Forms.LinkLabel();
            this.ospOpportunitiesSummary = new Norreren.PELTERIA.WinUI.UserControlls.OpportunitiesSummaryPane();
            this.tpOpportunityMappingFields = new System.Windows.Forms.TabPage();
            this.gbOpportunityFieldMapping = new System.Windows.Forms.GroupBox();
            this.llblChangeOppFM = new System.Windows.Forms.LinkLabel();
            this.OppFMSummaryPanel = new Norreren.PELTERIA.WinUI.UserControlls.OpportunityFieldMappingSummaryPane();
            this.mnuProfile = new System.Windows.Forms.ContextMenu();
            this.mnuItemRenameProfile = new System.Windows.Forms.MenuItem();
            this.mnuItemRemoveProfile = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuItemAddUserToProfile = new System.Windows.Forms.MenuItem();
            this.mnuItemRemoveUserFromProfile = new System.Windows.Forms.MenuItem();
            this.mnuDB = new System.Windows.Forms.ContextMenu();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.mainMenuItemTools = new System.Windows.Forms.MenuItem();
            this.mainMenuItemRemoveProfile = new System.Windows.Forms.MenuItem();
            this.mainMenuItemRenameProfile = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.mainMenuItemAddUsersToProfile = new System.Windows.Forms.MenuItem();
            this.mainMenuItemRemoveUsersFromProfile = new System.Windows.Forms.MenuItem();
            this.mainMenuItemMoveUserToProfile = new System.Windows.Forms.MenuItem();
            this.mainMenuItemHelp = new System.Windows.Forms.MenuItem();
            this.mainMenuItemQuickHelp = new System.Windows.Forms.MenuItem();
            this.mainMenuItemAbout = new System.Windows.Forms.MenuItem();
            this.mnuUsers = new System.Windows.Forms.ContextMenu();
            this.mnuItemMoveUserToProfile = new System.Windows.Forms.MenuItem();
            this.hpHelpProvider = new System.Windows.Forms.HelpProvider();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            this.pnlProfile.SuspendLayout();
            this.ProfileEditorTabControl.SuspendLayout();
            this.tpContacts.SuspendLayout();
            this.gbContactsSummary.SuspendLayout();
            this.tpActivities.SuspendLayout();
            this.gbActivitiesSummary.SuspendLayout();
            this.tpNoteHistories.SuspendLayout();
            this.gbNHSummary.SuspendLayout();
            this.tpInfo.SuspendLayout();
            this.tpMappingFields.SuspendLayout();
            this.gbFieldMapping.SuspendLayout();
            this.tpOpportunities.SuspendLayout();
            this.gbOpportunitiesSummary.SuspendLayout();
            this.tpOpportunityMappingFields.SuspendLayout();
            this.gbOpportunityFieldMapping.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 361);
            this.pnlButtons.Size = new System.Drawing.Size(741, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(504, 9);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(592, 9);
            // 
            // tvProfiles
            // 
            this.tvProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tvProfiles.HideSelection = false;
            this.tvProfiles.LabelEdit = true;
            this.tvProfiles.Location = new System.Drawing.Point(0, 0);
            this.tvProfiles.Name = "tvProfiles";
            this.tvProfiles.Size = new System.Drawing.Size(192, 360);
            this.tvProfiles.TabIndex = 5;
            this.tvProfiles.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.OnProfiles_AfterLabelEdit);
            this.tvProfiles.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnProfiles_BeforeSelect);
            this.tvProfiles.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnProfiles_AfterSelect);
            this.tvProfiles.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnProfiles_MouseUp);
            // 
            // pnlProfile
            // 
            this.pnlProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlProfile.Controls.Add(this.lvUsersProfiles);
            this.pnlProfile.Controls.Add(this.ProfileEditorTabControl);
            this.pnlProfile.Location = new System.Drawing.Point(192, 0);
            this.pnlProfile.Name = "pnlProfile";
            this.pnlProfile.Size = new System.Drawing.Size(555, 364);
            this.pnlProfile.TabIndex = 6;
            // 
            // lvUsersProfiles
            // 
            this.lvUsersProfiles.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lvUsersProfiles.Location = new System.Drawing.Point(0, 220);
            this.lvUsersProfiles.MultiSelect = false;
            this.lvUsersProfiles.Name = "lvUsersProfiles";
            this.lvUsersProfiles.Size = new System.Drawing.Size(555, 144);
            this.lvUsersProfiles.TabIndex = 4;
            this.lvUsersProfiles.UseCompatibleStateImageBehavior = false;
            this.lvUsersProfiles.View = System.Windows.Forms.View.Details;
            this.lvUsersProfiles.DoubleClick += new System.EventHandler(this.OnUsersProfiles_DoubleClick);
            this.lvUsersProfiles.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnUsersProfiles_MouseUp);
            // 
            // ProfileEditorTabControl
            // 
            this.ProfileEditorTabControl.Controls.Add(this.tpContacts);
            this.ProfileEditorTabControl.Controls.Add(this.tpActivities);
            this.ProfileEditorTabControl.Controls.Add(this.tpNoteHistories);
            this.ProfileEditorTabControl.Controls.Add(this.tpInfo);
            this.ProfileEditorTabControl.Controls.Add(this.tpMappingFields);
            this.ProfileEditorTabControl.Controls.Add(this.tpOpportunities);
            this.ProfileEditorTabControl.Controls.Add(this.tpOpportunityMappingFields);
            this.ProfileEditorTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ProfileEditorTabControl.Location = new System.Drawing.Point(0, 0);
            this.ProfileEditorTabControl.Name = "ProfileEditorTabControl";
            this.ProfileEditorTabControl.SelectedIndex = 0;
            this.ProfileEditorTabControl.Size = new System.Drawing.Size(555, 364);
            this.ProfileEditorTabControl.TabIndex = 3;
            // 
            // tpContacts
            // 
            this.tpContacts.BackColor = System.Drawing.SystemColors.Control;
            this.tpContacts.Controls.Add(this.gbContactsSummary);
            this.tpContacts.Location = new System.Drawing.Point(4, 22);
            this.tpContacts.Name = "tpContacts";
            this.tpContacts.Size = new System.Drawing.Size(547, 338);
            this.tpContacts.TabIndex = 0;
            this.tpContacts.Text = "Contacts";
            // 
            // gbContactsSummary
            // 
            this.gbContactsSummary.Controls.Add(this.tbSyncAllContacts);
            this.gbContactsSummary.Controls.Add(this.lblSyncAllContacts);
            this.gbContactsSummary.Controls.Add(this.llblChangeContacts);
            this.gbContactsSummary.Controls.Add(this.cspContactsSummary);
            this.gbContactsSummary.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbContactsSummary.Location = new System.Drawing.Point(53, 6);
            this.gbContactsSummary.Name = "gbContactsSummary";
            this.gbContactsSummary.Size = new System.Drawing.Size(439, 186);
            this.gbContactsSummary.TabIndex = 0;
            this.gbContactsSummary.TabStop = false;
            this.gbContactsSummary.Text = "Contacts Summary";
            // 
            // tbSyncAllContacts
            // 
            this.tbSyncAllContacts.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbSyncAllContacts.Location = new System.Drawing.Point(104, 21);
            this.tbSyncAllContacts.Name = "tbSyncAllContacts";
            this.tbSyncAllContacts.ReadOnly = true;
            this.tbSyncAllContacts.Size = new System.Drawing.Size(297, 21);
            this.tbSyncAllContacts.TabIndex = 4;
            // 
            // lblSyncAllContacts
            // 
            this.lblSyncAllContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblSyncAllContacts.Location = new System.Drawing.Point(18, 22);
            this.lblSyncAllContacts.Name = "lblSyncAllContacts";
            this.lblSyncAllContacts.Size = new System.Drawing.Size(86, 18);
            this.lblSyncAllContacts.TabIndex = 3;
            this.lblSyncAllContacts.Text = "Syncing:";
            this.lblSyncAllContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // llblChangeContacts
            // 
            this.llblChangeContacts.Location = new System.Drawing.Point(328, 162);
            this.llblChangeContacts.Name = "llblChangeContacts";
            this.llblChangeContacts.Size = new System.Drawing.Size(90, 18);
            this.llblChangeContacts.TabIndex = 2;
            this.llblChangeContacts.TabStop = true;
            this.llblChangeContacts.Text = "Change...";
            this.llblChangeContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeContacts.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeContacts_LinkClicked);
            // 
            // cspContactsSummary
            // 
            this.cspContactsSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cspContactsSummary.Location = new System.Drawing.Point(16, 45);
            this.cspContactsSummary.Name = "cspContactsSummary";
            this.cspContactsSummary.Size = new System.Drawing.Size(385, 96);
            this.cspContactsSummary.TabIndex = 1;
            // 
            // tpActivities
            // 
            this.tpActivities.BackColor = System.Drawing.SystemColors.Control;
            this.tpActivities.Controls.Add(this.gbActivitiesSummary);
            this.tpActivities.Location = new System.Drawing.Point(4, 22);
            this.tpActivities.Name = "tpActivities";
            this.tpActivities.Size = new System.Drawing.Size(547, 338);
            this.tpActivities.TabIndex = 1;
            this.tpActivities.Text = "Activities";
            this.tpActivities.Visible = false;
            // 
            // gbActivitiesSummary
            // 
            this.gbActivitiesSummary.Controls.Add(this.llblChangeActivities);
            this.gbActivitiesSummary.Controls.Add(this.aspActivitiesSummary);
            this.gbActivitiesSummary.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbActivitiesSummary.Location = new System.Drawing.Point(53, 6);
            this.gbActivitiesSummary.Name = "gbActivitiesSummary";
            this.gbActivitiesSummary.Size = new System.Drawing.Size(439, 186);
            this.gbActivitiesSummary.TabIndex = 0;
            this.gbActivitiesSummary.TabStop = false;
            this.gbActivitiesSummary.Text = "Activities Summary";
            // 
            // llblChangeActivities
            // 
            this.llblChangeActivities.Location = new System.Drawing.Point(328, 162);
            this.llblChangeActivities.Name = "llblChangeActivities";
            this.llblChangeActivities.Size = new System.Drawing.Size(90, 18);
            this.llblChangeActivities.TabIndex = 2;
            this.llblChangeActivities.TabStop = true;
            this.llblChangeActivities.Text = "Change...";
            this.llblChangeActivities.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeActivities.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeActivities_LinkClicked);
            // 
            // aspActivitiesSummary
            // 
            this.aspActivitiesSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.aspActivitiesSummary.Location = new System.Drawing.Point(16, 15);
            this.aspActivitiesSummary.Name = "aspActivitiesSummary";
            this.aspActivitiesSummary.Size = new System.Drawing.Size(413, 144);
            this.aspActivitiesSummary.TabIndex = 1;
            // 
            // tpNoteHistories
            // 
            this.tpNoteHistories.BackColor = System.Drawing.SystemColors.Control;
            this.tpNoteHistories.Controls.Add(this.gbNHSummary);
            this.tpNoteHistories.Location = new System.Drawing.Point(4, 22);
            this.tpNoteHistories.Name = "tpNoteHistories";
            this.tpNoteHistories.Size = new System.Drawing.Size(547, 338);
            this.tpNoteHistories.TabIndex = 2;
            this.tpNoteHistories.Text = "Note/Histories";
            this.tpNoteHistories.Visible = false;
            // 
            // gbNHSummary
            // 
            this.gbNHSummary.Controls.Add(this.llblChangeNH);
            this.gbNHSummary.Controls.Add(this.nhspNHSummary);
            this.gbNHSummary.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbNHSummary.Location = new System.Drawing.Point(53, 6);
            this.gbNHSummary.Name = "gbNHSummary";
            this.gbNHSummary.Size = new System.Drawing.Size(439, 186);
            this.gbNHSummary.TabIndex = 0;
            this.gbNHSummary.TabStop = false;
            this.gbNHSummary.Text = "Note/Histories Summary";
            // 
            // llblChangeNH
            // 
            this.llblChangeNH.Location = new System.Drawing.Point(328, 162);
            this.llblChangeNH.Name = "llblChangeNH";
            this.llblChangeNH.Size = new System.Drawing.Size(90, 18);
            this.llblChangeNH.TabIndex = 1;
            this.llblChangeNH.TabStop = true;
            this.llblChangeNH.Text = "Change...";
            this.llblChangeNH.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeNH.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeNH_LinkClicked);
            // 
            // nhspNHSummary
            // 
            this.nhspNHSummary.BackColor = System.Drawing.SystemColors.Control;
            this.nhspNHSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nhspNHSummary.Location = new System.Drawing.Point(16, 24);
            this.nhspNHSummary.Name = "nhspNHSummary";
            this.nhspNHSummary.Size = new System.Drawing.Size(417, 143);
            this.nhspNHSummary.TabIndex = 0;
            // 
            // tpInfo
            // 
            this.tpInfo.BackColor = System.Drawing.SystemColors.Control;
            this.tpInfo.Controls.Add(this.lblProfileInfo);
            this.tpInfo.Location = new System.Drawing.Point(4, 22);
            this.tpInfo.Name = "tpInfo";
            this.tpInfo.Size = new System.Drawing.Size(547, 338);
            this.tpInfo.TabIndex = 3;
            this.tpInfo.Text = "Profiles";
            // 
            // lblProfileInfo
            // 
            this.lblProfileInfo.Location = new System.Drawing.Point(56, 72);
            this.lblProfileInfo.Name = "lblProfileInfo";
            this.lblProfileInfo.Size = new System.Drawing.Size(248, 41);
            this.lblProfileInfo.TabIndex = 8;
            this.lblProfileInfo.Text = "Please select a profile to view profile properties.";
            // 
            // tpMappingFields
            // 
            this.tpMappingFields.BackColor = System.Drawing.SystemColors.Control;
            this.tpMappingFields.Controls.Add(this.gbFieldMapping);
            this.tpMappingFields.Location = new System.Drawing.Point(4, 22);
            this.tpMappingFields.Name = "tpMappingFields";
            this.tpMappingFields.Size = new System.Drawing.Size(547, 338);
            this.tpMappingFields.TabIndex = 4;
            this.tpMappingFields.Text = "Mapping Fields";
            // 
            // gbFieldMapping
            // 
            this.gbFieldMapping.Controls.Add(this.FMSummaryPanel);
            this.gbFieldMapping.Controls.Add(this.llblChangeFM);
            this.gbFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbFieldMapping.Location = new System.Drawing.Point(53, 6);
            this.gbFieldMapping.Name = "gbFieldMapping";
            this.gbFieldMapping.Size = new System.Drawing.Size(439, 186);
            this.gbFieldMapping.TabIndex = 1;
            this.gbFieldMapping.TabStop = false;
            this.gbFieldMapping.Text = "Field Mapping Summary";
            // 
            // FMSummaryPanel
            // 
            this.FMSummaryPanel.Location = new System.Drawing.Point(16, 24);
            this.FMSummaryPanel.Name = "FMSummaryPanel";
            this.FMSummaryPanel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FMSummaryPanel.Size = new System.Drawing.Size(402, 133);
            this.FMSummaryPanel.TabIndex = 2;
            // 
            // llblChangeFM
            // 
            this.llblChangeFM.Location = new System.Drawing.Point(328, 162);
            this.llblChangeFM.Name = "llblChangeFM";
            this.llblChangeFM.Size = new System.Drawing.Size(90, 18);
            this.llblChangeFM.TabIndex = 1;
            this.llblChangeFM.TabStop = true;
            this.llblChangeFM.Text = "Change...";
            this.llblChangeFM.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeFM.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnChangeFieldMapping_LinkClicked);
            // 
            // tpOpportunities
            // 
            this.tpOpportunities.BackColor = System.Drawing.SystemColors.Control;
            this.tpOpportunities.Controls.Add(this.gbOpportunitiesSummary);
            this.tpOpportunities.Location = new System.Drawing.Point(4, 22);
            this.tpOpportunities.Name = "tpOpportunities";
            this.tpOpportunities.Size = new System.Drawing.Size(547, 338);
            this.tpOpportunities.TabIndex = 5;
            this.tpOpportunities.Text = "Opportunities";
            // 
            // gbOpportunitiesSummary
            // 
            this.gbOpportunitiesSummary.Controls.Add(this.llblChangeOpportunities);
            this.gbOpportunitiesSummary.Controls.Add(this.ospOpportunitiesSummary);
            this.gbOpportunitiesSummary.Location = new System.Drawing.Point(53, 6);
            this.gbOpportunitiesSummary.Name = "gbOpportunitiesSummary";
            this.gbOpportunitiesSummary.Size = new System.Drawing.Size(439, 186);
            this.gbOpportunitiesSummary.TabIndex = 0;
            this.gbOpportunitiesSummary.TabStop = false;
            this.gbOpportunitiesSummary.Text = "Opportunities Summary";
            // 
            // llblChangeOpportunities
            // 
            this.llblChangeOpportunities.Location = new System.Drawing.Point(328, 162);
            this.llblChangeOpportunities.Name = "llblChangeOpportunities";
            this.llblChangeOpportunities.Size = new System.Drawing.Size(90, 18);
            this.llblChangeOpportunities.TabIndex = 1;
            this.llblChangeOpportunities.TabStop = true;
            this.llblChangeOpportunities.Text = "Change...";
            this.llblChangeOpportunities.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeOpportunities.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnOpportunities_LinkClicked);
            // 
            // ospOpportunitiesSummary
            // 
            this.ospOpportunitiesSummary.Location = new System.Drawing.Point(16, 24);
            this.ospOpportunitiesSummary.Name = "ospOpportunitiesSummary";
            this.ospOpportunitiesSummary.Size = new System.Drawing.Size(413, 144);
            this.ospOpportunitiesSummary.TabIndex = 0;
            // 
            // tpOpportunityMappingFields
            // 
            this.tpOpportunityMappingFields.BackColor = System.Drawing.SystemColors.Control;
            this.tpOpportunityMappingFields.Controls.Add(this.gbOpportunityFieldMapping);
            this.tpOpportunityMappingFields.Location = new System.Drawing.Point(4, 22);
            this.tpOpportunityMappingFields.Name = "tpOpportunityMappingFields";
            this.tpOpportunityMappingFields.Size = new System.Drawing.Size(547, 338);
            this.tpOpportunityMappingFields.TabIndex = 6;
            this.tpOpportunityMappingFields.Text = "Opportunity Mapping Fields";
            // 
            // gbOpportunityFieldMapping
            // 
            this.gbOpportunityFieldMapping.Controls.Add(this.llblChangeOppFM);
            this.gbOpportunityFieldMapping.Controls.Add(this.OppFMSummaryPanel);
            this.gbOpportunityFieldMapping.Location = new System.Drawing.Point(53, 6);
            this.gbOpportunityFieldMapping.Name = "gbOpportunityFieldMapping";
            this.gbOpportunityFieldMapping.Size = new System.Drawing.Size(439, 186);
            this.gbOpportunityFieldMapping.TabIndex = 0;
            this.gbOpportunityFieldMapping.TabStop = false;
            this.gbOpportunityFieldMapping.Text = "Opportunity Field Mapping Summary";
            // 
            // llblChangeOppFM
            // 
            this.llblChangeOppFM.Location = new System.Drawing.Point(328, 162);
            this.llblChangeOppFM.Name = "llblChangeOppFM";
            this.llblChangeOppFM.Size = new System.Drawing.Size(90, 18);
            this.llblChangeOppFM.TabIndex = 1;
            this.llblChangeOppFM.TabStop = true;
            this.llblChangeOppFM.Text = "Change...";
            this.llblChangeOppFM.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.llblChangeOppFM.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnOpportunityFieldMapping_LinkClicked);
            // 
            // OppFMSummaryPanel
            // 
            this.OppFMSummaryPanel.Location = new System.Drawing.Point(20, 20);
            this.OppFMSummaryPanel.Name = "OppFMSummaryPanel";
            this.OppFMSummaryPanel.Size = new System.Drawing.Size(413, 144);
            this.OppFMSummaryPanel.TabIndex = 0;
            // 
            // mnuProfile
            // 
            this.mnuProfile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuItemRenameProfile,
            this.mnuItemRemoveProfile,
            this.menuItem1,
            this.mnuItemAddUserToProfile,
            this.mnuItemRemoveUserFromProfile});
            // 
            // mnuItemRenameProfile
            // 
            this.mnuItemRenameProfile.Index = 0;
            this.mnuItemRenameProfile.Text = "Rename Profile";
            // 
            // mnuItemRemoveProfile
            // 
            this.mnuItemRemoveProfile.Index = 1;
            this.mnuItemRemoveProfile.Text = "Remove Profile";
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "-";
            // 
            // mnuItemAddUserToProfile
            // 
            this.mnuItemAddUserToProfile.Index = 3;
            this.mnuItemAddUserToProfile.Text = "Add Users to Profile";
            // 
            // mnuItemRemoveUserFromProfile
            // 
            this.mnuItemRemoveUserFromProfile.Index = 4;
            this.mnuItemRemoveUserFromProfile.Text = "Remove Users from Profile";
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuItemTools,
            this.mainMenuItemHelp});
            // 
            // mainMenuItemTools
            // 
            this.mainMenuItemTools.Index = 0;
            this.mainMenuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuItemRemoveProfile,
            this.mainMenuItemRenameProfile,
            this.menuItem8,
            this.mainMenuItemAddUsersToProfile,
            this.mainMenuItemRemoveUsersFromProfile,
            this.mainMenuItemMoveUserToProfile});
            this.mainMenuItemTools.Text = "&Tools";
            // 
            // mainMenuItemRemoveProfile
            // 
            this.mainMenuItemRemoveProfile.Index = 0;
            this.mainMenuItemRemoveProfile.Text = "&Remove Profile";
            // 
            // mainMenuItemRenameProfile
            // 
            this.mainMenuItemRenameProfile.Index = 1;
            this.mainMenuItemRenameProfile.Text = "Rename &Profile";
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 2;
            this.menuItem8.Text = "-";
            // 
            // mainMenuItemAddUsersToProfile
            // 
            this.mainMenuItemAddUsersToProfile.Index = 3;
            this.mainMenuItemAddUsersToProfile.Text = "Add &Users to Profile";
            // 
            // mainMenuItemRemoveUsersFromProfile
            // 
            this.mainMenuItemRemoveUsersFromProfile.Index = 4;
            this.mainMenuItemRemoveUsersFromProfile.Text = "R&emove Users from Profile";
            // 
            // mainMenuItemMoveUserToProfile
            // 
            this.mainMenuItemMoveUserToProfile.Index = 5;
            this.mainMenuItemMoveUserToProfile.Text = "&Move User to Profile";
            // 
            // mainMenuItemHelp
            // 
            this.mainMenuItemHelp.Index = 1;
            this.mainMenuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mainMenuItemQuickHelp,
            this.mainMenuItemAbout});
            this.mainMenuItemHelp.Text = "&Help";
            // 
            // mainMenuItemQuickHelp
            // 
            this.mainMenuItemQuickHelp.Index = 0;
            this.mainMenuItemQuickHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.mainMenuItemQuickHelp.Text = "&Quick Help";
            // 
            // mainMenuItemAbout
            // 
            this.mainMenuItemAbout.Index = 1;
            this.mainMenuItemAbout.Text = "&About";
            // 
            // mnuUsers
            // 
            this.mnuUsers.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuItemMoveUserToProfile});
            // 
            // mnuItemMoveUserToProfile
            // 
            this.mnuItemMoveUserToProfile.Index = 0;
            this.mnuItemMoveUserToProfile.Text = "Move User to Profile";
            // 
            // ProfileEditorForm
            // 
            this.ClientSize = new System.Drawing.Size(741, 401);
            this.Controls.Add(this.pnlProfile);
            this.Controls.Add(this.tvProfiles);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.Name = "ProfileEditorForm";
            this.Text = "Profile Editor";
            this.Controls.SetChildIndex(this.tvProfiles, 0);
            this.Controls.SetChildIndex(this.pnlProfile, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            this.pnlProfile.ResumeLayout(false);
            this.ProfileEditorTabControl.ResumeLayout(false);
            this.tpContacts.ResumeLayout(false);
            this.gbContactsSummary.ResumeLayout(false);
            this.gbContactsSummary.PerformLayout();
            this.tpActivities.ResumeLayout(false);
            this.gbActivitiesSummary.ResumeLayout(false);
            this.tpNoteHistories.ResumeLayout(false);
            this.gbNHSummary.ResumeLayout(false);
            this.tpInfo.ResumeLayout(false);
            this.tpMappingFields.ResumeLayout(false);
            this.gbFieldMapping.ResumeLayout(false);
            this.tpOpportunities.ResumeLayout(false);
            this.gbOpportunitiesSummary.ResumeLayout(false);
            this.tpOpportunityMappingFields.ResumeLayout(false);
            this.gbOpportunityFieldMapping.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region event handlers

        /// <summary>
        /// Adds a profile under the selected node, which UpdateCommandAddProfile enables only for a
        /// database node. The profile gets a new GUID ID and the next free default name. It uses
        /// the auto-sync literal both as its group to sync and as its group for new contacts. It
        /// also gets the database's default activity and note/history types, every process in the
        /// cache, and field maps built from the cache for m_accTypeName.
        /// </summary>
        private void OnCommandAddProfile(Command cmd)
        {
            log.Debug("OnCommandAddProfile");
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.tvProfiles.BeginUpdate();
                HHCDBSettings dbSetting = (HHCDBSettings)this.tvProfiles.SelectedNode.Tag;
                SyncProfile profile = new SyncProfile();
                profile.ID = Guid.NewGuid().ToString();
                profile.Name = this.GetDefaultProfileName(this.tvProfiles.SelectedNode);
                DTODBCache dbCache = this.GetDatabaseCache();
                ArrayList groups = new ArrayList();
                groups.Add("-Auto-Sync-PELTERIA-");
                profile.GroupsToSyncGUIDs = (string[])groups.ToArray(typeof(string));
                profile.GroupForNewContactsGUID = "-Auto-Sync-PELTERIA-";
                profile.ActivityTypesToSync = this.GetDefaultActivityTypes(dbCache.ActivityTypeList);
                profile.NHTypesToSync = this.GetDefaultNHTypes(dbCache.NHTypeList);
                profile.ProcessesToSync = dbCache.ProcessList;
                profile.AccountTypeName = m_accTypeName;
                // the cache gets its field lists on first need, as for the field mapping links
                if (dbCache.DTOFieldInfoList == null)
                    m_mainController.CreateFieldInfoListDataForUser(dbSetting, dbSetting.AdminUserName, dbSetting.AdminPassword.getDecryptedText(), dbCache, false, m_accTypeName);
                // These four getters read from the cache that the call above may have just filled.
                // The DTO getters build grid sources from it, and the other two combine DTO and
                // stored field lists with a fresh user's ID.
                profile.DTOFieldInfoList = this.GetDTOFieldInfoList();
                profile.FieldInfoList = this.GetFieldInfoList();
                profile.DTOOpportunityFieldInfoList = this.GetDTOOpportunityFieldInfoList();
                profile.OpportunityFieldInfoList = this.GetOpportunityFieldInfoList();

                PELTERIATreeNode profileNode = new PELTERIATreeNode(profile);
                profileNode.Tag = profile;
                this.tvProfiles.SelectedNode.Nodes.Add(profileNode);
                // Nodes.Add appends, so LastNode is the profile just added. Selecting it raises
                // AfterSelect, which rebuilds the tabs, panes and list for the new profile;
                // BeginUpdate only holds back painting.
                this.tvProfiles.SelectedNode = this.tvProfiles.SelectedNode.LastNode;
                this.tvProfiles.SelectedNode.Text = profileNode.Text;
                if (this.tvProfiles.CanSelect == true)
                {
                    this.tvProfiles.Select();
                }
                this.tvProfiles.EndUpdate();
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                log.Warn("\tError adding profile: " + ex.Message);
                GlobalUtils.Message(WinUIUtils.getResourceString("profile.add.error") + ex.Message,MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs even when building the profile failed, so m_createdNode then holds
                // whichever node is selected at that point. The form is marked dirty in either
                // case.
                m_createdNode = this.tvProfiles.SelectedNode;
                this.FindCreatedNode();
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            log.Debug("/OnCommandAddProfile");
        }

        /// <summary>
        /// Returns the resource text followed by the smallest counter not taken by a child's Text.
        /// With resource text D and children D1 and D2, the first pass matches D1 and moves to 2,
        /// and the second matches D2 and moves to 3. The third pass finds no match, so the loop
        /// ends and returns D3. Each pass restarts from the first child, and match ends false
        /// whenever a pass finishes without a hit.
        /// </summary>
        private string GetDefaultProfileName(TreeNode dbNode)
        {
            int cnt = 1;
            string defaultText = WinUIUtils.getResourceString("text.default");
            bool match = true;
            if (dbNode.Nodes.Count == 0)
            {
                return defaultText + cnt.ToString();
            }
            else
            {
                while (match == true)
                {
                    foreach (TreeNode node in dbNode.Nodes)
                    {
                        if (node.Text.Equals(defaultText + cnt.ToString()))
                        {
                            cnt = cnt + 1;
                            match = true;
                            break;
                        }
                        else
                        {
                            match = false;
                        }
                    }
                }
                return defaultText + cnt.ToString();
            }
        }

        /// <summary>
        /// Asks for confirmation first. On OK, every database user with UseProfile set and this
        /// profile's ID has UseProfile cleared, though SyncProfileID keeps the old ID. The node is
        /// then removed, so SaveFormData no longer writes the profile.
        /// </summary>
        private void OnCommandRemoveProfile(Command cmd)
        {
            log.Debug("OnCommandRemoveProfile");
            DialogResult res = GlobalUtils.Dialog(WinUIUtils.getResourceString("profile.removeprofile.confirmation"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            if (res == DialogResult.OK)
            {
                HHCDBSettings dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
                SyncProfile profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
                PELTERIAUser user = null;
                //Remove Profile from users
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    user = (PELTERIAUser)dbSettings.UserList[i];
                    if (user.UseProfile && user.SyncProfileID.Equals(profile.ID))
                    {
                        user.UseProfile = false;
                    }
                }
                TreeNode dbNode = this.tvProfiles.SelectedNode.Parent;
                this.tvProfiles.SelectedNode.Remove();
                // The database node is selected after Remove (Mono leaves no selection), and the
                // list view is rebuilt for it.
                this.tvProfiles.SelectedNode = dbNode;
                this.InitUsersProfilesListView();
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            log.Debug("/OnCommandRemoveProfile");
        }
        /// <summary>
        /// Database nodes are left alone even though the tree allows label edits on any node.
        /// BeginEdit only starts editing; OnProfiles_AfterLabelEdit validates and stores the new
        /// name. The form is marked dirty here even if that edit is later cancelled.
        /// </summary>
        private void OnCommandRenameProfile(Command cmd)
        {
            if (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
                return;
            this.tvProfiles.SelectedNode.BeginEdit();
            this.IsFormDirty = true;
        }
        /// <summary>
        /// Offers every database user not already bound to this profile. Flagged users with a
        /// non-empty SyncProfileID equal to the profile's ID are left out. Unbound users, users
        /// bound elsewhere, and flagged users with an empty ID are all offered.
        /// </summary>
        private void OnCommandAddUserToProfile(Command cmd)
        {
            log.Debug("OnCommandAddUserToProfile");
            HHCDBSettings dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
            SyncProfile profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
            //We only want the users that are not in this profile
            ArrayList users = new ArrayList();

            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                PELTERIAUser user = dbSettings.UserList[i];
                if (user.UseProfile == true && user.SyncProfileID.Length > 0)
                {
                    if (user.SyncProfileID.Equals(profile.ID) == false)
                    {
                        users.Add(user);
                    }
                }
                else
                {
                    users.Add(user);
                }
            }
            PELTERIAUser[] pelteriaUsers = (PELTERIAUser[])users.ToArray(typeof(PELTERIAUser));

            AddUsersToProfileForm addForm = new AddUsersToProfileForm(pelteriaUsers, "Add Users to Profile");
            //Keep all users that belongs to this database
            ArrayList pelteriaUsersList = new ArrayList();
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                pelteriaUsersList.Add(dbSettings.UserList[i]);
            }

            if (addForm.ShowDialog() == DialogResult.OK)
            {
                foreach (PELTERIAUser user in addForm.PELTERIAUsersList)
                {
                    // Only users whose account type equals the profile's are bound. Each gets
                    // UseProfile, the profile's ID and the profile's settings through
                    // SetUserSettingsFromProfile.
                    if (user.AccountTypeName.Equals(profile.AccountTypeName))
                    {
                        user.UseProfile = true;
                        user.SyncProfileID = profile.ID;
                        this.SetUserSettingsFromProfile(user, profile);

                        //add the user to the list of profile users
                        if (pelteriaUsersList.Contains(user) == false)
                        {
                            pelteriaUsersList.Add(user);
                        }
                    }
                    else
                    {
                        GlobalUtils.Message(string.Format(ResourceMgr.getResourceString("warn.profiles.addusertoprofile"), this.getAccountTypeSelectionText(user.AccountTypeName), this.getAccountTypeSelectionText(profile.AccountTypeName)), "Handheld Contact", MessageBoxIcon.Exclamation);
                        // The first mismatched user stops the loop after the warning. With a
                        // selection of A, B and C where B's type differs, A is bound, and B and C
                        // are not processed.
                        break;
                    }
                }
                //update the user's list
                dbSettings.UserList = (PELTERIAUser[])pelteriaUsersList.ToArray(typeof(PELTERIAUser));
                // UserList is reassigned from pelteriaUsersList, which began with every database
                // user. The list view is then rebuilt so the new members appear under the profile.
                this.InitUsersProfilesListView();
                this.IsFormDirty = true;
                this.btnOKNext.Enabled = true;
            }
            addForm.Dispose();
            log.Debug("/OnCommandAddUserToProfile");
        }

        /// <summary>
        /// Offers the users bound to this profile, plus any user with UseProfile set and an empty
        /// SyncProfileID. Users whose flag is off are never offered. It uses the same selection
        /// dialog as adding, with a different caption.
        /// </summary>
        private void OnCommandRemoveUserFromProfile(Command cmd)
        {
            log.Debug("OnCommandRemoveUserFromProfile");
            HHCDBSettings dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
            SyncProfile profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
            ArrayList users = new ArrayList();

            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                PELTERIAUser user = dbSettings.UserList[i];
                if (user.UseProfile == true && user.SyncProfileID.Length > 0)
                {
                    if (user.SyncProfileID.Equals(profile.ID))
                    {
                        users.Add(user);
                    }
                }
                else if (user.UseProfile == true)
                {
                    users.Add(user);
                }
            }
            PELTERIAUser[] pelteriaUsers = (PELTERIAUser[])users.ToArray(typeof(PELTERIAUser));

            AddUsersToProfileForm addForm = new AddUsersToProfileForm(pelteriaUsers, "Remove Users from Profile");
            //Keep all users that belongs to this database
            ArrayList pelteriaUsersList = new ArrayList();
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                pelteriaUsersList.Add((PELTERIAUser)dbSettings.UserList[i]);
            }

            if (addForm.ShowDialog() == DialogResult.OK)
            {
                foreach (PELTERIAUser user in addForm.PELTERIAUsersList)
                {
                    if (user.AccountTypeName.Equals(profile.AccountTypeName))
                    {
                        user.UseProfile = false;
                        // Detaching clears both the flag and the ID. The user's other settings
                        // keep the values last copied from the profile.
                        user.SyncProfileID = "";
                        //add the user to the list of profile users
                        if (pelteriaUsersList.Contains(user) == false)
                        {
                            pelteriaUsersList.Add(user);
                        }
                    }
                    else
                    {
                        GlobalUtils.Message(string.Format(ResourceMgr.getResourceString("warn.profiles.addusertoprofile"), this.getAccountTypeSelectionText(user.AccountTypeName), this.getAccountTypeSelectionText(profile.AccountTypeName)), "Handheld Contact", MessageBoxIcon.Exclamation);
                        // As when adding, the first type mismatch ends the loop, leaving earlier
                        // users detached and later ones unchanged.
                        break;
                    }
                }
                //update the user's list
                dbSettings.UserList = (PELTERIAUser[])pelteriaUsersList.ToArray(typeof(PELTERIAUser));
                this.InitUsersProfilesListView();
                this.IsFormDirty = true;
                this.btnOKNext.Enabled = true;
            }
            addForm.Dispose();
            log.Debug("/OnCommandRemoveUserFromProfile");
        }

        /// <summary>
        /// Converts the account type name to a string
        /// </summary>
        /// <param name="accType">enum value of the account type</param>
        private string getAccountTypeSelectionText(AccountTypeName accType)
        {
            
                if (accType.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_ENTERPRISE))
                {
                    return WinUIUtils.getResourceString("text.bb.entry");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_BASIC))
                {
                    return WinUIUtils.getResourceString("text.bb.basic");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_WINDOWS_MOBILE_ENTERPRISE))
                {
                    return WinUIUtils.getResourceString("text.wm.entry");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_WINDOWS_MOBILE_BASIC))
                {
                    return WinUIUtils.getResourceString("text.wm.basic");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_WINDOWS_MOBILE_PROFESSIONAL))
                {
                    return WinUIUtils.getResourceString("text.wm.pro");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_IPHONE_ENTERPRISE))
                {
                    return WinUIUtils.getResourceString("text.iPhone.entry");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_IPHONE_BASIC))
                {
                    return WinUIUtils.getResourceString("text.iPhone.basic");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_IPHONE_PROFESSIONAL))
                {
                    return WinUIUtils.getResourceString("text.iPhone.pro");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_ANDROID))
                {
                    return WinUIUtils.getResourceString("text.android");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_IPAD))
                {
                    return WinUIUtils.getResourceString("text.iPad");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_PLAYBOOK))
                {
                    return WinUIUtils.getResourceString("text.playbook");
                }
                else if (accType.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_QNX_PROFESSIONAL))
                {
                    return WinUIUtils.getResourceString("text.bb.qnx");
                }
                else
                {
                    // Reached for ACCOUNTTYPE_NATIVE_BLACKBERRY_PROFESSIONAL and for any value not
                    // tested above, all of which display the text.bb.pro string.
                    return WinUIUtils.getResourceString("text.bb.pro");
                }
            
        }

        /// <summary>
        /// Moves the user selected in the list view to a profile chosen in MoveUserToProfileForm.
        /// The choices come from dbSettings.SyncProfilesList, which SaveFormData rebuilds from the
        /// tree's profile nodes.
        /// </summary>
        private void OnCommandMoveUserToProfile(Command cmd)
        {
            log.Debug("OnCommandMoveUserToProfile");
            HHCDBSettings dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
            SyncProfilesList profilesList = dbSettings.SyncProfilesList;
            MoveUserToProfileForm moveToForm = new MoveUserToProfileForm(profilesList);
            SyncProfile dbProfile = null;
            // UpdateCommandMoveUserToProfile enables this command only when an item is selected in
            // a multi-column, user-listing view. That guarantees that SelectedItems[0] exists and
            // that its Tag is an PELTERIAUser.
            PELTERIAUser user = (PELTERIAUser)this.lvUsersProfiles.SelectedItems[0].Tag;
            //Keep all users that belongs to this database
            ArrayList pelteriaUsersList = new ArrayList();
            for (int i = 0; i < dbSettings.UserList.Length; i++)
            {
                pelteriaUsersList.Add(dbSettings.UserList[i]);
            }

            if (moveToForm.ShowDialog() == DialogResult.OK)
            {
                //get the newly selected profile
                dbProfile = moveToForm.SelectedProfile;
                // The target profile's account type must equal the user's. Otherwise a warning is
                // shown and the user keeps its current profile, although the list is still
                // refreshed and the form marked dirty.
                if (dbProfile.AccountTypeName.Equals(user.AccountTypeName))
                {
                    user.UseProfile = true;
                    user.SyncProfileID = dbProfile.ID;
                    this.SetUserSettingsFromProfile(user, dbProfile);
                    //add the user to the list of profile users
                    if (pelteriaUsersList.Contains(user) == false)
                    {
                        pelteriaUsersList.Add(user);
                    }
                }
                else
                {
                    GlobalUtils.Message(string.Format(ResourceMgr.getResourceString("warn.profiles.moveusertoprofile"), this.getAccountTypeSelectionText(dbProfile.AccountTypeName), this.getAccountTypeSelectionText(user.AccountTypeName)), "Handheld Contact", MessageBoxIcon.Exclamation);
                }
                this.InitUsersProfilesListView();
                this.IsFormDirty = true;
                this.btnOKNext.Enabled = true;
            }
            moveToForm.Dispose();
            log.Debug("/OnCommandMoveUserToProfile");
        }

        /// <summary>
        /// Publishes the created node's profile as CreatedProfile. In the user-based mode, that
        /// user is also bound to the profile and given its settings, so the caller receives the
        /// user already switched. With no created node, CreatedProfile keeps its previous value.
        /// </summary>
        private void OnCommandOKNext(Command cmd)
        {
            if (m_createdNode != null)
            {
                this.CreatedProfile = (SyncProfile)m_createdNode.Tag;
                if (m_currentPELTERIAUser != null)
                {
                    m_currentPELTERIAUser.UseProfile = true;
                    m_currentPELTERIAUser.SyncProfileID = ((SyncProfile)m_createdNode.Tag).ID;
                    this.SetUserSettingsFromProfile(m_currentPELTERIAUser, (SyncProfile)m_createdNode.Tag);
                }
            }
        }

        private void OnCommandAbout(Command cmd)
        {
            var dlg = new AboutForm();
            dlg.ShowDialog();
            dlg.Dispose();
        }
        #endregion

        #region command manager update handlers

        /// <summary>
        /// Each of these update handlers leaves Enabled unchanged when no tree node is selected, so
        /// the command keeps the state from its last update.
        /// </summary>
        private void UpdateCommandAddProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode == null)
            {
                return;
            }
            cmd.Enabled = (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE));

        }

        private void UpdateCommandRenameProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode == null)
            {
                return;
            }
            cmd.Enabled = (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.PROFILE_NODE_TYPE));
        }

        private void UpdateCommandRemoveProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode == null)
            {
                return;
            }
            cmd.Enabled = (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.PROFILE_NODE_TYPE));
        }

        private void UpdateCommandAddUserToProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode == null)
            {
                return;
            }
            cmd.Enabled = (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.PROFILE_NODE_TYPE));
        }

        private void UpdateCommandRemoveUserFromProfile(Command cmd)
        {
            if (tvProfiles.SelectedNode == null)
            {
                return;
            }
            cmd.Enabled = (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.PROFILE_NODE_TYPE));

        }
        /// <summary>
        /// Enabled only when the list view has a selected item and more than one column.
        /// InitUsersProfilesListView builds three columns for a profile's users and one for a
        /// database's profiles, so the column count tells which kind of item is selected.
        /// </summary>
        private void UpdateCommandMoveUserToProfile(Command cmd)
        {
            if (this.lvUsersProfiles.SelectedItems.Count > 0 &&
                this.lvUsersProfiles.SelectedItems[0] != null &&
                this.lvUsersProfiles.Columns.Count > 1)
            {
                cmd.Enabled = true;
            }
            else
            {
                cmd.Enabled = false;
            }
        }

        private void UpdateCommandOKNext(Command cmd)
        {
        }
        #endregion

        #region private helper methods
            /// <summary>
            /// Rebuilds the tree from either every configured database or only the wizard's
            /// database. Profile child nodes come from PELTERIATreeNode's constructor. When a profile
            /// node is being created, its sharing and sync flags are copied from m_createdNode onto
            /// the matching profile in the tree.
            /// </summary>
            private void InitProfilesTreeView()
            {
            log.Debug("InitProfilesTreeView");
        this.tvProfiles.BeginUpdate();
        this.tvProfiles.Nodes.Clear();

        // Without wizard settings, every database from the configuration gets a node. The node
        // text is the database name, which FindCreatedNode compares with m_currentDBName.
        if (m_userWizardDBSettings == null)
        {
            HHCDBSettings[] dbSettings = m_mainController.ConfigurationManager.DBSettingsList;
            for (int i = 0; i < dbSettings.Length; i++)
            {
                PELTERIATreeNode dbNode = new PELTERIATreeNode(dbSettings[i]);
                dbNode.Text = dbSettings[i].CurrentDatabase;
                this.tvProfiles.Nodes.Add(dbNode);
            }
        }
        else
        {
            PELTERIATreeNode dbNode = new PELTERIATreeNode(m_userWizardDBSettings);
            dbNode.Text = m_userWizardDBSettings.CurrentDatabase;
            this.tvProfiles.Nodes.Add(dbNode);
        }

        if (m_createdNode != null)
        {
            // FindCreatedNode returns null when no profile under m_currentDBName carries
            // m_createdNode's name (the wizard's empty node); nothing is selected then.
            this.tvProfiles.SelectedNode = this.FindCreatedNode();
            if (this.tvProfiles.SelectedNode != null && ((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.PROFILE_NODE_TYPE))
            {
                SyncProfile profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
                // Only these five flags are copied from the detached profile; the profile in the
                // tree keeps all its other stored settings.
                profile.OneWaySync = ((SyncProfile)m_createdNode.Tag).OneWaySync;
                profile.AllowExport = ((SyncProfile)m_createdNode.Tag).AllowExport;
                profile.AllowImport = ((SyncProfile)m_createdNode.Tag).AllowImport;
                profile.AllowCalendarExport = ((SyncProfile)m_createdNode.Tag).AllowCalendarExport;
                profile.AllowSendAllData = ((SyncProfile)m_createdNode.Tag).AllowSendAllData;
                this.tvProfiles.SelectedNode.Tag = profile;
            }
        }

        // ExpandAll shows every profile, and Select gives the tree focus once updating has ended.
        this.tvProfiles.ExpandAll();
        this.tvProfiles.EndUpdate();
        this.tvProfiles.Select();
            log.Debug("/InitProfilesTreeView");
        }

        /// <summary>
        /// Searches each database node whose Text equals m_currentDBName and returns the first
        /// child whose Text equals m_createdNode's Text, or null. The comparison is exact and
        /// case-sensitive, so a node renamed after creation no longer matches its old name.
        /// </summary>
        private TreeNode FindCreatedNode()
        {
            TreeNode dbNode=null;
            for (int i = 0; i < this.tvProfiles.Nodes.Count; i++)
            {
                dbNode = tvProfiles.Nodes[i];
                if (dbNode.Text.Equals(m_currentDBName))
                {
                    for (int j = 0; j < dbNode.Nodes.Count; j++)
                    {
                        if (dbNode.Nodes[j].Text.Equals(m_createdNode.Text))
                        {
                            return dbNode.Nodes[j];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the panes for the selected profile and does nothing for a database node. InitTabs
        /// removes the pages an account type does not use, and the matching panes are skipped too:
        /// activities for enterprise types, and notes/histories for enterprise and basic types. For
        /// a Windows Mobile basic profile, activities are filled and notes/histories are not.
        /// </summary>
        private void InitFormControls()
        {
            SyncProfile selectedProfile = this.GetSelectedProfile();
            if (selectedProfile == null)
            {
                return;
            }
            this.InitTabs(selectedProfile);
            this.InitContactsData(selectedProfile);
            if (this.IsProfileEntry(selectedProfile) == false)
            {
                this.InitActivitiesData(selectedProfile);
            }
            if (this.IsProfileBasic(selectedProfile) == false && this.IsProfileEntry(selectedProfile) == false)
            {
                this.InitNHData(selectedProfile);
            }
            this.InitFMData(selectedProfile);
            this.InitOpportunitiesData(selectedProfile);
            this.InitOppFMData(selectedProfile);
        }
        /// <summary>
        /// True for the three basic and three enterprise types, which is exactly the union of
        /// IsProfileBasic and IsProfileEntry. Professional, Android, iPad, PlayBook and QNX types
        /// are not native here. Non-native profiles always list the auto-sync group and get the
        /// drop-down lines of the mapping summary.
        /// </summary>
        private bool IsProfileNative(SyncProfile profile)
        {
            if (profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_BASIC) ||
                profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_ENTERPRISE) ||
                profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_WINDOWS_MOBILE_BASIC) ||
                profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_WINDOWS_MOBILE_ENTERPRISE) ||
                profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_IPHONE_BASIC) ||
                profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_IPHONE_ENTERPRISE))
            {
                return true;
            }
            return false;
        }
        private bool IsProfileEntry(SyncProfile profile)
        {
            if (profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_ENTERPRISE) ||
                profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_WINDOWS_MOBILE_ENTERPRISE) ||
                profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_IPHONE_ENTERPRISE))
            {
                return true;
            }
            return false;
        }
        private bool IsProfileBasic(SyncProfile profile)
        {
            if (profile.AccountTypeName.Equals(AccountTypeName.ACCOUNTTYPE_NATIVE_BLACKBERRY_BASIC) ||
                profile.AccountTypeName == AccountTypeName.ACCOUNTTYPE_WINDOWS_MOBILE_BASIC||
                profile.AccountTypeName == AccountTypeName.ACCOUNTTYPE_NATIVE_IPHONE_BASIC)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reached after UpdateProfileTabControl has put every profile page back, so here
        /// enterprise types lose the activities and notes/histories pages, and basic types lose the
        /// notes/histories page.
        /// </summary>
        private void InitTabs(SyncProfile profile)
        {
            if (this.IsProfileEntry(profile))
            {
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpNoteHistories))
                {
                    this.ProfileEditorTabControl.TabPages.Remove(this.tpNoteHistories);
                }
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpActivities))
                {
                    this.ProfileEditorTabControl.TabPages.Remove(this.tpActivities);
                }
            }
            else if (this.IsProfileBasic(profile))
            {
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpNoteHistories))
                {
                    this.ProfileEditorTabControl.TabPages.Remove(this.tpNoteHistories);
                }
            }
            else
            {
                // Every other account type shows both pages, reinserted here if missing.
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpNoteHistories) == false)
                {
                    this.ProfileEditorTabControl.TabPages.Insert(2,this.tpNoteHistories);
                }
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpActivities) == false)
                {
                    this.ProfileEditorTabControl.TabPages.Insert(1,this.tpActivities);
                }
            }
        }
        /// <summary>
        /// Shows the sync mode and the names of the selected groups; the group pane is disabled
        /// when all contacts are synced. Group names come from walking the cache's group tree for
        /// the profile's GUIDs, which also sets m_groupForNewContactsName on the way.
        /// </summary>
        private void InitContactsData(SyncProfile profile)
        {
            if (profile.SyncAllContacts == true)
            {
                this.tbSyncAllContacts.Text = WinUIUtils.getResourceString("text.allcontacts");
                this.cspContactsSummary.Enabled = false;
            }
            else
            {
                this.tbSyncAllContacts.Text = WinUIUtils.getResourceString("text.selectedgroups");
                this.cspContactsSummary.Enabled = true;
            }
            ArrayList groups = new ArrayList();
            this.GetGroupNamesFromGuids(profile.GroupsToSyncGUIDs, this.GetDatabaseCache().GroupList, groups, profile);
            string groupName = "";
            for (int i = 0; i < groups.Count; i++)
            {
                groupName = (string)groups[i];
                // Names that begin with the auto-sync literal but are longer are taken out of the
                // list, while the exact literal is kept.
                if (groupName.StartsWith("-Auto-Sync-PELTERIA-") && groupName.Equals("-Auto-Sync-PELTERIA-") == false)
                {
                    groups.Remove(groupName);
                }
            }
            // Non-native profiles get the auto-sync group whenever it is missing. Otherwise, for a
            // native profile or when the name is already present, it is appended when no name was
            // found or the number of names differs from the number of stored GUIDs. For example,
            // three GUIDs with one unmatched leave two names, so it is appended.
            if (this.IsProfileNative(profile) == false && groups.Contains("-Auto-Sync-PELTERIA-") == false)
            {
                groups.Add("-Auto-Sync-PELTERIA-");
            }
            else if (groups.Count == 0 || groups.Count != profile.GroupsToSyncGUIDs.Length)
            {
                groups.Add("-Auto-Sync-PELTERIA-");
            }
            string[] groupNamesArray = (string[])groups.ToArray(typeof(string));
            this.cspContactsSummary.SetControlsText(groupNamesArray, m_groupForNewContactsName);
        }

        /// <summary>
        /// Turns the profile's three activity enums into display text and collects its activity
        /// type names; GetActivityTypeNames may fill ActivityTypesToSync with defaults on the way.
        /// </summary>
        private void InitActivitiesData(SyncProfile profile)
        {
            string scheduledForText = this.GetScheduledForText(profile);
            string startingText = this.GetStartingText(profile);
            string endingText = this.GetEndingText(profile);
            string[] actTypes = this.GetActivityTypeNames(profile);
            this.aspActivitiesSummary.SetControlsText(profile.SyncActivities, scheduledForText, startingText, endingText, actTypes);
        }

        private void InitNHData(SyncProfile profile)
        {
            bool recentNotes = false;
            // The recent-notes flag is on when the history count is anything but NO_H or the note
            // count is anything but NO_N.
            if (!profile.NumberHToSync.Equals(NumberHToSync.NO_H) ||
                !profile.NumberNToSync.Equals(NumberNToSync.NO_N))
            {
                recentNotes = true;
            }
            string numberNText = this.GetMostRecentNText(profile);
            string numberHText = this.GetMostRecentHText(profile);
            string[] nhTypes = this.GetNHTypeNames(profile);
            this.nhspNHSummary.SetControlsText(recentNotes, numberNText, numberHText, nhTypes);
        }
        /// <summary>
        /// Statuses are passed as stored; process names come from ProcessesToSync, or form an empty
        /// array when that is null.
        /// </summary>
        private void InitOpportunitiesData(SyncProfile profile)
        {
            bool syncOpportunities = false;
            syncOpportunities = profile.SyncOpportunities;
            string[] processTypes = this.GetProcessNames(profile);
            string[] statusTypes = profile.StatusesToSync;
            this.ospOpportunitiesSummary.SetControlsText(syncOpportunities, statusTypes, processTypes);
        }
        /// <summary>
        /// A profile without a FieldInfoList gets an empty summary, so GetFieldMappingData is only
        /// called with a list to read.
        /// </summary>
        private void InitFMData(SyncProfile profile)
        {
            string fmData;
            if (profile.FieldInfoList != null)
            {
                fmData = this.GetFieldMappingData(profile);
            }
            else
            {
                fmData = "";
            }
            this.FMSummaryPanel.SetControlsText(fmData);
        }

        private void InitOppFMData(SyncProfile profile)
        {
            string fmData;
            if (profile.OpportunityFieldInfoList != null)
            {
                fmData = this.GetOpportunityFieldMappingData(profile);
            }
            else
            {
                fmData = "";
            }
            this.OppFMSummaryPanel.SetControlsText(fmData);
        }
        /// <summary>
        /// Lists the profiles of the selected database or the users of the selected profile
        /// </summary>
        private void InitUsersProfilesListView()
        {
            // Needs a selected node. A database node lists its profiles in one column. A profile
            // node lists, in three columns, the database users with UseProfile set and a
            // SyncProfileID equal to the profile's ID. Each item's Tag holds the profile or user,
            // and the move command and the list's context menu test the column count to tell the
            // two views apart.
            TreeNode tn = this.tvProfiles.SelectedNode;

            if (((PELTERIATreeNode)tn).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
            {
                lvUsersProfiles.BeginUpdate();
                lvUsersProfiles.Items.Clear();
                lvUsersProfiles.Columns.Clear();

                lvUsersProfiles.Columns.Add("Profile Name", 250, HorizontalAlignment.Left);

                for (int i = 0; i < tn.Nodes.Count; i++)
                {
                    SyncProfile profile = (SyncProfile)tn.Nodes[i].Tag;
                    ListViewItem lvi = new ListViewItem(new string[] { profile.Name });
                    lvi.Tag = profile;
                    lvUsersProfiles.Items.Add(lvi);
                }

                lvUsersProfiles.EndUpdate();
            }
            else
            {
                lvUsersProfiles.BeginUpdate();
                lvUsersProfiles.Items.Clear();
                lvUsersProfiles.Columns.Clear();

                //Add columns headers
                lvUsersProfiles.Columns.Add(WinUIUtils.getResourceString("text.act.user.name"), 100, HorizontalAlignment.Left);
                lvUsersProfiles.Columns.Add(WinUIUtils.getResourceString("text.pelteria.user.name"), 100, HorizontalAlignment.Left);
                lvUsersProfiles.Columns.Add(WinUIUtils.getResourceString("text.dbname"), 150, HorizontalAlignment.Left);

                // A profile node's parent is its database node, whose Tag supplies the user list.
                HHCDBSettings dbSettings = (HHCDBSettings)tn.Parent.Tag;
                SyncProfile profile = (SyncProfile)tn.Tag;


                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser user = dbSettings.UserList[i];
                    if (user.UseProfile == true &&
                        user.SyncProfileID.Equals(profile.ID))
                    {
                        ListViewItem lvi = new ListViewItem(new string[] { user.DBUserName, user.PELTERIAUserName, dbSettings.CurrentDatabase });
                        lvi.Tag = user;
                        lvUsersProfiles.Items.Add(lvi);
                    }
                }
                lvUsersProfiles.EndUpdate();
            }
        }

        /// <summary>
        /// Opens the field mapping editor for the selected profile. A missing DTOFieldInfoList is
        /// first taken from the created node's profile. If it is still missing, the controller
        /// loads the field data and the list is rebuilt from the profile's stored map, or the
        /// cache's when the profile has none. On OK, the edited rows become the profile's field map
        /// and are copied to every user bound to the profile.
        /// </summary>
        private void OnChangeFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string dbName;
            HHCDBSettings dbSettings=null;
            SyncProfile profile = null;
            //look for the db name
            if (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Tag;
            }
            else
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
            }
            dbName = dbSettings.CurrentDatabase;
            DTODBCache dbCache = m_mainController.GetDBCache(dbName);
            profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
            // Keeps profile.Name in step with the node label before the dialog and the user
            // updates see the profile.
            profile.Name = this.tvProfiles.SelectedNode.Text;
            if (profile.DTOFieldInfoList == null && m_createdNode != null)
            {

                profile.DTOFieldInfoList = ((SyncProfile)m_createdNode.Tag).DTOFieldInfoList;
            }
            if (profile.DTOFieldInfoList == null && dbCache != null)
            {
                // a profile read from the settings file has its field map but not its grid rows
                m_mainController.CreateFieldInfoListDataForUser(dbSettings, dbSettings.AdminUserName, dbSettings.AdminPassword.getDecryptedText(), dbCache, false, profile.AccountTypeName);
                profile.DTOFieldInfoList = MainController.CreateDTOFieldInfoList(profile.FieldInfoList ?? dbCache.FieldInfoList, PELTERIAAppSettings.getMapOptions(false, null, profile.AccountTypeName), dbCache.FieldStructTable);
            }

            FieldMappingForm fmForm = new FieldMappingForm(dbCache, profile);
            DialogResult res = fmForm.ShowDialog();
            string id = "";
            if (res == DialogResult.OK)
            {
                DTOFieldInfo[] dtoFIList = fmForm.GetDTOFieldInfoList();
                profile.DTOFieldInfoList = dtoFIList;
                //look for the adim user's ID
                if (dbCache != null)
                {
                    // The admin user's ID is looked up case-insensitively in the cache. The last
                    // match wins, and id stays empty when nothing matches or there is no cache. It
                    // is passed to CreateFieldInfoList together with the previous field map.
                    for (int i = 0; i < dbCache.UserList.Length; i++)
                    {
                        if (dbCache.UserList[i].DBUserName.ToUpper() == dbSettings.AdminUserName.ToUpper())
                        {
                            id = dbCache.UserList[i].ID;
                        }
                    }
                }
                profile.FieldInfoList = FieldMapUtil.CreateFieldInfoList(dtoFIList, profile.FieldInfoList, id);
                this.InitFMData(profile);
                //load all the users that use this profile
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    // Only users with UseProfile set and this profile's ID receive the new
                    // mapping; users of other profiles are untouched.
                    PELTERIAUser user = dbSettings.UserList[i];
                    if (user.UseProfile && user.SyncProfileID == profile.ID)
                    {
                        this.SetUserSettingsFromProfile(user, profile);
                    }
                }
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            fmForm.Dispose();
        }

        /// <summary>
        /// Case-insensitive lookup by database user name; returns the first match, or null when
        /// none matches.
        /// </summary>
        private PELTERIAUser GetPELTERIAUserFromCache(PELTERIAUser[] userList, string dbUserName)
        {
            for (int i = 0; i < userList.Length; i++)
            {
                PELTERIAUser hu = (PELTERIAUser)userList[i];
                if (((PELTERIAUser)hu).DBUserName.ToUpper().Equals(dbUserName.ToUpper()))
                {
                    hu.DTOFieldInfoList = userList[i].DTOFieldInfoList;
                    return hu;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the user wizard as a dialog for the selected profile with the argument 3; the
        /// activities, notes/histories and opportunities links do the same with 4, 5 and 7. On a
        /// non-null result, the pane is refilled from the profile. Every user in the returned
        /// settings that is bound to this profile then gets the profile's settings.
        /// </summary>
        private void OnChangeContacts_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Debug("OnChangeContacts_LinkClicked");
            HHCDBSettings dbSettings;
            SyncProfile profile=null;
            if (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Tag;
            }
            else
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
                profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
                profile.Name = this.tvProfiles.SelectedNode.Text;
            }
            DTOUserWizardData dtoUserWizardData = DTOUserWizardDataFactory.GetDTOUserWizardDataForProfile(profile, dbSettings);
            HHCDBSettings dbResult = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 3, m_mainController);
            if (dbResult != null)
            {
                dbSettings = dbResult;
                this.InitContactsData(profile);
                //load all the users that use this profile
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser user = dbSettings.UserList[i];
                    if (user.UseProfile && user.SyncProfileID == profile.ID)
                    {
                        this.SetUserSettingsFromProfile(user, profile);
                    }
                }
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            log.Debug("/OnChangeContacts_LinkClicked");
        }

        /// <summary>
        /// Same flow as the contacts link, refilling the activities pane afterwards.
        /// </summary>
        private void OnChangeActivities_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Debug("OnChangeActivities_LinkClicked");
            HHCDBSettings dbSettings;
            SyncProfile profile = null;
            if (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Tag;
            }
            else
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
                profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
                profile.Name = this.tvProfiles.SelectedNode.Text;
            }
            DTOUserWizardData dtoUserWizardData = DTOUserWizardDataFactory.GetDTOUserWizardDataForProfile(profile, dbSettings);
            HHCDBSettings dbResult = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 4, m_mainController);
            if (dbResult != null)
            {
                dbSettings = dbResult;
                this.InitActivitiesData(profile);
                //load all the users that use this profile
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser user = dbSettings.UserList[i];
                    if (user.UseProfile && user.SyncProfileID == profile.ID)
                    {
                        this.SetUserSettingsFromProfile(user, profile);
                    }
                }
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            log.Debug("/OnChangeActivities_LinkClicked");
        }

        /// <summary>
        /// Same flow as the contacts link, refilling the notes/histories pane afterwards.
        /// </summary>
        private void OnChangeNH_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Debug("OnChangeNH_LinkClicked");
            HHCDBSettings dbSettings;
            SyncProfile profile = null;
            if (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Tag;
            }
            else
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
                profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
                profile.Name = this.tvProfiles.SelectedNode.Text;
            }
            DTOUserWizardData dtoUserWizardData = DTOUserWizardDataFactory.GetDTOUserWizardDataForProfile(profile, dbSettings);
            HHCDBSettings dbResult = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 5, m_mainController);
            if (dbResult != null)
            {
                dbSettings = dbResult;
                this.InitNHData(profile);
                //load all the users that use this profile
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser user = dbSettings.UserList[i];
                    if (user.UseProfile && user.SyncProfileID == profile.ID)
                    {
                        this.SetUserSettingsFromProfile(user, profile);
                    }
                }
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            log.Debug("/OnChangeNH_LinkClicked");
        }

        /// <summary>
        /// Same flow as the contacts link, refilling the opportunities pane afterwards.
        /// </summary>
        private void OnOpportunities_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Debug("OnChangeOpportunities_LinkClicked");
            HHCDBSettings dbSettings;
            SyncProfile profile = null;
            if (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Tag;
            }
            else
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
                profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
                profile.Name = this.tvProfiles.SelectedNode.Text;
            }
            DTOUserWizardData dtoUserWizardData = DTOUserWizardDataFactory.GetDTOUserWizardDataForProfile(profile, dbSettings);
            HHCDBSettings dbResult = WizardHelper.RunUserWizardAsDialog(dtoUserWizardData, 7, m_mainController);
            if (dbResult != null)
            {
                dbSettings = dbResult;
                this.InitOpportunitiesData(profile);
                //load all the users that use this profile
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser user = dbSettings.UserList[i];
                    if (user.UseProfile && user.SyncProfileID == profile.ID)
                    {
                        this.SetUserSettingsFromProfile(user, profile);
                    }
                }
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            log.Debug("/OnChangeOpportunities_LinkClicked");
        }

        /// <summary>
        /// Mirrors the field mapping link for opportunity fields. It uses the opportunity DTO rows,
        /// map options and field structure table, and stores the result in
        /// OpportunityFieldInfoList.
        /// </summary>
        private void OnOpportunityFieldMapping_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string dbName;
            HHCDBSettings dbSettings = null;
            SyncProfile profile = null;
            //look for the db name
            if (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Tag;
            }
            else
            {
                dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Parent.Tag;
            }
            dbName = dbSettings.CurrentDatabase;
            DTODBCache dbCache = m_mainController.GetDBCache(dbName);
            profile = (SyncProfile)this.tvProfiles.SelectedNode.Tag;
            profile.Name = this.tvProfiles.SelectedNode.Text;
            if (profile.DTOOpportunityFieldInfoList == null && m_createdNode != null)
            {

                profile.DTOOpportunityFieldInfoList = ((SyncProfile)m_createdNode.Tag).DTOOpportunityFieldInfoList;
            }
            if (profile.DTOOpportunityFieldInfoList == null && dbCache != null)
            {
                m_mainController.CreateFieldInfoListDataForUser(dbSettings, dbSettings.AdminUserName, dbSettings.AdminPassword.getDecryptedText(), dbCache, false, profile.AccountTypeName);
                profile.DTOOpportunityFieldInfoList = MainController.CreateDTOOpportunityFieldInfoList(profile.OpportunityFieldInfoList ?? dbCache.OpportunityFieldInfoList, PELTERIAAppSettings.getOpportunityMapOptions(false, null, profile.AccountTypeName), dbCache.OpportunityFieldStructTable);
            }

            OpportunityFieldMappingForm fmForm = new OpportunityFieldMappingForm(dbCache, profile);
            DialogResult res = fmForm.ShowDialog();
            string id = "";
            if (res == DialogResult.OK)
            {
                DTOOpportunityFieldInfo[] dtoFIList = fmForm.GetDTOOpportunityFieldInfoList();
                profile.DTOOpportunityFieldInfoList = dtoFIList;
                //look for the adim user's ID
                if (dbCache != null)
                {
                    for (int i = 0; i < dbCache.UserList.Length; i++)
                    {
                        if (dbCache.UserList[i].DBUserName.ToUpper() == dbSettings.AdminUserName.ToUpper())
                        {
                            id = dbCache.UserList[i].ID;
                        }
                    }
                }
                profile.OpportunityFieldInfoList = FieldMapUtil.CreateOpportunityFieldInfoList(dtoFIList, profile.OpportunityFieldInfoList, id);
                this.InitOppFMData(profile);
                //load all the users that use this profile
                for (int i = 0; i < dbSettings.UserList.Length; i++)
                {
                    PELTERIAUser user = dbSettings.UserList[i];
                    if (user.UseProfile && user.SyncProfileID == profile.ID)
                    {
                        this.SetUserSettingsFromProfile(user, profile);
                    }
                }
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            fmForm.Dispose();
        }

        /// <summary>
        /// A right-click first selects the node under the pointer, which raises AfterSelect. It
        /// then shows the database or profile menu, so that menu's commands act on that node.
        /// </summary>
        private void OnProfiles_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X, e.Y);
                PELTERIATreeNode node = (PELTERIATreeNode)this.tvProfiles.GetNodeAt(p);
                if (node != null)
                {
                    this.tvProfiles.SelectedNode = node;

                    switch (node.NodeType)
                    {
                        case PELTERIANodeType.ROOT_NODE_TYPE:
                            break;
                        case PELTERIANodeType.DATABASE_NODE_TYPE:
                            this.mnuDB.Show(this.tvProfiles, p);
                            break;
                        case PELTERIANodeType.PROFILE_NODE_TYPE:
                            this.mnuProfile.Show(this.tvProfiles, p);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Empty space shows the database menu without changing the selection, so Add
                    // Profile acts on whichever node was selected before.
                    this.mnuDB.Show(this.tvProfiles, p);
                }
            }
        }

        /// <summary>
        /// Order matters: UpdateProfileTabControl restores the full set of profile pages,
        /// InitFormControls then removes through InitTabs those the account type does not use, and
        /// the list view is rebuilt last.
        /// </summary>
        private void OnProfiles_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.UpdateProfileTabControl();
            this.InitFormControls();
            this.InitUsersProfilesListView();
        }

        /// <summary>
        /// Only profile labels may change. A null Label means the edit ended without a new text and
        /// is cancelled. An empty label, or one IsProfileExist finds among the profiles, is
        /// rejected with a message and editing restarts. An accepted label becomes the profile's
        /// Name, and the TreeView applies it to the node after the handler returns.
        /// </summary>
        private void OnProfiles_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            PELTERIATreeNode node = (PELTERIATreeNode)this.tvProfiles.SelectedNode;

            if (node.NodeType.Equals(PELTERIANodeType.PROFILE_NODE_TYPE))
            {
                SyncProfile profile = (SyncProfile)node.Tag;
                if (e.Label == null)
                {
                    e.CancelEdit = true;
                    return;
                }
                else if (e.Label.Equals(""))
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("profile.validation.name"), MessageBoxIcon.Exclamation);
                    e.CancelEdit = true;
                    e.Node.BeginEdit();
                    return;
                }
                else if (IsProfileExist(e.Label))
                {
                    GlobalUtils.Message(WinUIUtils.getResourceString("profile.validation.repeatedname"), MessageBoxIcon.Exclamation);
                    e.CancelEdit = true;
                    e.Node.BeginEdit();
                    return;
                }
                profile.Name = e.Label;
                this.btnOKNext.Enabled = true;
                this.IsFormDirty = true;
            }
            else
            {
                // Database nodes always cancel, so their label keeps the database name that
                // FindCreatedNode compares against.
                e.CancelEdit = true;
            }
            
        }

        private void OnProfiles_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
        }

        /// <summary>
        /// Acts only while a database node is selected, when the list shows profiles. The tree
        /// selection moves to the child profile whose Name equals the double-clicked item's Name.
        /// After a match, SelectedNode is that profile node, which has no children, so the loop
        /// ends.
        /// </summary>
        private void OnUsersProfiles_DoubleClick(object sender, EventArgs e)
        {
            SyncProfile profile = this.GetSelectedProfile();
            if (profile != null)
                return;
            HHCDBSettings dbSettings = (HHCDBSettings)this.tvProfiles.SelectedNode.Tag;
            profile = (SyncProfile)this.lvUsersProfiles.SelectedItems[0].Tag;
            for (int i = 0; i < this.tvProfiles.SelectedNode.Nodes.Count; i++)
            {
                if (((SyncProfile)this.tvProfiles.SelectedNode.Nodes[i].Tag).Name.Equals(profile.Name))
                    this.tvProfiles.SelectedNode = this.tvProfiles.SelectedNode.Nodes[i];
            }
        }

        /// <summary>
        /// Shows the move menu only for a user row. Profile rows fail the column-count test, and
        /// rows with a null Tag are ignored as well.
        /// </summary>
        private void OnUsersProfiles_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Point p = new Point(e.X, e.Y);
                ListViewItem lvi = this.lvUsersProfiles.GetItemAt(e.X, e.Y);
                if (lvi == null)
                    return;
                //ignoe the event if the clicked item is a profile
                if (this.lvUsersProfiles.Columns.Count > 1)
                {
                    PELTERIAUser user = (PELTERIAUser)lvi.Tag;
                    if (user != null)
                    {
                        this.mnuUsers.Show(this.lvUsersProfiles, p);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Case-insensitive duplicate check used by label editing. When the selected node has no
        /// children, its siblings are searched, itself included; otherwise its own children are
        /// searched. Renaming a profile to Sales is refused when a sibling is named SALES. A
        /// database node without profiles has no parent, so it returns false.
        /// </summary>
        private bool IsProfileExist(string name)
        {
            if (this.tvProfiles.SelectedNode.Nodes.Count == 0)
            {
                if (this.tvProfiles.SelectedNode.Parent != null)
                {
                    for (int i = 0; i < this.tvProfiles.SelectedNode.Parent.Nodes.Count; i++)
                    {
                        if (this.tvProfiles.SelectedNode.Parent.Nodes[i].Text.ToUpper().Equals(name.ToUpper()))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.tvProfiles.SelectedNode.Nodes.Count; i++)
                {
                    if (this.tvProfiles.SelectedNode.Nodes[i].Text.ToUpper().Equals(name.ToUpper()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the selected node's profile, or null for a database node; SelectedNode must not
        /// be null.
        /// </summary>
        private SyncProfile GetSelectedProfile()
        {
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.PROFILE_NODE_TYPE))
            {
                return (SyncProfile)tvProfiles.SelectedNode.Tag;
            }
            return null;
        }

        /// <summary>
        /// Returns the display text whose EnumValue equals the enum's integer value in the resource
        /// list, or an empty string when none matches. The two activity-range getters and the two
        /// note/history count getters below work the same way.
        /// </summary>
        private string GetScheduledForText(SyncProfile profile)
        {
            ArrayList resourceItems = ResourceUtils.createScheduledForList();
            int syncActivitiesForVal = (int)profile.SyncActivitiesFor;
            for (int i = 0; i < resourceItems.Count; i++)
            {
                if (((EnumeratedDataSource)resourceItems[i]).EnumValue.Equals(syncActivitiesForVal))
                    return ((EnumeratedDataSource)resourceItems[i]).Data;
            }
            return "";
        }

        private string GetStartingText(SyncProfile profile)
        {
            ArrayList resourceItems = ResourceUtils.createActivityStartingList();
            int syncActivitiesStartingVal = (int)profile.SyncActivitiesStarting;
            for (int i = 0; i < resourceItems.Count; i++)
            {
                if (((EnumeratedDataSource)resourceItems[i]).EnumValue.Equals(syncActivitiesStartingVal))
                    return ((EnumeratedDataSource)resourceItems[i]).Data;
            }
            return "";
        }

        private string GetEndingText(SyncProfile profile)
        {
            ArrayList resourceItems = ResourceUtils.createActivityEndingList();
            int syncActivitiesEndingVal = (int)profile.SyncActivitiesEnding;
            for (int i = 0; i < resourceItems.Count; i++)
            {
                if (((EnumeratedDataSource)resourceItems[i]).EnumValue.Equals(syncActivitiesEndingVal))
                    return ((EnumeratedDataSource)resourceItems[i]).Data;
            }
            return "";
        }

        /// <summary>
        /// Collects the names of the activity types to sync. When none are stored but activity sync
        /// is on, the database's default types are written into the profile itself, so merely
        /// showing a profile can change it.
        /// </summary>
        private string[] GetActivityTypeNames(SyncProfile profile)
        {
            ArrayList names = new ArrayList();
            
            if (profile.ActivityTypesToSync != null)
            {
                for (int i = 0; i < profile.ActivityTypesToSync.Length; i++)
                {
                    names.Add(profile.ActivityTypesToSync[i].ActivityTypeName);
                }
            }
            else if (profile.SyncActivities == true)
            {
                // If the first time editing profile, the settings object may not have had its 
                // ActivityTypesToSync array instantiated yet, so do it now.
                DTODBCache dbCache = this.GetDatabaseCache();
                profile.ActivityTypesToSync = this.GetDefaultActivityTypes(dbCache.ActivityTypeList);
                for (int i = 0; i < profile.ActivityTypesToSync.Length; i++)
                {
                    names.Add(profile.ActivityTypesToSync[i].ActivityTypeName);
                }
            }
            string[] actTypeNames = (string[])names.ToArray(typeof(string));
            return actTypeNames;
        }

        private string GetMostRecentHText(SyncProfile profile)
        {
            ArrayList resourceItems = ResourceUtils.createNoHToSyncList();
            int mostRecentHVal = (int)profile.NumberHToSync;
            for (int i = 0; i < resourceItems.Count; i++)
            {
                if (((EnumeratedDataSource)resourceItems[i]).EnumValue.Equals(mostRecentHVal))
                    return ((EnumeratedDataSource)resourceItems[i]).Data;
            }
            return "";
        }
        private string GetMostRecentNText(SyncProfile profile)
        {
            ArrayList resourceItems = ResourceUtils.createNoNToSyncList();
            int mostRecentNVal = (int)profile.NumberNToSync;
            for (int i = 0; i < resourceItems.Count; i++)
            {
                if (((EnumeratedDataSource)resourceItems[i]).EnumValue.Equals(mostRecentNVal))
                    return ((EnumeratedDataSource)resourceItems[i]).Data;
            }
            return "";
        }

        /// <summary>
        /// Counts the entries whose IsMapped is true; three mapped fields out of ten give 3.
        /// </summary>
        private int CountMappedFields(PELTERIAFieldInfo[] dtoFIList)
        {
            int mappedFields = 0;
            for (int i = 0; i < dtoFIList.Length; i++)
            {
                if (dtoFIList[i].IsMapped == true)
                    mappedFields++;
            }
            return mappedFields;
        }

        /// <summary>
        /// Expresses a size as a percentage of ConfigDataValues.MaxConfigDataSize and throws when
        /// that maximum is 0. If the maximum were 50000, a size of 8705 would give 17.41.
        /// </summary>
        private double CalculateDropDownSizeInPercentage(int totalDropDownSize)
        {
            int maxConfigDataSize = ConfigDataValues.MaxConfigDataSize;
            if (maxConfigDataSize == 0)
            {
                throw new ApplicationException(WinUIUtils.getResourceString("warn.configsize.notset"));
            }
            double percentage = ((double)totalDropDownSize / (double)maxConfigDataSize) * 100;
            return percentage;
        }

        /// <summary>
        /// Estimates the configuration size taken by synced drop-downs and reports whether
        /// ConfigDataValues accepts it. Only fields with SyncDropDown set and a non-null DropDown
        /// add their item-name lengths and item counts. Any exception is logged and yields false,
        /// and the ref values are written only if the loop completed.
        /// </summary>
        public static bool CheckDropDownListsSize(ref int totalDropDownsSize, ref int totalDropDownsItems, PELTERIAFieldInfo[] dtoFIList)
        {
            PELTERIAFieldInfo fi = null;
            int mappedFieldsSize = 8000; //just in case someother logic changes in the future, at 4000 chars per mapped fields max
            string itemCode = "<Item Type=''N''><ItemName></ItemName></Item>";
            int totalDropDownsItemsSize = 0;
            int dropDownsItemsCount = 0;
            bool success = false;
            try
            {
                for (int i = 0; i < dtoFIList.Length; i++)
                {
                    fi = dtoFIList[i];
                    //calculate the dropdown data
                    if (fi.SyncDropDown == true && fi.DropDown != null)
                    {
                        for (int j = 0; j < fi.DropDown.ItemCount; j++)
                        {
                            totalDropDownsItemsSize = totalDropDownsItemsSize + fi.DropDown.ListItems[j].ItemName.Length;
                        }
                        dropDownsItemsCount = dropDownsItemsCount + fi.DropDown.ItemCount;
                    }
                }
                totalDropDownsItems = dropDownsItemsCount;
                // The size is the name lengths, plus the fixed 8000, plus 1.5 times the
                // 45-character item template per item, truncated to int. Two fields with ten items
                // whose names total 30 characters give 30 + 8000 + 675 = 8705.
                totalDropDownsSize = totalDropDownsItemsSize + mappedFieldsSize + (int)(totalDropDownsItems * itemCode.Length * 1.5f);
                success = ConfigDataValues.IsValidConfigDataSize(totalDropDownsSize);

            }
            catch (Exception ex)
            {
                log.Warn("\tError - CheckDropDownListsSize: " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Counts fields whose drop-down has at least one item, whether or not SyncDropDown is set;
        /// the opportunity version below does the same for opportunity fields.
        /// </summary>
        private int CountFieldsWithDropDownItems(PELTERIAFieldInfo[] dtoFIList)
        {
            int count = 0;
            foreach (PELTERIAFieldInfo fi in dtoFIList)
            {
                if (fi.DropDown != null && fi.DropDown.ItemCount > 0)
                    count++;
            }
            return count;
        }

        private int CountOpportunityFieldsWithDropDownItems(PELTERIAOpportunityFieldInfo[] dtoFIList)
        {
            int count = 0;
            foreach (PELTERIAOpportunityFieldInfo fi in dtoFIList)
            {
                if (fi.DropDown != null && fi.DropDown.ItemCount > 0)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Builds the mapping summary. The first line gives the mapped and total field counts.
        /// Non-native profiles add the number of fields with drop-downs, the total drop-down items
        /// and the estimated size as a percentage. Each format call also receives
        /// Environment.NewLine as its last argument.
        /// </summary>
        private string GetFieldMappingData(SyncProfile profile)
        {
            PELTERIAFieldInfo[] dtoFIList = profile.FieldInfoList;
            int mappedFields = FieldMapUtil.CountMappedFields(dtoFIList);
            StringBuilder sb = new StringBuilder();
            int totalDropDownsSize = 0;
            int totalDropDownsItems = 0;
            // The two ref results feed the item-count and percentage lines below.
            FieldMapUtil.CheckDropDownListsSize(ref totalDropDownsSize, ref totalDropDownsItems, profile.FieldInfoList);

            sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"), mappedFields, profile.FieldInfoList.Length, Environment.NewLine));
            if (this.IsProfileNative(profile) == false)
            {
                sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"), this.CountFieldsWithDropDownItems(profile.FieldInfoList), Environment.NewLine));
                sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"), totalDropDownsItems, Environment.NewLine));
                sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"), this.CalculateDropDownSizeInPercentage(totalDropDownsSize), Environment.NewLine));
            }
            return sb.ToString();
        }

        private string GetOpportunityFieldMappingData(SyncProfile profile)
        {
            PELTERIAOpportunityFieldInfo[] dtoFIList = profile.OpportunityFieldInfoList;
            int mappedFields = FieldMapUtil.CountOpportunityMappedFields(dtoFIList);
            StringBuilder sb = new StringBuilder();
            int totalDropDownsSize = 0;
            int totalDropDownsItems = 0;
            FieldMapUtil.CheckOpportunityDropDownListsSize(ref totalDropDownsSize, ref totalDropDownsItems, profile.OpportunityFieldInfoList);

            sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text1"), mappedFields, profile.OpportunityFieldInfoList.Length, Environment.NewLine));
            if (this.IsProfileNative(profile) == false)
            {
                sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text2"), this.CountOpportunityFieldsWithDropDownItems(profile.OpportunityFieldInfoList), Environment.NewLine));
                sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text3"), totalDropDownsItems, Environment.NewLine));
                sb.Append(string.Format(WinUIUtils.getResourceString("dbwizard.fieldmapping.text4"), this.CalculateDropDownSizeInPercentage(totalDropDownsSize), Environment.NewLine));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns the note/history type names, or an empty array when none are stored; unlike
        /// activity types, no defaults are filled in here.
        /// </summary>
        private string[] GetNHTypeNames(SyncProfile profile)
        {
            ArrayList names = new ArrayList();
            if (profile.NHTypesToSync != null)
            {
                for (int i = 0; i < profile.NHTypesToSync.Length; i++)
                {
                    names.Add(profile.NHTypesToSync[i].NHistoryTypeName);
                }
            }
            string[] nhTypeNames = (string[])names.ToArray(typeof(string));
            return nhTypeNames;
        }

        private string[] GetProcessNames(SyncProfile profile)
        {
            ArrayList names = new ArrayList();
            if (profile.ProcessesToSync != null)
            {
                for (int i = 0; i < profile.ProcessesToSync.Length; i++)
                {
                    names.Add(profile.ProcessesToSync[i].ProcessName);
                }
            }
            string[] processTypeNames = (string[])names.ToArray(typeof(string));
            return processTypeNames;
        }
        /// <summary>
        /// Builds a new mapping grid source from the DTO field list of the cache that
        /// GetDatabaseCache returns.
        /// </summary>
        private DTOFieldInfo[] GetDTOFieldInfoList()
        {

            HHCDBSettings dbSettings = this.GetCurrentDBSettings();

            string uId = dbSettings.AdminUserName.ToUpper();

            //create that DTO
            DTODBCache dbCache = this.GetDatabaseCache();
            DTOFieldInfo[] dtoFIList = null;
            dtoFIList = FieldMapUtil.CreateNewFieldMappingDataSource(dbCache.DTOFieldInfoList);

            return dtoFIList;
        }

        private PELTERIAFieldInfo[] GetFieldInfoList()
        {
            //get the new DTO and update it
            HHCDBSettings dbSettings = this.GetCurrentDBSettings();

            string uId = dbSettings.AdminUserName.ToUpper();

            //create that DTO
            DTODBCache dbCache = this.GetDatabaseCache();
            PELTERIAFieldInfo[] fiList = null;
            PELTERIAUser currentUser = new PELTERIAUser();
            // A fresh PELTERIAUser supplies the user ID, so new profiles get field info that is not
            // tied to any real user.
            fiList = FieldMapUtil.CreateFieldInfoList(dbCache.DTOFieldInfoList, dbCache.FieldInfoList, currentUser.ID);
            return fiList;
        }
        private DTOOpportunityFieldInfo[] GetDTOOpportunityFieldInfoList()
        {
            HHCDBSettings dbSettings = this.GetCurrentDBSettings();
            string uId = dbSettings.AdminUserName.ToUpper();
            //create that DTO
            DTODBCache dbCache = this.GetDatabaseCache();
            DTOOpportunityFieldInfo[] dtoFIList = null;
            dtoFIList = FieldMapUtil.CreateNewOpportunityFieldMappingDataSource(dbCache.DTOOpportunityFieldInfoList);
            return dtoFIList;
        }

        private PELTERIAOpportunityFieldInfo[] GetOpportunityFieldInfoList()
        {
            //get the new DTO and update it
            HHCDBSettings dbSettings = this.GetCurrentDBSettings();
            string uId = dbSettings.AdminUserName.ToUpper();
            //create that DTO
            DTODBCache dbCache = this.GetDatabaseCache();
            PELTERIAOpportunityFieldInfo[] fiList = null;
            PELTERIAUser currentUser = new PELTERIAUser();
            fiList = FieldMapUtil.CreateOpportunityFieldInfoList(dbCache.DTOOpportunityFieldInfoList, dbCache.OpportunityFieldInfoList, currentUser.ID);
            return fiList;
        }
        /// <summary>
        /// The wizard's cache, when one was passed, is used for every database. Otherwise the
        /// controller is asked for the cache of the selected node's database.
        /// </summary>
        private DTODBCache GetDatabaseCache()
        {
            DTODBCache dbCache;
            if (m_userWizardDBCache == null)
            {
                string dbName = this.GetCurrentDBSettings().CurrentDatabase;
                dbCache = m_mainController.GetDBCache(dbName);
            }
            else
            {
                dbCache = m_userWizardDBCache;
            }
            return dbCache;
        }
        /// <summary>
        /// Resolves the database for the selected node using the two-level tree: the node's own Tag
        /// for a database, its parent's Tag for a profile. A node must be selected.
        /// </summary>
        private HHCDBSettings GetCurrentDBSettings()
        {
            HHCDBSettings dbSettings;
            if (((PELTERIATreeNode)tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.DATABASE_NODE_TYPE))
            {
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Tag;
            }
            else
            {
                dbSettings = (HHCDBSettings)tvProfiles.SelectedNode.Parent.Tag;
            }
            return dbSettings;
        }

        /// <summary>
        /// Walks the group tree depth first and adds the name of every group whose ID is in guids,
        /// so the order of names follows the cache rather than the GUID array. When the group for
        /// new contacts is met, its name is stored in m_groupForNewContactsName.
        /// </summary>
        private void GetGroupNamesFromGuids(string[] guids, PELTERIAGroup[] groups, ArrayList namesList, SyncProfile profile)
        {
            foreach (PELTERIAGroup group in groups)
            {
                if (group != null)
                {
                    if (this.IsGroupInGuidsList(group.ID, guids))
                    {
                        namesList.Add(group.Name);
                        if (group.ID == profile.GroupForNewContactsGUID)
                        {
                            m_groupForNewContactsName = group.Name;
                        }
                    }
                    if (group.SubGroupList != null)
                    {
                        this.GetGroupNamesFromGuids(guids, (PELTERIAGroup[])group.SubGroupList.ToArray(typeof(PELTERIAGroup)), namesList, profile);
                    }
                }
            }
            // This check runs at the end of every recursion level, so an empty
            // GroupForNewContactsGUID always leaves the auto-sync literal as the displayed name.
            if (profile.GroupForNewContactsGUID.Equals(""))
            {
                m_groupForNewContactsName = "-Auto-Sync-PELTERIA-";
            }
        }

        /// <summary>
        /// Same walk, but it fills a table from group ID to name; Hashtable.Add throws
        /// ArgumentException if the same ID is met twice.
        /// </summary>
        private void GetGroupsInfoFromGuids(string[] guids, PELTERIAGroup[] groups, Hashtable htGroups, SyncProfile profile)
        {
            foreach (PELTERIAGroup group in groups)
            {
                if (group != null)
                {
                    if (this.IsGroupInGuidsList(group.ID, guids))
                    {
                        htGroups.Add(group.ID,group.Name);
                    }
                    if (group.SubGroupList != null)
                    {
                        this.GetGroupsInfoFromGuids(guids, (PELTERIAGroup[])group.SubGroupList.ToArray(typeof(PELTERIAGroup)), htGroups, profile);
                    }
                }
            }
        }
        /// <summary>
        /// Checks if the group guid is contained in the list of guids
        /// </summary>
        /// <param name="guid">the guid being checked</param>
        /// <param name="guidList">the list of guids that needs to be checked</param>
        /// <returns>true, if the guid is contained in the list, false otherwise</returns>
        private bool IsGroupInGuidsList(string guid, string[] guidList)
        {
            // Copies the list into an ArrayList and calls Contains, an exact, case-sensitive
            // string comparison whose cost grows with the list length for each group checked.
            ArrayList ids = new ArrayList();
            foreach (string id in guidList)
            {
                ids.Add(id);
            }
            if (ids.Contains(guid))
                    return true;
            return false;
        }
        /// <summary>
        /// Goes through an activity type lists and returns all the default types
        /// </summary>
        /// <param name="pelteriaActivityTypes">The list of activty types to look through</param>
        /// <returns>an array containing just the default activity type objects</returns>
        private PELTERIAActivityType[] GetDefaultActivityTypes(PELTERIAActivityType[] pelteriaActivityTypes)
        {
            ArrayList pelteriaDefaultActTypes = new ArrayList();
            if (pelteriaActivityTypes != null)
            {
                foreach (PELTERIAActivityType actType in pelteriaActivityTypes)
                {
                    // Null entries are skipped, and each type decides through its own
                    // IsDefaultType, given its own ID. A null input list yields an empty array.
                    if (actType != null && actType.IsDefaultType(actType.ActivityTypeId) == true)
                    {
                        pelteriaDefaultActTypes.Add(actType);
                    }
                }
            }
            return (PELTERIAActivityType[])pelteriaDefaultActTypes.ToArray(typeof(PELTERIAActivityType));
        }

        /// <summary>
        /// Same filter as GetDefaultActivityTypes, applied to note/history types.
        /// </summary>
        private PELTERIANoteHistoryType[] GetDefaultNHTypes(PELTERIANoteHistoryType[] nhTypeList)
        {
            ArrayList pelteriaDefaultNHTypes = new ArrayList();
            if (nhTypeList != null)
            {
                foreach (PELTERIANoteHistoryType nhType in nhTypeList)
                {
                    if (nhType != null && nhType.IsDefaultType(nhType.NHistoryTypeId) == true)
                    {
                        pelteriaDefaultNHTypes.Add(nhType);
                    }
                }
            }
            return (PELTERIANoteHistoryType[])pelteriaDefaultNHTypes.ToArray(typeof(PELTERIANoteHistoryType));
        }

        /// <summary>
        /// Builds a profile from a user's own settings and adds it under the database named dbName;
        /// the user-based constructor calls it before the form is shown. The tree is rebuilt first,
        /// then the database node whose settings' CurrentDatabase equals dbName is selected. If
        /// none matches, nothing is selected, the next step throws, and the catch shows the error.
        /// </summary>
        private void CreateNewProfile(PELTERIAUser pelteriaUser, string dbName)
        {
            log.Debug("CreateNewProfile");
            try
            {
                this.InitProfilesTreeView();
                this.tvProfiles.BeginUpdate();
                TreeNode dbNode;
                //get the node that has this database
                for (int i = 0; i < this.tvProfiles.Nodes.Count; i++)
                {
                    dbNode = this.tvProfiles.Nodes[i];
                    if (((HHCDBSettings)dbNode.Tag).CurrentDatabase.Equals(dbName))
                    {
                        this.tvProfiles.SelectedNode = dbNode;
                        break;
                    }
                }
                SyncProfile profile = new SyncProfile();
                profile.ID = Guid.NewGuid().ToString();
                profile.Name = this.GetDefaultProfileName(this.tvProfiles.SelectedNode);
                DTODBCache dbCache = this.GetDatabaseCache();
                profile.AlwaysSyncContactsCreatedByPELTERIA = pelteriaUser.AlwaysSyncContactsCreatedByPELTERIA;
                profile.FilterActivitiesStartDate = pelteriaUser.FilterActivitiesStartDate;
                profile.FilterByActivitesStartDate = pelteriaUser.FilterByActivitesStartDate;
                profile.FilterByOpenActivites = pelteriaUser.FilterByOpenActivites;
                profile.GroupsToSyncGUIDs = pelteriaUser.GroupsToSyncGUIDs;
                profile.NHTypesToSync = pelteriaUser.NHTypesToSync;
                profile.NumberHToSync = pelteriaUser.NumberHToSync;
                profile.NumberNToSync = pelteriaUser.NumberNToSync;
                profile.SyncActivities = pelteriaUser.SyncActivities;
                profile.SyncActivitiesEnding = pelteriaUser.SyncActivitiesEnding;
                profile.SyncActivitiesFor = pelteriaUser.SyncActivitiesFor;
                profile.SyncActivitiesStarting = pelteriaUser.SyncActivitiesStarting;
                profile.SyncOpportunities = pelteriaUser.SyncOpportunities;
                profile.ProcessesToSync = pelteriaUser.ProcessesToSync;
                profile.StatusesToSync = pelteriaUser.StatusesToSync;
                profile.FieldInfoList = pelteriaUser.FieldInfoList;
                profile.DTOFieldInfoList = pelteriaUser.DTOFieldInfoList;
                profile.OpportunityFieldInfoList = pelteriaUser.OpportunityFieldInfoList;
                profile.DTOOpportunityFieldInfoList = pelteriaUser.DTOOpportunityFieldInfoList;
                profile.AccountTypeName = pelteriaUser.AccountTypeName;
                profile.OneWaySync = pelteriaUser.OneWaySync;
                profile.AllowExport = pelteriaUser.AllowExport;
                profile.AllowImport = pelteriaUser.AllowImport;
                profile.AllowCalendarExport = pelteriaUser.AllowCalendarExport;
                profile.AllowSendAllData = pelteriaUser.AllowSendAllData;
                profile.PELTERIAPlusType = pelteriaUser.PELTERIAPlusType;
                // With activity sync on and no activity types stored on the user, the database's
                // default types are used. Otherwise the user's array is kept as it is, null
                // included.
                if (pelteriaUser.SyncActivities == true)
                {
                    if (pelteriaUser.ActivityTypesToSync == null || pelteriaUser.ActivityTypesToSync.Length==0)
                    {
                        profile.ActivityTypesToSync = this.GetDefaultActivityTypes(dbCache.ActivityTypeList);
                    }
                    else
                    {
                        profile.ActivityTypesToSync = pelteriaUser.ActivityTypesToSync;
                    }
                }
                else
                {
                    profile.ActivityTypesToSync = pelteriaUser.ActivityTypesToSync;
                }
                profile.SyncAllContacts = pelteriaUser.SyncAllContacts;
                profile.UserInfoList = pelteriaUser.UserInfoList;
                // The GUID list is rebuilt from the group lookup: the GUIDs of the groups found are
                // kept, GUIDs with no matching group are dropped.
                Hashtable htGroups = new Hashtable();
                this.GetGroupsInfoFromGuids(profile.GroupsToSyncGUIDs, this.GetDatabaseCache().GroupList, htGroups, profile);
                ArrayList groups = new ArrayList();
                string id = "";
                object name = null;
                for(int i=0;i<profile.GroupsToSyncGUIDs.Length;i++){
                    id = (string)profile.GroupsToSyncGUIDs[i];
                    name = htGroups[id];
                    if (name != null)
                    {
                        // A GUID is kept only when its group exists and its name either equals the
                        // auto-sync literal or does not begin with it. A group named with the
                        // literal plus a suffix is therefore dropped, matching what
                        // InitContactsData hides.
                        if (((string)name).StartsWith("-Auto-Sync-PELTERIA-") && ((string)name).Equals("-Auto-Sync-PELTERIA-") == false)
                        {
                            htGroups.Remove(name);
                        }
                        else groups.Add(id);
                    }
                }
                profile.GroupsToSyncGUIDs = (string[])groups.ToArray(typeof(string));
                // Added as the last child and selected, which raises AfterSelect while the form is
                // still being constructed and fills the panes for the new profile.
                PELTERIATreeNode profileNode = new PELTERIATreeNode(profile);
                profileNode.Tag = profile;
                this.tvProfiles.SelectedNode.Nodes.Add(profileNode);
                this.tvProfiles.SelectedNode = this.tvProfiles.SelectedNode.LastNode;
                this.tvProfiles.SelectedNode.Text = profileNode.Text;
                if (this.tvProfiles.CanSelect == true)
                {
                    this.tvProfiles.Select();
                }
                this.tvProfiles.EndUpdate();
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                log.Warn("Create new profile error: " + ex.Message);
                GlobalUtils.Message(WinUIUtils.getResourceString("profile.create.error") + " " + ex.Message, MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs even on failure. m_createdNode becomes the selected node, which
                // OnCommandOKNext later reads to bind the user.
                m_createdNode = this.tvProfiles.SelectedNode;
                this.FindCreatedNode();
                this.btnOKNext.Enabled = true;

            }
            log.Debug("/CreateNewProfile");
        }
        /// <summary>
        /// Shows/Hides the update profile tabs based on the selected node
        /// </summary>
        private void UpdateProfileTabControl()
        {
            if (this.tvProfiles.SelectedNode == null)
            {
                return;
            }
            if (((PELTERIATreeNode)this.tvProfiles.SelectedNode).NodeType.Equals(PELTERIANodeType.PROFILE_NODE_TYPE))
            {
                // For a profile node, the info page is removed and each profile page is reinserted
                // at its fixed index if missing; InitTabs may then remove some again.
                this.ProfileEditorTabControl.TabPages.Remove(this.tpInfo);
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpContacts) == false)
                {
                    this.ProfileEditorTabControl.TabPages.Insert(0,this.tpContacts);
                }
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpActivities) == false)
                {
                    this.ProfileEditorTabControl.TabPages.Insert(1,this.tpActivities);
                }
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpNoteHistories) == false)
                {
                    this.ProfileEditorTabControl.TabPages.Insert(2,this.tpNoteHistories);
                }
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpMappingFields) == false)
                {
                    this.ProfileEditorTabControl.TabPages.Insert(3,this.tpMappingFields);
                }
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpOpportunities) == false)
                {
                    this.ProfileEditorTabControl.TabPages.Insert(4, this.tpOpportunities);
                }
                if (this.ProfileEditorTabControl.TabPages.Contains(this.tpOpportunityMappingFields) == false)
                {
                    this.ProfileEditorTabControl.TabPages.Insert(5, this.tpOpportunityMappingFields);
                }

            }
            else
            {
                // Any other node shows only the info page, inserted at the front if missing.
                if(this.ProfileEditorTabControl.TabPages.Contains(this.tpInfo) == false)
                     this.ProfileEditorTabControl.TabPages.Insert(0,this.tpInfo);
                this.ProfileEditorTabControl.TabPages.Remove(this.tpContacts);
                this.ProfileEditorTabControl.TabPages.Remove(this.tpActivities);
                this.ProfileEditorTabControl.TabPages.Remove(this.tpNoteHistories);
                this.ProfileEditorTabControl.TabPages.Remove(this.tpMappingFields);
                this.ProfileEditorTabControl.TabPages.Remove(this.tpOpportunities);
                this.ProfileEditorTabControl.TabPages.Remove(this.tpOpportunityMappingFields);
            }
        }

        /// <summary>
        /// This method sets al of the user properties to those of the profile one
        /// </summary>
        /// <param name="pelteriaUser">user whose properties must be changed</param>
        /// <param name="profile">profile that is using the user</param>
        private void SetUserSettingsFromProfile(PELTERIAUser pelteriaUser, SyncProfile profile)
        {
            // Copies the profile's sync choices, permissions, account type and filters onto the
            // user. It is called whenever a user is bound to a profile and, after each profile
            // edit, for every user of that profile.
            log.Debug("SetUserSettingsFromProfile");
            pelteriaUser.SyncAllContacts = profile.SyncAllContacts;
            pelteriaUser.GroupsToSyncGUIDs = profile.GroupsToSyncGUIDs;
            pelteriaUser.GroupForNewContactsGUID = profile.GroupForNewContactsGUID;
            pelteriaUser.SyncActivities = profile.SyncActivities;
            pelteriaUser.SyncActivitiesFor = profile.SyncActivitiesFor;
            pelteriaUser.SyncActivitiesStarting = profile.SyncActivitiesStarting;
            pelteriaUser.SyncActivitiesEnding = profile.SyncActivitiesEnding;
            pelteriaUser.SyncClearedActivities = profile.SyncClearedActivities;
            pelteriaUser.NumberHToSync = profile.NumberHToSync;
            pelteriaUser.NumberNToSync = profile.NumberNToSync;
            pelteriaUser.ActivityTypesToSync = profile.ActivityTypesToSync;
            pelteriaUser.NHTypesToSync = profile.NHTypesToSync;

            pelteriaUser.FieldInfoList = profile.FieldInfoList;
            pelteriaUser.OneWaySync = profile.OneWaySync;
            pelteriaUser.AllowExport = profile.AllowExport;
            pelteriaUser.AllowImport = profile.AllowImport;
            pelteriaUser.AllowCalendarExport = profile.AllowCalendarExport;
            pelteriaUser.AllowSendAllData = profile.AllowSendAllData;

            pelteriaUser.SyncOpportunities = profile.SyncOpportunities;
            pelteriaUser.ProcessesToSync = profile.ProcessesToSync;
            pelteriaUser.StatusesToSync = profile.StatusesToSync;

            pelteriaUser.AccountTypeName = profile.AccountTypeName;

            pelteriaUser.PELTERIAPlusType = profile.PELTERIAPlusType;
            pelteriaUser.AlwaysSyncContactsCreatedByPELTERIA = profile.AlwaysSyncContactsCreatedByPELTERIA;
            pelteriaUser.FilterActivitiesStartDate = profile.FilterActivitiesStartDate;
            pelteriaUser.FilterByActivitesStartDate = profile.FilterByActivitesStartDate;
            pelteriaUser.FilterByOpenActivites = profile.FilterByOpenActivites;
            pelteriaUser.UserInfoList = profile.UserInfoList;
            pelteriaUser.OpportunityUserInfoList = profile.OpportunityUserInfoList;

            // The four field-info lists are set last through FieldMapUtil's clone helpers,
            // replacing the FieldInfoList assigned a few lines above.
            pelteriaUser.FieldInfoList = FieldMapUtil.CloneFieldInfoList(profile.FieldInfoList);
            pelteriaUser.DTOFieldInfoList = FieldMapUtil.CloneDTOFieldInfoList(profile.DTOFieldInfoList);
            pelteriaUser.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(profile.OpportunityFieldInfoList);
            pelteriaUser.DTOOpportunityFieldInfoList = FieldMapUtil.CloneDTOOpportunityFieldInfoList(profile.DTOOpportunityFieldInfoList);
            log.Debug("/SetUserSettingsFromProfile");
        }

        /// <summary>
        /// Override to validate the form data
        /// </summary>
        /// <returns>return true if all data is valid</returns>
        protected override bool ValidateFormData()
        {
            // No checks are made here, so the form's data is always accepted.
            return true;
        }

        /// <summary>
        /// Checks if the a list of guids contains just empty strings
        /// </summary>
        /// <param name="groupsToSyncGUIDs">list of guids that must be checked</param>
        /// <returns>true if the array contains empty strings only, false otherwise</returns>
        private bool IsGroupGuidsContainsEmptyStringsOnly(string[] groupsToSyncGUIDs)
        {
            // An empty array also returns true. For example, {"", ""} gives true, {"", "a"} gives
            // false, and a null entry counts as non-empty.
            bool res = true;
            for (int i = 0; i < groupsToSyncGUIDs.Length; i++)
            {
                if (groupsToSyncGUIDs[i] != "")
                {
                    return false;
                }
            }
            return res;
        }
        
        #endregion
  
    }
}
