using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.ControlLib;
using Norreren.PELTERIA.WinUI.ColumnStyles;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.Shared;
using Norreren.Logging;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Dialog for editing the weekly sync schedule and the wait time between sync sessions.
	/// </summary>
	public class SchedulingForm : BaseDialogForm
	{
		private DataGridTableStyle tsSchedule;
		private PELTERIAAppSettingsMUP m_appSettings = null;
		private System.Windows.Forms.GroupBox groupWaitTime;
		private System.Windows.Forms.Label lblminutes;
		private System.Windows.Forms.Label lblHours;
		private System.Windows.Forms.DataGrid dgSchedule;
		private System.Windows.Forms.Label lblSchedulingSession;
		private System.Windows.Forms.NumericUpDown nudWaitMinutes;
		private System.Windows.Forms.Label lblWaitTimes;
		private System.Windows.Forms.NumericUpDown nudWaitHours;
		private System.Windows.Forms.GroupBox gbSchedule;
		private System.Windows.Forms.Label lblNote;
		private System.ComponentModel.IContainer components;

		public SchedulingForm(PELTERIAAppSettingsMUP appSettings)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//set local reference to the schedule settings
			m_appSettings = appSettings;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{			
			if( disposing )
			{		
				if(components != null)
				{
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
            groupWaitTime = new GroupBox();
            lblWaitTimes = new Label();
            lblSchedulingSession = new Label();
            nudWaitMinutes = new NumericUpDown();
            nudWaitHours = new NumericUpDown();
            lblminutes = new Label();
            lblHours = new Label();
            gbSchedule = new GroupBox();
            lblNote = new Label();
            dgSchedule = new DataGrid();
            pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(epDialogErrorProvider)).BeginInit();
            groupWaitTime.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(nudWaitMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(nudWaitHours)).BeginInit();
            gbSchedule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(dgSchedule)).BeginInit();
            SuspendLayout();
            // 
            // pnlButtons
            // 
            pnlButtons.Location = new Point(0, 392);
            pnlButtons.Size = new Size(706, 40);
            // Mono validates on the way into the button's panel too, so Cancel's panel must not cause it.
            pnlButtons.CausesValidation = false;
            // 
            // btnOKNext
            // 
            btnOKNext.Location = new Point(540, 8);
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(620, 8);
            btnCancel.CausesValidation = false;
            // 
            // groupWaitTime
            // 
            groupWaitTime.Controls.Add(lblWaitTimes);
            groupWaitTime.Controls.Add(lblSchedulingSession);
            groupWaitTime.Controls.Add(nudWaitMinutes);
            groupWaitTime.Controls.Add(nudWaitHours);
            groupWaitTime.Controls.Add(lblminutes);
            groupWaitTime.Controls.Add(lblHours);
            groupWaitTime.FlatStyle = FlatStyle.System;
            groupWaitTime.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            groupWaitTime.Location = new Point(16, 8);
            groupWaitTime.Name = "groupWaitTime";
            groupWaitTime.Size = new Size(680, 64);
            groupWaitTime.TabIndex = 1;
            groupWaitTime.TabStop = false;
            groupWaitTime.Text = "Wait time between sync sesions";
            // 
            // lblWaitTimes
            // 
            lblWaitTimes.FlatStyle = FlatStyle.System;
            lblWaitTimes.Location = new Point(16, 40);
            lblWaitTimes.Name = "lblWaitTimes";
            lblWaitTimes.TabIndex = 7;
            lblWaitTimes.Text = "* Longer wait times will reduce the load on the server computer";
            lblWaitTimes.Size = new System.Drawing.Size(352, 18);
            // 
            // lblSchedulingSession
            // 
            lblSchedulingSession.FlatStyle = FlatStyle.System;
            lblSchedulingSession.Location = new Point(16, 17);
            lblSchedulingSession.Name = "lblSchedulingSession";
            lblSchedulingSession.TabIndex = 6;
            lblSchedulingSession.Text = "* All selected users synced each session";
            lblSchedulingSession.Size = new System.Drawing.Size(366, 18);
            // 
            // nudWaitMinutes
            // 
            nudWaitMinutes.Increment = new decimal(new int[] {
                                                              5,
                                                              0,
                                                              0,
                                                              0});
            nudWaitMinutes.Location = new Point(608, 23);
            nudWaitMinutes.Maximum = new decimal(new int[] {
                                                            55,
                                                            0,
                                                            0,
                                                            0});
            nudWaitMinutes.Name = "nudWaitMinutes";
            nudWaitMinutes.Size = new Size(56, 21);
            nudWaitMinutes.TabIndex = 5;
            nudWaitMinutes.Value = new decimal(new int[] {
                                                             15,
                                                             0,
                                                             0,
                                                             0});
            nudWaitMinutes.Validating += new CancelEventHandler(OnWaitMinutes_Validating);
            // 
            // nudWaitHours
            // 
            nudWaitHours.Location = new Point(480, 23);
            nudWaitHours.Maximum = new decimal(new int[] {
                                                             23,
                                                             0,
                                                             0,
                                                             0});
            nudWaitHours.Name = "nudWaitHours";
            nudWaitHours.Size = new Size(56, 21);
            nudWaitHours.TabIndex = 3;
            nudWaitHours.Validating += new CancelEventHandler(OnWaitHours_Validating);
            // 
            // lblminutes
            // 
            lblminutes.FlatStyle = FlatStyle.System;
            lblminutes.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            lblminutes.ImeMode = ImeMode.NoControl;
            lblminutes.Location = new Point(544, 24);
            lblminutes.Name = "lblminutes";
            lblminutes.Size = new Size(56, 18);
            lblminutes.TabIndex = 4;
            lblminutes.Text = "Minutes:";
            lblminutes.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblHours
            // 
            lblHours.FlatStyle = FlatStyle.System;
            lblHours.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            lblHours.ImeMode = ImeMode.NoControl;
            lblHours.Location = new Point(424, 24);
            lblHours.Name = "lblHours";
            lblHours.Size = new Size(48, 18);
            lblHours.TabIndex = 2;
            lblHours.Text = "Hours:";
            lblHours.TextAlign = ContentAlignment.MiddleRight;
            // 
            // gbSchedule
            // 
            gbSchedule.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            gbSchedule.Controls.Add(lblNote);
            gbSchedule.Controls.Add(dgSchedule);
            gbSchedule.FlatStyle = FlatStyle.System;
            gbSchedule.Location = new Point(16, 88);
            gbSchedule.Name = "gbSchedule";
            gbSchedule.Size = new Size(680, 304);
            gbSchedule.TabIndex = 2;
            gbSchedule.TabStop = false;
            gbSchedule.Text = "Weekly downtime schedule - click on cell to toggle RUNNING/STOPPED times";
            // 
            // lblNote
            // 
            lblNote.FlatStyle = FlatStyle.System;
            lblNote.Location = new Point(16, 258);
            lblNote.Name = "lblNote";
            lblNote.TabIndex = 15;
            lblNote.Text = "NOTE: Settings are based on the local time of this computer.";
            lblNote.Size = new System.Drawing.Size(426, 18);
            // 
            // dgSchedule
            // 
            dgSchedule.AllowNavigation = false;
            dgSchedule.AllowSorting = false;
            dgSchedule.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            dgSchedule.BackgroundColor = Color.White;
            dgSchedule.CaptionText = "Hour of day";
            dgSchedule.DataMember = "";
            dgSchedule.HeaderForeColor = SystemColors.ControlText;
            dgSchedule.Location = new Point(16, 34);
            dgSchedule.Name = "dgSchedule";
            dgSchedule.PreferredColumnWidth = 20;
            dgSchedule.PreferredRowHeight = 20;
            dgSchedule.RowHeadersVisible = false;
            dgSchedule.RowHeaderWidth = 0;
            dgSchedule.Size = new Size(648, 205);
            dgSchedule.TabIndex = 0;
            ttTooltip.SetToolTip(this.dgSchedule, "Adjust the \"Running/stopped\" time as required by clicking inside a specific \"hour" +
                "/day\" cell ");
            // 
            // SchedulingForm
            // 
            ClientSize = new Size(706, 432);
            Controls.Add(gbSchedule);
            Controls.Add(this.groupWaitTime);
            MaximizeBox = true;
            MinimizeBox = true;
            Name = "SchedulingForm";
            Text = "Customize Syncing";
            Controls.SetChildIndex(this.pnlButtons, 0);
            Controls.SetChildIndex(this.groupWaitTime, 0);
            Controls.SetChildIndex(gbSchedule, 0);
            pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(epDialogErrorProvider)).EndInit();
            groupWaitTime.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(nudWaitMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(nudWaitHours)).EndInit();
            gbSchedule.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(dgSchedule)).EndInit();
            ResumeLayout(false);
        }
		#endregion
		
		#region BaseForm overrides
		protected override string DialogAbortedWarningMessage {
			get {
				return WinUIUtils.getResourceString("warn.changes.discarded");
			}
		}
		
		protected override void OnForm_Load(object sender, EventArgs e)
		{
			// The grid and spinner values must be filled before the base load runs, so anything
			// the base class does on load sees the stored schedule rather than the designer
			// defaults.
			InitSchedule();
			base.OnForm_Load(sender,e);
			SetFormTitle();
		}		
		

		protected override void SaveFormData()
		{
			for(int i=0; i<7; i++)
			{
				for (int j = 0; j < 24; j++)
				{					
					// Grid column 0 holds the day name, so hour j of the settings is read from
					// grid column j+1; row i is the day in the same Sunday-first order used when
					// the table was built.
					m_appSettings.SyncSchedule.DailySchedule[i][j] = (bool)dgSchedule[i,(j+1)];
				}
			}
			// Save new Schedule time
			m_appSettings.SyncSchedule.Hours = (Int32)Convert.ToInt16(nudWaitHours.Value);
			// Convert.ToInt16 then widening to Int32; the spinner maximums (23 hours, 55 minutes)
			// keep the value well inside Int16 range.
			m_appSettings.SyncSchedule.Minutes = (Int32)Convert.ToInt16(nudWaitMinutes.Value);
		}
		#endregion
		        
		
		/// <summary>
		/// This function creates the schedule table for the data grid from the sync schedule
		/// settings.  Each column of the Schedule table is also formatted for the user.
		/// </summary>
		private void InitSchedule()
		{
			log.Debug("InitSchedule");
			string[] strDayNames = new string[7] {WinUIUtils.getResourceString("schedule.day.sunday"),
												  WinUIUtils.getResourceString("schedule.day.monday"),
												  WinUIUtils.getResourceString("schedule.day.tuesday"),
												  WinUIUtils.getResourceString("schedule.day.wednesday"),
												  WinUIUtils.getResourceString("schedule.day.thursday"),
												  WinUIUtils.getResourceString("schedule.day.friday"),
												  WinUIUtils.getResourceString("schedule.day.saturday")};

			//First set the schedule wait time
			nudWaitHours.Value = (decimal)m_appSettings.SyncSchedule.Hours;
			// Assigning a value outside the designer range (0 to 23 hours, 0 to 55 minutes) makes
			// NumericUpDown throw, so stored settings must stay within those bounds.
			nudWaitMinutes.Value = (decimal)m_appSettings.SyncSchedule.Minutes;

			//Create a table style for the downtime schedule
			tsSchedule = new DataGridTableStyle();

			//Setup the table and column names.  Note that the order that the columns are 
			//added to the datatable MUST be the same as the order of the DataGrid styles
			//here so that they map to each other correctly.
			DataTable dt = new DataTable("SyncSchedule");
			// The mapping name must equal the DataTable name or the grid ignores this style and
			// falls back to default columns.
			tsSchedule.MappingName = "SyncSchedule";

			DataColumn dc;
			DataRow dr;

			string dayHeaderText = WinUIUtils.getResourceString("schedule.column.dayhour");
			//first column - Day of Week
			dc = new DataColumn();
			dc.DataType = System.Type.GetType("System.String");
			dc.ColumnName = dayHeaderText;
			dc.ReadOnly = true;
			dt.Columns.Add(dc);
			//create the data grid column style for this column
			tsSchedule.GridColumnStyles.Add(CreateGridColumnStyle(false, dc.ColumnName, dayHeaderText, 80, true));

			//Add an hour column for each hour of the day (0-23)
			for (int i = 0; i < 24; i++)
			{
				//create a boolean column for each hour of the day = 0 thru 23
				dc = new DataColumn();
				dc.DataType = System.Type.GetType("System.Boolean");
				// Hour columns are named "0" to "23"; the day column sits at index 0, so hour j is
				// column j+1 in both the table and the grid indexer.
				dc.ColumnName = Convert.ToString(i);
				dt.Columns.Add(dc);
				//create the data grid column style for this column
				tsSchedule.GridColumnStyles.Add(CreateGridColumnStyle(true, dc.ColumnName, i.ToString(), 30, false));

			}

			//Now go add the row for each day of the week
			for (int i = 0; i < 7; i++)
			{
				//create row and add to schedule table
				dr = dt.NewRow();
				//add the week day name in the first column for this row
				dr[dayHeaderText] = strDayNames[i];
				// Each DailySchedule[i] is read for 24 entries, so every day array must hold at
				// least 24 values.
				for (int j = 0; j < 24; j++)
				{
					//loop thru remaining columns and add the one hour downtime value
					dr[(Convert.ToInt16(j)+1)] = (bool) m_appSettings.SyncSchedule.DailySchedule[i][j];
				}
				//add new row to the data grid
				dt.Rows.Add(dr);
			}

			//Set the new datatable as the datagrid data source
			tsSchedule.AllowSorting = false;
			dgSchedule.TableStyles.Add(tsSchedule);
			// With no "new row" line, the grid rows are exactly the seven days and indexes 0 to 6
			// map straight to DailySchedule.
			dt.DefaultView.AllowNew = false;
			dgSchedule.DataSource = dt;
			// Handlers are attached here rather than in the designer code, so calling InitSchedule
			// twice would attach them twice and toggle each click twice.
			dgSchedule.Click += new EventHandler(OnSchedule_Click);
			dgSchedule.SizeChanged +=new EventHandler(OnSchedule_SizeChanged);
			log.Debug("/InitSchedule");
		}
		
		/// <summary>
		/// This event MUST be used instead of the cell_content_click event since
		/// the cell click event never gets fired when a Boolean column is clicked in
		/// a style mode.  Instead we toggle back and forth between true and false for
		/// schedule table.  This event does work using the DG.Click event because
		/// we use the HitTest method of the Grid control to determine which cell was 
		/// clicked.  The HitTest validates the event to make sure it was inside the
		/// Grid control.  This is required because the mouse cursor can also fire events
		/// outside the grid control area which causes exceptions when we use it
		/// to determine the row and column index to the underlying datasource table.
		/// </summary>
		private void OnSchedule_Click(object sender, EventArgs e)
		{
			log.Debug("onScheduleClick");
			//get the mouse click location from and see
			//what is the cell location was clicked for the table column grid
			Point pt = new Point();
			pt = dgSchedule.PointToClient(Control.MousePosition);
			DataGrid.HitTestInfo hti = dgSchedule.HitTest(pt);

			//This is required because the HitTest returns the GridCell user clicked
			// but the underlying table may be sorted differently so need to use BindingContext
			// to get "currency manager" to properly get correct DataRowView & DataRow 
			_ = this.BindingContext[dgSchedule.DataSource, dgSchedule.DataMember];
			// Only clicks on a cell toggle; captions, headers and empty grid area give other hit
			// types and are ignored.
			if (hti.Type ==  DataGrid.HitTestType.Cell)
			{
				object value = dgSchedule[hti.Row,hti.Column];
				// The day name column holds strings, so a click there returns without change.
				if (value.GetType() != System.Type.GetType("System.Boolean"))
				{
					//don't allow clicks on the day of week header column - only want Hours of Day
					return;
				}
				else
				{
					//this forces the value to toggle back and forth between true/false
					bool tmpVal = !Convert.ToBoolean(value);
					// Writing through the grid indexer updates the bound DataTable, which
					// SaveFormData later reads back.
					dgSchedule[hti.Row,hti.Column] = tmpVal;
				
					// Just refresh the row content and update the grid controls.
					// since there wouldn't be more than one cell to be update, It would be better to fire row value change.
					this.RefreshRow(hti.Row, hti.Column);

					// Marks unsaved changes so closing without OK can warn with
					// DialogAbortedWarningMessage.
					IsFormDirty = true;
				}
			}
			log.Debug("/onScheduleClick");
		}
		  
		/// <summary>
		/// Form has been resized so we need to redraw downtime grid columns.
		/// Event only catchs end of a resize event
		/// </summary>
        private void OnSchedule_SizeChanged(object sender, EventArgs e)
		{
			ResizeScheduleDataGridColumns();
		}

		/// <summary>
		/// Schedule form window has been resized, so we'll want to resize the downtime grid.
		/// Generally this occurs when window is maximized and we should resize to fit in window.
		/// </summary>
		private void ResizeScheduleDataGridColumns()
		{
			//Resize Schedule columns
			DataGridTableStyle theTableStyle = new DataGridTableStyle();
			theTableStyle = dgSchedule.TableStyles[0];
			try
			{
				DataTable dt = (DataTable) dgSchedule.DataSource;
				int rows = dt.Rows.Count;
				int cols = theTableStyle.GridColumnStyles.Count;
				// if screen is maximized.. then we can give all columsn a formatted width
				// else it is default (30)
				if(this.WindowState == FormWindowState.Maximized)
				{
					int totalWidth = (dgSchedule.Width - theTableStyle.GridColumnStyles[0].Width);
					// Example: a 648 wide grid with the 80 wide day column leaves 568; divided
					// over 24 hour columns gives 23 each, the remainder dropped.
					int colWidth = (int) (totalWidth / (cols-1));
					//lets leave the first one alone..
					//if it is 'maxsized'.... calculate new width to fit in DataGrid area
					for (int i = 1; i < cols; i++)
					{
						theTableStyle.GridColumnStyles[i].Width = colWidth;
					}       
					//Have to reset the data grid control for this to take affect
					dgSchedule.Refresh();
				} 
				// A minimized window matches neither branch and leaves the widths as they are.
				if(this.WindowState == FormWindowState.Normal)
				{
					for (int i = 1; i < cols; i++)
					{
						theTableStyle.GridColumnStyles[i].Width = 30;
					} 
				}
			}
			catch (Exception ex)
			{
				// Resize failures are only logged; the grid keeps its previous column widths.
				log.Warn(" Error - ResizeDataGridColumns: " + ex.Message);
				return;
			}
		}

		 
		/// <summary>
		/// This method invalidates the given row of the data grid from the given cell
		/// onwards so that it is redrawn.
		/// </summary>
		/// <param name="row"> The Row Value in Grid cell location to be updated.</param>
		/// <param name="column"> The Column Cell to be updated.</param>
		private void RefreshRow(int row, int column)
		{
			// increase the width to fit the whole rows.
			Rectangle rect = dgSchedule.GetCellBounds(row, column);
			// The rectangle runs from the clicked cell's right edge to the grid width; it does not
			// include the clicked cell itself.
			rect = new Rectangle(rect.Right, rect.Top, dgSchedule.Width, rect.Height);
			dgSchedule.Invalidate(rect);
		}

		public DataGridColumnStyle CreateGridColumnStyle(bool isBoolean, string mappingName, string headerText, int colWidth, bool isReadOnly)
		{
			DataGridColumnStyle theColumn;
			// Hour cells use FormattableBooleanColumn with nulls not allowed, so every hour value
			// is true or false and the (bool) casts elsewhere hold.
			if (isBoolean)
			{
				//Bug #532 - Scheduling grid does not properly display red X for Stopped/No sync times.
				// Updated to use a FormattableBooleanColumn instead of a DataGridBoolColumn
				theColumn = new FormattableBooleanColumn();
				((FormattableBooleanColumn)theColumn).AllowNull = false;
			}
			else
			{
				theColumn = new FormattableTextBoxColumn();
			}
			
			theColumn.MappingName = mappingName;
			theColumn.HeaderText = headerText;
			theColumn.Width = colWidth;
			theColumn.ReadOnly = isReadOnly;
			return theColumn;
		}
		
		#region Validation Methods
		protected override bool ValidateFormData()
		{
			// First you create an alibi ControlValidator delegate instance pointing to 
			// the validation method.
			FormValidator.ControlValidator alibi = new FormValidator.ControlValidator(FormValidator.IsDataValid);
			// Next you put some necessary field validation boolean member into the alibi store.
			dgSchedule.Tag = IsSchedulingDataValid();

			// Then you use the static validation method passing it a control, a test,
			// and the validation delegate alibi.  The validation function publishes the error
			// on the tool tip of the control.
			// The command returns true when the data is valid and false when invalid.			
			bool valid = FormValidator.FieldIsValid(epDialogErrorProvider, dgSchedule, WinUIUtils.getResourceString("warn.scheduling.empty"), alibi);
			return valid;
		}

		private bool IsHourValid()
		{
			// The spinner maximum is 23, so this check never fails for values set through the
			// control.
			if (nudWaitHours.Value >= 0 && nudWaitHours.Value < 25)
				return true;
			else
				return false;
		}

		private bool IsMinuteValid()
		{
			// The spinner steps by 5, so typed or stepped values such as 5 or 20 fail this test.
			if (int.Parse(nudWaitMinutes.Value.ToString()) % 15 == 0)
				return true;
			else
				return false;
		}

		private bool IsSchedulingDataValid()
		{
			//Loop thru each schedule cell - 7 days, 24 hours
			//validate that at least 1 item is selected (checked)
			for(int i=0; i<7; i++)
			{
				for (int j = 0; j < 24; j++)
				{
					// Returns on the first checked hour; an all-false grid falls through to false.
					if ((bool)dgSchedule[i,j+1])
						return true;
				}
			}
			return false;
		}

		#endregion
		
		#region Events
		/// <summary>
		/// Make sure the wait time between sync sessions is at least 15 minutes.
		/// </summary>
		private void OnWaitHours_Validating(object sender, CancelEventArgs e)
		{
			log.Debug(String.Format("Hour: {0}, minutes: {1} ", nudWaitHours.Value, nudWaitMinutes.Value));

			//if hour is zero and Minutes is < 15
			if (nudWaitMinutes.Value < 15 && nudWaitHours.Value == 0)
			{
				BeginInvoke(new MethodInvoker(ShowMinSyncingIntervalWarning));
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Make sure the wait time between sync sessions is at least 15 minutes.
		/// </summary>
		private void OnWaitMinutes_Validating(object sender, CancelEventArgs e)
		{
			log.Debug(String.Format("Hour: {0}, minutes: {1} ", nudWaitHours.Value, nudWaitMinutes.Value));

			//if hour is zero and Minutes is < 15
			if (nudWaitHours.Value == 0 && nudWaitMinutes.Value < 15)
			{
				BeginInvoke(new MethodInvoker(ShowMinSyncingIntervalWarning));
				e.Cancel = true;
			}
		}
		#endregion

		// Shown once the focus is back in the box: a message shown while Mono moves the focus leaves
		// it in the other box, so every later click validated again.
		private void ShowMinSyncingIntervalWarning()
		{
			GlobalUtils.Message(GetMinSyncingIntervalWarning(), MessageBoxIcon.Warning);
		}

		private string GetMinSyncingIntervalWarning()
		{
			return WinUIUtils.getResourceString("warn.schedule.15min");
		}

		private static ILogger log = LogManager.GetLogger("MUP");
		
	}
}
