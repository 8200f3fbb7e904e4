using System;
using System.Text;
using System.Xml;

namespace evveno.NewsLook.Worker
{
	/// <summary>
	/// Maps message charset names to Windows code pages, from CodePages.xml in the configuration folder
	/// </summary>
	public class CodePage
	{
		private static XmlDocument data;
		private static object lockableThing = new object();

		private CodePage()
		{
		}

		public static XmlDocument BaseData()
		{
			// Loaded once, from the configuration copy of the table, which is seeded from the
			// shipped file on first use.
			if (data == null)
			{
				lock (lockableThing)
				{
					if (data == null)
					{
						XmlDocument doc = new XmlDocument();
						doc.XmlResolver = null;
						doc.Load(Bootstrap.SeededFile("CodePages.xml"));
						data = doc;
					}
				}
			}
			return data;
		}

		public static void SaveData()
		{
			lock (lockableThing)
			{
				// Writes to the configuration copy, never to the shipped file.
				BaseData().Save(Bootstrap.SeededFile("CodePages.xml"));
			}
		}

		/// <summary>
		/// The code page for a charset name, 1252 (Western) when the name is not known
		/// </summary>
		public static int CodePageForCharset(string charset)
		{
			// The table takes precedence over the framework. Names neither one knows give 1252.
			XmlNode node = Node(charset);
			if (node != null)
				return Convert.ToInt32(node.Attributes["codepage"].Value);
			Encoding enc = EncodingForCharset(charset);
			return enc != null ? enc.CodePage : 1252;
		}

		/// <summary>
		/// The encoding for a charset name, or null when neither the table nor the framework knows it
		/// </summary>
		public static Encoding EncodingForCharset(string charset)
		{
			XmlNode node = Node(charset);
			// A null or blank name with no table entry gives null without asking the framework.
			if (node == null && (charset == null || charset.Trim() == ""))
				return null;
			try
			{
				if (node != null)
					return Encoding.GetEncoding(Convert.ToInt32(node.Attributes["codepage"].Value));
				return Encoding.GetEncoding(charset.Trim());
			}
			catch (Exception exc)
			{
				Logger.Log("CodePage charset " + charset, exc, LoggerType.Exceptions);
				return null;
			}
		}

		public static Encoding EncodingForCodepage(int codepage)
		{
			// Encoding.GetEncoding throws for a code page the platform does not support.
			return Encoding.GetEncoding(codepage);
		}

		private static XmlNode Node(string charset)
		{
			if (charset == null)
				return null;
			foreach (XmlNode node in BaseData().DocumentElement.ChildNodes)
				if (string.Compare(node.Name, charset.Trim(), true) == 0 && node.Attributes["codepage"] != null)
					return node;
			return null;
		}
	}
}
