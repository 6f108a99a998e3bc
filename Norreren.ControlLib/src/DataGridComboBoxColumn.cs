using System;
using System.Drawing;
using System.Windows.Forms;
using Norreren.PELTERIA.DomainModel;

namespace Norreren.ControlLib
{
	/// <summary>
	/// A text column that puts a combo box over the cell being edited; picking an entry writes it
	/// to the cell (after a one-time OK/Cancel warning when asked for) and raises
	/// DataGridComboBoxDataChanged.
	/// </summary>
	public class DataGridComboBoxColumn : DataGridTextBoxColumn
	{
		private ComboBox m_comboBox;
		private DTODatagridComboBox m_dto;
		private CurrencyManager m_source;
		private int m_rowNum = -1;
		private bool m_isChangeConfirmed;
		private bool m_isFilling;

		public event DataGridComboBoxDataChangedEventHandler DataGridComboBoxDataChanged;

		public DataGridComboBoxColumn(DTODatagridComboBox dto)
		{
			m_dto = dto;
			m_comboBox = new ComboBox();
			m_comboBox.Visible = false;
			m_comboBox.Items.AddRange(dto.GetItems());
			m_comboBox.SelectionChangeCommitted += new EventHandler(OnComboSelectionChangeCommitted);
		}

		public ComboBox ColumnComboBox
		{
			get { return m_comboBox; }
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
			if (m_comboBox.Parent != value && value != null)
				value.Controls.Add(m_comboBox);
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			TextBox.Visible = false;
			m_source = source;
			m_rowNum = rowNum;
			m_isFilling = true;
			// a mapping row offers its own map options (the database fields it may take)
			DTOFieldInfo row = source.List[rowNum] as DTOFieldInfo;
			if (row != null && row.getMappedOptions() != null)
			{
				m_comboBox.Items.Clear();
				m_comboBox.Items.Add(m_dto.DoNotMapText);
				foreach (object option in row.getMappedOptions())
					if (!m_comboBox.Items.Contains(option))
						m_comboBox.Items.Add(option);
			}
			m_comboBox.Bounds = bounds;
			m_comboBox.SelectedItem = Convert.ToString(GetColumnValueAtRow(source, rowNum));
			m_isFilling = false;
			m_comboBox.Visible = cellIsVisible && !readOnly;
			if (m_comboBox.Visible)
				m_comboBox.BringToFront();
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			m_comboBox.Visible = false;
			return base.Commit(dataSource, rowNum);
		}

		protected override void ConcedeFocus()
		{
			m_comboBox.Visible = false;
			base.ConcedeFocus();
		}

		private void OnComboSelectionChangeCommitted(object sender, EventArgs e)
		{
			if (m_isFilling || m_source == null || m_rowNum < 0)
				return;
			if (m_dto.ShowChangeWarning && !m_isChangeConfirmed)
			{
				if (MessageBox.Show(m_dto.ChangeWarning, m_dto.ApplicationName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
				{
					m_isFilling = true;
					m_comboBox.SelectedItem = Convert.ToString(GetColumnValueAtRow(m_source, m_rowNum));
					m_isFilling = false;
					return;
				}
				m_isChangeConfirmed = true;
			}
			SetColumnValueAtRow(m_source, m_rowNum, m_comboBox.SelectedItem);
			// the picked name is the database field the row maps to, with that field's structure
			DTOFieldInfo row = m_source.List[m_rowNum] as DTOFieldInfo;
			if (row != null)
			{
				PELTERIAFieldStruct fs = m_dto.FieldStructTable == null ? null : m_dto.FieldStructTable[m_comboBox.SelectedItem] as PELTERIAFieldStruct;
				row.DBName = Convert.ToString(m_comboBox.SelectedItem);
				row.SetFieldStruct(fs);
				row.SampleData = fs != null ? fs.SampleData : "";
				row.DropDownListName = fs != null && fs.DropDown != null ? fs.DropDown.Name : "";
			}
			TextBox.Text = Convert.ToString(m_comboBox.SelectedItem);
			OnDataChanged();
		}

		protected virtual void OnDataChanged()
		{
			if (DataGridComboBoxDataChanged != null)
				DataGridComboBoxDataChanged();
		}
	}

	public class OpportunityDataGridComboBoxColumn : DataGridComboBoxColumn
	{
		public event OpportunityDataGridComboBoxDataChangedEventHandler OpportunityDataGridComboBoxDataChanged;

		public OpportunityDataGridComboBoxColumn(DTOOpportunityDatagridComboBox dto) : base(dto)
		{
		}

		protected override void OnDataChanged()
		{
			base.OnDataChanged();
			if (OpportunityDataGridComboBoxDataChanged != null)
				OpportunityDataGridComboBoxDataChanged();
		}
	}
}
