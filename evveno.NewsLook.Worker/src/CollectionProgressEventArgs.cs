/*
 * Event data for collection progress on a server and group: state, message count, time and any
 * exception.
 */
using System;

namespace evveno.NewsLook.Worker
{
	public class CollectionProgressEventArgs : System.EventArgs
	{
		public NNTPServer server;
		public NewsGroup group;
		public CollectionState State;
		public int MessagesCollected;
		public System.DateTime TimeStamp;
		public Exception exc;
	}

}
