/*
 * Builds a borderless, topmost form kept out of the taskbar that ends itself ten seconds after it
 * is constructed, reporting Yes as its dialog result.
 */
using System;
using System.Windows.Forms;

namespace Norreren.PELTERIA.Shared
{
    public class auxForm : Form
    {
        protected Timer timer = new Timer();

        public auxForm()
        {
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            // Showing and then hiding the form while it is minimized creates the window once
            // without leaving it on screen.
            this.Show();
            this.Hide();
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ControlBox = false;

            timer.Enabled = true;
            timer.Tick += new EventHandler(OnTimer);
            timer.Interval = 10000; //10s
            timer.Start();
        }

        protected void OnTimer(object obj, EventArgs ea)
        {
            // A caller that opened the form with ShowDialog gets Yes when the timer ends it.
            this.DialogResult = DialogResult.Yes;
            this.Dispose();
        }
    }
}
