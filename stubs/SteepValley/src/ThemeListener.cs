// Stand-in for SteepValley.Windows.Forms.ThemeListener (third-party XP theming library):
// repaints the watched control when the system colours or theme settings change.
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SteepValley.Windows.Forms
{
	public class ThemeListener
	{
		private Control m_control;

		public ThemeListener(Control control)
		{
			m_control = control;
			SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
			m_control.Disposed += new EventHandler(OnControlDisposed);
		}

		private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			if (!m_control.IsDisposed)
				m_control.Invalidate(true);
		}

		private void OnControlDisposed(object sender, EventArgs e)
		{
			SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}
	}
}
