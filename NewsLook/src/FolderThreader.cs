/*
 * Turns a batch of new newsgroup messages into saved MAPI items in the group's folder, keeping
 * reply threads together. ThreadFolder merges the batch into a shared store of nodes keyed by
 * message id and links each new node to its nearest known ancestor. It then posts from every root
 * and from every node whose parent was posted earlier. PostNodes walks each reply tree parent
 * first, because Post builds a reply's conversation index and topic from its already posted
 * parent. Post applies kill-file rules, writes the item's properties and attachments, and marks
 * the stored node as posted so later batches can attach replies to it.
 */
using System;
using System.Collections;
using System.Threading;
using evveno.NewsLook.Worker;

namespace NewsLook
{
    /// <summary>
    /// Threads new messages of a group and posts them into its folder.
    /// </summary>
    internal class FolderThreader
    {
        /// <summary>
        /// Server name used for the kill-file lookups in Post.
        /// </summary>
        private string
            serverName;
        private evveno.NewsLook.Worker.NewsGroup
            group;
        private evveno.NewsLook.Worker.NNTPServer
            server;
        /// <summary>
        /// Caller-owned store of every node known for the group, keyed by message id. ThreadFolder
        /// adds new nodes to it and Post marks entries as posted, so it carries threading state
        /// from one batch to the next.
        /// </summary>
        private Hashtable
            allMessageNodes;
        /// <summary>
        /// Message class written to each item; set by ThreadFolder before any Post call.
        /// </summary>
        private string
            formName;

        internal FolderThreader(
            string serverName,
            evveno.NewsLook.Worker.NewsGroup group)
        {
            this.serverName
                = serverName;
            this.server
                = evveno.NewsLook.Worker.Bootstrap.Server(serverName);
            this.group
                = group;
        }

        /// <summary>
        /// Expects newMessages to map message ids to ThreadNode values. Threading and posting
        /// happen in one pass, and a failure on one message is logged and skipped. Only
        /// ThreadInterruptedException ends the run early.
        /// </summary>
        public void ThreadFolder(
            System.Collections.Hashtable newMessages,
            string formName,
            System.Collections.Hashtable groupStore)
        {
            Logger.Log(
                "ThreadFolder processing", group.Name, LoggerType.DebugFocus);
            this.formName = formName;
            this.allMessageNodes
                = groupStore;

            // Adds each new node unless its id is already stored, so an earlier stored node,
            // possibly already posted, wins over the new copy; values that are not ThreadNodes are
            // skipped.
            foreach (string messageId in newMessages.Keys)
                if (!allMessageNodes.Contains(messageId))
                {
                    ThreadNode node = newMessages[messageId] as ThreadNode;
                    if (node != null)
                        allMessageNodes.Add(messageId, node);
                }
            
            // Each Sleep(10) briefly yields and is a point where an interrupt of this thread
            // raises ThreadInterruptedException, which the catch blocks rethrow so the whole run
            // stops.
            Thread.Sleep(10);
            ArrayList top
                = new ArrayList();

            // For each new message, find out who it is a reply to, and create
            // a structure with that information that can be read later on.
            //
            Logger.Log("ThreadFolder", "Threading", LoggerType.DebugFocus);
            foreach (ThreadNode node in newMessages.Values)
            {
                try
                {
                    // Nodes already posted keep their existing links; only new ones are given a
                    // parent and added to its replies list.
                    if (!node.isExisting)
                    {
                        // The store now holds this batch too, so the parent may be another new
                        // message, which then posts this one as part of its own tree.
                        ThreadNode inReplyTo = FindParent(node);

                        if (inReplyTo != null)
                        {
                            // Created only on the first reply, so readers such as PostNodes must
                            // allow for null.
                            if (inReplyTo.replies == null)
                                inReplyTo.replies = new ArrayList();
                            inReplyTo.replies.Add(node);
                            node.inReplyTo = inReplyTo;
                        }

                        Thread.Sleep(10);
                    }
                    Thread.Sleep(10);
                }
                catch (ThreadInterruptedException)
                {
                    // Interrupts are passed up to stop the run. Any other exception only skips
                    // linking this node, which then has no parent and is treated as a root below.
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Log("ThreadFolder getting parents ", ex, LoggerType.Exceptions);
                }
            }

            // Roots are nodes with no known parent and nodes whose parent was posted earlier. A
            // node whose parent is also new is left out here and reached through that parent's
            // replies, so no node is posted twice.
            foreach (ThreadNode node in newMessages.Values)
                if (node.inReplyTo == null)
                    top.Add(node);
                else
                    if (node.inReplyTo.isExisting)
                    top.Add(node);
            Thread.Sleep(10);

            Logger.Log("ThreadFolder " + group.Name, 
                top.Count.ToString() + " at top", LoggerType.DebugFocus);
            // Counts the nodes PostNodes handed to Post, including any that Post dropped by
            // kill-file action or failed to save.
            int posted = 0;
            foreach (ThreadNode node in top)
            {
                Logger.Log("ThreadFolder", "Posting thread " + node.ConversationTopic, LoggerType.DebugFocus);
                posted += PostNodes(node);
                Thread.Sleep(10);
            }
            Logger.Log(
                "NewsThread",
                newMessages.Count.ToString()
                    + " found, posted " + posted.ToString(),
                LoggerType.DebugFocus);
        }

        /// <summary>
        /// Depth-first, parent before replies: posts the node unless it is already posted, then
        /// copies its topic to each reply and recurses. It returns how many nodes were handed to
        /// Post. Example: a new root with two new replies, one of which has a new reply of its own,
        /// returns 4.
        /// </summary>
        private int PostNodes(ThreadNode node)
        {
			int posted
				= 0;
            if (!node.isExisting)
            {
                Post(node);
				posted
					= 1;
            }
            if (node.replies != null)
            {
                foreach (ThreadNode subNode in node.replies)
                {
                    // Post has already set this node's topic, so the reply starts from it; Post
                    // may replace it with the topic it works out for the reply.
                    subNode.ConversationTopic = node.ConversationTopic;
                    posted += PostNodes(subNode);
                }
            }
			return posted;
        }

        /// <summary>
        /// Writes one message as an item in the group folder unless a kill-file rule says not to
        /// save it. Any failure is logged with the last status step and swallowed, leaving the node
        /// unposted; only ThreadInterruptedException escapes.
        /// </summary>
        private void Post(ThreadNode node)
        {
        	evveno.NewsLook.Worker.NewsMessage msg
        		= node.message;

            Thread.Sleep(10);

            // Kill-file rules are tried by sender, then conversation title, then referenced
            // messages, and the first action other than TreatAsNormal is used. Each assignment
            // happens only after its call returns, and the chain stops at the first non-normal
            // result, so a lookup exception leaves the action at TreatAsNormal.
            evveno.NewsLook.Worker.KillAction actionFrom 
				= KillAction.TreatAsNormal;
			try
			{
				actionFrom
					= evveno.NewsLook.Worker.NLEntry.KillFile.ActionFor(
					msg.From,
					serverName,
					group.Name);
				if (actionFrom == KillAction.TreatAsNormal)
				{
					actionFrom
						= evveno.NewsLook.Worker.NLEntry.KillFile.ActionFor(
						KillType.Conversation,
						node.message.ConversationTitle,
						serverName,
						group.Name);
					if (actionFrom == KillAction.TreatAsNormal)
						actionFrom
							= evveno.NewsLook.Worker.NLEntry.KillFile.ActionFor(
							KillType.RepliesToMessage,
							node.message.References,
							serverName,
							group.Name);
				}
			}
			catch
			{
			}

            Logger.Log(
                "NewsThread Post posting " + node.messageId,
                "Action: " + actionFrom.ToString(),
                LoggerType.DebugFocus);

            // DoNotSave drops the message: nothing is written and the node stays unposted.
            if (actionFrom != KillAction.DoNotSave)
            {
                Thread.Sleep(10);

				// Find poster details
				//
				string fromLine 
					= node.message.From;
				// A missing From line is treated as the text unknown, so the parsing below always
				// has a string.
				if (fromLine == null)
					fromLine
						= "unknown";
				string 
					posterName 
						= fromLine,
					eMailAddress
						= fromLine;
				// Example: Display <addr> gives the name Display and the address addr. A '<' at
				// index 0 does not count, so a line like <addr> falls through to the parenthesis
				// form. If there is no '(' either, name and address both stay the whole From line.
				int delimiter
					= fromLine.LastIndexOf("<");
				int end;
				if (delimiter > 0)
				{
					posterName 
						= fromLine.Substring(
						0, delimiter).Trim();
					eMailAddress
						= fromLine.Substring(
						delimiter + 1).Trim();
					end
						= eMailAddress.IndexOf(">");
					if (end > 0)
						eMailAddress
							= eMailAddress.Substring(
							0, end);
				}
				else
				{
					// Example: addr (Display) gives the address addr and the name Display; the
					// name is cut at the first ')' after the '('.
					delimiter
						= fromLine.IndexOf("(");
					if (delimiter > 0)
					{
						eMailAddress
							= fromLine.Substring(
							0, delimiter).Trim();
						posterName
							= fromLine.Substring(
							delimiter + 1).Trim();
						end
							= posterName.IndexOf(")");
						if (end > 0)
							posterName
								= posterName.Substring(
								0, end);
					}

				}
				// The delivery time is the local time of posting into the folder, unless the
				// system setting asks for the sender's date instead.
				System.DateTime
					recTime
						= System.DateTime.Now;

				if (Bootstrap.NewsLookSystem().UseSentForDelivered)
					recTime
						= node.message.DatePosted;
                // Names the step in progress, so the catch blocks can log which property was being
                // set when a message failed.
                string status = "Create";
                try
                {
                    // The wrapper is disposed in the finally block below, whether or not Save is
                    // reached.
                    MAPIWrapper itemWrap
                        = new MAPIWrapper(group.FolderName, true);

                    MAPI33.Tags
                        propTag;

                    try
                    {
                        try // set properties
                        {
                            status
                                = "Set First";
                            itemWrap.SetField(
                                MAPI33.Tags.PR_MESSAGE_CLASS,
                                formName);

                            status
                                = "Subject";
                            propTag
                                = MAPI33.Tags.PR_SUBJECT;
                            itemWrap.SetField(
                                propTag,
                                msg.Subject);

                            // Handles headers, etc, properly.
                            //
                            status
                                = "htmlSection";
                            MimeSection
                                htmlSection
                                    = null;
                            // An HTML part anywhere in the MIME tree takes precedence; without
                            // one, the plain text is stored as the body.
                            if (msg.MimeSection != null)
                                htmlSection
                                    = HtmlSection(msg.MimeSection);
                            if (htmlSection != null)
                            {
                                // Keeps only the text between <body> and the last </body>, matched
                                // regardless of case; 6 is the length of <body>. Example:
                                // <html><body>Hi</body></html> gives startBody 6 and endBody 14,
                                // so Substring(12, 2) yields Hi. With no closing tag after the
                                // opening one, everything after <body> is kept; with no <body>,
                                // the whole section is kept.
                                int startBody
                                    = htmlSection.SectionText.ToLower().IndexOf("<body>");
                                int endBody
                                    = htmlSection.SectionText.ToLower().LastIndexOf("</body>");

                                string trimmedBody
                                    = htmlSection.SectionText;
                                if (startBody >= 0)
                                {
                                    if (endBody > startBody)
                                        trimmedBody
                                            = htmlSection.SectionText.Substring(
                                            startBody + 6,
                                            endBody - startBody - 6);
                                    else
                                        trimmedBody
                                            = htmlSection.SectionText.Substring(
                                            startBody + 6);
                                }

                                status
                                    = "set Html";
                                itemWrap.SetField(
                                    MAPI33.Tags.PR_BODY_HTML,
                                    trimmedBody);
                            }
                            else
                            {
                                status
                                    = "Set Text";
                                itemWrap.SetField(
                                    MAPI33.Tags.PR_BODY,
                                    msg.Text);
                            }

                            // The sender and sent-representing properties both get the parsed name
                            // and address, with address type SMTP.
                            propTag
                                = MAPI33.Tags.PR_SENDER_NAME;
                            status
                                = "PosterName";
                            itemWrap.SetField(
                                propTag,
                                posterName);

                            propTag
                                = MAPI33.Tags.PR_SENDER_EMAIL_ADDRESS;
                            status
                                = "Email";
                            itemWrap.SetField(
                                propTag,
                                eMailAddress);

                            propTag
                                = MAPI33.Tags.PR_SENDER_ADDRTYPE;
                            status
                                = "Email2";
                            itemWrap.SetField(
                                propTag,
                                "SMTP");

                            status
                                = "EMail3";
                            itemWrap.SetField(
                                MAPI33.Tags.PR_SENT_REPRESENTING_NAME,
                                posterName);

                            propTag
                                = MAPI33.Tags.PR_SENT_REPRESENTING_EMAIL_ADDRESS;
                            status
                                = "EMail4";
                            itemWrap.SetField(
                                propTag,
                                eMailAddress);

                            propTag
                                = MAPI33.Tags.PR_SENT_REPRESENTING_ADDRTYPE;
                            status
                                = "EMail5";
                            itemWrap.SetField(
                                propTag,
                                "SMTP");

                            status
                                = "SubmitTime";
                            itemWrap.SetField(
                                MAPI33.Tags.PR_CLIENT_SUBMIT_TIME,
                                msg.DatePosted);

                            status
                                = "DeliveryTime";
                            itemWrap.SetField(
                                MAPI33.Tags.PR_MESSAGE_DELIVERY_TIME,
                                recTime);

                            status
                                = "Topic";
                            // The topic defaults to this message's own conversation title.
                            string 
                                topic 
                                    = msg.ConversationTitle;
                            try
                            {
                                // Unless subject changes start new threads, the topic comes from
                                // the furthest ancestor reached through an unbroken chain of
                                // parents with a non-empty topic. Example: root A is posted with
                                // topic X, reply B then gets X, and reply C under B walks B then A
                                // and also gets X, even if C's own title differs.
                                if (!Bootstrap.NewsLookSystem().NewThreadOnSubjectChange)
                                {
                                    ThreadNode
                                        parent
                                            = node.inReplyTo;
                                    while (parent != null
                                        && parent.ConversationTopic != ""
                                        && parent.ConversationTopic != null)
                                    {
                                        topic
                                            = parent.ConversationTopic;
                                        parent
                                            = parent.inReplyTo;
                                    }
                                }
                            }
                            catch
                            {
                            }

                            // Stored back on the node so that replies posted after it can inherit
                            // it through the walk above.
                            node.ConversationTopic
                                = topic;

                            propTag
                                = MAPI33.Tags.PR_CONVERSATION_TOPIC;
                            itemWrap.SetField(
                                propTag,
                                topic);

                            status
                                = "NormSubject";
                            propTag
                                = MAPI33.Tags.PR_NORMALIZED_SUBJECT;
                            // The normalized subject stays this message's own title even when the
                            // topic was inherited.
                            itemWrap.SetField(
                                propTag,
                                msg.ConversationTitle);

                            // Killfile attributes, Colours, Flags, etc
                            //
                            status
                                = "KillAction";
                            // Importance uses 0, 1 and 2 for low, medium and high. Flags and
                            // colour stay 0 unless a kill-file action sets them. DoNotSave never
                            // reaches this point.
                            int 
                                fontColour = 0,
                                messageFlags = 0,
                                importance = 1;    // Medium by default

                            switch(actionFrom)
                            {
                                case KillAction.SetImportanceLow:
                                    importance
                                        = 0; // Low
                                    break;
                                case KillAction.SetImportanceHigh:
                                    importance
                                        = 2; // High
                                    break;
                                case KillAction.MarkAsRead:
                                    messageFlags
                                        = 1; // Read
                                    break;
                                case KillAction.FlagOrange:
                                    fontColour
                                        = 6; // Rose
                                    break;
                                case KillAction.FlagPurple:
                                    fontColour
                                        = 5; // Purple
                                    break;
                                case KillAction.FlagBlue:
                                    fontColour
                                        = 4; // Blue
                                    break;
                                case KillAction.FlagGreen:
                                    fontColour
                                        = 3; // Green
                                    break;
                                case KillAction.FlagYellow:
                                    fontColour
                                        = 2; // Yellow
                                    break;
                                case KillAction.FlagRed:
                                    fontColour
                                        = 1; // Red
                                    break;
                                default:
                                    break;
                            }

                            // The colour is written only for a flag action, under a raw numeric
                            // property tag rather than a named MAPI33 tag.
                            if (fontColour != 0)
                            {
                                status
                                    = "Set Colour";
                                itemWrap.SetField(
                                    278200323u,
                                    fontColour);
                            }

                            // For some reason the field doesn't get reset when I create a new message.
                            // So we do first and everytime, unless set something
                            status
                                = "MessageFlags";
                            itemWrap.SetField(
                                MAPI33.Tags.PR_MESSAGE_FLAGS,
                                messageFlags);

                            status
                                = "Importance";
                            itemWrap.SetField(
                                MAPI33.Tags.PR_IMPORTANCE,
                                importance);

                            // Additional Nntp Headers
                            status
                                = "AddedHeaders";
                            // Named properties keep the raw NNTP data, such as extra headers,
                            // newsgroups, full header, poster and follow-ups, alongside the item.
                            itemWrap.SetNamedProperty(
                                "AddedHeaders",
                                msg.AdditionalHeaders);

                            // Newsgroups
                            status
                                = "Newsgroups";
                            itemWrap.SetNamedProperty(
                                "Newsgroups",
                                msg.Newsgroups);

                            // Posters same date, not format adjusted.
                            status
                                = "PostersDate";
                            // The format pattern is fixed, but the month abbreviation comes from
                            // the current culture.
                            itemWrap.SetNamedProperty(
                                "PostersDate",
                                msg.DatePosted.ToString("dd MMM yyyy HH:mm:ss"));

                            status
                                = "Headers";
                            itemWrap.SetNamedProperty(
                                "Headers",
                                msg.Header);

                            status
                                = "ReferenceId";
                            itemWrap.SetNamedProperty(
                                "ReferenceId",
                                msg.MessageId);

                            status
                                = "Poster (NH)";
                            itemWrap.SetNamedProperty(
                                "Poster",
                                msg.From);

                            status
                                = "MessageText";
                            itemWrap.SetNamedProperty(
                                "MessageText",
                                msg.Text);

                            status
                                = "Followups";
                            itemWrap.SetNamedProperty(
                                "Followups",
                                msg.FollowUps);
                        }
                        catch (Exception ex2)
                        {
                            // Property failures are logged with their step and rethrown, so Save
                            // is skipped and the outer catch ends the message.
                            Logger.Log("MAPIWrapper: setting properties: " + status + " " + ex2.Message, ex2, LoggerType.Exceptions);
                            throw;
                        }

                        // Calculate the conversation index
                        try
                        {
                            status
                                = "Calc CI";
                            byte[] conversationIndex = null;
                            // A root, or a reply whose parent has no stored index, gets a fresh
                            // index: the 32 hex digits of a new GUID encoded as UTF-7, which gives
                            // 32 bytes for these ASCII characters.
                            if (node.inReplyTo == null || node.inReplyTo.conversationIndex == null)
                            {
                                status
                                    = "New CI";
                                conversationIndex
                                    = System.Text.Encoding.UTF7.GetBytes(
                                    System.Guid.NewGuid().ToString().Replace("-", ""));
                            }
                            else
                            {
                                status
                                    = "ReplyToCI";
                                byte[]
                                    parentCI
                                        = node.inReplyTo.conversationIndex;
                                // A reply copies its parent's bytes and appends 8 more, each the
                                // value of one decimal digit of the current time. Example: if
                                // Now.ToOADate() prints as 12345.678901234, removing the dot
                                // leaves 14 digits. The last 8 are 78901234, so the appended bytes
                                // are 7, 8, 9, 0, 1, 2, 3, 4.
                                conversationIndex
                                    = new byte[parentCI.Length + 8];
                                int j;
                                for (j = 0; j < parentCI.Length; j++)
                                    conversationIndex[j]
                                        = parentCI[j];

                                string timeString
                                    = System.DateTime.Now.ToOADate().ToString().Replace(".", "");
                                if (timeString.Length > 8)
                                    timeString
                                        = timeString.Substring(
                                        timeString.Length - 8, 8);
                                for (j = parentCI.Length; j < conversationIndex.Length; j++)
                                    conversationIndex[j]
                                        = System.Convert.ToByte(timeString.Substring(
                                        j - parentCI.Length, 1), 10);

                            }
                            if (conversationIndex != null)
                            {
                                status
                                    = "Set CI";
                                itemWrap.SetField(
                                    MAPI33.Tags.PR_CONVERSATION_INDEX,
                                    conversationIndex);
                                // Kept on the node so that replies posted later in this tree
                                // extend it.
                                node.conversationIndex = conversationIndex;
                            }
                        }
                        catch (Exception ex2)
                        {
                            Logger.Log("MAPIWrapper: setting ConversationIndex: " + status + " " + ex2.Message, ex2, LoggerType.Exceptions);
                            throw;
                        }


                        // Attachements
                        try
                        {
                            // Attachments and content types are parallel ';'-separated lists
                            // matched by position, and empty file entries are skipped. Any
                            // exception here is logged, and the item is still saved with the
                            // attachments added so far.
                            string[]
                                attachments
                                    = msg.Attachments.Split(new char[] { ';' }),
                                conType
                                    = msg.ContentTypes.Split(new char[] { ';' });
                            int item;
                            string
                                file,
                                conTypeString;
                            for (item = 0; item < attachments.Length; item++)
                            {
                                file
                                    = attachments[item];
                                conTypeString
                                    = conType[item];
                                if (file != "")
                                    itemWrap.AddAttachment(
                                        file,
                                        conTypeString);
                            }
                        }
                        catch (Exception ex2)
                        {
                            Logger.Log("MAPIWrapper: (Continuing) Attachments " + ex2.Message, ex2, LoggerType.Exceptions);
                        }

                        // Reached only when all properties and the conversation index were set.
                        itemWrap.Save();
                    }
                    finally
                    {
                        try
                        {
                            // Dispose errors are logged rather than thrown, so an exception here
                            // cannot replace one already propagating or fail a message that was
                            // saved.
                            itemWrap.Dispose();
                        }
                        catch (Exception ex3)
                        {
                            Logger.Log("MAPIWrapper: Dispose: " + ex3.Message, ex3, LoggerType.Exceptions);
                        }
                    }

                    // Reached only after a successful save. The group's highest server sequence
                    // number is raised to this message's if it is larger. The stored node for this
                    // id is then marked posted with its message dropped, so FindParent in later
                    // batches can still link replies to it.
                    status
                        = "Setting CI back into ThreadNode, max(SequenceNo)";

                    // Store the highest sequence number seen
                    if (node.message.ServerId > group.LastMessageSequence)
                        group.LastMessageSequence
                            = node.message.ServerId;

                    // Mark the stored node as posted, so threads this message
                    // is a part of can find it later.
                    //
                    if (allMessageNodes.Contains(node.messageId))
                    {
                        // This may be this very node or an earlier copy kept in the store; either
                        // way only the stored entry is marked.
                        ThreadNode 
                            storedNode
                                = allMessageNodes[
                                node.messageId] as ThreadNode;
                        if (storedNode != null)
                        {
                            storedNode.isExisting
                                = true;
                            storedNode.message
                                = null;
                        }
                    }
                }
                catch (ThreadInterruptedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Logging without a rethrow lets the remaining messages of the batch still be
                    // posted.
                    Logger.Log("Post: " + status + " " + ex.Message, LoggerType.Exceptions);
                }
            }
        }

        /// <summary>
        /// Scans the References list from its last entry back and returns the first id present in
        /// the store, so the nearest known ancestor wins. Example: references R1, R2, R3 with only
        /// R1 and R2 stored return R2. Returns null when the message or its references are null or
        /// no reference is stored.
        /// </summary>
        private ThreadNode FindParent(ThreadNode node)
        {
            // Find a replyId that has already been posted. This will be the "parent"
            // of this node.
            //
            if (node.message != null
                && node.message.References != null)
            {
                int count
                    = node.message.References.Length;
                for (int i = count - 1; i >= 0; i--)
                    if (allMessageNodes.Contains(node.message.References[i]))
                    {
                        ThreadNode
                            inReplyTo
                                = allMessageNodes[
                                node.message.References[i]] as ThreadNode;
                        return inReplyTo;
                    }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search of the MIME tree that returns the first section typed Html. It checks
        /// a section before its children, taken in order, and returns null when none is found.
        /// </summary>
        private MimeSection HtmlSection(MimeSection section)
        {
            if (section.MimeType == MimeSection.SectionType.Html)
                return section;
            else
            {
                MimeSection htmlSection;
                foreach (MimeSection subSection in section.MimeSections())
                {
                    htmlSection
                        = HtmlSection(subSection);
                    if (htmlSection != null)
                        return htmlSection;
                }
                return null;
            }
        }
	}

    /// <summary>
    /// For threading through this particular folder.
    /// </summary>
    class ThreadNode
    {
        /// <summary>
        /// Key of this node in the store; Post uses it to find and mark the stored entry.
        /// </summary>
        public string
            messageId;
        /// <summary>
        /// Set by Post after saving; a reply's index is built by extending this one.
        /// </summary>
        public byte[]
            conversationIndex;
        public string
            ConversationTopic;
        public NewsMessage
            message;
        public ThreadNode
            inReplyTo;
        /// <summary>
        /// Null until the first reply is linked.
        /// </summary>
        public ArrayList
            replies;
        /// <summary>
        /// True once the message has been saved. PostNodes skips posting such nodes but still walks
        /// their replies, and a new node whose parent has this set is posted as a root.
        /// </summary>
        public bool
            isExisting;

		public ThreadNode()
		{
		}

    }

}
