/*
 * Hooks a newsgroup reader into Outlook through the IDTExtensibility2 lifecycle. OnConnection
 * stores the application and add-in objects and wires explorers. OnStartupComplete publishes the
 * posting form when the system settings say it is not installed, then wires each open explorer.
 * OnBeginShutdown or OnDisconnection runs Clean to release everything. Toolbar handlers create
 * posts, reply to posts, open configuration and start message collection, which the ImageHolder
 * window carries out; TimedCollector can also raise TimedStart to start the same collection.
 * Shared fields coordinate all of this: imageHolder.Working stops overlapping collections,
 * stopTimedStart blocks timed starts during a manual click, and outlookIsFullyAlive and cleaned
 * decide whether Clean runs at shutdown.
 */
namespace NewsLook
{
	using System;
	using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Resources;
    using Extensibility;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Drawing;
    using evveno.NewsLook.Worker;

    /// <summary>The object for implementing an Add-in.</summary>
 	[GuidAttribute("19BB2A72-E924-4D53-8C43-23F686A85CF1"), ProgId("NewsLook.Connect")]
    public partial class Connect : IDTExtensibility2
	{
		#region class variables
		/// <summary>
		/// Window that runs a collection. Its Working flag is checked before every start so two
		/// collections never overlap, and its image list supplies the toolbar images. It stays null
		/// if both construction attempts in StartUpNewsLook fail; Collect then tries to create it
		/// again.
		/// </summary>
		private ImageHolder imageHolder = null;

        /// <summary>
        /// Created in StartTimer with TimedStart subscribed. Clean unsubscribes the handler and
        /// disposes the collector so no timed start can fire after shutdown.
        /// </summary>
        private TimedCollector timedCollector;

        // Outlook stuff
        private Microsoft.Office.Core.CommandBarButton commandBarButtonProperties;
        /// <summary>
        /// Collect button. Being non-null is treated as "command bars exist": FolderSwitch rebuilds
        /// the bars when it is null, and TimedStart refuses to start a collection while it is null.
        /// </summary>
        private Microsoft.Office.Core.CommandBarButton commandBarButtonCollect;
        private Microsoft.Office.Core.CommandBarButton commandBarButtonNewPost;
        /// <summary>
        /// Combo box whose 1-based entries are "Select" (1), "All" (2), then one entry per
        /// collection set from index 3 onward, as built by SetSelectMenu and read by
        /// CollectSelectClicked.
        /// </summary>
        private Microsoft.Office.Core.CommandBarComboBox commandBarSelect;
        /// <summary>
        /// Toolbar reply button; its click is handled by commandMainReply_Click.
        /// </summary>
        private Microsoft.Office.Core.CommandBarButton commandMainReply;

        /// <summary>
        /// Static copies of the host objects passed to OnConnection. CheckConnection reads
        /// addInInstance, and OnDisconnection sets both back to null.
        /// </summary>
        private static object applicationObject;
        private static object addInInstance;

        /// <summary>
        /// Four toolbar images copied out of imageHolder's image list in StartUpNewsLook. Clean
        /// disposes each non-null entry and then drops the array.
        /// </summary>
        private System.Drawing.Image[] images = null;

        /// <summary>
        /// Static explorer reference that Clean releases together with the Outlook application
        /// object.
        /// </summary>
        private static Microsoft.Office.Interop.Outlook.Explorer explorer;

        /// <summary>
        /// Created lazily the first time a post is selected or composed in a group folder. It holds
        /// WiredPost wrappers until Clean disposes the whole collection.
        /// </summary>
        private WiredPostCollection wiredPosts = null;

        /// <summary>
        /// At most one configuration window at a time. The Closing handler nulls this field, so the
        /// next ShowConfiguration creates a fresh window.
        /// </summary>
        private Configuration configurationForm = null;

        /// <summary>
        /// Background poster and its thread. When the thread exists, Clean aborts it and drops both
        /// references before doing any other cleanup.
        /// </summary>
        private ThreadedMessagePoster messagePoster = null;
        private Thread messagePosterThread;

        #endregion

        /// <summary>
        /// Toolbar whose position SaveCommandBarPosition stores before it is deleted and recreated;
        /// Clean releases it.
        /// </summary>
        Microsoft.Office.Core.CommandBar commandBar = null;
        public Connect()
		{
		}
		
		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <param term='application'>Root object of the host application.</param>
		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param term='addInInst'>Object representing this Add-in.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
            // Every lifecycle callback wraps its body in try/catch and only logs failures, so an
            // exception never propagates back into Outlook's add-in loader.
            try
            {
                Logger.Log("OnConnection, connectMode=" + connectMode.ToString(), LoggerType.EventCalled);
                // ComUtil.outlookApplication is the shared handle the rest of the add-in uses. The
                // cast yields null if the host is not an Outlook Application, and later calls on
                // it would then fail inside their own catch blocks.
                ComUtil.outlookApplication = application as Microsoft.Office.Interop.Outlook.Application;
                applicationObject = application;
                addInInstance = addInInst;
                ComUtil.connect = this;
                // Cleared here and set true only once OnStartupComplete or StartUpNewsLook runs.
                // An add-in that connects but never finishes starting is therefore cleaned at
                // OnDisconnection instead of OnBeginShutdown.
                outlookIsFullyAlive = false;                // startup explorers
                WireNewExplorers();
            }
            catch (Exception exc)
            {
                Logger.Log("OnConnection", exc, LoggerType.Exceptions);
            }
		}

        public void OnAddInsUpdate(ref Array custom)
        {
            try
            {
                Logger.Log("OnAddInsUpdate", LoggerType.EventCalled);
                // CheckConnection is marked Conditional("DEBUG"), so in a release build the
                // compiler removes this call and the handler only logs.
                CheckConnection();
            }
            catch (Exception exc)
            {
                Logger.Log("OnAddinsUpdate", exc, LoggerType.Exceptions);
            }
        }

        public void OnStartupComplete(ref Array custom)
        {
            try
            {
                // A disabled profile skips both form installation and explorer wiring, so none of
                // the toolbars or event handlers get set up.
                if (!Bootstrap.ProfileIsDisabled)
                {
                    // The installed flag comes from the saved system settings. Once InstallForm
                    // succeeds and saves that flag, later startups skip publishing the form.
                    if (!IsFormInstalled())
                        InstallForm();
                    foreach (Microsoft.Office.Interop.Outlook.Explorer startupExplorer in ComUtil.outlookApplication.Explorers)
                    {
                        // Set inside the loop, so the flag only becomes true when at least one
                        // explorer is open at startup. With no explorers, OnBeginShutdown will not
                        // run Clean and OnDisconnection does it instead.
                        outlookIsFullyAlive = true;
                        // Each explorer already open at startup goes through the same wiring path
                        // as one opened later.
                        Explorers_NewExplorer(startupExplorer);
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log("OnStartupComplete register explorers", exc, LoggerType.Exceptions);
                MessageBox.Show("NewsLook was unable to register itself properly with Outlook\r\n\r\n" +
                    "See the NewsLoogLogging.txt file for further details.", "NewsLook");
            }
        }

        public void OnBeginShutdown(ref Array custom)
        {
            try
            {
                Logger.Log("OnBeginShutdown", LoggerType.EventCalled);
                // Cleaning here, while Outlook is still fully running, lets COM objects be
                // released before disconnection. Recording cleaned stops OnDisconnection from
                // running Clean a second time.
                if (outlookIsFullyAlive)
                {
                    Clean();
                    cleaned = true;
                }
            }
            catch (Exception exc)
            {
                Logger.Log("OnBeginShutdown", exc, LoggerType.Exceptions);
            }
        }

        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                Logger.Log("OnDisconnection", LoggerType.EventCalled);
                // Clean runs exactly once per shutdown. It runs here only when OnBeginShutdown
                // skipped it because outlookIsFullyAlive was false.
                if (!cleaned)
                    Clean();
                // The application reference is released and nulled after Clean, which itself still
                // uses ComUtil.outlookApplication.
                ComUtil.ReleaseComObject(ComUtil.outlookApplication);
                ComUtil.outlookApplication = null;
                applicationObject = null;
                addInInstance = null;
            }
            catch (Exception exc)
            {
                Logger.Log("OnDisconnection", exc, LoggerType.Exceptions);
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void CheckConnection()
        {
            try
            {
                // The cast yields null when the add-in instance is not a COMAddIn, and the check
                // is then silently skipped.
                Microsoft.Office.Core.COMAddIn comAddIn = addInInstance as Microsoft.Office.Core.COMAddIn;
                if (comAddIn != null && !comAddIn.Connect)                
                    MessageBox.Show("NewsLook Not Connected");
            }
            catch (Exception exc)
            {
                Logger.Log("CheckConnection", exc, LoggerType.Exceptions);
            }
        }

        private void CheckLicence()
        {
            // With a full licence nothing happens. Otherwise the stored counter controls the
            // notice: a counter of 4 shows the message and is saved as 5, and the next call with 5
            // stays silent and saves 6, so the trial notice appears on every other call.
            if (!Bootstrap.NewsLookSystem().FullLicence)
            {
                int dbBootstrap = Bootstrap.NewsLookSystem().LicenceRef;
                if (dbBootstrap % 2 == 0)
                    MessageBox.Show("This is a trial version of NewsLook", "NewsLook",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);

                Bootstrap.NewsLookSystem().LicenceRef = dbBootstrap + 1;
                Bootstrap.SaveSystem();
            }
        }

        private void StartUpNewsLook()
        {
            try
            {
                // Restarting resets cleaned so Collect is allowed again after a previous Clean,
                // and marks Outlook as fully alive so OnBeginShutdown will clean up.
                cleaned = false;
                outlookIsFullyAlive = true;
                Logger.Log("StartUpNewsLook", LoggerType.EventCalled);
                // initialisation
                try
                {
                    // ImageHolder is a window. When its first construction throws, the code calls
                    // Externs._controlfp with _CW_DEFAULT and tries exactly once more before
                    // reporting to the user.
                    imageHolder = new ImageHolder();
                }
                catch (Exception exc)
                {
                    Logger.Log("ImageHolder init (1)", exc, LoggerType.Exceptions);
                    try
                    {
                        // The user message below treats a failed construction as the machine being
                        // left unable to initialise forms. This call is the single reset attempt
                        // made before constructing ImageHolder again.
                        Externs._controlfp(Externs._CW_DEFAULT, 0xfffff);
                        imageHolder = new ImageHolder();
                    }
                    catch (Exception exc2)
                    {
                        Logger.Log("ImageHolder init (2)", exc2, LoggerType.Exceptions);
                        MessageBox.Show("Unable to initialise ImageHolder; please check the logging file\r\n" +
                            "Documents and Settings\\your name\\Application Data\\evveno\\NewsLook\\NewsLookLogging.txt\r\n" +
                            "for details.\r\n" +
                            "NewsLook will not be able to collect postings until this error is removed.\r\n\r\n" +
                            "This error appears to be due to another application leaving your machine\r\n" +
                            "in a state where it is unable to initialise forms. NewsLook has tried but failed to reset this.\r\n" +
                            "See http://support.microsoft.com/default.aspx?scid=kb%3Ben-us%3B326219 for details",
                            "NewsLook");
                    }
                }
                // The images are copied only when ImageHolder exists. If both attempts failed,
                // images stays null, which Clean tolerates.
                if (imageHolder != null)
                {
                    // The window stays hidden until a collection starts; Collect then sets its
                    // visibility from the ShowCollector setting.
                    imageHolder.Visible = false;
                    // collectButton
                    images = new Image[4];
                    // Indexes 0 to 3 assume the image list holds at least four images; fewer would
                    // throw and be caught by the outer handler.
                    images[0] = imageHolder.imageList1.Images[0];
                    images[1] = imageHolder.imageList1.Images[1];
                    images[2] = imageHolder.imageList1.Images[2];
                    images[3] = imageHolder.imageList1.Images[3];
                }

                // With a disabled profile, neither the timer nor the toolbar is created; only the
                // images above are prepared.
                if(!Bootstrap.ProfileIsDisabled)
                {
                    StartTimer();   

                    // The toolbar is built on the explorer that is active at this moment.
                    // FolderSwitch rebuilds it later if the collect button is still missing.
                    MakeCommandBars(ComUtil.outlookApplication.ActiveExplorer());    
                }
            }
            catch (Exception exc)
            {
                Logger.Log("StartUpNewsLook", exc, LoggerType.Exceptions);
            }
        }

        private void CleanWiredPosts()
        {
            // The body runs only for a non-empty collection and only writes a log entry; the posts
            // themselves are disposed in Clean.
            if (wiredPosts != null && wiredPosts.Count > 0)
            {
                try
                {
                   Logger.Log("Cleaning WiredPosts", LoggerType.EventCalled);
                }
                catch (Exception exc)
                {
                    Logger.Log("Cleaning WiredPosts", exc, LoggerType.Exceptions);
                }
            }
        }

        private void explorer_FolderSwitch()
        {
            Logger.Log("FolderSwitch", LoggerType.EventCalled);
            try
            {
                // A folder switch is used as a late point to build the toolbar when startup could
                // not, for example when no explorer was active then.
                if (commandBarButtonCollect == null)
                {
                    MakeCommandBars(ComUtil.outlookApplication.ActiveExplorer());
                }
                // The folder is read from the currently active explorer rather than from the
                // sender, so several explorers share one set of toolbar state.
                Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder = ComUtil.outlookApplication.ActiveExplorer().CurrentFolder;
                Logger.Log("FolderSwitch " + mapiFolder.FullFolderPath, LoggerType.EventCalled);
                // New Post is enabled only in a group folder with the profile enabled. If the New
                // Post button was never created, setting Enabled throws and the exception is
                // logged.
                if (!Bootstrap.ProfileIsDisabled && ComUtil.FolderIsGroupFolder(mapiFolder))
                    commandBarButtonNewPost.Enabled = true;
                else
                    commandBarButtonNewPost.Enabled = false;
            }
            catch (Exception exc)
            {
                Logger.Log("FolderSwitch", exc, LoggerType.Exceptions);
            }
        }

        private void explorer_SelectionChange()
        {
            // Declared outside the try so the finally block can release the COM reference even
            // when a later step throws.
            Microsoft.Office.Interop.Outlook.Explorer activeExplorer = null;
            try
            {
                Logger.Log("SelectionChange", LoggerType.EventCalled);
                activeExplorer = ComUtil.outlookApplication.ActiveExplorer();
                if (activeExplorer != null)
                {
                    Microsoft.Office.Interop.Outlook.Selection selection = activeExplorer.Selection;
                    if (selection != null)
                    {
                        // Only selections inside a group folder are wrapped. Selecting mail or
                        // items in other folders adds nothing.
                        if (ComUtil.FolderIsGroupFolder(activeExplorer.CurrentFolder))
                        {
                            // Outlook's Selection collection is 1-based, so the loop runs from 1
                            // to Count inclusive. Items that are not PostItems are skipped by the
                            // cast.
                            for (int i = 1; i <= selection.Count; i++)
                            {
                                Microsoft.Office.Interop.Outlook.PostItem post = selection[i] as Microsoft.Office.Interop.Outlook.PostItem;
                                if (post != null)
                                {
                                    // Every selection change adds a fresh WiredPost for each
                                    // selected post, without checking whether that post is already
                                    // in the collection. Selecting the same post twice gives two
                                    // wrappers.
                                    Logger.Log("Adding to WiredPosts" + (wiredPosts == null ? " new collection" : wiredPosts.Count.ToString() + " already collected"), LoggerType.MessagePosting);
                                    if (wiredPosts == null)
                                        wiredPosts = new WiredPostCollection();
                                    WiredPost wiredPost = new WiredPost(post);
                                    wiredPosts.Add(wiredPost);
                                    Logger.Log("Added to collection", LoggerType.MessagePosting);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log("SelectionChange", exc, LoggerType.Exceptions);
            }
            finally
            {
                // Released in finally so the explorer reference is freed on both the success and
                // the exception path.
                if (activeExplorer != null)
                    ComUtil.ReleaseComObject(activeExplorer);
            }
        }

        private void SetSelectMenu()
        {
            // Items are removed at position 1 until ListCount reaches 0, which empties the 1-based
            // list whatever its length. The two fixed entries are then re-added ahead of the
            // collection sets.
            try
            {
                // clear combobox
                while (commandBarSelect.ListCount > 0)
                    commandBarSelect.RemoveItem(1);
                //add default values if needed
                commandBarSelect.AddItem("Select", 1);
                commandBarSelect.AddItem("All", 2);
                // use system database
                int index = 3;
                // Sets are numbered in the order Groups().Values returns them. With sets "A" and
                // "B" the list becomes Select(1), All(2), A(3), B(4), which CollectSelectClicked
                // later matches by text.
                foreach (CollectionSet cs in Bootstrap.NewsLookSystem().CollectionSets.Groups().Values)
                {
                    commandBarSelect.AddItem(cs.Name, index);
                    index++;
                }
                // Resetting to "Select" means the next collect click opens the selection dialog,
                // unless the user picks another entry first.
                commandBarSelect.ListIndex = 1;
            }
            catch (Exception exc)
            {
                Logger.Log("SetSelectmenu", exc, LoggerType.Exceptions);
            }
        }

        private void SetEnabledForCommandBars()
        {
            // A disabled profile turns off both buttons. An enabled one turns on only Collect,
            // because New Post depends on the current folder and is set by FolderSwitch.
            if (Bootstrap.ProfileIsDisabled)
            {
                if(commandBarButtonCollect != null)
                    commandBarButtonCollect.Enabled = false;
                if(commandBarButtonNewPost != null)
                    commandBarButtonNewPost.Enabled = false;
            }
            else if (commandBarButtonCollect != null)
                commandBarButtonCollect.Enabled = true;
        }

        private void SetProperty(Microsoft.Office.Interop.Outlook.PostItem post,string headerName,string headerValue)
        {
            // Looks up a custom property by name and creates it as a text property only when it is
            // missing. An existing value is overwritten, never duplicated.
            Microsoft.Office.Interop.Outlook.UserProperty pitem = post.UserProperties[headerName];
            if (pitem == null)
            {
                // The third argument adds the property to the folder's fields; the fourth is the
                // display format passed to UserProperties.Add.
                pitem = post.UserProperties.Add(headerName,
                    Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, true, 1);

            }
            pitem.Value = headerValue;
        }

        private void commandNewClicked(Microsoft.Office.Core.CommandBarButton clicked, ref bool cancel)
        {
            // placeHolder records the last completed step. When anything below throws, the error
            // box shows how far creation got.
            string placeHolder = "starting";
            try
            {
                Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder = ComUtil.outlookApplication.ActiveExplorer().CurrentFolder;
                placeHolder = "Folder " + mapiFolder.FullFolderPath;
                // The new item is created from the posting form's message class; the as-cast
                // leaves post null when the form does not produce a PostItem, and then nothing is
                // displayed.
                Logger.Log("commandNew in " + mapiFolder.FullFolderPath, LoggerType.EventCalled | LoggerType.DebugFocus);
                // create a new PostItem in the Folder
                Microsoft.Office.Interop.Outlook.PostItem post = mapiFolder.Items.Add(Bootstrap.NewsLookSystem().PostingForm) as Microsoft.Office.Interop.Outlook.PostItem;
                placeHolder = "post = " + (post == null ? "null" : post.MessageClass);
                if (post != null)//Create a PostItem, add our own Custom UserProperty, then Display it to the user
                {
                    placeHolder = "SetProps";
                    // The target newsgroup is taken from the current folder's name; the other
                    // header properties start empty.
                    SetProperty(post, "Newsgroups", mapiFolder.Name);
                    SetProperty(post, "Poster", "");
                    SetProperty(post, "PostersDate", "");
                    SetProperty(post, "AddedHeaders", "");
                    SetProperty(post, "ReferenceId", "");
                    SetProperty(post, "Headers", "");
                    placeHolder = "props Set";

                    // set the code page to something sensible. Irrelevant if posting plain text, essential
                    // if HTML. Cannot set SetProperty for internetcharset as it causes error - not settable.
                    post.InternetCodepage = 1252;  // western alphabet Windows

                    // The news server is found through the parent folder. Each server maps to one
                    // Outlook folder whose group folders sit directly beneath it.
                    Microsoft.Office.Interop.Outlook.MAPIFolder parentFolder = mapiFolder.Parent as Microsoft.Office.Interop.Outlook.MAPIFolder;
                    NewsGroup newsgroup = null;
                    if (parentFolder != null)
                    {
                        placeHolder = "parent " + parentFolder.FullFolderPath;
                        // Servers are matched by comparing full folder paths. The first match sets
                        // the server property, the body format and the signature, and then the
                        // loop stops.
                        foreach (NNTPServer nnserver in Bootstrap.Servers.Values)
                        {
                            if (nnserver.FolderName == parentFolder.FullFolderPath)
                            {
                                SetProperty(post,"NNTPServer", nnserver.ServerName);
                                // The group is looked up by folder name on that server. An unknown
                                // group falls back to plain text.
                                newsgroup = nnserver[mapiFolder.Name];
                                if (newsgroup != null)
                                {
                                    if (newsgroup.PostHtml)
                                        post.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML;
                                    else
                                        post.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain;
                                }
                                else
                                    post.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain;
                                placeHolder = "Server = " + nnserver.ServerName;
                                // Put the sig on
                                string fix = "";
                                // Usenet signatures are conventionally preceded by a "-- " line.
                                // If the stored signature does not already start with "-- \r",
                                // that separator line is prepended.
                                if (nnserver.Sig.IndexOf("-- \r") != 0)
                                    fix = "-- \r\n";
                                // For plain text the body is three blank lines followed by the
                                // signature, leaving space above it for typing.
                                if (post.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain)
                                    post.Body = "\r\n\r\n\r\n" + fix + nnserver.Sig;
                                else
                                {
                                    // HTML posts are flagged through a custom property. The
                                    // signature's CRLF pairs become <br> so the line breaks
                                    // survive in HTML.
                                    SetProperty(post, "IsHtml", "Yes");
                                    post.HTMLBody = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">" +
                                            "<HTML><HEAD><META http-equiv=Content-Type content=\"text/html; charset=iso-8859-1\"><META content=\"MSHTML 6.00.2900.2802\" name=GENERATOR><STYLE></STYLE>" +
                                            "</HEAD><BODY bgColor=#ffffff>" +
                                            "<p><br><br></p><p>" + (fix + nnserver.Sig).Replace("\r\n", "<br>") + "</p></BODY></HTML>";
                                }
                                break;// no more servers to look at
                            }
                        }
                        placeHolder = "Ready to display";
                        // Released only when the parent folder was a MAPIFolder; the current
                        // folder is released after the post is handled.
                        ComUtil.ReleaseComObject(parentFolder);
                    }

                    placeHolder = "About to display";
                    //Display the PostItem as a Modeless Inspector 
                    post.Display(false);
                    placeHolder = "Displayed";

                    // The new post is wrapped like selected posts, with the extra true argument
                    // passed for posts created here.
                    if (wiredPosts == null)
                        wiredPosts = new WiredPostCollection();
                    WiredPost wiredPost = new WiredPost(post,true);
                    wiredPosts.Add(wiredPost);
                }
                ComUtil.ReleaseComObject(mapiFolder);
            }
            catch (Exception exc)
            {
                Logger.Log("commandNewPostClicked", exc, LoggerType.Exceptions);
                // The message includes the placeHolder step and the configured form name, because
                // a changed or missing posting form is a likely cause of failure here.
                MessageBox.Show("Error creating the form for you to post:\r\n " + exc.Message +
                    "\r\n(Place Holder = " + placeHolder +
                    ")\r\n\r\nThis could be because the form supplied with NewsLook\r\nhas been changed or become unavailable, for some reason.\r\n\r\n" +
                    "The form name is " + Bootstrap.NewsLookSystem().PostingForm, "NewsLook");
            }
        }

        private void commandMainReply_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // ActiveWindow is cast to Explorer, so the reply button does nothing when an
                // inspector window has focus.
                Microsoft.Office.Interop.Outlook.Explorer explorer = ComUtil.outlookApplication.ActiveWindow() as Microsoft.Office.Interop.Outlook.Explorer;
                if (explorer != null)
                {
                    ComUtil.ReleaseComObject(explorer);
                    // Selection and folder are read again from ActiveExplorer after the window
                    // reference has been released.
                    Microsoft.Office.Interop.Outlook.Selection selection = ComUtil.outlookApplication.ActiveExplorer().Selection;
                    if (ComUtil.FolderIsGroupFolder(ComUtil.outlookApplication.ActiveExplorer().CurrentFolder))
                    {
                        Logger.Log("Connect.MainReply click", LoggerType.EventCalled);
                        // Replies are made only when exactly one item is selected; with zero or
                        // several items nothing opens.
                        if (selection.Count == 1)
                        {
                            Microsoft.Office.Interop.Outlook.PostItem selectedPost = selection[1] as Microsoft.Office.Interop.Outlook.PostItem;
                            if (selectedPost != null)
                            {
                                // Runs the item's "Post Reply" action. The returned item is
                                // displayed modelessly when it is a PostItem.
                                object response = selectedPost.Actions["Post Reply"].Execute();
                                Microsoft.Office.Interop.Outlook.PostItem responsePostItem = response as Microsoft.Office.Interop.Outlook.PostItem;
                                Logger.Log("Connect.MainReply click for a response which is " , responsePostItem == null ? " null" : " not null" , LoggerType.EventCalled);
                                if (responsePostItem != null)
                                    responsePostItem.Display(false);
                            }
                        }
                        // In a group folder, Outlook's default reply is cancelled even when no
                        // reply was produced, so the built-in reply never runs there.
                        CancelDefault = true;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log("MainReply", exc, LoggerType.Exceptions);
            }
        }

        public void ShowConfiguration(Microsoft.Office.Core.CommandBarButton clicked, ref bool cancel)
        {
            try
            {
                Logger.Log("Configuration click " + Thread.CurrentThread.GetHashCode().ToString(),LoggerType.EventCalled);
                // The toolbar position is saved and the wired posts are cleaned before the window
                // opens.
                SaveCommandBarPosition();
                CleanWiredPosts();

                // A new window is created and hooked only when none is open; otherwise the
                // existing one is focused and brought forward.
                if (configurationForm == null)
                {
                    configurationForm = new Configuration();
                    configurationForm.Closing += new CancelEventHandler(configurationForm_Closing);
                    configurationForm.Show();
                }
                configurationForm.Focus();
                configurationForm.BringToFront();
            }
            catch (Exception exc)
            {
                Logger.Log("ShowConfiguration", exc, LoggerType.Exceptions);
            }
        }

        private void configurationForm_Closing(object sender, CancelEventArgs e)
        {
            // Nulling the field allows a new window to be created next time. Rebuilding the select
            // menu picks up collection sets added or renamed in configuration.
            configurationForm = null;
            SetSelectMenu();
        }

        /// <summary>
        /// One ROT13 window is reused across calls. Clean sets ReallyClosing before closing it.
        /// </summary>
        private Rot13Tool rot13Tool;
        public void SetRot13(string text)
        {
            if (rot13Tool == null)
                rot13Tool = new Rot13Tool();
            rot13Tool.SetText(text);
            rot13Tool.Show();
            rot13Tool.BringToFront();
        }

        private void StartTimer()
        {
            try
            {
                // If construction fails, the user is told to collect manually; the toolbar is
                // still built by StartUpNewsLook.
                timedCollector = new TimedCollector();
                // Clean removes TimedStart with a new delegate instance. That works because
                // delegate removal matches on target and method, not on instance.
                timedCollector.TimedStart += new TimedCollectionHandler(TimedStart);
            }
            catch (Exception exc)
            {
                Logger.Log("StartTimer", exc, LoggerType.Exceptions);
                MessageBox.Show("Could not start collection thread.\r\n" +
                    "The message was: " + exc.Message + "\r\n\r\n" + 
                    "Messages will have to be collected manually,via the 'Collect' button on the NewsLook toolbar." +
                    "",
                    "NewsLook");
            }
        }

        private bool InstallForm()
        {
            bool formInstalled = false;
            try
            {
                // Checked again here although OnStartupComplete already checks, so the method does
                // nothing when called after a successful install.
                if (!IsFormInstalled())
                {
                    // An empty path from a cancelled file dialog fails File.Exists, so nothing is
                    // published and the method returns false.
                    string formPath = FindFormPath();
                    if (File.Exists(formPath))
                    {
                        Microsoft.Office.Interop.Outlook.NameSpace ns = null;
                        Microsoft.Office.Interop.Outlook.MAPIFolder inbox = null;
                        try
                        {

                            // The template is instantiated in the default Inbox only so that its
                            // form description can be published.
                            ns = ComUtil.outlookApplication.GetNamespace("MAPI");
                            inbox = ns.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox); //Default Inbox Folder
                            object formsObj = ComUtil.outlookApplication.CreateItemFromTemplate(formPath, inbox);
                            Microsoft.Office.Interop.Outlook.PostItem form = formsObj as Microsoft.Office.Interop.Outlook.PostItem;
                            if (form != null)
                            {
                                // The subject is cleared before publishing, and the temporary item
                                // is closed with olDiscard so no draft is saved.
                                form.Subject = "";
                                Microsoft.Office.Interop.Outlook.FormDescription fd = null;
                                try
                                {
                                    fd = form.FormDescription;
                                    // Publishes to the personal forms registry. The installed flag
                                    // is saved only after publishing succeeds.
                                    fd.PublishForm(Microsoft.Office.Interop.Outlook.OlFormRegistry.olPersonalRegistry, Missing.Value); //Publish to Personal folder
                                    formInstalled = true;
                                    Bootstrap.NewsLookSystem().FormIsInstalled = true;
                                    Bootstrap.SaveSystem();                    
                                    ((Microsoft.Office.Interop.Outlook._PostItem)form).Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olDiscard);
                                }
                                catch (Exception exc)
                                {
                                    Logger.Log("Publishing form", exc, LoggerType.Exceptions);
                                    MessageBox.Show("Initialisation failed!\r\n" +
                                    "The specific problem was in creating a Template post item from the imported form,\r\n" +
                                    "which did not manage to create a PostItem in the Inbox.\r\n\r\nThe error message returned was: " + exc.Message +
                                    "\r\n\r\n" +
                                    "It is possible that the form template (the oft file) has been corrupted. Try re-installation.", "NewsLook");
                                    // Returning from here still runs both finally blocks, so the
                                    // form, form description, inbox and namespace are all
                                    // released.
                                    return false;
                                }
                                finally
                                {
                                    if (form != null)
                                        ComUtil.ReleaseComObject(form);
                                    if (fd != null)
                                        ComUtil.ReleaseComObject(fd);
                                }
                            }
                        }
                        finally
                        {
                            // Released in reverse order of acquisition, even when template
                            // creation throws.
                            if (inbox != null)
                                ComUtil.ReleaseComObject(inbox);
                            if (ns != null)
                                ComUtil.ReleaseComObject(ns);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("NewsLook initialisation failed! The error was:\r\n\r\n" + exc.Message, "NewsLook");
                Logger.Log("Installing done", exc, LoggerType.Exceptions);
            }
            // False when the form was already recorded as installed, when no template file exists,
            // or when an error occurred.
            return formInstalled;
        }

        private bool IsFormInstalled()
        {
            // Reads the flag from the saved system settings without checking Outlook's forms
            // registry.
            return Bootstrap.NewsLookSystem().FormIsInstalled;                    
        }

        private string FindFormPath()
        {
            string formPath = Assembly.GetExecutingAssembly().CodeBase;
            // Outlook inserts the value as "file:///", which needs to be stripped, if on
            if (formPath.IndexOf("file:///") == 0)
            {
                formPath = Path.GetDirectoryName(new Uri(formPath).LocalPath);
            }
            // The template is looked for next to the add-in assembly under a fixed file name.
            FileInfo fi = new FileInfo(Path.Combine(formPath, "evveno.Usenet.oft"));
            string fileToUse = "";
            if (fi.Exists)
            {
                fileToUse = fi.FullName;
            }
            else
            {
                // If the template is not found, the user is asked to pick an .oft file. Cancelling
                // leaves FileName empty.
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "Form Files (*.oft)|*.oft|All Files (*.*)|*.*";
                ofd.ShowDialog();
                fileToUse = ofd.FileName;
                ofd.Dispose();
            }
            return fileToUse;
        }

        public void CollectAllClicked(Microsoft.Office.Core.CommandBarButton clicked, ref bool cancel)
        {
            // Null is passed straight to Collect, which then skips resolving member folders and
            // calls ImageHolder.Start with null.
            Collect(null);
        }

        /// <summary>
        /// Set for the duration of a manual collect click so TimedStart will not start a collection
        /// at the same time. The finally block resets it even when the handler returns early or
        /// throws.
        /// </summary>
        private bool stopTimedStart = false;
        public void CollectSelectClicked(Microsoft.Office.Core.CommandBarButton clicked, ref bool cancel)
        {
            try
            {
                stopTimedStart = true;
                CleanWiredPosts();
                // LogCollection puts its first argument in the folder column and its second in the
                // subject column, so the label and the timestamp end up in those columns.
                LogCollection("Starting cmdClick", DateTime.Now.ToString("dd MMM yyyy HH:mm:ss"),"");
                // make sure user wants to collect
                bool collect = true;
                // check for update
                if (Bootstrap.NewsLookSystem().CheckForUpdates)
                {
                    // With update checks on, finding a new version asks the user. Answering Yes
                    // opens the version and cancels this collection.
                    VersionChecker versionChecker = new VersionChecker();
                    bool newVersion = versionChecker.Check();
                    string message = versionChecker.VersionMessage;
                    if (newVersion)
                    {
                        if (DialogResult.Yes == MessageBox.Show(message, "NewsLook", MessageBoxButtons.YesNo))
                        {
                            versionChecker.GoToIt();
                            collect = false;
                        }
                    }
                }
                CollectionSet selectedSet = null;
                // A collection already running blocks a new one, and the combo selection is not
                // read.
                if (imageHolder != null && imageHolder.Working)
                {
                    MessageBox.Show("Collection is running", "NewsLooK");
                    collect = false;
                }
                else
                {

                    // ListIndex 1 is "Select", which opens the set dialog. ListIndex 2 is "All"
                    // and leaves selectedSet null, which Collect receives. 3 or more is a named
                    // set.
                    int index = commandBarSelect.ListIndex;
                    if (index == 1)
                    {
                        // The dialog writes the chosen set into the holder. A null result means
                        // the dialog was cancelled, and no collection starts.
                        SelectCollectionSet selectDialog = new SelectCollectionSet();
                        CollectionSetHolder holder = new CollectionSetHolder();
                        selectDialog.CollectionSetToCollect(holder);
                        selectDialog.ShowDialog();
                        selectedSet = holder.SetHeld;
                        selectDialog.Dispose();
                        selectDialog = null;
                        if (selectedSet == null)
                            collect = false;
                    }
                    else if (commandBarSelect.ListIndex > 2)
                    {
                        // system database in use                        
                        string text = commandBarSelect.Text;
                        // The combo text is matched against set names. If two sets share a name,
                        // the first one in enumeration order wins.
                        foreach (CollectionSet cs in Bootstrap.NewsLookSystem().CollectionSets.Groups().Values)
                        {
                            if (cs.Name == text)
                            {
                                selectedSet = cs;
                                break;
                            }
                        }
                        // Returning here skips the "Leaving" log entry, but the finally block
                        // still clears stopTimedStart.
                        if (selectedSet == null)
                            return;

                    }
                }
                // Collect is skipped when the user chose to update, a collection is running, or
                // the selection dialog was cancelled.
                if (collect)
                    Collect(selectedSet);

                LogCollection("Leaving cmdClick", DateTime.Now.ToString("dd MMM yyyy HH:mm:ss"),"");
            }
            catch (Exception exc)
            {
                Logger.Log("cmdCollectClick", exc, LoggerType.Exceptions);
            }
            finally
            {
                // Always cleared, so timed collection resumes after any manual click.
                stopTimedStart = false;
            }
        }

        private bool TimedStart(bool timerStart,CollectionSet collectionSet)
        {
            Logger.Log("Timed Start", LoggerType.MessagePosting);
            // Returns true only when a collection was actually started, so the caller can tell a
            // taken start from a skipped one.
            bool taken = false;
            // A null collect button means the toolbar does not exist yet, and timed collection
            // waits until it does.
            if (commandBarButtonCollect != null)
            {
                try
                {
                    // A start is skipped while a manual click is in progress, when timerStart is
                    // false, when the profile is disabled, or while a collection is running.
                    if (!stopTimedStart)
                    {
                        if (timerStart && !Bootstrap.ProfileIsDisabled)
                        {
                            bool start = true;
                            if (imageHolder != null && imageHolder.Working)
                                start = false;
                            if (start)
                            {    
                                Collect(collectionSet);
                                taken = true;                                
                            }                            
                        }
                    }
                }
                catch (Exception exc)
                {
                    Logger.Log("Timed Start - starting", exc, LoggerType.Exceptions);
                }
            }
            return taken;
        }

        private void Collect(CollectionSet collectionSet)
        {
            try
            {
                // Every entry and exit of Collect is logged under the collection start/stop log
                // type.
                LogCollection("Starting Collect", DateTime.Now.ToString("dd MMM yyyy HH:mm:ss"),"");
                // The position is saved first because starting collection may disturb the toolbar.
                SaveCommandBarPosition();
               
                // Nothing is collected after Clean has run. StartUpNewsLook resets cleaned to
                // false.
                if(!cleaned)
                {                    
                    if (imageHolder == null)
                    {
                        // Created on demand when startup could not create it. Showing it and
                        // sleeping 500 ms lets the window paint before collection starts, as the
                        // existing note explains.
                        imageHolder = new ImageHolder();                        
                        imageHolder.Show();
                        // Sleep allows imageHolder to be visible, so that it will paint.
                        // If we don't do this, ImageHolder will noy draw before we start
                        // collecting, which can cause ImageHolder - which is not threaded -
                        // to hold the process for very long and post overlarge numbers of
                        // messages.
                        Thread.Sleep(500);
                    }
                                        
                    // When a collection is already running, the user gets a message and no second
                    // collection starts.
                    if (imageHolder != null && !imageHolder.Working)
                    {
                        // We don't collect here - just start the ImageHolder Collection off
                        
                        if (!cleaned)
                        {
                            // get folder name for each collectmember. Have to assume that server name is unique
                            // I've been generousin assigning a 'not found' status for the fo9lder, but it is in 
                            // fact an error
                            if (collectionSet != null)
                            {
                                // Each member's server and group are resolved by name. A member
                                // whose server or group cannot be found throws, is logged, and is
                                // skipped, while the others still get folders.
                                foreach (CollectMember cm in collectionSet.MemberList)
                                {
                                    try
                                    {
                                        NNTPServer nserver =  Bootstrap.Server(cm.ServerName);
                                        NewsGroup ngroup = nserver.Group(cm.GroupName);
                                        // The group's folder is the server's folder path plus a
                                        // backslash and the group name, e.g. server folder
                                        // "\\News" and group "comp.lang" give "\\News\comp.lang".
                                        ngroup.FolderName = nserver.FolderName + "\\" + ngroup.Name;
                                    }
                                    catch (Exception exc)
                                    {
                                        Logger.Log("Error getting folder for CollectMember " + exc.Message, exc, LoggerType.Exceptions);
                                    }
                                }
                            }
                            // Start to collect after ImageHolder has drawn - so that a slow collect doesn't impede
                            // drawing
                            imageHolder.Start(collectionSet);                                 
                            // Visibility after start follows the ShowCollector setting, so
                            // collection may run with the window hidden.
                            imageHolder.Visible = Bootstrap.NewsLookSystem().ShowCollector;                   
                        }
                    }
                    else
                        MessageBox.Show("Collection is running", "NewsLook");

                    LogCollection("Leaving Collect", DateTime.Now.ToString("dd MMM yyyy HH:mm:ss"), "");
                }
            }
            catch (Exception exc)
            {
                Logger.Log("Collect", exc, LoggerType.Exceptions);
            }
        }

        private void LogCollection(string folderName,string subject,string messageId)
        {
            try
            {
                // Columns are time, folderName, messageId and subject, tab-separated and ended
                // with CRLF. A call like LogCollection("Starting Collect", now, "") gives the
                // time, the label, an empty id and the time again.
                string mess = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + "\t" + folderName + "\t" + messageId + "\t" + subject + "\r\n";
                Logger.Log(mess, LoggerType.CollectionStartAndStop);
            }
            catch (Exception exc)
            {
                Logger.Log("LogCollection",exc, LoggerType.Exceptions);
            }
        }

        /// <summary>
        /// Output an error message
        /// </summary>
        /// <param name="clue">Decsription of what was going on at the time</param>
        /// <param name="exc">The error</param>
        private void ReportError(string clue,Exception exc)
        {
            try
            {
                // The clue goes in the title and the message plus stack trace in the body. A
                // failure while logging is itself logged instead of being thrown.
                Logger.Log("ReportError: clue " + clue, exc.Message + "\r\n" + exc.StackTrace, LoggerType.Exceptions);
            }
            catch (Exception exc2)
            {
                Logger.Log("ReportError error", exc2, LoggerType.Exceptions);
            }
        }

        // right clicking hides the newslook commandbar. The command bar is deleted and recreated, so we
        // need to save its position before we leave.
        private void SaveCommandBarPosition()
        {
            try
            {
                // Stored in the NLEntry.NewsLook settings so the recreated bar can be put back in
                // the same place. A null commandBar throws here and is only logged.
                NLEntry.NewsLook.NewslookBarTop = commandBar.Top;
                NLEntry.NewsLook.NewslookBarLeft = commandBar.Left;
                // Position is an enumeration and is stored as its integer value.
                NLEntry.NewsLook.NewslookBarPosition = (int)commandBar.Position;
                NLEntry.NewsLook.NewslookBarRow = commandBar.RowIndex;
            }
            catch (Exception exc)
            {
                Logger.Log("SaveCommandBarPosition", exc, LoggerType.Exceptions);
            }
        }

        private void CloseCollector()
        {
            try
            {
                CleanWiredPosts();
                // Stopping the collector is the step that ends any running collection; the window
                // itself stays open until Clean closes it.
                if (imageHolder != null)
                    imageHolder.Stop();
            }
            catch (Exception exc)
            {
                Logger.Log("CloseCollector", exc, LoggerType.Exceptions);
            }
        }

        private void EnableCollectButton(bool enableState)
        {
            try
            {
                // A button that was never created throws here, and the exception is only logged.
                commandBarButtonCollect.Enabled = enableState;
            }
            catch (Exception exc)
            {
                Logger.Log("EnableCollectButton", exc, LoggerType.Exceptions);
            }
        }

        /// <summary>
        /// Set true once Outlook has finished starting and false again at the end of Clean.
        /// OnBeginShutdown runs Clean only while it is true.
        /// </summary>
        private bool outlookIsFullyAlive = false;
        /// <summary>
        /// True after OnBeginShutdown has run Clean, which stops OnDisconnection from repeating it
        /// and makes Collect do nothing.
        /// </summary>
        private bool cleaned = false;
        private void Clean()
        {
            try
            {
                Logger.Log("Cleanup Started", LoggerType.EventCalled);
                // The timer is unhooked and disposed first so no timed collection can start while
                // the rest is being torn down.
                if (timedCollector != null)
                {
                    timedCollector.TimedStart -= new TimedCollectionHandler(TimedStart);
                    timedCollector.Dispose();
                    timedCollector = null;
                }
                // When the poster thread exists it is aborted and messagePoster is already null,
                // so the Stop call below runs only when there was a poster without a thread.
                if (messagePosterThread != null)
                {
                    messagePosterThread.Abort();
                    messagePosterThread = null;
                    messagePoster = null;
                }
                if (messagePoster != null)
                    messagePoster.Stop();
                messagePoster = null;
                Logger.Log("Close Collector Started", LoggerType.EventCalled);
                // The collector is stopped before the images and its window are disposed below.
                CloseCollector();
                Logger.Log("Close collector done", LoggerType.EventCalled);                     
                // Each image is disposed only if present. The array itself is dropped even when it
                // was never created.
                if (images != null)
                {
                    if (images[0] != null)
                        images[0].Dispose();
                    if (images[1] != null)    
                        images[1].Dispose();
                    if (images[2] != null)    
                        images[2].Dispose();
                    if (images[3] != null)    
                        images[3].Dispose();
                }
                images = null;
                Logger.Log("Clearing ImageHolder", LoggerType.EventCalled);
                if (imageHolder != null)
                {
                    try
                    {
                        imageHolder.Stop();
                        // ReallyClose is set before Close so the window will actually close. Any
                        // failure is swallowed, because the reference is dropped next either way.
                        imageHolder.ReallyClose = true;
                        imageHolder.Close();
                    }
                    catch
                    { }
                    imageHolder = null;
                }
                
                // Closing the configuration window has its own try so a failure there does not
                // stop posts, the ROT13 tool and the COM objects from being released.
                try
                {
                    if (configurationForm != null)
                    {
                        Logger.Log("Clearing configuration form", LoggerType.EventCalled);
                        configurationForm.Close();
                        configurationForm = null;
                    }
                }
                catch(Exception exc)
                {
                    Logger.Log("Cleanup: closing configuration", exc, LoggerType.Exceptions);
                }
                Logger.Log("Unwiring posts", LoggerType.EventCalled);
                // Disposing the collection ends the WiredPost wrappers for selected and composed
                // posts.
                if (wiredPosts != null)
                {
                    wiredPosts.Dispose();
                    wiredPosts = null;
                }
                Logger.Log("Unloading ROT13", LoggerType.EventCalled);
                if (rot13Tool != null)
                {
                    // ReallyClosing is set before Close so the ROT13 window will actually close.
                    rot13Tool.ReallyClosing = true;
                    rot13Tool.Close();
                    rot13Tool = null;
                }
                Logger.Log("Clearing commandBars", LoggerType.EventCalled); 
                // Each toolbar COM object is released and nulled. The null collect button then
                // also makes TimedStart and EnableCollectButton do nothing.
                ComUtil.ReleaseComObject(commandBarButtonCollect);
                commandBarButtonCollect = null;

                ComUtil.ReleaseComObject(commandBarButtonProperties);
                commandBarButtonProperties = null;
                ComUtil.ReleaseComObject(commandBarButtonNewPost);
                commandBarButtonNewPost = null;
                ComUtil.ReleaseComObject(commandBarSelect);
                commandBarSelect = null;
                ComUtil.ReleaseComObject(commandBar);
                commandBar = null;

                // close our MAPI session

                MAPIWrapper.Uninitialise();

                

                // fully release comobjects
               
                ComUtil.ReleaseComObject(explorer);
                // The application reference is released here, and OnDisconnection releases and
                // nulls it again afterwards.
                ComUtil.ReleaseComObject(ComUtil.outlookApplication);

                // if we don't set this false, cleaned messages will be sent if handlers
                // are not unloaded.
                outlookIsFullyAlive = false;
            }
            catch (Exception exc)
            {
                Logger.Log("Clean", exc, LoggerType.Exceptions);               
            }
            // Cache clearing runs after the try block, so it still happens when cleanup above
            // threw partway through.
            if (Bootstrap.NewsLookSystem().ClearCache)
            {
                Logger.Log("Cleaning cache", LoggerType.EventCalled);
                // local app data for outlook forms. Delete the lot
                string location = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Microsoft\\Forms";
                // The target is the Forms folder under the user's local application data, where
                // Outlook keeps its cached form definitions.
                if (Directory.Exists(location))
                {
                    Logger.Log("Cleaning cache in ", location, LoggerType.EventCalled);
                    DirectoryInfo di = new DirectoryInfo(location);
                    try
                    {
                        // Each file is deleted on its own, and a file that cannot be deleted, for
                        // example one still in use, is skipped without stopping the loop.
                        foreach (FileInfo fi in di.GetFiles("*.*"))
                        {
                            try
                            {
                                fi.Delete();
                            }
                            catch
                            {
                            }
                        }
                        // Subdirectories are deleted recursively, one at a time, ignoring
                        // failures, so the Forms folder itself remains.
                        foreach (DirectoryInfo sub in di.GetDirectories("*.*"))
                        {
                            try
                            {
                                sub.Delete(true);
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Log("Connect Clear Cache", exc, LoggerType.Exceptions);
                    }
                }
            }

            // Logged whether or not an earlier step failed, because Clean handles all failures
            // internally.
            Logger.Log("Cleanup Done", LoggerType.EventCalled);            
        }

	}
}
