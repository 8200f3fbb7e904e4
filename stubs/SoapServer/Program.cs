// Stand-in for the evveno web services NewsLook calls: NewsLook Groups (NewsLookNews.asmx), the evveno relay
// (NewsLook/External/ExternalNews.asmx) and the version service (NewsLookVersion.asmx). Not evveno's servers: each does
// its work by talking NNTP to a news server. Settings (command line or environment): --urls, NntpHost and NntpPort (the
// server NewsLookNews relays to), LatestVersion (what the version service answers).
using System.ServiceModel;
using SoapCore;
using SoapServer;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.AddSoapCore();
builder.Services.AddSingleton<NewsLookNews>();
builder.Services.AddSingleton<ExternalNews>();
builder.Services.AddSingleton<NewsLookVersion>();
WebApplication app = builder.Build();
IApplicationBuilder pipeline = app;
pipeline.UseSoapEndpoint<NewsLookNews>("/NewsLookNews.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
pipeline.UseSoapEndpoint<ExternalNews>("/NewsLook/External/ExternalNews.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
pipeline.UseSoapEndpoint<NewsLookVersion>("/NewsLookVersion.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
app.Run();
