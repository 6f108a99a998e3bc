using System;
using System.Collections;
using System.Windows.Forms;

namespace Norreren.CommandManagement
{
	/// <summary>
	/// Holds the commands of one form. While the application is idle it calls every command's
	/// update handler, so the bound UI elements follow the state of the form. Adding a command
	/// never calls its update handler.
	/// </summary>
	public class CommandManager
	{
		private CommandsList m_commands;
		private bool m_attached;

		public CommandManager()
		{
			m_commands = new CommandsList(this);
			Application.Idle += new EventHandler(OnApplicationIdle);
			m_attached = true;
		}

		public CommandsList Commands
		{
			get { return m_commands; }
		}

		/// <summary>
		/// Runs all update handlers now.
		/// </summary>
		public void UpdateCommands()
		{
			foreach (Command cmd in m_commands)
				cmd.ProcessUpdates();
		}

		internal void Detach()
		{
			if (m_attached)
			{
				Application.Idle -= new EventHandler(OnApplicationIdle);
				m_attached = false;
			}
		}

		private void OnApplicationIdle(object sender, EventArgs e)
		{
			UpdateCommands();
		}
	}

	public class CommandsList : CollectionBase
	{
		private CommandManager m_manager;

		internal CommandsList(CommandManager manager)
		{
			m_manager = manager;
		}

		public void Add(Command command)
		{
			command.Manager = m_manager;
			List.Add(command);
		}

		public Command this[int index]
		{
			get { return (Command)List[index]; }
		}

		public Command this[string tag]
		{
			get
			{
				foreach (Command cmd in List)
					if (cmd.Tag == tag)
						return cmd;
				return null;
			}
		}
	}
}
