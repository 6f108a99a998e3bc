/*
 * Installer component that, after installation, turns on Windows Message Queuing when a setup
 * registry value for it is absent. The constructor attaches handlers to the base installer's
 * AfterInstall and BeforeUninstall events. The after-install handler reads the Windows folder, OS
 * architecture, OS version and product name. It uses these to build a command line for Dism,
 * ocsetup or sysocmgr, runs that tool, and logs any exception instead of letting it escape.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System;
using System.IO;
using System.Diagnostics;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.Forms;

namespace Norreren.MSMQInstaller
{
	/// <summary>
	/// The RunInstaller attribute lets installer hosts find and run this class as part of an
	/// install.
	/// </summary>
	[RunInstaller(true)]
	public class MSMQInstaller : System.Configuration.Install.Installer
	{
		private System.ComponentModel.Container components = null;

		public MSMQInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();

			// Both handlers are attached here, so they run for every install and uninstall that
			// uses this instance.
			AfterInstall += new System.Configuration.Install.InstallEventHandler(this.onMSMQInstallerAfterInstall);
			BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.onMSMQInstallerBeforeUninstall);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Configures MSMQ after the installation, if it is not already present.
		/// </summary>
		/// <param name="sender">the object that sent the notification</param>
		/// <param name="e">install event args</param>
		private void onMSMQInstallerAfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			string nativeDir = System.Environment.GetEnvironmentVariable("windir");
			// Reading the machine-level variable gives the OS architecture even when this process
			// runs as 32-bit, where its own environment would report x86.
			string osArchitechture = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);
			
			int majorVersion = System.Environment.OSVersion.Version.Major;

			string arguments = "";

			try
			{
				// Unattended file names are appended straight onto this value, so the paths are
				// only well formed if it ends in a separator.
				string installDir = GlobalUtils.getInstallDir() as string;
				// When this value is absent (null), the tool is launched; when present, arguments
				// are still built but nothing runs.
				var msmqCoreRegkey = GlobalUtils.getRegistryValue(@"Software\Microsoft\MSMQ\Setup", @"msmq_Core");
				var prodName = GlobalUtils.getLMRegistryValue(@"Software\Microsoft\Windows NT\CurrentVersion", @"ProductName") as string;

                // Major version 6 and above uses the newer feature tools; anything older takes the
                // sysocmgr branch.
                if (majorVersion >= 6)
                {
                    if (prodName == null || prodName == "UNKNOWN" || prodName == "")
                    {
                        arguments = @" MSMQ-Container;MSMQ-Server /unattendfile:""" + installDir + @"MSMQVistaUnattended.xml""";
                    }
                    else if (prodName.Contains("Vista") || prodName.Contains("Windows 7"))
                    {
                        // The settings file is chosen by architecture. For example, "Windows 7
                        // Professional" on AMD64 gets MSMQVista64Unattended.xml, and any other
                        // value such as x86 gets the generic Vista file.
                        if (osArchitechture == "AMD64")
                        {
                            arguments = @" MSMQ-Container;MSMQ-Server /unattendfile:""" + installDir + @"MSMQVista64Unattended.xml""";
                        }
                        else if (osArchitechture == "IA64")
                        {
                            arguments = @" MSMQ-Container;MSMQ-Server /unattendfile:""" + installDir + @"MSMQVistaIA64Unattended.xml""";
                        }
                        else
                        {
                            arguments = @" MSMQ-Container;MSMQ-Server /unattendfile:""" + installDir + @"MSMQVistaUnattended.xml""";
                        }
                    }
                    else if (prodName.Contains("Server 2008"))
                    {
                        if (osArchitechture == "AMD64")
                        {
                            // Server products enable only MSMQ-Server, without MSMQ-Container.
                            arguments = @" MSMQ-Server /unattendfile:""" + installDir + @"MSMQVistaServer64Unattended.xml""";
                        }
                        else if (osArchitechture == "IA64")
                        {
                            arguments = @" MSMQ-Server /unattendfile:""" + installDir + @"MSMQVistaServerIA64Unattended.xml""";
                        }
                        else
                        {
                            arguments = @" MSMQ-Server /unattendfile:""" + installDir + @"MSMQVistaServerUnattended.xml""";
                        }
                    }
                    else if (prodName.Contains("Windows 8") || prodName.Contains("Server 2012") || prodName.Contains("Windows 10") || prodName.Contains("Server 2016"))
                    {
                        // These newer products get Dism arguments, recognised later by their "
                        // /online" prefix.
                        arguments = @" /online /enable-feature /all /featurename:MSMQ-Server";
                    }
                    else if (System.Environment.OSVersion.Version >= new Version(6, 2))
                    {
                        arguments = @" /online /enable-feature /all /featurename:MSMQ-Server";
                    }
                    else
                    {
                        arguments = @" MSMQ-Container;MSMQ-Server /unattendfile:""" + installDir + @"MSMQVistaUnattended.xml""";
                    }
                    
                    if (msmqCoreRegkey == null)
                    {
                        // The tool follows the arguments chosen above, so a null or blank name never
                        // takes the Dism path and falls to ocsetup with the generic Vista settings
                        // file.
                        if (arguments.StartsWith(@" /online"))
                        {
                            string sys32Dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "system32");
                            // A 32-bit process on a 64-bit OS is redirected from system32 to the
                            // 32-bit folder, and the sysnative alias reaches the real system32,
                            // where the 64-bit Dism lives.
                            if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess)
                            {
                                sys32Dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "sysnative");
                            }
                            GlobalUtils.WriteToApplicationLog("Sys32 directory path: " + sys32Dir, EventLogEntryType.Information);

                            Process p = Process.Start(@"""" + sys32Dir + @"\Dism.exe""", arguments);

                            // The progress form is shown after the tool starts and closed only
                            // once it has exited.
                            ProgressForm.DisplayProgressForm("Handheld Contact", LayoutType.NormalProgressBar, "Please wait while MSMQ is being configured. This might take several minutes.", false, "");

                            p.WaitForExit();

                            ProgressForm.CloseForm();
                        }
                        else
                        {
                            Process p = Process.Start(@"""" + nativeDir + @"\system32\ocsetup.exe""", arguments);

                            ProgressForm.DisplayProgressForm("Handheld Contact", LayoutType.NormalProgressBar, "Please wait while MSMQ is being configured. This might take several minutes.", false, "");
                        
                            p.WaitForExit();

                            ProgressForm.CloseForm();
                        }
                    }
                }
				else
				{
					// The /i switch points sysocmgr at the Windows sysoc.inf, and the /u switch
					// points it at MSMQUnattended.txt in the install directory.
					arguments = @"/i:""" + nativeDir + @"\inf\sysoc.inf"" /u:""" + installDir + "MSMQUnattended.txt\"";
					if (msmqCoreRegkey == null)
					{
						// Unlike the other branches, this one does not wait, so the handler
						// returns while sysocmgr may still be running.
						Process process = Process.Start(@"""" + nativeDir + @"\system32\sysocmgr.exe""", arguments);
					}
				}

			}
			catch (Exception cie)
			{
				// The message, inner exception and stack trace are joined into one log entry, and
				// the exception does not propagate out of the handler.
				GlobalUtils.WriteToApplicationLog("onMSMQInstallerAfterInstall: " + cie.Message + cie.InnerException + cie.StackTrace, EventLogEntryType.Error);
			}
		}

		/// <summary>
		/// This runs before uninstall and takes no action, so MSMQ stays configured after removal.
		/// </summary>
		private void onMSMQInstallerBeforeUninstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
		}
	}
}
