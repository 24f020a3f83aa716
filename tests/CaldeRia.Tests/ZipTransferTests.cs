/*
 * Packs and unpacks files with ZipHelper and runs ZipJob to its end. The archives are opened
 * directly with SharpZipLib to check their entry names. MonoLog.Ready is called before the first
 * ZipHelper or ZipJob, since those reach LogHelper. RunToEnd turns ZipJob's asynchronous run into
 * a blocking wait on one PropertyChanged name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CaldeRia.ClassLib;
using CaldeRia.Utility;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace CaldeRia.Tests
{
    /// <summary>
    /// Packing a folder for upload and unpacking a downloaded package (ZipHelper, as ScheduleTasks
    /// uses it for media assets and manual downloads).
    /// </summary>
    public class ZipTransferTests
    {
        [Fact]
        public void FilteredFolderZipUnpacksToTheSameFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "scene.max"), "scene data");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not packed");
            // The archive is written next to the folder, not inside it, so packing does not pick
            // up its own output.
            File.WriteAllText(Path.Combine(folder, "old.zip"), "excluded");
            string zip = folder + ".zip";
            MonoLog.Ready();
            var helper = new ZipHelper();
            string err;

            // Only notes.txt fails the extension pattern. Yet the archive must hold just
            // scene.max, so old.zip is left out even though it matches.
            Assert.True(helper.ZipFile(folder, @"\.(max|zip)$", zip, out err, true), err);
            using (var archive = new ZipFile(zip))
            {
                Assert.Equal(1, archive.Count);
                Assert.Equal("scene.max", archive[0].Name);
            }
            string target = folder + "-out";
            Assert.True(helper.UnZipFile(zip, target, out err), err);

            // The program joins the target folder and the entry name with a backslash.
            Assert.Equal("scene data", File.ReadAllText(target + "\\scene.max"));
        }

        private static List<string> EntryNames(string zip)
        {
            using (var archive = new ZipFile(zip))
            {
                // Directory entries get " dir" appended, so an empty folder entry "maps/" comes
                // back as "maps/ dir" and cannot be mistaken for a file.
                return archive.Cast<ZipEntry>().Select(e => e.Name + (e.IsDirectory ? " dir" : "")).ToList();
            }
        }

        [Fact]
        public void ManualUploadPackKeepsEmptyFoldersAndWholeFileNames()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "maps"));
            File.WriteAllText(Path.Combine(folder, "scene.max"), "scene data");
            // On Linux this is a single file name that contains "C:" and backslashes, standing in
            // for a Windows drive path.
            File.WriteAllText(Path.Combine(folder, "C:\\data\\x.txt"), "drive path");
            MonoLog.Ready();
            var helper = new ZipHelper();

            Assert.True(helper.ZipManualUploadFiles(folder + "-folder.zip", folder, 6, "", new[] { folder }, false));
            // The source file lies outside "/elsewhere", yet the expected entry is "data/x.txt":
            // the drive part and the folder part are both dropped from the stored name.
            Assert.True(helper.ZipFile(folder + "-drive.zip", "/elsewhere", 6, "", new[] { Path.Combine(folder, "C:\\data\\x.txt") }));

            Assert.Contains("maps/ dir", EntryNames(folder + "-folder.zip"));
            Assert.Equal(new List<string> { "data/x.txt" }, EntryNames(folder + "-drive.zip"));
        }

        private static ZipJob RunToEnd(ZipJob job, string lastProperty)
        {
            var ended = new ManualResetEventSlim();
            // The handler is attached before DoJobAsync so that an event raised at once is not
            // missed.
            job.PropertyChanged += (s, e) => { if (e.PropertyName == lastProperty) ended.Set(); };
            job.DoJobAsync();
            // If the awaited property never changes within 10 seconds, the test fails here instead
            // of hanging.
            Assert.True(ended.Wait(10000));
            return job;
        }

        [Fact]
        public void ZipJobCompletesOnlyWhenItsArchiveIsWritten()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "scene.max"), "scene data");
            MonoLog.Ready();

            // The last change a finished run makes is Progress; a failed run only clears IsRunning,
            // which lets polling start it again.
            ZipJob written = RunToEnd(new ZipJob(new List<string> { Path.Combine(folder, "scene.max") }, Guid.NewGuid().ToString("N"), true, folder), "Progress");
            // missing.max does not exist, so this run fails. The wait is on IsRunning, the only
            // change a failed run makes.
            ZipJob failed = RunToEnd(new ZipJob(new List<string> { Path.Combine(folder, "missing.max") }, Guid.NewGuid().ToString("N"), true, folder), "IsRunning");

            Assert.True(written.IsCompleted);
            Assert.False(failed.IsCompleted);
        }
    }
}
