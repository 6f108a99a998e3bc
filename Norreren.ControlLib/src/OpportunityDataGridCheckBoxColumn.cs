using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;


namespace Norreren.ControlLib
{
    /// <summary>
    ///		Summary description for DataGridCheckBoxColumn.
    /// </summary>
    public class OpportunityDataGridCheckBoxColumn : DataGridBoolColumn
    {
        // Fields
        public const int VK_SPACE = 0x20;

        private System.ComponentModel.IContainer components = null;

        // CheckBox value at current index
        private bool saveValue = false;
        /// <summary>
        /// -1 matches no row until Edit has run.
        /// </summary>
        private int saveRow = -1;
        private bool beingEdited = false;
        private bool heldDown = false;
        private DataGrid m_dataGrid;
        private String AppName = "";
        private String WarnMessage = "";
        private Boolean isMappingContinued = false;
        private Boolean DisplayWarningMessage;


        /// <summary>
        /// This function determines if the spacebar was activated in the DataGridComboBoxColumn.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetKeyState")]
        private static extern short GetKeyState(int nVirtKey);

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public event OpportunityCheckBoxStateChangedEventHandler OpportunityCheckBoxStateChanged;
               

        public OpportunityDataGridCheckBoxColumn(DataGrid datagrid, String applicationName, string warnMessage, Boolean displayWarnMessage)
        {
            m_dataGrid = datagrid;
            AppName = applicationName;
            WarnMessage = warnMessage;
            DisplayWarningMessage = displayWarnMessage;

        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds,
            bool readOnly, string instantText, bool cellIsVisible)
        {
            this.beingEdited = true;
            this.saveRow = rowNum;
            // The cell value must be a bool; any other value makes this cast throw.
            this.saveValue = (bool)GetColumnValueAtRow(source, rowNum);
            base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source,
            int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // Get the opportunity field object at this row to determine if 
            // the user has selected a drop down list to map values to
            // If nothing has has been picked by the user, then do not allow
            // any actions to be performed.
            DTOOpportunityFieldInfo[] dtos = (DTOOpportunityFieldInfo[])m_dataGrid.DataSource;
            // The grid's DataSource must be a DTOOpportunityFieldInfo array, and rowNum indexes it
            // directly, so rows must line up with array entries.
            DTOOpportunityFieldInfo dto = dtos[rowNum];

            // Rows with no drop-down list get only the background, with no checkbox drawn and no
            // toggle possible.
            if (dto.DropDownListName == "")
            {
                g.FillRectangle(backBrush, bounds);
                return;
            }
            
            // The mouse position is converted to grid client coordinates so it can be compared
            // with the current cell bounds.
            Point pt = DataGridTableStyle.DataGrid.PointToClient(Control.MousePosition);
            // Retrieve the value of the grid
            DataGrid datagrid = this.DataGridTableStyle.DataGrid;
            // Check for the left mouse to determine if the checkbox has been clicked
            bool bClicked = (Control.MouseButtons == MouseButtons.Left && 
                             datagrid.GetCellBounds(datagrid.CurrentCell).Contains(pt));

            // Execute the event handler if the left mouse is clicked, or if the spacebar
            // is pressed when the control has the focus
            bool bKeyDown = (datagrid.Focused && (bClicked || GetKeyState(VK_SPACE) < 0));

            // The toggle happens during Paint, only for the row Edit last recorded, and only while
            // the left button is down over the current cell or space is held with the grid
            // focused.
            bool bToggle = (bKeyDown && saveRow == rowNum && !heldDown);
            if (saveRow == rowNum)
            {
                heldDown = bKeyDown;
            }
            if (bToggle)
            {
                // If the drop down list has not be selected, then pop up a message box 
                if (!isMappingContinued)
                {
                    if (DisplayWarningMessage)
                    {
                        // Cancel leaves the value unchanged, so the warning appears again on the
                        // next attempt.
                        DialogResult DResult = MessageBox.Show(WarnMessage, AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                        if (DResult == DialogResult.OK)
                        {
                            // After one OK the warning is never shown again for this column
                            // instance.
                            isMappingContinued = true;
                            saveValue = !(saveValue);
                        }
                    }
                    else
                    {
                        saveValue = !(saveValue);
                    }
                }
                else
                {
                    // Switch value
                    saveValue = !(saveValue);
                }
                

                // Raise OpportunityCheckBoxStateChanged to notify any event handlers
                if (OpportunityCheckBoxStateChanged != null)
                {
                    // The new value is written to the source and the DTO only when a handler is
                    // subscribed.
                    int column = DataGridTableStyle.GridColumnStyles.IndexOf(this);
                    // Sync up value in DataTable with grid
                    SetColumnValueAtRow(source, rowNum, saveValue);
                    // Notify other controls
                    dto.SyncDropDown = saveValue;
                    
                    CheckBoxStateChangedEventArgs e =
                        new CheckBoxStateChangedEventArgs(rowNum, column, saveValue);
                    OpportunityCheckBoxStateChanged(this, e);
                }
            }

            // The base class draws the checkbox from the value just stored.
            base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
        }

       
         protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            // Sets the value of the cell when it loses the focus           
            this.beingEdited = false;
            return base.Commit(dataSource, rowNum);
        }

    }
}
