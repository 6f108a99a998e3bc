/*
 * Invokes every handler of an event delegate in turn with the given sender and event data,
 * ignoring a null event and swallowing each handler's exception so the remaining handlers still
 * run.
 */
namespace Norreren.PELTERIA.Shared.ConnectionManagement
{
  using System;

  public sealed class EventUtils
  {
    private EventUtils()
    {
    }

    public static void BroadcastEvent( Delegate eventToBroadcast, object eventSender, EventArgs eventData )
    {
      if ( eventToBroadcast != null )
      {
        object[] parameters = new object[ 2 ] { eventSender, eventData };

        foreach ( Delegate d in eventToBroadcast.GetInvocationList() )
        {
          try
          {
            d.DynamicInvoke( parameters );
          }
          catch ( Exception )
          {
          }
        }
      }
    }
  }
}
