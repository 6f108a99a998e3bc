using System;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Sets the lines of the progress window (marshalled to its thread).
	/// </summary>
	public delegate void UpdateProgressFormDelegate(string[] args);

	/// <summary>
	/// Raised when the user cancels the progress window.
	/// </summary>
	public delegate void CancelButtonPushedEventHandler(object sender, EventArgs e);
}
