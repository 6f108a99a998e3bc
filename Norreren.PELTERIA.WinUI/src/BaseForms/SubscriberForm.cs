/*
 * A dialog base form that also acts as an event-channel subscriber: InitializeSubscriber stores
 * the channel a caller hands it, the EventChannel and Token properties expose it and a
 * per-instance GUID token, and the Closed handler wired in InitializeComponent detaches the form
 * from that channel. EventRaise is a virtual no-op, and the SaveFormData and ValidateFormData
 * overrides do nothing and always succeed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Norreren.PELTERIA.Shared.Publisher;

namespace Norreren.PELTERIA.WinUI.BaseForms
{
	/// <summary>
	/// Summary description for SubscriberForm.
	/// </summary>
	public class SubscriberForm : Norreren.PELTERIA.WinUI.BaseForms.BaseDialogForm, Norreren.PELTERIA.Shared.Publisher.ISubscriber
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private EventChannel m_EventChannel = null;
		/// <summary>
		/// Generated once per instance when the field initializes, so the token stays the same for
		/// the form's lifetime.
		/// </summary>
		private string m_Token = Guid.NewGuid().ToString();
		
		public SubscriberForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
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
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Location = new System.Drawing.Point(0, 243);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(292, 43);
            // 
            // btnOKNext
            // 
            this.btnOKNext.Location = new System.Drawing.Point(120, 8);
            this.btnOKNext.Name = "btnOKNext";
            this.btnOKNext.Size = new System.Drawing.Size(75, 24);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(200, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            // 
            // SubscriberForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(292, 286);
            this.Name = "SubscriberForm";
            this.Text = "SubscriberForm";
            this.Closed += new System.EventHandler(this.onFormClosed);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region ISubscriber Members
		/// <summary>
		/// Only stores the channel; attaching to it is not done here, but detaching on close uses
		/// this stored reference.
		/// </summary>
		public virtual void InitializeSubscriber(Norreren.PELTERIA.Shared.Publisher.EventChannel eventChannel)
		{
			m_EventChannel = eventChannel;
		}

		public virtual void EventRaise(Norreren.PELTERIA.Shared.Publisher.PublisherEvent newEvent)
		{
		}

		public virtual EventChannel EventChannel
		{
			get
			{
				return m_EventChannel;
			}
		}

		public virtual string Token
		{
			get
			{
				return m_Token;
			}
		}


		#endregion

		/// <summary>
		/// If InitializeSubscriber was never called the channel is null and closing does nothing.
		/// </summary>
		private void onFormClosed(object sender, EventArgs e)
		{
			if ( EventChannel != null)
			{
				EventChannel.DetachSubscriber(this);
			}
		}

		protected override void SaveFormData()
		{
		}

		protected override bool ValidateFormData()
		{
			return true;
		}
	}
}
