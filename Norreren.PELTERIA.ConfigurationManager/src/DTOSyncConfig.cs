using Norreren.PELTERIA.DomainModel;

namespace Norreren.PELTERIA.ConfigurationManager
{
    /// <summary>
    /// Update: only the sync data goes out. The other two carry the field lists and need a full
    /// send; the last one also clears the field log on the server.
    /// </summary>
    public enum ConfigUpdateType
    {
        Update,
        SendConfigWithFieldInfo,
        SendConfigWithFieldInfoAndClearFieldLog
    }

    /// <summary>
    /// Configuration data for one user as it is sent to the PELTERIA server (XML serialized).
    /// </summary>
    public class DTOSyncConfig
    {
        public ConfigUpdateType UpdateType = ConfigUpdateType.Update;
        public string ACTUserID = "";
        public string ACTMyRecordID = "";
        public string ACTDBFileName = "";
        public string CultureInfoName = "";
        public string CurrencyISO = "";
        public PELTERIAFieldInfo[] FieldInfoList;
        public PELTERIAOpportunityFieldInfo[] OpportunityFieldInfoList;
    }
}
