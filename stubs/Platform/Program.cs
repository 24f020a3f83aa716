// Stand-in for the render platform that CaldeRia talks to: its REST services and its FTP server in
// one process, bound to 127.0.0.1. It is not a render farm: a "render" only waits a few seconds
// and writes a blank image per frame. State lives in memory; files live in one data folder that is
// also the FTP root. Billing stays in force: every account starts with a balance of 0, and only a
// test's own call to POST /standin/credit adds to it.
//
// Usage: Platform [restPort=8080] [ftpPort=21] [dataFolder=./platform-data]
using System.Net;
using System.Net.Sockets;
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

// REST on a plain listener: the client posts some requests over HTTP/1.0 with no body and no
// Content-Length, which a stricter web server refuses before any handler sees them.
var listener = new TcpListener(IPAddress.Loopback, restPort);
listener.Start();
Console.WriteLine($"Platform stand-in: REST http://127.0.0.1:{restPort}, FTP 127.0.0.1:{ftpPort}, data {dataFolder}");
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

// One request a connection: the request line, the headers and a body of Content-Length bytes
// when there is one, answered with Connection: close.
async Task Serve(TcpClient client)
{
    using (client)
    using (NetworkStream stream = client.GetStream())
    {
        var head = new List<byte>();
        while (head.Count < 4 || head[^4] != '\r' || head[^3] != '\n' || head[^2] != '\r' || head[^1] != '\n')
        {
            int next = stream.ReadByte();
            if (next < 0) return;
            head.Add((byte)next);
        }
        string[] lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n");
        string[] start = lines[0].Split(' ');
        string Header(string name) => lines.Where(l => l.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase)).Select(l => l.Substring(name.Length + 1).Trim()).FirstOrDefault();
        if (Header("Expect")?.ToLowerInvariant() == "100-continue")
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
        byte[] body = new byte[int.Parse(Header("Content-Length") ?? "0")];
        await stream.ReadExactlyAsync(body);
        int query = start[1].IndexOf('?');
        Reply reply;
        try
        {
            reply = state.Handle(start[0], Uri.UnescapeDataString(query < 0 ? start[1] : start[1].Substring(0, query)),
                query < 0 ? "" : start[1].Substring(query), Encoding.UTF8.GetString(body));
        }
        catch (Exception e)
        {
            reply = new Reply { Status = 500, Body = Encoding.UTF8.GetBytes(e.ToString()) };
        }
        string status = reply.Status + " " + (HttpStatusCode)reply.Status;
        await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {reply.ContentType}\r\nContent-Length: {reply.Body.Length}\r\nConnection: close\r\n\r\n"));
        await stream.WriteAsync(reply.Body);
    }
}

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
