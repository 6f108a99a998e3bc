/*
 * Wraps one side of a two-way MSMQ channel. Each Initialize method opens the same two private
 * queues as its partner, but swapped, so one side's outgoing queue is the other side's incoming
 * queue. InitializeQueues opens or creates both queues with a binary formatter, grants access
 * rights and retries for about a minute on failure. Outgoing IPCMessages go out through the Send
 * overloads or SendBack, and SendBack ties a reply to the original message Id. Incoming messages
 * arrive in DispatchMessage from the MSMQListener base and pass to the MessageDispatcher given at
 * construction.
 */
using System;

using System.Messaging;

namespace Norreren.PELTERIA.CommunicationManager
{
	public class CommunicationMgr : MSMQListener
	{

		//==========================================================
		// PRIVATE DATA MEMBERS
		//==========================================================

		private bool m_isListening; 
		private MessageDispatcher m_msgDispatcher;
	
		/// <summary>
		/// Local private-queue paths. The HHCUI pair links the UI with the sync engine; the
		/// PELTERIASync pair links the data processor with the sender.
		/// </summary>
		private string HHCUIIncomingPath   = @".\private$\HHCUIIncoming";
		private string HHCUIOutcomingPath  = @".\private$\HHCUIOutcoming";
		private string PELTERIASyncIncomingPath = @".\private$\PELTERIASyncIncoming";
		private string PELTERIASyncOutcomingPath = @".\private$\PELTERIASyncOutcoming";

        //Every popular language (en-US, fr-FR) version of the windows OSes share 
        //the same Security Identifier (SID) patterns. Use C# code to retrieve the group name 
        //at run time, using the SID

        private string administratorsGroupName = "Administrators";
        private string usersGroupName = "Users";

        /// <summary>
        /// Well-known SIDs of the built-in Administrators and Users groups; RetrieveGroupNames
        /// matches them against WMI groups to learn the local group names.
        /// </summary>
        private string administratorsSID = @"S-1-5-32-544";
        private string usersSID = @"S-1-5-32-545";

        /// <summary>
        /// Set in the constructor from the Windows identity; only the French branch of
        /// InitializeQueues grants rights to this account.
        /// </summary>
        private string currentPrincipalName = "";

		/// <summary>
		/// One formatter shared by every send and receive; each Message gets it before its Body is
		/// set or read.
		/// </summary>
		private BinaryMessageFormatter m_bmfMessageFormatter = new BinaryMessageFormatter();
		private Message message = new Message();

		//==========================================================
		// CONSTRUCTORS
		//==========================================================

		public CommunicationMgr()
		{ 
	
		}

		public CommunicationMgr(MessageDispatcher msgDispatcher, bool isListening)
		{
			m_msgDispatcher = msgDispatcher;
			m_isListening = isListening;
            
            // Copies the regional culture into the UI culture, so the "fr" checks here and in
            // InitializeQueues follow the regional setting.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo currentUICultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;

            AppDomain currentDomain = AppDomain.CurrentDomain;
            // With the WindowsPrincipal policy, Thread.CurrentPrincipal reflects the Windows user,
            // whose name is kept for queue permissions.
            currentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);

            System.Security.Principal.IPrincipal currentPrincipal = System.Threading.Thread.CurrentPrincipal;
            currentPrincipalName = currentPrincipal.Identity.Name;            

            // Any culture name starting with "fr", such as fr-FR or fr-CA, switches to the French
            // group names; every other culture keeps the English ones.
            if (currentUICultureInfo.Name.StartsWith("fr"))
            {
                this.administratorsGroupName = "Administrateurs";
                this.usersGroupName = "Utilisateurs";
            }
            else
            {                
                this.administratorsGroupName = "Administrators";
                this.usersGroupName = "Users";
            }                        
        }

		//==========================================================
		// PUBLIC METHODS
		//==========================================================

		public void InitializeQueuesForSyncEngine()
		{
			// The engine reads HHCUIIncoming and writes HHCUIOutcoming. Listening starts only if
			// the constructor was given isListening true.
			InitializeQueues(HHCUIIncomingPath, HHCUIOutcomingPath);
			
			if (m_isListening)
			{
				StartListening();
			}

		}

        public void InitializeQueuesForUI()
        {
            // Mirror of the sync-engine setup, so this side reads what the engine writes.
            InitializeQueues(HHCUIOutcomingPath, HHCUIIncomingPath);

            if (m_isListening)
            {
                StartListening();
            }
        }


		public void InitializeQueuesForSyncDataProcessor()
		{
			// The processor reads PELTERIASyncIncoming and writes PELTERIASyncOutcoming;
			// InitializeQueuesForSyncDataSender swaps them.
			InitializeQueues(PELTERIASyncIncomingPath, PELTERIASyncOutcomingPath);
			
			if (m_isListening)
			{
				StartListening();
			}

		}

		public void InitializeQueuesForSyncDataSender()
		{
			InitializeQueues(PELTERIASyncOutcomingPath, PELTERIASyncIncomingPath);
			
			if (m_isListening)
			{
				StartListening();
			}
		
		}

		public void FinalizeQueues()
		{
			// Listening stops before both queues are disposed and nulled. After that, the Send
			// methods fail inside their catch blocks and do nothing until a setup method runs
			// again.
			StopListening();
			
			msgQueueIn.Dispose();
			msgQueueOut.Dispose();
			
			msgQueueIn = null;
			msgQueueOut = null;
		}

	
		//==========================================================
		// PRIVATE METHODS
		//==========================================================

		private void InitializeQueues(string pelteriaIncomingPath, string pelteriaOutcomingPath)
		{
			//==========================================================
			// PREPARE FOR MSMQ FIX
			//==========================================================

			bool success = false;
			// Retry state: delay counts one-second waits, failed records that an attempt threw,
			// and retrieve limits the WMI group lookup to one run.
			bool failed = false;
			int delay = 0;			
			bool retrieve = true;

			System.Globalization.CultureInfo currentUICultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;

			// French cultures take their own path. It grants rights to the localized group names,
			// falls back to the English names if that throws, and also grants the current user
			// full control. It never uses the WMI lookup.
			if (currentUICultureInfo.Name.StartsWith("fr"))
			{
				while (!success)
				{
					try
					{
						try
						{
						if (MessageQueue.Exists(pelteriaIncomingPath))
						{
							// An existing queue is opened, and a missing one is created as
							// non-transactional. Both get the binary formatter and read
							// CorrelationId and Label, so received messages carry those
							// properties.
							msgQueueIn = new MessageQueue(pelteriaIncomingPath);
							msgQueueIn.Formatter = new BinaryMessageFormatter();
							msgQueueIn.MessageReadPropertyFilter.CorrelationId = true;
							msgQueueIn.MessageReadPropertyFilter.Label = true;

							try
							{
                                // If any of the three localized grants fails, all three are
                                // repeated with the English names. An exception there other than
                                // NotImplementedException goes to the retry handlers below.
                                msgQueueIn.SetPermissions(administratorsGroupName, MessageQueueAccessRights.FullControl);
                                msgQueueIn.SetPermissions(usersGroupName, MessageQueueAccessRights.FullControl);
                                msgQueueIn.SetPermissions(currentPrincipalName, MessageQueueAccessRights.FullControl);
							}
							catch (Exception ex)
							{
                                msgQueueIn.SetPermissions("Administrators", System.Messaging.MessageQueueAccessRights.FullControl);
                                msgQueueIn.SetPermissions("Users", System.Messaging.MessageQueueAccessRights.FullControl);
                                msgQueueIn.SetPermissions(currentPrincipalName, MessageQueueAccessRights.FullControl);
							}
						}
						else
						{
							msgQueueIn = MessageQueue.Create(pelteriaIncomingPath, false);
							msgQueueIn.Formatter = new BinaryMessageFormatter();
							msgQueueIn.MessageReadPropertyFilter.CorrelationId = true;
							msgQueueIn.MessageReadPropertyFilter.Label = true;

                            try
                            {
                                msgQueueIn.SetPermissions(administratorsGroupName, MessageQueueAccessRights.FullControl);
                                msgQueueIn.SetPermissions(usersGroupName, MessageQueueAccessRights.FullControl);
                                msgQueueIn.SetPermissions(currentPrincipalName, MessageQueueAccessRights.FullControl);
                            }
                            catch (Exception ex)
                            {
                                msgQueueIn.SetPermissions("Administrators", System.Messaging.MessageQueueAccessRights.FullControl);
                                msgQueueIn.SetPermissions("Users", System.Messaging.MessageQueueAccessRights.FullControl);
                                msgQueueIn.SetPermissions(currentPrincipalName, MessageQueueAccessRights.FullControl);
                            }						
						}
						}
						catch (NotImplementedException)
						{
							// Mono's System.Messaging (RabbitMQ) has no queue ACLs: SetPermissions is not implemented there.
						}

						try
						{
						if (MessageQueue.Exists(pelteriaOutcomingPath))
						{
							msgQueueOut = new MessageQueue(pelteriaOutcomingPath);
							msgQueueOut.Formatter = new BinaryMessageFormatter();
							msgQueueOut.MessageReadPropertyFilter.CorrelationId = true;
							msgQueueOut.MessageReadPropertyFilter.Label = true;
						
							try
							{
                                msgQueueOut.SetPermissions(administratorsGroupName, MessageQueueAccessRights.FullControl);
                                msgQueueOut.SetPermissions(usersGroupName, MessageQueueAccessRights.FullControl);
                                msgQueueOut.SetPermissions(currentPrincipalName, MessageQueueAccessRights.FullControl);
							}
							catch (Exception ex)
							{
                                msgQueueOut.SetPermissions("Administrators", System.Messaging.MessageQueueAccessRights.FullControl);
                                msgQueueOut.SetPermissions("Users", System.Messaging.MessageQueueAccessRights.FullControl);
                                msgQueueOut.SetPermissions(currentPrincipalName, MessageQueueAccessRights.FullControl);
							}						
						}
						else
						{
							msgQueueOut = MessageQueue.Create(pelteriaOutcomingPath, false);
							msgQueueOut.Formatter = new BinaryMessageFormatter();
							msgQueueOut.MessageReadPropertyFilter.CorrelationId = true;
							msgQueueOut.MessageReadPropertyFilter.Label = true;

							try
							{
                                msgQueueOut.SetPermissions(administratorsGroupName, MessageQueueAccessRights.FullControl);
                                msgQueueOut.SetPermissions(usersGroupName, MessageQueueAccessRights.FullControl);
                                msgQueueOut.SetPermissions(currentPrincipalName, MessageQueueAccessRights.FullControl);
							}
							catch (Exception ex)
							{
                                msgQueueOut.SetPermissions("Administrators", System.Messaging.MessageQueueAccessRights.FullControl);
                                msgQueueOut.SetPermissions("Users", System.Messaging.MessageQueueAccessRights.FullControl);
                                msgQueueOut.SetPermissions(currentPrincipalName, MessageQueueAccessRights.FullControl);
							}						
						}
						}
						catch (NotImplementedException)
						{
							// Mono's System.Messaging (RabbitMQ) has no queue ACLs: SetPermissions is not implemented there.
						}

						// Reached only after both queues were opened or created. An exception
						// before this point retries the whole pair, reassigning both queue fields.
						success = true;
					}
					catch (MessageQueueException ex)
					{
						// Example: delay starts at 0 and rises by one after each one-second sleep.
						// Failures are retried while delay is 0 to 60, and the 62nd consecutive
						// failure is rethrown after about 61 seconds of waiting.
						if (success || delay > 60)
							throw ex;

						failed = true;

						System.Threading.Thread.Sleep(1000);
						delay ++;
					}
					catch (Exception ex)
					{
						// Same retry rule for errors other than MessageQueueException.
						if (success || delay > 60)
							throw ex;

						failed = true;

						System.Threading.Thread.Sleep(1000);
						delay ++;
					}

				}
				// The French path ends here, so the default path below never runs for it.
				return;
			}

			//==========================================================
			// DEFAULT USER LOCALE IS ENGLISH
			//==========================================================
			
			while (!success)
			{
				try
				{
					// After the first failure, the group names are looked up once through WMI by
					// SID and replace the defaults for every later attempt. A SID that is not
					// found leaves its name empty.
					if (failed)
					{
						//==========================================================
						// RETRIEVE GROUP NAMES
						//==========================================================
						
						if (retrieve)
						{
							RetrieveGroupNames(ref administratorsGroupName, ref usersGroupName);
							retrieve = false;
						}
					}

					try
					{
					if (MessageQueue.Exists(pelteriaIncomingPath))
					{
						msgQueueIn = new MessageQueue(pelteriaIncomingPath);
						msgQueueIn.Formatter = new BinaryMessageFormatter();
						msgQueueIn.MessageReadPropertyFilter.CorrelationId = true;
						msgQueueIn.MessageReadPropertyFilter.Label = true;
												
						// The default path grants full control to the two group names only, with
						// no English fallback; a failure goes to the retry handlers.
						msgQueueIn.SetPermissions(administratorsGroupName, MessageQueueAccessRights.FullControl);
						msgQueueIn.SetPermissions(usersGroupName, MessageQueueAccessRights.FullControl);
					}
					else
					{
						msgQueueIn = MessageQueue.Create(pelteriaIncomingPath, false);
						msgQueueIn.Formatter = new BinaryMessageFormatter();
						msgQueueIn.MessageReadPropertyFilter.CorrelationId = true;
						msgQueueIn.MessageReadPropertyFilter.Label = true;
						
						msgQueueIn.SetPermissions(administratorsGroupName, MessageQueueAccessRights.FullControl);
						msgQueueIn.SetPermissions(usersGroupName, MessageQueueAccessRights.FullControl);
					}
					}
					catch (NotImplementedException)
					{
						// Mono's System.Messaging (RabbitMQ) has no queue ACLs: SetPermissions is not implemented there.
					}

					try
					{
					if (MessageQueue.Exists(pelteriaOutcomingPath))
					{
						msgQueueOut = new MessageQueue(pelteriaOutcomingPath);
						msgQueueOut.Formatter = new BinaryMessageFormatter();
						msgQueueOut.MessageReadPropertyFilter.CorrelationId = true;
						msgQueueOut.MessageReadPropertyFilter.Label = true;

						msgQueueOut.SetPermissions(administratorsGroupName, MessageQueueAccessRights.FullControl);
						msgQueueOut.SetPermissions(usersGroupName, MessageQueueAccessRights.FullControl);
					}
					else
					{
						msgQueueOut = MessageQueue.Create(pelteriaOutcomingPath, false);
						msgQueueOut.Formatter = new BinaryMessageFormatter();
						msgQueueOut.MessageReadPropertyFilter.CorrelationId = true;
						msgQueueOut.MessageReadPropertyFilter.Label = true;

						msgQueueOut.SetPermissions(administratorsGroupName, MessageQueueAccessRights.FullControl);
						msgQueueOut.SetPermissions(usersGroupName, MessageQueueAccessRights.FullControl);
					}
					}
					catch (NotImplementedException)
					{
						// Mono's System.Messaging (RabbitMQ) has no queue ACLs: SetPermissions is not implemented there.
					}
					success = true;
				}
				catch (MessageQueueException ex)
				{
					if (success || delay > 60)
						throw ex;

					failed = true;

					System.Threading.Thread.Sleep(1000);
					delay ++;
				}
				catch (Exception ex)
				{
					if (success || delay > 60)
						throw ex;

					failed = true;
					
					System.Threading.Thread.Sleep(1000);
					delay ++;
				}

			}
		
		}

		public void Send(IPCMessage ipcMessage)
		{									
			// Sends without waiting for a reply. With a null ipcMessage, a message with no body is
			// still sent. Every exception, including one from a queue that was never opened, is
			// swallowed.
			try
			{
				// A fresh message per send: Mono's System.Messaging sends a reused Message with its first body.
				Message message = new Message();
				message.Formatter = m_bmfMessageFormatter;

				if (ipcMessage != null)
					message.Body = ipcMessage;

				message.Label = "";

				msgQueueOut.Send(message);
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Returns null unless waitForResponse is true and ReceiveByCorrelationID finds a reply to
		/// message.Id. MSMQ assigns that Id during Send, so it is read only afterwards. Send and
		/// receive errors are swallowed and also yield null.
		/// </summary>
		public IPCMessage Send(IPCMessage ipcMessage, bool waitForResponse)
		{
			IPCMessage ipcMessageReceived = null;

			try
			{
				// A fresh message per send: Mono's System.Messaging sends a reused Message with its first body.
				Message message = new Message();
				message.Formatter = m_bmfMessageFormatter;
				message.Body = ipcMessage;
				message.Label = "";

				msgQueueOut.Send(message);

				if (waitForResponse)
					ipcMessageReceived = ReceiveByCorrelationID(message.Id);

			}
			catch (Exception ex)
			{

			}

			return ipcMessageReceived;
		}

		/// <summary>
		/// Answers a dispatched message. DispatchMessage copied the incoming MSMQ Id into
		/// MessageID, so placing it in CorrelationId lets the original sender's
		/// ReceiveByCorrelationID match this reply. The Label is "Correlated" here and empty in the
		/// Send methods.
		/// </summary>
		public void SendBack(IPCMessage ipcMessage)
		{
			try
			{
				// A fresh message per send: Mono's System.Messaging sends a reused Message with its first body.
				Message message = new Message();
				message.Formatter = m_bmfMessageFormatter;
				message.CorrelationId = ipcMessage.MessageID;
				message.Label = "Correlated";
				message.Body = ipcMessage;

				msgQueueOut.Send(message);
			}
			catch (Exception ex)
			{

			}
		}
	
		public void ClearQueues()
		{
			// Purges the outgoing queue first; an exception there skips the incoming purge and is
			// swallowed.
			try
			{
				msgQueueOut.Purge();
				msgQueueIn.Purge();
			}
			catch (Exception ex)
			{

			}

		}


		public IPCMessage Receive()
		{			
			IPCMessage ipcMessage = null;

			try
			{
				// Returns null when the incoming queue is empty or on any error. The formatter is
				// set before Body is read so the body is deserialized as binary.
				if (!IsQueueEmpty(msgQueueIn))
				{
					System.Messaging.Message outcomingMessage = msgQueueIn.Receive();
					outcomingMessage.Formatter = m_bmfMessageFormatter;
					ipcMessage = (IPCMessage) outcomingMessage.Body;
				}
			}
			catch (Exception ex)
			{

			}

			return ipcMessage;
		}

		public IPCMessage ReceiveByCorrelationID(string messageID)
		{
			// Unlike the other methods, this has no catch, so errors reach the caller;
			// Send(ipcMessage, true) swallows them. Returns null when no message with this
			// correlation id is queued.
			IPCMessage ipcMessage = null;

			if (IsMessageQueued(msgQueueIn, messageID))
			{
				System.Messaging.Message outcomingMessage = msgQueueIn.ReceiveByCorrelationId(messageID); 
				outcomingMessage.Formatter = m_bmfMessageFormatter;

				ipcMessage = (IPCMessage)outcomingMessage.Body;
			}

			return ipcMessage;
		}

		public override void DispatchMessage(Message lMessage)
		{
			IPCMessage ipcMessage = null;

			// The formatter must be set before Body is read. The MSMQ Id is copied into MessageID
			// so handlers can reply through SendBack. Failures are written to the application log,
			// including a body that is not an IPCMessage, and the finally block disposes the
			// message in every case.
			try
			{
				lMessage.Formatter = m_bmfMessageFormatter;
				ipcMessage = (IPCMessage) lMessage.Body;
				ipcMessage.MessageID = lMessage.Id;

				//======================================================================
				// CALL MESSAGE DISPATCHER, WHICH DETERMINES WHO REALLY HANDLES MESSAGE
				//======================================================================

				m_msgDispatcher.ProcessMessage(ipcMessage);

			}
			catch (Exception ex)
			{
				Norreren.PELTERIA.Shared.GlobalUtils.WriteToApplicationLog("Exception:DispatchMessage: " + ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
			}
			finally
			{
				lMessage.Dispose();
				lMessage = null;
			}
		}

        /// <summary>
        /// Enumerates Win32_Group instances through WMI and takes the Name of each group whose SID
        /// equals the Administrators or Users SID. Both outputs are cleared first, so a SID that is
        /// not found leaves its name empty. The loop stops as soon as both names are filled.
        /// </summary>
        private void RetrieveGroupNames(ref string administratorsGroupName, ref string usersGroupName)
        {
            //==========================================================
            // WMI Win32_Group
            //==========================================================

            string strGroup = "Win32_Group";
            System.Management.ManagementClass mClassGroup = new System.Management.ManagementClass(strGroup);
            System.Management.ManagementObjectCollection mObjGroupColl = mClassGroup.GetInstances();

            administratorsGroupName = "";
            usersGroupName = "";

            //==========================================================
            // RETRIEVE COLLECTIONS
            //==========================================================

            foreach (System.Management.ManagementObject mObj in mObjGroupColl)
            {
                //====================================================================
                // RETRIEVE ADMINISTRATORS GROUP NAME
                //====================================================================

                if (mObj["SID"].ToString() == administratorsSID)
                {
                    administratorsGroupName = mObj["Name"].ToString();
                }

                //====================================================================
                // RETRIEVE USERS GROUP NAME
                //====================================================================

                if (mObj["SID"].ToString() == usersSID)
                {
                    usersGroupName = mObj["Name"].ToString();
                }


                //====================================================================
                // BREAK OUT OF THE LOOP WHEN BOTH GROUP NAMES ARE POPULATED
                //====================================================================

                if ((administratorsGroupName != "") && (usersGroupName != ""))
                {
                    break;
                }

            }
        }

	}
}
