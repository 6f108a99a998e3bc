using System;
using System.Windows.Forms;

namespace Norreren.CommandManagement
{
	/// <summary>
	/// A named action bound to any number of UI elements (menu items, toolbar buttons, buttons,
	/// check boxes, radio buttons). A click on any of them runs the execute handler; the update
	/// handler is called by the owning CommandManager when the application is idle and decides
	/// whether the command is enabled.
	/// </summary>
	public class Command
	{
		public delegate void ExecuteHandler(Command cmd);
		public delegate void UpdateHandler(Command cmd);

		private string m_tag;
		private bool m_enabled = true;
		private ExecuteHandler m_executeHandler;
		private UpdateHandler m_updateHandler;
		private CommandInstanceList m_commandInstances;
		internal CommandManager Manager;

		public Command(string tag, ExecuteHandler executeHandler, UpdateHandler updateHandler)
		{
			m_tag = tag;
			m_executeHandler = executeHandler;
			m_updateHandler = updateHandler;
			m_commandInstances = new CommandInstanceList(this);
		}

		public string Tag
		{
			get { return m_tag; }
		}

		/// <summary>
		/// Setting it enables or disables every bound UI element at once.
		/// </summary>
		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				foreach (object instance in m_commandInstances)
					SetInstanceEnabled(instance, value);
			}
		}

		public CommandInstanceList CommandInstances
		{
			get { return m_commandInstances; }
		}

		public void Execute()
		{
			if (m_executeHandler != null)
				m_executeHandler(this);
		}

		internal void ProcessUpdates()
		{
			if (m_updateHandler != null)
				m_updateHandler(this);
		}

		private static void SetInstanceEnabled(object instance, bool enabled)
		{
			if (instance is Control)
			{
				if (((Control)instance).Enabled != enabled) ((Control)instance).Enabled = enabled;
			}
			else if (instance is MenuItem)
			{
				if (((MenuItem)instance).Enabled != enabled) ((MenuItem)instance).Enabled = enabled;
			}
			else if (instance is ToolBarButton)
			{
				if (((ToolBarButton)instance).Enabled != enabled) ((ToolBarButton)instance).Enabled = enabled;
			}
			else if (instance is ToolStripItem)
			{
				if (((ToolStripItem)instance).Enabled != enabled) ((ToolStripItem)instance).Enabled = enabled;
			}
		}
	}
}
