/*
 * Wraps a second SOAP service for the worker. Unlike the relay proxy, it identifies the caller by
 * a licence string instead of authentication data, server and port, and it can also post. Each
 * method builds its argument array in parameter order and hands it to
 * SoapHttpClientProtocol.Invoke with the SOAP action from its attribute. It then casts the single
 * result to string. Calls block until the reply arrives, and they throw on SOAP faults or network
 * errors.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace evveno.NewsLook.Worker.NewsLookGroups
{
	/// <summary>
	/// Client proxy of the NewsLook Groups web service (NewsLookNews.asmx)
	/// </summary>
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[WebServiceBinding(Name = "NewsLookNewsSoap", Namespace = "http://tempuri.org/")]
	public partial class NewsLookNews : SoapHttpClientProtocol
	{
		public NewsLookNews()
		{
			// This is the default endpoint. Setting Url afterwards redirects every following call.
			this.Url = "http://localhost/NewsLook/NewsLookNews.asmx";
		}

		[SoapDocumentMethod("http://tempuri.org/TestConnection", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string TestConnection(string licence)
		{
			object[] results = this.Invoke("TestConnection", new object[] {licence});
			return ((string)(results[0]));
		}

		[SoapDocumentMethod("http://tempuri.org/List", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string List(string licence)
		{
			object[] results = this.Invoke("List", new object[] {licence});
			return ((string)(results[0]));
		}

		[SoapDocumentMethod("http://tempuri.org/Group", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string Group(string licence, string group)
		{
			object[] results = this.Invoke("Group", new object[] {licence, group});
			return ((string)(results[0]));
		}

		[SoapDocumentMethod("http://tempuri.org/Article", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string Article(string licence, string group, long article)
		{
			// Here the article number travels as a long, and the article comes back as a string
			// rather than as base64 bytes.
			object[] results = this.Invoke("Article", new object[] {licence, group, article});
			return ((string)(results[0]));
		}

		[SoapDocumentMethod("http://tempuri.org/Post", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string Post(string licence, string article)
		{
			// The whole article goes up as one string, so the proxy adds no headers or encoding of
			// its own; the caller must supply them.
			object[] results = this.Invoke("Post", new object[] {licence, article});
			return ((string)(results[0]));
		}
	}
}
