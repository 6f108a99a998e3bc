/*
 * Draws each row's sync status as a horizontally centred image instead of text, taking the cell's
 * integer value as an index into a table of images. A value of 2 is replaced by one of twelve
 * animation frames. A WinForms timer advances the shared frame counter every 100 ms and
 * invalidates the column so that in-progress cells repaint with the next frame. The empty Edit
 * override stops the cell from being edited.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace Norreren.PELTERIA.WinUI.ColumnStyles
{
    public class SyncStatusDataGridColumn : DataGridTextBoxColumn
    {
        private Image[] m_iStatusImages;
        /// <summary>
        /// Frame offset in the range 0..11. Paint adds 3 to it, so it selects the images at indices
        /// 3..14.
        /// </summary>
        private int intImage=0;
        private Timer cycle;

        public SyncStatusDataGridColumn()
        {
            LoadIcons();
			cycle=new System.Windows.Forms.Timer();
			cycle.Tick+= new EventHandler(cycle_Tick);
			// With 100 ms ticks and 12 frames, one full animation cycle takes 1.2 seconds.
			cycle.Interval = 100;
			cycle.Enabled = true;
        }

        private void cycle_Tick(object sender, EventArgs e)
        {
            // Wraps 11 back to 0, so the offset never goes past the twelve frame slots.
            intImage = (intImage+1)%12;
            this.Invalidate();
        }

        private void LoadIcons()
        {
            // Layout of the table: indices 0..2 are static status icons, 3..14 are animation
            // frames and 15..18 are further static icons. Paint uses the cell value directly as
            // the index, so this order must match the stored status values.
            m_iStatusImages = new Image[19];
            m_iStatusImages[0] = WinUIUtils.getResourceIcon("icon.sync.status.off").ToBitmap();
            m_iStatusImages[1] = WinUIUtils.getResourceIcon("icon.sync.status.on").ToBitmap();
            m_iStatusImages[2] = WinUIUtils.getResourceIcon("icon.sync.status.inprogress").ToBitmap(); 
            m_iStatusImages[3] = WinUIUtils.getResourceImage("frame1");
            m_iStatusImages[4] = WinUIUtils.getResourceImage("frame2");
            m_iStatusImages[5] = WinUIUtils.getResourceImage("frame3");
            m_iStatusImages[6] = WinUIUtils.getResourceImage("frame4");
            m_iStatusImages[7] = WinUIUtils.getResourceImage("frame5");
            m_iStatusImages[8] = WinUIUtils.getResourceImage("frame6");
            m_iStatusImages[9] = WinUIUtils.getResourceImage("frame7");
            m_iStatusImages[10] = WinUIUtils.getResourceImage("frame8");
            m_iStatusImages[11] = WinUIUtils.getResourceImage("frame9");
            m_iStatusImages[12] = WinUIUtils.getResourceImage("frame10");
            m_iStatusImages[13] = WinUIUtils.getResourceImage("frame11");
            m_iStatusImages[14] = WinUIUtils.getResourceImage("frame12");
            m_iStatusImages[15] = WinUIUtils.getResourceIcon("icon.sync.status.user.notactive").ToBitmap();
            m_iStatusImages[16] = WinUIUtils.getResourceIcon("icon.sync.status.login.invalid").ToBitmap();
            m_iStatusImages[17] = WinUIUtils.getResourceIcon("icon.sync.status.secure.off").ToBitmap();
            m_iStatusImages[18] = WinUIUtils.getResourceIcon("icon.sync.status.secure.on").ToBitmap();
        }

        /// <summary>
        /// Left empty so that clicking a cell never opens an editing text box.
        /// </summary>
        protected override void Edit(CurrencyManager source,
        int rowNum,
        Rectangle bounds, 
        bool readOnly,
        string instantText,
        bool cellIsVisible)
        {
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
			int intColValue = 0;
			object colValue = this.GetColumnValueAtRow(source, rowNum);
			
			// Null and DBNull cells return before anything is drawn, so not even their background
			// is filled.
			if (colValue == null || colValue == DBNull.Value)
				return;
			else
				intColValue = Convert.ToInt16(colValue);

            // The grid's current row is filled with the table style's selection colour, and every
            // other row with the supplied back brush.
            if(this.DataGridTableStyle.DataGrid.CurrentRowIndex == rowNum)
            { 
                g.FillRectangle(new SolidBrush(this.DataGridTableStyle.SelectionBackColor), bounds); 
            }
            else
            {
                g.FillRectangle(backBrush, bounds);
            }
            
            // Example: a value of 2 while intImage is 5 selects index 3+5=8, the sixth frame.
            // Setting Enabled keeps the timer running while in-progress rows are being painted.
            if (intColValue == 2)
            {
                intColValue = 3+intImage;
                cycle.Enabled = true;
            }

            // A value outside 0..18 throws IndexOutOfRangeException here.
            Image imgStatusIcon = m_iStatusImages[intColValue];
            // Example: with bounds X=10 and Width=40 and an image 16 wide, iX = 10+20-8 = 22. The
            // image is drawn at its natural size from the top of the cell and is not centred
            // vertically.
            int iX = bounds.X + (int)((double)bounds.Width/2) - (int)((double)imgStatusIcon.Width/2);
            Rectangle rec = new Rectangle(iX, bounds.Y, imgStatusIcon.Width, imgStatusIcon.Height);
            g.DrawImage(imgStatusIcon, rec);

        }
    }
}
