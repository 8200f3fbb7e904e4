using System;
using evveno.NewsLook.Worker;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace NewsLook
{
	internal partial class WiredPost
	{
		/// <summary>
		/// Wires a post already in a folder: its actions are handled, writing it posts nothing
		/// </summary>
		public WiredPost(Outlook.PostItem post) : this(post, false)
		{
		}

		/// <summary>
		/// Wires a post's Write and CustomAction events; a new post is posted to its server when it is written
		/// </summary>
		public WiredPost(Outlook.PostItem post, bool isNew)
		{
			this.post = post;
			this.isNew = isNew;
			// Posts already in a folder count as posted, so writing them never posts them again.
			alreadyPosted = !isNew;
			// New or unsaved items have no EntryID yet, so a fresh GUID names them.
			name = isNew || post.EntryID == "" ? Guid.NewGuid().ToString() : post.EntryID;
			senderName = post.SenderName;
			writeHandler = new Outlook.ItemEvents_10_WriteEventHandler(post_Write);
			post.Write += writeHandler;
			customActionHandler = new Outlook.ItemEvents_10_CustomActionEventHandler(post_CustomAction);
			post.CustomAction += customActionHandler;
			Logger.Log("WiredPost " + GetHashCode() + " wired " + name + (isNew ? " (new)" : ""), LoggerType.DebugFocus);
		}
	}
}
