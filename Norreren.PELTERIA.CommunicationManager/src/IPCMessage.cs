/*
 * A serializable message envelope; the constructor leaves Body null and the string fields empty,
 * and SentTime keeps its default.
 */
using System;

namespace Norreren.PELTERIA.CommunicationManager
{
  [Serializable]
  public class IPCMessage
  {
    public object Body;
    public String Sender;
    public String Receiver;
    public String Action;
    public DateTime SentTime;
    public string MessageID;

    public IPCMessage()
    {
      Body = null;
      Sender = "";
      Receiver = ""; 
      Action = ""; 
      MessageID = "";
    }
  }
}
