/*
 * Polls an MSMQ queue on a dedicated thread and hands each received message asynchronously to
 * DispatchMessage, which subclasses override. Listen asks IsQueueEmpty about msgQueueIn, receives
 * a message when one is reported, and sleeps 200 ms per pass. StopListening interrupts the thread
 * to end the loop. Listen and IsQueueEmpty share the message field. IsMessageQueued waits up to 20
 * seconds for a message with a given correlation ID.
 */
using System.Messaging;
using System.Threading;
using System.Diagnostics;
using Norreren.PELTERIA.Shared;
using Norreren.Logging;

namespace Norreren.PELTERIA.CommunicationManager
{
  public class MSMQListener
  {
    private delegate void DispatchMessageDelegate(Message msg);
    public MessageQueue msgQueueIn;
    public MessageQueue msgQueueOut;
    private ThreadStart entryPoint;
    protected Thread messageListener;
    private Message message;
    /// <summary>
    /// Peek timeout for IsQueueEmpty: one second.
    /// </summary>
    private readonly System.TimeSpan m_ts1 = new System.TimeSpan(0,0,1);
    /// <summary>
    /// Peek timeout for IsMessageQueued: 20 seconds.
    /// </summary>
    private readonly System.TimeSpan m_ts10 = new System.TimeSpan(0,0,20);

    public MSMQListener()
    {
    }

    /// <summary>
    /// msgQueueIn must be set first; if it is null, the general catch in IsQueueEmpty returns true
    /// and the thread only sleeps. The thread is a foreground thread, so it keeps the process alive
    /// until it is stopped.
    /// </summary>
    public void StartListening()
    {
      entryPoint = new ThreadStart(Listen);
      messageListener = new Thread(entryPoint);
      messageListener.Name = "Message Listener";
      messageListener.Start();
    }

    public void StopListening()
    {
      if (messageListener != null)
      {
        // Interrupt takes effect only when the thread blocks, as in Sleep, and then raises
        // ThreadInterruptedException in Listen.
        messageListener.Interrupt();
      }
    }

    private void Listen()
    {
      DispatchMessageDelegate dispatcher = new DispatchMessageDelegate(DispatchMessage);

      while (true)
      {
        try
        {
          if (!IsQueueEmpty(msgQueueIn))
          {
            message = msgQueueIn.Receive();
            // BeginInvoke runs DispatchMessage on a thread-pool thread, so the loop continues
            // without waiting for it.
            dispatcher.BeginInvoke(message, null, null);
          }
          Thread.Sleep(200);
        }

        catch (System.Messaging.MessageQueueException mqEx)
        {
          mqEx.ToString();
        }

        catch (ThreadInterruptedException)
        {
          if (message != null)
          {
            message.Dispose();
          }
          break;
        }

        catch (System.Exception e)
        {
          string estr = e.ToString();
          GlobalUtils.WriteToApplicationLog("Exception:Listen: " + estr, EventLogEntryType.Error);
        }
      } // end of while
    }


    public bool IsQueueEmpty(MessageQueue msgQueue)
    {
      //Try to synchronously peek the queue - Not good for performance
      try
      {
        //Peek for 1 second, timeout when not available
        message = msgQueue.Peek(m_ts1);
        // A front message labelled "Correlated" is reported as empty, so Listen never receives it
        // and it stays at the front of the queue.
        if (message.Label == "Correlated")
        {
          message.Dispose();
          message = null;
          return true;
        }
        message.Dispose();
        message = null;
        return false;
      }
      //Catch a timout error (that is, no messages are available)
      catch (System.Messaging.MessageQueueException ex)
      {
        // A timeout means no message arrived within one second; any other queue error is logged
        // and also reported as empty.
        if (ex.MessageQueueErrorCode == System.Messaging.MessageQueueErrorCode.IOTimeout)
        {
          return true;
        }
        else
        {
          GlobalUtils.WriteToApplicationLog("Exception:IsQueueEmpty: " + ex.ToString(), EventLogEntryType.Error);
          return true;
        }
      }
      catch (System.Exception e)
      {
        e.ToString();
        return true;
      }
    }

    /// <summary>
    /// Returns true if a message with the given correlation ID appears within 20 seconds. Any queue
    /// error, timeout or not, gives false, while other exceptions reach the caller.
    /// </summary>
    public bool IsMessageQueued(MessageQueue msgQueue, string messageID)
    {

      //Try to synchronously peek the queue - Not good for performance
      try
      {

        //Peek for 20 seconds, timeout when not available
        msgQueue.PeekByCorrelationId(messageID, m_ts10);
        return true;
      }
      //Catch a timout error (that is, no messages are available)
      catch (System.Messaging.MessageQueueException ex)
      {
        if (ex.MessageQueueErrorCode == System.Messaging.MessageQueueErrorCode.IOTimeout)
        {
          return false;
        }
        else
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Empty hook, called on a pool thread for each received message.
    /// </summary>
    public virtual void DispatchMessage(Message message)
    {
    }
  }
}
