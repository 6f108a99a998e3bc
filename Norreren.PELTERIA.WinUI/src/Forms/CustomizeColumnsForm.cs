using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Shows or hides the columns of the user grid; a hidden column has width 0 (the width the
	/// main window saves and restores).
	/// </summary>
	public class CustomizeColumnsForm : BaseDialogForm
	{
		private const int DefaultColumnWidth = 80;
		private Label lblColumns;
		private CheckedListBox clbColumns;
		private DataGrid m_dataGrid;
		private bool m_isSyncSecondaryContactsEnabled;
		private ArrayList m_columns = new ArrayList();

		public CustomizeColumnsForm(ref DataGrid dataGrid, bool isSyncSecondaryContactsEnabled)
		{
			m_dataGrid = dataGrid;
			m_isSyncSecondaryContactsEnabled = isSyncSecondaryContactsEnabled;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblColumns = new Label();
			this.clbColumns = new CheckedListBox();
			this.lblColumns.Location = new Point(12, 12);
			this.lblColumns.Size = new Size(340, 18);
			this.lblColumns.Text = "Show these &columns:";
			this.clbColumns.Location = new Point(12, 34);
			this.clbColumns.Size = new Size(340, 184);
			this.clbColumns.CheckOnClick = true;
			this.Controls.Add(this.lblColumns);
			this.Controls.Add(this.clbColumns);
			this.Text = "Customize Columns";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			DataGridTableStyle tableStyle = m_dataGrid.TableStyles["PELTERIAUsers"];
			foreach (DataGridColumnStyle column in tableStyle.GridColumnStyles)
			{
				if (column.MappingName == "SecondaryContactsNo" && !m_isSyncSecondaryContactsEnabled)
					continue;
				m_columns.Add(column);
				clbColumns.Items.Add(column.HeaderText, column.Width > 0);
			}
			clbColumns.ItemCheck += new ItemCheckEventHandler(OnColumns_ItemCheck);
			base.OnForm_Load(sender, e);
			SetFormTitle();
		}

		private void OnColumns_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			IsFormDirty = true;
		}

		protected override void SaveFormData()
		{
			for (int i = 0; i < m_columns.Count; i++)
			{
				DataGridColumnStyle column = (DataGridColumnStyle)m_columns[i];
				if (!clbColumns.GetItemChecked(i))
					column.Width = 0;
				else if (column.Width == 0)
					column.Width = DefaultColumnWidth;
			}
		}
	}
}
