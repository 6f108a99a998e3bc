using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Norreren.CommandManagement
{
	/// <summary>
	/// The UI elements bound to one command. Adding an element hooks its click so that it runs
	/// the command; a toolbar button is reached through its toolbar's ButtonClick.
	/// </summary>
	public class CommandInstanceList : CollectionBase
	{
		private Command m_command;

		internal CommandInstanceList(Command command)
		{
			m_command = command;
		}

		public void Add(object instance)
		{
			List.Add(instance);
		}

		public void Add(object[] instances)
		{
			foreach (object instance in instances)
				Add(instance);
		}

		public object this[int index]
		{
			get { return List[index]; }
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (value is ToolBarButton)
			{
				ToolBar toolBar = ((ToolBarButton)value).Parent;
				if (toolBar != null)
					toolBar.ButtonClick += new ToolBarButtonClickEventHandler(OnToolBarButtonClick);
			}
			else if (value is MenuItem)
				((MenuItem)value).Click += new EventHandler(OnInstanceClick);
			else if (value is Control)
				((Control)value).Click += new EventHandler(OnInstanceClick);
			else if (value is ToolStripItem)
				((ToolStripItem)value).Click += new EventHandler(OnInstanceClick);

			if (value is Component)
				((Component)value).Disposed += new EventHandler(OnInstanceDisposed);
		}

		private void OnInstanceClick(object sender, EventArgs e)
		{
			m_command.Execute();
		}

		private void OnToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (List.Contains(e.Button))
				m_command.Execute();
		}

		// once the form that holds the bound elements is gone, its commands need no more updates
		private void OnInstanceDisposed(object sender, EventArgs e)
		{
			if (m_command.Manager != null)
				m_command.Manager.Detach();
		}
	}
}
