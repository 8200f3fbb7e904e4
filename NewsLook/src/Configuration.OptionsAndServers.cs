/*
 * Runs the navigation and the first three pages of the Configuration form: a tree menu mirrors the
 * tab control, the Collection page edits the system settings, the Servers page edits NNTPServer
 * entries, and the Groups page lists a server's groups. The tree roots are built in a fixed order,
 * and other methods address them by index (Nodes[1] is "Servers"). The dontSetMenu flag stops
 * tvMenu_AfterSelect from reacting while code selects or rebuilds nodes itself, and dontSave stops
 * SaveCollection while LoadCollection fills the controls. folderIdForServer and storeIdForServer
 * carry the Outlook folder identity from browsing or selection through to SetServerData.
 */
namespace NewsLook {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using System.Configuration;
    using System.Data ;
	using Microsoft.Office.Interop.Outlook;
	using evveno.NewsLook.Worker;

	internal partial class Configuration : System.Windows.Forms.Form {
		#region Wire Form actions ...
		/// <summary>
		/// Every activation hooks timerTick again, so the handler is removed first; that keeps
		/// exactly one subscription instead of one extra per activation.
		/// </summary>
		private void Configuration_Activated(object sender, EventArgs e) {
			TopMost = true;
			timer1.Interval = 500;
			timer1.Tick -=new EventHandler(timerTick);
			timer1.Tick +=new EventHandler(timerTick);
			timer1.Enabled = true;
			BringToFront();
		}
		private void Configuration_Deactivate(object sender, EventArgs e) {
		}

		/// <summary>
		/// Rebuilds the whole tree. The root order matters: tabControl1_SelectedIndexChanged
		/// selects Nodes[0] to Nodes[7] by position, and the server helpers below walk Nodes[1].
		/// </summary>
		private void FillTreeView(TreeNode current) {
			tvMenu.Nodes.Clear();
			TreeNode tvMenuRoot = new TreeNode("Options", 0,0);
			tvMenu.Nodes.Add(tvMenuRoot);
			TreeNode tvServersRoot = new TreeNode("Servers", 1, 1);
			tvMenu.Nodes.Add(tvServersRoot);
			foreach(NNTPServer server in Bootstrap.Servers.Values) {
				TreeNode tvServer = new TreeNode(server.ServerName);
				tvServersRoot.Nodes.Add(tvServer);
				// Server nodes carry their NNTPServer in Tag and group nodes their NewsGroup,
				// while roots leave Tag null; tvMenu_AfterSelect uses this to tell the three kinds
				// apart.
				tvServer.Tag = server;
				foreach(NewsGroup grp in server.Groups) {
					TreeNode tvGroup = new TreeNode(grp.Name);
					tvServer.Nodes.Add(tvGroup);
					tvGroup.Tag = grp;
				}
			}
			TreeNode tvKillRoot = new TreeNode("Kill File", 2, 2);
			tvMenu.Nodes.Add(tvKillRoot);
			TreeNode tvProfilesRoot = new TreeNode("Profiles", 3, 3);
			tvMenu.Nodes.Add(tvProfilesRoot);
			TreeNode advancedRoot = new TreeNode("Advanced", 4, 4);
			tvMenu.Nodes.Add(advancedRoot);
			TreeNode tvCodePagesRoot = new TreeNode("CodePages", 5, 5);
			tvMenu.Nodes.Add(tvCodePagesRoot);
			TreeNode tvTimingsRoot = new TreeNode("Sets", 6, 6);
			tvMenu.Nodes.Add(tvTimingsRoot);
			TreeNode tvTZRoot = new TreeNode("Time Zones", 8, 8);
			tvMenu.Nodes.Add(tvTZRoot);
			TreeNode helpRoot = new TreeNode("Help", 7,7);
			tvMenu.Nodes.Add(helpRoot);
		}
		/// <summary>
		/// Root nodes are matched by their text, which must equal the strings in FillTreeView. No
		/// root maps to tab 2, so the Groups page is only reached through a group node.
		/// </summary>
		private void tvMenu_AfterSelect(object sender, TreeViewEventArgs e) {
			if(!dontSetMenu) {
				if(e.Node.Tag == null) {
					switch(e.Node.Text) {
						case "Options":
							tabControl1.SelectedIndex = 0;
							break;
						case "Servers":
							tabControl1.SelectedIndex = 1;
							e.Node.Expand();
							break;
						case "Kill File":
							tabControl1.SelectedIndex = 3;
							break;
						case "Profiles":
							tabControl1.SelectedIndex = 4;
							break;
						case "Advanced":
							tabControl1.SelectedIndex = 5;
							break;
						case "CodePages":
							tabControl1.SelectedIndex = 6;
							break;
						case "Sets":
							tabControl1.SelectedIndex = 7;
							break;
						case "Time Zones":
							tabControl1.SelectedIndex = 8;
							break;
						case "Help":
							// Help opens the help handler with null arguments instead of switching
							// tab.
							Configuration_HelpRequested(null, null);
							break;
					}
				}
				else {
					NNTPServer server = e.Node.Tag as NNTPServer ;
					// If the node's tag is the server, a server node was selected
					// -- otherwise it is a group node and the server is on its parent.
					bool serverFirst = true;
					if(server == null) {
						// It's a group node, so take the server from the parent:
						serverFirst = false ;
						// A group node's parent is a server node, so its Tag holds the owning
						// server.
						server = e.Node.Parent.Tag as NNTPServer ;
					}
					// Now have we found the server?
					if(server != null) {
						if(serverFirst) {
							// A server node - so make the server the visible item on the menu.
							tabControl1.SelectedIndex = 1;
							// Switching the tab runs tabControl1_SelectedIndexChanged, which
							// selects the "Servers" root. Setting the combo reloads the server
							// fields, and the next line then puts the selection back on this
							// server node.
							cboServers.SelectedItem = server;
							tvMenu.SelectedNode = e.Node;
							e.Node.Expand();
						}
						else {
							// A group node, so show the group page.
							tabControl1.SelectedIndex = 2;
							// Tab 2 runs LoadGroupPage, which picks its own server; this line then
							// overrides it with the group's server, which reloads the group list.
							cboServerList.SelectedItem = server;
						}
					}
				}
			}
		}
		/// <summary>
		/// Selects the server's node under the Servers root with dontSetMenu raised, so
		/// tvMenu_AfterSelect neither changes the tab nor reselects the combo. Matching is by exact
		/// ServerName text.
		/// </summary>
		private void SetTVMenu(NNTPServer server) {
			foreach(TreeNode tvServer in tvMenu.Nodes[1].Nodes) {
				if(tvServer.Text == server.ServerName) {
					dontSetMenu = true;
					tvMenu.SelectedNode = tvServer;
					tvServer.Expand();
					dontSetMenu = false;
				}
			}
		}
		/// <summary>
		/// Finds the node by its displayed ServerName, the same key the other helpers use.
		/// </summary>
		private void RemoveServerNode(NNTPServer server) {
			foreach(TreeNode tvServer in tvMenu.Nodes[1].Nodes) {
				if(tvServer.Text == server.ServerName) {
					tvMenu.Nodes[1].Nodes.Remove(tvServer);
				}
			}
		}
		/// <summary>
		/// Refreshes a server node's group children from server.Groups. If no node has that name
		/// yet, a childless server node is appended; a later call finds it and fills it.
		/// </summary>
		private void SetServerNodeChildren(NNTPServer server) {
			try {
				bool found = false;
				foreach(TreeNode tvServer in tvMenu.Nodes[1].Nodes) {
					if(tvServer.Text == server.ServerName) {
						found = true;
						dontSetMenu = true;
						tvServer.Nodes.Clear();
						foreach(NewsGroup grp in server.Groups) {
							TreeNode tvGroup = new TreeNode(grp.Name);
							tvGroup.Tag = grp;
							tvServer.Nodes.Add(tvGroup);
						}
						dontSetMenu = false;
						break;
					}
				}
				if(!found) {
					TreeNode tvServer = new TreeNode(server.ServerName, 0,0);
					tvServer.Tag = server;
					tvMenu.Nodes[1].Nodes.Add(tvServer);
				}
			}
			catch (System.Exception ex) {
				// Clears the flag on failure so the tree is not left ignoring user selections.
				dontSetMenu = false;
				Logger.Log("SetServerNodeChildren " + server.ServerName, ex, LoggerType.Exceptions);
			}
		}
		/// <summary>
		/// Sets the page help text and moves the tree to the matching root. From tab 3 on, tab n
		/// maps to Nodes[n-1] because the Groups tab has no root; for example, tab 5 (Advanced)
		/// selects Nodes[4]. Tab 2 leaves the tree selection alone.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Resets the colour first, so the red used for Advanced doesn't carry over to other
			// pages.
			label9.ForeColor = Color.Black;
			switch(tabControl1.SelectedIndex) {
				case 0:		// Collection
					label9.Text = "Set behavioural standards for NewsLook";
					// Selecting a root here re-enters tvMenu_AfterSelect, which asks for the same
					// tab index again, so the two handlers don't loop.
					tvMenu.SelectedNode = tvMenu.Nodes[0];
					break;
				case 1:		// Servers
					label9.Text = "An email address and Full Name are required. We recommend that you 'Spam Block' your email by adding text to it, such as 'user@mail.no.spam.example' or 'user.notme@mail.example' instead of just 'user@mail.example'.";
					tvMenu.SelectedNode = tvMenu.Nodes[1];
					break;
				case 2:		// Groups
					label9.Text = "NewsLook only stores Subscribed groups. To download a full group list from the server, click the 'Load full group list' button'. Changing the check-status on a group automatically saves the new subscribed or unsubscribed status of the group\r\nSelect and right-click a subscribed group to change it's HTML Posting status."; 
					LoadGroupPage();
					break;
				case 3:		// KillFile
					label9.Text = "Actions enable you to automatically change the way posts from named users are processed. This is usually known as a 'Kill File', but here we can do a bit more: you can either not download messages from a user at all, or automatically have them marked as already read (recommended), or change the 'importance' to high or low.";
					LoadKillPage();
					tvMenu.SelectedNode = tvMenu.Nodes[2];
					break;
				case 4:		// Profiles
					label9.Text = "If you use multiple Outlook profiles you may wish to disable NewsLook conmpletely in some of them. Enter the Profile name (it's not case-sensitive) and click 'Disable Profile' to add it to the list. If you are disabling your current profile, it may take a few seconds to come into effect. Disabled profiles cannot run collection or make new posts, but can reply to existing posts.";
					LoadProfilePage();
					tvMenu.SelectedNode = tvMenu.Nodes[3];
					break;
				case 5:		// Advanced
					label9.ForeColor = Color.Red;
					label9.Text = "We do not recommend changing any of these settings. Doing so might make NewsLook behave unexpectedly or erratically, or stop working altogether.";
					LoadAdvancedPage();
					tvMenu.SelectedNode = tvMenu.Nodes[4];
					break;
				case 6:		// CodePages
					label9.Text = "These settings govern the Encodings used to read messages in various character sets. The CharacterSet (e.g. koi8-r) is defined in the Content-Type: charset header of a message. The charset names are not case-sensitive";
					LoadCodePages(null);
					tvMenu.SelectedNode = tvMenu.Nodes[5];
					break;
				case 7:		// Sets
					label9.Text = "This allows you to define sets of groups to be collected at different intervals.";
					LoadTimings(null);
					tvMenu.SelectedNode = tvMenu.Nodes[6];
					break;
				case 8:		// Time Zones
					label9.Text = "This allows you to define TomeZone names and their offsets from GMT.";
					LoadTZ(null);
					tvMenu.SelectedNode = tvMenu.Nodes[7];
					break;
			}
		}
		private void button1_Click(object sender, System.EventArgs e) {
			Close();
		}
		/// <summary>
		/// LoadCollection forces tab 0 and LoadServers fills the server combo. The direct call then
		/// makes sure the header text is set even if the tab index did not change.
		/// </summary>
		private void Configuration_Load(object sender, System.EventArgs e) {
			LoadCollection();
			LoadServers("");
			tabControl1_SelectedIndexChanged(null, null);
		}
		#endregion
		#region Stuff for Collection page ...
		//--------------- Collection stuff below...
		private void LoadCollection() {
			// Raised while controls are filled, so any save triggered during loading writes
			// nothing back.
			dontSave = true;
			tabControl1.SelectedIndex = 0;
			udMaxMessages.Value = Bootstrap.NewsLookSystem().MaxMessagesOnFirstRead;
			txtLicence.Text = Bootstrap.NewsLookSystem().Licence;
			// The licence detail stays as it was when no licence is stored.
			if(txtLicence.Text != "")
				lblLicenceDetail.Text = Bootstrap.NewsLookSystem().FullLicence ? "Full licence" : "Trial Licence" ;
			udMaxEver.Value = Bootstrap.NewsLookSystem().MaxMessagesEver;
			udDelay.Value = Bootstrap.NewsLookSystem().InitialDelay ;
			chkConfirmPosting.Checked = Bootstrap.NewsLookSystem().ConfirmPosting;
			cboCrosspost.Items.Clear();
			cboCrosspost.Items.Add("None");
			cboCrosspost.Items.Add("Within messages from the same server");
			cboCrosspost.Items.Add("Across all servers");
			// Crosspost is stored as the index into these three items, so their order (0 None, 1
			// same server, 2 all servers) must not change.
			cboCrosspost.SelectedIndex = Bootstrap.NewsLookSystem().Crosspost;
			chkReceivedDate.Checked = Bootstrap.NewsLookSystem().UseSentForDelivered;
			chkPreview.Checked = Bootstrap.NewsLookSystem().PreviewMessages;
			chkImmediate.Checked = Bootstrap.NewsLookSystem().SendImmediately;
			dontSave = false;
		}
		private void txtLicence_Leave(object sender, System.EventArgs e) {
			// Only checks a changed licence and shows its level; storing the text happens in
			// SaveCollection.
			if(txtLicence.Text != Bootstrap.NewsLookSystem().Licence) {
				bool isFull = Bootstrap.Licence(txtLicence.Text);
				lblLicenceDetail.Text = isFull ? "Full Licence" : "Trial Licence";
			}
		}
		private void SaveCollection() {
			// Copies every control back into the shared NewsLookSystem and persists it with
			// SaveSystem. The licence is written only when its trimmed text differs.
			if(!dontSave) {
				NewsLookSystem lks = Bootstrap.NewsLookSystem() ;
				lks.MaxMessagesOnFirstRead = (int)udMaxMessages.Value;
				if(lks.Licence != txtLicence.Text.Trim())
					lks.Licence = txtLicence.Text.Trim();
				lks.MaxMessagesEver = (int)udMaxEver.Value;
				lks.ConfirmPosting = chkConfirmPosting.Checked;
				lks.Crosspost = cboCrosspost.SelectedIndex;
				lks.InitialDelay = (int)udDelay.Value;
				lks.UseSentForDelivered = chkReceivedDate.Checked;
				lks.PreviewMessages = chkPreview.Checked;
				lks.SendImmediately = chkImmediate.Checked;
				Bootstrap.SaveSystem();
			}
		}

		private void tpCollection_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			// Runs when focus leaves the Collection tab page, which is the point where its
			// settings are saved.
			SaveCollection();
		}
		#endregion 
		#region Stuff for Server page ...

		//----------------- Server stuff below...
		private void LoadServers(string serverToShow) {
			// Resets the Servers page to edit mode and reselects serverToShow by exact name, or
			// the first server. The folder and store ids are cleared here and refilled by
			// cboServers_SelectedIndexChanged when the selection changes. With no servers at all,
			// the page goes straight into add mode.
			cboServerType.Items.Clear();
			cboServerType.Items.Add("NNTP Server");
			cboServerType.Items.Add("NewsLook Groups");
			cboServerType.Items.Add("Access via evveno");
			// ServerType is stored as this combo's index, so the item order is part of the saved
			// data.
			cboServerType.SelectedIndex = 0;
			lbToShow.SelectedIndex = 0;
			cmdDeleteServer.Text = "Delete Server";
			cmdAddServer.Enabled = true;
			cboServers.Items.Clear();
			NNTPServer savedServer = null;
			folderIdForServer = "";
			storeIdForServer = "";
			foreach(NNTPServer server in Bootstrap.Servers.Values) {
				cboServers.Items.Add(server);
				if(server.ServerName == serverToShow)
					savedServer = server;
			}
			if(cboServers.Items.Count > 0)	 {
				if(savedServer != null)
					cboServers.SelectedItem = savedServer;
				else
					cboServers.SelectedIndex = 0;
				txtNewsServer.Visible = false;
				cboServers.Visible = true;
			}
			else {
				cmdAddServer_Click(null, null);
			}
		}
		private void txtNewsServer_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			// Applies only in add mode, when the name textbox is showing. The name is rejected if
			// it is blank, contains any character of invalidChars (one message per offending
			// character), or matches an existing name ignoring case; for example, "News" is
			// refused when "news" exists.
			if(!txtNewsServer.Visible)
				return;
			string newName = txtNewsServer.Text;
			if(newName == "") {
				MessageBox.Show("Server name cannot be blank", "NewsLook");
				e.Cancel = true;
			}
			else {
				for(int i = 0; i < invalidChars.Length; i++) {
					string invalidChar = invalidChars.Substring(i, 1);
					if(newName.IndexOf(invalidChar) >= 0) {
						MessageBox.Show("The Friendly name will be used as the file name for details of the server.\r\nIt cannot contain these characters: " + invalidChars, "NewsLook");
						e.Cancel = true;
					}
				}
			}
			if(!e.Cancel) {
				foreach(NNTPServer server in Bootstrap.Servers.Values) {
					if(server.ServerName.ToLower() == newName.ToLower()) {
						MessageBox.Show("The Friendly name must be unique!", "NewsLook");
						e.Cancel = true;
					}
				}
			}
		}
		private void cmdAddServer_Click(object sender, System.EventArgs e) {
			// Under a trial licence, a fourth server is refused once three exist.
			if(!Bootstrap.NewsLookSystem().FullLicence && Bootstrap.Servers.Count >= 3)
				MessageBox.Show("A Trial Licence doesn't allow more than three NewsServers - sorry!", "NewsLook", MessageBoxButtons.OK, MessageBoxIcon.Information);
			else {
				txtNewsServer.Visible = true;
				cboServers.Visible = false;
				txtNewsServer.Text = "";
				txtServerUrl.Text = "";
				txtFolderName.Text = "";
				folderIdForServer = "";
				storeIdForServer = "";
				// 119 is the standard NNTP port.
				udPort.Value = 119;
				chkLogonRequired.Checked = false;
				chkSsl.Checked = false;
				txtUserName.Text = "";
				txtPassword.Text = "";
				cmdAddServer.Enabled = false;
				txtNewsServer.Focus();
				// The Delete button doubles as Cancel in add mode; cmdDeleteServer_Click and
				// cmdTestConnection_Click read this text to tell the modes apart, so the strings
				// must stay in step.
				cmdDeleteServer.Text = "Cancel";
				cboServerType.SelectedIndex = 0;
			}
		}
		private void cmdDeleteServer_Click(object sender, System.EventArgs e) {
			if(cmdDeleteServer.Text == "Cancel") {
				LoadServers("");
			}
			else {
				NNTPServer server = cboServers.SelectedItem as NNTPServer;
				if(server != null) {
					// The server leaves Bootstrap.Servers before the prompt, so answering No only
					// keeps its config data; the removal is still saved.
					Bootstrap.Servers.Remove(server.ServerName);
					if(DialogResult.Yes == MessageBox.Show("Delete all config information about " + server.ServerName + "?", "NewsLook", MessageBoxButtons.YesNo)) {
						server.DeleteConfig();
					}
					Bootstrap.SaveServers();
					// Remove alla collection sets which may have this server
					Bootstrap.NewsLookSystem().CollectionSets.Remove(server);
					LoadServers("");
					// The node is removed by name after the combo reload.
					RemoveServerNode(server);
				}
			}
		}
		private void cmdSaveServer_Click(object sender, System.EventArgs e) {
			try {
				// Checks the URL first, then the folder; a missing folder opens the picker instead
				// of saving. Any exception, such as the blank-name check in SetServerData, ends in
				// a message box.
				if(txtServerUrl.Text == "") {
					MessageBox.Show("You must enter a url for this server");
					txtServerUrl.Focus();
				}
				else if(txtFolderName.Text == "") {
					MessageBox.Show("You must assign a Folder to this server.", "NewsLook");
					cmdFolderBrowse_Click(null, null);
				}
				else {
					string savedServer = "";
					// A visible name textbox means add mode, so a new server is created; otherwise
					// the selected server is updated.
					if(txtNewsServer.Visible)
						savedServer = AddServer();
					else
						savedServer = SaveServer();
					LoadServers(savedServer);
				}
			}
			catch (System.Exception ex) {
				MessageBox.Show("There was an error saving the Server data. The error was:\r\n" + ex.Message, "NewsLook");
			}
		}
		/// <summary>
		/// Fills the new server before building its tree node and registering it under its name,
		/// then persists all servers. Names are unique because of txtNewsServer_Validating.
		/// </summary>
		private string AddServer() {
			NNTPServer newServer = new NNTPServer();
			newServer.ServerName = txtNewsServer.Text;
			SetServerData(newServer);
			SetServerNodeChildren(newServer);
			Bootstrap.Servers.Add(newServer.ServerName, newServer);
			Bootstrap.SaveServers();
			return newServer.ServerName;
		}
		private string SaveServer() {
			NNTPServer savedServer = cboServers.SelectedItem as NNTPServer;
			if(savedServer != null) {
				SetServerData(savedServer);
				Bootstrap.SaveServers();
				SetServerNodeChildren(savedServer);
			}
			return savedServer.ServerName;
		}
		private void SetServerData(NNTPServer server) {
			// Refuses a nameless server.
			if(server.ServerName == "")
				throw new InvalidOperationException("Server must have a name");
			server.Port = (int)udPort.Value;
			server.ServerUrl = txtServerUrl.Text.Trim();
			if(server.FolderName != txtFolderName.Text.Trim()) {
				server.FolderId = "";
				server.StoreId = "";
			}
			server.IsSsl = chkSsl.Checked;
			server.TopPost = rdoTopPost.Checked;
			// The folder identity comes from the form fields set by browsing or by selecting a
			// server, not from the previous values on the server.
			server.FolderId = folderIdForServer;
			server.StoreId = storeIdForServer;
			server.FolderName = txtFolderName.Text;
			server.UserName = txtUserName.Text.Trim();
			// The same Rot13.Apply is used when the password is read back into the form in
			// cboServers_SelectedIndexChanged.
			server.PassWord = Rot13.Apply(txtPassword.Text.Trim());
			server.EMail = txtEMail.Text;
			server.FullName = txtFullName.Text;
			server.Organisation = txtOrganisation.Text;
			server.Sig = txtSig.Text;
			server.ReplyIntro = txtReplyIntro.Text;
			server.ServerType = cboServerType.SelectedIndex;
		}		
		private void cmdFolderBrowse_Click(object sender, System.EventArgs e) {
			// Opens Outlook's folder picker; a cancelled pick returns null and leaves the current
			// folder fields as they are.
			MAPIFolder selFolder = ComUtil.outlookApplication.GetNamespace("MAPI").PickFolder();
			if(selFolder != null) {
				txtFolderName.Text = selFolder.FullFolderPath;
				folderIdForServer = selFolder.EntryID ;
				storeIdForServer = selFolder.StoreID ;
			}
		}

		/// <summary>
		/// Unticking disables the credentials box and blanks both fields, so a saved server ends up
		/// with an empty UserName, which later reads as "no logon required".
		/// </summary>
		private void chkLogonRequired_CheckedChanged(object sender, System.EventArgs e) {
			bool assumeLogin = true ;
			bool logonRequired = chkLogonRequired.Checked ;
			if(logonRequired == false) {
				groupBox1.Enabled = false;
				txtUserName.Text = "";
				txtPassword.Text = "";
			}
			else {
				if(logonRequired == assumeLogin)
					groupBox1.Enabled = true;
			}
		}
		/// <summary>
		/// Fills the form from the selected server. An empty UserName means no logon, and the
		/// stored password goes through Rot13.Apply. Both post-style radios are set explicitly, and
		/// the tree is synced at the end.
		/// </summary>
		private void cboServers_SelectedIndexChanged(object sender, System.EventArgs e) {
			folderIdForServer = "";
			storeIdForServer = "";
			NNTPServer selectedServer = cboServers.SelectedItem as NNTPServer;
			if(selectedServer != null) {
				udPort.Value = selectedServer.Port;
				if(selectedServer.UserName == "") {
					chkLogonRequired.Checked = false;
					txtUserName.Text = "";
					txtPassword.Text = "";
				}
				else {
					chkLogonRequired.Checked = true;
					txtUserName.Text = selectedServer.UserName;
					txtPassword.Text = Rot13.Apply(selectedServer.PassWord);
				}
				chkSsl.Checked = selectedServer.IsSsl;
				rdoTopPost.Checked = selectedServer.TopPost;
				txtServerUrl.Text = selectedServer.ServerUrl;
				txtFolderName.Text = selectedServer.FolderName;
				txtEMail.Text = selectedServer.EMail;
				txtFullName.Text = selectedServer.FullName;
				txtOrganisation.Text = selectedServer.Organisation;
				txtSig.Text = selectedServer.Sig;
				folderIdForServer = selectedServer.FolderId ;
				storeIdForServer = selectedServer.StoreId ;
				txtReplyIntro.Text = selectedServer.ReplyIntro ;
				cboServerType.SelectedIndex = selectedServer.ServerType;
				rdoBottomPost.Checked = !selectedServer.TopPost;
				rdoTopPost.Checked = selectedServer.TopPost;
				SetTVMenu(selectedServer);
			}
		}
		private void lbToShow_SelectedIndexChanged(object sender, System.EventArgs e) {
			// One area shows either the signature (index 0) or the reply intro, whichever is
			// chosen.
			if(lbToShow.SelectedIndex == 0) {
				txtSig.Visible = true;
				txtReplyIntro.Visible = false;
			}
			else {
				txtSig.Visible = false;
				txtReplyIntro.Visible = true;
			}
		}
		private void cmdTestConnection_Click(object sender, System.EventArgs e) {
			// Tests with a temporary NNTPServer built from the current form values, so unsaved
			// edits can be tried without changing the stored server. The Delete button's text
			// decides whether the name comes from the combo or the name textbox.
			Cursor = Cursors.WaitCursor;
			NNTPServer testServer = null;
			if(cmdDeleteServer.Text == "Delete Server") {
				NNTPServer server = cboServers.SelectedItem as NNTPServer;
				if(server != null) 
					testServer = new NNTPServer(server.ServerName);
			}
			else {
				testServer = new NNTPServer(txtNewsServer.Text);
			}
			if(testServer != null) {
				if(txtServerUrl.Text.Trim() == "") {
					MessageBox.Show("I cannot test the connection without a URL - sorry!", "NewsLook");
					txtServerUrl.Focus();
					// The cursor is restored before this early return.
					Cursor = Cursors.Default;
					return;
				}
				testServer.ServerUrl = txtServerUrl.Text.Trim();
				testServer.Port = (int)udPort.Value;
				testServer.UserName = txtUserName.Text.Trim();
				testServer.PassWord = Rot13.Apply(txtPassword.Text.Trim());
				testServer.ServerType = cboServerType.SelectedIndex;
				testServer.IsSsl = chkSsl.Checked;
				try {
					string reply = NLEntry.TestConnection(testServer);
					MessageBox.Show("Login got the reply:\r\n" + reply, "NewsLook");
				}
				catch(System.Net.Sockets.SocketException e2) {
					MessageBox.Show(this, "Connection failed:\r\n" + e2.Message + "\r\n\r\nThe most likely explanation is that the server name and/or port number were incorrect",  "NewsLook Test Connection");
				}
				catch(System.IO.IOException e2) {
					MessageBox.Show(this, "Connection failed:\r\n" + e2.Message + "\r\n\r\nThe most likely explanation is that the username/password was incorrect",  "NewsLook Test Connection");
				}
				catch(System.Exception e2) {
					MessageBox.Show(this, "Connection failed:\r\n" + e2.Message, "NewsLook Test Connection");
				}
			}
			Cursor = Cursors.Default;
		}

		#endregion
		#region Stuff for Group page ...
		//----------------- Group stuff below...
		private void LoadGroupPage() {
			// The panel is disabled when no servers exist. The server chosen on the Servers page
			// is preselected when there is one, otherwise the first server.
			if(Bootstrap.Servers.Count == 0)
				panel3.Enabled = false;
			else
				panel3.Enabled = true;
			cboServerList.Items.Clear();
			foreach(NNTPServer server in Bootstrap.Servers.Values) {
				cboServerList.Items.Add(server);
			}
			if(cboServerList.Items.Count > 0) {
				NNTPServer savedServer = null;
				if(cboServers.Items.Count > 0)
					savedServer = cboServers.SelectedItem as NNTPServer;
				if(savedServer != null)
					cboServerList.SelectedItem = savedServer;
				else
					cboServerList.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Loads the chosen server's groups and moves the tree to that server.
		/// </summary>
		private void cboServerList_SelectedIndexChanged(object sender, System.EventArgs e) {
			NNTPServer server = cboServerList.SelectedItem as NNTPServer ;
			if(server != null) {
				LoadGroups(server);
				SetTVMenu(server);
			}
		}
		/// <summary>
		/// Under a trial licence, counts the groups across all servers; for example, 10 + 12 + 8 =
		/// 30 reaches the limit and returns false. A full licence always allows more.
		/// </summary>
		private bool AllowMoreGroups(NNTPServer _server) {
			bool allow = true;
			if(!Bootstrap.NewsLookSystem().FullLicence) {
				// Trial licence - count all guys ...
				int max = 0;
				foreach(NNTPServer server in Bootstrap.Servers.Values)
					max += server.Groups.Count;
				if(max >= 30)
					allow = false;
			}
			return allow;
		}


		private void LoadGroups(NNTPServer server) {
			// Builds a fresh table each time. Rows fill only the first three columns by position:
			// Subscribed, GroupName, and PostHtml as a string; First, Last and Flag stay empty.
			groupDataTable = BuildDataTable();
			foreach(NewsGroup grp in server.Groups) {
				groupDataTable.Rows.Add(new object[] {grp.IsSubscribed, grp.Name, grp.PostHtml.ToString()});
			}
			// When "subscribed" is already checked, the table is shown directly; otherwise the
			// radio is checked instead of calling ShowDataTable.
			if(rdoShowSubscribed.Checked)
				ShowDataTable();
			else
				rdoShowSubscribed.Checked = true;
			if(!AllowMoreGroups(server))
				MessageBox.Show("A Trial Licence allows a max of 30 groups, over three servers\r\nto be subscribed to.", "NewsLook", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		private DataTable BuildDataTable() {
			// The column order must match the positional row arrays in LoadGroups.
			DataTable table = new DataTable("Groups");
			DataColumn clm;
			// Create Subscribed column. 
			clm = table.Columns.Add("Subscribed");
			clm.DataType = System.Type.GetType("System.Boolean");
			// Create Group column.
			clm = table.Columns.Add("GroupName");
			clm.DataType = System.Type.GetType("System.String");
			// Create Post Html column.
			clm = table.Columns.Add("PostHtml");
			clm.DataType = System.Type.GetType("System.String");
			// Create First Msg column.
			clm = table.Columns.Add("First");
			clm.DataType = System.Type.GetType("System.Int64");
			// Create Last Msg column.
			clm = table.Columns.Add("Last");
			clm.DataType = System.Type.GetType("System.Int64");
			// Create Flag column.
			clm = table.Columns.Add("Flag");
			clm.DataType = System.Type.GetType("System.Boolean");
			return table;
		}
		#endregion

	}
}
