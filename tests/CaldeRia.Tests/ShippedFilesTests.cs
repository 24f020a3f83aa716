using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CaldeRia.ClassLib;
using CaldeRia.Controls;
using CaldeRia.Utility;
using Xunit;

namespace CaldeRia.Tests
{
    /// <summary>
    /// The files that the program reads at run time, as the build ships them to the output folder.
    /// </summary>
    public class ShippedFilesTests
    {
        private static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The program joins BaseDirectory + "\InfoFiles\" + name; on Linux that is one file name
        /// with backslashes in it, so the shipped file is put there first.
        /// </summary>
        private static void PlaceInfoFile(string name)
        {
            File.Copy(Path.Combine(Output, "InfoFiles", name), Output + @"\InfoFiles\" + name, true);
        }

        [Fact]
        public void TopMenuLoadsTheFourPages()
        {
            PlaceInfoFile("TopMenu.xhy");

            List<TopMenuItem> menu = LocalInfo<List<TopMenuItem>>.Load("TopMenu");

            Assert.Equal(new[] { "001", "002", "003", "004" }, menu.Select(m => m.Code));
            Assert.Equal(new[] { "CaldeRia.Content.ucRenderRequest", "CaldeRia.Content.ucManualTask", "CaldeRia.Content.ucPluginInstallation", "CaldeRia.Content.ucMessage" }, menu.Select(m => m.ItemUrl));
        }

        [Fact]
        public void OperationGuideAndUpdaterFilesLoad()
        {
            PlaceInfoFile("OperationGuideInfo.xhy");

            List<OperationGuideInfo> guide = LocalInfo<List<OperationGuideInfo>>.Load("OperationGuideInfo");

            foreach (string page in new[] { "MainWindow", "ucPluginInstallation", "ucTransmissionTask" })
                Assert.Contains(guide, g => g.PageName == page && g.PageIndex == 0);
            XmlSerializer updater = new XmlSerializer(typeof(AutoUpdater));
            foreach (string file in new[] { "AutoUpdater.xml", "3dMaxPluginUpdater.xml", "MayaPluginUpdater.xml" })
            {
                using (FileStream stream = File.OpenRead(Path.Combine(Output, file)))
                {
                    AutoUpdater read = (AutoUpdater)updater.Deserialize(stream);
                    Assert.False(string.IsNullOrEmpty(read.Version));
                    Assert.False(string.IsNullOrEmpty(read.UpdateFile));
                }
            }
        }
    }
}
