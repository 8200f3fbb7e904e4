// Stand-in for the Office command bars and COM add-in objects (Microsoft.Office.Core) and for Extensibility's
// IDTExtensibility2: not Office. A button's Execute and a combo's choice raise the events a click raises.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	public enum MsoControlType { msoControlButton = 1, msoControlComboBox = 4 }
	public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4 }
	public enum MsoButtonStyle { msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);
	public delegate void _CommandBarComboBoxEvents_ChangeEventHandler(CommandBarComboBox Ctrl);

	public class CommandBars : IEnumerable
	{
		private List<CommandBar> bars = new List<CommandBar>();

		public CommandBar this[object index]
		{
			get
			{
				CommandBar bar = index is int ? bars[(int)index - 1] : bars.Find(b => b.Name == index.ToString());
				if (bar == null)
					throw new ArgumentException("No command bar " + index);
				return bar;
			}
		}

		public int Count
		{
			get { return bars.Count; }
		}

		/// <summary>
		/// menuBar and temporary are ignored here, unlike Office, where a temporary bar is deleted
		/// when the application closes.
		/// </summary>
		public CommandBar Add(object name, object position, object menuBar, object temporary)
		{
			CommandBar bar = new CommandBar(this, name.ToString());
			if (position is MsoBarPosition)
				bar.Position = (MsoBarPosition)position;
			bars.Add(bar);
			return bar;
		}

		internal void Remove(CommandBar bar)
		{
			bars.Remove(bar);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<CommandBar>(bars).GetEnumerator();
		}
	}

	public class CommandBar
	{
		private CommandBars owner;
		private CommandBarControls controls = new CommandBarControls();
		public string Name;
		public bool Visible;
		public int Top;
		public int Left;
		public int RowIndex;
		public MsoBarPosition Position;

		internal CommandBar(CommandBars owner, string name)
		{
			this.owner = owner;
			Name = name;
		}

		public CommandBarControls Controls
		{
			get { return controls; }
		}

		public void Delete()
		{
			owner.Remove(this);
		}
	}

	public class CommandBarControls : IEnumerable
	{
		private List<CommandBarControl> list = new List<CommandBarControl>();

		public int Count
		{
			get { return list.Count; }
		}

		public CommandBarControl this[int index]
		{
			get { return list[index - 1]; }
		}

		/// <summary>
		/// Only type is read here, and id, parameter, before and temporary are ignored, so every
		/// control is a new custom one added at the end, unlike Office, which copies a built-in
		/// control for an id and inserts at the before position.
		/// </summary>
		public CommandBarControl Add(object type, object id, object parameter, object before, object temporary)
		{
			CommandBarControl control = type is MsoControlType && (MsoControlType)type == MsoControlType.msoControlComboBox
				? (CommandBarControl)new CommandBarComboBox() : new CommandBarButton();
			list.Add(control);
			return control;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<CommandBarControl>(list).GetEnumerator();
		}
	}

	public class CommandBarControl
	{
		public string Caption = "";
		public string Tag = "";
		public string TooltipText = "";
		public bool Enabled = true;
		public bool Visible = true;
		public bool BeginGroup;
	}

	public class CommandBarButton : CommandBarControl
	{
		public MsoButtonStyle Style;
		public stdole.IPictureDisp Picture;
		public event _CommandBarButtonEvents_ClickEventHandler Click;

		/// <summary>Clicks the button (nothing happens while it is disabled)</summary>
		public void Execute()
		{
			bool cancel = false;
			if (Enabled && Click != null)
				Click(this, ref cancel);
		}
	}

	public class CommandBarComboBox : CommandBarControl
	{
		private List<string> items = new List<string>();
		private int listIndex;
		public int Width;
		public event _CommandBarComboBoxEvents_ChangeEventHandler Change;

		public int ListCount
		{
			get { return items.Count; }
		}

		public void AddItem(string text, object index)
		{
			int at = index is int ? (int)index - 1 : items.Count;
			items.Insert(Math.Min(Math.Max(at, 0), items.Count), text);
		}

		public void RemoveItem(int index)
		{
			items.RemoveAt(index - 1);
			if (listIndex > items.Count)
				listIndex = items.Count;
		}

		public string get_List(int index)
		{
			return items[index - 1];
		}

		public int ListIndex
		{
			get { return listIndex; }
			set { listIndex = value; }
		}

		public string Text
		{
			get { return listIndex > 0 ? items[listIndex - 1] : ""; }
			set { listIndex = items.IndexOf(value) + 1; }
		}

		/// <summary>Chooses an entry, as the user does in the list, and raises Change</summary>
		public void Choose(string text)
		{
			Text = text;
			if (listIndex == 0)
				throw new ArgumentException("No entry " + text);
			if (Enabled && Change != null)
				Change(this);
		}
	}

	public class COMAddIn
	{
		public bool Connect = true;
		public object Object;
	}
}

namespace stdole
{
	public interface IPictureDisp
	{
	}
}

namespace Extensibility
{
	public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1, ext_cm_External = 2, ext_cm_CommandLine = 3 }
	public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }

	public interface IDTExtensibility2
	{
		void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom);
		void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom);
		void OnAddInsUpdate(ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
	}
}
