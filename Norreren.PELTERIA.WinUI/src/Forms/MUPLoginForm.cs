/*
 * Shows a login dialog that checks the typed password against the stored application settings, or
 * skips the prompt when the settings allow it. It then builds the database cache on a background
 * thread while a looping progress bar runs. The worker thread reports progress through publisher
 * LoginEvents. EventRaise marshals each one onto the UI thread with Invoke so UpdateForm can set
 * the labels. When the work ends, the worker invokes UpdateForClosing on the UI thread, which
 * fills the bar, returns DialogResult.OK and closes the form. Closing saves the configuration
 * unless the result is Cancel, and fades the form out.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Norreren.PELTERIA.Shared;
using Norreren.PELTERIA.Shared.Resources;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared.Publisher;
using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.PELTERIA.ConfigurationManager;
using Norreren.PELTERIA.ConfigurationManager.MUP;
using Norreren.PELTERIA.WinUI;
using System.Threading;

namespace Norreren.PELTERIA.WinUI.Forms {
	/// <summary>
	/// Summary description for MUPLoginForm.
	/// </summary>
	public class MUPLoginForm : SubscriberForm {

		#region Variables

		#region UpdateFormDelegate
		
		//Handlers by the Delegate
		UpdateFormDelegate updateFormDel;

		//Invoker
		delegate void UpdateFormDelegate(DbCacheInfo dbCacheInfo);

		#endregion

		#region CloseFormDelegate

		//Handlers by the Delegate
		CloseFormDelegate closeFormDel;

		//Invoker
		delegate void CloseFormDelegate();

		#endregion

		public bool				m_cancelLoging;
		/// <summary>
		/// True while a logon or cache build is running; UpdateCommandOK keeps the OK command
		/// disabled while it is set.
		/// </summary>
		Boolean					m_isLoging				= false;

		/// <summary>
		/// Picks the fade direction in OnfadeTimer_Tick; closing sets it to false so the timer
		/// fades the form out.
		/// </summary>
		private bool			m_formShowing			= true;
		private MainController	m_mainController		= null;
		/// <summary>
		/// Set at the end of OnForm_Load so that checkbox changes raised before then do not write
		/// to the settings.
		/// </summary>
		private bool			m_isFormInitialized		= false;
		private bool			m_isRememberPasswordChanged	= false;
		public System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Timer progressBarTimer;
		private System.Windows.Forms.Label lblDbName;
		private System.Windows.Forms.PictureBox pbLogo;
		private System.Windows.Forms.Panel pnlLogo;
		private System.Windows.Forms.Timer fadeTimer;
		private System.Windows.Forms.CheckBox cbRememberPassword;
		private System.Windows.Forms.Label lblDbInfo;
		/// <summary>
		/// With the designer step of 20, the bar sweeps from 0 to 400 in 20 timer ticks before
		/// wrapping back to 0.
		/// </summary>
		int	progressBarMaximValue		= 400;
		#endregion

		#region MUPLoginForm

		public MUPLoginForm(MainController mainController){
			InitializeComponent();
			progressBar.Maximum			= progressBarMaximValue;
			updateFormDel				= new UpdateFormDelegate(UpdateForm);
			closeFormDel				= new CloseFormDelegate(UpdateForClosing);
			m_mainController				= mainController;
			this.txtPassword.Select();
		}

		#endregion

		#region Overrrides for the command
		/// <summary>
		/// Action to be taken when the application gets a command request
		/// An overriden method from the GUI abstract class
		/// </summary>
		/// <param name="cmd"></param>
		protected override void OnCommandOK(Norreren.CommandManagement.Command cmd) {
			try{
				Cursor.Current					= Cursors.WaitCursor;
				// Set before the password check so UpdateCommandOK keeps OK disabled until the
				// check fails or the logon closes the form.
				m_isLoging						= true;
				btnCancel.Enabled				= false;
				PELTERIAAppSettingsMUP settings		= (PELTERIAAppSettingsMUP)this.m_mainController.ConfigurationManager.AppSettings;
				// A match hides the prompt and starts the background logon; the form then stays
				// open until the worker thread closes it.
				if(settings.MUPPassword.Equals(txtPassword.Text)){
					ChangeLocation();
					RunProgressBar();
					// Lets the moved labels and the visible progress bar paint before the cache
					// thread starts.
					Application.DoEvents();
					StartDatabaseCacheThread();
				}
				else {
					// On a wrong password the text is selected so the user can type over it, and
					// m_isLoging is cleared so OK is enabled again.
					GlobalUtils.Message(WinUIUtils.getResourceString("warn.settings.login.incorrect"));						
					if (txtPassword.Text.Length > 0)
					{
						txtPassword.Select(0, txtPassword.Text.Length);
					}
					this.m_isLoging				= false;
					Cursor.Current				= Cursors.Default;
				}
			}
			catch(Exception ex){
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Error);
				if (txtPassword.Text.Length > 0)
				{
					txtPassword.Select(0, txtPassword.Text.Length);
				}
				Cursor.Current				= Cursors.Default;
			}
			finally{
				// On success ChangeLocation has already hidden the Cancel button, so re-enabling
				// it only shows after a failed check or an exception.
				btnCancel.Enabled				= true;
			}
		}
		/// <summary>
		/// An overriden method from the GUI abstract class
		/// </summary>
		/// <param name="cmd"></param>
		protected override void UpdateCommandOK(Norreren.CommandManagement.Command cmd) {
			// OK is enabled only for non-blank text while no logon runs; for example, "  " trims
			// to length 0 and disables it.
			cmd.Enabled						= txtPassword.Text.Trim().Length>0 & !m_isLoging;
		}

		#endregion

		#region Dispose
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
				updateFormDel				= null;
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MUPLoginForm));
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lblDbName = new System.Windows.Forms.Label();
			this.lblDbInfo = new System.Windows.Forms.Label();
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.pnlLogo = new System.Windows.Forms.Panel();
			this.cbRememberPassword = new System.Windows.Forms.CheckBox();
			this.progressBarTimer = new System.Windows.Forms.Timer(this.components);
			this.fadeTimer = new System.Windows.Forms.Timer(this.components);
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
			this.pnlLogo.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			resources.ApplyResources(this.pnlButtons, "pnlButtons");
			// 
			// btnOKNext
			// 
			this.btnOKNext.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.btnOKNext, "btnOKNext");
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			// 
			// lblPassword
			// 
			this.lblPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblPassword, "lblPassword");
			this.lblPassword.Name = "lblPassword";
			// 
			// txtPassword
			// 
			resources.ApplyResources(this.txtPassword, "txtPassword");
			this.txtPassword.Name = "txtPassword";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 20;
			// 
			// lblDbName
			// 
			this.lblDbName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblDbName, "lblDbName");
			this.lblDbName.Name = "lblDbName";
			// 
			// lblDbInfo
			// 
			this.lblDbInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.lblDbInfo, "lblDbInfo");
			this.lblDbInfo.Name = "lblDbInfo";
			// 
			// pbLogo
			// 
			resources.ApplyResources(this.pbLogo, "pbLogo");
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.TabStop = false;
			// 
			// pnlLogo
			// 
			this.pnlLogo.BackColor = System.Drawing.Color.White;
			this.pnlLogo.Controls.Add(this.pbLogo);
			this.pnlLogo.Controls.Add(this.cbRememberPassword);
			resources.ApplyResources(this.pnlLogo, "pnlLogo");
			this.pnlLogo.Name = "pnlLogo";
			// 
			// cbRememberPassword
			// 
			resources.ApplyResources(this.cbRememberPassword, "cbRememberPassword");
			this.cbRememberPassword.Name = "cbRememberPassword";
			this.cbRememberPassword.CheckedChanged += new System.EventHandler(this.OnRememberPassword_CheckedChanged);
			// 
			// progressBarTimer
			// 
			this.progressBarTimer.Tick += new System.EventHandler(this.progressBarTimer_Tick);
			// 
			// fadeTimer
			// 
			this.fadeTimer.Interval = 50;
			this.fadeTimer.Tick += new System.EventHandler(this.OnfadeTimer_Tick);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.White;
			this.ControlBox = false;
			this.Controls.Add(this.pnlLogo);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblDbInfo);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.lblDbName);
			this.Name = "MUPLoginForm";
			this.ShowInTaskbar = true;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Controls.SetChildIndex(this.lblDbName, 0);
			this.Controls.SetChildIndex(this.progressBar, 0);
			this.Controls.SetChildIndex(this.lblPassword, 0);
			this.Controls.SetChildIndex(this.lblDbInfo, 0);
			this.Controls.SetChildIndex(this.txtPassword, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.Controls.SetChildIndex(this.pnlLogo, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
			this.pnlLogo.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region UI controller
		/// <summary>
		/// Switches the layout from password entry to progress mode: it hides the prompt and the
		/// buttons and moves the database labels and the bar to fixed positions.
		/// </summary>
		private void ChangeLocation(){
			this.lblPassword.Visible	= false;
			this.txtPassword.Visible	= false;
			lblDbName.Location			= new System.Drawing.Point(12, 241);
			lblDbInfo.Location			= new System.Drawing.Point(218, 241);
			progressBar.Location		= new System.Drawing.Point(12, 266);
			progressBar.BringToFront();
			btnCancel.Visible			= false;
			btnCancel.Enabled			= false;
			btnOKNext.Visible			= false;
		}

		/// <summary>
		/// Start thread which creates database cache
		/// </summary>
		private void StartDatabaseCacheThread(){
			// The cache build runs off the UI thread so the progress and fade timers keep ticking;
			// results come back only through Invoke calls.
			Thread databaseCache		= new Thread(new ThreadStart(this.CreateDatabaseCache));
			databaseCache.Name			= "CreateDatabaseCache";
			databaseCache.Start();
		}
		/// <summary>
		/// Thread handler CreateDatabaseCache. Creates database cache, then closes the form
		/// </summary>
		public void CreateDatabaseCache(){
			// The two caught exception types are swallowed, so the form still closes with
			// DialogResult.OK; any other exception leaves the method after the finally block has
			// run.
			try{
				// Progress made during this call arrives as LoginEvents, which EventRaise handles.
				m_mainController.CreateDatabaseCacheRegistry();
			}
			catch(PELTERIALockDatabaseException){
			}
			catch(PELTERIAInvalidLogonException){
			}
			finally{
				// Invoke needs a window handle; without one the close request is skipped.
				if(this.IsHandleCreated){
					Invoke(closeFormDel);
				}
			}
		}
		/// <summary>
		/// Update the form before closing
		/// </summary>
		public void UpdateForClosing(){
			// Runs on the UI thread through Invoke; DialogResult is set before Close so
			// OnForm_Closing sees OK and saves the configuration.
			UpdateProgressBar();
			DialogResult				= DialogResult.OK;
			Close();
		}

		private void UpdateProgressBar(){
			string	strDbInfo			= "";
			Cursor.Current				= Cursors.Default;
			// The timer is stopped first so a later tick cannot wrap the full bar back to 0.
			progressBarTimer.Stop();
			progressBar.Value			= progressBar.Maximum;
			
			strDbInfo					= String.Format(ResourceMgr.getResourceString("loginform.retrieve.database"));
			lblDbInfo.Text				= strDbInfo;
			// Blocks the UI thread for one second so the full bar and the final message stay
			// visible before the form closes.
			Thread.Sleep(1000);
		}
		/// <summary>
		/// Run progress bar.Shows additional information
		/// </summary>
		private void RunProgressBar(){
			lblDbName.Visible			= true;
			lblDbInfo.Visible			= true;
			progressBar.Visible			= true;
			// The designer sets no Interval, so the timer uses the default 100 ms, and one sweep
			// of 20 steps takes about 2 seconds.
			progressBarTimer.Enabled	= true;
		}
		/// <summary>
		/// Progress bar timer
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void progressBarTimer_Tick(object sender, System.EventArgs e){
			progressBar.PerformStep();
			// Wraps the bar so it keeps cycling; for example, 380 plus a step of 20 reaches 400
			// and is reset to 0.
			if(progressBar.Value >= progressBar.Maximum){
				progressBar.Value = 0;
			}
		}
		/// <summary>
		/// Update form
		/// </summary>
		/// <param name="dbCacheInfo">Progress information of the database cache creation</param>
		public void UpdateForm(DbCacheInfo dbCacheInfo){
			string	strDbName;
			string	strDbInfo;
			// Each reporting case formats the database name into lblDbName with the same resource
			// and puts a step-specific message into lblDbInfo.
			switch(dbCacheInfo.ActionType){
				case ActionType.LoggingOn:
					strDbName		= String.Format(ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName);
					strDbInfo		= String.Format(ResourceMgr.getResourceString("loginform.logging.on"));
					lblDbName.Text	= strDbName;
					lblDbInfo.Text	= strDbInfo;
					break;
				case ActionType.RetrieveGroup:
					strDbName		= String.Format(ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName);
					strDbInfo		= String.Format(ResourceMgr.getResourceString("loginform.retrieve.groups"));
					lblDbName.Text	= strDbName;
					lblDbInfo.Text	= strDbInfo;
					break;
				case ActionType.RetrieveNoteHistory:
					strDbName		= String.Format(ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName);
					strDbInfo		= String.Format(ResourceMgr.getResourceString("loginform.retrieve.notehistories"));
					lblDbName.Text	= strDbName;
					lblDbInfo.Text	= strDbInfo;
					break;
				case ActionType.RetrieveOpportunities:
					strDbName		= String.Format(ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName);
					strDbInfo		= String.Format(ResourceMgr.getResourceString("loginform.retrieve.opportunities"));
					lblDbName.Text	= strDbName;
					lblDbInfo.Text	= strDbInfo;
					break;
				case ActionType.RetrieveUsers:
					strDbName		= String.Format(ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName);
					strDbInfo		= String.Format(ResourceMgr.getResourceString("loginform.retrieve.users"));
					lblDbName.Text	= strDbName;
					lblDbInfo.Text	= strDbInfo;
					break;
				// For errors, DatabaseName is shown in an error box as the message text, and the
				// info label is cleared.
				case ActionType.Error:
					strDbName		= String.Format(ResourceMgr.getResourceString("loginform.database.name"), dbCacheInfo.DatabaseName);
					strDbInfo		= "";
					lblDbName.Text	= strDbName;
					lblDbInfo.Text	= strDbInfo;
					GlobalUtils.Message(dbCacheInfo.DatabaseName, MessageBoxIcon.Error);
					break;
				// End and finish notifications change nothing here; CreateDatabaseCache drives the
				// closing instead.
				case ActionType.EndUpdate:
				case ActionType.Finished:
				default :
					break;
			}
		}

		#endregion

		#region SubscriberForm members override
		/// <summary>
		/// Handles any PublisherEvet that subscriber is aware of
		/// </summary>
		/// <param name="newEvent">Event that is raised by the publisher</param>
		public override void EventRaise(PublisherEvent newEvent){
			// Other event types are ignored; Invoke blocks the publishing thread until UpdateForm
			// has run on the UI thread, with Data passed as its DbCacheInfo.
			if(newEvent is LoginEvent){
				Invoke(updateFormDel, new object[]{newEvent.Data});
			}
		}
		#endregion

		private void OnfadeTimer_Tick(object sender, System.EventArgs e){
			double	fadeInterval	= 0;
			if(m_formShowing){
				// With the 50 ms interval this is (1000/50)/100 = 0.2 per tick, so a full fade
				// takes five ticks, about 250 ms.
				fadeInterval		= (1000.0/fadeTimer.Interval)/100.0;
				// Clamping at the bound and stopping the timer keeps Opacity within 0 to 1.
				if((Opacity + fadeInterval) >= 1.0){
					Opacity			= 1.0;
					fadeTimer.Stop();
				}
				else {
					Opacity			+= fadeInterval;
				}
			}
			else {
				fadeInterval		= (1000.0/fadeTimer.Interval)/100.0;
				if((Opacity - fadeInterval) <= 0.0){
					Opacity			= 0.0;
					fadeTimer.Stop();
				}
				else {
					Opacity			-= fadeInterval;
				}
			}
		}

		protected override void OnForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Configuration is saved for any result except Cancel, including the OK set by
			// UpdateForClosing.
			if(!DialogResult.Equals(DialogResult.Cancel)){
				m_mainController.ConfigurationManager.SaveConfigurationFromUI(false);
			}
			m_formShowing				= false;
			fadeTimer.Start();
		}

		protected override void OnForm_Load(object sender, System.EventArgs e) {	
			PELTERIAAppSettingsMUP settings	= (PELTERIAAppSettingsMUP)this.m_mainController.ConfigurationManager.AppSettings;
			// The prompt is shown when UsePassword is set, or when the decrypted stored password
			// is neither "PASSWORD" in any letter case nor empty; otherwise logon starts at once
			// without asking.
			if(settings.UsePassword || (!settings.UsePassword && !settings.MUPPassword.getDecryptedText().ToUpper().Equals("PASSWORD") && !settings.MUPPassword.getDecryptedText().Equals(""))){ 				
				LoadPELTERIAWithPassword();				
			}
			else {
				LoadPELTERIAWithoutPassword();
			}
			base.OnForm_Load(sender, e);
			SetFormTitle();
			m_isFormInitialized			= true;
		}

		private void LoadPELTERIAWithPassword(){
			txtPassword.Text			= "";
		}

		private void LoadPELTERIAWithoutPassword(){
			// No password is asked for, so OK is disabled and the remember checkbox hidden; the
			// same progress path as a correct password follows.
			btnOKNext.Enabled			= false;
			cbRememberPassword.Visible	= false;
			ChangeLocation();
			try{
				Cursor.Current			= Cursors.WaitCursor;
				m_isLoging				= true;
				RunProgressBar();
				Application.DoEvents();
				StartDatabaseCacheThread();
			}
			catch(Exception ex){
				GlobalUtils.Message(ex.Message, MessageBoxIcon.Error);
				if (txtPassword.Text.Length > 0)
				{
					txtPassword.Select(0, txtPassword.Text.Length);
				}
				Cursor.Current			= Cursors.Default;
			}
		}

		private void OnRememberPassword_CheckedChanged(object sender, EventArgs e){
			if(!m_isFormInitialized){
				return;
			}
			PELTERIAAppSettingsMUP settings		= (PELTERIAAppSettingsMUP)this.m_mainController.ConfigurationManager.AppSettings;
			// Writes the choice into the settings object returned by AppSettings, which
			// SaveConfigurationFromUI is called on at closing.
			settings.RememberPassword		= cbRememberPassword.Checked;
			m_isRememberPasswordChanged		= true;
		}
	}
}
