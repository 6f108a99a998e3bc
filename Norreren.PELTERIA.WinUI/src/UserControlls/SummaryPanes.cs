using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Norreren.PELTERIA.WinUI.UserControlls
{
	/// <summary>
	/// Read-only summary of a group of settings: rows of a label and a text box, as in
	/// ContactsSummaryPane and NHSummaryPane.
	/// </summary>
	public class SummaryPane : System.Windows.Forms.UserControl
	{
		private int m_nextTop;

		public SummaryPane()
		{
			this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.Size = new Size(413, 144);
		}

		protected TextBox AddRow(string labelText, int lines)
		{
			Label label = new Label();
			label.FlatStyle = FlatStyle.System;
			label.Location = new Point(0, m_nextTop);
			label.Size = new Size(120, 18);
			label.Text = labelText;
			label.TextAlign = ContentAlignment.MiddleRight;

			TextBox textBox = new TextBox();
			textBox.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			textBox.Location = new Point(128, m_nextTop);
			textBox.ReadOnly = true;
			textBox.Multiline = lines > 1;
			if (lines > 1)
				textBox.ScrollBars = ScrollBars.Vertical;
			textBox.Size = new Size(280, lines > 1 ? 16 * lines : 21);
			textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			this.Controls.Add(label);
			this.Controls.Add(textBox);
			m_nextTop += textBox.Height + 4;
			return textBox;
		}

		protected static string Lines(string[] items)
		{
			if (items == null)
				return "";
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < items.Length; i++)
				sb.Append(items[i] + "\r\n");
			return sb.ToString();
		}
	}

	public class SyncScheduleSummaryPane : SummaryPane
	{
		private TextBox tbWeekdayMorn;
		private TextBox tbWeekdayEve;
		private TextBox tbWeekend;

		public SyncScheduleSummaryPane()
		{
			tbWeekdayMorn = AddRow("Weekdays 7:00-18:00:", 1);
			tbWeekdayEve = AddRow("Weeknights:", 1);
			tbWeekend = AddRow("Weekends:", 1);
		}

		public void SetControlsText(string weekdayMorn, string weekdayEve, string weekend)
		{
			tbWeekdayMorn.Text = weekdayMorn;
			tbWeekdayEve.Text = weekdayEve;
			tbWeekend.Text = weekend;
		}
	}

	public class ActivitiesSummaryPane : SummaryPane
	{
		private TextBox tbSyncing;
		private TextBox tbScheduledFor;
		private TextBox tbStarting;
		private TextBox tbEnding;
		private TextBox tbTypes;

		public ActivitiesSummaryPane()
		{
			tbSyncing = AddRow("Sync activities:", 1);
			tbScheduledFor = AddRow("Scheduled for:", 1);
			tbStarting = AddRow("Starting:", 1);
			tbEnding = AddRow("Ending:", 1);
			tbTypes = AddRow("Activity types:", 3);
		}

		public void SetControlsText(bool isSyncing, string scheduledFor, string starting, string ending, string[] types)
		{
			tbSyncing.Text = isSyncing ? "Yes" : "No";
			tbScheduledFor.Text = isSyncing ? scheduledFor : "";
			tbStarting.Text = isSyncing ? starting : "";
			tbEnding.Text = isSyncing ? ending : "";
			tbTypes.Text = isSyncing ? Lines(types) : "";
		}
	}

	public class FieldMappingSummaryPane : SummaryPane
	{
		private TextBox tbSummary;

		public FieldMappingSummaryPane()
		{
			tbSummary = AddRow("Field mapping:", 6);
		}

		public void SetControlsText(string summary)
		{
			tbSummary.Text = summary;
		}
	}

	public class OpportunitiesSummaryPane : SummaryPane
	{
		private TextBox tbSyncing;
		private TextBox tbStatuses;
		private TextBox tbProcesses;

		public OpportunitiesSummaryPane()
		{
			tbSyncing = AddRow("Sync opportunities:", 1);
			tbStatuses = AddRow("Statuses:", 3);
			tbProcesses = AddRow("Processes:", 3);
		}

		public void SetControlsText(bool isSyncing, string[] statuses, string[] processes)
		{
			tbSyncing.Text = isSyncing ? "Yes" : "No";
			tbStatuses.Text = isSyncing ? Lines(statuses) : "";
			tbProcesses.Text = isSyncing ? Lines(processes) : "";
		}
	}

	public class OpportunityFieldMappingSummaryPane : SummaryPane
	{
		private TextBox tbSummary;

		public OpportunityFieldMappingSummaryPane()
		{
			tbSummary = AddRow("Opportunity field mapping:", 6);
		}

		public void SetControlsText(string summary)
		{
			tbSummary.Text = summary;
		}
	}
}
