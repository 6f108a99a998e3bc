using System;
using System.Windows.Forms;

namespace Norreren.PELTERIA.WinUI
{
	/// <summary>
	/// Field checks of the dialogs; FieldIsValid shows or clears the error icon of the field.
	/// </summary>
	public class FormValidator
	{
		public delegate bool ControlValidator(Control control);

		private FormValidator()
		{
		}

		/// <summary>
		/// A text box or combo box with non-blank text.
		/// </summary>
		public static bool HasTextValidator(Control control)
		{
			return control.Text != null && control.Text.Trim().Length > 0;
		}

		/// <summary>
		/// A control whose Tag carries the result of a check made elsewhere (e.g. a grid).
		/// </summary>
		public static bool IsDataValid(Control control)
		{
			return (bool)control.Tag;
		}

		public static bool HasCheckedItemsValidator(Control control)
		{
			return ((CheckedListBox)control).CheckedItems.Count > 0;
		}

		public static bool HasItemsValidator(Control control)
		{
			return ((ListBox)control).Items.Count > 0;
		}

		public static bool FieldIsValid(ErrorProvider errorProvider, Control control, string errorMessage, ControlValidator validator)
		{
			bool isValid = validator(control);
			errorProvider.SetError(control, isValid ? "" : errorMessage);
			return isValid;
		}
	}
}
