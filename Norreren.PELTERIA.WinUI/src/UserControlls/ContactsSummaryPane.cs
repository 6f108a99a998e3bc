/*
 * A read-only pane that shows the contact groups chosen for syncing, one per line in a multiline
 * box, next to the group that new contacts are added to.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace Norreren.PELTERIA.WinUI.UserControlls
{
	public class ContactsSummaryPane : System.Windows.Forms.UserControl
	{

		#region ContactsSummaryPane Fields

        private System.Windows.Forms.Label lblGroups;
        private System.Windows.Forms.TextBox tbGroups;
        private System.Windows.Forms.TextBox tbNewContactsGroup;
        private System.Windows.Forms.Label lblNewContactsGroup;

        /// <summary>
        /// Private component instances
        /// </summary>
		
        private System.ComponentModel.Container components = null;
		
		#endregion

		#region ContactsSummaryPane Methods
		
		#region Contructors
		
		public ContactsSummaryPane()
		{
			// Required for designer support
			InitializeComponent();
		}

		#endregion

		#region Private Methods

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblGroups = new System.Windows.Forms.Label();
            this.lblNewContactsGroup = new System.Windows.Forms.Label();
            this.tbGroups = new System.Windows.Forms.TextBox();
            this.tbNewContactsGroup = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblGroups
            // 
            this.lblGroups.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblGroups.Location = new System.Drawing.Point(8, 0);
            this.lblGroups.Name = "lblGroups";
            this.lblGroups.Size = new System.Drawing.Size(80, 18);
            this.lblGroups.TabIndex = 1;
            this.lblGroups.Text = "Groups to sync:";
            this.lblGroups.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNewContactsGroup
            // 
            this.lblNewContactsGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblNewContactsGroup.Location = new System.Drawing.Point(0, 77);
            this.lblNewContactsGroup.Name = "lblNewContactsGroup";
            this.lblNewContactsGroup.Size = new System.Drawing.Size(80, 18);
            this.lblNewContactsGroup.TabIndex = 2;
            this.lblNewContactsGroup.Text = "Add contacts to:";
            this.lblNewContactsGroup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbGroups
            // 
            this.tbGroups.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbGroups.Location = new System.Drawing.Point(88, 0);
            this.tbGroups.Multiline = true;
            this.tbGroups.Name = "tbGroups";
            this.tbGroups.ReadOnly = true;
            this.tbGroups.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbGroups.Size = new System.Drawing.Size(322, 72);
            this.tbGroups.TabIndex = 4;
            // 
            // tbNewContactsGroup
            // 
            this.tbNewContactsGroup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbNewContactsGroup.Location = new System.Drawing.Point(88, 75);
            this.tbNewContactsGroup.Name = "tbNewContactsGroup";
            this.tbNewContactsGroup.ReadOnly = true;
            this.tbNewContactsGroup.Size = new System.Drawing.Size(322, 21);
            this.tbNewContactsGroup.TabIndex = 5;
            // 
            // ContactsSummaryPane
            // 
            this.Controls.Add(this.tbNewContactsGroup);
            this.Controls.Add(this.tbGroups);
            this.Controls.Add(this.lblNewContactsGroup);
            this.Controls.Add(this.lblGroups);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ContactsSummaryPane";
            this.Size = new System.Drawing.Size(413, 144);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion
		
        /// <summary>
        /// When groups is null, the group box is cleared and the method returns without updating
        /// the new-contacts box. An empty array gives an empty group box and still sets the
        /// new-contacts text.
        /// </summary>
        public void SetControlsText(string[] groups, string newContactsGroup)
        {
            // Clear the select groups textbox
            this.tbGroups.Clear();

            // Exit if group array is empty
            if (groups == null)
                return;

            // Format the selected groups
            StringBuilder sb = new StringBuilder();

            // Every group is followed by CRLF, so the text ends with a line break. For example,
            // {"A","B"} becomes "A\r\nB\r\n".
            for (int i = 0; i < groups.Length; i++)
                sb.Append(groups[i] + "\r\n");

            // Update the controls
            this.tbGroups.Text = sb.ToString();
            this.tbNewContactsGroup.Text = newContactsGroup;

            // Cleanup
            sb = null;
        }
	}
}
