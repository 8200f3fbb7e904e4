/*
 * Checks the worker's message rules without Outlook: header parsing and encoded words, date and
 * zone conversion, MIME and uuencoded bodies, charsets and code pages, RTF and quoted-printable
 * output, kill-file matching, collection sets and saved settings. Most tests build a NewsMessage
 * from text through Parse. Tests that change shared statics or files in the configuration folder
 * put them back before they end.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using evveno.NewsLook.Worker;
using Xunit;

namespace NewsLook.Tests
{
	public class WorkerRulesTests
	{
		private static NewsMessage Parse(string headers, string body)
		{
			// Headers and body are joined by the blank line that ends the headers, for a server
			// named parser and the group test.alpha.
			return new NewsMessage(headers + "\r\n" + body, News.Server("parser"), new NewsGroup("test.alpha"));
		}

		[Fact]
		public void HeadersAndEncodedWordsAreRead()
		{
			// Two adjacent encoded words in the Subject are joined without the space between them,
			// and an underscore in Q encoding stands for a space.
			NewsMessage m = Parse("Path: a!b\r\nFrom: =?UTF-8?Q?J=C3=BCrgen?= <j@example.org>\r\nNewsgroups: test.alpha,test.beta\r\n"
				+ "Subject: Re: =?UTF-8?Q?Gr=C3=BC=C3=9Fe_aus?= =?UTF-8?Q?_M=C3=BCnchen?=\r\nMessage-ID: <m1@x>\r\nReferences: <a@x> <b@x>\r\nFollowup-To: test.beta\r\n"
				+ "Date: Thu, 10 Dec 2026 14:08:48 +0000\r\n", "Body line\r\n");
			Assert.Equal("J\u00fcrgen <j@example.org>", m.From);
			Assert.Equal("Re: Gr\u00fc\u00dfe aus M\u00fcnchen", m.Subject);
			// ConversationTitle is the decoded subject without its Re: prefix.
			Assert.Equal("Gr\u00fc\u00dfe aus M\u00fcnchen", m.ConversationTitle);
			// A B-encoded ISO-8859-1 word is decoded in that charset.
			Assert.Equal("Caf\u00e9", Parse("From: a@b\r\nSubject: =?iso-8859-1?B?Q2Fm6Q==?=\r\nMessage-ID: <m2@x>\r\n", "x\r\n").Subject);
			Assert.Equal("test.alpha,test.beta", m.Newsgroups);
			Assert.Equal("<m1@x>", m.MessageId);
			Assert.Equal(new[] { "<a@x>", "<b@x>" }, m.References);
			Assert.Equal("test.beta", m.FollowUps);
			Assert.Contains("Body line", m.Text);
		}

		/// <summary>
		/// Worked: 14:08 at +0100 is 13:08 UTC; EST counts as five hours behind, giving 19:08; and
		/// 14:38 at +0530 is 09:08 UTC.
		/// </summary>
		[Theory]
		[InlineData("Thu, 10 Dec 2026 14:08:48 +0100", 13)]
		[InlineData("Thu, 10 Dec 2026 14:08:48 EST", 19)]
		[InlineData("Thu, 10 Dec 2026 14:08:48 -0500 (EST)", 19)]
		[InlineData("Thu, 10 Dec 2026 14:38:48 +0530", 9)]
		public void DatesAreConvertedFromTheirZoneToLocalTime(string date, int utcHour)
		{
			NewsMessage m = Parse("From: a@b\r\nSubject: s\r\nMessage-ID: <d@x>\r\nDate: " + date + "\r\n", "x\r\n");
			Assert.Equal(new DateTime(2026, 12, 10, utcHour, 8, 48, DateTimeKind.Utc).ToLocalTime(), m.DatePosted);
		}

		[Fact]
		public void AnUnreadableDateOrTimeZoneFileStillGivesADate()
		{
			NewsMessage m = Parse("From: a@b\r\nSubject: s\r\nMessage-ID: <d2@x>\r\nDate: sometime +0500\r\n", "x\r\n");
			// A date that cannot be read falls back to the current time.
			Assert.InRange(m.DatePosted, DateTime.Now.AddMinutes(-1), DateTime.Now);

			string zones = Path.Combine(Bootstrap.ConfigFolder, "TimeZones.xml");
			string kept = File.Exists(zones) ? File.ReadAllText(zones) : null;
			FieldInfo loaded = typeof(TimeConverter).GetField("tzs", BindingFlags.NonPublic | BindingFlags.Static);
			try
			{
				// A broken TimeZones.xml is written, and clearing the tzs field forces it to be
				// loaded again. A plain GMT date must still convert.
				File.WriteAllText(zones, "<timeZones><timeZone");
				loaded.SetValue(null, null);
				m = Parse("From: a@b\r\nSubject: s\r\nMessage-ID: <d3@x>\r\nDate: Thu, 10 Dec 2026 14:08:48 GMT\r\n", "x\r\n");
				Assert.Equal(new DateTime(2026, 12, 10, 14, 8, 48, DateTimeKind.Utc).ToLocalTime(), m.DatePosted);
			}
			finally
			{
				if (kept != null)
					File.WriteAllText(zones, kept);
				else
					File.Delete(zones);
				// The cached zones are cleared again so the next use reloads the restored file.
				loaded.SetValue(null, null);
			}
		}

		[Fact]
		public void NestedMimePartsGiveTextHtmlAndBase64Attachments()
		{
			string b = "----=_NextPart_000_0001", alt = "----=_NextPart_001_0002";   // as Outlook Express nests them
			NewsMessage m = Parse("From: a@b\r\nSubject: mime\r\nMessage-ID: <mime@x>\r\nContent-Type: multipart/mixed;\r\n\tboundary=\"" + b + "\"\r\n",
				"This is a multi-part message in MIME format.\r\n\r\n--" + b + "\r\nContent-Type: multipart/alternative;\r\n\tboundary=\"" + alt + "\"\r\n\r\n\r\n--" + alt
				+ "\r\nContent-Type: text/plain; charset=\"iso-8859-1\"\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\nHello =3D world=2C again=2E\r\n\r\n--" + alt
				+ "\r\nContent-Type: text/html;\r\n\tcharset=\"iso-8859-1\"\r\n\r\n<p>Hello</p>\r\n\r\n--" + alt + "--\r\n\r\n--" + b + "\r\nContent-Type: application/octet-stream;\r\n\tname=\"data.bin\"\r\nContent-Transfer-Encoding: base64\r\n\r\n"
				+ "AAECAwQ=\r\n\r\n--" + b + "--\r\n");
			Assert.Contains("Hello = world, again.", m.Text);
			// The HTML part sits two levels down: inside the alternative section, which itself
			// sits inside the mixed one.
			MimeSection html = m.MimeSection.MimeSections().Cast<MimeSection>().SelectMany(s => s.MimeSections().Cast<MimeSection>()).Single(s => s.MimeType == MimeSection.SectionType.Html);
			Assert.Contains("<p>Hello</p>", html.SectionText);
			string file = m.Attachments.TrimEnd(';');
			// The saved file name may carry {1} or {2} markers, which are removed before
			// comparing.
			Assert.Equal("data.bin", Path.GetFileName(file).Replace("{1}", "").Replace("{2}", ""));
			Assert.Equal(new byte[] { 0, 1, 2, 3, 4 }, File.ReadAllBytes(file));
		}

		[Fact]
		public void UuencodedBodyBecomesAnAttachmentAndLeavesTheText()
		{
			NewsMessage m = Parse("From: a@b\r\nSubject: uu\r\nMessage-ID: <uu@x>\r\n",
				"See the file\r\n\r\nbegin 644 hello.txt\r\nE2&5L;&\\@=75E;F-O9&5D('=O<FQD+\"!N;W0@,VX@8GET97,A\"@``\r\n`\r\nend\r\nText after the file\r\n");
			string file = m.Attachments.TrimEnd(';');
			// The uuencoded lines are written to a file holding the asserted text; the text before
			// and after stays in Text, and the begin line does not.
			Assert.Equal("Hello uuencoded world, not 3n bytes!\n", File.ReadAllText(file));
			Assert.Contains("See the file", m.Text);
			Assert.DoesNotContain("begin 644", m.Text);
			Assert.Contains("Text after the file", m.Text);
		}

		[Fact]
		public void ArticlesAreReadInTheirCharset()
		{
			// Encoding 28591 is ISO-8859-1, so the body goes out as single bytes that match the
			// declared charset.
			string id = News.Post("test.beta", "Latin", "Caf\u00e9 cr\u00e8me", "Content-Type: text/plain; charset=iso-8859-1\r\n", Encoding.GetEncoding(28591));
			NewsMessage m = (NewsMessage)new NNTPWorker(News.Server("charset")).CollectLastXMessages(new NewsGroup("test.beta"), 0)[id];
			Assert.Equal("iso-8859-1", m.CharsetName);
			Assert.Contains("Caf\u00e9 cr\u00e8me", m.Text);
		}

		[Fact]
		public void WrittenFormsKeepTheirCharactersAndHours()
		{
			NewsMessage m = Parse("From: a@b\r\nSubject: s\r\nMessage-ID: <w@x>\r\n", "a\\b {c}\r\n");
			// In RTF, backslashes and braces are escaped with a backslash.
			Assert.Contains("a\\\\b \\{c\\}", m.RTFBody);
			// A windows-1251 charset sets the RTF ANSI code page to 1251.
			Assert.Contains("\\ansicpg1251", Parse("From: a@b\r\nSubject: s\r\nMessage-ID: <w2@x>\r\nContent-Type: text/plain; charset=windows-1251\r\n", "x\r\n").RTFBody);

			NewsGroup group = new NewsGroup("test.alpha") { LastCollected = new DateTime(2026, 12, 10, 15, 4, 5, DateTimeKind.Utc).ToLocalTime() };
			// The last collection time is written back in UTC as date digits, a space, time digits
			// and UTC.
			Assert.Equal("20261210 150405 UTC", group.FormatLastCollection);

			string html = "<p>" + new string('x', 71) + " words after the wrap</p>";
			// A line longer than quoted-printable allows is only split with soft breaks, so
			// removing them gives the original HTML back.
			Assert.Equal(html, MimeSection.HtmlToQuotedPrintableHtml(html).Replace("=\r\n", ""));
		}

		[Fact]
		public void CodePagesMapCharsetsAndAreSaved()
		{
			Assert.Equal(28591, CodePage.EncodingForCharset("ISO-8859-1").CodePage);
			Assert.Equal(1251, CodePage.CodePageForCharset("windows-1251"));
			// An unknown charset gives code page 1252 but no encoding.
			Assert.Equal(1252, CodePage.CodePageForCharset("x-no-such-charset"));
			Assert.Null(CodePage.EncodingForCharset("x-no-such-charset"));
			Assert.Same(Encoding.GetEncoding(1250), CodePage.EncodingForCodepage(1250));

			System.Xml.XmlElement node = CodePage.BaseData().CreateElement("x-test-charset");
			node.SetAttribute("codepage", "1253");
			node.SetAttribute("name", "Greek");
			CodePage.BaseData().DocumentElement.AppendChild(node);
			// The appended element is written to CodePages.xml and used for lookups at once.
			CodePage.SaveData();
			Assert.Contains("x-test-charset", File.ReadAllText(Path.Combine(Bootstrap.ConfigFolder, "CodePages.xml")));
			Assert.Equal(1253, CodePage.CodePageForCharset("x-test-charset"));
		}

		[Fact]
		public void KillFileMatchesPosterConversationAndReplies()
		{
			KillFile kill = new KillFile();
			kill.Add("spam@example.com", "srv", "", KillAction.DoNotSave);
			kill.Add("Noisy Name", "", "", KillAction.MarkAsRead);
			kill.Add("only@example.com", "srv", "grp", KillAction.FlagRed);
			kill.AddConversation("Endless thread", "srv", "grp", KillAction.SetImportanceLow);
			kill.AddReplies("<root@x>", "srv", "grp", KillAction.SetImportanceHigh);

			// An entry with a server and an empty group matches every group on that server but not
			// another server.
			Assert.Equal(KillAction.DoNotSave, kill.ActionFor("Spammer <spam@example.com>", "srv", "grp"));
			Assert.Equal(KillAction.TreatAsNormal, kill.ActionFor("Spammer <spam@example.com>", "other", "grp"));
			// An entry with no server or group matches anywhere, and a name matches whether it is
			// quoted before the address or in parentheses after it.
			Assert.Equal(KillAction.MarkAsRead, kill.ActionFor("\"Noisy Name\" <n@example.com>", "any", "grp"));
			Assert.Equal(KillAction.MarkAsRead, kill.ActionFor("n@example.com (Noisy Name)", "any", "grp"));
			// Addresses match without regard to case, and an entry with a group does not match
			// another group.
			Assert.Equal(KillAction.FlagRed, kill.ActionFor("ONLY@example.com", "srv", "grp"));
			Assert.Equal(KillAction.TreatAsNormal, kill.ActionFor("only@example.com", "srv", "other"));
			// Conversations match their title without regard to case; replies match when any
			// reference equals the root ID.
			Assert.Equal(KillAction.SetImportanceLow, kill.ActionFor(KillType.Conversation, "endless THREAD", "srv", "grp"));
			Assert.Equal(KillAction.SetImportanceHigh, kill.ActionFor(KillType.RepliesToMessage, new[] { "<a@x>", "<root@x>" }, "srv", "grp"));
			Assert.Equal(KillAction.TreatAsNormal, kill.ActionFor(KillType.RepliesToMessage, new[] { "<a@x>" }, "srv", "grp"));

			kill.Remove("spam@example.com", "srv", "");
			Assert.Equal(KillAction.TreatAsNormal, kill.ActionFor("spam@example.com", "srv", "grp"));
		}

		[Fact]
		public void CollectionSetsFollowTheSubscribedGroups()
		{
			NNTPServer server = News.Server("setserver");
			server.Groups.Add(new NewsGroup("g1"));
			server.Groups.Add(new NewsGroup("g2"));
			Bootstrap.Servers["setserver"] = server;
			CollectionSetCollection sets = new CollectionSetCollection();
			CollectionSet evening = new CollectionSet();
			evening.Name = "Evening";
			evening.Add(new CollectMember { ServerName = "setserver", GroupName = "g1" });
			evening.Add(new CollectMember { ServerName = "setserver", GroupName = "g1" });
			sets.Add(evening);
			// The same server and group added twice is kept once.
			Assert.Single(evening.MemberList);

			sets.Check(server);
			// Check puts the server's groups that no set holds into the default set, and set names
			// are looked up without regard to case.
			Assert.Equal(new[] { "g2" }, sets["default"].MemberList.Select(cm => cm.GroupName));
			Assert.Same(evening, sets["EVENING"]);

			server.Groups.RemoveAt(0);
			sets.Check(server);
			// A group removed from the server is dropped from the sets by the next Check.
			Assert.Empty(evening.MemberList);

			sets.Remove(server);
			Assert.Empty(sets["default"].MemberList);

			// Removing the default set makes a new one that takes the unassigned groups.
			sets.Remove(sets["default"]);   // the unassigned groups go to a new default set
			Assert.Contains(sets["default"].MemberList, cm => cm.ServerName == "setserver" && cm.GroupName == "g2");
			sets = new CollectionSetCollection();   // a default set saved as "Default" takes the new groups
			sets.SavedSets = new[] { new CollectionSet { Name = "Default" } };
			sets.Check(server);
			Assert.Contains(sets["default"].MemberList, cm => cm.GroupName == "g2");
			Bootstrap.Servers.Remove("setserver");
		}

		[Fact]
		public void SettingsServersAndGroupsSurviveARestart()
		{
			Bootstrap.NewsLookSystem().MaxMessagesOnFirstRead = 77;
			Bootstrap.NewsLookSystem().KillFile.Add("kept@example.com", "", "", KillAction.MarkAsRead);
			// The settings are saved so the restart below reads them from disk.
			Bootstrap.SaveSystem();
			NNTPServer server = News.Server("saved");
			NewsGroup group = new NewsGroup("test.alpha") { IsSubscribed = true, LastMessageSequence = 42 };
			server.Groups.Add(group);
			server.Groups.Add(new NewsGroup("test.beta"));
			Bootstrap.Servers["saved"] = server;
			Bootstrap.SaveServers();
			Bootstrap.SaveServerGroups("saved");
			// HTML is set after the groups were saved, yet the loaded group has it, so AllowHtml
			// saves as well.
			server.AllowHtml(group, true);

			News.Restart();
			Assert.Equal(77, Bootstrap.NewsLookSystem().MaxMessagesOnFirstRead);
			Assert.Contains("<MaxMessagesOnFirstRead>77</MaxMessagesOnFirstRead>", Bootstrap.XmlSystem);
			Assert.Equal(KillAction.MarkAsRead, NLEntry.KillFile.ActionFor("kept@example.com", "x", "y"));
			NNTPServer loaded = Bootstrap.Server("saved");
			Assert.Equal(News.Port, loaded.Port);
			// Only the subscribed group comes back from the saved file.
			NewsGroup loadedGroup = (NewsGroup)loaded.Groups.Cast<NewsGroup>().Single();
			Assert.Equal(42, loadedGroup.LastMessageSequence);
			Assert.True(loadedGroup.PostHtml);
			Bootstrap.Servers.Remove("saved");
			// The server is removed and the list saved again so later tests do not load it.
			Bootstrap.SaveServers();
		}

		[Fact]
		public void DisabledProfilesAndTheLicenceCheck()
		{
			Bootstrap.NewsLookSystem().DisabledProfiles.Add(new DisabledProfile("Work", DateTime.Now));
			Bootstrap.CurrentProfile = "Work";
			// A profile listed as disabled disables only itself.
			Assert.True(Bootstrap.ProfileIsDisabled);
			Bootstrap.CurrentProfile = "Home";
			Assert.False(Bootstrap.ProfileIsDisabled);
			// An arbitrary key does not pass the licence check, and the system stays on the trial
			// licence.
			Assert.False(Bootstrap.Licence("ANY-KEY-1234"));
			Assert.False(Bootstrap.NewsLookSystem().FullLicence);
		}
	}
}
