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
		NNTPComms = 2,
		EventCalled = 4,
		CollectionStartAndStop=8,
		MessageCollection =16,
		MessagePosting = 32,
		Exceptions = 64,
		CollectionDetails = 128,
		DebugFocus = 256,
		// the names the add-in logs under, each in the category above it belongs to
		Fatal = Exceptions, Error = Exceptions, ERROR = Exceptions, ERR = Exceptions, LogError = Exceptions, Status = Exceptions,
		Trace = EventCalled, TRACE = EventCalled, Flow = EventCalled,
		Reads = CollectionStartAndStop,
		Detailed = CollectionDetails, Threading = CollectionDetails,
		Outlook = MessagePosting, Message = MessagePosting, Attachments = MessagePosting,
		Debug = DebugFocus, DEBUG = DebugFocus, Verbose = DebugFocus, VERBOSE = DebugFocus, INFO = DebugFocus, SYSMEM = DebugFocus
	}

	
}
