/*
 * Runs one newsgroup collection at a time on a low-priority background thread and shows its
 * progress in a tray icon and a two-tab window. Start stores the set and calls ShowIcon, which
 * asks ComUtil for capable servers, resets the progress tree and starts a ServerCollector thread.
 * The collector gets the shared signal object, the loadedMessages table and the progress tree. A
 * 1500 ms timer, marshalled onto the tree's thread, cycles the three tray icons and polls
 * signal.ServerIsComplete. On completion it adds a final or error node, copies the progress tree
 * into History and calls Stop, which disposes the timer before stopping the thread and clearing
 * signal.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using evveno.NewsLook.Worker;

namespace NewsLook
{
	/// <summary>
	/// ImageHolder shows the progress and history of newsgroup collections and
	/// animates the tray icon while a collection is running.
	/// </summary>
	internal class ImageHolder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.CheckBox chkDisplay;
		private TreeViewProgress tvProgress;
		private System.Windows.Forms.TreeView tvHistory;
		public System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		private System.IntPtr tvProgressHandle;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Drawing.Icon[] icons;
		private int imageIndex = 0;
		private bool reallyClose;
		private bool working;
		private System.Threading.Thread thread;
		/// <summary>
		/// Created fresh for each run with ServerIsComplete false and shared with the collector;
		/// the timer reads it, so Stop nulls it only after the timer is gone.
		/// </summary>
		private evveno.NewsLook.Worker.GroupCollectionEventArgs signal;
		private evveno.NewsLook.Worker.CollectionSet setToCollect;
		/// <summary>
		/// Built once on the first run and then reused by every later run; its being null is also
		/// what adds the "Collecting existing messages" node only on that first run.
		/// </summary>
		private System.Collections.Hashtable loadedMessages;
		private System.Timers.Timer timer;
		/// <summary>
		/// While true, chkDisplay_CheckedChanged does not write the setting, so loading the saved
		/// value into the checkbox doesn't save it straight back.
		/// </summary>
		private bool dontSave;

		public ImageHolder()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Reading Handle forces the tree's window handle to exist, so InvokeRequired and
			// Invoke on tvProgress work from the collector thread even if the form has never been
			// shown.
			tvProgressHandle = tvProgress.Handle;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The timer is shut down first so that no Elapsed call can run against icons that
				// are being disposed.
				if(timer != null)
				{
					timer.Enabled = false;
					timer.Dispose();
					timer = null;
				}
				if(icons != null)
				{
					if(icons[0] != null) icons[0].Dispose();
					if(icons[1] != null) icons[1].Dispose();
					if(icons[2] != null) icons[2].Dispose();
					icons = null;
				}
				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImageHolder));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.chkDisplay = new System.Windows.Forms.CheckBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tvProgress = new TreeViewProgress();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tvHistory = new System.Windows.Forms.TreeView();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Text = "NewsLook collection";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.chkDisplay);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(400, 32);
			this.panel1.TabIndex = 0;
			// 
			// chkDisplay
			// 
			this.chkDisplay.Location = new System.Drawing.Point(16, 0);
			this.chkDisplay.Name = "chkDisplay";
			this.chkDisplay.Size = new System.Drawing.Size(376, 24);
			this.chkDisplay.TabIndex = 0;
			this.chkDisplay.Text = "Display this form when collecting";
			this.chkDisplay.CheckedChanged += new System.EventHandler(this.chkDisplay_CheckedChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.tabControl1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 32);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(400, 246);
			this.panel2.TabIndex = 1;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(400, 246);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.tvProgress);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(392, 220);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Progress";
			// 
			// tvProgress
			// 
			this.tvProgress.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvProgress.ImageList = this.imageList1;
			this.tvProgress.Location = new System.Drawing.Point(0, 0);
			this.tvProgress.Name = "tvProgress";
			this.tvProgress.Size = new System.Drawing.Size(392, 220);
			this.tvProgress.TabIndex = 0;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.tvHistory);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(392, 220);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "History";
			// 
			// tvHistory
			// 
			this.tvHistory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvHistory.ImageList = this.imageList1;
			this.tvHistory.Location = new System.Drawing.Point(0, 0);
			this.tvHistory.Name = "tvHistory";
			this.tvHistory.Size = new System.Drawing.Size(392, 220);
			this.tvHistory.TabIndex = 0;
			// 
			// ImageHolder
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 278);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageHolder";
			this.ShowInTaskbar = false;
			this.Text = "NewsLook Collection Progress";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Resize += new System.EventHandler(this.ImageHolder_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImageHolder_Closing);
			this.Load += new System.EventHandler(this.ImageHolder_Load);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void SetMenu()
		{
			contextMenu = new ContextMenu();
			notifyIcon1.ContextMenu = contextMenu;
		}

		private void ImageHolder_Load(object sender, System.EventArgs e)
		{
			// Icons may already be loaded if a collection started before the form loaded.
			if(icons == null) LoadIcons();
			notifyIcon1.Icon = icons[0];
		}

		private void LoadIcons()
		{
			icons = new System.Drawing.Icon[3];
			System.Reflection.Assembly self = System.Reflection.Assembly.GetExecutingAssembly();
			string prefix = "evveno.NewsLook";
			icons[0] = new Icon(self.GetManifestResourceStream(prefix + ".Stripe1.ico"));
			icons[1] = new Icon(self.GetManifestResourceStream(prefix + ".Stripe2.ico"));
			icons[2] = new Icon(self.GetManifestResourceStream(prefix + ".Stripe3.ico"));
		}

		public bool ReallyClose
		{
			set {reallyClose = value;}
		}

		public bool Working
		{
			get {return working;}
		}

		private void ShowIcon()
		{
			try
			{
				// A null set means every set, shown and logged as "All".
				string setName = (setToCollect == null ? "All" : setToCollect.Name);
				Logger.Log("ImageHolder", (setToCollect == null ? "All" : setToCollect.List), LoggerType.EventCalled);
				// A second Start while a run is in progress does nothing, because working stays
				// true until Stop.
				if(!working)
				{
					evveno.NewsLook.Worker.NNTPServer[] nntpServers = ComUtil.ServersCapableOfCollection(setToCollect);
					// With no capable servers nothing starts and working stays false.
					if(nntpServers != null)
					{
						working = true;
						if(icons == null) LoadIcons();
						try
						{
							Logger.Log("ImageHolder", "ShowIcon SetVisible calling", LoggerType.EventCalled);
							SetVisibleBits(setName);
							notifyIcon1.Icon = icons[0];
							imageIndex = 0;
							notifyIcon1.Visible = true;
							// The timer is created once and reused. SynchronizingObject makes
							// Elapsed run on the tree's UI thread, so the handler can touch
							// controls directly.
							if(timer == null)
							{
								timer = new System.Timers.Timer();
								timer.SynchronizingObject = tvProgress;
								timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
							}
							timer.Interval = 1500;
							timer.Enabled = true;
							signal = new GroupCollectionEventArgs();
							signal.ServerIsComplete = false;
							// SetVisibleBits has just added the root node, which this child node
							// needs.
							if(loadedMessages == null) AddNodeToProgress("Collecting existing messages",false);
							if(loadedMessages == null) loadedMessages = new Hashtable();
							ServerCollector sc = new ServerCollector(signal, nntpServers, loadedMessages,tvProgress);
							Logger.Log("ImageHolder.ShowIcon starting", LoggerType.EventCalled);
							thread = new System.Threading.Thread(new System.Threading.ThreadStart(sc.Collect));
							thread.Name = "ShowIcon." + setName;
							thread.IsBackground = true;
							thread.Priority = System.Threading.ThreadPriority.Lowest;
							Logger.Log("ImageHolder.ShowIcon Thread ready", LoggerType.EventCalled);
							thread.Start();
							Logger.Log("ImageHolder.ShowIcon Thread started", LoggerType.EventCalled);
						}
						catch(Exception e)
						{
							Logger.Log("ImageHolder on start", e, LoggerType.Exceptions);
							MessageBox.Show("NewsLook got an exception starting collection:\r\n" + e.Message + "\r\n","NewsLook");
							// Stop resets working and the tray icon, so a later Start can try
							// again.
							Stop();
						}
					}
					else
					{
						Logger.Log("ImageHolder", "No servers capable of collection", LoggerType.EventCalled);
					}
				}
			}
			catch(Exception e)
			{
				Logger.Log("ShowIcon", e, LoggerType.Exceptions);
				// The outer handler only logs and rethrows, so failures outside the inner try
				// reach the caller of Start.
				throw;
			}
		}

		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				Logger.Log("ImageHolder.timer_Elapsed " + signal.ServerIsComplete.ToString(), LoggerType.EventCalled);
				if(signal.ServerIsComplete)
				{
					try
					{
						if(signal.CollectionException != null)
						{
							AddNodeToProgress("Error: " + signal.CollectionException.Message, true, true);
						}
						else
						{
							AddNodeToProgress("Finished at " + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss"),false);
							tvProgress.ExpandAll();
							CopyProgressToHistory();
						}
					}
					catch(Exception ex)
					{
						Logger.Log("Error showing finish:", ex, LoggerType.Exceptions);
					}
					finally
					{
						Stop();
					}
				}
				else
				{
					if(icons == null) LoadIcons();
					notifyIcon1.Visible = true;
					imageIndex++;
					// The index cycles 0, 1, 2, 0: from 2 the increment gives 3, and subtracting 3
					// gives 0 again.
					if(imageIndex >= 3) imageIndex -= 3;
					notifyIcon1.Icon = icons[imageIndex];
				}
			}
			catch(Exception ex)
			{
				Logger.Log("ImageHolder elapsed event", ex, LoggerType.Exceptions);
			}
			
			// MakeVisible raises the window to topmost; the next tick drops it, so it stays above
			// other windows for at most one interval.
			if(TopMost) TopMost = false;
		}

		public void Stop()
		{
			try
			{
				// The timer has to go before signal is nulled below, because timer_Elapsed
				// dereferences signal.
				if(timer != null)
				{
					timer.Enabled = false;
					timer.Dispose();
					timer = null;
				}
				ThreadStop();
			}
			catch(Exception e)
			{
				Logger.Log("ImageHolder.Stop", e, LoggerType.Exceptions);
			}
			
			working = false;
			notifyIcon1.Visible = false;
			signal = null;
		}

		private void ThreadStop()
		{
			Logger.Log("ImageHolder Stop, pre-Interrupt", LoggerType.EventCalled);
			try
			{
				// The loop body sets thread to null at its end, so it runs at most once per call.
				while(thread != null)
				{
					Logger.Log("ImageHolder Stop, Thread available", LoggerType.EventCalled);
					// The thread is interrupted and given 100 ms, then a 500 ms Join. A timeout is
					// turned into an exception so that the handler below aborts the thread.
					if(thread.ThreadState != System.Threading.ThreadState.Stopped)
					{
						Logger.Log("ImageHolder Stop, Interrupting", LoggerType.EventCalled);
						thread.Interrupt();
						Logger.Log("ImageHolder Stop, post-Interrupt", LoggerType.EventCalled);
						System.Threading.Thread.Sleep(100);
					}
					try
					{
						if(!thread.Join(500))
							throw new System.Threading.ThreadStateException("thread " + thread.Name + " still running after 500ms");
						Logger.Log("ImageHolder Stop, thread joined", LoggerType.EventCalled);
					}
					catch(Exception e)
					{
						Logger.Log("ImageHolder Stop, pre-Abort", e, LoggerType.Exceptions);
						if(thread != null)
						{
							try
							{
								thread.Abort();
								Logger.Log("ImageHolder Stop, Thread aborted", LoggerType.EventCalled);
							}
							catch(Exception ee)
							{
								Logger.Log("ImageHolder Stop, post-Abort", ee, LoggerType.Exceptions);
							}
						}
					}
					thread = null;
				}
			}
			catch(Exception e)
			{
				Logger.Log("ImageHolder stop, error in loop", e, LoggerType.Exceptions);
			}
		}

		public void Start(CollectionSet collectionSet)
		{
			setToCollect = collectionSet;
			ShowIcon();
		}

		/// <summary>
		/// The progress tree is cleared and gets a new root node. Every non-top-level node is added
		/// under Nodes[0], so this root must come first.
		/// </summary>
		private void SetVisibleBits(string collectionName)
		{
			ShowInTaskbar = false;
			tvProgress.Nodes.Clear();
			string started =  "Started CollectionSet \"" + collectionName +
					"\" at " + DateTime.Now.ToString("dd MMM yyyy, HH:mm:ss");
			AddNodeToProgress(started,true);
			dontSave = true;
			chkDisplay.Checked = Bootstrap.NewsLookSystem().ShowCollector;
			dontSave = false;
			// The window opens only if the saved ShowCollector setting is on; otherwise progress
			// shows only through the tray icon.
			if(chkDisplay.Checked) MakeVisible(null,null);
		}

		/// <summary>
		/// Error nodes use image index 4 and are added directly, without the Invoke marshalling
		/// done by the two-argument overload.
		/// </summary>
		private void AddNodeToProgress(string text, bool topLevel, bool errFlag)
		{
			if(errFlag)
			{
				TreeNode tn = new TreeNode(text,4,4);
				if(topLevel)
				{
					tvProgress.Nodes.Add(tn);
				}
				else
				{
					// Nodes[0] throws if the tree has no root yet.
					tvProgress.Nodes[0].Nodes.Add(tn);
				}
			}
			else
			{
				AddNodeToProgress(text,topLevel);
			}
		}

		private void AddNodeToProgress(string text, bool topLevel)
		{
			try
			{
				// On a non-UI thread the add is passed to the tree's own AddNodeToProgress on its
				// thread. Exceptions, such as a missing root node, are logged and swallowed.
				if(tvProgress.InvokeRequired)
				{
					AddProgressEventHandler handler = new AddProgressEventHandler(tvProgress.AddNodeToProgress);
					tvProgress.Invoke(handler, new object[]{text,topLevel});
				}
				else
				{
					TreeNode tn = new TreeNode(text,-1,-1);
					if(topLevel)
					{
						tvProgress.Nodes.Add(tn);
					}
					else
					{
						tvProgress.Nodes[0].Nodes.Add(tn);
					}
				}
			}
			catch(Exception e)
			{
				Logger.Log("ImageHolder.AddNodeToProgress", e, LoggerType.Exceptions);
			}
		}

		private void chkDisplay_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!dontSave)
			{
				Bootstrap.NewsLookSystem().ShowCollector = chkDisplay.Checked;
				Bootstrap.SaveSystem();
			}
		}

		public void MakeVisible(object sender, System.EventArgs e)
		{
			Logger.Log("ImageHolder", "MakeVisible making visible",LoggerType.DebugFocus);
			Visible = true;
			WindowState = System.Windows.Forms.FormWindowState.Normal;
			BringToFront();
			TopMost = true;
			tvProgress.ExpandAll();
			this.Refresh();
			Show();
			Focus();
		}

		private void ImageHolder_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Logger.Log("ImageHolder", "Closing",LoggerType.DebugFocus);
			TopMost = false;
			Visible = false;
			ShowInTaskbar = false;
			WindowState = FormWindowState.Minimized;
			// Closing only hides and minimizes the window unless ReallyClose was set to true
			// first.
			e.Cancel = !reallyClose;
		}

		private void ImageHolder_Resize(object sender, System.EventArgs e)
		{
			// A minimized form is hidden as well, so it vanishes until the tray icon is
			// double-clicked.
			if(WindowState == FormWindowState.Minimized)
			{
				ShowInTaskbar = false;
				Visible = false;
			}
		}

		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			Logger.Log("ImageHolder.NotifyIcon clicked", LoggerType.EventCalled);
			MakeVisible(null,null);
			BringToFront();
		}

		private void CopyProgressToHistory()
		{
			// Runs from timer_Elapsed on the UI thread, so each Invoke check in the add helpers
			// finds no marshalling needed.
			foreach(TreeNode tn in tvProgress.Nodes)
			{
				CopyNode(tn, null);
			}
		}

		private void AddNodeToHistory(TreeNode newNode)
		{
			if(InvokeRequired)
			{
				AddNodeToTreeViewEventHandler d = new AddNodeToTreeViewEventHandler(this.AddNodeToHistory);
				Invoke(d, new Object[] {newNode});
			}
			else
			{
				tvHistory.Nodes.Add(newNode);
			}
		}

		private void AddNodeToHistoryChild(TreeNode parent, TreeNode newNode)
		{
			if(InvokeRequired)
			{
				AddNodeToParentEventHandler d = new AddNodeToParentEventHandler(this.AddNodeToHistoryChild);
				Invoke(d, new Object[]{parent,newNode});
			}
			else
			{
				parent.Nodes.Add(newNode);
			}
		}
	
		/// <summary>
		/// Copies a node and its children depth-first, keeping only the text and image index 4. For
		/// example, a normal child gets index -1, an error child keeps 4, and each copy is attached
		/// before its own children are copied.
		/// </summary>
		private void CopyNode(TreeNode original, TreeNode targetParent)
		{
			int i = -1;
			if(original.ImageIndex == 4) i = 4;
			TreeNode newChild = new TreeNode(original.Text,i,i);
			if(targetParent == null)
			{
				AddNodeToHistory(newChild);
			}
			else
			{
				AddNodeToHistoryChild(targetParent, newChild);
			}
			foreach(TreeNode child in original.Nodes)
			{
				CopyNode(child, newChild);
			}
		}
	}
}
