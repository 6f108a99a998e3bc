namespace Norreren.PELTERIA.Shared.Publisher
{
    /// <summary>
    /// An event published on an EventChannel: a name and its data.
    /// </summary>
    public class PublisherEvent
    {
        private string m_name;
        private object m_data;

        public PublisherEvent(string name, object data)
        {
            m_name = name;
            m_data = data;
        }

        public string Name
        {
            get { return m_name; }
        }

        public object Data
        {
            get { return m_data; }
        }
    }

    /// <summary>Progress of the database logon; Data is a DbCacheInfo.</summary>
    public class LoginEvent : PublisherEvent
    {
        public LoginEvent(string name, DbCacheInfo data) : base(name, data) { }
    }

    /// <summary>The states of the progress window an event asks for.</summary>
    public enum ProgressFormState
    {
        Update,
        Displayed,
        Cancelled,
        Closed
    }

    /// <summary>Update or close the progress window (Data = the text of line one, Name = line two).</summary>
    public class ProgressEvent : PublisherEvent
    {
        private ProgressFormState m_formState;

        public ProgressEvent(string name, object data, ProgressFormState formState)
            : base(name, data)
        {
            m_formState = formState;
        }

        public ProgressFormState FormState
        {
            get { return m_formState; }
        }
    }

    /// <summary>What the database cache is doing.</summary>
    public enum ActionType
    {
        LoggingOn,
        RetrieveGroup,
        RetrieveNoteHistory,
        RetrieveOpportunities,
        RetrieveUsers,
        Error,
        EndUpdate,
        Finished
    }

    /// <summary>The database being cached and the step; for Error, DatabaseName holds the error text.</summary>
    public class DbCacheInfo
    {
        private string m_databaseName;
        private ActionType m_actionType;

        public DbCacheInfo(string databaseName, ActionType actionType)
        {
            m_databaseName = databaseName;
            m_actionType = actionType;
        }

        public string DatabaseName
        {
            get { return m_databaseName; }
        }

        public ActionType ActionType
        {
            get { return m_actionType; }
        }
    }
}
