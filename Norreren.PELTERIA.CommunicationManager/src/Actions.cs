/*
 * Sends sync, send-all and review requests and turns the notifications that come back into calls
 * on caller-supplied delegates. Each request goes through SendMessageToPELTERIASync. That method
 * fills the shared ipcMessage and syncParams objects through CreateIPCMessage, creates the
 * MessageDispatcher if needed, sends, marks the operation as running and starts a 20-second
 * watchdog timer. Replies reach the public Notify methods registered by name in
 * InitiateMessageDispatcher. Alive notifications set isConnectionAlive, which CheckConnection
 * consumes on each timer tick; finish, failure and timeout paths clear the in-process flags
 * through the update helpers before invoking delegates.
 */
using System;
using System.Collections;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.CommunicationManager
{
	public class Actions
	{
		private MessageDispatcher msgDispatcherMUP;
        private ArrayList m_databaseNames;
        private ArrayList m_userNames;		
		/// <summary>
		/// Heartbeat flag meaning "alive seen since the last check": SyncIsAlive or ReviewIsAlive
		/// sets it, and CheckConnection resets it on every successful tick.
		/// </summary>
		private bool isConnectionAlive = false;
		private IPCMessage ipcMessage;
		private SyncSummary syncSummary;
		private SyncParams syncParams;        
		private UIMessage uiMesssage;

		/// <summary>
		/// True from a sync request or status message until updateSyncFinished; on a timeout,
		/// CheckConnection reports to the sync-finished delegate only while this is set.
		/// </summary>
		private bool m_isSyncInProcess;
		private bool m_isReviewInProcess;

		private DelegateUpdateReviewFinished m_delUpdateReviewFinished;
		private DelegateUpdateSyncStatus m_delUpdateSyncStatus;
		private DelegateUpdateSyncFinished m_delUpdateSyncFinished;
        
		/// <summary>
		/// Built in the constructor but started only by SendMessageToPELTERIASync; each tick calls
		/// back into CheckConnection.
		/// </summary>
		private CheckConnectionTimer checkConnectionTimer;
	
		/// <summary>
		/// The review-finished delegate is not taken here; ReviewData supplies it with each review
		/// request.
		/// </summary>
		public Actions(DelegateUpdateSyncStatus delUpdateSyncStatus, DelegateUpdateSyncFinished delUpdateSyncFinished)
		{ 
			checkConnectionTimer = CreateConnectionTimer();

			ipcMessage = new IPCMessage();
			syncSummary = new SyncSummary();
			syncParams = new SyncParams();
			uiMesssage = new UIMessage();

			m_delUpdateSyncStatus = delUpdateSyncStatus;
			m_delUpdateSyncFinished = delUpdateSyncFinished;
		}

		public void SyncNow(ArrayList databaseNames, ArrayList userNames)
		{
			SendMessageToPELTERIASync("MUPSyncNow", databaseNames, userNames);
		}

		public void SendAllData(ArrayList databaseNames, ArrayList userNames)
		{
			SendMessageToPELTERIASync("MUPSendAllData", databaseNames, userNames);
		}

		public void ReviewData(ArrayList databaseNames, ArrayList userNames, DelegateUpdateReviewFinished delUpdateReviewFinished)
		{
			// Stored before sending so it is in place when ReviewFinished, ReviewFailed or a
			// timeout is reported.
			m_delUpdateReviewFinished = delUpdateReviewFinished;

			SendMessageToPELTERIASync("MUPReviewData", databaseNames, userNames);
			m_isReviewInProcess = true;
		}

		public void CancelReviewData(bool stopTimer)
		{
			// Needs msgDispatcherMUP to exist already, which any earlier request ensures. The body
			// is syncParams with both lists null. With stopTimer false the watchdog keeps running,
			// so if alive notifications stop, the caller still gets ConnectionNotAlive.
			ipcMessage = CreateIPCMessage("CancelReviewData", (ArrayList)null, (ArrayList)null);
			msgDispatcherMUP.Send(ipcMessage, false);

			if (stopTimer)
				checkConnectionTimer.Stop();
		}

		public void CancelSync(bool stopTimer)
		{
			ipcMessage = CreateIPCMessage("CancelSendAllData", (ArrayList)null, (ArrayList)null);
			msgDispatcherMUP.Send(ipcMessage, false);

			if (stopTimer)
				checkConnectionTimer.Stop();
		}


		public void NotifyAboutSendAllDataProcessing(UIMessage uiMessage)
		{
		}

		public void NotifyAboutSyncNowProcessing(UIMessage uiMessage)
		{
		}

		public void NotifyAboutReviewDataProcessing(UIMessage uiMessage)
		{
			if (uiMessage.Notification == ProcessingType.ReviewFinished)
			{
				updateReviewFinished(uiMessage);
			}
		}


		public void NotifyAboutSyncInProcess(UIMessage uiMessage)
		{
			if (uiMessage.Notification == ProcessingType.SyncIsAlive)
			{
				isConnectionAlive = true; 
			}

			if (uiMessage.Notification == ProcessingType.SyncFinished)
			{
				// Stops the watchdog before the finished delegate runs.
				checkConnectionTimer.Stop();
				updateSyncFinished(uiMessage);
			}
		}
		
		public void NotifyAboutReviewInProcess(UIMessage uiMessage)
		{
			if (uiMessage.Notification == ProcessingType.ReviewIsAlive)
				isConnectionAlive = true;

			// After ReviewInProcess the watchdog is stopped, so the review then ends only through
			// ReviewFinished or ReviewFailed, not through a timeout.
			if (uiMessage.Notification == ProcessingType.ReviewInProcess)
				checkConnectionTimer.Stop();
		}

		public void NotifyAboutReviewFailure(UIMessage uiMessage)
		{
			if (uiMessage.Notification == ProcessingType.ReviewFailed)
			{
				checkConnectionTimer.Stop();
				updateReviewFinished(uiMessage);
			}
		}

		public void NotifyAboutSyncFailure(UIMessage uiMessage)
		{
			if (uiMessage.Notification == ProcessingType.SyncFailedNotAlive)
			{
				updateSyncFinished(uiMessage);
				checkConnectionTimer.Stop();
			}

			else if (uiMessage.Notification == ProcessingType.SyncFailed)
			{
				updateSyncFinished(uiMessage);
				checkConnectionTimer.Stop();
			}
		}

		public void NotifyAboutSyncStatus(UIMessage uiMessage)
		{
			updateSyncStatus(uiMessage);
		}


		private void updateReviewFinished(UIMessage message)
		{
			// Each update helper clears or sets its in-process flag before invoking the delegate;
			// a null delegate changes the state without notifying anyone.
			m_isReviewInProcess = false;

			if (m_delUpdateReviewFinished != null)
			{
				m_delUpdateReviewFinished(message);
			}
		}

		private void updateSyncStatus(UIMessage message)
		{
			// Marks the sync as running even when it was not started from here, so a later timeout
			// is reported to the sync-finished delegate.
			m_isSyncInProcess = true;

			if (m_delUpdateSyncStatus != null)
			{
				m_delUpdateSyncStatus(message);
			}
		}

		private void updateSyncFinished(UIMessage message)
		{
			m_isSyncInProcess = false;

			if (m_delUpdateSyncFinished != null)
			{
				m_delUpdateSyncFinished(message);
			}
		}


		public void InitiateMessageDispatcher()
		{
			if (msgDispatcherMUP == null)
			{
				// Callbacks are registered as method-name strings, so each second argument must
				// stay equal to the name of a public Notify method of this class. ClearQueues is
				// called only when the dispatcher is first created.
				msgDispatcherMUP = new MessageDispatcher(SenderType.MUP, (object) this, true);
				msgDispatcherMUP.AddCallBackMethod("SendAllData", "NotifyAboutSendAllDataProcessing");
				msgDispatcherMUP.AddCallBackMethod("SyncNow", "NotifyAboutSyncNowProcessing");
				msgDispatcherMUP.AddCallBackMethod("SyncInProcess", "NotifyAboutSyncInProcess");
				msgDispatcherMUP.AddCallBackMethod("SyncFailed", "NotifyAboutSyncFailure");
				msgDispatcherMUP.AddCallBackMethod("SyncStatusInfo", "NotifyAboutSyncStatus");
				msgDispatcherMUP.AddCallBackMethod("ReviewData", "NotifyAboutReviewDataProcessing");
				msgDispatcherMUP.AddCallBackMethod("ReviewInProcess", "NotifyAboutReviewInProcess");
				msgDispatcherMUP.AddCallBackMethod("ReviewFailed", "NotifyAboutReviewFailure");

				msgDispatcherMUP.ClearQueues();
			} 
		}

		public void FinalizeMessageDispatcher()
		{
			if (msgDispatcherMUP != null)
			{
				// Nulled after disposal so the next request creates a fresh dispatcher; the Cancel
				// methods do not create one themselves.
				msgDispatcherMUP.Dispose();
				msgDispatcherMUP = null;
			}
		}

		private void SendMessageToPELTERIASync(string actionName, ArrayList databaseNames, ArrayList userNames)
		{
			IPCMessage ipcMessage = null;

			// Only the sync-type actions record the lists and set m_isSyncInProcess; the review
			// branch sets m_isReviewInProcess instead. Either way the watchdog starts after
			// sending, so the first check runs 20 seconds later.
			if (actionName != "MUPReviewData")
			{
				ipcMessage = CreateIPCMessage(actionName, databaseNames, userNames);

				InitiateMessageDispatcher();
				msgDispatcherMUP.Send(ipcMessage, false);

                //After sent the message set database and user Lists to local variables
                m_databaseNames = databaseNames;
                m_userNames = userNames;
                m_isSyncInProcess = true;
			}
			else
			{
				ipcMessage = CreateIPCMessage(actionName, databaseNames, userNames);

				InitiateMessageDispatcher();
				msgDispatcherMUP.Send(ipcMessage, false);

				m_isReviewInProcess = true;
			}

			checkConnectionTimer.Start();
		}

		/// <summary>
		/// Fills and returns the shared ipcMessage field instead of a new object. Example: after
		/// SyncNow and then CancelSync, that same instance holds Action "CancelSendAllData" with
		/// null lists in syncParams, and any earlier reference sees those values.
		/// </summary>
		private IPCMessage CreateIPCMessage(string actionName, ArrayList databaseNames, ArrayList userNames)
		{
			syncParams.DatabaseNamesList = databaseNames;
			syncParams.PELTERIAUserNamesList = userNames;
			
			ipcMessage.Action = actionName;
			ipcMessage.Body = syncParams;
			ipcMessage.Sender = "HHCMUP";
			ipcMessage.Receiver = "PELTERIASyncManager";
			ipcMessage.SentTime = DateTime.Now;

			return ipcMessage;
		}

		/// <summary>
		/// Uses the same shared instance, but the body is the args array rather than syncParams.
		/// </summary>
		private IPCMessage CreateIPCMessage(string actionName, object[] args)
		{
			ipcMessage.Action = actionName; 
			ipcMessage.Body = args;
			ipcMessage.Sender = "HHCMUP";
			ipcMessage.Receiver = "PELTERIASyncManager";
			ipcMessage.SentTime = DateTime.Now; 


			return ipcMessage;
		}

		/// <summary>
		/// Runs from the timer's Elapsed handler every 20 seconds. Example: a SyncIsAlive arrives 5
		/// seconds after SyncNow. At 20 seconds the flag is true, so it is reset and true is
		/// returned. If nothing arrives before 40 seconds, the timer stops and uiMesssage with
		/// ConnectionNotAlive and LastTimeSync set to now goes to the sync-finished delegate, and
		/// also to the review one if a review is running.
		/// </summary>
		public bool CheckConnection()
		{
			if (!isConnectionAlive)
			{
				checkConnectionTimer.Stop();

				uiMesssage.Notification = ProcessingType.ConnectionNotAlive;
				uiMesssage.SyncSummary = syncSummary;
				uiMesssage.SyncSummary.LastTimeSync = DateTime.Now;
				
				if (m_isSyncInProcess)
				{
					updateSyncFinished(uiMesssage);
				}

				if (m_isReviewInProcess)
				{
					updateReviewFinished(uiMesssage);
				}

				return false;
			}
			else
			{
				isConnectionAlive = false;
				return true;
			}
		}


		private CheckConnectionTimer CreateConnectionTimer()
		{
			// Milliseconds for System.Timers.Timer, giving one tick every 20 seconds.
			double waitTime = 20000;

			CheckConnectionTimer tm = null;
			tm = new CheckConnectionTimer(waitTime, this);

			return tm;
		}

	}



}
