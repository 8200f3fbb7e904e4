using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace evveno.NewsLook.Worker
{
	/// <summary>
	/// Bootstrap loads and saves the NewsLook settings and servers held in the configuration folder
	/// </summary>
	public class Bootstrap
	{
		private static NewsLookSystem system;
		private static SortedList servers;
		private static string currentProfile = "";
		private static bool profileIsDisabled;
		private static object lockableThing = new object();

		private Bootstrap()
		{
		}

		#region Configuration folder
		public static string ConfigFolder
		{
			get
			{
				// Lives under ApplicationData\evveno\NewsLook. The folder is created on any read
				// where it is missing.
				string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "evveno", "NewsLook");
				if (!Directory.Exists(folder))
					Directory.CreateDirectory(folder);
				return folder;
			}
		}

		/// <summary>
		/// The path of a data file in the configuration folder, copied there from the one shipped beside this assembly on first use
		/// </summary>
		internal static string SeededFile(string fileName)
		{
			// Copies only when no file exists yet, so later edits are kept. If no shipped file
			// exists either, the path returned names a file that is not there.
			string path = Path.Combine(ConfigFolder, fileName);
			if (!File.Exists(path))
			{
				string shipped = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Bootstrap).Assembly.CodeBase).LocalPath), fileName);
				if (File.Exists(shipped))
					File.Copy(shipped, path);
			}
			return path;
		}
		#endregion

		#region System settings
		public static NewsLookSystem NewsLookSystem()
		{
			// Double-checked lock, so the settings are loaded once. A missing or unreadable file
			// gives default settings.
			if (system == null)
			{
				lock (lockableThing)
				{
					if (system == null)
					{
						NewsLookSystem loaded = (NewsLookSystem)Load("NewsLookSystem.xml", typeof(NewsLookSystem));
						system = loaded != null ? loaded : new NewsLookSystem();
					}
				}
			}
			return system;
		}

		public static void SaveSystem()
		{
			lock (lockableThing)
			{
				// Overwrites the whole file with the current settings.
				using (StreamWriter writer = new StreamWriter(Path.Combine(ConfigFolder, "NewsLookSystem.xml")))
					new XmlSerializer(typeof(NewsLookSystem)).Serialize(writer, NewsLookSystem());
			}
		}

		public static string XmlSystem
		{
			get
			{
				StringWriter writer = new StringWriter();
				new XmlSerializer(typeof(NewsLookSystem)).Serialize(writer, NewsLookSystem());
				return writer.ToString();
			}
		}
		#endregion

		/// <summary>
		/// An object deserialised from a file of the configuration folder, or null when there is none or it cannot be read
		/// </summary>
		private static object Load(string fileName, Type type)
		{
			string path = Path.Combine(ConfigFolder, fileName);
			if (!File.Exists(path))
				return null;
			XmlTextReader reader = new XmlTextReader(path);
			// Prohibits DTDs and clears the resolver, so the file cannot pull in external
			// entities.
			reader.DtdProcessing = DtdProcessing.Prohibit;
			reader.XmlResolver = null;
			try
			{
				return new XmlSerializer(type).Deserialize(reader);
			}
			catch (Exception exc)
			{
				// A file that cannot be read gives null so callers fall back to defaults. The
				// reason is written only to the console.
				Console.WriteLine(fileName + ": " + exc.Message);
				return null;
			}
			finally
			{
				reader.Close();
			}
		}

		#region Servers
		public static SortedList Servers
		{
			get
			{
				if (servers == null)
				{
					lock (lockableThing)
					{
						if (servers == null)
						{
							// Filled in a local list and published only when complete, so other
							// threads never see a partial list.
							SortedList loaded = new SortedList();
							NNTPServer[] saved = (NNTPServer[])Load("Servers.xml", typeof(NNTPServer[]));
							if (saved != null)
								foreach (NNTPServer server in saved)
								{
									server.LoadGroupsFromConfig();
									// A later saved server with the same name replaces an earlier
									// one.
									loaded[server.ServerName] = server;
								}
							servers = loaded;
						}
					}
				}
				return servers;
			}
		}

		public static NNTPServer Server(string serverName)
		{
			return Servers[serverName] as NNTPServer;
		}

		public static void SaveServers()
		{
			lock (lockableThing)
			{
				// The lock is re-entrant, so reading Servers here, which takes the same lock, does
				// not deadlock.
				NNTPServer[] list = new NNTPServer[Servers.Count];
				Servers.Values.CopyTo(list, 0);
				using (StreamWriter writer = new StreamWriter(Path.Combine(ConfigFolder, "Servers.xml")))
					new XmlSerializer(typeof(NNTPServer[])).Serialize(writer, list);
			}
		}

		public static void SaveServerGroups(string serverName)
		{
			NNTPServer server = Server(serverName);
			if (server != null)
				server.SaveGroups();
		}
		#endregion

		#region Profile and licence
		/// <summary>
		/// The Outlook profile NewsLook runs in; setting it re-evaluates whether that profile is disabled
		/// </summary>
		public static string CurrentProfile
		{
			get { return currentProfile; }
			set
			{
				// Null is stored as "". Disabled profile names match without regard to case, and
				// the flag changes only when this is set.
				currentProfile = value == null ? "" : value;
				bool disabled = false;
				foreach (DisabledProfile dp in NewsLookSystem().DisabledProfiles)
					if (string.Compare(dp.ProfileName, currentProfile, true) == 0)
						disabled = true;
				profileIsDisabled = disabled;
			}
		}

		public static bool ProfileIsDisabled
		{
			get { return profileIsDisabled; }
		}

		/// <summary>
		/// Whether a key is a full licence. No licence server or key algorithm is available, so no key is confirmed.
		/// </summary>
		public static bool Licence(string key)
		{
			// Always false.
			return false;
		}
		#endregion
	}
}
