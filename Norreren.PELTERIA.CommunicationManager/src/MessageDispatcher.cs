/*
 * Routes incoming IPC messages to methods of a consumer object, chosen by each message's action
 * name. Callers register action-to-method pairs with AddCallBackMethod. ProcessMessage looks up
 * the method name and starts it asynchronously through a delegate, and ExecuteMethod then resolves
 * the method by reflection. Sending, replying and clearing queues pass straight to a
 * CommunicationMgr, whose queues are set up for the sender type in the constructor and finalized
 * on Dispose.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Messaging;
using Norreren.Logging;
using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.CommunicationManager
{
	public class MessageDispatcher :IDisposable
	{
		private CommunicationMgr communicationMgr;
		/// <summary>
		/// Maps action names to callback method names on the consumer. Registering the same action
		/// twice throws, because Hashtable.Add rejects a key that already exists.
		/// </summary>
		private Hashtable actionList;
		private object m_messageConsumer;
		private bool disposed = false;
		#region Members
		private SenderType m_senderType;
        #endregion

		private delegate void ExecuteMethodDelegate(string methodName, object[] args);
		private ExecuteMethodDelegate execMethodDel;

		#region Constructor

		public MessageDispatcher() 
		{
		}
		/// <summary>
		/// Creates a dispatcher that routes incoming messages to callback methods of the consumer.
		/// </summary>
		/// <param name="senderType">The kind of process whose queues are set up.</param>
		/// <param name="messageConsumer">The object whose methods handle the messages.</param>
		/// <param name="isListening">Whether incoming messages are received.</param>
		public MessageDispatcher(SenderType senderType, object messageConsumer, bool isListening) 
		{
			try
			{

				this.m_messageConsumer = messageConsumer;

				// The action list exists before the communication manager is created with a
				// reference to this dispatcher.
				InitializeActionList();

				this.m_senderType = senderType;

				InitializeCommunicationManager(senderType, isListening);

				execMethodDel = new ExecuteMethodDelegate(ExecuteMethod);
			} 
			catch 
				(Exception exc) 
			{
				throw exc;
			}
		}
		#endregion

		private void InitializeActionList()
		{
			actionList = new Hashtable();
		}

		public void AddCallBackMethod(string actionName, string callBackMethodName)
		{
			actionList.Add(actionName, callBackMethodName);
		}

		private void InitializeCommunicationManager(SenderType senderType, bool isListening)
		{
			communicationMgr = new CommunicationMgr(this, isListening);

			// SUP and MUP share the UI queues. A sender type not listed here creates the manager
			// but initializes none of its queues.
			switch(senderType)
			{
				case SenderType.SYNC:
					communicationMgr.InitializeQueuesForSyncEngine();
					break;
				case SenderType.SUP:
					communicationMgr.InitializeQueuesForUI();
					break;
				case SenderType.MUP:
					communicationMgr.InitializeQueuesForUI();
					break;
				case SenderType.SDP:
					communicationMgr.InitializeQueuesForSyncDataProcessor();
					break;
				case SenderType.SDS:
					communicationMgr.InitializeQueuesForSyncDataSender();
					break;
			}
		}

		public void Send(IPCMessage ipcMessage)
		{
			communicationMgr.Send(ipcMessage);
		}

		public void SendBack(IPCMessage ipcMessage)
		{
			communicationMgr.SendBack(ipcMessage);
		}

		public IPCMessage Send(IPCMessage ipcMessage, bool waitForResponse)
		{
			IPCMessage returnMessage = null;
			returnMessage = communicationMgr.Send(ipcMessage, waitForResponse);
			return returnMessage;
		}

		public void ClearQueues()
		{
			communicationMgr.ClearQueues();
		}

		public void ProcessMessage(IPCMessage ipcMessage)
		{
			try
			{
				string actionName;
                string callBackMethodName;
				object [] args = null;
				// With a body the arguments are [Body, MessageID]; without one they are
				// [MessageID, null]. Either way a one-parameter callback receives the first
				// element.
				args = new object[2];
				actionName = ipcMessage.Action;
				if(ipcMessage.Body != null)
				{
					args[0] = ipcMessage.Body;
					args[1] = ipcMessage.MessageID;
				}
				else
				{
					args[0] = ipcMessage.MessageID;
				}

				// The Hashtable indexer returns null for an unknown action, so messages without a
				// registered callback are not dispatched.
				callBackMethodName = (string) actionList[actionName];

				if(callBackMethodName != null)
				{
					// BeginInvoke runs ExecuteMethod asynchronously, so ProcessMessage returns
					// before the callback has run.
					execMethodDel.BeginInvoke(callBackMethodName, args, null, null);
				}
			}
			catch(Exception )
			{
			}
		}
		public void ExecuteMethod(string methodName, object [] args)
		{
			Type consumerType;
			MethodInfo methodInfo;
			int paramCount;
			object [] theArgs = null;

			try
			{
				consumerType = m_messageConsumer.GetType();
				// GetMethod(string) finds a public method by name; an overloaded name raises
				// AmbiguousMatchException, which the catch below receives.
				methodInfo = consumerType.GetMethod(methodName);
				if(methodInfo != null)
				{
					paramCount = methodInfo.GetParameters().Length;
					// Only callbacks with 0, 1 or 2 parameters are invoked. For example, a message
					// with no body sent to a one-parameter callback passes it the MessageID.
					if(paramCount == 0)
					{
						consumerType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, m_messageConsumer, null);
					}
					if(paramCount == 1)
					{
						theArgs = new object[1];
						theArgs[0] = args[0];
						consumerType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, m_messageConsumer, theArgs);
						
					}
					if(paramCount == 2)
					{
						consumerType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, m_messageConsumer, args);
					}
				}
			}
			catch(Exception exc)
			{
				// InvokeMember wraps an exception thrown by the callback in a
				// TargetInvocationException, so the callback's own error is the InnerException.
				if(exc.InnerException != null)
				{
					string innerExcetpionMessage = exc.InnerException.Message;
				}
			}
		}
		private void FinalizeCommunicationManager()
		{
			communicationMgr.FinalizeQueues();
		}
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The disposed flag turns repeated calls into no-ops. Queues are finalized only when
		/// disposing is true, so the finalizer path leaves the manager alone.
		/// </summary>
		protected virtual void Dispose(bool disposing) 
		{
			if(!disposed)
			{
				if(disposing) 
				{
					FinalizeCommunicationManager();
				}
				disposed = true;
			}
		}
		#endregion

		~MessageDispatcher() 
		{
			Dispose(false);
		}

	}
}
