using System;

namespace Norreren.PELTERIA.DBSyncLog
{
    /// <summary>
    /// This is a Value Object which holds details about the Success Statistics of 
    /// a last Sync. Value Object Class.
    /// </summary>
    public class UserSyncStatusInfo
    {
        /// <summary>
        /// DatabaseName is not set here and stays null until a caller assigns it.
        /// </summary>
        public string DatabaseName;
        public string UserGUID;
        public int ContactReceived, ContactSent;
        public int ActivityReceived, ActivitySent;
        public int NHReceived, NHSent;
        public int OpportunityReceived, OpportunitySent;
        public int SecondaryContactsReceived, SecondaryContactsSent;

        public UserSyncStatusInfo()
        {
            UserGUID = "";
            // Every count starts at zero, so a type with no records synced reports zero rather
            // than a missing value.
            ContactReceived = 0; ContactSent = 0;
            ActivityReceived = 0; ActivitySent = 0;
            NHReceived = 0; NHSent = 0;
            OpportunityReceived = 0; OpportunitySent = 0;
            SecondaryContactsReceived= 0; SecondaryContactsSent = 0;
        }
    }
}
