// Stand-in for the render platform that CaldeRia talks to: its REST services and its FTP server in
// one process, bound to 127.0.0.1. It is not a render farm: a "render" only waits a few seconds
// and writes a blank image per frame. State lives in memory; files live in one data folder that is
// also the FTP root. Billing stays in force: every account starts with a balance of 0, and only a
// test's own call to POST /standin/credit adds to it.
//
// Usage: Platform [restPort=8080] [ftpPort=21] [dataFolder=./platform-data]
using System.Net;
using System.Security.Claims;
using System.Text;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.Commands;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;
using Platform;

int restPort = args.Length > 0 ? int.Parse(args[0]) : 8080;
int ftpPort = args.Length > 1 ? int.Parse(args[1]) : 21;
string dataFolder = Path.GetFullPath(args.Length > 2 ? args[2] : "platform-data");
Directory.CreateDirectory(dataFolder);

var state = new PlatformState(dataFolder, "127.0.0.1:" + restPort, "127.0.0.1:" + ftpPort);

// FTP over the data folder, with the one account that the login reply hands out.
var ftpServices = new ServiceCollection();
ftpServices.Configure<DotNetFileSystemOptions>(o => o.RootPath = dataFolder);
ftpServices.AddFtpServer(b => b.UseDotNetFileSystem());
ftpServices.AddSingleton<IMembershipProvider>(new FtpAccount());
ftpServices.AddSingleton<IFtpCommandHandlerScanner>(new AssemblyFtpCommandHandlerScanner(typeof(SizedRetrCommandHandler).Assembly));
ftpServices.Configure<FtpServerOptions>(o => { o.ServerAddress = "127.0.0.1"; o.Port = ftpPort; });
using var ftpProvider = ftpServices.BuildServiceProvider();
var ftpHost = ftpProvider.GetRequiredService<IFtpServerHost>();
await ftpHost.StartAsync(CancellationToken.None);

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + restPort);
var app = builder.Build();
app.Run(async context =>
{
    string body;
    using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
        body = await reader.ReadToEndAsync();
    Reply reply = state.Handle(context.Request.Method, context.Request.Path.Value, context.Request.QueryString.Value, body);
    context.Response.StatusCode = reply.Status;
    context.Response.ContentType = reply.ContentType;
    await context.Response.Body.WriteAsync(reply.Body);
});
Console.WriteLine($"Platform stand-in: REST http://127.0.0.1:{restPort}, FTP 127.0.0.1:{ftpPort}, data {dataFolder}");
await app.RunAsync();
await ftpHost.StopAsync(CancellationToken.None);

namespace Platform
{
    /// <summary>
    /// The FTP login that the platform's login reply hands to the client.
    /// </summary>
    public class FtpAccount : IMembershipProvider
    {
        public const string UserName = "renderftp";
        public const string Password = "renderftp-pass";

        public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
        {
            if (username != UserName || password != Password)
                return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
            var identity = new ClaimsIdentity("ftp");
            identity.AddClaim(new Claim(ClaimTypes.Name, username));
            return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
        }
    }

    public class Reply
    {
        public int Status = (int)HttpStatusCode.OK;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body;

        public static Reply Text(string text, string contentType = "text/plain; charset=utf-8")
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(text), ContentType = contentType };
        }
    }
}
