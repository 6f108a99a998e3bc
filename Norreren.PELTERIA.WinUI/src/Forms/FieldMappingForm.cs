/*
 * A dialog that lists handheld field-mapping rows in a DataGrid. Users pick each row's display
 * name from a combo column, edit its user-defined name and, for some account types, choose whether
 * to sync drop-down lists, while a progress bar shows how much config data those lists use. On
 * load the table style is built before the filter's field list is copied into a new DTOFieldInfo
 * array and bound, because the style must exist before binding. Validation, resizing, tooltips and
 * GetDTOFieldInfoList all read that same bound array. Combo and checkbox edits enable the OK
 * button.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;
using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.ControlLib;
using Norreren.Logging;
using DataGridComboBoxColumn = Norreren.ControlLib.DataGridComboBoxColumn;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// 	Form for configuring the handheld field mapping.
	/// </summary>
	public class FieldMappingForm : BaseDialogForm
	{
		private DataGridTableStyle  tsFieldMapping;
		
		/// <summary>
		/// Supplies FieldStructTable to the display-name combo and DatabaseFileName to the
		/// empty-mapping warning.
		/// </summary>
		private DTODBCache			m_dbCache;
		/// <summary>
		/// Supplies the field list, the account type that decides the drop-down columns and, when
		/// it is a PELTERIAUser, the user ID for the combo.
		/// </summary>
		private ISyncFilter			m_filter;
		
		///<summary> Track DataGridToolTips.</summary>
		private int		hitRow;
		/// <summary>
		/// Together with hitRow, this holds the cell whose tooltip is showing. The value -1 means
		/// none, so the next mouse move over any cell is tested again.
		/// </summary>
		private int		hitColumn;
		
		/// <summary>
		/// Created in InitializeDataGridToolTip during load, not by the designer, so it is null
		/// until the form has loaded.
		/// </summary>
		private ToolTip	dataGridToolTip;
		private Label lblFieldMapping;
		private DataGrid dgFieldMapping;
		private SolidProgressBar spbConfigDataUsage;


		#region Private/Protected

		private static ILogger			log = LogManager.GetLogger( "MUP" );
		private IContainer components;

		#endregion

		/// <summary>
		/// 	Initializes an instance of the class.
		/// </summary>
		public FieldMappingForm( DTODBCache dbCache, ISyncFilter filter ) : base()
		{			
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Store away the database cache and the filter
			m_dbCache = dbCache;
			m_filter = filter;
		}


		/// <summary>
		/// 	Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}

			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// 	Designer supporting method - do not change!  Use the code editor to modify.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblFieldMapping = new System.Windows.Forms.Label();
            this.dgFieldMapping = new System.Windows.Forms.DataGrid();
            this.spbConfigDataUsage = new Norreren.ControlLib.SolidProgressBar();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgFieldMapping)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 272);
            this.pnlButtons.Size = new System.Drawing.Size(562, 40);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(384, 8);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(469, 8);
            // 
            // lblFieldMapping
            // 
            this.lblFieldMapping.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFieldMapping.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblFieldMapping.Location = new System.Drawing.Point(16, 8);
            this.lblFieldMapping.Name = "lblFieldMapping";
            this.lblFieldMapping.Size = new System.Drawing.Size(528, 18);
            this.lblFieldMapping.TabIndex = 1;
            this.lblFieldMapping.Text = "Click on the Act! field names to change the handheld fieldmapping.";
            this.lblFieldMapping.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dgFieldMapping
            // 
            this.dgFieldMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgFieldMapping.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgFieldMapping.CaptionText = "Field Mapping";
            this.dgFieldMapping.CaptionVisible = false;
            this.dgFieldMapping.DataMember = "";
            this.dgFieldMapping.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgFieldMapping.Location = new System.Drawing.Point(16, 24);
            this.dgFieldMapping.Name = "dgFieldMapping";
            this.dgFieldMapping.Size = new System.Drawing.Size(528, 224);
            this.dgFieldMapping.TabIndex = 2;
            this.dgFieldMapping.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnFieldMapping_MouseMove);
            // 
            // spbConfigDataUsage
            // 
            this.spbConfigDataUsage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spbConfigDataUsage.BackColor = System.Drawing.Color.Transparent;
            this.spbConfigDataUsage.DrawingColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.spbConfigDataUsage.Location = new System.Drawing.Point(16, 248);
            this.spbConfigDataUsage.Maximum = 256;
            this.spbConfigDataUsage.Minimum = 0;
            this.spbConfigDataUsage.Name = "spbConfigDataUsage";
            this.spbConfigDataUsage.PercentageMode = Norreren.ControlLib.SolidProgressBar.PercentageDrawingMode.InvertedPercentage;
            this.spbConfigDataUsage.Size = new System.Drawing.Size(528, 24);
            this.spbConfigDataUsage.Step = 1;
            this.spbConfigDataUsage.TabIndex = 3;
            this.spbConfigDataUsage.Value = 0;
            // 
            // FieldMappingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(562, 312);
            this.Controls.Add(this.spbConfigDataUsage);
            this.Controls.Add(this.dgFieldMapping);
            this.Controls.Add(this.lblFieldMapping);
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.Name = "FieldMappingForm";
            this.Text = "Field Mapping";
            this.Resize += new System.EventHandler(this.OnForm_Resize);
            this.Controls.SetChildIndex(this.lblFieldMapping, 0);
            this.Controls.SetChildIndex(this.dgFieldMapping, 0);
            this.Controls.SetChildIndex(this.spbConfigDataUsage, 0);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgFieldMapping)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns the fieldinfo array as a hashtable.
		/// </summary>
		private Hashtable getFieldInfoAsHashtable( PELTERIAFieldInfo[] fieldInfoList )
		{
			// initialize...
			Hashtable h = new Hashtable();

			// if the array is not null...
			if ( fieldInfoList != null )
			{
				// add each item to the hashtable...
				foreach ( PELTERIAFieldInfo fieldInfo in fieldInfoList )
				{
					// Rows are keyed by HHName. Hashtable.Add throws on a duplicate or null key,
					// so the array must carry unique, non-null handheld names.
					h.Add( fieldInfo.HHName, fieldInfo );
				} // end foreach
			} // end if

			// return the hashtable...
			return h;
		} // end getFieldInfoAsHashtable

		/// <summary>
		/// Summary description for FormLoad.
		/// </summary>
		protected override void OnForm_Load( object sender, System.EventArgs e )
		{
			// Skips all binding in the designer, where no cache or filter has been passed in.
			if( DesignMode )
			{
				return;
			}

			// First, need to CreateHandheldTableStyle 
			if ( m_filter is PELTERIAUser )
			{
				// Only an PELTERIAUser filter supplies a user ID to the combo box; other filter types
				// pass null.
				CreateFieldMappingTableStyle(((PELTERIAUser) m_filter).ID);
			}
			else
			{
				// A null user ID is handed to the combo box for any filter that is not a
				// PELTERIAUser.
				CreateFieldMappingTableStyle(null );
			}

			
			// Set DataSource for handheld tables, after the tablestyle has been created.
			DTOFieldInfo[] arrayList = FieldMapUtil.CreateNewFieldMappingDataSource(m_filter.DTOFieldInfoList);
			// This array is the one later returned by GetDTOFieldInfoList and scanned by every
			// validation check, so grid edits land directly in it.
			dgFieldMapping.DataSource = arrayList;
			// Passing false only draws the usage on load; an over-limit size is not reported until
			// a checkbox changes or the form validates.
			UpdateConfigDataUsageProgressBar(false);
			
			// Set Form Title
			SetFormTitle();

			// Set ToolTip
			InitializeDataGridToolTip();

			base.OnForm_Load(sender, e);

		} // end formload


		
		/// <summary>
		/// Nothing is persisted here; edits stay in the bound array exposed by GetDTOFieldInfoList.
		/// </summary>
		protected override void SaveFormData()
		{
		} // end save form data

		private void OnForm_Resize(object sender, System.EventArgs e)
		{
			// Column widths are recomputed from the current grid width on every resize.
			ResizeFieldMappingDataGridColumns();
		} // end onform resize

		
		/// <summary>
		/// Builds four fixed columns: record number, display-name combo, user-defined name and
		/// sample data. Two drop-down list columns are added for the account types listed below.
		/// Any exception is logged and shown to the user, and the grid may then have no style at
		/// all.
		/// </summary>
		private void CreateFieldMappingTableStyle(string userID)
		{
			try
			{
				// Remove the tablestyle, in case this gets invoked more than once.
				if  (tsFieldMapping != null && dgFieldMapping.TableStyles.Contains(tsFieldMapping))
				{
					// A stale style is removed first, because the table styles collection rejects
					// a second style with the same mapping name.
					dgFieldMapping.TableStyles.Remove(tsFieldMapping);
				}


				// Make all columns the same width...
				int columnWidth = 120;

				// New table style...
				tsFieldMapping = new DataGridTableStyle();
				// A DataGrid bound to an array matches styles by the array type's name, so this
				// must stay in step with the DTOFieldInfo[] data source.
				tsFieldMapping.MappingName = "DTOFieldInfo[]";
				tsFieldMapping.AlternatingBackColor  = Color.LightGray;



				// Record number
				DataGridTextBoxColumn txtCol = new DataGridTextBoxColumn();
				txtCol.MappingName = "RecNo";
				txtCol.HeaderText  = ResourceMgr.getResourceString("map.header.recno");
				// The resize loop starts at column 1, so this 25 pixel width is never
				// recalculated.
				txtCol.Width = 25;
				txtCol.ReadOnly = true;
				tsFieldMapping.GridColumnStyles.Add(txtCol);
				// Display name
				string fieldMapChangeString = WinUIUtils.getResourceString("warn.settings.fieldmap.change");
				
				string unMappedFieldName = ResourceUtils.getDoNotMapString();
				string assemblyName = GlobalUtils.GetPELTERIAApplicationName();
				DTODatagridComboBox comboBox = new DTODatagridComboBox ( 
					true, 
					true, 
					fieldMapChangeString, 
					unMappedFieldName, 
					ref dgFieldMapping, 
					assemblyName, 
					m_dbCache.FieldStructTable, 
					userID);

				ControlLib.DataGridComboBoxColumn comboTextCol = new DataGridComboBoxColumn( comboBox);
				// Any change of display name enables OK.
				comboTextCol.DataGridComboBoxDataChanged += new DataGridComboBoxDataChangedEventHandler(this.ComboTextCol_DataGridComboBoxDataChanged);
				comboTextCol.MappingName  = "DisplayName";
				comboTextCol.HeaderText  = ResourceMgr.getResourceString("map.header.displayname");
				comboTextCol.Width = columnWidth + 20;
				
				this.tsFieldMapping.GridColumnStyles.Add( comboTextCol );

				// Hideous hack to make the combo box drop down. Required after 
				// adding a ComboBox via DataGridComboBoxColumn.
				this.tsFieldMapping.PreferredRowHeight = comboTextCol.ColumnComboBox.Height + 3;

				// DropDownList lets the user pick only listed names, not type free text.
				comboTextCol.ColumnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;


				// UDN
				txtCol = new DataGridTextBoxColumn();
				txtCol.MappingName = "UserDefinedName";
				txtCol.HeaderText = ResourceMgr.getResourceString("map.header.udn");
				txtCol.Width = columnWidth + 20;
				// This column is the only editable text column. IsDisplayDataValid rejects mapped
				// rows left empty here.
				txtCol.ReadOnly = false;
				tsFieldMapping.GridColumnStyles.Add(txtCol);

				// Sample Data
				txtCol = new DataGridTextBoxColumn();
				txtCol.MappingName = "SampleData";
				txtCol.HeaderText = ResourceMgr.getResourceString("map.header.sampledata");
				txtCol.Width = columnWidth + 20;
				// Sample data is shown only; ResizeFieldMappingDataGridColumns gives it a fixed
				// share of the width.
				txtCol.ReadOnly = true;
				tsFieldMapping.GridColumnStyles.Add(txtCol);


				// The dropdown list columns are shown only for the account types
				// that support dropdown list synchronization.

				// Dropdown list name
				if ( m_filter.AccountTypeName == AccountTypeName.FaceToFaceAccount ||
					 m_filter.AccountTypeName == AccountTypeName.FaceToFaceManager ||
					 m_filter.AccountTypeName == AccountTypeName.FaceToFaceService ||
					 m_filter.AccountTypeName == AccountTypeName.FlashAccount ||
					 m_filter.AccountTypeName == AccountTypeName.FlashManager ||
					 m_filter.AccountTypeName == AccountTypeName.CRMProService ||
					 m_filter.AccountTypeName == AccountTypeName.WebAppAccount )
				{


					// Only the seven account types above get these two extra columns. Other types
					// have four columns, which changes the width share computed when resizing.
					txtCol = new DataGridTextBoxColumn();
					txtCol.MappingName = "DropDownListName";
					txtCol.HeaderText = ResourceMgr.getResourceString("map.header.dropdownlist");
					txtCol.Width = columnWidth + 10;
					txtCol.ReadOnly = true;
					tsFieldMapping.GridColumnStyles.Add(txtCol);

					string dropDownChangeString = WinUIUtils.getResourceString("warn.settings.dropdown.change");
					ControlLib.DataGridCheckBoxColumn syncDropDownListCol = 
						new ControlLib.DataGridCheckBoxColumn(
						dgFieldMapping, 
						assemblyName, 
						dropDownChangeString, 
						true);
					// Toggling a sync checkbox re-checks the config data size and enables OK.
					syncDropDownListCol.CheckBoxStateChanged += new ControlLib.CheckBoxStateChangedEventHandler(OnCheckBox_StateChanged);			
					syncDropDownListCol.MappingName  = "SyncDropDown";
					syncDropDownListCol.HeaderText  = ResourceMgr.getResourceString("map.header.syncdropdown");
					syncDropDownListCol.Width = 110;
					// AllowNull false keeps the checkbox to checked or unchecked, with no
					// indeterminate state.
					syncDropDownListCol.AllowNull = false;
					tsFieldMapping.GridColumnStyles.Add( syncDropDownListCol );					
				}

				// Add the field mapping table style.
				dgFieldMapping.TableStyles.Add(tsFieldMapping);

				log.Debug("/createFieldMappingTableStyle");
			}
			catch(Exception ex)
			{
				// A failure is reported but not rethrown, so the form still opens.
				log.Warn("/createFieldMappingTableStyle: " + ex.Message);
				GlobalUtils.Message(ex.Message);
			} // end try / catch

		} // end createFieldMappingTableStyle


		private void OnCheckBox_StateChanged(object sender, CheckBoxStateChangedEventArgs e)
		{
			// The return value is ignored here; an over-limit size is shown as a message, and
			// ValidateFormData repeats the check.
			IsConfigDataSizeValid();
			btnOKNext.Enabled = true; 
		} // end OnCheckBox_StateChanged

		/// <summary>
		/// The progress bar is updated in throwing mode. The exceeded-limit exception becomes a
		/// warning message and a false result.
		/// </summary>
		private bool IsConfigDataSizeValid()
		{
			try
			{
				UpdateConfigDataUsageProgressBar(true);
			} // end try
			catch(Exception ex)
			{
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Exclamation);
				return false;
			} // end catch
			return true;
		} // end IsConfigDataSizeValid

		
	
		/// <summary>
		/// 	Resize the columns according to the contents
		/// </summary>
		private void ResizeFieldMappingDataGridColumns()
		{
			log.Debug("Resizing Field mapping");
		
			// The graphics object is used only to measure text and is disposed in the finally
			// block, even on the early return.
			Graphics graphics = dgFieldMapping.CreateGraphics();
			DataGridTableStyle dataGridTableStyle = null;
			DataGridColumnStyle columnStyle = null;
			DTOFieldInfo fi = null;
			string columnText = "";

			try
			{

				// Returns before measuring when nothing is bound yet, such as a resize before the
				// form loads.
				if ( dgFieldMapping.TableStyles == null || dgFieldMapping.DataSource == null )
				{
					log.Debug("/Resizing Field mapping");
					return;
				}


				// If building the table style failed, this index throws and the catch reports it.
				dataGridTableStyle = dgFieldMapping.TableStyles[0];

				int itemLength;
				int headerLength;
				int rows;

				DTOFieldInfo[] arrayList = (DTOFieldInfo[] ) dgFieldMapping.DataSource;
				rows = arrayList.Length;
				// This is the grid width divided by the column count, not by two. For example, 528
				// pixels over 6 columns gives 88.0, and over 4 columns gives 132.0.
				double halfWidth = (double) dgFieldMapping.Width / dataGridTableStyle.GridColumnStyles.Count;

				// Starts at 1 to leave the record-number column at its fixed width.
				for(int iCtr = 1; iCtr < dataGridTableStyle.GridColumnStyles.Count; iCtr++)
				{
				
					columnStyle = dataGridTableStyle.GridColumnStyles[iCtr];
					headerLength = (int)graphics.MeasureString(columnStyle.HeaderText, dgFieldMapping.Font).Width;
					// Iterate through the items in the current column
					if (columnStyle.MappingName == "SampleData")
					{
						// Sample data ignores content length: an 88.0 share becomes 90 pixels.
						columnStyle.Width = (int) halfWidth + 2;
					}
					else
					{
						for(int row = 0; row < rows; row++)
						{

							fi = arrayList[row];
							// Mapping names not handled by GetDTOFieldInfoPropertyValue yield "",
							// so such columns size by header only.
							columnText = GetDTOFieldInfoPropertyValue(fi, columnStyle.MappingName);

							itemLength = (int) graphics.MeasureString(columnText, dgFieldMapping.Font).Width; 
							headerLength =Math.Max(headerLength, itemLength);
						} // end for row
						// The column takes its widest text or its equal share, whichever is
						// larger, plus 2. With widest text 150 and a share of 88 it gets 152.
						columnStyle.Width = Math.Max(headerLength, (int)halfWidth)+2;
					} //end if

				} // end for
			} // end try
			catch(Exception ex)
			{
				log.Warn(" Error - ResizeDataGridColumns: " + ex.Message);
				GlobalUtils.Message(ex.Message);
			}
			finally
			{
				graphics.Dispose();	
			} // end try / catch

			log.Debug("/Resizing Field mapping");
		} // end ResizeFieldMappingDataGridColumns
			
		/// <summary>
		/// 	Retrieves the latest data for the field mapping.
		/// </summary>
		public DTOFieldInfo[] GetDTOFieldInfoList() 
		{
			// Returns the bound array itself, including edits, or null before the form has loaded.
			return (DTOFieldInfo[]) dgFieldMapping.DataSource;
				
		} // end GetDTOFieldInfoList

		private void UpdateConfigDataUsageProgressBar(bool throwException)
		{
			string text = "";
			int maxSize = ConfigDataValues.MaxConfigDataSize;
			int dropDownListSize = 0;
			int dropDownListRecordsCount = 0;

			DTOFieldInfo[] fieldInfo = (DTOFieldInfo[])dgFieldMapping.DataSource;
			// Fills the total drop-down list size and record count through the ref arguments. A
			// false result is treated below as exceeding the limit.
			bool oldMaxValue = WinUIUtils.CheckDropDownListsSize( ref dropDownListSize, ref dropDownListRecordsCount, fieldInfo );
			// The percentage truncates toward zero: a size of 130 against a maximum of 520 shows
			// 25, and 131 also shows 25.
			text = String.Format( WinUIUtils.getResourceString( "config.data.usage" ), ( int )( ( ( float )dropDownListSize / ( float )maxSize ) * 100 ), dropDownListRecordsCount );
			// The bar is updated before any throw, so it still shows usage when the limit is
			// exceeded.
			spbConfigDataUsage.Update( ( float )dropDownListSize, ( float )maxSize, text );
			if ( throwException )
			{
				if ( !oldMaxValue )
					throw new Exception( String.Format( WinUIUtils.getResourceString( "config.maxsize.exceeded" ), dropDownListRecordsCount ) );
			}
		}

		#region DataGridToolTip
		private void InitializeDataGridToolTip()
		{
		    // Starting at -1 makes the first hovered cell count as a new one.
		    hitRow = -1;
		    hitColumn = -1;
		    dataGridToolTip = new ToolTip();
		    // The tool only has an initial delay.
		    dataGridToolTip.InitialDelay = 200;
		} 

		private void DisplayDataGridToolTip(DataGrid dataGrid, Point hitPoint)
		{

			// An unbound grid gets no tooltip and no graphics object.
			if(dataGrid.DataSource == null)
			{
				return;
			}

			DataGrid.HitTestInfo hitTestInfo = dataGrid.HitTest(hitPoint);
			BindingManagerBase bindingManagerBase = this.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
			Graphics graphics = dataGrid.CreateGraphics();
			DataGridTableStyle dataGridTableStyle = null;
			DataGridColumnStyle columnStyle = null;

			string strToolTip = "";
			string contents = "";

			// A header hit reports row -1, which is below Count, so headers pass this check;
			// points below the last data row do not.
			if(hitTestInfo.Row < bindingManagerBase.Count)
			{

				if (hitTestInfo.Type == DataGrid.HitTestType.Cell || 
					hitTestInfo.Type == DataGrid.HitTestType.ColumnHeader)
				{

					// Work is done only when the hovered cell changes, so moving within one cell
					// keeps the current tooltip.
					if (hitTestInfo.Row != hitRow || hitTestInfo.Column != hitColumn)
					{

						// If the active state of the tool tip is 
						// true, call to turn it off.
						if (dataGridToolTip != null && dataGridToolTip.Active)
						{
							dataGridToolTip.Active = false;
						}
								 
						dataGridTableStyle = dataGrid.TableStyles[0];
						// Assumes the field-mapping style is the grid's only style, at index 0.
						columnStyle = dataGridTableStyle.GridColumnStyles[hitTestInfo.Column];

						int contentsWidth;
						int headerWidth;


						// Mouse on a cell...
						if (hitTestInfo.Type == DataGrid.HitTestType.Cell)
						{

							// The DataGrid indexer returns the cell's value, which is then
							// converted to text for measuring.
							contents = dataGrid[hitTestInfo.Row, hitTestInfo.Column].ToString();
							SizeF sf = graphics.MeasureString(contents, dataGrid.Font);
							contentsWidth = (int) sf.Width;
					
							// Is the column width less than the width of the
							// contents of the cell?
							if (contentsWidth > columnStyle.Width)
							{
								strToolTip = contents;
							}

						}

						// Mouse on column header...
						if (hitTestInfo.Type == DataGrid.HitTestType.ColumnHeader)
						{
							headerWidth = (int) graphics.MeasureString(columnStyle.HeaderText, dataGrid.Font).Width;
							if  (headerWidth > columnStyle.Width)
							{
								strToolTip = columnStyle.HeaderText;
							}
						}

						// With no tooltip, the hit cell is cleared so the next move is tested
						// again. Any earlier tooltip was already switched off above.
						if (strToolTip != "")
						{
							hitRow = hitTestInfo.Row;
							hitColumn = hitTestInfo.Column;
							// The tooltip is attached to the whole grid, so only one text is shown
							// at a time.
							dataGridToolTip.SetToolTip(dataGrid, strToolTip);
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
			graphics.Dispose();
		} // end DisplayDataGridToolTip


		private void OnFieldMapping_MouseMove(object sender, MouseEventArgs e)
		{
			DisplayDataGridToolTip(dgFieldMapping, new Point(e.X, e.Y));
		} // end OnFieldMapping_MouseMove
		#endregion
		
		
		private void ComboTextCol_DataGridComboBoxDataChanged()
		{
			// Enables OK after any combo edit, without re-running validation.
			btnOKNext.Enabled = true; 
		} // end ComboTextCol_DataGridComboBoxDataChanged

		/// <summary>
		/// Returns the DTOFieldInfo property value as a string.
		/// </summary>
		private string GetDTOFieldInfoPropertyValue( DTOFieldInfo dtoFI, string propertyName)
		{
			// initialize...
			string retVal = "";

			// Maps a column's mapping name to that row's property as text. Unknown names return
			// "".
			switch (propertyName)
			{
				case "RecNo":
					retVal = dtoFI.RecNo.ToString();
					break;
				case "HHName":
					retVal = dtoFI.HHName.ToString();
					break;
				case "DisplayName":				
					retVal = dtoFI.DisplayName.ToString();
					break;
				case "UserDefinedName":				
					retVal = dtoFI.UserDefinedName.ToString();
					break;
				case "SampleData":
					retVal=dtoFI.SampleData.ToString();
					break;
				case "DropDownListName":
					retVal = dtoFI.DropDownListName.ToString();
					break;
				case "SyncDropDown":
					retVal = dtoFI.SyncDropDown.ToString();
					break;
			}

			// return the retval...
			return retVal;
		} // end GetDTOFieldInfoPropertyValue

		/// <summary>
		/// The three checks always all run, and each failure overwrites validateText. If several
		/// fail, the display-name message wins over the size message, which wins over the mapping
		/// message. The size check also shows its own message box.
		/// </summary>
		protected override bool ValidateFormData()
		{
			FormValidator.ControlValidator customValidator = new FormValidator.ControlValidator( FormValidator.IsDataValid );
						
			string validateText = "";
			
			bool checkFieldMapping = IsFieldMappingValid();
			if (checkFieldMapping == false)
			{
				validateText = String.Format( WinUIUtils.getResourceString( "warn.fieldmapping.empty" ), m_dbCache.DatabaseFileName);
			}

			bool checkConfigDataSize = IsConfigDataSizeValid();
			if ( checkConfigDataSize == false )
			{
				validateText = WinUIUtils.getResourceString( "warn.configsize.exceeds.limit" );
			}

			bool checkDisplayNames = IsDisplayDataValid();
			if ( checkDisplayNames == false )
			{
				validateText = "Display names for mapped fields must not be empty!!!";
			}

			// The combined result is stored in the grid's Tag next to the
			// FormValidator.IsDataValid delegate passed to FieldIsValid.
			dgFieldMapping.Tag = checkFieldMapping && checkConfigDataSize && checkDisplayNames;

			bool fieldIsValid =
				FormValidator.FieldIsValid(
				epDialogErrorProvider, 
				dgFieldMapping, 
				validateText, 
				customValidator ); 
			return fieldIsValid;
		} // end - validateFormData

		/// 
		///		Check if One of the fields in the datagrid has following values
		///		Firstname   Lastname    Company
		/// 
		private bool IsFieldMappingValid()
		{
			// Scans DBName, not display name, for FIRSTNAME, LASTNAME and COMPANYNAME. It returns
			// true at the row where the last of the three is found; rows FIRSTNAME, CITY,
			// LASTNAME, COMPANYNAME succeed at the fourth. A missing name, or any exception such
			// as an unbound grid, gives false.
			try
			{
				DTOFieldInfo fieldInfo;
				DTOFieldInfo[] tableArray = ( DTOFieldInfo[] )dgFieldMapping.DataSource;
				string unMappedFieldName = ResourceUtils.getDoNotMapOldString();
				string unMappedFieldName_new = ResourceUtils.getDoNotMapString();
				bool foundFirstName = false;
				bool foundLastName = false;
				bool foundCompany = false;

				// Need to check only for Firstname, Lastname and Company

				for ( int i = 0; i < tableArray.Length; i++ )
				{
					fieldInfo = tableArray[ i ];
					
					if((fieldInfo.DBName.Equals("FIRSTNAME")) && (!fieldInfo.DBName.Equals(unMappedFieldName_new)) && (!fieldInfo.DBName.Equals(unMappedFieldName)))
					{
						foundFirstName = true;					
					}					
						if((fieldInfo.DBName.Equals("LASTNAME")) && (!fieldInfo.DBName.Equals(unMappedFieldName_new)) && (!fieldInfo.DBName.Equals(unMappedFieldName)))
						{
							foundLastName = true;
						}
							if((fieldInfo.DBName.Equals("COMPANYNAME")) && (!fieldInfo.DBName.Equals(unMappedFieldName_new)) && (!fieldInfo.DBName.Equals(unMappedFieldName)))
							{
								foundCompany = true;
							}						
					
					if (foundFirstName == true)
					{
						if(foundLastName == true)
						{
							if(foundCompany == true)
							{
							// Once all three names are seen, the current row is the one that
							// completed the set, so this check on it passes.
							if((fieldInfo.DBName != "") && (!fieldInfo.DBName.Equals(unMappedFieldName_new)) && (!fieldInfo.DBName.Equals(unMappedFieldName)))
							{
									return true;
								}
								}
							}
						}
					}

				return false;
				

			}
			catch( Exception ex )
			{
				log.Warn("isFieldMappingValid: " + ex.Message);
				return false;
			} // end try
		} // end IsFieldMappingValid

		/// <summary>
		/// Returns false at the first row reported as mapped whose user-defined name is exactly "".
		/// A null name does not equal "" and passes. Any exception also gives false.
		/// </summary>
		private bool IsDisplayDataValid()
		{
			try
			{
				DTOFieldInfo fieldInfo;
				DTOFieldInfo[] tableArray = ( DTOFieldInfo[] )dgFieldMapping.DataSource;

				for ( int i = 0; i < tableArray.Length; i++ )
				{
					fieldInfo = tableArray[ i ];

					if ( fieldInfo.IsMapped )
					{
						if ( fieldInfo.UserDefinedName == "" )
						{
							return false;
						}
					}
				}

				return true;
			}
			catch( Exception ex )
			{
				log.Warn("isDisplayDataValid: " + ex.Message);
				return false;
			} // end try
		}
	} // end class
} // end namespace
