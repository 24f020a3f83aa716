/*
 * Data shape of a download task as filled by ManualClsCreation.CreateDownloadFiles, plus the two
 * path wrappers it lists. Every property is a plain get/set over a private field. DownloadFolder
 * and DownloadFile each carry one Path marked XmlText, so XmlSerializer writes the path as the
 * element's text content.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
    public class ManualDownloadTask
    {
        private string _ID;

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        //目标文件的路径
        private string _TargetRootPath;

        /// <summary>
        /// CreateDownloadFiles sets this to the local target with trailing backslashes removed.
        /// </summary>
        public string TargetRootPath
        {
            get { return _TargetRootPath; }
            set { _TargetRootPath = value; }
        }
        //下载到目标文件后，要将zip文件移动到什么路径
        private string _ZipRootPath;

        /// <summary>
        /// CreateDownloadFiles sets this to the remote root with one trailing slash, such as
        /// "proj/a/". The item paths in both lists are relative to it.
        /// </summary>
        public string ZipRootPath
        {
            get { return _ZipRootPath; }
            set { _ZipRootPath = value; }
        }

        private List<DownloadFolder> _DownloadFolderList;

        /// <summary>
        /// Each entry is relative to ZipRootPath and ends in "/" after CreateDownloadFiles.
        /// </summary>
        public List<DownloadFolder> DownloadFolderList
        {
            get { return _DownloadFolderList; }
            set { _DownloadFolderList = value; }
        }

        private List<DownloadFile> _DownloadFileList;

        /// <summary>
        /// Each entry is relative to ZipRootPath, with no leading or trailing slash after
        /// CreateDownloadFiles.
        /// </summary>
        public List<DownloadFile> DownloadFileList
        {
            get { return _DownloadFileList; }
            set { _DownloadFileList = value; }
        }

        private ExtendInfo _ExtendInfo;

        /// <summary>
        /// Carries the account name and SID taken from CustomerInfo.UserInfo when the task was
        /// built.
        /// </summary>
        public ExtendInfo ExtendInfo
        {
            get { return _ExtendInfo; }
            set { _ExtendInfo = value; }
        }
    }

    public class DownloadFolder
    {
        private string _Path;
        [XmlText]
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
    }

    public class DownloadFile
    {
        private string _Path;

        [XmlText]
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
    }
}
