/*
 * Parses raw message text into a tree of MimeSection nodes. The string constructor looks for a
 * "=_nextpart" marker; if it finds one, it takes the boundary from that line and builds one child
 * per delimited part, and otherwise the whole text becomes a text section that is scanned for an
 * inline uuencoded block. Plain and HTML parts are quoted-printable decoded when labelled so,
 * nested multiparts recurse, and base64 parts are decoded and saved to a file that becomes an
 * attachment node. ToString and AttachmentNames walk the children recursively, and ContentTypes
 * only has a value after AttachmentNames has run. HtmlToQuotedPrintableHtml is a separate static
 * encoder.
 */
using System;
using System.Collections;
using System.Text;

namespace evveno.NewsLook.Worker
{
	// MimeSections
	public class MimeSection
	{
		public enum SectionType{ Text, Html, Attachment, Multipart };
		public string FileName;
		public string ContentType;
		/// <summary>
		/// Write-once through SectionText; CheckForUUEncodedMessage writes the field directly when
		/// it replaces the text after extracting a block.
		/// </summary>
		string sectionText = null;

		public MimeSection.SectionType MimeType = MimeSection.SectionType.Text;

		/// <summary>
		/// Null until AttachmentNames fills it; ContentTypes returns it as stored.
		/// </summary>
		string contentTypes = null;

		/// <summary>
		/// Child nodes in the order they were found: parsed parts, nested multiparts and attachment
		/// nodes for saved files.
		/// </summary>
		ArrayList sections = new ArrayList();

		public MimeSection(string text)
		{
			// Is it a mime multipart		
			int nextPart = text.ToLower().IndexOf("=_nextpart");
			if (nextPart >=0) 
			{
				// Get index of Content-Type
				int start = text.LastIndexOf("\r\n", nextPart, nextPart + 1);
				// start comes from a backward search from the marker for the CRLF ending the
				// previous line; when there is none, -2 makes start + 2 equal 0, so the line is
				// read from the beginning of the text.
				if (start < 0) start = -2; // the boundary is the first line
				int end = text.IndexOf("\r\n", start + 2);
				string subHeader = text.Substring(start + 2, end - start - 2);

				int hasBoundary = subHeader.IndexOf("boundary=");
				// When the line has no boundary=, the whole line is used as the delimiter; quotes
				// are then removed, so boundary="XY=_NextPart_1" gives XY=_NextPart_1.
				if(hasBoundary >=0) subHeader = subHeader.Substring(hasBoundary + "boundary=".Length);

                string boundary = subHeader.Replace("\"","");
                boundary = boundary.Trim(new char[] { '\r', '\n' });

                // Splitting starts at the first occurrence of the delimiter in the original text.
                start = text.IndexOf(boundary);
				SplitIntoDelimitedBlocks(text.Substring(start), boundary);
			}
			else // Plain text
			{
				MimeType = MimeSection.SectionType.Text;
				SectionText = text;
				CheckForUUEncodedMessage();
			}
		}

		/// <summary>
		/// Only isText is read: true gives a Text section checked for uuencoded content, false
		/// gives an Html section.
		/// </summary>
		public MimeSection(string text, bool isText, bool isHtml)
		{
			if (isText)
			{
                MimeType = MimeSection.SectionType.Text;
                SectionText = text;
                CheckForUUEncodedMessage();
			}
			else
			{
                MimeType = MimeSection.SectionType.Html;
                SectionText = text;
			}
			
		}

		/// <summary>
		/// Attachment node: SectionText stays null, and only the saved path and content type are
		/// kept.
		/// </summary>
		public MimeSection(string fileName, string contentType)
		{
			MimeType = MimeSection.SectionType.Attachment;
			FileName = fileName;
			ContentType = contentType;
		}

        public string SectionText
        {
			get { return sectionText; }
			set 
			{
				// A second assignment throws only when the current value is non-null.
				if (sectionText != null) throw(new Exception("Already set SectionText"));
				sectionText = value;
			}
		}
        /// <summary>
        /// Returns the live list, so callers see and can change this node's children.
        /// </summary>
        public ArrayList MimeSections()
		{
			return sections;
		}
		/// <summary>
		/// Mime Decoder
		/// </summary>
		/// <param name="mainText">Text to be split into blocks</param>
		/// <param name="delimiter">Block separator</param>
        public void SplitIntoDelimitedBlocks(string mainText, string delimiter) {
            int delimiterLength = delimiter.Length;
            int start = mainText.IndexOf(delimiter);
            int blockcount = 0;
            Hashtable blocks = new Hashtable();
            // First pass: collects the text between successive delimiters, and the text after the
            // last one, into numbered blocks, skipping empty ones. With delimiter B and text
            // "B\r\nA\r\nB--", the blocks are "\r\nA\r\n" and "--", trimmed below to "A" and "--";
            // neither has a recognised header, so no section is added.
            while (start >= 0) {
                int finish = mainText.IndexOf(delimiter, start + delimiterLength);
                string block = null;
                if (finish < 0)
                    block = mainText.Substring(start + delimiterLength);
                else
                    block = mainText.Substring(start + delimiterLength, finish - start - delimiterLength);
                start = finish;
                // Can we process this block
                if (block != null && block != "") {
                    blocks.Add(blockcount, block);
                    blockcount++;
                }
            }
            // Second pass: each block is read as header lines, a blank line, then the body.
            for (int i = 0; i < blockcount; i++) {
                string handleThis = (blocks[i] as string).Trim(new char[] { '\r', '\n', '\t', '\0', ' ' });
                if (handleThis == "") continue;
                // CRs are removed so the header can be split on LF alone; the count below adds 2
                // per line to map back to positions in handleThis, which assumes CRLF line ends.
                string headerText = handleThis.Replace("\r", "");
                // Get Content Header
                string[] lines = headerText.Split('\n');
                string contentTyp = "";
                string charSet = "";
                string transferEnc = "";
                string filename = "";
                string boundary = "";
                // Process the header, just in case display it
                int headerLineCount = lines.Length > 8 ? 8 : lines.Length;
                int charCount = 0;
                int headerlen = 0;
                // Only the first eight lines are searched for the blank line; when none is found
                // there, headerlen stays 0 and the whole block is treated as body.
                for (int k = 0; k < headerLineCount; k++) {
                    string thisLine = lines[k];
                    charCount += thisLine.Length + 2;
                    // Example: "Content-Type: text/plain" (24 chars) followed by an empty line
                    // gives counts of 26 then 28, so the body starts at 28, just after the blank
                    // line.
                    if (thisLine == "") {
                        headerlen = charCount;
                        break;
                    }
                    // Get the mime type
                    start = thisLine.ToLower().IndexOf("content-type: ");
                    // Substring(14) skips the "Content-Type: " prefix counted from the start of
                    // the line, and the value is cut at the first semicolon, so "text/plain;
                    // charset=utf-8" yields "text/plain".
                    if (start >= 0) contentTyp = thisLine.Substring(14).Split(';')[0].Trim();
                    start = thisLine.ToLower().IndexOf("charset=");
                    if (start >= 0) charSet = thisLine.Substring(8).Replace("\"", "").Replace("=", "");
                    start = thisLine.ToLower().IndexOf("content-transfer-encoding: ");
                    if (start >= 0) transferEnc = thisLine.Substring(27);
                    start = thisLine.ToLower().IndexOf("name=");
                    // Also matches filename=; the value runs to the end of the line with quotes
                    // removed.
                    if (start >= 0) filename = thisLine.Substring(start + 5).Replace("\"", "");
                    start = thisLine.ToLower().IndexOf("boundary=");
                    if (start >= 0) boundary = thisLine.Substring(start + 9).Replace("\"", "");
                }
                Logger.Log(
                    contentTyp + "||" + transferEnc + "||" + boundary, LoggerType.DebugFocus);
                string bodyText = handleThis.Substring(headerlen);
                try {
                    // Content types are compared exactly, and the content-type branches are tried
                    // before the transfer encoding, so a base64 part labelled text/plain is added
                    // as text without base64 decoding.
                    if (contentTyp == "text/plain") {
                        if (transferEnc.ToLower() == "quoted-printable") bodyText = QuotedPrintableDecode(bodyText);
                        sections.Add(new MimeSection(bodyText, true, false));
                    } else if (contentTyp == "text/html") {
                        if (transferEnc.ToLower() == "quoted-printable") bodyText = QuotedPrintableDecode(bodyText);
                        sections.Add(new MimeSection(bodyText, false, true));
                    } else if (contentTyp.IndexOf("multipart") >= 0) {
                        // Nested multiparts go back through the string constructor, which splits
                        // them only when they contain a "=_nextpart" marker.
                        sections.Add(new MimeSection(bodyText));
                    } else if (transferEnc == "base64") {
                        Logger.Log("Base64: " + filename, LoggerType.DebugFocus);
                        // An invalid base64 body throws FormatException, which the outer catch
                        // logs before the next block is handled.
                        byte[] theBytes = Convert.FromBase64String(bodyText);
                        if (theBytes != null) {
                            // Keeps only the part after the last backslash; AttachmentPath also
                            // drops any directory part.
                            int len = filename.LastIndexOf("\\");
                            if (len >= 0) filename = filename.Substring(len + 1);
                            string saveFile = AttachmentPath(Environment.GetFolderPath(
                                Environment.SpecialFolder.LocalApplicationData), filename);
                            int bracketNumber = 1;
                            bool fileExists = System.IO.File.Exists(saveFile);
                            string fileBracketed = "";
                            // Picks an unused name by inserting {n} before the last dot of the
                            // path: if report.pdf exists, report{1}.pdf is tried, then
                            // report{2}.pdf, and so on; with no dot the suffix goes at the end.
                            while (fileExists) {
                                int place = saveFile.LastIndexOf(".");
                                if (place < 0) place = saveFile.Length;
                                fileBracketed = saveFile.Substring(0, place) + "{" +
                                    bracketNumber.ToString() + "}" + saveFile.Substring(place);
                                fileExists = System.IO.File.Exists(fileBracketed);
                                bracketNumber++;
                            }
                            if (fileBracketed != "") saveFile = fileBracketed;
                            // Save
                            try {
                                using (System.IO.FileStream fileCreator = new System.IO.FileStream(saveFile, System.IO.FileMode.OpenOrCreate)) {
                                    fileCreator.Write(theBytes, 0, theBytes.Length);
                                    fileCreator.Flush();
                                }
                                // The attachment node is added only after the file is written; a
                                // write error is logged and parsing goes on with the next block.
                                sections.Add(new MimeSection(saveFile, contentTyp));
                            } catch (Exception exc) {
                                Logger.Log("Writing attachment " + saveFile, exc, LoggerType.Exceptions);
                            }
                        }
                    }
                } catch (Exception x) {
                    // Errors from one block, including AttachmentPath rejecting a name, are logged
                    // here so the remaining blocks are still processed.
                    Logger.Log("MimeSection: " + x.Message, x, LoggerType.Exceptions);
                }
            } // for (int i...
        } // SplitIntoDelimitedBlocks

		private void CheckForUUEncodedMessage()
		{
			// The begin line must follow a CRLF, so a block at the very start of the text is not
			// detected.
			int start = SectionText.IndexOf("\r\nbegin ");
			if (start >= 0)
			{
				try
				{
                    // Check first 2 entries
                    bool isUUEncoded = false;
                    int firstEnd = SectionText.IndexOf("\r\n", start + 2);
                    string firstLine = SectionText.Substring(start + 2, firstEnd - start - 2);
                    string[] firstLineParts = firstLine.Split(' ');
                    // Accepts "begin <mode>" or "begin <mode> <name>". The mode must parse as a
                    // decimal Int32, and the name must contain a dot after its first character, so
                    // "begin 644 pic.jpg" passes.
                    if (firstLineParts.Length >= 2 && firstLineParts.Length <= 3) {
                        try {
                            int mode = Convert.ToInt32(firstLineParts[1]);
                            if (firstLineParts.Length == 3) {
                                if (firstLineParts[2].IndexOf(".") > 0) isUUEncoded = true;
                            } else isUUEncoded = true;
                        } catch { isUUEncoded = false; }
                    }
                    if (isUUEncoded) {
                        // Moves start past the CRLF onto the begin line, so startBody keeps
                        // everything before it, including that CRLF.
                        start += 2;
						string startBody = "";
						if (start > 0) startBody = SectionText.Substring(0, start);
                        string body = SectionText.Substring(start);
						
						int firstCR = body.IndexOf("\r\n");
                        string filename = "";
						string firstLineOfUU = body.Substring(0, firstCR);
						// "base nnn " is nine characters: for "begin 644 pic.jpg", Substring(9)
						// gives " pic.jpg" and Trim leaves "pic.jpg". A begin line shorter than
						// nine characters takes the next line as the name and moves firstCR past
						// it.
						if (firstLineOfUU.Length >= "base nnn ".Length)
							filename = firstLineOfUU.Substring("base nnn ".Length).Trim();
						else
						{
							// Filename maybe on next line
							int lineFeed = body.IndexOf("\r\n", firstCR + 2);
							filename = body.Substring(firstCR + 2, lineFeed - firstCR - 2).Trim();
							firstCR = lineFeed + 2;
						}
						// With an empty name nothing is extracted and the text stays as it was.
						if (filename != "")
						{
							int stop = body.IndexOf("\r\nend\r\n");
							// Without an end line the encoded body runs to the end of the text and
							// nothing follows it.
							if (stop <= 0) stop = body.Length;
							string endBody = stop < body.Length ? body.Substring(stop + "\r\nend\r\n".Length) : ""; // the text after the block
							body = body.Substring(firstCR + 2, stop - firstCR - 2);
							Console.WriteLine(body);
                            // Unlike base64 parts, uudecoded files go to the InternetCache folder;
                            // AttachmentPath falls back to the temp folder when GetFolderPath
                            // returns an empty string.
                            string saveFile = AttachmentPath(Environment.GetFolderPath(
                                Environment.SpecialFolder.InternetCache), filename);
                            int bracketNumber = 1;
                            bool fileExists = System.IO.File.Exists(saveFile);
                            string fileBracketed = "";
                            while (fileExists) {
                                int place = saveFile.LastIndexOf(".");
                                if (place < 0) place = saveFile.Length;
                                fileBracketed = saveFile.Substring(0, place) + "{" +
                                    bracketNumber.ToString() + "}" + saveFile.Substring(place);
                                fileExists = System.IO.File.Exists(fileBracketed);
                                bracketNumber++;
                            }
                            if (fileBracketed != "") saveFile = fileBracketed;
                            // Save
                            UUCodec theCoder = new UUCodec();
                            byte[] theBytes = theCoder.Decode(body);
                            // The loop above has already chosen a name that did not exist.
                            using (System.IO.FileStream fileCreator = new System.IO.FileStream(saveFile, System.IO.FileMode.Create)) {
                                fileCreator.Write(theBytes, 0, theBytes.Length);
                                fileCreator.Flush();
                            }
                            // The extracted block is replaced by an attachment node, and the text
                            // before and after it is kept; the field is written directly because
                            // the SectionText setter throws once a value is set.
                            sections.Add(new MimeSection(saveFile, "Inline UUEncoded"));
							sectionText = startBody + endBody;
						} // if (filename != "")
					} // isUUEncoded
				} // Mainn try
				catch (Exception x)
				{
					// Any failure, such as a missing CRLF making Substring throw or a decode
					// error, is logged; the section text is replaced only in the last step, so it
					// otherwise stays as it was.
					Logger.Log("uudecode", x, LoggerType.Exceptions);
				}
			}
		}
		
		/// <summary>
		/// Resolves filename to a full path directly inside folder. GetFileName drops any directory
		/// part, and ArgumentException is thrown if the result lies outside folder or is folder
		/// itself: ".." resolves to the parent and an empty name resolves to the folder, so both
		/// are rejected.
		/// </summary>
		private static string AttachmentPath(string folder, string filename)
		{
			string name = System.IO.Path.GetFileName(filename);
			if (folder == "") folder = System.IO.Path.GetTempPath(); // Mono has no InternetCache folder
			// The trailing separator makes the prefix test match whole folder names, so a folder
			// C:\data does not accept C:\database\x.
			string baseDir = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, name));
			if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || full.Length == baseDir.Length)
				throw new ArgumentException("Invalid attachment file name: " + filename);
			return full;
		}

		/// <summary>
		/// Copies the text while decoding escapes found in each three-character window. "="
		/// followed by two uppercase hex digits becomes one character of that code, so "a=41b"
		/// gives "aAb". A soft break "=" CRLF is kept as CRLF, lowercase hex is not matched, and an
		/// escape starting in the last two characters is copied unchanged. Each escape gives a
		/// single char of code 0 to 255, and byte sequences are not combined.
		/// </summary>
		public string QuotedPrintableDecode(string text)
		{
			StringBuilder output = new StringBuilder();
			for(int ctr=0;ctr<text.Length;ctr++)
			{
				// Just add every 'ordinary' character
				string add = text.Substring(ctr,1);
				// Check for continuation line
				if (ctr <= text.Length - 3)
				{
					string trip = text.Substring(ctr,3);
					if (trip == "T =") Console.WriteLine("");
					if (trip == "=\r\n") 
					{
						/// We actually write out the CRLF as we don't know if the previous character makes a CR mandatory
						add = "\r\n";
						ctr += 2; // Advance
					} else if (trip == "=20")
					{
						add = " ";
						ctr += 2; // Advance
					} else if (trip == "=09")
					{
						add = "\t";
						ctr += 2; // Advance
					} else if (trip == "=3D")
					{
						add = "=";
						ctr += 2; // Advance
					} else if (trip.IndexOf("=") == 0 && IsQuoted(trip)){
						// Here we have a quoted hex character
						add = QuotedCharacter(trip);
						ctr += 2; // Advance
					}
				} // Too near end else add character as is
				output.Append(add);
			} // for ctr

			return output.ToString();
		}

		#region Quoted-Printable helpers
		/// <summary>
		/// Combines the two hex digits as upper*16+lower, so "=4A" gives 4*16+10 = 74, 'J'; on any
		/// failure the triplet itself is returned.
		/// </summary>
		private string QuotedCharacter(string triplet)
		{
			string result = "";
			try
			{
				string hex = "0123456789ABCDEF";
				int upperPart = hex.IndexOf(triplet.Substring(1,1));
				int lowerPart = hex.IndexOf(triplet.Substring(2,1));
				int ascii = (upperPart * 16) + lowerPart;
				char theChar = Convert.ToChar(ascii);
				result = Convert.ToString(theChar);
			}
			catch{ result = triplet;}

			return result;
		}

		/// <summary>
		/// True only when both characters after "=" are uppercase hex digits 0-9 or A-F.
		/// </summary>
		private bool IsQuoted(string triplet)
		{
			string hex = "0123456789ABCDEF";
			bool isQuote = false;
			if (hex.IndexOf(triplet.Substring(1,1)) >= 0) isQuote = true;
			if(isQuote) isQuote = hex.IndexOf(triplet.Substring(2,1)) >= 0;
			return isQuote;
		}
		#endregion

		/// <summary>
		/// Returns the actual text of the mime section for display
		/// </summary>
		/// <returns>Full body text</returns>
		public override string ToString()
		{
			return ToString(0);
		}

		/// <summary>
		/// The separator has 2*level+1 dashes, so the root uses "-", its children "---" and
		/// grandchildren "-----". Text sections show only their text, and each child follows a
		/// "Mime Encoded Section" line carrying the parent's separator.
		/// </summary>
		private string ToString(int level)
		{
			System.Text.StringBuilder text = new StringBuilder();
			string separator = new String('-', level * 2 + 1);
			level++;
			switch (MimeType)
			{
				case MimeSection.SectionType.Attachment:
					text.Append("\r\n" + separator + "Attachment: " + FileName + 
						(ContentType == null || ContentType == "" ? "" : " (" + ContentType + ")"));
					break;
				
				case MimeSection.SectionType.Html:
					text.Append("\r\n" + separator + "HTML:\r\n" +
                        SectionText);
					break;
				
				case MimeSection.SectionType.Multipart:
					text.Append("\r\n" + separator + "Embedded multipart\r\n");
					break;

				default:
					text.Append("\r\n" + SectionText);
					break;
			}

			foreach (MimeSection ms in sections) text.Append("\r\n"+ separator + "Mime Encoded Section" + ms.ToString(level));
			
			return text.ToString();
		}

		/// <summary>
		/// Returns the attachment file names of this node and all descendants, depth first, each
		/// followed by ";", and rebuilds contentTypes in the same order, using
		/// application/octet-stream for an empty content type. For example, a.zip (application/zip)
		/// plus a nested b.txt (text/plain) give "a.zip;b.txt;" and "application/zip;text/plain;".
		/// </summary>
		public string AttachmentNames()
		{
			StringBuilder attachments = new StringBuilder();
			StringBuilder cTypes = new StringBuilder();
			Logger.Log("MS.AttachmentNames " + FileName + "/" + ContentType, LoggerType.DebugFocus);
			if (FileName != null && FileName != "") 
			{
				attachments.Append(FileName + ";");
				cTypes.Append((ContentType != "" ? ContentType : "application/octet-stream") + ";");
			}
			foreach(MimeSection ms in sections)
			{
				Logger.Log("MS.AttachmentNames subsections " + ms.AttachmentNames(), LoggerType.DebugFocus);
				// The child's ContentTypes is read only after its AttachmentNames call, which is
				// what fills it.
				attachments.Append(ms.AttachmentNames());
				cTypes.Append(ms.ContentTypes());
			}
            contentTypes = cTypes.ToString();
			Logger.Log("MS.AttachmentNames return " + attachments.ToString(), LoggerType.DebugFocus);
			return attachments.ToString();
		}

		public string ContentTypes()
		{
			return contentTypes;
		}

		/// <summary>
		/// Encodes '=' as =3D, and any character outside 33-126 other than space, CR and LF as "="
		/// plus its code in uppercase hex, so a tab becomes =09. Output is wrapped with soft breaks
		/// ("=" then CRLF) to keep lines near 75 characters, preferring a break after the last
		/// space or '&gt;'. CR and LF from the source do not reset the line length.
		/// </summary>
		public static string HtmlToQuotedPrintableHtml(string source)
		{
			System.Text.StringBuilder destination = new System.Text.StringBuilder();
			System.Text.StringBuilder singleLine = new System.Text.StringBuilder();
			
			// Length of singleLine just after the last space or '>', the point where the line can
			// be cut; 0 means no such point on the current line.
			int lastWhiteSpace = 0;
			for(int ii = 0; ii < source.Length; ii++)
			{
				string c = source.Substring(ii,1);
				int cVal = MimeSection.CharValue(c);
				if (cVal == 61) c = "=3D";
				else if (!((cVal >= 33 && cVal <= 126) || (c == " " || 
				c == "\r" || c == "\n"))) 
				{
					string hexChar = cVal.ToString("X");
					if (hexChar.Length < 2) hexChar = "0" + hexChar;
					c = "=" + hexChar;
				}
				// Add to the current string
				if (singleLine.Length + c.Length >= 75)
				{
					// There are three cases. A space or '>' is added and the break goes after it.
					// With no cut point, the break goes before c. Otherwise the line is cut after
					// the last space or '>', and the rest is carried over: a 74-character line
					// whose cut point is 60 emits 60 characters plus "=", and the other 14 start
					// the next line.
					if ( c == " " || c == ">")
					{
						destination.Append(singleLine.ToString() + c + "=");
						singleLine = new System.Text.StringBuilder();
						lastWhiteSpace = 0;
						c = "";
					} else if (lastWhiteSpace == 0)
					{
						destination.Append(singleLine.ToString() + "=");
						singleLine = new System.Text.StringBuilder();
						lastWhiteSpace = 0;
					}
					else
					{
						string remainder = "";
						if (lastWhiteSpace > singleLine.Length)
							destination.Append(singleLine.ToString() + "=");
						else
						{
							destination.Append(singleLine.ToString().Substring(0, lastWhiteSpace) + "=");
							remainder = singleLine.ToString().Substring(lastWhiteSpace);
						}
						singleLine = new System.Text.StringBuilder();
						singleLine.Append(remainder);
						lastWhiteSpace = 0;
					}
					destination.Append("\r\n");
				} 
				singleLine.Append(c);
				if (c == " " || c == ">") lastWhiteSpace = singleLine.Length;
			}
			destination.Append(singleLine.ToString());

			return destination.ToString();
		}


		/// <summary>
		/// Convert.ToChar(string) needs a one-character string; the result is its UTF-16 code unit.
		/// </summary>
		private static int CharValue(string aChar)
		{
			char c = Convert.ToChar(aChar);
			int val = Convert.ToInt32(c);
			return val;
		}
	}
}
