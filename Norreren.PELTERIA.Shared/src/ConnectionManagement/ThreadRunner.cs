namespace Norreren.PELTERIA.Shared.ConnectionManagement
{
  using System;
  using System.Threading;

  /// <summary>
  /// Runs a worker method again and again on a background thread until Stop; Stop interrupts a
  /// worker that is sleeping or waiting.
  /// </summary>
  public class ThreadRunner
  {
    private ThreadStart m_worker;
    private Thread m_thread;
    private volatile bool m_running;

    public ThreadRunner( ThreadStart worker )
    {
      m_worker = worker;
    }

    public void Start()
    {
      if ( m_running )
      {
        return;
      }
      m_running = true;
      m_thread = new Thread( new ThreadStart( this.Run ) );
      m_thread.IsBackground = true;
      m_thread.Start();
    }

    public void Stop()
    {
      m_running = false;
      if ( m_thread != null )
      {
        m_thread.Interrupt();
        m_thread = null;
      }
    }

    private void Run()
    {
      while ( m_running )
      {
        try
        {
          m_worker();
        }
        catch ( ThreadInterruptedException )
        {
        }
      }
    }
  }
}
