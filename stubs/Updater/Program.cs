// Stand-in for the platform's updater, Update.exe, a separate program that is not part of this
// repository. CaldeRia starts it at logout and when it offers a client update, then shuts itself
// down. This stand-in downloads and installs nothing: it waits until no CaldeRia process is left
// (the program allows a single instance) and then starts CaldeRia.exe from its own folder again.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Updater
{
    internal static class Program
    {
        private static void Main()
        {
            while (Process.GetProcessesByName("CaldeRia").Length > 0)
                Thread.Sleep(500);
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Process.Start(new ProcessStartInfo(Path.Combine(folder, "CaldeRia.exe")) { WorkingDirectory = folder });
        }
    }
}
