/*
 * Holds a profile name and the date it was disabled, set through the properties or the
 * two-argument constructor.
 */
using System;

namespace evveno.NewsLook.Worker
{
	/// <summary>
	/// Does not override Equals, so collections compare instances by reference.
	/// </summary>
	public class DisabledProfile
	{
		private string profileName;
		private DateTime dateDisabled;
		public DisabledProfile()
		{
			
		}

		public DisabledProfile(string profileName, DateTime dateDisabled)
		{
			this.profileName = profileName;
			this.dateDisabled= dateDisabled;
		}

		public string ProfileName
		{
			get
			{
				return profileName;
			}
			set
			{
				profileName = value;
			}
		}
	

		public DateTime DateDisabled
		{
			get
			{
				return dateDisabled;
			}
			set
			{
				dateDisabled = value;
			}
		}
	
	}
}
