// Example host: does Outlook's part and no more. It makes the stand-in Outlook application and store, starts the
// add-in the way Outlook does (OnConnection, OnStartupComplete), runs the Windows Forms message loop, and turns typed
// commands into the stand-in's own Outlook calls, so the add-in's own handlers run.
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

/// <summary>
/// Drives the add-in from the console. A reader thread takes the typed lines, and every command
/// runs on the main STA thread through the hidden control, so the add-in's forms, timers and
/// handlers all see one UI thread.
/// </summary>
static class Program
{
	static Outlook.Application outlook;
	static Outlook.Explorer explorer;
	static NewsLook.Connect connect;
	static Control ui;

	[STAThread]
	static void Main(string[] args)
	{
		outlook = new Outlook.Application(args.Length > 0 ? args[0] : "Outlook");
		explorer = outlook.Explorers.Add(outlook.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox), null);
		ui = new Control();
		ui.CreateControl();
		// Reading Handle creates the window now, on this thread. BeginInvoke from the reader
		// thread throws when the control has no handle yet.
		IntPtr handle = ui.Handle;
		Thread reader = new Thread(ReadCommands);
		// The thread is marked background so that a blocked Console.ReadLine does not keep the
		// process alive.
		reader.IsBackground = true;
		reader.Start();
		Console.WriteLine("Starting NewsLook; type help for the commands");
		Array custom = new object[0];
		connect = new NewsLook.Connect();
		// Connection comes first in startup mode, then startup complete, so the add-in is fully
		// wired before the message loop starts.
		connect.OnConnection(outlook, Extensibility.ext_ConnectMode.ext_cm_Startup, new Office.COMAddIn(), ref custom);
		connect.OnStartupComplete(ref custom);
		Console.WriteLine("NewsLook started");
		// The message loop runs with no main form, so it is the quit command's Environment.Exit
		// that ends it.
		Application.Run();
	}

	static void ReadCommands()
	{
		string line;
		// Reading stops at end of input, when ReadLine returns null, or at quit. Blank lines are
		// dropped, and the other lines are trimmed and queued to Run in the order they were typed.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			if (line.Trim() != "")
				ui.BeginInvoke(new Action<string>(Run), line.Trim());
		// Quit is queued on both paths, so closing the input also shuts the add-in down.
		ui.BeginInvoke(new Action<string>(Run), "quit");
	}

	static void Run(string line)
	{
		string command = line.Split(' ')[0].ToLower();
		// For example, "click Send now" gives the command click and rest "Send now".
		string rest = line.Substring(command.Length).Trim();
		// Any failing command prints its message and the session carries on.
		try
		{
			switch (command)
			{
				case "help":
					Console.WriteLine("folders | folder <path> | newfolder <path> | items | select <n> | open <n> | buttons | click <caption> | choose <entry>"
						+ " | action <name> | subject <text> | body <text> | send | dialog | fill <field> <value> | tick <row> | pick <list entry> | press <button> | quit");
					break;
				case "folders":
					Folders(outlook.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Parent as Outlook.MAPIFolder);
					break;
				case "folder":
					explorer.CurrentFolder = Folder(rest);
					Console.WriteLine("Folder " + explorer.CurrentFolder.FullFolderPath);
					break;
				case "newfolder":
					// The path is split at its last backslash. The part before it must name an
					// existing folder, and the part after it becomes the new subfolder. A path
					// with no backslash throws, because Substring(0, -1) is out of range.
					Outlook.MAPIFolder parent = Folder(rest.Substring(0, rest.LastIndexOf('\\')));
					Console.WriteLine("Created " + parent.Folders.Add(rest.Substring(rest.LastIndexOf('\\') + 1)).FullFolderPath);
					break;
				case "items":
					int n = 0;
					foreach (object item in explorer.CurrentFolder.Items)
					{
						Outlook.PostItem post = item as Outlook.PostItem;
						n++;
						if (post != null)
							Console.WriteLine(n + "\t" + post.Subject + "\t" + post.SenderName + "\t" + post.ReceivedTime.ToString("dd MMM yyyy HH:mm")
								+ "\t" + (post.UnRead ? "unread" : "read") + "\t" + post.Importance + "\tattachments " + post.Attachments.Count);
						else
							Console.WriteLine(n + "\t" + item.GetType().Name);
					}
					break;
				case "select":
					explorer.Select(explorer.CurrentFolder.Items[int.Parse(rest)]);
					Console.WriteLine("Selected " + rest);
					break;
				case "open":
					((Outlook.OutlookItem)explorer.CurrentFolder.Items[int.Parse(rest)]).Display(false);
					Show(outlook.Displayed);
					break;
				case "buttons":
					foreach (Office.CommandBar bar in explorer.CommandBars)
						foreach (Office.CommandBarControl control in bar.Controls)
						{
							Office.CommandBarComboBox combo = control as Office.CommandBarComboBox;
							// Combo entries are read from 1 to ListCount because
							// CommandBarComboBox lists are 1-based. The current text is shown
							// after them.
							Console.WriteLine(bar.Name + ": " + control.Caption + (control.Enabled ? "" : " (disabled)")
								+ (combo == null ? "" : " [" + string.Join(", ", Enumerable.Range(1, combo.ListCount).Select(i => combo.get_List(i))) + "] chosen " + combo.Text));
						}
					break;
				case "click":
					Control<Office.CommandBarButton>(rest).Execute();
					break;
				case "choose":
					explorer.CommandBars["NewsLook"].Controls.OfType<Office.CommandBarComboBox>().First().Choose(rest);
					break;
				case "action":
					// The action runs on the open post if there is one, otherwise on the first
					// selected item. A non-null result means the action produced a new item.
					object acted = (outlook.Displayed as Outlook.PostItem ?? explorer.Selection[1] as Outlook.PostItem).Actions[rest].Execute();
					Console.WriteLine("Action " + rest + (acted == null ? " done" : " opened a response"));
					break;
				case "subject":
					((Outlook.PostItem)outlook.Displayed).Subject = rest;
					break;
				case "body":
					((Outlook.PostItem)outlook.Displayed).Body = rest.Replace("\\n", "\r\n");
					break;
				case "send":
					Console.WriteLine(((Outlook.PostItem)outlook.Displayed).RaiseWrite() ? "Posted into its folder" : "Sent by NewsLook");
					break;
				case "dialog":
					foreach (Form form in Application.OpenForms)
						if (form.Visible)
							Console.WriteLine(form.GetType().Name + ": " + form.Text + " | " + string.Join(" | ", Texts(form)));
					break;
				case "pick":
					// The commands pick, fill, tick and press all act on the last visible form in
					// Application.OpenForms.
					Form window = Application.OpenForms.Cast<Form>().Last(f => f.Visible);
					ListBox box = Descendants(window).OfType<ListBox>().First();
					box.SelectedItem = box.Items.Cast<object>().First(i => i.ToString() == rest);
					break;
				case "fill":
					string name = rest.Split(' ')[0];
					string value = rest.Substring(name.Length).Trim();
					Control field = Descendants(Application.OpenForms.Cast<Form>().Last(f => f.Visible)).First(c => c.Name == name);
					// The value is parsed by control type. Check and radio buttons take true or
					// false, NumericUpDown takes a decimal, a TabControl takes a tab index, and a
					// drop-down list takes an exact entry. Any other control takes text.
					if (field is CheckBox)
						((CheckBox)field).Checked = bool.Parse(value);
					else if (field is RadioButton)
						((RadioButton)field).Checked = bool.Parse(value);
					else if (field is NumericUpDown)
						((NumericUpDown)field).Value = decimal.Parse(value);
					else if (field is TabControl)
						((TabControl)field).SelectedIndex = int.Parse(value);
					else if (field is ComboBox && ((ComboBox)field).DropDownStyle == ComboBoxStyle.DropDownList)
						((ComboBox)field).SelectedIndex = ((ComboBox)field).FindStringExact(value);
					else
						field.Text = value.Replace("\\n", "\r\n");
					// Moving focus raises Leave and validation on the control that held focus, as
					// tabbing away would.
					field.Focus();
					break;
				case "tick":
					ListViewItem row = Descendants(Application.OpenForms.Cast<Form>().Last(f => f.Visible)).OfType<ListView>()
						.SelectMany(l => l.Items.Cast<ListViewItem>()).First(i => i.Text == rest);
					row.Checked = !row.Checked;
					Console.WriteLine(rest + (row.Checked ? " ticked" : " unticked"));
					break;
				case "press":
					Form top = Application.OpenForms.Cast<Form>().Last(f => f.Visible);
					// Ampersands are stripped so that "OK" matches "&OK". Visible buttons sort
					// first, so a hidden button with the same text loses.
					Descendants(top).OfType<Button>().OrderByDescending(b => b.Visible).First(b => b.Text.Replace("&", "") == rest).PerformClick();
					break;
				case "quit":
					Array custom = new object[0];
					// Shutdown follows Outlook's order: begin shutdown, then disconnection with
					// the host-shutdown mode, and only then does Outlook itself quit.
					connect.OnBeginShutdown(ref custom);
					connect.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
					outlook.Quit();
					Console.WriteLine("Bye");
					Environment.Exit(0);
					break;
				default:
					Console.WriteLine("Unknown command " + command + "; type help");
					break;
			}
		}
		catch (Exception exc)
		{
			Console.WriteLine("Error: " + exc.Message);
		}
	}

	static Outlook.MAPIFolder Folder(string path)
	{
		Outlook.MAPIFolder folder = outlook.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Parent as Outlook.MAPIFolder;
		// Walks down from the store root. For "\\Store\\Inbox\\News", Substring(2) drops the
		// leading backslashes and Skip(1) drops "Store", leaving Inbox and then News to look up by
		// name.
		foreach (string name in path.Substring(2).Split('\\').Skip(1))
			folder = folder.Folders[name];
		return folder;
	}

	static void Folders(Outlook.MAPIFolder folder)
	{
		Console.WriteLine(folder.FullFolderPath + " (" + folder.Items.Count + " items)");
		foreach (Outlook.MAPIFolder sub in folder.Folders)
			Folders(sub);
	}

	static T Control<T>(string caption) where T : Office.CommandBarControl
	{
		foreach (Office.CommandBar bar in explorer.CommandBars)
			foreach (Office.CommandBarControl control in bar.Controls)
				if (control is T && control.Caption == caption)
					return (T)control;
		throw new ArgumentException("No button " + caption);
	}

	/// <summary>
	/// A post gets full detail, and a contact gets its name and first e-mail address. Anything else
	/// just prints "Opened".
	/// </summary>
	static void Show(object item)
	{
		Outlook.PostItem post = item as Outlook.PostItem;
		if (post == null)
		{
			Outlook.ContactItem contact = item as Outlook.ContactItem;
			Console.WriteLine(contact != null ? "Contact " + contact.FullName + " <" + contact.Email1Address + ">" : "Opened");
			return;
		}
		Console.WriteLine("Subject: " + post.Subject + "\r\nFrom: " + post.SenderName + "\r\nClass: " + post.MessageClass + "\r\nFormat: " + post.BodyFormat);
		foreach (string name in new[] { "Newsgroups", "NNTPServer", "Poster", "ReferenceId", "Followups", "Headers" })
			if (post.UserProperties[name] != null)
				Console.WriteLine(name + ": " + post.UserProperties[name].Value);
		Console.WriteLine(post.BodyFormat == Outlook.OlBodyFormat.olFormatHTML ? post.HTMLBody : post.Body);
		foreach (Outlook.Attachment attachment in post.Attachments)
			Console.WriteLine("Attachment: " + attachment.FileName);
	}

	/// <summary>
	/// Yields every nested control depth first and lazily, each child before its own children.
	/// </summary>
	static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
	{
		foreach (Control child in parent.Controls)
		{
			yield return child;
			foreach (Control grandChild in Descendants(child))
				yield return grandChild;
		}
	}

	static string[] Texts(Form form)
	{
		// A form with a private msgbox_text field is reported as that text followed by every
		// button caption. Other forms report their visible labels and buttons that have text.
		System.Reflection.FieldInfo message = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		if (message != null)
			return new[] { (string)message.GetValue(form) }.Concat(Descendants(form).OfType<Button>().Select(b => b.Text)).ToArray();
		// Line breaks are flattened to spaces so that each form prints on one console line.
		return Descendants(form).Where(c => c.Visible && c.Text != "" && (c is Label || c is ButtonBase)).Select(c => c.Text.Replace("\r\n", " ")).ToArray();
	}
}
