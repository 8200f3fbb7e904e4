/*
 * Appends log entries to NewsLookLogging.txt in Bootstrap.ConfigFolder. Each entry holds a local
 * timestamp, the entry's LoggerType, the message, and a footer with the current thread's name and
 * its background and thread-pool flags. An entry is written only when its type shares a bit with
 * the level configured on Bootstrap.NewsLookSystem(). The two extra overloads build one message
 * string and pass it to the core Log, which serialises file access with a static lock and swallows
 * any error raised inside it. RecordedException is a plain holder for an exception, a message and
 * a time.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Threading;

namespace evveno.NewsLook.Worker {
    public class Logger {
        private Logger() { }

        /// <summary>
        /// Shared by every call, so that within this process two entries are never appended to the
        /// file at the same moment.
        /// </summary>
        private static object lockableThing = new object();

        public static void Log(string messageA, string messageB, LoggerType type) {
            Log(messageA + "\t" + messageB, type);
        }

        public static void Log(string message, Exception exc, LoggerType type) {
            Log(message + "\t" + exc.Message + "\r\n" + exc.StackTrace, type);
        }

        public static void Log(string message, LoggerType type) {
            // We do not want any exceptions in logging something to propagate
            try {
                if (CorrectType(type)) {
	                string LogMessage = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") +
		                "\t" + type.ToString() + "\r\n" + message +
                        // To Debug threading
                        "\r\n-----Thread " + Thread.CurrentThread.Name + " isBG = " + Thread.CurrentThread.IsBackground.ToString() +
                        " isTP = " + Thread.CurrentThread.IsThreadPoolThread.ToString() + " -------------\r\n\r\n";
	                string LogFile = Path.Combine(Bootstrap.ConfigFolder, "NewsLookLogging.txt");
	                byte[] encodedText = Encoding.UTF8.GetBytes(LogMessage);
	                FileStream LogStream = null;
	                lock(lockableThing) {
		                try {
			                // Append mode creates the file when it is missing, and the stream is
			                // closed after every entry, so no handle stays open between calls.
			                LogStream = new FileStream(LogFile, FileMode.Append, FileAccess.Write);
			                LogStream.Write(encodedText, 0, encodedText.Length);
			                LogStream.Flush();
		                } catch { // No matter what the exception, ignore it here !!!
		                } finally {
			                if (LogStream != null) LogStream.Close();
		                }
	                } // lock
                } // correct type to log
            } catch{ } // Ignore exceptions
        } // Log

        /// <summary>
        /// LoggerType is used as bit flags: a type passes when it has any bit in common with the
        /// configured value, so several types can be enabled at once.
        /// </summary>
        private static bool CorrectType(LoggerType type) {
            LoggerType logType = Bootstrap.NewsLookSystem().LoggerType;
            if ((type & logType) != 0)
                return true;
            else
                return false;
        } // CorrectType
    }

    public class RecordedException {
        public Exception exc;
        public string message;
        public DateTime recordedAt;
    }
}
