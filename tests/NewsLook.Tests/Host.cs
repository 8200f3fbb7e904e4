using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using evveno.NewsLook.Worker;
using Xunit;

namespace NewsLook.Tests
{
	/// <summary>
	/// The stand-in Outlook with NewsLook started in it the way Outlook starts an add-in; message boxes are answered and recorded
	/// </summary>
	public sealed class Host : IDisposable
	{
		public Outlook.Application Outlook;
		public Outlook.Explorer Explorer;
		public Connect Connect;
		public List<string> Messages = new List<string>();
		public DialogResult Answer = DialogResult.OK;
		/// <summary>Acts on another window when it shows (a dialog the test answers); answers whether it acted</summary>
		public Func<Form, bool> OnForm;
		private List<Form> handled = new List<Form>();
		private System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer();
		private string profile;
		private bool formWasInstalled;

		/// <summary>Starts NewsLook with no servers, collecting every article, crossposts detected on the same server</summary>
		public static Host Start(string profile = "Outlook")
		{
			// The keys are copied first because a Hashtable throws when it changes while being
			// enumerated.
			foreach (string name in Bootstrap.Servers.Keys.Cast<string>().ToArray())
				Bootstrap.Servers.Remove(name);
			// Settings are shared across tests, so each start puts back these defaults. A test
			// that needs others sets them after Start.
			Bootstrap.NewsLookSystem().MaxMessagesOnFirstRead = 0;
			Bootstrap.NewsLookSystem().MaxMessagesEver = 0;
			Bootstrap.NewsLookSystem().Crosspost = 1;
			Host host = new Host();
			host.profile = profile;
			// Kept so Dispose can restore the flag when another profile's start installed the
			// form.
			host.formWasInstalled = Bootstrap.NewsLookSystem().FormIsInstalled;
			host.Outlook = new Microsoft.Office.Interop.Outlook.Application(profile);
			host.Explorer = host.Outlook.Explorers.Add(host.Outlook.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox), null);
			host.watcher.Interval = 50;
			host.watcher.Tick += host.AnswerMessageBoxes;
			host.watcher.Start();
			Array custom = new object[0];
			host.Connect = new Connect();
			// The same order Outlook uses at startup: OnConnection, then OnStartupComplete.
			host.Connect.OnConnection(host.Outlook, Extensibility.ext_ConnectMode.ext_cm_Startup, new Office.COMAddIn(), ref custom);
			host.Connect.OnStartupComplete(ref custom);
			return host;
		}

		private void AnswerMessageBoxes(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				// A form with a private msgbox_text field is taken for a message box. Its text is
				// recorded and it is closed with Answer.
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null && form.Visible)
				{
					Messages.Add((string)text.GetValue(form));
					form.DialogResult = Answer;
				}
				else if (form.Visible && OnForm != null && !handled.Contains(form) && OnForm(form))
					handled.Add(form);
			}
		}

		/// <summary>The folder at a full folder path, made (as a user makes folders) when missing</summary>
		public Outlook.MAPIFolder Folder(string path)
		{
			Outlook.MAPIFolder folder = Outlook.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox).Parent as Outlook.MAPIFolder;
			// For @"\\Personal Folders\News\x", Substring(2) drops the leading "\\" and Skip(1)
			// drops the store name. That leaves News, then x, added under the store's root.
			foreach (string name in path.Substring(2).Split('\\').Skip(1))
				folder = folder.Folders.Add(name);
			return folder;
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static string Tree(TreeNodeCollection nodes, string indent = "")
		{
			return string.Concat(nodes.Cast<TreeNode>().Select(n => indent + n.Text + "\n" + Tree(n.Nodes, indent + "  ")));
		}

		/// <summary>The progress tree of the collection NewsLook runs</summary>
		public string Progress()
		{
			return Tree(Field<TreeView>(Field<ImageHolder>(Connect, "imageHolder"), "tvProgress").Nodes);
		}

		/// <summary>Chooses a set in the NewsLook bar's combo and waits for the collection to finish</summary>
		public string Collect(string set)
		{
			Control<Office.CommandBarComboBox>("Set").Choose(set);
			Assert.True(Pump(() => Progress().Contains("Finished at")), Progress());
			// "Finished at" appears before the worker stops. This waits for Working to clear so
			// the next collect or Dispose finds it idle.
			Pump(() => !Field<ImageHolder>(Connect, "imageHolder").Working);
			return Progress();
		}

		/// <summary>A server of the local INN with its folder and subscribed groups, as Options makes it</summary>
		public NNTPServer Server(string name, int port, params string[] groups)
		{
			NNTPServer server = News.Server(name, port);
			foreach (string group in groups)
				server.Groups.Add(new NewsGroup(group) { IsSubscribed = true });
			Bootstrap.Servers[name] = server;
			Folder(server.FolderName);
			return server;
		}

		public Outlook.PostItem[] Posts(NNTPServer server, string group)
		{
			return Folder(server.FolderName + "\\" + group).Items.Cast<Outlook.PostItem>().ToArray();
		}

		public Office.CommandBar Bar
		{
			get { return Explorer.CommandBars["NewsLook"]; }
		}

		public T Control<T>(string caption) where T : Office.CommandBarControl
		{
			// Throws unless exactly one control of the type has this caption.
			return Bar.Controls.OfType<T>().Single(c => c.Caption == caption);
		}

		public void Click(string caption)
		{
			Control<Office.CommandBarButton>(caption).Execute();
		}

		public T OpenForm<T>() where T : Form
		{
			return Application.OpenForms.OfType<T>().FirstOrDefault();
		}

		/// <summary>Runs the message loop until the condition holds (false when it did not within the time)</summary>
		public static bool Pump(Func<bool> condition, int seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				// Lets the timer and other window messages run, so message boxes are answered and
				// collection callbacks happen while waiting.
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		public void Dispose()
		{
			Array custom = new object[0];
			Connect.OnBeginShutdown(ref custom);
			Connect.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			Outlook.Quit();
			if (profile != "Outlook")   // the flag is NewsLook's, the form is the profile's store's: the tests' own profile still gets it
			{
				Bootstrap.NewsLookSystem().FormIsInstalled = formWasInstalled;
				Bootstrap.SaveSystem();
			}
			watcher.Dispose();
			// Leaves no open forms behind for the next test.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				form.Dispose();
		}
	}
}
