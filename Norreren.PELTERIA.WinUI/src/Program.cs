using System;
using System.Windows.Forms;

using Norreren.Logging;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.Forms;

namespace Norreren.PELTERIA.WinUI
{
	/// <summary>
	/// Starts the admin console: the controller loads settings.pelteria of the install directory
	/// (ConfigurationMgr.GetConfiguration) and the main window runs with it.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			LogManager.GetInstance().ConfigureLogging(GlobalUtils.GetLoggerConfigFilePath());
			Application.EnableVisualStyles();
			Application.Run(new MainForm(new MainController()));
			// the message queue client keeps threads that would hold the process open
			Environment.Exit(0);
		}
	}
}
