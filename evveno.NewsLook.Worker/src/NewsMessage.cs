/*
 * Parses a raw news article into its parts. The constructors turn the input into lines; the string
 * form drops every CR and splits on LF. MakeMessage then runs a fixed sequence: MakeFullText
 * separates headers from body and rebuilds both with CRLF, and each following Make method scans
 * the header text for one field. Those scans search for a CRLF before the field name, so they
 * depend on MakeFullText running first. With attachment processing on, CheckMultipart replaces the
 * body with MimeSection's rendering and records attachment names and content types.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;


namespace evveno.NewsLook.Worker
{
	[Serializable]
	public class NewsMessage
	{
		private string messageText;
		private string msgHeader;
		private string msgSubject;
		private string msgFrom;
		private string msgMessageId;
		private string msgDate;
		private string[] msgReferences;
		private string referenceLine;
		private string fullMsgText;
		private string newsgroups;
		private string followUps = "";
		private DateTime datePosted;
		private NNTPServer server;
		private NewsGroup group;
		private string additionalHeaders = "";
		private string charset = "";
		private string charsetName = "";
		private string contentType = "";
		private MimeSection mimeSection;
		private bool doAttachmentProcessing;
		private string attachments = "";
		private string contentTypes = "";
		private string multipart;
		private long serverId;
		private bool notForSending;
		
		public NewsMessage()
		{
		}

		/// <summary>
		/// Removing CR first lets CRLF and bare LF input produce the same lines.
		/// </summary>
		public NewsMessage(string fullText, NNTPServer server, NewsGroup group, bool doAttachmentProcessing)
		{
			this.doAttachmentProcessing = doAttachmentProcessing;
			this.server = server;
			this.group = group;
			string text = fullText.Replace("\r", "");
			string[] originalLines = text.Split('\n');
			MakeMessage(originalLines);
		}

		public NewsMessage(string fullText, NNTPServer server, NewsGroup group)
            : this(fullText, server, group, true)
		{
		}

		/// <summary>
		/// Expects lines without line ends and always enables attachment processing.
		/// </summary>
		public NewsMessage (string[] fullText, NNTPServer server, NewsGroup group)
		{
			doAttachmentProcessing = true;
			this.server = server;
			this.group = group;
			MakeMessage(fullText);
		}

		/// <summary>
		/// server and group are assigned by every constructor before this runs, because MakeDate
		/// passes them to the time conversion.
		/// </summary>
		private void MakeMessage(string[] fullText)
		{
			MakeFullText(fullText);
			MakeFrom();
			MakeSubject();
			MakeNewsgroups();
			MakeMessageId();
			MakeFollowupTo();
			MakeReferences();
			MakeDate();
			MakeContentType();
			MakeAdditional();
			if (this.doAttachmentProcessing)
                CheckMultipart();
		}

		/// <summary>
		/// Public, so a message built without attachment processing can have it applied later; it
		/// works on the current body text.
		/// </summary>
		public void CheckMultipart()
		{
            DebugSaveMessage();
            Logger.Log("CheckMultipart: " + msgMessageId, LoggerType.DebugFocus);
			mimeSection = new MimeSection(messageText);
			messageText = mimeSection.ToString();
			attachments = mimeSection.AttachmentNames();
			contentTypes = mimeSection.ContentTypes();
		}

		public MimeSection MimeSection
		{
			get {return mimeSection;}
		}

		/// <summary>
		/// Because of the Conditional attribute, calls and their argument evaluation are dropped
		/// from builds without DEBUG.
		/// </summary>
		[Conditional("DEBUG")]
		private void DebugSaveMessage()
		{
				try
				{
					string fileName = @"c:\Temp\" + msgMessageId.Replace("<", "").Replace(">", "") + ".txt";
					FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write);
					byte[]  msg = System.Text.Encoding.UTF8.GetBytes(messageText);
					fs.Write(msg, 0, msg.Length);
					fs.Close();
				}
				catch {}
		}

		/// <summary>
		/// The first empty line switches from header to body and is stored only in fullMsgText.
		/// Every line gets CRLF, so ["Subject: x", "", "hi"] gives header "Subject: x\r\n" and body
		/// "hi\r\n". Later empty lines stay in the body.
		/// </summary>
		private void MakeFullText(string[] fullTextArray)
		{
			StringBuilder fullText = new StringBuilder();
			StringBuilder text = new StringBuilder();
			StringBuilder headers = new StringBuilder();
			bool isHeader = true;
			foreach (string line in fullTextArray)
			{
				fullText.Append(line + "\r\n");
				if (! isHeader)
					text.Append(line + "\r\n");
				if (line == "")
				{
					if (isHeader)
						isHeader = false;
				}
				if (isHeader)
					headers.Append(line + "\r\n");
			}
			fullMsgText = fullText.ToString();
			messageText = text.ToString();
			msgHeader = headers.ToString();
		}

		/// <summary>
		/// Takes the trimmed text between "From: " and the next CRLF, then decodes encoded words.
		/// The match is case-sensitive, unlike the Message-ID scan.
		/// </summary>
		private void MakeFrom()
		{
			int skipped = "\r\nFrom: ".Length;
			int pos = msgHeader.IndexOf("\r\nFrom: ");
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				msgFrom = msgHeader.Substring(pos + skipped,epos - pos - skipped).Trim();
				if (msgFrom.IndexOf("=?") >= 0)
					msgFrom = UnEncode(msgFrom);
			}
		}

		private void MakeSubject()
		{
			int skipped = "\r\nSubject: ".Length;
			int pos = msgHeader.IndexOf("\r\nSubject: ");
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				msgSubject = msgHeader.Substring(pos + skipped,epos - pos - skipped).Trim();
				if (msgSubject.IndexOf("=?") >= 0)
					msgSubject = UnEncode(msgSubject);
			}
		}

		private void MakeNewsgroups()
		{
			int skipped = "\r\nNewsgroups: ".Length;
			int pos = msgHeader.IndexOf("\r\nNewsgroups: ");
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				newsgroups = msgHeader.Substring(pos + skipped,epos - pos - skipped).Trim();
			}
		}

		/// <summary>
		/// Falls back to Article-I.D. when no Message-ID is present; both are matched
		/// case-insensitively on a lowered copy of the header.
		/// </summary>
		private void MakeMessageId()
		{
			int skipped = "\r\nMessage-ID: ".Length;
			int pos = msgHeader.ToLower().IndexOf("\r\nmessage-id: ");
			if (pos < 0)
			{
				pos = msgHeader.ToLower().IndexOf("\r\narticle-i.d.: ");
				skipped = ("\r\nArticle-I.D.: ").Length;
			}
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				msgMessageId = msgHeader.Substring(pos + skipped, epos - pos - skipped).Trim();
			}
		}

		private void MakeFollowupTo()
		{
			int skipped = "\r\nFollowup-To: ".Length;
			int pos = msgHeader.ToLower().IndexOf("\r\nfollowup-to: ");
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				followUps = msgHeader.Substring(pos + skipped, epos - pos - skipped).Trim();
			}
		}

		/// <summary>
		/// Prefers References (case-sensitive) over In-Reply-To (any case). Splitting on single
		/// spaces means doubled spaces give empty entries; msgReferences stays null when neither
		/// header is present.
		/// </summary>
		private void MakeReferences()
		{
			int skipped = "\r\nReferences: ".Length;
			int pos = msgHeader.IndexOf("\r\nReferences: ");
			if (pos < 0)
			{
				pos = msgHeader.ToLower().IndexOf("\r\nin-reply-to: ");
				skipped = ("\r\nIn-Reply-To: ").Length;
			}
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				referenceLine = msgHeader.Substring(pos + skipped, epos - pos - skipped).Trim();
				msgReferences = referenceLine.Split(' ');
			}
		}

		private void MakeDate()
		{
			int skipped = "\r\nDate: ".Length;
			int pos = msgHeader.IndexOf("\r\nDate: ");
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				msgDate = msgHeader.Substring(pos + skipped, epos - pos - skipped).Trim();
				MakeDate(msgDate);
			}
		}

		/// <summary>
		/// contentType holds the value, while charset holds the whole line including the name,
		/// since it starts two characters after pos. charsetName skips "charset=", drops quotes and
		/// stops at ";", so 'text/plain; charset="utf-8"; format=flowed' gives utf-8.
		/// </summary>
		private void MakeContentType()
		{
			int skipped = "\r\nContent-Type: ".Length;
			int pos = msgHeader.ToLower().IndexOf("\r\ncontent-type: ");
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				contentType = msgHeader.Substring(pos + skipped, epos - pos - skipped).Trim();
				charset = msgHeader.Substring(pos + 2, epos - pos - 2).Trim();
				int pos2 = contentType.IndexOf("charset");
				if (pos2 >= 0)
				{
					charsetName = contentType.Substring(pos2 + 8);
					charsetName = charsetName.Replace("\"", "");
					pos2 = charsetName.IndexOf(";");
					if (pos2 > 0)
						charsetName = charsetName.Substring(0, pos2);
				}
			}

			// Keeps the header text from the first "multipart" in any case to the end of the
			// headers, wherever it appears.
			pos = msgHeader.ToLower().IndexOf("multipart");
			if (pos >= 0)
				multipart = msgHeader.Substring(pos);
		}

		private void MakeAdditional()
		{
			StringBuilder builder = new StringBuilder();
			
			additionalHeaders = builder.ToString().Replace("\r\n", ";");
		}

		/// <summary>
		/// Returns the whole line including its name, or "" when absent; headerText must be lower
		/// case because it is matched against a lowered header.
		/// </summary>
		private string FindHeaderLine(string headerText)
		{
			string headerLine = "";
			int skipped = 2;
			int pos = msgHeader.ToLower().IndexOf("\r\n" + headerText + ": ");
			if (pos >= 0)
			{
				int epos = msgHeader.IndexOf("\r\n", pos + skipped);
				headerLine = msgHeader.Substring(pos + skipped,epos - pos - skipped).Trim();
			}
			return headerLine;
		}

		private void CheckContentType()
		{
			if (contentType != "")
				Console.WriteLine("");
		}

		public DateTime DatePosted
		{
			get {return datePosted;}
			set	{datePosted = value;}
		}

		/// <summary>
		/// Keeps the first reference and as many of the latest as fit, so the result is at most 900
		/// characters. With a 20-character first reference, max is 879, and references are
		/// prepended from the end until the next one would pass that.
		/// </summary>
		public string ShortReferenceLine()
		{
			string shortLine = referenceLine;
			if (referenceLine.Length > 900)
			{
				string[] refs = referenceLine.Split(' ');
				int max = 900 - refs[0].Length - 1;
				StringBuilder builder = new StringBuilder();
				for (int n = refs.Length - 1; n > 0; n--)
				{
					if (builder.Length + refs[n].Length + 1 > max)
						break;
					builder.Insert(0, refs[n] + " ");
				}
				shortLine = refs[0] + " " + builder.ToString();
			}
			return shortLine;
		}

		public string Attachments
		{
			get {return attachments;}
		}

		public string ContentTypes
		{
			get {return contentTypes;}
		}

		public string ReferenceLine
		{
			get {return referenceLine;}
		}

		public string MessageId
		{
			get {return msgMessageId;}
			set	{msgMessageId = value;}
		}

		public string Text
		{
			get {return messageText;}
			set {messageText = value;}
		}

		public string Header
		{
			get {return msgHeader;}
			set	{msgHeader = value;}
		}

		public string Subject
		{
			get {return msgSubject;}
			set	{msgSubject = value;}
		}

		public string Newsgroups
		{
			get {return newsgroups;}
			set	{newsgroups = value;}
		}

		public string FollowUps
		{
			get {return followUps;}
			set	{followUps = value;}
		}

		public string From
		{
			get {return msgFrom;}
			set {msgFrom = value;}
		}

		public string CompleteText
		{
			get {return fullMsgText;}
		}

		public string Date
		{
			get {return msgDate;}
		}

		public string AdditionalHeaders
		{
			get {return additionalHeaders;}
			set {additionalHeaders = value;}
		}

		public string ConversationTitle
		{
			get 
			{
				string title = Subject;
				return Title(title);
			}
		}

		/// <summary>
		/// Recursively strips leading "Re: ", "Aw: ", "Sv: " and "Fw: " in any case, so "Re: AW:
		/// hello" becomes "hello"; a prefix with no space after the colon is kept.
		/// </summary>
		private string Title(string aLine)
		{
			string line = aLine.ToLower();
			if (line.IndexOf("re: ") == 0 || line.IndexOf("aw: ") == 0 || line.IndexOf("sv: ") == 0 || line.IndexOf("fw: ") == 0)
				aLine = Title(aLine.Substring(4));
			return aLine;
		}

		public string Charset
		{
			get {return charset;}
			set {charset = value;}
		}

		public string CharsetName
		{
			get {return charsetName;}
			set {charsetName = value;}
		}

		public string RTFBody
		{
			get 
			{
				// Backslashes are escaped before braces so the added backslashes are not doubled;
				// LF is removed and each CR-ended line is joined with \par.
				string text = messageText.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}").Replace("\n", "");
				string[] lines = text.Split('\r');
				string rawText = string.Join("\\par\r\n", lines);
				int codepage = CodePage.CodePageForCharset(charsetName);
				string bodyText = "{\\rtf1\\ansi\\ansicpg" + codepage + "\\fromtext {\\colortbl\\red0\\green0\\blue0;\\red0\\green0\\blue255;}\\uc1\\pard\\plain\\deftab360 \\f0\\fs20" + rawText + "\\par\r\n}";
				if (codepage != 1252)
				{
					string filename = Path.Combine(Bootstrap.ConfigFolder, this.GetHashCode().ToString() + ".rtf");
					byte[] data = CodePage.EncodingForCharset(charsetName).GetBytes(bodyText);
					FileStream fs = null;
					try
					{
						fs = new FileStream(filename, FileMode.Append, FileAccess.Write);
						fs.Write(data, 0, data.Length);
					}
					catch {}
					finally
					{
						if (fs != null)
						{
							fs.Flush();
							fs.Close();
						}
					}
				}
				return bodyText;
			}
		}

		public string[] References
		{
			get {return msgReferences;}
		}
	
		public long ServerId
		{
			get {return serverId;}
			set {serverId = value;}
		}

		private void MakeDate(string date)
		{
			TimeConverter timeconverter = new TimeConverter();
            datePosted = timeconverter.LocalTime(date, server, group);
		}
		/// <summary>
		/// Decodes the first =?charset?B|Q?text?= word and recursively the rest of the line,
		/// keeping any text before it. B is base64. Q turns =XX into one byte and "_" into a space,
		/// so "caf=C3=A9" in utf-8 gives "café". Any parse error returns this level's line
		/// unchanged.
		/// </summary>
		private string UnEncode(string line)
		{
			string decoded = line;
			try
			{
				int pos = line.IndexOf("=?");
				int cpos = line.IndexOf("?", pos + 2);
				// The search starts after the encoding letter and its "?", so that "?" is not
				// taken as the end marker.
				int epos = line.IndexOf("?=", cpos + 3);
				string rest = line.Substring(epos + 2);
				if (rest.IndexOf("=?") >= 0) // the next encoded word; the space between two of them is dropped
					rest = UnEncode(rest.TrimStart().StartsWith("=?") ? rest.TrimStart() : rest);
				string charSet = line.Substring(pos + 2, cpos - pos - 2);
				string code = line.Substring(cpos + 1, epos - cpos - 1);
				string encode = code.Substring(0,2);
				Encoding enc = CodePage.EncodingForCharset(charSet);
				switch (encode)
				{
					case "B?" : case "b?" :
					{
						char[] text = code.Substring(2).ToCharArray();
						byte[] data = Convert.FromBase64CharArray(text, 0, text.Length);
						string decodedText = enc.GetString(data, 0, data.Length);
						decoded = line.Substring(0, pos) + decodedText + rest;
						break;
					}
					case "Q?" : case "q?" :
					{
						string hexText = "0123456789ABCDEF";
						string text = code.Substring(2);
						int num =0;
						MemoryStream next = new MemoryStream();
						for (int n = 0; n < text.Length; n++)
						{
							if (num <= 0)
							{
								string hexed = text.Substring(n, Math.Min(3, text.Length - n));
								if (hexed.Length == 3 && hexed.Substring(0,1) == "=")
								{
									string c1 = hexed.Substring(1, 1);
									string c2 = hexed.Substring(2, 1);
									int t1 = hexText.IndexOf(c1) * 16 + hexText.IndexOf(c2);
									next.WriteByte(Convert.ToByte(t1));
									// Setting num to 3 skips the two hex digits on the following
									// iterations.
									num = 3;
								}
								else
									next.WriteByte((byte)(text[n] == '_' ? ' ' : text[n]));
							}
							num--;
						}
						decoded = line.Substring(0, pos) + enc.GetString(next.ToArray()) + rest;
						break;
					}
					default : break;
				}
			}
			catch {}
			return decoded;
		}

		public bool NotForSending
		{
			get {return notForSending;}
			set {notForSending = value;}
		}

		/// <summary>
		/// Null when no message id header was found.
		/// </summary>
		public override string ToString()
		{
			return MessageId;
		}
	}
}
