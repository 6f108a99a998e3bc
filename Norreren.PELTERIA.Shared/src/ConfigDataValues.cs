using System;
using Norreren.PELTERIA.Shared.Exceptions;


namespace Norreren.PELTERIA.Shared
{
    /// <summary>
    /// contains the settings in the ConfigurationManager.dll.config
    /// </summary>
    public class ConfigDataValues
    {
        /// <summary>
        /// The constructor of the ConfigDataValues class.
        /// </summary>
        private ConfigDataValues()
        {

        }


        // private member variables


        /// <summary>The maximum file size.</summary>
        private static int m_maxConfigDataSize = -1;

        /// <summary>The maximum number of contacts to sync.</summary>
        private static int m_maxContactsToSyncNo = -1;

        /// <summary>The maximum number of Blackberry contacts to sync.</summary>
        private static int m_maxContactsToSyncNoBBEntry = -1;

        /// <summary>The maximum number of Blackberry Basic contacts to sync.</summary>
        private static int m_maxContactsToSyncNoBBBasic = -1;

        /// <summary>The maximum number of Windows Mobile contacts to sync.</summary>
        private static int m_maxContactsToSyncNoWMEntry = -1;

        /// <summary>The maximum number of Windows Mobile Basic contacts to sync.</summary>
        private static int m_maxContactsToSyncNoWMBasic = -1;

        /// <summary>The maximum number of Windows Mobile Pro contacts to sync.</summary>
        private static int m_maxContactsToSyncNoWMPro = -1;

        /// <summary>The maximum number of iPhone contacts to sync.</summary>
        private static int m_maxContactsToSyncNoiPhoneEntry = -1;

        /// <summary>The maximum number of iPhone Basic contacts to sync.</summary>
        private static int m_maxContactsToSyncNoiPhoneBasic = -1;

        /// <summary>The maximum number of iPhone Pro contacts to sync.</summary>
        private static int m_maxContactsToSyncNoiPhonePro = -1;

        /// <summary>The maximum number of Android contacts to sync.</summary>
        private static int m_maxContactsToSyncNoAndroid = -1;

        /// <summary>The maximum number of iPad contacts to sync.</summary>
        private static int m_maxContactsToSyncNoiPad = -1;

        /// <summary>The maximum number of Blackberry PlayBook contacts to sync.</summary>
        private static int m_maxContactsToSyncNoBBPlayBook = -1;

        /// <summary>The maximum number of Blackberry10 contacts to sync.</summary>
        private static int m_maxContactsToSyncNoBB10 = -1;

        /// <summary>The maximum number of days to keep the log files on disk.</summary>
        private static int m_keepFilesNDays = -1;

        /// <summary>The content of the sync log file.</summary>
        private static string m_syncLogType = "";

        /// <summary>Used to specify if the notes field has to be read as RO.</summary>
        private static Boolean m_syncRtfAsRO = true;

        /// <summary>Used to specify the number of resend attempts when doing ADO operations.</summary>
        private static int m_requestResendAttemptsNo = 3;

        /// <summary>Used to specify the absolute path to the config file.</summary>
        private static string m_configFilePath = "";

        /// <summary>The maximum number of connections that may be idle in the pool.</summary>
        private static int m_maxFbPoolConnectionsNo = -1;

        /// <summary>The connection timeout.</summary>
        private static int m_maxFbConnectionTimeout = -1;

        /// <summary>Options appended to the sync log's connection string ("" when not set).</summary>
        private static string m_fbConnectionOptions = null;

        /// <summary>Scheme and host that replace those of the fixed server addresses ("" when not set).</summary>
        private static string m_fixedServersHost = null;

        // Properties

        /// <summary>Property that returns the maximum file size as int.</summary>
        public static int MaxConfigDataSize
        {
            get
            {
                // -1 means not loaded yet. Any property that finds its field at -1 reloads the
                // whole file, so all fields are refreshed together. A setting whose value in the
                // file is -1 is re-read on every access.
                if (m_maxConfigDataSize == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxConfigDataSize;
            }
        }

        /// <summary>Property that returns the maximum number of contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoBBEntry
        {
            get
            {
                if (m_maxContactsToSyncNoBBEntry == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoBBEntry;
            }
        }

        /// <summary>Property that returns the maximum number of Blackberry contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoBBBasic
        {
            get
            {
                if (m_maxContactsToSyncNoBBBasic == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoBBBasic;
            }
        }

        /// <summary>Property that returns the maximum number of contacts to sync as int.</summary>
        public static int MaxContactsToSyncNo
        {
            get
            {
                if (m_maxContactsToSyncNo == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNo;
            }
        }

        /// <summary>Property that returns the maximum number of Windows Mobile contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoWMEntry
        {
            get
            {
                if (m_maxContactsToSyncNoWMEntry == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoWMEntry;
            }
        }

        /// <summary>Property that returns the maximum number of contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoWMBasic
        {
            get
            {
                if (m_maxContactsToSyncNoWMBasic == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoWMBasic;
            }
        }

        /// <summary>Property that returns the maximum number of contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoWMPro
        {
            get
            {
                if (m_maxContactsToSyncNoWMPro == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoWMPro;
            }
        }

        /// <summary>Property that returns the maximum number of iPhone contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoiPhoneEntry
        {
            get
            {
                if (m_maxContactsToSyncNoiPhoneEntry == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoiPhoneEntry;
            }
        }

        /// <summary>Property that returns the maximum number of iPhone contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoiPhoneBasic
        {
            get
            {
                if (m_maxContactsToSyncNoiPhoneBasic == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoiPhoneBasic;
            }
        }

        /// <summary>Property that returns the maximum number of contacs to sync as int.</summary>
        public static int MaxContactsToSyncNoiPhonePro
        {
            get
            {
                if (m_maxContactsToSyncNoiPhonePro == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoiPhonePro;
            }
        }

        /// <summary>Property that returns the maximum number of Android contacs to sync as int.</summary>
        public static int MaxContactsToSyncNoAndroid
        {
            get
            {
                if (m_maxContactsToSyncNoAndroid == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoAndroid;
            }
        }

        /// <summary>Property that returns the maximum number of iPad contacs to sync as int.</summary>
        public static int MaxContactsToSyncNoiPad
        {
            get
            {
                if (m_maxContactsToSyncNoiPad == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoiPad;
            }
        }

        /// <summary>Property that returns the maximum number of Blackberry PlayBook contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoBBPlayBook
        {
            get
            {
                if (m_maxContactsToSyncNoBBPlayBook == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoBBPlayBook;
            }
        }

        /// <summary>Property that returns the maximum number of Blackberry10 contacts to sync as int.</summary>
        public static int MaxContactsToSyncNoBB10
        {
            get
            {
                if (m_maxContactsToSyncNoBB10 == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxContactsToSyncNoBB10;
            }
        }

        /// <summary>Property that returns the maximum number of days to keep the log files on the disk as int.</summary>
        public static int KeepFilesNDays
        {
            get
            {
                if (m_keepFilesNDays == -1)
                {
                    LoadConfigDataValues();
                }
                return m_keepFilesNDays;
            }
        }

        /// <summary>Property that returns the sync log type as string.</summary>
        public static string SyncLogType
        {
            get
            {
                // This value and the next two have no -1 sentinel, so an empty m_configFilePath
                // stands for "not loaded". LoadConfigDataValues sets the path before reading any
                // key, so once a load has started these properties do not load again, even if that
                // load threw.
                if (m_configFilePath == "")
                {
                    LoadConfigDataValues();
                }
                return m_syncLogType;
            }
        }

        /// <summary>Property that returns Boolean.True the notes field will be read as read-only. 
        /// Boolean.False otherwise</summary>
        public static Boolean SyncRtfAsReadOnly
        {
            get
            {
                if (m_configFilePath == "")
                {
                    LoadConfigDataValues();
                }
                return m_syncRtfAsRO;
            }
        }

        /// <summary>Property that returns the resend maximum attempts when doing ADO operations as int.</summary>
        public static int RequestResendAttemptsNo
        {
            get
            {
                if (m_configFilePath == "")
                {
                    LoadConfigDataValues();
                }
                return m_requestResendAttemptsNo;
            }
        }
        /// <summary>Property that returns the maximum connection pool size as int.</summary>
        public static int MaxFbPoolConnectionsNo
        {
            get
            {
                // A missing or empty key falls back to 100 in GetIntConfigValue instead of
                // throwing.
                if (m_maxFbPoolConnectionsNo == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxFbPoolConnectionsNo;
            }
        }

        /// <summary>Property that returns the maximum connection timeout as int.</summary>
        public static int MaxFbConnectionTimeout
        {
            get
            {
                // A missing or empty key falls back to 15.
                if (m_maxFbConnectionTimeout == -1)
                {
                    LoadConfigDataValues();
                }
                return m_maxFbConnectionTimeout;
            }
        }

        /// <summary>Property that returns the options appended to the sync log's connection string.</summary>
        public static string FbConnectionOptions
        {
            get
            {
                // null means not loaded. A load stores "" for an absent key, so an unset option
                // still counts as loaded and returns the empty string.
                if (m_fbConnectionOptions == null)
                {
                    LoadConfigDataValues();
                }
                return m_fbConnectionOptions;
            }
        }

        /// <summary>Returns the fixed server address on the host of the fixedServersHost setting, or unchanged when that is not set.</summary>
        public static string FixedServerUrl(string url)
        {
            // Same null-as-unloaded rule as FbConnectionOptions.
            if (m_fixedServersHost == null)
            {
                LoadConfigDataValues();
            }
            // When the setting is empty, the argument is returned untouched and never parsed.
            // Otherwise url must be absolute or new Uri throws UriFormatException. Only its path
            // is kept, so query and fragment are dropped. AbsolutePath starts with '/', so a
            // setting ending in '/' gives a double slash.
            return (m_fixedServersHost == "") ? url : m_fixedServersHost + new Uri(url).AbsolutePath;
        }

        /// <summary>
        /// Reads the values from the config file ConfigurationManager.dll.config and stores them into static fields.
        /// <exception cref="Exceptions.ConfigDataValueNotFoundException">The Exception to throw.</exception>
        /// <exception cref="Exceptions.ConfigDataValueInvalidException">The Exception to throw.</exception>
        /// </summary>
        public static void LoadConfigDataValues()
        {
            // The path is stored first for two reasons: every not-found message built by the
            // helpers below quotes m_configFilePath, and the string getters treat a non-empty path
            // as loaded.
            m_configFilePath = (GlobalUtils.getInstallDir() + "ConfigurationManager.dll.config");
            ConfigFileReader cfgReader = new ConfigFileReader(m_configFilePath);
            // Each read either stores its value or throws. On an exception, the fields read so far
            // keep their new values and the rest keep their previous ones. This key,
            // maxContactsToSync, keepFilesNDays and requestResendAttemptsNo have no default and
            // must be present and non-empty.
            m_maxConfigDataSize = GetIntConfigValue(cfgReader, "maxConfigDataSize");
            m_maxContactsToSyncNo = GetIntConfigValue(cfgReader, "maxContactsToSync");
            m_keepFilesNDays = GetIntConfigValue(cfgReader, "keepFilesNDays");
            // An empty syncLogType is accepted; only an absent key throws.
            m_syncLogType = GetStringConfigValue(cfgReader, "syncLogType");
            // The value must parse as True or False. Anything else, including an empty value,
            // raises ConfigDataValueInvalidException.
            m_syncRtfAsRO = GetBooleanConfigValue(cfgReader, "syncRtfAsReadOnly");
            m_requestResendAttemptsNo = GetIntConfigValue(cfgReader, "requestResendAttemptsNo");
            // The per-device limits, the pool size and the timeout below get defaults when
            // missing: 15000, 100 and 15.
            m_maxContactsToSyncNoBBEntry = GetIntConfigValue(cfgReader, "maxContactsToSyncBBEntry");
            m_maxContactsToSyncNoBBBasic = GetIntConfigValue(cfgReader, "maxContactsToSyncBBBasic");
            m_maxContactsToSyncNoWMEntry = GetIntConfigValue(cfgReader, "maxContactsToSyncWMEntry");
            m_maxContactsToSyncNoWMBasic = GetIntConfigValue(cfgReader, "maxContactsToSyncWMBasic");
            m_maxContactsToSyncNoWMPro = GetIntConfigValue(cfgReader, "maxContactsToSyncWMPro");
            m_maxContactsToSyncNoiPhoneEntry = GetIntConfigValue(cfgReader, "maxContactsToSynciPhoneEntry");
            m_maxContactsToSyncNoiPhoneBasic = GetIntConfigValue(cfgReader, "maxContactsToSynciPhoneBasic");
            m_maxContactsToSyncNoiPhonePro = GetIntConfigValue(cfgReader, "maxContactsToSynciPhonePro");
            m_maxContactsToSyncNoAndroid = GetIntConfigValue(cfgReader, "maxContactsToSyncAndroid");
            m_maxContactsToSyncNoiPad = GetIntConfigValue(cfgReader, "maxContactsToSynciPad");
            m_maxContactsToSyncNoBBPlayBook = GetIntConfigValue(cfgReader, "maxContactsToSyncBBPlayBook");
            m_maxContactsToSyncNoBB10 = GetIntConfigValue(cfgReader, "maxContactsToSyncBB10");
            m_maxFbPoolConnectionsNo = GetIntConfigValue(cfgReader, "maxFbPoolConnectionsNo");
            m_maxFbConnectionTimeout = GetIntConfigValue(cfgReader, "maxFbConnectionTimeout");
            // For these optional settings, absence is stored as "" so the getters' null checks
            // stop triggering reloads.
            m_fbConnectionOptions = (cfgReader["fbConnectionOptions"] != null) ? cfgReader["fbConnectionOptions"] : "";
            m_fixedServersHost = (cfgReader["fixedServersHost"] != null) ? cfgReader["fixedServersHost"] : "";
        }

        /// <summary>
        /// Gets the integer value of a setting from the config file.
        /// </summary>
        /// <param name="cfgReader">The config reader object.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        private static int GetIntConfigValue(ConfigFileReader cfgReader, string key)
        {
            // A missing key and an empty value are handled alike; only non-empty text is parsed.
            string sVal = cfgReader[key];
            int value;
            if (sVal != null && sVal != "")
            {
                try
                {
                    // Convert.ToInt32 uses the current culture. It throws FormatException for
                    // non-numeric text and OverflowException outside the Int32 range. Both are
                    // rethrown as ConfigDataValueInvalidException carrying the offending text and
                    // key.
                    value = Convert.ToInt32(sVal);
                }
                catch (Exception ex)
                {
                    throw new ConfigDataValueInvalidException(String.Format("PELTERIAAppSettings:loadConfigDataValue - invalid value:{0} for key: {1}. Description of the error is:{2}", sVal, key, ex.Message));
                }
            }
            else
            {
                // Only the keys listed here have defaults: 15000 for every per-device contact
                // limit, 100 for the pool size and 15 for the connection timeout. Any other
                // missing or empty key ends in ConfigDataValueNotFoundException.
                if (key == "maxContactsToSyncBBEntry")
                {
                    return GetKey(cfgReader, "maxContactsToSyncBBEntry", 15000);
                }
                if (key == "maxContactsToSyncBBBasic")
                {
                    return GetKey(cfgReader, "maxContactsToSyncBBBasic", 15000);
                }
                if (key == "maxContactsToSyncWMEntry")
                {
                    return GetKey(cfgReader, "maxContactsToSyncWMEntry", 15000);
                }
                if (key == "maxContactsToSyncWMBasic")
                {
                    return GetKey(cfgReader, "maxContactsToSyncWMBasic", 15000);
                }
                if (key == "maxContactsToSyncWMPro")
                {
                    return GetKey(cfgReader, "maxContactsToSyncWMPro", 15000);
                }
                if (key == "maxContactsToSynciPhoneEntry")
                {
                    return GetKey(cfgReader, "maxContactsToSynciPhoneEntry", 15000);
                }
                if (key == "maxContactsToSynciPhoneBasic")
                {
                    return GetKey(cfgReader, "maxContactsToSynciPhoneBasic", 15000);
                }
                if (key == "maxContactsToSynciPhonePro")
                {
                    return GetKey(cfgReader, "maxContactsToSynciPhonePro", 15000);
                }
                if (key == "maxContactsToSyncAndroid")
                {
                    return GetKey(cfgReader, "maxContactsToSyncAndroid", 15000);
                }
                if (key == "maxContactsToSynciPad")
                {
                    return GetKey(cfgReader, "maxContactsToSynciPad", 15000);
                }
                if (key == "maxContactsToSyncBBPlayBook")
                {
                    return GetKey(cfgReader, "maxContactsToSyncBBPlayBook", 15000);
                }
                if (key == "maxContactsToSyncBB10")
                {
                    return GetKey(cfgReader, "maxContactsToSyncBB10", 15000);
                }
                if (key == "maxFbPoolConnectionsNo")
                {
                    return GetKey(cfgReader, "maxFbPoolConnectionsNo", 100);
                }
                if (key == "maxFbConnectionTimeout")
                {
                    return GetKey(cfgReader, "maxFbConnectionTimeout", 15);
                }
                throw new ConfigDataValueNotFoundException(String.Format("PELTERIAAppSettings:loadConfigDataValue - {0} key not found in {1}", key, m_configFilePath));
            }
            return value;
        }

        /// <summary>
        /// Registers the default with the reader through AddKey, then returns what the reader holds
        /// for the key, so later lookups on the same reader see the default. The parse here is not
        /// wrapped, so a non-numeric value surfaces as FormatException rather than
        /// ConfigDataValueInvalidException.
        /// </summary>
        private static int GetKey(ConfigFileReader cfgReader, string key, int constantKey)
        {
            cfgReader.AddKey(key, constantKey.ToString());
            string sVal = cfgReader[key];
            if (sVal != null && sVal != "")
            {
                return Convert.ToInt32(sVal);
            }
            throw new ConfigDataValueNotFoundException(String.Format("PELTERIAAppSettings - loadConfigDataValue - {0} key not found in {1}", key, m_configFilePath));
        }

        /// <summary>
        /// Gets the boolean value of a setting from the config file.
        /// </summary>
        /// <param name="cfgReader">The config reader object</param>
        /// <param name="key">The key</param>
        /// <returns></returns>
        private static Boolean GetBooleanConfigValue(ConfigFileReader cfgReader, String key)
        {
            string sVal = cfgReader[key];
            Boolean value;
            // Unlike GetIntConfigValue, an empty value is not treated as missing; it reaches
            // Convert.ToBoolean and fails as invalid.
            if (sVal != null)
            {
                try
                {
                    // Convert.ToBoolean(string) accepts "True" or "False" in any case and ignores
                    // surrounding white space. Other text throws FormatException, the only
                    // exception caught here.
                    value = Convert.ToBoolean(sVal);
                }
                catch (FormatException ex)
                {
                    throw new ConfigDataValueInvalidException(String.Format("PELTERIAAppSettings:loadConfigDataValue - invalid value:{0} for key: {1}. Description of the error is:{2}", sVal, key, ex.Message));
                }
            }
            else
            {
                throw new ConfigDataValueNotFoundException(String.Format("PELTERIAAppSettings:loadConfigDataValue - {0} key not found in {1}", key, m_configFilePath));
            }
            return value;
        }

        /// <summary>
        /// Gets a string value from the config file.
        /// </summary>
        /// <param name="cfgReader">The config reader object</param>
        /// <param name="key">The key</param>
        /// <returns></returns>
        private static string GetStringConfigValue(ConfigFileReader cfgReader, String key)
        {
            String sVal = cfgReader[key];
            // An empty string is a valid value; only a missing key throws.
            if (sVal != null)
            {
                return sVal;
            }
            else
            {
                throw new ConfigDataValueNotFoundException(String.Format("PELTERIAAppSettings:loadConfigDataValue - {0} key not found in {1}", key, m_configFilePath));
            }
        }

        /// <summary>
        /// Verifies whether the maximum allowed file size was exceeded.
        /// </summary>
        /// <param name="configFileSize">The size of the file to verify.</param>
        /// <returns></returns>
        public static Boolean IsValidConfigDataSize(int configFileSize)
        {
            // A size equal to the maximum is still valid. The first call loads the whole config
            // file.
            if (configFileSize > ConfigDataValues.MaxConfigDataSize)
            {
                return false;
            }
            return true;
        }

    }
}
