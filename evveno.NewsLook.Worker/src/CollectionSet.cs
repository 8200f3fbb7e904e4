/*
 * Sorts server-and-group members into named collection sets that carry timing settings, and keeps
 * those sets in a table keyed by lower-cased name. A member's identity is ServerName followed by
 * GroupName, from CollectMember.ToString, and the member list uses that string as its key
 * throughout. CollectionSetCollection.Check brings the sets into line with one server's groups. It
 * flags duplicate members and members whose server or group has gone, and drops them with
 * RemovePending. It then puts each of the server's unassigned groups into a "default" set, which
 * it creates when none exists.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace evveno.NewsLook.Worker
{
	public class CollectionSet 
	{
		private string name;
		private int interval;
		private bool collectTimed;
		private DateTime lastCollection;
		private SortedList members;
		public CollectionSet()   		 
		{
			members = new SortedList();
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
	
		public int Interval
		{
			get
			{
				return interval;
			}
			set
			{
				interval = value;
			}
		}
	
		public bool CollectTimed
		{
			get
			{
				return collectTimed;
			}
			set
			{
				collectTimed = value;
			}
		}
	
		public DateTime LastCollection
		{
			get
			{
				return lastCollection;
			}
			set
			{
				lastCollection = value;
			}
		}
	
		/// <summary>
		/// Duplicates are found by comparing both names, and a member already present is ignored
		/// without error.
		/// </summary>
		public void Add(CollectMember newMember)
		{
			bool isDuplicate = false;
			foreach(CollectMember cm in members.Values)
			{
				if(cm.ServerName == newMember.ServerName && cm.GroupName == newMember.GroupName)
				{
					isDuplicate = true;
					break;
				}
			}
			if(!isDuplicate)
				members.Add(newMember.ToString(), newMember);
		}

		public string List
		{
			get
			{
				string list = "Set: " + name + "\r\n";
				foreach(CollectMember cm in members.Values)				
					list += "\t\t" + cm.ToString() + "\r\n";				
				return list;
			}
		}

			
		public void Remove(CollectMember oldMember)
		{			
			if(members.Contains(oldMember.ToString()))
				members.Remove(oldMember.ToString());
		}
		[XmlIgnore]
		public SortedList Members
		{
			get 
			{
				return members;
			}
			set
			{
				members = value; 
			}
		}

		public CollectMember[] MemberList
		{
			get
			{
				CollectMember[] list = new CollectMember[this.Members.Count];
				int count = 0;
				foreach(CollectMember cm in this.Members.Values)
				{
					list[count] = cm;
					count++;
				}
				return list;
			}
			// Replaces the whole list; SortedList.Add throws ArgumentException if two members in
			// the array produce the same key.
			set
			{
				members = new SortedList();
				foreach(CollectMember cm in value)
					members.Add(cm.ToString(), cm);		
			}
		}

		
		/// <summary>
		/// Builds a new list without the members flagged ToRemove instead of removing while
		/// enumerating Values, which would invalidate the enumerator.
		/// </summary>
		public void RemovePending()
		{
			SortedList newList = new SortedList();
			foreach(CollectMember cm in this.Members.Values)
			{
				if(!cm.ToRemove)
					newList.Add(cm.ToString(), cm);
			}
			members = newList;
		}

		public override string ToString()
		{
			return this.Name;
		}
		
	}

	public class CollectMember
	{
		public string ServerName;
		public string GroupName;
		public bool ToRemove;
		[XmlIgnore]
		public Microsoft.Office.Interop.Outlook.MAPIFolder Folder;
		public override string ToString()
		{
			return ServerName + GroupName; 
		}
	

	}

	public class CollectionSetHolder
	{
		public CollectionSet SetHeld;

		public CollectionSetHolder()
		{
		
		}
	}

	public class CollectionSetCollection
	{
		/// <summary>
		/// Keys are lower-cased set names, so names that differ only in case collide; defaultgroup
		/// points at the set named "default".
		/// </summary>
		private Hashtable groups;
		private CollectionSet defaultgroup;
		public CollectionSetCollection()
		{
			groups = new Hashtable();
		}
		/// <summary>
		/// Keeps the first set stored under a given lower-cased name; a set named "default" in any
		/// case is recorded as the default.
		/// </summary>
		public void Add(CollectionSet group)
		{
			if(!groups.Contains(group.Name.ToLower()))
				groups.Add(group.Name.ToLower(), group);
			if(group.Name.ToLower() == "default")
				defaultgroup = group;
		}
		public CollectionSet[] SavedSets
		{
			get
			{
				CollectionSet[] list = new CollectionSet[this.groups.Count];
				int count = 0;
				foreach(CollectionSet cs in groups.Values)
				{
					list[count] = cs;
					count++;
				}
				return list;
			}
			// Adds into the existing table without clearing it, so sets already present win over
			// incoming sets with the same name.
			set
			{
				foreach(CollectionSet cs in value)
					this.Add(cs);
			
			}
		}

		/// <summary>
		/// After the set is dropped, Check runs for every known server. Groups held only by the
		/// removed set move to the default set, which is recreated if the removed set was the
		/// default.
		/// </summary>
		public void Remove(CollectionSet setToRemove)
		{
			if(groups.ContainsKey(setToRemove.Name.ToLower()))
			{
				if(groups[setToRemove.Name.ToLower()] == defaultgroup)
					defaultgroup = null;
				groups.Remove(setToRemove.Name.ToLower());
				//the server will have to recreate
				foreach(NNTPServer server in Bootstrap.Servers.Values)
					this.Check(server);
			}
		}
		public void Remove(NNTPServer server)
		{			
			//remove any group reference to this server
			if(server.Groups != null && server.Groups.Count > 0)
			{
				foreach(NewsGroup group in server.Groups)
				{
					CollectMember cm = new CollectMember();
					cm.ServerName = server.ServerName;
					cm.GroupName = group.Name;
					foreach(CollectionSet cs in this.Groups().Values)
						cs.Remove(cm);
				}
			}
		}
		/// <summary>
		/// Builds a fresh list on each call, sorted by each set's original-case Name, so callers
		/// can change the table while they iterate.
		/// </summary>
		public SortedList Groups()
		{
			SortedList list = new SortedList();

			foreach(string name in groups.Keys)
			{
				CollectionSet currentSet = groups[name] as CollectionSet;
				if(currentSet != null)
					list.Add(currentSet.Name, currentSet);
			}
			return list;
		}

		public CollectionSet this[string groupName]
		{
			get
			{
				if(groups.Contains(groupName.ToLower()))
				{
					CollectionSet currentSet = groups[groupName.ToLower()] as CollectionSet;
					return currentSet;
				}
				return null;
			}
		}

		/// <summary>
		/// Expects server.Groups to be non-null. For each of the server's groups, the first
		/// matching member in any set marks the group as assigned, and any later match is flagged
		/// ToRemove. The same pass flags every member, for any server, whose server Bootstrap no
		/// longer knows or whose group that server no longer has.
		/// </summary>
		public void Check(NNTPServer server)
		{
			foreach(NewsGroup ng in server.Groups)
			{
				bool isInClass = false;
				bool isDuplicate = false;
				foreach(string name in this.Groups().Keys)
				{
					CollectionSet cs = this.Groups()[name] as CollectionSet;
					foreach(CollectMember lm in cs.Members.Values)
					{									
						if(lm.ServerName == server.ServerName && lm.GroupName == ng.Name)
						{
							if(isInClass)
							{
								lm.ToRemove = true;
								isDuplicate = true;
							}
							isInClass = true;
						}

						//cleanup group which no longer exist
						NNTPServer curServer = Bootstrap.Server(lm.ServerName);
						if(curServer != null)
						{							
							if(curServer[lm.GroupName] == null)
							{
								lm.ToRemove = true;
								isDuplicate = true;
							}
						}
						else
						{
							lm.ToRemove = true;
							isDuplicate = true;
						}
					}	
					// isDuplicate is not reset between sets, so later sets are rebuilt too; that
					// rebuild only drops flagged members.
					if(isDuplicate)
						cs.RemovePending();

				}
				//add um all to "default group"
				if(!isInClass)
				{
					//if there is no group lets make um
					if(this.defaultgroup== null)
					{
						this.defaultgroup = new CollectionSet();
						this.defaultgroup.Name = "default";
						this.defaultgroup.CollectTimed = true;
						this.defaultgroup.Interval = 20;
						this.Add(this.defaultgroup);
					}
					//add this group
					CollectMember nlm = new CollectMember();
					nlm.ServerName = server.ServerName;
					nlm.GroupName = ng.Name;
					this.defaultgroup.Members.Add(nlm.ToString(), nlm);
				}
			}
				//while were here lets look for groups that dont exist anymore
			foreach(CollectionSet cs in this.Groups().Values)
			{
				bool removeGroup = false;
				foreach(CollectMember lm in cs.Members.Values)
				{															
					if(lm.ServerName == server.ServerName && server[lm.GroupName] == null)
					{
						lm.ToRemove = true;
						removeGroup = true;
					}
				}
				if(removeGroup)
					cs.RemovePending();
			}
		}
	}
}
