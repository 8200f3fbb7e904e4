/*
 * Turns date strings from news headers into local DateTime values. The zone is read either as a
 * numeric offset such as +0100 or as a name looked up in a table loaded once from TimeZones.xml.
 * Table entries are TimeZoneOffset objects, which can override the offset for a given server and
 * group, and Delete and Save edit the table and write it to the config folder. LocalTime(string)
 * tries three token layouts, subtracts the offset to get UTC, then converts with the machine's
 * current time zone.
 */
using System;
using System.Text;
using System.Collections;
using System.Xml;

namespace evveno.NewsLook.Worker
{
	/// <summary>
	/// Summary description for TimeConverter.
	/// </summary>
	public class TimeConverter
	{
		/// <summary>
		/// Null until LoadTimeZones first runs; Delete and Save use it directly, so the table must
		/// be loaded before them.
		/// </summary>
		private static SortedList tzs;
		private static object lockableThing = new object();

		public TimeConverter()
		{
			
		}

		public static void Delete(string tzName)
		{
			if (tzs.Contains(tzName))
			{
				tzs.Remove(tzName);
				Save();
			}
		}

		public DateTime LocalTime(string randomTimeFormat,NNTPServer server, NewsGroup group)
		{
			DateTime localTime;
			DateTime startTime = DateTime.Now;
			// The expected layout is weekday, day, month, year, time, zone: tokens 1–4 give the
			// date and time, and token 5 the zone. The last token sets the default offset for
			// every layout.
			string[] timeParts = randomTimeFormat.Split(' ');
			int numericOffset = Offset(timeParts[timeParts.Length - 1],server,group);

			try
			{
				string stringDateTime = timeParts[1] + " " + timeParts[2] + " "
					+ timeParts[3] + " " + timeParts[4];

				startTime = DateTime.Parse(stringDateTime);
				if (timeParts.Length > 5)
					numericOffset = Offset(timeParts[5],server,group);
			}
			catch
			{
				try 
				{
					// Second layout: the whole string, keeping the offset taken from the last
					// token.
					startTime = Convert.ToDateTime(randomTimeFormat);
				}
				catch 
				{
					try 
					{
						// Third layout, with no weekday: tokens 0–3 give the date and time, and
						// token 4 the zone.
						string stringDateTime = timeParts[0] + " " + timeParts[1] + " "
							+ timeParts[2] + " " + timeParts[3];
						if (timeParts.Length > 4)
							numericOffset = Offset(timeParts[4],server,group);
						startTime = Convert.ToDateTime(stringDateTime);
					} 
					catch
					{
						return startTime; // no date could be read: the time now, local already
					}
				}
			}
			try 
			{
				// Example: "+0130" gives 130, so the time moves back 1 h 30 min; "-0500" gives
				// -500, so it moves forward 5 h. The result is treated as UTC.
				startTime = startTime.AddHours(-(numericOffset/100)).AddMinutes(-(numericOffset%100));
			}
			catch{}
			localTime = LocalTime(startTime);
			return localTime;
		}

		private int Offset(string offset,NNTPServer server, NewsGroup group)
		{
			double numericOffset = 0;
			int intOffset = 0;
			// Only a leading sign is allowed, so "+0100" parses as 100, while letters or a decimal
			// point send the text to the table lookup.
			if (!Double.TryParse(offset, System.Globalization.NumberStyles.AllowLeadingSign, null,out numericOffset))
			{
				// "(EST)" becomes "EST"; a quoted name is unwrapped the same way.
				if (offset.Length > 2 && offset.Substring(0,1) == "(")
					offset = offset.Substring(1,offset.Length - 2);
				if (offset.Length > 2 && offset.Substring(0,1) == "\"")
					offset = offset.Substring(1,offset.Length - 2);
				SortedList timeZones = TimeConverter.LoadTimeZones();
				// An unknown name gives 0, so the time is taken as UTC.
				if (timeZones.Contains(offset))
				{
					TimeZoneOffset zone = timeZones[offset] as TimeZoneOffset;
					if (zone != null)
						intOffset = zone.Offset(server,group);
				}
			}
			else
				intOffset = Convert.ToInt32(numericOffset);
			return intOffset;
		}

		private static DateTime LocalTime(DateTime utcTime)
		{
			TimeZone localZone = TimeZone.CurrentTimeZone;
			DateTime returnTime = localZone.ToLocalTime(utcTime);
			return returnTime;
		}

		/// <summary>
		/// Double-checked lock: the file is read at most once, even when several threads ask at the
		/// same time.
		/// </summary>
		private static SortedList LoadTimeZones()
		{
			if (tzs == null)
			{
				lock (lockableThing)
				{
					if (tzs == null)
					{
						SortedList loaded = new SortedList(); // published whole, as other threads read tzs without the lock
						try
						{
							string pathname = Bootstrap.SeededFile("TimeZones.xml");
							XmlDocument xd = new XmlDocument();
							xd.Load(pathname);
							foreach(XmlNode node in xd.SelectNodes(@"descendant::timeZone"))
							{
								TimeZoneOffset tz = new TimeZoneOffset(node);
								// For duplicate ids the first entry is kept and later ones are
								// logged.
								if (loaded.Contains(tz.tzName))
									Logger.Log("TimeZones contains duplicate:",tz.tzName,LoggerType.Exceptions);
								else
									loaded.Add(tz.tzName,tz);
							}
						}
						catch (Exception e)
						{
							// A missing or bad file leaves whatever entries were read before the
							// error, possibly none. tzs is still assigned, so loading is not
							// retried.
							Logger.Log("TimeZones exception loading",e,LoggerType.Exceptions);
						}
						tzs = loaded;
					}
				}
			}
			return tzs;
		}

		public static SortedList TimeZones()
		{
			return LoadTimeZones();
		}

		/// <summary>
		/// Writes to ConfigFolder, while loading reads the path that Bootstrap.SeededFile returns.
		/// </summary>
		public static void Save()
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlNode root = xmlDocument.CreateElement("timeZones");
			xmlDocument.AppendChild(root);
			StringBuilder sb = new StringBuilder();
			foreach (TimeZoneOffset tz in tzs.Values)
			{
				sb.Append(tz.ToXml());
			}
			root.InnerXml = sb.ToString();
			xmlDocument.Save(System.IO.Path.Combine(Bootstrap.ConfigFolder, "TimeZones.xml"));
		}
	}

	/// <summary>
	/// A named zone with a base offset in hhmm form and optional overrides. Override entries use
	/// Server, Group and tzOffset rather than tzName.
	/// </summary>
	public class TimeZoneOffset 
	{
		public string tzName;
		public string Server;
		public string Group;
		public int tzOffset;
		private System.Collections.ArrayList overrides;

		public TimeZoneOffset(string tzName,int tzOffset)
		{
			this.tzName = tzName;
			this.tzOffset = tzOffset;
		}

		private TimeZoneOffset(string server,  string group, int offset)
		{
			this.Server = server;
			this.Group = group;
			this.tzOffset = offset;
		}

		/// <summary>
		/// A missing id or offset attribute throws. A bad exceptFor child is logged and skipped.
		/// </summary>
		public TimeZoneOffset(System.Xml.XmlNode node)
		{
			XmlAttribute x = node.Attributes["id"];
			this.tzName = x.Value;
			x = node.Attributes["offset"];
				this.tzOffset = Convert.ToInt32(x.Value);
			int cnt = node.ChildNodes.Count;
			if (cnt > 0)
			{
				overrides = new System.Collections.ArrayList();
				foreach (XmlNode exceptFor in node.ChildNodes)
				{
					try
					{
						x = exceptFor.Attributes["server"];
						string server = x.Value;
						x = exceptFor.Attributes["group"];
						string group = x.Value;
						x = exceptFor.Attributes["offset"];
						int offset = Convert.ToInt32(x.Value);
						TimeZoneOffset serverOverride = new TimeZoneOffset(server,group,offset);
						overrides.Add(serverOverride);
					}
					catch (Exception e)
					{
						Logger.Log("TimeZoneOffset " + node.InnerXml,e,LoggerType.Exceptions);
					}
				}
			}
		}

		public System.Collections.ArrayList Overrides()
		{
			return overrides;
		}

		/// <summary>
		/// Example: overrides (S, "*", 200) then (S, "g", 300). For server S and group g, the first
		/// sets 200 and the scan continues, then the exact match sets 300 and stops; any other
		/// group of S gets 200. With no server the base offset is used.
		/// </summary>
		public int Offset(NNTPServer server, NewsGroup group)
		{
			int offset = this.tzOffset;
			if (overrides != null && overrides.Count > 0 && server != null)
			{
				foreach (TimeZoneOffset o in overrides)
				{
					if (o.Server == server.ServerName && o.Group == group.Name)
					{
						offset = o.tzOffset;
						break;
					}
					else
						if (o.Server == server.ServerName && o.Group == "*")
							offset = o.tzOffset;
				}
			}
			return offset;
		}
				

		public override string ToString() 
		{
            // Override entries print as "server group: offset", with "*" for an empty group; named
            // zones print as "name: offset".
            if (Server != null && Server != "")
                return Server + " " + ((Group != null && Group != "") ? Group : "*") + ": " + tzOffset.ToString();
            return tzName + ": " + tzOffset.ToString(); 
        }

		/// <summary>
		/// Builds the same shape the XmlNode constructor reads; exceptFor children appear only when
		/// there are overrides.
		/// </summary>
		public string ToXml()
		{
			StringBuilder result = new StringBuilder();
			result.Append("<timeZone id=\"" + tzName + "\" offset=\"" + tzOffset.ToString() + "\"");
			if (overrides != null && overrides.Count > 0)
			{
				result.Append(">");
				foreach(TimeZoneOffset ov in overrides)
				{
					result.Append("<exceptFor server=\"" + ov.Server + "\" group=\""
						+ ov.Group + "\" offset=\"" + ov.tzOffset.ToString() + "\"/>");
				}
				result.Append("</timeZone>");
			}
			else
			{
				result.Append(" />");
			}
			return result.ToString();
		}
	}

	/// <summary>
	/// Pairs a source time string with its converted DateTime; it holds no logic.
	/// </summary>
	public class ConvertedTimes
	{
		public string startTime;
		public DateTime convertedTime;

		public ConvertedTimes() 
		{}
	}
}
