/*
 * Gathers the program's shared fixed values in one place: server and help addresses, registry
 * paths and value names, field-map and log file names, service and event-log names, size and count
 * limits, date formats, display column names and server attribute names. Almost all are
 * compile-time constants, which C# copies into each calling assembly, so changing one means
 * rebuilding its callers. HHCAPPStartMutexGuid and IsProfileUsed are static fields read at run
 * time instead, and any code in the process can change IsProfileUsed.
 */
using System;

namespace Norreren.PELTERIA.Shared
{
    public class Constants
    {
        /// <summary>
        /// Built from a fixed 16-byte array, so every run gets the same value; the Guid constructor
        /// throws unless the array holds exactly 16 bytes, and a Guid cannot be declared const,
        /// hence static readonly.
        /// </summary>
        public static readonly Guid HHCAPPStartMutexGuid = new Guid(new byte[] { 0xE6, 0xDE, 0xB7, 0xC0, 0xDA, 0x42, 0x6D, 0x49, 0x81, 0xBB, 0x5B, 0x5D, 0x81, 0x49, 0xB3, 0x7F });

        /// <summary>
        /// The register and forgot-password links come as a default pair and a German pair further
        /// down; the default pair uses http while the German pair uses https.
        /// </summary>
        public const string PELTERIA_REGISTER_ACOUNT_LINK = "http://www.mobilecrm.example/createaccount.php?ut=t";
        public const string PELTERIA_FORGOT_PASSWORD_LINK = "http://www.mobilecrm.example/reset-password.php";

        public const string PELTERIA_ACT_ADMIN_INFO_LINK = "http://support.mobilecrm.example/Knowledgebase/Article/View/68/0/when-i-am-setting-up-the-handheld-contact-software-i-get-stuck-on-the-act-administrator-and-password-screen";

        /// <summary>
        /// Each server address has a nonencrypted twin that differs only in the scheme, so a host
        /// or path change must be made to both. Every server address ends in a slash, so a relative
        /// path with no leading slash, such as HHCMUP_LOGIN_PAGE_LINK, can be appended without
        /// doubling it.
        /// </summary>
        public const string PELTERIA_SERVER_URL = "https://sync.syncserver.example/PELTERIA2005/";
        public const string PELTERIA_GERMAN_SERVER_URL = "https://pelteria.partner-de.example/PELTERIA2007/";

        public const string PELTERIA_SERVER_URL_NONENCRYPTED = "http://sync.syncserver.example/PELTERIA2005/";
        public const string PELTERIA_GERMAN_SERVER_URL_NONENCRYPTED = "http://pelteria.partner-de.example/PELTERIA2007/"; 

        /// <summary>
        /// Registry paths are relative and name no hive. Windows compares key names without regard
        /// to case, so "Norreren" and "NorreRen" reach the same key.
        /// </summary>
        public const string PELTERIA_REGISTRY_KEY = @"Software\Norreren\PELTERIA";
        public const string PELTERIA_REGISTRY_UI_KEY = @"Software\NorreRen\HHCUI";
        /// <summary>
        /// Subkey of PELTERIA_REGISTRY_UI_KEY, so the two paths must change together.
        /// </summary>
        public const string PELTERIA_REGISTRY_UI_KEY_COLUMNS = @"Software\Norreren\HHCUI\Columns";
        /// <summary>
        /// Value names read under the keys above; the constant name and the stored name can differ,
        /// as with PELTERIA_REGISTRY_VALUE_HHCMODE, which names the value PELTERIAMode.
        /// </summary>
        public const string PELTERIA_REGISTRY_VALUE_INSTALLDIR = "InstallDir";
        public const string PELTERIA_REGISTRY_VALUE_VERSION = "Version";
        public const string PELTERIA_REGISTRY_VALUE_VERSION_AVAILABLE = "VersionAvailable";
        public const string PELTERIA_REGISTRY_VALUE_APPLICATION_NAME = "AppName";
        public const string PELTERIA_REGISTRY_VALUE_HHCMODE = "PELTERIAMode";
        public const string PELTERIA_REGISTRY_VALUE_InstanceName = "InstanceName";
        public const string PELTERIA_REGISTRY_VALUE_SyncInProcess = "SyncInProcess";
        public const string PELTERIA_REGISTRY_VALUE_UserSyncInProcess = "UserSyncInProcess";
        public const string PELTERIA_REGISTRY_VALUE_ReviewInProcess = "ReviewInProcess";

        public const string PELTERIA_REGISTER_ACOUNT_LINK_GERMAN = "https://pelteria.partner-de.example/?hccomputerapp";
        public const string PELTERIA_FORGOT_PASSWORD_LINK_GERMAN = "https://pelteria.partner-de.example/reset_password";



        // Win registry key
        public const string WIN_OS_REGISTRY_KEY = @"Software\Microsoft\Windows NT\CurrentVersion";
        /// <summary>
        /// Windows keeps the display name of its installed edition in the ProductName value under
        /// WIN_OS_REGISTRY_KEY.
        /// </summary>
        public const string WIN_OS_REGISTRY_VALUE_ProductName = "ProductName";

        // ACT! registry key
        public const string ACT_REGISTRY_KEY = @"Software\ACT\Install";
        /// <summary>
        /// Although the constant is named VERSION, the value it names under ACT_REGISTRY_KEY is
        /// ProductID.
        /// </summary>
        public const string ACT_REGISTRY_VALUE_VERSION = "ProductID";


        // Config files
        public const string PELTERIA_FIELDMAP_CONFIG_FILE = "hhcfieldmap.config";
        /// <summary>
        /// Field-map names follow prefix, then language, then fieldmap.config: hhc, wm, bb or
        /// iphone, then french, german or nothing for the default map, so the German map for the
        /// iphone prefix is iphonegermanfieldmap.config.
        /// </summary>
        public const string PELTERIA_FRENCH_FIELDMAP_CONFIG_FILE = "hhcfrenchfieldmap.config";
        public const string PELTERIA_GERMAN_FIELDMAP_CONFIG_FILE = "hhcgermanfieldmap.config";
        public const string PELTERIA_LOGGER_CONFIG_FILE = "pelteriaLogger.config";

        // Config file
        public const string WM_FIELDMAP_CONFIG_FILE = "wmfieldmap.config";
        public const string WM_FRENCH_FIELDMAP_CONFIG_FILE = "wmfrenchfieldmap.config";
        public const string WM_GERMAN_FIELDMAP_CONFIG_FILE = "wmgermanfieldmap.config";

        // Config file
        public const string BB_FIELDMAP_CONFIG_FILE = "bbfieldmap.config";
        public const string BB_FRENCH_FIELDMAP_CONFIG_FILE = "bbfrenchfieldmap.config";
        public const string BB_GERMAN_FIELDMAP_CONFIG_FILE = "bbgermanfieldmap.config";

        // Config file
        public const string IPHONE_FIELDMAP_CONFIG_FILE = "iphonefieldmap.config";
        public const string IPHONE_FRENCH_FIELDMAP_CONFIG_FILE = "iphonefrenchfieldmap.config";
        public const string IPHONE_GERMAN_FIELDMAP_CONFIG_FILE = "iphonegermanfieldmap.config";

        // OPP

        // Config files
        public const string PELTERIA_OPP_FIELDMAP_CONFIG_FILE = "hhcoppfieldmap.config";
        /// <summary>
        /// Opportunity maps put the language before "opp", unlike the constant names. For example,
        /// PELTERIA_OPP_FRENCH gives "hhcfrenchoppfieldmap.config" and not
        /// "hhcoppfrenchfieldmap.config".
        /// </summary>
        public const string PELTERIA_OPP_FRENCH_FIELDMAP_CONFIG_FILE = "hhcfrenchoppfieldmap.config";
        public const string PELTERIA_OPP_GERMAN_FIELDMAP_CONFIG_FILE = "hhcgermanoppfieldmap.config";

        // Config file
        public const string WM_OPP_FIELDMAP_CONFIG_FILE = "wmoppfieldmap.config";
        public const string WM_OPP_FRENCH_FIELDMAP_CONFIG_FILE = "wmfrenchoppfieldmap.config";
        public const string WM_OPP_GERMAN_FIELDMAP_CONFIG_FILE = "wmgermanoppfieldmap.config";

        // Config file
        public const string BB_OPP_FIELDMAP_CONFIG_FILE = "bboppfieldmap.config";
        public const string BB_OPP_FRENCH_FIELDMAP_CONFIG_FILE = "bbfrenchoppfieldmap.config";
        public const string BB_OPP_GERMAN_FIELDMAP_CONFIG_FILE = "bbgermanoppfieldmap.config";

        // Config file
        public const string IPHONE_OPP_FIELDMAP_CONFIG_FILE = "iphoneoppfieldmap.config";
        public const string IPHONE_OPP_FRENCH_FIELDMAP_CONFIG_FILE = "iphonefrenchoppfieldmap.config";
        public const string IPHONE_OPP_GERMAN_FIELDMAP_CONFIG_FILE = "iphonegermanoppfieldmap.config";

        // DBManager (Server DB logger)
        public const string PELTERIA_LOGGER_DBManager = "DBManager";
        /// <summary>
        /// Each logger group pairs a logger name with an output .log file, an .err file and an
        /// appender name; the SUP group has no .err constant, and the UI groups further down define
        /// only file names.
        /// </summary>
        public const string PELTERIA_LOGGER_DBManager_Output = "dbmanager.log";
        public const string PELTERIA_ERROR_DBManager_LOG = "dbmanager.err";
        public const string PELTERIA_APPENDER_DBManager = "DBManagerFileAppender";

        // Sync Engine Logging
        public const string PELTERIA_LOGGER_SyncEngine = "SyncEngine";
        public const string PELTERIA_LOGGER_SyncEngine_Output = "syncengine.log";
        public const string PELTERIA_ERROR_SyncEngine_LOG = "syncengine.err";
        public const string PELTERIA_APPENDER_SyncEngine = "SyncEngineFileAppender";

        // DBSyncLog (Local DB logger)
        public const string PELTERIA_LOGGER_DBSyncLog = "DBSyncLog";
        public const string PELTERIA_LOGGER_DBSyncLog_Output = "dbsynclog.log";
        public const string PELTERIA_ERROR_DBSyncLog_LOG = "dbsynclog.err";
        public const string PELTERIA_APPENDER_DBSyncLog = "DBSyncLogFileAppender";

        // PELTERIAService Logging
        public const string PELTERIA_LOGGER_PELTERIAService = "PELTERIAService";
        public const string PELTERIA_LOGGER_PELTERIAService_Output = "hhcservice.log";
        public const string PELTERIA_ERROR_PELTERIAService_LOG = "hhcservice.err";
        public const string PELTERIA_APPENDER_PELTERIAService = "PELTERIAServiceFileAppender";

        // SUP Logging
        public const string PELTERIA_LOGGER_SUP = "SUP";
        public const string PELTERIA_LOGGER_SUP_Output = "sup.log";
        public const string PELTERIA_APPENDER_SUP = "SUPFileAppender";

        // MUP Logging
        public const string PELTERIA_LOGGER_MUP = "MUP";
        public const string PELTERIA_LOGGER_MUP_Output = "mup.log";
        public const string PELTERIA_ERROR_MUP_LOG = "mup.err";
        public const string PELTERIA_APPENDER_MUP = "MUPFileAppender";

        // DBManager (Server DB logger)
        public const string PELTERIA_LOGGER_DBManager_Output_UI = "uidbmanager.log";
        /// <summary>
        /// Same file names as the DBManager pair above with ui in front, so the two sets of logs
        /// never share a file.
        /// </summary>
        public const string PELTERIA_ERROR_DBManager_LOG_UI = "uidbmanager.err";

        // Sync Engine Logging
        public const string PELTERIA_LOGGER_SyncEngine_Output_UI = "uisyncengine.log";
        public const string PELTERIA_ERROR_SyncEngine_LOG_UI = "uisyncengine.err";

        // Database name
        public const string PELTERIA_MSSQL_DATABASE = "PELTERIASyncLog";

        // Database name
        public const string PELTERIA_FB_DATABASE = "PELTERIASyncLog.fdb";

        // PELTERIA7 Service
        public const string PELTERIA_SERVICE_NAME = "PELTERIA7Service";

        // PELTERIA7 Service Monitor
        public const string PELTERIA_SERVICE_MONITOR_NAME = "PELTERIA7ServiceMonitor";

        /// <summary>
        /// The last segment must equal PELTERIA_SERVICE_NAME, because Windows keys a service's settings
        /// by its service name.
        /// </summary>
        public const string PELTERIA_SERVICE_REGISTRY_KEY = @"SYSTEM\CurrentControlSet\Services\PELTERIA7Service";

        /// <summary>
        /// The last segment must equal PELTERIA_SERVICE_MONITOR_NAME for the same reason.
        /// </summary>
        public const string PELTERIA_SERVICE_MONITOR_REGISTRY_KEY = @"SYSTEM\CurrentControlSet\Services\PELTERIA7ServiceMonitor";

        /// <summary>
        /// Windows stores the command line that starts a service in the ImagePath value under its
        /// Services key, so reading it under PELTERIA_SERVICE_REGISTRY_KEY gives the path of the
        /// service's executable.
        /// </summary>
        public const string PELTERIA_SERVICE_REGISTRY_VALUE_IMAGEPATH = "ImagePath";

        public const string PELTERIAIconDefault = "DefaultTrayIcon";
        public const string PELTERIAIconAnimated1 = "AnimateTrayIcon1";
        public const string PELTERIAIconAnimated2 = "AnimateTrayIcon2";

        // Application Event Log Source
        public const string PELTERIA_APPLICATION_LOG_SOURCE = "NorrerenPELTERIA";

        // Application Event Log
        public const string PELTERIA_APPLICATION_LOG_NAME = "PELTERIAServiceLog";

        // Directories
        public const string DIR_Download = "Download"+@"\";
        /// <summary>
        /// Each directory name ends in a backslash, so a file name appended directly forms a
        /// relative path: DIR_Log plus syncengine.log gives Log\syncengine.log. Concatenating
        /// constants keeps the result a compile-time constant.
        /// </summary>
        public const string DIR_Upload = "Upload" + @"\";
        public const string DIR_Log = "Log" + @"\";
        public const string DIR_Help = "Help" + @"\";

        /// <summary>
        /// A short key name, not an address, unlike the link constants around it.
        /// </summary>
        public const string REGISTER_BUY_URL = "buyurl";

        /// <summary>
        /// Maximum time to wait for the service to reply back
        /// </summary>
        public const int PELTERIA_UIACKNOWLEDGEMENT_TIMEOUT = 10000;

        /// <summary>
        /// Maximum size of message that can be send in MSMQ
        /// </summary>
        public const int MSMQ_MAX_MESSAGE_SIZE = 5000000;

        /// <summary>
        /// Maximum size of ConfigData we can download from the Server
        /// </summary>
        public const int PELTERIA_MAX_CONFIGDATA_SIZE = 150000;

        /// <summary>
        /// Maximum number of contacts we can sync up in one request
        /// </summary>

        public const int PELTERIA_MAX_CONTACTS_TO_SYNC = 15000;

        /// <summary>
        /// Maximum number of contacts we can sync up in one request
        /// </summary>
        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_BB_ENTRY = 15000;

        /// <summary>
        /// Maximum number of contacts we can sync up in one request
        /// </summary>
        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_BB_BASIC = 15000;



        /// <summary>
        /// Maximum number of contacts we can sync up in one request
        /// </summary>
        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_WM_ENTRY = 15000;

        /// <summary>
        /// The per-edition limits are separate constants that all hold 15000, so raising one
        /// edition's limit leaves the others as they are.
        /// </summary>
        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_WM_BASIC = 15000;

        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_WM_PRO = 15000;

        /// <summary>
        /// Maximum number of contacts we can sync up in one request
        /// </summary>
        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_iPHONE_ENTRY = 15000;

        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_iPHONE_BASIC = 15000;

        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_iPHONE_PRO = 15000;

        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_ANDROID = 15000;

        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_iPAD = 15000;

        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_BB_PLAYBOOK = 15000;

        public const int PELTERIA_MAX_CONTACTS_TO_SYNC_BB10 = 15000;


        public const int FB_MAX_POOL_CONNECTIONS_NO = 100;

        public const int FB_MAX_POOL_CONNECTION_TIMEOUT = 15;

        /// <summary>
        /// The private constructor stops instances from being made outside the class; every member
        /// is reached through the type itself.
        /// </summary>
        private Constants()
        {
        }

        /// <summary>
        /// A bare host with no scheme or trailing slash, unlike the full links above.
        /// </summary>
        public const string PELTERIA_URL = "www.mobilecrm.example";

        public const string PELTERIA_ACT_LICENCE_PROVIDER_DLL = "act.shared.licprovider.dll";

        public const string PELTERIA_ACT_LICENCE_PROVIDER_SEARCH = "PremiumWeb";



        //DateTime formats used in PELTERIA
        public const string MIN_SMALL_DATE_TIME = "01/01/1900";
        /// <summary>
        /// These bounds match the range of the SQL Server smalldatetime type and are written in
        /// SMALL_DATE_TIME_FORMAT order; because day equals month in both, 01/01/1900 and
        /// 06/06/2079 read the same under a month-first culture too.
        /// </summary>
        public const string MAX_SMALL_DATE_TIME = "06/06/2079";
        public const string SMALL_DATE_TIME_FORMAT = "dd/MM/yyyy";
        /// <summary>
        /// The date digits run together with no separators, followed by a space and 24-hour time:
        /// HH is hours 00 to 23 and mm is minutes, while MM in the date part is the month.
        /// </summary>
        public const string LONG_DATE_TIME_FORMAT = "yyyyMMdd HH:mm";
        public const string CF_DateTimeFormat = "yyyy-M-dT1H-m-s-000";

        /// <summary>
        /// The C# escape gives {\rtf, the text that opens every RTF document, so comparing the
        /// start of a string with it tells rich text from plain text.
        /// </summary>
        public const string RTF_HEADER = "{\\rtf";

        /// <summary>
        /// The suffix has no leading space, so any separator before it must come from the caller.
        /// </summary>
        public const string PELTERIA_READONLY_SUFFIX = "(RO)";

        /// <summary>
        /// Unlike the rest, a mutable static field: it starts false, any code can set it, and the
        /// value is shared by the whole process until changed again; nothing here keeps it between
        /// runs.
        /// </summary>
        public static bool IsProfileUsed = false;

        public const string HHCMUP_HELP_LINK = "http://www.mobilecrm.example/support.php";

        public const string HHCMUP_HELP_LINK_DOWNLOADS = "http://www.mobilecrm.example/downloads.php";

        public const string HHCMUP_HELP_CHM = "Handheld_Contact_Help.chm";

        public const string HHCMUP_KNOWLEDGEBASE_LINK = "http://www.mobilecrm.example/faqs.php";

        public const string NORREREN_LINK = "http://www.vendor.example";

        /// <summary>
        /// A relative path with no leading slash, suited to joining onto a base address that ends
        /// in a slash.
        /// </summary>
        public const string HHCMUP_LOGIN_PAGE_LINK = "servlet/SubscriberLoginServlet";

        public const string PELTERIA_HELP_WEB = "http://mobilecrm.example/resource.php?consoledocumentation";

        public const int SCHEDULE_HOUR_COLUMN_WIDTH = 30;

        public const int SCHEDULE_HOUR_ROW_HEIGHT = 30;

        /// <summary>
        /// Column names are used as given; note that OPPORTUNITY_NO holds the plural
        /// OpportunitiesNo.
        /// </summary>
        public const string SYNC_DISPLAY_COLUMN_NAME_SYNC_STATUS = "SyncStatus";
        public const string SYNC_DISPLAY_COLUMN_NAME_DB_NAME = "DBName";
        public const string SYNC_DISPLAY_COLUMN_NAME_DB_USER_NAME = "DBUserName";
        public const string SYNC_DISPLAY_COLUMN_NAME_PELTERIA_USER_NAME = "PELTERIAUserName";
        public const string SYNC_DISPLAY_COLUMN_NAME_LAST_TIME_SYNCED = "LastTimeSynced";
        public const string SYNC_DISPLAY_COLUMN_NAME_LAST_TIME_DATA_RECEIVED = "LastTimeDataReceived";
        public const string SYNC_DISPLAY_COLUMN_NAME_CONTACTS_NO = "ContactsNo";
        public const string SYNC_DISPLAY_COLUMN_NAME_ACTIVITIES_NO = "ActivitiesNo";
        public const string SYNC_DISPLAY_COLUMN_NAME_NH_NO = "NHNo";
        public const string SYNC_DISPLAY_COLUMN_NAME_OPPORTUNITY_NO = "OpportunitiesNo";
        public const string SYNC_DISPLAY_COLUMN_NAME_SECONDARYCONTACTS_NO = "SecondaryContactsNo";
        public const string SYNC_DISPLAY_COLUMN_NAME_LAST_SYNC_RESULT = "LastSyncResult";
        public const string SYNC_DISPLAY_COLUMN_NAME_ID = "Id";
        public const int PLACEHOLDER_ID = -1;

        /// <summary>
        /// Number of milliseconds in a day.
        /// </summary>
        public const int PELTERIA_CHECK_FOR_UPDATES = 86400000;


        /// <summary>
        /// Attribute names are used as given, so the constant name can mislead: ACCOUNT_TYPE_STATUS
        /// holds accountStatus and ACCOUNT_TYPE_EXPIRY_DATE holds accountExpiration, while
        /// ACCOUNT_TYPE and ACCOUNT_TYPE_NAME are two different attributes.
        /// </summary>
        public const string SERVER_ATTRIBUTE_ACCOUNT_TYPE_NAME = "accountTypeName";
        public const string SERVER_ATTRIBUTE_ACCOUNT_TYPE_STATUS = "accountStatus";
        public const string SERVER_ATTRIBUTE_ACCOUNT_TYPE_EXPIRY_DATE = "accountExpiration";
        public const string SERVER_ATTRIBUTE_SECURITY_PURCHASED = "securityPurchased";
        public const string SERVER_ATTRIBUTE_PELTERIA_PLUS= "PELTERIAPlus";
        public const string SERVER_ATTRIBUTE_ACCOUNT_TYPE = "accountType";
        public const string SERVER_ATTRIBUTE_IS_MOBILE_DISABLED = "IsMobileDisabled";
    }
}
