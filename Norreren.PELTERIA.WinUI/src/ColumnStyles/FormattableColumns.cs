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
	/// A check box column of a grid whose Click handler toggles the clicked cell: an edit begun by
	/// a left click makes Mono's column commit the toggled value and raises BoolValueChanged with
	/// the value before the click.
	/// </summary>
	public class FormattableBooleanColumn : DataGridBoolColumn
	{
		public event BoolValueChangedEventHandler BoolValueChanged;
		private bool m_painted;
		private bool m_isRaising;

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
			// Mono edits a clicked cell twice, and again when a handler focuses a control inside
			// the grid; every edit takes the value it finds as the value to commit.
			if (m_isRaising)
				return;
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			if (readOnly || ReadOnly || Control.MouseButtons != MouseButtons.Left)
				return;
			object value = GetColumnValueAtRow(source, rowNum);
			bool isChecked = value is bool && (bool)value;
			SetColumnValueAtRow(source, rowNum, !isChecked);
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			SetColumnValueAtRow(source, rowNum, isChecked);
			m_isRaising = true;
			if (BoolValueChanged != null)
				BoolValueChanged(this, new BoolValueChangedEventArgs(rowNum, isChecked));
			m_isRaising = false;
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
			// The wizard binds the profile list before the combo is in the grid; without a binding
			// context of its own Mono leaves the combo empty.
			m_comboBox.BindingContext = new BindingContext();
			m_comboBox.SelectionChangeCommitted += new EventHandler(OnComboSelectionChangeCommitted);
			// Mono raises SelectionChangeCommitted only for a mouse pick from the list; the profile
			// the combo shows is also stored when the combo is left and when the cell's edit ends.
			m_comboBox.Leave += new EventHandler(OnComboSelectionChangeCommitted);
			m_comboBox.VisibleChanged += new EventHandler(OnComboVisibleChanged);
			m_comboBox.GotFocus += new EventHandler(OnComboGotFocus);
		}

		public ComboBox ColumnComboBox
		{
			get { return m_comboBox; }
		}

		/// <summary>
		/// Writes the default-settings text into the profile cell of the grid's current row.
		/// </summary>
		public void SetDefaultSettingsText()
		{
			TakeCurrentRow();
			if (m_source != null && m_rowNum >= 0 && m_rowNum < m_source.Count)
				SetColumnValueAtRow(m_source, m_rowNum, WinUIUtils.getResourceString("text.default.settings"));
			strComboBoxOldText = "";
		}

		/// <summary>
		/// The wizard shows the combo, or writes the default-settings text, for the row whose tick
		/// was clicked: the grid's current row. The combo goes over that row's profile cell.
		/// </summary>
		private void TakeCurrentRow()
		{
			DataGrid grid = DataGridTableStyle == null ? null : DataGridTableStyle.DataGrid;
			if (grid == null || grid.CurrentRowIndex < 0)
				return;
			m_source = (CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember];
			m_rowNum = grid.CurrentRowIndex;
			m_comboBox.Bounds = grid.GetCellBounds(m_rowNum, DataGridTableStyle.GridColumnStyles.IndexOf(this));
		}

		private void OnComboVisibleChanged(object sender, EventArgs e)
		{
			if (m_comboBox.Visible)
				TakeCurrentRow();
		}

		private void OnComboGotFocus(object sender, EventArgs e)
		{
			// A combo already shown for another row raises no VisibleChanged, but the tick handler
			// focuses it; a click into the combo keeps the combo on its own row.
			if (!m_comboBox.ClientRectangle.Contains(m_comboBox.PointToClient(Control.MousePosition)))
				TakeCurrentRow();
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
			if (m_comboBox.Visible)
				OnComboSelectionChangeCommitted(m_comboBox, EventArgs.Empty);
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
