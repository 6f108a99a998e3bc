/*
 * Runs data synchronisation between local databases and a remote server, started by UI commands or
 * by a timer. A command handler stores a mode and parameters on the shared instance and starts a
 * worker thread. SyncExecute or ReviewExecute loads the configuration, StartDatabaseSync picks
 * users per database, and StartUserSync receives chunks, sends configuration, collects and splits
 * local data and queues it for the sender. The instance fields, the static chunk table, one reused
 * IPC envelope and one UI message object are shared by the sync, review and heartbeat threads.
 * Start must run first, because it builds the dispatchers and message objects the sends rely on.
 */
namespace Norreren.PELTERIA.SyncEngine {

    using System;
    using System.Collections;
    using System.Threading;
    using System.Text;
    using System.Reflection;

    using Norreren.Logging;
    using Norreren.PELTERIA.Shared;
    using Norreren.PELTERIA.Shared.Exceptions;
    using Norreren.PELTERIA.Shared.Resources;
    using Norreren.PELTERIA.DBManager;
    using Norreren.PELTERIA.DBSyncLog;
    using Norreren.PELTERIA.CommunicationManager;
    using Norreren.PELTERIA.DomainModel;
    using Norreren.PELTERIA.ConfigurationManager;
    using Norreren.PELTERIA.ConfigurationManager.MUP;
    using System.IO;
    /// <summary>
    /// GetInstance hands out one shared instance, and Start registers the instance it runs on as
    /// the target of the UI command callbacks. The fields below therefore carry state from one
    /// command to the next and between the sync, review and heartbeat threads. Per-run state is
    /// reset at the start of SyncExecute, in the finally blocks of SyncExecute and ReviewExecute,
    /// and in ReleaseSyncResources, so a new per-run field needs clearing in one of those places.
    /// </summary>
    public class SyncManager {

        #region Private fields

        #region Object Instances

        /// <summary>
        /// Created and started in Start. SyncExecute stops it for the length of a run and restarts
        /// it in its finally block. Its HasTimerFired flag tells a scheduled run from a
        /// command-started one, and that choice decides which databases and users are synced in
        /// SyncExecute and StartDatabaseSync.
        /// </summary>
        private PELTERIASyncTimer m_SyncTimer;
        /// <summary>
        /// Maps a user name to the DTOUserSyncChunk queued for that user. It is static so that the
        /// sending side can see it. SyncExecute and StartUserSync create new tables,
        /// ReleaseSyncResources sets it to null, and waitForSendingAllUserData returns only once
        /// its Count reaches zero. Hashtable.Add throws ArgumentException when a name is already
        /// present, so every Add site depends on a fresh table per user.
        /// </summary>
        public static Hashtable UserSyncChunksTable = null;

        #endregion

        #region Flags

        /// <summary>
        /// Gates the heartbeat messages sent by StartAcknowledgeUI. SyncExecute sets it true when a
        /// run begins and false in its finally block. The heartbeat loop can therefore keep running
        /// for a review while it no longer reports a finished sync.
        /// </summary>
        private bool acknowledgeUIAboutSync = true;
        /// <summary>
        /// The review counterpart of the flag above. ReviewExecute sets it true at start and false
        /// when a review fails, and SyncExecute also clears it after a clean sync, which silences
        /// the review heartbeat even if a review still runs.
        /// </summary>
        private bool acknowledgeUIAboutReview = true;
        private DetectNewSoftware detectNewVersion;

        /// <summary>
        /// In-memory busy flags, read and written through SyncInProcess and ReviewInProcess. The
        /// worker threads set them true at the start of SyncExecute and ReviewExecute and false in
        /// their finally blocks. The cancel handlers clear them again after Join, and the heartbeat
        /// loop runs while either is true.
        /// </summary>
        private bool m_isSyncInProcess;
        private bool m_isReviewInProcess;
        /// <summary>
        /// Failure flags for the current run. In MUP, StartDatabaseSync and StartUserSync set them
        /// instead of throwing, so the run goes on with the next user or database. The finally
        /// blocks read them to choose the outcome reported to the UI and then clear them, because
        /// the instance is reused.
        /// </summary>
        private bool m_syncFailed;
        private bool m_reviewFailed;
        /// <summary>
        /// Starts true and is set false when SyncExecute finds an invalid configuration. While it
        /// is false, SyncExecute's finally block sends no SyncFailed or SyncStatusInfo error
        /// messages to the UI, and only the log and the e-mail alert report the problem.
        /// </summary>
        private bool m_isConfigValid = true;

        /// <summary>
        /// Written by each command handler just before a worker thread starts and read by that
        /// thread when it begins, so it holds the mode of the last command received.
        /// CancelReviewData compares it with ReviewData to decide whether a cancel applies.
        /// </summary>
        private SyncMode m_syncMode;
        /// <summary>
        /// Public backing field of the SyncParams property. The MUP commands set it. The
        /// parameterless commands leave whatever an earlier command stored, and SyncExecute,
        /// ReviewExecute and StartDatabaseSync read the property for database and user filtering.
        /// </summary>
        public SyncParams m_syncParams;

        #endregion
        //for Messaging
        private MessageDispatcher msgDispatcherSync;
        /// <summary>
        /// The server-side dispatcher that QueueUserXmlData sends data requests on; its reply body
        /// is taken as the received data. msgDispatcherSync, declared above, carries UI commands in
        /// and UI notifications out.
        /// </summary>
        private MessageDispatcher msgDispatcherSDP;
        /// <summary>
        /// One envelope reused for every outgoing message, to the sender and to the UI alike. Each
        /// send overwrites Action, Body, Sender, Receiver and SentTime just before dispatching, so
        /// the values seen by a receiver are those of the latest send.
        /// </summary>
        private IPCMessage ipcMessage;
        /// <summary>
        /// The single UI body object. SendMessageToUI and SendErrorMessageToUI update its
        /// Notification on every call, but replace its SyncSummary and FormattedErrorDescription
        /// only when new values are given, so older values carry into later messages.
        /// </summary>
        private UIMessage uiMessage;
        //for Data Processing
        private PELTERIADataProcessor dataProcessor;
        //for Database Management
        private DatabaseManager dbManager;
        /// <summary>
        /// Replaced on every run by LoadConfigurationManager, which disposes the previous one
        /// first. It stays assigned after the run ends. removeAdditionalSettingsBackupFile,
        /// SetSyncStatus, FormatErrorMessages and SendErrorAlert read it, so they need a run to
        /// have loaded it.
        /// </summary>
        public ConfigurationMgr configMgr;
        /// <summary>
        /// Static copy of the plugin mode, set through PluginMode only after the configuration has
        /// passed validation. SetSyncStatus and the outcome branches in SyncExecute's finally block
        /// read it. If a run fails before validation, it still holds the previous run's value, or
        /// the enum default before any run.
        /// </summary>
        public static PELTERIAPluginMode m_pluginMode;

        /// <summary>
        /// Set by the cancel handlers just before they abort the worker. SyncExecute's catch blocks
        /// use the sync flag to tell a user cancel from an abort caused by an HTTP error, and the
        /// finally blocks clear both flags.
        /// </summary>
        private bool m_cancelSyncProcess;
        private bool m_cancelReviewProcess;

        /// <summary>
        /// The shared instance created on first use by GetInstance.
        /// </summary>
        private static SyncManager syncManager = null;
        /// <summary>
        /// Static handles to the current worker threads. The cancel handlers abort and join them.
        /// Each start overwrites the handle, and the start methods refuse to create a new thread
        /// while the matching in-process flag is set.
        /// </summary>
        public static Thread syncExecuteThread = null;
        public static Thread reviewExecuteThread = null;

        /// <summary>
        /// Change flags gathered in StartUserSync when the server reports a different account type,
        /// a different security flag, or a request for a full send. SyncExecute clears them at the
        /// start of each run and passes them, together with the last plus type, to
        /// SaveConfigurationFromSE at the end.
        /// </summary>
        private bool m_isUserAccountTypeChanged = false;
        private bool m_isSecurityPurchasedChanged = false;
        /// <summary>
        /// Holds the plus type from the last successful account status request in StartUserSync; it
        /// starts as none and is not reset between runs.
        /// </summary>
        private PELTERIAPlusType m_pelteriaPlusType = PELTERIAPlusType.none;
        private bool m_isSetForSendAllDataChanged = false;

        /// <summary>
        /// The connected sync logger. InitializeSyncLogger creates it once per run and again for
        /// each user, ResetSyncLogger disconnects it, and StartSyncExecute drops the reference
        /// after a normal run.
        /// </summary>
        private SyncLogger syncLogger = null;
        /// <summary>
        /// Handle to the most recent heartbeat thread. AcknowledgeUI overwrites it on every call,
        /// and the finally blocks interrupt only the thread it points to.
        /// </summary>
        private Thread acknowledgeUIThread = null;
        /// <summary>
        /// Filled by CreateConfigData through the ref parameter of evaluateSyncExecuteMode and read
        /// in StartUserSync when the configuration is sent. ReleaseSyncResources clears both after
        /// each user, so every user gets freshly built DTOs.
        /// </summary>
        private DTOSyncConfig dtoSyncConfigForSendAllData = null;
        private DTOSyncConfig dtoSyncConfigForSyncNow = null;

        private static Norreren.Logging.ILogger log =
            Norreren.Logging.LogManager.GetLogger("SyncEngine");

        #endregion

        #region Public Methods
        /// <summary>
        /// Default SyncManager constructor
        /// </summary>
        public SyncManager() {
            // Builds only the data processor and loads the configuration data values. The
            // dispatchers, the message objects and the timer come from Start, so a command that
            // sends before Start runs finds them null.
            this.m_isSyncInProcess = false;
            this.m_isReviewInProcess = false;
            this.dataProcessor = new PELTERIADataProcessor();
            ConfigDataValues.LoadConfigDataValues();
        }

        /// <summary>
        /// This Method will initialize the syncEngine. It creates the message dispatchers,
        /// registers the callback methods and starts the sync timer.
        /// </summary>
        public void Start() {
            // Wires the engine in a fixed order: create the UI command dispatcher and register the
            // callbacks, create the server dispatcher, clear both queues, build the shared message
            // objects, and start the timer last. Failures are logged as fatal and turned into a
            // local SyncError; the method does not rethrow, so it returns normally either way.
            SyncError syncError = null;

            try {
                log.Debug("Starting SyncEngine thread ...");

                // The sync dispatcher takes UI commands by method name. The server dispatcher
                // created below carries data requests to the sender.
                this.msgDispatcherSync = new MessageDispatcher(SenderType.Client, this, true);

                // Each call maps a message action name to the name of a method on this instance.
                // The names match except for DBGatewayProxy_LogOn, which is routed to
                // DBGateway_LogOn. A new command needs a public method here plus a matching
                // registration.
                this.msgDispatcherSync.AddCallBackMethod("SendAllData", "SendAllData");
                this.msgDispatcherSync.AddCallBackMethod("SyncNow", "SyncNow");
                this.msgDispatcherSync.AddCallBackMethod("EraseAllData", "EraseAllData");
                this.msgDispatcherSync.AddCallBackMethod("ReviewData", "ReviewData");
                this.msgDispatcherSync.AddCallBackMethod("CancelSendAllData", "CancelSendAllData");
                this.msgDispatcherSync.AddCallBackMethod("MUPSendAllData", "MUPSendAllData");
                this.msgDispatcherSync.AddCallBackMethod("MUPSyncNow", "MUPSyncNow");
                this.msgDispatcherSync.AddCallBackMethod("MUPReviewData", "MUPReviewData");
                this.msgDispatcherSync.AddCallBackMethod("CancelReviewData", "CancelReviewData");
                this.msgDispatcherSync.AddCallBackMethod("DBGatewayProxy_LogOn", "DBGateway_LogOn");

                this.msgDispatcherSDP = new MessageDispatcher(SenderType.Server, this, true);

                // Clearing both queues at start discards commands and data left from a previous
                // session.
                this.msgDispatcherSync.ClearQueues();
                this.msgDispatcherSDP.ClearQueues();

                // The shared message objects are created after the dispatchers. SendMessageToUI
                // and SendErrorMessageToUI return early while uiMessage is null, but
                // QueueUserXmlData dereferences ipcMessage directly.
                this.ipcMessage = new IPCMessage();
                this.uiMessage = new UIMessage();

                // Starting the timer last means the dispatchers and message objects already exist
                // whatever its first tick does.
                this.m_SyncTimer = new PELTERIASyncTimer();

                this.m_SyncTimer.startSyncTimer();

                log.Debug("/Starting SyncEngine ...");
            }
            catch (MSMQInitializationFailedException msmqEx) {
                // Both catch blocks record a high-severity interruption under the
                // MSMQInitializationFailed category; they differ only in the log text and in the
                // resource-based status string built here.
                string errorDescription = "MSMQ initialization failed. Error is: " + msmqEx.Message;
                log.Fatal(errorDescription, msmqEx);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Interruption;
                syncError.Severity = SyncErrorSeverity.High;
                syncError.Category = SyncErrorCategory.MSMQInitializationFailed;
                syncError.ErrorMessage = msmqEx.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "Start";
            }
            catch (Exception ex) {
                string errorStatus = this.getResourceString("error.starting.pelteriaSync") + ex.Message;
                log.Fatal("Starting SyncManager failed", ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Interruption;
                syncError.Severity = SyncErrorSeverity.High;
                syncError.Category = SyncErrorCategory.MSMQInitializationFailed;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "Start";
            }
        }

        /// <summary>
        /// This Method will call start a new SyncExecute Thread containing SyncExecute()
        ///     with a SyncMode mode as parameter
        /// </summary>            
        public void SyncNow() {
            // Parameterless entry used by the UI. It does not touch SyncParams, so a MUP run
            // started this way filters databases and users with whatever parameters an earlier MUP
            // command stored.
            log.Debug("syncNOW");
            this.SyncMode = SyncMode.SyncNow;            
            this.StartSyncExecuteThread();
        }

        /// <summary>
        /// This Method will call start a new SyncExecute Thread containing SyncExecute()
        ///     with a SyncMode mode as parameter
        /// </summary>        
        public void MUPSyncNow(SyncParams syncParams) {
            // The parameters are stored before the thread starts, because the thread reads
            // SyncParams from the shared property when it runs, not from this argument.
            log.Debug("syncNOW");
            this.SyncMode = SyncMode.SyncNow;
            this.SyncParams = syncParams;
            this.StartSyncExecuteThread();
        }

        public void DBGateway_LogOn(object[] args) {
            // Target of the DBGatewayProxy_LogOn action. It casts the first argument to
            // DBCredentials, so an argument of another type throws InvalidCastException here.
            DBCredentials dbCredentials = (DBCredentials)args[0];
        }

        public void MUPSendAllData(SyncParams syncParams) {
            // Same flow as MUPSyncNow in SendAllData mode. StartDatabaseSync then marks each
            // selected database for a full send, and StartUserSync passes that mark to the users
            // named in the parameters.
            log.Debug("SendAllData");
            this.SyncMode = SyncMode.SendAllData;
            this.SyncParams = syncParams;

            this.StartSyncExecuteThread();
        }

        public void MUPReviewData(SyncParams syncParams) {
            // A review runs on its own thread and is checked only against ReviewInProcess, so a
            // review and a sync can run at the same time, both reading SyncMode and SyncParams
            // from this instance.
            log.Debug("ReviewData");
            this.SyncMode = SyncMode.ReviewData;
            this.SyncParams = syncParams;
            this.StartReviewExecuteThread();
        }

        /// <summary>
        /// This Method will call start a new SyncExecute Thread containing SyncExecute()
        ///     with a SyncMode mode as parameter
        /// </summary>
        public void SendAllData() {
            log.Debug("SendAllData");
            this.SyncMode = SyncMode.SendAllData;

            this.StartSyncExecuteThread();
        }

        /// <summary>
        /// This Method will call start a new SyncExecute Thread containing SyncExecute()
        ///     with a SyncMode as parameter
        /// </summary>
        public void EraseAllData() {
            log.Debug("EraseDataOnHandheld");
            // EraseAllData passes through CreateConfigData unchanged and takes the early-return
            // erase branch in StartUserSync, which skips the configuration and data steps.
            this.SyncMode = SyncMode.EraseAllData;
            this.StartSyncExecuteThread();
        }
        /// <summary>
        /// This Method will call start a new ReviewExecute Thread containing ReviewExecute()
        ///     with a SyncMode mode as parameter
        /// </summary>
        public void ReviewData() {
            log.Debug("ReviewData");
            this.SyncMode = SyncMode.ReviewData;
            this.StartReviewExecuteThread();
        }

        /// <summary>
        /// This Method will cancel syncing process 
        /// </summary>
        public void CancelSendAllData() {
            // Does nothing unless a sync is in process. CancelSyncProcess is set before the abort,
            // so SyncExecute's catch treats the abort as a user cancel rather than a failure.
            // Because of Join, the calling thread blocks until the worker has finished its finally
            // blocks.
            log.Debug("CancelSendAllData");
            if (this.SyncInProcess) {
                this.CancelSyncProcess = true;
                // Abort raises ThreadAbortException in the worker, and its catch and finally
                // blocks run. Join waits for them, so the flags reset in SyncExecute's finally are
                // settled before this method returns.
                syncExecuteThread.Abort();
                syncExecuteThread.Join();
                
                this.SyncInProcess = false;
            }
        }

        /// <summary>
        /// This Method will cancel review process 
        /// </summary>
        public void CancelReviewData() {
            log.Debug("CancelReviewData");
            // Works like CancelSendAllData for the review thread and also blocks until the review
            // ends. With no review running, or with another mode stored, it does nothing, and
            // CancelReviewProcess stays false.
            if (this.ReviewInProcess) {
                // The review is cancelled only if the current mode is still ReviewData. A sync
                // started after the review changes the mode and prevents the cancel.
                if (this.SyncMode == SyncMode.ReviewData) {
                    this.CancelReviewProcess = true;
                    reviewExecuteThread.Abort();
                    reviewExecuteThread.Join();
                    
                    this.ReviewInProcess = false;
                }
            }
        }

        /// <summary>
        /// Common start path for all sync modes. It checks the in-memory flag and the registry
        /// marker, logs and returns without starting anything when either shows a sync, and
        /// otherwise starts a named worker thread.
        /// </summary>
        private void StartSyncExecuteThread() {
            // The registry flag blocks a second sync even from another process, or from a flag
            // left over after a crash. A value of 1 refuses every start until something writes 0
            // again.
            object syncInProcess = GlobalUtils.getRegistryValue(@"Software\Norreren\PELTERIA", "SyncInProcess");
            // If the registry lookup returns null, Convert.ToInt16 gives 0 and the start is
            // allowed. A value that cannot be converted throws out of this method to the command
            // caller.
            short i = Convert.ToInt16(syncInProcess);
            if (this.SyncInProcess || i == 1) {
                log.Info(string.Format("Attempting sync in mode:{0}. Sync already in process - abort", 
                                                                                    this.SyncMode));
                return;
            }
            // A new thread per run. The handle stored in the static field is the one
            // CancelSendAllData aborts and joins.
            syncExecuteThread = new Thread(new ThreadStart(this.StartSyncExecute));
            syncExecuteThread.Name = "SyncExecute";
            syncExecuteThread.Start();
        }

        private void StartReviewExecuteThread() {
            // Unlike the sync path, only the in-memory flag is checked here. The ReviewInProcess
            // registry value written by ReviewExecute is not read by this method.
            if (this.ReviewInProcess) {
                log.Info(string.Format("Review already in process"));
                return;
            }
            reviewExecuteThread = new Thread(new ThreadStart(this.StartReviewExecute));
            reviewExecuteThread.Name = "ReviewExecute";
            reviewExecuteThread.Start();
        }
        /// <summary>
        /// This Method calls SyncExecute with the current SyncMode and releases
        /// the resources used afterwards.
        /// </summary>        
        private void StartSyncExecute() {
            // The runtime raises ThreadAbortException again at the end of the empty catch, so an
            // aborted thread still ends. On an abort, ReleaseSyncResources and the logger reset
            // below are skipped, but StartUserSync has already released resources for every user
            // it finished.
            try{
                // SyncMode and SyncParams are read when the thread runs, so a later command can
                // overwrite them before this thread reads them.
                this.SyncExecute(this.SyncMode, this.SyncParams);
                // Runs after SyncExecute returns normally, including its early returns for
                // unscheduled timer runs.
                this.ReleaseSyncResources();
                this.syncLogger = null;
            }
            catch (ThreadAbortException) {
            }
        }
        /// <summary>
        /// This Method calls ReviewExecute with the current SyncMode and releases
        /// the resources used afterwards.
        /// </summary>        
        private void StartReviewExecute() {
            try {
                // ReleaseReviewResources runs only when ReviewExecute returns normally; an abort
                // skips it, as in StartSyncExecute.
                this.ReviewExecute(this.SyncMode, this.SyncParams);
                this.ReleaseReviewResources();
            }
            catch (ThreadAbortException) {
            }
        }

        /// <summary>
        /// This Method will release all resources used in SyncExecute
        /// </summary>
        private void ReleaseSyncResources() {
            // Tears down per-user and per-run state: the config DTOs, the gateway's registrations
            // and framework, the sender's HTTP manager and last connection error, the chunk table,
            // and old temporary files. After this, any code that uses UserSyncChunksTable must
            // create it again, as the cancel catch blocks do.
            log.Debug("ReleaseSyncResources");

            this.dtoSyncConfigForSendAllData = null;
            this.dtoSyncConfigForSyncNow = null;

            // dbManager is assigned only in StartUserSync, so after a run that failed before
            // reaching any user it is still null and the gateway release is skipped.
            if (this.dbManager != null) {
                if (this.dbManager.DBGateway != null) {
                    this.dbManager.DBGateway.ClearRegistry();
                    this.dbManager.DBGateway.ReleaseFramework();
                    this.dbManager.DBGateway.ActivitiesScheduledForUsers = null;
                    this.dbManager.DBGateway.ActivitiesScheduledByUsers = null;
                }
            }

            // Clearing the sender's HTTP manager and its recorded connection error means the retry
            // loop in StartUserSync starts the next user with no error from this one.
            PELTERIADataSender.GetInstance().HttpManager = null;

            PELTERIADataSender.httpConnectionError = null;

            UserSyncChunksTable = null;            

            // Each removal goes through GlobalUtils.RemoveFilesOlderThenNDays with a file pattern,
            // and that helper decides the age limit.
            this.removeUploadFiles();
            this.removeDownloadFiles();
            this.removeLogFiles();
            // The backup step goes last and uses configMgr, so it needs a loaded configuration;
            // every caller of this method runs after SyncExecute has loaded one.
            this.removeAdditionalSettingsBackupFile();
            
            // A forced collection with finalizers releases the database framework objects dropped
            // above before the next run starts.
            GC.Collect();
            // WaitForPendingFinalizers blocks this thread until the finalizer queue is drained, so
            // the release can take a moment after large runs.
            GC.WaitForPendingFinalizers();
            
            log.Debug("/ReleaseSyncResources");
        }

        /// <summary>
        /// Mirrors the gateway part of ReleaseSyncResources for the review gateway. It leaves the
        /// chunk table, the temporary files and the DTOs untouched.
        /// </summary>
        private void ReleaseReviewResources() {
            if (this.dbManager != null) {
                if (this.dbManager.ReviewDBGateway != null) {
                    this.dbManager.ReviewDBGateway.ClearRegistry();
                    this.dbManager.ReviewDBGateway.ReleaseFramework();
                    this.dbManager.ReviewDBGateway.ActivitiesScheduledForUsers = null;
                    this.dbManager.ReviewDBGateway.ActivitiesScheduledByUsers = null;
                }
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        /// <summary>
        /// This Method will remove the old *.tmp files from the Upload folder 
        /// </summary>
        private void removeUploadFiles() {
            // The install folder path is used as a prefix with no separator added, so these paths
            // depend on getInstallDir ending with one.
            string directoryPath = GlobalUtils.getInstallDir() + @"Upload\";
            GlobalUtils.RemoveFilesOlderThenNDays(directoryPath, "*.tmp");
        }

        /// <summary>
        /// This Method will remove the old *.tmp files from the Download folder 
        /// </summary>
        private void removeDownloadFiles() {
            string directoryPath = GlobalUtils.getInstallDir() + @"Download\";
            GlobalUtils.RemoveFilesOlderThenNDays(directoryPath, "*.tmp");
        }
        private void removeLogFiles() {
            string directoryPath = GlobalUtils.getInstallDir() + @"Log\";
            // Unlike the Upload and Download folders, files of every name pattern in the Log
            // folder are subject to removal, not only .tmp files.
            GlobalUtils.RemoveFilesOlderThenNDays(directoryPath, "*.*");
        }

        /// <summary>
        /// Keeps a configuration backup in the install folder: it makes sure the folder exists,
        /// writes the backup when the file is missing, and writes it again when the old-file
        /// cleanup removed any .tmp file there.
        /// </summary>
        private void removeAdditionalSettingsBackupFile() {

            string installDir = GlobalUtils.getInstallDir();
            string additionalSettingsBkpFileName = installDir + @"settings.pelteria.tmp";

            FileInfo additionalSettingsBkpFileInfo = new FileInfo(additionalSettingsBkpFileName);
            DirectoryInfo additionalSettingsBkpDirInfo = additionalSettingsBkpFileInfo.Directory;
            // FileInfo is used only to reach the containing directory, which is created if it does
            // not exist so that the save below has somewhere to write.
            if (!additionalSettingsBkpDirInfo.Exists) {
                additionalSettingsBkpDirInfo.Create();
            }

            // A settings backup is made if none exists. If any old .tmp file in the install folder
            // was removed, the backup is rewritten. That deletion can include the backup itself.
            if (!File.Exists(additionalSettingsBkpFileName)) {
                configMgr.SaveConfigurationToXML(additionalSettingsBkpFileName);
            }

            bool deletedFlag = GlobalUtils.RemoveFilesOlderThenNDays(installDir, "*.tmp");
            if (deletedFlag) {
                configMgr.SaveConfigurationToXML(additionalSettingsBkpFileName);
            }


        }

        /// <summary>
        /// Starts the thread that acknowledges the UI while syncing or reviewing
        /// </summary>
        private void AcknowledgeUI() {
            // Each call starts a fresh heartbeat thread and overwrites acknowledgeUIThread.
            // StartDatabaseSync calls this once per database, so earlier heartbeat threads keep
            // looping until both in-process flags are false, and only the newest one is
            // interrupted by the finally blocks.
            if (this.SyncInProcess || this.ReviewInProcess) {
                acknowledgeUIThread = new Thread(new ThreadStart(this.StartAcknowledgeUI));
                acknowledgeUIThread.Name = "Acknowledge UI";
                acknowledgeUIThread.Start();
            }
        }

        private void StartAcknowledgeUI() {
            // Sends a heartbeat to the UI every 10 seconds while a sync or review runs. An
            // Interrupt from the finally blocks ends the loop, including during the Sleep.
            while (this.SyncInProcess || this.ReviewInProcess) {
                try {
                    // With a sync and a review both running, each tick sends two messages, one per
                    // process, each gated by its own acknowledge flag.
                    if (this.SyncInProcess) {
                        if (this.acknowledgeUIAboutSync) {
                            this.SendMessageToUI("SyncInProcess",
                                                        ProcessingType.Syncing,
                                                        null);
                        }
                        
                    }


                    if (this.ReviewInProcess) {
                        if (this.acknowledgeUIAboutReview) {
                            this.SendMessageToUI("ReviewInProcess",
                                                        ProcessingType.Reviewing,
                                                        null);
                        }
                    }

                    // The 10000 ms sleep sets the heartbeat period. An interrupt that arrives
                    // while the thread is not blocked is delivered at the next Sleep, so the loop
                    // still ends.
                    Thread.Sleep(10000);
                }
                catch (ThreadInterruptedException) {
                    break;
                }
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// This Method will control all the syncing mechanism. It will initialize ConfigurationManager and
        /// go through the list of PELTERIADatabases to be processed. For each of them it invokes StartDatabaseSync.
        /// </summary>
        /// <param name="syncMode"> Possible values are SyncNow, SendAllData, ReviewData</param>
        private void SyncExecute(SyncMode syncMode, SyncParams syncParams) {
            // appliedSyncMode is passed on unchanged as the initial mode for StartDatabaseSync.
            // originalSyncMode is what the finally block tests to skip the save and the success
            // message after a review.
            SyncMode appliedSyncMode = syncMode;
            SyncMode originalSyncMode = syncMode;
            // Holds the single error that ended the run. The finally block uses it to name the
            // user and database in the failure summary and, in MUP, to send one more formatted
            // message.
            SyncError syncError = null;
            SyncSummary syncSummary = new SyncSummary();
            // Set when a scheduled run is skipped because its schedule does not match. It stops
            // the finally block from recording a sync time, saving, or reporting success.
            bool isUseTimerIgnored = false;
            // Stays null for SUP, and then DetectNewSoftware.GetInstance in the finally block
            // receives null.
            PELTERIAAppSettingsMUP mupSettings = null;

            try
            {
                log.Info(string.Format("Syncing in mode: {0}", syncMode));
                // SyncInProcess is set inside the try, so the finally block clears it even when
                // loading the configuration fails.
                this.SyncInProcess = true;
                this.acknowledgeUIAboutSync = true;

                // Writes 1 to the registry busy value that StartSyncExecuteThread reads;
                // setSyncInProcessFalse in the finally block writes 0.
                this.setSyncInProcessTrue();

                // Errors collected in the last run are dropped, so the summary and e-mail describe
                // only this run.
                SyncErrorFactory.SyncErrorList = null;
                // So are the changes found in the last run: the save at the end of this run copies
                // the account fields over the console's settings only when this run changed them.
                this.m_isUserAccountTypeChanged = false;
                this.m_isSecurityPurchasedChanged = false;
                this.m_isSetForSendAllDataChanged = false;

                // A fresh chunk table for the run. StartUserSync replaces it again for every user,
                // and ReleaseSyncResources sets it to null after each one.
                UserSyncChunksTable = new Hashtable();

			    //create configuration manager
			    this.LoadConfigurationManager(syncMode);                

                // For MUP the proxy from the loaded settings is copied into the static
                // PELTERIAHttpManager.ProxySetting before any request, and a disabled proxy clears
                // it. With no Proxy section the static value left by an earlier run stays in
                // place.
                if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                    mupSettings = (PELTERIAAppSettingsMUP)configMgr.AppSettings;
                    if (mupSettings.Proxy != null) {
                        if (mupSettings.Proxy.Enabled) {
                            PELTERIAHttpManager.ProxySetting = mupSettings.Proxy;
                        } else {
                            PELTERIAHttpManager.ProxySetting = null;
                        }
                    }
                }
			    log.Debug("ConfigurationManager loaded");

                bool enableExtensiveLogs = configMgr.AppSettings.CreateExtensiveLogFiles;
                log.Debug(string.Format("\tEnable extensive logs:{0}", enableExtensiveLogs));
                // Extensive logging is switched on or off for each run from the freshly loaded
                // settings, so a change on disk takes effect at the next run.
                LogManager.EnableExtensiveLogs(enableExtensiveLogs);
                log.Debug("/Extensive logs enabled");

                originalSyncMode = syncMode;

                // The timer stays stopped during the run and is restarted in finally, so scheduled
                // runs do not overlap.
                this.SyncTimer.stopSyncTimer();

                if (this.SyncTimer.HasTimerFired) {

                    if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                        // A scheduled MUP run is checked against the MUP schedule once, before any
                        // database. A command-started MUP run skips this check entirely.
                        if (!configMgr.IsMUPSyncScheduled()) {
                            log.Debug("\tTimer fired, but MUP is not scheduled for syncing - abort");
                            isUseTimerIgnored = true;
                            // Returning here still runs finally. isUseTimerIgnored keeps a skipped
                            // scheduled run from recording a sync time.
                            return;
                        }
                    }

                    // A scheduled run starts the heartbeat here, before any database.
                    // Command-started runs first get it from StartDatabaseSync.
                    this.AcknowledgeUI();
                }

                // The validity check runs after the timer test, so an unscheduled MUP timer run
                // returns quietly even with an invalid configuration.
                if (!this.isValidConfigurationManager(this.configMgr)) {
                    this.m_isConfigValid = false;
                    log.Warn(string.Format("Attempting sync in mode:{0}. Invalid configuration manager - abort",
                                                                                                                syncMode));
                    throw new InvalidConfigurationException("The configuration file is not valid!. " 
                        + "Configuration must have at least one PELTERIA user account for each database!");
				}

                // Connects a run-level logger and hands it to the data processor. StartUserSync
                // connects a new one for each user, and the finally block disconnects whichever is
                // current.
                this.InitializeSyncLogger();
                this.dataProcessor.SetSyncLogger(this.syncLogger);

                UserSyncChunksTable.Clear();

                
                // The static plugin mode is updated only after validation. If the run fails
                // earlier, the outcome branches in the finally block still compare against the
                // previous run's mode.
                PluginMode = this.configMgr.PluginMode;

                // Database selection: a timer run visits every database, stopping in SUP at one
                // that is not scheduled; a command-started SUP run visits its single database; a
                // command-started MUP run visits only databases named in the parameters. For
                // example, with databases A and B and a list holding only B, only B is synced;
                // with no list, none is.
                for (int i = 0; i < configMgr.DBSettingsList.Length; i++) {
                    HHCDBSettings pelteriaDBSettings = configMgr.DBSettingsList[i];

                    // A scheduled SUP run stops at the first database whose schedule does not
                    // match. SUP has only one database.
                    if (this.SyncTimer.HasTimerFired) {
                        if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
                            if (!pelteriaDBSettings.IsSUPSyncScheduled()) {
                                log.Debug("\tTimer fired, but SUP is not scheduled for syncing - abort");
                                isUseTimerIgnored = true;
                                return;
                            }
                        }

                        this.StartDatabaseSync(syncMode, appliedSyncMode, pelteriaDBSettings, 
                                                                        configMgr, syncParams, null);
                    } 
                    else if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
                        this.StartDatabaseSync(syncMode, appliedSyncMode, pelteriaDBSettings,
                                                                        configMgr, syncParams, null);
                    }
                    else if (SyncParams != null 
                        && SyncParams.DatabaseNamesList != null 
                        && SyncParams.DatabaseNamesList.Contains(pelteriaDBSettings.CurrentDatabase)) {
                        this.StartDatabaseSync(syncMode, appliedSyncMode, pelteriaDBSettings,
                                                                        configMgr, syncParams, null);
                    }
                }
            }
            catch (ConfigurationFileNotFoundException cfnfEx) {
                // Each specific catch builds a new SyncError only when the exception has not been
                // added to the error list already; otherwise it reuses the error attached to the
                // exception, so one failure is not recorded twice.
                this.SyncFailed = true;
                if (!cfnfEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ConfigurationFileNotFound;
                    syncError.ErrorMessage = cfnfEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                }
                else {
                    syncError = cfnfEx.SyncError;
                }
                log.Error("\tConfiguration file not found: ", cfnfEx);
            }
            catch (ConfigurationLoadingFailedException clfEx) {
                this.SyncFailed = true;
                if (!clfEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ConfigurationLoadingFailed;
                    syncError.ErrorMessage = clfEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                }
                else {
                    syncError = clfEx.SyncError;
                }
                log.Error("\tFailed to load configuration file", clfEx);
            }
            catch (InvalidConfigurationException icEx) {
                this.SyncFailed = true;
                if (!icEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ConfigurationInvalid;
                    syncError.ErrorMessage = icEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                }
                else {
                    syncError = icEx.SyncError;
                }
                log.Error("\tInvalid configuration", icEx);
            }
            catch (DBLogonFailedException logonEx) {
                this.SyncFailed = true;
                if (!logonEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.DBLogonFailed;
                    syncError.ErrorMessage = logonEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                    // The logon exception carries the user and database it failed on, and they are
                    // copied into the error so the UI summary can name them.
                    syncError.DBUserName = logonEx.DBUserName;
                    syncError.DatabaseName = logonEx.DBName;
                }
                else {
                    syncError = logonEx.SyncError;
                }
                log.Error("\tFailed to logon to database", logonEx);
            }
            catch (MaxContactsLimitExceededException mceEx) {
                this.SyncFailed = true;
                if (!mceEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ContactCountLimitExceeded;
                    syncError.ErrorMessage = mceEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";

                    syncError.DBUserName = mceEx.DBUserName;
                    syncError.DatabaseName = mceEx.DBName;
                }
                else {
                    syncError = mceEx.SyncError;
                }
                log.Fatal("\tMax contacts limit exceeded. Error is: " + mceEx.Message);
            }
            catch (ConfigDataMaxSizeExceededException cdmseEx) {
                this.SyncFailed = true;
                if (!cdmseEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ConfigDataMaxSizeExceeded;
                    syncError.ErrorMessage = cdmseEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";

                    syncError.DBUserName = cdmseEx.DBUserName;
                    syncError.DatabaseName = cdmseEx.DBName;
                }
                else {
                    syncError = cdmseEx.SyncError;
                }
                log.Warn("\tMaximum size of configuration data exceeded. Error is: " + cdmseEx.Message);
            }
            catch (ThreadAbortException ex) {
                
                // A user cancel is not reported as a failure. An abort caused by an HTTP error
                // takes over the error the sender recorded.
                if (this.CancelSyncProcess) {
                    // The runtime raises ThreadAbortException again at the end of this catch,
                    // after the finally block below has run. An abort with neither a cancel flag
                    // nor an HTTP error leaves SyncFailed as it was.
                    log.Warn("\tThreadAbortException: Syncing process has been cancelled by the user");
                }
                else if (PELTERIADataSender.IsHttpException) {
                    this.SyncFailed = true;
                    PELTERIADataSender.IsHttpException = false;
                    syncError = PELTERIADataSender.httpConnectionError;
                    // ExceptionState is the object that was passed to Thread.Abort; when present,
                    // its text is appended to the error message the sender recorded.
                    if (syncError != null && ex.ExceptionState != null) {
                        syncError.ErrorMessage += ex.ExceptionState.ToString();
                    }
                    log.Error("\tThreadAbortException: Syncing failed.", ex);
                }
            }
            catch (SyncingCancelException) {
                // SyncingCancelException comes from InitializeDatabaseManager when a logon was
                // interrupted by an abort, and StartUserSync and StartDatabaseSync rethrow it
                // after sending their empty message.
                if (this.CancelSyncProcess) {
                    log.Warn("\tSyncingCancelException: Syncing process has been cancelled by the user");
                }
                else if (PELTERIADataSender.IsHttpException) {
                    this.SyncFailed = true;
                    PELTERIADataSender.IsHttpException = false;
                    syncError = PELTERIADataSender.httpConnectionError;
                }

            }
            catch (PELTERIAException hhce) {
                // Catches what SUP rethrows from StartDatabaseSync and StartUserSync, and the
                // wrapped failures from evaluateSyncExecuteMode. A fresh error here gets Unknown
                // severity, not the High used by the specific catches above.
                this.SyncFailed = true;
                if (!hhce.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.Unknown;
                    syncError.Category = SyncErrorCategory.UnknownCategory;
                    syncError.ErrorMessage = hhce.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";

                    syncError.DBUserName = hhce.DBUserName;
                    syncError.DatabaseName = hhce.DBName;
                }
                else {
                    syncError = hhce.SyncError;
                }
                log.Error("\tSyncing failed", hhce);

            }
            catch (Exception e) {
                // Any other exception always produces a new high-severity error, with no check for
                // an error already attached.
                this.SyncFailed = true;
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Interruption;
                syncError.Severity = SyncErrorSeverity.High;
                syncError.Category = SyncErrorCategory.UnknownCategory;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "SyncExecute";

                log.Error("\tError in syncExecute", e);
            }
            finally {
                // The heartbeat thread is stopped only if no review still needs it.
                if (this.acknowledgeUIThread != null) {
                    if (!this.ReviewInProcess) {
                        this.acknowledgeUIThread.Interrupt();
                    }
                }

                if (this.configMgr != null) {
                    //if MUP aborted the sync because it is not scheduled - do not record last time synced
                    if (originalSyncMode != SyncMode.ReviewData && !isUseTimerIgnored) {
                        // LastTimeSynced is set before the save, so it is recorded even for failed
                        // runs. Only review runs and skipped timer runs leave it untouched.
                        this.configMgr.LastTimeSynced = DateTime.Now;
                        try {
                            // A failure here replaces syncError with a medium-severity
                            // SaveConfigurationChanges error, so in MUP the single-error message
                            // below reports the save failure instead of the error that ended the
                            // run.
                            this.configMgr.SaveConfigurationFromSE(this.m_isUserAccountTypeChanged,
                                                                    this.m_isSecurityPurchasedChanged,
                                                                    this.m_pelteriaPlusType,
                                                                    this.m_isSetForSendAllDataChanged);                            
                        }
                        catch (Exception ex) {
                            syncError = SyncErrorFactory.CreateSyncError();
                            syncError.SyncStatus = SyncingStatus.SaveConfigurationChanges;
                            syncError.Severity = SyncErrorSeverity.Medium;
                            syncError.Category = SyncErrorCategory.ConfigurationInvalid;
                            syncError.ErrorMessage = ex.Message;
                            syncError.ClassName = "SyncManager";
                            syncError.MethodName = "SyncExecute";

                            log.Error("\tError in syncExecute", ex);
                        }
                    }
				}


                // The collapsed list replaces the shared one, so the summary text, the UI message
                // and the e-mail alert all read one entry per class, method and category.
                SyncErrorFactory.SyncErrorList = this.FilterSyncErrorList();

                // Cleared before the outcome messages, so a heartbeat thread still looping does
                // not send SyncInProcess after the final result.
                this.acknowledgeUIAboutSync = false;
                
                if (this.configMgr != null) {
                    // There are three outcomes. A clean run reports completion. Errors collected
                    // while the sync itself went on report ProcessingStopped. A failure flag
                    // reports ProcessingAborted. In MUP, the last two also send the e-mail alert.
                    if (!this.SyncFailed && SyncErrorFactory.SyncErrorList.Count == 0) {
                        // A clean run that was a skipped timer run or a review sends nothing here.
                        if (!isUseTimerIgnored
                            && (originalSyncMode != SyncMode.ReviewData)) {
                            syncSummary.LastTimeSync = this.configMgr.LastTimeSynced;

                            // ProcessingContinues is the notice the UI receives for a clean sync,
                            // carrying only the last sync time.
                            this.SendMessageToUI("SyncInProcess",
                                                        ProcessingType.ProcessingContinues,
                                                        syncSummary);
                            this.acknowledgeUIAboutReview = false;
                        }
                    }
                    else if (!this.SyncFailed && SyncErrorFactory.SyncErrorList.Count > 0) {
                        // This branch means the run itself did not fail, but errors were collected
                        // along the way, for example a MUP user whose failure was recorded while
                        // the other users went on.
                        string errorMessage = this.FormatErrorMessages();
                        log.Info("SYNC ERROR SUMMARY:\r\n" + errorMessage);

                        syncSummary.LastTimeSync = this.configMgr.LastTimeSynced;

                        //do not display the cancel status in SUP, this is designed because it should
                        //immediately show back to the command center and allow the user to close
                        //the application, the user should not wait for the cancel process to complete
                        //but should allow the application to continue in the background.
                        if (PluginMode == PELTERIAPluginMode.SUP && this.CancelSyncProcess) {
                            errorMessage = "Canceling";
                        }

                        // When the configuration was invalid, nothing is shown in the UI. Only the
                        // log and the alert report the problem.
                        if (this.m_isConfigValid) {
                            // ProcessingStopped marks a run that went on despite recorded errors,
                            // as opposed to ProcessingAborted below.
                            this.SendErrorMessageToUI("SyncFailed",
                                                            ProcessingType.ProcessingStopped,
                                                            syncSummary,
                                                            errorMessage);
                        }

                        //send error alert
                        if (PluginMode == PELTERIAPluginMode.MUP) {
                            this.SendErrorAlert();
                        }
                    }
                    else if (SyncFailed || SyncErrorFactory.SyncErrorList.Count > 0) {
                        //sync failed
                        string errorMessage = this.FormatErrorMessages();
                        log.Info("SYNC ERROR SUMMARY:\r\n" + errorMessage);

                        // The failure summary uses the sync time set before the save, so it
                        // reports when this run ended even though the run failed.
                        syncSummary.LastTimeSync = this.configMgr.LastTimeSynced;

                        //do not display the cancel status in SUP, this is designed because it should
                        //immediately show back to the command center and allow the user to close
                        //the application, the user should not wait for the cancel process to complete
                        //but should allow the application to continue in the background.
                        if (PluginMode == PELTERIAPluginMode.SUP && this.CancelSyncProcess) {
                            errorMessage = "Canceling";
                        }

                        // syncSummary is created at the start of this method and its UserName is
                        // not set before this point, so the user and database shown come from
                        // syncError when that error names a database user.
                        if (syncSummary.UserName == null) {
                            if (syncError != null) {
                                if (syncError.DBUserName != "") {
                                    syncSummary.UserName = syncError.DBUserName;
                                    syncSummary.DatabaseName = syncError.DatabaseName;
                                }
                            }
                        }

                        if (this.m_isConfigValid) {
                            this.SendErrorMessageToUI("SyncFailed",
                                                            ProcessingType.ProcessingAborted,
                                                            syncSummary,
                                                            errorMessage);
                        }

                        //send error alert
                        if (PluginMode == PELTERIAPluginMode.MUP) {
                            this.SendErrorAlert();
                        }
                    }
                    
                    // For MUP, the one error that ended the run is also sent on its own, with the
                    // database and user taken from it.
                    if (syncError != null && configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                        string formattedErrorDescription = this.FormatErrorMessage(syncError);

						// This summary overwrites the database and user with those of the ending
						// error, so it names where the run stopped rather than the last user
						// processed.
						syncSummary.LastTimeSync = configMgr.LastTimeSynced;
						syncSummary.DatabaseName = syncError.DatabaseName;
						syncSummary.UserName = syncError.DBUserName;

                        if (this.m_isConfigValid) {
                            this.SendErrorMessageToUI("SyncStatusInfo",
                                                            ProcessingType.ProcessingAborted,
                                                            syncSummary,
                                                            formattedErrorDescription);
                        }
					}
                }

                // Failure and cancel flags are cleared here so that the next run starts clean,
                // because this instance is reused.
                this.SyncFailed = false;

                //reset timer
                if (this.SyncTimer != null) {
                    // HasTimerFired is cleared before the restart, so the next command-started run
                    // is not mistaken for a scheduled one; the timer restarts even after a skipped
                    // or failed run.
                    this.SyncTimer.HasTimerFired = false;
                    this.SyncTimer.startSyncTimer();
                }

                try {
                    this.ResetSyncLogger();
				}
				catch (Exception ex) {
					// A disconnect failure is only logged, so the busy flags below are still
					// cleared.
					log.Warn("Error resetting SyncLogger: " + ex.Message);
				}

                this.SyncInProcess = false;
                this.CancelSyncProcess = false;

                // The registry flag is cleared after the in-memory flags, so another process
                // blocked by it sees the sync as finished.
                this.setSyncInProcessFalse();

				try {
                    // Runs after the busy flags are cleared. Failures here and in the version
                    // check are only logged, so they never change the run's reported outcome.
                    GlobalUtils.ReplaceLocation();

					this.detectNewVersion = 
                            DetectNewSoftware.GetInstance(mupSettings);
				}
				catch (Exception ex) {
					log.Warn("Error detecting new version: " + ex.Message);
				}

                log.Info(string.Format("/Syncing in mode {0}", syncMode));
            }
        }

        private void ReviewExecute(SyncMode syncMode, SyncParams syncParams) {
            // Review counterpart of SyncExecute, on its own thread. It loads the configuration in
            // review mode, validates it, and calls StartDatabaseSync in ReviewData mode for the
            // chosen databases, which collects counts and sizes without sending. It does not stop
            // the timer, save the configuration or send e-mail alerts.
            SyncError syncError = null;

            SyncMode originalsyncMode = syncMode;
            SyncSummary syncSummary = new SyncSummary();

            try {

			    log.Info("Review mode");
                this.ReviewInProcess = true;
                this.acknowledgeUIAboutReview = true;

                this.setReviewInProcessTrue();
			
			    //create configuration manager
			    this.LoadConfigurationManager(syncMode);
			    // LoadConfigurationManager loads with the review flag because the mode passed in
			    // is ReviewData.
			    log.Debug("ConfigurationManager loaded");

                bool enableExtensiveLogs = configMgr.AppSettings.CreateExtensiveLogFiles;
                log.Debug(string.Format("\tEnable extensive logs:{0}", enableExtensiveLogs));
                LogManager.EnableExtensiveLogs(enableExtensiveLogs);
                log.Debug("/Extensive logs enabled");

                if (!this.isValidConfigurationManager(this.configMgr)) {
                    log.Warn(string.Format("Attempting sync in mode:{0}. Invalid configuration manager - abort",
                                                                                                                syncMode));
                    throw new InvalidConfigurationException("The configuration file is not valid");
				}


                PluginMode = this.configMgr.PluginMode;

                // There is no timer branch here: SUP reviews its single database, and MUP reviews
                // only databases named in the SyncParams list, so a MUP review without parameters
                // reviews nothing.
                for (int i = 0; i < configMgr.DBSettingsList.Length; i++) {

                    HHCDBSettings pelteriaDBSettings = configMgr.DBSettingsList[i];


                    if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
                        this.StartDatabaseSync(syncMode, originalsyncMode, pelteriaDBSettings,
                                                                    configMgr, syncParams, null);
                    }
                    else if (SyncParams != null
                        && SyncParams.DatabaseNamesList != null
                        && SyncParams.DatabaseNamesList.Contains(pelteriaDBSettings.CurrentDatabase)) {

                        this.StartDatabaseSync(syncMode, originalsyncMode, pelteriaDBSettings,
                                                                    configMgr, syncParams, null);
                    }
                }
            }
            catch (ConfigurationFileNotFoundException cfnfEx) {
                this.SyncFailed = true;
                if (!cfnfEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ConfigurationFileNotFound;
                    syncError.ErrorMessage = cfnfEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "SyncExecute";
                }
                else {
                    syncError = cfnfEx.SyncError;
                }
                log.Error("\tConfiguration file not found: ", cfnfEx);
            }
            catch (ConfigurationLoadingFailedException clfEx) {
                this.ReviewFailed = true;
                if (!clfEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ConfigurationLoadingFailed;
                    syncError.ErrorMessage = clfEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                }
                else {
                    syncError = clfEx.SyncError;
                }
                log.Error("\tFailed to load configuration file", clfEx);
            }
            catch (InvalidConfigurationException icEx) {
                this.ReviewFailed = true;
                if (!icEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ConfigurationInvalid;
                    syncError.ErrorMessage = icEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                }
                else {
                    syncError = icEx.SyncError;
                }
                log.Error("\tInvalid configuration", icEx);
            }
            catch (DBLogonFailedException logonEx) {
                this.ReviewFailed = true;
                if (!logonEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.DBLogonFailed;
                    syncError.ErrorMessage = logonEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                    syncError.DBUserName = logonEx.DBUserName;
                    syncError.DatabaseName = logonEx.DBName;
                }
                else {
                    syncError = logonEx.SyncError;
                }
                log.Error("\tFailed to logon to database", logonEx);
            }
            catch (MaxContactsLimitExceededException mceEx) {
                this.ReviewFailed = true;
                if (!mceEx.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.High;
                    syncError.Category = SyncErrorCategory.ContactCountLimitExceeded;
                    syncError.ErrorMessage = mceEx.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";

                    syncError.DBUserName = mceEx.DBUserName;
                    syncError.DatabaseName = mceEx.DBName;
                }
                else {
                    syncError = mceEx.SyncError;
                }
                log.Fatal("\tMax contacts limit exceeded. Error is: " + mceEx.Message);
            }
            catch (ThreadAbortException) {
                // These catches do not set ReviewFailed themselves; whether the finally block
                // reports completion depends on what the lower levels set before the exception
                // arrived.
                log.Warn("\tReview process has been cancelled by the user");
            }
            catch (SyncingCancelException) {
                log.Warn("\tReview process has been cancelled by the user");
            }
            catch (PELTERIAException hhce) {
                this.ReviewFailed = true;
                if (!hhce.IsAddedToErrorList) {
                    syncError = SyncErrorFactory.CreateSyncError();
                    syncError.SyncStatus = SyncingStatus.Interruption;
                    syncError.Severity = SyncErrorSeverity.Unknown;
                    syncError.Category = SyncErrorCategory.UnknownCategory;
                    syncError.ErrorMessage = hhce.Message;
                    syncError.ClassName = "SyncManager";
                    syncError.MethodName = "ReviewExecute";
                    syncError.DBUserName = hhce.DBUserName;
                    syncError.DatabaseName = hhce.DBName;
                }
                else {
                    syncError = hhce.SyncError;
                }
                log.Error("\tSyncing failed", hhce);

            }
            catch (Exception e) {
                this.ReviewFailed = true;
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Interruption;
                syncError.Severity = SyncErrorSeverity.High;
                syncError.Category = SyncErrorCategory.UnknownCategory;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "ReviewExecute";
                log.Error("\tError in syncExecute", e);
            }
            finally {
                // Collapses duplicate errors so that FormatErrorMessages below lists each class,
                // method and category once.
                SyncErrorFactory.SyncErrorList = this.FilterSyncErrorList();

                if (this.acknowledgeUIThread != null) {
                    if (!this.SyncInProcess) {
                        this.acknowledgeUIThread.Interrupt();
                    }
                }

                if (this.configMgr != null) {

                    // Review success or failure depends only on ReviewFailed. The
                    // configuration-file-not-found catch sets SyncFailed and not ReviewFailed.
                    if (!this.ReviewFailed) {
                        // ReviewCompleted carries this method's empty summary. The counts and
                        // sizes reach the UI earlier, in the ReviewData message that StartUserSync
                        // sends for each user.
                        this.SendMessageToUI("ReviewInProcess",
                                                        ProcessingType.ReviewCompleted,
                                                        syncSummary);
                    }
                    else {
                        string formattedErrorDescription = this.FormatErrorMessages();
                        // For a cancelled review the UI gets the word Canceling instead of the
                        // formatted error list, while the log still records it.
                        if (this.CancelReviewProcess) {
                            formattedErrorDescription = "Canceling";
                        }
                        log.Info("REVIEW ERROR SUMMARY:\r\n" + formattedErrorDescription);

                        this.acknowledgeUIAboutReview = false;

                        this.SendErrorMessageToUI("ReviewFailed",
                                                        ProcessingType.ReviewFailed,
                                                        syncSummary,
                                                        formattedErrorDescription);
                    }
                }
                // Cleared here so a failure does not carry into the next review on this reused
                // instance.
                this.ReviewFailed = false;
                this.ReviewInProcess = false;
                this.CancelReviewProcess = false;

                // The registry review value is reset last; StartReviewExecuteThread does not read
                // it.
                this.setReviewInProcessFalse();
			    log.Info("/Review mode");
            }
        }
        /// <summary>
        /// This Method will control all database syncing mechanism. It goes through the list of Users to be processed
        /// and invokes method StartUserSync which does all the necessary syncing for each user.
        /// </summary>
        /// <param name="syncMode"> Possible values are SyncNow, SendAllData, ReviewData</param>
        /// <param name="initialSyncMode"> Possible values are SyncNow, SendAllData, ReviewData</param>
        /// <param name="pelteriaDBSettings"> Defines all database parameters for syncing</param>
        /// <param name="configMgr"> Current configuration manager</param>
        public void StartDatabaseSync(SyncMode syncMode, SyncMode initialSyncMode, HHCDBSettings pelteriaDBSettings,
                                                ConfigurationMgr configMgr, SyncParams syncParams, DBGateway dbGateway) {
            // Processes one database: it announces the start, starts a heartbeat, picks users and
            // calls StartUserSync for each. In SUP, failures are rethrown so SyncExecute ends the
            // run; in MUP they become a SyncError and a failure flag, and the method returns
            // normally so the next database runs. The dbGateway argument is passed down unchanged.
            PELTERIAUser pelteriaUser = null;
            SyncMode appliedSyncMode = syncMode;
            // These stay empty unless the try completes or a catch fills them, and the finally
            // block writes them into the database's stored status for non-review modes.
            string syncStatusDescription = "";
            string status = "";
            SyncError syncError = null;
            SyncSummary syncSummary = new SyncSummary();
            // Review runs do not report a start to the UI. Only real syncs show progress.
            if (syncMode != SyncMode.ReviewData) {
                syncSummary.SyncStartTime = DateTime.Now;
                this.SendMessageToUI("SyncStatusInfo",
                                ProcessingType.ProcessingStarted,
                                syncSummary);
            }
            log.Debug("AcknowledgeUI");
            this.AcknowledgeUI();

			// The start time is stored even for a review, although the finally block writes the
			// end time and status only for other modes.
			pelteriaDBSettings.SyncStatus.LastTimeSyncStart = DateTime.Now;
            log.Info(string.Format("Syncing database:{0} in mode: {1}", pelteriaDBSettings.CurrentDatabase, syncMode));

            try {
                if (syncMode == SyncMode.SendAllData) {
                    // This database mark is what StartUserSync reads to flag the chosen users for
                    // a full send; StartUserSync clears it again after handling each user.
                    pelteriaDBSettings.IsSetForSendAllData = true;
                    log.Debug("pelteriaDBSettings.IsSetForSendAllData is set to true -1.");
                }

                log.Debug(string.Format("\tPlugin mode:{0}; Timer fired:{1};",
                                                            configMgr.PluginMode, this.SyncTimer.HasTimerFired));
                #region SUP
                if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
                    
                    // In SUP, isValidConfigurationManager guarantees exactly one database with
                    // exactly one user, so index 0 is safe to use.
                    pelteriaUser = pelteriaDBSettings.UserList[0];

                    log.Debug(string.Format("\t\tUser:{0}; Auto sync:{1}",
                                                            pelteriaUser.DBUserName,
                                                            pelteriaUser.SyncON));

                    // When the timer starts the sync, only users with auto-sync on are included. A
                    // manual start syncs the user regardless.
                    if (this.SyncTimer.HasTimerFired) {
                        if (pelteriaUser.SyncON) {
                            this.StartUserSync(syncMode, initialSyncMode, pelteriaDBSettings,
                                                pelteriaUser, configMgr, dbGateway, syncParams);
                        }
                        
                    }
                    else {
                        this.StartUserSync(syncMode, initialSyncMode, pelteriaDBSettings,
                                                pelteriaUser, configMgr, dbGateway, syncParams);
                    }                    
                }
                #endregion

                #region MUP
                if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                    // MUP user selection: a timer run takes users with auto-sync on; a command run
                    // with a non-empty user name list takes only the listed users; otherwise every
                    // user. For example, with users X and Y, the list [Y] and no timer, only Y is
                    // synced.
                    for (int userIndex = 0; userIndex < pelteriaDBSettings.UserList.Length;
                                                                            userIndex++) {
                        pelteriaUser = pelteriaDBSettings.UserList[userIndex];

                        log.Debug(string.Format("\t\tUser:{0} Autosync:{1}",
                                                            pelteriaUser.DBUserName,
                                                            pelteriaUser.SyncON));
                        if (this.SyncTimer.HasTimerFired) {
                            if (pelteriaUser.SyncON) {
                                this.StartUserSync(syncMode, initialSyncMode, pelteriaDBSettings,
                                                        pelteriaUser, configMgr, dbGateway, syncParams);
                            }
                        }
                        else if (SyncParams.PELTERIAUserNamesList != null && SyncParams.PELTERIAUserNamesList.Count != 0) {
                            if (SyncParams.PELTERIAUserNamesList.Contains(pelteriaUser.PELTERIAUserName)) {
                                this.StartUserSync(syncMode, initialSyncMode, pelteriaDBSettings,
                                                        pelteriaUser, configMgr, dbGateway, syncParams);
                            }
                        }
                        else {
                            this.StartUserSync(syncMode, initialSyncMode, pelteriaDBSettings,
                                                        pelteriaUser, configMgr, dbGateway, syncParams);
                        }

                    }
                }
                #endregion

                // Written only if every selected user returned normally. In MUP, user failures are
                // caught inside StartUserSync, so a database can be stored as ok while the run's
                // SyncFailed flag is set.
                syncStatusDescription = this.getResourceString("sync.status.description.ok");
                status = this.getResourceString("sync.status.ok");
            }
            catch (SyncingCancelException cancelEx) {
                // A cancel at the database level splits a new empty holder, which yields one empty
                // chunk; that chunk is serialised for the user being processed, registered, logged
                // and queued, and the cancel is then rethrown to SyncExecute.
                syncStatusDescription = this.getResourceString("sync.status.description.failed") + cancelEx.Message;
                status = this.getResourceString("sync.status.failed");

                //canceling the syncing
                PELTERIAUserXmlData sendUserXmlData = null;

                PELTERIADataHolder pelteriaSendDataHolder = new PELTERIADataHolder();

                PELTERIADataHolder[] splitedPELTERIASendDataHolder = this.SplitDataHolderInChunks(pelteriaSendDataHolder);

                DTOUserSyncChunk dtoUserSyncChunk = new DTOUserSyncChunk(pelteriaUser);
                string hasAllUsersData;

                for (int i = 0; i < splitedPELTERIASendDataHolder.Length; i++) {

                    // With a single empty chunk, i is 0, so a SendAllData cancel sends it marked
                    // as carrying all users' data.
                    if (syncMode == SyncMode.SendAllData && i == 0) {
                        hasAllUsersData = "true";
                    }
                    else {
                        hasAllUsersData = "false";
                    }
                    sendUserXmlData = this.dataProcessor.SerializeUserData(
                                            splitedPELTERIASendDataHolder[i], syncMode, configMgr.PluginMode,
                                            pelteriaDBSettings.SyncConfig,
                                            pelteriaUser, configMgr.AppSettings.PELTERIAServer, hasAllUsersData);
                    sendUserXmlData.DBUserName = pelteriaUser.DBUserName;
                    sendUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;

                    dtoUserSyncChunk.UserXmlDataList.Add(sendUserXmlData);
                    this.dataProcessor.MoveSentDataToLog();
                }

                if (UserSyncChunksTable == null) {
                    UserSyncChunksTable = new Hashtable();
                }
                // Adding a user that already has an entry in the table throws inside this catch
                // block. The ThreadAbort path below guards against that with its own try.
                UserSyncChunksTable.Add(pelteriaUser.PELTERIAUserName, dtoUserSyncChunk);

                log.Debug("Send empty xml file from SyncingCancelException-db");
                // Only the last serialised chunk goes to SendUserData directly; with one empty
                // chunk that is the only one.
                SendUserData(sendUserXmlData);

                throw cancelEx;
            }
            catch (ThreadAbortException thEx) {
                // The runtime raises ThreadAbortException again at the end of this catch, so in
                // MUP the flags set below do not stop the abort from reaching SyncExecute.
                syncStatusDescription = this.getResourceString("sync.status.description.failed") + thEx.Message;
                status = this.getResourceString("sync.status.failed");

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Continuous;
                syncError.Severity = SyncErrorSeverity.Medium;
                syncError.Category = SyncErrorCategory.UnknownCategory;
                syncError.ErrorMessage = thEx.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "StartDatabaseSync";
                syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                syncError.DBUserName = pelteriaUser.DBUserName;

                syncStatusDescription = this.getResourceString("sync.status.description.failed") + thEx.Message;
                status = this.getResourceString("sync.status.failed");

                //canceling the syncing
                PELTERIAUserXmlData sendUserXmlData = null;

                PELTERIADataHolder pelteriaSendDataHolder = new PELTERIADataHolder();

                PELTERIADataHolder[] splitedPELTERIASendDataHolder = this.SplitDataHolderInChunks(pelteriaSendDataHolder);

                DTOUserSyncChunk dtoUserSyncChunk = new DTOUserSyncChunk(pelteriaUser);
                string hasAllUsersData;

                for (int i = 0; i < splitedPELTERIASendDataHolder.Length; i++) {

                    if (syncMode == SyncMode.SendAllData && i == 0) {
                        hasAllUsersData = "true";
                    }
                    else {
                        hasAllUsersData = "false";
                    }

                    sendUserXmlData = this.dataProcessor.SerializeUserData(
                                            splitedPELTERIASendDataHolder[i], syncMode, configMgr.PluginMode,
                                            pelteriaDBSettings.SyncConfig,
                                            pelteriaUser, configMgr.AppSettings.PELTERIAServer, hasAllUsersData);
                    sendUserXmlData.DBUserName = pelteriaUser.DBUserName;
                    sendUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;

                    dtoUserSyncChunk.UserXmlDataList.Add(sendUserXmlData);
                    this.dataProcessor.MoveSentDataToLog();
                }

                try {
                    if (UserSyncChunksTable == null) {
                        UserSyncChunksTable = new Hashtable();
                    }
                    UserSyncChunksTable.Add(pelteriaUser.PELTERIAUserName, dtoUserSyncChunk);
                }
                catch (Exception ex) {
                    log.Warn("sync chunks table add: " + ex.Message);
                }

                log.Debug("Send empty xml file from ThreadAbortException-db");
                SendUserData(sendUserXmlData);



                // In SUP the failure is passed up to SyncExecute as an PELTERIAException. In MUP it is
                // recorded in the flags, and the loop continues with the next database.
                if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
                    throw new PELTERIAException(thEx.Message, string.Empty, pelteriaDBSettings.CurrentDatabase);
                }

                if (syncMode != SyncMode.ReviewData) {
                    this.SyncFailed = true;
                }
                else {
                    this.ReviewFailed = true;
                }
            }
            catch (PELTERIAException hhce) {
                // The new error and the database name are attached to the exception before the SUP
                // rethrow, so SyncExecute's handler can reuse them when the exception is marked as
                // already added.
                log.Fatal("Syncing database failed", hhce);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Continuous;
                syncError.Severity = SyncErrorSeverity.Medium;
                syncError.Category = SyncErrorCategory.UnknownCategory;
                syncError.ErrorMessage = hhce.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "StartDatabaseSync";
                syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                syncError.DBUserName = pelteriaUser.DBUserName;

                hhce.SyncError = syncError;
                syncStatusDescription = this.getResourceString("sync.status.description.failed") + hhce.Message;
                status = this.getResourceString("sync.status.failed");
                hhce.DBName = pelteriaDBSettings.CurrentDatabase;

                if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
                    throw hhce;
                }

                if (syncMode != SyncMode.ReviewData) {
                    this.SyncFailed = true;
                }
                else {
                    this.ReviewFailed = true;
                }
            }
            catch (Exception e) {
                // An unexpected failure is rethrown in SUP as a PELTERIAException carrying the
                // message and database name, so SyncExecute handles it under its PELTERIAException
                // catch.
                log.Fatal("Syncing database failed", e);
                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Continuous;
                syncError.Severity = SyncErrorSeverity.Medium;
                syncError.Category = SyncErrorCategory.UnknownCategory;
                syncError.ErrorMessage = e.Message;
                syncError.ClassName = "SyncManager";
                syncError.MethodName = "StartDatabaseSync";
                syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                syncError.DBUserName = pelteriaUser.DBUserName;

                syncStatusDescription = this.getResourceString("sync.status.description.failed") + e.Message;
                status = this.getResourceString("sync.status.failed");


                if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
                    throw new PELTERIAException(e.Message, string.Empty, pelteriaDBSettings.CurrentDatabase);
                }

                if (syncMode != SyncMode.ReviewData) {
                    this.SyncFailed = true;
                }
                else {
                    this.ReviewFailed = true;
                }


            }
            finally {
                // Review does not touch the stored sync status, so a review never changes the
                // last-sync information.
                if (syncMode != SyncMode.ReviewData) {
                    pelteriaDBSettings.SyncStatus.LastTimeSyncEnd = DateTime.Now;
                    pelteriaDBSettings.SyncStatus.SyncStatusDescription = syncStatusDescription;
                    pelteriaDBSettings.SyncStatus.Status = status;
                }
				


                if (syncMode != SyncMode.ReviewData) {
                    // In MUP a database-level error is also sent to the UI as
                    // SynchronizationFailed, with only the database name in this method's summary.
                    if (syncError != null && configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                        string formattedErrorDescription = this.FormatErrorMessage(syncError);

                        syncSummary.DatabaseName = syncError.DatabaseName;

                        this.SendErrorMessageToUI("SyncStatusInfo",
                                                        ProcessingType.SynchronizationFailed,
                                                        syncSummary,
                                                        formattedErrorDescription);
                    }
                }

                log.Info(string.Format("/Syncing database:{0} in mode: {1}", pelteriaDBSettings.CurrentDatabase, syncMode));
            }
        }
        /// <summary>
        /// This Method will do all syncing work for one user. Synchronization is done in the following steps:
        ///    configuration synchronization
        ///    update type setting
        ///    data sending to mWare
        ///    data receiving from mWare
        ///    data processing
        ///    data applying 
        ///    changing update types
        /// </summary>
        /// <param name="originalSyncMode"> Possible values are SyncNow, SendAllData, ReviewData</param>
        /// <param name="initialSyncMode"> Possible values are SyncNow, SendAllData, ReviewData</param>
        /// <param name="pelteriaDBSettings"> Defines all database parameters for syncing</param>
        /// <param name="pelteriaUser"> User to be synchronized</param>
        /// <param name="configMgr"> Current configuration manager</param>
        public void StartUserSync(SyncMode originalSyncMode, SyncMode initialSyncMode, HHCDBSettings pelteriaDBSettings,
                                    PELTERIAUser pelteriaUser, ConfigurationMgr configMgr, DBGateway dbGateway, SyncParams syncParams) {
            // Per-user pipeline. It logs on, may promote the mode to SendAllData or EraseAllData,
            // then follows the erase, review or sync path. The sync path receives all pending
            // chunks, sends the configuration when needed, collects local data, applies received
            // updates, splits outgoing data into chunks, queues them and waits for the chunk table
            // to empty. MUP errors are recorded and swallowed; SUP errors are rethrown. The
            // finally block logs off and releases resources.
            PELTERIAUserXmlData sendUserXmlData = null;
            PELTERIAUserXmlData receivedUserXmlData = null;
            PELTERIADataHolder pelteriaSendDataHolder = null;

            PELTERIADataHolder pelteriaReceivedDataHolder = null;
            SyncError syncError = null;
            string syncStatusDescription = "";
            string status = "";
            PELTERIAUserXmlData acknowledgeUserXmlData = null;

            // syncMode starts as the caller's mode and may be promoted several times below.
            // originalSyncMode is used only in the log line, and initialSyncMode only in UI
            // notices.
            SyncMode syncMode = originalSyncMode;

            DTOSyncConfig dtoSyncConfig = null;

            SyncSummary syncSummary = new SyncSummary();

            // Read once per user. It is passed to ApplyUpdatesFromMWare and
            // ClearSyncLoggerForUser, and it picks between the two log formats that either include
            // or omit secondary contacts.
            bool enableGenericCommand = ConfigurationMgr.IsSyncSecondaryContactsEnabled();

            log.Info("Original sync mode: " + originalSyncMode.ToString());
            try {
                //-->1. Configuration Synchronization				
                this.dbManager = DatabaseManager.GetInstance();
                // From here on the gateway used is the database manager's, whatever the caller
                // passed in.
                dbGateway = this.dbManager.DBGateway;

                // A logger is connected per user and disconnected again in the finally block, so
                // each user works against its own connection.
                this.InitializeSyncLogger();
                this.dataProcessor.SetSyncLogger(this.syncLogger);

                // A fresh table per user, so an entry left by an earlier user cannot make this
                // user's Add throw.
                UserSyncChunksTable = new Hashtable();
                UserSyncChunksTable.Clear();

                // In MUP this logs on as the user; in SUP it does nothing. A logon failure
                // surfaces as DBLogonFailedException, or as SyncingCancelException when the logon
                // was interrupted by an abort.
                this.InitializeDatabaseManager(configMgr.PluginMode, pelteriaDBSettings, pelteriaUser, dbGateway);

                // A user whose configuration was never sent cannot do an incremental sync, so the
                // run is promoted to a full send.
                if (syncMode.Equals(SyncMode.SyncNow) && !pelteriaUser.IsConfigSent) {
                    syncMode = SyncMode.SendAllData;
                    log.Info("\tConfiguration has not been sent - switch to SendAllData mode");
				}
                // CreateConfigData fills the SendAllData and SyncNow DTO fields that the
                // config-sending step uses later. It can also promote the mode when the config
                // needs field info.
                if (syncMode != SyncMode.ReviewData) {
                    syncMode = this.CreateConfigData(syncMode, pelteriaDBSettings, pelteriaUser,
                                            (PELTERIAAppSettingsMUP)configMgr.AppSettings);
                }

                

                // Marking the database again here covers the promoted cases, such as a first sync
                // or a configuration that needs field info.
                if (syncMode == SyncMode.SendAllData) {
                    log.Info("\tSendAllDataMode - reseting the DBSyncLog");
                    pelteriaDBSettings.IsSetForSendAllData = true;
                    log.Debug("pelteriaDBSettings.IsSetForSendAllData is set to true-2.");
                }

                // This database-level flag is consumed here: it is pushed down to the chosen users
                // and then cleared. It is set by StartDatabaseSync or by the SendAllData promotion
                // above.
                if (pelteriaDBSettings.IsSetForSendAllData) {
                    log.Debug("\tFlag only selected users for SendAlldata");
                    //flag only the selected users for SendAlldata
                    foreach (PELTERIAUser selectedPELTERIAUser in pelteriaDBSettings.UserList)
                    {
                        if (syncParams != null && syncParams.PELTERIAUserNamesList != null)
                        {
                            // For example, with users A, B and C, the list [A, C] and A being
                            // synced now, only A is flagged in this call; C is flagged when its
                            // own turn comes.
                            foreach (string selectedPelteriaUserNames in syncParams.PELTERIAUserNamesList)
                            {
                                // Only the user being synced now is flagged, and only if the
                                // caller listed that user. Other selected users are flagged when
                                // their own turn comes.
                                if (selectedPelteriaUserNames.Equals(selectedPELTERIAUser.PELTERIAUserName)
                                    && selectedPelteriaUserNames.Equals(pelteriaUser.PELTERIAUserName))
                                {
                                    selectedPELTERIAUser.IsSetForSendAllData = true;
                                    log.Debug("selectedPELTERIAUser.IsSetForSendAllData is set to true -1:" + selectedPELTERIAUser.PELTERIAUserName);
                                }
                            }
                        }
                    }

                    // When no parameters are given (the SUP or timer path), every user whose
                    // configuration has not been sent is flagged for a full send.
                    if (syncParams == null) {
                        foreach (PELTERIAUser selectedPELTERIAUser in pelteriaDBSettings.UserList) {
                            if (!selectedPELTERIAUser.IsConfigSent) {
                                selectedPELTERIAUser.IsSetForSendAllData = true;
                            }
                            log.Debug("selectedPELTERIAUser.IsSetForSendAllData is set to true -2:" + selectedPELTERIAUser.PELTERIAUserName);
                        }
                    }

                    //rewrite the boolean value to indicate that all users are processed
                    pelteriaDBSettings.IsSetForSendAllData = false;
                    log.Debug("pelteriaDBSettings.IsSetForSendAllData is set to false.");
                }

                // The MUP SyncingUser notice carries the initial mode, not any promoted one, so
                // the UI shows the mode that was requested.
                if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                    //send ui sync info
                    syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;
                    syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                    syncSummary.SyncMode = initialSyncMode;
                    syncSummary.UserSyncStartTime = DateTime.Now;

                    if (syncMode != SyncMode.ReviewData) {
                        SendMessageToUI("SyncStatusInfo",
                                        ProcessingType.SyncingUser,
                                        syncSummary);
                    }
                }


                //if the user is already synced with Sync Now and then Device is reset, so while coming to sync again , make an Request to server.
                if (syncMode == SyncMode.SyncNow && pelteriaUser.IsSetForSendAllData || syncMode == SyncMode.SyncNow && pelteriaUser.SyncModeUIRequest == SyncModeUIRequest.SendAllData) {
                    log.Info(string.Format("\t\tSyncing user: {0}; SyncMode is switching from SyncNow to SendAllData; IsSetForSendAllData: {1}, SyncModeUIRequest: {2}",
                                                                                pelteriaUser.PELTERIAUserName, pelteriaUser.IsSetForSendAllData, pelteriaUser.SyncModeUIRequest));
                    
                    syncMode = SyncMode.SendAllData;
                }

                // Still in SyncNow, an erase request turns the run into an erase, and a user with
                // no entry in the sync logger, for which the lookup returns -1, is treated as a
                // first sync and promoted to SendAllData. Both cases send the same
                // SwitchingToEraseSyncMode notice to a MUP UI.
                if (syncMode == SyncMode.SyncNow) {
                    if (pelteriaUser.SyncModeUIRequest == SyncModeUIRequest.EraseAllData) {
                        log.Info(string.Format("\t\tSyncing user: {0}; SyncMode is switching from SyncNow to EraseData",
                                                pelteriaUser.DBUserName));

                        syncMode = SyncMode.EraseAllData;

                        if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                            syncSummary.SyncMode = SyncMode.EraseAllData;
                            syncSummary.UserName = pelteriaUser.PELTERIAUserName;

                            this.SendMessageToUI("SyncStatusInfo",
                                                        ProcessingType.SwitchingToEraseSyncMode,
                                                        syncSummary);
                        }
                    }
                    else if (this.syncLogger.IsUserGUIDExist(pelteriaUser.ID, pelteriaDBSettings.CurrentDatabase, 
                                                                    pelteriaUser.PELTERIAUserName) == -1) {
                        log.Info(string.Format("\t\tSyncing user: {0}; SyncMode is switching from SyncNow to SendAllData. This is first syncing for this user.",
                                                                                        pelteriaUser.PELTERIAUserName));

                        syncMode = SyncMode.SendAllData;

                        if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                            syncSummary.SyncMode = SyncMode.SendAllData;
                            syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                            syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;

                            this.SendMessageToUI("SyncStatusInfo",
                                                        ProcessingType.SwitchingToEraseSyncMode,
                                                        syncSummary);
                        }
                    }                    
                }

                log.Info(string.Format("\t\tSyncing user: {0}; SyncMode is: {1}",
                                                                pelteriaUser.DBUserName, syncMode));

                // Created before the branches so the erase path and the sync path both register
                // their chunks under the user's name.
                DTOUserSyncChunk dtoUserSyncChunk = new DTOUserSyncChunk(pelteriaUser);

                // Erase mode takes pending updates once and applies them. It then clears the
                // user's sync log and sends one empty data message with the all-users flag set.
                // After that it returns, skipping the config and data steps.
                if (syncMode == SyncMode.EraseAllData) {
                    log.Info("\t\tReceive updates from mWare");
                    //get updates from mWare
                    receivedUserXmlData = this.ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, null);
                    if (receivedUserXmlData != null) {
                        pelteriaReceivedDataHolder = this.dataProcessor.DeserializeUserData(receivedUserXmlData);
                        this.dataProcessor.MoveReceivedDataToLog();

                        if (pelteriaReceivedDataHolder.ContactsList.Length != 0) {
                            pelteriaUser.LastTimeDataReceived = DateTime.Now;
                        }
                    }
                    else {
                        //no updates received
                        log.Debug("PELTERIASyncmanager, ReceiveUserData: No updates received from MWare");
                    }

                    if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                        syncSummary.ContactReceivedCount = pelteriaReceivedDataHolder.GetContactsCount();
                        syncSummary.ActivityReceivedCount = pelteriaReceivedDataHolder.GetActivitiesCount();
                        syncSummary.NoteHistoryReceivedCount = pelteriaReceivedDataHolder.GetNHistoriesCount();
                        syncSummary.OpportunityReceivedCount = pelteriaReceivedDataHolder.GetOpportunitiesCount();
                        syncSummary.SecondaryContactReceivedCount = pelteriaReceivedDataHolder.GetSecondaryContactsCount();
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
						syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;

						// In MUP the sent counters are zeroed for an erase; the received counters
						// keep their earlier values.
						pelteriaUser.ContactsSent = 0;
						pelteriaUser.ActivitiesSent = 0;
						pelteriaUser.NHSent = 0;
						pelteriaUser.OpportunitiesSent = 0;

                        if (syncMode != SyncMode.ReviewData) {
                            SendMessageToUI("SyncStatusInfo",
                                            ProcessingType.ReceivingDataFromMWare,
                                            syncSummary);
                        }
                    }

                    log.Info("\t\tApplyUpdates from mWare");
                    // On the erase path no local data has been collected, so
                    // pelteriaSendDataHolder is still null when updates are applied and when the
                    // empty message is serialised below.
                    this.dataProcessor.ApplyUpdatesFromMWare(enableGenericCommand, pelteriaDBSettings, pelteriaUser,
                                                                pelteriaSendDataHolder, pelteriaReceivedDataHolder, dbGateway);

                    if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;

                        if (syncMode != SyncMode.ReviewData) {
                            SendMessageToUI("SyncStatusInfo",
                                        ProcessingType.ApplyingUpdates,
                                        syncSummary);
                        }
                    }

                    this.dataProcessor.ClearSyncLoggerForUser(pelteriaDBSettings.CurrentDatabase,
                                                                pelteriaUser, false, enableGenericCommand);

                    log.Info("\t\tPrepare xml data for sending");
                    sendUserXmlData = this.dataProcessor.SerializeUserData(pelteriaSendDataHolder, syncMode,
                                                                             configMgr.PluginMode,
                                                                            pelteriaDBSettings.SyncConfig, pelteriaUser,
                                                                            configMgr.AppSettings.PELTERIAServer, "true");
                    sendUserXmlData.DBUserName = pelteriaUser.DBUserName;
                    sendUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;

                    dtoUserSyncChunk.UserXmlDataList.Add(sendUserXmlData);

                    UserSyncChunksTable.Add(pelteriaUser.PELTERIAUserName, dtoUserSyncChunk);

                    if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;

                        if (syncMode != SyncMode.ReviewData) {
                            this.SendMessageToUI("SyncStatusInfo",
                                            ProcessingType.DataSending,
                                            syncSummary);
                        }
                    }
                    else {
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        if (syncMode != SyncMode.ReviewData) {
                            // In SUP the data-sending notice goes out under the EraseAllData
                            // action rather than SyncStatusInfo.
                            this.SendMessageToUI("EraseAllData",
                                                ProcessingType.DataSending,
                                                syncSummary);
                        }
                    }
                    log.Info("\t\tSending xml data");
                    this.SendUserData(sendUserXmlData);
                    this.dataProcessor.MoveSentDataToLog();

                    // After an erase, the user goes back to normal synchronise requests, and
                    // auto-sync is turned off until it is re-enabled.
                    pelteriaUser.SyncModeUIRequest = SyncModeUIRequest.Synchronize;
                    pelteriaUser.SyncON = false;

                    this.SetSyncStatus(pelteriaDBSettings.CurrentDatabase, pelteriaUser.ID, pelteriaReceivedDataHolder, pelteriaSendDataHolder, pelteriaUser.PELTERIAUserName);

                    // Waits until the chunk table is empty, then returns without the
                    // configuration, data and flag-reset steps; the finally block still logs off
                    // and releases resources.
                    this.waitForSendingAllUserData(syncMode);
                    return;
                }

                if (syncMode == SyncMode.ReviewData) {
                    // Review collects data as for a full send so that the counts and sizes cover
                    // everything the user would get. It sends nothing and does not record sent
                    // state (the flag passed is false).
                    SyncMode syncModeForReview = SyncMode.SendAllData;
                    log.Info("\t\tRetrieve user data");
                    ArrayList arrReviewData = this.dataProcessor.CreateUserSyncData(syncModeForReview, pelteriaDBSettings,
                                                                                        pelteriaUser, configMgr, dbGateway);
                    pelteriaSendDataHolder = (PELTERIADataHolder)arrReviewData[0];

                    this.dataProcessor.SetUpdateTypeForEntities(syncModeForReview,
                                                    pelteriaSendDataHolder, pelteriaUser.ID,
                                                    pelteriaDBSettings.CurrentDatabase, false,
                                                    pelteriaUser.SyncClearedActivities, pelteriaUser.PELTERIAUserName);

                    syncSummary.ContactCount = pelteriaSendDataHolder.GetContactsCount();
                    syncSummary.ActivityCount = pelteriaSendDataHolder.GetActivitiesCount();
                    syncSummary.NoteHistoryCount = pelteriaSendDataHolder.GetNHistoriesCount();
                    syncSummary.OpportunityCount = pelteriaSendDataHolder.GetOpportunitiesCount();
                    syncSummary.SecondaryContactCount = pelteriaSendDataHolder.GetSecondaryContactsCount();

                    syncSummary.ContactSize = pelteriaSendDataHolder.GetContactsSize();
                    syncSummary.ActivitySize = pelteriaSendDataHolder.GetActivitiesSize();
                    syncSummary.NoteHistorySize = pelteriaSendDataHolder.GetNHistoriesSize();
                    syncSummary.OpportunitySize = pelteriaSendDataHolder.GetOpportunitiesSize();
                    syncSummary.SecondaryContactSize = pelteriaSendDataHolder.GetSecondaryContactsSize();
                    log.Info(string.Format("\t\t/Retrieve user data - contacts:{0}; activities:{1}, notes:{2}, opportunities:{3}, sec.Contacts: {4}",
                                            syncSummary.ContactCount,
                                            syncSummary.ActivityCount,
                                            syncSummary.NoteHistoryCount,
                                            syncSummary.OpportunityCount,
                                            syncSummary.SecondaryContactCount));


                    // The limit is checked against the user's current account and plus type;
                    // reaching it ends the review for this user with
                    // MaxContactsLimitExceededException.
                    if (this.areMaximLimitsExceeded(pelteriaSendDataHolder, pelteriaUser)) {
                        throw new MaxContactsLimitExceededException("Max contacts limit exceeded",
                                                                        pelteriaUser.DBUserName,
                                                                        pelteriaDBSettings.CurrentDatabase,
                                                                        pelteriaSendDataHolder.GetContactsCount(),
                                                                        this.GetMaxContactsNo(pelteriaUser.AccountTypeName,
                                                                                                pelteriaUser.PELTERIAPlusType));
                    }

                    // This single ReviewData message carries the counts and sizes to the UI; the
                    // review returns before any request to mWare.
                    this.SendMessageToUI("ReviewData", ProcessingType.RetrievingUserData, syncSummary);
                    return;
                }

                log.Info("\t\tRetrieve updates from mWare");
                //get updates from mWare
                PELTERIAUserXmlData acknowledgeSendUserXmlData = null;
                // The first request goes out without an acknowledgement, because nothing has been
                // received yet.
                receivedUserXmlData = this.ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, acknowledgeSendUserXmlData);
                // Keeps asking again, with an acknowledgement built from the last received holder,
                // while nothing came back. It stops on errors it cannot recover from: session
                // timeout, mWare unreachable, review limit exceeded, a server security issue, or
                // the server refusing the account (authorization, subscription, forbidden).
                // If no error was recorded and the reply is still null, the loop has no exit apart
                // from a non-null reply.
                while (receivedUserXmlData == null
                        && PELTERIADataSender.httpConnectionError != null
                        && !PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.SessionTimeout)
                        && !PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.MwareCannotBeContacted)
                        && !PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.ContactsReviewExceeded)
                        && !PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.ServerSecurityIssue)
                        && !PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.AuthorizationFailedException)
                        && !PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.SubscriptionExpiredException)
                        && !PELTERIADataSender.httpConnectionError.Category.Equals(SyncErrorCategory.ForbiddenException)
                        || receivedUserXmlData == null && PELTERIADataSender.httpConnectionError == null) {
                    log.Debug("No updates received from m-ware - return xml data is null. Trying again...");
                    // Acknowledge File Prepared and sent based on Acknowledge setting
                    acknowledgeSendUserXmlData = this.dataProcessor.SerializeAcknowledgeUserData(pelteriaReceivedDataHolder,
                                                            pelteriaUser, configMgr.AppSettings.PELTERIAServer);
                    log.Debug("Acknowledge data serialized before retrying...");
                    // The retry's acknowledgement file is deleted from the log, not moved into it.
                    this.dataProcessor.DeleteAcknowledgeDataToLog();
                    receivedUserXmlData = this.ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, acknowledgeSendUserXmlData);

                    log.Debug("Acknowledge file sent with retrying...");
                }

                // If no chunk arrives, the account type and the two flags keep these defaults of
                // BasicSync and false, and the merge below stamps them on the result.
                bool continueLoop = true;
                ArrayList alReceivedDataHolderList = new ArrayList();

                AccountTypeName originalAccTypeName = AccountTypeName.BasicSync;
                bool securityPurchased = false;
                bool isSetForSendAllData = false;

                // Each pass takes one chunk from mWare. A chunk with zero contacts ends the loop
                // and is not merged. Every chunk, including that last one, is acknowledged before
                // the next request is made.
                while (receivedUserXmlData != null && continueLoop != false) {
                    pelteriaReceivedDataHolder = this.dataProcessor.DeserializeUserData(receivedUserXmlData);
                    // When the holder is null, the else branch runs. A null entry is added to the
                    // list, and MergeDataHolderChunks skips null entries.
                    if (pelteriaReceivedDataHolder != null && pelteriaReceivedDataHolder.GetContactsCount() == 0) {
                        continueLoop = false;
                    }
                    else {
                        continueLoop = true;
                        alReceivedDataHolderList.Add(pelteriaReceivedDataHolder);
                    }

                    // Each chunk is acknowledged before the next request. An acknowledgement that
                    // covers contacts is moved to the log; one for an empty chunk is deleted.
                    acknowledgeUserXmlData = this.dataProcessor.SerializeAcknowledgeUserData(
                                                            pelteriaReceivedDataHolder, pelteriaUser,
                                                            configMgr.AppSettings.PELTERIAServer);

                    if (pelteriaReceivedDataHolder.ContactsList.Length > 0) {
                        this.dataProcessor.MoveAcknowledgeDataToLog();
                    }
                    else {
                        this.dataProcessor.DeleteAcknowledgeDataToLog();
                    }

                    receivedUserXmlData = this.ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, acknowledgeUserXmlData);

                    acknowledgeUserXmlData = this.dataProcessor.SerializeAcknowledgeUserData(
                                                            pelteriaReceivedDataHolder, pelteriaUser,
                                                            configMgr.AppSettings.PELTERIAServer);
                    log.Debug("Acknowledge data serialized...");
                    if (pelteriaReceivedDataHolder.ContactsList.Length > 0) {
                        this.dataProcessor.MoveAcknowledgeDataToLog();
                    }
                    else {
                        this.dataProcessor.DeleteAcknowledgeDataToLog();
                    }

                    this.dataProcessor.MoveReceivedDataToLog();

                    // The account type and flags are taken from the last chunk read. The merge
                    // below applies them to the combined holder.
                    originalAccTypeName = pelteriaReceivedDataHolder.AccountTypeName;
                    securityPurchased = pelteriaReceivedDataHolder.SecurityPurchased;
                    isSetForSendAllData = pelteriaReceivedDataHolder.IsSetForSendAllData;
                    pelteriaReceivedDataHolder = null;
                }

                // An empty list gives a holder with no contacts but with the flags collected
                // above. Later code can therefore always dereference pelteriaReceivedDataHolder.
                pelteriaReceivedDataHolder = this.MergeDataHolderChunks(alReceivedDataHolderList,
                                                                    originalAccTypeName,
                                                                    securityPurchased,
                                                                    isSetForSendAllData);

                // After the loop this is null only if the request failed. A normal end of the
                // chunk stream leaves the non-null reply that held the empty chunk.
                if (receivedUserXmlData != null) {
                    log.Debug("Updates received from m-ware - return xml data is not null.");

                    // The received counters come from the merged holder, so they total every
                    // chunk. For example, chunks of 50, 50 and 12 contacts followed by the empty
                    // closing chunk give ContactsReceived 112.
                    pelteriaUser.ContactsReceived = pelteriaReceivedDataHolder.GetContactsCount();
                    pelteriaUser.ActivitiesReceived = pelteriaReceivedDataHolder.GetActivitiesCount();
                    pelteriaUser.NHReceived = pelteriaReceivedDataHolder.GetNHistoriesCount();
                    pelteriaUser.OpportunitiesReceived = pelteriaReceivedDataHolder.GetOpportunitiesCount();
                    pelteriaUser.SecondaryContactsReceived = pelteriaReceivedDataHolder.GetSecondaryContactsCount();

                    // Upgrades and downgrades also reset sync scope, field lists and config-sent
                    // state through the ref user. Every change turns profile use off, because the
                    // profile's field set may not fit the new account type.
                    if (!pelteriaUser.AccountTypeName.Equals(pelteriaReceivedDataHolder.AccountTypeName)) {
                        log.Info(string.Format("User account type has changed from {0} to {1}",
                                                                    pelteriaUser.AccountTypeName,
                                                                    pelteriaReceivedDataHolder.AccountTypeName));

                        // Upgrade is tested first; when it returns false the downgrade helper runs
                        // and may itself change the user. When neither matches, only the account
                        // type name changes.
                        if (this.IsAccountUpgraded(pelteriaUser.AccountTypeName, 
                                                        pelteriaReceivedDataHolder.AccountTypeName, ref pelteriaUser)) {
                            pelteriaUser.AccountTypeName = pelteriaReceivedDataHolder.AccountTypeName;
                        }
                        else if (this.IsAccountDowngraded(pelteriaUser.AccountTypeName, 
                                                                pelteriaReceivedDataHolder.AccountTypeName, ref pelteriaUser)) {
                            pelteriaUser.AccountTypeName = pelteriaReceivedDataHolder.AccountTypeName;
                        }
                        else {
                            pelteriaUser.AccountTypeName = pelteriaReceivedDataHolder.AccountTypeName;
                        }
						if (pelteriaUser.UseProfile) {
							pelteriaUser.UseProfile = false;
						}

                        this.m_isUserAccountTypeChanged = true;
                    }

                    //check if security purchased is different
                    if (!pelteriaUser.SecurityPurchased.Equals(pelteriaReceivedDataHolder.SecurityPurchased)) {
                        pelteriaUser.SecurityPurchased = pelteriaReceivedDataHolder.SecurityPurchased;
                        this.m_isSecurityPurchasedChanged = true;
                    }

                    //check if Send All Data request has been sent from PELTERIA+
                    if (!pelteriaUser.IsSetForSendAllData.Equals(pelteriaReceivedDataHolder.IsSetForSendAllData)
                        && pelteriaReceivedDataHolder.IsSetForSendAllData) {
                        pelteriaUser.IsSetForSendAllData = pelteriaReceivedDataHolder.IsSetForSendAllData;
                        this.m_isSetForSendAllDataChanged = true;

                        syncMode = SyncMode.SendAllData;
                        log.Info("\tRequest has been sent from the device - switch to SendAllData mode");
                    }

                    // LastTimeDataReceived moves only when contacts actually arrived.
                    if (pelteriaUser.ContactsReceived != 0) {
                        pelteriaUser.LastTimeDataReceived = DateTime.Now;
                    }

                    if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                        syncSummary.ContactReceivedCount = pelteriaUser.ContactsReceived;
                        syncSummary.ActivityReceivedCount = pelteriaUser.ActivitiesReceived;
                        syncSummary.NoteHistoryReceivedCount = pelteriaUser.NHReceived;
                        syncSummary.SecondaryContactReceivedCount = pelteriaUser.SecondaryContactsReceived;
                        syncSummary.OpportunityReceivedCount = pelteriaUser.OpportunitiesReceived;
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;
                        SendMessageToUI("SyncStatusInfo",
                                        ProcessingType.ReceivingDataFromMWare,
                                        syncSummary);
                    }
                    if (enableGenericCommand) {
                        log.Info(string.Format("\t\t/Retrieve updates from mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Secondary contacts:{3};  Opportunities:{4}",
                                        pelteriaUser.ContactsReceived,
                                        pelteriaUser.ActivitiesReceived,
                                        pelteriaUser.NHReceived,
                                        pelteriaUser.SecondaryContactsReceived,
                                        pelteriaUser.OpportunitiesReceived));
                    }
                    else {
                        log.Info(string.Format("\t\t/Retrieve updates from mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}",
                                       pelteriaUser.ContactsReceived,
                                       pelteriaUser.ActivitiesReceived,
                                       pelteriaUser.NHReceived,
                                       pelteriaUser.OpportunitiesReceived));
                    }

                    this.dataProcessor.MoveReceivedDataToLog();

                    if (pelteriaReceivedDataHolder.ContactsList.Length != 0) {
                        log.Debug("ReceivedDataHolder contactList count: " + pelteriaReceivedDataHolder.ContactsList.Length.ToString());
                            if (initialSyncMode == SyncMode.SendAllData) {
                                this.SendMessageToUI("SendAllData",
                                                     ProcessingType.RetrievingUserData, null);
                            }
                        }

					// After the chunk loop, a final acknowledgement for the merged holder is
					// logged and sent, and the reply to that request is stored in
					// receivedUserXmlData.
					acknowledgeUserXmlData = this.dataProcessor.SerializeAcknowledgeUserData(pelteriaReceivedDataHolder,
															pelteriaUser, configMgr.AppSettings.PELTERIAServer);
                    log.Debug("Acknowledge data serialized...");
                    if (pelteriaReceivedDataHolder.ContactsList.Length > 0) {
                        this.dataProcessor.MoveAcknowledgeDataToLog();
                    }
                    else {
                        this.dataProcessor.DeleteAcknowledgeDataToLog();
                    }
                    receivedUserXmlData = this.ReceiveUserData(pelteriaUser, configMgr.AppSettings.PELTERIAServer, acknowledgeUserXmlData);

                    log.Debug("Acknowledge file sent...");
                }
                else {
                    // Reached when a request in the receive loop returned null. The merged holder
                    // still holds any chunks that arrived before the failure, and the later steps
                    // apply them; only the counters and the MUP summary are zeroed.
                    log.Debug("PELTERIASyncmanager, ReceiveUserData: No updates received from MWare - comm. error.");
                    log.Info(string.Format("\t\t/Retrieve updates from mWare - No updates received from MWare - comm. error."));
					pelteriaUser.ContactsReceived = 0;
					pelteriaUser.ActivitiesReceived = 0;
					pelteriaUser.NHReceived = 0;
					pelteriaUser.OpportunitiesReceived = 0;
					pelteriaUser.SecondaryContactsReceived = 0;

                    if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
                        syncSummary.ContactReceivedCount = 0;
                        syncSummary.ActivityReceivedCount = 0;
                        syncSummary.NoteHistoryReceivedCount = 0;
                        syncSummary.OpportunityReceivedCount = 0;
                        syncSummary.SecondaryContactReceivedCount = 0;
                        syncSummary.UserName = pelteriaUser.PELTERIAUserName;
                        syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;
                        SendMessageToUI("SyncStatusInfo",
                                            ProcessingType.ReceivingDataFromMWare,
                                            syncSummary);
                    }
                }

                //check for PELTERIA Plus type
                PELTERIAHttpManager httpMgr = new PELTERIAHttpManager();
                // The account status request runs for every user that reaches this point, and a
                // null response leaves the stored plus type unchanged.
                DTOAccountStatusResponse statusResponse = httpMgr.AccountStatusRequest(configMgr.AppSettings.PELTERIAServer,
                                                                                        pelteriaUser.PELTERIAUserName,
                                                                                        pelteriaUser.PELTERIAPassword.getDecryptedText());

                if (statusResponse != null) {
                    pelteriaUser.PELTERIAPlusType = statusResponse.PELTERIAPlusType;
                    this.m_pelteriaPlusType = statusResponse.PELTERIAPlusType;
                }
                //<--1. Configuration Synchronization

                //-->7. Config Data Preparation and Sending
                if (pelteriaUser.IsSetForSendAllData || syncMode == SyncMode.SendAllData 
                                         || !dtoSyncConfigForSyncNow.UpdateType.Equals(ConfigUpdateType.Update)) {

                    if (pelteriaUser.IsSetForSendAllData || syncMode == SyncMode.SendAllData) {
						// The SendAllData DTO is built even on SyncNow runs, so it is ready for
						// users promoted after CreateConfigData ran.
						dtoSyncConfig = dtoSyncConfigForSendAllData;
                        log.Debug(string.Format(
                                        "dtoSyncConfig is SendAllData. IsSetForSendAlldata: {0}, syncMode: {1}",
                                        pelteriaUser.IsSetForSendAllData,
                                        syncMode));
                    }
                    else {
                        log.Debug(string.Format(
										"dtoSyncConfig is SyncNow. IsSetForSendAlldata: {0}, syncMode: {1}",
										pelteriaUser.IsSetForSendAllData,
										syncMode));
						dtoSyncConfig = dtoSyncConfigForSyncNow;
					}

					log.Info(string.Format("\tPrepare Config data for sending - updateType:{0}",
															dtoSyncConfig.UpdateType));
					// GetCurrentUserIDAndName returns the record ID and writes the user name into
					// status through ref. This is why status is assigned to ACTUserID.
					string userID = dbGateway.GetCurrentUserIDAndName(ref status);
					dtoSyncConfig.ACTUserID = status;

					
					dtoSyncConfig.ACTMyRecordID = userID;
					dtoSyncConfig.ACTDBFileName = pelteriaDBSettings.CurrentDatabase;

					PELTERIAFieldInfo pelteriaSendFieldInfo = null;
					PELTERIAFieldInfo pelteriaReceivedFieldInfo = null;
					if (dtoSyncConfig.FieldInfoList != null) {
						// Copies the ETime of each field from the user's stored field list onto
						// the outgoing config, matching by DBName. Fields the user does not have
						// keep their own ETime.
						for (int sendIndex = 0; sendIndex < dtoSyncConfig.FieldInfoList.Length; sendIndex++) {
							pelteriaReceivedFieldInfo = dtoSyncConfig.FieldInfoList[sendIndex];
							for (int receivedIndex = 0; receivedIndex < pelteriaUser.FieldInfoList.Length; receivedIndex++) {
								pelteriaSendFieldInfo = pelteriaUser.FieldInfoList[receivedIndex];
								if (pelteriaSendFieldInfo.DBName == pelteriaReceivedFieldInfo.DBName) {
									pelteriaReceivedFieldInfo.ETime = pelteriaSendFieldInfo.ETime;
								}
							}
						}
					}

					PELTERIAOpportunityFieldInfo pelteriaSendOppFieldInfo = null;
					PELTERIAOpportunityFieldInfo pelteriaReceivedOppFieldInfo = null;
					// Opportunity fields get the same ETime copy, matched by DBName against the
					// user's opportunity field list.
					if (dtoSyncConfig.OpportunityFieldInfoList != null) {
						for (int sendOppIndex = 0; sendOppIndex < dtoSyncConfig.OpportunityFieldInfoList.Length;
																						sendOppIndex++) {
							pelteriaReceivedOppFieldInfo = dtoSyncConfig.OpportunityFieldInfoList[sendOppIndex];
							for (int receivedOppIndex = 0; receivedOppIndex < pelteriaUser.OpportunityFieldInfoList.Length;
																						receivedOppIndex++) {
								pelteriaSendOppFieldInfo = pelteriaUser.OpportunityFieldInfoList[receivedOppIndex];
								if (pelteriaSendOppFieldInfo.DBName == pelteriaReceivedOppFieldInfo.DBName) {
									pelteriaReceivedOppFieldInfo.ETime = pelteriaSendOppFieldInfo.ETime;
								}
							}
						}
					}

					// Culture and currency are taken from the database settings at send time, so
					// each send reflects the current settings.
					dtoSyncConfig.CultureInfoName = pelteriaDBSettings.CultureInfoName;
					dtoSyncConfig.CurrencyISO = pelteriaDBSettings.CurrencyISO;

					sendUserXmlData = dataProcessor.PrepareConfigDataToSend(dtoSyncConfig);

					if (!ConfigDataValues.IsValidConfigDataSize(sendUserXmlData.UserXmlData.Length)) {
						string errorMsg = ResourceMgr.getResourceString("msg.configdata.maxsize.exceeded");
					}

					sendUserXmlData.UserName = pelteriaUser.PELTERIAUserName;
					sendUserXmlData.UserPassword = pelteriaUser.PELTERIAPassword.getDecryptedText();
					sendUserXmlData.URL = configMgr.AppSettings.PELTERIAServer;
					sendUserXmlData.DBUserName = pelteriaUser.DBUserName;
					sendUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;

					// If sending the config fails, the user's data is not sent either: the method
					// returns early. That is because data serialised against a config the server
					// does not have would not match it.
					if (this.SendConfigurationData(sendUserXmlData)) {

                        ISyncFilter syncFilter;
						// The filter is either the user's sync profile or the user itself; a
						// missing profile throws InvalidOperationException, which the generic
						// catch records.
						if (pelteriaUser.UseProfile) {
							syncFilter = pelteriaDBSettings.GetSyncProfileByID(pelteriaUser.SyncProfileID);
							if (syncFilter == null) {
								throw new InvalidOperationException(string.Format("Profile with ID:{0} is not found in Database:{1}!",
																	pelteriaUser.SyncProfileID,
																	pelteriaDBSettings.CurrentDatabase));
							}

						}
						else {
							syncFilter = pelteriaUser;
						}

						
						// The sync log is cleared only after the config is accepted, so a rejected
						// config leaves the previous log in place.
						if (syncMode.Equals(SyncMode.SendAllData)) {
							this.dataProcessor.ClearSyncLoggerForUser(pelteriaDBSettings.CurrentDatabase,
																			pelteriaUser, true, enableGenericCommand);
						}

						// The DTO's field info is merged into the shared SyncConfig through the
						// filter, and the filter's resulting lists are then copied back onto the
						// user.
						pelteriaDBSettings.SyncConfig.updateFieldInfoList(dtoSyncConfig, syncFilter);
						pelteriaDBSettings.SyncConfig.updateOpportunityFieldInfoList(dtoSyncConfig, syncFilter);
						
						pelteriaUser.FieldInfoList = syncFilter.FieldInfoList;
						pelteriaUser.OpportunityFieldInfoList = syncFilter.OpportunityFieldInfoList;

						// Lookup lists are refreshed from the database after each accepted
						// configuration. Products are fetched only when the user syncs
						// opportunities; otherwise an empty array is stored.
						pelteriaDBSettings.ActivityTypeList = dbGateway.GetPELTERIAActivityTypeList();
						pelteriaDBSettings.Priorities = dbGateway.GetPELTERIAPriorities();
						pelteriaDBSettings.ProcessList = dbGateway.GetPELTERIAProcessList();
						if (pelteriaUser.SyncOpportunities) {
							pelteriaDBSettings.Products = dbGateway.GetPELTERIAProducts();
						}
						else {
							pelteriaDBSettings.Products = new PELTERIAProduct[0];
						}

						pelteriaDBSettings.SyncConfig.LastTimeConfigSync = DateTime.Now;
						pelteriaDBSettings.SyncConfig.LastTimeConfigSaved = DateTime.Now;

						pelteriaUser.LastTimeConfigSaved = DateTime.Now;
						pelteriaUser.LastTimeConfigSync = DateTime.Now;

						// The config data file is moved to the log only after the configuration
						// was accepted and applied locally.
						this.dataProcessor.MoveConfigDataToLog();

						if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
							syncSummary.UserName = pelteriaUser.PELTERIAUserName;
							syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;

							this.SendMessageToUI("SyncStatusInfo",
														ProcessingType.ConfigDataSending,
														syncSummary);
						}

						log.Info(string.Format("\t/Prepare Config data for sending - Config data sent"));
					}
					else {
						log.Info(string.Format("\t/Prepare Config data for sending - Config data not sent"));
						return;
					}
				}

					#region get Sync box data
					//-->6. Get the data from database
					log.Info("\t\tRetrieve user data");
					// arrTypeData holds the outgoing holder at index 0 and the DTOFilter at index
					// 1, which UpdateSyncLogger and DetectDeletedEntities read below.
					ArrayList arrTypeData = this.dataProcessor.CreateUserSyncData(syncMode, pelteriaDBSettings,
                                                                                    pelteriaUser, configMgr, dbGateway);
					pelteriaSendDataHolder = (PELTERIADataHolder)arrTypeData[0];

					// Update types are set with the record flag true here, whereas the review path
					// passes false.
					this.dataProcessor.SetUpdateTypeForEntities(syncMode, pelteriaSendDataHolder, pelteriaUser.ID,
										pelteriaDBSettings.CurrentDatabase, true, pelteriaUser.SyncClearedActivities, pelteriaUser.PELTERIAUserName);

					if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
						syncSummary.UserName = pelteriaUser.PELTERIAUserName;

						SendMessageToUI("SyncStatusInfo",
                                        ProcessingType.RetrievingUserData, syncSummary);
					}

					// The limit is checked after update types are set, so a user over the limit
					// has already had them recorded before the exception.
					if (this.areMaximLimitsExceeded(pelteriaSendDataHolder, pelteriaUser)) {
						throw new MaxContactsLimitExceededException("Max contacts limit exceeded",
																		pelteriaUser.DBUserName,
																		pelteriaDBSettings.CurrentDatabase,
																		pelteriaSendDataHolder.GetContactsCount(),
																		this.GetMaxContactsNo(pelteriaUser.AccountTypeName,
																								pelteriaUser.PELTERIAPlusType));
					}
					#endregion

					// For a full send, the sync logger is filled before the updates from mWare are
					// applied. Update types are then recomputed so that the applied changes are
					// included.
					if (syncMode == SyncMode.SendAllData) {
						log.Debug("Populate sync logger");
						this.dataProcessor.PopulateSyncLogger(pelteriaDBSettings.CurrentDatabase, pelteriaUser.ID,
                                                                                    pelteriaSendDataHolder, pelteriaUser.PELTERIAUserName);

                        log.Debug("SetSyncStatus");
						this.SetSyncStatus(pelteriaDBSettings.CurrentDatabase, pelteriaUser.ID, pelteriaReceivedDataHolder, pelteriaSendDataHolder, pelteriaUser.PELTERIAUserName);

						if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
							syncSummary.UserName = pelteriaUser.PELTERIAUserName;
							SendMessageToUI("SyncStatusInfo",
                                            ProcessingType.OptimizingData, syncSummary);
						}

                        //in case of Send All Data, the data received from mWare is applied only now,
						//after the configuration has been succesfully sent to the mWare

						log.Debug("ApplyUpdatesFromMWare");
						dataProcessor.ApplyUpdatesFromMWare(enableGenericCommand, pelteriaDBSettings, pelteriaUser,
                                                            pelteriaSendDataHolder, pelteriaReceivedDataHolder, dbGateway);

						log.Debug("SetUpdateTypeForEntities");
						this.dataProcessor.SetUpdateTypeForEntities(syncMode, pelteriaSendDataHolder, pelteriaUser.ID,
										pelteriaDBSettings.CurrentDatabase, true, pelteriaUser.SyncClearedActivities, pelteriaUser.PELTERIAUserName);

                        if (syncMode == SyncMode.SendAllData) {
                            if (pelteriaReceivedDataHolder == null) {
                                log.Debug("pelteriaReceivedDataHolder is null");
                            }
                            // After a full send, the device identifiers on the received contacts
                            // are reset. The received data is then treated as new against the
                            // resent data set.
                            this.resetBBIDForSendAllData(pelteriaReceivedDataHolder);
                        }

						log.Debug("Data count");
						// Sent counters are taken after the received updates are applied and
						// update types recomputed, so they count what actually goes out.
						pelteriaUser.ContactsSent = pelteriaSendDataHolder.GetContactsCount();
						pelteriaUser.ActivitiesSent = pelteriaSendDataHolder.GetActivitiesCount();
						pelteriaUser.NHSent = pelteriaSendDataHolder.GetNHistoriesCount();
						pelteriaUser.OpportunitiesSent = pelteriaSendDataHolder.GetOpportunitiesCount();
                        pelteriaUser.SecondaryContactsSent = pelteriaSendDataHolder.GetSecondaryContactsCount();

						//update sync logger on pelteria
						if (pelteriaReceivedDataHolder != null 
                            && pelteriaReceivedDataHolder.GetContactsCount() > 0) {
							log.Debug("\tUpdate SyncLogger tables");
							this.dataProcessor.UpdateSyncLogger(pelteriaDBSettings, pelteriaUser, pelteriaReceivedDataHolder, dbGateway,
                                                (DTOFilter)arrTypeData[1], this.syncLogger, true);

							log.Debug("\tClearIgnoredEntities");
							this.dataProcessor.ClearIgnoredEntities(pelteriaReceivedDataHolder);
						}

						if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
							syncSummary.UserName = pelteriaUser.PELTERIAUserName;
							SendMessageToUI("SyncStatusInfo",
                                            ProcessingType.ApplyingUpdates, syncSummary);
						}
					}

				// For SyncNow, received updates are applied first. The sync logger is then updated
				// from the outgoing data, and deletions are found by comparing with the filter.
				if (syncMode == SyncMode.SyncNow) {
						//apply updates from mWare
						log.Info("\t\tApply updates to ACT");

                        try {
                            // Adds the secondary-contact columns to older sync logger tables. Any
                            // failure here is ignored so that the sync can continue.
                            this.syncLogger.InserSecondaryContactsColumnsIfNotExist();
						}
						catch (Exception) {
                            
                        }

						this.dataProcessor.ApplyUpdatesFromMWare(enableGenericCommand, pelteriaDBSettings, pelteriaUser,
                                                                pelteriaSendDataHolder, pelteriaReceivedDataHolder, dbGateway);

						if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
							syncSummary.UserName = pelteriaUser.PELTERIAUserName;
							SendMessageToUI("SyncStatusInfo",
                                            ProcessingType.ApplyingUpdates, syncSummary);
						}

						log.Debug("\tUpdateSyncLoggerTables");
						// For SyncNow the logger is updated from the outgoing holder with the flag
						// false, whereas the full-send path uses the received holder with true.
						this.dataProcessor.UpdateSyncLogger(pelteriaDBSettings, pelteriaUser, pelteriaSendDataHolder, dbGateway,
                                                (DTOFilter)arrTypeData[1], this.syncLogger, false);

						log.Debug("\tDetectDeletedEntities");
						// Deletions are found by comparing the outgoing holder with the DTOFilter
						// from collection time.
						this.dataProcessor.DetectDeletedEntities(pelteriaUser, pelteriaSendDataHolder, pelteriaDBSettings, dbGateway,
                                                                    (DTOFilter)arrTypeData[1]);

						log.Debug("\tClearIgnored Entities");
						this.dataProcessor.ClearIgnoredEntities(pelteriaSendDataHolder);
						this.SetSyncStatus(pelteriaDBSettings.CurrentDatabase, pelteriaUser.ID, pelteriaReceivedDataHolder, pelteriaSendDataHolder, pelteriaUser.PELTERIAUserName);

						if (initialSyncMode == SyncMode.SendAllData) {
							this.SendMessageToUI("SendAllData",
                                                 ProcessingType.OptimizingData, null);
						}

						if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
							//update ui
							syncSummary.UserName = pelteriaUser.PELTERIAUserName;
							SendMessageToUI("SyncStatusInfo",
                                            ProcessingType.OptimizingData, syncSummary);
						}

						pelteriaUser.ContactsSent = pelteriaSendDataHolder.GetContactsCount();
						pelteriaUser.ActivitiesSent = pelteriaSendDataHolder.GetActivitiesCount();
						pelteriaUser.NHSent = pelteriaSendDataHolder.GetNHistoriesCount();
						pelteriaUser.OpportunitiesSent = pelteriaSendDataHolder.GetOpportunitiesCount();
                        pelteriaUser.SecondaryContactsSent = pelteriaSendDataHolder.GetSecondaryContactsCount();

						// When there are no local changes and no config was sent, the method ends
						// here: the change flags are reset and no data message goes out. If a
						// config was sent, an empty data message still follows.
						if (pelteriaSendDataHolder.ContactsList.Length == 0) {
							this.SendMessageToUI("SyncNow",
                                                    ProcessingType.UserDataEmpty, null);

							if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
								syncSummary.ContactCount = 0;
								syncSummary.ActivityCount = 0;
								syncSummary.NoteHistoryCount = 0;
								syncSummary.OpportunityCount = 0;
                                syncSummary.SecondaryContactCount = 0;
								syncSummary.SyncMode = syncMode;
								syncSummary.UserName = pelteriaUser.PELTERIAUserName;
								syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;
								syncSummary.LastTimeSync = DateTime.Now;
								syncSummary.LastTimeDataReceived = pelteriaUser.LastTimeDataReceived;
								this.SendMessageToUI("SyncStatusInfo",
                                                        ProcessingType.UserDataEmpty, syncSummary);
								this.SendMessageToUI("SyncStatusInfo",
                                                                ProcessingType.UserSyncCompleted, syncSummary);
							}

							if (enableGenericCommand) {
								log.Info(string.Format("\t\tSend user data to mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}; Secondary contacts: {4}",
																pelteriaUser.ContactsSent,
																pelteriaUser.ActivitiesSent,
																pelteriaUser.NHSent,
																pelteriaUser.OpportunitiesSent,
                                                                pelteriaUser.SecondaryContactsSent));
							}
							else {
								log.Info(string.Format("\t\tSend user data to mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}",
												pelteriaUser.ContactsSent,
												pelteriaUser.ActivitiesSent,
												pelteriaUser.NHSent,
												pelteriaUser.OpportunitiesSent));
							}

							//reset default flags
							if (sendUserXmlData == null) {
								pelteriaUser.IsSyncingScopeChanged = false;
								pelteriaUser.IsOneWaySyncChanged = false;
								pelteriaUser.IsAllowExportChanged = false;
								pelteriaUser.IsAllowImportChanged = false;
		                        pelteriaUser.IsAllowCalendarExportChanged = false;
								pelteriaUser.IsAllowSendAllDataChanged = false;
								((PELTERIAAppSettingsMUP)configMgr.AppSettings).IsAdminSecurityChanged = false;
								// Returning here skips the wait and the IsConfigSent update, but
								// the finally block still logs off and releases resources.
								return;
							}
						}
					}

					log.Debug("\tSplit xml data into chunks");
                    // For example, 120 contacts of 500 bytes each give chunks of 50, 50 and 20,
                    // because the 50-contact cap is reached long before 65536 bytes.
                    PELTERIADataHolder[] splitedPELTERIASendDataHolder = this.SplitDataHolderInChunks(pelteriaSendDataHolder);

                    for (int i = 0; i < splitedPELTERIASendDataHolder.Length;i++ ) {
                        // Only the first chunk of a full send carries the all-users marker, so the
                        // receiver resets its data once and not once per chunk.
                        string hasAllUsersData;

                        if (syncMode == SyncMode.SendAllData && i == 0) {
                            hasAllUsersData = "true";
                        }
                        else {
                            hasAllUsersData = "false";
                        }
                        sendUserXmlData = this.dataProcessor.SerializeUserData(splitedPELTERIASendDataHolder[i],
                                                            syncMode, configMgr.PluginMode,
                                                            pelteriaDBSettings.SyncConfig, pelteriaUser,
                                                            configMgr.AppSettings.PELTERIAServer, hasAllUsersData);

                        sendUserXmlData.DBUserName = pelteriaUser.DBUserName;
                        sendUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;

						dtoUserSyncChunk.UserXmlDataList.Add(sendUserXmlData);

                        // Each chunk's sent data file is moved to the log as soon as it is
                        // serialised, before anything is queued.
                        this.dataProcessor.MoveSentDataToLog();
                    }

                    // All chunks are registered under the user's name for the sender. Only the
                    // last serialised chunk is passed to SendUserData directly. Adding the same
                    // user name twice to the Hashtable throws.
                    UserSyncChunksTable.Add(pelteriaUser.PELTERIAUserName, dtoUserSyncChunk);
                    log.Debug("\tSendUserData");

                    this.SendUserData(sendUserXmlData);

					if (enableGenericCommand) {
						log.Info(string.Format("\t\tSend user data to mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}; SecondaryContacts:{4}",
											pelteriaUser.ContactsSent,
											pelteriaUser.ActivitiesSent,
											pelteriaUser.NHSent,
											pelteriaUser.OpportunitiesSent,
											pelteriaUser.SecondaryContactsSent));
					}
					else {
						log.Info(string.Format("\t\tSend user data to mWare - Contacts:{0}; Activities:{1}; NHistories:{2}; Opportunities:{3}",
										pelteriaUser.ContactsSent,
										pelteriaUser.ActivitiesSent,
										pelteriaUser.NHSent,
										pelteriaUser.OpportunitiesSent));
					}
					//<--6. Get the data from database,send and apply updates in sync mode

				//<--7. Config Data Preparation and Sending								
				if (syncMode != SyncMode.ReviewData) {
					if (syncMode == SyncMode.SendAllData) {
						// IsConfigSent is set only after a full send has been queued. That flag is
						// what lets later runs stay in SyncNow.
						pelteriaUser.IsConfigSent = true;
					}

					// Polls every 100 ms until the chunk table is empty. There is no timeout.
					this.waitForSendingAllUserData(syncMode);
				}

				// These change flags are cleared only after a complete sync, so an exception
				// before this point leaves them set for the next run.
				pelteriaUser.IsSyncingScopeChanged = false;
				pelteriaUser.IsAllowExportChanged = false;
				pelteriaUser.IsAllowImportChanged = false;
		        pelteriaUser.IsAllowCalendarExportChanged = false;
				pelteriaUser.IsOneWaySyncChanged = false;
                pelteriaUser.IsAllowSendAllDataChanged = false;
				((PELTERIAAppSettingsMUP)configMgr.AppSettings).IsAdminSecurityChanged = false;
			}
			catch (SyncingCancelException cancelEx) {
                // On cancel, an empty message is still sent for the user, using the mode the user
                // had reached, so the server sees the session end. The exception is then rethrown
                // to the database level.
                if (pelteriaSendDataHolder == null) {
				    pelteriaSendDataHolder = new PELTERIADataHolder();
                }
                PELTERIADataHolder[] splitedPELTERIASendDataHolder = this.SplitDataHolderInChunks(pelteriaSendDataHolder);
                DTOUserSyncChunk dtoUserSyncChunk = new DTOUserSyncChunk(pelteriaUser);
                
                for (int i = 0; i < splitedPELTERIASendDataHolder.Length;i++ ) {
                    string hasAllUsersData;
                    if (syncMode == SyncMode.SendAllData && i == 0) {
                        hasAllUsersData = "true";
                    }
                    else {
                        hasAllUsersData = "false";
                    }
                    sendUserXmlData = this.dataProcessor.SerializeUserData(
                                                            splitedPELTERIASendDataHolder[i],
                                                            syncMode, configMgr.PluginMode,
                                                            pelteriaDBSettings.SyncConfig,
                                                            pelteriaUser, configMgr.AppSettings.PELTERIAServer, hasAllUsersData);

                    sendUserXmlData.DBUserName = pelteriaUser.DBUserName;
                    sendUserXmlData.DatabaseName = pelteriaDBSettings.CurrentDatabase;

                    dtoUserSyncChunk.UserXmlDataList.Add(sendUserXmlData);

                    this.dataProcessor.MoveSentDataToLog();
                }

                if (UserSyncChunksTable == null) {
                    UserSyncChunksTable = new Hashtable();
                }
                UserSyncChunksTable.Add(pelteriaUser.PELTERIAUserName, dtoUserSyncChunk);

                log.Debug("Send empty xml file from SyncingCancelAbortException-user");
				this.SendUserData(sendUserXmlData);				
                
				throw cancelEx;
			}
			catch (MaxContactsLimitExceededException mceEx) {
				// An error built here is attached to the exception and marked as added, so
				// SyncExecute reuses it when SUP rethrows.
				if (!mceEx.IsAddedToErrorList) {
					syncError = SyncErrorFactory.CreateSyncError();
					syncError.SyncStatus = SyncingStatus.Continuum;
					syncError.Severity = SyncErrorSeverity.Medium;
					syncError.Category = SyncErrorCategory.ContactCountLimitExceeded;
					syncError.ErrorMessage = mceEx.Message;
					syncError.ClassName = "SyncManager";
					syncError.MethodName = "StartUserSync";

					syncError.DBUserName = mceEx.DBUserName;
					syncError.DatabaseName = mceEx.DBName;

					mceEx.SyncError = syncError;
					mceEx.IsAddedToErrorList = true;
				}
				else {
					syncError = mceEx.SyncError;
				}
				log.Fatal("\tMax contacts limit exceeded. Error is: " + mceEx.Message);

				// SUP has exactly one user, so errors are passed up. MUP records the failure and
				// continues with the next user.
				if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
					throw mceEx;
				}

				if (syncMode != SyncMode.ReviewData) {
					this.SyncFailed = true;
				}
				else {
					this.ReviewFailed = true;
				}
			}
			catch (ConfigDataMaxSizeExceededException cdmseEx) {
				// A new error is always built and the exception marked as added, unlike the
				// max-contacts catch, which reuses an attached error.
				syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.Continuum;
				syncError.Severity = SyncErrorSeverity.Medium;
				syncError.Category = SyncErrorCategory.ConfigDataMaxSizeExceeded;
				syncError.ErrorMessage = cdmseEx.Message;
				syncError.ClassName = "SyncManager";
				syncError.MethodName = "StartUserSync";
				syncError.DBUserName = cdmseEx.DBUserName;
				syncError.DatabaseName = cdmseEx.DBName;
				cdmseEx.SyncError = syncError;
				cdmseEx.IsAddedToErrorList = true;

				log.Warn("\tMaximum size of configuration data exceeded. Error is: " + cdmseEx.Message);
				if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
					throw cdmseEx;
				}

				if (syncMode != SyncMode.ReviewData) {
					this.SyncFailed = true;
				}
				else {
					this.ReviewFailed = true;
				}
			}
			catch (PELTERIAException hhce) {
				log.Fatal("Syncing user data failed,", hhce);

				// Errors already added by a lower level are reused. In this branch the exception
				// is not marked as added before the SUP rethrow.
				if (!hhce.IsAddedToErrorList) {
					syncError = SyncErrorFactory.CreateSyncError();
					syncError.SyncStatus = SyncingStatus.Continuum;
					syncError.Severity = SyncErrorSeverity.Medium;
					syncError.Category = SyncErrorCategory.UnknownCategory;
					syncError.ErrorMessage = hhce.Message;
					syncError.ClassName = "SyncManager";
					syncError.MethodName = "StartUserSync";
					syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
					syncError.DBUserName = pelteriaUser.DBUserName;

					log.Debug("Adding error to the list:" + hhce.Message);
				}
				else {
					syncError = hhce.SyncError;
				}

				if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
					throw hhce;
				}

				if (syncMode != SyncMode.ReviewData) {
					this.SyncFailed = true;
				}
				else {
					this.ReviewFailed = true;
				}
			}
			catch (Exception e) {
				log.Fatal("Syncing user data failed", e);

				syncError = SyncErrorFactory.CreateSyncError();
				syncError.SyncStatus = SyncingStatus.Continuum;
				syncError.Severity = SyncErrorSeverity.Medium;
				syncError.Category = SyncErrorCategory.UnknownCategory;
				syncError.ErrorMessage = e.Message;
				syncError.ClassName = "SyncManager";
				syncError.MethodName = "StartUserSync";
				syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
				syncError.DBUserName = pelteriaUser.DBUserName;

				if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
					// In SUP the original exception object is rethrown to StartDatabaseSync; in
					// MUP the failure is recorded and the method returns normally.
					throw e;
				}

				if (syncMode != SyncMode.ReviewData) {
					this.SyncFailed = true;
				}
				else {
					this.ReviewFailed = true;
				}
			}
			finally {
				log.Info("\t\t/Syncing user:" + pelteriaUser.DBUserName);

				// For MUP, the user's failure is also sent to the UI as UserSynchronizationFailed,
				// with the text FormatErrorMessage produces for its category.
				if (syncMode != SyncMode.ReviewData && syncError != null
					&& configMgr.PluginMode == PELTERIAPluginMode.MUP) {
					string errorDescription = this.FormatErrorMessage(syncError);

					syncSummary.UserName = pelteriaUser.PELTERIAUserName;
					syncSummary.DatabaseName = pelteriaDBSettings.CurrentDatabase;

					this.SendErrorMessageToUI("SyncStatusInfo",
													ProcessingType.UserSynchronizationFailed,
													syncSummary,
													errorDescription);
				}

				// Logs off whether the sync succeeded or failed, so the next user's logon starts
				// from a closed connection.
				if (dbGateway.IsConnectionLive) {
					dbGateway.LogOff();
				}

				// A status alert is sent from the current logger after every user, whatever the
				// outcome.
				PELTERIAStatusAlertTimer.SendStatusAlert(this.syncLogger);

                try {
                    this.ResetSyncLogger();
				}
				catch (Exception ex) {
					log.Warn("Error resetting SyncLogger: " + ex.Message);
				}

                // Resources are released after every user, including the chunk table and temporary
                // files. The next user therefore starts with nothing left over from this one.
                this.ReleaseSyncResources();
                this.ReleaseReviewResources();
			}
        }
        #endregion
        #region SendAll Data

        /// <summary>
        /// Resets the BBID for all the Contacts, If it's a Send all Data Request
        /// </summary>
        /// <param name="pelteriaReceivedDataHolder"></param>
        private void resetBBIDForSendAllData(PELTERIADataHolder pelteriaReceivedDataHolder)
        {
            // Clears the BBID value on every non-null received contact through resetBBID. A null
            // holder is left alone.
            log.Debug("resetBBIDForSendAllData");
            if (pelteriaReceivedDataHolder == null)
            {
                return;
            }

            foreach (PELTERIAContact pelteriaContact in pelteriaReceivedDataHolder.ContactsList)
            {
                if (pelteriaContact != null)
                {
                    pelteriaContact.resetBBID("BBID");
                }
            }
            log.Debug("/resetBBIDForSendAllData");
        }


        #endregion
        private int GetMaxContactsNo(AccountTypeName accTypeName, PELTERIAPlusType pelteriaPlusType) {
            int maxContactsNo = 0;

            if (pelteriaPlusType.Equals(PELTERIAPlusType.plus1)) {
                maxContactsNo = 15000;
            }
            else if (pelteriaPlusType.Equals(PELTERIAPlusType.plus2)) {
                maxContactsNo = 30000;
            }
            // The limit is 15000 contacts plus an extra amount for plus1 or plus2. That gives
            // 15000 with no plus, 30000 for plus1 and 45000 for plus2. The account type argument
            // does not affect the result.
            return 15000 + maxContactsNo;
        }

        /// <summary>
        /// This Method will create config data for a user. Configuration data contain three items
        ///     SyncConfig class instance
        ///     PELTERIAFieldInfo list 
        ///     PELTERIAOpportunityFieldInfo list
        /// Configuration (even only a part of it) will be sent to mWare only if it has been changed.
        /// </summary>
        /// <param name="syncMode"> Possible values are SyncNow, SendAllData, EraseData, ReviewData</param>
        /// <param name="pelteriaDBSettings"> Defines all database parameters for syncing</param>
        /// <param name="pelteriaUser"> User to be synchronized</param>
        /// <param name="mupSettings"> Configuration settings of Management User Plugin</param>
        private SyncMode CreateConfigData(SyncMode syncMode, HHCDBSettings pelteriaDBSettings, PELTERIAUser pelteriaUser, 
													PELTERIAAppSettingsMUP mupSettings) {
            // Builds this user's config DTOs and returns the mode, promoted where needed. Erase
            // and review return the mode unchanged and build nothing. SendAllData builds only its
            // own DTO. SyncNow builds both and returns the result for the SyncNow DTO, so the
            // return value of the first call is not used.
            SyncMode resultMode = syncMode;
            if (syncMode != SyncMode.EraseAllData 
                                    && syncMode != SyncMode.ReviewData) {
			    log.Info("\tChecking SyncConfig and FieldInfo for updates");
				    if (syncMode.Equals(SyncMode.SendAllData)) {
					    resultMode = this.evaluateSyncExecuteMode(syncMode, pelteriaDBSettings,
					                                ref this.dtoSyncConfigForSendAllData, pelteriaUser, mupSettings);
                    }                
				    if (syncMode.Equals(SyncMode.SyncNow)) {
                        // SyncNow builds the SendAllData config as well, so it is ready if the
                        // user is promoted to a full send later in StartUserSync.
                        this.evaluateSyncExecuteMode(SyncMode.SendAllData, pelteriaDBSettings,
                                    ref this.dtoSyncConfigForSendAllData, pelteriaUser, mupSettings);

					    resultMode = this.evaluateSyncExecuteMode(syncMode, pelteriaDBSettings,
					                                ref this.dtoSyncConfigForSyncNow, pelteriaUser, mupSettings);
				    }
			    log.Info("\t/Checking SyncConfig and FieldInfo for updates - syncMode:" + resultMode.ToString());
            }
            return resultMode;
		}

        #region Split data holder methods 
        /// <summary>
        /// Splits outgoing contacts into chunks without breaking a contact apart. A single pass
        /// closes a chunk when the size or count cap is reached, and a final chunk takes the rest,
        /// so an empty holder yields one empty chunk. Only the closed chunks carry remaining-count
        /// totals; the final chunk passes zeros.
        /// </summary>
        private PELTERIADataHolder[] SplitDataHolderInChunks(PELTERIADataHolder dataHolder) {
            log.Debug("\tSplitDataHolder");
            ArrayList alDataHolders = new ArrayList();
            ArrayList alContacts = new ArrayList();
            if (dataHolder == null) {

                // A null holder yields an empty array, so the caller's serialisation loop does not
                // run at all.
                return (PELTERIADataHolder[]) alDataHolders.ToArray(typeof(PELTERIADataHolder));
            }
            PELTERIADataHolder newDataHolder;
			
            // Every chunk takes the Flush flag, account type, security flag and send-all flag from
            // the source holder, so those values are the same in all chunks.
            bool flushFlag = dataHolder.Flush;
            int activityCount = dataHolder.GetActivitiesCount();
            int nhistoryCount = dataHolder.GetNHistoriesCount();
            int opportunityCount = dataHolder.GetOpportunitiesCount();
            int secondaryContactCount = dataHolder.GetSecondaryContactsCount();

            int contactSplittedSize = 0,
                contactSize,
                current,
                chunck = 0,
                contactActivityCount,
                contactNHistoryCount,
                contactOpportunityCount,
                contactSecondaryContactCount,
                activityCountChunck,
                nhistoryCountChunck,
                opportunityCountChunck,
                secondaryContactCountChunck,
                activitySplittedCount = 0,
                nhistorySplittedCount = 0,
                opportunitySplittedCount = 0,
                secondaryContactsSplittedCount = 0;
            
            for (int i = 0; i < dataHolder.ContactsList.Length; i++) {
                PELTERIAContact pelteriaContact = dataHolder.ContactsList[i];
                contactSize = pelteriaContact.getSize();
                // A null child list counts as zero items.
                contactActivityCount = pelteriaContact.ActivityList == null ? 0 : pelteriaContact.ActivityList.Length;
                contactNHistoryCount = pelteriaContact.NHistoryList == null ? 0 : pelteriaContact.NHistoryList.Length;
                contactOpportunityCount = pelteriaContact.OpportunityList == null ? 0 : pelteriaContact.OpportunityList.Length;
                contactSecondaryContactCount = pelteriaContact.SecondaryContactsList == null ? 0 : pelteriaContact.SecondaryContactsList.Length;

                // A chunk closes when adding this contact would push it past 65536 bytes, or when
                // it already holds 50 contacts. With contacts of 2000 bytes each, the 50-contact
                // cap is reached first, at 100000 bytes of data, not 65536.
                if (contactSplittedSize + contactSize > 65536
                    || alContacts.Count >= 50) {

                    //add an extra contact to the list because it couldn't be placed in the first chunk and
                    //must be added to the second one
                    log.Debug(string.Format("\t\tcreate new chunk - count:{0}; size{1}", alContacts.Count, contactSplittedSize));
                    chunck++;
                    // Assumes every earlier chunk held as many contacts as this one. With 120
                    // contacts and a 50-contact cap, the first split gives chunck = 1 and current
                    // = 120 - 1*50 = 70.
                    current = dataHolder.ContactsList.Length - (chunck * alContacts.Count);

                    // The activity, note, opportunity and secondary contact counts passed in are
                    // the totals still outstanding before this chunk, not the chunk's own counts.
                    activityCountChunck = activityCount - activitySplittedCount;
                    nhistoryCountChunck = nhistoryCount - nhistorySplittedCount;
                    opportunityCountChunck = opportunityCount - opportunitySplittedCount;
                    secondaryContactCountChunck = secondaryContactCount - secondaryContactsSplittedCount;

                    newDataHolder = new PELTERIADataHolder((PELTERIAContact[])alContacts.ToArray(typeof(PELTERIAContact)), flushFlag,
                                                            current, activityCountChunck, nhistoryCountChunck,
                                                            dataHolder.AccountTypeName, dataHolder.SecurityPurchased,
                                                            opportunityCountChunck, secondaryContactCountChunck,
                                                            dataHolder.IsSetForSendAllData);

                    alDataHolders.Add(newDataHolder);
                    alContacts = new ArrayList();
                    // The contact that did not fit opens the next chunk. Its size and child counts
                    // are added to the running totals straight away.
                    alContacts.Add(pelteriaContact);
                    // The running size restarts at the size of the contact that opened the new
                    // chunk, while the child counts keep growing across chunks.
                    contactSplittedSize = contactSize;
                    activitySplittedCount += contactActivityCount;
                    nhistorySplittedCount += contactNHistoryCount;
                    opportunitySplittedCount += contactOpportunityCount;
                    secondaryContactsSplittedCount += contactSecondaryContactCount;
                }
                else {
                    //add contact to the list
                    alContacts.Add(pelteriaContact);

                    contactSplittedSize += contactSize;
                    activitySplittedCount += contactActivityCount;
                    nhistorySplittedCount += contactNHistoryCount;
                    opportunitySplittedCount += contactOpportunityCount;
                    secondaryContactsSplittedCount += contactSecondaryContactCount;
                }
            }

            log.Debug(string.Format("\t\tAdd {0} contacts to chunk", alContacts.Count));

            //add the rest of the contacts to the last newDataHolder
            newDataHolder = new PELTERIADataHolder((PELTERIAContact[]) alContacts.ToArray(typeof (PELTERIAContact)), flushFlag,
                                                                0, 0, 0,
												                dataHolder.AccountTypeName,
                                                                dataHolder.SecurityPurchased,
                                                                0, 0, dataHolder.IsSetForSendAllData);

            alDataHolders.Add(newDataHolder);

            log.Debug("\t/SplitDataHolder");
            return (PELTERIADataHolder[]) alDataHolders.ToArray(typeof (PELTERIADataHolder));
        }

        /// <summary>
        /// Concatenates the contacts of every non-null chunk in list order into a new holder and
        /// stamps it with the account type and flags passed in. Only each chunk's contact list is
        /// copied.
        /// </summary>
        private PELTERIADataHolder MergeDataHolderChunks(ArrayList alReceivedDataHolderList, 
                                                    AccountTypeName accTypeName, 
													bool securityPurchased, 
                                                    bool isSetForSendAllData) {

            PELTERIADataHolder pelteriaReceivedDataHolder = new PELTERIADataHolder();
            pelteriaReceivedDataHolder.AccountTypeName = accTypeName;
            pelteriaReceivedDataHolder.SecurityPurchased = securityPurchased;
            pelteriaReceivedDataHolder.IsSetForSendAllData = isSetForSendAllData;


            ArrayList alContacts = new ArrayList();

            for (int i = 0; i < alReceivedDataHolderList.Count; i++) {

                PELTERIADataHolder pelteriaCurrentReceivedDataHolder = (PELTERIADataHolder)alReceivedDataHolderList[i];

                if (pelteriaCurrentReceivedDataHolder != null) {
                    for (int j = 0; j < pelteriaCurrentReceivedDataHolder.ContactsList.Length; j++) {
                        alContacts.Add(pelteriaCurrentReceivedDataHolder.ContactsList[j]);
                    }
                }
            }

            pelteriaReceivedDataHolder.ContactsList= (PELTERIAContact[])alContacts.ToArray(typeof(PELTERIAContact));
            
            return pelteriaReceivedDataHolder;
        }
        #endregion

        #region Communication Methods

        /// <summary>
        /// This Method queues the user data for sending to the PELTERIA Server
        /// </summary>        
        /// <param name="userXmlData">
        ///     Contains all the data (updates and config data) that needs to be send to the mWare            
        /// </param>
        private void SendUserData(PELTERIAUserXmlData userXmlData) {
			// Queues one message under the SendDataToMWare action; the dispatcher's reply is not
			// used.
			string actionName = "";
			actionName = "SendDataToMWare";
			this.QueueUserXmlData(userXmlData, actionName);
        }

        /// <summary>
        /// This Method requests the pending data for a user from the PELTERIA Server
        /// </summary>
        /// <param name="pelteriaUser"> The user whose handheld credentials are used for connecting to PELTERIA Server</param>
        /// <param name="pelteriaServer"> The handheld remote server url path (PELTERIAServer) is used for connecting to PELTERIA Server</param>
        /// <param name="userXmlData"> The acknowledge data to be sent along with the request, if any</param>
        private PELTERIAUserXmlData ReceiveUserData(PELTERIAUser pelteriaUser, string pelteriaServer, PELTERIAUserXmlData userXmlData) {
			      
            // With no acknowledgement, a bare message carrying the user's name, decrypted password
            // and server address is built. With an acknowledgement, that message is sent as is.
            // The reply body is returned, or null when the dispatcher returns no message.
            string actionName = "";
            PELTERIAUserXmlData pelteriaUserXmlData = null;

			if (userXmlData == null) {
				userXmlData = new PELTERIAUserXmlData();
				userXmlData.UserName = pelteriaUser.PELTERIAUserName;
				userXmlData.UserPassword = pelteriaUser.PELTERIAPassword.getDecryptedText();
				userXmlData.URL = pelteriaServer;
			}
			
			actionName = "ReceiveDataFromMWare";

            pelteriaUserXmlData = this.QueueUserXmlData(userXmlData, actionName);

            return pelteriaUserXmlData;
        }

        #endregion
        #region Private Helper methods

        /// <summary>
        /// This Method will initialize configuration manager
        /// </summary>
        private void LoadConfigurationManager(SyncMode syncMode) {
            log.Debug("\tSetConfiguration Manager");
			
			// The previous configuration manager is disposed before a new one is loaded for every
			// run, so changes made on disk between runs are picked up.
			if (this.configMgr != null) {
				this.configMgr.Dispose();
			}
			//check if it is review mode
			bool isReview = false;
			if (syncMode == SyncMode.ReviewData) {
				isReview = true;
			}

			this.configMgr = ConfigurationMgr.loadConfigurationFromXML(isReview);
            log.Debug("\t/SetConfiguration Manager");
        }

		/// <summary>
		/// To check if the configMgr contains minimal necessary data for sync/review to start
		/// </summary>
		private bool isValidConfigurationManager(ConfigurationMgr configMgr) {

			// Returns true for any plugin mode other than SUP and MUP. For example, SUP with one
			// database and two users fails, while MUP with database A having no users and database
			// B having one passes.
			if (configMgr == null) {
				return false;
			}

			// SUP needs exactly one database with exactly one user.
			if (configMgr.PluginMode == PELTERIAPluginMode.SUP) {
				if (configMgr.DBSettingsList.Length != 1) {
					return false;
				}

				HHCDBSettings currentHHCDBSetting = configMgr.DBSettingsList[0];
				if (currentHHCDBSetting.UserList.Length != 1) {
					return false;
				}

			}

			if (configMgr.PluginMode == PELTERIAPluginMode.MUP) {
				if (configMgr.DBSettingsList.Length == 0) {
					return false;
				}
				else {
					for (int i = 0; i < configMgr.DBSettingsList.Length; i++) {

						HHCDBSettings currentHHCDBSetting = configMgr.DBSettingsList[i];

						// MUP rejects a configuration only when it has a single database with no
						// users. With two or more databases, a database without users passes.
						if (configMgr.DBSettingsList.Length == 1
							&& currentHHCDBSetting.UserList.Length == 0) {
							return false;
						}

					}
				}

			}
			return true;
		}

		/// <summary>
		/// Builds the config DTO for one mode through CreateDTOSyncConfig, writes it to the
		/// caller's field by ref, and promotes the mode when the update type needs field info. It
		/// reads this.dbManager, which StartUserSync sets before calling CreateConfigData.
		/// </summary>
		public SyncMode evaluateSyncExecuteMode(SyncMode syncMode, HHCDBSettings pelteriaDBSettings,
                    ref DTOSyncConfig dtoSyncConfig, PELTERIAUser pelteriaUser, PELTERIAAppSettingsMUP mupSettings) {
			
            SyncMode resultMode = syncMode;
			try {

				ISyncFilter syncFilter;

				if (pelteriaUser.UseProfile) {
					syncFilter = pelteriaDBSettings.GetSyncProfileByID(pelteriaUser.SyncProfileID);
					if (syncFilter == null) {
						throw new InvalidOperationException(string.Format("Profile with ID:{0} is not found in Database:{1}!",
														pelteriaUser.SyncProfileID, pelteriaDBSettings.CurrentDatabase));
					}
				}
				else {
					syncFilter = pelteriaUser;
				}

				

				dtoSyncConfig = pelteriaDBSettings.SyncConfig.CreateDTOSyncConfig(this.dbManager, syncMode, pelteriaUser,
                                                                            syncFilter, pelteriaDBSettings, 
                                                                            mupSettings);

				// A config that must carry field info, or must clear the field log, can only go
				// out with a full send, so the mode is promoted.
				if (dtoSyncConfig.UpdateType == ConfigUpdateType.SendConfigWithFieldInfo 
                    || dtoSyncConfig.UpdateType == ConfigUpdateType.SendConfigWithFieldInfoAndClearFieldLog) {
		
                    resultMode = SyncMode.SendAllData;
				}
			}
			catch (Exception ex) {
				log.Fatal("EvaluateSyncExecuteMode failed", ex);
				// Any failure, including a missing profile, is wrapped as an PELTERIAException so that
				// the callers' PELTERIAException handling applies.
				throw new PELTERIAException(ex.Message);
			}
            return resultMode;
		}

        /// <summary>
        /// This Method logs on to the database with the administrator credentials
        /// stored in pelteriaDBSettings.
        /// </summary>        
        private void InitializeDatabaseManager(HHCDBSettings pelteriaDBSettings, DBGateway dbGateway) {

            // Admin logon overload. Logon errors here are recorded as a high-severity
            // interruption, while the per-user overload below records a medium-severity continuing
            // error.
            log.Debug("\tConnecting to ACT Database: " + pelteriaDBSettings.CurrentDatabase);

            DBCredentials dbCredentials;
            SyncError syncError = null;

            // Clears registry state left by an earlier logon before logging on again.
            dbGateway.ClearRegistry();

			dbCredentials = new DBCredentials(pelteriaDBSettings.DatabaseFileName,
                                              pelteriaDBSettings.AdminUserName,
                                              pelteriaDBSettings.AdminPassword.getDecryptedText(),
                                              "");
			try {
				dbGateway.LogOn(dbCredentials);
			}
			catch (ThreadAbortException tae) {
				throw tae;
			}
			catch (PELTERIAInvalidLogonException hile) {
                
                // An abort during logon can arrive as a logon exception. The message text tells it
                // apart, and it is turned into a cancel rather than a logon error.
                if (hile.Message.IndexOf("Thread was being aborted", 0) != -1) {
                    log.Debug("User requested cancelling send all data/review process...");

                    throw new SyncingCancelException(hile.Message);
                }

				if (!hile.IsAddedToErrorList) {
					syncError = SyncErrorFactory.CreateSyncError();
					syncError.SyncStatus = SyncingStatus.Interruption;
					syncError.Severity = SyncErrorSeverity.High;
					syncError.Category = SyncErrorCategory.DBLogonFailed;
					syncError.ErrorMessage = hile.Message;
					syncError.ClassName = "SyncManager";
					syncError.MethodName = "InitializeDatabaseManager";
					syncError.DBUserName = pelteriaDBSettings.AdminUserName;
					syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
				}
				else {
					syncError = hile.SyncError;
				}
				log.Fatal("InitializeDatabaseManager failed", hile);
				DBLogonFailedException dbLogonFailedEx = null;
				dbLogonFailedEx = new DBLogonFailedException(hile.Message,
															pelteriaDBSettings.AdminUserName,
															pelteriaDBSettings.CurrentDatabase,
															syncError, true);
				dbLogonFailedEx.IsAddedToErrorList = true;
				throw dbLogonFailedEx;
			}
        }

		/// <summary>
		/// Logs on with the user's database credentials and the database host, in MUP only.
		/// </summary>
		private void InitializeDatabaseManager(PELTERIAPluginMode pluginMode,
                                                                HHCDBSettings pelteriaDBSettings,
                                                                PELTERIAUser pelteriaUser, DBGateway dbGateway) {

			DBCredentials dbCredentials;
			SyncError syncError = null;

			// Only MUP logs on per user. In SUP, logon happens elsewhere.
			if (pluginMode == PELTERIAPluginMode.MUP) {
				dbCredentials = new DBCredentials(pelteriaDBSettings.DatabaseFileName,
						pelteriaUser.DBUserName, pelteriaUser.DBPassword.getDecryptedText(), pelteriaDBSettings.CurrentHost);
				try {
					dbGateway.LogOn(dbCredentials);
				}
				catch (ThreadAbortException tae) {
					throw tae;
				}
				catch (PELTERIAInvalidLogonException hile) {
                    if (hile.Message.IndexOf("Thread was being aborted", 0) != -1) {
                        log.Debug("User requested cancelling send all data/review process...");

                        throw new SyncingCancelException(hile.Message);
                    }

					if (!hile.IsAddedToErrorList) {
						syncError = SyncErrorFactory.CreateSyncError();
						syncError.SyncStatus = SyncingStatus.Continuum;
						syncError.Severity = SyncErrorSeverity.Medium;
						syncError.Category = SyncErrorCategory.DBLogonFailed;
						syncError.ErrorMessage = hile.Message;
						syncError.ClassName = "SyncManager";
						syncError.MethodName = "InitializeDatabaseManager";
						syncError.DBUserName = pelteriaUser.DBUserName;
						syncError.DatabaseName = pelteriaDBSettings.CurrentDatabase;
					}
					else {
						syncError = hile.SyncError;
					}

					log.Fatal("Initializing database manager failed", hile);
					DBLogonFailedException dbLogonFailedEx = null;
					// The exception carries the admin name while the recorded error carries the
					// user's database name. Both are marked as already added so that outer catches
					// reuse them.
					dbLogonFailedEx = new DBLogonFailedException(hile.Message,
																pelteriaDBSettings.AdminUserName,
																pelteriaDBSettings.CurrentDatabase,
																syncError, true);
					dbLogonFailedEx.IsAddedToErrorList = true;
					throw dbLogonFailedEx;
				}
			}
		}

		private bool areMaximLimitsExceeded(PELTERIADataHolder pelteriaDataHolder, PELTERIAUser pelteriaUser) {
			int maxContactLimit = GetMaxContactsNo(pelteriaUser.AccountTypeName, pelteriaUser.PELTERIAPlusType);
			// The test is >=, so reaching the limit exactly already counts as exceeded. For
			// example, 15000 contacts fail on an account with no plus.
			if (pelteriaDataHolder.GetContactsCount() >= maxContactLimit) {
				return true;
			}
			
			
			return false;
		}
        /// <summary>
        /// This Method waits until all queued user data chunks have been sent.
        /// </summary>
        /// <param name="syncMode"> Possible values are SyncNow, SendAllData, ReviewData</param>
        private void waitForSendingAllUserData(SyncMode syncMode) {
			// Returns at once when the table is already empty. The syncMode argument does not
			// affect the wait.
			while (UserSyncChunksTable.Count > 0) {
				Thread.Sleep(100);
			}
        }

        /// <summary>
        /// Creates and connects a logger through the factory; the data processor, SetSyncStatus and
        /// the status alert use the one stored here.
        /// </summary>
        private void InitializeSyncLogger() {
			this.syncLogger = SyncLoggerFactory.CreateSyncLogger();
			this.syncLogger.Connect();
            log.Debug("\t/InitializeSyncLogger");
        }

        private void ResetSyncLogger() {
            if (this.syncLogger != null) {
                 this.syncLogger.Disconnect();
            }
            
            log.Debug("\t/PELTERIASyncManager: ResetSyncLogger");
        }

        /// <summary>
        /// Sends the configuration through the sender instance and returns its result; on false,
        /// StartUserSync stops work for that user.
        /// </summary>
        private bool SendConfigurationData(PELTERIAUserXmlData userXmlData) {
            PELTERIADataSender pelteriaDataSender = PELTERIADataSender.GetInstance();

            if (pelteriaDataSender.SendConfigDataToMWare(userXmlData)) {
                return true;
            }

            return false;
        }

        public static SyncManager GetInstance() {
            if (SyncManager.syncManager == null) {
                SyncManager.syncManager = new SyncManager();
            }

            return SyncManager.syncManager;
        }

        /// <summary>
        /// Looks up a resource text and passes it through returnIfExists; several callers use the
        /// result as a format string.
        /// </summary>
        public string getResourceString(string key) {
            return GlobalUtils.returnIfExists(ResourceMgr.getResourceString(key));
        }
        #endregion

        #region Properties
        public bool SyncInProcess
        {
            get { return m_isSyncInProcess; }
            set { m_isSyncInProcess = value; }
        }

        public bool ReviewInProcess
        {
            get { return m_isReviewInProcess; }
            set { m_isReviewInProcess = value; }
        }

        public bool SyncFailed {
            get { return m_syncFailed; }
            set {
                m_syncFailed = value;
            }
        }

        public bool ReviewFailed {
            get { return m_reviewFailed; }
            set {
                m_reviewFailed = value;
            }
        }

        public SyncMode SyncMode
        {
            get { return m_syncMode; }
            set { m_syncMode = value; }
        }

        public SyncParams SyncParams
        {
            get { return m_syncParams; }
            set { m_syncParams = value; }
        }

        public static PELTERIAPluginMode PluginMode
        {
            get { return m_pluginMode; }
            set { m_pluginMode = value; }
        }

        public bool CancelSyncProcess {
            get { return m_cancelSyncProcess; }
            set {
                m_cancelSyncProcess = value;
            }
        }

        public bool CancelReviewProcess {
            get { return m_cancelReviewProcess; }
            set {
                m_cancelReviewProcess = value;
            }
        }

        public PELTERIASyncTimer SyncTimer {
            get { return m_SyncTimer; }
            set { m_SyncTimer = value; }
        }
        #endregion

        #region Utility

        /// <summary>
        /// Returns a copy with duplicate errors removed, or null when no errors were collected.
        /// </summary>
        private System.Collections.ArrayList FilterSyncErrorList() {
            string errKey = "";
            SyncError syncError = null;
            Hashtable filterErrorListHT = new Hashtable();
            ArrayList syncErrorListArray = null;
            ArrayList filteredErrorListArray = null;

            syncErrorListArray = SyncErrorFactory.SyncErrorList;
            if (syncErrorListArray == null || syncErrorListArray.Count == 0) {
                // Returns null, not an empty list, when no errors were collected.
                return null;
            }

            for (int i = 0; i < syncErrorListArray.Count; i++) {
                syncError = (SyncError)syncErrorListArray[i];
                // Errors with the same class, method and category are collapsed into one, and the
                // first one is kept. The order of the result follows the Hashtable, not the order
                // in which the errors occurred.
                errKey = syncError.ClassName + "." + syncError.MethodName +
                                 "." + syncError.Category;

                // For example, three StartUserSync UnknownCategory errors for users A, B and C
                // collapse to the one for A.
                if (!filterErrorListHT.ContainsKey(errKey)) {
                    filterErrorListHT.Add(errKey, syncError);
                }
            }


            filteredErrorListArray = new ArrayList();
            foreach (string key in filterErrorListHT.Keys) {
                filteredErrorListArray.Add(filterErrorListHT[key]);
            }

            return filteredErrorListArray;
        }

        /// <summary>
        /// Formats one error for the UI by category. Most categories show the raw message, and a
        /// few use resource templates with the user, database and message. A category with no case
        /// gives an empty string, and SendErrorMessageToUI then keeps the previous description.
        /// </summary>
        public string FormatErrorMessage(SyncError syncError) {
            StringBuilder sb = new StringBuilder();
            if (syncError == null) {
                return "";
            }

            switch (syncError.Category) {
                case SyncErrorCategory.ConfigurationLoadingFailed:
                    sb.Append(string.Format(getResourceString("configuration.loading.failed"),
                                syncError.ErrorMessage));
                    break;
                case SyncErrorCategory.ConfigurationInvalid:
                    sb.Append(string.Format(getResourceString("configuration.invalid"),
                                syncError.ErrorMessage));
                    break;
                case SyncErrorCategory.DBLogonFailed:
                    sb.Append(string.Format(getResourceString("db.logon.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage));                    
                    break;
                case SyncErrorCategory.ContactCountLimitExceeded:
                    sb.Append(string.Format(getResourceString("max.contacts.limit.exceeded"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.data1,
                                syncError.data2));
                    break;
                case SyncErrorCategory.ConfigDataMaxSizeExceeded:
                    sb.Append(string.Format(getResourceString("configData.maxsize.exceeded"),
                                            syncError.DBUserName,
                                            "www.mobilesync.example"));
                    break;
                case SyncErrorCategory.ContactsReviewExceeded:
                    sb.Append(syncError.ErrorMessage);         
                    break;
                case SyncErrorCategory.AuthorizationFailedException:
                case SyncErrorCategory.SubscriptionExpiredException:
                case SyncErrorCategory.ForbiddenException:
                case SyncErrorCategory.SendDataToMWareError:
                case SyncErrorCategory.SendConfigDataToMWareError:
                case SyncErrorCategory.MwareCannotBeContacted:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ServerSecurityIssue:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UnknownCategory:
                    sb.Append(string.Format(getResourceString("syncing.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage));
                    break;
                case SyncErrorCategory.CreatingActivityFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingActivityHasErrors:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.DeletingActivityFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.InsertingActivityIntoSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrievingActivityFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UpdatingActivityFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UpdatingActivityHasErrors:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UpdatingActivityRecurringFieldsFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.ApplyUpdatesFromMWareFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingContactFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingContactHasErrors:
                    sb.Append(syncError.ErrorMessage);
                    break;
				case SyncErrorCategory.RetrievingContactCustomFieldsFailed:
					sb.Append(syncError.ErrorMessage);
					break;
                case SyncErrorCategory.DeletingContactIntoSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
				case SyncErrorCategory.RetrievingContactFieldStructureFailed:
					sb.Append(syncError.ErrorMessage);
					break;
                case SyncErrorCategory.InsertingContactIntoSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrievingContactFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UpdatingContactIntoSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingAutoSyncGroupFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingDTOFilterFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.DataSendingFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.DeserializationFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrievingContactPropertiesFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingGroupsFromSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.InsertingGroupsFromSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrievingGroupsFromSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.MSMQInitializationFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.CreatingNoteHistoryFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.DeletingNoteHistoryIntoSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.InsertingNoteHistoryIntoSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrievingNoteHistoryFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrievingNoteHistoryTypeFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UpdatingNoteHistoryIntoSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.PopulatingAutoSyncGroupRecordsFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.PopulatingGroupsFromSyncLoggerFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.PrepareConfigDataToSendFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrievingUserDataForSyncFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SerializationFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SettingUpdateTypeFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UpdatingEntityUpdateTypeFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SyncError:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.SyncingCanceled:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.UpdatingSyncLoggerAfterPopulatingFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
                case SyncErrorCategory.RetrieveUserInformationFailed:
                    sb.Append(syncError.ErrorMessage);
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the multi-error report used for the log, the UI and the e-mail alert: a header
        /// with plugin mode and version, then for each error its number, status, severity,
        /// category, source and a category-specific description. An exception while building is
        /// logged, and the text built so far is returned.
        /// </summary>
        private string FormatErrorMessages() {
            StringBuilder sb = new StringBuilder();

            string err = "";
            string crlf = Environment.NewLine;
			int i = 0;
			try {
				
				
                string pluginVersion = ConfigurationManager.SyncConfig.GetPluginVersion();
				sb.Append(string.Format(getResourceString("error.alerts.PluginVersion"), 
										configMgr.PluginMode, pluginVersion) + crlf + crlf);                             
				// Numbering starts at 1 because i is incremented before it is printed.
				foreach (SyncError syncError in SyncErrorFactory.SyncErrorList) {
					i++;
					//get the error message details
					sb.Append(string.Format(getResourceString("error.alerts.errorNumber"), 
                                                i.ToString()) + crlf);
					sb.Append(string.Format(getResourceString("error.alerts.SyncStatus"),
                                                syncError.SyncStatus.ToString()) + crlf);
					sb.Append(string.Format(getResourceString("error.alerts.severity"),
                                                syncError.Severity.ToString()) + crlf);
					sb.Append(string.Format(getResourceString("error.alerts.category"),
                                                syncError.Category.ToString()) + crlf);
					sb.Append(string.Format(getResourceString("error.alerts.errorSource"), 
                                                syncError.ClassName, syncError.MethodName) + crlf);

					switch (syncError.Category) {
						case SyncErrorCategory.ConfigurationLoadingFailed:
                            err = string.Format(getResourceString("configuration.loading.failed"),
                                        syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.ConfigurationInvalid:
                            err = string.Format(getResourceString("configuration.invalid"),
                                        syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.DBLogonFailed:
							err = string.Format(getResourceString("db.logon.failed"),
                                        syncError.DBUserName,
                                        syncError.DatabaseName,
                                        syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.ContactCountLimitExceeded:
							err = string.Format(getResourceString("max.contacts.limit.exceeded"),
                                        syncError.DBUserName,
                                        syncError.DatabaseName,
                                        syncError.data1,
                                        syncError.data2) + crlf;
							break;
						case SyncErrorCategory.ConfigDataMaxSizeExceeded:
							err = string.Format(getResourceString("configData.maxsize.exceeded"),
                                                syncError.DBUserName,
                                                "www.mobilesync.example") + crlf;
							break;
						case SyncErrorCategory.ContactsReviewExceeded:
							err = syncError.ErrorMessage + crlf;
							break;
						case SyncErrorCategory.AuthorizationFailedException:
						case SyncErrorCategory.SubscriptionExpiredException:
						case SyncErrorCategory.ForbiddenException:
							// Unlike FormatErrorMessage, the three account-refused categories get
							// a resource template here with the user, the database and the
							// message.
							err = string.Format(getResourceString("account.refused"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.SendDataToMWareError:
						case SyncErrorCategory.SendConfigDataToMWareError:
						case SyncErrorCategory.MwareCannotBeContacted:
							err = syncError.ErrorMessage + crlf;
							break;
						case SyncErrorCategory.ServerSecurityIssue:
							err = syncError.ErrorMessage + crlf;
							break;
						case SyncErrorCategory.UnknownCategory:
							err = string.Format(getResourceString("syncing.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.CreatingActivityFailed:
							err = string.Format(getResourceString("activity.creating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.CreatingActivityHasErrors:
							err = string.Format(getResourceString("activity.creating.haserrors"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.DeletingActivityFailed:
							err = string.Format(getResourceString("activity.deleting.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.InsertingActivityIntoSyncLoggerFailed:
							err = string.Format(getResourceString("activity.inserting.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingActivityFailed:
							err = string.Format(getResourceString("activity.retrieving.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.UpdatingActivityFailed:
							err = string.Format(getResourceString("activity.updating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.UpdatingActivityHasErrors:
							err = string.Format(getResourceString("activity.updating.haserrors"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.UpdatingActivityRecurringFieldsFailed:
							err = string.Format(getResourceString("activity.updating.recurringfields.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.ApplyUpdatesFromMWareFailed:
							err = string.Format(getResourceString("apply.updates.frommware.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.CreatingContactFailed:
							err = string.Format(getResourceString("contact.creating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.CreatingContactHasErrors:
							err = string.Format(getResourceString("contact.creating.haserrors"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingContactCustomFieldsFailed:
							err = string.Format(getResourceString("contact.retrieving.customfields.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.DeletingContactIntoSyncLoggerFailed:
							err = string.Format(getResourceString("contact.deleting.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingContactFieldStructureFailed:
							err = string.Format(getResourceString("contact.retrieving.fieldstruct.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.InsertingContactIntoSyncLoggerFailed:
							err = string.Format(getResourceString("contact.inserting.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingContactFailed:
							err = string.Format(getResourceString("contact.retrieving.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.UpdatingContactIntoSyncLoggerFailed:
							err = string.Format(getResourceString("contact.updating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.CreatingAutoSyncGroupFailed:
							err = string.Format(getResourceString("autosyncgroup.creation.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.CreatingDTOFilterFailed:
							err = string.Format(getResourceString("DTOFilter.creation.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.DataSendingFailed:
							err = string.Format(getResourceString("data.sending.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.DeserializationFailed:
							err = string.Format(getResourceString("userdata.deserialization.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingContactPropertiesFailed:
							err = string.Format(getResourceString("contact.property.retrieving.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.CreatingGroupsFromSyncLoggerFailed:
							err = string.Format(getResourceString("group.creating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.InsertingGroupsFromSyncLoggerFailed:
							err = string.Format(getResourceString("group.inserting.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingGroupsFromSyncLoggerFailed:
							err = string.Format(getResourceString("group.retrieving.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.MSMQInitializationFailed:
							err = string.Format(getResourceString("msmq.initialization.failed"),
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.CreatingNoteHistoryFailed:
							err = string.Format(getResourceString("notehistory.creation.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.DeletingNoteHistoryIntoSyncLoggerFailed:
							err = string.Format(getResourceString("notehistory.deleting.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.InsertingNoteHistoryIntoSyncLoggerFailed:
							err = string.Format(getResourceString("notehistory.inserting.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingNoteHistoryFailed:
							err = string.Format(getResourceString("notehistory.retrieving.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingNoteHistoryTypeFailed:
							err = string.Format(getResourceString("notehistorytype.retrieving.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.UpdatingNoteHistoryIntoSyncLoggerFailed:
							err = string.Format(getResourceString("notehistory.updating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.PopulatingAutoSyncGroupRecordsFailed:
							err = string.Format(getResourceString("autosyncgroup.populating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.PopulatingGroupsFromSyncLoggerFailed:
							err = string.Format(getResourceString("autosyncgroup.populating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.PrepareConfigDataToSendFailed:
							err = string.Format(getResourceString("configdata.preparingtosend.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrievingUserDataForSyncFailed:
							err = string.Format(getResourceString("userdata.retrieving.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.SerializationFailed:
							err = string.Format(getResourceString("userdata.serialization.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.SettingUpdateTypeFailed:
							err = string.Format(getResourceString("udpatetype.setting.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.UpdatingEntityUpdateTypeFailed:
							err = string.Format(getResourceString("entity.udpatetype.updating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.SyncingCanceled:
							err = string.Format(getResourceString("syncing.canceled"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.UpdatingSyncLoggerAfterPopulatingFailed:
							err = string.Format(getResourceString("synclogger.updating.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
						case SyncErrorCategory.RetrieveUserInformationFailed:
							err = string.Format(getResourceString("user.retrieving.failed"),
                                syncError.DBUserName,
                                syncError.DatabaseName,
                                syncError.ErrorMessage) + crlf;
							break;
					}
                
					sb.Append(string.Format(getResourceString("error.alerts.ErrorDescription"), err) + crlf);
				}
				
			}
			catch (Exception ex) {
				log.Warn("\tFormating error messages failed. Error is: " + ex.Message);
			}
            
            return sb.ToString();
        }
        #endregion

        #region Communication methods

        /// <summary>
        /// Fills the shared envelope and sends it on the server dispatcher. The reply body, if any,
        /// is cast to the user data type. An action name other than the two tested keeps the
        /// synchronous default.
        /// </summary>
        private PELTERIAUserXmlData QueueUserXmlData(PELTERIAUserXmlData userXmlData, string actionName) {
            
			log.Info(string.Format("\t\tSend request to mWare:{0}; server:{1}; user:{2};",
									actionName, userXmlData.URL, userXmlData.UserName));
			

			this.ipcMessage.Action = actionName;
			this.ipcMessage.Body = userXmlData;
			this.ipcMessage.Sender = "PELTERIASyncManager";
			this.ipcMessage.Receiver = "PELTERIADataSender";
			this.ipcMessage.SentTime = DateTime.Now;

			bool isAsynchronous = false;
            PELTERIAUserXmlData pelteriaUserXmlData = null;

			// Sending data waits for the dispatcher. Receiving is sent with the asynchronous flag,
			// and its reply body is returned as received data.
			if (actionName == "SendDataToMWare") {
				isAsynchronous = false;
			}
			if (actionName == "ReceiveDataFromMWare") {
				isAsynchronous = true;
			}

			IPCMessage returnIPCMessage = this.msgDispatcherSDP.Send(this.ipcMessage, isAsynchronous);
            if (returnIPCMessage != null) {
                pelteriaUserXmlData = (PELTERIAUserXmlData)returnIPCMessage.Body;
            }

            return pelteriaUserXmlData;
        }
        #endregion

		#region UI
		/// <summary>
		/// Sends a notification with the current sync summary to the UI
		/// </summary>
		/// <param name="actionName">The action name of the message sent to the UI</param>
		/// <param name="notification">The processing state to report</param>
		/// <param name="syncSummary">The summary to send, if assigned</param>
        private void SendMessageToUI(string actionName, ProcessingType notification, 
                                                                    SyncSummary syncSummary) {
			// Any exception while sending is swallowed, so a failed UI notice does not interrupt
			// the sync.
			if (this.uiMessage == null) {
				return;
			}

			try {
                this.uiMessage.Notification = notification;
                // uiMessage is shared. A null summary or an empty description leaves the previous
                // message's value in place.
                if (syncSummary != null) {
                    this.uiMessage.SyncSummary = syncSummary;
                }
                
				this.ipcMessage.Action = actionName;
                this.ipcMessage.Body = this.uiMessage;
				
				this.ipcMessage.Sender = "PELTERIASyncManager";
				this.ipcMessage.Receiver = "HHCSUP";
				this.ipcMessage.SentTime = DateTime.Now;
				this.msgDispatcherSync.Send(this.ipcMessage);
			}
            catch (Exception) {
			}
		}

		private void SendErrorMessageToUI(string actionName, ProcessingType notification, SyncSummary syncSummary,
                                            string formattedErrorDescription) {
			// Same shared-envelope pattern as SendMessageToUI, with the error text added to the UI
			// body.
			if (this.uiMessage == null) {
				return;
			}

			try {
                this.uiMessage.Notification = notification;
                if (syncSummary != null) {
                    this.uiMessage.SyncSummary = syncSummary;
                }
				// An empty description does not overwrite the one from the previous message.
				if (formattedErrorDescription != "") {
                    this.uiMessage.FormattedErrorDescription = formattedErrorDescription;
				}

				this.ipcMessage.Action = actionName;
				this.ipcMessage.Body = this.uiMessage;

				this.ipcMessage.Sender = "PELTERIASyncManager";
				this.ipcMessage.Receiver = "HHCSUP";
				this.ipcMessage.SentTime = DateTime.Now;
				this.msgDispatcherSync.Send(this.ipcMessage);
			}
            catch (Exception) {
			}
		}
		#endregion
		/// <summary>
		/// Disposes both dispatchers and sets them to null; Start creates them again if the engine
		/// is restarted.
		/// </summary>
		public void FinalizeSyncManager() {
			if (this.msgDispatcherSync != null) {
				this.msgDispatcherSync.Dispose();
				this.msgDispatcherSync = null;
			}

			if (this.msgDispatcherSDP != null) {
				this.msgDispatcherSDP.Dispose();
				this.msgDispatcherSDP = null;
			}
		}

		/// <summary>
		/// For MUP, stores the user's sent and received counts in the sync logger after deleting
		/// logger databases that are no longer configured. A null holder leaves its counts at the
		/// defaults of UserSyncStatusInfo.
		/// </summary>
		private void SetSyncStatus(string databaseName, string userGUID, PELTERIADataHolder pelteriaReceivedDataHolder,
                                    PELTERIADataHolder pelteriaDataHolder, string pelteriaUserName) {
			// SUP keeps no per-user status in the sync logger.
			if (SyncManager.PluginMode.Equals(PELTERIAPluginMode.SUP)) {
				return;
			}

            bool isSyncSecondaryContactsEnabled = ConfigurationMgr.IsSyncSecondaryContactsEnabled();

			log.Debug("Sync Status");
			UserSyncStatusInfo userSyncStatusInfo = new UserSyncStatusInfo();
			userSyncStatusInfo.UserGUID = userGUID;
			userSyncStatusInfo.DatabaseName = databaseName;

			if (pelteriaReceivedDataHolder != null) {
				userSyncStatusInfo.ContactReceived = pelteriaReceivedDataHolder.GetContactsCount();
				userSyncStatusInfo.ActivityReceived = pelteriaReceivedDataHolder.GetActivitiesCount();
				userSyncStatusInfo.NHReceived = pelteriaReceivedDataHolder.GetNHistoriesCount();
				userSyncStatusInfo.OpportunityReceived = pelteriaReceivedDataHolder.GetOpportunitiesCount();
                userSyncStatusInfo.SecondaryContactsReceived = pelteriaReceivedDataHolder.GetSecondaryContactsCount();
			}

			if (pelteriaDataHolder != null) {
				userSyncStatusInfo.ContactSent = pelteriaDataHolder.GetContactsCount();
				userSyncStatusInfo.ActivitySent = pelteriaDataHolder.GetActivitiesCount();
				userSyncStatusInfo.NHSent = pelteriaDataHolder.GetNHistoriesCount();
				userSyncStatusInfo.OpportunitySent = pelteriaDataHolder.GetOpportunitiesCount();
				userSyncStatusInfo.SecondaryContactsSent = pelteriaDataHolder.GetSecondaryContactsCount();
			}

			log.Debug("\tuserID = " + userSyncStatusInfo.UserGUID);
			log.Debug("\tContactReceived = " + userSyncStatusInfo.ContactReceived);
			log.Debug("\tContactSent = " + userSyncStatusInfo.ContactSent);
			log.Debug("\tActivityReceived = " + userSyncStatusInfo.ActivityReceived);
			log.Debug("\tActivitySent = " + userSyncStatusInfo.ActivitySent);
			log.Debug("\tNHReceived = " + userSyncStatusInfo.NHReceived);
			log.Debug("\tNHSent = " + userSyncStatusInfo.NHSent);
			log.Debug("\tOppReceived = " + userSyncStatusInfo.OpportunityReceived);
			log.Debug("\tOppSent = " + userSyncStatusInfo.OpportunitySent);

            if (isSyncSecondaryContactsEnabled) {
                log.Debug("\tSecondaryContactsReceived = " + userSyncStatusInfo.SecondaryContactsReceived);
                log.Debug("\tSecondaryContactsSent = " + userSyncStatusInfo.SecondaryContactsSent);
            }

			string[] databaseNames = syncLogger.GetDBNames();
			// Logger databases no longer present in the configuration are deleted. This check runs
			// only when the logger has more databases than the configuration.
			if (databaseNames.Length > this.configMgr.DBSettingsList.Length) {
				ArrayList alCurrentDatabases = new ArrayList();
				for (int i = 0; i < databaseNames.Length; i++) {
					alCurrentDatabases.Add(databaseNames[i]);
				}

				ArrayList alCongfigDatabases = new ArrayList();
				for (int i = 0; i < this.configMgr.DBSettingsList.Length; i++) {
					alCongfigDatabases.Add(this.configMgr.DBSettingsList[i].CurrentDatabase);
				}

				for (int i = 0; i < alCurrentDatabases.Count; i++) {
					string currentDatabaseName = (string)alCurrentDatabases[i];
					if (!alCongfigDatabases.Contains(currentDatabaseName)) {
						syncLogger.DeleteDatabase(currentDatabaseName);
					}
				}
			}


			syncLogger.SetSyncStatus(userSyncStatusInfo, isSyncSecondaryContactsEnabled, pelteriaUserName);
			string sqlStatus = syncLogger.GetSyncStatus(isSyncSecondaryContactsEnabled);
			log.Debug(string.Format("/SyncStatus: {0}", sqlStatus));
		}

		/// <summary>
		/// Sends the formatted error report by e-mail when the MUP alerts are enabled. The settings
		/// are cast to the MUP type, and any failure, including a failed cast, is logged and not
		/// thrown.
		/// </summary>
		public void SendErrorAlert() {
			log.Debug("SendErrorAlert");
			try {
				
				PELTERIAAppSettings appSettings = configMgr.AppSettings;
				PELTERIAAppSettingsMUP mupSettings = (PELTERIAAppSettingsMUP)appSettings;

				if (!((EMailAlerts)mupSettings.ErrorAlerts).SendAlerts) {
					log.Debug("\tMUP is not set for sending error alerts - abort");
					return;
				}

                string formattedErrorDescription = this.FormatErrorMessages();

                PELTERIAMailManager.SendErrorAlert(formattedErrorDescription, mupSettings.EmailSettings,
                                                                            mupSettings.ErrorAlerts);

			}
			catch (Exception ex) {
				log.Error("Send error alert error", ex);
			}

			log.Debug("/SendErrorAlert");
		}

        /// <summary>
        /// Registry markers that other processes can read. In this class only SyncInProcess is read
        /// back, by StartSyncExecuteThread.
        /// </summary>
        private void setSyncInProcessTrue() {
            GlobalUtils.setRegistryValue(@"Software\Norreren\PELTERIA", "SyncInProcess", 1);
        }

        private void setSyncInProcessFalse() {
            GlobalUtils.setRegistryValue(@"Software\Norreren\PELTERIA", "SyncInProcess", 0);
        }

        private void setReviewInProcessTrue() {
            GlobalUtils.setRegistryValue(@"Software\Norreren\PELTERIA", "ReviewInProcess", 1);
        }

        private void setReviewInProcessFalse() {
            GlobalUtils.setRegistryValue(@"Software\Norreren\PELTERIA", "ReviewInProcess", 0);
        }

		/// <summary>
		/// Matches the old and new account types by the endings of their enum names. Entry to Basic
		/// only widens the sync scope. Entry or Basic to Pro also forces a config resend and a new
		/// field list built from the database's custom fields, which needs dbManager and its
		/// gateway. Other pairs return false.
		/// </summary>
		private bool IsAccountUpgraded(AccountTypeName oldAccTypeName, AccountTypeName newAccTypeName, 
                                        ref PELTERIAUser pelteriaUser) {
			string oldAccTypeNameString = oldAccTypeName.ToString();
			string newAccTypeNameString = newAccTypeName.ToString();

			// order is Entry -> Basic -> Pro
			// Entry -> Basic: flag activity and opp syncing
			// Basic -> Pro, Entry -> Pro: flag activity and opp syncing, initialize all fields, resend the configuration

			if (oldAccTypeNameString.EndsWith("Entry") && newAccTypeNameString.EndsWith("Basic")) {
                pelteriaUser.SyncActivities = true;
                pelteriaUser.SyncOpportunities = true;
                pelteriaUser.IsSyncingScopeChanged = true;
				return true;
			}

			if (oldAccTypeNameString.EndsWith("Entry") && newAccTypeNameString.EndsWith("Pro")) {
                pelteriaUser.SyncActivities = true;
                pelteriaUser.SyncOpportunities = true;
				pelteriaUser.IsConfigSent = false;
				pelteriaUser.FieldInfoList = PELTERIAAppSettings.getInitFieldList(true,
                                                                this.dbManager.DBGateway.GetContactCustomFields(),
                                                                newAccTypeName);
				return true;
			}

			if (oldAccTypeNameString.EndsWith("Basic") && newAccTypeNameString.EndsWith("Pro")) {
                pelteriaUser.SyncActivities = true;
                pelteriaUser.SyncOpportunities = true;
				pelteriaUser.IsConfigSent = false;
				pelteriaUser.FieldInfoList = PELTERIAAppSettings.getInitFieldList(true,
                                                                this.dbManager.DBGateway.GetContactCustomFields(),
                                                                newAccTypeName);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Matches by name ending, as IsAccountUpgraded does. Downgrades from Pro rebuild the field
		/// list without custom fields and force a config resend, while Basic to Entry keeps
		/// IsConfigSent and the field list as they are.
		/// </summary>
		private bool IsAccountDowngraded(AccountTypeName oldAccTypeName, AccountTypeName newAccTypeName,
                                            ref PELTERIAUser pelteriaUser) {
			
			string oldAccTypeNameString = oldAccTypeName.ToString();
			string newAccTypeNameString = newAccTypeName.ToString();

			// Pro -> Basic: clear NumberNToSync/NumberHToSync, reset the field list, keep only the own user info
			// Pro -> Entry: additionally deactivate activity and opp syncing
			// Basic -> Entry: deactivate activity and opp syncing, clear NumberNToSync/NumberHToSync

			if (oldAccTypeNameString.EndsWith("Pro") && newAccTypeNameString.EndsWith("Basic")) {
				pelteriaUser.IsConfigSent = false;
				pelteriaUser.NumberNToSync = NumberNToSync.None;
                pelteriaUser.NumberHToSync = NumberHToSync.None;
				pelteriaUser.FieldInfoList = PELTERIAAppSettings
                                            .getInitFieldList(false, null, newAccTypeName);

				// A user info list with one entry or none is kept. For example, a Pro user with
				// three entries ends up with one entry holding its own ID and database user name.
				if (pelteriaUser.UserInfoList != null) {
					if (pelteriaUser.UserInfoList.Length > 1) {
						DBUserInfo dbUserInfo = new DBUserInfo();
						dbUserInfo.UserID = pelteriaUser.ID;
						dbUserInfo.UserName = pelteriaUser.DBUserName;
						ArrayList alDBUserInfo = new ArrayList();
						alDBUserInfo.Add(dbUserInfo);
						pelteriaUser.UserInfoList = (DBUserInfo[])alDBUserInfo.ToArray(typeof(DBUserInfo));
					}
				}
				return true;
			}

			if (oldAccTypeNameString.EndsWith("Pro") && newAccTypeNameString.EndsWith("Entry")) {
				pelteriaUser.IsConfigSent = false;
				pelteriaUser.SyncActivities = false;
				pelteriaUser.SyncOpportunities = false;
				pelteriaUser.NumberNToSync = NumberNToSync.None;
				pelteriaUser.NumberHToSync = NumberHToSync.None;
				pelteriaUser.FieldInfoList = PELTERIAAppSettings
                                        .getInitFieldList(false, null, newAccTypeName);

				if (pelteriaUser.UserInfoList != null) {
					if (pelteriaUser.UserInfoList.Length > 1) {
						DBUserInfo dbUserInfo = new DBUserInfo();
						dbUserInfo.UserID = pelteriaUser.ID;
						dbUserInfo.UserName = pelteriaUser.DBUserName;
						ArrayList alDBUserInfo = new ArrayList();
						alDBUserInfo.Add(dbUserInfo);
						pelteriaUser.UserInfoList = (DBUserInfo[])alDBUserInfo.ToArray(typeof(DBUserInfo));
					}
				}
				return true;
			}

			if (oldAccTypeNameString.EndsWith("Basic") && newAccTypeNameString.EndsWith("Entry")) {
				pelteriaUser.SyncActivities = false;
				pelteriaUser.SyncOpportunities = false;
				pelteriaUser.NumberHToSync = NumberHToSync.None;
				pelteriaUser.NumberNToSync = NumberNToSync.None;
				return true;
			}

			return false;
		}
    }
}
