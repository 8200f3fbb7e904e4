/*
 * Calls a remote SOAP service synchronously for the worker. Each public method packs its arguments
 * into an object array in the web method's parameter order, SoapHttpClientProtocol.Invoke sends
 * them as a wrapped document-literal request under the SOAP action named in its attribute, and the
 * first result is cast back to the declared type. Every call carries authentication data plus a
 * server host and port, so one proxy instance can reach any news server. A SOAP fault or network
 * error surfaces as an exception, not as a return value.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace evveno.NewsLook.Worker.ExternalServer
{
	/// <summary>
	/// Client proxy of the evveno relay web service (ExternalNews.asmx)
	/// </summary>
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[WebServiceBinding(Name = "ExternalNewsSoap", Namespace = "http://tempuri.org/")]
	public partial class ExternalNews : SoapHttpClientProtocol
	{
		public ExternalNews()
		{
			// This is the default endpoint. Assign Url before a call to reach another host,
			// because every Invoke posts to whatever Url holds at that moment.
			this.Url = "http://localhost/NewsLook/External/ExternalNews.asmx";
		}

		[SoapDocumentMethod("http://tempuri.org/TestConnection", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string TestConnection(string authdata, string server, int port)
		{
			object[] results = this.Invoke("TestConnection", new object[] {authdata, server, port});
			return ((string)(results[0]));
		}

		[SoapDocumentMethod("http://tempuri.org/List", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string List(string authdata, string server, int port)
		{
			object[] results = this.Invoke("List", new object[] {authdata, server, port});
			return ((string)(results[0]));
		}

		[SoapDocumentMethod("http://tempuri.org/Group", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string Group(string authdata, string server, int port, string group)
		{
			object[] results = this.Invoke("Group", new object[] {authdata, server, port, group});
			return ((string)(results[0]));
		}

		[SoapDocumentMethod("http://tempuri.org/Article", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[return: XmlElement(DataType = "base64Binary")]
		public byte[] Article(string authdata, string server, int port, string group, int article)
		{
			// The XmlElement return attribute makes the reply decode from base64 into raw bytes,
			// while the other three methods return strings.
			object[] results = this.Invoke("Article", new object[] {authdata, server, port, group, article});
			return ((byte[])(results[0]));
		}
	}
}
