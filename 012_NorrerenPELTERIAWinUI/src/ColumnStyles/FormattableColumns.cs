using System;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.Controllers;

namespace Norreren.PELTERIA.WinUI.ColumnStyles
{
	public delegate void FormatCellEventHandler(object sender, DataGridFormatCellEventArgs e);
	public delegate void BoolValueChangedEventHandler(object sender, BoolValueChangedEventArgs e);
	public delegate void DataGridComboBoxDataChangedEventHandler();

	/// <summary>
	/// The cell about to be painted; a handler may change its colours and font.
	/// </summary>
	public class DataGridFormatCellEventArgs : EventArgs
	{
		public int Row;
		public int Column;
		public object CellValue;
		public Brush BackBrush;
		public Brush ForeBrush;
		public Font TextFont;

		public DataGridFormatCellEventArgs(int row, int column, object cellValue, Brush backBrush, Brush foreBrush, Font textFont)
		{
			Row = row;
			Column = column;
			CellValue = cellValue;
			BackBrush = backBrush;
			ForeBrush = foreBrush;
			TextFont = textFont;
		}
	}

	public class BoolValueChangedEventArgs : EventArgs
	{
		private int m_row;
		private bool m_boolValue;

		public BoolValueChangedEventArgs(int row, bool boolValue)
		{
			m_row = row;
			m_boolValue = boolValue;
		}

		public int Row { get { return m_row; } }
		public bool BoolValue { get { return m_boolValue; } }
	}

	/// <summary>
	/// A text column that lets SetCellFormat handlers choose each cell's colours before it is
	/// painted.
	/// </summary>
	public class FormattableTextBoxColumn : DataGridTextBoxColumn
	{
		public event FormatCellEventHandler SetCellFormat;

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			if (SetCellFormat != null)
			{
				int column = DataGridTableStyle == null ? -1 : DataGridTableStyle.GridColumnStyles.IndexOf(this);
				DataGridFormatCellEventArgs e = new DataGridFormatCellEventArgs(rowNum, column, GetColumnValueAtRow(source, rowNum), backBrush, foreBrush, null);
				SetCellFormat(this, e);
				backBrush = e.BackBrush;
				foreBrush = e.ForeBrush;
			}
			base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}
	}

	/// <summary>
	/// A check box column whose click on the current cell toggles the value at once and raises
	/// BoolValueChanged with the new value.
	/// </summary>
	public class FormattableBooleanColumn : DataGridBoolColumn
	{
		public event BoolValueChangedEventHandler BoolValueChanged;
		private bool m_painted;

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			// Mono's DataGridBoolColumn starts as if row 0 were being edited and draws it unchecked
			// whatever its value; ending that edit before the first paint draws row 0 from its value.
			if (!m_painted)
			{
				m_painted = true;
				Abort(0);
			}
			base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			if (readOnly || ReadOnly || Control.MouseButtons != MouseButtons.Left)
				return;
			object value = GetColumnValueAtRow(source, rowNum);
			bool newValue = !(value is bool && (bool)value);
			SetColumnValueAtRow(source, rowNum, newValue);
			if (BoolValueChanged != null)
				BoolValueChanged(this, new BoolValueChangedEventArgs(rowNum, newValue));
		}
	}

	/// <summary>
	/// The profile column of the multiple-users wizard: a combo box over the edited cell lists
	/// the database's profiles; a row on default settings shows the default-settings text.
	/// </summary>
	public class DataGridComboBoxColumn : DataGridTextBoxColumn
	{
		private ComboBox m_comboBox;
		private DTOMultipleUsersWizardData m_wizardData;
		private CurrencyManager m_source;
		private int m_rowNum = -1;
		public string strComboBoxOldText = "";

		public event DataGridComboBoxDataChangedEventHandler DataGridComboBoxDataChanged;

		public DataGridComboBoxColumn(DTOMultipleUsersWizardData wizardData)
		{
			m_wizardData = wizardData;
			m_comboBox = new ComboBox();
			m_comboBox.Visible = false;
			m_comboBox.SelectionChangeCommitted += new EventHandler(OnComboSelectionChangeCommitted);
		}

		public ComboBox ColumnComboBox
		{
			get { return m_comboBox; }
		}

		/// <summary>
		/// Writes the default-settings text into the cell being edited.
		/// </summary>
		public void SetDefaultSettingsText()
		{
			if (m_source != null && m_rowNum >= 0 && m_rowNum < m_source.Count)
				SetColumnValueAtRow(m_source, m_rowNum, WinUIUtils.getResourceString("text.default.settings"));
			strComboBoxOldText = "";
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
			if (value != null && m_comboBox.Parent != value)
				value.Controls.Add(m_comboBox);
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			TextBox.Visible = false;
			m_source = source;
			m_rowNum = rowNum;
			m_comboBox.Bounds = bounds;
			m_comboBox.Text = Convert.ToString(GetColumnValueAtRow(source, rowNum));
			strComboBoxOldText = m_comboBox.Text;
			m_comboBox.Visible = cellIsVisible && !readOnly && !WinUIUtils.IsDefault;
			if (m_comboBox.Visible)
				m_comboBox.BringToFront();
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			m_comboBox.Visible = false;
			return base.Commit(dataSource, rowNum);
		}

		private void OnComboSelectionChangeCommitted(object sender, EventArgs e)
		{
			if (m_source == null || m_rowNum < 0)
				return;
			SetColumnValueAtRow(m_source, m_rowNum, m_comboBox.Text);
			if (m_comboBox.Text != strComboBoxOldText && DataGridComboBoxDataChanged != null)
				DataGridComboBoxDataChanged();
			strComboBoxOldText = m_comboBox.Text;
		}
	}

	/// <summary>
	/// Status values of a grid row whose user is not in the database cache: the database could
	/// not be read (shown with the invalid-login icon) or it has no such user (user-not-active
	/// icon).
	/// </summary>
	public enum FakeUserAccountSyncStatus
	{
		UserNotFound = 15,
		DatabaseNotFound = 16
	}
}
