// Stand-in for SteepValley.Windows.Forms.ThemedControls.XPTaskBox (third-party XP theming library):
// a panel with a header band and chevron; a click on the header collapses or expands the body.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SteepValley.Windows.Forms.ThemedControls
{
	public class XPTaskBox : Panel
	{
		public delegate void CollapsedHandler(object sender, EventArgs e);
		public delegate void ExpandedHandler(object sender, EventArgs e);

		public event CollapsedHandler Collapsed;
		public event ExpandedHandler Expanded;

		public class BoxThemeFormat
		{
			public Color BodyColor = SystemColors.Control;
			public Color BodyTextColor = SystemColors.ControlText;
			public Color BorderColor = Color.White;
			public Color HeaderTextColor = SystemColors.ControlText;
			public Color HeaderTextHighlightColor = SystemColors.HotTrack;
			public Color LeftHeaderColor = Color.White;
			public Color RightHeaderColor = SystemColors.Control;
			public Font BodyFont = SystemFonts.DefaultFont;
			public Font HeaderFont = SystemFonts.DefaultFont;
			public Bitmap ChevronDown;
			public Bitmap ChevronDownHighlight;
			public Bitmap ChevronUp;
			public Bitmap ChevronUpHighlight;
		}

		private const int HeaderHeight = 25;
		private BoxThemeFormat m_themeFormat = new BoxThemeFormat();
		private string m_headerText = "";
		private bool m_isExpanded = true;
		private int m_expandedHeight;
		private bool m_hot;

		public XPTaskBox()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
		}

		public BoxThemeFormat ThemeFormat
		{
			get { return m_themeFormat; }
		}

		public string HeaderText
		{
			get { return m_headerText; }
			set { m_headerText = value; Invalidate(); }
		}

		public bool IsExpanded
		{
			get { return m_isExpanded; }
		}

		public void Collapse()
		{
			if (!m_isExpanded)
				return;
			m_expandedHeight = Height;
			m_isExpanded = false;
			foreach (Control c in Controls)
				c.Visible = false;
			Height = HeaderHeight;
			if (Collapsed != null)
				Collapsed(this, EventArgs.Empty);
		}

		public void Expand()
		{
			if (m_isExpanded)
				return;
			m_isExpanded = true;
			Height = m_expandedHeight;
			foreach (Control c in Controls)
				c.Visible = true;
			if (Expanded != null)
				Expanded(this, EventArgs.Empty);
		}

		public override Rectangle DisplayRectangle
		{
			get
			{
				// While collapsed, the hidden controls keep the expanded layout: Mono measures and
				// moves anchored controls against this rectangle, visible or not.
				Rectangle rect = base.DisplayRectangle;
				if (!m_isExpanded)
					rect.Height += m_expandedHeight - Height;
				return rect;
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (!m_isExpanded)
				e.Control.Visible = false;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			bool hot = e.Y < HeaderHeight;
			if (hot != m_hot) { m_hot = hot; Invalidate(new Rectangle(0, 0, Width, HeaderHeight)); }
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (m_hot) { m_hot = false; Invalidate(new Rectangle(0, 0, Width, HeaderHeight)); }
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left && e.Y < HeaderHeight)
			{
				if (m_isExpanded) Collapse(); else Expand();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			Rectangle body = new Rectangle(0, HeaderHeight, Width - 1, Height - HeaderHeight - 1);
			if (m_isExpanded && body.Height > 0)
			{
				using (SolidBrush brush = new SolidBrush(m_themeFormat.BodyColor))
					e.Graphics.FillRectangle(brush, body);
				using (Pen pen = new Pen(m_themeFormat.BorderColor))
					e.Graphics.DrawRectangle(pen, body);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle header = new Rectangle(0, 0, Width, HeaderHeight);
			using (System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(header, m_themeFormat.LeftHeaderColor, m_themeFormat.RightHeaderColor, System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
				e.Graphics.FillRectangle(brush, header);
			Color textColor = m_hot ? m_themeFormat.HeaderTextHighlightColor : m_themeFormat.HeaderTextColor;
			TextRenderer.DrawText(e.Graphics, m_headerText, m_themeFormat.HeaderFont, new Rectangle(6, 0, Width - 30, HeaderHeight), textColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			Bitmap chevron = m_isExpanded ? (m_hot ? m_themeFormat.ChevronUpHighlight : m_themeFormat.ChevronUp)
				: (m_hot ? m_themeFormat.ChevronDownHighlight : m_themeFormat.ChevronDown);
			if (chevron != null)
				e.Graphics.DrawImage(chevron, Width - chevron.Width - 4, (HeaderHeight - chevron.Height) / 2, chevron.Width, chevron.Height);
		}
	}
}
