// Stand-in for the Outlook host's MAPI message store: not Outlook, not MAPI.
// ONE in-memory store behind the MAPI33 stand-in and the Outlook object model stand-in: stores, folders,
// messages and attachments are property bags keyed by MAPI property id, so a value written through one is read through the other.
// Outlook's data file of a profile holds the store between runs (Open, Save).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace MAPI33
{
	[Serializable]
	internal class PropBag
	{
		internal Dictionary<int, object> Values = new Dictionary<int, object>();
		internal byte[] EntryId;

		internal PropBag()
		{
			EntryId = new byte[20];
			Array.Copy(Guid.NewGuid().ToByteArray(), 0, EntryId, 4, 16);
			Values[(int)Tags.PR_ENTRYID_IBINARY >> 16] = EntryId;
			MapiStore.Register(this);
		}

		internal string Hex
		{
			get { return BitConverter.ToString(EntryId).Replace("-", ""); }
		}

		internal object Get(Tags tag)
		{
			object value;
			return Values.TryGetValue((int)((uint)tag >> 16), out value) ? value : null;
		}

		internal void Set(Tags tag, object value)
		{
			int id = (int)((uint)tag >> 16);
			if (value == null)
				Values.Remove(id);
			else
				Values[id] = value;
		}

		internal string GetString(Tags tag)
		{
			object value = Get(tag);
			if (value is byte[])
				return Encoding.UTF8.GetString((byte[])value);
			return value == null ? null : value.ToString();
		}
	}

	[Serializable]
	internal class StoreAttachment : PropBag
	{
	}

	[Serializable]
	internal class StoreMessage : PropBag
	{
		internal StoreFolder Folder;
		internal List<StoreAttachment> Attachments = new List<StoreAttachment>();

		internal StoreMessage(StoreFolder folder)
		{
			Folder = folder;
		}

		/// <summary>Files the message in its folder (once)</summary>
		internal void Save()
		{
			if (!Folder.Messages.Contains(this))
				Folder.Messages.Add(this);
			Set(Tags.PR_PARENT_ENTRYID_IBINARY, Folder.EntryId);
			if (Get(Tags.PR_MESSAGE_DELIVERY_TIME) == null)
				Set(Tags.PR_MESSAGE_DELIVERY_TIME, DateTime.Now);
		}
	}

	[Serializable]
	internal class StoreFolder : PropBag
	{
		internal string Name;
		internal StoreFolder Parent;
		internal string StoreName;
		internal List<StoreFolder> Folders = new List<StoreFolder>();
		internal List<StoreMessage> Messages = new List<StoreMessage>();

		internal StoreFolder(string name, StoreFolder parent, string storeName)
		{
			Name = name;
			Parent = parent;
			StoreName = storeName;
			Set(Tags.PR_DISPLAY_NAME_IW, name);
			if (parent != null)
				parent.Folders.Add(this);
		}

		/// <summary>\\Store\Folder\Sub, the form Outlook's FullFolderPath gives</summary>
		internal string Path
		{
			get { return Parent == null ? "\\\\" + StoreName : Parent.Path + "\\" + Name; }
		}

		internal StoreFolder Child(string name)
		{
			foreach (StoreFolder folder in Folders)
				if (string.Compare(folder.Name, name, true) == 0)
					return folder;
			return null;
		}
	}

	[Serializable]
	internal class StoreRoot : PropBag
	{
		internal string Name;
		internal StoreFolder Root;

		internal StoreRoot(string name)
		{
			Name = name;
			Set(Tags.PR_DISPLAY_NAME_IW, name);
			Root = new StoreFolder(name, null, name);
			Set(Tags.PR_IPM_SUBTREE_ENTRYID_IBINARY, Root.EntryId);
		}
	}

	/// <summary>
	/// The message stores of this session, entries by id, and the named properties (one id per name)
	/// </summary>
	internal static class MapiStore
	{
		internal static readonly Guid PublicStrings = new Guid(0x00020329, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);
		private static Dictionary<string, PropBag> entries = new Dictionary<string, PropBag>();
		private static Dictionary<string, int> names = new Dictionary<string, int>();
		private static List<StoreRoot> stores;
		internal static readonly object Lock = new object();

		internal static List<StoreRoot> Stores
		{
			get
			{
				lock (Lock)
				{
					if (stores == null)
					{
						stores = new List<StoreRoot>();
						StoreRoot personal = new StoreRoot("Personal Folders");
						foreach (string name in new string[] { "Inbox", "Outbox", "Sent Items", "Deleted Items", "Contacts" })
							new StoreFolder(name, personal.Root, personal.Name);
						stores.Add(personal);
					}
					return stores;
				}
			}
		}

		internal static void Register(PropBag bag)
		{
			lock (Lock)
				entries[bag.Hex] = bag;
		}

		internal static PropBag Find(byte[] entryId)
		{
			PropBag bag;
			lock (Lock)
				return entryId != null && entries.TryGetValue(BitConverter.ToString(entryId).Replace("-", ""), out bag) ? bag : null;
		}

		/// <summary>The property id of a named property in PS_PUBLIC_STRINGS, made on first use when create is set</summary>
		internal static int NamedId(string name, bool create)
		{
			lock (Lock)
			{
				int id;
				if (!names.TryGetValue(name.ToLower(), out id) && create)
				{
					id = 0x8000 + names.Count;
					names[name.ToLower()] = id;
				}
				return id;
			}
		}

		/// <summary>Starts the store from a profile's data file when there is one, else new; answers the forms the file holds (null when new)</summary>
		internal static object Open(string path)
		{
			lock (Lock)
			{
				entries.Clear();
				names.Clear();
				stores = null;
				if (!File.Exists(path))
					return null;
				object[] data;
				using (FileStream file = File.OpenRead(path))
					data = (object[])new BinaryFormatter().Deserialize(file);
				stores = (List<StoreRoot>)data[0];
				names = (Dictionary<string, int>)data[1];
				foreach (StoreRoot store in stores)
				{
					Register(store);
					RegisterTree(store.Root);
				}
				return data[2];
			}
		}

		private static void RegisterTree(StoreFolder folder)
		{
			Register(folder);
			foreach (StoreMessage message in folder.Messages)
			{
				Register(message);
				message.Attachments.ForEach(Register);
			}
			folder.Folders.ForEach(RegisterTree);
		}

		/// <summary>Writes the stores, the named property ids and the forms to a profile's data file</summary>
		internal static void Save(string path, object forms)
		{
			lock (Lock)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (FileStream file = File.Create(path))
					new BinaryFormatter().Serialize(file, new object[] { Stores, names, forms });
			}
		}

		internal static StoreFolder FindFolder(string path)
		{
			if (path == null || !path.StartsWith("\\\\"))
				return null;
			string[] parts = path.Substring(2).Split('\\');
			foreach (StoreRoot store in Stores)
				if (store.Name == parts[0])
				{
					StoreFolder folder = store.Root;
					for (int i = 1; i < parts.Length && folder != null; i++)
						folder = folder.Child(parts[i]);
					return folder;
				}
			return null;
		}
	}
}
