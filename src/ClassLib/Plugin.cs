/*
 * Moves three plugin package folders from the application's PluginUploadPackages folder into a
 * PluginPackage folder under the configured MaxPath. PluginInstall only creates the parent and
 * moves; PluginUpdate first deletes the three existing package folders, then moves the new ones
 * in.
 */
using System;
using System.IO;
using CaldeRia.Utility;
namespace CaldeRia.ClassLib
{
    public class Plugin
    {
        public static void PluginInstall()
        {
            string maxPath = CaldeRia.Utility.CustomerInfo.PluginInfo.MaxPath;
            // Each package becomes its own folder under PluginPackage, which Directory.Move needs
            // to exist.
            Directory.CreateDirectory(maxPath + @"\PluginPackage");
            // Directory.Move throws if the destination already exists, and it removes the source,
            // so a second run finds nothing to move.
            Directory.Move(AppDomain.CurrentDomain.BaseDirectory + @"\PluginUploadPackages\3DMAX1.0", maxPath + @"\PluginPackage\3DMAX1.0");
            Directory.Move(AppDomain.CurrentDomain.BaseDirectory + @"\PluginUploadPackages\3DMAX2.0", maxPath + @"\PluginPackage\3DMAX2.0");
            Directory.Move(AppDomain.CurrentDomain.BaseDirectory + @"\PluginUploadPackages\MAYA1.0", maxPath + @"\PluginPackage\MAYA1.0");
        }

        public static void PluginUpdate()
        {
            string maxPath = CaldeRia.Utility.CustomerInfo.PluginInfo.MaxPath;
            // All three folders must exist, since deleting a missing folder throws and stops the
            // update.
            DirectoryInfo dir3Max1 = new DirectoryInfo(maxPath + @"PluginPackage\3DMAX1.0");
            DirectoryInfo dir3Max2 = new DirectoryInfo(maxPath + @"PluginPackage\3DMAX2.0");
            DirectoryInfo dirMaya = new DirectoryInfo(maxPath + @"PluginPackage\MAYA1.0");
            dir3Max1.Delete(true);
            dir3Max2.Delete(true);
            dirMaya.Delete(true);

            // Deletes happen before any move, so a failed move here leaves that package folder
            // gone.
            Directory.Move(AppDomain.CurrentDomain.BaseDirectory + @"\PluginUploadPackages\3DMAX1.0", maxPath + @"\PluginPackage\3DMAX1.0");
            Directory.Move(AppDomain.CurrentDomain.BaseDirectory + @"\PluginUploadPackages\3DMAX2.0", maxPath + @"\PluginPackage\3DMAX2.0");
            Directory.Move(AppDomain.CurrentDomain.BaseDirectory + @"\PluginUploadPackages\MAYA1.0", maxPath + @"\PluginPackage\MAYA1.0");
        }
    }
}
