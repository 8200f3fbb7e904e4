using System;
using System.Reflection;
using evveno.NewsLook.Worker.evvenoHome;

namespace evveno.NewsLook.Worker
{
	
	public class VersionChecker
	{
		private string currentVersion;
		private string latestVersion;
		private string versionMessage="" ;

		public VersionChecker()
		{
			//get the current version number 
			Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			currentVersion = thisExe.GetName().Version.ToString();
		}

		public string CurrentVersion
		{
			get 
			{
				string result = currentVersion;
				//try and add a date to the current version number - an ugly hack
				string[] versions;
				
				char[] vch = new char[]{'.'};
				versions = currentVersion.Split(vch);
				try
				{

					// Build is days since 2000-01-01 and revision is seconds since midnight
					// divided by 2. For example, 1.0.800.21600 gives 11 Mar 2002 12:00:00. With
					// fewer than four parts, the plain version is returned.
					DateTime t = Convert.ToDateTime("2000-1-1 00:00:00").AddDays(Convert.ToInt32(versions[2]))
						.AddSeconds(Convert.ToInt32(versions[3]) *2) ;
					result = result + " Dbg " + t.ToString("dd MMM yyyy HH:mm:ss")+ " GMT";
				}
				catch{}//no biggie - ignore any problems
				return result;
			}
		}

		/// <summary>
		/// Asks the service only while no answer has been stored, so a failed call is tried again
		/// next time.
		/// </summary>
		public string LatestVersion()
		{
			if (latestVersion == null) 
				this.Check();
			return latestVersion;
		}
		public  bool Check()
		{
			try 
			{
				//contact the server and find out what the latest newslook version is 
				NewsLookVersion versionService = new NewsLookVersion();
				//getting from Bootstrap because Settings doesn't understand the XmlUrl type
				versionService.Url = Bootstrap.NewsLookSystem().EvvenoUrl ;
				try
				{
					latestVersion = versionService.LatestVersion();
				}
				finally
				{
					// Released in finally, so a failed call still frees the proxy.
					versionService.Dispose();
				}
				versionService = null;

				//compare new version number with current version
				return CompareVersions();
			}
			catch 
			{return false;}

		}

		/// <summary>
		/// Both versions need four numeric parts, or Check reports false. Equal versions count as
		/// up to date; a new version is reported only when the latest is higher at the first part
		/// that differs.
		/// </summary>
		private bool  CompareVersions()
		{
			//Build could be different - interpret it as being higher 
			//eg newer version =1.1.1.1000 and older =1.1.1.2000
	
			//simple comparison can do portion by portion 

			string[] nVersions , oVersions; //n =newer o=older
			char[] vch = new char[]{'.'};
			nVersions = latestVersion.Split(vch);
			oVersions = currentVersion.Split(vch);
		
			bool nHigher = true;
			for (int i =0 ; i<=3 ; i++)
			{
				int newInt = Convert.ToInt32(nVersions[i]);
				int oldInt = Convert.ToInt32(oVersions[i]);
				if (newInt > oldInt) 
				{
					nHigher= false;
					break;
				}
				if (newInt < oldInt) 
				{
					nHigher = true;
					break;
				}
			}
			versionMessage = "Your current version is " + currentVersion + "\r\n" +
				"The latest available version is " + latestVersion + "\r\n";

			if (! nHigher) versionMessage +=
							 "There is a new version available.\r\n";
							 else versionMessage +=
							 "Your version is up to date.";
			return !nHigher;
		}

		public string VersionMessage{get {return versionMessage;}}

		public void GoToIt()
		{
			//build up a url for the NewsLook.zip update file 
			int start = Bootstrap.NewsLookSystem().EvvenoUrl.LastIndexOf("/");
			string urlNetworkShare = Bootstrap.NewsLookSystem().EvvenoUrl.Substring(0 , start + 1 ) + "/NewsLook/NewsLook.zip";
			System.Diagnostics.Process.Start(urlNetworkShare);
		}




	}
}
