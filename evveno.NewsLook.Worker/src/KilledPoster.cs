/*
 * One kill rule: the poster or "Type::value" text, server, group and the action to take, with
 * SearchKey as its lookup key that ignores case.
 */
using System;

namespace evveno.NewsLook.Worker
{
	public class KilledPoster
	{
		private string posterName;
		private string serverName;
		private string groupName;
		private KillAction action;
		public KilledPoster()
		{
			
		}
		#region Properties
		public string PosterName
		{
			get
			{
				return posterName;
			}
			set
			{
				posterName = value;
			}
		}
	
		public string ServerName
		{
			get
			{
				return serverName;
			}
			set
			{
				serverName = value;
			}
		}
	
		public string GroupName
		{
			get
			{
				return groupName;
			}
			set
			{
				groupName = value;
			}
		}
	
		public KillAction Action
		{
			get
			{
				return action;
			}
			set
			{
				action = value;
			}
		}
		
		/// <summary>
		/// All three names must be non-null; an empty server and group make the key the poster name
		/// alone.
		/// </summary>
		public string SearchKey()
		{
			return posterName.ToLower() + serverName.ToLower() + groupName.ToLower();
		}
		#endregion
		#region Overrides
		/// <summary>
		/// An empty server reads "all servers" and omits the group, giving "x on all servers
		/// Action: " followed by the action.
		/// </summary>
		public override string ToString()
		{
			string val = posterName + " on " + (serverName!="" ? serverName : "all servers");
			if(serverName != "")
				val += " in " + (groupName != "" ? groupName : "all groups");
			val += " Action: " + action;
			return val;
		}
		#endregion
	}
}
