/*
 * Keeps disabled profiles in an ArrayList that is created on first use, exposed as an array
 * through Profiles and as an enumerator for foreach.
 */
using System;
using System.Collections;

namespace evveno.NewsLook.Worker
{
	public class DisabledProfileCollection 
	{
		private ArrayList disabledProfiles;
		public DisabledProfileCollection()
		{
			
		}
		/// <summary>
		/// Contains uses reference equality because DisabledProfile does not override Equals, so a
		/// second instance with the same name is still added.
		/// </summary>
		public void Add(DisabledProfile dp)
		{
			if(this.disabledProfiles == null)
				disabledProfiles = new ArrayList();
			if(!disabledProfiles.Contains(dp))
				this.disabledProfiles.Add(dp);
		}

		public void Remove(DisabledProfile dp)
		{
			if(this.disabledProfiles == null)
				disabledProfiles = new ArrayList();
			if(this.disabledProfiles.Contains(dp))
				this.disabledProfiles.Remove(dp);
		}
	
		public DisabledProfile[] Profiles
		{
			get
			{
				if(this.disabledProfiles == null)
					disabledProfiles = new ArrayList();
				return (DisabledProfile[])this.disabledProfiles.ToArray(typeof(DisabledProfile));
			}
			set
			{
				// Replaces the list; a null array makes AddRange throw ArgumentNullException.
				this.disabledProfiles = new ArrayList();
				this.disabledProfiles.AddRange(value);
			}
		}

		public IEnumerator GetEnumerator()
		{			
			if(this.disabledProfiles == null)
				disabledProfiles = new ArrayList();
			return this.disabledProfiles.GetEnumerator();			
		}	
		
	}
}
