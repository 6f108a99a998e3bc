/*
 * Displays a read-only summary of note and history syncing: whether syncing is enabled, the most
 * recent notes and histories values, and the list of types. Callers fill it through
 * SetControlsText, which also enables or disables part of the display to match the syncing state.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using Norreren.PELTERIA.WinUI;

namespace Norreren.PELTERIA.WinUI.UserControlls {
	/// <summary>
	/// Summary description for NHSummaryPane.
	/// </summary>
	public class NHSummaryPane : System.Windows.Forms.UserControl	{
		private System.Windows.Forms.Label	lblNoN;
		private System.Windows.Forms.Label	lblNoH;
		private System.Windows.Forms.TextBox	tbNumberN;
		private System.Windows.Forms.TextBox	tbNHTypes;
		private System.Windows.Forms.Label	lblSyncing;
		private System.Windows.Forms.TextBox	tbSyncingEnabled;
		private System.Windows.Forms.Label	label1;
		private System.Windows.Forms.TextBox	tbNumberH;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NHSummaryPane() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lblNoN = new System.Windows.Forms.Label();
			this.lblNoH = new System.Windows.Forms.Label();
			this.tbNumberN = new System.Windows.Forms.TextBox();
			this.tbNHTypes = new System.Windows.Forms.TextBox();
			this.lblSyncing = new System.Windows.Forms.Label();
			this.tbSyncingEnabled = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tbNumberH = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblNoN
			// 
			this.lblNoN.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNoN.Location = new System.Drawing.Point(8, 26);
			this.lblNoN.Name = "lblNoN";
			this.lblNoN.Size = new System.Drawing.Size(109, 18);
			this.lblNoN.TabIndex = 1;
			this.lblNoN.Text = "Most recent notes:";
			this.lblNoN.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblNoH
			// 
			this.lblNoH.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblNoH.Location = new System.Drawing.Point(8, 48);
			this.lblNoH.Name = "lblNoH";
			this.lblNoH.Size = new System.Drawing.Size(109, 18);
			this.lblNoH.TabIndex = 2;
			this.lblNoH.Text = "Most recent histories:";
			this.lblNoH.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tbNumberN
			// 
			this.tbNumberN.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbNumberN.Location = new System.Drawing.Point(123, 24);
			this.tbNumberN.Name = "tbNumberN";
			this.tbNumberN.ReadOnly = true;
			this.tbNumberN.Size = new System.Drawing.Size(287, 21);
			this.tbNumberN.TabIndex = 3;
			this.tbNumberN.Text = "";
			// 
			// tbNHTypes
			// 
			this.tbNHTypes.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbNHTypes.Location = new System.Drawing.Point(123, 72);
			this.tbNHTypes.Multiline = true;
			this.tbNHTypes.Name = "tbNHTypes";
			this.tbNHTypes.ReadOnly = true;
			this.tbNHTypes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbNHTypes.Size = new System.Drawing.Size(287, 58);
			this.tbNHTypes.TabIndex = 4;
			this.tbNHTypes.Text = "";
			// 
			// lblSyncing
			// 
			this.lblSyncing.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSyncing.Location = new System.Drawing.Point(0, 2);
			this.lblSyncing.Name = "lblSyncing";
			this.lblSyncing.Size = new System.Drawing.Size(117, 18);
			this.lblSyncing.TabIndex = 5;
			this.lblSyncing.Text = "Syncing:";
			this.lblSyncing.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tbSyncingEnabled
			// 
			this.tbSyncingEnabled.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbSyncingEnabled.Location = new System.Drawing.Point(123, 0);
			this.tbSyncingEnabled.Name = "tbSyncingEnabled";
			this.tbSyncingEnabled.ReadOnly = true;
			this.tbSyncingEnabled.Size = new System.Drawing.Size(287, 21);
			this.tbSyncingEnabled.TabIndex = 6;
			this.tbSyncingEnabled.Text = "";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(8, 69);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(109, 18);
			this.label1.TabIndex = 2;
			this.label1.Text = "Types:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tbNumberH
			// 
			this.tbNumberH.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbNumberH.Location = new System.Drawing.Point(123, 48);
			this.tbNumberH.Name = "tbNumberH";
			this.tbNumberH.ReadOnly = true;
			this.tbNumberH.Size = new System.Drawing.Size(287, 21);
			this.tbNumberH.TabIndex = 7;
			this.tbNumberH.Text = "";
			// 
			// NHSummaryPane
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tbNumberH);
			this.Controls.Add(this.tbSyncingEnabled);
			this.Controls.Add(this.lblSyncing);
			this.Controls.Add(this.tbNHTypes);
			this.Controls.Add(this.tbNumberN);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblNoH);
			this.Controls.Add(this.lblNoN);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "NHSummaryPane";
			this.Size = new System.Drawing.Size(413, 144);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public void SetControlsText(bool syncNH, string mostRecentN, string mostRecentH, string[] nhTypes) {
			// When syncing is on, the values are shown; when it is off, the fields are cleared and
			// the status reads disabled.
			if(syncNH){
				this.tbSyncingEnabled.Text = WinUIUtils.getResourceString("text.enabled");
				this.tbNumberN.Text		= mostRecentN;
				this.tbNumberH.Text		= mostRecentH;
				StringBuilder sb		= new StringBuilder();
				// With a null type list the method returns after setting the other fields, so the
				// types box keeps its previous text and the enabled state does not change.
				if (nhTypes == null)
				{
					return;
				}
				// Each type is followed by CRLF so the multiline box shows one per line; for
				// example, {"A","B"} gives "A\r\nB\r\n".
				for(int i = 0; i < nhTypes.Length; i++){
					sb.Append(nhTypes[i] + "\r\n");
				}
				this.tbNHTypes.Text		= sb.ToString();
				sb						= null;
				EnableControls(true);
			}
			else{
				this.tbSyncingEnabled.Text = WinUIUtils.getResourceString("text.disabled");
				this.tbNumberN.Text		= "";
				this.tbNumberH.Text		= "";
				this.tbNHTypes.Clear();
				EnableControls(false);
			}
		}

		/// <summary>
		/// Only the types box and the most recent notes box are toggled; the histories box keeps
		/// its enabled state.
		/// </summary>
		private void EnableControls(bool enabled){
			this.tbNHTypes.Enabled		= enabled;
			this.tbNumberN.Enabled		= enabled;
		}
	}
}
