using System;
using System.Windows.Forms ;

namespace evveno.NewsLook.Worker
{
	/// <summary>
	/// what gets logged and what doesn't is controlled by flags
	/// </summary>
	[Flags]
	public enum LoggerType
	{
		None = 0,
		/// <summary>
		/// Each value is a separate bit, so types combine with OR.
		/// </summary>
		NNTPComms = 2,
		EventCalled = 4,
		CollectionStartAndStop=8,
		MessageCollection =16,
		MessagePosting = 32,
		Exceptions = 64,
		CollectionDetails = 128,
		DebugFocus = 256
	}

	
}
