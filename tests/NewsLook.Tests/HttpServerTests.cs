/*
 * Runs NewsLook's two SOAP server types and its version check against the SOAP server. NewsLook
 * Groups (ServerType 1) relays to one news server and ignores the licence. Via-evveno (ServerType
 * 2) relays to the server and port each call names, logging on with the credentials packed into
 * its auth data. Each test builds a server through a helper, then tests, lists, collects or posts,
 * and checks the error answers.
 */
using System;
using System.Collections;
using System.Linq;
using evveno.NewsLook.Worker;
using Xunit;

namespace NewsLook.Tests
{
	/// <summary>The NewsLook Groups and via-evveno server types and the version check, against the SOAP stand-in tests/run.sh starts</summary>
	public class HttpServerTests
	{
		public const string Soap = "http://127.0.0.1:11180";

		private static NNTPServer Groups()
		{
			NNTPServer server = News.Server("groupsserver");
			server.ServerType = 1;
			server.ServerUrl = Soap + "/NewsLookNews.asmx";
			return server;
		}

		private static NNTPServer ViaEvveno(int port, string user = "", string password = "")
		{
			NNTPServer server = News.Server("viaevveno", port);
			server.ServerType = 2;
			server.UserName = user;
			// PassWord holds the Rot13 form NewsLook stores, and the relay applies Rot13 again to
			// get the plain password.
			server.PassWord = Rot13.Apply(password);
			return server;
		}

		[Fact]
		public void NewsLookGroupsTestsListsCollectsAndPosts()
		{
			NNTPServer server = Groups();
			// TestConnection returns the news server's greeting, so a 200 status means the SOAP
			// call got through.
			Assert.StartsWith("200", NLEntry.TestConnection(server));
			Assert.True(((NewsGroup)server.LoadLocalFullGroupListFromServer()["test.alpha"]).Flag);

			string first = News.Post("test.delta", "Over SOAP 1", "soap body");
			NewsGroup group = new NewsGroup("test.delta");
			Hashtable collected = new HttpNntp().CollectLastXMessages(server, group, 0);
			Assert.Equal("Over SOAP 1", ((NewsMessage)collected[first]).Subject);
			string second = News.Post("test.delta", "Over SOAP 2", "soap body");
			// The same NewsGroup object is reused, so the second collect starts after the last
			// article fetched and returns only the new one.
			Assert.Equal(new[] { second }, new HttpNntp().CollectLastXMessages(server, group, 0).Keys.Cast<string>());

			string id = "<" + Guid.NewGuid().ToString("N") + "@test.invalid>";
			// A fresh Message-ID lets News.Article find the posted article on the news server.
			NLEntry.Post(server, new NewsMessage("From: Tester <tester@example.com>\r\nNewsgroups: test.post\r\nSubject: Posted over SOAP\r\nMessage-ID: " + id + "\r\n\r\nSOAP post\r\n", server, null, false));
			Assert.Contains("SOAP post", News.Article(id));
		}

		[Fact]
		public void NewsLookGroupsReportErrorAnswers()
		{
			NNTPServer server = Groups();
			InvalidOperationException unknown = Assert.Throws<InvalidOperationException>(() => new HttpNntp().CollectLastXMessages(server, new NewsGroup("test.nosuchgroup"), 0));
			// The service passes back the GROUP reply, whose 411 status ends up in the exception
			// message.
			Assert.Contains("411", unknown.Message);
			Exception refused = Assert.Throws<Exception>(() => NLEntry.Post(server, new NewsMessage("From: a@b\r\nNewsgroups: test.nosuchgroup\r\nSubject: x\r\n\r\nx\r\n", server, null, false)));
			Assert.StartsWith("Posting returned 441", refused.Message);
			// Connecting fails at this address, and TestConnection reports it as text rather than
			// throwing.
			server.ServerUrl = "http://127.0.0.1:9/NewsLookNews.asmx";
			Assert.StartsWith("Error making connection", NLEntry.TestConnection(server));
		}

		[Fact]
		public void ViaEvvenoTestsListsAndCollectsWithLogon()
		{
			NNTPServer server = ViaEvveno(News.AuthPort, "testuser", "secret123");
			Assert.StartsWith("200", NLEntry.TestConnection(server));
			Assert.Contains("test.gamma", server.LoadLocalFullGroupListFromServer().Keys.Cast<string>());
			string id = News.Post("test.gamma", "Via evveno", "relayed body");
			NewsGroup group = new NewsGroup("test.gamma");
			Hashtable collected = new HttpProxy(server).CollectLastXMessages(server, group, 0);
			Assert.Contains("relayed body", ((NewsMessage)collected[id]).Text);
			// Nothing was posted since the first collect, so the second returns an empty table.
			Assert.Empty(new HttpProxy(server).CollectLastXMessages(server, group, 0));

			// The relay throws on a failed logon, and the client gets it as a SoapException
			// carrying the 481 reply.
			Exception refused = Assert.ThrowsAny<System.Web.Services.Protocols.SoapException>(() => NLEntry.TestConnection(ViaEvveno(News.AuthPort, "testuser", "wrong")));
			Assert.Contains("481", refused.Message);
		}

		[Fact]
		public void VersionCheckComparesWithTheLatestVersion()
		{
			string url = Bootstrap.NewsLookSystem().EvvenoUrl;
			try
			{
				Bootstrap.NewsLookSystem().EvvenoUrl = Soap + "/NewsLookVersion.asmx";
				VersionChecker checker = new VersionChecker();
				Assert.True(checker.Check());
				// The service answers its LatestVersion setting, which the test configuration sets
				// to this value.
				Assert.Equal("9.9.9.9", checker.LatestVersion());
				Assert.Contains("There is a new version available.", checker.VersionMessage);

				Bootstrap.NewsLookSystem().EvvenoUrl = "http://127.0.0.1:9/NewsLookVersion.asmx";
				checker = new VersionChecker();
				Assert.False(checker.Check());
				Assert.Equal("", checker.VersionMessage);
			}
			finally
			{
				Bootstrap.NewsLookSystem().EvvenoUrl = url;
			}
		}
	}
}
