using System;
using System.Reflection;
using System.Xml.Serialization;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.ConfigurationManager.MUP;

namespace Norreren.PELTERIA.ConfigurationManager
{
    /// <summary>
    /// Sync configuration of one database: the handheld schedule and when the configuration was
    /// last saved and last sent. It turns the console's field mappings into the field lists of a
    /// user or profile, and builds the configuration data that goes to the PELTERIA server.
    /// </summary>
    [XmlInclude(typeof(SyncConfigMUP))]
    public class SyncConfig
    {
        public string PluginName = "";
        public DateTime LastTimeConfigSync;
        public DateTime LastTimeConfigSaved;
        public HHSyncSchedule HHSyncSchedule = new HHSyncSchedule();

        public static string GetPluginVersion()
        {
            object version = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "Version");
            return version == null ? "" : version.ToString();
        }

        /// <summary>Version of the loaded ACT! framework assembly, "" when none is loaded.</summary>
        public static string GetActVersion()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name.Equals("Act.Framework"))
                    return assembly.GetName().Version.ToString();
            }
            return "";
        }

        public static string GetOSName()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// Applies the console's mapping to the filter's field list. A filter without a mapping
        /// (null list, e.g. after a profile load) keeps its fields.
        /// </summary>
        public void setFieldInfoList(DTOFieldInfo[] dtoFieldInfoList, ISyncFilter syncFilter)
        {
            if (dtoFieldInfoList == null)
                return;
            syncFilter.FieldInfoList = FieldMapUtil.CreateFieldInfoList(dtoFieldInfoList, syncFilter.FieldInfoList, GetUserID(syncFilter));
            LastTimeConfigSaved = DateTime.Now;
        }

        public void setOpportunityFieldInfoList(DTOOpportunityFieldInfo[] dtoFieldInfoList, ISyncFilter syncFilter)
        {
            if (dtoFieldInfoList == null)
                return;
            syncFilter.OpportunityFieldInfoList = FieldMapUtil.CreateOpportunityFieldInfoList(dtoFieldInfoList, syncFilter.OpportunityFieldInfoList, GetUserID(syncFilter));
            LastTimeConfigSaved = DateTime.Now;
        }

        /// <summary>
        /// After the server accepted a configuration, its fields are copied into the filter's
        /// fields of the same handheld name.
        /// </summary>
        public void updateFieldInfoList(DTOSyncConfig dtoSyncConfig, ISyncFilter syncFilter)
        {
            if (dtoSyncConfig.FieldInfoList == null || syncFilter.FieldInfoList == null)
                return;
            foreach (PELTERIAFieldInfo fi in syncFilter.FieldInfoList)
                foreach (PELTERIAFieldInfo sentFI in dtoSyncConfig.FieldInfoList)
                    if (sentFI.HHName.Equals(fi.HHName))
                        fi.updateFieldInfo(sentFI, syncFilter);
        }

        public void updateOpportunityFieldInfoList(DTOSyncConfig dtoSyncConfig, ISyncFilter syncFilter)
        {
            if (dtoSyncConfig.OpportunityFieldInfoList == null || syncFilter.OpportunityFieldInfoList == null)
                return;
            foreach (PELTERIAOpportunityFieldInfo fi in syncFilter.OpportunityFieldInfoList)
                foreach (PELTERIAOpportunityFieldInfo sentFI in dtoSyncConfig.OpportunityFieldInfoList)
                    if (sentFI.HHName.Equals(fi.HHName))
                        fi.updateFieldInfo(sentFI, syncFilter);
        }

        /// <summary>
        /// Copies the filter's field lists and refreshes each field from the database's field
        /// structure. A full send always carries the fields (and clears the server's field log); a
        /// normal sync carries them only when a field changed since the user's last configuration
        /// sync, otherwise the update type is Update.
        /// </summary>
        public DTOSyncConfig CreateDTOSyncConfig(DatabaseManager dbManager, SyncMode syncMode, PELTERIAUser pelteriaUser,
            ISyncFilter syncFilter, HHCDBSettings dbSettings, PELTERIAAppSettingsMUP mupSettings)
        {
            DTOSyncConfig dtoSyncConfig = new DTOSyncConfig();
            bool isChanged = false;

            dtoSyncConfig.FieldInfoList = FieldMapUtil.CloneFieldInfoList(syncFilter.FieldInfoList);
            foreach (PELTERIAFieldInfo fi in dtoSyncConfig.FieldInfoList)
            {
                isChanged |= fi.ETime > pelteriaUser.LastTimeConfigSync;
                fi.updateFieldInfo(fi.DBName, fi.UserDefinedName, fi.SyncDropDown,
                    dbManager.DBGateway.GetContactFieldStruct(fi.DBName), pelteriaUser.ID);
            }

            dtoSyncConfig.OpportunityFieldInfoList = FieldMapUtil.CloneOpportunityFieldInfoList(syncFilter.OpportunityFieldInfoList);
            foreach (PELTERIAOpportunityFieldInfo fi in dtoSyncConfig.OpportunityFieldInfoList)
            {
                isChanged |= fi.ETime > pelteriaUser.LastTimeConfigSync;
                fi.updateFieldInfo(fi.DBName, fi.UserDefinedName, fi.SyncDropDown,
                    dbManager.DBGateway.GetOpportunityFieldStruct(fi.DBName), pelteriaUser.ID);
            }

            if (syncMode == SyncMode.SendAllData)
                dtoSyncConfig.UpdateType = ConfigUpdateType.SendConfigWithFieldInfoAndClearFieldLog;
            else if (isChanged)
                dtoSyncConfig.UpdateType = ConfigUpdateType.SendConfigWithFieldInfo;
            return dtoSyncConfig;
        }

        private static string GetUserID(ISyncFilter syncFilter)
        {
            return syncFilter is PELTERIAUser ? ((PELTERIAUser)syncFilter).ID : "";
        }
    }

    /// <summary>The sync configuration of MUP mode, saved as xsi:type SyncConfigMUP.</summary>
    public class SyncConfigMUP : SyncConfig
    {
    }
}
