/*
 * Shows the opportunity field mapping held by a sync filter in a data grid, lets the user change
 * each row's mapped field, user-defined name and drop-down sync flag, and checks the result before
 * the dialog is accepted. The constructor stores the cache and filter. OnForm_Load then builds the
 * grid's table style, binds a field-info array made from the filter's list, and fills the
 * config-data usage bar. Column edits enable the OK button, and the check box column also rechecks
 * the config-data size. ValidateFormData runs all three checks and puts their combined result in
 * the grid's Tag before calling FormValidator. Callers read the edited rows back through
 * GetDTOOpportunityFieldInfoList.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Logger = Norreren.Logging;
using Norreren.Logging;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.ControlLib;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Dialog for editing the handheld opportunity field mapping.
	/// </summary>
	public class OpportunityFieldMappingForm : BaseDialogForm
	{

        #region private variables and constructor
        /// <summary>
        /// A single static logger shared by every instance of the form.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");

        private DataGridTableStyle tsFieldMapping;
        private Label lblOppFieldMapping;
        private DataGrid dgOpportunityFieldMapping;
        private SolidProgressBar sbpOppConfigDataUsage;

        /// <summary>
        /// The cache supplies the field structure table for the mapping combo and the database file
        /// name used in the empty-mapping warning.
        /// </summary>
        private DTODBCache m_dbCache;
        /// <summary>
        /// The filter supplies the rows to edit and the account type that decides the columns. When
        /// it is a PELTERIAUser, it also supplies the user ID passed to the combo.
        /// </summary>
        private ISyncFilter m_filter;

        /// <summary>
        /// The cell whose tooltip is showing. The value -1 means none, so a new tooltip is only
        /// worked out when the mouse enters a different cell.
        /// </summary>
        private int hitRow, hitColumn;
        private ToolTip dataGridToolTip;
        #endregion

        #region Constructor
        public OpportunityFieldMappingForm(DTODBCache dbCache, ISyncFilter filter)
        {
            InitializeComponent();
            m_dbCache = dbCache;
            m_filter = filter;
        }
        #endregion

        /// <summary>
        /// Builds a Hashtable keyed by HHName. A null list gives an empty table, and Hashtable.Add
        /// throws on a duplicate or null HHName.
        /// </summary>
        private System.Collections.Hashtable getFieldInfoAsHashtable(PELTERIAOpportunityFieldInfo[] fieldInfoList)
        {
            System.Collections.Hashtable retVal = new System.Collections.Hashtable();
            if (fieldInfoList != null)
            {
                foreach (PELTERIAOpportunityFieldInfo fieldInfo in fieldInfoList)
                    retVal.Add(fieldInfo.HHName, fieldInfo);
            }
            return retVal;
        }

        #region Events Handling
        /// <summary>
        /// Setup order matters: the table style must exist before the data is bound, and the data
        /// must be bound before the usage bar and resizing can measure rows.
        /// </summary>
        protected override void OnForm_Load(object sender, System.EventArgs e)
        {
            // do not want this code to run when in Designer mode
            if (this.DesignMode)
                return;

            // create and apply the new DataGridTableStyle
            if (m_filter is PELTERIAUser)		// should always be a user, as process is ignored from process picker
                CreateFieldMappingTableStyle(((DomainObject)(PELTERIAUser)m_filter).ID);
            else
                CreateFieldMappingTableStyle(null);

            // The grid is bound to the array made here, not to the filter's own list object.
            DTOOpportunityFieldInfo[] fieldInfoData = FieldMapUtil.CreateNewOpportunityFieldMappingDataSource(m_filter.DTOOpportunityFieldInfoList);
            // The table style applies only because its MappingName, "DTOOpportunityFieldInfo[]",
            // matches the name the DataGrid gives a bound array of this type.
            dgOpportunityFieldMapping.DataSource = fieldInfoData;	// for display of data grid, this is enough

            // Passes false so that an oversized configuration is shown on the bar at load time
            // instead of raising an exception.
            UpdateConfigDataUsageProgressBar(false);
            SetFormTitle();
            InitializeDataGridToolTip();

            base.OnForm_Load(sender, e);
        }

        /// <summary>
        /// Edited rows are read back by the caller through GetDTOOpportunityFieldInfoList, not
        /// saved here.
        /// </summary>
        protected override void SaveFormData()
        {			
            // does nothing, since this is not a dialog form, but just use page form
        }

        /// <summary>
        /// Each resize recomputes every column width except the record-number column.
        /// </summary>
        private void OnForm_Resize(object sender, System.EventArgs e)
        {
            ResizeFieldMappingDataGridColumns();
        }

        #region DG and Table Style
        /// <summary>
        /// Builds either three or five columns, depending on the filter's account type. Any
        /// exception is logged and shown to the user instead of being rethrown.
        /// </summary>
        private void CreateFieldMappingTableStyle(string userID)
        {			
            try
            {
                log.Debug("createOppFieldMappingTableStyle");
                // Removes the previous style first, so that a repeated call does not add a second
                // style with the same mapping name.
                if (tsFieldMapping != null && dgOpportunityFieldMapping.TableStyles.Contains(tsFieldMapping))
                    dgOpportunityFieldMapping.TableStyles.Remove(tsFieldMapping);

                // create the display fieldmapping DataGridTableStyle
                int columnWidth = 120;
                tsFieldMapping = new DataGridTableStyle();
                tsFieldMapping.MappingName = "DTOOpportunityFieldInfo[]";
                tsFieldMapping.AlternatingBackColor = System.Drawing.Color.LightGray;

                // The record-number column is always at index 0, which
                // ResizeFieldMappingDataGridColumns relies on when it starts at column 1.
                DataGridTextBoxColumn cs1 = new DataGridTextBoxColumn();
                cs1.MappingName = "RecNo";
                cs1.HeaderText = ResourceMgr.getResourceString("map.header.recno");
                cs1.Width = 25;
                cs1.ReadOnly = true;
                tsFieldMapping.GridColumnStyles.Add(cs1);

                //Handling opportunities dropdown combobox
                string syncchangeMsg = WinUIUtils.getResourceString("warn.settings.fieldmap.change");
                string donotsyncvalue = ResourceUtils.getDoNotMapString();
                string appName = GlobalUtils.GetPELTERIAApplicationName();
                // The combo gets the grid by reference and the cache's mapping table. userID is
                // null when the filter is not a PELTERIAUser.
                DTOOpportunityDatagridComboBox fieldMapCombo = new DTOOpportunityDatagridComboBox(true, true, syncchangeMsg,
                    donotsyncvalue, ref dgOpportunityFieldMapping, appName,
                    m_dbCache.OpportunityFieldStructTable, userID);       // mapping table
                OpportunityDataGridComboBoxColumn cs2 = new OpportunityDataGridComboBoxColumn(fieldMapCombo);
                // A combo selection only enables the OK button; it does not re-measure config
                // data.
                cs2.OpportunityDataGridComboBoxDataChanged += new OpportunityDataGridComboBoxDataChangedEventHandler(OpportunityComboTextCol_DataGridComboBoxDataChanged);
                cs2.MappingName = "DisplayName";
                cs2.HeaderText = ResourceMgr.getResourceString("map.header.displayname");
                cs2.Width = columnWidth + 20;
                tsFieldMapping.GridColumnStyles.Add(cs2);
                // Sets every row's height to the combo's height plus 3 pixels, so the embedded
                // combo fits inside a row.
                tsFieldMapping.PreferredRowHeight = cs2.ColumnComboBox.Height + 3;
                // DropDownList stops the user typing free text, so only listed fields can be
                // chosen.
                cs2.ColumnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

                DataGridTextBoxColumn cs3 = new DataGridTextBoxColumn();
                cs3.MappingName = "UserDefinedName";
                cs3.HeaderText = ResourceMgr.getResourceString("map.header.udn");
                cs3.Width = columnWidth + 20;
                cs3.ReadOnly = false;
                tsFieldMapping.GridColumnStyles.Add(cs3);

                // supports drop down
                if (m_filter.AccountTypeName.Equals(AccountTypeName.NQA_8_0) || m_filter.AccountTypeName.Equals(AccountTypeName.Supervisor_6_x) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.SmartRuns_2008) || m_filter.AccountTypeName.Equals(AccountTypeName.SmartRuns_2009) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.SmartRuns_2010) || m_filter.AccountTypeName.Equals(AccountTypeName.SmartRuns_2011) ||
                    m_filter.AccountTypeName.Equals(AccountTypeName.Supervisor_PostSP4))     // V7
                {
                    // Only the seven listed account types get the two drop-down columns. For all
                    // other types, the grid ends after the user-defined name column.
                    DataGridTextBoxColumn cs5 = new DataGridTextBoxColumn();
                    cs5.MappingName = "DropDownListName";
                    cs5.HeaderText = ResourceMgr.getResourceString("map.header.dropdownlist");
                    cs5.Width = columnWidth + 10;
                    cs5.ReadOnly = true;		// user can not change in MUP
                    tsFieldMapping.GridColumnStyles.Add(cs5);

                    // sync drop down = allowed
                    string syncDropDownMsg = WinUIUtils.getResourceString("warn.settings.dropdown.change");
                    // The check box column shows its own warning text when toggled. Its state
                    // changes are routed to OnCheckBox_StateChanged.
                    OpportunityDataGridCheckBoxColumn cs7 = new OpportunityDataGridCheckBoxColumn(dgOpportunityFieldMapping, appName, syncDropDownMsg, true);
                    cs7.OpportunityCheckBoxStateChanged += new OpportunityCheckBoxStateChangedEventHandler(OnCheckBox_StateChanged);
                    cs7.MappingName = "SyncDropDown";
                    cs7.HeaderText = ResourceMgr.getResourceString("map.header.syncdropdown");
                    cs7.Width = 110;
                    // AllowNull false keeps the check box to two states, so SyncDropDown never
                    // shows an indeterminate value.
                    cs7.AllowNull = false;
                    tsFieldMapping.GridColumnStyles.Add(cs7);
                }
                                
                dgOpportunityFieldMapping.TableStyles.Add(tsFieldMapping);
                log.Debug("/createOppFieldMappingTableStyle");
            }
            catch (Exception ex)
            {
                log.Warn("/createOppFieldMappingTableStyle: " + ex.Message);
                GlobalUtils.Message(ex.Message);
            }
        }
        #endregion

        #region OnCheckBox Event Handling

        /// <summary>
        /// Refreshes the usage bar and shows a warning if the lists now overflow. OK is enabled
        /// either way, and the hard check happens again in ValidateFormData.
        /// </summary>
        private void OnCheckBox_StateChanged(object sender, CheckBoxStateChangedEventArgs e)
        {
            IsConfigDataSizeValid();    // ConfigDataUsageProgressBar;
            btnOKNext.Enabled = true;
        }

        /// <summary>
        /// ConfigData size check
        /// </summary>
        /// <returns>true - valid, false - invalid</returns>
        private bool IsConfigDataSizeValid()
        {
            // Any exception from the update, not only the size-exceeded one, is shown as a warning
            // and reported as invalid.
            try
            {
                UpdateConfigDataUsageProgressBar(true);
            }
            catch (Exception ex)
            {
                GlobalUtils.Message(ex.Message, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Each column after the record number gets the widest of its header text, its widest cell
        /// text and an equal share of the grid width, plus 2 pixels. For example, a 572-pixel grid
        /// with 5 columns gives a share of 114, so a column whose texts measure at most 90 becomes
        /// 116 wide.
        /// </summary>
        private void ResizeFieldMappingDataGridColumns()
        {
            log.Debug("Resizing Field mapping");

            Graphics graphics = dgOpportunityFieldMapping.CreateGraphics();
            DataGridTableStyle tableStyle = null;
            DataGridColumnStyle columnStyle = null;
            DTOOpportunityFieldInfo fieldInfo = null;
            string propValue = "";
            try
            {
                // The Resize handler is hooked in InitializeComponent, so it can run before
                // OnForm_Load binds data. That case returns here.
                if (dgOpportunityFieldMapping.TableStyles == null || dgOpportunityFieldMapping.DataSource == null)
                {
                    log.Debug("/Resizing opp Field mapping");
                    return;
                }

                // Assumes the style from CreateFieldMappingTableStyle is the only one. If that
                // style failed to build, the index throws and is handled by the catch below.
                tableStyle = dgOpportunityFieldMapping.TableStyles[0];
                int columnWidth, dataWidth;

                // Obtain the width of data for each column
                DTOOpportunityFieldInfo[] fieldInfoList = (DTOOpportunityFieldInfo[])dgOpportunityFieldMapping.DataSource;
                int arrSize = fieldInfoList.Length;

                // determine each column width based on ratio of column width to total width
                double columnRatio = (double)dgOpportunityFieldMapping.Width / (double)tableStyle.GridColumnStyles.Count;

                for (int col = 1; col < tableStyle.GridColumnStyles.Count; col++)  // don't do it for rec number column
                {
                    columnStyle = tableStyle.GridColumnStyles[col];

                    // Measure the width of the column header
                    columnWidth = (int)graphics.MeasureString(columnStyle.HeaderText, dgOpportunityFieldMapping.Font).Width;

                    if (columnStyle.MappingName == "SampleData")
                    {
                        // A SampleData column takes only the equal share plus 2 pixels, without
                        // measuring its rows.
                        columnStyle.Width = (int)columnRatio + 2;   // left over space
                    }
                    else
                    {
                        for (int row = 0; row < arrSize; row++)
                        {
                            fieldInfo = fieldInfoList[row];
                            propValue = GetDTOOpportunityFieldInfoPropertyValue(fieldInfo, columnStyle.MappingName);

                            dataWidth = (int)graphics.MeasureString(propValue, dgOpportunityFieldMapping.Font).Width;
                            columnWidth = Math.Max(columnWidth, dataWidth);
                        }
                        columnStyle.Width = Math.Max(columnWidth, (int)columnRatio) + 2;    // don't want header text cut off by sortkey icon
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn(" Error - ResizeDataGridColumns: " + ex.Message);
                GlobalUtils.Message(ex.Message);
            }
            finally
            {
                // The Graphics object is released in finally, so it is freed even when measuring
                // fails.
                graphics.Dispose();
            }
            log.Debug("/Resizing Field mapping");
        }

        #region public method for get DTOFieldInfoList

        /// <summary>
        /// Returns the very array the grid is bound to, so row edits made in the grid are visible
        /// to the caller. The result is null before OnForm_Load has run.
        /// </summary>
        public DTOOpportunityFieldInfo[] GetDTOOpportunityFieldInfoList()
        {
            DTOOpportunityFieldInfo[] fiArray = (DTOOpportunityFieldInfo[])dgOpportunityFieldMapping.DataSource;
            return fiArray;
        }

        #endregion

        #region Configdata size

        /// <summary>
        /// The check fills configSize and listSize through ref. The percentage is truncated; for
        /// example, 1500 of 2000 gives 75.
        /// </summary>
        private void UpdateConfigDataUsageProgressBar(bool throwException)
        {
            string usageStr = "";
            int totalSize = ConfigDataValues.MaxConfigDataSize;
            int configSize = 0;
            int listSize = 0;
            DTOOpportunityFieldInfo[] oppFieldInofArray = (DTOOpportunityFieldInfo[])dgOpportunityFieldMapping.DataSource;
            bool isValid = WinUIUtils.CheckOpportunityDropDownListsSize(ref configSize, ref listSize, oppFieldInofArray);

            usageStr = String.Format(WinUIUtils.getResourceString("config.data.usage"), (int)((float)configSize / (float)totalSize * 100), listSize);
            // The bar is updated before any throw, so it shows an overflow even when the caller
            // then gets an exception.
            sbpOppConfigDataUsage.Update((float)configSize, (float)totalSize, usageStr);			// set the progress bar     

            // if invalid, throw exception for those need it
            if (throwException && !isValid)
            {
                // Only thrown when throwThrowException is requested; the load path passes false
                // and so never reaches this.
                throw new Exception(String.Format(WinUIUtils.getResourceString("config.maxsize.exceeded"), listSize));
            }
        }

        #endregion
										
        #region datagrid Column Style

        /// <summary>
        /// Resets the hit cell and creates the tooltip with a 200 ms delay. This runs on every
        /// load, replacing any earlier tooltip.
        /// </summary>
        private void InitializeDataGridToolTip()
        {
            hitRow = -1;
            hitColumn = -1;

            dataGridToolTip = new ToolTip();
            dataGridToolTip.InitialDelay = 200;	// in milli-seconds
        }

        /// <summary>
        /// A tooltip is shown only when a cell's text or a header's text is wider than its column,
        /// that is, when it would be cut off.
        /// </summary>
        private void DisplayDataGridToolTip(DataGrid dataGrid, Point hitPoint)
        {
            if (dataGrid.DataSource == null)
                return;

            DataGrid.HitTestInfo info = dataGrid.HitTest(hitPoint);
            
            // Get the Binding Manager
            BindingManagerBase bindingManager = this.BindingContext[dataGrid.DataSource, dataGrid.DataMember];

            Graphics graphics = dataGrid.CreateGraphics();
            DataGridTableStyle dataGridTableStyle = null;
            DataGridColumnStyle columnStyle = null;
            string toolTip = "";
            string hitCellData = "";

            if (info.Row < bindingManager.Count)
            {

                // Mouse coordinates hit a cell or column header
                if (info.Type == DataGrid.HitTestType.Cell || info.Type == DataGrid.HitTestType.ColumnHeader)
                {
                    // Nothing is redone while the mouse stays in the cell that already owns the
                    // tooltip.
                    if (info.Row != hitRow || info.Column != hitColumn)
                    {
                        // Turns off the previous tooltip before measuring the newly entered cell.
                        if (dataGridToolTip != null && dataGridToolTip.Active)
                            dataGridToolTip.Active = false;

                        dataGridTableStyle = dataGrid.TableStyles[0];					
                        columnStyle = dataGridTableStyle.GridColumnStyles[info.Column];
                        int itemWidth;

                        // Cell
                        if (info.Type == DataGrid.HitTestType.Cell)
                        {
                            // Reads the cell value through the grid's indexer, so the text
                            // measured matches what the grid is bound to.
                            hitCellData = dataGrid[info.Row, info.Column].ToString();
                            int columnWidth = columnStyle.Width;
                            SizeF itemSize = graphics.MeasureString(hitCellData, dataGrid.Font);
                            itemWidth = (int)itemSize.Width;
                            if (itemWidth > columnWidth)
                                toolTip = hitCellData;
                        }

                        // Column Header
                        if (info.Type == DataGrid.HitTestType.ColumnHeader)
                        {
                            itemWidth = (int)graphics.MeasureString(columnStyle.HeaderText, dataGrid.Font).Width;
                            if (itemWidth > columnStyle.Width)
                                toolTip = columnStyle.HeaderText;
                        }

                        // When the text fits, the hit cell is cleared, so later moves in the same
                        // cell are measured again.
                        if (toolTip != "")
                        {
                            hitRow = info.Row;
                            hitColumn = info.Column;
                            dataGridToolTip.SetToolTip(dataGrid, toolTip);
                            dataGridToolTip.Active = true;
                        }
                        else
                        {
                            hitRow = -1;
                            hitColumn = -1;
                        }						
                    }
                }
            }
            // A Graphics object is created on each mouse move and released here.
            graphics.Dispose();
        }

        private void OnOpportunityFieldMapping_MouseMove(object sender, MouseEventArgs e)
        {
            DisplayDataGridToolTip(dgOpportunityFieldMapping, new System.Drawing.Point(e.X, e.Y));
        }

        #endregion

        #region opportunities Handling

        private void OpportunityComboTextCol_DataGridComboBoxDataChanged()
        {
            btnOKNext.Enabled = true;
        }

        /// <summary>
        /// Maps a column's mapping name to the text of that property. An unknown name yields an
        /// empty string, which measures as zero width during resizing.
        /// </summary>
        private string GetDTOOpportunityFieldInfoPropertyValue(DTOOpportunityFieldInfo dtoFI, string propertyName)
        {
            string val = "";
            switch (propertyName)
            {
                case "RecNo":
                    val = dtoFI.RecNo.ToString();
                    break;
                case "HHName":
                    val = dtoFI.HHName.ToString();
                    break;
                case "DisplayName":
                    val = dtoFI.DisplayName.ToString();
                    break;
                case "UserDefinedName":
                    val = dtoFI.UserDefinedName.ToString();
                    break;
                case "SampleData":
                    val = dtoFI.SampleData.ToString();
                    break;
                case "DropDownListName":
                    val = dtoFI.DropDownListName.ToString();
                    break;
                case "SyncDropDown":
                    val = dtoFI.SyncDropDown.ToString();
                    break;
            }
            return val;
        }

        #endregion

        #region validation

        /// <summary>
        /// must check both field mapping and sync_drop_down configData size
        /// </summary>
        protected override bool ValidateFormData()
        {
            // All three checks always run. Because each failure overwrites errStr, the message
            // shown comes from the last failing check: display names first, then config size, then
            // the field mapping.
            FormValidator.ControlValidator validator = new FormValidator.ControlValidator(FormValidator.IsDataValid);
            string errStr = "";

            bool isFieldMapValid = IsFieldMappingValid();
            if (!isFieldMapValid)
                errStr = String.Format(WinUIUtils.getResourceString("warn.oppfieldmapping.empty"), m_dbCache.DatabaseFileName);

            // Besides returning a result, this refreshes the usage bar and may show its own
            // warning box.
            bool isConfigDataValid = IsConfigDataSizeValid();
            if (!isConfigDataValid)
                errStr = WinUIUtils.getResourceString("warn.configsize.exceeds.limit");

            bool isDisplayDataValid = IsDisplayDataValid();
            // This message is a literal string, not a resource string like the other two.
            if (!isDisplayDataValid)
                errStr = "Display names for mapped fields must not be empty!!!";

            // The grid's Tag carries the combined result and is set before the grid is passed to
            // FieldIsValid.
            dgOpportunityFieldMapping.Tag = (isDisplayDataValid && isFieldMapValid && isConfigDataValid);
            bool isValid = FormValidator.FieldIsValid(epDialogErrorProvider, dgOpportunityFieldMapping, errStr, validator);
            return (isValid);
        }

        /// <summary>
        /// field mapping valid once the NAME field has been found mapped
        /// </summary>
        private bool IsFieldMappingValid()
        {
            // Returns true as soon as a row whose DBName is "NAME" is found and that name differs
            // from both do-not-map strings; the second test then passes on that same row. With no
            // such row, the result is false. A null data source or a null DBName throws and is
            // reported as false.
            try
            {
                string val = ResourceUtils.getDoNotMapOldString();
                string donotsynctext = ResourceUtils.getDoNotMapString();
                bool nameFound = false;
            
                foreach (DTOOpportunityFieldInfo item in (DTOOpportunityFieldInfo[])dgOpportunityFieldMapping.DataSource)
                {
                    if (item.DBName.Equals("NAME") && !item.DBName.Equals(donotsynctext) && !item.DBName.Equals(val))
                        nameFound = true;

                    if (nameFound && !item.DBName.Equals("") && !item.DBName.Equals(donotsynctext) && !item.DBName.Equals(val))
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                log.Warn("isFieldMappingValid: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Fails if any mapped row has an empty user-defined name. Unmapped rows are ignored, and a
        /// null data source gives false through the catch.
        /// </summary>
        private bool IsDisplayDataValid()
        {
            try
            {
                foreach (DTOOpportunityFieldInfo item in (DTOOpportunityFieldInfo[])dgOpportunityFieldMapping.DataSource)
                {
                    if (item.IsMapped && item.UserDefinedName == "")
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Warn("isDisplayDataValid: " + ex.Message);
                return false;
            }
        }

        #endregion

        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed components are released, and only when disposing is true.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer Code, non form designer compatible
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private IContainer components;


        /// <summary>
        /// Lays out the grid, usage bar and labels, and moves the inherited button panel. It also
        /// hooks the MouseMove tooltip handler and the Resize column handler. Each SetChildIndex
        /// call to 0 brings that control to the front, so the last control listed ends up on top.
        /// </summary>
        private void InitializeComponent() 
        {
            Label lblDefaultOppFields;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpportunityFieldMappingForm));
            this.lblOppFieldMapping = new System.Windows.Forms.Label();
            this.dgOpportunityFieldMapping = new System.Windows.Forms.DataGrid();
            this.sbpOppConfigDataUsage = new Norreren.ControlLib.SolidProgressBar();
            lblDefaultOppFields = new System.Windows.Forms.Label();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgOpportunityFieldMapping)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 343);
            this.pnlButtons.Size = new System.Drawing.Size(606, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(384, 8);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(469, 8);
            // 
            // lblOppFieldMapping
            // 
            this.lblOppFieldMapping.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOppFieldMapping.Location = new System.Drawing.Point(16, 8);
            this.lblOppFieldMapping.Name = "lblOppFieldMapping";
            this.lblOppFieldMapping.Size = new System.Drawing.Size(572, 18);
            this.lblOppFieldMapping.TabIndex = 1;
            this.lblOppFieldMapping.Text = "Click on the Act! field names to change the handheld opportunity fieldmapping.";
            this.lblOppFieldMapping.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dgOpportunityFieldMapping
            // 
            this.dgOpportunityFieldMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgOpportunityFieldMapping.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgOpportunityFieldMapping.CaptionText = "Field Mapping";
            this.dgOpportunityFieldMapping.CaptionVisible = false;
            this.dgOpportunityFieldMapping.DataMember = "";
            this.dgOpportunityFieldMapping.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgOpportunityFieldMapping.Location = new System.Drawing.Point(16, 64);
            this.dgOpportunityFieldMapping.Name = "dgOpportunityFieldMapping";
            this.dgOpportunityFieldMapping.Size = new System.Drawing.Size(572, 255);
            this.dgOpportunityFieldMapping.TabIndex = 3;
            this.dgOpportunityFieldMapping.MouseMove += new MouseEventHandler(this.OnOpportunityFieldMapping_MouseMove);
            // 
            // sbpOppConfigDataUsage uses no layout controls, but real values 
            // 
            this.sbpOppConfigDataUsage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sbpOppConfigDataUsage.BackColor = System.Drawing.Color.Transparent;
            this.sbpOppConfigDataUsage.DrawingColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(192)), ((System.Byte)(0)));
            this.sbpOppConfigDataUsage.Location = new System.Drawing.Point(16, 319);
            this.sbpOppConfigDataUsage.Maximum = 256;
            this.sbpOppConfigDataUsage.Minimum = 0;
            this.sbpOppConfigDataUsage.Name = "sbpOppConfigDataUsage";
            this.sbpOppConfigDataUsage.PercentageMode = Norreren.ControlLib.SolidProgressBar.PercentageDrawingMode.Outside;
            this.sbpOppConfigDataUsage.Size = new System.Drawing.Size(572, 24);
            this.sbpOppConfigDataUsage.Step = 1;
            this.sbpOppConfigDataUsage.TabIndex = 4;
            this.sbpOppConfigDataUsage.Value = 0;
            // 
            // lblDefaultOppFields
            // 
            lblDefaultOppFields.Location = new System.Drawing.Point(16, 31);
            lblDefaultOppFields.Name = "lblDefaultOppFields";
            lblDefaultOppFields.Size = new System.Drawing.Size(525, 30);
            lblDefaultOppFields.TabIndex = 5;
            lblDefaultOppFields.Text = "Additional fields that will sync: Open date, Estimated close date, Actual close date, Probability, Process, Stage, Status, Record manager, Days open, Total, Weighted total and Gross margin";
            // 
            // OpportunityFieldMappingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 383);
            this.Controls.Add(lblDefaultOppFields);
            this.Controls.Add(this.sbpOppConfigDataUsage);
            this.Controls.Add(this.dgOpportunityFieldMapping);
            this.Controls.Add(this.lblOppFieldMapping);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "OpportunityFieldMappingForm";
            this.Text = "Opportunity field mapping";
            this.Resize += new System.EventHandler(this.OnForm_Resize);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.lblOppFieldMapping, 0);
            this.Controls.SetChildIndex(this.dgOpportunityFieldMapping, 0);
            this.Controls.SetChildIndex(this.sbpOppConfigDataUsage, 0);
            this.Controls.SetChildIndex(lblDefaultOppFields, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgOpportunityFieldMapping)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
