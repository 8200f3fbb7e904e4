// Stand-in for the evveno web services NewsLook calls: NewsLook Groups (NewsLookNews.asmx), the evveno relay
// (NewsLook/External/ExternalNews.asmx) and the version service (NewsLookVersion.asmx). Not evveno's servers: each does
// its work by talking NNTP to a news server. Settings (command line or environment): --urls, NntpHost and NntpPort (the
// server NewsLookNews relays to), LatestVersion (what the version service answers), RelayEndpoint (the HTTPS endpoint of
// --urls that a CONNECT through this server reaches, see Tunnel.cs; its certificate is Kestrel's default one).
using System.ServiceModel;
using SoapCore;
using SoapServer;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
string relayEndpoint = builder.Configuration["RelayEndpoint"];
if (!string.IsNullOrEmpty(relayEndpoint))
	builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureEndpointDefaults(listen => listen.Use(next => context => Tunnel.Run(context, next, relayEndpoint))));
builder.Services.AddSoapCore();
builder.Services.AddSingleton<NewsLookNews>();
builder.Services.AddSingleton<ExternalNews>();
builder.Services.AddSingleton<NewsLookVersion>();
WebApplication app = builder.Build();
IApplicationBuilder pipeline = app;
pipeline.Use(async (context, next) =>
{
	if (context.Request.Path.StartsWithSegments("/NewsLook/External") && !context.Request.IsHttps)
		context.Response.StatusCode = 403;   // the relay receives the licence and server passwords: over HTTPS only
	else
		await next();
});
pipeline.UseSoapEndpoint<NewsLookNews>("/NewsLookNews.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
pipeline.UseSoapEndpoint<ExternalNews>("/NewsLook/External/ExternalNews.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
pipeline.UseSoapEndpoint<NewsLookVersion>("/NewsLookVersion.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
app.Run();
