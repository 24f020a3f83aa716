using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CaldeRia.Tests
{
    /// <summary>
    /// Starts the built platform stand-in (stubs/Platform) on free loopback ports over a temporary
    /// data folder, and stops it when the tests are done.
    /// </summary>
    public class PlatformFixture : IDisposable
    {
        private readonly Process process;

        public int RestPort { get; private set; }
        public int FtpPort { get; private set; }
        public string DataFolder { get; private set; }
        public string FtpRoot { get { return "ftp://127.0.0.1:" + FtpPort; } }
        public string RestRoot { get { return "http://127.0.0.1:" + RestPort; } }

        public PlatformFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up one directory at a time from the test output until the folder holding
            // CaldeRia.sln is found; the stub's build output is located relative to it.
            while (!File.Exists(Path.Combine(root, "CaldeRia.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string dll = Path.Combine(root, "stubs", "Platform", "bin", "Debug", "net10.0", "Platform.dll");
            RestPort = FreePort();
            FtpPort = FreePort();
            DataFolder = Path.Combine(Path.GetTempPath(), "platform-" + Guid.NewGuid().ToString("N"));
            // The stub is passed its arguments in this order: DLL path, REST port, FTP port, data
            // folder. The paths are quoted so spaces in them survive.
            process = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" {1} {2} \"{3}\"", dll, RestPort, FtpPort, DataFolder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Retries up to 60 times with 500 ms pauses, about 30 seconds. When i reaches 60 the
            // filter no longer matches, so the WebException escapes and fixture construction
            // fails.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (var client = new WebClient())
                        client.DownloadString(RestRoot + "/login.html");
                    break;
                }
                catch (WebException) when (i < 60)
                {
                    Thread.Sleep(500);
                }
            }
            // Runs MonoLog's static constructor once here, so the tests that use this fixture
            // start after the one-time log failure has been absorbed.
            MonoLog.Ready();
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the OS assign a free port. It is read back, then released
            // for the stub to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.Dispose();
            // The recursive delete removes everything the tests and the stub wrote under the data
            // folder.
            Directory.Delete(DataFolder, true);
        }
    }
}
