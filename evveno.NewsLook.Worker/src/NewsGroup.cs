/*
 * Holds one newsgroup's state: its name and server, article number range, subscription and new
 * flags, message sequence, collection timestamps and counts, folder and store ids, and in-memory
 * lists of messages and threads. Properties marked XmlIgnore are left out when the object is
 * written with XmlSerializer, so the message list, counters and folder name exist only at run
 * time.
 */
using System;
using System.Collections;

namespace evveno.NewsLook.Worker
{
	// NewsGroup
	public class NewsGroup
	{
		string groupName;
		long first;
		long last;
		bool flag;
		string server;
		string folderName;
		bool isNew;
		bool isSubscribed;
		long lastMessageSequence;
		ArrayList messages;

		internal DateTime lastExisted;
        string collectionGroup = "";
		string folderId;
		string storeId;
		DateTime lastCollected = DateTime.MinValue;
		int lastCollectionCount;
		int lastCrosspostCount;
		int totalMessages;
		bool postHtml;

		ArrayList threads;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor; this one leaves the name null until it
        /// is set.
        /// </summary>
        public NewsGroup() {
            messages = new ArrayList();
            threads = new ArrayList();
            postHtml = false;
        }
		[System.Xml.Serialization.XmlIgnore ] public long First
		{
			get{ return first;}
			set{ first = value;}
		}
		[System.Xml.Serialization.XmlIgnore ] public long Last
		{
			get{ return last;}
			set{ last = value;}
		}
		[System.Xml.Serialization.XmlIgnore ] public bool Flag
		{
			get{ return flag;}
			set{ flag = value;}
		}
		/// <summary>
		/// postHtml stays at its default false, as in the parameterless constructor.
		/// </summary>
		public NewsGroup(string Name)
		{
			messages = new ArrayList();
			threads = new ArrayList();
			groupName = Name;
		}

		public string Server
		{
			get{ return server;}
			set{ server = value;}
		}

		[System.Xml.Serialization.XmlIgnore ] public string FolderName
		{
			get{ return folderName;}
			set{ folderName = value;}
		}

        public string CollectionSet {
            get { return collectionGroup; }
            set { collectionGroup = value; }
        }

		public string Name
		{
			get{ return groupName;}
			set{ groupName = value;}
		}

		public bool IsNew
		{
			get{ return isNew;}
			set{ isNew = value;}
		}

		public bool IsSubscribed
		{
			get{ return isSubscribed;}
			set{ isSubscribed = value;}
		}

		public long LastMessageSequence
		{
			get{ return lastMessageSequence;}
			set{ lastMessageSequence = value;}
		}

		[System.Xml.Serialization.XmlIgnore]
		public ArrayList Messages {
			get{ return messages;}
		}
		/// <summary>
		/// Replaces the list instead of clearing it, so a list obtained earlier from Messages keeps
		/// its items.
		/// </summary>
		public void ClearMessages() {
			messages = new ArrayList();
		}

		public DateTime LastExisted
		{
			get{ return lastExisted;}
			set{ lastExisted = value;}
		}
		public DateTime LastCollected
		{
			get{ return lastCollected;}
			set{ lastCollected = value;}
		}
		public string FolderId
		{
			get{ return folderId;}
			set{ folderId = value;}
		}
		public string StoreId
		{
			get{ return storeId;}
			set{ storeId = value;}
		}

		[System.Xml.Serialization.XmlIgnore ] public string FormatLastCollection
		{
			get
			{
				// Reading this property changes lastCollected: a never-set value becomes 1 Jan
				// 2000, parsed as local time with the current culture, and is then shown in UTC,
				// for example "20000101 000000 UTC" when the local offset is zero.
				if (lastCollected == DateTime.MinValue) lastCollected = Convert.ToDateTime("01 Jan 2000");
				return lastCollected.ToUniversalTime().ToString("yyyyMMdd HHmmss") + " UTC"; 
			}
		}

		[System.Xml.Serialization.XmlIgnore ] public int LastCollectionCount
		{
			get{ return lastCollectionCount;}
			set{ lastCollectionCount = value;}
		}

		[System.Xml.Serialization.XmlIgnore ] public int LastCrosspostCount
		{
			get{ return lastCrosspostCount;}
			set{ lastCrosspostCount = value;}
		}
		[System.Xml.Serialization.XmlIgnore ] public int TotalMessages
		{
			get{ return totalMessages;}
			set{ totalMessages = value;}
		}
		[System.Xml.Serialization.XmlIgnore ] public bool PostHtml
		{
			// Read-only here; only SetPostHtml, internal to the assembly, changes it.
			get{ return postHtml;}
		}

		internal void SetPostHtml(bool allow)
		{
			postHtml = allow;
		}
		public override string ToString()
		{
			return groupName;
		}

		/// <summary>
		/// Returns the live list, so callers add and remove threads directly.
		/// </summary>
		public ArrayList Threads()
		{
			return threads;
		}

		public void AddMessage(NewsMessage msg)
		{
			messages.Add(msg);
		}

	}
}
