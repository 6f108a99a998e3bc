// Stand-in for SteepValley.Windows.Forms.XPTextBoxProvider (third-party XP theming library):
// an extender that draws a coloured one-pixel border around borderless text boxes.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SteepValley.Windows.Forms
{
	public class XPTextBoxProvider : Component
	{
		private Hashtable m_borderColors = new Hashtable();
		private Hashtable m_render = new Hashtable();

		public XPTextBoxProvider(IContainer container)
		{
			container.Add(this);
		}

		public void SetBorderColor(TextBox textBox, Color color)
		{
			m_borderColors[textBox] = color;
			textBox.Invalidate();
		}

		public void SetRenderTextbox(TextBox textBox, bool render)
		{
			bool was = m_render.ContainsKey(textBox) && (bool)m_render[textBox];
			m_render[textBox] = render;
			if (render && !was)
			{
				textBox.ParentChanged += new EventHandler(OnTextBoxParentChanged);
				OnTextBoxParentChanged(textBox, EventArgs.Empty);
			}
		}

		private void OnTextBoxParentChanged(object sender, EventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			if (textBox.Parent != null)
			{
				textBox.Parent.Paint -= new PaintEventHandler(OnParentPaint);
				textBox.Parent.Paint += new PaintEventHandler(OnParentPaint);
				textBox.Parent.Invalidate();
			}
		}

		private void OnParentPaint(object sender, PaintEventArgs e)
		{
			foreach (DictionaryEntry entry in m_render)
			{
				TextBox textBox = (TextBox)entry.Key;
				if (!(bool)entry.Value || textBox.Parent != sender || !textBox.Visible)
					continue;
				Color color = m_borderColors.ContainsKey(textBox) ? (Color)m_borderColors[textBox] : SystemColors.ControlDark;
				Rectangle r = textBox.Bounds;
				r.Inflate(1, 1);
				using (Pen pen = new Pen(color))
					e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
			}
		}
	}
}
