/*
 * Downloads new messages for the groups of one NNTP server on a worker thread, drops ids already
 * known or cross-posted, and passes the rest on to be filed into folders. ThreadEntry either runs
 * Collect itself or, when thread-per-group is on and there are several groups, starts one child
 * CollectionThread per group and polls them. Collect calls StartRetrieval for each group, which
 * picks a transport and passes the results to RaiseGroupCollectionComplete. All instances of one
 * run share existingMessageStore, a server → group → message-id table that is used under a lock.
 * Progress reaches the UI through TellProgress, and SaveBaseServer copies the group statistics
 * back to the configured server at the end.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;

using evveno.NewsLook.Worker;

namespace NewsLook
{

	internal class CollectionThread
	{
        private NNTPServer         server             = null;
		/// <summary>
		/// Shared with every child thread: keyed by server name, each value a Hashtable keyed by
		/// server name plus group name, whose values are Hashtables of message id to ThreadNode;
		/// e.g. server "s" and group "g" give the group key "sg".
		/// </summary>
		private Hashtable existingMessageStore = null;
		private TreeViewProgress   tvProgress         = null;
		/// <summary>
		/// Cross-post scope read from settings in the per-server path: 1 searches every group store
		/// of this server, 2 searches every server's stores, and any other value searches only this
		/// group's own store.
		/// </summary>
		private int           crosspostDetection = 0;
		/// <summary>
		/// Set by RaiseGroupCollectionComplete to the store of the group being processed and read
		/// again there for the final TotalMessages count.
		/// </summary>
		private Hashtable     thisGroupStore          = null;
		/// <summary>
		/// Handshake flag: ThreadEntry sets it true when its work ends, then spins until another
		/// thread clears it through Stop or the Waiting setter.
		/// </summary>
		private bool		  waiting			 = false;
		/// <summary>
		/// True only while ThreadEntry's collection work runs, before the final wait.
		/// </summary>
		private bool			 working			= false;

		public CollectionThread(NNTPServer server,TreeViewProgress tvProgress,Hashtable existingMessageStore)
		{
			this.server             = server;
			this.tvProgress         = tvProgress;
			this.existingMessageStore = existingMessageStore;
		}

		public bool Waiting
		{get{return waiting;}set{waiting = value;}}

		/// <summary>
		/// Clears the flag that the end of ThreadEntry is polling, so the thread can return.
		/// </summary>
		public void Stop()
		{
			waiting = false;
		}

		public bool Working
		{
			get{return working;}
		}
		public void ThreadEntry()
		{   
			working = true;
			try
			{
				bool threadPerGroup = Bootstrap.NewsLookSystem().ThreadPerGroup;
				// Children built by SubThreadGroups carry exactly one group each, so they always
				// take the per-server branch below and read their own crosspostDetection.
				if(threadPerGroup && server.Groups.Count > 1)
				{
					Logger.Log("Thread per group",LoggerType.DebugFocus);
					SubThreadGroups();
				}
				else
				{
					Logger.Log("Thread per Server",LoggerType.DebugFocus);
					crosspostDetection = Bootstrap.NewsLookSystem().Crosspost;
					Collect();
				}			
				// Runs in both branches, so each child saves its own group and the parent then
				// saves its server's groups again.
				SaveBaseServer(server);
				Logger.Log("Collector thread "+server.ServerName+" "+Thread.CurrentThread.Name+" waiting for death",LoggerType.CollectionDetails);
			}
			finally
			{
				// Runs even after an exception: the thread marks itself finished and then polls
				// every 500 ms until an owner clears waiting, so it never ends on its own.
				working = false;
				waiting = true;
				while(waiting)Thread.Sleep(500);
			}
		}

		/// <summary>
		/// Starts one lowest-priority background thread per group, each on a copy of the server
		/// holding only that group, then polls until every child has finished and been released.
		/// </summary>
		private void SubThreadGroups()
		{
			CollectionThread[] groupThreads = new CollectionThread[server.Groups.Count];
			Thread[] threads                = new Thread[server.Groups.Count];
			int started = 0;

			foreach(NewsGroup group in server.Groups)
			{
				// The copy takes the connection details but only this one group, so the child's
				// Groups.Count is 1.
				NNTPServer ns                      = new NNTPServer();
				ns.ServerName                      = server.ServerName;
				ns.ServerUrl                       = server.ServerUrl;
				ns.UserName                        = server.UserName;
				ns.PassWord                        = server.PassWord;
				ns.Port                            = server.Port;
				ns.ServerType                      = server.ServerType;
				ns.Groups.Add(group);
				CollectionThread collectionThread  = new CollectionThread(ns,tvProgress,existingMessageStore);
				Thread thread                      = new Thread(new ThreadStart(collectionThread.ThreadEntry));
				thread.Name                        = "SubThreadGroups."+ns.ServerName+"."+group.Name;
				thread.IsBackground                = true;
				thread.Priority                    = ThreadPriority.Lowest;
				groupThreads[started]              = collectionThread;
				threads[started]                   = thread;
				thread.Start();
				started++;
				// Spaces consecutive thread starts 10 ms apart.
				System.Threading.Thread.Sleep(10);
			}

			try
			{
				while(true)
				{
					// Counts children still working; a finished child is released and its slot set
					// to null, so it is not counted on later passes.
					int running = 0;
					Thread.Sleep(100);
					for(int i=0;i<groupThreads.Length;i++)
					{
						CollectionThread collectionThread = groupThreads[i];
						if(collectionThread != null)
						{
							if(collectionThread.Waiting)
							{
								Thread thread = threads[i];
								if(thread != null)
								{
									// Clearing Waiting ends the child's wait loop; the 500 ms
									// sleep and a Join bounded to 500 ms give it time to return,
									// and the slot is dropped whether or not Join succeeded.
									collectionThread.Waiting = false;
									System.Threading.Thread.Sleep(500);
									thread.Join(500);
									groupThreads[i] = null;
								}
							}
							else
								running++;
						}
					}
					// Ends once every child has been released; a child not yet reporting Waiting
					// keeps the loop going.
					if(running == 0) break;
				}
			}
			catch(ThreadInterruptedException)
			{   /* This can be interrupted by the main threads abort */
				Logger.Log("CollectionThread.SubThreadGroups - Interrupted, aborting threads "+Thread.CurrentThread.Name,LoggerType.CollectionDetails);
				// On an interrupt every child thread is aborted, and any error from Abort is
				// ignored.
				if(threads != null)
				{
					for(int i=0;i<threads.Length;i++)
					{
						Thread thread = threads[i];
						if(thread != null)
						{
							try
							{
								thread.Abort();
							}
							catch{}
						}
					}
				}
			}
		}
	
       
	   /// <summary>
	   /// Collects the groups in turn; an exception in one group is logged and reported as Aborted
	   /// and the loop goes on to the next group, while a thread interrupt is rethrown to end the
	   /// whole run.
	   /// </summary>
	   private void Collect()
	   {
		   int maxEver      = Bootstrap.NewsLookSystem().MaxMessagesEver;
		   int maxFirstTime = Bootstrap.NewsLookSystem().MaxMessagesOnFirstRead; 
		   string name = "";

		   //It is usual for servers to start providing messages at server sequence 1
		   //a new subscription and collection will immediately set the upper limit of
		   //messages to be read to maxFirstTime. Thereafter downloads will be incremental,
		   //provided that they are in the same sequence as earlier.
		   //If not then follow the same pattern as first time
		   foreach(NewsGroup group in server.Groups)
		   {
		       name = group.Name;
			   // Example: a group with LastCollected at DateTime.MinValue or LastMessageSequence 0
			   // asks for maxFirstTime messages; any other group asks for maxEver.
			   int howMany = maxEver;
		       if(group.LastCollected == DateTime.MinValue ||
                  group.LastMessageSequence == 0)
		           howMany = maxFirstTime;

		       try
		       {	
	   		      StartRetrieval(server,group,howMany);
		       }
	           catch(ThreadInterruptedException)
	           {   
		          /* Let this interrupt propagate up */
				   throw;
	           }
	       	   catch(Exception e)
			   {
				   Logger.Log("Collection Thread "+server.ServerName+" "+Thread.CurrentThread.Name+" errored on group "+name,e,LoggerType.Exceptions);
				   TellProgress(server,group,0,CollectionState.Aborted,e);
			   }
		   }

	   }
	   
	   /// <summary>
	   /// Reports Collecting, fetches up to maxMessages over one of three transports and, when a
	   /// table of messages comes back, reports Threading, filters and files them, then reports
	   /// Done.
	   /// </summary>
	   private void StartRetrieval(NNTPServer server,NewsGroup group,int maxMessages)
	   {
		   TellProgress(server,group,0,CollectionState.Collecting,null);

           Hashtable returnObjects = null;

           if(server.IsNewsLookHome())
           {
               HttpNntp httpNntp = new HttpNntp();
				  // HttpNntp failures are handled here and leave returnObjects null, so no
				  // Threading or Done report follows the Aborted one.
				  try
				  {
                     returnObjects = httpNntp.CollectLastXMessages(server,group,maxMessages);
				  }
				  catch(Exception e)
				  {
						Logger.Log("HttpNntp collection "+server.ServerName+" "+Thread.CurrentThread.Name,e,LoggerType.Exceptions);
						TellProgress(server,group,0,CollectionState.Aborted,e);
				  }
           }
           else if(server.IsViaEvveno())
           {
               //The evveno web service which talks NNTP
               HttpProxy httpProxy = new HttpProxy(server);
               // Exceptions from the proxy are not caught here; they reach Collect, which logs
               // them and reports Aborted.
               returnObjects       = httpProxy.CollectLastXMessages(server,group,maxMessages);
           }
           else
           {
               
               NNTPWorker        worker      = null;

			   try
			   {
				   try
				   {
					   worker = new NNTPWorker(server);
					   returnObjects            = worker.CollectLastXMessages(group,maxMessages);
				   }
				   catch(ThreadInterruptedException)
				   {
					   Logger.Log("CollectionThread "+server.ServerName+" "+Thread.CurrentThread.Name,"StartRetrieval Thread Interrupted",LoggerType.CollectionDetails);
					   throw;
				   }
			   }
			   finally
			   {
				   // The worker is disposed after success, failure or interrupt; it is still null
				   // if its constructor threw.
				   if(worker != null) 
					   worker.Dispose();
			   }
           }

		   if(returnObjects != null)
		   {
			  TellProgress(server,group,returnObjects.Count,CollectionState.Threading,null);

	 		  GroupCollectionEventArgs e = new GroupCollectionEventArgs();
			  e.Messages   = returnObjects;
			  e.Group       = group;
		     e.GroupName   = group.Name;
		     e.Server      = server;
		     e.ServerName  = server.ServerName;	
		     RaiseGroupCollectionComplete(e);
			  
		      TellProgress(server,group,returnObjects.Count,CollectionState.Done,null);
		   }

	   }


        /// <summary>
        /// Process messages as they are collected. 
        /// </summary>
       private void RaiseGroupCollectionComplete(GroupCollectionEventArgs e)
	   {
		   int cntCrosspost = 0;
		   int cntOK = 0;
		   Hashtable retVals = new Hashtable();
		   // The lock covers finding or creating the group store, the cross-post scan and adding
		   // new nodes; filing through FolderHandler runs after the lock is released.
		   lock(existingMessageStore) // the sub-threads of one server (thread per group) share the store
		   {
			thisGroupStore = null;
		   // When the server already has a node, the group store is fetched or created under
		   // server name plus group name; a server node that is not a Hashtable leaves
		   // thisGroupStore null.
		   if(existingMessageStore.Contains(e.ServerName))
		   {
		       Hashtable ht = existingMessageStore[e.ServerName] as Hashtable;
			   if(ht != null)
				   if(ht.Contains(e.ServerName+e.GroupName))
					   thisGroupStore = ht[e.ServerName+e.GroupName] as Hashtable;
		           else
			       {
		   		       thisGroupStore = new Hashtable();
			           ht.Add(e.ServerName+e.GroupName,thisGroupStore);
			       }
		   }
		   else
		   {
			   //First time for this initialize everything
		       Hashtable serverNode = new Hashtable();
		       existingMessageStore.Add(server.ServerName,serverNode);
		       thisGroupStore = new Hashtable();
		       serverNode.Add(e.ServerName+e.GroupName,thisGroupStore);
		   }
	
		   //Find all cross postings from OTHER groups and ...
		   Hashtable allMessageIds = new Hashtable();
		   // This group's own store is always searched, so an id already held for this group is
		   // counted like a cross-post and not added again.
		   allMessageIds.Add(e.ServerName+e.GroupName,thisGroupStore);

		   if(crosspostDetection == 1)
		   {//within Servers

			   if(existingMessageStore.Contains(e.ServerName))
			   {
				   Hashtable thisServerStore = existingMessageStore[e.ServerName] as Hashtable;
				   foreach(string groupKey in thisServerStore.Keys)
				   {
					   Hashtable groupStore = thisServerStore[groupKey] as Hashtable;
					   if(groupStore != null)
						  if(!allMessageIds.Contains(e.ServerName+groupKey))
						     allMessageIds.Add(e.ServerName+groupKey,groupStore);
				   }
			   }
		   }
		   else if(crosspostDetection == 2)
		   {//Among all Servers anywhere
			   // Gathers the store of every group of every server in the shared table.
			   foreach(string serverKey in existingMessageStore.Keys)
			   {
				   Hashtable thisServerStore = existingMessageStore[serverKey] as Hashtable;
				   if(thisServerStore != null)
				   {
				       foreach(string groupKey in thisServerStore.Keys)
				       {
					       Hashtable groupStore = thisServerStore[groupKey] as Hashtable;
					       if(groupStore != null)
						       if(!allMessageIds.Contains(serverKey+groupKey))
						           allMessageIds.Add(serverKey+groupKey,groupStore);
				       }
				   }
			   }
		   }

		   // Each message is checked against every gathered store; a match clears its MessageId
		   // and counts as a cross-post. Example: 10 messages of which 3 ids are already in some
		   // store give cntCrosspost 3 and at most 7 new ThreadNodes.
		   foreach(NewsMessage newsMessage in e.Messages.Values)
		   {
			   bool found = false;
			   foreach(string key in allMessageIds.Keys)
			   {
				   Hashtable groupStore = allMessageIds[key] as Hashtable;
				   if(groupStore.Contains(newsMessage.MessageId))
				   {
					   newsMessage.MessageId = null; //remove it as no record should say that we have it
					   cntCrosspost++;
					   found = true;
					   break;
				   }
			   }
			   if(!found && thisGroupStore != null)
				   if(!thisGroupStore.Contains(newsMessage.MessageId))
				   {
					   //This message is new to this group
					   ThreadNode node    = new ThreadNode();
					   node.ConversationTopic = newsMessage.ConversationTitle;   
					   node.conversationIndex = null;
					   node.isExisting        = false;
					   node.messageId         = newsMessage.MessageId;
					   node.message           = newsMessage;
					   // Recording the id in the shared store means a repeat of the same id later
					   // in this batch, or in another group's collection, is found as a duplicate.
					   thisGroupStore.Add(newsMessage.MessageId,node); //Be the keeper of the information!
					   cntOK++;
					   retVals.Add(node.messageId,node);
				   }
		   }
		   }
		   
		   //... finally inform about what our situation is
		   Logger.Log("Crosspost detection "+e.ServerName+"/"+e.GroupName+": "+e.Messages.Count.ToString()+
                      " collected of which "+cntCrosspost.ToString()+" eliminated for xposting and "+
					  cntOK.ToString()+" to be added",LoggerType.CollectionDetails);

		   // With e.g. 10 collected and 10 cross-posts nothing is new, so filing and saving are
		   // skipped; the statistics below are updated either way.
		   if(e.Messages.Count > cntCrosspost)// not nothing to add
		   {
			   Logger.Log("ServerCollector processing "+e.GroupName+" "+Thread.CurrentThread.Name+" Messages: "+retVals.Count.ToString(),LoggerType.CollectionDetails);
        	   FolderHandler fh = new FolderHandler(Bootstrap.NewsLookSystem().PostingForm);
			   Logger.Log("ServerCollector  "+e.ServerName+"/"+e.GroupName+" "+Thread.CurrentThread.Name+" FolderHandler created",LoggerType.CollectionDetails);

			   // FolderHandler gets only the new nodes in retVals, plus the group's whole store.
			   fh.ProcessGroup(retVals,e.Server,e.Group,thisGroupStore);
			   Logger.Log("ServerCollector  "+e.ServerName+"/"+e.GroupName+" "+Thread.CurrentThread.Name+" ProcessGroup returned",LoggerType.CollectionDetails);

			   Bootstrap.SaveServerGroups(e.ServerName);
			   Logger.Log("ServerCollector  "+e.ServerName+"/"+e.GroupName+" "+Thread.CurrentThread.Name+" Group processed",LoggerType.CollectionDetails);
		   }

		   e.Group.LastCollectionCount = e.Messages.Count;
		   e.Group.LastCrosspostCount  = cntCrosspost;
		   e.Group.LastCollected       = DateTime.Now;
		   // TotalMessages counts every id held in the group's store, not only this batch.
		   e.Group.TotalMessages       = thisGroupStore.Count;
	   }

       /* Just an event to notify main thread that one messages was processed */
	   private void TellProgress(NNTPServer server,NewsGroup group,int count,CollectionState state,Exception exc)
	   {
		   // Progress is marshalled to the tree view's UI thread with Control.Invoke, which blocks
		   // this collector until OnShowProgress returns; with no tree view nothing is reported.
		   if(tvProgress != null)
		   {
				CollectionProgressEventArgs cpe = new CollectionProgressEventArgs();
				cpe.server               = server;
				cpe.group                 = group;
				cpe.State                 = state;
				cpe.MessagesCollected     = count;
				cpe.TimeStamp             = System.DateTime.Now;
				cpe.exc                   = exc;

				CollectionProgressEventHandler del = new CollectionProgressEventHandler(tvProgress.OnShowProgress);
				tvProgress.Invoke(del,new object[]{this,cpe});
		   }
	   }

       /// <summary>
       /// save new group values into server basket (for next run)
       /// </summary>
       private void SaveBaseServer(NNTPServer server)
       {
		   // Copies statistics from the working copy into the configured server found by name,
		   // saves its groups and rebuilds its home page; groups missing from the configured
		   // server are skipped and any exception is only logged.
		   try
		   {
			   NNTPServer baseServer = Bootstrap.Server(server.ServerName);
			   if(baseServer != null)
			   lock(baseServer) // the sub-threads of one server (thread per group) save the same files
			   {	   
				  foreach(NewsGroup workGroup in server.Groups)
				  {
						NewsGroup baseGroup = baseServer[workGroup.Name];
						if(baseGroup != null)
						{
						     baseGroup.LastMessageSequence = workGroup.LastMessageSequence;
						     baseGroup.LastCollected       = workGroup.LastCollected;
						     baseGroup.LastCollectionCount = workGroup.LastCollectionCount;
						     baseGroup.LastCrosspostCount  = workGroup.LastCrosspostCount;
						     baseGroup.TotalMessages       = workGroup.TotalMessages;
							 baseGroup.LastCollected       = workGroup.LastCollected;
						}
				  }
				  baseServer.SaveGroups();
				  MakeHomePage(baseServer);
			   }
		   }
		   catch(Exception e)
		   {
		       Logger.Log("SaveBaseServer "+server.ServerName+" "+Thread.CurrentThread.Name,e,LoggerType.Exceptions);
		   }
       }

       private void MakeHomePage(NNTPServer baseServer)
       {
		   // The stylesheet, the image and the written page all sit in the application's folder
		   // under ApplicationData; the trailing separator lets file names be appended directly.
		   string configFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "evveno", "NewsLook")
			   + Path.DirectorySeparatorChar ;

		   StringBuilder sb = new StringBuilder();
		   sb.Append("<html><head><LINK href=\""+configFolder+"StyleSheet1.css\" type=\"text/css\" rel=\"stylesheet\"></head><body><table width=\"100%\"><tr><td align=\"left\"><h1>"+
			   baseServer.ServerName+"</h1></td><td align=\"right\"><img src=\""
			   +configFolder+"stripered1.bmp\" /></td></tr></table><p>Username <b>"+
			   baseServer.FullName+"</b> with email <b>"+baseServer.EMail+
			   "</b></p><p>"+
			   baseServer.Groups.Count.ToString()+" groups subscribed to.</p>");
		   foreach(NewsGroup group in baseServer.Groups)
		   {
			   sb.Append("<h2>"+group.Name+"</h2>");
			   // Example: LastCrosspostCount 4 appends " (of which 4 were eliminated as cross
			   // posts)", while 0 appends nothing; dates are formatted as dd MMM yyyy HH:mm:ss.
			   sb.Append("<p>Contains "+group.TotalMessages.ToString()+" messages.</p><p>Last server sequence number collected is "+
				   group.LastMessageSequence.ToString()+", and the last collection at "+
				   group.LastCollected.ToString("dd MMM yyyy HH:mm:ss")+
				   " collected "+group.LastCollectionCount.ToString()+
			       " messages"+(group.LastCrosspostCount != 0 ? " (of which "+group.LastCrosspostCount.ToString()+" were eliminated as cross posts)":"")+
				   ".</p>");
		   }
		   sb.Append("</body></html>");

		   FileStream homePage = null;
		   try
		   {
				// FileMode.Create overwrites any earlier page named after the server with ".html";
				// GetBytes produces UTF-8 without a byte order mark.
				homePage = new FileStream(configFolder+baseServer.ServerName+".html",FileMode.Create);
				byte[] buffer = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
				homePage.Write(buffer,0,buffer.Length);
		   }
		   catch(Exception e)
		   {
			   Logger.Log("Home page for "+baseServer.ServerName,e,LoggerType.Exceptions);
		   }
		   finally
		   {
			   // Flush and Close run whether or not the write failed; if opening failed, homePage
			   // is null and nothing is closed.
			   if(homePage != null)
			   {
				   homePage.Flush();
				   homePage.Close();
				   homePage = null;
			   }
		   }
       }

    }
}
