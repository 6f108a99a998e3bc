using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.CommunicationManager;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.WinUI.BaseForms;

namespace Norreren.PELTERIA.WinUI.Forms
{
	/// <summary>
	/// Review Data: asks the engine how much data the next sync of a user would send and shows
	/// the counts. Unsaved settings are not reviewed, since the engine reads the saved ones.
	/// </summary>
	public class DBDetailsForm : BaseDialogForm
	{
		private Label lblUser;
		private Label lblStatus;
		private ListView lvCounts;
		private bool m_isDataDirty;
		private SyncSummary m_syncSummary;
		private MainController m_mainController;
		private string m_pelteriaUserName;
		private HHCDBSettings m_dbSettings;
		private bool m_isReviewInProcess;

		public DBDetailsForm(bool isDataDirty, SyncSummary syncSummary, MainController mainController, string pelteriaUserName, HHCDBSettings dbSettings)
		{
			m_isDataDirty = isDataDirty;
			m_syncSummary = syncSummary;
			m_mainController = mainController;
			m_pelteriaUserName = pelteriaUserName;
			m_dbSettings = dbSettings;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblUser = new Label();
			this.lblStatus = new Label();
			this.lvCounts = new ListView();
			this.lblUser.Location = new Point(12, 12);
			this.lblUser.Size = new Size(340, 18);
			this.lblStatus.Location = new Point(12, 34);
			this.lblStatus.Size = new Size(340, 32);
			this.lvCounts.Location = new Point(12, 72);
			this.lvCounts.Size = new Size(340, 144);
			this.lvCounts.View = View.Details;
			this.lvCounts.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.lvCounts.Columns.Add("Data", 160, HorizontalAlignment.Left);
			this.lvCounts.Columns.Add("To send", 80, HorizontalAlignment.Right);
			this.lvCounts.Columns.Add("Size (bytes)", 90, HorizontalAlignment.Right);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lvCounts);
			this.btnCancel.Text = "&Close";
			this.btnOKNext.Visible = false;
			this.Text = "Review Data";
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			lblUser.Text = String.Format(WinUIUtils.getResourceString("review.user"), m_pelteriaUserName, m_dbSettings.CurrentDatabase);
			ShowCounts(m_syncSummary);
			base.OnForm_Load(sender, e);
			SetFormTitle();
			if (m_isDataDirty)
			{
				lblStatus.Text = WinUIUtils.getResourceString("review.data.dirty");
				return;
			}
			lblStatus.Text = WinUIUtils.getResourceString("review.inprocess");
			m_isReviewInProcess = true;
			m_mainController.ReviewData(new ArrayList(new string[] { m_dbSettings.CurrentDatabase }),
				new ArrayList(new string[] { m_pelteriaUserName }), new DelegateUpdateReviewFinished(OnReviewFinished));
		}

		private void OnReviewFinished(UIMessage uiMessage)
		{
			if (IsHandleCreated && !IsDisposed)
				BeginInvoke(new DelegateUpdateReviewFinished(ShowReviewResult), new object[] { uiMessage });
		}

		private void ShowReviewResult(UIMessage uiMessage)
		{
			m_isReviewInProcess = false;
			if (uiMessage.Notification == ProcessingType.ReviewFinished)
			{
				lblStatus.Text = WinUIUtils.getResourceString("review.finished");
				ShowCounts(uiMessage.SyncSummary);
			}
			else
			{
				// A failed review has no counts: its whole error summary takes their place, and the
				// window grows when the summary needs more room.
				lvCounts.Visible = false;
				lblStatus.Text = WinUIUtils.getResourceString("review.failed") + " " + uiMessage.FormattedErrorDescription;
				lblStatus.Height = lblStatus.GetPreferredSize(new Size(lblStatus.Width, 0)).Height;
				Height += Math.Max(0, lblStatus.Bottom - lvCounts.Bottom);
			}
		}

		private void ShowCounts(SyncSummary summary)
		{
			lvCounts.Items.Clear();
			if (summary == null)
				return;
			AddCount("Contacts", summary.ContactCount, summary.ContactSize);
			AddCount("Activities", summary.ActivityCount, summary.ActivitySize);
			AddCount("Notes/Histories", summary.NoteHistoryCount, summary.NoteHistorySize);
			AddCount("Opportunities", summary.OpportunityCount, summary.OpportunitySize);
			if (ConfigurationMgr.IsSyncSecondaryContactsEnabled())
				AddCount("Secondary contacts", summary.SecondaryContactCount, summary.SecondaryContactSize);
		}

		private void AddCount(string name, int count, int size)
		{
			lvCounts.Items.Add(new ListViewItem(new string[] { name, count.ToString(), size.ToString() }));
		}

		protected override void OnForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_isReviewInProcess)
				m_mainController.CancelReviewData();
			base.OnForm_Closing(sender, e);
		}
	}
}
