namespace Norreren.PELTERIA.Shared.ConnectionManagement
{
  using System;
  using System.Net.NetworkInformation;
  using System.Threading;

  /// <summary>
  /// Whether this machine has a network connection. The state is (ConnectionState)(-1) until
  /// the first check has run.
  /// </summary>
  public enum ConnectionState
  {
    NetworkNotAvailable,
    NetworkAvailable,
    ONLINE = NetworkAvailable,
    Connected = NetworkAvailable
  }

  public class ConnectionStateChangedEventArgs : EventArgs
  {
    private ConnectionState m_connectionState;

    public ConnectionStateChangedEventArgs( ConnectionState connectionState )
    {
      m_connectionState = connectionState;
    }

    public ConnectionState ConnectionState
    {
      get { return m_connectionState; }
    }
  }

  public delegate void ConnectionStateChangedEventHandler( object sender, ConnectionStateChangedEventArgs args );

  /// <summary>
  /// Checks the network every CheckInterval ms on its own thread and raises ConnectionStateChanged
  /// (through EventUtils.BroadcastEvent) when the state changes.
  /// </summary>
  public class ConnectionManager
  {
    public const int CheckInterval = 5000;

    private ConnectionState m_connectionState = (ConnectionState)(-1);
    private ThreadRunner m_runner;

    public event ConnectionStateChangedEventHandler ConnectionStateChanged;

    public ConnectionManager()
    {
      m_runner = new ThreadRunner( new ThreadStart( this.Check ) );
    }

    public ConnectionState ConnectionState
    {
      get { return m_connectionState; }
    }

    public void Start()
    {
      m_runner.Start();
    }

    public void Stop()
    {
      m_runner.Stop();
    }

    private void Check()
    {
      ConnectionState state = NetworkInterface.GetIsNetworkAvailable()
        ? ConnectionState.NetworkAvailable : ConnectionState.NetworkNotAvailable;
      if ( state != m_connectionState )
      {
        m_connectionState = state;
        EventUtils.BroadcastEvent( ConnectionStateChanged, this, new ConnectionStateChangedEventArgs( state ) );
      }
      Thread.Sleep( CheckInterval );
    }
  }

  /// <summary>
  /// Creates the ConnectionManager and starts and stops its checks.
  /// </summary>
  public class ConnectionManagerBuilder
  {
    private ConnectionManager m_connectionManager = new ConnectionManager();

    public ConnectionManager ConnectionManager
    {
      get { return m_connectionManager; }
    }

    public void Start()
    {
      m_connectionManager.Start();
    }

    public void Stop()
    {
      m_connectionManager.Stop();
    }
  }
}
