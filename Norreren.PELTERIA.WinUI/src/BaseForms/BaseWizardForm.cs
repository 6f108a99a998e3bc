using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.Shared.Resources;

namespace Norreren.PELTERIA.WinUI.BaseForms
{
	/// <summary>
	/// A dialog that walks through the states of its WizardController. In wizard mode the OK
	/// button is Next (Finish on the last state) and Back returns to the state shown before;
	/// as a dialog it shows one state and OK finishes.
	/// </summary>
	public class BaseWizardForm : BaseDialogForm
	{
		protected Button btnBack;
		protected Panel pnlWizardBanner;
		protected Label lblWizardStepName;

		private WizardController m_controller;
		private bool m_isInWizardMode = true;
		private int m_initialState;
		private Stack m_history = new Stack();

		public BaseWizardForm()
		{
			this.btnBack = new Button();
			this.pnlWizardBanner = new Panel();
			this.lblWizardStepName = new Label();

			this.btnBack.FlatStyle = FlatStyle.System;
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new Size(75, 23);
			this.btnBack.Location = new Point(btnOKNext.Left - 80, btnOKNext.Top);
			this.btnBack.Text = "< &Back";
			this.btnBack.Click += new EventHandler(OnBack_Click);
			this.pnlButtons.Controls.Add(this.btnBack);

			// the step name lies on the banner as a child of the form itself (the wizards'
			// designer code orders both among the form's controls)
			this.lblWizardStepName.BackColor = Color.White;
			this.lblWizardStepName.Font = new Font(Font, FontStyle.Bold);
			this.lblWizardStepName.Location = new Point(12, 11);
			this.lblWizardStepName.Name = "lblWizardStepName";
			this.lblWizardStepName.TextAlign = ContentAlignment.MiddleLeft;
			this.pnlWizardBanner.BackColor = Color.White;
			this.pnlWizardBanner.Dock = DockStyle.Top;
			this.pnlWizardBanner.Name = "pnlWizardBanner";
			this.pnlWizardBanner.Height = 40;
			this.Controls.Add(this.lblWizardStepName);
			this.Controls.Add(this.pnlWizardBanner);

			this.btnOKNext.DialogResult = DialogResult.None;
			this.btnOKNext.Click += new EventHandler(OnOKNext_Click);
		}

		/// <summary>
		/// Called by WizardHelper before the form is shown.
		/// </summary>
		public void InitializeWizard(WizardController controller, bool isInWizardMode, int initialState)
		{
			m_controller = controller;
			m_isInWizardMode = isInWizardMode;
			m_initialState = initialState;
			m_controller.StateChanged += new EventHandler(OnControllerStateChanged);
		}

		protected WizardController Controller
		{
			get { return m_controller; }
		}

		protected bool IsInWizardMode
		{
			get { return m_isInWizardMode; }
		}

		protected override void OnForm_Load(object sender, EventArgs e)
		{
			base.OnForm_Load(sender, e);
			InitializeView(m_controller.Data);
			btnBack.Visible = m_isInWizardMode;
			SetViewState(m_initialState);
			// filling the views is no edit of the user
			IsFormDirty = false;
		}

		protected void SetViewState(int state)
		{
			m_controller.GotoState(state);
		}

		private void OnControllerStateChanged(object sender, EventArgs e)
		{
			ActivateWizardView(m_controller.CurrentState.ID);
		}

		private void OnOKNext_Click(object sender, EventArgs e)
		{
			if (m_isInWizardMode)
				DoNext();
			else
				DoFinish();
		}

		private void OnBack_Click(object sender, EventArgs e)
		{
			DoBack();
		}

		protected virtual void InitializeView(object data) { }
		protected virtual void ActivateWizardView(int state) { }
		protected virtual bool ValidateCurrentViewData(int state) { return true; }
		protected virtual object GetWizardData() { return null; }

		/// <summary>
		/// The data the finished wizard hands back (WizardHelper reads it after OK).
		/// </summary>
		public object WizardData
		{
			get { return GetWizardData(); }
		}

		/// <summary>
		/// Goes to the next state of the current one, or finishes when it has none (-1).
		/// </summary>
		protected virtual void DoNext()
		{
			State current = m_controller.CurrentState;
			if (!ValidateCurrentViewData(current.ID))
				return;
			if (current.NextStateId < 0)
			{
				DoFinish();
				return;
			}
			m_history.Push(current.ID);
			m_controller.GotoState(current.NextStateId);
		}

		protected virtual void DoBack()
		{
			if (m_history.Count > 0)
				m_controller.GotoState((int)m_history.Pop());
		}

		/// <summary>
		/// Closes with OK when the shown state is valid; the closing then validates and saves the form.
		/// </summary>
		protected virtual void DoFinish()
		{
			if (!ValidateCurrentViewData(m_controller.CurrentState.ID))
				return;
			DialogResult = DialogResult.OK;
			Close();
		}

		protected virtual string WizardAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("warn.wizard.aborted"); }
		}

		protected override void OnForm_Closing(object sender, CancelEventArgs e)
		{
			if (m_isInWizardMode && DialogResult != DialogResult.OK)
			{
				DialogResult result = Norreren.PELTERIA.Shared.GlobalUtils.Dialog(WizardAbortedWarningMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (result != DialogResult.Yes && result != DialogResult.OK)
					e.Cancel = true;
				return;
			}
			base.OnForm_Closing(sender, e);
		}
	}
}
