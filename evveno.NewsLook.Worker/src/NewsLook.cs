/*
 * Gives the rest of the program one access point to shared settings and to per-server NNTP state.
 * NLEntry is a singleton whose properties read from Bootstrap.NewsLookSystem(); its setters write
 * the value back and call Bootstrap.SaveSystem() at once. NNTPServer holds one server's connection
 * and identity settings, its subscribed groups (stored as <server>.groups.xml in the config
 * folder) and the full group list (one name per line in <server>.groups.dat). Both classes choose
 * a transport from the server type: type 1 uses HttpNntp, type 2 uses HttpProxy, and any other
 * value uses a direct NNTPWorker connection.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.IO;

namespace evveno.NewsLook.Worker
{
    public class NLEntry
	{
		/// <summary>
		/// Created eagerly by the static initializer; the private constructor keeps it the only
		/// instance.
		/// </summary>
		private static NLEntry instance = new NLEntry();

		private NLEntry()
		{}

		public static NLEntry NewsLook
		{
			get {return instance;}
		}

		/// <summary>
		/// Read from the system settings on every access; nothing is cached here.
		/// </summary>
		public int FetchInterval
		{
			get {return Bootstrap.NewsLookSystem().FetchInterval;}
		}

		public bool FetchAtStartup
		{
			get {return Bootstrap.NewsLookSystem().FetchOnStartup;}
		}

		public bool ShowCollector
		{
			get 
			{
				return Bootstrap.NewsLookSystem().ShowCollector;
			}
			// Each setter saves the whole system configuration immediately, so setting several bar
			// properties in a row saves once per property.
			set
			{
				Bootstrap.NewsLookSystem().ShowCollector = value;
				Bootstrap.SaveSystem();
			}
		}

		public int NewslookBarLeft
		{
			get { return Bootstrap.NewsLookSystem().NewslookBarLeft;}
			set
			{
				Bootstrap.NewsLookSystem().NewslookBarLeft = value;
				Bootstrap.SaveSystem();
			}
		}

		public int NewslookBarTop
		{
			get { return Bootstrap.NewsLookSystem().NewslookBarTop;}
			set
			{
				Bootstrap.NewsLookSystem().NewslookBarTop = value;
				Bootstrap.SaveSystem();
			}
		}

		public int NewslookBarPosition
		{
			get { return Bootstrap.NewsLookSystem().NewslookBarPosition;}
			set
			{
				Bootstrap.NewsLookSystem().NewslookBarPosition = value;
				Bootstrap.SaveSystem();
			}
		}

		public int NewslookBarRow
		{
			get { return Bootstrap.NewsLookSystem().NewslookBarRow;}
			set
			{
				Bootstrap.NewsLookSystem().NewslookBarRow = value;
				Bootstrap.SaveSystem();
			}
		}

		public SortedList Servers()
		{ return Bootstrap.Servers;}

		/// <summary>
		/// Builds an id of the form &lt;32 hex digits&gt;@&lt;host&gt; by removing the GUID's
		/// dashes; no angle brackets are added. A failure to get the host name is swallowed and
		/// leaves the empty string, which selects the fixed fallback host.
		/// </summary>
		public string NextMessageId()
		{
			string ident = "";
			try { ident = System.Net.Dns.GetHostName();}
			catch{}
			if (ident == "")
				ident = "evveno.example";
			Guid gid = Guid.NewGuid();
			string messageId = gid.ToString().Replace("-", "") + "@" + ident;
			return messageId;
		}

		/// <summary>
		/// Test if the server is a valid NNTP-server
		/// </summary>
		/// <returns>The test result</returns>
		public static string TestConnection(NNTPServer server)
		{
			// Only the direct branch catches exceptions, returning the message text as the result;
			// the worker is disposed either way.
			string test = "";
			if (server.IsNewsLookHome())
			{
				HttpNntp httpProxy = new HttpNntp();
				test = httpProxy.TestConnection(server);
			}
			else if (server.IsViaEvveno())
			{
				HttpProxy httpProxy = new HttpProxy(server);
				test = httpProxy.TestConnection(server);
			}
			else
			{
				NNTPWorker worker = new NNTPWorker(server);
				try
				{
					test = worker.TestLogin();
				}
				catch (Exception exc)
				{
					test = exc.Message;
				}
				finally
				{
					worker.Dispose();
				}
			}
			return test;
		}

		/// <summary>
		/// System wide KillFile
		/// </summary>
		public static KillFile KillFile
		{
			get { return Bootstrap.NewsLookSystem().KillFile;}
		}

		/// <summary>
		/// Post using content from message.
		/// </summary>
		public static void Post(NNTPServer server, NewsMessage message)
		{
			// Unlike TestConnection, failures are not caught here: an exception from posting
			// reaches the caller, while the finally block still closes the direct worker.
			if (server.IsNewsLookHome())
			{
				HttpNntp httpNntp = new HttpNntp();
				httpNntp.Post(server, message);
			}
			else
				if (server.IsViaEvveno())
			{
				HttpProxy httpProxy = new HttpProxy(server);
				httpProxy.Post(server, message);
			}
			else
			{
				NNTPWorker posterWorker = new NNTPWorker(server);
				try
				{
					posterWorker.Post(message);
				}
				finally
				{
					posterWorker.Close();
				}
			}
		}
	}

	public partial class NNTPServer
	{
		private string nntpServer;
		private string userName;
		private string passWord;
		private bool isSsl;
		private int serverType;
		private bool topPost;
		private string replyIntro;
		private string serverUrl;
		private string folderName;
		private string folderId;
		private string storeId;
		private int port;
		private string eMail;
		private string organisation;
		private string fullName;
		private string sig = "";
		private bool postingAllowed;
		private ArrayList groups = new ArrayList();
		private ArrayList names = new ArrayList();
		private DateTime groupListUpdated = DateTime.MinValue;
		/// <summary>
		/// Holds 26 counters, reset together with totalCount whenever the full list is reloaded;
		/// ShowInOne reads both.
		/// </summary>
		private int[] countByInitial;
		private int totalCount;
		/// <summary>
		/// Null until one of the full-list load methods runs; AddGroupName and
		/// SaveFullGroupListLocally need it set.
		/// </summary>
		[XmlIgnore] private SortedList serverGroups;

		public NNTPServer(string nntpServer)
		{
			this.nntpServer = nntpServer;
		}

		/// <summary>
		/// XmlSerializer needs a parameterless constructor. This one also sets an empty URL and
		/// folder and a default reply intro; the other constructors leave those fields null.
		/// </summary>
		public NNTPServer()
		{
			ServerUrl = "";
			FolderName = "";
			replyIntro = "On %d, %n wrote:";
			isSsl = false;
		}

		/// <summary>
		/// ServerType has no range check, so every value other than 1 and 2 falls through to direct
		/// NNTP in the transport choices.
		/// </summary>
		public bool IsNewsLookHome()
		{
			if (serverType == 1)
				return true;
			else
				return false;
		}

		public bool IsSsl
		{
			get
			{
				return isSsl;
			}
			set
			{
				isSsl = value;
			}
		}

		public bool IsViaEvveno()
		{
			return (serverType == 2);
		}

		public int ServerType
		{
			get
			{
				return serverType;
			}
			set
			{
				serverType = value;
			}
		}

		public bool TopPost
		{
			get
			{
				return topPost;
			}
			set 
			{
				topPost = value;
			}
		}

		public string ReplyIntro
		{
			get {return replyIntro;}
			set {replyIntro = value;}
		}

		public NNTPServer(string nntpServer, string userName, string passWord)
		{
			this.nntpServer = nntpServer;
			this.userName = userName;
			this.passWord = passWord;
		}

		public string ServerUrl
		{
			get
			{
				return serverUrl;
			}
			set
			{
				serverUrl = value;
			}
		}

		public string FolderName
		{
			get
			{
				return folderName;
			}
			set
			{
				folderName = value;
			}
		}

		/// <summary>
		/// Linear, case-sensitive match on the group name that returns null when the name is
		/// absent; it behaves like Group(name).
		/// </summary>
		public NewsGroup this[string groupName]
		{
			get
			{
				foreach (NewsGroup group in Groups)
					if (group.Name == groupName)
						return group;
				return null;
			}
		}

		public string ServerName
		{
			get
			{
				return nntpServer;
			}
			set
			{
				nntpServer = value;
			}
		}

		public string FolderId
		{
			get
			{
				return folderId;
			}
			set
			{
				folderId = value;
			}
		}

		public string StoreId
		{
			get
			{
				return storeId;
			}
			set
			{
				storeId = value;
			}
		}
		
		public int Port
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}

		public string PassWord
		{
			get
			{
				return passWord;
			}
			set
			{
				passWord = value;
			}
		}

		public string EMail
		{
			get {return eMail;}
			set {eMail = value;}
		}

		public string Organisation
		{
			get {return organisation;}
			set {organisation = value;}
		}

		public string FullName
		{
			get {return fullName;}
			set {fullName = value;}
		}

		public string Sig
		{
			get {return sig;}
			set {sig = value;}
		}

		/// <summary>
		/// The field starts as an empty list, so the lazy load runs only after the list has been
		/// set to null; setting null and reading again reloads it from &lt;server&gt;.groups.xml.
		/// </summary>
		[XmlIgnore]
		public ArrayList Groups
		{
			get 
			{
				if (groups == null)
					LoadGroupsFromConfig();
				return groups;
			}
			set
			{
				groups = value;
			}
		}

		public DateTime GroupListUpdated
		{
			get {return groupListUpdated;}
		}

		public NewsGroup Group(string groupName)
		{
			foreach (NewsGroup group in Groups)
				if (group.Name == groupName)
					return group;
			return null;
		}

		public override string ToString()
		{
			return nntpServer;
		}

		public bool PostingAllowed
		{
			get {return postingAllowed;}
			set {postingAllowed = value;}
		}

		/// <summary>
		/// Removes the three per-server files named after the server; the per-group .Html flag
		/// files written by AllowHtml are left in place.
		/// </summary>
		public void DeleteConfig()
		{
			string configFolder = Bootstrap.ConfigFolder;
			string groupsPath = Path.Combine(configFolder, nntpServer) + ".groups.xml";
			if (File.Exists(groupsPath))
				File.Delete(groupsPath);
			string localGroupsPath = Path.Combine(configFolder, nntpServer) + ".groups.dat";
			if (File.Exists(localGroupsPath))
				File.Delete(localGroupsPath);
			string messagesPath = Path.Combine(configFolder, nntpServer) + ".CollectionHistory.xml";
			if (File.Exists(messagesPath))
				File.Delete(messagesPath);
		}

		/// <summary>
		/// Writes only subscribed groups. A first pass counts them to size the array, and a second
		/// fills it, under the NewsGroup prefix bound to urn:svs-NewsLook. Unsubscribed groups are
		/// therefore absent after the next LoadGroupsFromConfig.
		/// </summary>
		public void SaveGroups()
		{
			try
			{
				string configFolder = Bootstrap.ConfigFolder;
				string groupsPath = Path.Combine(configFolder, nntpServer) + ".groups.xml";
				XmlSerializer serializer = new XmlSerializer(typeof(NewsGroup[]));
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				ns.Add("NewsGroup", "urn:svs-NewsLook");
				int n = 0;
				foreach (NewsGroup group in groups)
					if (group.IsSubscribed) n++;
				NewsGroup[] subscribed = new NewsGroup[n];
				n = 0;
				foreach (NewsGroup group in groups)
					if (group.IsSubscribed)
					{
						subscribed[n] = group;
						n++;
					}
				TextWriter writer = null;
				lock (this) // the collection threads of one server (thread per group) and the Options window save the same file
				try
				{
					writer = new StreamWriter(groupsPath);
					serializer.Serialize(writer, subscribed, ns);
				}
                catch (Exception exc)
				{
                    // Write failures are logged here at LoggerType.None and do not reach the outer
                    // handler, which sees only failures building the serializer or walking the
                    // list.
                    Logger.Log(@"NNTPServer, writing groups", exc, LoggerType.None);
				}
				finally
				{
					if (writer != null)
					{
						writer.Flush();
						writer.Close();
						writer = null;
					}
				}
			}
			catch (Exception exc)
			{
                Logger.Log(@"NNTPServer, serialising groups", exc, LoggerType.Exceptions);
			}
		}


		/// <summary>
		/// Writes each group name as UTF-8 followed by CRLF, in the SortedList's key order, which
		/// is the format LoadFullGroupListFromLocal parses. Entries whose value is not a NewsGroup
		/// are skipped.
		/// </summary>
		public void SaveFullGroupListLocally()
		{
			FileStream fs = null;
			try
			{
				string path = Path.Combine(Bootstrap.ConfigFolder, ServerName) + ".groups.dat";
				// FileMode.Create truncates any existing list before writing.
				fs = new FileStream(path, FileMode.Create, FileAccess.Write);
				foreach (string nname in serverGroups.Keys)
				{
					NewsGroup group = serverGroups[nname] as NewsGroup;
					if (group == null)
						continue;
					byte[] name = System.Text.Encoding.UTF8.GetBytes(group.Name + "\r\n");
					fs.Write(name, 0, name.Length);
				}
			}
			finally
			{
				if (fs != null)
				{
					fs.Flush();
					fs.Close();
				}
			}
		}

		[XmlIgnore]
		public SortedList FullGroupList
		{
			get { return serverGroups; }
		}

		/// <summary>
		/// Reads 4096-byte chunks and decodes them with one UTF-8 decoder, then splits on LF. Each
		/// piece with a CR after its first character yields the text before the CR, minus anything
		/// from a tab on; for example "comp.lang\t123\r" gives "comp.lang". Other pieces go to
		/// overflow, which is placed before the next chunk's text. OpenOrCreate makes a missing
		/// file an empty list.
		/// </summary>
		public SortedList LoadFullGroupListFromLocal()
		{
			serverGroups = null;
			countByInitial = new int[26];
			totalCount = 0;
			FileStream fs = null;
			try
			{
				string filename = Path.Combine(Bootstrap.ConfigFolder, ServerName) + ".groups.dat";
				fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Read);
				serverGroups = new SortedList();
				int bufferSize = 4096;
				string overflow = "";
				System.Text.Decoder decoder = System.Text.Encoding.UTF8.GetDecoder(); // keeps a character split between two reads
				char[] chars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(bufferSize)];
				int offset = 0;
				while (true)
				{
					byte[] buffer = new byte[bufferSize];
					int bytes = fs.Read(buffer, offset, bufferSize);
					if (bytes != 0)
					{
						string read = overflow + new string(chars, 0, decoder.GetChars(buffer, 0, bytes, chars, 0));
						string[] names = read.Split('\n');
						for (int n = 0; n < names.Length; n++)
						{
							int pos = names[n].IndexOf("\r");
							if (pos > 0)
							{
								string nname = names[n].Substring(0, pos);
								string[] tabName = nname.Split('\t');
								string name = tabName[0];
								AddGroupName(name);
							} else
								overflow = names[n];
						}
					}
					// A short read ends the loop; a full read triggers another, which returns 0 at
					// end of file.
					if (bytes < bufferSize)
						break;
				}
				// A leftover name with no line end is stored with the string itself as its value,
				// not through AddGroupName.
				if (overflow != "")
					serverGroups.Add(overflow, overflow);
			}
			finally
			{
				if (fs != null)
					fs.Close();
				fs = null;
			}
			return serverGroups;
		}

		/// <summary>
		/// Duplicates keyed by the NewsGroup's Name are ignored, so each name reaches
		/// CheckListSplit at most once.
		/// </summary>
		public void AddGroupName(string name)
		{
			NewsGroup group = new NewsGroup(name);
			if (! serverGroups.ContainsKey(group.Name))
			{
				serverGroups.Add(group.Name, group);
				CheckListSplit(name);
			}
		}

		public void AddGroupName(NewsGroup group)
		{
			if (! serverGroups.ContainsKey(group.Name))
			{
				serverGroups.Add(group.Name, group);
				CheckListSplit(group.Name);
			}
		}

		/// <summary>
		/// True when totalCount is below 3000, or when exactly one of the 26 initial counters is
		/// non-zero. For example, 5000 groups counted under a single initial give true, and 5000
		/// spread over two initials give false.
		/// </summary>
		public bool ShowInOne()
		{
			if (serverGroups == null)
				LoadFullGroupListFromLocal();
			bool inOne = false;
			if (totalCount < 3000)
				inOne = true;
			else
			{
				int n = 0;
				for (int i = 0; i < 26; i++)
					if (countByInitial[i] > 0)
						n++;
				if (n == 1)
					inOne = true;
			}
			return inOne;
		}

		/// <summary>
		/// The HTTP transports return a new list that replaces the one just created. The direct
		/// path passes this server to NNTPWorker.FullGroupList and returns whatever serverGroups
		/// holds afterwards, possibly empty if an error was logged.
		/// </summary>
		public SortedList LoadLocalFullGroupListFromServer()
		{
			serverGroups = new SortedList();
			countByInitial = new int[26];
			totalCount = 0;
			if (IsNewsLookHome())
			{
				HttpNntp httpNntp = new HttpNntp();
				serverGroups = httpNntp.GroupList(this);
			}
			else
			if (IsViaEvveno())
			{
				HttpProxy httpProxy = new HttpProxy(this);
				serverGroups = httpProxy.GroupList(this);
			}
			else
			{
				NNTPWorker worker = new NNTPWorker(this);
				try
				{
					worker.FullGroupList(this);
				}
				catch (Exception exc)
				{
					Logger.Log("NNTPServer fill group list", exc, LoggerType.Exceptions);
				}
				finally
				{
					worker.Close();
				}
			}
			return serverGroups;
		}

		/// <summary>
		/// The setting is stored as the presence of an empty file
		/// &lt;server&gt;.&lt;group&gt;.Html, which LoadGroupsFromConfig reads back. Nothing
		/// changes when the group already has the requested value.
		/// </summary>
		public void AllowHtml(NewsGroup group, bool allow)
		{
			if (group.PostHtml != allow)
			{
				string htmlFlagPath = Path.Combine(Bootstrap.ConfigFolder, ServerName) + "." + group.Name + ".Html";
				if (allow)
				{
					if (! File.Exists(htmlFlagPath))
						File.Create(htmlFlagPath).Close();
				}
				else
					if (File.Exists(htmlFlagPath))
						File.Delete(htmlFlagPath);
				group.SetPostHtml(allow);
			}
		}

		/// <summary>
		/// Replaces groups with the contents of &lt;server&gt;.groups.xml; a missing file leaves an
		/// empty list. Setting XmlResolver to null stops external resources from being resolved.
		/// </summary>
		public void LoadGroupsFromConfig()
		{
			groups = new ArrayList();
			string configFolder = Bootstrap.ConfigFolder;
			string groupsPath = Path.Combine(configFolder, nntpServer) + ".groups.xml";
			if (File.Exists(groupsPath))
			{
				XmlTextReader xmlReader = new XmlTextReader(groupsPath);
				xmlReader.XmlResolver = null;
				XmlSerializer serialiser = new XmlSerializer(typeof(NewsGroup[]));
				try
				{
					NewsGroup[] saved = (NewsGroup[]) serialiser.Deserialize(xmlReader);
					try
					{
						for (int n = 0; n < saved.Length; n++)
						{
							groups.Add(saved[n]);
							names.Add(saved[n].Name);
							string htmlFlagPath = Path.Combine(Bootstrap.ConfigFolder, ServerName) + "." + saved[n].Name + ".Html";
							saved[n].SetPostHtml(File.Exists(htmlFlagPath));
						}
					}
					catch
					{}
				}
				catch
				{
					// A failed deserialization resets to an empty list, while a failure inside the
					// per-group loop is swallowed and keeps the groups added before it.
					groups = new ArrayList();
				}
				finally
				{
					xmlReader.Close();
				}
			}
		}
	}
}
