using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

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

		public static Host Start(string profile = "Outlook")
		{
			Host host = new Host();
			host.Outlook = new Microsoft.Office.Interop.Outlook.Application(profile);
			host.Explorer = host.Outlook.Explorers.Add(host.Outlook.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox), null);
			host.watcher.Interval = 50;
			host.watcher.Tick += host.AnswerMessageBoxes;
			host.watcher.Start();
			Array custom = new object[0];
			host.Connect = new Connect();
			host.Connect.OnConnection(host.Outlook, Extensibility.ext_ConnectMode.ext_cm_Startup, new Office.COMAddIn(), ref custom);
			host.Connect.OnStartupComplete(ref custom);
			return host;
		}

		private void AnswerMessageBoxes(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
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
			foreach (string name in path.Substring(2).Split('\\').Skip(1))
				folder = folder.Folders.Add(name);
			return folder;
		}

		public Office.CommandBar Bar
		{
			get { return Explorer.CommandBars["NewsLook"]; }
		}

		public T Control<T>(string caption) where T : Office.CommandBarControl
		{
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
			watcher.Dispose();
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				form.Dispose();
		}
	}
}
