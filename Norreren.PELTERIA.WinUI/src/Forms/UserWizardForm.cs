/*
 * Holds the state and the control references of a wizard form built on BaseWizardForm. The private
 * fields at the top record flags, error strings and selections, most given fixed starting values.
 * The control fields below them are plain Windows Forms types plus one tree view from
 * Norreren.ControlLib. The constructor only calls InitializeComponent, and Dispose releases the
 * components container before passing disposal on to the base form.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;
using LogManager = Norreren.Logging.LogManager;

namespace Norreren.PELTERIA.WinUI.Forms
{
    public partial class UserWizardForm : BaseWizardForm
    {
        /// <summary>
        /// Starts false. The three strings below start empty rather than null, so they can be
        /// concatenated or have their length checked without a null test.
        /// </summary>
        private bool IsChangedDBAdminLogin = false;
        private string errorMessageLoadDBCache = "";
        private string m_pelteriaConnectionErrorMessage = "";
        private string m_dbConnectionErrorMessage = "";
        /// <summary>
        /// The account type starts as PELTERIA until it is changed.
        /// </summary>
        private AccountTypeName m_accountTypeName = AccountTypeName.PELTERIA;
        /// <summary>
        /// Has no initialiser, so it stays null until assigned, and any reader must allow for null.
        /// </summary>
        private PELTERIAGroup m_selectedNewContactGroup;
        /// <summary>
        /// These four flags start true, so a new instance begins with each of them set until code
        /// assigns false.
        /// </summary>
        private bool m_AllowExport = true;
        private bool m_AllowImport = true;
        private bool m_AllowCalendarExport = true;
        private bool m_AllowSendAllData = true;
        /// <summary>
        /// Both of these start true, whereas m_isUserExistInBothServers further down starts false,
        /// and nothing in these declarations ties the three values together.
        /// </summary>
        private bool m_isUserExistInPELTERIAServer = true;
        private bool m_isUserExistInGermanServer = true;
        /// <summary>
        /// Has no initialiser, so it is false by default; the same holds for m_isFirstUser, and
        /// m_syncSummaryDTO is null until assigned.
        /// </summary>
        private bool m_isFormInitialized;
        private SyncSummary m_syncSummaryDTO;
        /// <summary>
        /// This flag and the five ...Changed flags below all start false, so a new instance begins
        /// with none of them set.
        /// </summary>
        private bool m_isOverrideByProfile = false;
        private bool m_isOneWaySyncChanged = false;
        private bool m_isAllowExportChanged = false;
        private bool m_isAllowImportChanged = false;
        private bool m_isAllowCalendarExportChanged = false;
        private bool m_isAllowSendAllDataChanged = false;
        private bool m_OneWaySync = false;
        private bool m_securityPurchased = false;
        private bool m_isUserExistInBothServers = false;
        private bool m_isFirstUser;
        /// <summary>
        /// An enum field with no initialiser holds the value whose underlying number is zero,
        /// whether or not PELTERIAPlusType names a member with that value.
        /// </summary>
        private PELTERIAPlusType m_pelteriaPlusType;

        public UserWizardForm()
        {
            // Nothing else runs here, so every state field above still holds its declared default
            // when InitializeComponent is called.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check covers a form whose container was never created. When disposing is
            // false (a finalizer call), other managed objects must not be touched, so only the
            // base class is told.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs in both branches, so the base form always gets to release its own resources,
            // including the window handle.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each control field is null until assigned, so reading one before it is set throws a
        /// NullReferenceException.
        /// </summary>
        private System.Windows.Forms.Panel pnlAddDatabase;
        private System.Windows.Forms.Panel pnlPELTERIAAccount;
        private System.Windows.Forms.Panel pnlContacts;
        private System.Windows.Forms.Panel pnlActivities;
        private System.Windows.Forms.Panel pnlNotesHistory;
        private System.Windows.Forms.Panel pnlOpportunities;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox tbPELTERIAUserName;
        private System.Windows.Forms.TextBox tbPELTERIAPassword;
        private System.Windows.Forms.LinkLabel llblRegister;
        private System.Windows.Forms.ComboBox cmbProfile;
        private System.Windows.Forms.Button btnCreateProfile;
        private System.Windows.Forms.Label lblSelectProfile;
        private System.Windows.Forms.Label lblDBUserName;
        private System.Windows.Forms.Label lblDBPassword;
        private System.Windows.Forms.TextBox tbDBUserName;
        private System.Windows.Forms.TextBox tbDBPassword;
        private System.Windows.Forms.Panel pnlDBAccount;
        private System.Windows.Forms.Label lblNewContactsGroup;
        private System.Windows.Forms.GroupBox gbContacts;
        private System.Windows.Forms.TextBox tbGroupForNewContacts;
        private System.Windows.Forms.LinkLabel llblChangeGroup;
        private System.Windows.Forms.RadioButton rbSyncContactsInGroups;
        private System.Windows.Forms.RadioButton rbSyncAllContacts;
        private System.Windows.Forms.CheckBox cbPrivateContacts;
        private System.Windows.Forms.CheckBox cbSyncActivities;
        private System.Windows.Forms.CheckBox cbSyncNH;
        /// <summary>
        /// This is the only control field whose type comes from Norreren.ControlLib rather than
        /// System.Windows.Forms.
        /// </summary>
        private Norreren.ControlLib.TriStateTreeView tstvGroups;
        private System.Windows.Forms.Label lblScheduled;
        private System.Windows.Forms.Button btnAdvanced;
        private System.Windows.Forms.ComboBox cmbEnding;
        private System.Windows.Forms.ComboBox cmbStarting;
        private System.Windows.Forms.ComboBox cmbScheduled;
        private System.Windows.Forms.Label lblEnding;
        private System.Windows.Forms.Label lblStarting;
        private System.Windows.Forms.Label lblActivityTypes;
        private System.Windows.Forms.Label lblSyncActivities;
        private System.Windows.Forms.ComboBox cmbNumberHToSync;
        private System.Windows.Forms.Label lblNHTypesToSync;
        private System.Windows.Forms.Label lblNHNumberToSync;
        private System.Windows.Forms.Label lblSyncNH;
        private System.Windows.Forms.CheckedListBox clbActivities;
        private System.Windows.Forms.CheckedListBox clbNHistories;
        private System.Windows.Forms.CheckBox cbUseProfile;
        private System.Windows.Forms.CheckBox cbSecondaryContacts;
        private System.Windows.Forms.Button btnTestPelteriaLogin;
        private System.Windows.Forms.PictureBox pbTestPelteriaLogin;
        private System.Windows.Forms.PictureBox pbTestActLogin;
        private System.Windows.Forms.Button btnTestActLogin;
        private System.Windows.Forms.CheckBox cbSyncClearedActivities;
        private System.Windows.Forms.Button btnAddDatabase;
        private System.Windows.Forms.TextBox tbAdminPassword;
        private System.Windows.Forms.Label lblAdminPassword;
        private System.Windows.Forms.TextBox tbDBAdmin;
        private System.Windows.Forms.Label lblDBAdmin;
        private System.Windows.Forms.TextBox tbDatabase;
        /// <summary>
        /// This single declaration introduces two Label fields.
        /// </summary>
        private System.Windows.Forms.Label lblActDbName, lblDBName;
        private System.Windows.Forms.ListBox lbActDatabases;
        private System.Windows.Forms.LinkLabel llblRetrievePassword;        
        private System.Windows.Forms.ListBox lbUsers;
        private System.Windows.Forms.Label lblUsers;
        private System.Windows.Forms.Button btnProxy;
        /// <summary>
        /// From here on the types are written by short name. Through the System.Windows.Forms using
        /// directive they resolve to the same types as the fully qualified names above.
        /// </summary>
        private RadioButton rbCustom;
        private RadioButton rbDefault;
        private Panel pnlFieldMapping;
        private Panel pnlOppFieldMapping;
        private LinkLabel llblChangeFieldMap;
        private GroupBox gbFieldMappingSummary;
        private TextBox tbFieldMap;
        private Button btnAdvancedCalendar;
        private Label lblMaxContactsNumber;
        private Label lblCustom;
        private Label lblDefault;
        private ListBox lbMappedFields;
        private Label lblMappedFields;
        private Button btnAdvancedMobile;
        private LinkLabel llblAdminInfoHelp;
        private TextBox tbOtherServerUrl;
        private Label lblOtherServerUrl;
        private ComboBox cmbSelectServer;
        private Label lblSelectServer;
        private CheckBox cbUseEncryption;
        private CheckBox cbDeleteFromAct;
        private CheckBox cbSelectAll;
        private Label lblStatus;
        private CheckedListBox clbOppsStatus;
        private Label lblProcess;
        private Label lblFilterOpps;
        private CheckBox cbSyncOpportunities;
        private GroupBox gbOppFieldMappingSummary;
        private LinkLabel llblChangeOppFieldMapping;
        private TextBox tbOppMappedFields;
        private ListBox lbOppMappedFields;
        private Label lblOppFieldMapping;
        private Button btnAdvancedOpportunity;
        private CheckBox cbSelectAllProcesses;
        private CheckedListBox clbProcesses;
        private ComboBox cmbNumberNToSync;
        private Label lblMostRecentNotes;
        #region Component Designer generated code
        /// <summary>
        /// Starts null. The Dispose override checks for null before disposing it, so a form whose
        /// container is never set still disposes without a NullReferenceException.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion
    }
}
