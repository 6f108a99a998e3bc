/*
 * Holds the plugin's configuration and stores it as XML, in settings.pelteria or review.pelteria
 * in the install directory, using XmlSerializer. The configuration is a list of per-database
 * settings, the app settings, the plugin mode, the version and the last sync time. Loading goes
 * through loadConfigurationFromXML, which falls back to settings.pelteria.bkp, while
 * GetConfiguration and loadProfile build a new instance from registry values. The UI saves through
 * SaveConfigurationFromUI and the SE side through SaveConfigurationFromSE. Before writing,
 * ConflictExist compares the file's write time with m_settingsLoadedTime, and if the file has
 * changed on disk, updateUIConfigManagerFromSE merges the SE sync results into the UI copy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.DBManager;
using System.Xml.Serialization;
using System.Diagnostics;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Shared.Exceptions;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.ConfigurationManager
{
	/// <summary>
	/// XmlSerializer writes the whole instance, so the public parameterless constructor and the
	/// public read/write properties decide what goes into the file; private static members such as
	/// the file names and the secondary-contacts flag are not written.
	/// </summary>
	public class ConfigurationMgr : IDisposable
	{
		//fields
		#region private fields and corresponding properties
		private HHCDBSettings[] m_dbSettingsList;
		/// <summary>
		/// Created on first read of AppSettings, and the kind created depends on PluginMode.
		/// </summary>
		private PELTERIAAppSettings m_appSettings;
		private PELTERIAPluginMode m_pelteriaMode;
		private string m_pluginVersion;
		/// <summary>
		/// IsMUPSyncScheduled compares this with the clock, and the merge in
		/// updateUIConfigManagerFromSE copies it from the SE instance.
		/// </summary>
		private DateTime m_lastTimeSynced;
		/// <summary>
		/// Both static paths are computed on first use and then reused for the life of the process.
		/// </summary>
		private static string m_settingsFileName;
		private static string m_reviewSettingsFileName;
		#endregion

		/// <summary>
		/// XmlSerializer needs this to build an instance while loading; the mode keeps its enum
		/// default until the serialized value is set.
		/// </summary>
		public ConfigurationMgr()
		{
		}

		/// <summary>
		/// Reached only through Create.
		/// </summary>
		private ConfigurationMgr(PELTERIAPluginMode pelteriaMode, string version)
		{
			m_pelteriaMode = pelteriaMode;
			m_pluginVersion = version;
		}

		#region public properties
		public HHCDBSettings[] DBSettingsList
		{
			get
			{
				// A null list becomes an empty array, so the Length loops in
				// updateUIConfigManagerFromSE run zero times instead of failing; a null assigned
				// through the setter is replaced again on the next read.
				if (m_dbSettingsList == null)
				{
					m_dbSettingsList = new HHCDBSettings[0];
				}
				return m_dbSettingsList;
			}
			set
			{
				m_dbSettingsList = value;
			}
		}
		
		/// <summary>
		/// Tells the serializer that the value is a PELTERIAAppSettingsMUP, so the derived object
		/// round-trips under this base-typed property.
		/// </summary>
		[XmlElement(Type = typeof(PELTERIAAppSettingsMUP))]
		public PELTERIAAppSettings AppSettings
		{
			get
			{
				// For MUP an empty MUP settings object is created. For MaxFocus nothing is created
				// and null is returned. Any other mode throws.
				if (m_appSettings == null)
				{
					if (PluginMode == PELTERIAPluginMode.MUP)
					{
						m_appSettings = new PELTERIAAppSettingsMUP();
					}
					else
					{
						if (PluginMode != PELTERIAPluginMode.MaxFocus)
						{
							throw new Exception(string.Format("Unsupported plugin type! " +
								"Parameter pluginMode:{0} !", PluginMode));
						}
					}
				}
				return m_appSettings;
			}
			set
			{
				m_appSettings = value;
			}
		}

		[XmlIgnore]
		private static string SettingsFileName
		{
			get
			{
				if (m_settingsFileName == null || m_settingsFileName.Equals(""))
				{
					// The install directory is joined with no separator added, so the returned
					// directory string has to end with one for the file to land inside it.
					m_settingsFileName = GlobalUtils.getInstallDir() + "settings.pelteria";
				}
				return m_settingsFileName;
			}
		}

		private static string ReviewSettingsFileName
		{
			get
			{
				if (m_reviewSettingsFileName == null || m_reviewSettingsFileName.Equals(""))
				{
					// Built the same way as SettingsFileName; only the review save and the review
					// load use this path.
					m_reviewSettingsFileName = GlobalUtils.getInstallDir() + "review.pelteria";
				}
				return m_reviewSettingsFileName;
			}
		}

		public static string GetSettingsFileName()
		{
			return SettingsFileName;
		}

		public PELTERIAPluginMode PluginMode
		{
			get
			{
				return m_pelteriaMode;
			}
			set
			{
				m_pelteriaMode = value;
			}
		}

		public string PluginVersion
		{
			get
			{
				return m_pluginVersion;
			}
			set
			{
				m_pluginVersion = value;
			}
		}
		public DateTime LastTimeSynced
		{
			get
			{
				return m_lastTimeSynced;
			}
			set
			{
				m_lastTimeSynced = value;
			}
		}

		/// <summary>
		/// Starts true, and no code in this class assigns it, so IsSyncSecondaryContactsEnabled
		/// returns true.
		/// </summary>
		private static bool m_syncSecondaryContactsEnabled = true;
		private static bool SyncSecondaryContactsEnabled
		{
			get
			{
				return m_syncSecondaryContactsEnabled;
			}
			set
			{
				m_syncSecondaryContactsEnabled = value;
			}
		}
		#region event stuff
		/// <summary>
		/// Raised by OnConfigurationSaved after either save path has written the file, with
		/// arguments that say which side saved and whether review mode was used.
		/// </summary>
		public event DelegateConfigurationSaved ConfigurationSaved;
		#endregion

		#endregion

		#region public methods
		/// <summary>
		/// Determines whether sync of the secondary contacts is enabled.
		/// </summary>
		public static bool IsSyncSecondaryContactsEnabled()
		{
			return SyncSecondaryContactsEnabled;
		}

		/// <summary>
		/// Determines whether this instance if synchronization is scheduled.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance is synchronization is scheduled; otherwise, <c>false</c>.
		/// </returns>
		public bool IsMUPSyncScheduled()
		{
			// Two gates apply: enough whole minutes must have passed since LastTimeSynced, and the
			// schedule cell for the current weekday and hour must be true.
			DateTime now = DateTime.Now;

			
			int timeSpan = GetMinutesBetweenSync();
			PELTERIAAppSettingsMUP muppluginsettings = (PELTERIAAppSettingsMUP)AppSettings;
			int totalHours;
			int totalMins;
			TimeSpan diff = now - LastTimeSynced;
			// Seconds are dropped. For example, 1 day 2 h 30 min 45 s gives 26 hours and 1590
			// minutes, which passes an interval of 90 minutes.
			totalHours = (diff.Days * 24) + diff.Hours;
			totalMins = (totalHours * 60) + diff.Minutes;
			if (totalMins >= timeSpan)
			{
				// DayOfWeek runs from Sunday = 0 to Saturday = 6, and Hour runs from 0 to 23, so
				// DailySchedule is read as seven rows of 24 hourly flags, Sunday first.
				int dayofweek = (int)now.DayOfWeek;
				int hourofday = now.Hour;


				return muppluginsettings.SyncSchedule.DailySchedule[dayofweek][hourofday];
			}
			return false;
		}

		/// <summary>
		/// Turns the schedule's hours and minutes into one interval; for example, Hours 2 and
		/// Minutes 15 give 135 minutes.
		/// </summary>
		public int GetMinutesBetweenSync()
		{
			PELTERIAAppSettingsMUP muppluginsettings = (PELTERIAAppSettingsMUP)AppSettings;

			int hour = muppluginsettings.SyncSchedule.Hours;
			int min = muppluginsettings.SyncSchedule.Minutes;
			int timeSpan = (hour * 60) + min;
			return timeSpan;
		}

	
		/// <summary>
		/// The frequency is counted in days. For example, a frequency of 1 gives 24 h, which is
		/// 86,400,000 ms, and this is compared with the time since LastTimeStatusAlertSent,
		/// truncated to whole seconds.
		/// </summary>
		public bool IsMUPStatusAlertScheduled()
		{
			PELTERIAAppSettingsMUP muppluginsettings = (PELTERIAAppSettingsMUP)AppSettings;
			if (!muppluginsettings.StatusAlerts.SendAlerts)
				return false;
			//Get how often we senda status alert
			int freq = muppluginsettings.StatusAlerts.SendStatusFrequency;
			//convert to hours
			int usefreq =  (freq * 24);
			//Convert hours
			int tomilliseconds = usefreq * 60 * 60 * 1000;

			TimeSpan diff;
			DateTime now = DateTime.Now;

			int totalHours;
			long totalMins;

			long totalSecs;
			long totalMlSecs;

			diff = now  - muppluginsettings.StatusAlerts.LastTimeStatusAlertSent;
			// Now that its been changed to allow 30 minute intervals, we must factor the minutes into the calc time otherwise it doesn't calculate correctly
			totalHours = (diff.Days * 24) + diff.Hours;
			// The 60L literal makes the rest of the elapsed-time sum use long arithmetic.
			totalMins = (totalHours * 60L) + diff.Minutes;

			totalSecs = (totalMins * 60) + diff.Seconds;

			totalMlSecs = totalSecs * 1000;
			if (totalMlSecs >= tomilliseconds)
			{
				// After the interval has passed, the alert also waits until the clock hour reaches
				// TimeToSendStatus. With 9, for example, it is due on the first check from 09:00
				// until midnight, and otherwise on the next day.
				if (DateTime.Now.Hour >= muppluginsettings.StatusAlerts.TimeToSendStatus)
				{
					return true;
				}
				return false;
			}
			return false;
		}
        #endregion

        /// <summary>
        /// Dispose only drops the references to the settings; this class declares no finalizer and
        /// holds no unmanaged handles.
        /// </summary>
        public void Dispose()
        {
            releaseResources();
            GC.SuppressFinalize(this);
        }

		#region private methods
		private void releaseResources()
		{
			m_dbSettingsList = null;
			m_appSettings = null;
		}

        /// <summary>
        /// Set when an instance is built, including by deserialization, and again after every save;
        /// ConflictExist treats any later write to the file as a change made by someone else.
        /// </summary>
        private DateTime m_settingsLoadedTime = DateTime.Now;

		private void OnConfigurationSaved(ConfigurationSavedArgs e)
		{
			if (ConfigurationSaved != null)
			{
				ConfigurationSaved(this, e);
			}
		}


        private bool ConflictExist()
        {
            // Only the main settings file is checked; the review file is never compared.
            FileInfo fileInfo = new FileInfo(ConfigurationMgr.SettingsFileName);

            if (fileInfo.Exists)
            {
                if (fileInfo.LastWriteTime.CompareTo(m_settingsLoadedTime) > 0)
                {
                    return true;
                }
            }
            return false;
        }

		public void SaveConfigurationFromUI(bool isReviewMode)
		{
			try
			{
                // On a conflict, the file on disk plays the SE role. Because every flag is false,
                // only counters, timestamps and SyncStatus are taken from it, and the UI's own
                // user choices stay as they are.
                if (ConflictExist())
                {
                    ConfigurationMgr seConfigMgr = loadConfigurationFromXML(false);
                    updateUIConfigManagerFromSE(seConfigMgr, this, false, false, false, PELTERIAPlusType.SiberPELTERIAPlus, false);
                }
				SaveConfigurationToXML(isReviewMode);
				OnConfigurationSaved(new ConfigurationSavedArgs(ConfigurationSavedBy.UI, isReviewMode));
			}
			catch (Exception ex)
			{
				// Any failure, including a failed write, comes back as
				// InvalidConfigurationException that carries only the original message.
				throw new InvalidConfigurationException(ex.Message);
			}
		}

        /// <summary>
        /// This runs the merge the other way: this instance supplies the SE data, the copy loaded
        /// from disk is updated with it, and that copy is written, so edits the UI made on disk
        /// survive. With no conflict and no flags set, this instance is written directly.
        /// </summary>
        public void SaveConfigurationFromSE(bool isUserAccountTypeChanged, bool isSecurityPurchasedChanged, PELTERIAPlusType pelteriaPlusType, bool isSetForSendAllDataChanged)
        {
            try
            {
                if (ConflictExist() || isUserAccountTypeChanged || isSecurityPurchasedChanged || isSetForSendAllDataChanged)
                {
                    ConfigurationMgr uiConfigMgr = loadConfigurationFromXML(false);
                    updateUIConfigManagerFromSE(this, uiConfigMgr, true, isUserAccountTypeChanged, isSecurityPurchasedChanged, pelteriaPlusType, isSetForSendAllDataChanged);
                    
                    // this save must be with the false value since we do not use review mode from SE
                    uiConfigMgr.SaveConfigurationToXML(false);
                }
                else
                {
                    SaveConfigurationToXML(false);
                }
                OnConfigurationSaved(new ConfigurationSavedArgs(ConfigurationSavedBy.SE, false));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Databases are matched by DatabaseFileName and users by Equals. Only matched pairs are
        /// changed, SE entries with no UI match are ignored, and UI-only entries stay as they are.
        /// </summary>
        private void updateUIConfigManagerFromSE(ConfigurationMgr seConfigMgr, ConfigurationMgr uiConfigMgr, bool updateUserRequestFromUI, bool isUserAccountTypeChanged, bool isSecurityPurchasedChanged, PELTERIAPlusType pelteriaPlusType, bool isSetForSendAllDataChanged)
        {
            PELTERIAAppSettingsMUP seAppSettings = (PELTERIAAppSettingsMUP)seConfigMgr.AppSettings;
            HHCDBSettings seDbSettings;
            PELTERIAUser seUser;
            SyncStatus seSyncStatus;
            SyncConfig seSyncConfig;

            HHCDBSettings uiDbSettings;
            PELTERIAUser uiUser;
            int i, j, k, l;

            for (i = 0; i < seConfigMgr.DBSettingsList.Length; i++)
            {
                seDbSettings = seConfigMgr.DBSettingsList[i];
                seSyncConfig = seDbSettings.SyncConfig;
                seSyncStatus = seDbSettings.SyncStatus;

                for (j = 0; j < uiConfigMgr.DBSettingsList.Length; j++)
                {
                    uiDbSettings = uiConfigMgr.DBSettingsList[j];

                    if (uiDbSettings.DatabaseFileName.Equals(seDbSettings.DatabaseFileName))
                    {
                        uiDbSettings.SyncConfig.LastTimeConfigSync = seSyncConfig.LastTimeConfigSync;
                        uiDbSettings.SyncStatus = seSyncStatus;

                        for (k = 0; k < uiDbSettings.UserList.Length; k++)
                        {
                            uiUser = uiDbSettings.UserList[k];
                            for (l = 0; l < seDbSettings.UserList.Length; l++)
                            {
                                seUser = seDbSettings.UserList[l];
                                if (uiUser.Equals(seUser))
                                {

                                    uiUser.LastTimeSync = seUser.LastTimeSync;
                                    uiUser.LastTimeDataReceived = seUser.LastTimeDataReceived;
                                    // This is true only on the SE save path, where the SE side
                                    // owns the send-all-data request; on the UI path the UI keeps
                                    // its own value.
                                    if (updateUserRequestFromUI)
                                    {
                                        uiUser.IsSetForSendAllData = seUser.IsSetForSendAllData;
                                    }
                                    uiUser.ContactsSent = seUser.ContactsSent;
                                    uiUser.ContactsReceived = seUser.ContactsReceived;
                                    uiUser.ActivitiesSent = seUser.ActivitiesSent;
                                    uiUser.ActivitiesReceived = seUser.ActivitiesReceived;
                                    uiUser.NHSent = seUser.NHSent;
                                    uiUser.NHReceived = seUser.NHReceived;
                                    uiUser.LastTimeConfigSync = seUser.LastTimeConfigSync;
                                    uiUser.IsConfigSent = seUser.IsConfigSent;
                                    uiUser.IsSyncingScopeChanged = seUser.IsSyncingScopeChanged;

                                    // A changed account type brings the whole permission and scope
                                    // set from SE, not just the account name.
                                    if (isUserAccountTypeChanged)
                                    {
                                        uiUser.AccountTypeName = seUser.AccountTypeName;
                                        uiUser.UseProfile = seUser.UseProfile;
                                        uiUser.OneWaySync = seUser.OneWaySync;
                                        uiUser.AllowExport = seUser.AllowExport;
                                        uiUser.AllowImport = seUser.AllowImport;
                                        uiUser.AllowCalendarExport = seUser.AllowCalendarExport;
                                        uiUser.SyncActivities = seUser.SyncActivities;
                                        uiUser.SyncSecondaryContacts = seUser.SyncSecondaryContacts;
                                        uiUser.IsSyncingScopeChanged = seUser.IsSyncingScopeChanged;
                                        uiUser.IsOneWaySyncChanged = seUser.IsOneWaySyncChanged;
                                        uiUser.IsAllowExportChanged = seUser.IsAllowExportChanged;
                                        uiUser.IsAllowImportChanged = seUser.IsAllowImportChanged;
                                        uiUser.IsAllowCalendarExportChanged = seUser.IsAllowCalendarExportChanged;
                                        uiUser.IsAllowSendAllDataChanged = seUser.IsAllowSendAllDataChanged;
                                        uiUser.IsConfigSent = seUser.IsConfigSent;
                                        uiUser.NumberNToSync = seUser.NumberNToSync;
                                        uiUser.NumberHToSync = seUser.NumberHToSync;
                                        uiUser.PELTERIAPlusType = seUser.PELTERIAPlusType;
                                        uiUser.SyncOpportunities = seUser.SyncOpportunities;
                                    }

                                    // The purchase and send-all-data flags are copied only when
                                    // the caller reports that they changed.
                                    if (isSecurityPurchasedChanged)
                                    {
                                        uiUser.SecurityPurchased = seUser.SecurityPurchased;
                                    }
                                    if (isSetForSendAllDataChanged)
                                    {
                                        uiUser.IsSetForSendAllData = seUser.IsSetForSendAllData;
                                    }
                                       
                                }
                            }
                        }
                    }
                }
            }
            
            // Of the top-level settings, only the last sync time and the last status alert time
            // are taken from SE; every other UI app setting is kept.
            uiConfigMgr.LastTimeSynced = seConfigMgr.LastTimeSynced;
            PELTERIAAppSettingsMUP uiAppSettings = (PELTERIAAppSettingsMUP)uiConfigMgr.AppSettings;
            //save only what was done from SE
            uiAppSettings.StatusAlerts.LastTimeStatusAlertSent = seAppSettings.StatusAlerts.LastTimeStatusAlertSent;
        }

		private bool SaveConfigurationToXML(bool isReviewMode)
		{
			string fileName = "";
			if (isReviewMode)
			{
				fileName = ReviewSettingsFileName;
			}
			else
			{
				fileName = SettingsFileName;
			}
			// The review flag only picks the target path; the write itself is the same for both
			// files.
			return (SaveConfigurationToXML(fileName));
		}

        public bool SaveConfigurationToXML(string fullFileName)
        {
            // The result starts true and is set false only in the catch block, which lets the
            // finally block choose between deleting the copy and restoring it.
            bool result = true;
            XmlSerializer xmlSerializer = null;
            DirectoryInfo di;
            FileInfo fi;
            string settingsCopy = "";
            try
            {
                fi = new FileInfo(fullFileName);
                di = fi.Directory;
                // Creates the target folder on first save, so the directory is not required to
                // exist beforehand.
                if (!di.Exists)
                {
                    //create installation directory
                    di.Create();
                }

                // Only a file over 8600 bytes is copied before it is overwritten. The copy is
                // named from the file name and the current time; for example settings.pelteria saved at
                // 14:05:09 on 3 March 2011 gives "settings-030311_140509..pelteria", because
                // FileInfo.Extension already starts with a dot. The copy lands in the current
                // working directory, as the name has no folder.
                if (File.Exists(fullFileName) && fi.Length > 8600)
                {
					String copyFileName = Path.GetFileNameWithoutExtension(fullFileName)+"-"+DateTime.Now.ToString("ddMMyy_HHmmss")+"."+ fi.Extension;
                    settingsCopy = CopySettingsFile(fullFileName, copyFileName);
                }
                xmlSerializer = new XmlSerializer(typeof(ConfigurationMgr));
                // The writer truncates the file (append is false) and retries while the file is
                // locked; see createStreamWriter.
                StreamWriter sw =  createStreamWriter(fullFileName);
                using (sw)
                {
                    xmlSerializer.Serialize(sw, this);
                }
            }
            catch (Exception ex)
            {
                result = false;
                // The failure is logged and then rethrown; the finally block still runs first and
                // restores the copy.
                GlobalUtils.WriteToApplicationLog("Saving configuration file failed. Exception is:" + ex.Message,
                    EventLogEntryType.Error);
                throw ex;
            }
            finally
            {
                if (xmlSerializer != null)
                {
                    xmlSerializer = null;
                }
                // After a good write the timed copy is deleted. After a failed write it is copied
                // back over the target, replacing whatever the failed write left there. When no
                // copy was made, settingsCopy is empty and both helpers treat it as a missing file.
                if (result)
                {
                    RemoveSettingsFileCopy(settingsCopy);
                }
                else
                {
                    CopySettingsFile(settingsCopy, fullFileName);
                }
                // This is reset even after a failed write, so the process's own write is never
                // reported as a conflict by the next ConflictExist.
                m_settingsLoadedTime = DateTime.Now;
            }

            return result;
        }
        
        /// <summary>
        /// Returns the destination name on success. It returns an empty string when the source is
        /// missing or the copy fails, and only logs a warning, so callers can pass the result
        /// straight to RemoveSettingsFileCopy or back here.
        /// </summary>
        private string CopySettingsFile(string startFileName, string destFileName)
        {
            try
            {
                if (!File.Exists(startFileName))
                {
                    return "";
                }
                FileInfo fi = new FileInfo(startFileName);
                // Overwrite is true, which lets a restore replace a partly written target.
                fi.CopyTo(destFileName, true);
                return destFileName;
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog(string.Format("Failed to create copy {0} from file {1}. Description of the error is:{2}",
                    startFileName, destFileName, ex.Message), EventLogEntryType.Warning);
                
                return "";
            }
        }

        private void RemoveSettingsFileCopy(string fullFileName)
        {
            try
            {
                // Delete failures are only logged, so cleanup inside the finally block never
                // replaces the result of the save.
                if (File.Exists(fullFileName))
                {
                    File.Delete(fullFileName);
                }
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog(
                    string.Format("Failed to remove temporary copy {0}. Description of the error is:{1}", fullFileName, ex.Message),
                    EventLogEntryType.Warning);
            }
        }

        private StreamWriter createStreamWriter(string fullFileName)
        {
            StreamWriter retVal = null;
            bool created = false;

            int count = 0;
            // Each failed open adds one to count and the writer throws once count passes 17, so
            // there are 18 attempts with 17 pauses of 500 ms, about 8.5 s in total.
            while (!created)
            {
                try
                {
                    retVal = new StreamWriter(fullFileName, false, Encoding.UTF8);
                    created = true;
                }
                catch (Exception ex)
                {
                    count++;
                    if (count > 17)
                        throw ex;

                    Thread.Sleep(500);
                }
            }

            return retVal;
        }


        #endregion


        #region public static methods
        /// <summary>
        /// This is the only way to reach the private constructor, which sets mode and version and
        /// leaves AppSettings to be created on first read.
        /// </summary>
        public static ConfigurationMgr Create(PELTERIAPluginMode pelteriaMode, string pluginVersion)
		{
        	ConfigurationMgr retVal = null;
			retVal = new ConfigurationMgr(pelteriaMode, pluginVersion);
			return retVal;
		}

		public static ConfigurationMgr loadConfigurationFromXML(bool isReviewMode)
		{
			string fileName = "";
			// The flag only picks the path, main file or review file, before loading.
			if (!isReviewMode)
			{
				fileName = SettingsFileName;
			}
			else
			{
				fileName = ReviewSettingsFileName;
			}

			return (loadConfigurationFromXML(fileName));
		}

        /// <summary>
        /// Files over 8600 bytes are loaded and then copied over settings.pelteria.bkp; smaller files
        /// are loaded but never become the backup. When the file is missing, or loading throws, the
        /// backup is loaded instead. If no backup exists either, a missing file ends in
        /// ConfigurationFileNotFoundException and a failed read ends in
        /// ConfigurationLoadingFailedException.
        /// </summary>
        public static ConfigurationMgr loadConfigurationFromXML(string fullFileName)
        {
            ConfigurationMgr cm = null;
            XmlSerializer xmlSerializer = null;
            StreamReader sr;
            FileInfo fi = new FileInfo(fullFileName);
            // The backup path is fixed to the main settings name, so loading a large review file
            // also overwrites settings.pelteria.bkp.
            string backUpCopyName = GlobalUtils.getInstallDir() + "settings.pelteria.bkp";
            try
            {

                if (File.Exists(fullFileName) && fi.Length > 8600)
                {
                    xmlSerializer = new XmlSerializer(typeof(ConfigurationMgr));
                    sr = new StreamReader(fullFileName, Encoding.UTF8);
                    using (sr)
                    {
                        cm = (ConfigurationMgr)xmlSerializer.Deserialize(sr);
                    }
                    // The copy is skipped when the backup itself is being loaded, so the file is
                    // never copied onto itself.
                    if (!fullFileName.Equals(backUpCopyName))
                    {
                        File.Copy(fullFileName, backUpCopyName, true);
                    }
                }
                else
                {
                    if (File.Exists(fullFileName) && fi.Length <= 8600)
                    {
                        xmlSerializer = new XmlSerializer(typeof(ConfigurationMgr));
                        sr = new StreamReader(fullFileName, Encoding.UTF8);
                        using (sr)
                        {
                            cm = (ConfigurationMgr)xmlSerializer.Deserialize(sr);
                        }
                    }
                    else
                    {
                        try
                        {
                            if (File.Exists(backUpCopyName))
                            {
                                // Recursing with the backup name means that if the backup fails,
                                // the outer catch sees the backup name and throws instead of
                                // recursing again.
                                cm = loadConfigurationFromXML(backUpCopyName);
                                GlobalUtils.WriteToApplicationLog(
                                    "Loading - Configuration file doesn't exist - file is restored from backup copy. ",
                                    EventLogEntryType.Warning);
                            }
                        }
                        catch (Exception ex)
                        {
                            string errorDesc = GlobalUtils.GetInnerExceptions(ex);
                            throw new ConfigurationLoadingFailedException(errorDesc);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                try
                {
                    // After a read error the backup is tried once; when the failing file is the
                    // backup, or there is no backup, the error is rethrown as
                    // ConfigurationLoadingFailedException.
                    if (!fullFileName.Equals(backUpCopyName) && File.Exists(backUpCopyName))
                    {
                        cm = loadConfigurationFromXML(backUpCopyName);
                        GlobalUtils.WriteToApplicationLog(
                            "Loading Configuration file failed - file is corrupted and restored from backup copy. Exception is:" +
                            ex.Message, EventLogEntryType.Warning);
                    }
                    else
                    {
                        throw new ConfigurationLoadingFailedException(GlobalUtils.GetInnerExceptions(ex));
                    }
                }
                catch (Exception exc)
                {
                    string errorDesc = GlobalUtils.GetInnerExceptions(exc);
                    throw new ConfigurationLoadingFailedException(errorDesc);
                }
            }
            finally
            {
                if (xmlSerializer != null)
                {
                    xmlSerializer = null;
                }
            }

            // cm is still null only when neither the requested file nor the backup existed.
            if (cm == null)
            {
                throw new ConfigurationFileNotFoundException("Configuration file does not exist.");
            }
            return cm;
        }


        public static ConfigurationMgr GetConfiguration()
        {
            ConfigurationMgr configMgr = null;         
            // When the file exists, the registry is not read; mode and version come from the file.
            if (File.Exists(SettingsFileName))
            {
                configMgr = loadConfigurationFromXML(SettingsFileName);
            }
            else
            {
                //if this fails, _PELTERIA key must exist.
                string pluginVersion = (string)GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "Version");
                object objPELTERIAMode = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "PELTERIAMode");

                // Only the MUP code maps to MUP; every other registry value becomes MaxFocus.
                int modeCode = Convert.ToInt16(objPELTERIAMode);
                PELTERIAPluginMode pelteriaMode;
                if (modeCode == (int)PELTERIAPluginMode.MUP)
                {
                    pelteriaMode = PELTERIAPluginMode.MUP;
                }
                else
                {
                    pelteriaMode = PELTERIAPluginMode.MaxFocus; //this value is not supported!!!
                }
                configMgr = ConfigurationMgr.Create(pelteriaMode, pluginVersion);
            }

            return configMgr;
        }

        /// <summary>
        /// Always builds a new instance from the registry, then lets ProfileLoader fill it from the
        /// given file; settings.pelteria is not read.
        /// </summary>
        public static ConfigurationMgr loadProfile(string fullFileName)
        {
            string pluginVersion = (string)GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "Version");
            object objPELTERIAMode = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "PELTERIAMode");

            int modeCode = Convert.ToInt16(objPELTERIAMode);
            PELTERIAPluginMode pelteriaMode;
            if (modeCode == (int)PELTERIAPluginMode.MUP)
            {
                pelteriaMode = PELTERIAPluginMode.MUP;
            }
            else
            {
                pelteriaMode = PELTERIAPluginMode.MaxFocus; //this value is not supported!!!
            }
            ConfigurationMgr configMgr = ConfigurationMgr.Create(pelteriaMode, pluginVersion);
            ProfileLoader profileLoader = new ProfileLoader();
            profileLoader.loadProfile(configMgr, fullFileName);
            return configMgr;
        }

		#endregion




	}
}
