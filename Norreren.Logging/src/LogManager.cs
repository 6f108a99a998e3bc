using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Norreren.Logging
{
    /// <summary>
    /// Hands out named loggers and gives them their appenders.
    /// </summary>
    public class LogManager
    {
        private static LogManager m_instance = new LogManager();
        private static Hashtable m_loggers = new Hashtable();

        private LogManager()
        {
        }

        public static LogManager GetInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// Returns the logger of that name; the same object for every call with the name.
        /// </summary>
        public static ILogger GetLogger(string name)
        {
            lock (m_loggers.SyncRoot)
            {
                Logger logger = (Logger)m_loggers[name];
                if (logger == null)
                {
                    logger = new Logger(name);
                    m_loggers[name] = logger;
                }
                return logger;
            }
        }

        /// <summary>
        /// Creates the loggers of a logger config file:
        /// &lt;logging&gt;&lt;logger name="MUP" file="Log\mup.log" maxSize="1" extensive="false" /&gt;&lt;/logging&gt;
        /// A relative file is taken from the config file's directory. A missing file configures nothing.
        /// </summary>
        public void ConfigureLogging(string configPath)
        {
            if (!File.Exists(configPath))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(configPath);
            string baseDir = Path.GetDirectoryName(Path.GetFullPath(configPath));
            ArrayList configs = new ArrayList();
            foreach (XmlElement node in doc.GetElementsByTagName("logger"))
            {
                string name = node.GetAttribute("name");
                string file = node.GetAttribute("file").Replace('\\', Path.DirectorySeparatorChar);
                if (!Path.IsPathRooted(file))
                {
                    file = Path.Combine(baseDir, file);
                }
                int maxSize = node.HasAttribute("maxSize") ? Convert.ToInt32(node.GetAttribute("maxSize")) : 1;
                bool extensive = node.HasAttribute("extensive") && Convert.ToBoolean(node.GetAttribute("extensive"));
                RollingFileAppender appender = new RollingFileAppender(name + "FileAppender", file, maxSize);
                configs.Add(new LoggerConfig(name, new ILogAppender[] { appender }, extensive));
            }
            CreateLoggers((LoggerConfig[])configs.ToArray(typeof(LoggerConfig)));
        }

        /// <summary>
        /// Gives each named logger its appenders; loggers already handed out are configured in place.
        /// </summary>
        public static void CreateLoggers(LoggerConfig[] loggerConfigs)
        {
            foreach (LoggerConfig config in loggerConfigs)
            {
                Logger logger = (Logger)GetLogger(config.LoggerName);
                foreach (ILogAppender appender in config.Appenders)
                {
                    appender.Activate();
                }
                logger.Configure(config.Appenders, config.Extensive);
            }
        }

        /// <summary>
        /// Turns the Debug messages of every logger on or off.
        /// </summary>
        public static void EnableExtensiveLogs(bool enable)
        {
            lock (m_loggers.SyncRoot)
            {
                foreach (Logger logger in m_loggers.Values)
                {
                    logger.Extensive = enable;
                }
            }
        }
    }
}
