/*
 * Builds and submits Usenet posts from either an Outlook PostItem or a MAPI wrapper, and formats
 * quoted reply bodies. Post reads the stored reply headers into inReplyTo, assembles headers and a
 * MIME body in CollateMessageText, writes tracking properties back onto the item, optionally shows
 * PostPreview, and then hands the text to NLEntry.Post. Every property read and write goes through
 * post when it is set and otherwise through wrapper. Which of the two is set is decided by the
 * constructor used. The static helpers build the quoted text and HTML used when a reply is
 * started.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

using evveno.NewsLook.Worker;
using MAPI33;

namespace NewsLook
{
	/// <summary>
	/// No-op IMAPIProgress whose members all return Success and report zero limits and flags, for
	/// MAPI calls that need a progress object.
	/// </summary>
	class FakeProgress : MAPI33.IMAPIProgress
	{
		public Error SetLimits(ref uint Min, ref uint Max, ref IMAPIProgress.FLAGS Flags) { return MAPI33.Error.Success; }
		public Error GetMin(out uint Min) { Min = 0; return MAPI33.Error.Success; }
		public Error GetMax(out uint Max) { Max = 0; return MAPI33.Error.Success; }
		public Error GetFlags(out IMAPIProgress.FLAGS Flags) { Flags = (IMAPIProgress.FLAGS)0; return MAPI33.Error.Success; }
		public Error Progress(uint Value, uint Count, uint Total) { return MAPI33.Error.Success; }
	}

	class MessagePoster
	{
		/// <summary>
		/// Selects the HTML (quoted-printable, multipart) body path over the reflowed plain-text
		/// path.
		/// </summary>
		bool isHtml;
		/// <summary>
		/// Either post or wrapper is the message source: methods test post for null and fall back
		/// to wrapper.
		/// </summary>
		Outlook.PostItem post;
		MAPIWrapper wrapper;
		/// <summary>
		/// Header of the message being answered, filled by ConstructPreviousMessage and read by
		/// ReferencesLine; stays null for a new thread.
		/// </summary>
		NewsMessage inReplyTo;
		NNTPServer postingServer;
		/// <summary>
		/// Set through IsBackground; controls both whether the preview is shown and whether Post
		/// ends up submitting.
		/// </summary>
		bool isBackground = false;

		/// <summary>
		/// Keeps both post and a wrapper over it; the server is looked up from the folder and may
		/// be null, which Post rejects.
		/// </summary>
		internal MessagePoster(Outlook.PostItem post, Outlook.MAPIFolder folder)
		{
			this.post = post;
			postingServer = ComUtil.ServerForItem(folder);
			wrapper = new MAPIWrapper(post);
			isHtml = wrapper.GetNamedProperty("IsHtml") != "";
		}
		/// <summary>
		/// Wrapper-only source: post stays null, so every property, body and attachment read goes
		/// through the wrapper.
		/// </summary>
		public MessagePoster(MAPIWrapper wrapper, NNTPServer server) 
		{ 
			postingServer = server; 
			this.wrapper = wrapper;
			isHtml = wrapper.GetNamedProperty("IsHtml") != "";
		}
		/// <summary>
		/// Post-only source: wrapper stays null, so HTML is detected from the item's body format
		/// rather than the named "IsHtml" property.
		/// </summary>
		public MessagePoster(Outlook.PostItem post, NNTPServer server)
		{
			this.post = post;
			postingServer = server;
			isHtml = post.BodyFormat == Outlook.OlBodyFormat.olFormatHTML;
		}

		public bool IsBackground { set { isBackground = value; } }

		/// <summary>
		/// Post the message
		/// 
		/// </summary>
		public DialogResult Post()
		{
			// Starts as Yes so that, in background mode with no preview, the message is submitted.
			DialogResult res = DialogResult.Yes;
			try
			{
				Logger.Log("MessagePoster.Post", LoggerType.MessagePosting);
				// Must run before CollateMessageText, because ReferencesLine depends on the
				// inReplyTo it sets.
				ConstructPreviousMessage();

				Logger.Log("MessagePoster will try " + (postingServer != null ? postingServer.ServerName : "no server"), LoggerType.MessagePosting);
				// Thrown inside the try so the catch logs it and rethrows it to the caller.
				if (postingServer == null)
				{
					Logger.Log("Posting Server not found", LoggerType.Exceptions);
					throw new NullReferenceException("Posting Server not found!");
				}

				// uses the postingServer to collate the message text
				string messageText = CollateMessageText(postingServer);
				NewsMessage message = new NewsMessage(messageText, null, null, false);
				// From is set again on the parsed message so SetPostProperties stores the poster's
				// display name and address.
				message.From = MyName(postingServer);

				// Headers, message id, date, poster and server are stored on the item before any
				// preview or submission, so they are written even if the user cancels.
				SetPostProperties(message, postingServer);
				Logger.Log("MessagePoster collated message", LoggerType.MessagePosting) ;

				if (!isBackground && Bootstrap.NewsLookSystem().PreviewMessages)
				{
					PostPreview pp = new PostPreview();
					pp.Init(postingServer, message.CompleteText);
					res = pp.ShowDialog();
					pp.Dispose();
					pp = null;
				}
				// In foreground mode any result other than Cancel becomes No, so NLEntry.Post is
				// only reached when IsBackground was set true.
				if (!isBackground && res != DialogResult.Cancel) res = DialogResult.No;

				if (res == DialogResult.Yes) // do the work
					if (postingServer != null)
					{
						Logger.Log("MessagePoster trying: " + postingServer.ServerName, LoggerType.MessagePosting);
						NLEntry.Post(postingServer, message);
					}
					else res = DialogResult.Abort;
			}
			catch (Exception e)
			{
				// The assignment has no effect on the caller, because the exception is rethrown.
				res = DialogResult.Abort;
				Logger.Log("Posting: set properties", e, LoggerType.Exceptions);
				throw;
			}
			return res;
		}


		/// <summary>
		/// From the wrapper, a non-null attachment array counts as having attachments even if it is
		/// empty.
		/// </summary>
		bool HasAttachments()
		{
			bool res = false;

			// from Outlook
			if (post != null) res = post.Attachments.Count > 0;
			else res = wrapper.Attachments() != null;

			return res;
		}


		/// <summary>
		/// Writes headers, then a blank line, then the body; HTML or attachments wrap it in
		/// multipart/mixed containing a multipart/alternative part and then one base64 part per
		/// attachment.
		/// </summary>
		string CollateMessageText(NNTPServer server)
		{
			StringBuilder message= new StringBuilder();
			message.Append(FromLine(server));
			message.Append("Date: " + CalcDate() + "\r\n");
			// The message id is a fresh GUID with its dashes removed, so every call yields a new
			// id.
			message.Append("Message-ID: <" + Guid.NewGuid().ToString().Replace("-", "") + "@evveno.com>\r\n");
			message.Append(NewsGroupsLine());
			message.Append(ReferencesLine());
			message.Append(SubjectLine());
			message.Append(AdditionalHeaders());
			VersionChecker vc = new VersionChecker();
			message.Append("X-Newsreader: evveno.NewsLook v" + vc.CurrentVersion + "\r\n");

			// deal with headers if html or attachments
			string boundary = "";
			// Both boundaries share the first 16 hex digits of this GUID and differ only in their
			// 000/001 infix, so the outer and inner parts never collide.
			string hash = Guid.NewGuid().ToString().Replace("-", "");
			bool hasAttachments = HasAttachments();
			if (isHtml || hasAttachments)
			{
				message.Append("MIME-Version: 1.0\r\n");
				boundary = "----=_NextPart_000_" + hash.Substring(0, 8) + "." + hash.Substring(8, 8);
				message.Append("Content-Type: multipart/mixed;\r\n");
				message.Append("\tboundary=\"" + boundary + "\"\r\n");
			}
			// The blank line ends the header block; it is written whether or not MIME headers were
			// added.
			message.Append("\r\n");

			//write body
			string mainBoundary = "----=_NextPart_001_" + hash.Substring(0, 8) + "." + hash.Substring(8, 8);
			if (isHtml || hasAttachments)
			{
				message.Append("This is a multipart message in Mime format\r\n\r\n");

				message.Append("--" + boundary + "\r\n");
				message.Append("Content-Type: multipart/alternative;\r\n");
				message.Append("\tboundary=\"" + mainBoundary + "\"\r\n");

				message.Append("\r\n--" + mainBoundary + "\r\n");
				message.Append("Content-Type: " + (isHtml ? "text/html" : "text/plain") + ";\r\n");
				message.Append("\tcharset=\"iso-8859-1\"\r\n");
				if (isHtml) message.Append("Content-Transfer-Encoding: quoted-printable\r\n\r\n");
				message.Append("\r\n");
			}
			if (isHtml) 
				message.Append(MimeSection.HtmlToQuotedPrintableHtml(MessageTextLines()));
			else
				message.Append(MessageTextLines());

			// Closes the inner multipart/alternative before any attachment parts, which belong to
			// the outer boundary.
			if (hasAttachments || isHtml)
				message.Append("\r\n\r\n--" + mainBoundary + "--\r\n");

			// write attachments
			if (hasAttachments)
			{
				Logger.Log("Attachments", LoggerType.MessagePosting);

				string[,] paths = null;
				if (post != null)
				{
					// Outlook attachment indexes start at 1, so item i goes to array row i-1;
					// column 0 holds base64 data and column 1 the file name, the same layout
					// wrapper.Attachments returns.
					int n = post.Attachments.Count;
					paths = new string[n,2];
					string path = Bootstrap.ConfigFolder + "\\";

					for (int i = 1; i <= n; i++)
					{
						Outlook.Attachment att = post.Attachments[i];

						Logger.Log("Post.Att " + i.ToString() + " = " + att.FileName, LoggerType.MessagePosting);

						// save attachment to the configuration folder
						att.SaveAsFile(path + att.FileName);

						// save the filename to the array
						paths[i-1,1] = att.FileName;

						// read all its binary data into the array
						FileStream fs = new FileStream(path + att.FileName, FileMode.Open, FileAccess.Read);
						byte[] fcontents = new byte[fs.Length];
						fs.Read(fcontents, 0, fcontents.Length);
						fs.Close();
						File.Delete(path + att.FileName);

						paths[i-1,0] = System.Convert.ToBase64String(fcontents);

						// memory clean up
						ComUtil.ReleaseComObject(att);
					}
				}
				else	// from MAPI
					paths = wrapper.Attachments();

				Logger.Log("Attachments in wrapper " + paths.Length.ToString(), LoggerType.MessagePosting);

				if (paths != null)
				{
					Logger.Log("paths != null " + paths.GetUpperBound(0).ToString(), LoggerType.MessagePosting);
					for (int f = 0; f <= paths.GetUpperBound(0); f++)
					{
						Logger.Log(f.ToString() + ": " + (paths[f,1] != null ? paths[f,1] : "null"), LoggerType.MessagePosting);
						try
						{
							// Rows lacking data or a name are skipped; any exception on a row
							// writes an X-error line into the body and the loop moves on.
							if (paths[f,0] != null && paths[f,1] != null)
							{
							
								// Filename and path for this attachment.
								string fileName = paths[f,1];
								Logger.Log("Filename = " + fileName, LoggerType.MessagePosting);
								string base64String = paths[f,0];

								// Convert the binary file into a BASE64 string.
								byte[] bin = System.Convert.FromBase64String(base64String);
								Logger.Log("Length = " + bin.Length.ToString(), LoggerType.MessagePosting);

								// The "boundary" to use when separating each attachment.
								message.Append("\r\n--" + boundary + "\r\n");

								// Provide the attachment type details.
								message.Append("Content-Type: application/octet-stream;\r\n");

								// Provide the attachment filename details.
								message.Append("\tname=\"" + fileName + "\"\r\n");

								// Specify that the attachment is BASE64 encoded.
								message.Append("Content-Transfer-Encoding: base64\r\n\r\n");

								// Split the entire string into 76 char chunks.
								// This is the standard recommended for BASE64 strings.
								int l = 0;
								// Example: a 200-character base64 string is written as lines of
								// 76, 76 and 48 characters.
								int u = base64String.Length;
								while (l < u)
								{
									int chars = u - l;
									if (chars > 76)
										message.Append(base64String.Substring(l, 76) + "\r\n");
									else
										message.Append(base64String.Substring(l) + "\r\n");
									l += 76;
								}
							}
						}
						catch (Exception e)
						{
							// skip attachment if any error occurs.
							message.Append("X-error: " + e.Message + "\r\n");
							Logger.Log("Poster", e, LoggerType.Exceptions);
						}
					}
				}
			}

			// final boundary only if necessary!
			if (hasAttachments || isHtml)
				message.Append("\r\n--" + boundary + "--\r\n");

			Logger.Log(message.ToString(), LoggerType.MessagePosting);
			return message.ToString();
		}

		// build the date with a timezone in the same form as nntp servers use
		string CalcDate()
		{
			string[] months = {"Jan","Feb","Mar","Apr","May","Jun","Jul","Aug","Sep","Oct","Nov","Dec"};

			DateTime universalTime = System.DateTime.Now.ToUniversalTime();
			TimeZone tz = TimeZone.CurrentTimeZone;
			DateTime localTime = tz.ToLocalTime(universalTime);
			TimeSpan ts = tz.GetUtcOffset(localTime);

			// Offset packed as hhmm: +1:30 gives 130, printed as "+0130"; -5:00 gives -500, and
			// the format string prints its own minus sign as "-0500", so the sign string stays
			// empty.
			int mins = ts.Hours * 100 + ts.Minutes;
			string sign = "+";
			if (mins < 0) sign = "";

			int m = localTime.Month - 1;

			return localTime.ToString("dd") + " " + months[m] + " " + localTime.ToString("yyyy HH:mm:ss") + " " + sign + mins.ToString("0000");
		}

		/// <summary>
		/// An empty "Headers" property means a new thread and leaves inReplyTo null.
		/// </summary>
		void ConstructPreviousMessage()
		{
			string header = Property("Headers", post, wrapper);
			if (header != "") inReplyTo = new NewsMessage(header, null, null);
		}

		string MyName(NNTPServer server)
		{
			string from =  server.FullName + " <" + server.EMail + ">";
			return from;
		}

		string FromLine(NNTPServer server)
		{
			string from = MyName(server);
			return "From: " + from + "\r\n" + 
				(server.Organisation != "" ? "Organisation: " + server.Organisation + "\r\n" : "");
		}
		string NewsGroupsLine()
		{
			string newsgroups = Property("Newsgroups", post, wrapper);
			// Example: "a.b; c.d" becomes "a.b,c.d".
			return "Newsgroups: " + (newsgroups.Replace(" ", "").Replace(";", ",")) + "\r\n"; 
		}

		/// <summary>
		/// The property holds whole header lines separated by semicolons; "X-A: 1;;X-B: 2" yields
		/// two lines, with the empty piece dropped.
		/// </summary>
		string AdditionalHeaders()
		{
			string addedheaders = Property("AddedHeaders", post, wrapper);
			string [] headers = addedheaders.Split(new char[]{';'});
			string res = "";
			foreach (string s in headers)
			{
				if (s != "") res += s + "\r\n";
			}
			return res;
		}

		string ReferencesLine()
		{
			// for references and subject
			string references = "";
			// An existing reference chain is shortened and the parent's id appended; without a
			// chain only the parent's id is used.
			if (inReplyTo != null) if (inReplyTo.ReferenceLine != null)
					references = "References: " + inReplyTo.ShortReferenceLine() + " " + inReplyTo.MessageId + "\r\n";
				else references = "References: " + inReplyTo.MessageId + "\r\n";

			return references;
		}

		string SubjectLine()
		{
			// get the subject
			string subject="";
			if (post != null) subject = post.Subject;
			else subject = wrapper.GetString(MAPI33.Tags.PR_SUBJECT);
			return "Subject: " + subject + "\r\n";
		}
		string MessageTextLines()
		{
			if (isHtml) return MessageHtmlLines();
			return MessagePlainTextLines();
		}

		string MessageHtmlLines()
		{
			Logger.Log("Posting HTML message", LoggerType.MessagePosting);

			// message body
			string body="";
			if (post != null)
			{
				// A temporary wrapper is opened over the item to read the HTML body, and it is
				// disposed in finally even when the read throws.
				MAPIWrapper postWrapper = null;
				try
				{
					postWrapper = new MAPIWrapper(post);
					body = postWrapper.HtmlBody();
				}
				catch (Exception e)
				{
					Logger.Log("MessagePoster errored on MAPIPROP HtmlBody", e, LoggerType.Exceptions);
					throw;
				}
				finally
				{
					if (postWrapper != null) postWrapper.Dispose();
				}
			}
			else
				body = wrapper.HtmlBody();

			// plink the text
			if (!Bootstrap.NewsLookSystem().FullLicence)
			{
				// The match is case-sensitive, so a lowercase closing body tag is not found and
				// the text is appended after the whole body.
				int pos = body.IndexOf("</BODY>");
				if (pos > 0)
					body = body.Substring(0, pos) + "<p>Posted by NewsLook (Trial Licence) from http://www.evveno.com/NewsLook/about.aspx</p>" + body.Substring(pos);
				else
					body += "<p>Posted by NewsLook (Trial Licence) from http://www.evveno.com/NewsLook/about.aspx</p>";
			}

			// add to message
			return body;
		}

		/// <summary>
		/// Reflows the body: unquoted lines are joined with text carried over from the previous
		/// line and rewrapped near 70 to 75 characters, while lines starting with "&gt;" keep their
		/// original breaks.
		/// </summary>
		string MessagePlainTextLines()
		{
			Logger.Log("Posting Plain Text message", LoggerType.MessagePosting);

			// message body
			string body ="";
			if (post != null)
			{
				MAPIWrapper postWrapper = null;
				try
				{
					postWrapper = new MAPIWrapper(post);
					body = postWrapper.Body();
				}
				catch (Exception e)
				{
					Logger.Log("MessagePoster errored on MAPIPROP body", e, LoggerType.Exceptions);
					throw;
				}
				finally
				{
					if (postWrapper != null) postWrapper.Dispose();
				}
			}
			else
				body = wrapper.Body();

			// Carriage returns are dropped so that both CRLF and LF bodies split into the same
			// lines.
			string[] lines = body.Replace("\r", "").Split(new char[]{'\n'});
			StringBuilder b = new StringBuilder(body.Length);

			string softline = "";
			foreach(string l in lines)
			{
				string line = l;

				// add to line and split up into small lines if appropriate
				string combine = softline + " " + line;
				// Empty lines take this branch and flush any carried text, so paragraph breaks
				// survive.
				if (line.Length < 1 || line.Trim().IndexOf(">") != 0)
				{
					// Short case, for example "" + " " + "hello" trims to "hello" and is emitted
					// with nothing carried over.
					if (combine.Length <= 75)
					{
						b.Append(combine.Trim() + "\r\n");
						softline = "";
					}
					else
					{
						string[] words=combine.Split(new char[]{' '});
						string sl="";
						foreach(string w in words)
						{
							sl += w + " ";
							// A chunk is emitted as soon as it passes 70 characters, so output
							// lines can run past 70 by up to one word's length.
							if (sl.Length > 70)
							{
								b.Append(sl.Trim() + "\r\n");
								sl = "";
							}
						}
						// The unfinished tail is carried into the next line's combine, or flushed
						// by a quoted line or after the loop.
						softline = sl.Trim();
					}
				}
				else
				{
					// Carried text is emitted before the quoted line so it is not merged into the
					// quotation.
					if (softline != "")
					{
						b.Append(softline + "\r\n");
						softline = "";
					}
					b.Append(line +"\r\n");
				}

			}
			if (softline != "") b.Append(softline + "\r\n");

			// add on unlicenced message
			if (!Bootstrap.NewsLookSystem().FullLicence) b.Append("\r\n\r\nPosted by NewsLook (Trial Licence) from http://www.evveno.com/NewsLook/about.aspx\r\n\r\n");

			// build message
			return b.ToString();
		}

		void SetPostProperties(NewsMessage message, NNTPServer server)
		{
			// message details
			SetPostProperty("Headers", message.Header); // less important once tidy close exist
			SetPostProperty("ReferenceId", message.MessageId);
			SetPostProperty("PostersDate", message.Date );
			SetPostProperty("Poster", message.From);
			SetPostProperty("ServerName", server.ServerName);
		}

		void SetPostProperty(string propName, string propValue)
		{
            if (post != null)
            {
				// A missing user property is created as text before the value is assigned, and the
				// COM reference is released afterwards.
				Outlook.UserProperty prop = post.UserProperties[propName];
                if (prop == null) 
					prop = post.UserProperties.Add(propName, Outlook.OlUserPropertyType.olText, 1, 1);

                if (prop != null)
                    prop.Value = propValue;
				ComUtil.ReleaseComObject(prop);
            }
			else wrapper.SetNamedProperty(propName, propValue);
		}

		static public void SetFollowup(Outlook.PostItem post, string followup)
		{
			Outlook.UserProperty prop = post.UserProperties["Followups"];
			if (prop == null) prop = post.UserProperties.Add("Followups", Outlook.OlUserPropertyType.olText, 1, 1);
			if (prop != null)
				prop.Value = followup;
			ComUtil.ReleaseComObject(prop);
		}

		static public string Followups(Outlook.PostItem post)
		{
			string res = "";

			// get the containing folder
			Outlook.MAPIFolder folder = post.Parent as Outlook.MAPIFolder;

			try
			{
				// Any error reading the property is logged and an empty string is returned.
				res = Property("Followups", post, null);
			}
			catch (Exception e)
			{
				Logger.Log("FormatReplyBody getting followups", e, LoggerType.Exceptions);
			}
			finally
			{
				ComUtil.ReleaseComObject(folder);
			}

			return res;
		}

		static public string FormatReplyHtml(Outlook.PostItem post)
		{
			string mainBody = "";

			MAPIWrapper wrapper = null;
			try
			{
				wrapper = new MAPIWrapper(post);
				// Blank paragraphs leave room for the reply above the original HTML, which is set
				// inside a block with a blue left border; on error the result is empty.
				mainBody = "<div><p><br/><br/><br/></p></div>" +
					"<div style='border:none;border-left:solid blue 1.5pt;padding:0in 0in 0in 4.0pt'>" +
					wrapper.HtmlBody() + "</div>";
			}
			catch (Exception e)
			{
				Logger.Log("FormatReplyHtml reading the original", e, LoggerType.Exceptions);
			}
			finally
			{
				if (wrapper != null) wrapper.Dispose();
				wrapper = null;
			}
			if (mainBody == null) mainBody = "";

			return mainBody;
		}

		/// <summary>
		/// Builds a quoted plain-text reply: an intro line, each original line prefixed with "&gt;"
		/// and long lines rewrapped, then the server signature placed above or below according to
		/// TopPost.
		/// </summary>
		static public string FormatReplyBody(Outlook.PostItem post, Outlook.MAPIFolder containingFolder, Encoding enc)
		{
			string body = "";
			string who="";

			// Get Property
			MAPIWrapper wrapper=null;
			try
			{
				wrapper = new MAPIWrapper(post);
				body = wrapper.Body();
				who = wrapper.SenderNameAndEMail()[0];
			}
			catch (Exception e)
			{
				Logger.Log("FormatReplyBody reading the original", e, LoggerType.Exceptions);
			}
			finally
			{
				if (wrapper != null) wrapper.Dispose();
				wrapper = null;
			}
			if (body == null) body = "";
			if (enc != null && body != "") 
			{
				Logger.Log("FormatReplyBody", "Using encoding " + enc.EncodingName, LoggerType.MessagePosting);
				// The body is encoded as UTF-8 and those bytes are decoded with enc, which
				// reinterprets the text in the chosen encoding.
				byte[] bytes = Encoding.UTF8.GetBytes(body); 
				body = enc.GetString(bytes, 0, bytes.Length);
			}

			StringBuilder b = new StringBuilder();
			// get the intro line
			NNTPServer server = ComUtil.ServerForItem(post);
			string intro = server != null ? server.ReplyIntro : "";
			// "%d" becomes the sent time in "dd MMM yyyy HH:mm" form and "%n" the sender name;
			// with no server the intro is empty.
			string reply = intro.Replace("%d", post.SentOn.ToString("dd MMM yyyy HH:mm")).Replace("%n", who);
			// Line feeds are removed and the text is split on carriage returns, so bare-LF bodies
			// stay as one line.
			string[] lines = body.Replace("\n", "").Split(new char[]{'\r'});
			b.Append(reply + "\r\n");

			foreach(string l in lines)
			{
				// When replying below the quote, quoting stops at the original's signature
				// separator.
				if (server != null && !server.TopPost && (l == "-- " || l == "--")) 
				{
					break;
				}
				if (l.Length > 79)
				{
					string[] ls = l.Split (new char[]{' '});
					string softline = "";
					foreach(string ss in ls)
					{
						softline += ss + " ";
						// Quoted chunks end once they pass 72 characters, keeping each ">" line
						// near 75 characters.
						if (softline.Length > 72)
						{
							// overflow so start another line "built from original" line.
							b.Append(">" + softline + "\r\n");
							softline = "";
						}
					}
					b.Append(">" + softline + "\r\n");
				}
				else b.Append(">" + l + "\r\n");
			}
			string res = b.ToString();

			// sigs
			if (server != null && server.Sig != null && server.Sig != "")
			{
				// Leading whitespace is trimmed only for placement checks; the bottom-post branch
				// appends the untrimmed Sig.
				string sig = server.Sig.TrimStart(new char[]{'\r', '\n', '\t', ' '});
				if (server.TopPost)
				{
					// Top posting puts the signature, minus a leading "--", above the quote with
					// blank lines around it.
					res = "\r\n\r\n" + (sig.IndexOf("--") == 0 ? sig.Substring(2) : sig) + "\r\n\r\n" + b.ToString();
				}
				else
				{
					b.Append("\r\n\r\n");
					// A "-- " separator line is added only if the signature contains no "--"
					// anywhere.
					if (sig.IndexOf("--") < 0) b.Append("-- \r\n"); // standards
					b.Append(server.Sig);
					res = b.ToString();
				}
			}

			return res;
		}

		/// <summary>
		/// Without an item the wrapper's named property is used; a non-string user property value
		/// becomes null through the cast.
		/// </summary>
		static string Property(string propertyName, Outlook.PostItem post, MAPIWrapper wrapper)
		{
			string res = "";

			if (post == null) res = wrapper.GetNamedProperty(propertyName);
			else
			{
				Outlook.UserProperty prop = post.UserProperties[propertyName];
				if (prop != null && prop.Value != null) res = prop.Value as string;
				ComUtil.ReleaseComObject(prop);
			}

			return res;
		}
	}
	/// <summary>
	/// Shows the message text before it is posted.
	/// </summary>
	class PostPreview : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdPost;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TextBox txtMessage;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Init must be called after construction to fill the text and server label before
		/// ShowDialog.
		/// </summary>
		public PostPreview()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Shows the full message text read-only, and a label with the server's name, URL, sender
		/// address and full name.
		/// </summary>
		public void Init(NNTPServer server, string messageText)
		{
			this.txtMessage.Text = messageText;
			lblServer.Text = server.ServerName + " (" + server.ServerUrl + ")\r\nEMail: " + server.EMail + " (" + server.FullName + ")";
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PostPreview));
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblServer = new System.Windows.Forms.Label();
			this.cmdPost = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.txtMessage = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lblServer);
			this.panel1.Controls.Add(this.cmdPost);
			this.panel1.Controls.Add(this.cmdCancel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 294);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(496, 56);
			this.panel1.TabIndex = 0;
			// 
			// lblServer
			// 
			this.lblServer.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblServer.Location = new System.Drawing.Point(0, 0);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(496, 32);
			this.lblServer.TabIndex = 3;
			// 
			// cmdPost
			// 
			this.cmdPost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdPost.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.cmdPost.Location = new System.Drawing.Point(424, 32);
			this.cmdPost.Name = "cmdPost";
			this.cmdPost.Size = new System.Drawing.Size(64, 23);
			this.cmdPost.TabIndex = 1;
			this.cmdPost.Text = "Post";
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(8, 32);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 23);
			this.cmdCancel.TabIndex = 0;
			this.cmdCancel.TabStop = false;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(cmdCancel_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.txtMessage);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(496, 294);
			this.panel2.TabIndex = 1;
			// 
			// txtMessage
			// 
			this.txtMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtMessage.Location = new System.Drawing.Point(0, 0);
			this.txtMessage.Multiline = true;
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.ReadOnly = true;
			this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtMessage.Size = new System.Drawing.Size(496, 294);
			this.txtMessage.TabIndex = 0;
			this.txtMessage.Text = "";
			this.txtMessage.KeyDown += new System.Windows.Forms.KeyEventHandler(txtMessage_KeyDown);
			// 
			// PostPreview
			// 
			this.AcceptButton = this.cmdPost;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(496, 350);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PostPreview";
			this.Text = "PostPreview";
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Sets Cancel explicitly so Post sees the same result as the Escape key through
		/// CancelButton.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Leaves every key unhandled so the read-only text box keeps its default key behaviour.
		/// </summary>
		private void txtMessage_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			e.Handled = false;
		}
	}
}
