// Stand-in for MAPI33, the Extended-MAPI wrapper MAPIWrapper uses: not MAPI33.
// The members the add-in calls, working on the one in-memory store (MapiStore.cs) the Outlook stand-in shares.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace MAPI33
{
	public enum Error
	{
		SUCCESS = 0,
		Success = 0,
		WarnWithErrors = 0x00040380,
		NotFound = unchecked((int)0x8004010F),
		InvalidParameter = unchecked((int)0x80070057)
	}

	public enum Tags : uint
	{
		PT_STRING8 = 0x001E,
		PR_IMPORTANCE = 0x00170003,
		PR_MESSAGE_CLASS = 0x001A001E,
		PR_SUBJECT = 0x0037001E,
		PR_CLIENT_SUBMIT_TIME = 0x00390040,
		PR_SENT_REPRESENTING_NAME = 0x0042001E,
		PR_SENT_REPRESENTING_ADDRTYPE = 0x0064001E,
		PR_SENT_REPRESENTING_EMAIL_ADDRESS = 0x0065001E,
		PR_CONVERSATION_TOPIC = 0x0070001E,
		PR_CONVERSATION_TOPIC_IW = 0x0070001F,
		PR_CONVERSATION_INDEX = 0x00710102,
		PR_CONVERSATION_INDEX_IBINARY = 0x00710102,
		PR_SENDER_NAME = 0x0C1A001E,
		PR_SENDER_NAME_IW = 0x0C1A001F,
		PR_SENDER_ADDRTYPE = 0x0C1E001E,
		PR_SENDER_EMAIL_ADDRESS = 0x0C1F001E,
		PR_SENDER_EMAIL_ADDRESS_IW = 0x0C1F001F,
		PR_MESSAGE_DELIVERY_TIME = 0x0E060040,
		PR_MESSAGE_FLAGS = 0x0E070003,
		PR_PARENT_ENTRYID_IBINARY = 0x0E090102,
		PR_NORMALIZED_SUBJECT = 0x0E1D001E,
		PR_ENTRYID_IBINARY = 0x0FFF0102,
		PR_BODY = 0x1000001E,
		PR_BODY_W = 0x1000001F,
		PR_BODY_HTML = 0x1013001E,
		PR_HTML_IBINARY = 0x10130102,
		PR_DISPLAY_NAME_IW = 0x3001001F,
		PR_IPM_SUBTREE_ENTRYID_IBINARY = 0x35E00102,
		PR_SUBFOLDERS_IB = 0x360A000B,
		PR_CONTAINER_HIERARCHY_IOBJECT = 0x360E000D,
		PR_ATTACH_DATA_BIN_IBINARY = 0x37010102,
		PR_ATTACH_FILENAME_IW = 0x3704001F,
		PR_ATTACH_METHOD_IL = 0x37050003,
		PR_ATTACH_LONG_FILENAME_IW = 0x3707001F,
		PR_ATTACH_PATHNAME_IA = 0x3708001E,
		PR_ATTACH_TAG_IBINARY = 0x370A0102,
		PR_ATTACH_MIME_TAG_IW = 0x370E001F
	}

	public enum STATFLAG
	{
		DEFAULT = 0
	}

	public class STATSTG
	{
		public long Size;
	}

	public class MAPIINIT
	{
		[Flags]
		public enum FLAGS
		{
			NONE = 0,
			MULTITHREAD_NOTIFICATIONS = 1
		}
		public FLAGS Flags;
	}

	public class MAPI
	{
		[Flags]
		public enum FLAGS
		{
			LOGON_UI = 0x1,
			NO_MAIL = 0x8000,
			USE_DEFAULT = 0x40,
			ALLOW_OTHERS = 0x8,
			EXTENDED = 0x20
		}

		public enum TYPE
		{
			STORE = 1,
			FOLDER = 3,
			MESSAGE = 5,
			ATTACH = 7
		}

		/// <summary>
		/// This stub ignores the MAPIINIT flags and does nothing, whereas MAPIInitialize starts the
		/// MAPI subsystem and can fail.
		/// </summary>
		public static Error Initialize(MAPIINIT init)
		{
			return Error.SUCCESS;
		}

		/// <summary>
		/// The profile name, password and flags are never read, and every call succeeds with a
		/// fresh session over the one shared in-memory store. MAPILogonEx, unlike this, logs on to
		/// the named profile and can show a logon dialog or fail.
		/// </summary>
		public static Error LogonEx(IntPtr uiParam, string profileName, string password, FLAGS flags, out IMAPISession session)
		{
			session = new IMAPISession();
			return Error.SUCCESS;
		}

		/// <summary>
		/// The body is empty, so nothing is released, unlike MAPIUninitialize.
		/// </summary>
		public static void Uninitialize()
		{
		}
	}

	public class ENTRYID
	{
		internal byte[] Bytes;

		public ENTRYID(byte[] bytes)
		{
			Bytes = bytes;
		}

		/// <summary>From hex, with or without the four flag bytes</summary>
		public ENTRYID(string hex) : this(Parse(hex))
		{
		}

		public ENTRYID(MapiTypes.Value value) : this(((MapiTypes.MapiBinary)value).Value)
		{
		}

		public override string ToString()
		{
			return BitConverter.ToString(Bytes).Replace("-", "");
		}

		private static byte[] Parse(string hex)
		{
			if (hex.Length == 32)
				hex = "00000000" + hex;
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return bytes;
		}
	}

	public class MAPINAMEID
	{
		public Guid guid;
	}

	public class MAPINAMEIDString : MAPINAMEID
	{
		public string name;
	}

	public class SPropProblem
	{
		public int Index;
		public Error Scode;
		public Tags Tag;
	}

	public interface IMAPIProgress
	{
		[Flags]
		public enum FLAGS
		{
			TOP_LEVEL = 1
		}
		Error SetLimits(ref uint Min, ref uint Max, ref FLAGS Flags);
		Error GetMin(out uint Min);
		Error GetMax(out uint Max);
		Error GetFlags(out FLAGS Flags);
		Error Progress(uint Value, uint Count, uint Total);
	}

	public class IUnknown : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class IMAPITable : IUnknown
	{
		public static readonly Guid IID = new Guid("00020301-0000-0000-C000-000000000046");

		public enum FLAGS
		{
			LIST_CURRENT = 0
		}

		private List<PropBag> rows;
		private Tags[] columns = new Tags[0];

		internal IMAPITable(IEnumerable<PropBag> rows)
		{
			lock (MapiStore.Lock)
				this.rows = new List<PropBag>(rows);
		}

		public Error SetColumns(Tags[] columns, FLAGS flags)
		{
			this.columns = columns;
			return Error.SUCCESS;
		}

		public Error GetRowCount(out int count)
		{
			count = rows.Count;
			return Error.SUCCESS;
		}

		/// <summary>
		/// Each call reads from the first row and moves no cursor, so calling it again returns the
		/// same rows. In MAPI, QueryRows advances the table's cursor and returns no rows once the
		/// cursor is at the end.
		/// </summary>
		public Error QueryRows(int count, FLAGS flags, out MapiTypes.Value[,] values)
		{
			count = Math.Min(count, rows.Count);
			values = null;
			if (count == 0)
				return Error.SUCCESS;
			values = new MapiTypes.Value[count, columns.Length];
			for (int r = 0; r < count; r++)
				for (int c = 0; c < columns.Length; c++)
					values[r, c] = IMAPIProp.ValueOf(rows[r], columns[c]);
			return Error.SUCCESS;
		}
	}

	public class IStream : IUnknown
	{
		public static readonly Guid IID = new Guid("0000000C-0000-0000-C000-000000000046");
		private byte[] data;
		private int position;

		internal IStream(byte[] data)
		{
			this.data = data;
		}

		public Error Stat(out STATSTG statStg, STATFLAG flag)
		{
			statStg = new STATSTG();
			statStg.Size = data.Length;
			return Error.SUCCESS;
		}

		public Error Read(byte[] buffer, uint count, out int read)
		{
			read = (int)Math.Min(count, (uint)(data.Length - position));
			Array.Copy(data, position, buffer, 0, read);
			position += read;
			return Error.SUCCESS;
		}
	}

	public class IMAPIProp : IUnknown
	{
		public enum FLAGS
		{
			DEFAULT = 0,
			CREATE = 2
		}

		internal PropBag Bag;

		internal IMAPIProp(PropBag bag)
		{
			Bag = bag;
		}

		internal static MapiTypes.Value ValueOf(PropBag bag, Tags tag)
		{
			object value;
			lock (MapiStore.Lock)
			{
				if (tag == Tags.PR_SUBFOLDERS_IB && bag is StoreFolder)
					value = ((StoreFolder)bag).Folders.Count > 0;
				else
					value = bag.Get(tag);
			}
			if (value == null)
				return new MapiTypes.MapiError(tag);
			switch ((uint)tag & 0xFFFF)
			{
				case 0x001E:
				case 0x001F:
					return new MapiTypes.MapiString(tag, value is byte[] ? Encoding.UTF8.GetString((byte[])value) : value.ToString());
				case 0x0102:
					return new MapiTypes.MapiBinary(tag, value is string ? Encoding.UTF8.GetBytes((string)value) : (byte[])value);
				case 0x0003:
					return new MapiTypes.MapiInt32(tag, Convert.ToInt32(value));
				case 0x0040:
					return new MapiTypes.MapiSysTime(tag, (DateTime)value);
				case 0x000B:
					return new MapiTypes.MapiBoolean(tag, (bool)value);
				default:
					return MapiTypes.Value.Of(tag, value);
			}
		}

		/// <summary>
		/// This returns SUCCESS even when some tags come back as MapiError. MAPI's GetProps instead
		/// returns its warning that errors were returned.
		/// </summary>
		public Error GetProps(Tags[] tags, FLAGS flags, out MapiTypes.Value[] props)
		{
			props = new MapiTypes.Value[tags.Length];
			for (int i = 0; i < tags.Length; i++)
				props[i] = ValueOf(Bag, tags[i]);
			return Error.SUCCESS;
		}

		/// <summary>
		/// Each value is written into the shared bag at once, its type is not checked against the
		/// tag, and no problem is ever reported. In MAPI, a change to a transacted object lasts
		/// only once SaveChanges is called.
		/// </summary>
		public Error SetProps(MapiTypes.Value[] values, out SPropProblem[] problems)
		{
			problems = new SPropProblem[0];
			lock (MapiStore.Lock)
				foreach (MapiTypes.Value value in values)
					Bag.Set(value.Tag, value.Raw);
			return Error.SUCCESS;
		}

		/// <summary>
		/// This does nothing, because SetProps has already written the bag; only IMessage and
		/// IAttachment override it.
		/// </summary>
		public virtual Error SaveChanges(FLAGS flags)
		{
			return Error.SUCCESS;
		}

		/// <summary>
		/// Only string names in the PublicStrings set get an id. A numeric name or any other
		/// property set gives 0 and the WarnWithErrors result, whereas MAPI maps names in any
		/// property set.
		/// </summary>
		public Error GetIDsFromNames(MAPINAMEID[] names, FLAGS flags, out Tags[] tags)
		{
			tags = new Tags[names.Length];
			Error result = Error.SUCCESS;
			for (int i = 0; i < names.Length; i++)
			{
				MAPINAMEIDString named = names[i] as MAPINAMEIDString;
				int id = named != null && named.guid == MapiStore.PublicStrings ? MapiStore.NamedId(named.name, (flags & FLAGS.CREATE) != 0) : 0;
				if (id == 0)
					result = Error.WarnWithErrors;
				tags[i] = (Tags)((uint)id << 16);
			}
			return result;
		}

		/// <summary>A property as a stream (a Unicode string property as UTF-16 bytes, a string kept under a binary tag as UTF-8), or the hierarchy table of a folder</summary>
		public Error OpenProperty(Tags tag, Guid iid, int interfaceOptions, FLAGS flags, out IUnknown result)
		{
			result = null;
			if (tag == Tags.PR_CONTAINER_HIERARCHY_IOBJECT && Bag is StoreFolder)
			{
				result = new IMAPITable(((StoreFolder)Bag).Folders.ConvertAll<PropBag>(f => f));
				return Error.SUCCESS;
			}
			object value;
			lock (MapiStore.Lock)
				value = Bag.Get(tag);
			if (value == null)
				return Error.NotFound;
			result = new IStream(value is byte[] ? (byte[])value : (((uint)tag & 0xFFFF) == 0x001F ? Encoding.Unicode : Encoding.UTF8).GetBytes(value.ToString()));
			return Error.SUCCESS;
		}

		internal static IUnknown Open(byte[] entryId, out MAPI.TYPE type)
		{
			PropBag bag = MapiStore.Find(entryId);
			type = MAPI.TYPE.MESSAGE;
			if (bag is StoreFolder)
			{
				type = MAPI.TYPE.FOLDER;
				return new IMAPIFolder((StoreFolder)bag);
			}
			if (bag is StoreMessage)
				return new IMessage((StoreMessage)bag);
			if (bag is StoreRoot)
			{
				type = MAPI.TYPE.STORE;
				return new IMsgStore((StoreRoot)bag);
			}
			return null;
		}
	}

	public class IMsgStore : IMAPIProp
	{
		[Flags]
		public enum FLAGS
		{
			MODIFY = 1,
			BEST_ACCESS = 0x10
		}

		internal IMsgStore(StoreRoot store) : base(store)
		{
		}

		public Error OpenEntry(ENTRYID entryId, Guid iid, FLAGS flags, out MAPI.TYPE type, out IUnknown result)
		{
			result = Open(entryId.Bytes, out type);
			return result == null ? Error.NotFound : Error.SUCCESS;
		}
	}

	public class IMAPIContainer : IMAPIProp
	{
		public enum FLAGS
		{
			DEFAULT = 0
		}

		internal IMAPIContainer(PropBag bag) : base(bag)
		{
		}

		public Error GetContentsTable(FLAGS flags, out IMAPITable table)
		{
			table = new IMAPITable(((StoreFolder)Bag).Messages.ConvertAll<PropBag>(m => m));
			return Error.SUCCESS;
		}

		public Error OpenEntry(ENTRYID entryId, Guid iid, FLAGS flags, out MAPI.TYPE type, out IUnknown result)
		{
			result = Open(entryId.Bytes, out type);
			return result == null ? Error.NotFound : Error.SUCCESS;
		}
	}

	public class IMAPIFolder : IMAPIContainer
	{
		public static readonly Guid IID = new Guid("0002030C-0000-0000-C000-000000000046");

		[Flags]
		public enum FLAGS
		{
			DEFAULT = 0,
			MOVE = 1
		}

		public enum FOLDERTYPE
		{
			GENERIC = 1
		}

		internal StoreFolder Folder
		{
			get { return (StoreFolder)Bag; }
		}

		internal IMAPIFolder(StoreFolder folder) : base(folder)
		{
		}

		public Error CreateMessage(Guid iid, FLAGS flags, out IMessage message)
		{
			message = new IMessage(new StoreMessage(Folder));
			return Error.SUCCESS;
		}

		public Error CreateFolder(FOLDERTYPE type, string name, string comment, Guid iid, FLAGS flags, out IMAPIFolder folder)
		{
			lock (MapiStore.Lock)
				folder = new IMAPIFolder(Folder.Child(name) ?? new StoreFolder(name, Folder, Folder.StoreName));
			return Error.SUCCESS;
		}

		public Error CopyMessages(ENTRYID[] entryIds, Guid iid, IUnknown destination, FLAGS flags)
		{
			IMAPIFolder target = destination as IMAPIFolder;
			if (target == null)
				return Error.InvalidParameter;
			lock (MapiStore.Lock)
				foreach (ENTRYID entryId in entryIds)
				{
					StoreMessage message = MapiStore.Find(entryId.Bytes) as StoreMessage;
					if (message == null || !Folder.Messages.Contains(message))
						return Error.NotFound;
					if ((flags & FLAGS.MOVE) != 0)
					{
						Folder.Messages.Remove(message);
						message.Folder = target.Folder;
						message.Save();
					}
					else
					{
						StoreMessage copy = new StoreMessage(target.Folder);
						foreach (KeyValuePair<int, object> pair in message.Values)
							if (pair.Key != (int)Tags.PR_ENTRYID_IBINARY >> 16)
								copy.Values[pair.Key] = pair.Value;
						copy.Attachments.AddRange(message.Attachments);
						copy.Save();
					}
				}
			return Error.SUCCESS;
		}
	}

	public class IMessage : IMAPIProp
	{
		public static readonly Guid IID = new Guid("00020307-0000-0000-C000-000000000046");

		public enum FLAGS
		{
			DEFAULT = 0
		}

		internal StoreMessage Message
		{
			get { return (StoreMessage)Bag; }
		}

		internal IMessage(StoreMessage message) : base(message)
		{
		}

		/// <summary>The message behind an IUnknown pointer (PostItem.MAPIOBJECT)</summary>
		public static explicit operator IMessage(IntPtr pointer)
		{
			return (IMessage)Marshal.GetObjectForIUnknown(pointer);
		}

		public override Error SaveChanges(IMAPIProp.FLAGS flags)
		{
			lock (MapiStore.Lock)
				Message.Save();
			return Error.SUCCESS;
		}

		public Error GetAttachmentTable(FLAGS flags, out IMAPITable table)
		{
			table = new IMAPITable(Message.Attachments.ConvertAll<PropBag>(a => a));
			return Error.SUCCESS;
		}

		public Error CreateAttach(Guid iid, FLAGS flags, out int number, out IAttachment attachment)
		{
			number = Message.Attachments.Count;
			attachment = new IAttachment(new StoreAttachment(), Message);
			return Error.SUCCESS;
		}
	}

	public class IAttachment : IMAPIProp
	{
		private StoreMessage owner;

		internal IAttachment(StoreAttachment attachment, StoreMessage owner) : base(attachment)
		{
			this.owner = owner;
		}

		public static explicit operator IAttachment(IntPtr pointer)
		{
			return (IAttachment)Marshal.GetObjectForIUnknown(pointer);
		}

		/// <summary>
		/// This adds the attachment to its message at once, and only once, so the message's
		/// attachment table shows it before the message itself is saved. In MAPI, an attachment's
		/// changes reach the store only through the message's SaveChanges.
		/// </summary>
		public override Error SaveChanges(IMAPIProp.FLAGS flags)
		{
			lock (MapiStore.Lock)
				if (owner != null && !owner.Attachments.Contains((StoreAttachment)Bag))
					owner.Attachments.Add((StoreAttachment)Bag);
			return Error.SUCCESS;
		}
	}

	public class IMAPISession : IUnknown
	{
		[Flags]
		public enum FLAGS
		{
			DEFAULT = 0,
			NO_DIALOG = 0x8,
			BEST_ACCESS = 0x10
		}

		public Error GetMsgStoresTable(FLAGS flags, out IMAPITable table)
		{
			table = new IMAPITable(MapiStore.Stores.ConvertAll<PropBag>(s => s));
			return Error.SUCCESS;
		}

		/// <summary>
		/// An entry id that names no store still gives SUCCESS, with an IMsgStore over a null bag.
		/// MAPI's OpenMsgStore fails for an unknown entry id.
		/// </summary>
		public Error OpenMsgStore(IntPtr uiParam, ENTRYID entryId, Guid iid, FLAGS flags, out IMsgStore store)
		{
			store = new IMsgStore((StoreRoot)MapiStore.Find(entryId.Bytes));
			return Error.SUCCESS;
		}

		public Error Logoff(IntPtr uiParam, int flags)
		{
			return Error.SUCCESS;
		}
	}
}

namespace MAPI33.MapiTypes
{
	public abstract class Value
	{
		public Tags Tag;

		internal abstract object Raw { get; }

		internal static Value Of(Tags tag, object value)
		{
			if (value is byte[])
				return new MapiBinary(tag, (byte[])value);
			if (value is int)
				return new MapiInt32(tag, (int)value);
			if (value is DateTime)
				return new MapiSysTime(tag, (DateTime)value);
			if (value is bool)
				return new MapiBoolean(tag, (bool)value);
			return new MapiString(tag, value.ToString());
		}
	}

	public class MapiString : Value
	{
		public string Value;
		public MapiString(Tags tag, string value) { Tag = tag; Value = value; }
		internal override object Raw { get { return Value; } }
		public override string ToString() { return Value; }
	}

	public class MapiBinary : Value
	{
		public byte[] Value;
		public MapiBinary(Tags tag, byte[] value) { Tag = tag; Value = value; }
		internal override object Raw { get { return Value; } }
		public override string ToString() { return BitConverter.ToString(Value).Replace("-", ""); }
	}

	public class MapiInt32 : Value
	{
		public int Value;
		public MapiInt32(Tags tag, int value) { Tag = tag; Value = value; }
		internal override object Raw { get { return Value; } }
		public override string ToString() { return Value.ToString(); }
	}

	public class MapiSysTime : Value
	{
		public DateTime Value;
		public MapiSysTime(Tags tag, DateTime value) { Tag = tag; Value = value; }
		internal override object Raw { get { return Value; } }
		public override string ToString() { return Value.ToString(); }
	}

	public class MapiBoolean : Value
	{
		public bool Value;
		public MapiBoolean(Tags tag, bool value) { Tag = tag; Value = value; }
		internal override object Raw { get { return Value; } }
		public override string ToString() { return Value.ToString(); }
	}

	/// <summary>A property the object does not have</summary>
	public class MapiError : Value
	{
		public MapiError(Tags tag) { Tag = tag; }
		internal override object Raw { get { return null; } }
		public override string ToString() { return ""; }
	}
}
