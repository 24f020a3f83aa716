/*
 * Data shape of an upload task built by the ManualClsCreation builders, plus ZipRootPath, which
 * pairs a local path with an IncludeRootFolder flag. All members are plain get/set properties with
 * no checks. ZipRootPath.Path is marked XmlText, so under XmlSerializer it becomes the element's
 * text rather than a child element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
    public class ManualUploadTask
    {
        private string _ID;

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private bool _IsUploadFolder;

        /// <summary>
        /// All three upload builders set this to true, CreateUploadFiles included.
        /// </summary>
        public bool IsUploadFolder
        {
            get { return _IsUploadFolder; }
            set { _IsUploadFolder = value; }
        }

        private string _Name;

        /// <summary>
        /// Holds the folder name plus a timestamp for project uploads, and is empty for the folder
        /// and file builders.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private ZipRootPath _ZipRootPath;

        public ZipRootPath ZipRootPath
        {
            get { return _ZipRootPath; }
            set { _ZipRootPath = value; }
        }

        private string _TargetRootPath;

        /// <summary>
        /// Holds one of three values depending on the builder: the task ID plus "/", the
        /// CONSTANT.UPLOADTOASSETFOLDERFLAG value, or a relative remote path ending in "/".
        /// </summary>
        public string TargetRootPath
        {
            get { return _TargetRootPath; }
            set { _TargetRootPath = value; }
        }

        private List<Asset> _AssetFileList;

        /// <summary>
        /// Holds one Asset per local file, or per empty folder when built from a directory walk,
        /// and each starts with IsExist false.
        /// </summary>
        public List<Asset> AssetFileList
        {
            get { return _AssetFileList; }
            set { _AssetFileList = value; }
        }

        private ExtendInfo _ExtendInfo;

        public ExtendInfo ExtendInfo
        {
            get { return _ExtendInfo; }
            set { _ExtendInfo = value; }
        }
    }

    public class ZipRootPath
    {
        private bool _IncludeRootFolder;

        public bool IncludeRootFolder
        {
            get { return _IncludeRootFolder; }
            set { _IncludeRootFolder = value; }
        }

        private string _Path;
        [XmlText]
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
    }
}
