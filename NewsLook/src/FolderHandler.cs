/*
 * Starts the posting of one batch of newly fetched group messages. It skips empty batches, builds
 * a FolderThreader for the server and group, and runs it with the form name given at construction
 * and the caller's per-group node store.
 */
using System;
using System.Collections;

using evveno.NewsLook.Worker;

namespace NewsLook
{
	/// <summary>
	/// Hands new messages of a group to a FolderThreader.
	/// </summary>
	internal class FolderHandler
	{
        private string 
            formName;

		/// <summary>
		/// The form name is kept for every later batch and ends up as the message class of each
		/// posted item.
		/// </summary>
		internal FolderHandler(
            string formName)
        {
            this.formName
                = formName;
		}

		public void ProcessGroup(
            System.Collections.Hashtable newMessages, 
			evveno.NewsLook.Worker.NNTPServer server, 
			evveno.NewsLook.Worker.NewsGroup group,
            System.Collections.Hashtable groupStore)
		{
            if (newMessages.Count > 0)
            {
                Logger.Log(
                    "FolderHandler processing " + server.ServerName + "/" + group.Name, LoggerType.DebugFocus);
                try
                {
                    FolderThreader threader = new FolderThreader(
                        server.ServerName, group);

                    threader.ThreadFolder(newMessages, formName, groupStore);

                }
                catch (Exception ex)
                {
                    // Threading exceptions are logged and swallowed here, so the done message is
                    // still logged and the caller carries on.
                    Logger.Log("FolderHandler", ex, LoggerType.Exceptions);
                }
                Logger.Log(
                    "FolderHandler done " + server.ServerName + "/" + group.Name, LoggerType.DebugFocus);
            }
		}
	}
}
