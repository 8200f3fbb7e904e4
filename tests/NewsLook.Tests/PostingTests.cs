/*
 * Posts through the Outlook side of NewsLook: a New Post or Reply is opened on a group folder and
 * its Write event is raised. The result is then read back from the test news server with News.Find
 * and News.Article. Start turns preview off and immediate sending on, starts a Host and sets up a
 * server named posting with the group test.post. That group's folder becomes the explorer's
 * current folder, so new posts are addressed to it. Settings a test changes, such as HTML posting
 * or kill-file actions, are set back before it ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using evveno.NewsLook.Worker;
using Outlook = Microsoft.Office.Interop.Outlook;
using Xunit;

namespace NewsLook.Tests
{
	public class PostingTests
	{
		private static Host Start(out NNTPServer server)
		{
			// These flags are set before the host starts, so posts skip the preview and go to the
			// server as soon as they are written.
			Bootstrap.NewsLookSystem().PreviewMessages = false;
			Bootstrap.NewsLookSystem().SendImmediately = true;
			Host host = Host.Start();
			server = host.Server("posting", News.Port, "test.post");
			server.Organisation = "Test Org";
			// The signature begins with the dash-dash-space line, which the reply test later
			// expects in the reply body.
			server.Sig = "-- \r\nTester's sig";
			host.Explorer.CurrentFolder = host.Folder(server.FolderName + "\\test.post");
			return host;
		}

		private static Outlook.PostItem NewPost(Host host, string subject, string body)
		{
			host.Click("New Post");
			Outlook.PostItem post = (Outlook.PostItem)host.Outlook.Displayed;
			post.Subject = subject;
			// New Post opens with the signature already in the body, so the test's text is put in
			// front of it.
			post.Body = body + post.Body;
			return post;
		}

		[Fact]
		public void NewPostIsSentWithItsHeadersSignatureAndTrialFooter()
		{
			string subject = "New post " + Guid.NewGuid();
			using (Host host = Start(out NNTPServer server))
			{
				// Wrapping worked through: the first output line ends at reaches, 74 characters,
				// because adding " the" would make it 78.
				Outlook.PostItem post = NewPost(host, subject, "Hello newsgroup, this is a long line that NewsLook wraps before it reaches the server's readers");
				Assert.Equal("test.post", post.UserProperties["Newsgroups"].Value);
				Assert.Equal("posting", post.UserProperties["NNTPServer"].Value);
				Assert.Contains("Tester's sig", post.Body);
				string file = Path.Combine(Path.GetTempPath(), "posted.txt");
				File.WriteAllText(file, "Attached notes");
				// Attaching a file makes the article multipart/mixed, with the file under its name
				// and its bytes in base64.
				post.Attachments.Add(file);
				Assert.False(post.RaiseWrite());

				// Find reads the group back through NewsLook's own client and waits up to 20
				// seconds for the subject.
				NewsMessage sent = News.Find("test.post", subject);
				Assert.NotNull(sent);
				// The From line is built from the server's FullName and EMail.
				Assert.Equal("Tester <tester@example.com>", sent.From);
				Assert.Equal("test.post", sent.Newsgroups);
				Assert.Contains("Organisation: Test Org", sent.Header);
				Assert.Contains("X-Newsreader: evveno.NewsLook", sent.Header);
				Assert.Contains("\r\nDate: ", sent.Header);
				Assert.Contains("Hello newsgroup, this is a long line that NewsLook wraps before it reaches\r\nthe server's readers", sent.Text);
				Assert.Contains("Tester's sig", sent.Text);
				// A trial licence adds its footer to every post this test sends.
				Assert.Contains("Posted by NewsLook (Trial Licence)", sent.Text);
				Assert.Contains("Content-Type: multipart/mixed;", sent.Header);
				Assert.Contains("name=\"posted.txt\"", News.Article(sent.MessageId));
				Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Attached notes")), News.Article(sent.MessageId));
				// Pump waits until the sent post has been moved into Sent Items, and the NewsLook
				// outbox must no longer hold it.
				Assert.True(Host.Pump(() => host.Folder(@"\\Personal Folders\Sent Items").Items.Cast<Outlook.PostItem>().Any(p => p.Subject == subject)));
				Assert.DoesNotContain(host.Folder(@"\\Personal Folders\Outbox\NewsLookOutbox").Items.Cast<Outlook.PostItem>(), p => p.Subject == subject);
			}
		}

		[Fact]
		public void CancelInThePreviewSendsNothing()
		{
			string subject = "Previewed " + Guid.NewGuid();
			using (Host host = Start(out NNTPServer server))
			{
				// Preview is switched on after Start so this one post goes through the preview
				// form.
				Bootstrap.NewsLookSystem().PreviewMessages = true;
				string previewed = null;
				// The handler records the text shown in the preview and cancels. The server is
				// then searched for only three seconds, since nothing should arrive.
				host.OnForm = f =>
				{
					if (!(f is PostPreview))
						return false;
					previewed = Host.Field<TextBox>(f, "txtMessage").Text;
					f.DialogResult = DialogResult.Cancel;
					return true;
				};
				NewPost(host, subject, "Not for the server").RaiseWrite();
				Assert.Contains("Subject: " + subject, previewed);
				Assert.Null(News.Find("test.post", subject, 3));
			}
		}

		[Fact]
		public void HtmlGroupsPostMimeWithAnHtmlPart()
		{
			string subject = "Html post " + Guid.NewGuid();
			using (Host host = Start(out NNTPServer server))
			{
				// HTML posting is turned on for the group, and the finally block turns it off so
				// the other posting tests still send plain text.
				server.AllowHtml(server["test.post"], true);
				try
				{
					Outlook.PostItem post = NewPost(host, subject, "");
					Assert.Equal(Outlook.OlBodyFormat.olFormatHTML, post.BodyFormat);
					// For an HTML group the post opens in HTML format, with the signature at the
					// end of the HTML body.
					Assert.Contains("Tester's sig</p></BODY></HTML>", post.HTMLBody);
					post.HTMLBody = post.HTMLBody.Replace("<p><br><br></p>", "<p>Bold <b>words</b> Gr\u00fc\u00dfe</p>");
					post.RaiseWrite();
					NewsMessage sent = News.Find("test.post", subject);
					string article = News.Article(sent.MessageId);
					Assert.Contains("Content-Type: multipart/mixed;", article);
					Assert.Contains("Content-Type: text/html;", article);
					// In the text/html part, ü and ß are written as =FC and =DF, their ISO-8859-1
					// bytes in quoted-printable. Removing the soft breaks joins wrapped lines
					// before matching.
					Assert.Contains("Bold <b>words</b> Gr=FC=DFe", article.Replace("=\r\n", ""));
				Assert.DoesNotContain("References:", article);
				}
				finally
				{
					server.AllowHtml(server["test.post"], false);
				}
			}
		}

		[Fact]
		public void ReplyQuotesTheOriginalAndThreadsUnderIt()
		{
			string subject = "Reply root " + Guid.NewGuid();
			// Twenty-one made-up message IDs, numbered 10 to 30, form a long References chain for
			// the original.
			string[] thread = Enumerable.Range(10, 21).Select(n => "<reference-" + n + "-" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.invalid>").ToArray();
			string root = News.Post("test.post", subject, "First line of the original\nSecond line", "Followup-To: test.alpha\r\nReferences: " + string.Join(" ", thread) + "\r\n");
			// This host collects the group into Outlook and is closed. The next Start finds the
			// collected original there.
			using (Host first = Start(out NNTPServer collecting))
				first.Collect("All");
			using (Host host = Start(out NNTPServer server))   // Outlook started again on the same profile and its data file
			{
				server.TopPost = false;
				Outlook.PostItem original = host.Posts(server, "test.post").Single(p => p.Subject == subject);
				host.Explorer.Select(original);
				// Yes answers the question that comes with the Followup-To notice, and the reply
				// is still posted to test.post, as asserted below.
				host.Answer = DialogResult.Yes;
				host.Click("Reply");
				Outlook.PostItem reply = (Outlook.PostItem)host.Outlook.Displayed;
				// The reply opens with an attribution line carrying the original's sent time and
				// poster name, then quotes every line with a > prefix.
				Assert.StartsWith("On " + original.SentOn.ToString("dd MMM yyyy HH:mm") + ", Poster wrote:\r\n>\r\n>First line of the original\r\n>Second line", reply.Body);
				Assert.Contains("-- \r\nTester's sig", reply.Body);
				Assert.Contains(host.Messages, m => m.StartsWith("Followups are set to test.alpha"));
				reply.Body = "My answer\r\n" + reply.Body;
				reply.RaiseWrite();

				NewsMessage sent = News.Find("test.post", "RE: " + subject);
				Assert.NotNull(sent);
				Assert.Equal("test.post", sent.Newsgroups);
				Assert.Equal(thread[0], sent.References.First());   // a long thread keeps its first and latest references
				Assert.Equal(root, sent.References.Last());
				// The original carries 21 references plus its own ID, and the reply keeps between
				// 17 and 21 non-empty entries of them.
				Assert.InRange(sent.References.Count(r => r != ""), 17, 21);
				Assert.Contains(">First line of the original", sent.Text);

				Bootstrap.Servers.Remove("posting");   // a reply where no server is known still quotes the original
				Assert.StartsWith("\r\n>\r\n>First line of the original", MessagePoster.FormatReplyBody(original, null, null));
			}
		}

		[Fact]
		public void ThePostsActionsDecodeRot13AddAContactAndAddToTheKillFile()
		{
			string subject = "Actions " + Guid.NewGuid();
			// The body is posted ROT13-encoded so the Rot13 action has something to decode.
			News.Post("test.post", subject, Rot13.Apply("Secret spoiler"));
			using (Host host = Start(out NNTPServer server))
			{
				host.Collect("All");
				Outlook.PostItem post = host.Posts(server, "test.post").Single(p => p.Subject == subject);
				host.Explorer.Select(post);

				post.Actions["Rot13"].Execute();
				Assert.Contains("Secret spoiler", Host.Field<TextBox>(host.OpenForm<Rot13Tool>(), "txtText").Text);

				post.Actions["Add Contact"].Execute();
				Outlook.ContactItem contact = (Outlook.ContactItem)host.Outlook.Displayed;
				// Add Contact splits the From header into the display name and the address.
				Assert.Equal("Poster", contact.FullName);
				Assert.Equal("poster@example.com", contact.Email1Address);

				// The kill-file dialog is answered by choosing the conversation option and the
				// low-importance action, then clicking Add.
				host.OnForm = f =>
				{
					AddToKillFile kill = f as AddToKillFile;
					if (kill == null)
						return false;
					Host.Field<RadioButton>(kill, "rdoConversation").Checked = true;
					Host.Field<ComboBox>(kill, "cboAction").SelectedItem = KillAction.SetImportanceLow;
					Host.Field<Button>(kill, "cmdAdd").PerformClick();
					return true;
				};
				post.Actions["Kill File"].Execute();
				// Pump waits until the conversation entry is in the kill file for this server and
				// group.
				Assert.True(Host.Pump(() => NLEntry.KillFile.ActionFor(KillType.Conversation, subject, "posting", "test.post") == KillAction.SetImportanceLow));
				// The added actions are cleared so later tests do not match them.
				NLEntry.KillFile.OtherActions = new KilledPoster[0];

				post.Actions["Help"].Execute();
				Assert.Contains(host.Messages, m => m.StartsWith("The help file could not be found"));
			}
		}
	}
}
