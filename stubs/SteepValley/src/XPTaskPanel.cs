// Stand-in for SteepValley.Windows.Forms.ThemedControls.XPTaskPanel (third-party XP theming library):
// a scrolling panel painted with a vertical gradient, holding XPTaskBox controls.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SteepValley.Windows.Forms.ThemedControls
{
	public class XPTaskPanel : Panel
	{
		public class PanelThemeFormat
		{
			public Color TopColor = SystemColors.Control;
			public Color BottomColor = SystemColors.Control;
		}

		private PanelThemeFormat m_themeFormat = new PanelThemeFormat();

		public XPTaskPanel()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
		}

		public PanelThemeFormat ThemeFormat
		{
			get { return m_themeFormat; }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
				return;
			using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, m_themeFormat.TopColor, m_themeFormat.BottomColor, LinearGradientMode.Vertical))
				e.Graphics.FillRectangle(brush, ClientRectangle);
		}
	}
}
