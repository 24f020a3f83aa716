// Part of the render-platform stand-in (see Program.cs). The platform's FTP server announces a
// download with the file's full size, "150 ... (N bytes).", which the client reads as the length
// to reach when it resumes a download; this RETR does the same.
using FubarDev.FtpServer;
using FubarDev.FtpServer.CommandHandlers;
using FubarDev.FtpServer.Commands;
using FubarDev.FtpServer.Features;
using FubarDev.FtpServer.FileSystem;
using FubarDev.FtpServer.ServerCommands;

namespace Platform
{
    [FtpCommandHandler("RETR", isAbortable: true)]
    public class SizedRetrCommandHandler : FtpCommandHandler
    {
        public override async Task<IFtpResponse> Process(FtpCommand command, CancellationToken cancellationToken)
        {
            long offset = Connection.Features.Get<IRestCommandFeature>()?.RestartPosition ?? 0;
            Connection.Features.Set<IRestCommandFeature>(null);
            var files = Connection.Features.Get<IFileSystemFeature>();
            var found = await files.FileSystem.SearchFileAsync(files.Path.Clone(), command.Argument, cancellationToken);
            if (found?.Entry == null)
                return new FtpResponse(550, "File doesn't exist.");
            Stream input = await files.FileSystem.OpenReadAsync(found.Entry, offset, cancellationToken);
            await FtpContext.ServerCommandWriter.WriteAsync(
                new SendResponseServerCommand(new FtpResponse(150, $"Opening BINARY mode data connection for {found.FileName} ({found.Entry.Size} bytes).")),
                cancellationToken);
            await FtpContext.ServerCommandWriter.WriteAsync(
                new DataConnectionServerCommand(
                    async (data, token) =>
                    {
                        using (input)
                            await input.CopyToAsync(data.Stream, token);
                        return new FtpResponse(226, "Transfer complete.");
                    },
                    command),
                cancellationToken);
            return null;
        }
    }
}
