/*
 * Drives each tab of the Options window without real clicks: the tests set the form's private
 * controls through reflection and then invoke the private event handlers those controls would
 * call. Each test starts a Host, opens the window on one tab through Open, and after a save calls
 * News.Restart. That drops the cached settings and servers, so the next reads of Bootstrap come
 * back from the files on disk. Settings are process-wide statics and the assembly runs tests one
 * at a time, so tests that change a shared flag set it back before they end.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using evveno.NewsLook.Worker;
using Xunit;

namespace NewsLook.Tests
{
	/// <summary>The Options window's tabs, driven through the form's own handlers as its controls call them</summary>
	public class OptionsTests
	{
		/// <summary>
		/// Reads a private control field of the form by its designer name, which must match
		/// exactly.
		/// </summary>
		private static T Get<T>(Configuration form, string name)
		{
			return Host.Field<T>(form, name);
		}

		/// <summary>
		/// Looks the handler up among the form's non-public instance methods and calls it with the
		/// form as sender and EventArgs.Empty, unless other values are given. A misspelt handler
		/// name makes GetMethod return null, and the Invoke call then throws.
		/// </summary>
		private static void Run(Configuration form, string handler, object args = null, object sender = null)
		{
			MethodInfo method = typeof(Configuration).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
			method.Invoke(form, new object[] { sender ?? form, args ?? EventArgs.Empty });
		}

		/// <summary>
		/// Opens the window as the Options button would, then selects the tab by index. DoEvents
		/// lets the tab-change messages run before the test touches that tab's controls.
		/// </summary>
		private static Configuration Open(Host host, int tab)
		{
			host.Click("Options");
			Configuration form = host.OpenForm<Configuration>();
			Get<TabControl>(form, "tabControl1").SelectedIndex = tab;
			Application.DoEvents();
			return form;
		}

		private static void Type(Configuration form, string box, string text)
		{
			Get<TextBox>(form, box).Text = text;
		}

		[Fact]
		public void OptionsTabSavesItsSettingsAndKeepsTheTrial()
		{
			using (Host host = Host.Start())
			{
				Configuration form = Open(host, 0);
				Get<NumericUpDown>(form, "udMaxMessages").Value = 55;
				Get<NumericUpDown>(form, "udMaxEver").Value = 500;
				Get<ComboBox>(form, "cboCrosspost").SelectedIndex = 2;
				Get<CheckBox>(form, "chkPreview").Checked = true;
				Type(form, "txtLicence", "ANY-KEY-1234");
				// Leaving the licence box runs the licence check. A key that does not pass it
				// leaves the detail label at Trial Licence.
				Run(form, "txtLicence_Leave");
				Assert.Equal("Trial Licence", Get<Label>(form, "lblLicenceDetail").Text);
				// Validating the collection tab is what writes its values. Restart then clears the
				// cache, so the assertions below read what was saved rather than the objects still
				// in memory.
				Run(form, "tpCollection_Validating", new System.ComponentModel.CancelEventArgs());
				News.Restart();
				Assert.Equal(55, Bootstrap.NewsLookSystem().MaxMessagesOnFirstRead);
				Assert.Equal(500, Bootstrap.NewsLookSystem().MaxMessagesEver);
				Assert.Equal(2, Bootstrap.NewsLookSystem().Crosspost);
				Assert.True(Bootstrap.NewsLookSystem().PreviewMessages);
				Assert.False(Bootstrap.NewsLookSystem().FullLicence);
				// Preview is set back because the system settings are shared with the tests that
				// run afterwards.
				Bootstrap.NewsLookSystem().PreviewMessages = false;

				// The version service address points at a local port, so the check fails and the
				// handler shows its could-not-be-reached message instead of throwing.
				Bootstrap.NewsLookSystem().EvvenoUrl = "http://127.0.0.1:9/NewsLookVersion.asmx";
				Run(form, "cmdCheck_Click");
				Assert.Contains(host.Messages, m => m.StartsWith("The version service could not be reached"));
			}
		}

		[Fact]
		public void NewsServersAreAddedValidatedTestedAndDeleted()
		{
			using (Host host = Host.Start())
			{
				// The server's folder is set up first so the Select Folder dialog below has it to
				// offer.
				host.Folder(@"\\Personal Folders\News\optserver");
				Configuration form = Open(host, 1);
				Run(form, "cmdAddServer_Click");
				System.ComponentModel.CancelEventArgs validating = new System.ComponentModel.CancelEventArgs();
				Type(form, "txtNewsServer", "bad/name");
				// A friendly name containing a slash is refused by cancelling the validation.
				Run(form, "txtNewsServer_Validating", validating);
				Assert.True(validating.Cancel);
				Type(form, "txtNewsServer", "optserver");
				Type(form, "txtServerUrl", "127.0.0.1");
				// The logon port needs credentials, so logon is switched on and a user name and
				// password are filled in.
				Get<NumericUpDown>(form, "udPort").Value = News.AuthPort;
				Get<CheckBox>(form, "chkLogonRequired").Checked = true;
				Type(form, "txtUserName", "testuser");
				Type(form, "txtPassword", "secret123");
				Type(form, "txtEMail", "me@example.com");
				Type(form, "txtFullName", "Me");
				// OnForm is handed each dialog that opens, and returning true means the test has
				// answered it. Here it picks the server's folder in the Select Folder list and
				// closes with OK; any other form is left alone.
				host.OnForm = f =>
				{
					if (f.Text != "Select Folder")
						return false;
					ListBox list = f.Controls.OfType<ListBox>().Single();
					list.SelectedItem = @"\\Personal Folders\News\optserver";
					f.DialogResult = DialogResult.OK;
					return true;
				};
				Run(form, "cmdFolderBrowse_Click");
				Assert.Equal(@"\\Personal Folders\News\optserver", Get<TextBox>(form, "txtFolderName").Text);
				Run(form, "cmdSaveServer_Click");

				News.Restart();
				NNTPServer saved = Bootstrap.Server("optserver");
				Assert.Equal(News.AuthPort, saved.Port);
				Assert.Equal("testuser", saved.UserName);
				// The password is stored with ROT13 applied, not as typed.
				Assert.Equal(Rot13.Apply("secret123"), saved.PassWord);
				// The folder chosen in the dialog is kept as its Outlook EntryID.
				Assert.Equal(host.Folder(@"\\Personal Folders\News\optserver").EntryID, saved.FolderId);

				// With the saved credentials on the logon port, the test reaches the password
				// step, and 281 is the NNTP reply for accepted credentials. An unresolvable host
				// name instead reports that the socket could not be opened.
				Run(form, "cmdTestConnection_Click");
				Assert.Contains(host.Messages, m => m.Contains("Set Password returned:\r\n281"));
				Type(form, "txtServerUrl", "no-such-host.invalid");
				Run(form, "cmdTestConnection_Click");
				Assert.Contains(host.Messages, m => m.Contains("Error opening the socket"));

				Run(form, "cmdAddServer_Click");
				// Friendly names are compared without regard to case, so an upper-case copy of an
				// existing name is refused with the uniqueness message.
				Type(form, "txtNewsServer", "OPTSERVER");
				validating = new System.ComponentModel.CancelEventArgs();
				Run(form, "txtNewsServer_Validating", validating);
				Assert.True(validating.Cancel);
				Assert.Contains("The Friendly name must be unique!", host.Messages);
				Run(form, "cmdDeleteServer_Click");

				// With Answer set to Yes the delete confirmation is accepted, and the saved server
				// is gone afterwards.
				host.Answer = DialogResult.Yes;
				Run(form, "cmdDeleteServer_Click");
				Assert.Null(Bootstrap.Server("optserver"));
			}
		}

		[Fact]
		public void ATrialAllowsThreeServersAndThirtyGroups()
		{
			using (Host host = Host.Start())
			{
				// Three servers already fill a trial licence, so the attempt to add a fourth only
				// shows the refusal.
				for (int i = 0; i < 3; i++)
					host.Server("trial" + i, News.Port);
				Configuration form = Open(host, 1);
				Run(form, "cmdAddServer_Click");
				Assert.Contains("A Trial Licence doesn't allow more than three NewsServers - sorry!", host.Messages);
				// Thirty subscribed groups on trial0 reach the trial limit. Checking a group on
				// trial1 is then refused and trial1 keeps no groups, so the limit counts groups
				// over all servers together.
				Bootstrap.Server("trial0").Groups.AddRange(Enumerable.Range(0, 30).Select(i => new NewsGroup("g" + i) { IsSubscribed = true }).ToArray());
				Get<TabControl>(form, "tabControl1").SelectedIndex = 2;
				Get<ComboBox>(form, "cboServerList").SelectedItem = Bootstrap.Server("trial1");
				Run(form, "cmdGetFullList_Click");
				ListView groups = Get<ListView>(form, "lstGroups");
				groups.Items.Cast<ListViewItem>().First(i => i.Text == "test.alpha").Checked = true;
				Assert.Empty(Bootstrap.Server("trial1").Groups);
				Assert.Contains(host.Messages, m => m.StartsWith("A Trial Licence allows a max of 30 groups"));
			}
		}

		[Fact]
		public void NewsGroupsAreListedFilteredSubscribedAndSetToHtml()
		{
			using (Host host = Host.Start())
			{
				NNTPServer server = host.Server("groupserver", News.Port);
				Configuration form = Open(host, 2);
				// Fetching the full list fills the list view and also writes the names to the
				// server's groups.dat file in the configuration folder.
				Run(form, "cmdGetFullList_Click");
				ListView groups = Get<ListView>(form, "lstGroups");
				Assert.Contains("test.alpha", groups.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Contains("test.alpha", File.ReadAllText(Path.Combine(Bootstrap.ConfigFolder, "groupserver.groups.dat")));

				Type(form, "txtFilter", "bet");
				// The filter keeps names that contain the typed text. Of the server's groups, only
				// test.beta contains bet.
				Run(form, "cmdFilter_Click");
				Assert.Equal(new[] { "test.beta" }, groups.Items.Cast<ListViewItem>().Select(i => i.Text));
				// Checking an item subscribes the group at once: it is added to the server and
				// written to the server's groups.xml.
				groups.Items[0].Checked = true;
				Assert.NotNull(server["test.beta"]);
				Assert.Contains("test.beta", File.ReadAllText(Path.Combine(Bootstrap.ConfigFolder, "groupserver.groups.xml")));

				// Showing only subscribed groups and selecting the single row makes the context
				// menu act on that group. Its first item turns on HTML posting, and the second
				// column then shows True.
				Run(form, "cmdSubbed_Click");
				groups.Items[0].Selected = true;
				Run(form, "lstGroups_SelectedIndexChanged");
				groups.ContextMenu.MenuItems[0].PerformClick();
				Assert.True(server["test.beta"].PostHtml);
				Assert.Equal("True", groups.Items[0].SubItems[1].Text);

				// The all-groups button shares button2_Click with other buttons, so the handler
				// tells them apart by sender. With cmdAll10 it selects Show All and lists all six
				// groups of the test server.
				Run(form, "button2_Click", null, Get<Button>(form, "cmdAll10"));
				Assert.True(Get<RadioButton>(form, "rdoShowAll").Checked);
				Assert.Equal(new[] { "test.alpha", "test.beta", "test.delta", "test.gamma", "test.moderated", "test.post" }, groups.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n));
			}
		}

		[Fact]
		public void KillFileEntriesAreListedAddedAndRemoved()
		{
			using (Host host = Host.Start())
			{
				host.Server("killserver", News.Port, "test.alpha");
				Configuration form = Open(host, 3);
				Type(form, "txtPoster", "nuisance@example.com");
				Get<ComboBox>(form, "cboKillServer").SelectedItem = Bootstrap.Server("killserver");
				Get<ComboBox>(form, "cboKillGroup").SelectedItem = "test.alpha";
				Get<ComboBox>(form, "cboKillActions").SelectedItem = KillAction.SetImportanceLow;
				// The entry is added for one address on one server and group, with the
				// low-importance action. The list shows the action's name in its fourth column.
				Run(form, "cmdAddKillfile_Click");
				ListView list = Get<ListView>(form, "lstKillFile");
				Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.Text == "nuisance@example.com" && i.SubItems[3].Text == "SetImportanceLow");
				News.Restart();
				// After a restart the entry comes back from disk and matches a From header that
				// wraps the address in a display name.
				Assert.Equal(KillAction.SetImportanceLow, NLEntry.KillFile.ActionFor("Nuisance <nuisance@example.com>", "killserver", "test.alpha"));
				list.Items.Cast<ListViewItem>().First(i => i.Text == "nuisance@example.com").Selected = true;
				// Removing the selected row deletes the entry, so the same address falls back to
				// TreatAsNormal.
				Run(form, "cmdRemoveKillfile_Click");
				Assert.Equal(KillAction.TreatAsNormal, NLEntry.KillFile.ActionFor("nuisance@example.com", "killserver", "test.alpha"));
			}
		}

		[Fact]
		public void ProfilesAreDisabledEnabledAndTheFormPublished()
		{
			using (Host host = Host.Start("Office"))
			{
				Configuration form = Open(host, 4);
				Assert.Equal("Office", Get<TextBox>(form, "txtCurrentProfile").Text);
				// Disabling office in lower case disables the current Office profile, so profile
				// names match without regard to case.
				Type(form, "txtProfileToDisable", "office");
				Run(form, "cmdDisableProfile_Click");
				Assert.True(Bootstrap.ProfileIsDisabled);
				Get<ListView>(form, "lvDisabledProfiles").Items.Cast<ListViewItem>().Single(i => i.Text == "office").Selected = true;
				Run(form, "cmdRemoveDisable_Click");
				Assert.False(Bootstrap.ProfileIsDisabled);
				// Disabled profiles left over are cleared so later tests start on an enabled
				// profile.
				foreach (DisabledProfile dp in Bootstrap.NewsLookSystem().DisabledProfiles.Profiles)
					Bootstrap.NewsLookSystem().DisabledProfiles.Remove(dp);

				Run(form, "cmdPublishForProfile_Click");
				Assert.Contains("Form sucessfully published!", host.Messages);
			}
		}

		[Fact]
		public void AdvancedSettingsAreSaved()
		{
			using (Host host = Host.Start())
			{
				Configuration form = Open(host, 5);
				// Logger types move between two list boxes. Adding NNTPComms sets that bit in the
				// LoggerType flags, and removing it clears only that bit, as the masks below
				// check.
				ListBox unlogged = Get<ListBox>(form, "lvAvailableLoggerTypes");
				unlogged.SelectedItem = "NNTPComms";
				Run(form, "cmdAddLoggerType_Click");
				Assert.Equal(LoggerType.NNTPComms, Bootstrap.NewsLookSystem().LoggerType & LoggerType.NNTPComms);
				Get<ListBox>(form, "lvLoggerTypesused").SelectedItem = "NNTPComms";
				Run(form, "cmdRemoveLoggerType_Click");
				Assert.Equal((LoggerType)0, Bootstrap.NewsLookSystem().LoggerType & LoggerType.NNTPComms);

				Get<RadioButton>(form, "rdoPerGroup").Checked = true;
				Get<CheckBox>(form, "chkClearCache").Checked = true;
				Type(form, "txtAdvForm", "IPM.Post.evveno.Usenet");
				Run(form, "cmdAdvSave_Click");
				News.Restart();
				Assert.True(Bootstrap.NewsLookSystem().ThreadPerGroup);
				Assert.True(Bootstrap.NewsLookSystem().ClearCache);
				// Both flags are set back after the restart check because later tests share the
				// system settings.
				Bootstrap.NewsLookSystem().ThreadPerGroup = false;
				Bootstrap.NewsLookSystem().ClearCache = false;

				Run(form, "cmdBackup_Click");
				// The backup handler names the backup folder on the second line of its message,
				// and the test takes it from there to find the copied NewsLookSystem.xml.
				string backup = host.Messages.Last().Split(new[] { "\r\n" }, StringSplitOptions.None)[1];
				Assert.True(File.Exists(Path.Combine(backup, "NewsLookSystem.xml")));
				// A line is logged first so a log file exists for the delete handler to remove,
				// after which the size label reads No log file.
				Logger.Log("a line", LoggerType.Exceptions);
				Run(form, "cmdDeleteLog_Click");
				Assert.False(File.Exists(Path.Combine(Bootstrap.ConfigFolder, "NewsLookLogging.txt")));
				Assert.Equal("No log file", Get<Label>(form, "lblLogFileSize").Text);
			}
		}

		[Fact]
		public void CodePagesSetsAndTimeZonesAreChanged()
		{
			using (Host host = Host.Start())
			{
				host.Server("setserver2", News.Port, "test.alpha");
				Configuration form = Open(host, 6);
				Type(form, "txtCpCharSet", "x-options-charset");
				Get<NumericUpDown>(form, "udCodePage").Value = 1251;
				Type(form, "txtCpDescription", "Cyrillic");
				// Saving a charset with code page 1251 adds a mapping that CodePageForCharset
				// returns at once.
				Run(form, "cmdCpSave_Click");
				Assert.Equal(1251, CodePage.CodePageForCharset("x-options-charset"));
				Assert.Equal("x-options-charset", Get<ListView>(form, "lvCp").SelectedItems[0].Text);   // the saved code page stays selected

				Get<TabControl>(form, "tabControl1").SelectedIndex = 7;
				// The first add runs before any set name is typed. A set the assertion can find
				// exists only after the name is filled in and add runs again.
				Run(form, "cmdAddTiming_Click");
				Type(form, "txtGroupDefinition", "Mornings");
				Run(form, "cmdAddTiming_Click");
				Assert.NotNull(Bootstrap.NewsLookSystem().CollectionSets["Mornings"]);
				Get<ComboBox>(form, "cboCollectionGroup").SelectedItem = Bootstrap.NewsLookSystem().CollectionSets["Mornings"];
				Run(form, "cmdDeleteSet_Click");
				News.Restart();
				// After the delete and a restart, the set is also gone from the saved settings.
				Assert.Null(Bootstrap.NewsLookSystem().CollectionSets["Mornings"]);

				Get<TabControl>(form, "tabControl1").SelectedIndex = 8;
				Type(form, "txtTZName", "NST");
				Get<NumericUpDown>(form, "udTZHours").Value = -3;
				Get<NumericUpDown>(form, "udTZMins").Value = 30;
				Run(form, "cmdTZSave_Click");
				// Hours and minutes combine into one signed hhmm-style number. Minus three hours
				// with thirty minutes is stored as -330, and TimeZones.xml holds the same value.
				Assert.Equal(-330, ((TimeZoneOffset)TimeConverter.TimeZones()["NST"]).tzOffset);
				Assert.Contains("id=\"NST\" offset=\"-330\"", File.ReadAllText(Path.Combine(Bootstrap.ConfigFolder, "TimeZones.xml")));
				Type(form, "txtTZName", "HALF");
				Get<NumericUpDown>(form, "udTZHours").Value = 0;
				Run(form, "cmdTZSave_Click");
				// Zero hours with thirty minutes gives 30.
				Assert.Equal(30, ((TimeZoneOffset)TimeConverter.TimeZones()["HALF"]).tzOffset);

				TreeView menu = Get<TreeView>(form, "tvMenu");
				// Selecting the Help node of the menu tree tries to open help, and since no help
				// file is found a message says so.
				menu.SelectedNode = menu.Nodes.Cast<TreeNode>().Single(n => n.Text == "Help");
				Assert.Contains(host.Messages, m => m.StartsWith("The help file could not be found"));
			}
		}
	}
}
