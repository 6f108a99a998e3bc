// Stand-in for the TaskbarNotifier skinnable pop-up window: a plain WinForms window near the bottom-right
// corner of the screen that shows a title and a text for a while, with a clickable close mark and content.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public class TaskbarNotifier : Form
{
    private string titleText = "";
    private string contentText = "";
    private Image closeBitmap;
    private Point closeLocation;
    private System.Windows.Forms.Timer hideTimer = new System.Windows.Forms.Timer();

    public Rectangle TitleRectangle;
    public Rectangle ContentRectangle;
    public bool CloseClickable;
    public bool TitleClickable;
    public bool ContentClickable;
    public bool EnableSelectionRectangle;
    public bool KeepVisibleOnMousOver;
    public bool ReShowOnMouseOver;

    public event EventHandler ContentClick;
    public event EventHandler CloseClick;

    public TaskbarNotifier()
    {
        FormBorderStyle = FormBorderStyle.None;
        ShowInTaskbar = false;
        TopMost = true;
        StartPosition = FormStartPosition.Manual;
        Size = new Size(180, 116);
        BackColor = SystemColors.Info;
        hideTimer.Tick += new EventHandler(hideTimer_Tick);
    }

    public void SetBackgroundBitmap(Image image, Color transparencyColor)
    {
        BackgroundImage = image;
        TransparencyKey = transparencyColor;
        if (image != null)
        {
            Size = image.Size;
        }
    }

    public void SetCloseBitmap(Image image, Color transparencyColor, Point position)
    {
        closeBitmap = image;
        closeLocation = position;
        Invalidate();
    }

    /// <summary>
    /// Shows the window for msShow + msStay + msHide milliseconds (the mouse over it keeps it up when
    /// KeepVisibleOnMousOver is set). Called from a thread without a message loop, the window is shown
    /// by the loop of the application's open form (a loop of its own would keep the process alive
    /// after the application exits); only without an open form does it get one of its own.
    /// </summary>
    public void Show(string title, string content, int msShow, int msStay, int msHide)
    {
        if (IsHandleCreated && InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(delegate { Show(title, content, msShow, msStay, msHide); }));
            return;
        }
        titleText = title;
        contentText = content;
        hideTimer.Interval = Math.Max(1, msShow + msStay + msHide);

        if (!IsHandleCreated && !Application.MessageLoop)
        {
            if (Application.OpenForms.Count > 0)
            {
                Application.OpenForms[0].BeginInvoke(new MethodInvoker(ShowWindow));
                return;
            }
            Thread popupThread = new Thread(delegate () { ShowWindow(); Application.Run(this); });
            popupThread.IsBackground = true;
            popupThread.SetApartmentState(ApartmentState.STA);
            popupThread.Start();
            return;
        }
        ShowWindow();
    }

    private void ShowWindow()
    {
        Rectangle area = Screen.PrimaryScreen.WorkingArea;
        Location = new Point(area.Right - Width, area.Bottom - Height);
        base.Show();
        Invalidate();
        hideTimer.Stop();
        hideTimer.Start();
    }

    private void hideTimer_Tick(object sender, EventArgs e)
    {
        if (KeepVisibleOnMousOver && Bounds.Contains(Cursor.Position))
        {
            return;
        }
        hideTimer.Stop();
        Hide();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        using (Font bold = new Font(Font, FontStyle.Bold))
        {
            e.Graphics.DrawString(titleText, bold, SystemBrushes.ControlText, TitleRectangle);
        }
        e.Graphics.DrawString(contentText, Font, SystemBrushes.ControlText, ContentRectangle);
        if (closeBitmap != null)
        {
            e.Graphics.DrawImage(closeBitmap, closeLocation);
        }
        if (EnableSelectionRectangle && ContentClickable)
        {
            e.Graphics.DrawRectangle(SystemPens.Highlight, ContentRectangle);
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        Size closeSize = closeBitmap != null ? closeBitmap.Size : new Size(12, 12);
        if (CloseClickable && new Rectangle(closeLocation, closeSize).Contains(e.Location))
        {
            if (CloseClick != null)
            {
                CloseClick(this, EventArgs.Empty);
            }
        }
        else if (ContentClickable && ContentRectangle.Contains(e.Location))
        {
            if (ContentClick != null)
            {
                ContentClick(this, EventArgs.Empty);
            }
        }
    }

}
