using System;
using System.Threading;

namespace Norreren.Logging
{
    /// <summary>
    /// The logger handed out by LogManager.GetLogger. It may be fetched before it is configured
    /// (static fields); it writes nothing until LogManager gives it appenders.
    /// </summary>
    internal class Logger : ILogger
    {
        private string m_name;
        private ILogAppender[] m_appenders = new ILogAppender[0];
        private bool m_extensive;

        internal Logger(string name)
        {
            m_name = name;
        }

        internal void Configure(ILogAppender[] appenders, bool extensive)
        {
            m_appenders = (appenders != null) ? appenders : new ILogAppender[0];
            m_extensive = extensive;
        }

        internal bool Extensive
        {
            get { return m_extensive; }
            set { m_extensive = value; }
        }

        public void Debug(string message)
        {
            if (m_extensive)
            {
                Write("DEBUG", message, null);
            }
        }

        public void Info(string message)
        {
            Write("INFO", message, null);
        }

        public void Warn(string message)
        {
            Write("WARN", message, null);
        }

        public void Error(string message, Exception exception)
        {
            Write("ERROR", message, exception);
        }

        public void Fatal(string message)
        {
            Write("FATAL", message, null);
        }

        public void Fatal(string message, Exception exception)
        {
            Write("FATAL", message, exception);
        }

        private void Write(string level, string message, Exception exception)
        {
            ILogAppender[] appenders = m_appenders;
            if (appenders.Length == 0)
            {
                return;
            }
            string line = String.Format("{0:yyyy-MM-dd HH:mm:ss,fff} [{1}] {2} {3} - {4}",
                DateTime.Now, Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString(),
                level, m_name, message);
            if (exception != null)
            {
                line += Environment.NewLine + exception.ToString();
            }
            foreach (ILogAppender appender in appenders)
            {
                try
                {
                    appender.Append(line);
                }
                catch (Exception)
                {
                    // A log file that cannot be written must not stop the caller.
                }
            }
        }
    }
}
