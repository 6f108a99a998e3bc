using System;

namespace Norreren.ControlLib
{
	public delegate void CheckBoxStateChangedEventHandler(object sender, CheckBoxStateChangedEventArgs e);
	public delegate void OpportunityCheckBoxStateChangedEventHandler(object sender, CheckBoxStateChangedEventArgs e);
	public delegate void DataGridComboBoxDataChangedEventHandler();
	public delegate void OpportunityDataGridComboBoxDataChangedEventHandler();

	/// <summary>
	/// The cell of a check box column whose value the user toggled, and its new value.
	/// </summary>
	public class CheckBoxStateChangedEventArgs : EventArgs
	{
		private int m_row;
		private int m_column;
		private bool m_value;

		public CheckBoxStateChangedEventArgs(int row, int column, bool value)
		{
			m_row = row;
			m_column = column;
			m_value = value;
		}

		public int Row { get { return m_row; } }
		public int Column { get { return m_column; } }
		public bool Value { get { return m_value; } }
	}
}
