namespace NewsLook
{
	using System;
	using System.Threading;
	using Outlook = Microsoft.Office.Interop.Outlook;
	using Office = Microsoft.Office.Core;
	using evveno.NewsLook.Worker;

	/// <summary>The explorers, the NewsLook command bar and the background poster of the Add-in.</summary>
	public partial class Connect
	{
		#region Explorers
		/// <summary>
		/// Takes the Outlook profile and, unless NewsLook is disabled in it, follows the explorers Outlook opens
		/// </summary>
		private void WireNewExplorers()
		{
			Outlook.Application application = ComUtil.outlookApplication;
			// CurrentProfile is set before ProfileIsDisabled is read, both in the log line and in
			// the check below.
			Bootstrap.CurrentProfile = application.GetNamespace("MAPI").CurrentProfileName;
			Logger.Log("WireNewExplorers profile " + Bootstrap.CurrentProfile + (Bootstrap.ProfileIsDisabled ? " (disabled)" : ""), LoggerType.EventCalled);
			// In a disabled profile no NewExplorer handler is attached, so no explorer is wired
			// and none of the start-up in Explorers_NewExplorer ever runs.
			if (!Bootstrap.ProfileIsDisabled)
				application.Explorers.NewExplorer += new Outlook.ExplorersEvents_NewExplorerEventHandler(Explorers_NewExplorer);
		}

		/// <summary>
		/// Wires an explorer's events; the first one starts NewsLook (collector, timer, poster, trial notice), later ones get the NewsLook bar
		/// </summary>
		private void Explorers_NewExplorer(Outlook.Explorer newExplorer)
		{
			try
			{
				Logger.Log("NewExplorer", LoggerType.EventCalled);
				// Returning here leaves the explorer field and its handlers as they were. An
				// explorer opened this early is never wired later.
				if (!outlookIsFullyAlive || Bootstrap.ProfileIsDisabled)
					return;
				// The field holds only the newest explorer, since each new one replaces it. The
				// FolderSwitch and SelectionChange handlers are added to every explorer that gets
				// this far.
				explorer = newExplorer;
				explorer.FolderSwitch += new Outlook.ExplorerEvents_10_FolderSwitchEventHandler(explorer_FolderSwitch);
				explorer.SelectionChange += new Outlook.ExplorerEvents_10_SelectionChangeEventHandler(explorer_SelectionChange);
				// A null imageHolder marks the first explorer, which starts the collector, the
				// poster and the licence check. Every later explorer only gets its bar rebuilt.
				if (imageHolder == null)
				{
					StartUpNewsLook();
					StartPoster();
					CheckLicence();
				}
				else
					MakeCommandBars(newExplorer);
			}
			catch (Exception exc)
			{
				Logger.Log("Explorers_NewExplorer", exc, LoggerType.Exceptions);
			}
		}

		/// <summary>
		/// The background poster thread, sending what waits in the NewsLook Outbox and moving it to Sent Items
		/// </summary>
		private void StartPoster()
		{
			try
			{
				// Only the path string of Sent Items is handed to the poster, so the folder COM
				// object can be released at once and is never touched from the poster thread.
				Outlook.MAPIFolder sent = ComUtil.outlookApplication.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);
				messagePoster = new ThreadedMessagePoster(true, ComUtil.NewsLookOutboxName, sent.FullFolderPath);
				ComUtil.ReleaseComObject(sent);
				messagePosterThread = new Thread(new ThreadStart(messagePoster.Run));
				messagePosterThread.Name = "NewsLook poster";
				// A background thread does not keep the process alive when Outlook shuts down.
				messagePosterThread.IsBackground = true;
				messagePosterThread.Start();
			}
			catch (Exception exc)
			{
				// On failure the add-in runs on without a poster, and nothing retries it.
				Logger.Log("StartPoster", exc, LoggerType.Exceptions);
			}
		}
		#endregion

		#region Command bar
		/// <summary>
		/// (Re)makes the NewsLook bar of an explorer at the position last saved: Options, Collect with the set combo, New Post, Reply
		/// </summary>
		private void MakeCommandBars(Outlook.Explorer activeExplorer)
		{
			try
			{
				if (activeExplorer == null)
					return;
				Office.CommandBars bars = activeExplorer.CommandBars;
				// Any earlier NewsLook bar is deleted first so the Add below does not leave two
				// bars of that name.
				foreach (Office.CommandBar bar in bars)
					if (bar.Name == "NewsLook")
						bar.Delete();
				// The bar is temporary (last argument true), so Office does not keep it between
				// sessions. Its place is restored from the saved NewsLook position, top, left and
				// row.
				commandBar = bars.Add("NewsLook", (Office.MsoBarPosition)NLEntry.NewsLook.NewslookBarPosition, false, true);
				commandBar.Top = NLEntry.NewsLook.NewslookBarTop;
				commandBar.Left = NLEntry.NewsLook.NewslookBarLeft;
				commandBar.RowIndex = NLEntry.NewsLook.NewslookBarRow;

				commandBarButtonProperties = AddButton("Options", "NewsLook options", new Office._CommandBarButtonEvents_ClickEventHandler(ShowConfiguration));
				commandBarButtonCollect = AddButton("Collect", "Collect the chosen set of newsgroups", new Office._CommandBarButtonEvents_ClickEventHandler(CollectSelectClicked));
				commandBarSelect = (Office.CommandBarComboBox)commandBar.Controls.Add(Office.MsoControlType.msoControlComboBox, Type.Missing, Type.Missing, Type.Missing, true);
				commandBarSelect.Caption = "Set";
				commandBarSelect.TooltipText = "The collection set to collect";
				commandBarSelect.Change += new Office._CommandBarComboBoxEvents_ChangeEventHandler(commandBarSelect_Change);
				SetSelectMenu();
				commandBarButtonNewPost = AddButton("New Post", "Post a new message to this newsgroup", new Office._CommandBarButtonEvents_ClickEventHandler(commandNewClicked));
				commandBarButtonNewPost.BeginGroup = true;
				commandMainReply = AddButton("Reply", "Reply to the selected post", new Office._CommandBarButtonEvents_ClickEventHandler(commandMainReply_Click));
				commandBar.Visible = true;

				// New Post is set last so the group check on this explorer's current folder
				// overrides whatever SetEnabledForCommandBars gave it.
				SetEnabledForCommandBars();
				commandBarButtonNewPost.Enabled = !Bootstrap.ProfileIsDisabled && ComUtil.FolderIsGroupFolder(activeExplorer.CurrentFolder);
			}
			catch (Exception exc)
			{
				Logger.Log("MakeCommandBars", exc, LoggerType.Exceptions);
			}
		}

		/// <summary>
		/// Adds a temporary caption-only button to the bar in commandBar, which must already be
		/// made. The tag is "NewsLook " plus the caption, e.g. "NewsLook Reply".
		/// </summary>
		private Office.CommandBarButton AddButton(string caption, string tooltip, Office._CommandBarButtonEvents_ClickEventHandler handler)
		{
			Office.CommandBarButton button = (Office.CommandBarButton)commandBar.Controls.Add(Office.MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
			button.Caption = caption;
			button.TooltipText = tooltip;
			button.Tag = "NewsLook " + caption;
			button.Style = Office.MsoButtonStyle.msoButtonCaption;
			button.Click += handler;
			return button;
		}

		/// <summary>
		/// Choosing a set in the combo collects it, as the Collect button does
		/// </summary>
		private void commandBarSelect_Change(Office.CommandBarComboBox ctrl)
		{
			// The flag only fills the Click handler's ref parameter, and its value afterwards is
			// ignored.
			bool cancel = false;
			CollectSelectClicked(commandBarButtonCollect, ref cancel);
		}
		#endregion
	}
}
