/*
 * Animates a status bar panel's icon by swapping between two icons every 300 ms, and restores the
 * default icon when stopped. The System.Timers.Timer raises Elapsed on a pool thread, so each tick
 * re-posts itself to the status bar's UI thread before touching the panel. isStarted blocks
 * repeated starts and drops ticks that arrive after a stop.
 */
using System;
using System.Timers;

using System.Drawing;
using System.Windows.Forms;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.WinUI {
	public class SyncingIcon {
		#region SyncingIcon Fields

		private Icon pelteriaAppIcon;
		private Icon animateIcon1;
		private Icon animateIcon2;

		private Icon currentIcon;

		private StatusBarPanel m_statusBarPanel;
		
		private System.Timers.Timer animateTimer; 

		private bool isStarted;

		#endregion SyncingIcon Fields

		#region SyncingIcon Methods
		#region Constructor
		public SyncingIcon(StatusBarPanel statusBarPanel) {
			LoadIcons();
			
			animateTimer = new System.Timers.Timer(300);
			animateTimer.Elapsed += new ElapsedEventHandler(onAnimateTimerElapsed);

			m_statusBarPanel = statusBarPanel;
			m_statusBarPanel.Icon = pelteriaAppIcon;
		}

		#endregion Constructor
		
		#region Public Methods
		public void StartAnimation() {
			// A repeated start while already running neither restarts the timer nor resets the
			// frame.
			if (!isStarted) {
				currentIcon = animateIcon1;

				animateTimer.Start();
				isStarted = true;
			}
		}

		public void StopAnimation() {
			animateTimer.Stop();
			m_statusBarPanel.Icon = pelteriaAppIcon;
			isStarted = false;
		}
		#endregion Public Methods

		#region Private Methods
		private void LoadIcons() {
			pelteriaAppIcon = ResourceMgr.getResourceIcon("DefaultTrayIcon");
			animateIcon1 = ResourceMgr.getResourceIcon("AnimateTrayIcon1");
			animateIcon2 = ResourceMgr.getResourceIcon("AnimateTrayIcon2");
		}

		private void onAnimateTimerElapsed(object sender, ElapsedEventArgs e) {
			try {
				StatusBar parent = m_statusBarPanel.Parent;
				// BeginInvoke queues this same handler on the UI thread and returns at once. If
				// the panel has no parent yet, the icon is set directly on the timer thread.
				if (parent != null && parent.InvokeRequired) {
					parent.BeginInvoke(new ElapsedEventHandler(onAnimateTimerElapsed), new object[] { sender, e });
					return;
				}
				// A tick queued before StopAnimation would otherwise overwrite the default icon
				// that StopAnimation just restored.
				if (!isStarted) {
					return;
				}

				if (currentIcon == animateIcon1) {
					currentIcon = animateIcon2;
				}
				else {
					currentIcon = animateIcon1;
				}

				m_statusBarPanel.Icon = currentIcon;
			}
			catch (Exception) {}
		}
		#endregion Private Methods
		#endregion (SyncingIcon) Methods
	}
}
