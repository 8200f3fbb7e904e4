/*
 * A dialog that adds one kill-file entry for a post. The caller must call KillFileEntities before
 * showing it: that reads the poster, reference id, topic, server and group from the post and sets
 * the captions, and until then every field is an empty string. On Add, the chosen radio picks what
 * is killed, the checkbox picks whether the entry is limited to the post's server and group, and
 * the combo picks the action. The entry is written to NLEntry.KillFile and the system is saved.
 */
using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using evveno.NewsLook.Worker;

namespace NewsLook
{
	/// <summary>
	/// Adds the poster, the conversation or the replies to a post to the kill file.
	/// </summary>
	internal class AddToKillFile : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton rdoPoster;
		private System.Windows.Forms.RadioButton rdoConversation;
		private System.Windows.Forms.RadioButton rdoReplies;
		private System.Windows.Forms.CheckBox chkThisGroup;
		private System.Windows.Forms.ComboBox cboAction;
		private System.Windows.Forms.Button cmdAdd;
		private System.Windows.Forms.Button cmdCancel;
		private string poster = "";
		private string topic = "";
		private string messageId = "";
		private string serverName = "";
		private string groupName = "";

		public AddToKillFile()
		{
			InitializeComponent();
			// TreatAsNormal is left out, so every entry made here changes how matching posts are
			// handled.
			foreach (KillAction action in Enum.GetValues(typeof(KillAction)))
				if (action != KillAction.TreatAsNormal)
					cboAction.Items.Add(action);
			cboAction.SelectedItem = KillAction.DoNotSave;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.rdoPoster = new System.Windows.Forms.RadioButton();
			this.rdoConversation = new System.Windows.Forms.RadioButton();
			this.rdoReplies = new System.Windows.Forms.RadioButton();
			this.chkThisGroup = new System.Windows.Forms.CheckBox();
			this.cboAction = new System.Windows.Forms.ComboBox();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.rdoPoster.Checked = true;
			this.rdoPoster.Location = new System.Drawing.Point(8, 8);
			this.rdoPoster.Size = new System.Drawing.Size(360, 20);
			this.rdoPoster.Name = "rdoPoster";
			this.rdoConversation.Location = new System.Drawing.Point(8, 32);
			this.rdoConversation.Size = new System.Drawing.Size(360, 20);
			this.rdoConversation.Name = "rdoConversation";
			this.rdoReplies.Location = new System.Drawing.Point(8, 56);
			this.rdoReplies.Size = new System.Drawing.Size(360, 20);
			this.rdoReplies.Name = "rdoReplies";
			this.chkThisGroup.Checked = true;
			this.chkThisGroup.Location = new System.Drawing.Point(8, 84);
			this.chkThisGroup.Size = new System.Drawing.Size(360, 20);
			this.chkThisGroup.Name = "chkThisGroup";
			this.cboAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboAction.Location = new System.Drawing.Point(8, 112);
			this.cboAction.Size = new System.Drawing.Size(200, 21);
			this.cboAction.Name = "cboAction";
			this.cmdAdd.Location = new System.Drawing.Point(292, 144);
			this.cmdAdd.Size = new System.Drawing.Size(76, 23);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Text = "Add";
			this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
			this.cmdCancel.Location = new System.Drawing.Point(8, 144);
			this.cmdCancel.Size = new System.Drawing.Size(76, 23);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			this.AcceptButton = this.cmdAdd;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(376, 176);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.rdoPoster, this.rdoConversation, this.rdoReplies, this.chkThisGroup, this.cboAction, this.cmdAdd, this.cmdCancel });
			this.Name = "AddToKillFile";
			this.Text = "NewsLook Kill File";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Takes the poster, conversation, message id, server and group of the post to offer
		/// </summary>
		public void KillFileEntities(Outlook.PostItem post)
		{
			// Stays null if the constructor throws, which is why the finally block checks it
			// before disposing.
			MAPIWrapper w = null;
			try
			{
				w = new MAPIWrapper(post);
				poster = w.GetNamedProperty("Poster");
				messageId = w.GetNamedProperty("ReferenceId");
			}
			finally
			{
				if (w != null)
					w.Dispose();
			}
			topic = post.ConversationTopic;
			NNTPServer server = ComUtil.ServerForItem(post);
			// If the post's server is not found, serverName stays "" and the checkbox caption
			// falls back to "this server". groupName can still be "" when only the server is
			// found.
			if (server != null)
			{
				serverName = server.ServerName;
				NewsGroup group = ComUtil.GroupForItem(post, server);
				if (group != null)
					groupName = group.Name;
			}
			rdoPoster.Text = "Poster: " + poster;
			rdoConversation.Text = "Conversation: " + topic;
			rdoReplies.Text = "Replies to this message: " + messageId;
			chkThisGroup.Text = "Only on " + (serverName != "" ? serverName + " in " + groupName : "this server");
		}

		private void cmdAdd_Click(object sender, System.EventArgs e)
		{
			// With the box unticked, empty strings are passed for both server and group instead of
			// the post's own.
			string server = chkThisGroup.Checked ? serverName : "";
			string group = chkThisGroup.Checked ? groupName : "";
			KillAction action = (KillAction)cboAction.SelectedItem;
			// rdoReplies is the fallback whenever neither of the other two radios is checked.
			if (rdoPoster.Checked)
				NLEntry.KillFile.Add(poster, server, group, action);
			else if (rdoConversation.Checked)
				NLEntry.KillFile.AddConversation(topic, server, group, action);
			else
				NLEntry.KillFile.AddReplies(messageId, server, group, action);
			Bootstrap.SaveSystem();
			Close();
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
