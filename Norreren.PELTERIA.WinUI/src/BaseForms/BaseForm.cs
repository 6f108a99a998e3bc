using System;
using System.Windows.Forms;

using Norreren.PELTERIA.Shared;

namespace Norreren.PELTERIA.WinUI.BaseForms
{
	/// <summary>
	/// Base of every console window: Load runs the virtual OnForm_Load, the title carries the
	/// application name, and ttTooltip exists before the derived designer code runs.
	/// </summary>
	public class BaseForm : Form
	{
		protected ToolTip ttTooltip;
		private string m_baseTitle;

		public BaseForm()
		{
			ttTooltip = new ToolTip();
			this.Load += new EventHandler(OnForm_Load);
		}

		/// <summary>
		/// Called on Load (and directly, with null arguments, when the main window reloads).
		/// </summary>
		protected virtual void OnForm_Load(object sender, EventArgs e)
		{
			SetFormTitle();
		}

		/// <summary>
		/// "Form text - application name", or the application name alone when the form has no
		/// text of its own.
		/// </summary>
		protected void SetFormTitle()
		{
			string appName = GlobalUtils.GetPELTERIAApplicationName();
			if (m_baseTitle == null || Text != m_baseTitle)
			{
				if (Text == null || Text.Trim().Length == 0 || Text == appName)
					Text = appName;
				else if (!Text.EndsWith(" - " + appName))
					Text = Text + " - " + appName;
				m_baseTitle = Text;
			}
		}
	}
}
