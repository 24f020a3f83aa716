/*
 * Writes fake 3ds Max and Maya install keys into the registry, then checks what _3DMAXPlugin and
 * MAYAPlugin report through IsProductExist. The tests show the mapping from key to result. 3dsMax
 * version key 15.0 reports "2013" and 16.0 reports "2014". A Maya version key of 2016 reports
 * "2016". The install path is read from Installdir or MAYA_INSTALL_LOCATION. Every test clears the
 * whole AutoDesk tree before and after it runs, so keys left by one test cannot make another one
 * pass.
 */
using CaldeRia.ClassLib;
using Microsoft.Win32;
using Xunit;

namespace CaldeRia.Tests
{
    /// <summary>
    /// Writes the keys that 3ds Max and Maya leave under HKLM\SOFTWARE\AutoDesk into Mono's own
    /// registry and detects them through the plugin classes.
    /// </summary>
    public class PluginDetectionTests
    {
        private const string AutoDesk = @"SOFTWARE\AutoDesk";

        private static void ClearAutoDesk()
        {
            // Passing false lets the delete do nothing when the tree is absent, so the first test
            // on a clean registry does not throw.
            Registry.LocalMachine.DeleteSubKeyTree(AutoDesk, false);
        }

        [Fact]
        public void MaxAndMayaAreFoundWithPathAndVersion()
        {
            ClearAutoDesk();
            try
            {
                using (RegistryKey max = Registry.LocalMachine.CreateSubKey(AutoDesk + @"\3dsMax\15.0"))
                {
                    max.SetValue("Installdir", "/opt/3dsMax2013/");
                    // The MAX-1:409 language subkey is created empty, because Installdir already
                    // sits on the version key itself.
                    max.CreateSubKey("MAX-1:409").Dispose();
                }
                using (RegistryKey maya = Registry.LocalMachine.CreateSubKey(AutoDesk + @"\Maya\2016\Setup\InstallPath"))
                {
                    maya.SetValue("MAYA_INSTALL_LOCATION", "/opt/Maya2016/");
                }

                string path, version;
                Assert.True(new _3DMAXPlugin().IsProductExist(out path, out version));
                Assert.Equal("/opt/3dsMax2013/", path);
                Assert.Equal("2013", version);
                Assert.True(new MAYAPlugin().IsProductExist(out path, out version));
                Assert.Equal("/opt/Maya2016/", path);
                Assert.Equal("2016", version);
            }
            finally
            {
                ClearAutoDesk();
            }
        }

        [Fact]
        public void MaxInstallDirFallsBackToLanguageKey()
        {
            ClearAutoDesk();
            try
            {
                // Here Installdir exists only on the language subkey, not on the 16.0 key, so
                // detection has to read it from that subkey.
                using (RegistryKey lang = Registry.LocalMachine.CreateSubKey(AutoDesk + @"\3dsMax\16.0\MAX-1:409"))
                {
                    lang.SetValue("Installdir", "/opt/3dsMax2014/");
                }

                string path, version;
                Assert.True(new _3DMAXPlugin().IsProductExist(out path, out version));
                Assert.Equal("/opt/3dsMax2014/", path);
                Assert.Equal("2014", version);
            }
            finally
            {
                ClearAutoDesk();
            }
        }

        [Fact]
        public void AbsentKeysAreNotFound()
        {
            ClearAutoDesk();
            // The Maya Setup key exists but has no InstallPath below it. Maya must still be
            // reported absent, with an empty path.
            using (Registry.LocalMachine.CreateSubKey(AutoDesk + @"\Maya\2016\Setup")) { }
            try
            {
                string path, version;
                Assert.False(new _3DMAXPlugin().IsProductExist(out path, out version));
                Assert.False(new MAYAPlugin().IsProductExist(out path, out version));
                Assert.Equal(string.Empty, path);
            }
            finally
            {
                ClearAutoDesk();
            }
        }
    }
}
