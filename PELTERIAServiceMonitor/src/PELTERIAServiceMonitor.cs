/*
 * Runs a scheduler that restarts the PELTERIA7Service Windows service once a day, plus the
 * installer that registers this monitor as the PELTERIA7ServiceMonitor service. SyncMonitor builds
 * and starts a SyncMonitorTimer as soon as it is constructed. The timer first fires at the next
 * midnight and then every 24 hours, calling back into RestartSyncService each time. That method
 * blocks until the SyncInProcess and ReviewInProcess registry flags both read zero, then stops the
 * service, waits until it has stopped, and starts it again.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.Timers;
using System.Threading;
using System.ServiceProcess;
using System.Collections;
using Norreren.PELTERIA.Shared;
using Microsoft.Win32;
using System.ComponentModel;

namespace PELTERIAServiceMonitor
{
    /// <summary>
    /// Once a day at midnight, restarts PELTERIA7Service after sync and review are idle.
    /// </summary>
    public class SyncMonitor
    {
        /// <summary>
        /// Repeat interval in milliseconds; it must be set before GetInitialWaitTime runs, because
        /// that method subtracts from it.
        /// </summary>
        private double waitTime;
        /// <summary>
        /// Milliseconds from construction time until the next midnight.
        /// </summary>
        private double initialWaitTime;
        private SyncMonitorTimer syncMonitorTimer;

        public SyncMonitor()
        {
            this.syncMonitorTimer = this.CreateSyncMonitorTimer();
            this.syncMonitorTimer.Start();
        }

        /// <summary>
        /// Does nothing if the service is not Running once the idle wait ends. It blocks the
        /// calling timer thread both while waiting for idle flags and while polling the stop, and
        /// any exception is written to the Application event log instead of being rethrown.
        /// </summary>
        public void RestartSyncService()
        {
            ServiceController syncEngineService = null;

            try
            {
                if (IsSyncEngineServiceStoppable())
                {
                    syncEngineService = new ServiceController("PELTERIA7Service");
                    if (syncEngineService != null && syncEngineService.Status.Equals(ServiceControllerStatus.Running))
                    {
                        syncEngineService.Stop();
                    }
                    else
                    {
                        return;
                    }

                    // Polls every 10 seconds with no time limit; Refresh is needed because Status
                    // only holds the value from the last query.
                    while (!syncEngineService.Status.Equals(ServiceControllerStatus.Stopped))
                    {
                        syncEngineService.Refresh();
                        Thread.Sleep(10000);
                    }

                    syncEngineService.Start();
                    syncEngineService.Dispose();
                    syncEngineService = null;
                }
            }
            catch (Exception exc)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAServiceMonitor RestartSyncService Error: " + exc.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Never returns false: it loops every 5 seconds until both flags are zero, so the restart
        /// is deferred for as long as a sync or review stays active.
        /// </summary>
        private bool IsSyncEngineServiceStoppable()
        {
            object syncInProcess = null;

            while (true)
            {
                syncInProcess = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "SyncInProcess");
                object reviewInProcess = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "ReviewInProcess");

                // A null value converts to 0, so an absent flag counts as idle; a value outside
                // the Int16 range throws, which RestartSyncService logs.
                int syncStatus = Convert.ToInt16(syncInProcess);
                int reviewStatus = Convert.ToInt16(reviewInProcess);

                if ((syncStatus == 0) && (reviewStatus == 0))
                {
                    return true;
                }

                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Sets the field and also returns it; the constructor assigns the same instance again.
        /// </summary>
        private SyncMonitorTimer CreateSyncMonitorTimer()
        {
            this.waitTime = (double)86400000;
            this.initialWaitTime = GetInitialWaitTime();
            this.syncMonitorTimer = new SyncMonitorTimer(this.initialWaitTime, this.waitTime, this);

            return this.syncMonitorTimer;
        }

        /// <summary>
        /// Example: at 18:00 the time of day is 64,800,000 ms, so 86,400,000 - 64,800,000 =
        /// 21,600,000 ms, which is six hours until midnight.
        /// </summary>
        private double GetInitialWaitTime()
        {
            double timeDifference = this.waitTime - DateTime.Now.TimeOfDay.TotalMilliseconds;
            return timeDifference;
        }
    }

    /// <summary>
    /// Wraps a System.Timers.Timer so its first interval differs from the later, repeating ones.
    /// </summary>
    public class SyncMonitorTimer
    {
        private System.Timers.Timer timer;
        private SyncMonitor m_syncMonitor;
        private double m_waitTime;
        /// <summary>
        /// Lets the Elapsed handler switch from the midnight offset to the daily interval only
        /// once.
        /// </summary>
        private Boolean isFirstFiring = true;

        public SyncMonitorTimer()
        {
        }
        /// <summary>
        /// The timer is not started here; Start must be called, as SyncMonitor's constructor does.
        /// </summary>
        public SyncMonitorTimer(double initialWaitTime, double waitTime, SyncMonitor syncMonitor)
        {
            m_syncMonitor = syncMonitor;
            m_waitTime = waitTime;
            this.timer = new System.Timers.Timer(initialWaitTime);
            this.timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
        }

        public void Start()
        {
            this.timer.Start();
        }

        public void Stop()
        {
            this.timer.Stop();
        }

        /// <summary>
        /// Runs on a thread-pool thread, since System.Timers.Timer raises Elapsed there. Because
        /// the restart runs before the interval changes, the daily interval is set only after the
        /// first restart attempt returns.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs ea)
        {
            m_syncMonitor.RestartSyncService();

            if (isFirstFiring)
            {
                this.timer.Interval = m_waitTime;
                isFirstFiring = false;
            }
        }
    }
	
    [RunInstaller(true)]
    public class ServiceMonitorInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
        private System.ComponentModel.Container components = null;

        public ServiceMonitorInstaller()
        {
            InitializeComponent();

            // The service is registered as Manual here; the AfterInstall handler later rewrites
            // its Start value to Automatic.
            serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Manual;

            this.AfterInstall += new InstallEventHandler(onServiceInstallerAfterInstall);
            this.BeforeUninstall += new InstallEventHandler(onServiceInstallerBeforeUninstall);
        }

        /// <summary>
        /// Disposes both child installers and the component container before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (serviceProcessInstaller1 != null)
                {
                    serviceProcessInstaller1.Dispose();
                }
                if (serviceInstaller1 != null)
                {
                    serviceInstaller1.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Failures are logged to the Application event log and rethrown.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                base.Install(stateSaver);
            }
            catch (Exception exc)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAServiceMonitor Install Error: " + exc.Message, EventLogEntryType.Error);
                throw;
            }
        }

        /// <summary>
        /// Unlike Install, a failure here is logged and not rethrown, so the uninstall continues.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                base.Uninstall(savedState);
            }
            catch (Exception exc)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAServiceMonitor Uninstall Error: " + exc.Message, EventLogEntryType.Error);
            }
        }

        private void InitializeComponent()
        {
			this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

			this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;

			this.serviceInstaller1.ServiceName = "PELTERIA7ServiceMonitor";
			this.serviceInstaller1.DisplayName = "PELTERIA7ServiceMonitor";
			
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }

        /// <summary>
        /// Only the service's own key is opened writable; the parent keys are opened read-only,
        /// which is enough to reach it.
        /// </summary>
        private void setNewServiceProperties(
            string serviceName,
            string imagePath,
            string description,
			int startMode)
        {
            RegistryKey regKeyLocalMachine = Registry.LocalMachine;
            RegistryKey regKeySystem = regKeyLocalMachine.OpenSubKey("System");
            RegistryKey regKeyCurrentControlSet = regKeySystem.OpenSubKey("CurrentControlSet");
            RegistryKey regKeyservices = regKeyCurrentControlSet.OpenSubKey("Services");
            RegistryKey regkeyServiceName = regKeyservices.OpenSubKey(serviceName, true);

            regkeyServiceName.SetValue("Description", description);
            regkeyServiceName.SetValue("Start", startMode);
            regkeyServiceName.SetValue("ImagePath", imagePath);
            regkeyServiceName.Close();
        }

        private void onServiceInstallerAfterInstall(object sender, InstallEventArgs e)
        {
            try
            {
                // Reads back the ImagePath that the base install wrote, so that writing it again
                // leaves it unchanged.
                string targetPath = (string)GlobalUtils.getRegistryValue(@"SYSTEM\CurrentControlSet\Services\" + @"PELTERIA7ServiceMonitor", "ImagePath");

                // Also sets the description shown in the service manager and changes the start
                // mode from the Manual value set by the constructor.
                setNewServiceProperties("PELTERIA7ServiceMonitor", targetPath, "Monitor syncing Act! data with Handheld Contact", (int)System.ServiceProcess.ServiceStartMode.Automatic);

                ServiceController monitorService = new ServiceController("PELTERIA7ServiceMonitor");
                // Starts the monitor right away only if it is Stopped, so there is no need to wait
                // for a reboot.
                if (monitorService != null && monitorService.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    monitorService.Start();
                }
            }
            catch (Exception exc)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAServiceMonitor AfterInstall Error: " + exc.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Stops a running monitor before its registration is removed. Errors are only logged, so
        /// the uninstall is not blocked.
        /// </summary>
        private void onServiceInstallerBeforeUninstall(object sender, InstallEventArgs e)
        {
            try
            {
                ServiceController syncMonitorService = new ServiceController("PELTERIA7ServiceMonitor");
                if (syncMonitorService != null && syncMonitorService.Status.Equals(ServiceControllerStatus.Running))
                {
                    syncMonitorService.Stop();
                }
            }
            catch (Exception exc)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAServiceMonitor BeforeUninstall Error: " + exc.Message, EventLogEntryType.Error);
            }
        }
    }
}
