using System;
using System.Collections;
using System.Threading;
using evveno.NewsLook.Worker;

namespace NewsLook
{
	/// <summary>
	/// Collects a set of servers: gathers the posts already in each group folder, runs a CollectionThread
	/// per server and signals ImageHolder when all are done.
	/// </summary>
	internal class ServerCollector
	{
		private GroupCollectionEventArgs signal;
		private NNTPServer[] servers;
		private Hashtable existingMessageStore;
		private TreeViewProgress tvProgress;

		public ServerCollector(GroupCollectionEventArgs signal, NNTPServer[] servers, Hashtable existingMessageStore, TreeViewProgress tvProgress)
		{
			this.signal = signal;
			this.servers = servers;
			this.existingMessageStore = existingMessageStore;
			this.tvProgress = tvProgress;
		}

		/// <summary>
		/// Thread entry: ImageHolder starts it and watches signal.ServerIsComplete
		/// </summary>
		public void Collect()
		{
			CollectionThread[] collectors = new CollectionThread[servers.Length];
			Thread[] threads = new Thread[servers.Length];
			try
			{
				LoadExistingMessages();
				for (int i = 0; i < servers.Length; i++)
				{
					collectors[i] = new CollectionThread(servers[i], tvProgress, existingMessageStore);
					threads[i] = new Thread(new ThreadStart(collectors[i].ThreadEntry));
					threads[i].Name = "CollectionThread." + servers[i].ServerName;
					threads[i].IsBackground = true;
					threads[i].Priority = ThreadPriority.Lowest;
					threads[i].Start();
				}
				for (int i = 0; i < servers.Length; i++)
				{
					// This wait has no timeout, so a collector that never reports Waiting holds
					// this loop until the thread is interrupted.
					while (!collectors[i].Waiting)
						Thread.Sleep(100);
					collectors[i].Stop();
					// The join waits at most one second. Nulling the slot keeps the interrupt
					// handler from aborting a thread already stopped.
					threads[i].Join(1000);
					threads[i] = null;
				}
				Logger.Log("ServerCollector done", LoggerType.EventCalled);
			}
			catch (ThreadInterruptedException)
			{
				Logger.Log("ServerCollector interrupted", LoggerType.CollectionDetails);
				foreach (Thread thread in threads)
					if (thread != null)
						try
						{
							thread.Abort();
						}
						catch
						{
						}
			}
			catch (Exception exc)
			{
				Logger.Log("ServerCollector", exc, LoggerType.Exceptions);
				signal.CollectionException = exc;
			}
			finally
			{
				// This is set on success, exception and interrupt alike, so the watcher always
				// sees completion.
				signal.ServerIsComplete = true;
			}
		}

		/// <summary>
		/// The posts already in each group folder (made when missing), by server and by server and group,
		/// the store CollectionThread checks new messages and cross posts against
		/// </summary>
		private void LoadExistingMessages()
		{
			foreach (NNTPServer server in servers)
			{
				// The server store is kept in existingMessageStore across collections and created
				// only on first use.
				Hashtable serverStore = existingMessageStore[server.ServerName] as Hashtable;
				if (serverStore == null)
				{
					serverStore = new Hashtable();
					existingMessageStore[server.ServerName] = serverStore;
				}
				foreach (NewsGroup group in server.Groups)
				{
					// An empty folder name defaults to the server folder plus the group, for
					// example "Usenet" and "alt.test" give "Usenet\alt.test".
					if (group.FolderName == null || group.FolderName == "")
						group.FolderName = server.FolderName + "\\" + group.Name;
					// Store keys join server and group names with no separator, for example
					// "news1" + "alt.test". Groups already loaded or whose folder does not exist
					// are skipped.
					if (serverStore.Contains(server.ServerName + group.Name) || !MAPIWrapper.FolderExists(group.FolderName, true))
						continue;
					MAPIWrapper folder = new MAPIWrapper(group.FolderName);
					try
					{
						serverStore[server.ServerName + group.Name] = folder.ExistingForFolder();
					}
					finally
					{
						folder.Dispose();
					}
				}
			}
		}
	}
}
