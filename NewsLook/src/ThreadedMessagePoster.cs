using System;
using System.Threading;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using evveno.NewsLook.Worker;

namespace NewsLook
{
	/// <summary>
	/// Posting in two steps: the foreground poster collates and previews a post written in Outlook and leaves it
	/// in the NewsLook Outbox; the background poster (the thread Connect holds) sends what waits there and moves it out.
	/// </summary>
	internal class ThreadedMessagePoster
	{
		private bool isBackground;
		private string outboxName;
		private string postedName;
		private bool running = true;
		/// <summary>
		/// Static, so a Post on any instance wakes the background poster. A Set made while no one
		/// waits is kept until the next WaitOne.
		/// </summary>
		private static AutoResetEvent wake = new AutoResetEvent(false);

		/// <param name="isBackground">true for the poster thread, false for the post written now</param>
		/// <param name="outboxName">the folder the background poster sends from (ComUtil.NewsLookOutboxName when empty)</param>
		/// <param name="postedName">the folder sent posts move to</param>
		public ThreadedMessagePoster(bool isBackground, string outboxName, string postedName)
		{
			this.isBackground = isBackground;
			this.outboxName = outboxName;
			this.postedName = postedName;
		}

		#region Foreground
		/// <summary>
		/// Collates and previews the post; unless the preview is cancelled, a copy waits in the NewsLook Outbox,
		/// sent at once when "Send messages immediately" is set, else on the background poster's next round
		/// </summary>
		public bool Post(Outlook.PostItem post, NNTPServer server)
		{
			MAPIWrapper original = new MAPIWrapper(post);
			MAPIWrapper copy = null;
			try
			{
				string[] names = new string[] { "Newsgroups", "Headers", "AddedHeaders", "Followups", "IsHtml" };
				string[] values = Array.ConvertAll(names, name => original.GetNamedProperty(name));
				MessagePoster poster = new MessagePoster(post, server);
				poster.IsBackground = isBackground;
				// A cancelled preview returns before any copy exists, so nothing is left waiting
				// in the outbox.
				if (poster.Post() == DialogResult.Cancel)
					return false;
				copy = new MAPIWrapper(ComUtil.NewsLookOutboxName, true);
				foreach (MAPI33.Tags tag in new MAPI33.Tags[] { MAPI33.Tags.PR_MESSAGE_CLASS, MAPI33.Tags.PR_SUBJECT, MAPI33.Tags.PR_BODY, MAPI33.Tags.PR_BODY_HTML })
					copy.SetField(tag, tag == MAPI33.Tags.PR_BODY_HTML ? original.HtmlBody() ?? "" : original.GetString(tag));
				// Empty named properties are not copied to the outbox message.
				for (int i = 0; i < names.Length; i++)
					if (values[i] != "")
						copy.SetNamedProperty(names[i], values[i]);
				copy.SetNamedProperty("NNTPServer", server.ServerName);
				foreach (Outlook.Attachment attachment in post.Attachments)
				{
					// Each attachment is first saved as a file in ConfigFolder under its own name,
					// then attached to the copy from that file.
					string file = System.IO.Path.Combine(Bootstrap.ConfigFolder, attachment.FileName);
					attachment.SaveAsFile(file);
					copy.AddAttachment(file, "application/octet-stream");
				}
				copy.Save();
			}
			finally
			{
				original.Dispose();
				if (copy != null)
					copy.Dispose();
			}
			// The wake comes only after the copy is saved and released, so the next round can find
			// it.
			if (Bootstrap.NewsLookSystem().SendImmediately)
				wake.Set();
			return true;
		}
		#endregion

		#region Background
		/// <summary>
		/// Thread entry of the background poster: a round every minute, or at once when woken
		/// </summary>
		public void Run()
		{
			while (running)
			{
				try
				{
					SendWaiting();
				}
				catch (ThreadAbortException)
				{
					// Rethrown so an abort ends the thread instead of being logged and looping.
					throw;
				}
				catch (Exception exc)
				{
					Logger.Log("ThreadedMessagePoster", exc, LoggerType.Exceptions);
				}
				// Waits up to 60000 ms; Stop sets wake so the loop sees running at once.
				wake.WaitOne(60 * 1000);
			}
		}

		/// <summary>
		/// Sends each post waiting in the outbox to its server and moves it out; a post that fails stays for the next round
		/// </summary>
		public int SendWaiting()
		{
			// A null outboxName is not "", so it reaches the guard below and nothing is sent.
			string outbox = outboxName != "" ? outboxName : ComUtil.NewsLookOutboxName;
			int sent = 0;
			if (outbox == null || outbox == "" || !MAPIWrapper.FolderExists(outbox))
				return sent;
			MAPIWrapper folder = new MAPIWrapper(outbox);
			MAPI33.ENTRYID[] ids = null;
			try
			{
				// The folder is released before sending; each message is opened on its own.
				ids = folder.MessageIds();
			}
			finally
			{
				folder.Dispose();
			}
			if (ids == null)
				return sent;
			foreach (MAPI33.ENTRYID id in ids)
			{
				MAPIWrapper message = new MAPIWrapper(outbox, id.ToString());
				try
				{
					NNTPServer server = Bootstrap.Server(message.GetNamedProperty("NNTPServer"));
					MessagePoster poster = new MessagePoster(message, server);
					poster.IsBackground = true;
					poster.Post();
					// The move happens only when posting did not throw; a failing post stays in
					// the outbox for the next round.
					MAPIWrapper.MoveMessage(postedName, outbox, id);
					sent++;
					// The message box blocks this thread until it is dismissed.
					if (Bootstrap.NewsLookSystem().ConfirmPosting)
						MessageBox.Show("Your message \"" + message.GetString(MAPI33.Tags.PR_SUBJECT) + "\" has been posted to " + server.ServerName, "NewsLook");
				}
				catch (Exception exc)
				{
					Logger.Log("ThreadedMessagePoster sending", exc, LoggerType.Exceptions);
				}
				finally
				{
					message.Dispose();
				}
			}
			return sent;
		}

		public void Stop()
		{
			running = false;
			wake.Set();
		}
		#endregion
	}
}
