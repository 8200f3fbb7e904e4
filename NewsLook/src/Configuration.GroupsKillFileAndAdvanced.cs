/*
 * Handlers for the NewsGroups, Kill File, Profiles and Advanced pages of the Options form. They
 * share the form fields groupDataTable, groupStartsWith, lastFilter, dontSave and htmlMenu. On the
 * group page, the radio handlers fill groupDataTable either from the selected server's subscribed
 * groups or from its full list, and ShowDataTable then filters that table into lstGroups. While
 * lists and controls are being refilled, dontSave stops the change handlers from subscribing,
 * unsubscribing or saving. The kill-file and advanced pages edit NLEntry.KillFile and the system
 * settings, and persist each change at once through Bootstrap.SaveSystem.
 */
namespace NewsLook
{
	using System;
	using System.Collections;
	using System.Data;
	using System.IO;
	using System.Windows.Forms;
	using evveno.NewsLook.Worker;

	/// <summary>
	/// The handlers of the Options window's NewsGroups, Kill File, Profiles and Advanced pages.
	/// </summary>
	internal partial class Configuration : System.Windows.Forms.Form
	{
		#region Stuff for Collection page ...
		private void cmdCheck_Click(object sender, System.EventArgs e)
		{
			// The wait cursor covers the blocking Check call. An empty VersionMessage is treated
			// as the service not being reachable.
			Cursor = Cursors.WaitCursor;
			VersionChecker checker = new VersionChecker();
			checker.Check();
			Cursor = Cursors.Default;
			if (checker.VersionMessage != "")
				MessageBox.Show(checker.VersionMessage, "NewsLook");
			else
				MessageBox.Show("The version service could not be reached at\r\n" + Bootstrap.NewsLookSystem().EvvenoUrl, "NewsLook");
		}
		#endregion

		#region Stuff for Group page ...
		private NNTPServer GroupServer
		{
			// Null when nothing is selected; every group handler returns early in that case.
			get { return cboServerList.SelectedItem as NNTPServer; }
		}

		/// <summary>
		/// Shows the rows of the group table the radio buttons, the letter range and the filter choose
		/// </summary>
		private void ShowDataTable()
		{
			// Setting item.Checked below raises lstGroups_ItemCheck. The flag makes that handler
			// ignore the refill instead of subscribing or unsubscribing groups.
			dontSave = true;
			lstGroups.BeginUpdate();
			lstGroups.Items.Clear();
			if (groupDataTable != null)
			{
				foreach (DataRow row in groupDataTable.Rows)
				{
					string name = (string)row["GroupName"];
					bool subscribed = (bool)row["Subscribed"];
					// Each filter applies only while its own radio is checked. The text filter is
					// a case-insensitive substring match, so an empty filter keeps every row.
					if (rdoShowSubscribed.Checked && !subscribed)
						continue;
					if (rdoApplyFilter.Checked && name.ToLower().IndexOf(txtFilter.Text.Trim().ToLower()) < 0)
						continue;
					// The first letter must be in groupStartsWith; with { "b", "c" }, "comp.lang"
					// is kept and "alt.test" is dropped. A null groupStartsWith keeps every row.
					if (rdoShowAll.Checked && groupStartsWith != null && Array.IndexOf(groupStartsWith, name.Substring(0, 1).ToLower()) < 0)
						continue;
					// Columns are name, PostHtml, First, Last and Flag. Rows built from subscribed
					// groups only have DBNull in the last three, which show blank. Flag shows as y
					// or n.
					ListViewItem item = new ListViewItem(new string[] { name, (string)row["PostHtml"],
						row["First"] == DBNull.Value ? "" : row["First"].ToString(), row["Last"] == DBNull.Value ? "" : row["Last"].ToString(),
						row["Flag"] == DBNull.Value ? "" : ((bool)row["Flag"] ? "y" : "n") });
					item.Checked = subscribed;
					lstGroups.Items.Add(item);
				}
			}
			lstGroups.EndUpdate();
			dontSave = false;
		}

		/// <summary>
		/// The server's full group list (loaded from the local copy when needed) with the subscribed groups ticked
		/// </summary>
		private void LoadFullGroups(NNTPServer server)
		{
			// A fresh table is built on each call. The full list is read from the local copy only
			// when the server has none in memory.
			groupDataTable = BuildDataTable();
			if (server.FullGroupList == null)
				server.LoadFullGroupListFromLocal();
			foreach (object value in server.FullGroupList.Values)
			{
				NewsGroup listed = value as NewsGroup;
				if (listed == null)
					continue;
				// The server indexer gives the subscribed group or null. Subscribed rows are
				// ticked and carry their PostHtml value, and the others carry "False".
				NewsGroup subscribed = server[listed.Name];
				groupDataTable.Rows.Add(new object[] { subscribed != null, listed.Name, subscribed != null ? subscribed.PostHtml.ToString() : "False", listed.First, listed.Last, listed.Flag });
			}
			// Subscribed groups missing from the full list are appended so they still appear, with
			// only the first three columns filled.
			foreach (NewsGroup grp in server.Groups)
				if (!server.FullGroupList.ContainsKey(grp.Name))
					groupDataTable.Rows.Add(new object[] { true, grp.Name, grp.PostHtml.ToString() });
		}

		/// <summary>
		/// Also serves the filter radio, since cmdFilter_Click calls it with rdoApplyFilter. It
		/// returns for the radio being unchecked, because CheckedChanged fires for both radios of a
		/// switch.
		/// </summary>
		private void rdoShowSubscribed_CheckedChanged(object sender, System.EventArgs e)
		{
			NNTPServer server = GroupServer;
			if (server == null || !((RadioButton)sender).Checked)
				return;
			if (rdoApplyFilter.Checked)
			{
				// Remembered so that txtFilter_Leave refilters only when the text has changed
				// since.
				lastFilter = txtFilter.Text;
				LoadFullGroups(server);
			}
			else
			{
				groupDataTable = BuildDataTable();
				foreach (NewsGroup grp in server.Groups)
					groupDataTable.Rows.Add(new object[] { true, grp.Name, grp.PostHtml.ToString() });
			}
			ShowDataTable();
		}

		private void rdoShowAll_CheckedChanged(object sender, System.EventArgs e)
		{
			NNTPServer server = GroupServer;
			if (server == null || !rdoShowAll.Checked)
				return;
			LoadFullGroups(server);
			// With no letter range chosen, and ShowInOne returning false, the list starts at
			// groups beginning with "a".
			if (groupStartsWith == null && !server.ShowInOne())
				groupStartsWith = new string[] { "a" };
			ShowDataTable();
		}

		/// <summary>
		/// The letter-range buttons (A, B-C ... W-Z) show all groups starting with those letters
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
			// A caption such as "B-C" becomes "b-c". Its first character b and last character c
			// give the letters b and c, while "A" gives just a.
			string range = ((Button)sender).Text.ToLower();
			char last = range[range.Length - 1];
			ArrayList letters = new ArrayList();
			for (char c = range[0]; c <= last; c++)
				letters.Add(c.ToString());
			groupStartsWith = (string[])letters.ToArray(typeof(string));
			// If Show All is already checked, re-show the table. Otherwise setting Checked raises
			// rdoShowAll_CheckedChanged, which loads and shows it.
			if (rdoShowAll.Checked)
				ShowDataTable();
			else
				rdoShowAll.Checked = true;
		}

		private void cmdFilter_Click(object sender, System.EventArgs e)
		{
			// Setting an already checked radio to true raises no event, so the handler is called
			// directly to refilter.
			if (rdoApplyFilter.Checked)
				rdoShowSubscribed_CheckedChanged(rdoApplyFilter, e);
			else
				rdoApplyFilter.Checked = true;
		}

		private void txtFilter_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				cmdFilter_Click(sender, e);
				e.Handled = true;
			}
		}

		private void txtFilter_Leave(object sender, System.EventArgs e)
		{
			// Leaving the box refilters only when the text differs from the last filter applied.
			if (txtFilter.Text != lastFilter)
				cmdFilter_Click(sender, e);
		}

		private void cmdSubbed_Click(object sender, System.EventArgs e)
		{
			// Calls the handler directly for the same reason as cmdFilter_Click: re-checking a
			// checked radio raises nothing.
			if (rdoShowSubscribed.Checked)
				rdoShowSubscribed_CheckedChanged(rdoShowSubscribed, e);
			else
				rdoShowSubscribed.Checked = true;
		}

		private void cmdGetFullList_Click(object sender, System.EventArgs e)
		{
			NNTPServer server = GroupServer;
			if (server == null)
				return;
			Cursor = Cursors.WaitCursor;
			try
			{
				// The download is saved locally at once, so LoadFullGroups can later read it back
				// without going to the server.
				server.LoadLocalFullGroupListFromServer();
				server.SaveFullGroupListLocally();
				if (server.FullGroupList.Count == 0)
					MessageBox.Show("The server returned no groups. Check the server's settings with Test Connection.", "NewsLook");
			}
			catch (Exception exc)
			{
				Logger.Log("Loading the full group list", exc, LoggerType.Exceptions);
				MessageBox.Show("The group list could not be loaded:\r\n" + exc.Message, "NewsLook");
			}
			Cursor = Cursors.Default;
			// Clearing the letter range lets rdoShowAll_CheckedChanged apply its default again.
			// The page switches to Show All even when loading failed.
			groupStartsWith = null;
			if (rdoShowAll.Checked)
				rdoShowAll_CheckedChanged(rdoShowAll, e);
			else
				rdoShowAll.Checked = true;
		}

		/// <summary>
		/// Ticking a group subscribes it, unticking unsubscribes it; saved at once
		/// </summary>
		private void lstGroups_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			NNTPServer server = GroupServer;
			// Ignores checks raised while ShowDataTable refills the list.
			if (dontSave || server == null)
				return;
			string name = lstGroups.Items[e.Index].Text;
			NewsGroup group = server[name];
			// Only two changes act: ticking an unsubscribed group and unticking a subscribed one.
			// Anything else returns without saving.
			if (e.NewValue == CheckState.Checked && group == null)
			{
				if (!AllowMoreGroups(server))
				{
					MessageBox.Show("A Trial Licence allows a max of 30 groups, over three servers\r\nto be subscribed to.", "NewsLook", MessageBoxButtons.OK, MessageBoxIcon.Information);
					// Restoring the old value undoes the tick when AllowMoreGroups refuses another
					// group.
					e.NewValue = e.CurrentValue;
					return;
				}
				group = new NewsGroup(name);
				group.IsSubscribed = true;
				server.Groups.Add(group);
			}
			else if (e.NewValue == CheckState.Unchecked && group != null)
			{
				group.IsSubscribed = false;
				server.Groups.Remove(group);
			}
			else
				return;
			// Keeping the table's Subscribed column in step means a later ShowDataTable with the
			// subscribed filter shows the change.
			foreach (DataRow row in groupDataTable.Rows)
				if ((string)row["GroupName"] == name)
					row["Subscribed"] = e.NewValue == CheckState.Checked;
			// After each change, the groups are saved, the collection sets are checked against the
			// server and saved, and the server's node children are rebuilt.
			server.SaveGroups();
			Bootstrap.NewsLookSystem().CollectionSets.Check(server);
			Bootstrap.NewsLookSystem().SaveCollectionSets();
			SetServerNodeChildren(server);
		}

		/// <summary>
		/// A subscribed group offers the HTML-posting menu on the right button
		/// </summary>
		private void lstGroups_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Cleared first, so no selection or an unsubscribed group leaves the list without a
			// menu.
			lstGroups.ContextMenu = null;
			NNTPServer server = GroupServer;
			if (server == null || lstGroups.SelectedItems.Count == 0)
				return;
			NewsGroup group = server[lstGroups.SelectedItems[0].Text];
			if (group == null)
				return;
			// The menu is made once and reused; only its check mark is updated for each selection.
			if (htmlMenu == null)
			{
				htmlMenu = new ContextMenu();
				htmlMenu.MenuItems.Add(new MenuItem("Post HTML", new EventHandler(htmlMenu_Click)));
			}
			htmlMenu.MenuItems[0].Checked = group.PostHtml;
			lstGroups.ContextMenu = htmlMenu;
		}

		private void htmlMenu_Click(object sender, System.EventArgs e)
		{
			NNTPServer server = GroupServer;
			if (server == null || lstGroups.SelectedItems.Count == 0)
				return;
			ListViewItem item = lstGroups.SelectedItems[0];
			NewsGroup group = server[item.Text];
			if (group != null)
			{
				// Toggles via AllowHtml, then shows the group's new PostHtml in column 1 and in
				// the menu check.
				server.AllowHtml(group, !group.PostHtml);
				item.SubItems[1].Text = group.PostHtml.ToString();
				htmlMenu.MenuItems[0].Checked = group.PostHtml;
			}
		}
		#endregion

		#region Stuff for KillFile page ...
		private void LoadKillPage()
		{
			lstKillFile.Items.Clear();
			// Poster entries come first, then the other entries. Each item's Tag keeps its entry,
			// so removing it can tell which list it belongs to.
			ArrayList all = new ArrayList(NLEntry.KillFile.PosterActions);
			all.AddRange(NLEntry.KillFile.OtherActions);
			foreach (KilledPoster kp in all)
			{
				ListViewItem item = new ListViewItem(new string[] { kp.PosterName, kp.ServerName, kp.GroupName, kp.Action.ToString() });
				item.Tag = kp;
				lstKillFile.Items.Add(item);
			}
			cboKillServer.Items.Clear();
			// The blank first item stands for no server. Setting SelectedIndex to 0 raises
			// cboKillServer_SelectedIndexChanged, which leaves the group combo with only its blank
			// item.
			cboKillServer.Items.Add("");
			foreach (NNTPServer server in Bootstrap.Servers.Values)
				cboKillServer.Items.Add(server);
			cboKillServer.SelectedIndex = 0;
			cboKillActions.Items.Clear();
			foreach (KillAction action in Enum.GetValues(typeof(KillAction)))
				cboKillActions.Items.Add(action);
			// Unlike the AddToKillFile dialog, this combo also offers TreatAsNormal.
			cboKillActions.SelectedItem = KillAction.MarkAsRead;
			txtPoster.Text = "";
			cmdRemoveKillfile.Enabled = false;
		}

		private void cboKillServer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			cboKillGroup.Items.Clear();
			cboKillGroup.Items.Add("");
			NNTPServer server = cboKillServer.SelectedItem as NNTPServer;
			if (server != null)
				foreach (NewsGroup group in server.Groups)
					cboKillGroup.Items.Add(group.Name);
			cboKillGroup.SelectedIndex = 0;
		}

		private void lstKillFile_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			cmdRemoveKillfile.Enabled = lstKillFile.SelectedItems.Count > 0;
			if (lstKillFile.SelectedItems.Count > 0)
			{
				KilledPoster kp = (KilledPoster)lstKillFile.SelectedItems[0].Tag;
				txtPoster.Text = kp.PosterName;
				// The server must be set before the group, because its change handler clears and
				// refills cboKillGroup. An entry whose server is not in the list falls back to the
				// blank item.
				cboKillServer.SelectedItem = Bootstrap.Server(kp.ServerName);
				if (cboKillServer.SelectedItem == null)
					cboKillServer.SelectedIndex = 0;
				cboKillGroup.SelectedItem = kp.GroupName;
				cboKillActions.SelectedItem = kp.Action;
			}
		}

		private void cmdAddKillfile_Click(object sender, System.EventArgs e)
		{
			string poster = txtPoster.Text.Trim();
			if (poster == "")
			{
				MessageBox.Show("Enter the poster's name or e-mail address", "NewsLook");
				return;
			}
			string server = cboKillServer.SelectedItem is NNTPServer ? ((NNTPServer)cboKillServer.SelectedItem).ServerName : "";
			// A group is used only together with a server; with no server, the group is "".
			string group = server != "" && cboKillGroup.SelectedItem != null ? cboKillGroup.SelectedItem.ToString() : "";
			NLEntry.KillFile.Add(poster, server, group, (KillAction)cboKillActions.SelectedItem);
			Bootstrap.SaveSystem();
			// Reloading rebuilds the list and resets every input on the page.
			LoadKillPage();
		}

		private void cmdRemoveKillfile_Click(object sender, System.EventArgs e)
		{
			if (lstKillFile.SelectedItems.Count == 0)
				return;
			KilledPoster kp = (KilledPoster)lstKillFile.SelectedItems[0].Tag;
			ArrayList others = new ArrayList(NLEntry.KillFile.OtherActions);
			// An entry found in OtherActions is removed by building a new array without it and
			// assigning that back. Other entries go through KillFile.Remove.
			if (others.Contains(kp))
			{
				others.Remove(kp);
				NLEntry.KillFile.OtherActions = (KilledPoster[])others.ToArray(typeof(KilledPoster));
			}
			else
				NLEntry.KillFile.Remove(kp);
			Bootstrap.SaveSystem();
			LoadKillPage();
		}
		#endregion

		#region Stuff for Profile page ...
		private void LoadProfilePage()
		{
			txtCurrentProfile.Text = Bootstrap.CurrentProfile;
			txtProfileToDisable.Text = "";
			cmdDisableProfile.Enabled = false;
			cmdRemoveDisable.Visible = false;
			lvDisabledProfiles.Items.Clear();
			foreach (DisabledProfile dp in Bootstrap.NewsLookSystem().DisabledProfiles)
			{
				// Dates show in the form "dd MMM yyyy HH:mm:ss".
				ListViewItem item = new ListViewItem(new string[] { dp.ProfileName, dp.DateDisabled.ToString("dd MMM yyyy HH:mm:ss") });
				item.Tag = dp;
				lvDisabledProfiles.Items.Add(item);
			}
		}
		#endregion

		#region Stuff for Advanced page ...
		/// <summary>
		/// A parallel array to loggerNames: loggerNames[i] names loggerTypes[i], so both must keep
		/// the same order and length.
		/// </summary>
		private static readonly LoggerType[] loggerTypes = new LoggerType[] { LoggerType.NNTPComms, LoggerType.EventCalled, LoggerType.CollectionStartAndStop,
			LoggerType.MessageCollection, LoggerType.MessagePosting, LoggerType.Exceptions, LoggerType.CollectionDetails, LoggerType.DebugFocus };
		private static readonly string[] loggerNames = new string[] { "NNTPComms", "EventCalled", "CollectionStartAndStop",
			"MessageCollection", "MessagePosting", "Exceptions", "CollectionDetails", "DebugFocus" };

		private string LogFile
		{
			get { return Path.Combine(Bootstrap.ConfigFolder, "NewsLookLogging.txt"); }
		}

		private void LoadAdvancedPage()
		{
			// Stops chkClearCache_CheckedChanged and ThreadOptionChanged from saving while the
			// controls are set from the stored values.
			dontSave = true;
			txtAdvForm.Text = Bootstrap.NewsLookSystem().PostingForm;
			lvAvailableLoggerTypes.Items.Clear();
			lvLoggerTypesused.Items.Clear();
			// Each type goes to the used list when its bit is set in LoggerType, and to the
			// available list otherwise.
			for (int i = 0; i < loggerTypes.Length; i++)
				if ((Bootstrap.NewsLookSystem().LoggerType & loggerTypes[i]) != 0)
					lvLoggerTypesused.Items.Add(loggerNames[i]);
				else
					lvAvailableLoggerTypes.Items.Add(loggerNames[i]);
			// Null arguments are enough here, because the handler only refreshes the label.
			lblLogFileSize_Click(null, null);
			chkClearCache.Checked = Bootstrap.NewsLookSystem().ClearCache;
			rdoPerGroup.Checked = Bootstrap.NewsLookSystem().ThreadPerGroup;
			// Both radios are set explicitly, so exactly one is checked whatever they held before.
			rdoPerServer.Checked = !Bootstrap.NewsLookSystem().ThreadPerGroup;
			txtRuntime.Text = "NewsLook " + new VersionChecker().CurrentVersion + "\r\nRuntime " + Environment.Version + " on " + Environment.OSVersion
				+ "\r\nOutlook " + ComUtil.outlookApplication.Version + ", profile " + Bootstrap.CurrentProfile + "\r\nConfiguration in " + Bootstrap.ConfigFolder;
			dontSave = false;
		}

		private void cmdAdvSave_Click(object sender, System.EventArgs e)
		{
			Bootstrap.NewsLookSystem().PostingForm = txtAdvForm.Text.Trim();
			Bootstrap.SaveSystem();
		}

		private void MoveLoggerType(ListBox from, ListBox to)
		{
			if (from.SelectedItem == null)
				return;
			to.Items.Add(from.SelectedItem);
			from.Items.Remove(from.SelectedItem);
			// The value is rebuilt from every name now in the used list rather than adjusted by
			// one flag. For example, NNTPComms and Exceptions in the list give NNTPComms |
			// Exceptions.
			int logging = 0;
			foreach (string name in lvLoggerTypesused.Items)
				logging |= (int)loggerTypes[Array.IndexOf(loggerNames, name)];
			Bootstrap.NewsLookSystem().Logging = logging;
			Bootstrap.SaveSystem();
		}

		private void cmdAddLoggerType_Click(object sender, System.EventArgs e)
		{
			MoveLoggerType(lvAvailableLoggerTypes, lvLoggerTypesused);
		}

		private void lvAvailableLoggerTypes_DoubleClick(object sender, System.EventArgs e)
		{
			MoveLoggerType(lvAvailableLoggerTypes, lvLoggerTypesused);
		}

		private void cmdRemoveLoggerType_Click(object sender, System.EventArgs e)
		{
			MoveLoggerType(lvLoggerTypesused, lvAvailableLoggerTypes);
		}

		private void lvLoggerTypesused_DoubleClick(object sender, System.EventArgs e)
		{
			MoveLoggerType(lvLoggerTypesused, lvAvailableLoggerTypes);
		}

		private void lblLogFileSize_Click(object sender, System.EventArgs e)
		{
			// Integer division rounds down, so 1500 bytes shows "1 KB" and anything under 1024
			// shows "0 KB".
			lblLogFileSize.Text = File.Exists(LogFile) ? "Log file size: " + (new FileInfo(LogFile).Length / 1024).ToString() + " KB" : "No log file";
		}

		private void cmdDeleteLog_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (File.Exists(LogFile))
					File.Delete(LogFile);
			}
			catch (Exception exc)
			{
				MessageBox.Show("The log file could not be deleted:\r\n" + exc.Message, "NewsLook");
			}
			// The label is refreshed even when the delete failed.
			lblLogFileSize_Click(sender, e);
		}

		/// <summary>
		/// Copies the configuration folder's files to a dated folder beside it
		/// </summary>
		private void cmdBackup_Click(object sender, System.EventArgs e)
		{
			// The backup folder is the configuration folder's path plus " Backup " plus a yyyyMMdd
			// HHmmss timestamp. Only the top-level files are copied, and any already there are
			// overwritten.
			string backup = Bootstrap.ConfigFolder + " Backup " + DateTime.Now.ToString("yyyyMMdd HHmmss");
			try
			{
				Directory.CreateDirectory(backup);
				foreach (string file in Directory.GetFiles(Bootstrap.ConfigFolder))
					File.Copy(file, Path.Combine(backup, Path.GetFileName(file)), true);
				MessageBox.Show("The configuration data was copied to\r\n" + backup, "NewsLook");
			}
			catch (Exception exc)
			{
				MessageBox.Show("The backup failed:\r\n" + exc.Message, "NewsLook");
			}
		}

		private void chkClearCache_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!dontSave)
			{
				Bootstrap.NewsLookSystem().ClearCache = chkClearCache.Checked;
				Bootstrap.SaveSystem();
			}
		}

		private void ThreadOptionChanged(object sender, System.EventArgs e)
		{
			// Both thread radios share this handler and both fire on a switch. Acting only for the
			// one becoming checked saves once per change.
			if (!dontSave && ((RadioButton)sender).Checked)
			{
				Bootstrap.NewsLookSystem().ThreadPerGroup = rdoPerGroup.Checked;
				Bootstrap.SaveSystem();
			}
		}
		#endregion
	}
}
