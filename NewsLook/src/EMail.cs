/*
 * Opens the user's default mail handler with a prefilled error report. The subject is the given
 * topic. The body holds a fixed request for comments, the exception's message and stack trace, and
 * the system XML text, each escaped into a single mailto link.
 */
using System;

namespace NewsLook
{
	/// <summary>
	/// Sends error reports by e-mail.
	/// </summary>
	class EMail
	{
		/// <summary>
		/// Private, so the class is only used through its static method.
		/// </summary>
		private EMail()
		{
		}

        static public void ErrorReport(string topic, Exception exc)
        {
            try
            {
                string url =
                    "mailto:NewsLookErrors@errors.example?Subject=" +
                    Uri.EscapeDataString(topic) + "&body=" + Uri.EscapeDataString(
                    "Thank you for electing to send us error reports, " +
                    "thus helping to improve the quality of NewsLook. " +
                    "Unfortunately we cannot guarantee any time period in which we can guarantee to reply to this report, " +
                    "but please rest assured that email is helping to improve NewsLook." +
                    "\r\n\r\n" +
                    "Please add any comments you have about what you were doing at the time, " +
                    "the frequency of this error, or any thing else you feel may have contributed to this error." +
                    "\r\n\r\n\r\n" +
                    exc.Message + "\r\n" + exc.StackTrace + "\r\n" +
                    evveno.NewsLook.Worker.Bootstrap.XmlSystem);
                Uri uri = new Uri(url, false);
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                // Any failure, such as having no handler for mailto links, is only written to the
                // console, so reporting an error never throws to the caller.
                System.Console.WriteLine(ex);
            }
        }
	}
}
