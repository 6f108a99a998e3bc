using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norreren.PELTERIA.Shared
{
    /// <summary>
    /// A progress bar for work of unknown length: a row of shapes with a highlight running
    /// along it once every CycleSpeed ms.
    /// </summary>
    public class TimelessProgressBar : Control
    {
        private Border3DStyle m_borderStyle = Border3DStyle.Flat;
        private int m_cycleSpeed = 2000;
        private int m_shapeSize = 7;
        private int m_shapeSpacing = 20;
        private ElementStyle m_shapeToDraw = ElementStyle.Dash;
        private Timer m_timer = new Timer();
        private DateTime m_start = DateTime.Now;

        public TimelessProgressBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            m_timer.Interval = 50;
            m_timer.Tick += new EventHandler(OnTimerTick);
            m_timer.Start();
        }

        public Border3DStyle BorderStyle
        {
            get { return m_borderStyle; }
            set { m_borderStyle = value; Invalidate(); }
        }

        public int CycleSpeed
        {
            get { return m_cycleSpeed; }
            set { m_cycleSpeed = value; }
        }

        public int ShapeSize
        {
            get { return m_shapeSize; }
            set { m_shapeSize = value; Invalidate(); }
        }

        public int ShapeSpacing
        {
            get { return m_shapeSpacing; }
            set { m_shapeSpacing = value; Invalidate(); }
        }

        public ElementStyle ShapeToDraw
        {
            get { return m_shapeToDraw; }
            set { m_shapeToDraw = value; Invalidate(); }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, m_borderStyle);
            int count = Math.Max(1, (Width - m_shapeSpacing) / m_shapeSpacing);
            double elapsed = (DateTime.Now - m_start).TotalMilliseconds % Math.Max(1, m_cycleSpeed);
            int active = (int)(elapsed * count / Math.Max(1, m_cycleSpeed));
            int top = (Height - m_shapeSize) / 2;
            using (Brush fore = new SolidBrush(ForeColor))
            using (Brush dim = new SolidBrush(ControlPaint.LightLight(ForeColor)))
            {
                for (int i = 0; i < count; i++)
                {
                    int left = m_shapeSpacing / 2 + i * m_shapeSpacing;
                    e.Graphics.FillRectangle(i == active ? fore : dim, left, top, m_shapeSpacing - 4, m_shapeSize);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
