using System;

namespace Norreren.PELTERIA.Shared
{
    /// <summary>
    /// A notification from the sync engine to the UI (body of an IPC message).
    /// </summary>
    [Serializable]
    public class UIMessage
    {
        private ProcessingType m_notification;
        private SyncSummary m_syncSummary;
        private string m_formattedErrorDescription;

        public ProcessingType Notification
        {
            get { return m_notification; }
            set { m_notification = value; }
        }

        public SyncSummary SyncSummary
        {
            get { return m_syncSummary; }
            set { m_syncSummary = value; }
        }

        public string FormattedErrorDescription
        {
            get { return m_formattedErrorDescription; }
            set { m_formattedErrorDescription = value; }
        }
    }

    /// <summary>
    /// What one user's sync sent and received.
    /// </summary>
    [Serializable]
    public class SyncSummary
    {
        public string UserName;
        public string DatabaseName;
        public DateTime LastTimeSync;
        public DateTime LastTimeDataReceived;
        public DateTime SyncStartTime;
        public DateTime UserSyncStartTime;
        public SyncMode SyncMode;

        public int ContactCount;
        public int ContactReceivedCount;
        public int ContactSize;
        public int ActivityCount;
        public int ActivityReceivedCount;
        public int ActivitySize;
        public int NoteHistoryCount;
        public int NoteHistoryReceivedCount;
        public int NoteHistorySize;
        public int OpportunityCount;
        public int OpportunityReceivedCount;
        public int OpportunitySize;
        public int SecondaryContactCount;
        public int SecondaryContactReceivedCount;
        public int SecondaryContactSize;
    }
}
