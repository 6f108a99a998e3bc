using System;
using System.Diagnostics;
using System.ServiceProcess;
using Norreren.PELTERIA.SyncEngine;
using Norreren.PELTERIA.Shared;

namespace PELTERIAService
{
    /// <summary>
    /// ServiceManager reference...
    /// https://www.ibm.com/developerworks/community/blogs/89b56904-9a84-40c4-a2ec-234f1950d175/entry/dotnet_service_shutdown_event_starts_on_log_off_when_running_under_os_7_and_firstly_uses_the_63469
    /// https://msdn.microsoft.com/en-us/library/system.serviceprocess.servicebase.onsessionchange.aspx
    /// Windows Vista and later, services that are started during logon are not shut down when the service's interactive sessions are closed. 
    /// All sessions, including services started during logon, are shut down after a computer is shut down. 
    /// This allows scheduled maintenance tasks to run at logon.
    /// To shut down a service immediately, use the Stop method.
    /// </summary>
    public class SyncEngineService : System.ServiceProcess.ServiceBase
    {

        /// <summary>
        /// Assigned only in OnStart and released in OnStop or Dispose.
        /// </summary>
        SyncInitializer syncInitializer;

        public SyncEngineService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The main entry point for the process
        /// </summary>
        static void Main()
        {
            System.ServiceProcess.ServiceBase[] ServicesToRun;

            // More than one user Service may run within the same process. To add
            // another service to this process, change the following line to
            // create a second service object.
            ServicesToRun = new System.ServiceProcess.ServiceBase[] { new SyncEngineService() };

            // Blocks until every service in the array has stopped.
            System.ServiceProcess.ServiceBase.Run(ServicesToRun);
            // The message queue client keeps threads that would hold the process open; ended once mono-service,
            // after Main returns, has removed its lock file.
            new System.Threading.Thread(() => { System.Threading.Thread.Sleep(1000); Environment.Exit(0); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "PELTERIA7Service";
        }
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Logged whether or not disposing is true, so both dispose paths leave a start and end
            // entry.
            GlobalUtils.WriteToApplicationLog("PELTERIAService - dispose start", EventLogEntryType.Information);
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Null when startup failed or when Dispose already ran.
                if (syncInitializer != null)
                {
                    syncInitializer.Dispose();
                    // Cleared so a repeated Dispose call does not dispose the engine twice.
                    syncInitializer = null;
                }

            }

            base.Dispose(disposing);
            System.GC.Collect();
            GlobalUtils.WriteToApplicationLog("PELTERIAService - dispose end", EventLogEntryType.Information);
        }

        /// <summary>
        /// Set things in motion so your service can do its work.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try {
                // Any exception is caught so the service still reports a successful start;
                // syncInitializer then stays null and the failure appears only in the event log.
                syncInitializer = new SyncInitializer();
            } catch (Exception ex) {
                GlobalUtils.WriteToApplicationLog("PELTERIAService Start Error: " + ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Stop this service.
        /// </summary>
        protected override void OnStop()
        {
            // The engine is shut down here; OnStart creates a new one on the next start.
            if (syncInitializer != null)
            {
                syncInitializer.Dispose();
                syncInitializer = null;
            }
            System.GC.Collect();
        }
    }
}
