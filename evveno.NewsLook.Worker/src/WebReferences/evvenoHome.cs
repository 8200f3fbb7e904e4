/*
 * Asks a remote SOAP service for the latest version. Its one method sends an empty argument array
 * through SoapHttpClientProtocol.Invoke and returns the first result as a string.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace evveno.NewsLook.Worker.evvenoHome
{
	/// <summary>
	/// Client proxy of the evveno version web service (NewsLookVersion.asmx)
	/// </summary>
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[WebServiceBinding(Name = "NewsLookVersionSoap", Namespace = "http://tempuri.org/")]
	public partial class NewsLookVersion : SoapHttpClientProtocol
	{
		public NewsLookVersion()
		{
			this.Url = "http://www.evveno.example/NewsLookVersion.asmx";
		}

		[SoapDocumentMethod("http://tempuri.org/LatestVersion", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string LatestVersion()
		{
			// With no parameters the request carries an empty wrapper element. A fault raises an
			// exception instead of returning.
			object[] results = this.Invoke("LatestVersion", new object[0]);
			return ((string)(results[0]));
		}
	}
}
