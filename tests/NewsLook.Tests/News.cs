using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using evveno.NewsLook.Worker;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NewsLook.Tests
{
	/// <summary>
	/// The local INN server tests/inn.sh starts, and a raw NNTP client that puts test articles on it
	/// </summary>
	public static class News
	{
		public const int Port = 11119, AuthPort = 11120, SslPort = 11563;

		public static NNTPServer Server(string name, int port = Port)
		{
			NNTPServer server = new NNTPServer();
			server.ServerName = name;
			server.ServerUrl = "127.0.0.1";
			server.Port = port;
			server.UserName = "";
			server.PassWord = "";
			server.EMail = "tester@example.com";
			server.FullName = "Tester";
			server.FolderName = @"\\Personal Folders\News\" + name;
			return server;
		}

		/// <summary>Posts a raw article (headers, blank line, body); a Message-ID is added when missing. Returns the Message-ID.</summary>
		public static string Post(string group, string subject, string body, string extraHeaders = "", Encoding encoding = null)
		{
			string id = "<" + Guid.NewGuid().ToString("N") + "@test.invalid>";
			// A caller-given Message-ID is kept as it is and Post then returns null, not that id.
			if (extraHeaders.IndexOf("Message-ID:", StringComparison.OrdinalIgnoreCase) >= 0)
				id = null;
			// A From header is added unless extraHeaders starts with one.
			string article = (extraHeaders.StartsWith("From:") ? "" : "From: Poster <poster@example.com>\r\n") + "Newsgroups: " + group + "\r\nSubject: " + subject + "\r\n"
				+ (id != null ? "Message-ID: " + id + "\r\n" : "") + extraHeaders + "\r\n" + body.Replace("\r\n", "\n").Replace("\n", "\r\n");
			using (TcpClient client = new TcpClient("127.0.0.1", Port))
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				// Skips the server's greeting line.
				reader.ReadLine();
				Send(stream, "POST\r\n");
				Expect(reader, "340");
				// The ".\r\n" line ends the article. UTF-8 is used unless another encoding is
				// passed, for tests of other charsets.
				byte[] data = (encoding ?? Encoding.UTF8).GetBytes(article + "\r\n.\r\n");
				stream.Write(data, 0, data.Length);
				Expect(reader, "240");
				Send(stream, "QUIT\r\n");
			}
			return id;
		}

		/// <summary>The article with this Message-ID as the server holds it, or null</summary>
		public static string Article(string messageId)
		{
			using (TcpClient client = new TcpClient("127.0.0.1", Port))
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.UTF8);
				reader.ReadLine();
				Send(stream, "ARTICLE " + messageId + "\r\n");
				if (!reader.ReadLine().StartsWith("220"))
					return null;
				StringBuilder text = new StringBuilder();
				for (string line = reader.ReadLine(); line != "."; line = reader.ReadLine())
					text.Append(line + "\r\n");
				return text.ToString();
			}
		}

		/// <summary>The article with this subject in the group, read back through NewsLook's own NNTP client, waiting for it up to the time given</summary>
		public static NewsMessage Find(string group, string subject, int seconds = 20)
		{
			NewsMessage found = null;
			// Collects again until the article is found or the time runs out, since a new post may
			// not be listed at once.
			NewsLook.Tests.Host.Pump(() => (found = new NNTPWorker(Server("finder")).CollectLastXMessages(new NewsGroup(group), 0).Values
				.Cast<NewsMessage>().FirstOrDefault(m => m.Subject == subject)) != null, seconds);
			return found;
		}

		/// <summary>Forgets the settings and servers loaded so far, as a new start of NewsLook does</summary>
		public static void Restart()
		{
			foreach (string name in new[] { "system", "servers" })
				typeof(Bootstrap).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}

		private static void Send(NetworkStream stream, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			stream.Write(data, 0, data.Length);
		}

		private static void Expect(StreamReader reader, string code)
		{
			string line = reader.ReadLine();
			// The server's answer line becomes the exception message.
			if (!line.StartsWith(code))
				throw new IOException(line);
		}
	}
}
