using System;

namespace Norreren.PELTERIA.ConfigurationManager
{
    /// <summary>
    /// Outcome of the last sync of a database, written by the sync engine. Every member is written
    /// to settings.pelteria, because ProfileLoader requires all five.
    /// </summary>
    public class SyncStatus
    {
        public DateTime LastTimeSyncStart;
        public DateTime LastTimeSyncEnd;
        public string Status = "";
        public string SyncStatusDescription = "";
        public string SyncScheduleDescription = "";
    }
}
