/*
 * Holds descriptive data about one installed plugin as plain get/set properties with no checks or
 * logic. InstalledTime is nullable, so a missing install time is kept as null rather than a
 * default date.
 */
using System;

namespace CaldeRia.ClassLib
{
    public class InstalledPluginInfo
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _ClsType;

        public string ClsType
        {
            get { return _ClsType; }
            set { _ClsType = value; }
        }
        /// <summary>
        /// ProductVersion and PluginVersion are separate strings; nothing in this class ties one to
        /// the other, so code that updates one must set the other itself.
        /// </summary>
        private string _ProductVersion;

        public string ProductVersion
        {
            get { return _ProductVersion; }
            set { _ProductVersion = value; }
        }

        private DateTime? _InstalledTime;

        public DateTime? InstalledTime
        {
            get { return _InstalledTime; }
            set { _InstalledTime = value; }
        }

        private string _ProductSetupPath;

        public string ProductSetupPath
        {
            get { return _ProductSetupPath; }
            set { _ProductSetupPath = value; }
        }
        private string _PluginVersion;
        /// <summary>
        /// 版本号
        /// </summary>
        public string PluginVersion
        {
            get { return _PluginVersion; }
            set { _PluginVersion = value; }
        }
    }
}
