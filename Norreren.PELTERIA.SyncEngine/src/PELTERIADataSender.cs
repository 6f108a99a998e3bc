/*
 * Relays a user's sync payloads between the local sync manager and the middleware server over
 * HTTP, and reports each outcome to the UI. One shared instance from GetInstance must have Start
 * run before any transfer: Start builds one dispatcher that calls back into SendDataToMWare and
 * ReceiveDataFromMWare and carries replies back to the sync manager, and a second that only posts
 * notifications toward the UI. Each transfer method unpacks a PELTERIAUserXmlData, calls
 * PELTERIAHttpManager, and on failure builds a SyncError kept in the static httpConnectionError.
 * Communication-level failures also abort SyncManager's sync thread after setting IsHttpException.
 * Every message reuses the same ipcMessage, uiMesssage and syncSummary objects, so fields not set
 * on a send keep their earlier values, and FinalizeDataSender disposes both dispatchers.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.Resources;

using Norreren.Logging;

using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.DBSyncLog;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.CommunicationManager;

namespace Norreren.PELTERIA.SyncEngine
{
	/// <summary>
	/// Sends data to and receives data from the middleware server.
	/// </summary>
	public class PELTERIADataSender
	{
		/// <summary>
		/// Shared instance, created on the first GetInstance call and returned unchanged by every
		/// later one.
		/// </summary>
		private static PELTERIADataSender pelteriaDataSender = null;
		/// <summary>
		/// Backing field for HttpManager; if it is set to null, the property getter builds a fresh
		/// manager on next use.
		/// </summary>
		private PELTERIAHttpManager m_httpManager;

        /// <summary>
        /// Created in Start with this instance as the callback target. It invokes SendDataToMWare
        /// and ReceiveDataFromMWare by name, and QueueUserXmlData uses its SendBack to return
        /// received data to the sync manager.
        /// </summary>
        MessageDispatcher msgDispatcherSDS;
        /// <summary>
        /// Created with no callback target; used only through Send to post notifications to the UI
        /// receiver.
        /// </summary>
        MessageDispatcher msgDispatcherSDSToUI;
        /// <summary>
        /// Set by the catch blocks and cleared again in every finally block, so it only carries
        /// meaning inside a single call. SendDataToMWare reads it in its finally block to skip the
        /// completion notices after an authorization, subscription or forbidden failure.
        /// </summary>
        private bool m_sendingFailed = false;
        /// <summary>
        /// Set only for communication-level or unexpected failures; the finally blocks read it to
        /// decide whether to abort the sync thread, then clear it.
        /// </summary>
        private bool m_stopSyncExecuteThread = false;

        /// <summary>
        /// Last recorded transfer error. Catch blocks overwrite it, but the finally blocks assign
        /// it only while it is still null, so a successful call leaves an earlier error in place.
        /// </summary>
        public static SyncError httpConnectionError = null;
        /// <summary>
        /// Message objects reused by every send and queue operation. They stay null until Start
        /// runs, so any transfer before Start fails with a NullReferenceException.
        /// </summary>
        IPCMessage ipcMessage = null;
        UIMessage uiMesssage = null;
        SyncSummary syncSummary = null;
        /// <summary>
        /// Created in Start and handed out only by ReceiveDataFromMWareT, which overwrites its XML
        /// on each call.
        /// </summary>
        PELTERIAUserXmlData m_userXmlData;
        /// <summary>
        /// Cache for ReceiveDataFromMWareT; an empty value means the XML file has not been loaded
        /// yet.
        /// </summary>
        string  xmlDataForTest = "";


		/// <summary>
		/// Initializes a new instance of the PELTERIADataSender class.
		/// </summary>
		public PELTERIADataSender()
		{
			m_httpManager = new PELTERIAHttpManager();
            // Reassigns the static logger with the same logger name its field initializer already
            // uses.
            log = LogManager.GetLogger("SyncEngine");
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns></returns>
		public static PELTERIADataSender GetInstance()
		{
			// Creates the instance only once; there is no locking around this check.
			if (pelteriaDataSender == null)
			{
				pelteriaDataSender = new PELTERIADataSender();
			}
			return pelteriaDataSender;
		}


        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            SyncError syncError = null;

            try
            {
                log.Debug("Starting DataSender thread ...");
                
                // Registers this instance as the callback target and maps each incoming action
                // name to the method of the same name in this class.
                msgDispatcherSDS = new MessageDispatcher(SenderType.SDS, this, true);
                msgDispatcherSDS.AddCallBackMethod("SendDataToMWare", "SendDataToMWare");
                msgDispatcherSDS.AddCallBackMethod("ReceiveDataFromMWare", "ReceiveDataFromMWare");

                msgDispatcherSDSToUI = new MessageDispatcher(SenderType.SYNC, null, false);

                // Empties both dispatchers' queues before the shared message objects are created,
                // so nothing queued earlier is delivered through this run.
                msgDispatcherSDS.ClearQueues();
                msgDispatcherSDSToUI.ClearQueues();

                // These shared objects are built only after the dispatchers, so if dispatcher
                // setup throws, they stay null.
                ipcMessage = new IPCMessage();
                uiMesssage = new UIMessage();
                syncSummary = new SyncSummary();

                m_userXmlData = new PELTERIAUserXmlData();
            }
            catch (MSMQInitializationFailedException msmqEx)
            {
                string errorDescription = "MSMQ initialization failed. Error is: " + msmqEx.Message;
                log.Fatal(errorDescription, msmqEx);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.MSMQInitializationFailedException;
                syncError.ErrorMessage = msmqEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "Start";
            }
            catch (Exception ex)
            {
                string errorDescription = "Error starting sync engine. Error is: " + ex.Message;
                log.Fatal(errorDescription, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.MSMQInitializationFailedException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "Start";
            }
        }

        /// <summary>
        /// Sends the config data to m ware.
        /// </summary>
        /// <param name="data">The user XML data.</param>
        /// <returns></returns>
        /// <modified date="25-11-2005" id="4299">Send config data to mware receive boolean</modified>
        /// <modified date="03-05-2008" id="5154"> Devices in sync related issues: username passed for sent error message.</modified>
        /// <modified date="03-05-2008" id="5155"> Devices in sync related issues: username passed for sent error message.</modified>
        public bool SendConfigDataToMWare(object data)
        {
            string url;
            string userName;
            string userPassword;
            string userXmlData;

            bool success = false;

            SyncError syncError = null;

            // The cast runs before the try block, so a null or wrongly typed argument throws
            // straight to the caller instead of being turned into a SyncError.
            PELTERIAUserXmlData userXmlD = (PELTERIAUserXmlData)data;
            url = (string)userXmlD.URL;
            userName = (string)userXmlD.UserName;
            userPassword = (string)userXmlD.UserPassword;
            userXmlData = (string)userXmlD.UserXmlData;

            try
            {
                // Returns the HTTP manager's own result; since every exception is caught below,
                // any failure makes the method return false.
                success = HttpManager.SendConfigDataToMWare(url, userName, userPassword, userXmlData);
            }
            catch (AuthorizationFailedException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.AuthorizationFailedException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendConfigDataToMWare";
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;
            }
            catch (SubscriptionExpiredException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SubscriptionExpiredException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendConfigDataToMWare";
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;
            }
            catch (ForbiddenException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.ForbiddenException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendConfigDataToMWare";
                syncError.DBUserName = userXmlD.UserName;
                httpConnectionError = syncError;
            }
            catch (PELTERIACommunicationException pelteriaEx)
            {
                SendingFailed = true;
                StopSyncExecuteThread = true;

                log.Error("SendConfigDataToMWare", pelteriaEx);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SendConfigDataToMWareError;
                syncError.ErrorMessage = pelteriaEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendConfigDataToMWare";
                syncError.DatabaseName = userXmlD.DatabaseName;
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;
            }
            catch (Exception ex)
            {
                SendingFailed = true;
                StopSyncExecuteThread = true;

                log.Error("SendConfigDataToMWare", ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SendConfigDataToMWareError;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendConfigDataToMWare";

                httpConnectionError = syncError;
            }
            finally
            {
                // Cleared first, so SendingFailed is always false when this method returns.
                SendingFailed = false;

                // Marks IsHttpException, then aborts SyncManager's sync thread; the stop request
                // is cleared before the abort so the flag does not stay set afterwards.
                if (StopSyncExecuteThread == true)
                {
                    StopSyncExecuteThread = false;

                    IsHttpException = true;

                    SyncManager.syncExecuteThread.Abort();
                }

                // Errors go to the UI only in standalone plugin mode, carrying the user and
                // database names from the request.
                if (syncError != null && SyncManager.PluginMode == PELTERIAPluginMode.Standalone)
                {
                    string errorDescription = syncError.ErrorMessage;

                    syncSummary.UserName = userXmlD.UserName;
                    syncSummary.DatabaseName = userXmlD.DatabaseName;

                    SendErrorMessageToUI("SyncStatusInfo", ProcessingType.ERROR, syncSummary, errorDescription);
                }

                // Fills in the shared error only when nothing is stored yet. On success syncError
                // is null, so this changes nothing.
                if (httpConnectionError == null)
                {
                    httpConnectionError = syncError;
                }
            }

            return success;
        }

        /// <summary>
        /// Sends the data to m ware.
        /// </summary>
        /// <param name="data">The user XML data.</param>
        /// <modified date="18-08-2006" id="4299"> Handle new actions</modified>
        /// <modified date="03-05-2008" id="5154"> Devices in sync related issues: username passed for sent error message.</modified>
        /// <modified date="03-05-2008" id="5155"> Devices in sync related issues: username passed for sent error message.</modified>
        public void SendDataToMWare(object data)
        {
            string url;
            string userName;
            string userPassword;

            PELTERIAUser user = null;
            SyncError syncError = null;
            SyncMode syncMode = SyncMode.Start;
            
            // A null request returns at once: no HTTP calls and no UI notifications.
            if (data == null)
            {
                log.Warn("SendDataToMWare: Parametar 'data' is null");
                return;
            }

            PELTERIAUserXmlData userXmlD = (PELTERIAUserXmlData)data;
            url = (string)userXmlD.URL;
            userName = (string)userXmlD.UserName;
            userPassword = (string)userXmlD.UserPassword;
            PELTERIAUserXmlData uxd;

            DTOUserSyncChunk userSyncChunk = null;

            try
            {
                // Chunks are looked up by user name. If the user has none, nothing is sent and
                // user stays null, which changes what the finally block reports.
                userSyncChunk = (DTOUserSyncChunk)SyncManager.UserSyncChunksTable[userName];

                if (userSyncChunk != null)
                {
                    // Sends each chunk in list order. If one throws, the rest are not sent; for
                    // example, with three chunks and a failure on the second, only the first has
                    // reached the server.
                    for (int i = 0; i < userSyncChunk.UserXmlDataList.Count; i++)
                    {
                        uxd = (PELTERIAUserXmlData)userSyncChunk.UserXmlDataList[i];

                        HttpManager.SendDataToMWare(url, userName, userPassword, uxd.UserXmlData);
                    }

                    // Runs only after every chunk was sent. It moves the last-sync time up to the
                    // current one and clears the send-all flag, so the next run starts from this
                    // point.
                    user = userSyncChunk.User;
                    user.LastTimeSync = user.CurrentTimeSync;
                    user.IsSetForSendAllData = false;
                    log.Debug("pelteriaUser.IsSetForSendAllData is set to false - " + user.PELTERIAUserName);

                    user.SyncModeUIRequest = SyncModeUIRequest.SyncEnd;

                    // Drops the user's chunks once they are all delivered, so the same data is not
                    // sent again.
                    if (SyncManager.UserSyncChunksTable != null)
                    {
                        userSyncChunk.RemoveUserSyncChunks();
                    }
                }
            }
            catch (AuthorizationFailedException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.AuthorizationFailedException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendDataToMWare";
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;

                // For authorization, subscription and forbidden failures the pending chunks are
                // discarded. For the communication and general failures below they are kept.
                if (SyncManager.UserSyncChunksTable != null && userSyncChunk != null)
                {
                    userSyncChunk.RemoveUserSyncChunks();
                }
            }
            catch (SubscriptionExpiredException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SubscriptionExpiredException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendDataToMWare";
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;

                if (SyncManager.UserSyncChunksTable != null && userSyncChunk != null)
                {
                    userSyncChunk.RemoveUserSyncChunks();
                }
            }
            catch (ForbiddenException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.ForbiddenException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendDataToMWare";
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;

                if (SyncManager.UserSyncChunksTable != null && userSyncChunk != null)
                {
                    userSyncChunk.RemoveUserSyncChunks();
                }
            }
            catch (PELTERIACommunicationException pelteriaEx)
            {
                SendingFailed = true;
                StopSyncExecuteThread = true;

                log.Error("SendDataToMWare error", pelteriaEx);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SendDataToMWareError;
                syncError.ErrorMessage = pelteriaEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendDataToMWare";
                syncError.DBUserName = userXmlD.UserName;
                syncError.DatabaseName = userXmlD.DatabaseName;

                httpConnectionError = syncError;
            }
            catch (Exception ex)
            {
                SendingFailed = true;
                StopSyncExecuteThread = true;

                log.Error("SendDataToMWare error", ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SendDataToMWareError;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "SendDataToMWare";

                httpConnectionError = syncError;
            }
            finally
            {
                // Clears SendingFailed along with the stop request before aborting. If execution
                // continues past Abort, the completion block below therefore runs for these
                // failures as it does on success.
                if (StopSyncExecuteThread == true)
                {
                    StopSyncExecuteThread = false;
                    SendingFailed = false;

                    IsHttpException = true;

                    syncSummary.UserName = userXmlD.UserName;
                    syncSummary.DatabaseName = userXmlD.DatabaseName;

                    SyncManager.syncExecuteThread.Abort();
                }

                // Only authorization, subscription and forbidden failures reach this point with
                // SendingFailed still true, so only they skip the completion notices.
                if (SendingFailed == false)
                {
                    // ExecuteSyncMode holds the enum member's name as a string. For example
                    // "SyncNow" selects SyncMode.SyncNow and posts an END notice with a null
                    // summary, which leaves the UI message's earlier summary attached.
                    if (userXmlD.ExecuteSyncMode == SyncMode.SendAllData.ToString())
                    {
                        syncMode = SyncMode.SendAllData;
                        SendMessageToUI("SendAllData", ProcessingType.END, null);
                    }

                    if (userXmlD.ExecuteSyncMode == SyncMode.SyncNow.ToString())
                    {
                        syncMode = SyncMode.SyncNow;
                        SendMessageToUI("SyncNow", ProcessingType.END, null);
                    }

                    // SyncWithMWServ and an erase only record the mode for the summary; they send
                    // no separate END notification.
                    if (userXmlD.ExecuteSyncMode == SyncMode.SyncWithMWServ.ToString())
                    {
                        syncMode = SyncMode.SyncWithMWServ;
                    }

                    if (userXmlD.ExecuteSyncMode == SyncMode.EraseData.ToString())
                    {
                        syncMode = SyncMode.EraseData;
                    }

                    // Summaries reach the UI in standalone plugin mode, and in MUP mode once the
                    // user's data went out; errors only in standalone mode.
                    if (SyncManager.PluginMode == PELTERIAPluginMode.Standalone
                        || SyncManager.PluginMode == PELTERIAPluginMode.MUP && user != null)
                    {
                        // User is null when no chunk was found, and the counts then keep whatever
                        // values the shared summary last held.
                        if (user != null)
                        {
                            syncSummary.ContactCount = user.ContactsSent;
                            syncSummary.ActivityCount = user.ActivitiesSent;
                            syncSummary.NoteHistoryCount = user.NHSent;
                            syncSummary.OpportunityCount = user.OpportunitiesSent;
                            syncSummary.SecondaryContactCount = user.SecondaryContactsSent;

                            syncSummary.ContactReceivedCount = user.ContactsReceived;
                            syncSummary.ActivityReceivedCount = user.ActivitiesReceived;
                            syncSummary.NoteHistoryReceivedCount = user.NHReceived;
                            syncSummary.OpportunityReceivedCount = user.OpportunitiesReceived;
                            syncSummary.SecondaryContactReceivedCount = user.SecondaryContactsReceived;

                            syncSummary.LastTimeDataReceived = user.LastTimeDataReceived;
                            syncSummary.UserName = user.PELTERIAUserName;
                        }

                        // Stamped with the local time at reporting, not with the time of the
                        // user's sync.
                        syncSummary.LastTimeSync = DateTime.Now;
                        syncSummary.DatabaseName = userXmlD.DatabaseName;
                        syncSummary.SyncMode = syncMode;

                        // The MUP console lists the data sent; an erase listed its own.
                        if (SyncManager.PluginMode == PELTERIAPluginMode.MUP && syncMode != SyncMode.EraseData)
                        {
                            SendMessageToUI("SyncStatusInfo", ProcessingType.DataIsSent, syncSummary);
                        }

                        // END is posted before END2, each with the same summary object.
                        SendMessageToUI("SyncStatusInfo", ProcessingType.END, syncSummary);
                        SendMessageToUI("SyncStatusInfo", ProcessingType.END2, syncSummary);
                    }
                }

                // A recorded error also goes to the UI in standalone mode, after any completion
                // notices sent above.
                if (syncError != null && SyncManager.PluginMode == PELTERIAPluginMode.Standalone)
                {
                    string errorDescription = syncError.ErrorMessage;

                    syncSummary.UserName = userXmlD.UserName;
                    syncSummary.DatabaseName = userXmlD.DatabaseName;

                    SendErrorMessageToUI("SyncStatusInfo", ProcessingType.ERROR, syncSummary, errorDescription);
                }

                // Cleared again so the next call starts without a failure flag.
                SendingFailed = false;

                if (httpConnectionError == null)
                {
                    httpConnectionError = syncError;
                }
            }
        }

        /// <summary>
        /// Receives data from the middleware server and queues it back to the sync manager.
        /// </summary>
        /// <param name="data">The user XML data.</param>
        /// <param name="messageID">The message ID.</param>
        /// <modified date="03-05-2008" id="5154"> Devices in sync related issues: username passed for sent error message.</modified>     
        /// <modified date="03-05-2008" id="5155"> Devices in sync related issues: username passed for sent error message.</modified> 
        public void ReceiveDataFromMWare(object data, object messageID)
        {
            log.Debug("ReceiveDataFromMWare - start: " + DateTime.Now.ToString());

            string url;
            string userName;
            string userPassword;
            string responseXmlData = "";
            string action;
            string msgID = "";
            // Set only for authorization, subscription and forbidden failures, so the UI error
            // message is posted for those alone; communication and unexpected failures are logged
            // and stored but not shown here.
            bool sendErrorMessage = false;

            // Both casts run before the try block, so a null request or a non-string message ID
            // throws to the caller.
            PELTERIAUserXmlData userXmlD = (PELTERIAUserXmlData)data;
            msgID = (string)messageID;

            url = (string)userXmlD.URL;
            userName = (string)userXmlD.UserName;
            userPassword = (string)userXmlD.UserPassword;

            SyncError syncError = null;

            try
            {
                // The response replaces the request XML on the same object. That object is queued
                // back to the sync manager with the original message ID, so the reply can be
                // matched to its request.
                responseXmlData = HttpManager.ReceiveDataFromMWare(url, userName, userPassword, userXmlD.UserXmlData);

                 log.Debug("ReceiveDataFromMWare - data received ");

                userXmlD.UserXmlData = responseXmlData;

                action = "ReceiveDataFromMWare";

                QueueUserXmlData(userXmlD, action, msgID);
            }
            catch (AuthorizationFailedException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.AuthorizationFailedException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "ReceiveDataFromMWare";
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;

                sendErrorMessage = true;
            }
            catch (SubscriptionExpiredException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SubscriptionExpiredException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "ReceiveDataFromMWare";
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;

                sendErrorMessage = true;
            }
            catch (ForbiddenException ex)
            {
                SendingFailed = true;

                log.Error(ex.Message, ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.ForbiddenException;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "ReceiveDataFromMWare";
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;

                sendErrorMessage = true;
            }
            catch (PELTERIACommunicationException pelteriaEx)
            {
                SendingFailed = true;
                StopSyncExecuteThread = true;
                                
                log.Error("ReceiveDataFromMWare error", pelteriaEx);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SendDataToMWareError;
                syncError.ErrorMessage = pelteriaEx.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "ReceiveDataFromMWare";
                syncError.DatabaseName = userXmlD.DatabaseName;
                syncError.DBUserName = userXmlD.UserName;

                httpConnectionError = syncError;
            }
            catch (Exception ex)
            {
                SendingFailed = true;
                StopSyncExecuteThread = true;

                log.Error("\tReceiveDataFromMWare error", ex);

                syncError = SyncErrorFactory.CreateSyncError();
                syncError.SyncStatus = SyncingStatus.Offline;
                syncError.Severity = SyncErrorSeverity.Critical;
                syncError.Category = SyncErrorCategory.SendDataToMWareError;
                syncError.ErrorMessage = ex.Message;
                syncError.ClassName = "PELTERIADataSender";
                syncError.MethodName = "ReceiveDataFromMWare";

                httpConnectionError = syncError;
            }
            finally
            {
                if (syncError != null && SyncManager.PluginMode == PELTERIAPluginMode.Standalone)
                {
                    if (sendErrorMessage == true)
                    {
                        string errorDescription = syncError.ErrorMessage;

                        syncSummary.UserName = userXmlD.UserName;
                        syncSummary.DatabaseName = userXmlD.DatabaseName;

                        SendErrorMessageToUI("SyncStatusInfo", ProcessingType.ERROR, syncSummary, errorDescription);
                    }
                }

                SendingFailed = false;

                // Unlike the send methods, this marks IsHttpException and aborts the sync thread
                // before clearing the stop request.
                if (StopSyncExecuteThread == true)
                {
                    IsHttpException = true;
                    SyncManager.syncExecuteThread.Abort();
                    StopSyncExecuteThread = false;
                }

                if (httpConnectionError == null)
                {
                    httpConnectionError = syncError;
                }

                // Clears only the local reference; the queued message still holds the same object.
                userXmlD = null;
            }
            log.Debug("ReceiveDataFromMWare - end: " + DateTime.Now.ToString());
        }

        /// <summary>
        /// Ignores its argument and sends a fixed configuration document with fixed credentials.
        /// The file load runs outside the try block, so a missing file throws, while HTTP errors
        /// are swallowed and give false.
        /// </summary>
        public bool SendConfigDataToMWareT(object data)
        {
            string url;
            string userName;
            string userPassword;
            string userXmlData;

            bool success = false;
            url = "http://sync.server.example/PELTERIA2005"; 
            userName = "tester@mail.example";
            userPassword = "PASSWORD_PLACEHOLDER";

            XmlDocument configXmlData = new XmlDocument();
            configXmlData.Load(@"C:\Program Files\Norreren\PELTERIA Enterprise Edition\Upload\act7Configdata.xml"); 
            userXmlData = configXmlData.OuterXml;

            try
            {
                success = HttpManager.SendConfigDataToMWare(url, userName, userPassword, userXmlData);
            }
            catch (Exception)
            {
            }

            return success;
        }

        /// <summary>
        /// Sends the fixed configuration document first, then a fixed data document; every
        /// exception from the second step is swallowed and nothing is reported.
        /// </summary>
        public void SendDataToMWareT(object data)
        {
            SendConfigDataToMWareT(null);

            string url = "http://sync.server.example/PELTERIA2005"; 
            string userName = "tester@mail.example";
            string  userPassword = "PASSWORD_PLACEHOLDER";
            
            string userXmlData;

            try
            {
                XmlDocument configXmlData = new XmlDocument();
                configXmlData.Load(@"C:\Program Files\Norreren\PELTERIA Enterprise Edition\Upload\act7data.xml");   
                userXmlData = configXmlData.OuterXml;


                HttpManager.SendDataToMWare(url, userName, userPassword, userXmlData);
                
            }
            catch (Exception)
            {
            }
        }

        #region test sync manager methods
        /// <summary>
        /// Loads the response file once and caches its XML; later calls reuse the cache. It returns
        /// the shared m_userXmlData, which is null until Start runs, so every caller gets the same
        /// object.
        /// </summary>
        public PELTERIAUserXmlData ReceiveDataFromMWareT()
        {
            if (xmlDataForTest == "")
            {
                XmlDocument xmlDocument = new XmlDocument();
                string xmlPath = @"C:\Program Files\Norreren\PELTERIA Enterprise Dev Edition\Download\return.xml";
                xmlDocument.Load(xmlPath);
                xmlDataForTest = xmlDocument.OuterXml;
            }

            m_userXmlData.UserXmlData = xmlDataForTest;

            return m_userXmlData;
        }
        
        /// <summary>
        /// Fills the shared ipcMessage and returns it through the SDS dispatcher to the sync
        /// manager. The same object is also used by the UI senders, which do not set MessageID, so
        /// their messages carry the last ID queued here.
        /// </summary>
        private void QueueUserXmlData(PELTERIAUserXmlData userXmlData, string actionName, string messageID)
        {
            ipcMessage.Action = actionName;
            ipcMessage.MessageID = messageID;
            ipcMessage.Body = userXmlData;
            ipcMessage.Sender = "PELTERIADataSender";
            ipcMessage.Receiver = "PELTERIASyncManager";
            ipcMessage.SentTime = DateTime.Now;

            msgDispatcherSDS.SendBack(ipcMessage);
        }
        #endregion test sync manager methods

        /// <summary>
        /// A null summary leaves the one already on the shared UI message. The END notices for
        /// SendAllData and SyncNow therefore carry whatever summary was last attached.
        /// </summary>
        private void SendMessageToUI(string actionName, ProcessingType notification, SyncSummary syncSummary)
        {
            uiMesssage.Notification = notification;

            if (syncSummary != null)
            {
                uiMesssage.SyncSummary = syncSummary;
            }

            ipcMessage.Action = actionName;
            ipcMessage.Body = uiMesssage;
            ipcMessage.Sender = "PELTERIADataSender";
            ipcMessage.Receiver = "HHCSUP";
            ipcMessage.SentTime = DateTime.Now;

            msgDispatcherSDSToUI.Send(ipcMessage);
        }

        /// <summary>
        /// An empty description keeps the previous error text on the shared UI message, while a
        /// null one replaces it. The summary follows the same keep-if-null rule as in
        /// SendMessageToUI.
        /// </summary>
        private void SendErrorMessageToUI(string actionName, ProcessingType notification, SyncSummary syncSummary, string formattedErrorDescription)
        {
            uiMesssage.Notification = notification;

            if (syncSummary != null)
            {
                uiMesssage.SyncSummary = syncSummary;
            }

            if (formattedErrorDescription != "")
            {
                uiMesssage.FormattedErrorDescription = formattedErrorDescription;
            }

            ipcMessage.Action = actionName;
            ipcMessage.Body = uiMesssage;
            ipcMessage.Sender = "PELTERIADataSender";
            ipcMessage.Receiver = "HHCSUP";
            ipcMessage.SentTime = DateTime.Now;

            msgDispatcherSDSToUI.Send(ipcMessage);
        }

        /// <summary>
        /// Finalizes the DataSender execution
        /// </summary>
        public void FinalizeDataSender()
        {
            // Each dispatcher is disposed and then nulled, so a second call does nothing. Any send
            // after this fails until Start builds new dispatchers.
            if (msgDispatcherSDS != null)
            {
                msgDispatcherSDS.Dispose();
                msgDispatcherSDS = null;
            }

            if (msgDispatcherSDSToUI != null)
            {
                msgDispatcherSDSToUI.Dispose();
                msgDispatcherSDSToUI = null;
            }
        }

        /// <summary>
        /// Gets or sets the HTTP manager.
        /// </summary>
        /// <value>The HTTP manager.</value>
        public PELTERIAHttpManager HttpManager
        {
            get
            {
                // Builds a manager on demand, so a null set through the setter is replaced on the
                // next read.
                if (m_httpManager == null)
                {
                    m_httpManager = new PELTERIAHttpManager();
                }
                return m_httpManager;
            }
            set { m_httpManager = value; }
        }

        public bool SendingFailed
        {
            get { return m_sendingFailed; }
            set { m_sendingFailed = value; }
        }

        /// <summary>
        /// Set just before each sync-thread abort in this class and never cleared here, so it stays
        /// true once any transfer has aborted the thread.
        /// </summary>
        public static bool IsHttpException = false;

        /// <summary>
        /// Static and created when the type is first used, so it is already available to the
        /// constructor and all instance methods.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("SyncEngine");

        public bool StopSyncExecuteThread
        {
            get { return m_stopSyncExecuteThread; }
            set { m_stopSyncExecuteThread = value; }
        }
        


    }
}
