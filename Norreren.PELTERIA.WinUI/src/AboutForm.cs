using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using Norreren.PELTERIA.WinUI.BaseForms;

using Norreren.PELTERIA.DBManager;
using Norreren.PELTERIA.Controllers;
using Norreren.PELTERIA.Shared;
using Norreren.CommandManagement;
using Norreren.PELTERIA.DomainModel;

namespace Norreren.PELTERIA.WinUI
{
	/// <summary>
	/// Read-only About dialog. Its labels are filled in on load from the executing assembly's
	/// attributes and the registry, so it has no data to save or validate.
	/// </summary>
	public class AboutForm : BaseDialogForm 
	{
		/// <summary>
		/// None of these labels gets text in the designer; OnForm_Load fills them in, one after
		/// another.
		/// </summary>
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblByComp;
		private System.Windows.Forms.Label lblSoftware;
		private System.Windows.Forms.Label lblAllRights;
		private System.Windows.Forms.GroupBox gbSeparator;
		private System.Windows.Forms.LinkLabel llblCompanyWebSite;
		private System.Windows.Forms.PictureBox pbLogo;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the controls only. The label texts are filled later, in OnForm_Load.
		/// </summary>
		public AboutForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the designer container only when called with disposing true, then lets the base
		/// dialog dispose its own controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCompany = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.lblByComp = new System.Windows.Forms.Label();
			this.lblSoftware = new System.Windows.Forms.Label();
			this.lblAllRights = new System.Windows.Forms.Label();
			this.llblCompanyWebSite = new System.Windows.Forms.LinkLabel();
			this.gbSeparator = new System.Windows.Forms.GroupBox();
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlButtons
			// 
			this.pnlButtons.BackColor = System.Drawing.SystemColors.Control;
			this.pnlButtons.Location = new System.Drawing.Point(0, 264);
			this.pnlButtons.Size = new System.Drawing.Size(346, 40);
			// 
			// btnOKNext
			// 
			this.btnOKNext.Location = new System.Drawing.Point(136, 8);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(248, 8);
			this.btnCancel.Visible = false;
			// 
			// lblTitle
			// 
			this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTitle.Location = new System.Drawing.Point(88, 80);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(246, 18);
			this.lblTitle.TabIndex = 2;
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblVersion
			// 
			this.lblVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblVersion.Location = new System.Drawing.Point(88, 120);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(248, 18);
			this.lblVersion.TabIndex = 3;
			this.lblVersion.Tag = "";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCompany
			// 
			this.lblCompany.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCompany.Location = new System.Drawing.Point(88, 144);
			this.lblCompany.Name = "lblCompany";
			this.lblCompany.Size = new System.Drawing.Size(248, 18);
			this.lblCompany.TabIndex = 4;
			this.lblCompany.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblCopyright
			// 
			this.lblCopyright.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCopyright.Location = new System.Drawing.Point(88, 216);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(246, 18);
			this.lblCopyright.TabIndex = 5;
			this.lblCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblByComp
			// 
			this.lblByComp.Location = new System.Drawing.Point(88, 96);
			this.lblByComp.Name = "lblByComp";
			this.lblByComp.Size = new System.Drawing.Size(248, 18);
			this.lblByComp.TabIndex = 6;
			this.lblByComp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblSoftware
			// 
			this.lblSoftware.Location = new System.Drawing.Point(88, 160);
			this.lblSoftware.Name = "lblSoftware";
			this.lblSoftware.Size = new System.Drawing.Size(246, 18);
			this.lblSoftware.TabIndex = 7;
			this.lblSoftware.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblAllRights
			// 
			this.lblAllRights.Location = new System.Drawing.Point(88, 232);
			this.lblAllRights.Name = "lblAllRights";
			this.lblAllRights.Size = new System.Drawing.Size(248, 18);
			this.lblAllRights.TabIndex = 8;
			this.lblAllRights.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// llblCompanyWebSite
			// 
			this.llblCompanyWebSite.Location = new System.Drawing.Point(88, 184);
			this.llblCompanyWebSite.Name = "llblCompanyWebSite";
			this.llblCompanyWebSite.Size = new System.Drawing.Size(235, 18);
			this.llblCompanyWebSite.TabIndex = 9;
			this.llblCompanyWebSite.TabStop = true;
			this.llblCompanyWebSite.Text = "http://www.vendor-site.example";
			this.llblCompanyWebSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnCompanyWebSite_LinkClicked);
			// 
			// gbSeparator
			// 
			this.gbSeparator.Location = new System.Drawing.Point(0, 256);
			this.gbSeparator.Name = "gbSeparator";
			this.gbSeparator.Size = new System.Drawing.Size(346, 8);
			this.gbSeparator.TabIndex = 10;
			this.gbSeparator.TabStop = false;
			// 
			// pbLogo
			// 
			this.pbLogo.Image = ((System.Drawing.Image)(resources.GetObject("pbLogo.Image")));
			this.pbLogo.Location = new System.Drawing.Point(53, 27);
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.Size = new System.Drawing.Size(230, 27);
			this.pbLogo.TabIndex = 11;
			this.pbLogo.TabStop = false;
			// 
			// AboutForm
			// 
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.btnOKNext;
			this.ClientSize = new System.Drawing.Size(346, 304);
			this.Controls.Add(this.pbLogo);
			this.Controls.Add(this.gbSeparator);
			this.Controls.Add(this.llblCompanyWebSite);
			this.Controls.Add(this.lblAllRights);
			this.Controls.Add(this.lblSoftware);
			this.Controls.Add(this.lblByComp);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.lblCompany);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblTitle);
			this.Name = "AboutForm";
			this.Text = "About";
			this.Controls.SetChildIndex(this.lblTitle, 0);
			this.Controls.SetChildIndex(this.lblVersion, 0);
			this.Controls.SetChildIndex(this.lblCompany, 0);
			this.Controls.SetChildIndex(this.lblCopyright, 0);
			this.Controls.SetChildIndex(this.lblByComp, 0);
			this.Controls.SetChildIndex(this.lblSoftware, 0);
			this.Controls.SetChildIndex(this.lblAllRights, 0);
			this.Controls.SetChildIndex(this.llblCompanyWebSite, 0);
			this.Controls.SetChildIndex(this.gbSeparator, 0);
			this.Controls.SetChildIndex(this.pbLogo, 0);
			this.Controls.SetChildIndex(this.pnlButtons, 0);
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.epDialogErrorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		#region CommandManagement
	
		#region CommandManager
		/// <summary>
		/// Init the Command Manager for this form
		/// </summary>
		protected override void InitializeCommandManager()
		{
			// The second argument is null, so the command carries only UpdateCommandOK as its
			// update handler.
			CommandManager.Commands.Add(new Command("OK", null, new Command.UpdateHandler(this.UpdateCommandOK)));
			
			// Binds the "OK" command to btnOKNext so the update handler controls that button.
			this.CommandManager.Commands["OK"].CommandInstances.Add(new object[] {this.btnOKNext});

		}
		#endregion


		#region Update Handlers
		protected override void UpdateCommandOK(Command cmd)
		{
			// There is nothing to validate, so OK is always enabled.
			this.btnOKNext.Enabled = true;
		}
		#endregion

		#endregion


		#region Form Events
		/// <summary>
		/// Order matters: the labels are filled first, then the base handler runs, then
		/// SetFormTitle is called.
		/// </summary>
		protected override void OnForm_Load(object sender, EventArgs e)
		{

			Assembly currentAssembly;
			AssemblyTitleAttribute titleAttribute;
			AssemblyCompanyAttribute companyAttribute;
			AssemblyCopyrightAttribute copyrightAttribute;
			try
			{
				currentAssembly = Assembly.GetExecutingAssembly();
			
				// Indexing [0] throws if the assembly lacks the attribute. The catch below then
				// reports it, and every label from that point on keeps its designer text.
				titleAttribute = (AssemblyTitleAttribute)currentAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute),false)[0];
				companyAttribute = (AssemblyCompanyAttribute)currentAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute),false)[0];
				copyrightAttribute = (AssemblyCopyrightAttribute)currentAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute),false)[0];
				// The one trademark value feeds two labels, lblByComp and lblSoftware, each as "by
				// " plus the trademark.
				AssemblyTrademarkAttribute tmAttribute = (AssemblyTrademarkAttribute)currentAssembly.GetCustomAttributes(typeof(AssemblyTrademarkAttribute),false)[0];
    
				// If the value is missing and this returns null, ToString below throws. The title
				// and "by" labels are already set by then, but the rest stay blank.
				object strVersion = GlobalUtils.getRegistryValue("Software\\Norreren\\PELTERIA", "Version");

				this.lblTitle.Text = titleAttribute.Title;
				this.lblByComp.Text = "by " + tmAttribute.Trademark;
				this.lblVersion.Text = "Version: " + strVersion.ToString();
				this.lblCompany.Text = "Software components copyright " + '\u00A9';
				this.lblSoftware.Text = "by " + tmAttribute.Trademark;
				this.lblCopyright.Text = copyrightAttribute.Copyright;
				this.lblAllRights.Text = "All rights reserved.";

			}
			catch(Exception ex)
			{
				// Errors are only reported to the user, so the dialog still opens with whatever
				// labels were set.
				GlobalUtils.Message("initAboutTab: " + ex.Message);
			}
			finally
			{
				currentAssembly=null;
				titleAttribute=null;
				copyrightAttribute=null;
			}

			// Runs after the labels are filled, even when loading them failed.
			base.OnForm_Load (sender, e);
		
			this.SetFormTitle();
		}
		#endregion


		#region Control events handlers
		/// <summary>
		/// Wired to LinkClicked in InitializeComponent. It ignores which link was clicked and
		/// always passes the same fixed address.
		/// </summary>
		private void OnCompanyWebSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Process.Start hands the URL to the shell, which opens it in the default browser.
			GlobalUtils.ProcessStart("http://www.vendor-site.example");
		}
		#endregion


		#region Form Logic
		/// <summary>
		/// Empty because the dialog has no editable data.
		/// </summary>
		protected override void SaveFormData()
		{}

		/// <summary>
		/// Always reports the form as valid, since there are no inputs to check.
		/// </summary>
		protected override bool ValidateFormData()
		{
			return true;
		}
		#endregion
	}
}
