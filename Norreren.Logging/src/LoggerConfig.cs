namespace Norreren.Logging
{
    /// <summary>
    /// The appenders of one named logger and whether it writes Debug messages.
    /// </summary>
    public class LoggerConfig
    {
        private string m_loggerName;
        private ILogAppender[] m_appenders;
        private bool m_extensive;

        public LoggerConfig(string loggerName, ILogAppender[] appenders, bool extensive)
        {
            m_loggerName = loggerName;
            m_appenders = appenders;
            m_extensive = extensive;
        }

        public string LoggerName
        {
            get { return m_loggerName; }
        }

        public ILogAppender[] Appenders
        {
            get { return m_appenders; }
        }

        public bool Extensive
        {
            get { return m_extensive; }
        }
    }
}
