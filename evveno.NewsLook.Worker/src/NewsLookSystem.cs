/*
 * Holds the application's settings with their defaults, most as plain read/write properties.
 * DisabledProfiles and KillFile are created on first read. CollectionSets is loaded on first read
 * from CollectionGroups.xml in Bootstrap.ConfigFolder; when that yields no groups, a "default" set
 * is built from every group of every server in Bootstrap.Servers, and each server is then checked
 * against the sets. SaveCollectionSets writes the sets back only after they have been loaded, and
 * Logger reads LoggerType for every entry.
 */
using System;
using System.Collections;
using System.Xml;

namespace evveno.NewsLook.Worker {
    /// <summary>
    /// NewsLookSystem holds the NewsLook configuration settings
    /// </summary>
    public class NewsLookSystem {
        public NewsLookSystem() {
            // Only the Exceptions type is enabled by default, so Logger drops other entry types
            // until Logging is changed.
            logging = (int)LoggerType.Exceptions;
            collectionPriority = 0;
            licence = "";
            showCollector = false;
            newslookBarLeft = 0;
            newslookBarPosition = 1;
            newslookBarRow = 1;
            newslookBarTop = 1; 
            fetchInterval = 20;
            checkForUpdates = false;
            evvenoUrl = "http://www.evveno.example/NewsLookVersion.asmx";
            initialDelay = 3;
            emailErrors = false;
            maxMessagesOnFirstRead = 200;
            crosspost = 1;
            threadPerGroup = false;
            previewMessages = false;
            useSentForDelivered = true;
            sendImmediately = true;
            pathToFormatter = "";
            formatterImplementingType = "";
            numberStartups = 0;
            newThreadOnSubjectChange = false;
            formIsInstalled = false;
            postingForm = @"IPM.Post.evveno.Usenet";
        }

		public bool NewThreadOnSubjectChange
		{
			get{ return newThreadOnSubjectChange;}
			set{ newThreadOnSubjectChange = value;}
		}

		public string FormatterImplementingType
		{
			get{ return formatterImplementingType;}
			set{ formatterImplementingType = value;}
		}

		public string PathToFormatter
		{
			get{ return pathToFormatter;}
			set{ pathToFormatter = value;}
		}
		public bool SendImmediately
		{
			get{ return sendImmediately;}
			set{ sendImmediately = value;}
		}
		public bool PreviewMessages
		{
			get{ return previewMessages;}
			set{ previewMessages = value;}
		}
		/// <summary>
		/// Not set in the constructor, so it starts at 0.
		/// </summary>
		public int MaxMessagesEver
		{
			get{ return maxMessagesEver;}
			set{ maxMessagesEver = value;}
		}
		public bool ThreadPerGroup
		{
			get{ return threadPerGroup;}
			set{ threadPerGroup = value;}
		}
		public bool ConfirmPosting
		{
			get{ return confirmPosting;}
			set{ confirmPosting = value;}
		}
		public bool UseSentForDelivered
		{
			get{ return useSentForDelivered;}
			set{ useSentForDelivered = value;}
		}
		public DisabledProfileCollection DisabledProfiles
		{
			get{
                // Created on first read, including after null has been assigned, so the getter
                // never returns null.
                if (disabledProfiles == null) disabledProfiles = new DisabledProfileCollection();
                return disabledProfiles;
            }
			set{ disabledProfiles = value;}
		}
        public KillFile KillFile {
            get {
                if (killFile == null) killFile = new KillFile();
                return killFile;
            }
            set { killFile = value; }
        }
        public int Crosspost {
            get { return crosspost; }
            set { crosspost = value; }
        }
        public int Logging {
            get{ return logging;}
            set{ logging = value;}
        }
		/// <summary>
		/// A read-only view of Logging cast to the flag enum; change Logging to change it.
		/// </summary>
		public LoggerType LoggerType
		{
			get{ return (LoggerType)logging;}
		}
        public int CollectionPriority {
            get { return collectionPriority; }
            set { collectionPriority = value; }
        }
		public string PostingForm
		{
			get{ return postingForm;}
			set{ postingForm = value;}
		}
		public bool FormIsInstalled
		{
			get{ return formIsInstalled;}
			set{ formIsInstalled = value;}
		}
		/// <summary>
		/// Reads and writes numberStartups.
		/// </summary>
		public int LicenceRef
		{
			get{ return numberStartups;}
			set{ numberStartups = value;}
		}
		public string Licence
		{
			get{ return licence;}
			set{ licence = value;}
		}
		public bool FullLicence
		{
			get{ return fullLicence;}
			set{ fullLicence = value;}
		}
		public DateTime ExpiryDate
		{
			get{ return expiryDate;}
			set{ expiryDate = value;}
		}
		public bool FetchOnStartup
		{
			get{ return fetchOnStartup;}
			set{ fetchOnStartup = value;}
		}
		public bool ShowCollector
		{
			get{ return showCollector;}
			set{ showCollector = value;}
		}
		public int NewslookBarLeft
		{
			get{ return newslookBarLeft;}
			set{ newslookBarLeft = value;}
		}
		public int NewslookBarTop
		{
			get{ return newslookBarTop;}
			set{ newslookBarTop = value;}
		}
		public int NewslookBarPosition
		{
			get{ return newslookBarPosition;}
			set{ newslookBarPosition = value;}
		}
		public int NewslookBarRow
		{
			get{ return newslookBarRow;}
			set{ newslookBarRow = value;}
		}
		public int FetchInterval
		{
			get{ return fetchInterval;}
			set{ fetchInterval = value;}
		}
		public bool CheckForUpdates
		{
			get{ return checkForUpdates;}
			set{ checkForUpdates = value;}
		}
		public string EvvenoUrl
		{
			get{ return evvenoUrl;}
			set{ evvenoUrl = value;}
		}
		public int InitialDelay
		{
			get{ return initialDelay;}
			set{ initialDelay = value;}
		}
		public bool EmailErrors
		{
			get{ return emailErrors;}
			set{ emailErrors = value;}
		}
		public bool ClearCache
		{
			get{ return clearCache;}
			set{ clearCache = value;}
		}
		public int MaxMessagesOnFirstRead
		{
			get{ return maxMessagesOnFirstRead;}
			set{ maxMessagesOnFirstRead = value;}
		}
		public CollectionSetCollection CollectionSets {
			get {
				// Loaded on first read; until then the field is null and SaveCollectionSets does
				// nothing.
				if (collectionGroup == null) LoadCollectionSets();
				return collectionGroup;
			}
		}
		private void LoadCollectionSets() {
            ArrayList allMembers = new ArrayList();
            collectionGroup = new CollectionSetCollection();
            string configDir = Bootstrap.ConfigFolder;
            string collectionFile = System.IO.Path.Combine(configDir, "CollectionGroups.xml");
            if (System.IO.File.Exists(collectionFile)) {
                // DTD processing is prohibited and no resolver is set, so a file containing a DTD
                // fails to deserialise; the error is logged and no saved sets are assigned.
                XmlTextReader reader = new XmlTextReader(collectionFile);
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                System.Xml.Serialization.XmlSerializer serializer =
                    new System.Xml.Serialization.XmlSerializer(typeof(CollectionSet[]));
                try {
                    CollectionSet[] sets = (CollectionSet[])serializer.Deserialize(reader);
                    collectionGroup.SavedSets = sets;
                } catch (Exception x) {
                    // A read failure is only logged, and loading goes on to the default-set step
                    // below.
                    Logger.Log("Reading " + collectionFile, x, LoggerType.Exceptions);
                } finally {
                    reader.Close();
                }
            }

            #region initialise a default set if not exist
            // When the collection reports no groups after loading, builds a set named "default"
            // that is not timed, has interval 20, and holds one member per server and group, keyed
            // by the member's string form.
            if (collectionGroup.Groups().Count == 0) {
                 CollectionSet newDefaultSet = new CollectionSet();
                 newDefaultSet.Name = "default";
                 newDefaultSet.CollectTimed = false;
                 newDefaultSet.Interval = 20;
                foreach (NNTPServer server in Bootstrap.Servers.Values) {
                    foreach (NewsGroup group in server.Groups) {
                        CollectMember member = new CollectMember();
                        member.ServerName = server.ServerName;
                        member.GroupName = group.Name;
                        newDefaultSet.Members.Add(member.ToString(), member);
                    }
                }
                collectionGroup.Add(newDefaultSet);
            }
            #endregion
            #region checkSets
            // Runs on every load, including after a default set has been built.
            foreach (NNTPServer server in Bootstrap.Servers.Values)
                collectionGroup.Check(server);
            #endregion
        }
		/// <summary>
		/// Does nothing when CollectionSets has never been read. Serialisation and write errors are
		/// printed to the console and logged, and are not rethrown.
		/// </summary>
		public void SaveCollectionSets() {
            if (collectionGroup != null) {
                string configDir = Bootstrap.ConfigFolder;
                string collectionFile = System.IO.Path.Combine(configDir, "CollectionGroups.xml");
                System.IO.MemoryStream written = new System.IO.MemoryStream(); // the file is replaced only once the sets are serialised
                System.IO.TextWriter textWriter = new System.IO.StreamWriter(written);
                System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(CollectionSet[]));
                System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                // Maps the prefix CollectionGroup to this namespace in the written XML.
                ns.Add("CollectionGroup", "urn:svs-NewsLook");
                try {
                    CollectionSet[] sets = collectionGroup.SavedSets;
                    serializer.Serialize(textWriter, sets, ns);
                    textWriter.Flush();
                    System.IO.File.WriteAllBytes(collectionFile, written.ToArray());
                } catch (Exception x) {
                    Console.WriteLine(x.Message);
                    Logger.Log("Writing " + collectionFile, x, LoggerType.Exceptions);
                }
                // Closing the writer also closes the MemoryStream beneath it.
                textWriter.Close();
            }
        }
        bool newThreadOnSubjectChange;
		string formatterImplementingType;
		string pathToFormatter;
		bool sendImmediately;
		bool previewMessages;
		int maxMessagesEver;
		bool threadPerGroup;
		bool confirmPosting;
		bool useSentForDelivered;
		DisabledProfileCollection disabledProfiles;
        KillFile killFile;
        int crosspost;
		/// <summary>
		/// LoggerType flag bits stored as an int, exposed by Logging and LoggerType.
		/// </summary>
		int logging;
		int collectionPriority;
		string postingForm;
		bool formIsInstalled;
		int numberStartups;
		string licence;
		bool fullLicence;
		DateTime expiryDate;
		bool fetchOnStartup;
		bool showCollector;
		int newslookBarLeft;
		int newslookBarTop;
		int newslookBarPosition;
		int newslookBarRow;
		int fetchInterval;
		bool checkForUpdates;
		string evvenoUrl;
		int initialDelay;
		bool emailErrors;
		bool clearCache;
		int maxMessagesOnFirstRead;
		/// <summary>
		/// The loaded collection sets; null until CollectionSets is first read.
		/// </summary>
		CollectionSetCollection collectionGroup;
    }
}
