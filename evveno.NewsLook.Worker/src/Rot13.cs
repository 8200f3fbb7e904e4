/*
 * Rotates each ASCII letter 13 places within its case and leaves other characters unchanged, so
 * applying it twice restores the input; for example "Ab1" becomes "No1".
 */
using System;

namespace evveno.NewsLook.Worker
{
	/// <summary>
	/// Summary description for Rot13.
	/// </summary>
	public class Rot13
	{
		private Rot13()
		{
		}

		public static string Apply(string source)
		{
			string legalChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			string transChars = "nopqrstuvwxyzabcdefghijklmNOPQRSTUVWXYZABCDEFGHIJKLM";
			System.Text.StringBuilder sb = new System.Text.StringBuilder(source.Length);
			for(int i = 0; i < source.Length; i++) 
			{
				string ch = source.Substring(i,1);
				int pos = legalChars.IndexOf(ch);
				if (pos >= 0)
					sb.Append(transChars.Substring(pos,1));
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}
	}
}
