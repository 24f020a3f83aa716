/*
 * Builds one zip archive named by ZipFileName in the PluginUploadPackages folder under the
 * application base directory through a ZipHelper, removing any old archive with that name first.
 * DoJob takes one of three paths. When IsManual is false it zips the FileFolders structure list.
 * When IsManual is true and both IsFolder and IsProject are set, it zips a project under
 * ZipTopDirectoryPath. Otherwise it zips FileNames. The list-of-structures constructor sets
 * IsManual to false, and the file-name constructor defaults to manual-off unless told otherwise.
 * GetProgress packs the helper's completed and total file counts into one decimal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaldeRia.Utility;

namespace CaldeRia.ClassLib
{
    public class ZipJob : IJob
    {
        private List<string> _FileNames;
        private string _ZipFileName;
        private bool _IsManual;
        private string _ZipTopDirectoryPath;
        private bool _IsFolder;
        private bool _IsProject;
        private ZipHelper zipHelper = new ZipHelper();

        /// <summary>
        /// 表示zip文件的文件夹和文件，
        /// </summary>
        private List<ZipFileFolderStru> _FileFolders;

        /// <summary>
        /// 获取进度
        /// </summary>
        /// <returns></returns>
        public override decimal GetProgress()
        {
            base.GetProgress();
            // Repeats s n times; a zero or negative n yields an empty string.
            Func<string, int, string> zeroString = delegate(string s, int n)
               {
                   string str = string.Empty;
                   for (int i = 0; i < n; i++)
                   {
                       str += s;
                   }
                   return str;
               };

            // Packs two counts as digits, not as a ratio. With 3 of 10 files the string is
            // "0.0000000300000010", so reading it back means splitting the fractional digits into
            // two 8-digit counts. A count longer than 8 digits gets no padding and shifts the
            // layout.
            string strProgress = string.Format("0.{0}{1}{2}{3}",
                zeroString("0", 8 - zipHelper.CompletedZipFileCount.ToString().Length), zipHelper.CompletedZipFileCount.ToString(),
                zeroString("0", 8 - zipHelper.TotalZipFileCount.ToString().Length), zipHelper.TotalZipFileCount);

            Progress = Convert.ToDecimal(strProgress);

            return Progress;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ZipJob() { }

        /// <summary>
        /// Optional arguments default to the non-manual path, no top directory, and neither the
        /// folder nor the project mode.
        /// </summary>
        public ZipJob(List<string> fileNames, string zipFileName, bool isManual = false, string zipTopDirectoryPath = "", bool isFolder = false, bool isProject = false)
        {
            this.FileNames = fileNames;
            this.ZipFileName = zipFileName;
            this.IsManual = isManual;
            this.IsFolder = isFolder;
            this.IsProject = isProject;
            this.ZipTopDirectoryPath = zipTopDirectoryPath;
        }

        /// <summary>
        /// Leaves FileNames null and IsFolder and IsProject false, so DoJob takes the FileFolders
        /// branch.
        /// </summary>
        public ZipJob(List<ZipFileFolderStru> fileFolders, string zipFileName)
        {
            this.ZipFileName = zipFileName;
            this.FileFolders = fileFolders;
            this.IsManual = false;
        }

        public List<string> FileNames
        {
            get { return _FileNames; }
            set { _FileNames = value; }
        }

        public string ZipFileName
        {
            get { return _ZipFileName; }
            set { _ZipFileName = value; }
        }

        public bool IsManual
        {
            get { return _IsManual; }
            set { _IsManual = value; }
        }

        public string ZipTopDirectoryPath
        {
            get { return _ZipTopDirectoryPath; }
            set { _ZipTopDirectoryPath = value; }
        }

        public bool IsFolder
        {
            get { return _IsFolder; }
            set { _IsFolder = value; }
        }

        public bool IsProject
        {
            get { return _IsProject; }
            set { _IsProject = value; }
        }

        public List<ZipFileFolderStru> FileFolders
        {
            get { return _FileFolders; }
            set { _FileFolders = value; }
        }


        protected override bool DoJob()
        {
            // For ZipFileName "abc" this is BaseDirectory + "PluginUploadPackages\abc.zip", the
            // file UploadJob later sends.
            string zipName = String.Format("{0}{1}{2}.zip",
                AppDomain.CurrentDomain.BaseDirectory, "PluginUploadPackages\\", _ZipFileName);

            if (!IsManual)
            {
                string zipTopDirectoryPath = this.ZipTopDirectoryPath;
                // Every branch passes compression level 6 and an empty password to the helper.
                int zipLevel = 6;
                string zipPassword = "";

                if (System.IO.File.Exists(zipName))
                {
                    // Deleted first so the helper writes a fresh archive instead of meeting an
                    // existing file.
                    System.IO.File.Delete(zipName);
                }

                if (zipHelper.ZipPluginUploadFiles(zipName, FileFolders, zipLevel, zipPassword))
                {
                    return true;
                }
            }
            else
            {
                // The project helper is used only when both flags are set; any other manual case
                // goes to the file helper, which receives IsFolder itself.
                if (this.IsFolder && this.IsProject)
                {
                    string zipTopDirectoryPath = this.ZipTopDirectoryPath;
                    int zipLevel = 6;
                    string zipPassword = "";
                    // FileNames must be set on the manual paths; Enumerable.ToArray throws
                    // ArgumentNullException on a null list.
                    string[] fileNames = this.FileNames.ToArray<string>();

                    if (System.IO.File.Exists(zipName))
                    {
                        System.IO.File.Delete(zipName);
                    }

                    if (zipHelper.ZipManualUploadProject(zipName, zipTopDirectoryPath, zipLevel, zipPassword, fileNames))
                    {
                        return true;
                    }
                }
                else
                {
                    string zipTopDirectoryPath = this.ZipTopDirectoryPath;
                    int zipLevel = 6;
                    string zipPassword = "";
                    string[] fileNames = this.FileNames.ToArray<string>();

                    if (System.IO.File.Exists(zipName))
                    {
                        System.IO.File.Delete(zipName);
                    }

                    if (zipHelper.ZipManualUploadFiles(zipName, zipTopDirectoryPath, zipLevel, zipPassword, fileNames, this.IsFolder))
                    {
                        return true;
                    }
                }
            }

            // Reached whenever the chosen helper returns false.
            return false;
        }

        protected override void DoJobCompleted(IAsyncResult ar)
        {
            base.DoJobCompleted(ar);
        }

    }
}
