/*
 * Runs the Actions watchdog: a System.Timers.Timer that calls Actions.CheckConnection on each
 * interval and keeps ticking only while that call returns true.
 */
using System;
using System.Windows.Forms;
using System.Timers;
using System.Threading;

namespace Norreren.PELTERIA.CommunicationManager
{
	public class CheckConnectionTimer
    {
        private System.Timers.Timer timer;

		//==========================================================
		// PRIVATE VARIABLES
		//==========================================================

		private Actions m_actions;

		//==========================================================
		// CONSTRUCTORS
		//==========================================================

		public CheckConnectionTimer()
		{
		}

        public CheckConnectionTimer(double waitTime, Actions actions)
        {
			m_actions = actions;

            // The interval is in milliseconds. With no SynchronizingObject set, Elapsed is raised
            // on a thread-pool thread, not the UI thread.
            timer = new System.Timers.Timer(waitTime);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed); 
        }

		//==========================================================
		// PUBLIC METHODS
		//==========================================================

        public void Start()
        {
            timer.Start();    
        }

        public void Stop()
        {
            timer.Stop();    
        }

		//==========================================================
		// PRIVATE METHODS
		//==========================================================

        private void timer_Elapsed(object sender, ElapsedEventArgs ea)
        {
            try
            {
                // Disabled before the check so a slow CheckConnection cannot overlap the next
                // tick. It is re-enabled only on true, so a false result or an exception leaves
                // the timer stopped until Start is called again.
                timer.Enabled = false;

				if (m_actions.CheckConnection())
				{
					timer.Enabled = true;
				}
            }
            catch (Exception ex)
            {
				string message = ex.Message;
            }
        }

    }

}
