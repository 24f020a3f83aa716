/*
 * Builds zip archives with SharpZipLib from files and folder trees, and extracts zip archives back
 * to disk. The methods that take a path array expand it through GetDirectoryFiles into one flat
 * list, in which empty folders appear as paths ending in "/". They then stream every listed file
 * through a 4096-byte buffer into a ZipOutputStream. These methods, and the one taking file-folder
 * pairs, reset the two progress counters at the start and raise the completed count as entries are
 * written, so another caller can poll progress. Some variants wrap every entry in a fixed top
 * folder and append an empty "Output\" folder entry. UnZipFile reads the entries in order and
 * writes them under a target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System.Text.RegularExpressions;
using System.Linq;
using System.Dynamic;

namespace CaldeRia.Utility
{
    /// <summary>
    /// The two counters are the only state kept between calls. Every list-based zip method
    /// overwrites both of them at its start, so two such calls running at the same time on one
    /// instance would mix their progress values.
    /// </summary>
    public class ZipHelper
    {
        #region 属性

        /// <summary>
        /// Set to the number of collected paths, which includes the "/"-terminated markers for
        /// empty folders, or to the number of file-folder pairs.
        /// </summary>
        private int totalZipFileCount; // 总文件数
        /// <summary>
        /// Raised by one after an entry is handled without an exception. In the methods that skip
        /// failed files it can end below the total.
        /// </summary>
        private int completeZipFileCount; // 已完成文件数
        /// <summary>
        /// The setter is public, but each zip method replaces the value at its start, so a value
        /// set from outside lasts only until the next call.
        /// </summary>
        public int TotalZipFileCount
        {
            get { return totalZipFileCount; }
            set { totalZipFileCount = value; }
        }

        /// <summary>
        /// Read together with TotalZipFileCount to give progress. For example, 3 of 10 means three
        /// entries have been handled so far.
        /// </summary>
        public int CompletedZipFileCount
        {
            get { return completeZipFileCount; }
            set { completeZipFileCount = value; }
        }
        #endregion

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="strZipPath">压缩包路径</param>
        /// <param name="strZipTopDirectoryPath">要压缩的目录</param>
        /// <param name="intZipLevel">压缩率0(无压缩)-9(压缩率最高)</param>
        /// <param name="strPassword">密码</param>
        /// 例如 c:\1\1.txt c:\1.txt(只是获取c盘粗下的1.txt文件),notice:目录格式 c:\，c:\1（第一个后面多加个斜杠），若是使用的文件夹选取框，则path属性不要后面加"\"。
        /// <returns></returns>
        public bool ZipRenderFiles(string strZipPath, string strZipTopDirectoryPath, int intZipLevel, string strPassword, string[] filesOrDirectoriesPaths)
        {
            LogHelper.WriteLog("ZipRenderFiles Start");
            try
            {
                #region 获取所有文件到集合里
                // Paths that are neither an existing file nor an existing directory are left out
                // silently and never reach the archive.
                List<string> filesAndDirectories = new List<string>();
                if (filesOrDirectoriesPaths.Length > 0)
                {
                    for (int i = 0; i < filesOrDirectoriesPaths.Length; i++)
                    {
                        // The file check comes first, so a path that names a file is added as it
                        // is, and only directories are expanded.
                        if (File.Exists(filesOrDirectoriesPaths[i]))
                        {
                            filesAndDirectories.Add(filesOrDirectoriesPaths[i]);
                        }
                        else if (Directory.Exists(filesOrDirectoriesPaths[i]))
                        {
                            // Adds every file below the folder at any depth, plus a "/"-terminated
                            // marker for each folder that has no content.
                            GetDirectoryFiles(filesOrDirectoriesPaths[i], filesAndDirectories);
                        }
                    }

                }

                #endregion
                #region 开始添加文件到压缩包
                // The total counts folder markers as well. This method skips those markers but
                // still counts them as completed below, so on success the completed count reaches
                // the total.
                TotalZipFileCount = filesAndDirectories.Count;
                CompletedZipFileCount = 0;
                // An empty list, including the case where every given path was missing, returns
                // false without creating the archive file.
                if (filesAndDirectories.Count > 0)
                {
                    LogHelper.WriteLog("ZipOutputStream Start");
                    // File.Create replaces any existing file at strZipPath.
                    ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(strZipPath)); //生成压缩包
                    zipOutputStream.SetLevel(intZipLevel);
                    // Set before the first PutNextEntry call, so every entry added below is
                    // written with this password setting.
                    zipOutputStream.Password = strPassword;

                    for (int i = 0; i < filesAndDirectories.Count; i++)
                    {
                        var zipFile = filesAndDirectories[i];
                        try
                        {
                            // Only real files are written. The empty-folder markers from
                            // GetDirectoryFiles end in "/" and are passed over, so empty folders
                            // do not appear in this archive.
                            if (zipFile.Substring(zipFile.Length - 1) != @"/")
                            {
                                //业务特点，压缩时支持同时选择多个文件或者多个文件夹进行压缩
                                //解压时需要建一个TOPPROJECTINPUTFOLDERNAME文件夹，然后把传入的文件或者文件夹都放到该文件中
                                string entry = CONSTANT.TOPPROJECTINPUTFOLDERNAME + @"\" + Path.GetFileName(zipFile);//entry表示压缩文件夹下的相对路径或者文件名
                                // Only the file name is kept. C:\a\x.txt and C:\a\b\y.txt both
                                // land directly under the top folder as x.txt and y.txt.
                                ZipEntry zipEntry = new ZipEntry(GetString(entry));
                                // Marks the entry name as UTF-8, so names with non-ASCII
                                // characters keep their characters when they are read back.
                                zipEntry.IsUnicodeText = true;
                                // The entry carries the time of zipping, not the source file's
                                // modification time.
                                zipEntry.DateTime = DateTime.Now;
                                zipOutputStream.PutNextEntry(zipEntry);

                                byte[] data = new byte[4096]; //缓存区
                                using (FileStream fsr = File.OpenRead(zipFile))
                                {
                                    int count;
                                    // The loop ends on the first read that returns 0 bytes. That
                                    // final pass writes 0 bytes, which changes nothing.
                                    do
                                    {
                                        count = fsr.Read(data, 0, data.Length);
                                        zipOutputStream.Write(data, 0, count);
                                    }
                                    while (count > 0);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure on one file aborts the whole archive here, unlike the
                            // manual-upload methods that skip the file and go on. The archive
                            // file is closed before the failure is passed on.
                            zipOutputStream.Close();
                            throw ex;
                        }
                        // Also runs for the skipped folder markers, so they count toward progress
                        // too.
                        CompletedZipFileCount += 1;
                    }
                    //最后写死个outpu文件夹
                    ZipEntry entryOut = new ZipEntry(@"Output\");
                    entryOut.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entryOut);

                    // Finish writes the archive's central directory. Without it the archive cannot
                    // be read. Close then releases the file opened by File.Create.
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                    LogHelper.WriteLog("ZipRenderFiles End");
                    return true;
                }
                else
                {
                    // No archive file exists in this case.
                    return false;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Passes any failure on to the caller, so this method reports errors by throwing,
                // not by returning false.
                throw ex;
            }
        }

        /// <summary>
        /// Builds the archive from explicit file and folder pairs instead of scanning folders.
        /// FilePath must name a readable file, because it is opened directly with no directory
        /// expansion, and every file goes under TOPPROJECTINPUTFOLDERNAME in the folder given by
        /// its pair. With no pairs, an archive holding only the two fixed folders is still written.
        /// </summary>
        public bool ZipPluginUploadFiles(string strZipPath, List<ZipFileFolderStru> fileFolders, int intZipLevel, string strPassword)
        {
            LogHelper.WriteLog("ZipPluginUploadFiles Start");
            try
            {
                #region 开始添加文件到压缩包
                // Every pair counts as one file. There are no folder markers here.
                TotalZipFileCount = fileFolders.Count;
                CompletedZipFileCount = 0;
                if (fileFolders.Count > 0)
                {
                    LogHelper.WriteLog("ZipOutputStream Start");
                    ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(strZipPath)); //生成压缩包
                    zipOutputStream.SetLevel(intZipLevel);
                    zipOutputStream.Password = strPassword;

                    for (int i = 0; i < fileFolders.Count; i++)
                    {
                        // Only the file name of FilePath is used in the entry. Its source folders
                        // on disk do not affect where it lands in the archive.
                        var zipFile = fileFolders[i].FilePath;
                        // Folder may use "/" or "\"; it is normalised to "\" and trimmed of
                        // leading and trailing "\" so exactly one separator joins it to the file
                        // name. For Folder "/a/b/" and file "x.txt" the entry is
                        // TOPPROJECTINPUTFOLDERNAME + "\a\b\x.txt". A null Folder puts the file
                        // directly under it.
                        var strFoldersWithOutZipFileName = fileFolders[i].Folder?.Replace('/', '\\');
                        try
                        {
                            //业务特点，压缩时支持同时选择多个文件或者多个文件夹进行压缩
                            //解压时需要建一个TOPPROJECTINPUTFOLDERNAME文件夹，然后把传入的文件或者文件夹都放到该文件中
                            if (!string.IsNullOrEmpty(strFoldersWithOutZipFileName))
                                strFoldersWithOutZipFileName = strFoldersWithOutZipFileName.Trim(new char[] { '\\' }) + "\\";
                            // With a null or empty Folder this becomes TOPPROJECTINPUTFOLDERNAME +
                            // "\" + the file name.
                            string entry = CONSTANT.TOPPROJECTINPUTFOLDERNAME + @"\" + strFoldersWithOutZipFileName + Path.GetFileName(zipFile);//entry表示压缩文件夹下的相对路径或者文件名
                            ZipEntry zipEntry = new ZipEntry(GetString(entry));
                            zipEntry.IsUnicodeText = true;
                            zipEntry.DateTime = DateTime.Now;
                            zipOutputStream.PutNextEntry(zipEntry);

                            var buffer = new byte[4096]; //缓存区
                            using (var fsr = File.OpenRead(zipFile))
                            {
                                int count;
                                do
                                {
                                    count = fsr.Read(buffer, 0, buffer.Length);
                                    zipOutputStream.Write(buffer, 0, count);
                                }
                                while (count > 0);
                                fsr.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on any pair closes the archive file and ends the whole
                            // call with the exception.
                            zipOutputStream.Close();
                            throw ex;
                        }
                        CompletedZipFileCount += 1;
                    }
                    //最后写死个outpu文件夹
                    ZipEntry entryOut = new ZipEntry(@"Output\");
                    entryOut.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entryOut);

                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                    LogHelper.WriteLog("ZipPluginUploadFiles End");
                    return true;
                }
                else
                {
                    // Unlike ZipRenderFiles, an empty input still creates an archive, holding just
                    // the top input folder and the Output folder, and returns true.
                    ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(strZipPath)); //生成压缩包
                    zipOutputStream.SetLevel(intZipLevel);
                    zipOutputStream.Password = strPassword;

                    // The trailing backslash makes this a folder entry, so the empty top folder
                    // still exists after extraction.
                    ZipEntry entry = new ZipEntry(CONSTANT.TOPPROJECTINPUTFOLDERNAME + @"\");
                    entry.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entry);

                    //最后写死个output文件夹
                    ZipEntry entryOut = new ZipEntry(@"Output\");
                    entryOut.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entryOut);

                    zipOutputStream.Finish();
                    zipOutputStream.Close();

                    LogHelper.WriteLog("ZipPluginUploadFiles End");
                    return true;
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Entry names are the file paths with strZipTopDirectoryPath removed, optionally prefixed
        /// by the last folder name of that path. A file that fails is skipped. Any other failure
        /// returns false instead of throwing. No Output folder is added.
        /// </summary>
        public bool ZipManualUploadFiles(string strZipPath, string strZipTopDirectoryPath, int intZipLevel, string strPassword, string[] filesOrDirectoriesPaths, bool WithRootPath)
        {
            LogHelper.WriteLog("ZipManualUploadFiles Start");
            try
            {
                #region 获取所有文件到集合里
                List<string> filesAndDirectories = new List<string>();
                if (filesOrDirectoriesPaths.Length > 0)
                {
                    for (int i = 0; i < filesOrDirectoriesPaths.Length; i++)
                    {
                        if (File.Exists(filesOrDirectoriesPaths[i]))
                        {
                            filesAndDirectories.Add(filesOrDirectoriesPaths[i]);
                        }
                        else if (Directory.Exists(filesOrDirectoriesPaths[i]))
                        {
                            GetDirectoryFiles(filesOrDirectoriesPaths[i], filesAndDirectories);
                        }
                    }

                }

                #endregion
                #region 开始添加文件到压缩包
                TotalZipFileCount = filesAndDirectories.Count;
                CompletedZipFileCount = 0;
                if (filesAndDirectories.Count > 0)
                {
                    LogHelper.WriteLog("ZipOutputStream Start");
                    ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(strZipPath)); //生成压缩包
                    zipOutputStream.SetLevel(intZipLevel);
                    zipOutputStream.Password = strPassword;
                    // strRootPath prefixes empty-folder entries, while strRootPathWithFile
                    // prefixes file entries whose remainder starts with "\". Both stay empty
                    // unless WithRootPath is true.
                    string strRootPath = "";
                    string strRootPathWithFile = "";
                    if (WithRootPath)
                    {
                        // TrimEnd lets a trailing "\" be given or not; for "C:\proj\" the index
                        // points at the "\" after "C:" and the name taken is "proj".
                        var index = strZipTopDirectoryPath.TrimEnd('\\').LastIndexOf("\\");
                        var rootPath = strZipTopDirectoryPath.TrimEnd('\\').Substring(index + 1) + @"\";
                        // For "C:\proj" this gives strRootPathWithFile "\proj" and strRootPath
                        // "proj\".
                        strRootPathWithFile = @"\" + strZipTopDirectoryPath.TrimEnd('\\').Substring(index + 1);
                        strRootPath = rootPath;
                    }
                    for (int i = 0; i < filesAndDirectories.Count; i++)
                    {
                        var zipFile = filesAndDirectories[i];
                        try
                        {
                            // A trailing "/" marks an empty folder that GetDirectoryFiles found.
                            // It becomes a folder entry with no data.
                            if (zipFile.Substring(zipFile.Length - 1) == @"/")
                            {
                                // Replace removes the top path wherever it occurs. With top
                                // "C:\proj\", the marker "C:\proj\empty/" becomes "empty/", or
                                // "proj\empty/" when WithRootPath is set.
                                string entryName = zipFile.Replace(strZipTopDirectoryPath, "");
                                if (entryName.StartsWith(@"/"))
                                {
                                    entryName = entryName.Substring(1);
                                }
                                entryName = strRootPath + entryName;
                                ZipEntry entry = new ZipEntry(GetString(entryName));
                                entry.IsUnicodeText = true;
                                entry.DateTime = DateTime.Now;
                                zipOutputStream.PutNextEntry(entry);
                            }
                            else
                            {
                                // With top "C:\proj" and file "C:\proj\src\a.cs" the entry becomes
                                // "\src\a.cs". An empty top path keeps only the file name.
                                string entry = strZipTopDirectoryPath.Length > 0 ? zipFile.Replace(strZipTopDirectoryPath, "") : Path.GetFileName(zipFile);//entry表示压缩文件夹下的相对路径或者文件名
                                // The prefix is added only when the remainder begins with "\",
                                // which happens when the top path was given without a trailing
                                // backslash. For example, "\src\a.cs" becomes "\proj\src\a.cs".
                                if (WithRootPath && entry.StartsWith(@"\"))
                                    entry = strRootPathWithFile + entry;
                                ZipEntry zipEntry = new ZipEntry(GetString(entry));
                                zipEntry.IsUnicodeText = true;
                                zipEntry.DateTime = DateTime.Now;
                                zipOutputStream.PutNextEntry(zipEntry);

                                byte[] data = new byte[4096]; //缓存区
                                using (FileStream fsr = File.OpenRead(zipFile))
                                {
                                    int count;
                                    do
                                    {
                                        count = fsr.Read(data, 0, data.Length);
                                        zipOutputStream.Write(data, 0, count);
                                    }
                                    while (count > 0);
                                    fsr.Close();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // A file that fails is left out of the archive and is not counted as
                            // completed, and the loop goes on with the next path.
                            continue;
                        }
                        CompletedZipFileCount += 1;
                    }

                    // The archive is closed here only when the loop finishes. If an error is
                    // thrown between File.Create and this point, the outer catch returns false.
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                    LogHelper.WriteLog("ZipManualUploadFiles End");
                    return true;
                }
                else
                {
                    return false;
                }
                #endregion
            }
            catch (Exception)
            {
                // Errors outside the per-file loop, such as an invalid strZipPath, are reported as
                // false instead of as an exception.
                return false;
            }
        }

        /// <summary>
        /// Works like ZipManualUploadFiles but puts every entry under TOPPROJECTINPUTFOLDERNAME. It
        /// writes that folder entry first and the Output folder entry last. A failed file is
        /// skipped. An empty input still produces an archive with the two folders and returns true.
        /// </summary>
        public bool ZipManualUploadProject(string strZipPath, string strZipTopDirectoryPath, int intZipLevel, string strPassword, string[] filesOrDirectoriesPaths)
        {
            try
            {
                #region 获取所有文件到集合里
                List<string> filesAndDirectories = new List<string>();
                if (filesOrDirectoriesPaths.Length > 0)
                {
                    for (int i = 0; i < filesOrDirectoriesPaths.Length; i++)
                    {
                        if (File.Exists(filesOrDirectoriesPaths[i]))
                        {
                            filesAndDirectories.Add(filesOrDirectoriesPaths[i]);
                        }
                        else if (Directory.Exists(filesOrDirectoriesPaths[i]))
                        {
                            GetDirectoryFiles(filesOrDirectoriesPaths[i], filesAndDirectories);
                        }
                    }

                }

                #endregion
                #region 开始添加文件到压缩包
                TotalZipFileCount = filesAndDirectories.Count;
                CompletedZipFileCount = 0;
                if (filesAndDirectories.Count > 0)
                {
                    ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(strZipPath)); //生成压缩包
                    zipOutputStream.SetLevel(intZipLevel);
                    zipOutputStream.Password = strPassword;

                    //添加输入文件夹
                    ZipEntry entry = new ZipEntry(CONSTANT.TOPPROJECTINPUTFOLDERNAME + @"\");
                    entry.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entry);
                    // Prefix shared by every entry below, so the whole input lands inside the top
                    // folder when extracted.
                    string inputFolder = CONSTANT.TOPPROJECTINPUTFOLDERNAME + @"\";
                    for (int i = 0; i < filesAndDirectories.Count; i++)
                    {
                        var zipFile = filesAndDirectories[i];
                        try
                        {
                            if (zipFile.Substring(zipFile.Length - 1) == @"/")
                            {
                                // With top "C:\proj\", the marker "C:\proj\empty/" becomes
                                // "empty/" and then TOPPROJECTINPUTFOLDERNAME + "\empty/".
                                string entryName = zipFile.Replace(strZipTopDirectoryPath, "");
                                if (entryName.StartsWith(@"/"))
                                {
                                    entryName = entryName.Substring(1);
                                }
                                entryName = inputFolder + entryName;
                                ZipEntry zipEntry = new ZipEntry(GetString(entryName));
                                zipEntry.IsUnicodeText = true;
                                zipEntry.DateTime = DateTime.Now;
                                zipOutputStream.PutNextEntry(zipEntry);
                            }
                            else
                            {
                                // With top "C:\proj\", the file "C:\proj\src\a.cs" becomes
                                // "src\a.cs" and then TOPPROJECTINPUTFOLDERNAME + "\src\a.cs". An
                                // empty top path keeps only the file name.
                                string entryName = strZipTopDirectoryPath.Length > 0 ? zipFile.Replace(strZipTopDirectoryPath, "") : Path.GetFileName(zipFile);
                                if (entryName.StartsWith(@"/"))
                                {
                                    entryName = entryName.Substring(0);
                                }
                                entryName = inputFolder + entryName;
                                ZipEntry zipEntry = new ZipEntry(GetString(entryName));
                                zipEntry.IsUnicodeText = true;
                                zipEntry.DateTime = DateTime.Now;
                                zipOutputStream.PutNextEntry(zipEntry);

                                byte[] data = new byte[4096]; //缓存区
                                using (FileStream fsr = File.OpenRead(zipFile))
                                {
                                    int count;
                                    do
                                    {
                                        count = fsr.Read(data, 0, data.Length);
                                        zipOutputStream.Write(data, 0, count);
                                    }
                                    while (count > 0);

                                    fsr.Close();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        // Counts only files and folder markers that were written without an
                        // exception.
                        CompletedZipFileCount += 1;
                    }
                    //最后写死个outpu文件夹
                    ZipEntry entryOut = new ZipEntry(@"Output\");
                    entryOut.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entryOut);

                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                    return true;
                }
                else
                {
                    // An empty or entirely missing input still yields an archive that holds just
                    // the top input folder and the Output folder.
                    ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(strZipPath)); //生成压缩包
                    zipOutputStream.SetLevel(intZipLevel);
                    zipOutputStream.Password = strPassword;

                    //添加输入文件夹
                    ZipEntry entry = new ZipEntry(CONSTANT.TOPPROJECTINPUTFOLDERNAME + @"\");
                    entry.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entry);

                    //最后写死个outpu文件夹
                    ZipEntry entryOut = new ZipEntry(@"Output\");
                    entryOut.DateTime = DateTime.Now;
                    zipOutputStream.PutNextEntry(entryOut);

                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                    return true;
                }
                #endregion
            }
            catch (Exception)
            {
                // Any failure outside the per-file loop is reported as false, not thrown.
                return false;
            }
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="strZipPath">压缩包路径</param>
        /// <param name="strZipTopDirectoryPath">要压缩的目录</param>
        /// <param name="intZipLevel">压缩率0(无压缩)-9(压缩率最高)</param>
        /// <param name="strPassword">密码</param>
        /// 例如 c:\1\1.txt c:\1.txt(只是获取c盘粗下的1.txt文件),notice:目录格式 c:\，c:\1（第一个后面多加个斜杠），若是使用的文件夹选取框，则path属性不要后面加"\"。
        /// <returns></returns>
        public bool ZipFile(string strZipPath, string strZipTopDirectoryPath, int intZipLevel, string strPassword, string[] filesOrDirectoriesPaths)
        {
            // Entry names are the paths relative to strZipTopDirectoryPath. No fixed top or Output
            // folders are added, failed files are skipped, and other failures return false.
            try
            {
                #region 获取所有文件到集合里
                List<string> filesAndDirectories = new List<string>();
                if (filesOrDirectoriesPaths.Length > 0)
                {
                    for (int i = 0; i < filesOrDirectoriesPaths.Length; i++)
                    {
                        if (File.Exists(filesOrDirectoriesPaths[i]))
                        {
                            filesAndDirectories.Add(filesOrDirectoriesPaths[i]);
                        }
                        else if (Directory.Exists(filesOrDirectoriesPaths[i]))
                        {
                            GetDirectoryFiles(filesOrDirectoriesPaths[i], filesAndDirectories);
                        }
                    }

                }

                #endregion
                #region 开始添加文件到压缩包
                TotalZipFileCount = filesAndDirectories.Count;
                CompletedZipFileCount = 0;
                if (filesAndDirectories.Count > 0)
                {
                    ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(strZipPath)); //生成压缩包
                    zipOutputStream.SetLevel(intZipLevel);
                    zipOutputStream.Password = strPassword;
                    for (int i = 0; i < filesAndDirectories.Count; i++)
                    {
                        var zipFile = filesAndDirectories[i];
                        try
                        {
                            // An empty-folder marker from GetDirectoryFiles is written as a folder
                            // entry with no data.
                            if (zipFile.Substring(zipFile.Length - 1) == @"/")
                            {
                                //业务需求，压缩文件时填入文件basepath：比如H:/basepath/test/下面包含2个文件，分别是test/source/**.txt test/excute/**.txt,传入以base/test/文件夹目录，待解压缩时，解压后文件夹路径是H:/test/source/下
                                //如果要压缩文件夹则要根目录为第一级文件，比如压缩文件夹test/source/下面文件夹，则压缩机给路径应该是H:/basepath/test/test/
                                //这样source文件夹就是第一级文件
                                string entryName = zipFile.Replace(strZipTopDirectoryPath, "");
                                if (entryName.StartsWith(@"/"))
                                {
                                    entryName = entryName.Substring(1);
                                }
                                // For paths still holding a drive, such as "C:\data\x.txt" when
                                // the top path did not match, group 1 keeps what follows the drive
                                // root, so "C:\data\x.txt" becomes "data\x.txt".
                                Regex re = new Regex(@"\w\:\\(.*)");
                                if (re.IsMatch(entryName))
                                    entryName = re.Match(entryName).Groups[1].Value;
                                ZipEntry zipEntry = new ZipEntry(GetString(entryName));
                                zipEntry.IsUnicodeText = true;
                                zipEntry.DateTime = DateTime.Now;
                                zipOutputStream.PutNextEntry(zipEntry);
                            }
                            else
                            {
                                // With top "H:\basepath\test\", the file
                                // "H:\basepath\test\source\a.txt" gives "source\a.txt", so the
                                // source folder is the first level in the archive.
                                string entryName = zipFile.Replace(strZipTopDirectoryPath, "");
                                if (entryName.StartsWith(@"/"))
                                {
                                    entryName = entryName.Substring(0);
                                }
                                // Applies the same drive-root stripping as for folders, for files
                                // whose path did not contain the top path.
                                Regex re = new Regex(@"\w\:\\(.*)");
                                if (re.IsMatch(entryName))
                                    entryName = re.Match(entryName).Groups[1].Value;
                                ZipEntry zipEntry = new ZipEntry(GetString(entryName));
                                zipEntry.IsUnicodeText = true;
                                zipEntry.DateTime = DateTime.Now;
                                zipOutputStream.PutNextEntry(zipEntry);

                                byte[] data = new byte[4096]; //缓存区
                                using (FileStream fsr = File.OpenRead(zipFile))
                                {
                                    int count;
                                    do
                                    {
                                        count = fsr.Read(data, 0, data.Length);
                                        zipOutputStream.Write(data, 0, count);
                                    }
                                    while (count > 0);

                                    fsr.Close();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        // Skipped files do not reach this line, so the completed count tells how
                        // many entries were written.
                        CompletedZipFileCount += 1;
                    }

                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                    return true;
                }
                else
                {
                    // No archive file is created when nothing was found to compress.
                    return false;
                }
                #endregion
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 递归获取路径下所有文件
        /// </summary>
        /// <param name="strParentDirectoryPath"></param>
        /// <param name="AllFilesPath"></param>
        private void GetDirectoryFiles(string strParentDirectoryPath, List<string> AllFilesPath)
        {
            // Files of a folder are added before the contents of its subfolders, so the result is
            // depth-first. Errors such as a folder that cannot be read are passed on to the
            // calling zip method.
            string[] files = Directory.GetFiles(strParentDirectoryPath);
            for (int i = 0; i < files.Length; i++)
            {
                AllFilesPath.Add(files[i]);
            }
            string[] sonDirectories = Directory.GetDirectories(strParentDirectoryPath);
            for (int i = 0; i < sonDirectories.Length; i++)
            {
                // Each subfolder is walked in full before the next one starts.
                GetDirectoryFiles(sonDirectories[i], AllFilesPath);
            }

            // A folder with neither files nor subfolders is added by its own path and a trailing
            // "/", which the zip methods take as a folder entry.
            if (files.Length == 0 && sonDirectories.Length == 0)
            {
                // Only folders with no content at all get a marker. For C:\a holding only an empty
                // folder b, the list gets "C:\a\b/" and nothing for C:\a itself.
                AllFilesPath.Add(strParentDirectoryPath + "/");
            }
        }

        #region 压缩
        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="dirPath">待压缩的文件夹路径</param>
        /// <param name="zipFilePath">生成的压缩文件路径，为空则默认与待压缩的文件夹同一级目录</param>
        /// <param name="err">出错信息</param>
        /// <returns>是否压缩成功</returns>
        public bool ZipFile(string dirPath, string zipFilePath, out string err, bool excludeZip = false)
        {
            // Compresses only the top-level files of dirPath into flat entries named by file name,
            // at level 9. Subfolders are not included. Problems come back through err and a false
            // result, and the progress counters are not touched.
            err = "";
            // Only the empty string is caught here. A null path fails the Directory.Exists check
            // below and gets the second message.
            if (dirPath == string.Empty)
            {
                err = LangHelper.GetLiteral("Utility.ZipHelper.L1");
                return false;
            }
            if (!Directory.Exists(dirPath))
            {
                err = LangHelper.GetLiteral("Utility.ZipHelper.L2");
                return false;
            }

            //压缩文件为空时默认与压缩文件夹同一级目录
            if (zipFilePath == string.Empty)
            {
                if (dirPath.EndsWith("\\"))
                {
                    //删除最后结尾的一个'\'
                    dirPath = dirPath.Substring(0, dirPath.Length - 1);
                }
                //生成的压缩文件路径
                zipFilePath = dirPath + ".zip";
            }

            try
            {
                string[] filenames = Directory.GetFiles(dirPath);
                //excludeZip用于控制是否排除原有的压缩文件
                if (excludeZip)
                {
                    // The test is case-sensitive, so a file ending in ".ZIP" is still included.
                    filenames = filenames.Where(f => !f.EndsWith(".zip")).ToArray();
                }
                // The using block closes the archive file even when an entry fails partway
                // through.
                using (ZipOutputStream outStream = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    outStream.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        //创建Zip实体
                        ZipEntry entry = new ZipEntry(GetString(Path.GetFileName(file)));
                        entry.IsUnicodeText = true;
                        //设置Zip实体的DateTime为当前日期
                        entry.DateTime = DateTime.Now;
                        //添加
                        outStream.PutNextEntry(entry);

                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            do
                            {
                                //读取文件
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                //写入Zip实体
                                outStream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    outStream.Finish();
                    outStream.Close();
                }
            }
            catch (System.Exception ex)
            {
                // A failure anywhere stops the whole call. The partly written archive file is
                // closed by the using block, and the message is handed back in err.
                err = ex.Message;
                return false;
            }

            return true;
        }
        

        /// <summary>
        /// Same flat, top-level compression as the overload above, with an optional
        /// regular-expression filter, level 6 instead of 9, and logging of its inputs and any
        /// error.
        /// </summary>
        public bool ZipFile(string dirPath, string fileFilterRegular, string zipFilePath, out string err, bool excludeZip = false)
        {
            LogHelper.WriteLog("ZipFile Start");
            LogHelper.WriteLog("dirPath:" + dirPath);
            LogHelper.WriteLog("fileFilterRegular:" + fileFilterRegular);
            LogHelper.WriteLog("zipFilePath" + zipFilePath);
            err = "";
            if (dirPath == string.Empty)
            {
                err = LangHelper.GetLiteral("Utility.ZipHelper.L1");
                LogHelper.WriteLog(err);
                return false;
            }
            if (!Directory.Exists(dirPath))
            {
                err = LangHelper.GetLiteral("Utility.ZipHelper.L2");
                LogHelper.WriteLog(err);
                return false;
            }

            //压缩文件为空时默认与压缩文件夹同一级目录
            if (zipFilePath == string.Empty)
            {
                if (dirPath.EndsWith("\\"))
                {
                    //删除最后结尾的一个'\'
                    dirPath = dirPath.Substring(0, dirPath.Length - 1);
                }
                //生成的压缩文件路径
                zipFilePath = dirPath + ".zip";
            }
            try
            {
                string[] filenames = Directory.GetFiles(dirPath);
                //excludeZip用于控制是否排除原有的压缩文件
                if (excludeZip)
                {
                    filenames = filenames.Where(f => !f.EndsWith(".zip")).ToArray();
                }
                if (!string.IsNullOrEmpty(fileFilterRegular))
                {
                    // The pattern is matched against the full path, not just the name. For
                    // example, "\.txt$" keeps "C:\d\a.txt". An invalid pattern throws inside the
                    // try block and comes back as err.
                    filenames = filenames.Where(f => Regex.IsMatch(f, fileFilterRegular)).ToArray();
                }
                using (ZipOutputStream outStream = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    //设置压缩率，0-9  数字越大，压缩率越高，电脑消耗性能越高
                    outStream.SetLevel(6);
                    byte[] buffer = new byte[4096];
                    // The file set is fixed before this loop. Any file added to dirPath after the
                    // listing is not included.
                    foreach (string file in filenames)
                    {
                        //创建Zip实体
                        ZipEntry entry = new ZipEntry(GetString(Path.GetFileName(file)));
                        entry.IsUnicodeText = true;
                        //设置Zip实体的DateTime为当前日期
                        entry.DateTime = DateTime.Now;
                        //添加
                        outStream.PutNextEntry(entry);

                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            do
                            {
                                //读取文件
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                //写入Zip实体
                                outStream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    outStream.Finish();
                    outStream.Close();
                    LogHelper.WriteLog("ZipFile End");
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
                err = ex.Message;
                return false;
            }
            return true;
        }

        private string GetString(string s)
        {
            // Encoding to UTF-8 and decoding again returns the same text for well-formed strings.
            // A lone surrogate character comes back as U+FFFD.
            byte[] buf = Encoding.UTF8.GetBytes(s);
            return Encoding.UTF8.GetString(buf);
        }

        #endregion

        #region 解压
        /// <summary>
        /// 解压ZIP文件
        /// </summary>
        /// <param name="zipFilePath">待解压文件 </param>
        /// <param name="unZipDir">待解压到的文件夹，为空则与压缩包同名</param>
        /// <param name="err">出错信息</param>
        /// <returns></returns>
        public bool UnZipFile(string zipFilePath, string unZipDir, out string err)
        {
            // Extracts entries one after another into unZipDir and creates folders as they are
            // named. Entries that would resolve outside that folder are skipped. Validation
            // failures and read or write errors come back through err with false.
            err = "";
            if (zipFilePath == string.Empty)
            {
                err = LangHelper.GetLiteral("Utility.ZipHelper.L3");
                return false;
            }
            if (!File.Exists(zipFilePath))
            {
                err = LangHelper.GetLiteral("Utility.ZipHelper.L4");
                return false;
            }
            //解压缩后的文件夹，为空则与压缩文件同名
            if (unZipDir == string.Empty)
                unZipDir = zipFilePath.Replace(Path.GetFileName(zipFilePath), Path.GetFileNameWithoutExtension(zipFilePath));
            // The trailing backslash is needed because entry names are appended by plain
            // concatenation below.
            if (!unZipDir.EndsWith("\\"))
                unZipDir += "\\";
            // This runs before the try block, so failing to create the folder throws instead of
            // setting err.
            if (!Directory.Exists(unZipDir))
                Directory.CreateDirectory(unZipDir);

            try
            {
                // Computed once and compared against every entry. It keeps the trailing backslash,
                // so "C:\in\ab\x" does not count as inside "C:\in\a\".
                string unZipFullDir = Path.GetFullPath(unZipDir);
                using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(zipFilePath)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = zipStream.GetNextEntry()) != null)
                    {
                        // An entry named "..\x.txt" resolves to the parent of unZipDir, fails the
                        // prefix test and is skipped.
                        string entryFullPath = Path.GetFullPath(unZipDir + theEntry.Name);
                        if (!entryFullPath.StartsWith(unZipFullDir, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // A folder entry such as "docs/" gives directoryName "docs" and an empty
                        // fileName, so the folder is created and no file is written.
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        string fileName = Path.GetFileName(theEntry.Name);
                        if (directoryName.Length > 0)
                        {
                            // Creates every missing level of nested folders. It does nothing if
                            // the folders already exist.
                            Directory.CreateDirectory(unZipDir + directoryName);
                        }
                        if (!directoryName.EndsWith("\\"))
                            directoryName += "\\";
                        if (fileName != String.Empty)
                        {
                            // File.Create replaces any existing file with the same name in the
                            // target.
                            using (FileStream streamWriter = File.Create(entryFullPath))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // Read returns data of the current entry only and returns 0 at
                                    // its end, which ends this loop before GetNextEntry moves on.
                                    size = zipStream.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                streamWriter.Close();
                            }
                        }
                    }
                    zipStream.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Files extracted before the failure stay on disk.
                err = ex.Message;
                return false;
            }
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a source file on disk with the folder path it should have inside the archive.
    /// ZipPluginUploadFiles reads it.
    /// </summary>
    public class ZipFileFolderStru
    {
        /// <summary>
        /// Both fields start as null. A null Folder puts the file directly under the archive's top
        /// input folder.
        /// </summary>
        private string filePath = null;
        private string folder = null;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>
        /// May use "/" or "\" separators and may have leading or trailing separators.
        /// ZipPluginUploadFiles normalises it before use.
        /// </summary>
        public string Folder
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
            }
        }
    }
}
