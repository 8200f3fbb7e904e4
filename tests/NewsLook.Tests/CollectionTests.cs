/*
 * Runs whole collections through Host against the local news server. Each test posts articles with
 * News.Post, starts a Host, registers servers and groups, and runs a set through the NewsLook bar
 * or the timed collector. It then checks the Outlook posts, the progress and history trees, and
 * the saved files. Settings, collection sets and kill-file rules live in shared static state
 * (Bootstrap, NLEntry), so tests that change them put them back before the Host ends. Groups are
 * shared with other tests and earlier runs, so assertions mostly pick posts by subject or tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using evveno.NewsLook.Worker;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using Xunit;

namespace NewsLook.Tests
{
	public class CollectionTests
	{

		[Fact]
		public void CollectAllMakesThreadedPostsInTheGroupFolders()
		{
			// The id News.Post returns is reused as the reply's References header and as the
			// expected ReferenceId, which is what links the two posts into one thread.
			string root = News.Post("test.alpha", "Threaded topic", "The first line\nof the root");
			News.Post("test.alpha", "Re: Threaded topic", "A reply", "References: " + root + "\r\n");
			// A multipart/mixed body with a text part and a base64 attachment part; its boundary
			// must match the one given in the Content-Type header passed as extra headers.
			string b = "----=_NextPart_000_0002";
			News.Post("test.alpha", "With attachment", "--" + b + "\nContent-Type: text/plain;\n\tcharset=\"us-ascii\"\n\nSee attached\n\n--" + b
				+ "\nContent-Type: application/octet-stream;\n\tname=\"notes.txt\"\nContent-Transfer-Encoding: base64\n\nTm90ZXMh\n\n--" + b + "--\n",
				"MIME-Version: 1.0\r\nContent-Type: multipart/mixed;\r\n\tboundary=\"" + b + "\"\r\n");
			using (Host host = Host.Start())
			{
				// Host.Start removed every other server, so set All reaches only this one and its
				// single group.
				NNTPServer server = host.Server("collectall", News.Port, "test.alpha");
				Control.CheckForIllegalCrossThreadCalls = true;   // as under a debugger: a window touched off its thread throws
				string progress = host.Collect("All");
				Control.CheckForIllegalCrossThreadCalls = false;
				Outlook.PostItem[] posts = host.Posts(server, "test.alpha");
				Outlook.PostItem first = posts.Single(p => p.Subject == "Threaded topic");
				Outlook.PostItem second = posts.Single(p => p.Subject == "Re: Threaded topic");
				// Poster is the sender of articles posted without an explicit From header; the
				// kill-file test below relies on the same name.
				Assert.Equal("Poster", first.SenderName);
				Assert.Contains("of the root", first.Body);
				Assert.Equal(root, first.UserProperties["ReferenceId"].Value);
				Assert.Equal("Threaded topic", second.ConversationTopic);
				Outlook.PostItem attached = posts.Single(p => p.Subject == "With attachment");
				Assert.Contains("See attached", attached.Body);
				// Outlook collections are indexed from 1, so this is the first attachment, named
				// from the part's name parameter.
				Assert.Equal("notes.txt", attached.Attachments[1].FileName);
				// A reply's conversation index extends its root's, so the root's bytes must be a
				// prefix of the reply's; this checks real threading, not only the shared topic.
				Assert.StartsWith(BitConverter.ToString(first.ConversationIndexBytes), BitConverter.ToString(second.ConversationIndexBytes));
				Assert.Contains("Started CollectionSet \"All\"", progress);
				Assert.Contains("test.alpha Posted", progress);
				// The history tree keeps a record of finished collections, separate from the
				// progress tree that Collect returns.
				Assert.Contains("Finished at", Host.Tree(Host.Field<TreeView>(Host.Field<ImageHolder>(host.Connect, "imageHolder"), "tvHistory").Nodes));
				// A report file named after the server is written to the config folder, with a
				// heading for each group collected.
				Assert.Contains("<h2>test.alpha</h2>", File.ReadAllText(Path.Combine(Bootstrap.ConfigFolder, "collectall.html")));
			}
		}

		[Fact]
		public void SecondCollectFetchesOnlyNewerArticlesWithinTheLimits()
		{
			// Three articles exist before the first collect, one more than the first-read limit
			// set below.
			for (int i = 1; i <= 3; i++)
				News.Post("test.beta", "Beta " + i, "body " + i);
			using (Host host = Host.Start())
			{
				// Set after Host.Start, which resets the limit to 0.
				Bootstrap.NewsLookSystem().MaxMessagesOnFirstRead = 2;
				NNTPServer server = host.Server("incremental", News.Port, "test.beta");
				host.Collect("All");
				// Of three articles the first read keeps two, and Beta 1 is never fetched, as the
				// later subject list confirms.
				Assert.Equal(2, host.Posts(server, "test.beta").Length);
				News.Post("test.beta", "Beta 4", "body 4");
				// The second collect starts after the group's last fetched number, so only Beta 4
				// is new.
				host.Collect("All");
				Assert.Equal(new[] { "Beta 2", "Beta 3", "Beta 4" }, host.Posts(server, "test.beta").Select(p => p.Subject).OrderBy(s => s));
				// At least 4 because four articles were posted here; earlier runs may have raised
				// it further.
				Assert.True(server["test.beta"].LastMessageSequence >= 4);
				// The same sequence must be saved in the server's groups file.
				Assert.Contains("<LastMessageSequence>" + server["test.beta"].LastMessageSequence, File.ReadAllText(Path.Combine(Bootstrap.ConfigFolder, "incremental.groups.xml")));
			}
		}

		/// <summary>
		/// Each row gives the crosspost setting, the expected copies across both groups, and
		/// ThreadPerGroup: setting 1 keeps one copy with ThreadPerGroup off or on, setting 0 keeps
		/// a copy in each group.
		/// </summary>
		[Theory]
		[InlineData(1, 1, false)]
		[InlineData(0, 2, false)]
		[InlineData(1, 1, true)]
		public void CrosspostsAreKeptOnceWhenDetected(int detection, int copies, bool threadPerGroup)
		{
			// A unique subject keeps copies from earlier runs of this crosspost out of the count.
			string subject = "Crossposted " + Guid.NewGuid();
			News.Post("test.gamma,test.delta", subject, "in two groups");
			using (Host host = Host.Start())
			{
				Bootstrap.NewsLookSystem().Crosspost = detection;
				Bootstrap.NewsLookSystem().ThreadPerGroup = threadPerGroup;
				// The server name includes the row's values, so each row gets its own folders.
				NNTPServer server = host.Server("crosspost" + detection + threadPerGroup, News.Port, "test.gamma", "test.delta");
				host.Collect("All");
				// Host.Start does not reset ThreadPerGroup, so it is turned off here before the
				// Host ends.
				Bootstrap.NewsLookSystem().ThreadPerGroup = false;
				// Copies are counted across both groups' folders, since the kept copy may land in
				// either one.
				Assert.Equal(copies, host.Posts(server, "test.gamma").Concat(host.Posts(server, "test.delta")).Count(p => p.Subject == subject));
			}
		}

		[Fact]
		public void ANamedSetOrTheSelectDialogCollectsItsGroupsAndCancelCollectsNothing()
		{
			News.Post("test.gamma", "For the set", "set body");
			using (Host host = Host.Start())
			{
				NNTPServer server = host.Server("sets", News.Port, "test.gamma", "test.delta");
				CollectionSet evening = new CollectionSet { Name = "Evening" };
				evening.Add(new CollectMember { ServerName = "sets", GroupName = "test.gamma" });
				Bootstrap.NewsLookSystem().CollectionSets.Add(evening);
				// The set was added after startup, so the bar's Set combo is rebuilt through this
				// private method to list it.
				typeof(Connect).GetMethod("SetSelectMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(host.Connect, null);

				// Host's watcher calls OnForm once for each visible form it has not yet handled;
				// this answers only the set dialog, with Cancel.
				host.OnForm = f => { if (!(f is SelectCollectionSet)) return false; f.DialogResult = DialogResult.Cancel; return true; };
				// Select opens the dialog instead of collecting; after Cancel nothing runs and no
				// group folder is made.
				host.Control<Office.CommandBarComboBox>("Set").Choose("Select");
				Assert.False(Host.Field<ImageHolder>(host.Connect, "imageHolder").Working);
				Assert.Equal(0, host.Folder(server.FolderName).Folders.Count);

				server.FolderName = @"\\Personal Folders\Sets " + Guid.NewGuid().ToString("N") + @"\sets";   // its folders are made
				// The Evening set holds only test.gamma of this server, so test.delta must not
				// appear in its progress.
				string progress = host.Collect("Evening");
				Assert.Contains("For the set", host.Posts(server, "test.gamma").Select(p => p.Subject));
				Assert.DoesNotContain("test.delta", progress);
				// MAPIWrapper throws for a folder path that does not exist, while FolderExists
				// confirms the folders the collect made.
				Assert.ThrowsAny<Exception>(() => new MAPIWrapper(@"\\Personal Folders\No such folder"));
				Assert.True(MAPIWrapper.FolderExists(server.FolderName));
				// Removed from the shared settings so later tests do not see the set.
				Bootstrap.NewsLookSystem().CollectionSets.Remove(evening);
			}
		}

		[Fact]
		public void TimedCollectionCollectsADueSetUnlessTheProfileIsDisabled()
		{
			News.Post("test.delta", "Timed article", "timed body");
			using (Host host = Host.Start())
			{
				NNTPServer server = host.Server("timed", News.Port, "test.delta");
				CollectionSet timed = new CollectionSet { Name = "Timed", CollectTimed = true, Interval = 5 };
				timed.Add(new CollectMember { ServerName = "timed", GroupName = "test.delta" });
				Bootstrap.NewsLookSystem().CollectionSets.Add(timed);
				TimedCollector collector = Host.Field<TimedCollector>(host.Connect, "timedCollector");
				try
				{
					// A tick at the current time starts nothing, since the set is not yet due.
					collector.Tick(DateTime.Now);
					Assert.False(Host.Field<ImageHolder>(host.Connect, "imageHolder").Working);
					// One minute past the initial delay, so a tick at this time finds the set due.
					DateTime due = DateTime.Now.AddMinutes(Bootstrap.NewsLookSystem().InitialDelay + 1);
					// With the current profile listed as disabled, the due tick still collects
					// nothing.
					Bootstrap.NewsLookSystem().DisabledProfiles.Add(new DisabledProfile("Outlook", DateTime.Now));
					Bootstrap.CurrentProfile = "Outlook";
					collector.Tick(due);
					Assert.False(Host.Field<ImageHolder>(host.Connect, "imageHolder").Working);
					// Replacing the list enables the profile again, and the same due time now
					// starts a collection.
					Bootstrap.NewsLookSystem().DisabledProfiles = new DisabledProfileCollection();
					Bootstrap.CurrentProfile = "Outlook";
					collector.Tick(due);
					// The collection runs on its own, so the message loop is pumped until the
					// progress tree shows it finished.
					Assert.True(Host.Pump(() => host.Progress().Contains("Finished at")), host.Progress());
					Assert.Contains("Timed article", host.Posts(server, "test.delta").Select(p => p.Subject));
					// The set records the time passed to Tick, not the clock time, as its last
					// collection.
					Assert.Equal(due, timed.LastCollection);
				}
				finally
				{
					// Removed in finally so a failed assertion does not leave a timed set behind
					// for later tests.
					Bootstrap.NewsLookSystem().CollectionSets.Remove(timed);
				}
			}
		}

		[Fact]
		public void TheKillFileActsOnCollectedArticles()
		{
			// An eight-character tag keeps this run's articles apart from others in test.alpha.
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			string root = News.Post("test.alpha", "Kill root " + tag, "root");
			News.Post("test.alpha", "Spam " + tag, "spam", "From: Friend <friend@example.com>\r\n");
			// The unsaved root's id is kept so the Friend's reply can reference it; that reply
			// must still be saved when its root is dropped.
			string unsaved = News.Post("test.alpha", "Unsaved root " + tag, "root", "From: Killer <killer@example.com>\r\n");
			News.Post("test.alpha", "Re: Unsaved root " + tag, "kept reply", "From: Friend <friend@example.com>\r\nReferences: " + unsaved + "\r\n");
			using (Host host = Host.Start())
			{
				NNTPServer server = host.Server("killing", News.Port, "test.alpha");
				// Marks read every article from Poster, which covers the Kill root.
				NLEntry.KillFile.Add("Poster", "killing", "test.alpha", KillAction.MarkAsRead);
				// Drops the Unsaved root by its sender's address.
				NLEntry.KillFile.Add("killer@example.com", "killing", "test.alpha", KillAction.DoNotSave);
				// Drops the Spam article by its subject, although its sender has no rule.
				NLEntry.KillFile.AddConversation("Spam " + tag, "killing", "test.alpha", KillAction.DoNotSave);
				// Replies to the root, found through References, get high importance.
				NLEntry.KillFile.AddReplies(root, "killing", "test.alpha", KillAction.SetImportanceHigh);
				// Posted only after the rules are in place.
				News.Post("test.alpha", "Re: Kill root " + tag, "reply", "From: Friend <friend@example.com>\r\nReferences: " + root + "\r\n");
				try
				{
					host.Collect("All");
					Outlook.PostItem[] posts = host.Posts(server, "test.alpha").Where(p => p.Subject.Contains(tag)).ToArray();
					// Both DoNotSave rules took effect: neither the Spam article nor the Unsaved
					// root was saved.
					Assert.DoesNotContain(posts, p => p.Subject.StartsWith("Spam") || p.Subject.StartsWith("Unsaved"));
					Assert.Contains(posts, p => p.Subject == "Re: Unsaved root " + tag);
					Outlook.PostItem rootPost = posts.Single(p => p.Subject == "Kill root " + tag);
					Assert.False(rootPost.UnRead);
					Assert.Equal(Outlook.OlImportance.olImportanceHigh, posts.Single(p => p.Subject == "Re: Kill root " + tag).Importance);
				}
				finally
				{
					// The kill file is shared by all tests, so rules go in finally; the
					// conversation and reply rules are cleared by emptying OtherActions.
					NLEntry.KillFile.Remove("Poster", "killing", "test.alpha");
					NLEntry.KillFile.Remove("killer@example.com", "killing", "test.alpha");
					NLEntry.KillFile.OtherActions = new KilledPoster[0];
				}
			}
		}

		[Fact]
		public void AServerThatFailsShowsItsErrorAndTheOthersStillCollect()
		{
			News.Post("test.gamma", "Still collected", "body");
			using (Host host = Host.Start())
			{
				NNTPServer good = host.Server("goodserver", News.Port, "test.gamma");
				// This port requires logon, and the password is wrong, so this server fails with a
				// 481 reply.
				NNTPServer bad = host.Server("badserver", News.AuthPort, "test.gamma");
				bad.UserName = "testuser";
				bad.PassWord = Rot13.Apply("wrong");
				// A NewsLook Groups server over SOAP asking for a group the news server lacks; the
				// service returns the GROUP error reply unchanged.
				NNTPServer groups = host.Server("badgroups", News.Port, "test.nosuchgroup");
				groups.ServerType = 1;
				groups.ServerUrl = HttpServerTests.Soap + "/NewsLookNews.asmx";
				string progress = host.Collect("All");
				Assert.Contains("Still collected", host.Posts(good, "test.gamma").Select(p => p.Subject));
				// The failing server's name line must be followed by its group's Aborted line and
				// an exception carrying the 481 reply.
				Assert.True(System.Text.RegularExpressions.Regex.IsMatch(progress, "badserver: .*\n.*test.gamma Aborted at .*\n.*Exception: 481"), progress);
				Assert.Contains("test.nosuchgroup Aborted at", progress);   // a NewsLook Groups server's error too
			}
		}
	}
}
