using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norreren.ControlLib
{
	/// <summary>
	/// A flat progress bar with a caption; the percentage is drawn after the bar (Outside) or as
	/// the part left over (InvertedPercentage).
	/// </summary>
	public class SolidProgressBar : Control
	{
		public enum PercentageDrawingMode
		{
			None,
			Outside,
			InvertedPercentage
		}

		private Color m_drawingColor = Color.Green;
		private int m_maximum = 100;
		private int m_minimum;
		private int m_step = 1;
		private int m_value;
		private PercentageDrawingMode m_percentageMode = PercentageDrawingMode.Outside;

		public SolidProgressBar()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
		}

		public Color DrawingColor { get { return m_drawingColor; } set { m_drawingColor = value; Invalidate(); } }
		public int Maximum { get { return m_maximum; } set { m_maximum = value; Invalidate(); } }
		public int Minimum { get { return m_minimum; } set { m_minimum = value; Invalidate(); } }
		public int Step { get { return m_step; } set { m_step = value; } }
		public int Value { get { return m_value; } set { m_value = value; Invalidate(); } }
		public PercentageDrawingMode PercentageMode { get { return m_percentageMode; } set { m_percentageMode = value; Invalidate(); } }

		/// <summary>
		/// Shows value out of max (the bar is clipped at full) with the given caption.
		/// </summary>
		public void Update(float value, float max, string text)
		{
			m_minimum = 0;
			m_maximum = max > 0 ? (int)max : 1;
			m_value = (int)Math.Min(value, m_maximum);
			Text = text;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int range = Math.Max(1, m_maximum - m_minimum);
			float fraction = Math.Max(0, Math.Min(1, (float)(m_value - m_minimum) / range));
			int barHeight = Math.Max(1, Height / 2);
			Rectangle frame = new Rectangle(0, 0, Width - 1, barHeight);
			using (SolidBrush brush = new SolidBrush(m_drawingColor))
				e.Graphics.FillRectangle(brush, 1, 1, (int)((Width - 2) * fraction), barHeight - 1);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);
			string caption = Text;
			if (m_percentageMode == PercentageDrawingMode.InvertedPercentage)
				caption = String.Format("{0} ({1}%)", Text, (int)((1 - fraction) * 100)).Trim();
			else if (m_percentageMode == PercentageDrawingMode.Outside)
				caption = String.Format("{0} ({1}%)", Text, (int)(fraction * 100)).Trim();
			TextRenderer.DrawText(e.Graphics, caption, Font, new Rectangle(0, barHeight, Width, Height - barHeight), ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
		}
	}
}
