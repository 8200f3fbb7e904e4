using System;

namespace evveno.NewsLook.Worker
{
	public partial class NNTPServer
	{
		/// <summary>
		/// Counts a group of the full list under its initial letter, so ShowInOne can tell whether the list needs splitting
		/// </summary>
		private void CheckListSplit(string name)
		{
			// Only a to z initials are bucketed; any other first character counts in totalCount
			// alone.
			totalCount++;
			if (name != null && name.Length > 0)
			{
				int initial = Char.ToLower(name[0]) - 'a';
				if (initial >= 0 && initial < 26)
					countByInitial[initial]++;
			}
		}
	}
}
