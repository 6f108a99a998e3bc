/*
 * Reads a saved XML profile into an existing ConfigurationMgr. loadProfile parses the file, checks
 * that its saved plugin mode matches the running one, reads the last sync time, and fills
 * cfgMgr.AppSettings through loadAppSettings. It then rebuilds cfgMgr.DBSettingsList through
 * loadDBSettings and getDBSetting, which hand each nested section to the create*, get* and load*
 * helpers further down. Most fields follow one pattern: look up a direct child element by name and
 * assign a value only when the element exists, so an absent element keeps whatever the target
 * object already held. A few elements are read without a null check and are therefore required.
 */
using System;
using Norreren.PELTERIA.Shared;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.ConfigurationManager.MUP;

namespace Norreren.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// The class holds no fields, so an instance carries nothing from one call to the next. Each
	/// helper gets what it reads and writes through its parameters, and the results land in objects
	/// owned by the ConfigurationMgr that is passed in.
	/// </summary>
	public class ProfileLoader
	{

		// constructor
		public ProfileLoader()
		{

		}


		// -------------------------------------------------------------
		#region Load Profile
		// -------------------------------------------------------------

		public void loadProfile(ConfigurationMgr cfgMgr, string configFileName)
		{
			// load profile - returns the XMLDocument that contains the config file structure
			XmlDocument xmlDoc = new XmlDocument();
			// Load parses the whole file up front, so a missing file or malformed XML throws here
			// before any setting on cfgMgr has been touched.
			xmlDoc.Load(configFileName);

			// load profile configuration elements
			XmlElement configRoot = xmlDoc.DocumentElement;


			// check first if this is the correct profile for the mode
			XmlElement xe = (XmlElement)configRoot["PluginMode"];
			// The saved text must equal the running mode's enum name exactly, and the compare is
			// case-sensitive. For example, a file saved with "SUP" read while PluginMode is MUP
			// throws, and nothing else is loaded. The PluginMode element is required, since its
			// InnerText is read without a null check.
			string mode = cfgMgr.PluginMode.ToString();
			if(!(mode.Equals(xe.InnerText)))
			{
				string message = String.Format("Unable to load saved profile. Error is: Looking for plugin mode:{0}, found:{1}", cfgMgr.PluginMode, xe.InnerText);
				throw new Exception(message);
			}


			// check the last time synced
			xe = (XmlElement)configRoot["LastTimeSynced"];
			if (xe != null)
			{
				// LastTimeSynced is optional, and without it cfgMgr keeps its previous value.
				// Convert.ToDateTime parses with the current culture, so text it cannot read
				// throws FormatException.
				cfgMgr.LastTimeSynced = Convert.ToDateTime(xe.InnerText);
			}


			// load PELTERIAAppSettings
			string settingsType;
			// The mode picks the element name. MUP reads PELTERIAAppSettingsMUP, and every other
			// mode reads PELTERIAAppSettingsSUP.
			if (cfgMgr.PluginMode == PELTERIAPluginMode.MUP)
				settingsType = "PELTERIAAppSettingsMUP";
			else 
				settingsType = "PELTERIAAppSettingsSUP";

			XmlElement appSettings = (XmlElement)configRoot[settingsType];
			// Files that hold neither mode-specific element fall back to a generic AppSettings
			// element.
			if (appSettings == null)
				appSettings = (XmlElement)configRoot["AppSettings"];

			// App settings are mandatory. If none of the candidate elements is present the load
			// stops with an exception, and the database list below is never read.
			if (appSettings != null)
			{
				GlobalUtils.WriteToApplicationLog("ProfileLoader: load app settings",EventLogEntryType.Information);
				// Values go into the existing cfgMgr.AppSettings object rather than a new one, so
				// any field the file leaves out keeps what that object already held.
				loadAppSettings(cfgMgr.PluginMode, cfgMgr.AppSettings, appSettings);
				GlobalUtils.WriteToApplicationLog("ProfileLoader: load app settings end",EventLogEntryType.Information);
			}
			else
				throw new Exception(String.Format("Invalid configuration file: {0} Application settings doesn't exist!", configFileName));


			// load DBSettingsList
			XmlElement dbSettingsList = (XmlElement)configRoot["DBSettingsList"];
			// Unlike the app settings, the database list is optional. Without it
			// cfgMgr.DBSettingsList is left as it was.
			if (dbSettingsList != null) 
			{
				GlobalUtils.WriteToApplicationLog("ProfileLoader: load db settings",EventLogEntryType.Information);
				loadDBSettings(cfgMgr,dbSettingsList);
				GlobalUtils.WriteToApplicationLog("ProfileLoader: load db settings end",EventLogEntryType.Information);
			}
			
		}
		#endregion



		// -------------------------------------------------------------
		// load AppSettings
		// -------------------------------------------------------------
		#region from saved settings

		private void loadAppSettings(PELTERIAPluginMode mode, PELTERIAAppSettings appSettings, XmlElement appElement)
		{
			// Every lookup below reads a direct child of appElement by name, so a field nested one
			// level deeper is not found.
			XmlElement xe;

			// 1. common
			// ------------------

			// PELTERIA Server Address
			xe = (XmlElement)appElement["PELTERIAServer"];
			if (xe != null)
			{
				// A present but empty element assigns an empty string rather than leaving the old
				// value.
				appSettings.PELTERIAServer = xe.InnerText;
			}


			// Log Files Location
			xe = (XmlElement)appElement["LogFilesLocation"];
			if (xe != null)
			{
				appSettings.LogFilesLocation = xe.InnerText;
			}

			// Log File Maximum Size
			xe = (XmlElement)appElement["LogFileSize"];
			if (xe != null)
			{
				// LogFileSize goes through Convert.ToInt16. Values outside -32768..32767 throw
				// OverflowException, and non-numeric text throws FormatException.
				appSettings.LogFileSize = Convert.ToInt16(xe.InnerText);
			}

			// Create Extensive Log Files
			xe = (XmlElement)appElement["CreateExtensiveLogFiles"];
			if (xe != null)
			{
				// Convert.ToBoolean accepts only "True" or "False" in any letter case, with white
				// space around them allowed. Text such as "1" or "yes" throws FormatException.
				appSettings.CreateExtensiveLogFiles = Convert.ToBoolean(xe.InnerText);
			}

			// Notify of Updates
			xe = (XmlElement)appElement["NotifyUpdates"];
			if (xe != null)
			{
				appSettings.NotifyUpdates = Convert.ToBoolean(xe.InnerText);
			}

			// return when not MUP
			if (mode == PELTERIAPluginMode.SUP)
				return;


			// This line is reached only when the mode is not SUP, so every mode other than SUP is
			// handled as MUP. The fields above apply to both modes; everything below is MUP-only.
			// The cast needs cfgMgr.AppSettings to really be a PELTERIAAppSettingsMUP, otherwise
			// it throws InvalidCastException.
			PELTERIAAppSettingsMUP appSettingsMUP = (PELTERIAAppSettingsMUP)appSettings;

			// 2. MUP
			// ------------------

			// Require Password
			xe = (XmlElement)appElement["UsePassword"];
			if (xe != null)
			{
				// The saved flag can still be switched on by the MUPPassword check that follows.
				appSettingsMUP.UsePassword = Convert.ToBoolean(xe.InnerText);
			}

			// MUP Password
			xe = (XmlElement)appElement["MUPPassword"];
			if (xe != null)
			{
				appSettingsMUP.MUPPassword = createPassword(xe);
				// This runs after UsePassword was read, so a stored password overrides a saved
				// false. Any decrypted value other than "" or "password" in any case (compared
				// after ToUpper) turns UsePassword on. For example, "Secret1" sets it to true,
				// while "Password" leaves the earlier value unchanged.
				if (!(appSettingsMUP.MUPPassword.getDecryptedText()).Equals("") && !(appSettingsMUP.MUPPassword.getDecryptedText().ToUpper()).Equals("PASSWORD"))
				{
					// set this to true as it shouldn't be nothing
					appSettingsMUP.UsePassword = true;
				}
			}

			// Remember Password
			xe = (XmlElement)appElement["RememberPassword"];
			if (xe != null) 
			{
				appSettingsMUP.RememberPassword = Convert.ToBoolean(xe.InnerText);
			}


			xe = (XmlElement)appElement["MUPEmail"];
			if (xe != null)
			{
				appSettingsMUP.MUPEmail = xe.InnerText;
			}


			// Check for Deleted Contacts Frequency
			xe = (XmlElement)appElement["CheckForDeletedFrequency"];
			if (xe != null)
			{
				// Each test compares the full text with one enum name, case-sensitively. Enum
				// names are distinct, so at most one test matches. Text that matches none, such as
				// "daily" in lower case, leaves the None set here.
				CheckForDeleted DBFreq = CheckForDeleted.None;
				if (xe.InnerText.Equals(CheckForDeleted.HourBessed.ToString()))
					DBFreq = CheckForDeleted.HourBessed;
				if (xe.InnerText.Equals(CheckForDeleted.Daily.ToString()))
					DBFreq = CheckForDeleted.Daily;
				if (xe.InnerText.Equals(CheckForDeleted.Weekly.ToString()))
					DBFreq = CheckForDeleted.Weekly;
				if (xe.InnerText.Equals(CheckForDeleted.Monthly.ToString()))
					DBFreq = CheckForDeleted.Monthly;
				if (xe.InnerText.Equals(CheckForDeleted.Never.ToString()))
					DBFreq = CheckForDeleted.Never;
				if (xe.InnerText.Equals(CheckForDeleted.None.ToString()))
					DBFreq = CheckForDeleted.None;

				appSettingsMUP.CheckForDeletedFrequency = DBFreq;
			}

			// HTTP Proxy Server
			XmlElement proxyElement = (XmlElement)appElement["Proxy"];
			if (proxyElement != null)
			{
				// The proxy, schedule, e-mail, alert and security objects are filled in place on
				// members that appSettingsMUP already holds. Each loader overwrites only what its
				// element provides.
				loadProxySettings(appSettingsMUP.Proxy,proxyElement);
			}

			// MUP Sync Schedule
			XmlElement syncScheduleElement = (XmlElement)appElement["SyncSchedule"];
			if (syncScheduleElement != null)
			{
				// A missing SyncSchedule element keeps the existing schedule, including its
				// DailySchedule grid.
				loadSyncScheduleSettings(appSettingsMUP.SyncSchedule, syncScheduleElement);
			}

			// E-Mail Configuration
			XmlElement emailElement = (XmlElement)appElement["EmailSettings"];
			if (emailElement != null)
			{
				loadEmailSettings(appSettingsMUP.EmailSettings, emailElement);
			}

			// E-Mail Alerting Configuration
			XmlElement errorElement = (XmlElement)appElement["ErrorAlerts"];
			if (errorElement != null)
			{
				// The error, status and upgrade alert objects are all passed where an EMailAlerts
				// is expected, so they share loadSendToList for their recipient lists.
				loadErrorAlertsSettings(appSettingsMUP.ErrorAlerts, errorElement);
			}

			// E-Mail Alerting Configuration
			XmlElement statusElement = (XmlElement)appElement["StatusAlerts"];
			if (statusElement != null)
			{
				loadStatusAlertsSettings(appSettingsMUP.StatusAlerts, statusElement);
			}
			
			// E-Mail Alerting Configuration
			XmlElement alertsElement = (XmlElement)appElement["UpgradeAlerts"];
			if (alertsElement != null)
			{
				loadUpgradeAlertsSettings(appSettingsMUP.UpgradeAlerts, alertsElement);
			}

			// IsAdminSecurityChanged
			xe = (XmlElement)appElement["IsAdminSecurityChanged"];
			// These three flags are set only when their element exists and must hold text that
			// Convert.ToBoolean accepts.
			if (xe != null)
				appSettingsMUP.IsAdminSecurityChanged = Convert.ToBoolean(xe.InnerText);


			// SendEmailWhenEnabled
			xe = (XmlElement)appElement["SendEmailWhenEnabled"];
			if (xe != null)
				appSettingsMUP.SendEmailWhenEnabled = Convert.ToBoolean(xe.InnerText);


			// SendEmailWhenDisabled
			xe = (XmlElement)appElement["SendEmailWhenDisabled"];
			if (xe != null)
				appSettingsMUP.SendEmailWhenDisabled = Convert.ToBoolean(xe.InnerText);

			// PELTERIASecurity
			XmlElement securityElement = (XmlElement)appElement["PELTERIASecurity"];
			// Only DisableAfter, LockAfter and WipeData are read from this element.
			if (securityElement != null)
				loadPELTERIASecuritySettings(appSettingsMUP.PELTERIASecurity, securityElement);

			// RestartServiceAfter
			xe = (XmlElement)appElement["RestartServiceAfter"];
			// This is a 16-bit value, so anything above 32767 throws OverflowException.
			if (xe != null)
				appSettingsMUP.RestartServiceAfter = Convert.ToInt16(xe.InnerText);
		}



		// -------------------------------------------------------------
		// load DBSettingsList
		// -------------------------------------------------------------

		private void loadDBSettings(ConfigurationMgr cfgMgr, XmlElement dbListElement)
		{
			// create new DBSettingsList
			HHCDBSettings dbSettings = null;
			// Entries are collected in an ArrayList so the typed array can be built once the count
			// is known.
			ArrayList dbList = new ArrayList();
			

			// go over all DBCfg nodes
			XmlNodeList dbNodes = dbListElement.ChildNodes;

			// Each child node of DBSettingsList becomes one HHCDBSettings, in document order.
			// There is no key or duplicate check, so two entries for the same database file give
			// two items.
			foreach(XmlNode dbNode in dbNodes)
			{
				// An exception from getDBSetting stops the loop. Because the array is assigned
				// only after the loop, a failing entry leaves cfgMgr.DBSettingsList unchanged.
				dbSettings = getDBSetting(cfgMgr.PluginMode, dbNode);
				dbList.Add(dbSettings);
			}
			// The whole array is replaced, not merged. An empty DBSettingsList element gives a
			// zero-length array.
			cfgMgr.DBSettingsList = (HHCDBSettings[])dbList.ToArray(typeof(HHCDBSettings));
		}

		private HHCDBSettings getDBSetting(PELTERIAPluginMode mode, XmlNode dbNode)
		{
			XmlElement xe;
			// Required elements, read without null checks: DatabaseFileName, AdminUserName,
			// DeleteFromDB, IsSetForSendAllData and LastTimeSaved. A sync config element is also
			// required. Every other element is optional.
			HHCDBSettings dbSettings = new HHCDBSettings();

			// specific
			xe = (XmlElement)dbNode["DatabaseFileName"];
			dbSettings.DatabaseFileName = xe.InnerText;


			// adminUserName, adminPassword
			xe = (XmlElement)dbNode["AdminUserName"];
			dbSettings.AdminUserName = xe.InnerText;
			// Both spellings are looked up. When both exist, AdminPassword is read second and its
			// value replaces the one taken from AdminPasword.
			xe = (XmlElement)dbNode["AdminPasword"];
			if (xe != null)
			{
				dbSettings.AdminPassword = createPassword(xe);
			}
			xe = (XmlElement)dbNode["AdminPassword"];
			if (xe != null)
			{
				dbSettings.AdminPassword = createPassword(xe);
			}

			// currentHost
			xe = (XmlElement)dbNode["CurrentHost"];
			if (xe != null)
				dbSettings.CurrentHost = xe.InnerText;



			// PELTERIADeletedContact
			xe = (XmlElement)dbNode["DeleteFromDB"];
			// DeleteFromDB must be present and must hold text that Convert.ToBoolean accepts.
			dbSettings.DeleteFromDB = Convert.ToBoolean(xe.InnerText);

			// IsSetForSendAllData
			xe = (XmlElement)dbNode["IsSetForSendAllData"];
			dbSettings.IsSetForSendAllData = Convert.ToBoolean(xe.InnerText);


			// LastTimeSaved
			xe = (XmlElement)dbNode["LastTimeSaved"];
			// The date is parsed with the current culture, so a file written under a different
			// date format can throw FormatException here.
			dbSettings.LastTimeSaved = Convert.ToDateTime(xe.InnerText);


			// SyncStatus
			xe = (XmlElement)dbNode["SyncStatus"];
			if(xe != null)
				dbSettings.SyncStatus = createSyncStatus(xe);

			// SyncConfig
			dbSettings.SyncConfig = createSyncConfig(mode, dbNode);

			// This uses the same lookup order as the non-SUP branch of createSyncConfig, but
			// applies it in every mode. The element is only handed to createUserList as the
			// fallback source of field definitions.
			XmlElement cfgElement = (XmlElement)dbNode["SyncConfigMUP"];
			if (cfgElement == null)
				cfgElement = (XmlElement)dbNode["SyncConfig"];


			// SyncProfilesList
			xe = (XmlElement)dbNode["SyncProfilesList"];
			if (xe != null)
			{
				// Profiles are parsed independently of users. Nothing here checks a user's
				// SyncProfileID against this list.
				dbSettings.SyncProfilesList = createProfilesList(xe);
			}
			
			// UserList
			// pass the SyncConfig Element for older versions
			xe = (XmlElement)dbNode["UserList"];
			if(xe != null)
				dbSettings.UserList = createUserList(xe, cfgElement);




			// cultureInfoName
			xe = (XmlElement)dbNode["CultureInfoName"];
			if (xe != null)
				dbSettings.CultureInfoName = xe.InnerText;

			// currencyISO
			xe = (XmlElement)dbNode["CurrencyISO"];
			if (xe != null)
				dbSettings.CurrencyISO = xe.InnerText;

			// ActivityTypeList
			xe = (XmlElement)dbNode["ActivityTypeList"];
			if (xe != null)
				dbSettings.ActivityTypeList = createActivityTypesList(xe);

			// Priorities
			xe = (XmlElement)dbNode["Priorities"];
			if (xe != null)
				dbSettings.Priorities = createPriorities(xe);

			// ProcessList
			xe = (XmlElement)dbNode["ProcessList"];
			if (xe != null)
				dbSettings.ProcessList = createProcessList(xe);

			// Products
			xe = (XmlElement)dbNode["Products"];
			if (xe != null)
				dbSettings.Products = createProducts(xe);


			// The entry is returned without validation. Required elements have already thrown if
			// they were missing.
			return dbSettings;
		}


		#endregion




		// -------------------------------------------------------------
		#region create elements
		// -------------------------------------------------------------

		// =========================================================
		// create PELTERIAUsers
		// =========================================================

		private PELTERIAUser[] createUserList(XmlElement userListElement, XmlElement cfgElement)
		{
			// Builds one PELTERIAUser per child of UserList. Each user's field list comes from its own
			// FieldInfo entries, or else from the database's sync config. The opportunity field
			// list falls back to a default list.
			PELTERIAUser pelteriaUser;
			ArrayList userList = new ArrayList();

			// go over all the PELTERIAUser nodes
			XmlNodeList pelteriaUsers = userListElement.ChildNodes;
			// Each child node yields one user in document order. There is no duplicate check on ID
			// or user name.
			foreach(XmlNode pelteriaUserNode in pelteriaUsers)
			{
				pelteriaUser = createPELTERIAUser(pelteriaUserNode);
				// get the FieldInfoList Element if there is one
				// and copy the information
				XmlElement fieldInfoElement = (XmlElement)pelteriaUserNode["FieldInfo"];
				if(fieldInfoElement != null)
				{
					// The parent of the FieldInfo child is the user node itself, so the field list
					// is collected from the whole user element. getFieldInfoList searches every
					// descendant named FieldInfo, not only direct children.
					XmlNode fieldInfoNode = fieldInfoElement.ParentNode;
					XmlElement fieldInfoListElement = (XmlElement)fieldInfoNode;
					if(fieldInfoListElement != null)
					{
						pelteriaUser.FieldInfoList = getFieldInfoList(fieldInfoListElement);
					}
				}

				// A user without its own field definitions inherits the database-level list from
				// SyncConfigMUP or SyncConfig. When neither exists, FieldInfoList stays as PELTERIAUser
				// created it.
				if(pelteriaUser.FieldInfoList == null && cfgElement != null)
					pelteriaUser.FieldInfoList = getFieldInfoList(cfgElement);


				// get the OpportunityFieldInfoList Element if there is one
				// and copy the information
				XmlElement opportunityFieldInfoElement = (XmlElement)pelteriaUserNode["OpportunityFieldInfo"];
				if(opportunityFieldInfoElement != null)
				{
					// The same reasoning applies as for FieldInfo. The opportunity field list is
					// gathered from all OpportunityFieldInfo descendants of the user element.
					XmlNode opportunityFieldInfoNode = opportunityFieldInfoElement.ParentNode;
					XmlElement opportunityFieldInfoListElement = (XmlElement)opportunityFieldInfoNode;
					if(opportunityFieldInfoListElement != null)
					{
						pelteriaUser.OpportunityFieldInfoList = getOpportunityFieldInfoList(opportunityFieldInfoListElement);
					}
				}

				// Only a null list triggers the default. A user with no OpportunityFieldInfo child
				// gets the list built by getInitOpportunityFieldInfoList, unless the PELTERIAUser
				// constructor already supplied one.
				if(pelteriaUser.OpportunityFieldInfoList == null )
					pelteriaUser.OpportunityFieldInfoList = getInitOpportunityFieldInfoList(pelteriaUser);


				userList.Add(pelteriaUser);
			}
				

			// The typed array preserves the order of the UserList children.
			return (PELTERIAUser[])userList.ToArray(typeof(PELTERIAUser));
		}


		/// <summary>
		/// Every element is optional. A missing one leaves the default that PELTERIAUser sets in its
		/// constructor.
		/// </summary>
		private PELTERIAUser createPELTERIAUser(XmlNode userNode)
		{
			PELTERIAUser pelteriaUser = new PELTERIAUser();
			
			// General Info
			// -----------------------------------------------------------------
			XmlElement userElement;

			// Plain string fields copy InnerText as is, so an empty element yields an empty
			// string.
			userElement = (XmlElement)userNode["ID"];
			if(userElement != null)
				pelteriaUser.ID = userElement.InnerText;


			// Outlook Information
			// DBUser Name, Password
			userElement = (XmlElement)userNode["DBUserName"];
			if(userElement != null)
				pelteriaUser.DBUserName = userElement.InnerText;

			userElement = (XmlElement)userNode["DBPassword"];
			if(userElement != null)
				pelteriaUser.DBPassword = createPassword(userElement);




			// HandHeld Information
			// PELTERIA User Name, Password

			userElement = (XmlElement)userNode["PELTERIAUserName"];
			if(userElement != null)
				pelteriaUser.PELTERIAUserName = userElement.InnerText;

			userElement = (XmlElement)userNode["PELTERIAPassword"];
			if(userElement != null)
				pelteriaUser.PELTERIAPassword = createPassword(userElement);



			// Transfer Real-time Info
			// ------------------------------------------------

			userElement = (XmlElement)userNode["ContactsSent"];
			// The counters mix Int32 and Int16 parsing. For example, "40000" is accepted for
			// ContactsSent but throws OverflowException for ContactsReceived.
			if(userElement != null)
				pelteriaUser.ContactsSent = Convert.ToInt32(userElement.InnerText);

			userElement = (XmlElement)userNode["ContactsReceived"];
			if(userElement != null)
				pelteriaUser.ContactsReceived = Convert.ToInt16(userElement.InnerText);

			userElement = (XmlElement)userNode["ActivitiesSent"];
			if(userElement != null)
				pelteriaUser.ActivitiesSent = Convert.ToInt16(userElement.InnerText);

			userElement = (XmlElement)userNode["ActivitiesReceived"];
			if(userElement != null)
				pelteriaUser.ActivitiesReceived = Convert.ToInt16(userElement.InnerText);

			userElement = (XmlElement)userNode["NHSent"];
			if(userElement != null)
				pelteriaUser.NHSent = Convert.ToInt32(userElement.InnerText);

			userElement = (XmlElement)userNode["NHReceived"];
			if(userElement != null)
				pelteriaUser.NHReceived = Convert.ToInt16(userElement.InnerText);

			userElement = (XmlElement)userNode["OpportunitiesSent"];
			if(userElement != null)
				pelteriaUser.OpportunitiesSent = Convert.ToInt32(userElement.InnerText);

			userElement = (XmlElement)userNode["OpportunitiesReceived"];
			if(userElement != null)
				pelteriaUser.OpportunitiesReceived = Convert.ToInt16(userElement.InnerText);

			userElement = (XmlElement)userNode["SecondaryContactsSent"];
			if(userElement != null)
				pelteriaUser.SecondaryContactsSent = Convert.ToInt16(userElement.InnerText);

			userElement = (XmlElement)userNode["SecondaryContactsReceived"];
			if(userElement != null)
				pelteriaUser.SecondaryContactsReceived = Convert.ToInt16(userElement.InnerText);


			// Sync Settings
			// ------------------------------------------------

			userElement = (XmlElement)userNode["SyncON"];
			if(userElement != null)
				pelteriaUser.SyncON = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["SyncAllContacts"];
			if(userElement != null)
				pelteriaUser.SyncAllContacts = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["SyncPrivateContacts"];
			if(userElement != null)
				pelteriaUser.SyncPrivateContacts = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["OneWaySync"];
			if(userElement != null)
				pelteriaUser.OneWaySync = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["AllowExport"];
			if(userElement != null)
				pelteriaUser.AllowExport = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["AllowSendAllData"];
			if(userElement != null)
				pelteriaUser.AllowSendAllData = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["AllowCalendarExport"];
			if(userElement != null)
				pelteriaUser.AllowCalendarExport = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["AllowImport"];
			if(userElement != null)
				pelteriaUser.AllowImport = Convert.ToBoolean(userElement.InnerText);


			userElement = (XmlElement)userNode["SyncSecondaryContacts"];
			if(userElement != null)
				pelteriaUser.SyncSecondaryContacts = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["SyncActivitesEnabled"];
			// SyncActivities can come from two element names. SyncActivites is read later, so when
			// both exist its value wins.
			if(userElement != null)
				pelteriaUser.SyncActivities = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["SyncClearedActivities"];
			if(userElement != null)
				pelteriaUser.SyncClearedActivities = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["SyncModeUIRequest"];
			if(userElement != null)
			{
				// Text that matches none of the four names leaves the constructor default for
				// SyncModeUIRequest.
				if (userElement.InnerText.Equals(SyncModeUIRequest.NoSync.ToString()))
					pelteriaUser.SyncModeUIRequest = SyncModeUIRequest.NoSync;
				if (userElement.InnerText.Equals(SyncModeUIRequest.SingleSync.ToString()))
					pelteriaUser.SyncModeUIRequest = SyncModeUIRequest.SingleSync;
				if (userElement.InnerText.Equals(SyncModeUIRequest.DoubleSyncContacts.ToString()))
					pelteriaUser.SyncModeUIRequest = SyncModeUIRequest.DoubleSyncContacts;
				if (userElement.InnerText.Equals(SyncModeUIRequest.DoubleSyncContactsActivities.ToString()))
					pelteriaUser.SyncModeUIRequest = SyncModeUIRequest.DoubleSyncContactsActivities;
			}

			userElement = (XmlElement)userNode["GroupsToSyncGUIDs"];
			if(userElement != null)
				pelteriaUser.GroupsToSyncGUIDs = getGroupsToSyncGUIDs(userElement);

			userElement = (XmlElement)userNode["GroupForNewContactsGUID"];
			if(userElement != null)
				pelteriaUser.GroupForNewContactsGUID = userElement.InnerText;

			userElement = (XmlElement)userNode["NHTypesToSync"];
			// The result excludes entries without an ID child and any type named exactly "Note".
			if(userElement != null)
				pelteriaUser.NHTypesToSync = getNHTypesToSync(userElement);


			userElement = (XmlElement)userNode["NumberNHToSync"];
			if(userElement != null)
			{
				// The combined legacy element sets N to AllRecords and parses H in legacy mode,
				// where "_50" means all. The separate NumberHToSync and NumberNToSync elements are
				// read afterwards, so a file holding both forms ends up with the newer values.
				pelteriaUser.NumberNToSync = NumberNToSync.AllRecords;
				pelteriaUser.NumberHToSync = getNumberHToSync(userElement,true);
			}

			userElement = (XmlElement)userNode["NumberHToSync"];
			// Here "_50" keeps its face value, unlike the legacy read above.
			if(userElement != null)
				pelteriaUser.NumberHToSync = getNumberHToSync(userElement,false);

			userElement = (XmlElement)userNode["NumberNToSync"];
			if(userElement != null)
				pelteriaUser.NumberNToSync = getNumberNToSync(userElement);

			userElement = (XmlElement)userNode["SyncActivites"];
			if(userElement != null)
				pelteriaUser.SyncActivities = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["SyncOpportunities"];
			if(userElement != null)
				pelteriaUser.SyncOpportunities = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["ActivityTypesToSync"];
			// Users keep their activity types under ActivityTypesToSync. Only nested
			// PELTERIAActivityType descendants that have an ID child are taken.
			if(userElement != null)
				pelteriaUser.ActivityTypesToSync = getActivityTypesToSync(userElement);

			userElement = (XmlElement)userNode["ProcessesToSync"];
			if(userElement != null)
				pelteriaUser.ProcessesToSync = getProcessesToSync(userElement);

			userElement = (XmlElement)userNode["StatusesToSync"];
			if(userElement != null)
				pelteriaUser.StatusesToSync = getStatusesToSync(userElement);

			userElement = (XmlElement)userNode["SyncActivitiesFor"];
			if(userElement != null)
				pelteriaUser.SyncActivitiesFor = getSyncActivitiesFor(userElement);

			userElement = (XmlElement)userNode["SyncActivitiesStarting"];
			// Start and end filters fall back to AnyStartDate and AnyEndDate when the text matches
			// no enum name.
			if(userElement != null)
				pelteriaUser.SyncActivitiesStarting = getSyncActivitiesStarting(userElement);

			userElement = (XmlElement)userNode["SyncActivitiesEnding"];
			if(userElement != null)
				pelteriaUser.SyncActivitiesEnding = getSyncActivitiesEnding(userElement);

			userElement = (XmlElement)userNode["LastTimeSync"];
			if(userElement != null)
				pelteriaUser.LastTimeSync = Convert.ToDateTime(userElement.InnerText);

			userElement = (XmlElement)userNode["LastTimeDataReceived"];
			if(userElement != null)
				pelteriaUser.LastTimeDataReceived = Convert.ToDateTime(userElement.InnerText);

			userElement = (XmlElement)userNode["IsSetForSendAllData"];
			if(userElement != null)
				pelteriaUser.IsSetForSendAllData = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["FilterByActivitesStartDate"];
			if(userElement != null)
				pelteriaUser.FilterByActivitesStartDate = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["FilterActivitiesStartDate"];
			if(userElement != null)
				pelteriaUser.FilterActivitiesStartDate = Convert.ToDateTime(userElement.InnerText);

			userElement = (XmlElement)userNode["FilterByOpenActivites"];
			if(userElement != null)
				pelteriaUser.FilterByOpenActivites = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["UserInfoList"];
			// UserInfoList entries without a UserId value are dropped.
			if(userElement != null)
				pelteriaUser.UserInfoList = createDBUserInfoList(userElement);

			userElement = (XmlElement)userNode["OpportunityUserInfoList"];
			if(userElement != null)
				pelteriaUser.OpportunityUserInfoList = createDBOpportunityUserInfoList(userElement);
			else
				pelteriaUser.OpportunityUserInfoList = createDBOpportunityInitUserInfoList(pelteriaUser);


			// Sync Profile Settings
			// ------------------------------------------------
			userElement = (XmlElement)userNode["UseProfile"];
			if(userElement != null)
				pelteriaUser.UseProfile = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["SyncProfileID"];
			// SyncProfileID is stored as text only. No lookup against the database's
			// SyncProfilesList happens in this loader.
			if(userElement != null)
				pelteriaUser.SyncProfileID = userElement.InnerText;


			// Internal Housekeeping
			// ------------------------------------------------
			userElement = (XmlElement)userNode["IsConfigSent"];
			if(userElement != null)
				pelteriaUser.IsConfigSent = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["LastTimeConfigSync"];
			if(userElement != null)
				pelteriaUser.LastTimeConfigSync = Convert.ToDateTime(userElement.InnerText);

			userElement = (XmlElement)userNode["LastTimeConfigSaved"];
			if(userElement != null)
				pelteriaUser.LastTimeConfigSaved = Convert.ToDateTime(userElement.InnerText);

			userElement = (XmlElement)userNode["IsSyncingScopeChanged"];
			if(userElement != null)
				pelteriaUser.IsSyncingScopeChanged = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["IsOneWaySyncChanged"];
			if(userElement != null)
				pelteriaUser.IsOneWaySyncChanged = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["IsAllowExportChanged"];
			if(userElement != null)
				pelteriaUser.IsAllowExportChanged = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["IsAllowSendAllDataChanged"];
			if(userElement != null)
				pelteriaUser.IsAllowSendAllDataChanged = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["IsAllowCalendarExportChanged"];
			if(userElement != null)
				pelteriaUser.IsAllowCalendarExportChanged = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["IsAllowImportChanged"];
			if(userElement != null)
				pelteriaUser.IsAllowImportChanged = Convert.ToBoolean(userElement.InnerText);


			userElement = (XmlElement)userNode["LastRemoteDBSyncTime"];
			if(userElement != null)
				pelteriaUser.LastRemoteDBSyncTime = Convert.ToDateTime(userElement.InnerText);



			userElement = (XmlElement)userNode["AccountTypeName"];
			// Account type text that matches no known name becomes AccountTypeName.Outlook.
			if(userElement != null)
				pelteriaUser.AccountTypeName = getAccType(userElement);

			userElement = (XmlElement)userNode["SecurityPurchased"];
			if (userElement != null)
				pelteriaUser.SecurityPurchased = Convert.ToBoolean(userElement.InnerText);

			userElement = (XmlElement)userNode["PELTERIAPlusType"];
			// Unmatched text leaves PELTERIAPlusType.None.
			if (userElement != null)
				pelteriaUser.PELTERIAPlusType = getPELTERIAPlusType(userElement);
			return pelteriaUser;
		}

		// =========================================================
		// create ProfilesList
		// =========================================================
		#region SyncProfilesList

		private SyncProfilesList createProfilesList(XmlElement profilesElement)
		{
			// create new SyncProfilesList
			SyncProfile syncProfile;
			// Each child becomes one SyncProfile in document order, with no check for repeated
			// IDs.
			SyncProfilesList profilesList = new SyncProfilesList();

			// go over all the SyncProfile nodes
			XmlNodeList profileNodes = profilesElement.ChildNodes;
			foreach(XmlNode profileNode in profileNodes)
			{
				syncProfile = createProfile(profileNode);
				profilesList.Add(syncProfile);
			}

			return profilesList;
		}


		private SyncProfile createProfile(XmlNode profileNode)
		{
			// Profiles share the filter settings that users have, but carry no credentials,
			// counters or housekeeping timestamps.
			SyncProfile syncProfile = new SyncProfile();
			
			// General Info
			// -----------------------------------------------------------------
			XmlElement profileElement = (XmlElement)profileNode["ID"];
			if(profileElement != null)
				syncProfile.ID = profileElement.InnerText;

			profileElement = (XmlElement)profileNode["Name"];
			if(profileElement != null)
				syncProfile.Name = profileElement.InnerText;

			profileElement = (XmlElement)profileNode["SyncAllContacts"];
			if(profileElement != null)
				syncProfile.SyncAllContacts = Convert.ToBoolean(profileElement.InnerText);

			profileElement = (XmlElement)profileNode["SyncActivities"];
			if(profileElement != null)
				syncProfile.SyncActivities = Convert.ToBoolean(profileElement.InnerText);

			profileElement = (XmlElement)profileNode["SyncOpportunities"];
			if(profileElement != null)
				syncProfile.SyncOpportunities = Convert.ToBoolean(profileElement.InnerText);

			profileElement = (XmlElement)profileNode["GroupsToSyncGUIDs"];
			if(profileElement != null)
				syncProfile.GroupsToSyncGUIDs = getGroupsToSyncGUIDs(profileElement);

			profileElement = (XmlElement)profileNode["GroupForNewContactsGUID"];
			if(profileElement != null)
				syncProfile.GroupForNewContactsGUID = profileElement.InnerText;

			profileElement = (XmlElement)profileNode["NHTypesToSync"];
			if(profileElement != null)
				syncProfile.NHTypesToSync = getNHTypesToSync(profileElement);


			profileElement = (XmlElement)profileNode["NumberNHToSync"];
			if(profileElement != null)
			{
				syncProfile.NumberNToSync = NumberNToSync.AllRecords;
				// Legacy-first ordering applies here as for users: a separate NumberHToSync or
				// NumberNToSync element read afterwards overrides the combined legacy one.
				syncProfile.NumberHToSync = getNumberHToSync(profileElement, true);
			}

			profileElement = (XmlElement)profileNode["NumberHToSync"];
			if(profileElement != null)
				syncProfile.NumberHToSync = getNumberHToSync(profileElement, false);

			profileElement = (XmlElement)profileNode["NumberNToSync"];
			if(profileElement != null)
				syncProfile.NumberNToSync = getNumberNToSync(profileElement);


			// Profiles store their activity types under the PELTERIAActivityType element, while users
			// use ActivityTypesToSync.
			profileElement = (XmlElement)profileNode["PELTERIAActivityType"];
			if(profileElement != null)
				syncProfile.ActivityTypesToSync = getActivityTypesToSync(profileElement);

			profileElement = (XmlElement)profileNode["ProcessesToSync"];
			if(profileElement != null)
				syncProfile.ProcessesToSync = getProcessesToSync(profileElement);

			profileElement = (XmlElement)profileNode["StatusesToSync"];
			if(profileElement != null)
				syncProfile.StatusesToSync = getStatusesToSync(profileElement);

			profileElement = (XmlElement)profileNode["SyncActivitiesFor"];
			if(profileElement != null)
				syncProfile.SyncActivitiesFor = getSyncActivitiesFor(profileElement);

			profileElement = (XmlElement)profileNode["SyncActivitiesStarting"];
			if(profileElement != null)
				syncProfile.SyncActivitiesStarting = getSyncActivitiesStarting(profileElement);

			profileElement = (XmlElement)profileNode["SyncActivitiesEnding"];
			if(profileElement != null)
				syncProfile.SyncActivitiesEnding = getSyncActivitiesEnding(profileElement);

			profileElement = (XmlElement)profileNode["FilterByActivitesStartDate"];
			if(profileElement != null)
				syncProfile.FilterByActivitesStartDate = Convert.ToBoolean(profileElement.InnerText);

			profileElement = (XmlElement)profileNode["FilterActivitesStartDate"];
			if(profileElement != null)
				syncProfile.FilterActivitiesStartDate = Convert.ToDateTime(profileElement.InnerText);

			profileElement = (XmlElement)profileNode["FilterByOpenActivites"];
			if(profileElement != null)
				syncProfile.FilterByOpenActivites = Convert.ToBoolean(profileElement.InnerText);

			profileElement = (XmlElement)profileNode["AlwaysSyncContactsCreatedByPELTERIA"];
			if(profileElement != null)
				syncProfile.AlwaysSyncContactsCreatedByPELTERIA = Convert.ToBoolean(profileElement.InnerText);

			// FieldInfo List
			profileElement = (XmlElement)profileNode["FieldInfoList"];
			// Profiles read their field list from a FieldInfoList element directly, with no
			// fallback to the database's sync config.
			if(profileElement != null)
				syncProfile.FieldInfoList = getFieldInfoList(profileElement);

			// Opportunity FieldInfo List
			profileElement = (XmlElement)profileNode["OpportunityFieldInfoList"];
			if(profileElement != null)
				syncProfile.OpportunityFieldInfoList = getOpportunityFieldInfoList(profileElement);


			profileElement = (XmlElement)profileNode["OpportunityUserInfoList"];
			// This follows the same rule as for users: a missing element yields a zero-length
			// array.
			if(profileElement != null)
				syncProfile.OpportunityUserInfoList = createDBOpportunityUserInfoList(profileElement);
			else
				syncProfile.OpportunityUserInfoList = createDBOpportunityInitUserInfoList(syncProfile);


			profileElement = (XmlElement)profileNode["IsSyncingScopeChanged"];
			if(profileElement != null)
				syncProfile.IsSyncingScopeChanged = Convert.ToBoolean(profileElement.InnerText);

			profileElement = (XmlElement)profileNode["AccountTypeName"];
			if(profileElement != null)
				syncProfile.AccountTypeName = getAccType(profileElement);

			return syncProfile;
		}
		#endregion





		// =========================================================
		// create ActivityTypesList
		// =========================================================
		#region createActivityTypesList

		// ------------------------------------------------
		// create ActivityTypesList
		// ------------------------------------------------
		private PELTERIAActivityType[] createActivityTypesList(XmlElement activityTypeElement)
		{
			// create new ActivityTypesList
			PELTERIAActivityType activityType;
			// The list grows only with named entries, so its final length can be smaller than the
			// number of child nodes.
			ArrayList activityTypesList = new ArrayList();
			
			// go over all ActivityType nodes
			XmlNodeList activityTypeNodes = activityTypeElement.ChildNodes;

			foreach(XmlNode activityTypeNode in activityTypeNodes)
			{
				activityType = createActivityType(activityTypeNode);
				// An entry whose name reads as empty text is dropped. For example, three children
				// with one blank name give a two-item array.
				if(!activityType.ActivityTypeName.Equals(""))
					activityTypesList.Add(activityType);
			}
			
			
			return (PELTERIAActivityType[])activityTypesList.ToArray(typeof(PELTERIAActivityType));
		}
		
		private PELTERIAActivityType createActivityType(XmlNode priorityNode)
		{
			PELTERIAActivityType activityType = new PELTERIAActivityType();

			// Name
			XmlElement priorityElement = (XmlElement)priorityNode["ActivityTypeName"];
			if(priorityElement != null)
				activityType.ActivityTypeName = priorityElement.InnerText;


			// ID
			priorityElement = (XmlElement)priorityNode["ActivityTypeId"];
			if(priorityElement != null)
				activityType.ActivityTypeId = Convert.ToInt16(priorityElement.InnerText);

			
			// ID
			priorityElement = (XmlElement)priorityNode["ID"];
			if(priorityElement != null)
				activityType.ID = priorityElement.InnerText;


			// Note History Type List
			priorityElement = (XmlElement)priorityNode["NoteHistoryTypeList"];
			// Each activity type can carry its own note and history types, parsed with the same
			// empty-name filter.
			if(priorityElement != null)
				activityType.NoteHistoryTypeList = createHistoryTypesList(priorityElement);

			
			return activityType;
		}
		#endregion




		// ------------------------------------------------
		// create HistoryTypesList
		// ------------------------------------------------
		#region create HistoryTypesList
	
		private PELTERIANoteHistoryType[] createHistoryTypesList(XmlElement historyTypesElement)
		{
			// create new HistoryTypesList
			PELTERIANoteHistoryType historyType;
			ArrayList historyTypesList = new ArrayList();

			
			// go over all HistoryType nodes
			XmlNodeList historyTypeNodes = historyTypesElement.ChildNodes;

			foreach(XmlNode historyTypeNode in historyTypeNodes)
			{
				historyType = createHistoryType(historyTypeNode);
				// History types with an empty name are skipped, just like activity types.
				if(!historyType.NHistoryTypeName.Equals(""))
					historyTypesList.Add(historyType);
			}
			
			return (PELTERIANoteHistoryType[])historyTypesList.ToArray(typeof(PELTERIANoteHistoryType));
		}
		
		private PELTERIANoteHistoryType createHistoryType(XmlNode historyTypeNode)
		{
			PELTERIANoteHistoryType historyType = new PELTERIANoteHistoryType();

			// Name
			XmlElement historyTypeElement = (XmlElement)historyTypeNode["NHistoryTypeName"];
			if(historyTypeElement != null)
				historyType.NHistoryTypeName = historyTypeElement.InnerText;

			// ID
			historyTypeElement = (XmlElement)historyTypeNode["NHistoryTypeId"];
			// NHistoryTypeId is parsed as Int16, so it has the same range limit as the other IDs.
			if(historyTypeElement != null)
				historyType.NHistoryTypeId = Convert.ToInt16(historyTypeElement.InnerText);

			
			historyTypeElement = (XmlElement)historyTypeNode["ID"];
			if(historyTypeElement != null)
				historyType.ID = historyTypeElement.InnerText;

			
			return historyType;
		}
		#endregion
	

	

		// ------------------------------------------------
		// create Priorities
		// ------------------------------------------------
		#region Priorities
		private PELTERIAPriority[] createPriorities(XmlElement priorityElement)
		{
			// create new priority
			PELTERIAPriority priority;
			ArrayList prioritiesList = new ArrayList();
			
			// go over all Priority nodes
			XmlNodeList priorityNodes = priorityElement.ChildNodes;

			foreach(XmlNode priorityNode in priorityNodes)
			{
				priority = createPriority(priorityNode);
				// A priority whose name reads as empty is not added to the result.
				if(!priority.PriorityName.Equals(""))
					prioritiesList.Add(priority);
			}
			
			
			return (PELTERIAPriority[])prioritiesList.ToArray(typeof(PELTERIAPriority));
		}
		
		private PELTERIAPriority createPriority(XmlNode priorityNode)
		{
			PELTERIAPriority priority = new PELTERIAPriority();

			// Name
			XmlElement priorityElement = (XmlElement)priorityNode["PriorityName"];
			if(priorityElement != null)
				priority.PriorityName = priorityElement.InnerText;


			// ID
			priorityElement = (XmlElement)priorityNode["PriorityId"];
			if(priorityElement != null)
				priority.PriorityId = Convert.ToInt16(priorityElement.InnerText);

			
			// ID
			priorityElement = (XmlElement)priorityNode["ID"];
			if(priorityElement != null)
				priority.ID = priorityElement.InnerText;

			return priority;
		}
		#endregion



		// -------------------------------------------------------------
		// create PELTERIAProcess
		// -------------------------------------------------------------

		#region createProcessesList

		// ------------------------------------------------
		// create ProcessList
		// ------------------------------------------------
		
		private PELTERIAProcess[] createProcessList(XmlElement processElement)
		{
			// create new Processes List
			PELTERIAProcess process;
			ArrayList processesList = new ArrayList();
			
			// go over all Process nodes
			XmlNodeList processNodes = processElement.ChildNodes;

			foreach(XmlNode processNode in processNodes)
			{
				process = createProcess(processNode);
				// A process whose name reads as empty is not added.
				if(!process.ProcessName.Equals(""))
					processesList.Add(process);
			}
			
			
			return (PELTERIAProcess[])processesList.ToArray(typeof(PELTERIAProcess));
		}


		private PELTERIAProcess createProcess(XmlNode processNode)
		{
			XmlElement processElementLocal = null;
			PELTERIAProcess process = new PELTERIAProcess();

			// Name
			processElementLocal = (XmlElement)processNode["ProcessName"];
			if(processElementLocal != null)
				process.ProcessName = processElementLocal.InnerText;


			// ProcessId
			processElementLocal = (XmlElement)processNode["ProcessId"];
			// ProcessId is kept as text here, unlike the numeric IDs of activity types and
			// priorities.
			if(processElementLocal != null)
				process.ProcessId = processElementLocal.InnerText;


			// Description
			processElementLocal = (XmlElement)processNode["ProcessDescription"];
			if(processElementLocal != null)
				process.ProcessDescription = processElementLocal.InnerText;


			// ID
			processElementLocal = (XmlElement)processNode["ID"];
			if(processElementLocal != null)
				process.ID = processElementLocal.InnerText;


			// Stages
			processElementLocal = (XmlElement)processNode["ProcessStages"];
			if(processElementLocal != null) 
			{
				// Without a ProcessStages element, ProcessStages keeps the PELTERIAProcess
				// default.
				process.ProcessStages = createProcessStages(processElementLocal);
			}


			return process;
		}


		private PELTERIAStage[] createProcessStages(XmlElement processElement)
		{
			// create new Process Stages
			ArrayList processStages = new ArrayList();
			PELTERIAStage stage = new PELTERIAStage();
			
			// go over all stage nodes
			XmlNodeList stageNodes = processElement.ChildNodes;

			foreach(XmlNode stageNode in stageNodes)
			{
				stage = createStage(stageNode);
				// A stage whose name reads as empty is dropped. The remaining stages stay in
				// document order.
				if(!stage.StageName .Equals(""))
					processStages.Add(stage);
			}
			
			return (PELTERIAStage[])processStages.ToArray(typeof(PELTERIAStage));
		}


		private PELTERIAStage createStage(XmlNode stageNode)
		{
			PELTERIAStage stage = new PELTERIAStage();

			// Name
			XmlElement stageElement = (XmlElement)stageNode["StageName"];
			if(stageElement != null)
				stage.StageName = stageElement.InnerText;


			// StageID
			stageElement = (XmlElement)stageNode["StageId"];
			if(stageElement != null)
				stage.StageId = stageElement.InnerText;


			// Description
			stageElement = (XmlElement)stageNode["StageDescription"];
			if(stageElement != null)
				stage.StageDescription = stageElement.InnerText;


			// ID
			stageElement = (XmlElement)stageNode["ID"];
			if(stageElement != null)
				stage.ID = stageElement.InnerText;


			// Ordinal
			stageElement = (XmlElement)stageNode["StageOrdinal"];
			if(stageElement != null)
				stage.StageOrdinal = Convert.ToInt16(stageElement.InnerText);


			return stage;
		}

		#endregion

		// -------------------------------------------------------------
		// create PELTERIAProduct
		// -------------------------------------------------------------

		// ------------------------------------------------
		// create Products
		// ------------------------------------------------
		#region Products
		private PELTERIAProduct[] createProducts(XmlElement productElement)
		{
			// create new product
			PELTERIAProduct product;
			ArrayList productsList = new ArrayList();

			// go over all Product nodes
			XmlNodeList productNodes = productElement.ChildNodes;

			foreach(XmlNode productNode in productNodes)
			{
				product = createProduct(productNode);
				// A product whose Name reads as empty is not added.
				if(!product.Name.Equals(""))
					productsList.Add(product);
			}
			
			
			return (PELTERIAProduct[])productsList.ToArray(typeof(PELTERIAProduct));
		}
		
		private PELTERIAProduct createProduct(XmlNode productNode)
		{
			PELTERIAProduct productLocal = new PELTERIAProduct();

			// Name
			XmlElement productElement = (XmlElement)productNode["Name"];
			if(productElement != null)
				productLocal.Name = productElement.InnerText;


			// ProductID
			productElement = (XmlElement)productNode["ProductId"];
			if(productElement != null)
				productLocal.ProductId = productElement.InnerText;


			// ItemNumber
			productElement = (XmlElement)productNode["ItemNumber"];
			if(productElement != null)
				productLocal.ItemNumber = productElement.InnerText;


			// ID
			productElement = (XmlElement)productNode["ID"];
			if(productElement != null)
				productLocal.ID = productElement.InnerText;

			
			// Cost
			productElement = (XmlElement)productNode["Cost"];
			if(productElement != null)
				productLocal.Cost = Convert.ToDecimal(productElement.InnerText);


			// Price
			productElement = (XmlElement)productNode["Price"];
			if(productElement != null)
				productLocal.Price = Convert.ToDecimal(productElement.InnerText);


			return productLocal;
		}
		#endregion
	
	



		// -------------------------------------------------------------
		// create DBUserInfo[]
		// -------------------------------------------------------------

		private DBUserInfo[] createDBUserInfoList(XmlElement xe)
		{
			// create new DBUserInfo[]
			DBUserInfo userInfo;
			ArrayList userList = new ArrayList();

			// go over all the UserInfo nodes
			XmlNodeList userNodes = xe.ChildNodes;
			foreach(XmlNode userNode in userNodes)
			{
				userInfo = createDBUserInfo(userNode);
				// Entries whose UserID reads as empty are dropped.
				if(!userInfo.UserID.Equals(""))
					userList.Add(userInfo);
			}

			return (DBUserInfo[])userList.ToArray(typeof(DBUserInfo));
		}
		private DBOpportunityUserInfo[] createDBOpportunityUserInfoList(XmlElement xe)
		{
			// create new DBOpportunityUserInfo[]
			DBOpportunityUserInfo userInfo;
			ArrayList userList = new ArrayList();

			// go over all the UserInfo nodes
			XmlNodeList userNodes = xe.ChildNodes;
			foreach(XmlNode userNode in userNodes)
			{
				userInfo = createDBOpportunityUserInfo(userNode);
				// The same empty-UserID rule applies to opportunity user entries.
				if(!userInfo.UserID.Equals(""))
					userList.Add(userInfo);
			}

			return (DBOpportunityUserInfo[])userList.ToArray(typeof(DBOpportunityUserInfo));
		}
		private DBOpportunityUserInfo[] createDBOpportunityInitUserInfoList(ISyncFilter syncProfile)
		{
			ArrayList userList = new ArrayList();

			// This yields a zero-length array, so callers get an empty list rather than leaving
			// the property unset.
			return (DBOpportunityUserInfo[])userList.ToArray(typeof(DBOpportunityUserInfo));
		}


		private DBUserInfo createDBUserInfo(XmlNode userNode)
		{
			// create new DBUserInfo
			DBUserInfo userInfo = new DBUserInfo();

			// Name
			XmlElement xe = (XmlElement)userNode["UserName"];
			if(xe != null)
				userInfo.UserName = xe.InnerText;


			// ID
			xe = (XmlElement)userNode["UserId"];
			// UserId becomes UserID, the value that createDBUserInfoList uses to filter out blank
			// entries.
			if(xe != null)
				userInfo.UserID = xe.InnerText;

			return userInfo;
		}
		private DBOpportunityUserInfo createDBOpportunityUserInfo(XmlNode userNode)
		{
			// create new DBOpportunityUserInfo
			DBOpportunityUserInfo userInfo = new DBOpportunityUserInfo();

			// Name
			XmlElement xe = (XmlElement)userNode["UserName"];
			if(xe != null)
				userInfo.UserName = xe.InnerText;


			// ID
			xe = (XmlElement)userNode["UserId"];
			if(xe != null)
				userInfo.UserID = xe.InnerText;

			return userInfo;
		}


		// -------------------------------------------------------------
		// create PELTERIANoteHistoryType[]
		// -------------------------------------------------------------

		#region getNHTypesToSync
		
		private PELTERIANoteHistoryType[] getNHTypesToSync(XmlElement xe)
		{
			// create new NHTypesList
			ArrayList nhTypesList = new ArrayList();
			PELTERIANoteHistoryType nht;
			// GetElementsByTagName searches all descendants of xe, so PELTERIANoteHistoryType
			// elements nested at any depth are collected.
			XmlElement historyTypeIDElement = null, historyTypeNameElement = null, historyTypeIdElement = null;
			
			// go over all HistoryType nodes
			XmlNodeList historyTypeNodes = xe.GetElementsByTagName("PELTERIANoteHistoryType");

			foreach(XmlNode historyTypeNode in historyTypeNodes)
			{
				// ID
				historyTypeIDElement = (XmlElement)historyTypeNode["ID"];
				historyTypeNameElement = (XmlElement)historyTypeNode["NHistoryTypeName"];
				historyTypeIdElement = (XmlElement)historyTypeNode["NHistoryTypeId"];

				// Entries without an ID child are skipped. When an ID is present, the
				// NHistoryTypeName child is required and read without a null check, while
				// NHistoryTypeId stays optional.
				if (historyTypeIDElement != null)
				{
					// new nht
					nht = new PELTERIANoteHistoryType();
					// The exclusion below compares the name exactly, so a type named "note" or
					// "NOTE" is still kept.
					nht.ID = historyTypeIDElement.InnerText;
					nht.NHistoryTypeName = historyTypeNameElement.InnerText;
					if (historyTypeIdElement != null)
						nht.NHistoryTypeId = Convert.ToInt16(historyTypeIdElement.InnerText);

					// exclude note from sending to device
					if (nht.NHistoryTypeName != "Note")
						nhTypesList.Add(nht);
				}
			}
			
			return (PELTERIANoteHistoryType[])nhTypesList.ToArray(typeof(PELTERIANoteHistoryType));
		}

		#endregion




		#region PELTERIAActivityType
		
		private PELTERIAActivityType[] getActivityTypesToSync(XmlElement xe)
		{
			// create new ActivityTypesList
			ArrayList atList = new ArrayList();
			PELTERIAActivityType at;
			XmlElement activityTypeIDElement = null, activityTypeNameElement = null, activityTypeIdElement = null;
			
			// go over all ActivityType nodes
			XmlNodeList activityTypeNodes = xe.GetElementsByTagName("PELTERIAActivityType");

			// Only descendants named PELTERIAActivityType are visited, and GetElementsByTagName
			// never includes xe itself.
			foreach(XmlNode activityTypeNode in activityTypeNodes)
			{
				// ID
				activityTypeIDElement = (XmlElement)activityTypeNode["ID"];
				activityTypeNameElement = (XmlElement)activityTypeNode["ActivityTypeName"];
				activityTypeIdElement = (XmlElement)activityTypeNode["ActivityTypeId"];

				// Only ID and name are copied. ActivityTypeId is looked up but never assigned, so
				// it keeps the PELTERIAActivityType default.
				if (activityTypeIDElement != null)
				{
					// new activity type
					at = new PELTERIAActivityType();
					at.ID = activityTypeIDElement.InnerText;
					// The ActivityTypeName child is required whenever an ID child exists, since it
					// is read without a null check.
					at.ActivityTypeName = activityTypeNameElement.InnerText;
					atList.Add(at);
				}
			}
			
			return (PELTERIAActivityType[])atList.ToArray(typeof(PELTERIAActivityType));
		}

		#endregion




		#region PELTERIAProcess
		
		private PELTERIAProcess[] getProcessesToSync(XmlElement xe)
		{
			// create new Processes List
			ArrayList processesList = new ArrayList();
			PELTERIAProcess process;
			XmlElement processIDElement = null, processNameElement = null, processIdElement = null;
			
			// go over all Process nodes
			XmlNodeList historyTypeNodes = xe.GetElementsByTagName("Process");

			// Only descendants named Process are collected, at any depth below xe.
			foreach(XmlNode historyTypeNode in historyTypeNodes)
			{
				// ID
				processIDElement = (XmlElement)historyTypeNode["ID"];
				processNameElement = (XmlElement)historyTypeNode["ProcessName"];
				processIdElement = (XmlElement)historyTypeNode["ProcessId"];

				if (processIDElement != null)
				{
					process = new PELTERIAProcess();
					process.ID = processIDElement.InnerText;
					// ProcessName must be present whenever an ID is present. Only ID and name are
					// copied into the new process.
					process.ProcessName = processNameElement.InnerText;

					processesList.Add(process);

				}
			}
			
			return (PELTERIAProcess[])processesList.ToArray(typeof(PELTERIAProcess));
		}
		#endregion




		// -------------------------------------------------------------
		// create Statuses List
		// -------------------------------------------------------------

		private string[] getStatusesToSync(XmlElement xe)
		{
			// create new StatusesList
			ArrayList statusesList = new ArrayList();
			
			// go over all StatusesNode nodes
			XmlNodeList statusNodes = xe.ChildNodes;

			// Every child's text is kept, including empty ones, unlike loadSendToList, which skips
			// blanks.
			foreach(XmlNode statusNode in statusNodes)
				statusesList.Add(statusNode.InnerText);
				

			return (string[])statusesList.ToArray(typeof(string));
		}
		
		private string[] getGroupsToSyncGUIDs(XmlElement xe)
		{
			// create new GroupsList
			ArrayList groupsList = new ArrayList();
			
			// go over all group nodes
			XmlNodeList groupNodes = xe.ChildNodes;

			// Each child's InnerText is one entry, so an empty group child adds an empty string.
			foreach(XmlNode groupNode in groupNodes)
				groupsList.Add(groupNode.InnerText);

			return (string[])groupsList.ToArray(typeof(string));

		}
		

		// -------------------------------------------------------------
		// create Values from Elements
		// -------------------------------------------------------------


		private SyncActivitiesFor getSyncActivitiesFor(XmlElement xe)
		{
			SyncActivitiesFor val = SyncActivitiesFor.All;
			// Anything other than the exact name "Single", empty text included, means All.
			if (xe.InnerText.Equals(SyncActivitiesFor.Single.ToString()))
				val = SyncActivitiesFor.Single;
			return val;
		}

		private SyncStartBefore getSyncActivitiesStarting(XmlElement xe)
		{
			// Unmatched text keeps AnyStartDate. At most one test can match because enum names are
			// distinct.
			SyncStartBefore val = SyncStartBefore.AnyStartDate;
			if (xe.InnerText.Equals(SyncStartBefore.Yesterday.ToString()))
				val = SyncStartBefore.Yesterday;
			if (xe.InnerText.Equals(SyncStartBefore.LastWeek.ToString()))
				val = SyncStartBefore.LastWeek;
			if (xe.InnerText.Equals(SyncStartBefore.LastMonth.ToString()))
				val = SyncStartBefore.LastMonth;
			if (xe.InnerText.Equals(SyncStartBefore.ThisDay.ToString()))
				val = SyncStartBefore.ThisDay;
			if (xe.InnerText.Equals(SyncStartBefore.Average.ToString()))
				val = SyncStartBefore.Average;
			return val;
		}

		private SyncEndAfter getSyncActivitiesEnding(XmlElement xe)
		{
			// Unmatched text keeps AnyEndDate. For example, "nextweek" in lower case does not
			// match NextWeek.
			SyncEndAfter val = SyncEndAfter.AnyEndDate;
			if (xe.InnerText.Equals(SyncEndAfter.Yesterday.ToString()))
				val = SyncEndAfter.Yesterday;
			if (xe.InnerText.Equals(SyncEndAfter.LastWeek.ToString()))
				val = SyncEndAfter.LastWeek;
			if (xe.InnerText.Equals(SyncEndAfter.LastMonth.ToString()))
				val = SyncEndAfter.LastMonth;
			if (xe.InnerText.Equals(SyncEndAfter.Tomorrow.ToString()))
				val = SyncEndAfter.Tomorrow;
			if (xe.InnerText.Equals(SyncEndAfter.NextWeek.ToString()))
				val = SyncEndAfter.NextWeek;
			if (xe.InnerText.Equals(SyncEndAfter.NextMonth.ToString()))
				val = SyncEndAfter.NextMonth;
			if (xe.InnerText.Equals(SyncEndAfter.ThisDay.ToString()))
				val = SyncEndAfter.ThisDay;
			if (xe.InnerText.Equals(SyncEndAfter.Average.ToString()))
				val = SyncEndAfter.Average;

			return val;
		}
		#region getPELTERIAPlusType
		private PELTERIAPlusType getPELTERIAPlusType(XmlElement xe)
		{
			// The default is None, so unknown text and an explicit "None" give the same result.
			PELTERIAPlusType type = PELTERIAPlusType.None;
			if (xe.InnerText.Equals(PELTERIAPlusType.None.ToString()))
				type = PELTERIAPlusType.None;

			if (xe.InnerText.Equals(PELTERIAPlusType.Outlook.ToString()))
				type = PELTERIAPlusType.Outlook;


			if (xe.InnerText.Equals(PELTERIAPlusType.ACT.ToString()))
				type = PELTERIAPlusType.ACT;
			
			return type;
		}
		private AccountTypeName getAccType(XmlElement xe)
		{
			// The default is Outlook. Each test checks one enum name exactly, so for example
			// "Unknown" or "act_7" yields AccountTypeName.Outlook.
			AccountTypeName type = AccountTypeName.Outlook;
			if (xe.InnerText.Equals(AccountTypeName.ACT_2008.ToString()))
				type = AccountTypeName.ACT_2008;
			
			if (xe.InnerText.Equals(AccountTypeName.ACT_6.ToString()))
				type = AccountTypeName.ACT_6;

			if (xe.InnerText.Equals(AccountTypeName.Outlook.ToString()))
				type = AccountTypeName.Outlook;
			
			if (xe.InnerText.Equals(AccountTypeName.ACT_7.ToString()))
				type = AccountTypeName.ACT_7;
			
			if (xe.InnerText.Equals(AccountTypeName.ACT_2005.ToString()))
				type = AccountTypeName.ACT_2005;
			
			if (xe.InnerText.Equals(AccountTypeName.ACT_2000.ToString()))
				type = AccountTypeName.ACT_2000;
			
			if (xe.InnerText.Equals(AccountTypeName.ACT_ODBC_2008.ToString()))
				type = AccountTypeName.ACT_ODBC_2008;
			
			if (xe.InnerText.Equals(AccountTypeName.ACT_ODBC_6.ToString()))
				type = AccountTypeName.ACT_ODBC_6;
			
			if (xe.InnerText.Equals(AccountTypeName.ACT_ODBC_7.ToString()))
				type = AccountTypeName.ACT_ODBC_7;
			
			if (xe.InnerText.Equals(AccountTypeName.ACT_ODBC_2005.ToString()))
				type = AccountTypeName.ACT_ODBC_2005;
			
			if (xe.InnerText.Equals(AccountTypeName.ELECTRONIC_MESSAGE.ToString()))
				type = AccountTypeName.ELECTRONIC_MESSAGE;

			if (xe.InnerText.Equals(AccountTypeName.ACT_ADO.ToString()))
				type = AccountTypeName.ACT_ADO;

			if (xe.InnerText.Equals(AccountTypeName.CRM_2011.ToString()))
				type = AccountTypeName.CRM_2011;

			return type;
		}

		#endregion
		private NumberNToSync getNumberNToSync(XmlElement xe)
		{
			// Unmatched text keeps _2. Enum names carry their underscore, so the saved text must
			// be "_10", not "10". The values _100, _500 and _1000 all give _50.
			NumberNToSync val = NumberNToSync._2;
			if (xe.InnerText.Equals(NumberNToSync._2.ToString()))
				val = NumberNToSync._2;
			if (xe.InnerText.Equals(NumberNToSync.AllRecords.ToString()))
				val = NumberNToSync.AllRecords;
			if (xe.InnerText.Equals(NumberNToSync._5.ToString()))
				val = NumberNToSync._5;
            if (xe.InnerText.Equals(NumberNToSync._10.ToString()))
				val = NumberNToSync._10;
            if (xe.InnerText.Equals(NumberNToSync._25.ToString()))
				val = NumberNToSync._25;
            if (xe.InnerText.Equals(NumberNToSync._50.ToString()))
				val = NumberNToSync._50;
			if (xe.InnerText.Equals(NumberNToSync._100.ToString()))
				val = NumberNToSync._50;
			if (xe.InnerText.Equals(NumberNToSync._500.ToString()))
				val = NumberNToSync._50;
			if (xe.InnerText.Equals(NumberNToSync._1000.ToString()))
				val = NumberNToSync._50;
			return val;
		}


		private NumberHToSync getNumberHToSync(XmlElement xe, bool isLegacy)
		{
			// The default is _2 for unmatched text. isLegacy affects only "_50": for example,
			// "_50" gives _ALL when isLegacy is true and _50 when it is false.
			NumberHToSync val = NumberHToSync._2;
			if (xe.InnerText.Equals(NumberHToSync._2.ToString()))
				val = NumberHToSync._2;
			if (xe.InnerText.Equals(NumberHToSync._5.ToString()))
				val = NumberHToSync._5;
			if (xe.InnerText.Equals(NumberHToSync._10.ToString()))
				val = NumberHToSync._10;
			if (xe.InnerText.Equals(NumberHToSync._25.ToString()))
				val = NumberHToSync._25;
			if (xe.InnerText.Equals(NumberHToSync._ALL.ToString()))
				val = NumberHToSync._ALL;
			if (xe.InnerText.Equals(NumberHToSync._50.ToString()))
			{
				if (isLegacy)
				{   
					// in the legacy, select all
					val = NumberHToSync._ALL;
				}
				else
				{
					// in the new versions, select value of 50
					val = NumberHToSync._50;
				}
			}
			// The larger saved values _100, _500 and _1000 are all capped at _50.
			if (xe.InnerText.Equals(NumberHToSync._100.ToString()))
				val = NumberHToSync._50;
			if (xe.InnerText.Equals(NumberHToSync._500.ToString()))
				val = NumberHToSync._50;
			if (xe.InnerText.Equals(NumberHToSync._1000.ToString()))
				val = NumberHToSync._50;
			return val;
		}

		#endregion

		// -------------------------------------------------------------
		#region create from XmlElement
		// -------------------------------------------------------------


		// -------------------------------------------------------------
		// create SyncStatus from XmlElement
		// -------------------------------------------------------------
		private SyncStatus createSyncStatus(XmlElement statusElement)
		{
			// All five children are required, since each is read without a null check. Both dates
			// are parsed with the current culture.
			SyncStatus syncStatus = new SyncStatus();

			// LastTimeSyncStart
			XmlElement xe = (XmlElement)statusElement["LastTimeSyncStart"];
			syncStatus.LastTimeSyncStart = Convert.ToDateTime(xe.InnerText);


			// LastTimeSyncEnd
			xe = (XmlElement)statusElement["LastTimeSyncEnd"];
			syncStatus.LastTimeSyncEnd = Convert.ToDateTime(xe.InnerText);
				
			// Status
			xe = (XmlElement)statusElement["Status"];
			syncStatus.Status = xe.InnerText;
			

			// SyncStatusDescription
			xe = (XmlElement)statusElement["SyncStatusDescription"];
			syncStatus.SyncStatusDescription = xe.InnerText;
			

			// SyncScheduleDescription
			xe = (XmlElement)statusElement["SyncScheduleDescription"];
			syncStatus.SyncScheduleDescription = xe.InnerText;

			return syncStatus;		
		}

		// -------------------------------------------------------------
		// create SyncConfig from XmlElement
		// -------------------------------------------------------------
		private SyncConfig createSyncConfig(PELTERIAPluginMode mode, XmlNode dbNode)
		{
			SyncConfig syncConfig = null;
			XmlElement scElement = null;
			// Any mode other than SUP takes the MUP path. SUP reads only the plain SyncConfig
			// element.
			if (mode != PELTERIAPluginMode.SUP)
			{
				scElement = (XmlElement)dbNode["SyncConfigMUP"];
				if (scElement == null)
					scElement = (XmlElement)dbNode["SyncConfig"];

				// A SyncConfigMUP object is created even when the fallback SyncConfig element
				// supplies the data.
				syncConfig = new SyncConfigMUP();
			}
			else
			{
				scElement = (XmlElement)dbNode["SyncConfig"];
				syncConfig = new SyncConfig();
			}

			// PluginName
			XmlElement xe = (XmlElement)scElement["PluginName"];
			// PluginName, LastTimeConfigSync, LastTimeConfigSaved and HHSyncSchedule are all
			// required in the chosen element.
			syncConfig.PluginName = xe.InnerText;


			// LastTimeConfigSync
			xe = (XmlElement)scElement["LastTimeConfigSync"];
			syncConfig.LastTimeConfigSync = Convert.ToDateTime(xe.InnerText);


			// LastTimeConfigSaved
			xe = (XmlElement)scElement["LastTimeConfigSaved"];
			syncConfig.LastTimeConfigSaved = Convert.ToDateTime(xe.InnerText);

			
			// HHSyncSchedule 
			xe = (XmlElement)scElement["HHSyncSchedule"];
			// createHHSyncSchedule calls GetAttribute on this element, so HHSyncSchedule must
			// exist.
			syncConfig.HHSyncSchedule = createHHSyncSchedule(xe);

			return syncConfig;		
		}


		// -------------------------------------------------------------
		// create FieldInfo[] from Elements
		// -------------------------------------------------------------

		private PELTERIAFieldInfo[] getFieldInfoList(XmlElement configElement)
		{
			ArrayList fieldList = new ArrayList();

			// go over the nodes of field info list 
			PELTERIAFieldInfo fi;
			// The search covers all FieldInfo descendants of configElement, so each one found
			// becomes an entry in document order.
			XmlNodeList fieldNodes = configElement.GetElementsByTagName("FieldInfo");
			XmlAttribute attr;
			foreach(XmlNode fieldNode in fieldNodes)
			{
				fi = new PELTERIAFieldInfo();
				loadFieldInfo(ref fi, fieldNode);

				attr = fieldNode.Attributes["ETime"];		
				if(attr != null) 
				{
					// ETime is an optional attribute, not a child element. Without it the field
					// keeps the PELTERIAFieldInfo default.
					fi.ETime = Convert.ToDateTime(attr.Value);
				}

				fieldList.Add(fi);
			}

			return (PELTERIAFieldInfo[])fieldList.ToArray(typeof(PELTERIAFieldInfo));
		}


		// -------------------------------------------------------------
		// create FieldInfo from Elements
		// -------------------------------------------------------------

		private void loadFieldInfo(ref PELTERIAFieldInfo fi, XmlNode fieldNode)
		{
			XmlElement xe;

			xe = (XmlElement)fieldNode["BBName"];
			// BBName fills HHName, and ACTName fills UserDefinedName. These, together with DBName,
			// Entry_Rules, Length, Format and SyncDropDown, are required.
			fi.HHName = xe.InnerText;

			xe = (XmlElement)fieldNode["DBName"];
			fi.DBName = xe.InnerText;

			xe = (XmlElement)fieldNode["ACTName"];
			fi.UserDefinedName = xe.InnerText;

			xe = (XmlElement)fieldNode["Entry_Rules"];
			fi.Entry_Rules = xe.InnerText;


			xe = (XmlElement)fieldNode["Length"];
			// Length is parsed as Int16, so values above 32767 throw OverflowException.
			fi.Length = Convert.ToInt16(xe.InnerText);

			xe = (XmlElement)fieldNode["Format"];
			fi.Format = xe.InnerText;

			xe = (XmlElement)fieldNode["SyncDropDown"];
			fi.SyncDropDown = Convert.ToBoolean(xe.InnerText);


			// drop down
			xe = (XmlElement)fieldNode["DropDown"];
			if(xe != null) 
			{
				// DropDown, DataType, FieldAccess, AllowEmpty and AllowMultiSelect are optional
				// and keep their defaults when absent.
				fi.DropDown = createDropDown(xe);
			}

			// data type
			xe = (XmlElement)fieldNode["DataType"];
			if(xe != null) 
			{
				// An unknown data type name maps to Character rather than failing.
				fi.PELTERIADataType = GetPELTERIADataType(xe.InnerText) ;
			}

			// access
			xe = (XmlElement)fieldNode["FieldAccess"];
			if(xe != null) 
			{
				fi.FieldAccess = GetUserFieldAccess(xe.InnerText) ;
			}



			// allow empty
			xe = (XmlElement)fieldNode["AllowEmpty"];
			if(xe != null) 
			{
				fi.AllowEmpty = Convert.ToBoolean(xe.InnerText) ;
			}


			// allow multi select
			xe = (XmlElement)fieldNode["AllowMultiSelect"];
			if(xe != null) 
			{
				fi.AllowMultiSelect = Convert.ToBoolean(xe.InnerText) ;
			}


		}

		// -------------------------------------------------------------
		// create OpportunityFieldInfo[] from Elements
		// -------------------------------------------------------------

		private PELTERIAOpportunityFieldInfo[] getOpportunityFieldInfoList(XmlElement configElement)
		{
			ArrayList fieldList = new ArrayList();

			// go over the nodes of field info list 
			PELTERIAOpportunityFieldInfo fi;
			// This mirrors getFieldInfoList but collects OpportunityFieldInfo descendants and
			// fills the opportunity field type.
			XmlNodeList fieldNodes = configElement.GetElementsByTagName("OpportunityFieldInfo");
			XmlAttribute attr;
			foreach(XmlNode fieldNode in fieldNodes)
			{
				fi = new PELTERIAOpportunityFieldInfo();
				loadOpportunityFieldInfo(ref fi, fieldNode);

				attr = fieldNode.Attributes["ETime"];		
				if(attr != null) 
				{
					fi.ETime = Convert.ToDateTime(attr.Value);
				}

				fieldList.Add(fi);
			}

			return (PELTERIAOpportunityFieldInfo[])fieldList.ToArray(typeof(PELTERIAOpportunityFieldInfo));
		}


		// -------------------------------------------------------------
		// create initial OpportunityFieldInfo[]
		// -------------------------------------------------------------
		private PELTERIAOpportunityFieldInfo[] getInitOpportunityFieldInfoList(PELTERIAUser pelteriaUser)
		{
			// The default list is built from fixed arguments, so every user without saved
			// opportunity fields gets the same list.
			return PELTERIAAppSettings.getOpportunityInitFieldList(false, null, AccountTypeName.Outlook);
		}
		// -------------------------------------------------------------
		// create OpportunityFieldInfo from Elements
		// -------------------------------------------------------------

		private void loadOpportunityFieldInfo(ref PELTERIAOpportunityFieldInfo fi, XmlNode fieldNode)
		{
			XmlElement xe;

			xe = (XmlElement)fieldNode["BBName"];
			// Element names and required children are the same as in loadFieldInfo: BBName to
			// HHName and ACTName to UserDefinedName.
			fi.HHName = xe.InnerText;

			xe = (XmlElement)fieldNode["DBName"];
			fi.DBName = xe.InnerText;

			xe = (XmlElement)fieldNode["ACTName"];
			fi.UserDefinedName = xe.InnerText;

			xe = (XmlElement)fieldNode["Entry_Rules"];
			fi.Entry_Rules = xe.InnerText;


			xe = (XmlElement)fieldNode["Length"];
			fi.Length = Convert.ToInt16(xe.InnerText);

			xe = (XmlElement)fieldNode["Format"];
			fi.Format = xe.InnerText;

			xe = (XmlElement)fieldNode["SyncDropDown"];
			fi.SyncDropDown = Convert.ToBoolean(xe.InnerText);


			// drop down
			xe = (XmlElement)fieldNode["DropDown"];
			if(xe != null) 
			{
				fi.DropDown = createDropDown(xe);
			}

			// data type
			xe = (XmlElement)fieldNode["DataType"];
			if(xe != null) 
			{
				fi.PELTERIADataType = GetPELTERIADataType(xe.InnerText) ;
			}

			// access
			xe = (XmlElement)fieldNode["FieldAccess"];
			if(xe != null) 
			{
				fi.FieldAccess = GetUserFieldAccess(xe.InnerText) ;
			}



			// allow empty
			xe = (XmlElement)fieldNode["AllowEmpty"];
			if(xe != null) 
			{
				fi.AllowEmpty = Convert.ToBoolean(xe.InnerText) ;
			}


			// allow multi select
			xe = (XmlElement)fieldNode["AllowMultiSelect"];
			if(xe != null) 
			{
				fi.AllowMultiSelect = Convert.ToBoolean(xe.InnerText) ;
			}


		}

		// -------------------------------------------------------------
		// create PELTERIADataType from string
		// -------------------------------------------------------------
		private Norreren.PELTERIA.Shared.PELTERIADataType GetPELTERIADataType(string dataType)
		{
			// Matching is case-sensitive. "Lowercase" maps to LowerCase and "Uppercase" to
			// UpperCase, but "lowercase" falls to the default, Character, as does a null string.
			switch(dataType ) 
			{
				case "AnnualEvent":
					return PELTERIADataType.AnnualEvent;

				case "Calculated":
					return PELTERIADataType.Calculated;

				case "Character":
					return PELTERIADataType.Character;

				case "Currency":
					return PELTERIADataType.Currency;

				case "Date":
					return PELTERIADataType.Date;

				case "DateTime":
					return PELTERIADataType.DateTime;

				case "Decimal":
					return PELTERIADataType.Decimal;

				case "Email":
					return PELTERIADataType.Email;

				case "InitialCaps":
					return PELTERIADataType.InitialCaps;

				case "Lowercase":
					return PELTERIADataType.LowerCase;

				case "Memo":
					return PELTERIADataType.Memo;

				case "Number":
					return PELTERIADataType.Number;
				
				case "Phone":
					return PELTERIADataType.Phone;
				
				case "Picture":
					return PELTERIADataType.Picture;
				
				case "Time":
					return PELTERIADataType.Time;
				
				case "Uppercase":
					return PELTERIADataType.UpperCase;
				
				case "Url":
					return PELTERIADataType.Url;

				case "YesNo":
					return PELTERIADataType.YesNo;
				
				default:
					return PELTERIADataType.Character;
			}
		}

		// -------------------------------------------------------------
		// create FieldSecurityAccess from string
		// -------------------------------------------------------------
		private FieldSecurityAccess GetUserFieldAccess(string access)
		{
			// Only "ReadOnly" and "Deny" restrict access. Any other text, and null, grants access.
			switch(access ) 
			{
				case "ReadOnly":
					return FieldSecurityAccess.ReadOnly;
					
				case "Deny":
					return FieldSecurityAccess.Deny;

				default:
					return FieldSecurityAccess.Grant;
			}
		}
		// -------------------------------------------------------------
		// create DropDown DDList[] from Element
		// -------------------------------------------------------------

		private DropDown createDropDown(XmlElement ddElement)
		{
			DropDown dd = new DropDown();


			// Name
			string dropDownName = ddElement.GetAttribute("Name");
			// GetAttribute returns an empty string when the attribute is missing, so a drop-down
			// without a Name attribute gets "" as its name.
			if(dropDownName != null) 
			{
				dd.Name = dropDownName;
			}
				
			// create new DDList
			ArrayList listItems = new ArrayList();
			DropDownItem dropDownItem;
			string listItemType;
			XmlAttribute attribute;
			XmlElement ddItemElement;

			// go over all the DropDownItem nodes
			XmlNodeList ddItems = ddElement.GetElementsByTagName("Item");

			// Items are found at any depth below the drop-down element. A missing Type attribute
			// defaults to "N".
			foreach(XmlNode ddItemNode in ddItems)
			{
				attribute = ddItemNode.Attributes["Type"];
				if(attribute != null) 
				{
					listItemType = attribute.Value; 
				}
				else 		// default
				{
					listItemType = "N";
				}

				// DefaultDataRow
				ddItemElement = (XmlElement)ddItemNode["ItemName"];
				// An item without an ItemName child is skipped rather than added with an empty
				// label.
				if(ddItemElement != null)
				{
					dropDownItem = new DropDownItem(ddItemElement.InnerText, listItemType);
					listItems.Add(dropDownItem);
				}
			}

			// ListItems is replaced by the parsed items in document order. A drop-down with no
			// items gets a zero-length array.
			dd.ListItems = (DropDownItem[])listItems.ToArray(typeof(DropDownItem));

			return dd;
		}

		// -------------------------------------------------------------
		// create HHSyncSchedule from XmlElement
		// -------------------------------------------------------------
		private HHSyncSchedule createHHSyncSchedule(XmlElement scheduleElement)
		{
			HHSyncSchedule hhsc = new HHSyncSchedule();
			XmlElement xe;

			// ETime
			string eTime = scheduleElement.GetAttribute("ETime");
			// The ETime attribute is optional. A missing attribute gives "", which the length test
			// skips.
			if(eTime != null && eTime.Length > 0) 
			{
				hhsc.ETime = Convert.ToDateTime(eTime);
			}


			// WeekdayMorn
			xe = (XmlElement)scheduleElement["WeekdayMorn"];
			if(xe != null) 
			{
				// These values are unsigned 16-bit: 0..65535 is accepted, and a negative number
				// throws OverflowException.
				hhsc.WeekdayMorn = Convert.ToUInt16(xe.InnerText);
			}


			// WeekdayEve
			xe = (XmlElement)scheduleElement["WeekdayEve"];
			if(xe != null) 
			{
				hhsc.WeekdayEve = Convert.ToUInt16(xe.InnerText);
			}

			// Weekend
			xe = (XmlElement)scheduleElement["Weekend"];
			if(xe != null) 
			{
				hhsc.Weekend = Convert.ToUInt16(xe.InnerText);
			}


			return hhsc;
		}



		// -------------------------------------------------------------
		// load ProxySettings from Element
		// -------------------------------------------------------------

		private void loadProxySettings(ProxySettings proxy, XmlElement proxyElement)
		{
			XmlElement xe;

			// Enabled
			xe = (XmlElement)proxyElement["Enabled"];
			if (xe != null)
			{
				// Every proxy field is optional and keeps its existing value when its element is
				// absent.
				proxy.Enabled = Convert.ToBoolean(xe.InnerText);
			}

			// Address
			xe = (XmlElement)proxyElement["Address"];
			if (xe != null)
			{
				proxy.Address = xe.InnerText;
			}

			// Port
			xe = (XmlElement)proxyElement["Port"];
			if (xe != null)
			{
				// Port is stored as text, not parsed as a number.
				proxy.Port = xe.InnerText;
			}

			// AuthorizationRequired
			xe = (XmlElement)proxyElement["AuthorizationRequired"];
			if (xe != null)
			{
				proxy.AuthorizationRequired = Convert.ToBoolean(xe.InnerText);
			}

			// ProxyUserName
			xe = (XmlElement)proxyElement["ProxyUserName"];
			if (xe != null)
			{
				proxy.ProxyUserName = xe.InnerText;
			}

			// ProxyPassword
			xe = (XmlElement)proxyElement["ProxyPassword"];
			if (xe != null)
			{
				// The proxy password follows the same EncryptedText-or-plain-text rule as other
				// passwords.
				proxy.ProxyPassword = createPassword(xe);
			}


			// ProtocolVersion
			xe = (XmlElement)proxyElement["ProtocolVersion"];
			if (xe != null)
			{
				// Only the exact text "v1_0" selects HTTP 1.0. Any other text present selects
				// v1_1.
				if(HttpProtocolVersion.v1_0.ToString().Equals(xe.InnerText))
					proxy.ProtocolVersion = HttpProtocolVersion.v1_0;
				else 
					proxy.ProtocolVersion = HttpProtocolVersion.v1_1;
			}



		}

		// -------------------------------------------------------------
		// load MUPSyncSchedule from Element
		// -------------------------------------------------------------

		private void loadSyncScheduleSettings(MUPSyncSchedule syncSchedule, XmlElement scheduleElement)
		{
			XmlElement xe;

			// Hours
			xe = (XmlElement)scheduleElement["Hours"];
			if (xe != null)
			{
				// Hours and Minutes are parsed as Int16.
				syncSchedule.Hours = Convert.ToInt16(xe.InnerText);
			}

			// Minutes
			xe = (XmlElement)scheduleElement["Minutes"];
			if (xe != null)
			{
				syncSchedule.Minutes = Convert.ToInt16(xe.InnerText);
			}

			// DailySchedule
			xe = (XmlElement)scheduleElement["DailySchedule"];
			if (xe != null)
			{
				// The hourly grid is read only when DailySchedule exists, and it is replaced as a
				// whole.
				loadMUPDailySchedule(syncSchedule, xe);
			}
		}

		private void loadMUPDailySchedule(MUPSyncSchedule mupSyncSchedule, XmlElement dailyScheduleElement)
		{
			XmlNodeList dayOfWeekSchedule = dailyScheduleElement.ChildNodes;
			// DailySchedule needs at least seven children, each with at least 24 children. Extra
			// children are ignored. For example, six day elements throw "Daily Schedule contains
			// only 6 elements".
			if (dayOfWeekSchedule.Count < 7)
				throw new Exception(String.Format("Daily Schedule contains only {0} elements", dayOfWeekSchedule.Count));

			XmlNodeList hourOfDaySchedule;
			System.Boolean[][] dailyHourSchedule = new Boolean[7][];

			// Days are positional: child 0 fills index 0, and so on. Child names are never
			// checked.
			for(int day = 0; day < 7; day++) 
			{
				hourOfDaySchedule = dayOfWeekSchedule[day].ChildNodes;
				if (hourOfDaySchedule.Count < 24)
					throw new Exception(String.Format("Hourly schedule for day #{0} contains only {1} elements", day, hourOfDaySchedule.Count));

				dailyHourSchedule[day] = new Boolean[24];

				for(int hour = 0; hour < 24; hour++) 
				{
					// Each hour cell must hold text that Convert.ToBoolean accepts, or
					// FormatException stops the load.
					dailyHourSchedule[day][hour] = Convert.ToBoolean(hourOfDaySchedule[hour].InnerText);
				}
			}
			// The grid is assigned only after all 168 cells have parsed, so a failure leaves the
			// previous schedule in place.
			mupSyncSchedule.DailySchedule = dailyHourSchedule;
		}


		private void loadEmailSettings(EMailSettings emailSettings, XmlElement emailSettingsElement)
		{
			XmlElement xe;

			// SmtpServer
			xe = (XmlElement)emailSettingsElement["SmtpServer"];
			if (xe != null)
			{
				emailSettings.SmtpServer = xe.InnerText;
			}


			// SmtpPort
			xe = (XmlElement)emailSettingsElement["SmtpPort"];
			if (xe != null)
			{
				// SmtpPort is stored as text, not parsed as a number.
				emailSettings.SmtpPort = xe.InnerText;
			}


			// EmailUsername
			xe = (XmlElement)emailSettingsElement["EmailUsername"];
			if (xe != null)
			{
				emailSettings.EmailUsername = xe.InnerText;
			}


			// EmailPassword
			xe = (XmlElement)emailSettingsElement["EmailPassword"];
			if (xe != null)
			{
				emailSettings.EmailPassword = createPassword(xe);
			}


			// SentFromName
			xe = (XmlElement)emailSettingsElement["SentFromName"];
			if (xe != null)
			{
				emailSettings.SentFromName = xe.InnerText;
			}


			// SentFromEMail
			xe = (XmlElement)emailSettingsElement["SentFromEMail"];
			if (xe != null)
			{
				emailSettings.SentFromEMail = xe.InnerText;
			}


			// AuthenticationMode
			xe = (XmlElement)emailSettingsElement["AuthenticationMode"];
			if (xe != null)
			{
				SMTPAuthenticationMode mode = SMTPAuthenticationMode.Anonymous;
				// Only exact "Login" or "Cleartext" select those modes. Any other text present
				// selects Anonymous.
				if (xe.InnerText.Equals(SMTPAuthenticationMode.Login.ToString()))
					mode = SMTPAuthenticationMode.Login;
				else 
				{
					if (xe.InnerText.Equals(SMTPAuthenticationMode.Cleartext.ToString()))
						mode = SMTPAuthenticationMode.Cleartext;
					else
						mode = SMTPAuthenticationMode.Anonymous;
				}

				emailSettings.AuthenticationMode = mode;
			}
		}



		private void loadErrorAlertsSettings(EMailErrorAlerts errorAlerts, XmlElement errorElement)
		{
			XmlElement xe;

			// SendAlerts
			xe = (XmlElement)errorElement["SendAlerts"];
			if (xe != null)
			{
				errorAlerts.SendAlerts = Convert.ToBoolean(xe.InnerText);
			}



			// SendToList
			xe = (XmlElement)errorElement["SendToList"];
			if (xe != null)
			{
				// The recipient list is replaced only when a SendToList element exists.
				loadSendToList(errorAlerts, xe);
			}


			// AttachLogFiles
			xe = (XmlElement)errorElement["AttachLogFiles"];
			if (xe != null)
			{
				errorAlerts.AttachLogFiles = Convert.ToBoolean(xe.InnerText);
			}


			// MaxLogFilesSize
			xe = (XmlElement)errorElement["MaxLogFilesSize"];
			if (xe != null)
			{
				// MaxLogFilesSize is parsed as Int16.
				errorAlerts.MaxLogFilesSize = Convert.ToInt16(xe.InnerText);
			}
		}




		private void loadStatusAlertsSettings(EMailStatusAlerts statusAlerts, XmlElement statusElement)
		{
			XmlElement xe;

			// SendAlerts
			xe = (XmlElement)statusElement["SendAlerts"];
			if (xe != null)
			{
				statusAlerts.SendAlerts = Convert.ToBoolean(xe.InnerText);
			}



			// SendToList
			xe = (XmlElement)statusElement["SendToList"];
			if (xe != null)
			{
				loadSendToList(statusAlerts, xe);
			}




			// SendStatusFrequency
			xe = (XmlElement)statusElement["SendStatusFrequency"];
			if (xe != null)
			{
				// Frequency and time are both 16-bit values.
				statusAlerts.SendStatusFrequency = Convert.ToInt16(xe.InnerText);
			}

			// TimeToSendStatus
			xe = (XmlElement)statusElement["TimeToSendStatus"];
			if (xe != null)
			{
				statusAlerts.TimeToSendStatus = Convert.ToInt16(xe.InnerText);
			}

			// LastTimeStatusAlertSent
			xe = (XmlElement)statusElement["LastTimeStatusAlertSent"];
			if (xe != null)
			{
				// The last-sent time is parsed with the current culture.
				statusAlerts.LastTimeStatusAlertSent = Convert.ToDateTime(xe.InnerText);
			}
		}


		private void loadUpgradeAlertsSettings(EMailUpgradeAlerts upgradeAlerts, XmlElement statusElement)
		{
			XmlElement xe;

			// SendAlerts
			xe = (XmlElement)statusElement["SendAlerts"];
			if (xe != null)
			{
				upgradeAlerts.SendAlerts = Convert.ToBoolean(xe.InnerText);
			}

			// SendToList
			xe = (XmlElement)statusElement["SendToList"];
			if (xe != null)
			{
				// Upgrade alerts read only SendAlerts and the recipient list.
				loadSendToList(upgradeAlerts, xe);
			}
		}



		private void loadSendToList(EMailAlerts emailAlert, XmlElement xe)
		{
			ArrayList sendToList = new ArrayList();
			
			// go over all address nodes
			XmlNodeList addressNodes = xe.ChildNodes;

			foreach(XmlNode addressNode in addressNodes)
			{
				// Children with empty text are skipped, so a blank address never reaches the list.
				if (addressNode.InnerText != null && addressNode.InnerText.Length > 0)
				{
                    sendToList.Add(addressNode.InnerText);
				}
			}
			// The recipient array is replaced, not appended to. An element with only blank
			// children gives a zero-length array.
			emailAlert.SendToList = (string[])sendToList.ToArray(typeof(string));
		}

		// -------------------------------------------------------------
		// load PELTERIASecurity
		// -------------------------------------------------------------

		private void loadPELTERIASecuritySettings(PELTERIASecurity securitySettings, XmlElement securitySettingsElement)
		{
			XmlElement xe;

			// DisableAfter
			xe = (XmlElement)securitySettingsElement["DisableAfter"];
			if (xe != null)
			{
				// DisableAfter and LockAfter are Int16 values.
				securitySettings.DisableAfter = Convert.ToInt16(xe.InnerText);
			}


			// LockAfter
			xe = (XmlElement)securitySettingsElement["LockAfter"];
			if (xe != null)
			{
				securitySettings.LockAfter = Convert.ToInt16(xe.InnerText);
			}


			// WipeData
			xe = (XmlElement)securitySettingsElement["WipeData"];
			if (xe != null)
			{
				securitySettings.WipeData = Convert.ToBoolean(xe.InnerText);
			}
		}

		#endregion


		private Password createPassword(XmlElement xe)
		{
			// When an EncryptedText child exists, its text is stored as the encrypted value on a
			// Password built from "", and any other content of the element is ignored. Otherwise
			// the element's whole text goes to the Password constructor.
			Password psw = new Password("");
			if (xe["EncryptedText"] != null)
				psw.EncryptedText = xe["EncryptedText"].InnerText;
			else 
				psw = new Password(xe.InnerText);

			return psw;
		}
	}
}
