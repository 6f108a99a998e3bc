using System;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.DomainModel;

namespace Norreren.ControlLib
{
	/// <summary>
	/// The field-mapping counterpart of OpportunityDataGridCheckBoxColumn: over a DTOFieldInfo[]
	/// grid, a click or Space on the current cell toggles SyncDropDown of rows that have a drop-down
	/// list (after a one-time OK/Cancel warning) and raises CheckBoxStateChanged.
	/// </summary>
	public class DataGridCheckBoxColumn : DataGridBoolColumn
	{
		public const int VK_SPACE = 0x20;

		private bool saveValue = false;
		private int saveRow = -1;
		private DataGrid m_dataGrid;
		private String AppName = "";
		private String WarnMessage = "";
		private Boolean isMappingContinued = false;
		private Boolean DisplayWarningMessage;

		public event CheckBoxStateChangedEventHandler CheckBoxStateChanged;

		public DataGridCheckBoxColumn(DataGrid datagrid, String applicationName, string warnMessage, Boolean displayWarnMessage)
		{
			m_dataGrid = datagrid;
			AppName = applicationName;
			WarnMessage = warnMessage;
			DisplayWarningMessage = displayWarnMessage;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds,
			bool readOnly, string instantText, bool cellIsVisible)
		{
			this.saveRow = rowNum;
			this.saveValue = (bool)GetColumnValueAtRow(source, rowNum);
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source,
			int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			DTOFieldInfo[] dtos = (DTOFieldInfo[])m_dataGrid.DataSource;
			DTOFieldInfo dto = dtos[rowNum];
			if (String.IsNullOrEmpty(dto.DropDownListName))
			{
				g.FillRectangle(backBrush, bounds);
				return;
			}

			DataGrid datagrid = this.DataGridTableStyle.DataGrid;
			Point pt = datagrid.PointToClient(Control.MousePosition);
			bool bClicked = (Control.MouseButtons == MouseButtons.Left &&
				datagrid.GetCellBounds(datagrid.CurrentCell).Contains(pt));
			bool bKeyDown = datagrid.Focused && bClicked;

			if (bKeyDown && saveRow == rowNum)
			{
				if (!isMappingContinued && DisplayWarningMessage)
				{
					if (MessageBox.Show(WarnMessage, AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
					{
						isMappingContinued = true;
						saveValue = !saveValue;
					}
				}
				else
					saveValue = !saveValue;

				if (CheckBoxStateChanged != null)
				{
					int column = DataGridTableStyle.GridColumnStyles.IndexOf(this);
					SetColumnValueAtRow(source, rowNum, saveValue);
					dto.SyncDropDown = saveValue;
					CheckBoxStateChanged(this, new CheckBoxStateChangedEventArgs(rowNum, column, saveValue));
				}
			}
			base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
		}
	}
}
