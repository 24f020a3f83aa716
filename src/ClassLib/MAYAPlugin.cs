/*
 * Maya plugin: finds an installed Maya through the registry or an executable path, and supplies
 * the relative plug-ins folders, client-path file and billing file that the base class resolves
 * against the package folder and install path, adding bin when the install path contains Maya.
 */
using System;
using System.Collections.Generic;
using CaldeRia.Utility;
using System.IO;

namespace CaldeRia.ClassLib
{
    public class MAYAPlugin : IPlugin
    {
        public override string GetProductName()
        {
            return "MAYA";
        }
        public override string GetClsType()
        {
            return "CaldeRia.ClassLib.MAYAPlugin";
        }
        public override bool IsProductExist(out string productSetupPath, out string productVersion)
        {
            productSetupPath = string.Empty;
            productVersion = string.Empty;

            try
            {
                // Each subkey here is treated as a Maya version and its name becomes
                // ProductVersion unchanged, e.g. subkey 2018 selects package folder MAYA\2018.
                var mayaRoot = WRegisterTool.GetRegistryKey(WRegisterTool.WRegisterRootKeyType.HKEY_LOCAL_MACHINE, @"SOFTWARE\AutoDesk\Maya");
                if (mayaRoot != null && mayaRoot.SubKeyCount > 0)
                {
                    string[] mayaKeyNames = mayaRoot.GetSubKeyNames();
                    foreach (var mayaKeyName in mayaKeyNames)
                    {
                        // A failure reading one subkey is ignored and the next is tried.
                        try
                        {
                            // Reads MAYA_INSTALL_LOCATION under Setup\InstallPath; the first
                            // subkey in enumeration order with a non-empty value wins.
                            string mayaInstallPath = WRegisterTool.GetRegistryValue(WRegisterTool.WRegisterRootKeyType.HKEY_LOCAL_MACHINE, @"SOFTWARE\AutoDesk\Maya\" + mayaKeyName + @"\Setup\InstallPath", "MAYA_INSTALL_LOCATION");
                            if (!string.IsNullOrEmpty(mayaInstallPath))
                            {
                                productSetupPath = mayaInstallPath;

                                string mayaVersion =mayaKeyName;

                                productVersion = mayaVersion;
                                if (productSetupPath != "")
                                {
                                    return true;
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch(Exception ex)
            {
                // Only failures outside the per-subkey loop reach here; the out values stay empty
                // and false is returned.
                LogHelper.WriteLog(ex,"MAYAPlugin.IsProductExist");

            }
            return false;

        }
        public override bool IsProductExist(string productExeFileFullPath, string productVersion)
        {
            if (File.Exists(productExeFileFullPath))
            {
                FileInfo productFileInfo = new FileInfo(productExeFileFullPath);
                // Name match ignores case; productVersion is not used.
                if (productFileInfo.Name.ToLower() == "maya.exe")
                {
                    // Also requires a plug-ins folder beside the executable.
                    if (productFileInfo.Directory.GetDirectories("plug-ins").Length > 0) return true;
                }
            }
            return false;
        }
        public override List<string> GetSetupFileNames()
        {
            // Parent folder first, then each nested folder on its own, because the base copy step
            // takes only files directly inside each listed folder.
            return new List<string>() { @"\plug-ins\", @"\plug-ins\loongCloudRenderFarm\", @"\plug-ins\loongCloudRenderFarm\icons\", @"\plug-ins\loongCloudRenderFarm\Scripts\" };
        }

        public override string GetClientSetupPathFileName()
        {
            // Sits in plug-ins, the first setup entry, so installing copies it;
            // IsPluginUninstalled looks for it under bin\plug-ins.
            return @"\plug-ins\ClientSetupPath.ini";
        }
        public override string GetBillingSuiteFileName()
        {
            return @"\plug-ins\SlaveTypeItems.ini";
        }

    }
}
