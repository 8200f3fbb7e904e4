// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): not Outlook.
// Items and folders are views of the one in-memory store (MapiStore.cs) that the MAPI33 stand-in also works on:
// a PostItem is a stored message, its UserProperties are named properties in PS_PUBLIC_STRINGS.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using MAPI33;

namespace Microsoft.Office.Interop.Outlook
{
	#region Enumerations
	public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
	public enum OlUserPropertyType { olText = 1 }
	public enum OlItemType { olMailItem = 0, olContactItem = 2, olPostItem = 6 }
	public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
	public enum OlFormRegistry { olDefaultRegistry = 0, olPersonalRegistry = 2, olFolderRegistry = 3, olOrganizationRegistry = 4 }
	public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderContacts = 10 }
	public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
	#endregion

	#region Delegates
	public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
	public delegate void ItemEvents_10_CustomActionEventHandler(object Action, object Response, ref bool Cancel);
	public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
	public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
	public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
	#endregion

	/// <summary>The running Outlook: its namespace, explorers, published forms and the item on display</summary>
	public class _Application
	{
		/// <summary>The personal forms registry of the store: published message classes and their actions</summary>
		internal static Dictionary<string, FormDescription> Forms;
		internal NameSpace Session;
		private string dataFile;
		private Explorers explorers;
		/// <summary>The item last displayed (Display), as the open inspector shows it</summary>
		public object Displayed;

		/// <summary>Outlook starts on the profile's data file (LocalApplicationData\Microsoft\Outlook\profile.store) when there is one, else on a new store</summary>
		public _Application(string profileName)
		{
			dataFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Outlook", profileName + ".store");
			Forms = (Dictionary<string, FormDescription>)MapiStore.Open(dataFile) ?? new Dictionary<string, FormDescription>(StringComparer.OrdinalIgnoreCase);
			Session = new NameSpace(this, profileName);
			explorers = new Explorers(this);
		}

		public string Version
		{
			// A fixed version string here, unlike Outlook, which reports the version installed.
			get { return "11.0.0.0"; }
		}

		/// <summary>Outlook closes: the store and its published forms are written to the profile's data file</summary>
		public void Quit()
		{
			MapiStore.Save(dataFile, Forms);
		}

		public NameSpace GetNamespace(string type)
		{
			// The type argument is ignored here, whereas Outlook accepts only "MAPI".
			return Session;
		}

		public Explorers Explorers
		{
			get { return explorers; }
		}

		public Explorer ActiveExplorer()
		{
			// The first explorer stands for the active one here, whereas Outlook answers the
			// topmost explorer on the desktop.
			return explorers.Count > 0 ? explorers[1] : null;
		}

		public object ActiveWindow()
		{
			// This is never an inspector here, unlike Outlook, whose active window may be an open
			// item's inspector.
			return ActiveExplorer();
		}

		/// <summary>An item from a form template: the stand-in reads the plain template form, "MessageClass: ...", "Action: ..." and
		/// "ReplyField: ..." (a user field a response takes from the original) lines</summary>
		public object CreateItemFromTemplate(string templatePath, object folder)
		{
			string messageClass = "IPM.Post";
			List<string> actions = new List<string>();
			List<string> fields = new List<string>();
			foreach (string line in File.ReadAllLines(templatePath))
			{
				if (line.StartsWith("MessageClass:"))
					messageClass = line.Substring(13).Trim();
				else if (line.StartsWith("Action:"))
					actions.Add(line.Substring(7).Trim());
				else if (line.StartsWith("ReplyField:"))
					fields.Add(line.Substring(11).Trim());
			}
			PostItem post = new PostItem(this, new StoreMessage(((MAPIFolder)folder).Store));
			post.MessageClass = messageClass;
			post.formDescription = new FormDescription(messageClass, actions.ToArray(), fields.ToArray());
			return post;
		}

		internal object Wrap(StoreMessage message)
		{
			string messageClass = message.GetString(Tags.PR_MESSAGE_CLASS) ?? "";
			if (messageClass.StartsWith("IPM.Contact"))
				return new ContactItem(this, message);
			return new PostItem(this, message);
		}
	}

	public class Application : _Application
	{
		public Application(string profileName) : base(profileName)
		{
		}
	}

	public class _NameSpace
	{
		private _Application application;
		private string profileName;

		internal _NameSpace(_Application application, string profileName)
		{
			this.application = application;
			this.profileName = profileName;
		}

		public string CurrentProfileName
		{
			get { return profileName; }
		}

		public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
		{
			// Any value other than the Inbox, Outbox, Sent Mail and Contacts ones maps to Deleted
			// Items here, unlike Outlook, which gives the folder that the value names.
			string name = folder == OlDefaultFolders.olFolderInbox ? "Inbox" : folder == OlDefaultFolders.olFolderOutbox ? "Outbox"
				: folder == OlDefaultFolders.olFolderSentMail ? "Sent Items" : folder == OlDefaultFolders.olFolderContacts ? "Contacts" : "Deleted Items";
			return new MAPIFolder(application, MapiStore.Stores[0].Root.Child(name));
		}

		/// <summary>The stand-in's folder picker: a window listing the store's folders; Cancel answers null</summary>
		public MAPIFolder PickFolder()
		{
			using (System.Windows.Forms.Form picker = new System.Windows.Forms.Form())
			{
				System.Windows.Forms.ListBox list = new System.Windows.Forms.ListBox();
				System.Windows.Forms.Button ok = new System.Windows.Forms.Button();
				System.Windows.Forms.Button cancel = new System.Windows.Forms.Button();
				list.SetBounds(8, 8, 360, 200);
				lock (MapiStore.Lock)
					foreach (StoreRoot store in MapiStore.Stores)
						AddFolders(list, store.Root);
				ok.Text = "OK";
				ok.DialogResult = System.Windows.Forms.DialogResult.OK;
				ok.SetBounds(292, 216, 76, 23);
				cancel.Text = "Cancel";
				cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				cancel.SetBounds(8, 216, 76, 23);
				picker.Text = "Select Folder";
				picker.ClientSize = new System.Drawing.Size(376, 248);
				picker.Controls.AddRange(new System.Windows.Forms.Control[] { list, ok, cancel });
				picker.AcceptButton = ok;
				picker.CancelButton = cancel;
				if (picker.ShowDialog() != System.Windows.Forms.DialogResult.OK || list.SelectedItem == null)
					return null;
				return new MAPIFolder(application, MapiStore.FindFolder((string)list.SelectedItem));
			}
		}

		private static void AddFolders(System.Windows.Forms.ListBox list, StoreFolder folder)
		{
			list.Items.Add(folder.Path);
			foreach (StoreFolder sub in folder.Folders)
				AddFolders(list, sub);
		}

	}

	public class NameSpace : _NameSpace
	{
		internal NameSpace(_Application application, string profileName) : base(application, profileName)
		{
		}
	}

	public class MAPIFolder
	{
		internal _Application Application;
		internal StoreFolder Store;

		internal MAPIFolder(_Application application, StoreFolder folder)
		{
			Application = application;
			Store = folder;
		}

		public string Name
		{
			get { return Store.Name; }
		}

		public string FullFolderPath
		{
			get { return Store.Path; }
		}

		public string FolderPath
		{
			get { return Store.Path; }
		}

		public string EntryID
		{
			get { return Store.Hex; }
		}

		public string StoreID
		{
			get { return MapiStore.Stores.Find(s => s.Name == Store.StoreName).Hex; }
		}

		public object Parent
		{
			get { return Store.Parent == null ? (object)Application.Session : new MAPIFolder(Application, Store.Parent); }
		}

		public Folders Folders
		{
			get { return new Folders(this); }
		}

		public Items Items
		{
			get { return new Items(this); }
		}

		public override bool Equals(object obj)
		{
			return obj is MAPIFolder && ((MAPIFolder)obj).Store == Store;
		}

		public override int GetHashCode()
		{
			return Store.GetHashCode();
		}
	}

	public class Folders : IEnumerable
	{
		private MAPIFolder parent;

		internal Folders(MAPIFolder parent)
		{
			this.parent = parent;
		}

		public int Count
		{
			get { return parent.Store.Folders.Count; }
		}

		public MAPIFolder this[object index]
		{
			get
			{
				lock (MapiStore.Lock)
				{
					StoreFolder folder = index is int ? parent.Store.Folders[(int)index - 1] : parent.Store.Child(index.ToString());
					if (folder == null)
						throw new COMException("The folder " + index + " does not exist");
					return new MAPIFolder(parent.Application, folder);
				}
			}
		}

		public MAPIFolder Add(string name)
		{
			// An existing folder of that name is returned here, unlike Outlook, which raises an
			// error when the folder already exists.
			lock (MapiStore.Lock)
				return new MAPIFolder(parent.Application, parent.Store.Child(name) ?? new StoreFolder(name, parent.Store, parent.Store.StoreName));
		}

		public IEnumerator GetEnumerator()
		{
			List<MAPIFolder> list;
			lock (MapiStore.Lock)
				list = parent.Store.Folders.ConvertAll(f => new MAPIFolder(parent.Application, f));
			return list.GetEnumerator();
		}
	}

	public class _Items : IEnumerable
	{
		private MAPIFolder folder;

		internal _Items(MAPIFolder folder)
		{
			this.folder = folder;
		}

		public int Count
		{
			get { return folder.Store.Messages.Count; }
		}

		public object this[int index]
		{
			get
			{
				lock (MapiStore.Lock)
					return folder.Application.Wrap(folder.Store.Messages[index - 1]);
			}
		}

		/// <summary>A new, unsaved item of a message class (string) or an item type</summary>
		public object Add(object type)
		{
			StoreMessage message = new StoreMessage(folder.Store);
			if (type is OlItemType && (OlItemType)type == OlItemType.olContactItem)
			{
				message.Set(Tags.PR_MESSAGE_CLASS, "IPM.Contact");
				return new ContactItem(folder.Application, message);
			}
			PostItem post = new PostItem(folder.Application, message);
			post.MessageClass = type is string ? (string)type : "IPM.Post";
			post.Body = "";
			return post;
		}

		public IEnumerator GetEnumerator()
		{
			List<object> list = new List<object>();
			lock (MapiStore.Lock)
				foreach (StoreMessage message in folder.Store.Messages)
					list.Add(folder.Application.Wrap(message));
			return list.GetEnumerator();
		}
	}

	public class Items : _Items
	{
		internal Items(MAPIFolder folder) : base(folder)
		{
		}
	}

	/// <summary>What items show of a stored message</summary>
	public class OutlookItem
	{
		internal _Application Application;
		internal StoreMessage Message;

		internal OutlookItem(_Application application, StoreMessage message)
		{
			Application = application;
			Message = message;
		}

		internal string Text(Tags tag)
		{
			lock (MapiStore.Lock)
				return Message.GetString(tag) ?? "";
		}

		internal void SetText(Tags tag, object value)
		{
			lock (MapiStore.Lock)
				Message.Set(tag, value);
		}

		public string EntryID
		{
			get { return Message.Folder.Messages.Contains(Message) ? Message.Hex : ""; }
		}

		public object Parent
		{
			get { return new MAPIFolder(Application, Message.Folder); }
		}

		public string MessageClass
		{
			get { return Text(Tags.PR_MESSAGE_CLASS); }
			set { SetText(Tags.PR_MESSAGE_CLASS, value); }
		}

		public string Subject
		{
			get { return Text(Tags.PR_SUBJECT); }
			set
			{
				SetText(Tags.PR_SUBJECT, value);
				SetText(Tags.PR_CONVERSATION_TOPIC, Regex.Replace(value ?? "", "^((re|aw|sv|fw): )+", "", RegexOptions.IgnoreCase));
			}
		}

		public object MAPIOBJECT
		{
			get { return new IMessage(Message); }
		}

		public UserProperties UserProperties
		{
			get { return new UserProperties(this); }
		}

		public void Save()
		{
			lock (MapiStore.Lock)
				Message.Save();
		}

		public void Delete()
		{
			// The message is removed outright here, unlike Outlook, which moves a deleted item to
			// Deleted Items.
			lock (MapiStore.Lock)
				Message.Folder.Messages.Remove(Message);
			if (Application.Displayed == this)
				Application.Displayed = null;
		}

		public void Display(object modal)
		{
			// modal is ignored and no window opens here, since only Displayed records the item,
			// unlike Outlook, which shows it in an inspector.
			Application.Displayed = this;
		}

		public void Close(OlInspectorClose saveMode)
		{
			if (saveMode == OlInspectorClose.olSave)
				Save();
			if (Application.Displayed != null && ((OutlookItem)Application.Displayed).Message == Message)
				Application.Displayed = null;
		}

		public override bool Equals(object obj)
		{
			return obj is OutlookItem && ((OutlookItem)obj).Message == Message;
		}

		public override int GetHashCode()
		{
			return Message.GetHashCode();
		}
	}

	public class _PostItem : OutlookItem
	{
		internal FormDescription formDescription;

		internal _PostItem(_Application application, StoreMessage message) : base(application, message)
		{
		}

		public string Body
		{
			get { return Text(Tags.PR_BODY); }
			set { SetText(Tags.PR_BODY, value); }
		}

		/// <summary>Setting it makes the item HTML and gives the text body the HTML without its tags</summary>
		public string HTMLBody
		{
			get { return Text(Tags.PR_BODY_HTML); }
			set
			{
				SetText(Tags.PR_BODY_HTML, value);
				SetText(Tags.PR_BODY, Regex.Replace(Regex.Replace(value ?? "", "<br>|</p>", "\r\n", RegexOptions.IgnoreCase), "<[^>]*>", ""));
			}
		}

		public OlBodyFormat BodyFormat
		{
			get
			{
				object format;
				lock (MapiStore.Lock)
					format = Message.Get((Tags)0x80FF0003);
				return format != null ? (OlBodyFormat)(int)format : Message.Get(Tags.PR_BODY_HTML) != null ? OlBodyFormat.olFormatHTML : OlBodyFormat.olFormatPlain;
			}
			set { SetText((Tags)0x80FF0003, (int)value); }
		}

		public string SenderName
		{
			get { return Text(Tags.PR_SENDER_NAME); }
		}

		public DateTime SentOn
		{
			get { object t = Message.Get(Tags.PR_CLIENT_SUBMIT_TIME); return t == null ? new DateTime(4501, 1, 1) : (DateTime)t; }
		}

		public DateTime ReceivedTime
		{
			get { object t = Message.Get(Tags.PR_MESSAGE_DELIVERY_TIME); return t == null ? new DateTime(4501, 1, 1) : (DateTime)t; }
		}

		public string ConversationTopic
		{
			get { return Text(Tags.PR_CONVERSATION_TOPIC); }
		}

		public byte[] ConversationIndexBytes
		{
			get { return Message.Get(Tags.PR_CONVERSATION_INDEX) as byte[]; }
		}

		public OlImportance Importance
		{
			get { object i = Message.Get(Tags.PR_IMPORTANCE); return i == null ? OlImportance.olImportanceNormal : (OlImportance)(int)i; }
		}

		public bool UnRead
		{
			get { object f = Message.Get(Tags.PR_MESSAGE_FLAGS); return f == null || ((int)f & 1) == 0; }
		}

		public int InternetCodepage
		{
			get { object cp = Message.Get((Tags)0x3FDE0003); return cp == null ? 1252 : (int)cp; }
			set { SetText((Tags)0x3FDE0003, value); }
		}

		public Attachments Attachments
		{
			get { return new Attachments(this); }
		}

		/// <summary>The actions of the form the item's message class was published with, else those of a plain post</summary>
		public Actions Actions
		{
			get
			{
				FormDescription form;
				if (!_Application.Forms.TryGetValue(MessageClass, out form))
					form = new FormDescription(MessageClass, new string[] { "Reply", "Post Reply", "Forward" }, new string[0]);
				return new Actions(this, form);
			}
		}

		public FormDescription FormDescription
		{
			get { return formDescription ?? new FormDescription(MessageClass, new string[0], new string[0]); }
		}

		/// <summary>Posts the item into its folder</summary>
		public void Post()
		{
			lock (MapiStore.Lock)
			{
				Message.Set(Tags.PR_CLIENT_SUBMIT_TIME, DateTime.Now);
				Message.Save();
			}
		}
	}

	public class PostItem : _PostItem
	{
		private ItemEvents_10_WriteEventHandler write;
		private ItemEvents_10_CustomActionEventHandler customAction;

		public event ItemEvents_10_WriteEventHandler Write
		{
			add { write += value; Track(); }
			remove { write -= value; }
		}

		public event ItemEvents_10_CustomActionEventHandler CustomAction
		{
			add { customAction += value; Track(); }
			remove { customAction -= value; }
		}

		internal PostItem(_Application application, StoreMessage message) : base(application, message)
		{
		}

		/// <summary>The item is written (its Post button): Write is raised, and the item is posted unless a handler cancels</summary>
		public bool RaiseWrite()
		{
			bool cancel = false;
			foreach (PostItem view in Views())
				if (view.write != null)
					view.write(ref cancel);
			if (!cancel)
				Post();
			return !cancel;
		}

		internal bool RaiseCustomAction(Action action, object response)
		{
			bool cancel = false;
			foreach (PostItem view in Views())
				if (view.customAction != null)
					view.customAction(action, response, ref cancel);
			return cancel;
		}

		/// <summary>Every view of this message that handlers are wired to, as Outlook raises an item's events to all its wrappers</summary>
		private IEnumerable<PostItem> Views()
		{
			List<PostItem> views;
			lock (Wired)
			{
				Wired.RemoveAll(w => !w.IsAlive);
				views = Wired.ConvertAll(w => w.Target as PostItem).FindAll(p => p != null && p.Message == Message).Distinct().ToList();
			}
			if (!views.Contains(this))
				views.Add(this);
			return views;
		}

		internal static List<WeakReference> Wired = new List<WeakReference>();

		internal void Track()
		{
			lock (Wired)
				Wired.Add(new WeakReference(this));
		}
	}

	public class ContactItem : OutlookItem
	{
		internal ContactItem(_Application application, StoreMessage message) : base(application, message)
		{
		}

		public string FullName
		{
			get { return Text(Tags.PR_DISPLAY_NAME_IW); }
			set { SetText(Tags.PR_DISPLAY_NAME_IW, value); }
		}

		public string Email1Address
		{
			get { return Text((Tags)0x8083001F); }
			set { SetText((Tags)0x8083001F, value); }
		}

		public string Email1DisplayName
		{
			get { return Text((Tags)0x8080001F); }
			set { SetText((Tags)0x8080001F, value); }
		}
	}

	public class MailItem : OutlookItem
	{
		internal MailItem(_Application application, StoreMessage message) : base(application, message)
		{
		}
	}

	public class UserProperties
	{
		private OutlookItem item;

		internal UserProperties(OutlookItem item)
		{
			this.item = item;
		}

		/// <summary>The property, or null when the item has none of that name</summary>
		public UserProperty this[string name]
		{
			get
			{
				int id = MapiStore.NamedId(name, false);
				lock (MapiStore.Lock)
					return id != 0 && item.Message.Values.ContainsKey(id) ? new UserProperty(item, id) : null;
			}
		}

		public UserProperty Add(string name, OlUserPropertyType type, object addToFolderFields, object displayFormat)
		{
			UserProperty property = new UserProperty(item, MapiStore.NamedId(name, true));
			if (property.Value == null)
				property.Value = "";
			return property;
		}
	}

	public class UserProperty
	{
		private OutlookItem item;
		private int id;

		internal UserProperty(OutlookItem item, int id)
		{
			this.item = item;
			this.id = id;
		}

		public object Value
		{
			get
			{
				object value;
				lock (MapiStore.Lock)
					return item.Message.Values.TryGetValue(id, out value) ? value : null;
			}
			set
			{
				lock (MapiStore.Lock)
					item.Message.Values[id] = value == null ? "" : value.ToString();
			}
		}
	}

	public class Attachments : IEnumerable
	{
		private _PostItem item;

		internal Attachments(_PostItem item)
		{
			this.item = item;
		}

		public int Count
		{
			get { return item.Message.Attachments.Count; }
		}

		public Attachment this[int index]
		{
			get { return new Attachment(item.Message, item.Message.Attachments[index - 1]); }
		}

		/// <summary>Attaches a file by value</summary>
		public Attachment Add(string source)
		{
			StoreAttachment attachment = new StoreAttachment();
			attachment.Set(Tags.PR_ATTACH_LONG_FILENAME_IW, Path.GetFileName(source));
			attachment.Set(Tags.PR_ATTACH_FILENAME_IW, Path.GetFileName(source));
			attachment.Set(Tags.PR_ATTACH_DATA_BIN_IBINARY, File.ReadAllBytes(source));
			lock (MapiStore.Lock)
				item.Message.Attachments.Add(attachment);
			return new Attachment(item.Message, attachment);
		}

		public IEnumerator GetEnumerator()
		{
			List<Attachment> list = item.Message.Attachments.ConvertAll(a => new Attachment(item.Message, a));
			return list.GetEnumerator();
		}
	}

	public class Attachment
	{
		private StoreMessage owner;
		private StoreAttachment attachment;

		internal Attachment(StoreMessage owner, StoreAttachment attachment)
		{
			this.owner = owner;
			this.attachment = attachment;
		}

		public string FileName
		{
			get { return Path.GetFileName(attachment.GetString(Tags.PR_ATTACH_LONG_FILENAME_IW) ?? attachment.GetString(Tags.PR_ATTACH_FILENAME_IW) ?? ""); }
		}

		public object MAPIOBJECT
		{
			get { return new IAttachment(attachment, owner); }
		}

		public void SaveAsFile(string path)
		{
			File.WriteAllBytes(path, (attachment.Get(Tags.PR_ATTACH_DATA_BIN_IBINARY) as byte[]) ?? new byte[0]);
		}
	}

	public class Actions
	{
		private PostItem item;
		private string[] names;
		private FormDescription form;

		internal Actions(_PostItem item, FormDescription form)
		{
			this.item = (PostItem)item;
			this.form = form;
			names = form.Actions;
		}

		public int Count
		{
			get { return names.Length; }
		}

		public Action this[object index]
		{
			get
			{
				string name = index is int ? names[(int)index - 1] : Array.Find(names, n => string.Compare(n, index.ToString(), true) == 0);
				if (name == null)
					throw new COMException("The action " + index + " does not exist");
				return new Action(item, name, form.ReplyFields);
			}
		}
	}

	public class Action
	{
		private PostItem item;
		private string name;
		private string[] fields;

		internal Action(PostItem item, string name, string[] fields)
		{
			this.item = item;
			this.name = name;
			this.fields = fields;
		}

		public string Name
		{
			get { return name; }
		}

		public object Parent
		{
			get { return item; }
		}

		/// <summary>Makes the response item (a post of the same form in the same folder), raises CustomAction, and answers the response unless a handler cancels</summary>
		public object Execute()
		{
			PostItem response = new PostItem(item.Application, new StoreMessage(item.Message.Folder));
			response.MessageClass = item.MessageClass;
			response.Subject = (name.ToLower().Contains("reply") ? "RE: " : "") + item.ConversationTopic;
			response.Body = "";
			foreach (string field in fields)
				if (item.UserProperties[field] != null)
					response.UserProperties.Add(field, OlUserPropertyType.olText, true, 1).Value = item.UserProperties[field].Value;
			if (item.RaiseCustomAction(this, response))
				return null;
			return response;
		}
	}

	[Serializable]
	public class FormDescription
	{
		private string messageClass;
		internal string[] Actions;
		internal string[] ReplyFields;

		internal FormDescription(string messageClass, string[] actions, string[] replyFields)
		{
			this.messageClass = messageClass;
			Actions = actions;
			ReplyFields = replyFields;
		}

		public string MessageClass
		{
			get { return messageClass; }
		}

		public void PublishForm(OlFormRegistry registry, object folder)
		{
			// registry and folder are ignored here, and every form goes into the one table kept
			// with the store, unlike Outlook, which publishes into the registry named.
			_Application.Forms[messageClass] = this;
		}
	}

	public class Explorers : IEnumerable
	{
		private _Application application;
		private List<Explorer> list = new List<Explorer>();
		public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

		internal Explorers(_Application application)
		{
			this.application = application;
		}

		public int Count
		{
			get { return list.Count; }
		}

		public Explorer this[int index]
		{
			get { return list[index - 1]; }
		}

		public Explorer Add(object folder, object displayMode)
		{
			Explorer explorer = new Explorer(application, (MAPIFolder)folder);
			list.Add(explorer);
			if (NewExplorer != null)
				NewExplorer(explorer);
			return explorer;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Explorer>(list).GetEnumerator();
		}
	}

	public class _Explorer
	{
		internal _Application Application;
		private MAPIFolder currentFolder;
		private List<object> selected = new List<object>();
		private Microsoft.Office.Core.CommandBars commandBars = new Microsoft.Office.Core.CommandBars();

		internal _Explorer(_Application application, MAPIFolder folder)
		{
			Application = application;
			currentFolder = folder;
		}

		public Microsoft.Office.Core.CommandBars CommandBars
		{
			get { return commandBars; }
		}

		public Selection Selection
		{
			get { return new Selection(selected); }
		}

		internal void SetSelection(IEnumerable<object> items)
		{
			selected = new List<object>(items);
		}

		public MAPIFolder CurrentFolder
		{
			get { return currentFolder; }
			set
			{
				currentFolder = value;
				selected.Clear();
				((Explorer)this).OnFolderSwitch();
			}
		}
	}

	public class Explorer : _Explorer
	{
		public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
		public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

		internal Explorer(_Application application, MAPIFolder folder) : base(application, folder)
		{
		}

		internal void OnFolderSwitch()
		{
			if (FolderSwitch != null)
				FolderSwitch();
		}

		/// <summary>Selects items of the current folder, as a click in the list does</summary>
		public void Select(params object[] items)
		{
			SetSelection(items);
			if (SelectionChange != null)
				SelectionChange();
		}
	}

	public class Selection
	{
		private List<object> items;

		internal Selection(List<object> items)
		{
			this.items = items;
		}

		public int Count
		{
			get { return items.Count; }
		}

		public object this[int index]
		{
			get { return items[index - 1]; }
		}
	}
}
