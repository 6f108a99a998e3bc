/*
 * Runs a sync every 15 minutes (900000 ms) using a System.Timers.Timer whose Elapsed handler first
 * probes connectivity. Each tick creates and starts a ConnectionManagerBuilder, waits for a
 * connection state, then stops the builder. SyncNow is called only when the network is available
 * and no review is in process. The SyncManager is read once, from SyncInitializer's static
 * property, at construction, so a later assignment is not seen.
 */
using System;
using System.Timers;
using Norreren.Logging;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.ConnectionManagement;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.SyncEngine
{
	public class PELTERIASyncTimer : IDisposable
	{
        
		//Member variables
		private System.Timers.Timer syncTimer; 
		private SyncManager syncManager;
		private static ILogger log = LogManager.GetLogger("SyncEngine");

        public bool HasTimerFired;
		public PELTERIASyncTimer()
		{ 
            
			double tickDuration;

			//Sync Interval of 15 minutes
			tickDuration = Convert.ToDouble(900000);

			syncTimer = new System.Timers.Timer(tickDuration);

			// Hook up the Elapsed event for the timer.
			syncTimer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);

			//Get the SyncManager instance from Initializer
			syncManager = SyncInitializer.SyncManager;
		}

		//Start SyncTimer
		public void startSyncTimer()
		{
			//Start watching the Timer
			syncTimer.Start();
			log.Debug("\tTimer started ");
		}

		//Stop SyncTimer
		public void stopSyncTimer()
		{
			//Stop watching the Timer
			syncTimer.Stop();
			log.Debug("\tTimer stopped ");
		}

		//Check timer
		public bool getTimerEnabled()
		{
			return syncTimer.Enabled;
		}

        private ConnectionManagerBuilder m_connectionManagerBuilder;
        /// <summary>
        /// The value -1 marks "state not yet known", and the loop in timer_Elapsed waits until the
        /// connection manager reports another value.
        /// </summary>
        private ConnectionState m_currentState = (ConnectionState)(-1);
		private void timer_Elapsed(object sender, ElapsedEventArgs ea)
		{
            log.Debug("\tTimer fired ");
			//Call syncManager.SyncNow 
			try
			{
                // This is set before the connectivity test, so it stays true even when the test or
                // the sync throws.
                HasTimerFired = true;
                this.m_connectionManagerBuilder = new ConnectionManagerBuilder();
                this.m_connectionManagerBuilder.Start();
                bool spins = true;
                log.Debug("\t\tstart connectivity testing");
                // The loop rereads the state on each pass, with no sleep, until it differs from
                // -1.
                while (spins)
                {
                    this.m_currentState = this.m_connectionManagerBuilder.ConnectionManager.ConnectionState;
                    if (!this.m_currentState.Equals((ConnectionState)(-1)))
                    {
                        spins = false;
                    }
                }
                log.Debug("\t\t/end connectivity testing");
                this.m_connectionManagerBuilder.Stop();
                // Any state other than NetworkAvailable, or a review in process, leads only to the
                // warning below.
                if (this.m_currentState.Equals(ConnectionState.NetworkAvailable) && !this.syncManager.ReviewInProcess)
                {
                    syncManager.SyncNow();
                }
                else
                {
                    log.Warn("Review is in progress or " + ResourceMgr.getResourceString("status.internet.connection.notavailable"));
                }
			}
			catch (Exception ex)
			{
				
				// The exception is logged and swallowed, so the timer, with its default AutoReset,
				// keeps firing on later ticks.
				log.Warn("Timer-elapsed error: " + ex.Message);
			}
		
			
		}

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            // When the finalizer calls this with false, the timer is left alone.
            if (disposing)
            {
                // Dispose managed resources. 
                syncTimer.Dispose();
            }

        }
        // Use C# destructor syntax for finalize code. 
        // This destructor will run only if the Dispose method does not get called. 
        ~PELTERIASyncTimer()
        {
            Dispose(false);
        }

        #endregion
    }
}
