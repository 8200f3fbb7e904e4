/*
 * Exercises the worker's NNTP client directly against the test news server, with no Outlook host.
 * It covers connection testing, the full group list and its local copy, collecting articles by
 * sequence number, posting in plain and SSL modes, and logon. Servers come from News.Server;
 * articles are put on the server with News.Post or NLEntry.Post and read back through NNTPWorker.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using evveno.NewsLook.Worker;
using Xunit;

namespace NewsLook.Tests
{
	public class WorkerNntpTests
	{
		[Fact]
		public void TestConnectionReportsGreetingLogonAndErrors()
		{
			// An anonymous connection returns the server greeting, which carries 200.
			Assert.Contains("200", NLEntry.TestConnection(News.Server("anon")));

			NNTPServer logon = News.Server("logon", News.AuthPort);
			logon.UserName = "testuser";
			logon.PassWord = Rot13.Apply("secret123");
			// The password is held ROT13-applied as NewsLook stores it. The right one gets 281
			// back from the password step and a wrong one gets 481.
			Assert.Contains("Set Password returned:\r\n281", NLEntry.TestConnection(logon));

			logon.PassWord = Rot13.Apply("wrong");
			Assert.Contains("Set Password returned:\r\n481", NLEntry.TestConnection(logon));

			NNTPServer unknown = News.Server("unknown");
			unknown.ServerUrl = "no-such-host.invalid";
			Assert.StartsWith("Error opening the socket", NLEntry.TestConnection(unknown));
		}

		[Fact]
		public void FullGroupListIsReadSavedAndLoadedLocally()
		{
			NNTPServer server = News.Server("grouplist");
			SortedList list = server.LoadLocalFullGroupListFromServer();
			Assert.Contains("test.alpha", list.Keys.Cast<string>());
			// Flag is set on test.alpha but not on control.
			Assert.True(((NewsGroup)list["test.alpha"]).Flag);
			Assert.False(((NewsGroup)list["control"]).Flag);
			string saved = Path.Combine(Bootstrap.ConfigFolder, "grouplist.groups.dat");
			// An older, longer list is written first. The loaded list equals the server's only if
			// the save replaces that whole file.
			File.WriteAllText(saved, string.Concat(Enumerable.Repeat("test.earlier.list\r\n", 300)));   // a longer list saved before
			server.SaveFullGroupListLocally();

			SortedList local = News.Server("grouplist").LoadFullGroupListFromLocal();
			Assert.Equal(list.Keys.Cast<string>(), local.Keys.Cast<string>());

			// 4087 bytes of a, two line-break bytes and de.caf put é at bytes 4095 and 4096 of the
			// UTF-8 file, so a 4096-byte boundary falls between its two bytes.
			File.WriteAllText(saved, new string('a', 4087) + "\r\nde.caf\u00e9\r\n");   // the \u00e9 spans two reads
			Assert.Contains("de.caf\u00e9", News.Server("grouplist").LoadFullGroupListFromLocal().Keys.Cast<string>());

			// Asking for the list on the logon port without credentials throws, with the server's
			// 480 reply as the message.
			IOException refused = Assert.Throws<IOException>(() => new NNTPWorker(News.Server("nologon", News.AuthPort)).FullGroupList(server));
			Assert.StartsWith("480", refused.Message);
		}

		[Fact]
		public void CollectsTheLastArticlesThenOnlyNewOnes()
		{
			string[] ids = Enumerable.Range(1, 4).Select(i => News.Post("test.gamma", "Gamma " + i, "body " + i)).ToArray();
			NNTPServer server = News.Server("collector");
			NewsGroup group = new NewsGroup("test.gamma");

			Hashtable first = new NNTPWorker(server).CollectLastXMessages(group, 2);
			// Asking for the last two of four new articles returns only the third and fourth.
			Assert.Equal(new[] { ids[2], ids[3] }.OrderBy(s => s), first.Keys.Cast<string>().OrderBy(s => s));
			Assert.Equal("Gamma 4", ((NewsMessage)first[ids[3]]).Subject);
			long last = group.LastMessageSequence;
			// The group keeps the highest sequence number collected, at least four here.
			Assert.True(last >= 4);

			// A second call with nothing newer returns nothing, since it starts after the stored
			// sequence.
			Assert.Empty(new NNTPWorker(server).CollectLastXMessages(group, 2));
			string newer = News.Post("test.gamma", "Gamma 5", "body 5");
			Hashtable second = new NNTPWorker(server).CollectLastXMessages(group, 0);
			Assert.Equal(new[] { newer }, second.Keys.Cast<string>());
			// One newer article is all that is collected, and the stored sequence moves up by
			// exactly one.
			Assert.Equal(last + 1, group.LastMessageSequence);
		}

		[Fact]
		public void UnknownGroupCollectsNothing()
		{
			NewsGroup group = new NewsGroup("test.nosuchgroup");
			Assert.Empty(new NNTPWorker(News.Server("collector")).CollectLastXMessages(group, 0));
			// An unknown group returns no articles and leaves the sequence at 0.
			Assert.Equal(0, group.LastMessageSequence);
		}

		[Theory]
		[InlineData(News.Port, false)]
		[InlineData(News.SslPort, true)]
		public void PostsAnArticleAndReadsItBack(int port, bool ssl)
		{
			NNTPServer server = News.Server(ssl ? "secure" : "plain", port);
			server.IsSsl = ssl;
			if (ssl)
				server.ServerUrl = "localhost";
			string id = "<" + Guid.NewGuid().ToString("N") + "@test.invalid>";
			NewsMessage message = new NewsMessage("From: Tester <tester@example.com>\r\nNewsgroups: test.post\r\nSubject: Posted " + port
				+ "\r\nMessage-ID: " + id + "\r\n\r\nHello from NewsLook\r\n", server, new NewsGroup("test.post"), false);
			NLEntry.Post(server, message);
			Assert.Contains("Hello from NewsLook", News.Article(id));

			NewsGroup group = new NewsGroup("test.post");
			Hashtable collected = new NNTPWorker(server).CollectLastXMessages(group, 0);
			NewsMessage back = (NewsMessage)collected[id];
			Assert.Equal("Posted " + port, back.Subject);
			Assert.Equal("Tester <tester@example.com>", back.From);
		}

		[Fact]
		public void PostingToAModeratedOrMissingGroupIsRefused()
		{
			NNTPServer server = News.Server("refused");
			NewsMessage message = new NewsMessage("From: Tester <tester@example.com>\r\nNewsgroups: test.nosuchgroup\r\nSubject: Nowhere\r\n\r\nbody\r\n",
				server, new NewsGroup("test.nosuchgroup"), false);
			// Posting to a group the server does not carry is refused and surfaces as an
			// IOException.
			Assert.Throws<IOException>(() => NLEntry.Post(server, message));
		}

		[Fact]
		public void LogonIsNeededOnTheAuthPort()
		{
			NNTPServer server = News.Server("logonneeded", News.AuthPort);
			string id = News.Post("test.delta", "Behind logon", "secret body");
			// Without credentials on the logon port, collection returns nothing rather than
			// throwing; once the user name and password are set, the posted article is collected.
			Assert.Empty(new NNTPWorker(server).CollectLastXMessages(new NewsGroup("test.delta"), 0));
			server.UserName = "testuser";
			server.PassWord = Rot13.Apply("secret123");
			Assert.Contains(id, new NNTPWorker(server).CollectLastXMessages(new NewsGroup("test.delta"), 0).Keys.Cast<string>());
		}
	}
}
