/*
 * A WinForms main window that ties its controls to a MainController supplied by the caller. The
 * constructor first builds the controls and the command manager, then subscribes to the
 * controller's configuration-updated and internet-connection events. It hands the controller a
 * pair of delegates that point back at this form's sync status and sync finished handlers. Next it
 * builds the software-update detector on the upgrades status bar panel and restores the window
 * size. Disposal releases the component container and then the controller, so the form owns the
 * controller's lifetime from construction on.
 */
using SteepValley.Windows.Forms;
using SteepValley.Windows.Forms.ThemedControls;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Configuration;
using System.Threading;
using System.ServiceProcess;

using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.CommandManagement;
using Norreren.Logging;

namespace Norreren.PELTERIA.WinUI.Forms
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public partial class MainForm : BaseForm
    {
        /// <summary>
        /// Both flags start as true; the constructor and Dispose shown here never change them.
        /// </summary>
        bool m_isFirstTimeRun = true;
        bool m_isReloadGrid = true;

        /// <summary>
        /// Starts as an empty PELTERIAUser instead of null, so reading it before any user is selected
        /// yields an object.
        /// </summary>
        PELTERIAUser m_selectedPELTERIAUser = new PELTERIAUser();

        /// <summary>
        /// These fields hold the exact delegate instances handed to InitializeActionManager, bound
        /// to this form's UpdateSyncStatus and UpdateSyncFinished methods.
        /// </summary>
        DelegateUpdateSyncStatus m_delegateUpdateSyncStatus;
        DelegateUpdateSyncFinished m_delegateUpdateSyncFinished;

        CurrencyManager m_dataTableCurrencyManager;
        MainController m_mainController;
        /// <summary>
        /// Starts as null and is not set by the field initializer, so any code reading it must run
        /// after something assigns it.
        /// </summary>
        CommandManager m_cmdMgr = null;
        /// <summary>
        /// Starts as null until a table is assigned, so readers must allow for the null case.
        /// </summary>
        DataTable m_userAccountsTable = null;

        bool m_hasFormBeenOpened = false;

        /// <summary>
        /// Created unsignaled (false), so a WaitOne on it blocks until Set is called, and it then
        /// stays signaled until Reset.
        /// </summary>
        private readonly System.Threading.ManualResetEvent _resetEvent =
            new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// Assigned in the constructor with this form as its argument, so it is null only while
        /// InitializeComponent and InitializeCommandManager are still running.
        /// </summary>
        public ThemeListener themeListener;
        SyncSummary m_syncSummaryDTO;
        ConfigurationMgr m_profileConfigMgr;
        /// <summary>
        /// These three ints are never initialized explicitly, so they read 0 until assigned.
        /// </summary>
        int hitRow;
        int hitColumn;
        int rowIndex;

        private System.Windows.Forms.ToolTip dataGridToolTip;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem mnuFile;
        private System.Windows.Forms.MenuItem mnuLoad;
        private System.Windows.Forms.MenuItem mnuSaveAs;
        private System.Windows.Forms.MenuItem mnuSeparatorSave;
        private System.Windows.Forms.MenuItem mnuSeparatorLoad;
        private System.Windows.Forms.MenuItem mnuManage;
        private System.Windows.Forms.MenuItem mnuExit;
        private System.Windows.Forms.MenuItem mnuTools;
        private System.Windows.Forms.MenuItem mnuMaintenance;
        private System.Windows.Forms.MenuItem mnuView;
        private System.Windows.Forms.MenuItem mnuHelp;
        private System.Windows.Forms.MenuItem mnuKnowledgeBase;
        private System.Windows.Forms.MenuItem mnuSeparatorHelp;
        private System.Windows.Forms.MenuItem mnuUpdate;
        private System.Windows.Forms.MenuItem mnuSeparatorUpdate;
        private System.Windows.Forms.MenuItem mnuAbout;
        private System.Windows.Forms.MenuItem mnuSendAll;
        private System.Windows.Forms.MenuItem mnuEraseData;
        private System.Windows.Forms.MenuItem mnuConfigureAutoSync;
        private System.Windows.Forms.MenuItem mnuCustomizeSyncSchedule;
        private System.Windows.Forms.MenuItem mnuSynchronizeUsers;
        private System.Windows.Forms.MenuItem mnuDatabases;
        private System.Windows.Forms.MenuItem mnuUsers;
        private System.Windows.Forms.MenuItem mnuProfiles;
        private System.Windows.Forms.MenuItem mnuEmailAlerts;
        private System.Windows.Forms.MenuItem mnuOptions;
        private System.Windows.Forms.MenuItem mnuSeparatorManage;
        private System.Windows.Forms.ToolBar tbMainToolbar;
        private System.Windows.Forms.ToolBarButton tbbtnAddUser;
        private System.Windows.Forms.ToolBarButton tbbtnStatistics;
        private System.Windows.Forms.ImageList ilToolbar;
        private System.Windows.Forms.ToolBarButton tbSeparatorSave;
        private System.Windows.Forms.ToolBarButton tbbtnSeparatorHelp;
        private System.Windows.Forms.ContextMenu cxtmnuView;
        private System.Windows.Forms.ToolBarButton tbbtnExit;
        private System.Windows.Forms.ToolBarButton tbbtnSeparatorExit;
        private System.Windows.Forms.StatusBar sbarMainForm;
        private System.Windows.Forms.StatusBarPanel sbpNextSyncSchedule;
        private System.Windows.Forms.StatusBarPanel sbpSyncStatus;
        private System.Windows.Forms.StatusBarPanel sbpConnectionStatus;
        private System.Windows.Forms.MenuItem mnuSeparatorSynchronize;
        private System.Windows.Forms.MenuItem cxtmnuViewAll;
        private System.Windows.Forms.MenuItem cxtmnuViewByDatabase;
        private System.Windows.Forms.MenuItem cxtmnuViewByProfile;
        private System.Windows.Forms.MenuItem mnuSeparatorOptions;
        private System.Windows.Forms.ToolBarButton tbbtnCalculateDataToSync;
        private XPTaskPanel xpPanel;
        private System.Windows.Forms.LinkLabel llblPELTERIAUserInfo;
        private System.Windows.Forms.LinkLabel llblDBUserInfo;
        private System.Windows.Forms.Button btnUserSyncNow;
        private System.Windows.Forms.MenuItem mnuSyncDataInfo;
        private System.Windows.Forms.Label lblSyncing;
        private System.Windows.Forms.Label lblScheduled;
        private System.Windows.Forms.Label lblStarting;
        private System.Windows.Forms.Label lblEnding;
        private System.Windows.Forms.TextBox tbScheduled;
        private System.Windows.Forms.TextBox tbStarting;
        private System.Windows.Forms.TextBox tbEnding;
        private XPTextBoxProvider xpTextBoxProvider;
        private System.Windows.Forms.Label lblNHSyncing;
        private System.Windows.Forms.Label lblMostRecent;
        private System.Windows.Forms.TextBox tbMostRecent;
        private System.Windows.Forms.Label lblGroups;
        private System.Windows.Forms.Label lblNewContactsGroups;
        private System.Windows.Forms.TextBox tbNewContactGroup;
        private System.Windows.Forms.LinkLabel llblNHChange;
        private System.Windows.Forms.LinkLabel llblContactsChange;
        private XPTaskBox xpAccountInfo;
        private XPTaskBox xpContactsInfo;
        private XPTaskBox xpActivitiesInfo;
        private XPTaskBox xpNHistoriesInfo;
        private XPTaskBox xpMappingInfo;
        private XPTaskBox xpOpportunityInfo;
        private XPTaskBox xpOpportunityMappingInfo;
        private System.Windows.Forms.LinkLabel llblChangeProfile;
        private System.Windows.Forms.Label lblNHTypes;
        private System.Windows.Forms.Label lblActivityTypes;
        private System.Windows.Forms.Label lblProfile;
        private System.Windows.Forms.TextBox tbNHTypes;
        private System.Windows.Forms.TextBox tbActivityTypes;
        private System.Windows.Forms.TextBox tbGroups;
        private System.Windows.Forms.Button btnCreateProfile;
        private System.Windows.Forms.OpenFileDialog ofdLoadProfile;
        private System.Windows.Forms.SaveFileDialog sfdSaveProfile;
        private System.Windows.Forms.LinkLabel llblActivitiesChange;
        private System.Windows.Forms.MenuItem mnuAddUser;
        private System.Windows.Forms.MenuItem mnuDeleteUser;
        private System.Windows.Forms.ToolBarButton tbbtnFind;
        private System.Windows.Forms.MenuItem mnuCustomizeColumns;
        private System.Windows.Forms.MenuItem mnuFindUser;
        private System.Windows.Forms.GroupBox gbSyncDisplay;
        private System.Windows.Forms.TextBox tbSyncDisplay;
        private System.Windows.Forms.Splitter splSyncDisplay;
        private System.Windows.Forms.Panel pnlSyncDisplay;
        private System.Windows.Forms.MenuItem mnuSyncDisplay;
        private System.Windows.Forms.DataGrid dgUserAccounts;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.Label lblDBUserInfo;
        private System.Windows.Forms.Label lblPELTERIAUserInfo;
        private System.Windows.Forms.MenuItem mnuRestartService;
        private System.Windows.Forms.GroupBox gbMainSeparator;
        private System.Windows.Forms.MenuItem mnuChangeDBAdminLogin;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.StatusBarPanel sbpUpgrades;
        private System.Windows.Forms.TextBox tbMappingSummary;
        private System.Windows.Forms.LinkLabel llblMappingChange;
        private System.Windows.Forms.MenuItem mnuSeparatorMultipleUsers;
        private System.Windows.Forms.MenuItem mnuMultipleUsers;
        private System.Windows.Forms.MenuItem mnuStatistics;
        private System.Windows.Forms.ToolBarButton tbbtnAddMultipleUsers;
        private System.Windows.Forms.HelpProvider hpHelpProvider;
        private System.Windows.Forms.Label lblPIMType;
        private System.Windows.Forms.Label lblAcountTypeName;
        private System.Windows.Forms.MenuItem mnuSecurity;
        private System.Windows.Forms.Button btnResetUserPassword;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripRightClick;
        private System.Windows.Forms.ToolStripMenuItem syncDataInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cancelSyncToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userStatisticsToolStripMenuItem;
        private System.Windows.Forms.LinkLabel llblOpportunityMappingChange;
        private System.Windows.Forms.TextBox tbOpportunityMappingSummary;
        private System.Windows.Forms.Label lblOpportunitySyncing;
        private System.Windows.Forms.LinkLabel llblOpportunityChange;
        private System.Windows.Forms.TextBox tbStatuses;
        private System.Windows.Forms.TextBox tbProcesses;
        private System.Windows.Forms.Label lblStatuses;
        private System.Windows.Forms.Label lblProcesses;
        private System.Windows.Forms.TextBox tbMostRecentNotes;
        private System.Windows.Forms.Label lblMostRecentNote;
        /// <summary>
        /// The designer container; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Event Handler

        public MainForm(MainController controller)
        {
            // This must come first, because later steps read controls such as sbpUpgrades, which
            // are null until InitializeComponent creates them.
            InitializeComponent();
            InitializeCommandManager();

            // Built after the controls exist, since the listener receives the fully constructed
            // form.
            this.themeListener = new ThemeListener(this);
            
            // The parameter and the field are the same object, so later lines use either one
            // interchangeably.
            m_mainController = controller;
            // Each subscription gives the controller a reference to this form through the handler,
            // for as long as the controller keeps the subscription.
            m_mainController.ConfigurationUpdated += new DelegateConfigurationUpdated(this.OnConfigurationUpdated);
            // Connection detection results reach the form only through this handler, so it must be
            // attached before the controller raises the event.
            this.m_mainController.DetectInternetConnectionEventHandler += new DelegateDetectInternetConnection(this.OnDetectInternetConnectionEventHandler);

            m_delegateUpdateSyncStatus = new DelegateUpdateSyncStatus(UpdateSyncStatus);
            m_delegateUpdateSyncFinished = new DelegateUpdateSyncFinished(UpdateSyncFinished);
            
            // The controller reports sync progress and completion through these two delegates
            // rather than through events.
            m_mainController.InitializeActionManager(m_delegateUpdateSyncStatus, m_delegateUpdateSyncFinished);

            //Users account fixed locations list
            GlobalUtils.ReplaceLocation();

            // The cast requires AppSettings to be an PELTERIAAppSettingsMUP; any other settings type
            // throws InvalidCastException here and the form is never built. The upgrades status
            // bar panel is passed in, so this must run after InitializeComponent has created it.
            controller.m_detectNewSoftware = new DetectNewSoftware((PELTERIAAppSettingsMUP)m_mainController.ConfigurationManager.AppSettings, sbpUpgrades);
            // Both images are looked up by resource key and applied to the detector created just
            // above, so these calls must follow its construction.
            controller.m_detectNewSoftware.SetBackgroundBitmap(ResourceMgr.getResourceImage("NotificationWindow.Skin"));
            controller.m_detectNewSoftware.SetCloseBitmap(ResourceMgr.getResourceImage("NotificationWindow.Close"));
            // This runs last, after all controls and the detector exist.
            RestoreSizeMainForm();
        }
      
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // disposing is true only on an explicit Dispose call, so managed objects are released
            // only then; on the finalizer path only base.Dispose runs.
            if( disposing )
            {
                // The container may be null when the designer created no components that need one,
                // hence the check.
                if (components != null) 
                {
                    components.Dispose();
                }
                // This also disposes the controller the caller passed in, so the caller must not
                // keep using it once the form is disposed.
                m_mainController.Dispose();
            }
            // This runs whether or not disposing is true, so the base form always releases its own
            // handles.
            base.Dispose( disposing );
        }

       #endregion
    }
}
