/*
 * Talks to an NNTP news server over a plain or TLS socket to post articles, list all groups,
 * download recent articles from one group and test a login. Post, FullGroupList and
 * CollectLastXMessages call Login when not logged in, which connects, checks the greeting and
 * authenticates; these three and TestLogin all end by calling Close, so each call works on a fresh
 * connection. Commands go out through SendCommand, ReadReply takes one receive and fills reply,
 * restOfReply and rawReply, and ReadMessageRaw keeps reading until the multi-line terminator
 * arrives. The isSsl flag picks secureSocket or clientSocket for every send and receive, and
 * Cleanup clears loggedIn so the next operation reconnects.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using Org.Mentalis.Security.Ssl;
using Org.Mentalis.Security.Certificates ;

namespace evveno.NewsLook.Worker
{
	/// <summary>
	/// Summary description for NNTPWorker.
	/// </summary>
	public class NNTPWorker:IDisposable
	{
		/// <summary>
		/// Connection settings are copied from the NNTPServer at construction; the public
		/// properties can change them before the next Login.
		/// </summary>
		string remoteHost;
		string remoteUser;
		string remotePassword;
		int remotePort;
		/// <summary>
		/// Byte count of the most recent Receive, shared by ReadLine and ReadMessageRaw.
		/// </summary>
		int numberOfBytes;
		/// <summary>
		/// Only one of clientSocket and secureSocket is used, chosen by isSsl; Cleanup sets both
		/// back to null.
		/// </summary>
		Socket clientSocket;
		SecureSocket secureSocket;
		bool loggedIn;
		/// <summary>
		/// The first line of the last receive, up to but not including the first '\n', so it keeps
		/// a trailing '\r'; it becomes the exception text whenever a reply code is not the expected
		/// one.
		/// </summary>
		string reply;
		int bufferSize;
		Encoding encoding;
		NNTPServer server;
		bool isSsl;
		/// <summary>
		/// Text after the first newline of that same receive; ReadMessageRaw checks it to see
		/// whether a multi-line reply already arrived complete.
		/// </summary>
		string restOfReply;
		/// <summary>
		/// Exact bytes of that receive, status line included; ReadMessageRaw copies them to the
		/// start of its stream.
		/// </summary>
		byte[] rawReply;

		public NNTPWorker(NNTPServer server)
		{
			this.server = server;
			remoteHost = server.ServerUrl;
			remoteUser = server.UserName;
			remotePassword = server.PassWord;
			remotePort = server.Port;
			isSsl = server.IsSsl;
			loggedIn = false;
			// Size of each receive buffer in ReadLine and ReadMessageRaw.
			bufferSize = 8192;
			// Decodes replies and encodes posted articles; SendCommand always encodes commands as
			// UTF-8 regardless of this field.
			encoding = Encoding.UTF8;
		}

		public int BufferSize
		{
			get
			{
				return bufferSize;
			}
			set
			{
				if (value <= 0) throw new Exception("A BufferSize <= 0 is silly");
				bufferSize = value;
			}
		}

		public string RemoteHost
		{
			get
			{
				return remoteHost;
			}
			set
			{
				remoteHost = value;
			}
		}
		public int RemotePort
		{
			get
			{
				return remotePort;
			}
			set
			{
				remotePort = value;
			}
		}
		public string RemoteUser
		{
			get
			{
				return remoteUser;
			}
			set
			{
				remoteUser = value;
			}
		}
		public string RemotePassword
		{
			get
			{
				return remotePassword;
			}
			set
			{
				remotePassword = value;
			}
		}

		/// <summary>
		/// Sends QUIT when a socket exists and ignores any failure, since the connection may
		/// already be broken; the QUIT reply is not read. Cleanup runs in every case.
		/// </summary>
		public void Close()
		{
			try
			{
				if (clientSocket != null || secureSocket != null)
				{
					try 
					{
						SendCommand("QUIT");
					}
					catch{}
				}
			}
			finally
			{
				Cleanup();
			}
		}

		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// The server must answer 340 before the article is sent and 240 after it; any other code
		/// throws an IOException carrying the server's line. The connection is closed whether or
		/// not posting succeeds.
		/// </summary>
		public void Post(NewsMessage message)
		{
			try
			{
				if (!loggedIn) Login();
				SendCommand("post");
				int rep = ReadReply();
				if ((rep != 340))
					throw new IOException(reply);

				// A line holding only a dot ends the article in NNTP, so the text is followed by
				// CRLF, dot, CRLF.
				string body = message.CompleteText + "\r\n.\r\n";			
				byte[] content = encoding.GetBytes(body);
				if (isSsl)
					secureSocket.Send(content, 0, content.Length, SocketFlags.None);
				else
					clientSocket.Send(content, 0, content.Length, SocketFlags.None);
				rep = ReadReply();
				if ((rep != 240))
					throw new IOException(reply);
			}
			finally
			{
				Close();
			}
		}

		public void FullGroupList(NNTPServer server)
		{
			try
			{
				if (!loggedIn) Login();
				string command = "list";
				// The stream starts with the 215 status line followed by the list; it is null when
				// the code is not 215.
				MemoryStream stream = ReadMessageRaw(command,215);
				if (stream == null)
					throw new IOException(reply);
				byte[] bigBuffer = new byte[stream.Length];
				stream.Position = 0;
				stream.Read(bigBuffer,0,bigBuffer.Length);
				string replyText = encoding.GetString(bigBuffer, 0,bigBuffer.Length);
				string cleanUp = replyText.Replace("\r","");
				string[] groups = cleanUp.Split('\n');
				// Example: the text "215 x\n a 10 1 y\n b 5 1 n\n.\n" splits into five entries
				// with upper bound 4, so i runs from 1 to 2. This skips the status line at index
				// 0, the "." line and the trailing empty entry.
				for (int i = 1; i < groups.GetUpperBound(0) - 1; i++)
				{
					string groupDetail = groups[i];
					// Each line reads "name last first flag"; a missing or non-numeric field
					// leaves that NewsGroup property at its default because of the empty catches.
					string[] details = groupDetail.Split(new char[]{' '});
					NewsGroup grp = new NewsGroup();
					grp.Name = details[0];
					try
					{
						grp.Last = Convert.ToInt64(details[1]);
					}
					catch{}
					try
					{
						grp.First = Convert.ToInt64(details[2]);
					}
					catch{}
					try
					{
						// The flag is true only for exactly "y".
						grp.Flag = details[3] == "y";
					}
					catch{}
					server.AddGroupName(grp);
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			finally
			{
				Close();
			}
			// Logged only when no exception leaves the try block.
			Logger.Log("FullGroupList done",LoggerType.NNTPComms);
		}

		/// <summary>
		/// returns a list of news messages - typically the last 100ish
		/// </summary>
		/// <param name="group">a group on this server to get the details from</param>
		/// <param name="numberOfMessages">the number of messages to read, zero for all</param>
		public Hashtable CollectLastXMessages(
			NewsGroup group,
			int numberOfMessages)
		{
			// Keyed by Message-ID, so an article seen twice is added once.
			Hashtable table = new Hashtable();
			int numItems = 0;
			int readCount = 0;
			// The start line logs the message "Starting" with a count of 0; the finally block logs
			// "OK" with the number of articles added.
			LogCollection(group,readCount, new Exception("Starting"));
			try
			{
				if (!loggedIn) Login();
				// Taken before any download, so LastCollected records when this collection began.
				DateTime start = DateTime.Now;
				Logger.Log("NNTPWorker","group " + group.Name,LoggerType.CollectionDetails);
				SendCommand("group " + group.Name);
				System.Threading.Thread.Sleep(10);
				int rep =ReadReply();
				if (rep != 211)
				{
					Exception e2 = new Exception(remoteHost + ":" + remotePort
						+ ": group " + group.Name + " got the reply " + reply);
					Logger.Log("NNTPWorker " + group.Name,e2,LoggerType.Exceptions);
					return table;
				}
				// A 211 reply reads "211 count first last name": parts[2] is the lowest article
				// number and parts[3] the highest. A parse failure is logged and rethrown.
				string[] parts = reply.Split(new char[]{' '});
				long hi = 0;
				long lo = 0;
				try
				{
					hi= Convert.ToInt64(parts[3]);
					lo= Convert.ToInt64(parts[2]);
				}
				catch (Exception e)
				{
					Logger.Log("Getting hi/lo messages for  " + group.Name + " from " + reply,e,LoggerType.Exceptions);
					throw;
				}
				Logger.Log("NNTPWorker  " + group.Name + " lo/hi received: "
					,lo.ToString() + "/" + hi.ToString(),LoggerType.CollectionDetails);
				// Example: LastMessageSequence 150, server range 100–300, numberOfMessages 100. lo
				// first becomes 151, then newLo = 300-100+1 = 201 is larger, so articles 201 to
				// 300 are fetched.
				if (lo <= group.LastMessageSequence)
					lo = group.LastMessageSequence + 1;
				if (numberOfMessages != 0)
				{
					long newLo = hi-numberOfMessages+1;
					if (newLo > lo) 
						lo = newLo;
				}
				System.Threading.Thread.Sleep(10);
				Logger.Log("NNTPWorker processing list  " + group.Name, lo.ToString() + "/" + hi.ToString(),LoggerType.CollectionDetails);
				for (long l = lo; l <= hi; l++)
				{
					Logger.Log("NNTPWorker " + group.Name, "article " + l.ToString(),LoggerType.CollectionDetails);
					// A null Message-ID below calls Close, which clears loggedIn. The next article
					// then reconnects and reselects the group, because article numbers only apply
					// to a selected group.
					if (!loggedIn)
					{
						Login();
						Logger.Log("NNTPWorker" , "group " + group.Name,LoggerType.CollectionDetails);
						SendCommand("group " + group.Name);
						System.Threading.Thread.Sleep(10);
						rep =ReadReply();
						if (rep != 211)
						{
							Exception e2 = new Exception(remoteHost + ":" + remotePort
								+ ": group " + group.Name + " got the reply " + reply);
							Logger.Log("NNTPWorker " + group.Name,e2,LoggerType.Exceptions);
							return table;
						}
					}
					string command = "article " + l.ToString();
					// A reply other than 220, such as a missing article, gives null and that
					// number is skipped.
					MemoryStream stream = ReadMessageRaw(command,220);
					if (stream != null)
					{
						byte[] bigBuffer = new byte[stream.Length];
						stream.Position = 0;
						stream.Read(bigBuffer,0,bigBuffer.Length);
						string message = encoding.GetString(bigBuffer, 0,bigBuffer.Length);
						// The text begins with the "220" status line. Dropping the last three
						// characters removes the ".\r\n" of the terminator and keeps the final
						// CRLF of the article.
						NewsMessage m = new NewsMessage(message.Substring(0,message.Length-3),server, group);
						System.Threading.Thread.Sleep(10);
						// When the article names a charset whose encoding differs from the
						// default, the same bytes are decoded again with it and the message is
						// rebuilt.
						if (m.CharsetName != "")
						{
							Encoding charsetEncoding = CodePage.EncodingForCharset(m.CharsetName);
							if (charsetEncoding != null && charsetEncoding != encoding)
							{
								System.Threading.Thread.Sleep(10);
								message = charsetEncoding.GetString(bigBuffer, 0,bigBuffer.Length);
								m = new NewsMessage(message.Substring(0,message.Length-3),server, group);
							}
						}
						if (m.MessageId != null)
						{
							if (!table.Contains(m.MessageId))
							{
								// ServerId keeps the article number on the server for this group.
								m.ServerId = l;
								table.Add(m.MessageId, m);
								numItems++;
							}
						}
						else
						{
							Logger.Log("NNTPWorker  " + group.Name + ": null messageId", group.Name + " article " + l.ToString(),LoggerType.Exceptions);
							try
							{
								Close();
							}
							catch (Exception e)
							{
								Logger.Log("NNTPWorker " + group.Name + ": null messageId closing", e, LoggerType.Exceptions);
							}
						}
					}
				}
				// Reached only when the loop finishes, so the next call starts after hi.
				group.LastCollected = start;
				group.LastMessageSequence = hi;
				Logger.Log("NNTPWorker " + group.Name, "group collected",LoggerType.CollectionDetails);
			}
			catch (System.Threading.ThreadInterruptedException)
			{
				Logger.Log("NNTPWorker " + group.Name, "Thread Interrupted",LoggerType.CollectionDetails);
				throw;
			}
			catch (Exception e)
			{
				Logger.Log("NNTPWorker  " + group.Name + " Collect Messages",e,LoggerType.Exceptions);
				throw;
			}
			finally
			{
				Close();
				LogCollection(group,numItems,null);
			}
			Logger.Log("NNTPWorker " + group.Name, table.Count.ToString() + " messages returned",LoggerType.CollectionDetails);
			return table;
		}


		/// <summary>
		/// Sends a command and returns its whole multi-line response, status line included, in a
		/// MemoryStream. It returns null when the status code differs from OKResponse.
		/// </summary>
		MemoryStream ReadMessageRaw(string command, int OKResponse)
		{
			SendCommand(command);
			System.Threading.Thread.Sleep(10);
			MemoryStream stream = new MemoryStream();
			int rep =ReadReply();
			stream.Write(rawReply,0,rawReply.Length);
			int totalRead = rawReply.Length;
			Logger.Log("NNTPWorker.ReadMessageRaw command",command + " Length " + totalRead.ToString(),LoggerType.NNTPComms);
			if (rep == OKResponse)
			{
				bool isDone = false;
				// The first receive may already hold the whole response; if so, no further reads
				// are made.
				if (restOfReply.Length >= 5)
				{
					if (restOfReply.LastIndexOf("\r\n.\r\n") == restOfReply.Length - 5)
						isDone = true;
				}
				while (true)
				{
					Logger.Log("NNTPWorker.ReadMessageRaw","Main Loop",LoggerType.NNTPComms);
					System.Threading.Thread.Sleep(10);
					byte[] tmp = new byte[bufferSize];
					if (!isDone)
					{
						int count = 0;
						// Waits up to 10 × 500 ms = 5 s for more data. On timeout it returns the
						// stream read so far rather than null.
						while (DataAvailable() == 0)
						{
							System.Threading.Thread.Sleep(500);
							count ++;
							if (count >= 10)
							{
								Logger.Log("NNTPWorker command " + command + " went to sleep",LoggerType.Exceptions);
								return stream;
							}
							
						}
						Logger.Log("NNTPWorker","About to read, available " + DataAvailable().ToString(),LoggerType.NNTPComms);
						if (isSsl)
							numberOfBytes = secureSocket.Receive(tmp);
						else
							numberOfBytes = clientSocket.Receive(tmp, bufferSize, SocketFlags.None);
						Logger.Log("NNTPWorker","Read " + numberOfBytes.ToString(),LoggerType.NNTPComms);
						if (numberOfBytes > 0)
						{
							stream.Write(tmp,0,numberOfBytes);
							totalRead += numberOfBytes;
							// Only the last five bytes of the whole stream are decoded, so a
							// terminator split across two receives is still found.
							string s = encoding.GetString(stream.GetBuffer(), (int)Math.Max(0, stream.Length - 5), (int)Math.Min(5, stream.Length)); // the end may come split over two reads
							if (s.Length >= 5)
							{
								if (s.LastIndexOf("\r\n.\r\n") == s.Length - 5)
									isDone = true;
							}
						}
					}
					Logger.Log("NNTPWorker.ReadMessageRaw","isDone: "
						+ isDone.ToString()
						+ " available " + DataAvailable().ToString(),LoggerType.NNTPComms);
					// The loop ends only when the terminator is seen or the wait above times out.
					if (isDone)
						break;
				}
			}
			else
				stream = null;

			return stream;
		}

		/// <summary>
		/// Writes one tab-separated line: time, group name, "OK" or the exception message, and the
		/// count.
		/// </summary>
		private void LogCollection(NewsGroup group,int readCount,Exception exc)
		{
			string line = String.Concat(
				new String[]{ System.DateTime.Now.ToString("dd MMM yyyy HH:mm:ss"),
				"\t", group.Name , "\t",
				(exc ==  null ? "OK\t" : exc.Message + "\t"), readCount.ToString(),"\r\n"});
			Logger.Log(line,LoggerType.NNTPComms);
		}

		/// <summary>
		/// Returns a report of the server's replies to the connect, username and password steps,
		/// without throwing on a bad code. Resolve or socket-creation errors become an
		/// InvalidOperationException. The connection is always closed at the end, so loggedIn ends
		/// false.
		/// </summary>
		public string TestLogin()
		{			
			string res = "";
			IPEndPoint endPoint = null;
			try
			{
				if (isSsl)
				{
					secureSocket = OpenSecureSocket();
				}
				else
					clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				// Dns.Resolve may return several addresses; only the first is tried.
				IPAddress remoteAddress = Dns.Resolve(remoteHost).AddressList[0];
				endPoint = new IPEndPoint(remoteAddress, remotePort);
			}
			catch (Exception e)
			{
				Close();
				throw new InvalidOperationException("Error opening the socket - is the url correct?\r\n"
					+ e.Message);
			}
			try
			{
				if (isSsl)
					secureSocket.Connect( endPoint );
				else
					clientSocket.Connect(endPoint);
				int rep =ReadReply();
				res = "Connection returned:\r\n" + reply;
				if (rep == 200 || rep == 201)
				{
					// Only a non-empty username starts authentication here. The password is sent
					// only after a 381 reply and only when it is non-empty.
					if (remoteUser != "")
					{
						SendCommand("authinfo user " + remoteUser);
						rep = ReadReply();
						if (rep != 381)
							res += "\r\nSet Username returned:\r\n" + reply;
						else 
							if (remotePassword != "")
							{
								// Rot13 is applied to the stored password before it is sent, as
								// Login also does.
								SendCommand("authinfo pass " + Rot13.Apply(remotePassword));
								rep =ReadReply();
								res += "\r\nSet Password returned:\r\n" + reply;
							}
					}
				}
				loggedIn = true;
			}
			finally
			{
				try
				{
					Close();
				}
				catch
				{
				}
			}
			return res;
		}

		/// <summary>
		/// Connects, requires a 200 or 201 greeting and, when a username or password is set,
		/// requires 381 after the username and 281 after the password. Any failure frees the
		/// sockets and throws.
		/// </summary>
		internal bool Login()
		{
			bool retVal = false;
			try
			{
				IPAddress remoteAddress = Dns.Resolve(remoteHost).AddressList[0];
				IPEndPoint endPoint = new IPEndPoint(remoteAddress, remotePort);
				if (isSsl)
				{
					secureSocket = OpenSecureSocket();
					secureSocket.Connect( endPoint );
				}
				else
				{
					clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					clientSocket.Connect(endPoint);
				}
				int rep =0;
				try
				{
					rep =ReadReply();
					if (rep == 200 || rep == 201)
					{
						retVal = true;
					}
					else
					{
						Close();
						throw new IOException(reply);
					}
				}
				catch (Exception e)
				{
					Logger.Log("NNTPWorker Login, retVal = " + retVal.ToString(),e,LoggerType.Exceptions);
					throw;
				}
				if (remoteUser != "" || remotePassword != "")
				{
					SendCommand("authinfo user " + remoteUser);
					rep = ReadReply();
					if (rep != 381)
					{
						Cleanup();
						throw new IOException(reply);
					}
					SendCommand("authinfo pass " + Rot13.Apply(remotePassword));
					rep =ReadReply();
					if (rep != 281)
					{
						Cleanup();
						throw new IOException(reply);
					}
				}
				loggedIn = true;
			}
			catch (TypeInitializationException tie)
			{
				Logger.Log("NNTPWorker login",tie,LoggerType.Exceptions);
				Cleanup();
				throw new Exception("A Type initialisation exception was thrown on login\r\n" +
					"This may be related to Microsoft KB815209 at http://support.microsoft.com/default.aspx?scid=kb;en-us;815209");
			}
			catch (Exception e)
			{
				Logger.Log("NNTPWorker login",e,LoggerType.Exceptions);
				Cleanup();
				throw;
			}
			return retVal;
		}

		// Reads a line from the server and sets reply to it.
		// Returns the NNTP response code (the first three characters of the line)
		// as an integer, or 0 if it cannot be read.
		private int ReadReply()
		{
			// ReadLine makes one receive, so the code is taken from whatever that receive began
			// with.
			reply = ReadLine();
			try 
			{
				// The response code is the first 3 characters of the response
				if (reply.Length >= 3) return Convert.ToInt32(reply.Substring(0, 3));
				Logger.Log("NNTPWorker ReadReply only got " + reply, LoggerType.NNTPComms);
			} 
			catch (Exception e) 
			{
				Logger.Log("NNTPWorker.ReadReply:" + e,LoggerType.NNTPComms);
			} 
			return 0;
		}

		/// <summary>
		/// Can be called repeatedly: errors while closing are ignored, and the fields are reset in
		/// finally.
		/// </summary>
		public void Cleanup()
		{
			try
			{
				if (clientSocket != null)
					clientSocket.Close();
				if (secureSocket != null)
					secureSocket.Close();
			}
			catch{}
			finally
			{
				loggedIn = false;
				clientSocket = null;
				secureSocket = null;
			}
		}

		/// <summary>
		/// Makes exactly one Receive of up to bufferSize bytes and returns the text before the
		/// first '\n'.
		/// </summary>
		private string ReadLine()
		{
			byte[] tmp = new byte[bufferSize];
			string val = "";
			restOfReply = "";
			if (isSsl)
				numberOfBytes = secureSocket.Receive(tmp, tmp.Length, SocketFlags.None);
			else
				numberOfBytes = clientSocket.Receive(tmp, tmp.Length, SocketFlags.None);
			val += encoding.GetString(tmp, 0, numberOfBytes);
			rawReply = new byte[numberOfBytes];
			for(int i = 0; i < numberOfBytes; i++)
				rawReply[i] = tmp[i];
			// With no '\n', IndexOf gives -1 and restOfReply becomes the whole received text.
			if (val.Length > val.IndexOf("\n"))
				restOfReply = val.Substring(val.IndexOf("\n") + 1);
			Logger.Log("NNTPWorker got " + numberOfBytes.ToString() + " bytes",LoggerType.NNTPComms);
			return val.Split('\n')[0];
		}

		/// <summary>
		/// Appends CRLF, sends, then pauses 10 ms. Any send error becomes an IOException naming the
		/// command.
		/// </summary>
		private void SendCommand(string command)
		{
			Logger.Log("NNTPWorker sending command " + command,LoggerType.NNTPComms);
			byte[] cmdBytes = null;
			try
			{
				cmdBytes = Encoding.UTF8.GetBytes(command + "\r\n");
				if (isSsl)
					secureSocket.Send(cmdBytes, cmdBytes.Length, SocketFlags.None);
				else
					clientSocket.Send(cmdBytes, cmdBytes.Length, SocketFlags.None);
				System.Threading.Thread.Sleep(10);
			}
			catch (Exception e)
			{
				Logger.Log("NNTPWorker command errored: ",e,LoggerType.Exceptions);
				throw new IOException("Error on " + command + "\r\n" + e.Message, e); 
			}
		}

		/// <summary>
		/// Number of received bytes waiting in the socket that have not been read yet.
		/// </summary>
		private int DataAvailable()
		{
			int avail = 0;
			if (isSsl)
				avail = secureSocket.Available;
			else
				avail = clientSocket.Available;
			return avail;
		}

		/// <summary>
		/// Writes each certificate in the chain and the chain verification result to the console;
		/// it sets nothing on e.
		/// </summary>
		protected  void OnVerify(SecureSocket socket, Certificate remote, CertificateChain chain, VerifyEventArgs e)
		{
			foreach (Certificate cert in chain.GetCertificates())
				System.Console.WriteLine(cert.ToString(true));
			System.Console.WriteLine(chain.VerifyChain( (socket.CommonName), AuthType.Server));
		}

		/// <summary>
		/// Returns an unconnected TLS 1.0 client socket; the caller connects it. CommonName is set
		/// to the host for the library's certificate name check, and OnVerify is attached as the
		/// verifier.
		/// </summary>
		private SecureSocket OpenSecureSocket()
		{
			SecurityOptions options = new SecurityOptions(SecureProtocol.None);
			options.AllowedAlgorithms = SslAlgorithms.RSA_RC4_128_MD5 | SslAlgorithms.RSA_AES_128_SHA | 
				SslAlgorithms.RSA_AES_256_SHA | SslAlgorithms.RSA_3DES_168_SHA | 
				SslAlgorithms.RSA_RC4_128_SHA | SslAlgorithms.NULL_COMPRESSION;
			options.Entity = ConnectionEnd.Client;
			options.VerificationType = CredentialVerification.Auto;
			options.Verifier = new CertVerifyEventHandler( OnVerify);
			options.Flags = SecurityFlags.Default;

			options.CommonName = remoteHost;

			// This should be the most appropriate for TLS v1
			options.Protocol = SecureProtocol.Tls1;
			SecureSocket secSocket = new SecureSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp, options);
			return secSocket;

		}

	}
}
