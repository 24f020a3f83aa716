using System;
using System.IO;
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
            File.WriteAllText(Path.Combine(folder, "old.zip"), "excluded");
            string zip = folder + ".zip";
            MonoLog.Ready();
            var helper = new ZipHelper();
            string err;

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
    }
}
