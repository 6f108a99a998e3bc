using System;
using System.Runtime.InteropServices;

namespace Norreren.PELTERIA.WinUI.CustomComboControls.Win32
{
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	[Flags]
	public enum DrawTextFormatFlags
	{
		DT_TOP = 0x0,
		DT_LEFT = 0x0,
		DT_CENTER = 0x1,
		DT_RIGHT = 0x2,
		DT_VCENTER = 0x4,
		DT_BOTTOM = 0x8,
		DT_WORDBREAK = 0x10,
		DT_SINGLELINE = 0x20,
		DT_EXPANDTABS = 0x40,
		DT_NOCLIP = 0x100,
		DT_CALCRECT = 0x400,
		DT_NOPREFIX = 0x800,
		DT_PATH_ELLIPSIS = 0x4000,
		DT_END_ELLIPSIS = 0x8000,
		DT_WORD_ELLIPSIS = 0x40000
	}

	public enum BackgroundMode
	{
		TRANSPARENT = 1,
		OPAQUE = 2
	}

	/// <summary>
	/// The GDI calls TextUtil measures and draws text with (user32/gdi32).
	/// </summary>
	public class WindowsAPI
	{
		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int DrawText(IntPtr hDC, string text, int count, ref RECT rect, int format);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		[DllImport("gdi32.dll")]
		public static extern int SetBkMode(IntPtr hDC, BackgroundMode mode);
	}
}
