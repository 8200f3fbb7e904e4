/*
 * Wraps one Outlook PostItem and reacts to its events: a write becomes an NNTP post, and custom
 * actions on a post run news-specific commands. post_CustomAction removes spaces from the action
 * name, lowercases it and dispatches on the result, handling postreply, google, rot13, help,
 * addcontact and killfile. All of these except postreply delete the Response item and set Cancel.
 * post_Write posts the item through PostMessage on the first write, then raises RemoveMe so an
 * owner can drop this wrapper, and disposes it. Dispose unhooks the stored Write and CustomAction
 * handlers and releases the COM item.
 */
using System;
using evveno.NewsLook.Worker;
using Extensibility;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using MAPI33;
using System.Diagnostics;

namespace NewsLook
{
	internal delegate void RemovePostFromCollectionEvent(WiredPost post);

	/// <summary>
	/// Top-level class for wiring a MAPI Object. Also known as "hacking together some event
	/// handling that works..."
	/// </summary>
	
	internal partial class WiredPost
	{
		/// <summary>
		/// Reported through IsNew; PostMessage clears it once posting starts.
		/// </summary>
		private bool isNew;
		
		public bool IsNew
		{
			get	{ return isNew; }
		}

		/// <summary>
		/// Saves the item and reads its body through a MAPIWrapper, entering the parent-reply
		/// branch only when the body is empty. Any exception is logged and swallowed, and the
		/// wrapper is disposed in finally either way.
		/// </summary>
		private void CheckAndSetBody()
		{
			string body = "";
			MAPIWrapper w = null;
			try {
				post.Save();
				w = new MAPIWrapper(post);
				body = w.Body();
				
				if ((body == null) || (body == "")) {
					// check parent to see if it's a reply and has been set to HTML:
					string parentId = w.ParentEntryId();
					Outlook.MAPIFolder folder = post.Parent as Outlook.MAPIFolder;
					Outlook.PostItem parentPost = null;
					if (parentPost != null) {
						post.InternetCodepage = parentPost.InternetCodepage;
						post.BodyFormat = parentPost.BodyFormat;
						System.Text.Encoding encoding = CodePage.EncodingForCodepage(parentPost.InternetCodepage);
						if (encoding == System.Text.Encoding.UTF8) {
							encoding = null;
						}
						Outlook.MAPIFolder parentFolder = parentPost.Parent as Outlook.MAPIFolder;
						string reply = MessagePoster.FormatReplyBody(parentPost, parentFolder, encoding);

						if (reply != "") {
							post.Body = reply;
						}
					}
				}
			}
			catch (Exception e) {
				Logger.Log("WiredPost.CheckBody", e, LoggerType.Exceptions);
			}
			finally {
				if (w != null) {
					w.Dispose();
				}
			}
		}
		/*
		 * Below is the code that handles the event wiring, both for incoming items
		 * and for the item as written.
		 */
		public event RemovePostFromCollectionEvent RemoveMe;

		/// <summary>
		/// Set at the start of PostMessage, so any later Write on this wrapper skips posting.
		/// </summary>
		private bool alreadyPosted;
		private string senderName;
		private string name;
		public string Name
		{
			get	{ return name; }
		}
		private Outlook.ItemEvents_10_WriteEventHandler writeHandler;
		private Outlook.ItemEvents_10_CustomActionEventHandler customActionHandler;
		/// <summary>
		/// The wrapped item; PostMessage and Dispose both release it and set it to null.
		/// </summary>
		Outlook.PostItem post;

		/// <summary>
		/// Keeps the WiredPost created for a reply referenced from this wrapper.
		/// </summary>
		private WiredPost reply;
		
		
		/// <summary>
		/// Creates the text property only when no property of that name exists, so repeated calls
		/// overwrite one property instead of adding more. The true argument also adds the field to
		/// the folder.
		/// </summary>
		private void SetProperty(Outlook.PostItem post, string headerName, string headerValue)
		{
			Outlook.UserProperty prop = post.UserProperties[headerName];
			if (prop == null) {
				prop = post.UserProperties.Add(headerName, Outlook.OlUserPropertyType.olText,true, 1);
			}
			prop.Value = headerValue;
		}

		/// <summary>
		/// Returns "" when the property is missing; when its value is not a string, the as cast
		/// yields null.
		/// </summary>
		private string GetProperty(Outlook.PostItem post, string headerName)
		{
			Outlook.UserProperty prop = post.UserProperties[headerName];
			string value = "";
			if (prop != null) {
				value = prop.Value as string;
			}
			return value;
		}
		public void post_CustomAction(object customAction, object Response, ref bool Cancel)
		{
			Logger.Log("CustomAction", LoggerType.DebugFocus);
			try {
				Outlook.Action ca = customAction as Outlook.Action;
				if (ca != null) {
					Logger.Log("Custom Action " + ca.Name, LoggerType.DebugFocus);
					// For example, "Post Reply" becomes "postreply", so the cases match whatever
					// the spacing and case of the action name.
					string action = ca.Name.Replace(" ","").ToLower();
					switch (action) {
						case "postreply" :
						{
							Outlook.PostItem original = ca.Parent as Outlook.PostItem;
							Outlook.MAPIFolder folder = original.Parent as Outlook.MAPIFolder;
							
							Outlook.PostItem response = Response as Outlook.PostItem;
							if ((original != null) && (response != null)) {
								Logger.Log("Post Reply " + response.MessageClass, LoggerType.DebugFocus);
								

								// The reply starts as plain text in the original's code page; a
								// UTF-8 encoding is handed to the reply formatters as null.
								response.InternetCodepage = original.InternetCodepage;
								response.BodyFormat = Outlook.OlBodyFormat.olFormatPlain;

								System.Text.Encoding encoding = CodePage.EncodingForCodepage(original.InternetCodepage);
								if (encoding == System.Text.Encoding.UTF8) {
									encoding = null;
								}
								// try and find out if you should use HTML for this post:
								Outlook.MAPIFolder parent = folder.Parent as Outlook.MAPIFolder;
								NewsGroup ourGroup = null;
								if (parent != null) {
									
									foreach (NNTPServer server in Bootstrap.Servers.Values) {
									
										if (server.FolderName == parent.FullFolderPath) {
											SetProperty(post, "NNTPServer", server.ServerName);

											ourGroup = server[folder.Name];
											if (ourGroup != null) {
												if (ourGroup.PostHtml) {
													response.BodyFormat = Outlook.OlBodyFormat.olFormatHTML;
													SetProperty(response, "IsHtml", "Yes");
												}
												else {
													response.BodyFormat = Outlook.OlBodyFormat.olFormatPlain;
												}
											}
											else {
												response.BodyFormat = Outlook.OlBodyFormat.olFormatPlain;
											}

											if (response.BodyFormat == Outlook.OlBodyFormat.olFormatPlain) {
												string replyBody = MessagePoster.FormatReplyBody(original, folder, encoding);
												if (replyBody != "") {
													response.Body = replyBody;
												}
											}
											else {
												response.HTMLBody = MessagePoster.FormatReplyHtml(original);
											}
											break;
										}
									}
									ComUtil.ReleaseComObject(parent);
								}

								// The Headers user property is copied onto the response, which is
								// then wrapped as a new WiredPost and kept in reply.
								string headers = GetProperty(post, "Headers");
								SetProperty(response, "Headers", headers);

								WiredPost wireResponse = new WiredPost(response,true);//true = new item
								reply = wireResponse;
							}
							else {
								System.Windows.Forms.MessageBox.Show("Original/Response Object could not be cast to a PostItem\r\n"
									+((response==null) ? " response is null,":" response is NOT null,") 
									+((original ==null) ? " original is null":" original is NOT null"),
									"NewsLook");
							}

							// so we can now add the relevant followup header from the
							// original. In fact, let's do this _always_
							string followup = MessagePoster.Followups(post);
							if (followup != "") {
								if (DialogResult.Yes == MessageBox.Show("Followups are set to " + followup+"\r\n\r\nPost reply to this group?",
									"NewsLook", MessageBoxButtons.YesNo)) 
								{
									MessagePoster.SetFollowup(response, followup);	
								}
							}
							 
							break;
						}//"Post Reply"
						case "google" :
						{
							Outlook.PostItem original = ca.Parent as Outlook.PostItem;
							if (original != null) {
								Outlook.MAPIFolder folder = original.Parent as Outlook.MAPIFolder;
								if (folder != null) {
									// Searches by the folder name as the group and the
									// conversation topic as a quoted subject, then opens the URI
									// with its default handler.
									string url = "http://groups.google.com/groups?as_ugroup="
										+folder.Name+"&as_usubject=\""
										+original.ConversationTopic+"\"";
									Uri uri = new Uri (url);
									System.Diagnostics.Process.Start(uri.AbsoluteUri);
								}
							}
							// The Response item is deleted, with errors ignored, and Cancel stops
							// the action from going further.
							Outlook.MailItem mail = Response as Outlook.MailItem;
							if (mail != null) {
								try {
									mail.Delete();
								}
								catch {
								}
							}
							Cancel = true;
							break;
						}
						case "rot13" :
						{
							string myBody = "";
							Outlook.PostItem post = ca.Parent as Outlook.PostItem;
							MAPIWrapper w = null;
							try {
								w = new MAPIWrapper(post);
								myBody = w.Body();
							}
							catch (Exception e) {
								Logger.Log("Rot13 CustomAction", e, LoggerType.Exceptions);
							}
							finally {
								if (w != null) {
									w.Dispose();
								}
								w = null;
							}

							// If reading the body failed, an empty string is passed on.
							ComUtil.connect.SetRot13(myBody);
							Outlook.MailItem mail = Response as Outlook.MailItem;
							if (mail != null) {
								try {
									mail.Delete();
								}
								catch {
								}
							}
							Cancel = true;
							break;
						}
						case "help" :
						{
							try {
								// CodeBase is a file URI; converted to a local path, its directory
								// is where NewsLook.chm is looked for.
								string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
								if (codeBase.IndexOf("file:///") == 0) {
									codeBase = new Uri(codeBase).LocalPath;
								}
								System.IO.FileInfo fi = new System.IO.FileInfo(codeBase);
								string path = System.IO.Path.Combine(fi.Directory.FullName, "NewsLook.chm");
								
								System.Diagnostics.Process.Start(path);
							}
							catch (Exception e) {
								MessageBox.Show("The help file could not be found:\r\n"+e.Message, 
									"NewsLook");
							}
							finally {
								// The Response is deleted and Cancel is set here whether or not
								// the help file opened.
								Outlook.MailItem mail = Response as Outlook.MailItem;
								if (mail != null) {
									try {
										mail.Delete();
									}
									catch {
									}
								}
								Cancel = true;
							}
							break;
						}
						case "addcontact" :
						{
							// need to identify the user's email address and name,
							// so we'll do it by reverting to the item's properties

							// create new contact
							Outlook.PostItem post = ca.Parent as Outlook.PostItem;

							// The contact is created in the default Contacts folder of the MAPI
							// namespace.
							Outlook.ContactItem contact = (ComUtil.outlookApplication.GetNamespace("MAPI").
								GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts).Items.
								Add(Outlook.OlItemType.olContactItem)) as Outlook.ContactItem;

							string senderName="";
							string senderEmail="";
							MAPIWrapper w = null;
							try {
								w = new MAPIWrapper(post);
								string[] senderInfo = w.SenderNameAndEMail();
								senderName = senderInfo[0];
								senderEmail = senderInfo[1];
							}
							finally {
								w.Dispose();
							}
							// Strips one pair of surrounding double quotes, so "\"Sender\""
							// becomes Sender.
							if ((senderName != "") && senderName.IndexOf("\"") == 0 && (senderName.Substring(senderName.Length-1,1) == "\"")) {
								senderName = senderName.Substring(1,senderName.Length-2);
							}
							contact.Email1Address = senderEmail;
							contact.Email1DisplayName = senderName;
							contact.FullName = senderName;
							// Display(false) opens the contact non-modally, leaving the user to
							// finish and save it.
							contact.Display(false);
							
							// now need to cancel the originating item so it doesn't get posted!
							// problem - can only do this from reply - hope response goes with it
							Outlook.PostItem resp = Response as Outlook.PostItem;
							if (resp != null) {
								try {
									resp.Delete();
								}
								catch {
								}
							}
							Cancel = true;
							break;
						}
						case "killfile" :
						{
							// kill specified entities
							// 1) sender
							// 2) subject
							// 3) message id
							Outlook.PostItem original = ca.Parent as Outlook.PostItem;
							
							Outlook.PostItem post = Response as Outlook.PostItem;
							if (post != null) {
								try {
									post.Delete();
								}
								catch {
								}
							}
							// The kill-file form is filled from the original post and shown
							// non-modally.
							AddToKillFile akf = new AddToKillFile();
							akf.KillFileEntities(original);
							akf.Show();

							Cancel = true;
							break;
						}
					}
				}
			}
			catch (Exception e) {
				// Failures are shown to the user with the stack trace and the inner message, then
				// logged; Cancel is left as it was.
				string message = "Exception in CustomAction\r\n"+e.Message+"\r\n"+e.StackTrace+"\r\n"+
					((e.InnerException == null) ? "" : "Inner: " + e.InnerException.Message);
				MessageBox.Show(message,"NewsLook");
				Logger.Log("CustomAction", e, LoggerType.Exceptions);
			}
		}

		private void post_Write(ref bool Cancel)
		{
			// Only the first Write posts, and setting Cancel stops Outlook from completing its own
			// save of that write.
			if (!alreadyPosted) {
				PostMessage();
				Cancel = true;
			}
			// Each Write ends this wrapper, whether or not it posted: listeners are told through
			// RemoveMe first, then the wrapper disposes itself.
			if (RemoveMe != null) {
				RemoveMe(this);
			}
			Dispose();
		}

		private void PostMessage()
		{
			try {
				// The flags are set before anything can fail, so even a failed post counts as done
				// for later writes.
				alreadyPosted = true;
				isNew = false;
				
				Logger.Log("PostMessage starting  "+name, LoggerType.EventCalled);
				try {

					// The server is resolved from the item before Post and Close; EntryID and the
					// folder name are read afterwards, while post is still held.
					NNTPServer server = ComUtil.ServerForItem(post);
					post.Post();
					post.Close(Outlook.OlInspectorClose.olSave);
					string entryId = post.EntryID;
					string folderName = ComUtil.FolderNameForPost(post);
					
					MAPIWrapper w = null;
					try {
						ThreadedMessagePoster poster = new ThreadedMessagePoster(false, "","");

						poster.Post(post, server);
						// After posting, the message is reopened by folder and EntryID so its
						// PR_CLIENT_SUBMIT_TIME can be stamped with the local time.
						w = new MAPIWrapper(folderName, entryId);
						w.SetField(MAPI33.Tags.PR_CLIENT_SUBMIT_TIME, DateTime.Now);
						poster = null;
 						
						Logger.Log("PostMessage posted", LoggerType.EventCalled);
					}
					finally {
						if (w != null) {
							w.Dispose();
						}
						
					}
					w = null;
				}
				finally {
					// The COM item is released and post cleared even when posting throws; the
					// outer catch then logs the exception.
					ComUtil.ReleaseComObject(post);
					post = null;
				}
			}
			catch (Exception e) {
				Logger.Log("PostMessage", e, LoggerType.Exceptions);
			}
		}

		/// <summary>
		/// Detaches the Write and CustomAction handlers kept in the fields before releasing the
		/// item; errors while doing so are swallowed.
		/// </summary>
		public void Dispose()
		{
			try {
				if (post != null) {
					if (writeHandler != null) {
						post.Write -= writeHandler;
						writeHandler = null;
					}
					if (customActionHandler != null) {
						post.CustomAction -= customActionHandler;
						customActionHandler = null;
					}
					ComUtil.ReleaseComObject(post);
					post = null;
					Logger.Log("WiredPost "+GetHashCode()+" dispose", LoggerType.DebugFocus);
				}
			}
			catch {
			}
			ComUtil.ReleaseComObject(post);
			post = null;
		}

		
		//Reply, ReplyAll, Followup, FollowupAll:
		// if we had to use this, we'd strip out cancel from Post Item,
		// but I think you can get into trouble with that.
		private void post_ReplyAll(object Response, ref bool Cancel)
		{
			// Cancels the built-in reply and runs the item's "Post Reply" action instead, whose
			// normalized name is the postreply case of post_CustomAction. A PostItem result is
			// displayed non-modally.
			Cancel = true;
			object resp = post.Actions["Post Reply"].Execute();
				Outlook.PostItem resp_item = resp as Outlook.PostItem;
			Logger.Log("Wired Post reply all click for a response which is ",
				resp_item == null ? " null" : " not null",
				LoggerType.DebugFocus);
			if (resp_item != null) {
				resp_item.Display(false);
			} 
		}
		private void post_Send(ref bool Cancel)
		{
			MessageBox.Show("Sent");
		}
	}

}
