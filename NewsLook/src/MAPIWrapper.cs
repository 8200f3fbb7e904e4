/*
 * Wraps one MAPI message, one MAPI folder or both, opened through the MAPI33 library, and reads
 * and writes their properties, bodies, attachments and named properties. The static constructor
 * initializes MAPI and logs on, so every instance shares one session, and each instance
 * constructor calls MAPI33Logon so that session exists before any lookup. Folders are named by
 * backslash paths whose first part is a message store's display name. FindFolder resolves such a
 * path through the store's IPM subtree and FindSubFolder, and CreateFolder builds any missing
 * levels. Property writes go to the wrapped message through SetProps and are stored only when Save
 * runs, while Dispose releases what an instance holds and Uninitialise ends the shared session.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Outlook = Microsoft.Office.Interop.Outlook;
using MAPI33;
using evveno.NewsLook.Worker;
using System.Linq;
namespace NewsLook
{
	/// <summary>
	/// Not declared IDisposable, so its Dispose method runs only when a caller invokes it directly;
	/// a using statement cannot be used with it.
	/// </summary>
	class MAPIWrapper
	{
		bool logon = false;

		#region Statics

		/// <summary>
		/// One logon shared by all instances and static methods; MAPI33Logon sets it, and
		/// FindFolder, CreateFolder and the static helpers all pass it along.
		/// </summary>
		static MAPI33.IMAPISession session;
		/// <summary>
		/// Holds only the result of the second Initialize call, because that call overwrites the
		/// first result.
		/// </summary>
		static MAPI33.Error initError;

		/// <summary>
		/// Runs once per application domain, before the first use of the class. MAPI must be
		/// initialized before LogonEx, so the logon is the last step. The options object asks for
		/// notifications on multiple threads.
		/// </summary>
		static MAPIWrapper()
		{
			initError = MAPI33.MAPI.Initialize(null);
			MAPI33.MAPIINIT init = new MAPI33.MAPIINIT();
			init.Flags = MAPI33.MAPIINIT.FLAGS.MULTITHREAD_NOTIFICATIONS;
			initError = MAPI33.MAPI.Initialize(init);
			MAPI33Logon();
		}

		/// <summary>
		/// Logs on only when no session exists yet, so repeated calls from constructors cost
		/// nothing. The flags ask for the default profile, allow a logon dialog, let other clients
		/// share the session and skip mail spooling; any error other than SUCCESS becomes an
		/// InvalidOperationException.
		/// </summary>
		private static void MAPI33Logon()
		{
			if (session == null)
			{
				MAPI33.Error err = MAPI33.MAPI.LogonEx(IntPtr.Zero, null, null, MAPI33.MAPI.FLAGS.LOGON_UI | MAPI33.MAPI.FLAGS.ALLOW_OTHERS | MAPI33.MAPI.FLAGS.EXTENDED | MAPI33.MAPI.FLAGS.USE_DEFAULT | MAPI33.MAPI.FLAGS.NO_MAIL, out session);
				if (err != MAPI33.Error.SUCCESS)
					throw new InvalidOperationException("MAPI Logon failed: " + err.ToString());
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Which of these four fields is set depends on the constructor. Message methods such as
		/// GetValue, BigBody and SetField need mapiMessage, while ExistingForFolder and MessageIds
		/// need mapiFolder.
		/// </summary>
		Outlook.PostItem post;
		IntPtr pointer;
		MAPI33.IMessage mapiMessage;
		MAPI33.IMAPIFolder mapiFolder;

		/// <summary>
		/// Constructor directly with a MAPI message if you have it already
		/// </summary>
		public MAPIWrapper(MAPI33.IMessage message)
		{
			// The MAPI33 message is kept as given, with no folder attached.
			MAPI33Logon();
			mapiMessage = message;
		}

		/// <summary>
		/// The entryId string is handed to the MAPI33 ENTRYID string constructor; the EntryId and
		/// ParentEntryId methods below produce hex strings with no dashes. A missing folder throws
		/// before the message is opened.
		/// </summary>
		public MAPIWrapper(string folderName, string entryId)
		{
			MAPI33Logon();
			using (MAPI33.IUnknown iunknown = FindFolder(folderName, session))
			{
				mapiFolder = (MAPI33.IMAPIFolder)iunknown;
			}
			if (mapiFolder == null)
			{
				throw new Exception("MAPIWrapper Folder doesn't exist: " + folderName);
			}
			MAPI33.ENTRYID entryID = new MAPI33.ENTRYID(entryId);
			MAPI33.MAPI.TYPE typeObj;
			MAPI33.IUnknown iMess = null;
			try
			{
				mapiFolder.OpenEntry(entryID, MAPI33.IMessage.IID, MAPI33.IMAPIContainer.FLAGS.DEFAULT, out typeObj, out iMess);
				mapiMessage = (MAPI33.IMessage)iMess;
			}
			finally
			{
				if (iMess != null)
					iMess.Dispose();
			}

		}
		#region Constructor With FolderName
		/// <summary>
		/// Resolves the path with FindFolder and throws a plain Exception naming the path when no
		/// folder matches, so a constructed instance always has mapiFolder set.
		/// </summary>
		public MAPIWrapper(string folderName)
		{
			MAPI33Logon();
			using (MAPI33.IUnknown iunknown = FindFolder(folderName, session))
			{
				mapiFolder = (MAPI33.IMAPIFolder)iunknown;
			}
			if (mapiFolder == null)
			{
				throw new Exception("MAPIWrapper Folder doesn't exist: " + folderName);
			}
		}

		/// <summary>
		/// Keeps the given folder without opening any message, which suits ExistingForFolder and
		/// MessageIds.
		/// </summary>
		public MAPIWrapper(MAPI33.IMAPIFolder folder)
		{
			MAPI33Logon();
			mapiFolder = folder;
		}

		/// <summary>
		/// similar to this(string) but with an additional parameter to also create a new message
		/// for the given target folder
		/// </summary>
		/// <param name="createMessage">a new message will be created is set to true</param>
		public MAPIWrapper(string folderName, bool createMessage) : this(folderName)
		{
			// CreateMessage runs only after this(folderName) has found the folder. The new message
			// exists in the store only after Save, and a failure throws ArgumentException with the
			// MAPI error.
			if (createMessage)
			{
				MAPI33.Error err = mapiFolder.CreateMessage(Guid.Empty, MAPI33.IMAPIFolder.FLAGS.DEFAULT, out mapiMessage);
				if (err != MAPI33.Error.SUCCESS)
					throw new ArgumentException("MAPIMessage Create failed from MAPIFolder " + err.ToString());
			}
		}
		#endregion

		/// <summary>
		/// Gets an instance of an already existing Outlook post message
		/// </summary>
		/// <param name="post">Outlook message</param>
		public MAPIWrapper(Outlook.PostItem post)
		{
			this.post = post;
			MAPI33Logon();

			// Turns Outlook's MAPIOBJECT into a raw IUnknown pointer so MAPI33 can wrap it as a
			// message; the pointer is kept so Dispose can release it.
			pointer = Marshal.GetIUnknownForObject(post.MAPIOBJECT);
			mapiMessage = (MAPI33.IMessage)pointer;
		}
		#endregion

		#region props & labels

		/// <summary>
		/// Builds a table of the folder's messages keyed by each message's "ReferenceId" named
		/// property. It returns null when the instance has no folder, and an empty table when the
		/// folder has no rows. Each row is opened in turn into mapiMessage because GetBinary,
		/// GetNamedProperty and GetString all read that field, so the order open, read, release
		/// matters. A message without the property gets the key "" from GetNamedProperty; only the
		/// first such message is kept, since later equal keys are skipped.
		/// </summary>
		public System.Collections.Hashtable ExistingForFolder()
		{
			Hashtable existing = null;
			if (mapiFolder != null)
			{
				MAPI33.Error err;
				MAPI33.IMAPITable iContentsTable;
				err = mapiFolder.GetContentsTable(MAPI33.IMAPIContainer.FLAGS.DEFAULT, out iContentsTable);
				MAPI33.Tags[] conversationColumns;
				// Only entry ids are requested; every other value is read from the opened message.
				conversationColumns = new MAPI33.Tags[] { MAPI33.Tags.PR_ENTRYID_IBINARY };

				err = iContentsTable.SetColumns(conversationColumns, MAPI33.IMAPITable.FLAGS.LIST_CURRENT);
				int rowCount = 0;
				iContentsTable.GetRowCount(out rowCount);
				existing = new Hashtable(rowCount);
				MAPI33.MapiTypes.Value[,] adpRows;
				// Asks for rowCount rows, so the whole table comes back in one query.
				err = iContentsTable.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.LIST_CURRENT, out adpRows);
				iContentsTable.Dispose();
				if (rowCount > 0)
				{
					for (int row = 0; row <= adpRows.GetUpperBound(0); row++)
					{

						MAPI33.IUnknown iOpenedMessage = null;
						try
						{
							MAPI33.ENTRYID openMe = new MAPI33.ENTRYID(((MAPI33.MapiTypes.MapiBinary)adpRows[row, 0]).Value);
							MAPI33.MAPI.TYPE typeObj;
							mapiFolder.OpenEntry(openMe, MAPI33.IMessage.IID, MAPI33.IMAPIContainer.FLAGS.DEFAULT, out typeObj, out iOpenedMessage);
							mapiMessage = (MAPI33.IMessage)iOpenedMessage;
							ThreadNode existingNode = new ThreadNode();
							existingNode.isExisting = true;
							existingNode.conversationIndex = GetBinary(MAPI33.Tags.PR_CONVERSATION_INDEX_IBINARY);
							existingNode.messageId = GetNamedProperty("ReferenceId");
							existingNode.ConversationTopic = GetString(MAPI33.Tags.PR_CONVERSATION_TOPIC_IW);
							if (!existing.Contains(existingNode.messageId))
								existing.Add(existingNode.messageId, existingNode);
						}
						catch (Exception er)
						{
							// A row that fails is logged, and the loop moves on to the next row.
							Logger.Log("MAPI loading existing: " + er.Message, er, LoggerType.Exceptions);
						}
						finally
						{
							if (mapiMessage != null)
								mapiMessage.Dispose();
							if (iOpenedMessage != null)
								iOpenedMessage.Dispose();
						}
					}
				}
			}
			// The cursor field is cleared, so after this call the instance no longer wraps a
			// message.
			this.mapiMessage = null;
			return existing;
		}
		#endregion

		#region Folder & stuff COM thing

		/// <summary>
		/// Walks the path one prefix at a time and creates each missing level under the last one
		/// found. For example, "\\S\A\B" checks "\\S", then "\\S\A" (creating A if absent), then
		/// "\\S\A\B" (creating B if absent). The first part must already name an existing store,
		/// since its top folder is the parent of the first created level.
		/// </summary>
		private static void CreateFolder(string folderName, MAPI33.IMAPISession staticSession)
		{
			// Drops the two leading backslashes, so "\\S\A" splits into ["S", "A"].
			string toFind = folderName.Substring(2);
			string[] parts = toFind.Split(new char[] { '\\' });
			string soFar = "\\\\" + parts[0];
			MAPI33.IUnknown lastFolder = FindFolder(soFar, staticSession);
			for (int i = 1; i < parts.Length; i++)
			{
				soFar += "\\" + parts[i];
				MAPI33.IUnknown candidateFolder = FindFolder(soFar, staticSession);
				if (candidateFolder != null)
				{
					if (lastFolder != null)
						lastFolder.Dispose();
					lastFolder = candidateFolder;
				}
				else
				{
					MAPI33.IMAPIFolder folderObj = null;
					var parentFolder = (MAPI33.IMAPIFolder)lastFolder;
					parentFolder.CreateFolder(MAPI33.IMAPIFolder.FOLDERTYPE.GENERIC, parts[i], "Created by NewsLook", MAPI33.IMAPIFolder.IID, MAPI33.IMAPIFolder.FLAGS.DEFAULT, out folderObj);
					folderObj.Dispose();
					parentFolder.Dispose();
					if (lastFolder != null)
						lastFolder.Dispose();
					// The new level is looked up again by its full path, so the next iteration has
					// an open parent.
					lastFolder = FindFolder(soFar, staticSession);
				}
			}
			lastFolder.Dispose();
		}

		/// <summary>
		/// Returns an open folder for a path such as "\\S\A\B", or null when the store or any level
		/// is missing. The caller owns the result and must dispose it. Store names must match
		/// exactly, while folder names below the store match without regard to case.
		/// </summary>
		private static MAPI33.IUnknown FindFolder(string folderName, MAPI33.IMAPISession staticSession)
		{
			string toFind = folderName.Substring(2);
			string[] parts = toFind.Split(new char[] { '\\' });
			MAPI33.IUnknown retValIUnknown = null;
			MAPI33.IMAPITable iMsgStoresTable = null;
			staticSession.GetMsgStoresTable(MAPI33.IMAPISession.FLAGS.DEFAULT, out iMsgStoresTable);
			MAPI33.Tags[] columns = new MAPI33.Tags[] { MAPI33.Tags.PR_ENTRYID_IBINARY, MAPI33.Tags.PR_DISPLAY_NAME_IW };
			iMsgStoresTable.SetColumns(columns, MAPI33.IMAPITable.FLAGS.LIST_CURRENT);

			int rowCount = 0;
			iMsgStoresTable.GetRowCount(out rowCount);
			MAPI33.MapiTypes.Value[,] adpRows = null;
			iMsgStoresTable.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.LIST_CURRENT, out adpRows);
			iMsgStoresTable.Dispose();
			// Scans every store row; rows whose display-name column did not come back as a string
			// are skipped.
			for (int r = 0; r <= adpRows.GetUpperBound(0); r++)
			{
				if (adpRows[r, 1].GetType() == typeof(MAPI33.MapiTypes.MapiString))
				{
					MAPI33.MapiTypes.MapiString v = adpRows[r, 1] as MAPI33.MapiTypes.MapiString;
					if (v.Value == parts[0])
					{
						MAPI33.ENTRYID queryAbleID = new MAPI33.ENTRYID(adpRows[r, 0]);
						MAPI33.IMsgStore store;
						staticSession.OpenMsgStore(IntPtr.Zero, queryAbleID, Guid.Empty, MAPI33.IMAPISession.FLAGS.NO_DIALOG | MAPI33.IMAPISession.FLAGS.BEST_ACCESS, out store);

						// Folders are searched from the store's IPM subtree root, so path levels
						// below the store name are counted from that root.
						MAPI33.Tags[] inMsgTags = new MAPI33.Tags[] { MAPI33.Tags.PR_IPM_SUBTREE_ENTRYID_IBINARY };
						columns = inMsgTags;
						MAPI33.MapiTypes.Value[] props = new MAPI33.MapiTypes.Value[] { new MAPI33.MapiTypes.MapiBinary(MAPI33.Tags.PR_IPM_SUBTREE_ENTRYID_IBINARY, new byte[] { }) };
						MAPI33.Error hErr = store.GetProps(columns, MAPI33.IMAPIProp.FLAGS.DEFAULT, out props);
						queryAbleID = new MAPI33.ENTRYID(((MAPI33.MapiTypes.MapiBinary)props[0]).Value);

						MAPI33.MAPI.TYPE typeObj;
						MAPI33.IUnknown topIUnknown = null;
						hErr = store.OpenEntry(queryAbleID, Guid.Empty, MAPI33.IMsgStore.FLAGS.MODIFY | MAPI33.IMsgStore.FLAGS.BEST_ACCESS, out typeObj, out topIUnknown);
						MAPI33.IMAPIFolder topFolder = (MAPI33.IMAPIFolder)topIUnknown;
						if (parts.Length == 1)
						{
							// the store alone: its top folder
							topFolder.Dispose();
							store.Dispose();
							return topIUnknown;
						}
						MAPI33.IUnknown subFolders = null;
						// The top folder's hierarchy table lists only its direct children, with
						// entry id, name and whether they have children.
						hErr = topFolder.OpenProperty(MAPI33.Tags.PR_CONTAINER_HIERARCHY_IOBJECT, MAPI33.IMAPITable.IID, 0, MAPI33.IMAPIProp.FLAGS.DEFAULT, out subFolders);
						MAPI33.IMAPITable iSubFolders = (MAPI33.IMAPITable)subFolders;
						MAPI33.Tags[] subStoreTags = new MAPI33.Tags[] { MAPI33.Tags.PR_ENTRYID_IBINARY, MAPI33.Tags.PR_DISPLAY_NAME_IW, MAPI33.Tags.PR_SUBFOLDERS_IB };
						columns = subStoreTags;
						hErr = iSubFolders.SetColumns(columns, MAPI33.IMAPITable.FLAGS.LIST_CURRENT);
						iSubFolders.GetRowCount(out rowCount);
						MAPI33.MapiTypes.Value[,] adpSubRows;
						hErr = iSubFolders.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.LIST_CURRENT, out adpSubRows);

						topIUnknown.Dispose();
						topFolder.Dispose();
						subFolders.Dispose();
						iSubFolders.Dispose();

						MAPI33.ENTRYID folderID = null;
						if (adpSubRows != null)
							for (int s = 0; s <= adpSubRows.GetUpperBound(0); s++)
							{
								string folderDisplayName = ((MAPI33.MapiTypes.MapiString)adpSubRows[s, 1]).Value;
								// The first child whose lowercased name equals parts[1] is opened;
								// with exactly two parts that folder is the result.
								if (folderDisplayName.ToLower().Equals(parts[1].ToLower()))
								{
									folderID = new MAPI33.ENTRYID(((MAPI33.MapiTypes.MapiBinary)adpSubRows[s, 0]).Value);
									hErr = store.OpenEntry(folderID, Guid.Empty, MAPI33.IMsgStore.FLAGS.MODIFY | MAPI33.IMsgStore.FLAGS.BEST_ACCESS, out typeObj, out retValIUnknown);
									MAPI33.IUnknown postResult = null;
									if (parts.Length == 2)
									{
										postResult = retValIUnknown;
										break;
									}
									MAPI33.IUnknown subTree = retValIUnknown;
									// Each later part goes down one level through FindSubFolder. A
									// null from any level ends the walk and leaves retValIUnknown
									// null, so the next store row is tried.
									for (int sp = 2; sp < parts.Length; sp++)
									{
										postResult = FindSubFolder(parts[sp], subTree, staticSession, store);
										subTree.Dispose();
										subTree = null;
										retValIUnknown = postResult;
										if (postResult == null)
										{
											retValIUnknown = null;
											break;
										}
										subTree = postResult; //Get ready for it
									}
									if (retValIUnknown != null)
									{
										break;
									}
								}
							}
						store.Dispose();
					}

					if (retValIUnknown != null)
					{
						break;
					}
				}
				if (retValIUnknown != null)
				{
					break;
				}
			}

			return retValIUnknown;
		}

		/// <summary>
		/// Opens the child of parentIUnknown whose name matches subFolderName without regard to
		/// case, taking the first match, or returns null. It disposes the parent it is given once
		/// the hierarchy rows are read, and the child is opened through the store that owns the
		/// parent.
		/// </summary>
		private static MAPI33.IUnknown FindSubFolder(string subFolderName, MAPI33.IUnknown parentIUnknown, MAPI33.IMAPISession staticSession, MAPI33.IMsgStore store)
		{
			MAPI33.IUnknown retValIUnknown = null;
			MAPI33.IMAPIFolder parent = (MAPI33.IMAPIFolder)parentIUnknown;
			MAPI33.MAPI.TYPE typeObj;
			MAPI33.Error folderError;
			MAPI33.Tags[] columns = new MAPI33.Tags[] { MAPI33.Tags.PR_ENTRYID_IBINARY, MAPI33.Tags.PR_DISPLAY_NAME_IW, MAPI33.Tags.PR_SUBFOLDERS_IB };
			MAPI33.IUnknown subFolders = null;
			folderError = parent.OpenProperty(MAPI33.Tags.PR_CONTAINER_HIERARCHY_IOBJECT, MAPI33.IMAPITable.IID, 0, MAPI33.IMAPIProp.FLAGS.DEFAULT, out subFolders);
			MAPI33.IMAPITable iSubFolders = (MAPI33.IMAPITable)subFolders;
			iSubFolders.SetColumns(columns, MAPI33.IMAPITable.FLAGS.LIST_CURRENT);
			int rowCount = 0;
			iSubFolders.GetRowCount(out rowCount);
			MAPI33.MapiTypes.Value[,] adpSubRows;
			folderError = iSubFolders.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.LIST_CURRENT, out adpSubRows);
			subFolders.Dispose();
			parent.Dispose();
			iSubFolders.Dispose();
			if (adpSubRows != null)
			{
				for (int s = 0; s <= adpSubRows.GetUpperBound(0); s++)
				{
					string folderDisplayName = ((MAPI33.MapiTypes.MapiString)adpSubRows[s, 1]).Value;
					if (folderDisplayName.ToLower() == subFolderName.ToLower())
					{
						MAPI33.ENTRYID folderID = new MAPI33.ENTRYID(((MAPI33.MapiTypes.MapiBinary)adpSubRows[s, 0]).Value);
						folderError = store.OpenEntry(folderID, Guid.Empty, MAPI33.IMsgStore.FLAGS.MODIFY | MAPI33.IMsgStore.FLAGS.BEST_ACCESS, out typeObj, out retValIUnknown);
						break;
					}
				}
			}
			return retValIUnknown;
		}

		/// <summary>
		/// Returns the folder's entry id, or null when GetProps fails or the first value is not
		/// binary.
		/// </summary>
		private MAPI33.ENTRYID EntryIdForFolder(string folderName)
		{
			MAPI33.IUnknown iunknown = FindFolder(folderName, session);
			MAPI33.IMAPIFolder folder = (MAPI33.IMAPIFolder)iunknown;
			iunknown.Dispose();
			MAPI33.MapiTypes.Value[] props = null;
			MAPI33.Error err = folder.GetProps(new MAPI33.Tags[] { MAPI33.Tags.PR_ENTRYID_IBINARY }, MAPI33.IMAPIProp.FLAGS.DEFAULT, out props);
			if (err != MAPI33.Error.SUCCESS)
				return null;
			MAPI33.ENTRYID entryId = null;
			MAPI33.MapiTypes.MapiBinary binProp = props[0] as MAPI33.MapiTypes.MapiBinary;
			if (binProp != null)
				entryId = new MAPI33.ENTRYID(binProp.Value);
			folder.Dispose();
			return entryId;
		}

		/// <summary>
		/// Only checks the path; nothing is created.
		/// </summary>
		public static bool FolderExists(string folderName) { return FolderExists(folderName, false); }

		/// <summary>
		/// With createIfNotFound it builds the path through CreateFolder and returns true without
		/// looking the folder up again. Any exception from CreateFolder passes to the caller.
		/// </summary>
		public static bool FolderExists(string folderName, bool createIfNotFound)
		{
			bool exists = false;
			MAPI33.IUnknown folder = FindFolder(folderName, session);
			if (folder != null)
			{
				folder.Dispose();
				exists = true;
			}
			else
				if (createIfNotFound)
				{
					CreateFolder(folderName, session);
					exists = true;
				}
			return exists;
		}

		/// <summary>
		/// Returns every entry id in the folder in table order. It returns null when there is no
		/// folder or the folder is empty. A row whose id cannot be read leaves a null slot in the
		/// array and is logged.
		/// </summary>
		public MAPI33.ENTRYID[] MessageIds()
		{
			MAPI33.ENTRYID[] retVal = null;
			if (mapiFolder != null)
			{
				MAPI33.Error err;
				MAPI33.IMAPITable iContentsTable;
				err = mapiFolder.GetContentsTable(MAPI33.IMAPIContainer.FLAGS.DEFAULT, out iContentsTable);
				MAPI33.Tags[] glanceColumns;
				glanceColumns = new MAPI33.Tags[]{
                        MAPI33.Tags.PR_ENTRYID_IBINARY
                };

				err = iContentsTable.SetColumns(glanceColumns, MAPI33.IMAPITable.FLAGS.LIST_CURRENT);

				int rowCount = 0;
				iContentsTable.GetRowCount(out rowCount);
				MAPI33.MapiTypes.Value[,] adpRows;
				err = iContentsTable.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.LIST_CURRENT, out adpRows);
				iContentsTable.Dispose();
				if (rowCount > 0)
				{
					retVal = new MAPI33.ENTRYID[rowCount];
					for (int row = 0; row <= adpRows.GetUpperBound(0); row++)
					{
						try
						{
							MAPI33.ENTRYID openThisMessage = new MAPI33.ENTRYID(((MAPI33.MapiTypes.MapiBinary)adpRows[row, 0]).Value);
							retVal[row] = openThisMessage;
						}
						catch (Exception er)
						{
							Logger.Log("MAPI loading existing: " + er.Message, er, LoggerType.Exceptions);
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Converts the string through the MAPI33 ENTRYID string constructor and moves the message
		/// by path.
		/// </summary>
		public static void MoveMessage(string destinationFolderName, string sourceFolderName, string entryId)
		{
			MAPI33.ENTRYID entryID = new MAPI33.ENTRYID(entryId);
			MoveMessage(destinationFolderName, sourceFolderName, entryID);
		}

		/// <summary>
		/// Both folders are looked up by path on every call. CopyMessages with the MOVE flag
		/// removes the message from the source folder. A failing MAPI result is logged and not
		/// thrown, while exceptions still reach the caller after the finally block releases the
		/// folders.
		/// </summary>
		public static void MoveMessage(string destinationFolderName, string sourceFolderName, MAPI33.ENTRYID entryId)
		{
			MAPI33.IUnknown iunknown = null;
			MAPI33.IMAPIFolder messagefolder = null;
			MAPI33.IUnknown iunknownMessageFolder = null;
			try
			{
				iunknownMessageFolder = FindFolder(sourceFolderName, session);
				messagefolder = (MAPI33.IMAPIFolder)iunknownMessageFolder;
				iunknown = FindFolder(destinationFolderName, session);
#pragma warning disable
				MAPI33.Error err = MAPI33.Error.SUCCESS;
				err = messagefolder.CopyMessages(new MAPI33.ENTRYID[] { entryId }, MAPI33.IMessage.IID, iunknown, MAPI33.IMAPIFolder.FLAGS.MOVE);

				if (err != MAPI33.Error.SUCCESS)
				{
					Logger.Log("Couldn't move msg " + err.ToString(), LoggerType.Exceptions);
					System.Console.WriteLine("");

				}
#pragma warning restore
			}
			finally
			{
				if (iunknown != null)
					iunknown.Dispose();
				if (iunknownMessageFolder != null)
					iunknownMessageFolder.Dispose();
				if (messagefolder != null)
					messagefolder.Dispose();
			}
		}

		#endregion
		#region Message

		/// <summary>
		/// The HTML body is a binary property, so BigBody decodes it as UTF-8.
		/// </summary>
		public string HtmlBody()
		{
			return BigBody(MAPI33.Tags.PR_HTML_IBINARY);
		}

		public string Body()
		{
			return BigBody(MAPI33.Tags.PR_BODY_W);
		}

		/// <summary>
		/// Opens the property as a stream, asks Stat for its size and reads that many bytes in one
		/// Read. Any failing step is logged and the result is null. The low 16 bits of a MAPI tag
		/// hold the property type: for 0x001F, the Unicode string type, the bytes decode as UTF-16,
		/// and for any other type as UTF-8.
		/// </summary>
		public string BigBody(MAPI33.Tags tag)
		{
			MAPI33.IUnknown iunknown = null;
			MAPI33.IStream iStream = null;
			string value = null;
			try
			{
				MAPI33.Error err = mapiMessage.OpenProperty(tag, MAPI33.IStream.IID, 0, MAPI33.IMAPIProp.FLAGS.DEFAULT, out iunknown);
				if (err != MAPI33.Error.SUCCESS)
					Logger.Log("MapiWrapper BigBody.OpenProperty returned " + err.ToString(), LoggerType.Exceptions);
				else
				{
					iStream = (MAPI33.IStream)iunknown;
					MAPI33.STATSTG statStg = null;
					MAPI33.STATFLAG statFlag = MAPI33.STATFLAG.DEFAULT;
					err = iStream.Stat(out statStg, statFlag);
					if (err != MAPI33.Error.SUCCESS)
						Logger.Log("MapiWrapper BigBody.Stat returned " + err.ToString(), LoggerType.Exceptions);
					else
					{
						int offset = 0;
						byte[] bytes = new byte[statStg.Size];
						err = iStream.Read(bytes, Convert.ToUInt32(bytes.Length), out offset);
						if (err != MAPI33.Error.SUCCESS)
							Logger.Log("MapiWrapper BigBody.Read returned " + err.ToString(), LoggerType.Exceptions);
						else
							value = (((uint)tag & 0xFFFF) == 0x001F ? Encoding.Unicode : Encoding.UTF8).GetString(bytes);
					}
				}
			}
			finally
			{
				if (iStream != null)
					iStream.Dispose();
				if (iunknown != null)
					iunknown.Dispose();
			}
			return value;
		}

		/// <summary>
		/// Returns [name, address] from each value's ToString. Any GetProps error other than
		/// SUCCESS throws an ApplicationException.
		/// </summary>
		public string[] SenderNameAndEMail()
		{
			MAPI33.MapiTypes.Value[] props = new MAPI33.MapiTypes.Value[2];
			MAPI33.Tags[] columns;
			columns = new MAPI33.Tags[] { MAPI33.Tags.PR_SENDER_NAME_IW, MAPI33.Tags.PR_SENDER_EMAIL_ADDRESS_IW };
			MAPI33.Error err = mapiMessage.GetProps(columns, MAPI33.IMAPIProp.FLAGS.DEFAULT, out props);
			if (err != MAPI33.Error.SUCCESS)
				throw new ApplicationException("MAPI.NameAndEMail returned " + err.ToString());
			string[] value = new string[2];
			value[0] = props[0].ToString();
			value[1] = props[1].ToString();
			return value;
		}


		/// <summary>
		/// Hex of the parent folder's entry id with the first four bytes (the ENTRYID flags)
		/// dropped and dashes removed; for example, bytes 00 00 00 00 AB CD give "ABCD". Returns
		/// null when the property cannot be read.
		/// </summary>
		public string ParentEntryId()
		{
			MAPI33.MapiTypes.MapiBinary propValue = GetValue(MAPI33.Tags.PR_PARENT_ENTRYID_IBINARY) as MAPI33.MapiTypes.MapiBinary;
			string entryId = null;
			if (propValue != null)
				if (!propValue.Equals(null))
				{
					entryId = BitConverter.ToString(propValue.Value, 4).Replace("-", "");

				}
			return entryId;
		}

		/// <summary>
		/// Returns one row per attachment: base64 of the content, then the file name. Content comes
		/// from the file at the attachment's path when that file exists, and otherwise from the hex
		/// text of the data column. Errors are logged and not thrown, so the result may be null or
		/// partly filled.
		/// </summary>
		public string[,] Attachments()
		{
			string[,] retVal = null;
			MAPI33.IMAPITable rows = null;
			try
			{
				MAPI33.Error err = mapiMessage.GetAttachmentTable(MAPI33.IMessage.FLAGS.DEFAULT, out rows);
				if (err == MAPI33.Error.SUCCESS)
				{
					int number = 0;
					err = rows.GetRowCount(out number);
					if (err == MAPI33.Error.SUCCESS)
					{
						MAPI33.Tags[] columns = new MAPI33.Tags[] { MAPI33.Tags.PR_ATTACH_DATA_BIN_IBINARY, MAPI33.Tags.PR_ATTACH_FILENAME_IW, MAPI33.Tags.PR_ATTACH_PATHNAME_IA };
						rows.SetColumns(columns, MAPI33.IMAPITable.FLAGS.LIST_CURRENT);
						MAPI33.MapiTypes.Value[,] values = null;
						err = rows.QueryRows(number, MAPI33.IMAPITable.FLAGS.LIST_CURRENT, out values);
						Logger.Log("MAPI Attachments.QueryTable returned " + err.ToString(), LoggerType.MessagePosting);
						if (values != null)
						{
							Logger.Log("MAPI found " + number.ToString() + " attachments " + values.GetUpperBound(0).ToString(), LoggerType.MessagePosting);
							retVal = new string[number, 2];
							for (int r = 0; r <= values.GetUpperBound(0); r++)
							{
								byte[] inBin = null;
								Logger.Log("MAPI found " + values[r, 2] + " attachment", LoggerType.MessagePosting);
								if (File.Exists(values[r, 2].ToString()))
								{
									FileStream stream = new FileStream(values[r, 2].ToString(), FileMode.Open);
									try
									{
										inBin = new byte[stream.Length];
										stream.Read(inBin, 0, inBin.Length);
									}
									finally
									{
										stream.Close();
									}
								}
								else
								{
									string hex = values[r, 0].ToString();
									// Two hex digits make one byte, so "0A1F" becomes { 0x0A, 0x1F
									// }.
									inBin = new byte[hex.Length / 2];
									int hexIndex = 0;
									for (int inn = 0; inn < inBin.Length; inn++)
									{
										//Take from string and convert to byte
										inBin[inn] = byte.Parse(hex.Substring(hexIndex, 2), System.Globalization.NumberStyles.HexNumber);
										hexIndex += 2;
									}
								}
								if (inBin != null)
									retVal[r, 0] = Convert.ToBase64String(inBin);
								retVal[r, 1] = values[r, 1].ToString();
							}
						}

						StringBuilder paths = new StringBuilder();
						// The log lists each row as "base64/name", with "null" for empty cells.
						for (int s = 0; s <= retVal.GetUpperBound(0); s++)
							paths.Append((retVal[s, 0] != null ? retVal[s, 0] : "null") + "/" + (retVal[s, 1] != null ? retVal[s, 1] : "null") + "\r\n");
						Logger.Log("Paths: " + paths.ToString(), LoggerType.MessagePosting);

					}
					else
						Logger.Log("Attachments.GetRowCount: " + err.ToString(), LoggerType.MessagePosting);
				}
				else
					Logger.Log("Attachments.GetTable: " + err.ToString(), LoggerType.MessagePosting);
			}
			catch (Exception er)
			{
				Logger.Log("getting Mapi.Attachments", er, LoggerType.Exceptions);
			}
			finally
			{
				if (rows != null)
					rows.Dispose();
			}
			return retVal;
		}

		/// <summary>
		/// Adds a by-value attachment (method 1) whose names come from filePath and whose data is
		/// the whole file. The file is deleted right after SetProps, whether or not that call
		/// succeeded. Only the attachment is saved here; the message still needs Save. Errors are
		/// logged and not thrown.
		/// </summary>
		public void AddAttachment(string filePath, string contentType)
		{
			MAPI33.IAttachment item = null;
			int number = 0;

			try
			{
				MAPI33.Error err = mapiMessage.CreateAttach(System.Guid.Empty, MAPI33.IMessage.FLAGS.DEFAULT, out number, out item);
				if (err == MAPI33.Error.SUCCESS)
				{
					MAPI33.SPropProblem[] problems = null;

					MAPI33.MapiTypes.Value[] atrVals = new MAPI33.MapiTypes.Value[7];
					// Both the long file name and the display name receive the full path as
					// passed.
					atrVals[0] = new MAPI33.MapiTypes.MapiString(MAPI33.Tags.PR_ATTACH_LONG_FILENAME_IW, filePath);
					atrVals[1] = new MAPI33.MapiTypes.MapiString(MAPI33.Tags.PR_DISPLAY_NAME_IW, filePath);
					atrVals[2] = new MAPI33.MapiTypes.MapiInt32(MAPI33.Tags.PR_ATTACH_METHOD_IL, 1);
					StringBuilder sb = new System.Text.StringBuilder(80);
					int result = 0;
					// GetShortPathName fills sb with up to 80 characters.
					try { result = evveno.NewsLook.Worker.Externs.GetShortPathName(filePath, sb, sb.Capacity); } catch (TypeLoadException) { sb.Append(Path.GetFileName(filePath)); } // no kernel32 off Windows
					string shortPath = sb.ToString();

					atrVals[3] = new MAPI33.MapiTypes.MapiString(MAPI33.Tags.PR_ATTACH_FILENAME_IW, shortPath);
					atrVals[4] = new MAPI33.MapiTypes.MapiString(MAPI33.Tags.PR_ATTACH_MIME_TAG_IW, contentType);
					atrVals[5] = new MAPI33.MapiTypes.MapiBinary(MAPI33.Tags.PR_ATTACH_TAG_IBINARY, new byte[] { 42, 134, 72, 134, 247, 20, 3, 10, 4 });
					FileStream source = new FileStream(filePath, FileMode.Open);
					byte[] data = new byte[source.Length];
					source.Read(data, 0, data.Length);
					source.Close();
					atrVals[6] = new MAPI33.MapiTypes.MapiBinary(MAPI33.Tags.PR_ATTACH_DATA_BIN_IBINARY, data);

					err = item.SetProps(atrVals, out problems);

					// From here the attachment data exists only in MAPI, because the source file
					// is removed.
					File.Delete(filePath);

					if (err == MAPI33.Error.SUCCESS)
						item.SaveChanges(0);
					else
						foreach (MAPI33.SPropProblem problem in problems)
						{
							Logger.Log("AddAttachment: " + problem.Index.ToString() + "/" + problem.Scode.ToString() + "/" + problem.Tag.ToString() + "/" + problem.ToString(), LoggerType.Exceptions);
						}
				}
			}
			catch (Exception el)
			{
				Logger.Log("AddAttachment: " + el.Message, el, LoggerType.Exceptions);
			}
			finally
			{
				if (item != null)
					item.Dispose();
			}
		}

		/// <summary>
		/// Reads the path property of an Outlook attachment through its MAPI object. It returns ""
		/// when GetProps hands back no values, and it releases both the MAPI33 wrapper and the raw
		/// pointer.
		/// </summary>
		public string AttachmentPath(Outlook.Attachment attached)
		{
			IntPtr mPointer = Marshal.GetIUnknownForObject(attached.MAPIOBJECT);
			MAPI33.IAttachment mAttachment = (MAPI33.IAttachment)mPointer;
			try
			{
				MAPI33.MapiTypes.Value[] props = null;
				MAPI33.Tags[] columns;
				columns = new MAPI33.Tags[] { MAPI33.Tags.PR_ATTACH_PATHNAME_IA };
				MAPI33.Error err = mAttachment.GetProps(columns, MAPI33.IMAPIProp.FLAGS.DEFAULT, out props);
				if (props != null)
					return props[0].ToString();
				return "";
			}
			finally
			{
				if (mAttachment != null)
					mAttachment.Dispose();
				Marshal.Release(mPointer);
			}
		}

		/// <summary>
		/// Returns "" when the property is missing, unreadable or not a string.
		/// </summary>
		public string GetString(MAPI33.Tags tag)
		{
			MAPI33.MapiTypes.MapiString propValue = GetValue(tag) as MAPI33.MapiTypes.MapiString;
			string value = "";
			if (propValue != null)
			{
				value = propValue.Value;
			}
			return value;
		}

		/// <summary>
		/// Returns null when the property is missing, unreadable or not binary.
		/// </summary>
		public byte[] GetBinary(MAPI33.Tags tag)
		{
			MAPI33.MapiTypes.MapiBinary propValue = GetValue(tag) as MAPI33.MapiTypes.MapiBinary;
			byte[] value = null;
			if (propValue != null)
			{
				value = propValue.Value;
			}
			return value;
		}


		/// <summary>
		/// Uses the same hex form as ParentEntryId, with the first four bytes dropped, but returns
		/// "" instead of null when the id cannot be read.
		/// </summary>
		public string EntryId()
		{
			MAPI33.MapiTypes.MapiBinary propValue = GetValue(MAPI33.Tags.PR_ENTRYID_IBINARY) as MAPI33.MapiTypes.MapiBinary;
			string value = "";
			if (propValue != null)
			{
				value = BitConverter.ToString(propValue.Value, 4).Replace("-", "");
			}
			return value;
		}

		/// <summary>
		/// Reads one property of the wrapped message and returns null on any GetProps error, which
		/// GetString, GetBinary and the SetField overloads treat as "absent".
		/// </summary>
		MAPI33.MapiTypes.Value GetValue(MAPI33.Tags tag)
		{
			MAPI33.MapiTypes.Value[] props = null;
			MAPI33.Error err = mapiMessage.GetProps(new MAPI33.Tags[] { tag }, MAPI33.IMAPIProp.FLAGS.DEFAULT, out props);
			if (err == MAPI33.Error.SUCCESS)
				return props[0];
			else
				return null;
		}
		/// <summary>
		/// Casts a raw numeric tag to MAPI33.Tags and writes it as a 32-bit integer.
		/// </summary>
		public void SetField(uint fieldTag, int i)
		{
			MAPI33.Tags tag = (MAPI33.Tags)fieldTag;
			SetField(tag, i);
		}
		/// <summary>
		/// Reuses the existing date value when there is one, otherwise builds a new one. The
		/// SetProps result is not checked, and nothing is stored until Save.
		/// </summary>
		public void SetField(MAPI33.Tags tag, DateTime date)
		{
			MAPI33.MapiTypes.Value value = GetValue(tag);
			MAPI33.MapiTypes.MapiSysTime dateTime = value as MAPI33.MapiTypes.MapiSysTime;
			if (dateTime == null)
				dateTime = new MAPI33.MapiTypes.MapiSysTime(tag, date);
			MAPI33.SPropProblem[] problems = null;

			dateTime.Value = date;

			MAPI33.Error err = mapiMessage.SetProps(new MAPI33.MapiTypes.Value[] { dateTime }, out problems);
		}

		/// <summary>
		/// Reuses the existing integer value when there is one, otherwise builds a new one. The
		/// SetProps result is not checked, and nothing is stored until Save.
		/// </summary>
		public void SetField(MAPI33.Tags tag, int i)
		{
			MAPI33.MapiTypes.MapiInt32 intValue = GetValue(tag) as MAPI33.MapiTypes.MapiInt32;
			if (intValue == null)
				intValue = new MAPI33.MapiTypes.MapiInt32(tag, i);
			MAPI33.SPropProblem[] problems = null;

			intValue.Value = i;

			MAPI33.Error err = mapiMessage.SetProps(new MAPI33.MapiTypes.Value[] { intValue }, out problems);
		}

		/// <summary>
		/// Unlike the other overloads, a failing SetProps is logged here; the change is stored only
		/// when Save runs.
		/// </summary>
		public void SetField(MAPI33.Tags tag, byte[] val)
		{
			MAPI33.MapiTypes.MapiBinary dataValue = GetValue(tag) as MAPI33.MapiTypes.MapiBinary;
			MAPI33.MapiTypes.Value value = dataValue;
			if (value == null)
			{
				dataValue = new MAPI33.MapiTypes.MapiBinary(tag, val);
				value = dataValue;
			}
			MAPI33.SPropProblem[] problems = null;

			dataValue.Value = val;

			MAPI33.Error err = mapiMessage.SetProps(new MAPI33.MapiTypes.Value[] { dataValue }, out problems);
			if (err != MAPI33.Error.SUCCESS)
				Logger.Log("MAPI.SetBinary failed: " + err.ToString(), LoggerType.Exceptions);
		}

		/// <summary>
		/// The SetProps result is not checked, and nothing is stored until Save.
		/// </summary>
		public void SetField(MAPI33.Tags tag, string val)
		{
			MAPI33.MapiTypes.MapiString dataValue = GetValue(tag) as MAPI33.MapiTypes.MapiString;
			MAPI33.MapiTypes.Value value = dataValue;
			if (value == null)
				dataValue = new MAPI33.MapiTypes.MapiString(tag, val);
			MAPI33.SPropProblem[] problems = null;

			dataValue.Value = val;

			MAPI33.Error err = mapiMessage.SetProps(new MAPI33.MapiTypes.Value[] { dataValue }, out problems);
		}

		/// <summary>
		/// FindItemInReferences returns "", so the index becomes a fresh GUID's 32 hex digits
		/// without dashes, which ASCII turns into 32 bytes. In the other branch, the OLE Automation
		/// date string is cut to eight characters, e.g. 12345.6789 becomes "12345.67", and appended
		/// to the found id.
		/// </summary>
		public void SetConversationIndex(string[] references)
		{
			int lastIndex = references.Length - 1;
			string conversationId = "";
			for (int r = lastIndex; r >= 0; r--)
				conversationId = FindItemInReferences(references);
			if (conversationId == "")
				conversationId = System.Guid.NewGuid().ToString().Replace("-", "");
			else
			{
				string timestamp = DateTime.Now.ToOADate().ToString();
				if (timestamp.Length > 8)
					timestamp = timestamp.Substring(0, 8);
				conversationId += timestamp;
			}
			if (conversationId != "")
			{
				byte[] conversationIdBin = System.Text.Encoding.ASCII.GetBytes(conversationId);
				SetField(MAPI33.Tags.PR_CONVERSATION_INDEX_IBINARY, conversationIdBin);
			}
		}

		string FindItemInReferences(string[] references)
		{
			string retVal = "";
			return retVal;
		}

		/// <summary>
		/// Stores all pending property changes on the wrapped message; any error other than SUCCESS
		/// throws an ApplicationException.
		/// </summary>
		public void Save()
		{
			MAPI33.Error err = mapiMessage.SaveChanges(MAPI33.IMAPIProp.FLAGS.DEFAULT);
			if (err != MAPI33.Error.SUCCESS)
				throw new ApplicationException("MAPI.SaveChanges returned " + err.ToString());
		}

		/// <summary>
		/// Returns "" when the name has no tag or the message has no string value for it.
		/// </summary>
		public string GetNamedProperty(string name)
		{
			string val = "";
			MAPI33.MapiTypes.MapiString mval = NamedProperty(name);
			if (mval == null)
				val = "";
			else
				val = mval.Value;
			return val;
		}

		/// <summary>
		/// When the message has no string value yet, the tag comes from GetTagForNamedProperty,
		/// which may create the name mapping, and PT_STRING8 is ORed into its type bits. Exceptions
		/// are written to the console and rethrown, and the value is stored only when Save runs.
		/// </summary>
		public void SetNamedProperty(string name, string val)
		{
			try
			{
				MAPI33.MapiTypes.Value val2 = NamedProperty(name);
				MAPI33.MapiTypes.MapiString hs = val2 as MAPI33.MapiTypes.MapiString;
				if (hs == null)
				{
					MAPI33.Tags tag = GetTagForNamedProperty(name);
					tag |= MAPI33.Tags.PT_STRING8;
					hs = new MAPI33.MapiTypes.MapiString(tag, val);
				}

				MAPI33.SPropProblem[] problems = null;

				hs.Value = val;

				MAPI33.Error err = mapiMessage.SetProps(new MAPI33.MapiTypes.Value[] { hs }, out problems);
			}
			catch (Exception er)
			{
				System.Console.WriteLine(er);
				throw;
			}
		}

		/// <summary>
		/// A tag of 0 means the name could not be mapped, so the value is reported as absent.
		/// </summary>
		MAPI33.MapiTypes.MapiString NamedProperty(string name)
		{
			MAPI33.MapiTypes.MapiString value = null;
			MAPI33.Tags tag = GetTagForNamedProperty(name);
			if (tag != 0)
				value = GetValue(tag) as MAPI33.MapiTypes.MapiString;
			else
				value = null;
			return value;
		}

		/// <summary>
		/// Maps a string name in the property set held in publicStrings to a property tag on this
		/// message. If the plain lookup fails, it asks again with CREATE so the name gets an id,
		/// and it returns 0 when that also fails.
		/// </summary>
		MAPI33.Tags GetTagForNamedProperty(string name)
		{
			MAPI33.Tags retval = 0;
			Guid publicStrings = new Guid(0x00020329, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);
			MAPI33.MAPINAMEID[] nameId = new MAPI33.MAPINAMEIDString[1];
			nameId[0] = new MAPI33.MAPINAMEIDString();
			nameId[0].guid = publicStrings;
			((MAPI33.MAPINAMEIDString)nameId[0]).name = name;
			MAPI33.Tags[] tags = null;
			MAPI33.Error err = mapiMessage.GetIDsFromNames(nameId, 0, out tags);
			if (err == MAPI33.Error.SUCCESS || tags.Length > 0 && retval != 0)
				retval = tags[0];
			else
			{
				err = mapiMessage.GetIDsFromNames(nameId, MAPI33.IMAPIProp.FLAGS.CREATE, out tags);
				if (err != MAPI33.Error.SUCCESS)
					retval = 0;
				else
					retval = tags[0];
			}
			return retval;
		}

		#endregion

		/// <summary>
		/// Releases, in order, the raw Outlook pointer, the message and the folder. Each release is
		/// in its own try block, so a failure in one does not stop the next.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (pointer != IntPtr.Zero)
					Marshal.Release(pointer);
			}
			catch { }
			try
			{
				if (mapiMessage != null)
					mapiMessage.Dispose();
			}
			catch { }
			try
			{
				if (mapiFolder != null)
					mapiFolder.Dispose();
			}
			catch { }
		}

		/// <summary>
		/// Logs off and releases the shared session, then undoes MAPI initialization. The static
		/// constructor never runs again in the same application domain, so no wrapper should be
		/// used after this call.
		/// </summary>
		public static void Uninitialise()
		{
			if (session != null)
			{
				session.Logoff(IntPtr.Zero, 0);
				session.Dispose();
			}
			MAPI33.MAPI.Uninitialize();
			MAPI33.MAPI.Uninitialize(); // once for each Initialize of the static constructor
		}
	}
}
