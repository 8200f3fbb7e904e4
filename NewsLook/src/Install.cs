/*
 * Publishes a form template stored beside the assembly into the personal forms registry of the
 * running Outlook application. It then records the published message class as the system's
 * PostingForm and saves the settings. PublishForm reports the result in message boxes and a
 * boolean result.
 */
using System;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NewsLook
{
	internal class Install
	{
		public Install()
		{
		}

		public bool IsFormPublished()
		{
			return false;
		}

		private string FormPath()
		{
			string path = Assembly.GetExecutingAssembly().CodeBase;
			if(path.IndexOf("file:///") == 0)
			{
				path = new Uri(path).LocalPath;
			}
			path = System.IO.Path.GetDirectoryName(path);
			System.IO.FileInfo fi = new System.IO.FileInfo(System.IO.Path.Combine(path, "evveno.Usenet.oft"));
			return fi.FullName;
		}

		public bool PublishForm()
		{
			bool success = false;
			string path = FormPath();
			try
			{
				// The template item is created in the default Inbox folder. If it is not a
				// PostItem, success stays false and nothing is published or saved.
				MAPIFolder folder = ComUtil.outlookApplication.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderInbox);
				object o = ComUtil.outlookApplication.CreateItemFromTemplate(path, folder);
				PostItem pi = o as PostItem;
				if(pi != null)
				{
					pi.Subject = "";
					FormDescription fd = null;
					try
					{
						fd = pi.FormDescription;
						// The publish step has its own handler so that its failure gets a specific
						// message and returns false before any setting changes.
						fd.PublishForm(OlFormRegistry.olPersonalRegistry, Type.Missing);	
					}
					catch(System.Exception e)
					{
						evveno.NewsLook.Worker.Logger.Log("Publishing form",e, evveno.NewsLook.Worker.LoggerType.Exceptions);
						MessageBox.Show("Initialisation failed!\r\nThe specific problem was in creating a Template post item from the imported form,\r\nwhich did not manage to create a PostItem in the Base Folder.\r\n\r\nThe error message returned was: " + e.Message + "\r\n\r\nIt is possible that the form template (the oft file) has been corrupted. Try re-installation,\r\nor use the Publish Form option in Newslook's Configuration on the Profiles tab.","NewsLook");
						return false;
					}
					evveno.NewsLook.Worker.NewsLookSystem system = evveno.NewsLook.Worker.Bootstrap.NewsLookSystem();
					// The message class of the published form becomes the system's PostingForm and
					// is saved at once.
					system.PostingForm = fd.MessageClass;
					evveno.NewsLook.Worker.Bootstrap.SaveSystem();
					MessageBox.Show("NewsLook has been set up.\r\nWe recommend that you stop and restart Outlook before using NewsLook.\r\nWe apologise for this, but experience has shown that this produces better results.\r\n\r\nThank you!","NewsLook");
					success = true;
				}
			}
			catch(System.Exception e)
			{
				// Any other failure, including a missing template or no Outlook namespace, is
				// shown and logged, and false is returned.
				MessageBox.Show("NewsLook initialisation failed! The error was:\r\n\r\n" + e.Message + "\r\n\r\nPlease examine your selections in the previous pages and try again.","NewsLook");
				evveno.NewsLook.Worker.Logger.Log("Installing...", e, evveno.NewsLook.Worker.LoggerType.Exceptions);
			}
			return success;
		}
	}
}
