using System;
using System.Drawing;

using Norreren.PELTERIA.WinUI.CustomComboControls.Win32;

namespace Norreren.PELTERIA.WinUI.CustomComboControls.General
{
	public class TextUtil
	{
		private TextUtil()
		{

		}

		
		/// <summary>
		/// Measures text with GDI, using the Graphics device context when one is given and
		/// otherwise the screen's; an empty rectangle makes DrawText only calculate the size.
		/// </summary>
		public static Size GetTextSize (Graphics graphics, string text, System.Drawing.Font font)
		{
			IntPtr deviceContext = IntPtr.Zero;
			if(graphics != null)
			{
				deviceContext = graphics.GetHdc();
			}
			else
			{
				deviceContext = WindowsAPI.GetDC(IntPtr.Zero);
			}

			// The HFONT made from the font is selected in, then the previous object is restored
			// before the HFONT is deleted, because a selected GDI object must not be deleted.
			IntPtr newFont = font.ToHfont();
			IntPtr old = WindowsAPI.SelectObject(deviceContext, newFont);

			RECT rectangle;
			rectangle.left = 0;
			rectangle.right = 0;
			rectangle.top = 0;
			rectangle.bottom = 0;
			WindowsAPI.DrawText (deviceContext, text, text.Length, ref rectangle, 0x0420);

			WindowsAPI.SelectObject(deviceContext, old);
			WindowsAPI.DeleteObject(newFont);

			// Each device context goes back through the same route it came from: ReleaseHdc for a
			// Graphics context, ReleaseDC for the screen context.
			if(graphics != null)
			{
				graphics.ReleaseHdc(deviceContext);
			}
			else
			{
				WindowsAPI.ReleaseDC(IntPtr.Zero, deviceContext);
			}

			return new Size (rectangle.right - rectangle.left, rectangle.bottom - rectangle.top);
		}

		/// <summary>
		/// Same as the overload above, but the caller's rectangle and flags are passed to DrawText;
		/// rc itself is not written back.
		/// </summary>
		public static Size GetTextSize (Graphics graphics, string text, System.Drawing.Font font, ref Rectangle rc, DrawTextFormatFlags drawFlags)
		{
			IntPtr deviceContext = IntPtr.Zero;
			if(graphics != null)
			{
				deviceContext = graphics.GetHdc();
			}
			else
			{
				deviceContext = WindowsAPI.GetDC(IntPtr.Zero);
			}		

			IntPtr newFont = font.ToHfont();
			IntPtr old = WindowsAPI.SelectObject(deviceContext, newFont);

			RECT rectangle;
			rectangle.left = rc.Left;
			rectangle.right = rc.Right;
			rectangle.top = rc.Top;
			rectangle.bottom = rc.Bottom;
			WindowsAPI.DrawText (deviceContext, text, text.Length, ref rectangle, (int)drawFlags);

			WindowsAPI.SelectObject(deviceContext, old);
			WindowsAPI.DeleteObject(newFont);
			if(graphics != null)
			{
				graphics.ReleaseHdc(deviceContext);
			}
			else
			{
				WindowsAPI.ReleaseDC(IntPtr.Zero, deviceContext);
			}
			return new Size (rectangle.right - rectangle.left, rectangle.bottom - rectangle.top);
		}

		public static void DrawText(Graphics graphics, string text, System.Drawing.Font font, Rectangle rect)
		{
			IntPtr deviceContext =	graphics.GetHdc();
	
			IntPtr newFont = font.ToHfont();
			IntPtr old = WindowsAPI.SelectObject(deviceContext, newFont);
						
			// A transparent background lets the text draw over what is already painted, without
			// filling behind each glyph.
			WindowsAPI.SetBkMode(deviceContext, Win32.BackgroundMode.TRANSPARENT);
			RECT rectangle;
			rectangle.left = rect.Left;
			rectangle.top = rect.Top;
			rectangle.right = rectangle.left + rect.Width;
			rectangle.bottom = rectangle.top + rect.Height;

			WindowsAPI.DrawText (deviceContext, text, text.Length, ref rectangle, 0x50020);

			WindowsAPI.SelectObject(deviceContext, old);
			WindowsAPI.DeleteObject(newFont);

			graphics.ReleaseHdc(deviceContext);
		}

		public static void DrawReverseString(Graphics g, string drawText, Font drawFont, Rectangle drawRect, Brush drawBrush, StringFormat drawFormat)
		{
			System.Drawing.Drawing2D.GraphicsContainer container = g.BeginContainer();
			// Translating by twice the top-left plus the size and turning 180 degrees maps
			// drawRect onto itself upside down. For example, Left 10 and Width 50 shift by 70, and
			// x = 10 ends up at 60.
			g.TranslateTransform(drawRect.Left*2 + drawRect.Width, drawRect.Top*2 + drawRect.Height);
			g.RotateTransform(180);

			g.DrawString(drawText, drawFont, drawBrush, drawRect, drawFormat);

			g.EndContainer(container);
		}

	}
}
