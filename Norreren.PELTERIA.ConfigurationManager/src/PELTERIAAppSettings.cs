/*
 * Keeps per-instance application settings (sync server, log location and size, update flag) and a
 * static field mapping shared by every caller, loaded from XML field map files for contacts and
 * for opportunities. Each getter picks a file path from the config class that matches the account
 * type, reloads when the cache cannot be reused, and returns the shared array or table. One loader
 * call fills both the options table and the field list from the same file, so either getter
 * refreshes both. A flag per kind records whether the cache came from a PELTERIA file, so a load
 * for another device type makes the next PELTERIA call reload.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.Globalization;
using System.IO;

using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Exceptions;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.DBManager;

namespace Norreren.PELTERIA.ConfigurationManager
{
	/// <summary>Contains the Application settings</summary>
	public class PELTERIAAppSettings
	{
		#region Private Data

        //Field info
        private static Hashtable m_hashMapOptions = new Hashtable();
        /// <summary>
        /// Field list built by the last contact load. It is static, so every caller sees the same
        /// array until the next load replaces it.
        /// </summary>
        private static PELTERIAFieldInfo[] m_initFieldList;
        /// <summary>
        /// True when the last contact load used a PELTERIA file. The getters reload whenever it is
        /// false.
        /// </summary>
        private static bool m_fieldMapLoadedForMain = false;
        private Hashtable m_customContactFields = new Hashtable();
        private Hashtable m_fieldStructTable = new Hashtable();

        //Opportunity Field Info
        private static Hashtable m_hashOpportunityMapOptions = new Hashtable();
        /// <summary>
        /// Opportunity field list from the last opportunity load, shared the same way as the
        /// contact list.
        /// </summary>
        private static PELTERIAOpportunityFieldInfo[] m_initOpportunityFieldList;
        /// <summary>
        /// Opportunity counterpart of m_fieldMapLoadedForMain, kept separately so contact loads do
        /// not affect it.
        /// </summary>
        private static bool m_opportunityFieldMapLoadedForMain = false;
        private Hashtable m_customOpportunityFields = new Hashtable();
        private Hashtable m_opportunityFieldStructTable = new Hashtable();

		/// <summary>Stores the private value for the property FieldmapPath</summary>
		/// 
		private static string m_pelteriaFieldMapPath = GlobalUtils.getInstallDir()+"hhcfieldmap.config";

		/// <summary>Stores the private value for the property OpportunityFieldmapPath</summary>
		/// 
		private static string m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir()+"hhcoppfieldmap.config";

        /// <summary>Stores the private value for the property PELTERIAServer</summary>
        private string m_PELTERIAServer = "";

        /// <summary>Stores the private value for the property LogFilesLocation</summary>
        private string m_logFilesLocation = "";

        /// <summary>Stores the private value for the property LogFileSize</summary>
        private int m_logFileSize = 1;

        /// <summary>Stores the private value for the property CreateExtensiveLogFiles</summary>
        private bool m_extensiveLogFiles = false;

        private bool m_notifyUpdates = true;

		#endregion

		#region constructor
		/// <summary>Default constructor</summary>
		public PELTERIAAppSettings()
		{
			// Both strings start empty so that the getters below substitute their defaults on
			// first read.
			m_PELTERIAServer = "";
			m_logFilesLocation = "";
            // The constructor writes the static map paths, so creating any instance changes the
            // paths seen by every instance until a static getter overwrites them with a config
            // class's value.
            CultureInfo cultInfo = Thread.CurrentThread.CurrentUICulture;
            // Same prefix rule as PELTERIAConfig: names starting with "fr" or "de" get the French
            // or German files, and any other name gets the default pair.
            if (cultInfo.Name.StartsWith("fr"))
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcfrenchfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcfrenchoppfieldmap.config";
            }
            else if (cultInfo.Name.StartsWith("de"))
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcgermanfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcgermanoppfieldmap.config";
            }
            else
            {
                m_pelteriaFieldMapPath = GlobalUtils.getInstallDir() + "hhcfieldmap.config";
                m_pelteriaOpportunityFieldMapPath = GlobalUtils.getInstallDir() + "hhcoppfieldmap.config";
            }
		}
		#endregion

		#region Public Properties

        /// <summary>Sets/Gets the hand held sync server URL.</summary>
        /// <value>PELTERIAServer property gets/sets the value of the string field, PELTERIAServer.</value>
        public string PELTERIAServer
        {
            get
            {
                // Null or empty is replaced by the built-in server address and stored. After the
                // first read the field is no longer empty, so the default stays until it is set
                // again.
                if (m_PELTERIAServer == null || m_PELTERIAServer.Equals(""))
                    m_PELTERIAServer = "https://sync.handheld.example/PELTERIA2005/";
                return m_PELTERIAServer;
            }
            set { m_PELTERIAServer = value; }
        }

        /// <summary>Sets/Gets the log file location.</summary>
        /// <value>LogFiles property gets/sets the value of the string field, LogFiles.</value>
        public string LogFilesLocation
        {
            get
            {
                // An empty value means the Log folder under the install directory. The result ends
                // with a backslash so a file name can be appended directly.
                if (m_logFilesLocation == null || m_logFilesLocation.Equals(""))
                    m_logFilesLocation = GlobalUtils.getInstallDir() + "Log\\";
                return m_logFilesLocation;
            }
            set { m_logFilesLocation = value; }
        }

        /// <summary>Sets/Gets the log file size.</summary>
        /// <value>LogFILE SIZE property gets/sets the value of the integer field.</value>
        public int LogFileSize
        {
            // Starts at 1; no range is enforced here.
            get { return m_logFileSize; }
            set { m_logFileSize = value; }
        }

        /// <summary>Sets/Gets the flag whether
        /// extensive log files need to be created.</summary>
        /// <value>CreateExtensiveLogFiles property gets/sets the value of the bool field,
        /// CreateExtensiveLogFiles.</value>
        public bool CreateExtensiveLogFiles
        {
            get { return m_extensiveLogFiles; }
            set { m_extensiveLogFiles = value; }
        }

        /// <summary>
        /// Plain flag that is true until set otherwise.
        /// </summary>
        public bool NotifyUpdates
        {
            get { return m_notifyUpdates; }
            set { m_notifyUpdates = value; }
        }
		#endregion

		#region Public Methods


        /// <summary>Gets the list of Initial Field objects</summary>
        /// <returns>List of Initial fieid Objects.</returns>
        /// 
        public static PELTERIAFieldInfo[] getInitFieldList(bool addCustomFields, ArrayList customFields, AccountTypeName accTypeName)
        {

            // PELTERIA account types reuse the cached list unless custom fields are requested or it
            // was loaded for another device type, while the other device types always reload, because
            // their files differ from the PELTERIA one and the cache is shared.
            if (m_initFieldList == null  || addCustomFields == true || !m_fieldMapLoadedForMain ||
                accTypeName.Equals(AccountTypeName.Mup) ||
                accTypeName.Equals(AccountTypeName.Bop) ||
                accTypeName.Equals(AccountTypeName.WindowsMobile5) ||
                accTypeName.Equals(AccountTypeName.WindowsMobile5S) ||
                accTypeName.Equals(AccountTypeName.iMup) ||
                accTypeName.Equals(AccountTypeName.iBop))
            {
                // Only the choice of path differs by account type. PELTERIA types use
                // PELTERIAConfig and keep their custom fields.
                if (accTypeName.Equals(AccountTypeName.PelteriaA1) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA2) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA3) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA4) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA5) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA6) ||
                    accTypeName.Equals(AccountTypeName.Hhca7))
                {
                    PELTERIAConfig pelteriaConfig = new PELTERIAConfig();
                    // The config is built fresh on each call, so the current UI culture decides
                    // which language file loads.
                    m_pelteriaFieldMapPath = pelteriaConfig.PELTERIAFieldMapPath;
                }
                else if (accTypeName.Equals(AccountTypeName.Mup) ||
                    accTypeName.Equals(AccountTypeName.Bop))
                {
                    BBConfig bbConfig = new BBConfig();
                    m_pelteriaFieldMapPath = bbConfig.PELTERIAFieldMapPath;
                    // Cleared so the loader does not merge the caller's custom fields into this
                    // file's options.
                    addCustomFields = false;
                    customFields = null;
                }
                else if (accTypeName.Equals(AccountTypeName.WindowsMobile5) ||
                    accTypeName.Equals(AccountTypeName.WindowsMobile5S))
                {
                    WMConfig wmPELTERIAConfig = new WMConfig();
                    m_pelteriaFieldMapPath = wmPELTERIAConfig.PELTERIAFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                else
                {
                    // Any type not matched by the earlier branches, including iMup and iBop, uses
                    // the iPhone config paths.
                    iPhoneConfig iPhonePELTERIAConfig = new iPhoneConfig();
                    m_pelteriaFieldMapPath = iPhonePELTERIAConfig.PELTERIAFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                // One load refills both m_hashMapOptions and m_initFieldList, so this call also
                // changes what getMapOptions returns.
                loadInitFieldMapConfig(m_pelteriaFieldMapPath, addCustomFields, customFields);
                // Recorded after the load. For example, a Mup load sets it false, so the next
                // PelteriaA1 call sees the flag is false and reloads the PELTERIA file instead of
                // returning the Mup list.
                m_fieldMapLoadedForMain = isMainAccountType(accTypeName);
            
            }
            // This may be the array from an earlier load when the cache test passes. After an
            // error that the loader shows, it holds only the fields read before the error.
            return (m_initFieldList);
        }

        /// <summary>Gets the list of BB Map Options.</summary>
        /// <returns>Hashtable that contains Map Options for every field</returns>
        /// 
        public static Hashtable getMapOptions(bool addCustomFields, ArrayList customFields, AccountTypeName accTypeName)
        {

            // As in getInitFieldList, a filled table is reused only for PELTERIA account types and
            // only when it was loaded for one; other device types always reload.
            if (m_hashMapOptions == null || m_hashMapOptions.Count == 0 || addCustomFields == true ||
                !m_fieldMapLoadedForMain || !isMainAccountType(accTypeName))
            {
                // Same path choice as getInitFieldList; only the cache test and the place where
                // the flag is set differ.
                if ( accTypeName.Equals(AccountTypeName.PelteriaA1) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA2) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA3) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA4) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA5) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA6) ||
                    accTypeName.Equals(AccountTypeName.Hhca7))
                {
                    PELTERIAConfig pelteriaConfig = new PELTERIAConfig();
                    m_pelteriaFieldMapPath = pelteriaConfig.PELTERIAFieldMapPath;
                }
                else if (accTypeName.Equals(AccountTypeName.Mup) ||
                    accTypeName.Equals(AccountTypeName.Bop))
                {
                    BBConfig bbConfig = new BBConfig();
                    m_pelteriaFieldMapPath = bbConfig.PELTERIAFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                else if (accTypeName.Equals(AccountTypeName.WindowsMobile5) ||
                    accTypeName.Equals(AccountTypeName.WindowsMobile5S))
                {
                    WMConfig wmPELTERIAConfig = new WMConfig();
                    m_pelteriaFieldMapPath = wmPELTERIAConfig.PELTERIAFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                else
                {
                    iPhoneConfig iPhonePELTERIAConfig = new iPhoneConfig();
                    m_pelteriaFieldMapPath = iPhonePELTERIAConfig.PELTERIAFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                // Also refills the shared field list, so the array cached by getInitFieldList
                // changes with it.
                loadInitFieldMapConfig(m_pelteriaFieldMapPath, addCustomFields, customFields);
            
            }
            // Set even when no reload happened. Because the test above reloads for every
            // non-PELTERIA type, a true value still means the table came from a PELTERIA file.
            m_fieldMapLoadedForMain = isMainAccountType(accTypeName);
            return (m_hashMapOptions);
        }

        /// <summary>Tells whether the account type uses the PELTERIA field map files.</summary>
        private static bool isMainAccountType(AccountTypeName accTypeName)
        {
            // Seven account types count as PELTERIA. The cache tests and the loaded-for-main flags
            // both depend on this list matching the first branch of each getter.
            return accTypeName.Equals(AccountTypeName.PelteriaA1) ||
                accTypeName.Equals(AccountTypeName.PelteriaA2) ||
                accTypeName.Equals(AccountTypeName.PelteriaA3) ||
                accTypeName.Equals(AccountTypeName.PelteriaA4) ||
                accTypeName.Equals(AccountTypeName.PelteriaA5) ||
                accTypeName.Equals(AccountTypeName.PelteriaA6) ||
                accTypeName.Equals(AccountTypeName.Hhca7);
        }

        /// <summary>Loads the Field Mapping config file and populates the map options table and the initial field list</summary>
        /// <remarks>The map options are used for mapping PELTERIA fields with BB fields</remarks>
        /// 
        private static void loadInitFieldMapConfig(string fieldMapPath, bool addCustomFields, ArrayList customFields)
        {
			//Check whether the file exists!
			if(!File.Exists(fieldMapPath))
			{
				// Thrown before any shared state is touched, so a missing file leaves the cached
				// table, list and flag as they were, and the exception reaches the caller.
				FieldMappingLoadingFailedException  ex= new FieldMappingLoadingFailedException(string.Format("Configuration file:{0} is missing! Fieldmapping failed!",fieldMapPath));
				throw ex;		
			}
            // Load the xml 

            XmlDocument doc = null;
            FileStream fs = null;
            XmlNodeList mapNodes =null;
            XmlNodeList optionNodes = null;
            ArrayList tempMapOptions = null;
            ArrayList options = new ArrayList();
            ArrayList mapOptions;
            ArrayList list = new ArrayList();
            try
            {

                doc = new XmlDocument();
                // With no resolver, external entities or DTDs referenced by the file are not
                // fetched while it loads.
                doc.XmlResolver = null;
                fs = new FileStream(fieldMapPath, FileMode.Open, FileAccess.Read);

                doc.Load(fs);

                // The stream is closed once the document is in memory; everything after this works
                // only on the parsed nodes.
                fs.Close();
                // Every element named field is a mapping entry, found by tag name at any depth in
                // the document.
                mapNodes = doc.GetElementsByTagName("field");
                // The root's options child supplies the shared option list that any field can pull
                // in by naming "options". Without that child, this line throws and the load ends
                // in the outer catch.
                optionNodes = doc.DocumentElement["options"].ChildNodes;

                for (int i = 0; i < optionNodes.Count; i++)
                {
                    // InnerText takes the whole text content of each child, so each child adds
                    // exactly one entry.
                    options.Add(optionNodes[i].InnerText);
                }
                // Cleared only after the XML has parsed. A parse failure therefore keeps the old
                // table, although m_initFieldList is still replaced by an empty list at the end; a
                // failure later in the loop leaves the table partly refilled.
                m_hashMapOptions.Clear();
                if (addCustomFields)
                { 
                    // Custom names are appended after the file's options and only when not already
                    // present. For example, file options [A, B] with custom [B, C] give [A, B, C].
                    tempMapOptions = customFields;
                
                    if (tempMapOptions != null)
                    {
                        for (int i = 0; i < tempMapOptions.Count; i++)
                        {
                            if (!options.Contains((string)tempMapOptions[i]))
                            {
                                options.Add((string)tempMapOptions[i]);
                            }
                        }
                    }
                }        
                IEnumerator Iter = mapNodes.GetEnumerator();
                XmlNode node;
                XmlAttributeCollection attributes,attributes2;
                string bbName;
                string defaultUserName = "";
                string defaultOption = "";
                string tempOption = "";
                int i1 = 0;
                // Current do-not-map text. It is used for fields with no options and replaces the
                // older text wherever that text appears in the file.
                string NODOMAPSTR = Norreren.PELTERIA.Shared.Resources.ResourceUtils.getDoNotMapString();
                string NODOMAPSTR_OLD = Norreren.PELTERIA.Shared.Resources.ResourceUtils.getDoNotMapOldString();
                FieldSecurityAccess defaultSecurityAccess = FieldSecurityAccess.NOT_ACCESSIBILE;
                // Each field adds one table entry keyed by bbName and one PELTERIAFieldInfo, in
                // file order, so the table and the list describe the same fields.
                while (Iter.MoveNext())
                {
                    try
                    {

                        node = (XmlNode)Iter.Current;
                        attributes = node.Attributes;
                        // A field element without a bbName attribute throws here, and the catch
                        // below rewraps the error.
                        bbName = attributes["bbName"].Value;
                        // Reset for each field so a default from the previous field does not carry
                        // over.
                        defaultOption = "";
                    
                    if (bbName != null)
                    {
                        // A missing defaultUserName becomes an empty string, which likewise stops
                        // the previous field's value from leaking into this one.
                        if (attributes["defaultUserName"] != null)
                            defaultUserName = attributes["defaultUserName"].Value;
                        else
                            defaultUserName = "";
                        optionNodes = node.ChildNodes;
                        mapOptions = new ArrayList();
                        PELTERIAFieldInfo pelteriaFieldInfo;
                        // A field with no children maps only to the do-not-map entry, and its
                        // default option stays empty.
                        if (optionNodes.Count == 0)
                        {
                            mapOptions.Add(NODOMAPSTR);
                        }
                        else
                        {
                            // Children expand in order: the text "options" inserts the whole
                            // shared list at that point, the old do-not-map text becomes the
                            // current one, and any other text is kept. For example, children [X,
                            // options] with shared [A, B] give [X, A, B].
                            for (int i = 0; i < optionNodes.Count; i++)
                            {
                                tempOption = optionNodes[i].InnerText;
                                attributes2 = optionNodes[i].Attributes;
                                // Only the exact value "true" marks a default, and if several
                                // children are marked the last one wins. The raw child text is
                                // stored, so a marked "options" child gives a default of
                                // "options".
                                if (attributes2["default"] != null)
                                {
                                    if( ((string)attributes2["default"].Value).Equals("true"))
                                        defaultOption = tempOption;
                                }
						
                                if (tempOption.Equals("options"))
                                {
                                    for (int j = 0; j < options.Count; j++)
                                    {
                                        mapOptions.Add((string)options[j]);
                                    }
                                
                                }
                                else if (tempOption.Equals(NODOMAPSTR_OLD))
                                {
                                    mapOptions.Add(NODOMAPSTR);
                                }
                                else
                                {
                                    mapOptions.Add(tempOption);
                                }
                            }
                        }
                        // Hashtable.Add throws on a bbName already in the table, so a repeated
                        // name ends the load through the catches below, keeping only the earlier
                        // fields.
                        m_hashMapOptions.Add(bbName, mapOptions);

                        i1++;
                        // Every entry gets the same flags and NOT_ACCESSIBILE access; only the
                        // default option, the name and the default user name come from the file.
                        pelteriaFieldInfo = new PELTERIAFieldInfo(defaultOption, bbName, defaultUserName, false, defaultSecurityAccess,true,false);
						                      
                        list.Add(pelteriaFieldInfo);
                    }
                    else
                    {
                        throw new FieldMappingLoadingFailedException(
                            string.Format("Invalid value {0} for bbname attribute in {1}", bbName,
                            fieldMapPath));
                    }
                    }
                    catch(Exception exp)
                    {
                        // Rewraps any per-field error, keeping only its message. The outer catch
                        // catches this too, so it never leaves the method.
                        throw new FieldMappingLoadingFailedException(exp.Message);
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors after the existence check are shown in a message box instead of being
                // thrown, so callers get back whatever was loaded up to the failure.
                System.Windows.Forms.MessageBox.Show("getFieldMapConfig: " + exp.Message);
            }
            finally {
                // Nulling the locals only drops references; it does not touch the shared caches.
                doc = null;
                fs = null;
                mapNodes =null;
                mapOptions= null; 
            }
            // Runs after a success and after a shown error alike, so the list holds the fields
            // added before any failure.
            m_initFieldList = (PELTERIAFieldInfo[])list.ToArray(typeof(PELTERIAFieldInfo));
        }

        #endregion

        /// <summary>Gets the list of Opportunity Initial Field objects</summary>
        /// <returns>List of Initial fieid Objects.</returns>
        public static PELTERIAOpportunityFieldInfo[] getOpportunityInitFieldList(bool addCustomFields, ArrayList customFields, AccountTypeName accTypeName)
        {
            // As with the contact list, PELTERIA account types use the cached opportunity list unless
            // custom fields are requested or it was loaded for another device type; other types always reload.
            if (m_initOpportunityFieldList == null || addCustomFields == true || !m_opportunityFieldMapLoadedForMain ||
                accTypeName.Equals(AccountTypeName.Mup) ||
                accTypeName.Equals(AccountTypeName.Bop) ||
                accTypeName.Equals(AccountTypeName.WindowsMobile5) ||
                accTypeName.Equals(AccountTypeName.WindowsMobile5S) ||
                accTypeName.Equals(AccountTypeName.iMup) ||
                accTypeName.Equals(AccountTypeName.iBop))
            {
                // Same branch order as getInitFieldList, but it reads each config class's
                // opportunity path; non-PELTERIA types again drop the custom fields.
                if (accTypeName.Equals(AccountTypeName.PelteriaA1) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA2) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA3) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA4) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA5) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA6) ||
                    accTypeName.Equals(AccountTypeName.Hhca7))
                {
                    PELTERIAConfig pelteriaConfig = new PELTERIAConfig();
                    m_pelteriaOpportunityFieldMapPath = pelteriaConfig.PELTERIAOpportunityFieldMapPath;
                }
                else if (accTypeName.Equals(AccountTypeName.Mup) ||
                    accTypeName.Equals(AccountTypeName.Bop))
                {
                    BBConfig bbConfig = new BBConfig();
                    m_pelteriaOpportunityFieldMapPath = bbConfig.PELTERIAOpportunityFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                else if (accTypeName.Equals(AccountTypeName.WindowsMobile5) ||
                    accTypeName.Equals(AccountTypeName.WindowsMobile5S))
                {
                    WMConfig wmPELTERIAConfig = new WMConfig();
                    m_pelteriaOpportunityFieldMapPath = wmPELTERIAConfig.PELTERIAOpportunityFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                else
                {
                    iPhoneConfig iPhonePELTERIAConfig = new iPhoneConfig();
                    m_pelteriaOpportunityFieldMapPath = iPhonePELTERIAConfig.PELTERIAOpportunityFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                // Fills m_initOpportunityFieldList and m_hashOpportunityMapOptions together and
                // leaves the contact caches alone.
                loadInitOpportunityFieldMapConfig(m_pelteriaOpportunityFieldMapPath, addCustomFields, customFields);
                // Because this flag is separate from the contact one, loading contacts for another
                // device type does not force an opportunity reload.
                m_opportunityFieldMapLoadedForMain = isMainAccountType(accTypeName);
            }
            return (m_initOpportunityFieldList);
        }


        /// <summary>Gets the list of Opportunity BB Map Options.</summary>
        /// <returns>Hashtable that contains Map Options for every field</returns>
        /// 
        public static Hashtable getOpportunityMapOptions(bool addCustomFields, ArrayList customFields, AccountTypeName accTypeName)
        {

            // A filled table is reused only for PELTERIA account types and only when it was loaded
            // for one; other device types always reload.
            if (m_hashOpportunityMapOptions == null || m_hashOpportunityMapOptions.Count == 0 || addCustomFields == true ||
                !m_opportunityFieldMapLoadedForMain || !isMainAccountType(accTypeName))
            {
                // Path choice matches getOpportunityInitFieldList; the branches differ only in
                // which call reaches them.
                if (accTypeName.Equals(AccountTypeName.PelteriaA1) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA2) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA3) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA4) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA5) ||
                    accTypeName.Equals(AccountTypeName.PelteriaA6) ||
                    accTypeName.Equals(AccountTypeName.Hhca7))
                {
                    PELTERIAConfig pelteriaConfig = new PELTERIAConfig();
                    m_pelteriaOpportunityFieldMapPath = pelteriaConfig.PELTERIAOpportunityFieldMapPath;
                }
                else if (accTypeName.Equals(AccountTypeName.Mup) ||
                    accTypeName.Equals(AccountTypeName.Bop))
                {
                    BBConfig bbConfig = new BBConfig();
                    m_pelteriaOpportunityFieldMapPath = bbConfig.PELTERIAOpportunityFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                else if (accTypeName.Equals(AccountTypeName.WindowsMobile5) ||
                    accTypeName.Equals(AccountTypeName.WindowsMobile5S))
                {
                    WMConfig wmPELTERIAConfig = new WMConfig();
                    m_pelteriaOpportunityFieldMapPath = wmPELTERIAConfig.PELTERIAOpportunityFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                else
                {
                    iPhoneConfig iPhonePELTERIAConfig = new iPhoneConfig();
                    m_pelteriaOpportunityFieldMapPath = iPhonePELTERIAConfig.PELTERIAOpportunityFieldMapPath;
                    addCustomFields = false;
                    customFields = null;
                }
                // Also refills the shared opportunity field list returned by
                // getOpportunityInitFieldList.
                loadInitOpportunityFieldMapConfig(m_pelteriaOpportunityFieldMapPath, addCustomFields, customFields);
            }
            // As in getMapOptions, this is set on every call, after any reload.
            m_opportunityFieldMapLoadedForMain = isMainAccountType(accTypeName);
            return (m_hashOpportunityMapOptions);
        }

        /// <summary>Loads the Opportunity Field Mapping config file and populates the map options table and the initial field list</summary>
        /// <remarks>The map options are used for mapping PELTERIA fields with BB fields</remarks>
        /// 
        private static void loadInitOpportunityFieldMapConfig(string fieldMapPath, bool addCustomFields, ArrayList customFields)
        {
            //Check whether the file exists!
            
            if (!File.Exists(fieldMapPath))
            {
                // As in the contact loader, a missing file throws before the opportunity caches
                // are cleared.
                FieldMappingLoadingFailedException ex = new FieldMappingLoadingFailedException(string.Format("Configuration file:{0} is missing! OpportunityFieldmapping failed!", fieldMapPath));
                throw ex;
            }
            // Load the xml

            XmlDocument doc = null;
            FileStream fs = null;
            XmlNodeList mapNodes = null;
            XmlNodeList optionNodes = null;
            ArrayList tempMapOptions = null;
            ArrayList options = new ArrayList();
            ArrayList mapOptions;
            ArrayList list = new ArrayList();
            
            try
            {
                doc = new XmlDocument();
                doc.XmlResolver = null;
                fs = new FileStream(fieldMapPath, FileMode.Open, FileAccess.Read);
                doc.Load(fs);
                fs.Close();
                mapNodes = doc.GetElementsByTagName("field");
                // Same file layout as the contact map: a root options list plus field elements
                // carrying bbName, an optional defaultUserName and option children.
                optionNodes = doc.DocumentElement["options"].ChildNodes;

                for (int i = 0; i < optionNodes.Count; i++)
                {
                    options.Add(optionNodes[i].InnerText);
                }
                // Only the opportunity table is cleared; the contact table and list are untouched.
                m_hashOpportunityMapOptions.Clear();
                if (addCustomFields)
                {
                    tempMapOptions = customFields;

                    if (tempMapOptions != null)
                    {
                        for (int i = 0; i < tempMapOptions.Count; i++)
                        {
                            if (!options.Contains((string)tempMapOptions[i]))
                            {
                                options.Add((string)tempMapOptions[i]);
                            }
                        }
                    }
                }
                IEnumerator Iter = mapNodes.GetEnumerator();
                XmlNode node;
                XmlAttributeCollection attributes, attributes2;
                string bbName;
                string defaultUserName = "";
                string defaultOption = "";
                string tempOption = "";
                int i1 = 0;
                // Same do-not-map substitution as the contact loader: no children gives this
                // entry, and the old text is replaced by it.
                string NODOMAPSTR = Norreren.PELTERIA.Shared.Resources.ResourceUtils.getDoNotMapString();
                string NODOMAPSTR_OLD = Norreren.PELTERIA.Shared.Resources.ResourceUtils.getDoNotMapOldString();
                FieldSecurityAccess defaultSecurityAccess = FieldSecurityAccess.NOT_ACCESSIBILE;
                while (Iter.MoveNext())
                {
                    try
                    {

                        node = (XmlNode)Iter.Current;
                        attributes = node.Attributes;
                        bbName = attributes["bbName"].Value;
                        defaultOption = "";

                        if (bbName != null)
                        {
                            if (attributes["defaultUserName"] != null)
                                defaultUserName = attributes["defaultUserName"].Value;
                            else
                                defaultUserName = "";
                            optionNodes = node.ChildNodes;
                            mapOptions = new ArrayList();
                            PELTERIAOpportunityFieldInfo pelteriaFieldInfo;
                            if (optionNodes.Count == 0)
                            {
                                mapOptions.Add(NODOMAPSTR);
                            }
                            else
                            {
                                for (int i = 0; i < optionNodes.Count; i++)
                                {
                                    tempOption = optionNodes[i].InnerText;
                                    attributes2 = optionNodes[i].Attributes;
                                    if (attributes2["default"] != null)
                                    {
                                        if (((string)attributes2["default"].Value).Equals("true"))
                                            defaultOption = tempOption;
                                    }

                                    // Expansion rules match the contact loader: "options" inserts
                                    // the shared list, the old do-not-map text is replaced, and
                                    // other texts pass through.
                                    if (tempOption.Equals("options"))
                                    {
                                        for (int j = 0; j < options.Count; j++)
                                        {
                                            mapOptions.Add((string)options[j]);
                                        }

                                    }
                                    else if (tempOption.Equals(NODOMAPSTR_OLD))
                                    {
                                        mapOptions.Add(NODOMAPSTR);
                                    }
                                    else
                                    {
                                        mapOptions.Add(tempOption);
                                    }
                                }
                            }
                            // A repeated bbName throws here and, as with contacts, ends the load
                            // with only the earlier fields.
                            m_hashOpportunityMapOptions.Add(bbName, mapOptions);

                            i1++;
                            pelteriaFieldInfo = new PELTERIAOpportunityFieldInfo(defaultOption, bbName, defaultUserName, false, defaultSecurityAccess, true, false);

                            list.Add(pelteriaFieldInfo);
                        }
                        else
                        {
                            throw new FieldMappingLoadingFailedException(
                                string.Format("Invalid value {0} for opp bbname attribute in {1}", bbName,
                                fieldMapPath));
                        }

                    }
                    catch (Exception exp)
                    {
                        throw new FieldMappingLoadingFailedException(exp.Message);
                    }
                }

            }
            catch (Exception exp)
            {
                // The prefix differs from the contact loader's, so the message shows which map
                // failed.
                System.Windows.Forms.MessageBox.Show("getOppFieldMapConfig: " + exp.Message);
            }
            finally
            {
                doc = null;
                fs = null;
                mapNodes =null;
                mapOptions = null; 
            }
            // Replaced even after a shown error, holding the fields read before it.
            m_initOpportunityFieldList = (PELTERIAOpportunityFieldInfo[])list.ToArray(typeof(PELTERIAOpportunityFieldInfo));
        }

	}
}
