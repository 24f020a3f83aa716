/*
 * 3ds Max plugin: detects an installed 3ds Max from the registry or an executable path, turns the
 * registry version key into a year that picks the package folder, and names the two Scripts
 * folders plus the client-path and billing files the base class installs. Both files sit inside
 * the first setup folder, so copying that folder installs them.
 */
using System;
using System.Collections.Generic;
using CaldeRia.Utility;
using System.IO;

namespace CaldeRia.ClassLib
{
    public class _3DMAXPlugin : IPlugin
    {
        public override string GetProductName()
        {
            return "3DMAX";
        }
        public override string GetClsType()
        {
            return "CaldeRia.ClassLib._3DMAXPlugin";
        }

        public override bool IsProductExist(out string productSetupPath, out string productVersion)
        {
            productSetupPath = string.Empty;
            productVersion = string.Empty;
            try
            {
                var maxRoot = WRegisterTool.GetRegistryKey(WRegisterTool.WRegisterRootKeyType.HKEY_LOCAL_MACHINE, @"SOFTWARE\AutoDesk\3dsMax");

                // Each subkey is a candidate version; only subkeys that themselves have subkeys
                // are considered.
                if (maxRoot != null && maxRoot.SubKeyCount > 0)
                {
                    string[] max3DKeyNames = maxRoot.GetSubKeyNames();
                    foreach (var max3DKeyName in max3DKeyNames)
                    {
                        var max3DKey = WRegisterTool.GetRegistryKey(WRegisterTool.WRegisterRootKeyType.HKEY_LOCAL_MACHINE, @"SOFTWARE\AutoDesk\3dsMax\" + max3DKeyName);
                        if (max3DKey != null && max3DKey.SubKeyCount > 0)
                        {

                            // Installdir is read from the version key, then from its MAX-1:409
                            // subkey; a version with neither is skipped. An exception from this
                            // first read is not caught locally, so it ends the whole search
                            // through the outer catch.
                            string maxInstallPath = WRegisterTool.GetRegistryValue(WRegisterTool.WRegisterRootKeyType.HKEY_LOCAL_MACHINE, @"SOFTWARE\AutoDesk\3dsMax\" + max3DKeyName, "Installdir");
                            if (string.IsNullOrEmpty(maxInstallPath))
                            {
                                try
                                {
                                    maxInstallPath = WRegisterTool.GetRegistryValue(WRegisterTool.WRegisterRootKeyType.HKEY_LOCAL_MACHINE, @"SOFTWARE\AutoDesk\3dsMax\" + max3DKeyName + @"\MAX-1:409\", "Installdir");
                                }
                                catch
                                {
                                    // A failure reading the fallback key skips this version only.
                                    continue;
                                }
                            }
                            if (string.IsNullOrEmpty(maxInstallPath))
                            {
                                continue;
                            }
                            // The first usable version in registry enumeration order wins.
                            productSetupPath = maxInstallPath;
                            string maxVersion = string.Empty;
                            // Maps internal version numbers to years used as package folder names,
                            // e.g. 15.0 gives 2013.
                            switch (max3DKeyName)
                            {
                                case "16.0":
                                    maxVersion = "2014"; break;
                                case "15.0":
                                    maxVersion = "2013"; break;
                                case "14.0":
                                    maxVersion = "2012"; break;
                                case "13.0":
                                    maxVersion = "2011"; break;
                                case "12.0":
                                    maxVersion = "2010"; break;
                                default:
                                    // Unlisted keys, such as 17.0, are reported as 2014.
                                    maxVersion = "2014"; break;
                            }
                            productVersion = maxVersion;
                            return true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Both out values are still empty here, since they are set only just before the
                // successful return.
                LogHelper.WriteLog(ex,"_3DMAXPlugin.IsProductExist");
            }
            return false;
        }
        public override bool IsProductExist(string productExeFileFullPath, string productVersion)
        {
            if (File.Exists(productExeFileFullPath))
            {
                FileInfo productFileInfo = new FileInfo(productExeFileFullPath);
                // Accepts the executable by name, ignoring case, and only when a Scripts folder
                // sits beside it; productVersion is ignored.
                if (productFileInfo.Name.ToLower() == "3dsmax.exe")
                {
                    if (productFileInfo.Directory.GetDirectories("Scripts").Length > 0) return true;
                }
            }
            return false;
        }

        public override List<string> GetSetupFileNames()
        {
            // Example: install path C:\Apps\3ds Max 2014\ maps \Scripts\Startup\ to C:\Apps\3ds
            // Max 2014\Scripts\Startup\, unless the path contains Maya.
            return new List<string>() { @"\Scripts\hpCloudRenderFarm\", @"\Scripts\Startup\" };
        }

        public override string GetClientSetupPathFileName()
        {
            return @"\Scripts\hpCloudRenderFarm\ClientSetupPath.ini";
        }
        public override string GetBillingSuiteFileName()
        {
            return @"\Scripts\hpCloudRenderFarm\SlaveTypeItems.ini";
        }
    }
}
