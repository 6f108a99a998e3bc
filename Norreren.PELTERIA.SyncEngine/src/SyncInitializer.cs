using System;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Shared;
using Norreren.Logging;
using System.Diagnostics;
using System.Threading;

namespace Norreren.PELTERIA.SyncEngine
{
    /// <summary>
    /// Synchronization Initializer - starts the SyncManager
    /// </summary>
    public class SyncInitializer
    {
        private static SyncManager m_syncManager;
        private PELTERIADataSender m_pelteriaDataSender;
        private static ILogger logService;

        /// <summary>
        /// Constructor
        /// </summary>
        public SyncInitializer()
        {
            //初始化Log
            InitializeLogging();
            // Fetched only after InitializeLogging, so the "PELTERIAService" logger already has its
            // rolling file appender.
            logService = LogManager.GetLogger("PELTERIAService");
            logService.Info("SyncInitializer started");

            // Clears both in-progress flags before any worker thread starts, so values left by a
            // previous run are gone before sync or sending begins.
            resetRegistryValues();
            // Both workers start on their own threads and set their fields there, so either field
            // can still be null when the constructor returns.
            StartSyncManagerThread();
            StartDataSenderThread();
        }

        /// <summary>
        /// 启动开启syn服务的线程
        /// </summary>
        private void StartSyncManagerThread()
        {
            Thread t = new Thread(new ThreadStart(StartSyncManager));
            t.Name = "SyncManager";
            t.Start();
        }

        /// <summary>
        /// 启动开启数据发送服务的线程
        /// </summary>
        private void StartDataSenderThread()
        {
            Thread t = new Thread(new ThreadStart(StartDataSender));
            t.Name = "DataSender";
            t.Start();
        }

        /// <summary>
        /// Starts SyncManager
        /// </summary>
        private void StartSyncManager()
        {
            m_syncManager = SyncManager.GetInstance();
            m_syncManager.Start();
        }

        /// <summary>
        /// 启动HHCDataSender
        /// </summary>
        private void StartDataSender()
        {
            m_pelteriaDataSender = PELTERIADataSender.GetInstance();
            m_pelteriaDataSender.Start();
        }
        /// <summary>
        /// Initialize Logging
        /// </summary>
        private void InitializeLogging()
        {
            try
            {
                // Configure logger
                LogManager logManager = LogManager.GetInstance();
                // Must run before the loggers below are created.
                logManager.ConfigureLogging(GlobalUtils.GetLoggerConfigFilePath());
                // Create log files for each logger
                // Determine log file location and location for Extended log files
                string strLogFileLocation;
                bool bCreateExtensiveLogFiles;
                
                ConfigurationMgr configurationMgr = ConfigurationMgr.GetConfiguration();
                strLogFileLocation = configurationMgr.AppSettings.LogFilesLocation;
                bCreateExtensiveLogFiles = configurationMgr.AppSettings.CreateExtensiveLogFiles;
                int logFileSize = configurationMgr.AppSettings.LogFileSize;
                // Paths are plain concatenation, so LogFilesLocation must end with a separator:
                // "logs\" gives "logs\dbmanager.log".
                RollingFileAppender dbManagerLog = new RollingFileAppender("DBManagerFileAppender",
                    strLogFileLocation + "dbmanager.log", logFileSize);
                RollingFileAppender syncEngineLog = new RollingFileAppender("SyncEngineFileAppender",
                    strLogFileLocation + "syncengine.log", logFileSize);
                RollingFileAppender dbSyncLog = new RollingFileAppender("DBSyncLogFileAppender",
                    strLogFileLocation + "dbsynclog.log", logFileSize);
                RollingFileAppender pelteriaServiceLog = new RollingFileAppender("PELTERIAServiceFileAppender",
                    strLogFileLocation + "hhcservice.log", logFileSize);
                LoggerConfig loggerConfigDBManager = new LoggerConfig("DBManager",
                    new ILogAppender[] { dbManagerLog }, bCreateExtensiveLogFiles);
                LoggerConfig loggerConfigSyncEngine = new LoggerConfig("SyncEngine",
                    new ILogAppender[] { syncEngineLog }, bCreateExtensiveLogFiles);
                LoggerConfig loggerConfigDbSyncLog = new LoggerConfig("DBSyncLog",
                    new ILogAppender[] { dbSyncLog }, bCreateExtensiveLogFiles);
                LoggerConfig loggerConfigPELTERIAService = new LoggerConfig("PELTERIAService",
                    new ILogAppender[] { pelteriaServiceLog }, bCreateExtensiveLogFiles);
                // These names must match the names passed to GetLogger elsewhere, such as
                // "PELTERIAService" here and "SyncEngine" in PELTERIASyncTimer.
                LogManager.CreateLoggers(
                    new LoggerConfig[] {loggerConfigDBManager, loggerConfigSyncEngine, loggerConfigDbSyncLog, loggerConfigPELTERIAService });
            }
            catch (Exception ex)
            {
                // Written to the application event log because the file loggers may not exist when
                // configuration fails.
                GlobalUtils.WriteToApplicationLog("Initialize loggers error: " + ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The running SyncManager instance
        /// </summary>
        public static SyncManager SyncManager
        {
            // Null until the SyncManager thread has run StartSyncManager.
            get
            {
                return m_syncManager;
            }
            set
            {
                m_syncManager = value;
            }
        }

        #region Dispose Members

        /// <summary>
        /// Boolean flag to check if this object has been disposed before.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Disposes the managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose off the managed resources that this object holds.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls skip the worker shutdown; the closing log line still
            // runs on every call.
            if (!this.disposed)
            {
                // Only an explicit Dispose shuts the workers down; the finalizer path skips them.
                if (disposing)
                {
                    //dispose managed resources here
                    m_syncManager.FinalizeSyncManager();
                    m_pelteriaDataSender.FinalizeDataSender();
                }

                this.disposed = true;
            }
            logService.Info("SyncInitilizer disposed");
        }
        
        /// <summary>
        /// Destructor called by the GC.
        /// </summary>
        ~SyncInitializer()
        {
            Dispose(false);
        }
        #endregion

        private void resetRegistryValues()
        {
            // Zero marks a flag as not in progress.
            GlobalUtils.setRegistryValue("Software\\Norreren\\PELTERIA", "SyncInProcess", 0);
            GlobalUtils.setRegistryValue("Software\\Norreren\\PELTERIA", "ReviewInProcess", 0);
        }

    }
}
