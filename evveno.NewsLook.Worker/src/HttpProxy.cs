/*
 * Runs the same test, list and collect operations as HttpNntp, but through the ExternalNews relay
 * service at a fixed URL, naming the target server's ServerUrl and Port on each call. The
 * constructor packs the licence, user name and password into authdata, which goes as the first
 * argument of every relay call. Each relay client uses the system default proxy, and default
 * credentials for both the relay and the proxy. Post bypasses the relay and calls NewsLookNews at
 * server.ServerUrl, as HttpNntp.Post does.
 */
using System;
using System.Security.Cryptography;
using evveno.NewsLook.Worker.ExternalServer;
using System.Net;
using evveno.NewsLook.Worker.NewsLookGroups;
using System.Text;
using System.Collections;

namespace evveno.NewsLook.Worker
{
	public class HttpProxy
	{
		public HttpProxy(NNTPServer server)
		{
			// Each part is prefixed by its length as at least two digits, so licence "ABCDE"
			// becomes "05ABCDE" and a length of 100 gives three digits. An empty user name or
			// password is left out, and the result is UTF-8 encoded, then Base64.
			string key = Bootstrap.NewsLookSystem().Licence.Length.ToString("00") + Bootstrap.NewsLookSystem().Licence;
			if(server.UserName != "")
				key += server.UserName.Length.ToString("00") + server.UserName;
			if(server.PassWord != "")
				key += server.PassWord.Length.ToString("00") + server.PassWord;
			byte[] crypt = System.Text.Encoding.UTF8.GetBytes(key);
			authdata = Convert.ToBase64String(crypt);
		}
		private string authdata;
		private string url = "https://relay.example/NewsLook/External/ExternalNews.asmx";
		/// <summary>
		/// There is no try block or Dispose here, so relay exceptions reach the caller.
		/// </summary>
		public string TestConnection(NNTPServer server)
		{			
			ExternalNews nln = new ExternalNews();
			nln.Url = url;
			// GetDefaultProxy reads the system proxy settings; the same default credentials go to
			// the relay and to the proxy.
			nln.Proxy = WebProxy.GetDefaultProxy();
			nln.Credentials = CredentialCache.DefaultCredentials;
			nln.Proxy.Credentials = CredentialCache.DefaultCredentials;
			
			string ret= nln.TestConnection(authdata, server.ServerUrl, server.Port);

			return ret;
		}
		public SortedList GroupList(NNTPServer server)
		{
			ExternalNews nln = new ExternalNews();
			nln.Url = url;
			nln.Proxy = WebProxy.GetDefaultProxy();
			nln.Credentials = CredentialCache.DefaultCredentials;
			nln.Proxy.Credentials = CredentialCache.DefaultCredentials;

			string reply = "";
			try
			{
				reply = nln.List(authdata, server.ServerUrl, server.Port);
			}
			finally
			{
				nln.Dispose();
			}
			
			SortedList groupList = new SortedList();

			string replyText = reply.Replace("\r", "");
			string[] groups = replyText.Split('\n');
			// Uses the same line window as HttpNntp.GroupList, skipping the status line and the
			// last two elements, but the fields here are tab-separated.
			for(int i  = 1; i < groups.GetUpperBound(0) - 1; i++)
			{
				string currentString = groups[i];
				string[] props = currentString.Split('\t');
				NewsGroup group = new NewsGroup();
				group.Name = props[0];
				try{group.Last = Convert.ToInt64(props[1]);}catch{}
				try{group.First = Convert.ToInt64(props[2]);}catch{}
				try{group.Flag = props[3] == "y";}catch{}
				groupList.Add(group.Name, group);
			}
			return groupList;
		}
		public Hashtable CollectLastXMessages(NNTPServer server, NewsGroup group, int maxMessages)
		{
			ExternalNews nln = new ExternalNews();
			nln.Url = url;
			nln.Proxy = WebProxy.GetDefaultProxy();
			nln.Credentials = CredentialCache.DefaultCredentials;
			nln.Proxy.Credentials = CredentialCache.DefaultCredentials;

			Hashtable list = new Hashtable();

			try
			{			
				/*
				 * the complication for doing it this way is there would have to be a mechanism for selecting
				 * the newsgroup , if you dont select the newsgroup its an error. If you create a limit which
				 * conflicts with services elsewhere
				 */		
				string reply = nln.Group(authdata, server.ServerUrl,server.Port, group.Name);
			
				Logger.Log("HttpNntp from " + group.Name,"Local last " + group.LastMessageSequence.ToString() + " group: " + reply, LoggerType.CollectionStartAndStop);
				string[] groupfigs = reply.Split(' ');
				if(groupfigs[0] != "211")
				{
					Logger.Log("group " + group.Name + " returned " + reply ,  LoggerType.Exceptions);					
					throw new InvalidOperationException("group " + group.Name + " returned " + reply);
				}
				// Same start and cap rule as HttpNntp: begin after LastMessageSequence and keep
				// only the newest maxMessages when maxMessages is non-zero.
				long firstMessage = Convert.ToInt64(groupfigs[2]);
				if(firstMessage <= group.LastMessageSequence)
					firstMessage = group.LastMessageSequence + 1;
				long lastMessage = Convert.ToInt64(groupfigs[3]);
				long difference = lastMessage - firstMessage + 1;								
				if( difference > maxMessages && maxMessages != 0)
					firstMessage = lastMessage - maxMessages + 1;

				for(long msg = firstMessage; msg <= lastMessage; msg++)
				{
					Logger.Log("getting msg " + msg.ToString() , LoggerType.DebugFocus); 
					byte[] articleBytes = nln.Article(authdata, server.ServerUrl, server.Port, group.Name, (int)msg);
					
					// A null reply skips that number without logging an error.
					if(articleBytes != null)
					{
						Logger.Log("getting msg " + msg.ToString() + " bytes " + articleBytes.Length.ToString(), LoggerType.DebugFocus);
						string article = System.Text.Encoding.UTF8.GetString(articleBytes);
						// Trims NUL padding and spaces at both ends. No CRLF conversion happens
						// here, so the terminator is cut only when the relay already sends CRLF.
						article = article.Trim('\0', ' ');
						try
						{
							if(article.IndexOf("220") == 0)
							{
								if(article.Length > 5)
								{
									string lastfive = article.Substring(article.Length - 5);
									if(lastfive == "\r\n.\r\n")
										article = article.Substring(0, article.Length - 5);
								}
								NewsMessage nm = new NewsMessage(article, server, group);
								if(nm.MessageId != null && nm.MessageId != "" && !list.Contains(nm.MessageId))
									list.Add(nm.MessageId, nm);
							}
						}
						catch(Exception exc)
						{
							Logger.Log("getting msg " + msg.ToString(), exc, LoggerType.Exceptions);
						}
					}				
				}				
				// Advances to the group's last number even if some articles were null or failed to
				// parse, so the next call starts after them.
				group.LastMessageSequence = lastMessage;
			}
			finally
			{
				nln.Dispose();
			}
			return list;
		}
		public string Post(NNTPServer server, NewsMessage message)
		{
			NewsLookNews nln = new NewsLookNews();
            nln.Url = server.ServerUrl;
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
