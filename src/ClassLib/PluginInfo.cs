/*
 * Plain state bag for the local plugin situation: whether 3DMAX and the plugin are installed,
 * whether an update exists, the current version as an int, and a MaxPath string. Nothing here
 * computes or checks these values.
 */
namespace CaldeRia.ClassLib
{
    public class PluginInfo
    {
        private bool isInstalled3DMAX;
        public bool IsInstalled3DMAX
        {
            get { return isInstalled3DMAX; }
            set { isInstalled3DMAX = value; }
        }

        private bool isInstalledPlugin;

        public bool IsInstalledPlugin
        {
            get { return isInstalledPlugin; }
            set { isInstalledPlugin = value; }
        }

        private bool isExistUpdate;
        public bool IsExistUpdate
        {
            get { return isExistUpdate; }
            set { isExistUpdate = value; }
        }
        private int currentVersion;
        public int CurrentVersion
        {
            get { return currentVersion; }
            set { currentVersion = value; }
        }

        private string maxPath;
        public string MaxPath
        {
            get { return maxPath; }
            set { maxPath = value; }
        }

    }
}
