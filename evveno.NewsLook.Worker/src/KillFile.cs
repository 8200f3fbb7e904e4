/*
 * Decides how to treat a news message from its poster, conversation or references. Poster rules
 * live in posterActions, and conversation and reply rules in otherActions. Both are keyed by
 * lower-cased text plus server plus group, matching KilledPoster.SearchKey. Poster lookups fall
 * back from server-and-group to server-only to global rules, and from the full From text to its
 * name and address parts. Anything unmatched is TreatAsNormal.
 */
using System;
using System.Collections;
using System.Xml.Serialization;


namespace evveno.NewsLook.Worker
{
	public class KillFile
	{
		private Hashtable posterActions;
		private Hashtable otherActions;
		public KillFile()
		{
			posterActions = new Hashtable();
			otherActions = new Hashtable();
		}
		#region Properties
		/// <summary>
		/// Array view of posterActions in Hashtable order, not sorted; the setter throws if two
		/// entries share a SearchKey.
		/// </summary>
		public KilledPoster[] PosterActions
		{
			get
			{
				KilledPoster[] res = new KilledPoster[this.posterActions.Count];
				int count = 0;
				foreach(string key in this.posterActions.Keys)
				{
					res[count] = posterActions[key] as KilledPoster;
					count++;
				}
				return res;
			}
			set
			{
				posterActions = new Hashtable();
				foreach(KilledPoster poster in value)
					posterActions.Add(poster.SearchKey(), poster);
			}
		}

		public KilledPoster[] OtherActions
		{
			get
			{
				KilledPoster[] res = new KilledPoster[this.otherActions.Count];
				int count = 0;
				foreach(string key in this.otherActions.Keys)
				{
					res[count] = otherActions[key] as KilledPoster;
					count++;
				}
				return res;
			}
			set
			{
				otherActions = new Hashtable();
				foreach(KilledPoster poster in value)
					otherActions.Add(poster.SearchKey(), poster);
			}
		}
		/// <summary>
		/// Tries the whole string first. For "Name &lt;addr&gt;" it then tries the name and the
		/// address without its closing bracket, and does the same split on "(" for "addr (Name)".
		/// Every try goes through Poster, so the first hit at any scope wins.
		/// </summary>
		public KillAction ActionFor(string posterName, string serverName, string groupName)
		{	
			//try the plain version first....
			KilledPoster kp = this.Poster(posterName, serverName, groupName);
			if(kp == null)
			{
				/* it failed probably beacuse of the host part of the name.... */
				//try the name portion
				int pos = posterName.LastIndexOf("<");
				// For "A B <abc>", pos is 4: sname is "A B", and hname "abc>" loses its last
				// character to become "abc". pos > 0 leaves a string that starts with "<" unsplit.
				if(pos > 0)
				{
					string sname = posterName.Substring(0, pos).Trim();
					kp = this.Poster(sname, serverName, groupName);
					if(kp == null && posterName.Length > pos)
					{
						string hname = posterName.Substring(pos + 1).Trim();
						// The last character is stripped only when more than two remain, so very
						// short fragments are tried as they are.
						if(hname.Length > 2)
							hname = hname.Substring(0, hname.Length - 1);							
						kp = this.Poster(hname, serverName, groupName);
					}
				}
			}
			if(kp == null)
			{
				int pos = posterName.LastIndexOf("(");
				if(pos > 0)
				{
					string sname = posterName.Substring(0, pos).Trim();
					kp = this.Poster(sname, serverName, groupName);
					if(kp == null && posterName.Length > pos)
					{
						string hname = posterName.Substring(pos + 1).Trim();
						if(hname.Length > 2)
							hname = hname.Substring(0, hname.Length - 1);							
						kp = this.Poster(hname, serverName, groupName);
					}
				}
			}
			if(kp == null)
				return KillAction.TreatAsNormal;
			return kp.Action;
		}
		#endregion
		#region Private  functions
		/// <summary>
		/// Most specific first: poster+server+group, then poster+server, then poster alone, so
		/// rules stored with an empty server and group apply everywhere. A name wrapped in double
		/// quotes is retried without them through the same chain.
		/// </summary>
		private KilledPoster Poster(string posterName, string serverName, string groupName)
		{
			KilledPoster kpReturn = FindPoster(posterName + serverName + groupName);
			if(kpReturn == null)
			{
				kpReturn = FindPoster(posterName + serverName );
				if(kpReturn == null)
				{
					kpReturn = FindPoster(posterName );
					if(kpReturn == null && posterName.Length > 1 && posterName.Substring(0,1) == "\"" && posterName.Substring(posterName.Length - 1, 1) == "\"")
						kpReturn = Poster(posterName.Substring(1, posterName.Length - 2), serverName, groupName);

				}				
			}
			return kpReturn;
		}
		/// <summary>
		/// Lower-cases the key, so callers may pass mixed case.
		/// </summary>
		private KilledPoster FindPoster(string key)
		{
			KilledPoster poster = null;
			if(posterActions.Contains(key.ToLower()))
				poster = posterActions[key.ToLower()] as KilledPoster;
			return poster;
		}
		public void Remove(KilledPoster poster)
		{
			Remove(poster.PosterName, poster.ServerName, poster.GroupName);
		}
		/// <summary>
		/// Removes only the exact poster, server and group rule, found without regard to case and
		/// removed by its own SearchKey.
		/// </summary>
		public void Remove(string posterName, string serverName, string groupName)
		{
			KilledPoster poster = FindPoster(posterName + serverName + groupName);			
			if(poster != null)
				posterActions.Remove(poster.SearchKey());
		}
		public void Add(KilledPoster poster)
		{
			Add(poster.PosterName, poster.ServerName, poster.GroupName, poster.Action);
		}
		/// <summary>
		/// Updates the action of an existing rule in place, otherwise creates one; the stored names
		/// keep their original case.
		/// </summary>
		public void Add(string posterName, string serverName, string groupName, KillAction action)
		{
			KilledPoster killed = FindPoster(posterName.ToLower() + serverName.ToLower() + groupName.ToLower());
			if(killed == null)
			{
				killed = new KilledPoster();
				killed.PosterName = posterName;
				killed.ServerName = serverName;
				killed.GroupName = groupName;
				posterActions.Add(killed.SearchKey(), killed);
			}
			killed.Action = action;
		}
		public void AddConversation(string topic, string serverName, string groupName, KillAction action)
		{
			// The key is the lower-cased kill type, "::", topic, server and group. The stored
			// PosterName uses the same "Conversation::topic" form, so its SearchKey produces this
			// key.
			string search = KillType.Conversation.ToString().ToLower() + "::" + topic.ToLower() + serverName.ToLower() + groupName.ToLower();
			KilledPoster killed = null;
			if(otherActions.Contains(search))
				killed = otherActions[search] as KilledPoster;
			if(killed == null)
			{
				killed = new KilledPoster();
				killed.PosterName = KillType.Conversation.ToString() + "::" + topic;
				killed.ServerName = serverName;
				killed.GroupName = groupName;
				otherActions.Add(killed.SearchKey(), killed);
			}
			killed.Action = action;
		}	
		public void AddReplies(string messageId, string serverName, string groupName, KillAction action)
		{
			string search = KillType.RepliesToMessage.ToString().ToLower() + "::" + messageId.ToLower() + serverName.ToLower() + groupName.ToLower();
			KilledPoster killed = null;
			if(otherActions.Contains(search))
				killed = otherActions[search] as KilledPoster;
			if(killed == null)
			{
				killed = new KilledPoster();
				killed.PosterName = KillType.RepliesToMessage.ToString() + "::" + messageId;
				killed.ServerName = serverName;
				killed.GroupName = groupName;
				otherActions.Add(killed.SearchKey(), killed);
			}
			killed.Action = action;
		}	
		/// <summary>
		/// The first reference with a non-normal action decides; an empty array gives
		/// TreatAsNormal.
		/// </summary>
		public KillAction ActionFor(KillType killType, string[] references, string serverName, string groupName)
		{
			foreach(string reference in references)
			{
				KillAction ka = ActionFor(killType, reference, serverName, groupName);
				if(ka != KillAction.TreatAsNormal)
					return ka;
			}
			return KillAction.TreatAsNormal;
		}
		
		public KillAction ActionFor(KillType killType, string conversation, string serverName, string groupName)
		{
			if(conversation.ToLower().IndexOf("stop error") == 0 || conversation.ToLower().IndexOf("ibm ultrium") == 0 || conversation.ToLower().IndexOf("software comp") == 0  || conversation.ToLower().IndexOf("safety act") == 0)
				Console.WriteLine(conversation);		
			// Exact lookup only, without the server-only or global fallback that poster rules get.
			string search = killType.ToString().ToLower() + "::" + conversation.ToLower() + serverName.ToLower() + groupName.ToLower();
			
			KillAction ka = KillAction.TreatAsNormal;
			//if it is in the hashtable then with which key
			if(otherActions.Contains(search))
			{
				KilledPoster kp = otherActions[search] as KilledPoster;
				if(kp != null)
					ka = kp.Action;
			}
			return ka;
		}
		/// <summary>
		/// Matches all three parts exactly, ignoring case, with no fallback.
		/// </summary>
		public KilledPoster this[string poster, string server, string group]
		{
			get
			{
				if(posterActions.Contains(poster.ToLower() + server.ToLower() + group.ToLower()))
					return posterActions[poster.ToLower() + server.ToLower() + group.ToLower()] as KilledPoster;
				return null;
			}
		}
		#endregion

	}
}
