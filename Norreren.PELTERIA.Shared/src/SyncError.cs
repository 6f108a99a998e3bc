using System;
using System.Collections;

namespace Norreren.PELTERIA.Shared
{
    /// <summary>
    /// One error met during a sync run.
    /// </summary>
    [Serializable]
    public class SyncError
    {
        private string m_errorMessage;
        private string m_databaseName;
        private string m_dbUserName;
        private SyncErrorCategory m_category;
        private SyncErrorSeverity m_severity;
        private SyncingStatus m_syncStatus;
        private string m_className;
        private string m_methodName;

        /// <summary>Extra values of the message (e.g. the contacts found and the limit).</summary>
        public int data1;
        public int data2;

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }

        public string DatabaseName
        {
            get { return m_databaseName; }
            set { m_databaseName = value; }
        }

        public string DBUserName
        {
            get { return m_dbUserName; }
            set { m_dbUserName = value; }
        }

        public SyncErrorCategory Category
        {
            get { return m_category; }
            set { m_category = value; }
        }

        public SyncErrorSeverity Severity
        {
            get { return m_severity; }
            set { m_severity = value; }
        }

        public SyncingStatus SyncStatus
        {
            get { return m_syncStatus; }
            set { m_syncStatus = value; }
        }

        public string ClassName
        {
            get { return m_className; }
            set { m_className = value; }
        }

        public string MethodName
        {
            get { return m_methodName; }
            set { m_methodName = value; }
        }
    }

    /// <summary>
    /// Creates the errors of a sync run and collects them in SyncErrorList.
    /// </summary>
    public sealed class SyncErrorFactory
    {
        private static ArrayList m_syncErrorList;
        private static object m_lock = new object();

        private SyncErrorFactory()
        {
        }

        /// <summary>Creates an error and adds it to SyncErrorList.</summary>
        public static SyncError CreateSyncError()
        {
            SyncError syncError = new SyncError();
            lock (m_lock)
            {
                SyncErrorList.Add(syncError);
            }
            return syncError;
        }

        /// <summary>The errors of the current run; setting null starts an empty list.</summary>
        public static ArrayList SyncErrorList
        {
            get
            {
                lock (m_lock)
                {
                    if (m_syncErrorList == null)
                    {
                        m_syncErrorList = new ArrayList();
                    }
                    return m_syncErrorList;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_syncErrorList = value;
                }
            }
        }
    }
}
