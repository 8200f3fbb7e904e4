/*
 * Event data for one group's collection result: identifiers, the collected messages, whether the
 * server is finished, and any exception.
 */
using System;
using System.Collections;

namespace evveno.NewsLook.Worker
{
	public class GroupCollectionEventArgs : EventArgs
	{
		public string ServerName;
		public string GroupName;
		public NewsGroup Group;
		public NNTPServer Server;
		public bool ServerIsComplete; 
		public Hashtable Messages;
		public Exception CollectionException;
	}
}
