// Stand-in for the evveno web services (see Program.cs): the operations NewsLook's client proxies call.
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;

namespace SoapServer
{
	/// <summary>One NNTP conversation with a news server</summary>
	public sealed class Nntp : IDisposable
	{
		private readonly TcpClient client;
		private readonly NetworkStream stream;
		public readonly string Greeting;

		public Nntp(string host, int port)
		{
			client = new TcpClient(host, port);
			stream = client.GetStream();
			Greeting = ReadLine();
		}

		public string Command(string command)
		{
			byte[] data = Encoding.UTF8.GetBytes(command + "\r\n");
			stream.Write(data, 0, data.Length);
			return ReadLine();
		}

		/// <summary>Logs on when a user name is given; answers the reply that ended the logon</summary>
		public string Logon(string user, string password)
		{
			if (string.IsNullOrEmpty(user))
				return Greeting;
			string reply = Command("AUTHINFO USER " + user);
			return reply.StartsWith("381") ? Command("AUTHINFO PASS " + password) : reply;
		}

		/// <summary>The lines of a multi-line answer up to and with the closing dot, as bytes</summary>
		public byte[] ReadBlock()
		{
			MemoryStream block = new MemoryStream();
			while (true)
			{
				byte[] line = ReadRawLine();
				block.Write(line, 0, line.Length);
				if (line.Length == 3 && line[0] == '.')
					return block.ToArray();
			}
		}

		/// <summary>Sends an article (dot-stuffed, CR LF lines) and the closing dot; answers the server's reply</summary>
		public string SendArticle(string article)
		{
			string text = article.Replace("\r\n", "\n").Replace("\n", "\r\n");
			if (!text.EndsWith("\r\n.\r\n"))
				text = text.TrimEnd('\r', '\n') + "\r\n.\r\n";
			byte[] data = Encoding.UTF8.GetBytes(text);
			stream.Write(data, 0, data.Length);
			return ReadLine();
		}

		private byte[] ReadRawLine()
		{
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				line.WriteByte((byte)b);
				if (b == '\n')
					break;
			}
			return line.ToArray();
		}

		private string ReadLine()
		{
			return Encoding.UTF8.GetString(ReadRawLine()).TrimEnd('\r', '\n');
		}

		public void Dispose()
		{
			try
			{
				Command("QUIT");
			}
			catch
			{
			}
			client.Dispose();
		}
	}

	/// <summary>NewsLook Groups: a news server over SOAP, the one the settings name; the licence key passed is used for nothing</summary>
	[ServiceContract(Namespace = "http://tempuri.org/")]
	public class NewsLookNews
	{
		private readonly string host;
		private readonly int port;

		public NewsLookNews(IConfiguration configuration)
		{
			host = configuration["NntpHost"] ?? "127.0.0.1";
			port = int.Parse(configuration["NntpPort"] ?? "119");
		}

		private Nntp Open()
		{
			return new Nntp(host, port);
		}

		[OperationContract(Action = "http://tempuri.org/TestConnection")]
		public string TestConnection(string licence)
		{
			using (Nntp nntp = Open())
				return nntp.Greeting;
		}

		/// <summary>The LIST answer: its status line, "name last first flag" lines and the closing dot</summary>
		[OperationContract(Action = "http://tempuri.org/List")]
		public string List(string licence)
		{
			using (Nntp nntp = Open())
			{
				string status = nntp.Command("LIST");
				return status + "\r\n" + (status.StartsWith("215") ? Encoding.UTF8.GetString(nntp.ReadBlock()) : "");
			}
		}

		[OperationContract(Action = "http://tempuri.org/Group")]
		public string Group(string licence, string group)
		{
			using (Nntp nntp = Open())
				return nntp.Command("GROUP " + group);
		}

		[OperationContract(Action = "http://tempuri.org/Article")]
		public string Article(string licence, string group, long article)
		{
			using (Nntp nntp = Open())
			{
				string selected = nntp.Command("GROUP " + group);
				if (!selected.StartsWith("211"))
					return selected;
				string status = nntp.Command("ARTICLE " + article);
				return status + "\r\n" + (status.StartsWith("220") ? Encoding.UTF8.GetString(nntp.ReadBlock()) : "");
			}
		}

		[OperationContract(Action = "http://tempuri.org/Post")]
		public string Post(string licence, string article)
		{
			using (Nntp nntp = Open())
			{
				string reply = nntp.Command("POST");
				return reply.StartsWith("340") ? nntp.SendArticle(article) : reply;
			}
		}
	}

	/// <summary>
	/// The evveno relay: relays to the news server each call names, logging on with the user name and password packed into
	/// the auth data (two-digit lengths: licence, user name, password as NewsLook stores it); the licence grants nothing
	/// </summary>
	[ServiceContract(Namespace = "http://tempuri.org/")]
	public class ExternalNews
	{
		private static Nntp Open(string authdata, string server, int port)
		{
			string key = Encoding.UTF8.GetString(Convert.FromBase64String(authdata));
			List<string> parts = new List<string>();
			for (int at = 0; at + 2 <= key.Length; )
			{
				int length = int.Parse(key.Substring(at, 2));
				parts.Add(key.Substring(at + 2, length));
				at += 2 + length;
			}
			Nntp nntp = new Nntp(server, port);
			if (parts.Count > 1)
			{
				string reply = nntp.Logon(parts[1], parts.Count > 2 ? Rot13(parts[2]) : "");
				if (!reply.StartsWith("281"))
				{
					nntp.Dispose();
					throw new InvalidOperationException(reply);
				}
			}
			return nntp;
		}

		private static string Rot13(string text)
		{
			return new string(text.Select(c => char.IsLetter(c) ? (char)((char.ToLower(c) - 'a' + 13) % 26 + (char.IsUpper(c) ? 'A' : 'a')) : c).ToArray());
		}

		[OperationContract(Action = "http://tempuri.org/TestConnection")]
		public string TestConnection(string authdata, string server, int port)
		{
			using (Nntp nntp = Open(authdata, server, port))
				return nntp.Greeting;
		}

		/// <summary>The LIST answer with tab-separated "name last first flag" lines</summary>
		[OperationContract(Action = "http://tempuri.org/List")]
		public string List(string authdata, string server, int port)
		{
			using (Nntp nntp = Open(authdata, server, port))
			{
				string status = nntp.Command("LIST");
				return status + "\r\n" + (status.StartsWith("215") ? Encoding.UTF8.GetString(nntp.ReadBlock()).Replace(' ', '\t') : "");
			}
		}

		[OperationContract(Action = "http://tempuri.org/Group")]
		public string Group(string authdata, string server, int port, string group)
		{
			using (Nntp nntp = Open(authdata, server, port))
				return nntp.Command("GROUP " + group);
		}

		/// <summary>The ARTICLE answer as bytes, the article's own charset untouched; nothing when the server has no such article</summary>
		[OperationContract(Action = "http://tempuri.org/Article")]
		public byte[] Article(string authdata, string server, int port, string group, int article)
		{
			using (Nntp nntp = Open(authdata, server, port))
			{
				if (!nntp.Command("GROUP " + group).StartsWith("211"))
					return null;
				string status = nntp.Command("ARTICLE " + article);
				if (!status.StartsWith("220"))
					return null;
				return Encoding.UTF8.GetBytes(status + "\r\n").Concat(nntp.ReadBlock()).ToArray();
			}
		}
	}

	/// <summary>The version service: the newest NewsLook version its settings name</summary>
	[ServiceContract(Namespace = "http://tempuri.org/")]
	public class NewsLookVersion
	{
		private readonly string latest;

		public NewsLookVersion(IConfiguration configuration)
		{
			latest = configuration["LatestVersion"] ?? "2.0.0.0";
		}

		[OperationContract(Action = "http://tempuri.org/LatestVersion")]
		public string LatestVersion()
		{
			return latest;
		}
	}
}
