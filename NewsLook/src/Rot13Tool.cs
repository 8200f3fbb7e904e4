/*
 * A read-only window that shows the Rot13.Apply result for the text given to SetText. Closing is
 * cancelled and the window is hidden instead, unless ReallyClosing was set to true first, so the
 * same instance can be shown again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using evveno.NewsLook.Worker;

namespace NewsLook
{
	/// <summary>
	/// Shows the Rot13 decoding of a post's body; closing hides it until NewsLook shuts down.
	/// </summary>
	internal class Rot13Tool : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtText;
		private bool reallyClosing;

		public Rot13Tool()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.txtText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtText
			// 
			this.txtText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtText.Multiline = true;
			this.txtText.Name = "txtText";
			this.txtText.ReadOnly = true;
			this.txtText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtText.TabIndex = 0;
			// 
			// Rot13Tool
			// 
			this.ClientSize = new System.Drawing.Size(480, 320);
			this.Controls.Add(this.txtText);
			this.Name = "Rot13Tool";
			this.Text = "NewsLook Rot13";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Rot13Tool_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		public bool ReallyClosing
		{
			set { reallyClosing = value; }
		}

		public void SetText(string text)
		{
			// A null text is shown as empty.
			txtText.Text = Rot13.Apply(text == null ? "" : text);
		}

		private void Rot13Tool_Closing(object sender, CancelEventArgs e)
		{
			if (!reallyClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}
	}
}
