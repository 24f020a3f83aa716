/*
 * Builds upload and download task objects from local paths or remote selections. Each task gets a
 * fresh GUID and an ExtendInfo filled from the CustomerInfo.UserInfo account, so that account must
 * be set before any call. The three upload builders differ in how they set the name, zip root and
 * target path. The folder builders gather files through the recursive GetDirectoryFiles, which
 * also lists empty folders as entries. CreateDownloadFiles rewrites the given path lists in place,
 * making them relative to the remote root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CaldeRia.Utility;

namespace CaldeRia.ClassLib
{
    public static class ManualClsCreation
    {
        /// <summary>
        /// Creates an upload of everything under folderPath, named after that folder. The remote
        /// target is the task's own ID.
        /// </summary>
        public static ManualUploadTask CreateUploadProject(string folderPath, string targetRootPath, bool addTimestamp = true)
        {
            ManualUploadTask muTask = new ManualUploadTask();
            muTask.ID = Guid.NewGuid().ToString();
            muTask.IsUploadFolder = true;
            // The name is the text after the last backslash once trailing backslashes are trimmed,
            // so "C:\work\scene\" gives "scene". With no backslash the index is -1, and the whole
            // path is used.
            int index = folderPath.TrimEnd('\\').LastIndexOf("\\");
            string folderName = folderPath.TrimEnd('\\').Substring(index + 1);
            // Appends "@" followed by the local date and the time to the minute, so two calls
            // within the same minute produce the same name.
            if (addTimestamp) folderName += DateTime.Now.ToString("@yyyy-MM-dd HH:mm");
            muTask.Name = folderName;
            // IncludeRootFolder is false here and true in CreateUploadFolder; that flag is the
            // only ZipRootPath difference between the two.
            muTask.ZipRootPath = new ZipRootPath() { Path = folderPath, IncludeRootFolder = false };
            // The target is the task ID plus a slash, so each project upload gets its own
            // GUID-named folder.
            muTask.TargetRootPath = muTask.ID + "/";
            List<string> allFilesPath = new List<string>();
            GetDirectoryFiles(folderPath, allFilesPath);
            muTask.AssetFileList = new List<Asset>();
            // Every collected path becomes an Asset with IsExist false, including entries that
            // GetDirectoryFiles added for empty folders.
            allFilesPath.ForEach(f => { muTask.AssetFileList.Add(new Asset() { Path = f, IsExist = false }); });
            muTask.ExtendInfo = new ExtendInfo() { IsSpaceNotEnough = false, SceneNo = string.Empty, UserName = CustomerInfo.UserInfo.AccountName, UserSID = CustomerInfo.UserInfo.AccountSID };
            return muTask;
        }

        /// <summary>
        /// Creates a folder upload with an empty name whose zip root includes the folder itself.
        /// The file list is collected the same way as in CreateUploadProject.
        /// </summary>
        public static ManualUploadTask CreateUploadFolder(string folderPath, string targetRootPath)
        {
            ManualUploadTask muTask = new ManualUploadTask();
            muTask.ID = Guid.NewGuid().ToString();
            muTask.IsUploadFolder = true;
            muTask.Name = string.Empty;
            muTask.ZipRootPath = new ZipRootPath()
            {
                Path = folderPath,
                IncludeRootFolder = true
            };

            // Unless the target equals CONSTANT.UPLOADTOASSETFOLDERFLAG, slashes are trimmed,
            // every "working/<account name>" is removed, and one slash is appended. With account
            // "acct", "/working/acct/a/b/" gives "a/b/", and "working/acct" alone gives "/".
            if (targetRootPath != CONSTANT.UPLOADTOASSETFOLDERFLAG)
                muTask.TargetRootPath = targetRootPath.Trim('/').Replace("working/" + CustomerInfo.UserInfo.AccountName, "").Trim('/') + "/";
            else
                muTask.TargetRootPath = targetRootPath;

            List<string> allFilesPath = new List<string>();
            GetDirectoryFiles(folderPath, allFilesPath);
            muTask.AssetFileList = new List<Asset>();
            allFilesPath.ForEach(f => { muTask.AssetFileList.Add(new Asset() { Path = f, IsExist = false }); });
            muTask.ExtendInfo = new ExtendInfo() { IsSpaceNotEnough = false, SceneNo = string.Empty, UserName = CustomerInfo.UserInfo.AccountName, UserSID = CustomerInfo.UserInfo.AccountSID };
            return muTask;
        }

        /// <summary>
        /// Wraps the given file paths into one upload task. No directory is walked, and
        /// ZipRootPath.Path is empty.
        /// </summary>
        public static ManualUploadTask CreateUploadFiles(string[] filePaths, string targetRootPath)
         {
             ManualUploadTask muTask = new ManualUploadTask();
            muTask.ID = Guid.NewGuid().ToString();
            muTask.IsUploadFolder = true;
            muTask.Name = string.Empty;
            muTask.ZipRootPath = new ZipRootPath()
            {
                Path = string.Empty,
                IncludeRootFolder = false
            };

            // Same target-path rule as in CreateUploadFolder.
            if (targetRootPath != CONSTANT.UPLOADTOASSETFOLDERFLAG)
                muTask.TargetRootPath = targetRootPath.Trim('/').Replace("working/" + CustomerInfo.UserInfo.AccountName, "").Trim('/') + "/";
            else
                muTask.TargetRootPath = targetRootPath;

            muTask.AssetFileList = new List<Asset>();
            // Paths are used as given, with no existence check.
            filePaths.ToList().ForEach(f => { muTask.AssetFileList.Add(new Asset() { Path = f, IsExist = false }); });
            muTask.ExtendInfo = new ExtendInfo() { IsSpaceNotEnough = false, SceneNo = string.Empty, UserName = CustomerInfo.UserInfo.AccountName, UserSID = CustomerInfo.UserInfo.AccountSID };
            return muTask;
        }

        public static ManualDownloadTask CreateDownloadFiles(List<DownloadFile> downLoadFileList, List<DownloadFolder> downLoadFolderList, string targetRootPath, string rootPath)
        {
            // The lambda is invoked once, right away, with rootPath, so inside it pRootPath always
            // equals rootPath.
            var datafunc = (Func<string, ManualDownloadTask>)((pRootPath) =>
                {
                    ManualDownloadTask mdTask = new ManualDownloadTask();
                    mdTask.ID = Guid.NewGuid().ToString();
                    // The caller's lists are stored by reference and their Path values are
                    // rewritten in place, so the caller also sees the relative paths after this
                    // returns.
                    mdTask.DownloadFileList = downLoadFileList;
                    // Replace removes every occurrence of the root, not just a leading one, and
                    // then slashes are trimmed. With root "proj/a", "proj/a/x.max" gives "x.max".
                    // A null or empty rootPath makes Replace throw.
                    mdTask.DownloadFileList.ForEach(f => { f.Path = f.Path.Replace(pRootPath, "").Trim('/'); });
                    mdTask.DownloadFolderList = downLoadFolderList;
                    // Folder entries get one trailing slash, so "proj/a/tex" becomes "tex/".
                    mdTask.DownloadFolderList.ForEach(f => { f.Path = f.Path.Replace(pRootPath, "").Trim('/') + "/"; });
                    // Only trailing backslashes are trimmed from the local target, so "D:\out\"
                    // becomes "D:\out" and a share path keeps its leading "\\".
                    mdTask.TargetRootPath = targetRootPath.TrimEnd('\\');
                    // The remote root ends up with no leading slash and exactly one trailing
                    // slash, so "/proj/a/" gives "proj/a/".
                    mdTask.ZipRootPath = pRootPath.Trim('/') + "/";
                    mdTask.ExtendInfo = new ExtendInfo() { IsSpaceNotEnough = false, SceneNo = string.Empty, UserName = CustomerInfo.UserInfo.AccountName, UserSID = CustomerInfo.UserInfo.AccountSID };
                    return mdTask;
                });
            return datafunc.Invoke(rootPath);
        }


        /// <summary>
        /// Depth-first walk that appends to the shared list. It adds a directory's own files first,
        /// then each subdirectory's results in turn. A missing or unreadable directory lets the
        /// exception from Directory propagate to the caller.
        /// </summary>
        private static void GetDirectoryFiles(string strParentDirectoryPath, List<string> AllFilesPath)
        {
            string[] AssetPathList = Directory.GetFiles(@strParentDirectoryPath);
            for (int i = 0; i < AssetPathList.Length; i++)
            {
                AllFilesPath.Add(AssetPathList[i]);
            }

            string[] dirArr = Directory.GetDirectories(@strParentDirectoryPath);
            for (int i = 0; i < dirArr.Length; i++)
            {
                GetDirectoryFiles(dirArr[i], AllFilesPath);
            }

            //当是空文件夹时
            if (AssetPathList.Length == 0 && dirArr.Length == 0)
            {
                // The folder's own path is recorded so that an empty folder still yields an entry.
                // A folder holding only empty subfolders adds nothing for itself, because dirArr
                // is not empty.
                AllFilesPath.Add(strParentDirectoryPath);
            }
        }
    }
}
