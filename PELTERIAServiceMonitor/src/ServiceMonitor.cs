using System;
using System.Diagnostics;
using System.ServiceProcess;
using Norreren.PELTERIA.Shared;

namespace PELTERIAServiceMonitor
{
    /// <summary>
    /// Hosts SyncMonitor as the PELTERIA7ServiceMonitor service; the monitor runs from OnStart on.
    /// </summary>
    public class ServiceMonitor : System.ServiceProcess.ServiceBase
    {
        SyncMonitor syncMonitor;

        public ServiceMonitor()
        {
            this.ServiceName = "PELTERIA7ServiceMonitor";
        }

        static void Main()
        {
            System.ServiceProcess.ServiceBase.Run(new System.ServiceProcess.ServiceBase[] { new ServiceMonitor() });
        }

        protected override void OnStart(string[] args)
        {
            try {
                syncMonitor = new SyncMonitor();
            } catch (Exception ex) {
                GlobalUtils.WriteToApplicationLog("PELTERIAServiceMonitor Start Error: " + ex.Message, EventLogEntryType.Error);
            }
        }
    }
}
