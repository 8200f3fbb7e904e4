/*
 * Static helpers for the Outlook add-in: they hold the shared Outlook Application and Connect
 * references, release COM objects, locate or create the NewsLookOutbox folder, map folders and
 * post items back to configured servers and groups, and build the list of servers to collect from.
 * outlookApplication must be set before the outbox and version members are used. A server's folder
 * is recognised by a full folder path that starts with the server's FolderName, and a group's
 * folder by its name.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;

using evveno.NewsLook.Worker;

namespace NewsLook
{
	internal class ComUtil
	{
		private ComUtil()
		{
		}

		public static Microsoft.Office.Interop.Outlook.Application outlookApplication;

		public static Connect connect;

	    /// <summary>
	    /// Calls Marshal.ReleaseComObject until the wrapper's reference count reaches zero, so the
	    /// object is fully released even if it was handed out several times; any exception, such as
	    /// for a non-COM object, is ignored.
	    /// </summary>
	    public static void ReleaseComObject(object o)
		{
			try
			{
                if(o!=null)
					while(true) 
					{
						 int count = Marshal.ReleaseComObject(o);
						 if(count <= 0) {break;}
					}
			}
			catch(System.Exception){}
		}

		/// <summary>
		/// Cached full path of the outbox subfolder, rebuilt when empty or when the cached folder
		/// no longer exists.
		/// </summary>
		private static string newsLookOutboxName;
		public static string NewsLookOutboxName
		{
			get
			{
				// The cached path is checked on every read and dropped if its folder has gone.
				if(newsLookOutboxName != null && newsLookOutboxName != "")
					if(!MAPIWrapper.FolderExists(newsLookOutboxName,false))
						newsLookOutboxName ="";
				if(newsLookOutboxName == null || newsLookOutboxName == "") 
				{
					NameSpace nSpace          = null;
					MAPIFolder outbox         = null;

					try
					{
						nSpace                = outlookApplication.GetNamespace("MAPI");
						outbox                = nSpace.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
                        // Example: an outbox at \Mailbox\Outbox gives
                        // \Mailbox\Outbox\NewsLookOutbox.
                        newsLookOutboxName    = outbox.FullFolderPath+"\\NewsLookOutbox";
					    //Create folder if not exists
						MAPIWrapper.FolderExists(newsLookOutboxName,true);
					}
					catch(System.Exception e)
					{
						// On failure the error is logged and the property returns whatever was
						// cached, which may be null or empty.
						Logger.Log("ComUtil.OutboxName: "+e.Message,e,LoggerType.Exceptions);
					}
					finally
					{
						ReleaseComObject(nSpace);
						ReleaseComObject(outbox);
					}
				}
				return newsLookOutboxName;
			}
		}

		/// <summary>
		/// Reads NewsLookOutboxName first so the folder is set up, then looks it up by name under
		/// the default outbox; it returns null on error, and the returned folder is not released
		/// here.
		/// </summary>
		public static MAPIFolder NewslookOutbox()
		{
			string foldPath             = NewsLookOutboxName;
			NameSpace nSpace          = null;
			MAPIFolder outbox         = null;
			MAPIFolder newsLookOutbox = null;

			try
			{
				nSpace             = outlookApplication.GetNamespace("MAPI");
				outbox             = nSpace.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
				newsLookOutbox     = outbox.Folders["NewsLookOutbox"] as MAPIFolder;
			}
			catch(System.Exception e)
			{
				Logger.Log("ComUtil.OutboxName: "+e.Message,e,LoggerType.Exceptions);
			}
			finally
			{
				ReleaseComObject(nSpace);
				ReleaseComObject(outbox);
			}
			return newsLookOutbox;
		}

		/// <summary>
		/// True when Outlook's version string begins with "10.".
		/// </summary>
		public static bool IsOutlook2002{get{return outlookApplication.Version.IndexOf("10.") == 0;}}

        public static string FolderNameForPost(PostItem post)
		{
			MAPIFolder folderParent     = post.Parent as MAPIFolder;
			string fname                = folderParent.FolderPath;
			ReleaseComObject(folderParent);
			return fname;
		}

		/// <summary>
		/// Resolves the server through the post's parent folder and releases that folder
		/// afterwards, even if the lookup throws.
		/// </summary>
		public static NNTPServer ServerForItem(PostItem post)
		{
			MAPIFolder folderParent     = post.Parent as MAPIFolder;
			try
			{
				return ServerForItem(folderParent);
			}
			finally
			{
				if(folderParent != null)
					ReleaseComObject(folderParent);
			}
		}

		/// <summary>
		/// Matches group names exactly and case-sensitively; returns null when the parent is not a
		/// folder or no group matches.
		/// </summary>
		public static NewsGroup GroupForItem(PostItem post,NNTPServer server)
		{
			MAPIFolder folderParent     = post.Parent as MAPIFolder;
			try
			{
				if(folderParent != null)
				{
					foreach(NewsGroup ng in server.Groups)
						if(ng.Name == folderParent.Name)
							return ng;
				}
				return null;
			}
			finally
			{
				if(folderParent != null)
					ReleaseComObject(folderParent);
			}
		}

		/// <summary>
		/// Returns the first server that has a group named like the folder and whose FolderName
		/// begins the folder's full path. Example: FolderName \News and folder \News\comp.lang
		/// match when the server has a group comp.lang.
		/// </summary>
		public static NNTPServer ServerForItem(MAPIFolder groupFolder)
		{
			if(groupFolder != null)
			{
				foreach(NNTPServer server in Bootstrap.Servers.Values)
					foreach(NewsGroup ng in server.Groups)
						if(ng.Name == groupFolder.Name && 
							groupFolder.FullFolderPath.IndexOf(server.FolderName) == 0)
							return server;
			}
			return null;
		}

		/* Newsgroup */
		public static bool FolderIsGroupFolder(MAPIFolder f)
		{
			// Like ServerForItem, but compares names case-insensitively and skips servers with no
			// FolderName.
			bool success = false;
			if(f != null)
			{
				foreach(NNTPServer server in Bootstrap.Servers.Values)
				{
					if(server.FolderName != null && server.FolderName != "")
					{
						if(f.FullFolderPath.IndexOf(server.FolderName) == 0)
						{
							foreach(NewsGroup group in server.Groups)
							{
								if(group.Name.ToLower() == f.Name.ToLower())
								{
									success = true;
									break;
								}
							}
						}
					}
				}
			}
			return success;
		}

        /// <summary>
        /// used as part of the collection.
        /// Returns a list of servers which include the Outlook folder, the local MessageStores,
        /// ie those which are can be collected from .
        /// </summary>
		public static NNTPServer[] ServersCapableOfCollection(CollectionSet collectionGroup)
		{
			NNTPServer[] servers = null;
			Logger.Log("ServersCapableOfCollecting",collectionGroup == null ? "All" : collectionGroup.Name,LoggerType.CollectionDetails);
			
			SortedList serversTried = new SortedList();

		    Hashtable hServers = new Hashtable();
			
		    // For a collection set, each member's server is copied once with its connection
		    // details and given copies of only those member groups whose folders exist or can be
		    // set up; the configured objects are left unchanged.
		    if(collectionGroup != null)
		    {
                foreach(CollectMember collectionMember in collectionGroup.Members.Values)
				{
				   NNTPServer serverCopy = null;

					if(hServers.Contains(collectionMember.ServerName))
						serverCopy = hServers[collectionMember.ServerName] as NNTPServer;
					else
					{
						NNTPServer rawServer = Bootstrap.Server(collectionMember.ServerName);
						if(rawServer != null && MAPIWrapper.FolderExists(rawServer.FolderName,true))
						{
							/* copy */
							serverCopy = new NNTPServer();
							serverCopy.ServerName = rawServer.ServerName;
							serverCopy.FolderId   = rawServer.FolderId;
							serverCopy.FolderName = rawServer.FolderName;
							serverCopy.PassWord   = rawServer.PassWord;
							serverCopy.Port   = rawServer.Port;
							serverCopy.IsSsl   = rawServer.IsSsl;
							serverCopy.ServerType   = rawServer.ServerType;
							serverCopy.ServerUrl   = rawServer.ServerUrl;
							serverCopy.StoreId   = rawServer.StoreId;
							serverCopy.UserName   = rawServer.UserName;
							
							hServers.Add(collectionMember.ServerName,serverCopy);
						}
					}

				    if(serverCopy != null)
				    {
					   NNTPServer rawServer = Bootstrap.Server(collectionMember.ServerName);
					   if(rawServer != null)
					   {
						   NewsGroup rawGroup = rawServer[collectionMember.GroupName];
						   if(rawGroup != null)
						       if(MAPIWrapper.FolderExists(rawServer.FolderName+"\\"+rawGroup.Name,true))
						       {
							       /* copy */
							       NewsGroup groupCopy = new NewsGroup();
							       // The copy carries the configured LastMessageSequence;
							       // SaveBaseServer later writes results back to the configured
							       // group of the same name.
							       groupCopy.IsSubscribed        = true; 
                                   groupCopy.Name                = collectionMember.GroupName;
							       groupCopy.LastMessageSequence = rawGroup.LastMessageSequence;
							       groupCopy.FolderName          = rawGroup.FolderName;
							       serverCopy.Groups.Add(groupCopy);
						       }
					   }
				    }
				
                }
                foreach(string key in hServers.Keys)
                {
                    NNTPServer copied = hServers[key] as NNTPServer;
                    if(copied != null)
                        serversTried.Add(copied.ServerName,copied);
                }
		    }
            else /* All servers */
            {
                // Without a set, the configured servers themselves are used, with all their
                // groups.
                serversTried = Bootstrap.Servers;
            }
			
            //Now check to see if the folders really exist, this can easily happen
            //Any servers without valid folders are not eligible for collection
            //Any groups without valid folders are not eligible for collection
            ArrayList capable = new ArrayList();
			Logger.Log("ServersCapableOfCollecting",LoggerType.CollectionDetails);
			// A server qualifies only if its folder exists and at least one group folder exists or
			// can be set up; e.g. a server with three groups none of which has a folder is
			// dropped.
			foreach(NNTPServer serv in serversTried.Values)
			{
				if(MAPIWrapper.FolderExists(serv.FolderName))
				{
					int goodGroups = 0;
					foreach(NewsGroup grp in serv.Groups)
						if(MAPIWrapper.FolderExists(serv.FolderName+"\\"+grp.Name,true))
							goodGroups++;
					if(goodGroups > 0) 
						capable.Add(serv);
				}
			}
			
			Logger.Log("ServersCapableOfCollecting found: "+capable.Count.ToString(),LoggerType.CollectionDetails);
			// Returns null rather than an empty array when no server qualifies.
			if(capable.Count > 0)
				servers = (NNTPServer[])capable.ToArray(typeof(NNTPServer));
			return servers;	
		}

	}
}
