using System;
using System.IO;
using System.Linq;
using CaldeRia.Utility;
using Xunit;

namespace CaldeRia.Tests
{
    /// <summary>
    /// The client's FTP transfers (plugin upload, result download, manual transfer, log upload)
    /// through FTPHelper against the platform stand-in's FTP server.
    /// </summary>
    public class FtpTransferTests : IClassFixture<PlatformFixture>
    {
        private readonly PlatformFixture platform;
        private readonly FTPHelper ftp;

        public FtpTransferTests(PlatformFixture platform)
        {
            this.platform = platform;
            ftp = new FTPHelper(platform.FtpRoot, "renderftp", "renderftp-pass");
        }

        private static string LocalFile(int length)
        {
            // A fresh GUID name keeps tests from reading each other's files in the shared temp
            // folder.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            // Byte i is (i * 7) truncated to a byte, so the content is not all zeros and a
            // misplaced chunk shows up: for example, i = 37 gives 259, stored as 3.
            File.WriteAllBytes(path, Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray());
            return path;
        }

        private string ServerFile(string relative)
        {
            return Path.Combine(platform.DataFolder, relative);
        }

        [Fact]
        public void UploadMakesFolderAndReportsSize()
        {
            string local = LocalFile(10000);
            string folder = platform.FtpRoot + "/clientErrorLog/demo/";

            // ftpconn must succeed first, to show the login works before any folder or file is
            // touched.
            Assert.True(ftp.ftpconn());
            Assert.True(ftp.MakeDir(folder));
            Assert.True(ftp.ftpUpload(local, folder + "upload.txt", 0));

            // The byte comparison proves that the folder made by MakeDir is the same folder the
            // upload landed in.
            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(ServerFile("clientErrorLog/demo/upload.txt")));
            Assert.Equal(10000, ftp.GetftpFilesLength(folder + "upload.txt"));
            // CompletedStreamLength matches the whole file here because the upload started at
            // offset 0.
            Assert.Equal(10000, ftp.CompletedStreamLength);
        }

        [Fact]
        public void ResumedUploadAppendsTheRest()
        {
            string local = LocalFile(20000);
            // The server already holds the first 6000 bytes, so passing 6000 as the start offset
            // must send only the remaining 14000 bytes.
            File.WriteAllBytes(ServerFile("uploaded/resume.zip"), File.ReadAllBytes(local).Take(6000).ToArray());

            Assert.True(ftp.ftpUpload(local, platform.FtpRoot + "/uploaded/resume.zip", 6000));

            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(ServerFile("uploaded/resume.zip")));
        }

        [Fact]
        public void BrokenDownloadResumesOrStartsOver()
        {
            string server = LocalFile(30000);
            File.Copy(server, ServerFile("download/result.zip"));
            string remote = platform.FtpRoot + "/download/result.zip";
            string resumed = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            // One local file is a true 5000-byte prefix of the server file. The other holds 100
            // zero bytes, which differ from the server file at byte 1 (value 7). Both must end up
            // whole.
            File.WriteAllBytes(resumed, File.ReadAllBytes(server).Take(5000).ToArray());
            string restarted = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            File.WriteAllBytes(restarted, new byte[100]);

            Assert.True(ftp.ftpGetBrokenFile(resumed, remote));
            // DownloadJob clears the counters before each file.
            ftp.TotalStreamLength = 0;
            ftp.CompletedStreamLength = 0;
            Assert.True(ftp.ftpGetBrokenFile(restarted, remote));

            Assert.Equal(File.ReadAllBytes(server), File.ReadAllBytes(resumed));
            Assert.Equal(File.ReadAllBytes(server), File.ReadAllBytes(restarted));
        }

        [Fact]
        public void EachDownloadOnOneHelperGetsTheWholeFile()
        {
            string first = LocalFile(9000);
            File.Copy(first, ServerFile("download/first.bin"));
            string second = LocalFile(4000);
            File.Copy(second, ServerFile("download/second.bin"));
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string fresh = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");

            // The target folder is never created beforehand, and the file name is passed apart
            // from the remote folder.
            Assert.True(ftp.ftpGetFile(folder, platform.FtpRoot + "/download", "first.bin"));
            // This second download reuses the helper without clearing its counters, so it proves
            // that state left by the first download does not cut the second file short.
            Assert.True(ftp.ftpGetBrokenFile(fresh, platform.FtpRoot + "/download/second.bin"));

            // The program joins the folder and the file name with a backslash.
            Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(folder + "\\first.bin"));
            Assert.Equal(File.ReadAllBytes(second), File.ReadAllBytes(fresh));
        }
    }
}
