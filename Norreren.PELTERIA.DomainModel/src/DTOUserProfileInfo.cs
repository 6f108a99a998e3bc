/*
 * Holds one user's profile settings as a plain data object. It carries a PELTERIA login, a
 * separate database login, a profile name, sync and data-transfer permission flags, the account
 * type, whether security was purchased, and a plus type. Values come in either through the full
 * constructor, or through the parameterless constructor followed by property setters. No member
 * checks or derives anything, so each property returns exactly what was last stored.
 */
using System.Xml.Serialization;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.DomainModel
{
	public class DTOUserProfileInfo
    {
        #region Fields

        /// <summary>
        /// This login pair is separate from the database pair below. The strings start empty rather
        /// than null, so a default-constructed instance returns empty strings until a setter stores
        /// something else.
        /// </summary>
        private string strPELTERIAUserName="";
        private string strPELTERIAPassword ="";

        private string strDBUserName="";
        private string strDBPassword="";
        private string strProfile="";

        /// <summary>
        /// Defaults kept by the parameterless constructor: private data on, secondary contacts off,
        /// and cleared-activity sync off.
        /// </summary>
        private bool bPrivateData= true;
        private bool bSecondaryContacts =false;


        private bool bSyncClearedActivities=false;

        /// <summary>
        /// Starts true, so the profile counts as using default settings until a caller stores
        /// false.
        /// </summary>
        private bool bDefaultSettings = true;

        private AccountTypeName accTypeName = AccountTypeName.Free;

        /// <summary>
        /// By default transfers are allowed both ways: one-way sync is off, every allow flag is on,
        /// and security is not purchased.
        /// </summary>
        private bool bOneWaySync = false;
        private bool bAllowExport = true;
        private bool bAllowImport = true;
        private bool bAllowCalendarExport = true;
        private bool bAllowSendAllData = true;
        private bool securityPurchased = false;
        /// <summary>
        /// This field has no initializer, so until it is set it holds the enum's zero value.
        /// </summary>
        private PELTERIAPlusType pelteriaPlusType;

        #endregion

        #region Constructors

        public DTOUserProfileInfo()
        {
        }

        /// <summary>
        /// Parameter order differs from field order. The database login comes before the PELTERIA
        /// login, secPurchased sits between allowExport and allowImport, and allowCalendarExport
        /// and allowSendAllData come last. Most parameters are bool, so two swapped arguments still
        /// compile and quietly store the wrong flags; named arguments guard against this.
        /// </summary>
        public DTOUserProfileInfo(string DBUserName, 
                                    string DBPassword, 
                                    string PELTERIAUserName, 
                                    string PELTERIAPassword, 
                                    string Profile, 
                                    bool PrivateData,
                                    bool SecondaryContacts,
                                    bool syncClearedActivities,
                                    bool defaultSettings, 
                                    AccountTypeName accType,
                                    bool oneWaySync,
                                    bool allowExport,
                                    bool secPurchased,
                                    bool allowImport,
                                    PELTERIAPlusType pelteriaPlus,
                                    bool allowCalendarExport,
                                    bool allowSendAllData)
        {
            // Every argument is stored as given, with no null or range checks.
            this.strPELTERIAUserName = PELTERIAUserName;
            this.strPELTERIAPassword = PELTERIAPassword;

            this.strDBUserName = DBUserName;
            this.strDBPassword = DBPassword;
            this.strProfile = Profile;

            this.bPrivateData = PrivateData;
            this.bSecondaryContacts = SecondaryContacts;

            this.bSyncClearedActivities = syncClearedActivities;
            this.bDefaultSettings = defaultSettings;
            this.accTypeName = accType;
            this.bOneWaySync = oneWaySync;
            bAllowExport = allowExport;
            this.bAllowImport = allowImport;
            this.bAllowSendAllData = allowSendAllData;
            securityPurchased = secPurchased;
            this.pelteriaPlusType = pelteriaPlus;
            bAllowCalendarExport = allowCalendarExport;
        }


        #endregion

        #region Properties

        /// <summary>
        /// Each property passes straight through to its field, so storing null keeps null.
        /// </summary>
        public string PELTERIAUserName
        {
            set {strPELTERIAUserName = value;}
            get { return strPELTERIAUserName;}
        }

        public string PELTERIAPassword
        {
            set { strPELTERIAPassword = value; }
            get { return strPELTERIAPassword; }
        }

        public string DBUserName
        {
            set { strDBUserName= value; }
            get { return strDBUserName; }
        }

        public string DBPassword
        {
            set { strDBPassword = value; }
            get { return strDBPassword; }
        }

        public string Profile
        {
            set { strProfile = value; }
            get { return strProfile; }
        }

        public bool PrivateData
        {
            set { bPrivateData = value; }
            get { return bPrivateData; }
        }

        public bool SyncClearedActivities
        {
            set { bSyncClearedActivities = value; }
            get { return bSyncClearedActivities; }
        }

        public bool SecondaryContacts
        {
            set { bSecondaryContacts = value; }
            get { return bSecondaryContacts; }
        }

        public bool OneWaySync
        {
            set { bOneWaySync = value; }
            get { return bOneWaySync; }
        }

        public bool AllowExport
        {
            set { bAllowExport = value; }
            get { return bAllowExport; }
        }

        public bool AllowSendAllData
        {
            set { bAllowSendAllData = value; }
            get { return bAllowSendAllData; }
        }

        public bool AllowImport
        {
            set { bAllowImport = value; }
            get { return bAllowImport; }
        }

        public bool AllowCalendarExport
        {
            set { bAllowCalendarExport = value; }
            get { return bAllowCalendarExport; }
        }

        public bool DefaultSettings
        {
            set { bDefaultSettings = value; }
            get { return bDefaultSettings; }
        }

        public AccountTypeName AccountTypeName
        {
            set { accTypeName = value; }
            get { return accTypeName; }
        }

        public bool SecurityPurchased
        {
            set { securityPurchased = value; }
            get { return securityPurchased; }
        }

        public PELTERIAPlusType PELTERIAPlusType
        {
            set { this.pelteriaPlusType = value; }
            get { return this.pelteriaPlusType; }
        }

        #endregion

    }
}
