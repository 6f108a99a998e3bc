/*
 * Installs the PELTERIA7Service Windows service to run as LocalSystem, then adjusts it through
 * install events and overrides. After installation the service's registry key is rewritten,
 * service control manager failure actions are set (two restarts 20 seconds apart, then nothing),
 * and the service is started. Before uninstall the service is stopped if it is running. Install
 * and Uninstall log errors to the application event log and do not rethrow them, and so do both
 * event handlers.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Collections;
using Microsoft.Win32;
using Norreren.PELTERIA.Shared;

namespace PELTERIAService
{
    /// <summary>
    /// RunInstaller(true) is what lets installer tools find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class ServiceInstaller : Installer
    {
        /// <summary>
        /// Both child installers are added to Installers in InitializeComponent and run as part of
        /// base.Install and base.Uninstall.
        /// </summary>
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// InitializeComponent must run first, because serviceInstaller1 is only created there and
        /// setting StartType before it would throw a NullReferenceException.
        /// </summary>
        public ServiceInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();

            // Set the Startup Method to Manual
            serviceInstaller1.StartType = ServiceStartMode.Manual;

            // Add Custom Methods to Installer Process
            base.AfterInstall += new InstallEventHandler(onServiceInstallerAfterInstall);
            // AfterInstall is raised from inside base.Install, and BeforeUninstall from inside
            // base.Uninstall, so both handlers run during the overrides below.
            base.BeforeUninstall += new InstallEventHandler(onServiceInstallerBeforeUninstall);
        }

        #region "Component Designer generated code"
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Child components are only disposed on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                if(components != null)
                    components.Dispose();

                if(serviceProcessInstaller1 != null)
                    serviceProcessInstaller1.Dispose();

                if(serviceInstaller1 != null)
                    serviceInstaller1.Dispose();
            }
            
            base.Dispose( disposing );
        }                

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.ServiceName = "PELTERIA7Service";
            this.serviceInstaller1.DisplayName = "PELTERIA7Service";
            // 
            // ServiceInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }
        #endregion
        #endregion

        #region "Service properties"
        /// <summary>
        /// Only the service's own key is opened writable. If that key does not exist, OpenSubKey
        /// returns null and the first SetValue throws, which reaches the AfterInstall handler's
        /// catch.
        /// </summary>
        private void setNewServiceProperties(string serviceName, string imagePath, string description, int startMode)
        {
            // set up registry key to hold the new configuration info
            RegistryKey RK = Registry.LocalMachine.OpenSubKey("System");
            RegistryKey RK_CurrentControlSet = RK.OpenSubKey("CurrentControlSet");
            RegistryKey RK_Services = RK_CurrentControlSet.OpenSubKey("Services");
            RegistryKey RK_OurService = RK_Services.OpenSubKey(serviceName, true);

            // make new service key setup
            RK_OurService.SetValue("Description", description);
            // The installer passes 2 here, the registry Start value for automatic start, which
            // replaces the Manual start type set in the constructor.
            RK_OurService.SetValue("Start", startMode);
            // The value written is the one the caller read back, so ImagePath keeps its current
            // unquoted form.
            RK_OurService.SetValue("ImagePath", imagePath);

            // The failure actions go through the service control manager, not the registry key.
            // They apply only to "PELTERIA7Service", whatever serviceName is passed in.
            setFailureActions();

            RK_OurService.Close();
        }
        /// <summary>
        /// Opens the service control manager, locks its database, opens the service and then
        /// applies failure actions with ChangeServiceConfig2A. A failed step is logged, but the
        /// remaining steps still run with whatever handle value came back.
        /// </summary>
        private void setFailureActions()
        {
            // A value of 0 means the handle or lock was never obtained, and the finally block uses
            // that to decide what to release.
            int SCMHandle = 0;
            int ServHandle = 0;
            int SCMlock = 0;
            bool Success;
            bool Set2Success;

            ModulAPI.SERVICE_FAILURE_ACTIONS ServiceStruct;
            ModulAPI.SC_ACTION [] Actions = new ModulAPI.SC_ACTION[3];

            IntPtr pActions = new IntPtr();

            try
            {
                SCMHandle = ModulAPI.OpenSCManagerA(null, null, ModulAPI.ServiceControlManagerType.SC_MANAGER_ALL_ACCESS);
                if (SCMHandle < 1) GlobalUtils.WriteToApplicationLog("Unable to open the Services Manager.", System.Diagnostics.EventLogEntryType.Error);
                SCMlock = ModulAPI.LockServiceDatabase(SCMHandle);
                if (SCMlock < 1) GlobalUtils.WriteToApplicationLog("Unable to lock the Services Manager.", System.Diagnostics.EventLogEntryType.Error);

                // after locking the SCM open the service and set the actions
                ServHandle = ModulAPI.OpenServiceA(SCMHandle, "PELTERIA7Service", ModulAPI.ACCESS_TYPE.SERVICE_ALL_ACCESS);
                if (ServHandle < 1) GlobalUtils.WriteToApplicationLog("Unable to open the Service for modification.", System.Diagnostics.EventLogEntryType.Error);
                // Every setting passed is either a no-change value or null, so this call alters no
                // configuration, and a false result is only logged.
                Success = ModulAPI.ChangeServiceConfigA(
                  ServHandle,
                  ModulAPI.ServiceType.SERVICE_NO_CHANGE,
                  -1, -1, null, null, 0, null, null, null, null);
                if (Success == false) GlobalUtils.WriteToApplicationLog("Unable to change the Service settings.", System.Diagnostics.EventLogEntryType.Error);

                // After 600 seconds without a failure the failure count resets, so the next
                // failure starts again at Actions[0].
                ServiceStruct.dwResetPeriod = 600; //10 minutes
                // Windows shows this message only for reboot actions, and none of the three
                // actions here is a reboot.
                ServiceStruct.lpRebootMsg = "Service failed! Restarting...";
                ServiceStruct.lpCommand = "";
                Actions[0].Delay = 20000; //restart after 20 seconds
                Actions[0].SCActionType = ModulAPI.SC_ACTION_TYPE.SC_ACTION_RESTART;
                Actions[1].Delay = 20000; //restart after 20 seconds
                Actions[1].SCActionType = ModulAPI.SC_ACTION_TYPE.SC_ACTION_RESTART;
                // For SC_ACTION_NONE the delay is not used, so a third failure inside the reset
                // period leaves the service stopped.
                Actions[2].Delay = 20000; //no action on third failure
                Actions[2].SCActionType = ModulAPI.SC_ACTION_TYPE.SC_ACTION_NONE;

                // This count tells the service control manager how many SC_ACTION entries to read
                // at lpsaActions, here 3.
                ServiceStruct.cActions = Actions.Length;

                // allocate unmanaged memory for the SC_ACTIONs so we can copy them there
                pActions = Marshal.AllocHGlobal(Marshal.SizeOf(Actions[0]) * 3);
                // The structs are copied into the unmanaged block because ServiceStruct carries
                // only a raw address to them.
                ModulAPI.CopyMemory(pActions, Actions, Marshal.SizeOf(Actions[0]) * 3);
                ServiceStruct.lpsaActions = pActions.ToInt32();

                // pActions must stay allocated until this call returns, which is why it is only
                // freed in the finally block.
                Set2Success = ModulAPI.ChangeServiceConfig2A(ServHandle, ModulAPI.InfoLevel.SERVICE_CONFIG_FAILURE_ACTIONS, ref ServiceStruct);
                if (Set2Success == false) GlobalUtils.WriteToApplicationLog("Unable to set the Service Failure Actions.", System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception Ex)
            {
                 GlobalUtils.WriteToApplicationLog("Error set FailureActions: " + Ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {
                // pActions starts as IntPtr.Zero, and FreeHGlobal does nothing for zero, so this
                // line is harmless if allocation never happened.
                Marshal.FreeHGlobal(pActions);
                if (ServHandle > 0) ModulAPI.CloseServiceHandle(ServHandle);
                // The database lock is released before the manager handle it was taken through is
                // closed.
                if (SCMlock > 0) ModulAPI.UnlockServiceDatabase(SCMlock);
                if (SCMHandle != 0) ModulAPI.CloseServiceHandle(SCMHandle);
            }
            
        }
        #endregion

        #region "Service events"
        private void onServiceInstallerAfterInstall(object sender, InstallEventArgs e)
        {
            try
            {
                // This reads the ImagePath that the child ServiceInstaller wrote during
                // base.Install.
                string imagePath = (string)GlobalUtils.getRegistryValue("SYSTEM\\CurrentControlSet\\Services\\PELTERIA7Service", "ImagePath");
                GlobalUtils.WriteToApplicationLog("onServiceInstallerAfterInstall imagePath:" + imagePath, System.Diagnostics.EventLogEntryType.Information);
                //put quotes around imagePath
                string newimagePath = "\"" + imagePath + "\""; 
                GlobalUtils.WriteToApplicationLog("onServiceInstallerAfterInstall newimagePath:" + newimagePath, System.Diagnostics.EventLogEntryType.Information);
                //set service properties
                setNewServiceProperties("PELTERIA7Service", imagePath, "Syncs Act! data with Handheld Contact", 2);

                //Start Service
                startService("PELTERIA7Service");
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAService AfterInstall Error: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The AfterInstall handler has already tried to start the service inside base.Install, so
        /// the second startService only starts it if it is still Stopped.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                base.Install(stateSaver);

                //Start Service
                startService("PELTERIA7Service");
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAService Install Error: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The BeforeUninstall handler runs inside base.Uninstall, so the service is stopped before
        /// the child installers remove it.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                base.Uninstall(savedState);
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAService Uninstall Error: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        private void onServiceInstallerBeforeUninstall(object sender, InstallEventArgs e)
        {
            try
            {
                // Reading Status throws if the service is not installed, and the catch below logs
                // that.
                ServiceController SC = new ServiceController("PELTERIA7Service");
                if (SC != null)
                    if (SC.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Running))
                        SC.Stop();
            }
            catch (Exception ex)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIAService BeforeUninstall Error: " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Start is requested only from the Stopped state and is not waited on. Exceptions from
        /// Status or Start go up to the caller's catch block.
        /// </summary>
        private void startService(string serviceName)
        {
            ServiceController SC = new ServiceController(serviceName);
            if (SC == null)
            {
                GlobalUtils.WriteToApplicationLog("PELTERIA7Service is null.", System.Diagnostics.EventLogEntryType.Error);
            }
            GlobalUtils.WriteToApplicationLog("PELTERIA7Service status " + SC.Status.ToString(), System.Diagnostics.EventLogEntryType.Information);
            if (SC != null)
                if (SC.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Stopped))
                    SC.Start();
        }
        #endregion
    }
}
