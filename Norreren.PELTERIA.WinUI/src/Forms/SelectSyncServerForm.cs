/*
 * Lets the user pick a sync server from a bound combo box, where index 0 and 1 are predefined
 * servers and index 2 is a custom URL, and choose between HTTP and HTTPS. On load InitFormControls
 * binds the list, and getSelectedServer maps the constructor's URL to an index while setting the
 * check box and text box to match. After that, m_isFormInitialized lets the change handlers run:
 * they rebuild or copy the URL into m_serverUrl, set the change flags and mark the form dirty,
 * which enables OK. On save SaveFormData works out the URL again from the index and the check box,
 * and validation requires text only for the custom entry.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Norreren.PELTERIA.WinUI.BaseForms;
using Norreren.Logging;
using Norreren.CommandManagement;
using Norreren.PELTERIA.DomainModel;
using Norreren.PELTERIA.Shared.Resources;


namespace Norreren.PELTERIA.WinUI.Forms
{

    /// <summary>
    /// Summary description for SelectSyncServerForm.
    /// </summary>
    public class SelectSyncServerForm : BaseDialogForm
    {
        /// <summary>
        /// Used only to trace entry to and exit from InitFormControls.
        /// </summary>
        private static ILogger log = LogManager.GetLogger("MUP");


        private System.Windows.Forms.Label lblSelectServer;
        private System.Windows.Forms.ComboBox cmbSyncServer;
        private System.Windows.Forms.Label lblOtherServer;
        private System.Windows.Forms.TextBox tbOtherServerUrl;
        private System.Windows.Forms.CheckBox cbUseEncryption;

        /// <summary>
        /// Set when the check box changes after load; callers can read it and reset it through
        /// IsUseEncryptionChanged.
        /// </summary>
        private bool m_isUseEncryptionChanged;
        private bool m_isServerChanged;
        /// <summary>
        /// Guards the change handlers. Binding the list, setting SelectedIndex and filling controls
        /// during load raise SelectedIndexChanged, CheckedChanged and TextChanged, and without this
        /// flag those events would mark the form dirty and overwrite m_serverUrl before the user
        /// does anything.
        /// </summary>
        private bool m_isFormInitialized;

        /// <summary>
        /// Starts as the URL passed in and ends as the chosen URL, which ServerUrl exposes.
        /// </summary>
        private string m_serverUrl = "";




        /// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// serverUrl must not be null, because getSelectedServer calls StartsWith on any value it
        /// doesn't recognise.
        /// </summary>
        public SelectSyncServerForm(string serverUrl)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            m_serverUrl = serverUrl;
        }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblSelectServer = new System.Windows.Forms.Label();
			this.cmbSyncServer = new System.Windows.Forms.ComboBox();
			this.lblOtherServer = new System.Windows.Forms.Label();
			this.tbOtherServerUrl = new System.Windows.Forms.TextBox();
			this.cbUseEncryption = new System.Windows.Forms.CheckBox();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.Location = new System.Drawing.Point(0, 167);
			// 
			// lblSelectServer
			// 
			this.lblSelectServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSelectServer.Location = new System.Drawing.Point(27, 15);
			this.lblSelectServer.Name = "lblSelectServer";
			this.lblSelectServer.Size = new System.Drawing.Size(162, 22);
			this.lblSelectServer.TabIndex = 1;
			this.lblSelectServer.Text = "Select syncing server:";
			// 
			// cmbSyncServer
			// 
			this.cmbSyncServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmbSyncServer.FormattingEnabled = true;
			this.cmbSyncServer.Location = new System.Drawing.Point(27, 40);
			this.cmbSyncServer.Name = "cmbSyncServer";
			this.cmbSyncServer.Size = new System.Drawing.Size(320, 21);
			this.cmbSyncServer.TabIndex = 2;
			this.cmbSyncServer.SelectedIndexChanged += new System.EventHandler(this.OnSyncServer_SelectedIndexChanged);
			// 
			// lblOtherServer
			// 
			this.lblOtherServer.Enabled = false;
			this.lblOtherServer.Location = new System.Drawing.Point(27, 74);
			this.lblOtherServer.Name = "lblOtherServer";
			this.lblOtherServer.Size = new System.Drawing.Size(121, 19);
			this.lblOtherServer.TabIndex = 3;
			this.lblOtherServer.Text = "Server URL:";
			// 
			// tbOtherServerUrl
			// 
			this.tbOtherServerUrl.Enabled = false;
			this.tbOtherServerUrl.Location = new System.Drawing.Point(27, 96);
			this.tbOtherServerUrl.Name = "tbOtherServerUrl";
			this.tbOtherServerUrl.Size = new System.Drawing.Size(320, 21);
			this.tbOtherServerUrl.TabIndex = 4;
			this.tbOtherServerUrl.TextChanged += new System.EventHandler(this.OnOtherServerUrl_TextChanged);
			// 
			// cbUseEncryption
			// 
			this.cbUseEncryption.AutoSize = true;
			this.cbUseEncryption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbUseEncryption.Location = new System.Drawing.Point(27, 133);
			this.cbUseEncryption.Name = "cbUseEncryption";
			this.cbUseEncryption.Size = new System.Drawing.Size(235, 18);
			this.cbUseEncryption.TabIndex = 5;
			this.cbUseEncryption.Text = "Use encrypted connection (recommended)";
			this.cbUseEncryption.UseVisualStyleBackColor = true;
			this.cbUseEncryption.CheckedChanged += new System.EventHandler(this.cbUseEncryption_CheckedChanged);
			// 
			// SelectSyncServerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(368, 207);
			this.Controls.Add(this.cbUseEncryption);
			this.Controls.Add(this.tbOtherServerUrl);
			this.Controls.Add(this.lblOtherServer);
			this.Controls.Add(this.cmbSyncServer);
			this.Controls.Add(this.lblSelectServer);
			this.Name = "SelectSyncServerForm";
			this.Text = "Select sync server";
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.Controls.SetChildIndex(this.lblSelectServer, 0);
			this.Controls.SetChildIndex(this.cmbSyncServer, 0);
			this.Controls.SetChildIndex(this.lblOtherServer, 0);
			this.Controls.SetChildIndex(this.tbOtherServerUrl, 0);
			this.Controls.SetChildIndex(this.cbUseEncryption, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion




        /// <summary>
        /// Initializes UI for update date.
        /// </summary>
        private void InitFormControls()
        {
            log.Debug("InitFormControls");

            cmbSyncServer.DataSource = ResourceUtils.createPreferenceSyncServersList();
            cmbSyncServer.DisplayMember = "Data";
            cmbSyncServer.ValueMember = "EnumValue";

            // This must follow the DataSource assignment so that the index refers to the bound
            // list. getSelectedServer also sets the check box and the text box.
            cmbSyncServer.SelectedIndex = getSelectedServer(m_serverUrl);

            // Set last, so every change event raised above is ignored.
            m_isFormInitialized = true;

            log.Debug("/InitFormControls");
        }

        private int getSelectedServer( string serverUrl )
        {
            if (serverUrl == "https://sync-one.example/PELTERIA2005/")
            {
                cbUseEncryption.Checked = true;
                tbOtherServerUrl.Text = serverUrl;
                return 0;
            }

            if (serverUrl == "https://sync-two.example/PELTERIA2007/" )
            {
                cbUseEncryption.Checked = true;
                tbOtherServerUrl.Text = serverUrl;
                return 1;
            }
            
            if (serverUrl == "http://sync-one.example/PELTERIA2005/" )
            {
                cbUseEncryption.Checked = false;
                tbOtherServerUrl.Text = serverUrl;
                return 0;
            }

            if (serverUrl == "http://sync-two.example/PELTERIA2007/") 
            {
                cbUseEncryption.Checked = false;
                tbOtherServerUrl.Text = serverUrl;
                return 1;
            }

            // StartsWith compares case-sensitively, so a URL that begins with "HTTPS" counts as
            // unencrypted.
            if (serverUrl.StartsWith("https"))
            {
                cbUseEncryption.Checked = true;
            }
            else
            {
                cbUseEncryption.Checked = false;
            }

            cbUseEncryption.Enabled = false;

            tbOtherServerUrl.Text = serverUrl;
            tbOtherServerUrl.Enabled = true;
            lblOtherServer.Enabled = true;
            return 2; 
          
        }





		protected override void OnForm_Load(object sender, System.EventArgs e)
		{
            if (DesignMode)      // This is a workaround for Designer issue
            {
                return;
            }

            InitFormControls();
   
			base.OnForm_Load(sender, e);

			SetFormTitle();
		}


		/// <summary>
		/// overrides how formdata gets saved, must be overidden
		/// </summary>
		protected override void SaveFormData()
		{
            // For index 0 or 1 the URL is rebuilt, with the scheme taken from the check box; for
            // example index 1 with the box unchecked gives the HTTP form of the second server. For
            // any other index the text box is used exactly as typed, and the check box has no
            // effect on the URL.
            int index = cmbSyncServer.SelectedIndex;

            if (cbUseEncryption.Checked)
            {
                // one of our predefined urls
                if (index == 0) 
                    m_serverUrl = "https://sync-one.example/PELTERIA2005/";
                else if (index == 1)
                    m_serverUrl = "https://sync-two.example/PELTERIA2007/";
                else                // user specified url
                    m_serverUrl = tbOtherServerUrl.Text; 
            }

            else
            {
                // one of our predefined urls
                if (index == 0)
                    m_serverUrl = "http://sync-one.example/PELTERIA2005/";
                else if (index == 1)
                    m_serverUrl = "http://sync-two.example/PELTERIA2007/";
                else                // user specified url
                    m_serverUrl = tbOtherServerUrl.Text;
            }


		}


		protected override string DialogAbortedWarningMessage
		{
			get { return WinUIUtils.getResourceString("warn.dialog.aborted"); }
		}


        /// <summary>
        /// Binds the UseEncryption command, whose update handler is empty, to the check box, and
        /// binds OK, updated by UpdateCommandOK, to btnOKNext.
        /// </summary>
        protected override void InitializeCommandManager()
        {
            CommandManager.Commands.Add(new Command("UseEncryption", null, new Command.UpdateHandler(UpdateCommandUseEncryption)));
            CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(UpdateCommandOK)));

            CommandManager.Commands["UseEncryption"].CommandInstances.Add(new object[] { cbUseEncryption });
            CommandManager.Commands["OK"].CommandInstances.Add(new object[] { btnOKNext });

        }

        private void UpdateCommandUseEncryption(Command cmd)
        {
        }


        protected override void UpdateCommandOK(Command cmd)
        {
            // OK stays disabled until a change handler sets IsFormDirty.
            btnOKNext.Enabled = IsFormDirty;
        }



        #region Input handlers

        private void cbUseEncryption_CheckedChanged(object sender, System.EventArgs e)
        {
            if ( m_isFormInitialized )
            {
                setControlValues();
                m_isUseEncryptionChanged = true;
                IsFormDirty = true;
            }
        }


        /// <summary>
        /// Shared by the combo box and check box handlers. For a predefined server it writes the
        /// matching URL to m_serverUrl and copies it into the disabled text box. For the custom
        /// entry it enables the text box and fills it with the first predefined HTTPS address only
        /// when empty. Every write to the text box that changes its text raises
        /// OnOtherServerUrl_TextChanged, which copies the text into m_serverUrl and sets
        /// m_isServerChanged, even when only the check box changed.
        /// </summary>
        private void setControlValues()
        {
            if (cbUseEncryption.Checked)
            {
                if (cmbSyncServer.SelectedIndex == 0)       // first server
                {
                    EnableServerControls(false);
                    m_serverUrl = "https://sync-one.example/PELTERIA2005/";
                    tbOtherServerUrl.Text = m_serverUrl;
                }
                else if (cmbSyncServer.SelectedIndex == 1)  // second server
                {
                    EnableServerControls(false);
                    m_serverUrl = "https://sync-two.example/PELTERIA2007/";
                    tbOtherServerUrl.Text = m_serverUrl;
                }
                else                                        // other server
                {
                    EnableServerControls(true);
                    if (tbOtherServerUrl.Text == "")
                        tbOtherServerUrl.Text = "https://sync-one.example/PELTERIA2005/";  // default for other server
                }
            }
            else
            {
                if (cmbSyncServer.SelectedIndex == 0)       // first server
                {
                    EnableServerControls(false);
                    m_serverUrl = "http://sync-one.example/PELTERIA2005/";
                    tbOtherServerUrl.Text = m_serverUrl;
                }
                else if (cmbSyncServer.SelectedIndex == 1)  // second server
                {
                    EnableServerControls(false);
                    m_serverUrl = "http://sync-two.example/PELTERIA2007/";
                    tbOtherServerUrl.Text = m_serverUrl;
                }
                else                                        // other server
                {
                    EnableServerControls(true);
                    if (tbOtherServerUrl.Text == "")
                        tbOtherServerUrl.Text = "https://sync-one.example/PELTERIA2005/";     // default for other server 
                    
                }
            }
        }


        private void OnSyncServer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ( m_isFormInitialized )
            {
                setControlValues();
                m_isServerChanged = true;
                IsFormDirty = true;
            }
        }

        /// <summary>
        /// The URL text box and the check box are always enabled opposite to each other: a custom
        /// URL carries its own scheme, while predefined servers take their scheme from the box.
        /// </summary>
        private void EnableServerControls( bool enabled )
        {
            tbOtherServerUrl.Enabled = enabled;
            lblOtherServer.Enabled = enabled;
            cbUseEncryption.Enabled = !enabled;
        }


        private bool ValidateData()
        {
            FormValidator.ControlValidator validateServerUrl
                = new FormValidator.ControlValidator(FormValidator.HasTextValidator);

            bool retVal = true;

            // Only the custom entry is checked; at index 0 or 1 validation always passes. An empty
            // text box shows the resource message through epDialogErrorProvider.
            if (cmbSyncServer.SelectedIndex == 2)       // other server
            {
                retVal = FormValidator.FieldIsValid(epDialogErrorProvider, tbOtherServerUrl,
                    WinUIUtils.getResourceString("warn.serverurl.empty"), validateServerUrl);
            }

            return retVal;
        }

        protected override bool ValidateFormData()
        {
            return ValidateData();
        }


        #endregion



		#region Public properties

        /// <summary>
        /// Callers can reset this flag between uses of the form.
        /// </summary>
        public bool IsUseEncryptionChanged
        {
            get { return m_isUseEncryptionChanged; }
            set { m_isUseEncryptionChanged = value; }
        }

        public bool IsServerChanged
        {
            get { return m_isServerChanged; }
            set { m_isServerChanged = value; }
        }



        /// <summary>
        /// Reads the check box directly. For a custom entry the box is disabled, so it keeps
        /// whatever state getSelectedServer or the last predefined selection left it in.
        /// </summary>
        public bool UseEncryption
        {
            get { return cbUseEncryption.Checked; }
        }

        public string ServerUrl
        {
            get { return m_serverUrl; }
        }


        #endregion

        /// <summary>
        /// Copies each edit into m_serverUrl after load. setControlValues also triggers it when it
        /// writes to the text box.
        /// </summary>
        private void OnOtherServerUrl_TextChanged(object sender, System.EventArgs e)
        {
            if ( m_isFormInitialized )
            {
                m_serverUrl = tbOtherServerUrl.Text;
                m_isServerChanged = true;
                IsFormDirty = true;
            }
        }

      
    }
}
