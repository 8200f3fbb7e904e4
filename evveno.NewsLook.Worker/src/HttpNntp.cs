/*
 * Talks to a news server through a NewsLookNews client aimed at the server's ServerUrl, passing
 * the licence from Bootstrap on every call. Each method creates a client, makes its calls and
 * disposes the client in finally. Replies are read as NNTP text. GroupList parses LIST lines.
 * CollectLastXMessages uses the GROUP figures to fetch newer articles and then advances
 * LastMessageSequence. Post accepts only a 240 reply.
 */
using System;
using evveno.NewsLook.Worker.NewsLookGroups;
using System.Collections;

namespace evveno.NewsLook.Worker
{
	public class HttpNntp
	{
		public HttpNntp()
		{
			
		}
		/// <summary>
		/// Call failures never throw: the exception message comes back as the returned string.
		/// </summary>
		public string TestConnection(NNTPServer server)
		{
			NewsLookNews nln = new NewsLookNews();
			nln.Url = server.ServerUrl;
			string retVal = "";
			try
			{
				retVal = nln.TestConnection(Bootstrap.NewsLookSystem().Licence);
			}
			catch(Exception exc)
			{
				retVal = "Error making connection: " + exc.Message;
			}
			finally
			{
				nln.Dispose();
			}
			return retVal;
		}
		
		public SortedList GroupList(NNTPServer server)
		{
			NewsLookNews nln = new NewsLookNews();
			nln.Url = server.ServerUrl;
			string reply = "";
			try
			{
				reply = nln.List(Bootstrap.NewsLookSystem().Licence);
			}
			finally
			{
				nln.Dispose();
			}

			SortedList groupList = new SortedList();

			string replyText = reply.Replace("\r", "");
			string[] groups = replyText.Split('\n');
			// Skips the status line and the last two split elements. For "215 x\na 3 1 y\n.\n" the
			// split gives 4 elements, upper bound 3, so only index 1 is read.
			for(int i  = 1; i < groups.GetUpperBound(0) - 1; i++)
			{
				string currentString = groups[i];
				string[] props = currentString.Split(' ');
				NewsGroup group = new NewsGroup();
				group.Name = props[0];
				// Missing or non-numeric fields keep their defaults instead of failing the list; a
				// repeated group name makes SortedList.Add throw.
				try{group.Last = Convert.ToInt64(props[1]);}catch{}
				try{group.First = Convert.ToInt64(props[2]);}catch{}
				try{group.Flag = props[3] == "y";}catch{}
				groupList.Add(group.Name, group);
			}
			return groupList;
		}
		public Hashtable CollectLastXMessages(NNTPServer server, NewsGroup group, int maxMessages)
		{
			Hashtable list = new Hashtable();
			NewsLookNews news = new NewsLookNews();
			news.Url = server.ServerUrl;
			try
			{
			
				string reply = news.Group(Bootstrap.NewsLookSystem().Licence, group.Name);
			
				Logger.Log("HttpNntp from " + group.Name,"Local last " + group.LastMessageSequence.ToString() + " group: " + reply, LoggerType.CollectionStartAndStop);
				string[] groupfigs = reply.Split(' ');
				if(groupfigs[0] != "211")
				{
					Logger.Log("group " + group.Name + " returned " + reply ,  LoggerType.Exceptions);					
					throw new InvalidOperationException("group " + group.Name + " returned " + reply);
				}
				// Example: local last 100, GROUP reply first 50 and last 130, maxMessages 20. The
				// start moves to 101, leaving 30, so the cap gives 111..130; maxMessages 0 means
				// no cap.
				long firstMessage = Convert.ToInt64(groupfigs[2]);
				if(firstMessage <= group.LastMessageSequence)
					firstMessage = group.LastMessageSequence + 1;
				long lastMessage = Convert.ToInt64(groupfigs[3]);
				long difference = lastMessage - firstMessage + 1;								
				if( difference > maxMessages && maxMessages != 0)
					firstMessage = lastMessage - maxMessages + 1;

				for(long msg = firstMessage; msg <= lastMessage; msg++)
				{
					string article = news.Article(Bootstrap.NewsLookSystem().Licence, group.Name, msg);
					if(article.IndexOf("220") == 0)
					{
									
						// Line ends become CRLF so that the trailing "\r\n.\r\n" terminator can be
						// matched and cut off.
						article = article.Replace("\n", "\r\n");
						if(article.Length > 5)
						{
							string lastfive = article.Substring(article.Length - 5);
							if(lastfive == "\r\n.\r\n")
								article = article.Substring(0, article.Length - 5);
						}
						NewsMessage nm = new NewsMessage(article, server, group);
						nm.ServerId = msg;
						// Articles with no Message-ID, or one already collected, are dropped.
						if(nm.MessageId != null && nm.MessageId != "" && !list.Contains(nm.MessageId))
							list.Add(nm.MessageId, nm);
					}
				
				}
				// Reached only when every fetch succeeded; an exception leaves the stored sequence
				// unchanged.
				group.LastMessageSequence = lastMessage;
			}
			finally
			{
				news.Dispose();
			}			
			return list;
		}
        public string Post(NNTPServer server, NewsMessage message)
        {
			NewsLookNews nln = new NewsLookNews();
            nln.Url = server.ServerUrl;
            // Appends the single-dot line that ends an NNTP post.
            string completeText = message.CompleteText + "\r\n" + "." + "\r\n";
            string result = "";
            try
            {
                result = nln.Post(Bootstrap.NewsLookSystem().Licence, completeText);
            }
            finally
            {
                nln.Dispose();
            }
            if (result.IndexOf("240") == 0)
                return result;
            else
            {
                Logger.Log("HttpNntp Post returned " + result, LoggerType.Exceptions);
                throw new Exception("Posting returned " + result);
            }
            
        }

	}
}
