/*
 * Runs as a background job that waits for a rendering request's output on the platform and then
 * fetches each finished output file over FTP into the local output folder of the sub-task it
 * belongs to. DoJob polls the platform's getOutputFileList action until the request reports
 * complete or failed, keeping the last file list it received. It passes each downloadable entry to
 * Download, which transfers one file while holding a lock on the job. The FTP helper's byte
 * counters are shared state: DoJob resets them before each file, and GetProgress and
 * GetInstantMessaging read them to report per-file progress and speed. The completFile list
 * records finished local paths so later passes skip them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CaldeRia.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Converters;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// Holds one request's download state; the FTP helper below is built per instance from static
    /// connection settings, so every job connects to the same host with the same account.
    /// </summary>
    public class DownloadJob : IJob
    {
        /// <summary>
        ///任务编号
        /// </summary>
        private string _taskCode;
        /// <summary>
        /// Sent as requestCode when polling the platform for this request's output files.
        /// </summary>
        public string TaskCode
        {
            get
            {
                return _taskCode;
            }
            set
            {
                _taskCode = value;
            }
        }
        // <summary>
        /// 总数
        /// </summary>
        private int _totalCount;
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                this._totalCount = value;
            }
        }

        /// <summary>
        /// 项目名称
        /// </summary>
        private string _projectDirName;
        /// <summary>
        /// Put unchanged in front of each file's path, with backslashes turned into slashes, to
        /// build the remote FTP path.
        /// </summary>
        public string ProjectDirName
        {
            get
            {
                return _projectDirName;
            }
            set
            {
                this._projectDirName = value;
            }
        }

        /// <summary>
        /// 任务
        /// </summary>
        private List<SubTaskItem> _subTaskList;
        /// <summary>
        /// Matched by ID against each file's taskCode; exactly one item must match, or Single
        /// throws and the whole polling pass is retried after 20 seconds.
        /// </summary>
        public List<SubTaskItem> SubTaskList
        {
            get
            {
                return _subTaskList;
            }
            set
            {
                this._subTaskList = value;
            }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Name of the file currently being transferred, reported by GetInstantMessaging.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// 存储已完成的数据
        /// </summary>
        private List<string> _completFile;
        /// <summary>
        /// Local paths of finished files; DoJob uses it to skip files already fetched and, by its
        /// count, to decide when the job is done.
        /// </summary>
        public List<string> completFile
        {
            get { return _completFile; }
            set { _completFile = value; }
        }

        /// <summary>
        /// 文件源目录
        /// </summary>
        private string _serverFilePath;
        public string ServerFilePath
        {
            get { return _serverFilePath; }
            set { _serverFilePath = value; }
        }

        /// <summary>
        /// 本地目录
        /// </summary>
        private string _localFilePath;
        public string LocalFilePath
        {
            get { return _localFilePath; }
            set { _localFilePath = value; }
        }

        /// <summary>
        /// 下载状态(判断流是否开启)
        /// </summary>
        private bool _isDownload;
        /// <summary>
        /// False while Download is transferring, and set back to true in its finally block even
        /// when the transfer throws.
        /// </summary>
        public bool IsDownload
        {
            get { return _isDownload; }
            set { _isDownload = value; }
        }

        private static string ftpServer = CONSTANT.FTPREMOTEHOST;
        private static string path = CONSTANT.FTPREMOTEPATH;
        private static string userName = CONSTANT.FTPUSERNAME;
        private static string password = CONSTANT.FTPPASSWORD;
        private static int port = CONSTANT.FTPPORT;

        /// <summary>
        /// Its TotalStreamLength and CompletedStreamLength are the byte counters that progress and
        /// speed reporting read.
        /// </summary>
        FTPHelper ftp = new FTPHelper("ftp://" + ftpServer, userName, password);

        protected bool IsPluginSubmit = true;

        /// <summary>
        /// 用于计算瞬时下载速度
        /// </summary>
        private long _lastCompletedStreamLength;
        /// <summary>
        /// Completed byte count at the previous GetInstantMessaging call; reset to 0 at each new
        /// file so the first sample starts fresh.
        /// </summary>
        public long lastCompletedStreamLength
        {
            get { return _lastCompletedStreamLength; }
            set { _lastCompletedStreamLength = value; }
        }

        ///<summary>
        /// 下载完成文件的个数
        /// </summary>
        public static int CompletedCount = 0;

        /// <summary>
        /// 任务状态
        /// </summary>
        public string TaskStatus { get; set; }

        /// <summary>
        /// 任务空构造
        /// </summary>
        public DownloadJob()
        {

        }

        /// <summary>
        /// 任务构造
        /// </summary>
        /// <param name="taskCode"></param>
        /// <param name="projectDirName"></param>
        /// <param name="subTaskList"></param>
        public DownloadJob(string taskCode, string projectDirName, List<SubTaskItem> subTaskList)
        {
            this.TaskCode = taskCode;
            this.ProjectDirName = projectDirName;
            this.SubTaskList = subTaskList;
            // DoJob and GetInstantMessaging use this list directly, so a job built with the empty
            // constructor needs it assigned before running.
            this.completFile = new List<string>();
        }

        /// <summary>
        /// 工作开始方法执行 
        /// </summary>
        /// <returns></returns>
        protected override bool DoJob()
        {

            string errorMsg = string.Empty;
            string cls = string.Empty;

            bool isCompleted = false;
            // "0" means still polling, "1" completed, "-1" failed; once it leaves "0" the platform
            // is no longer queried and the last file list is reused.
            TaskStatus = "0";
            // Waits a minute before the first query, then rechecks every five seconds; while
            // IsSuspended is true the loop only sleeps.
            Thread.Sleep(60000);
            while (true)
            {
                Thread.Sleep(5000);
                if (!IsSuspended)
                {
                    LogHelper.WriteLog("IsSuspended:" + IsSuspended);
                    LogHelper.WriteLog("DownloadJob Start");
                    try
                    {
                        LogHelper.WriteLog("TaskStatus:" + TaskStatus);
                        if (TaskStatus == "0")
                        {

                            LogHelper.WriteLog("getOutputFileList Start");
                            LogHelper.WriteLog("{\"module\":\"renderingService\",\"action\":\"getOutputFileList\",\"requestCode\":\"" + TaskCode + "\",\"userId\":\"" + CustomerInfo.UserInfo.AccountSID + "\"}");
                            string result = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MSPGET, "{\"module\":\"renderingService\",\"action\":\"getOutputFileList\",\"requestCode\":\"" + TaskCode + "\",\"userId\":\"" + CustomerInfo.UserInfo.AccountSID + "\"}", 0, 0);
                            LogHelper.WriteLog(result);
                            // The reply's data field holds the real payload as a JSON string with
                            // escaped quotes, so it is stripped of its outer quotes and unescaped
                            // before a second parse.
                            JObject reply = JsonConvert.DeserializeObject<JObject>(result);
                            string data = reply["data"].ToString();
                            data = data.Trim('"').Replace("\\\"", "\"");
                            var dataObject = JsonConvert.DeserializeObject<JObject>(data);
                            string requestStatus = dataObject["requestStatus"].ToString().Trim('"');
                            // Boolean parsing accepts only true or false in any case; any other
                            // text throws and sends the pass to the retry path.
                            isCompleted = Convert.ToBoolean(dataObject["isCompleted"].ToString().Trim('"'));
                            // cls is optional; when it is absent, the list from an earlier reply
                            // stays in use.
                            if (dataObject["cls"] != null)
                            {
                                cls = dataObject["cls"].ToString().Trim('"');
                            }
                            if (requestStatus == "-1")
                            {
                                TaskStatus = "-1";
                            }
                            LogHelper.WriteLog("IsCompleted:" + isCompleted);
                            if (isCompleted)
                            {
                                // Checked after requestStatus, so a reply that is both complete
                                // and failed ends as "1".
                                TaskStatus = "1";
                            }
                            LogHelper.WriteLog("getOutputFileList End");
                        }
                        LogHelper.WriteLog("TaskStatus:" + TaskStatus);
                        if (!string.IsNullOrEmpty(cls))
                        {
                            // cls is itself a JSON array of file entries; sorting by
                            // jobId_sequenceNum downloads files in sequence order, and only
                            // entries marked canDownload are fetched in this pass.
                            List<DownLoadFileInfo> json = JsonConvert.DeserializeObject<List<DownLoadFileInfo>>(cls);
                            json = json.OrderBy(o => o.jobId_sequenceNum).ToList();
                            List<DownLoadFileInfo> filelist = json.Where(o => o.canDownload).ToList();
                            foreach (var canFile in filelist)
                            {
                                SubTaskItem task = SubTaskList.Single(o => o.ID == canFile.taskCode);
                                string serverDir = ProjectDirName + canFile.fileFullPath.Replace("\\", "/");
                                // Each cut drops the text up to the first backslash plus one more
                                // character; done twice, it leaves the part of the path rebuilt
                                // under the sub-task's output folder.
                                int firstCut = canFile.fileFullPath.IndexOf("\\") + 2;
                                string belowFirst = canFile.fileFullPath.Substring(firstCut);
                                int secondCut = belowFirst.IndexOf("\\") + 2;
                                string relativePath = belowFirst.Substring(secondCut);
                                string localDir = task.OutputLocalDir + "\\" + relativePath;
                                // Files are matched by local path, so each is fetched once even
                                // though the same list is walked on every pass.
                                if (!completFile.Contains(localDir))
                                {
                                    FileName = Path.GetFileName(canFile.fileFullPath);
                                    // Counters are cleared so progress and speed readings start at
                                    // zero for this file instead of carrying the previous file's
                                    // bytes.
                                    ftp.TotalStreamLength = 0;
                                    ftp.CompletedStreamLength = 0;
                                    lastCompletedStreamLength = 0;
                                    try
                                    {
                                        // Refuses any path that resolves outside the sub-task's
                                        // output folder, such as one whose relative part climbs
                                        // out with .. segments.
                                        if (!IsInsideDirectory(task.OutputLocalDir, localDir))
                                        {
                                            throw new Exception("文件路径超出输出目录：" + localDir);
                                        }
                                        if (!Directory.Exists(Path.GetDirectoryName(localDir)))
                                        {
                                            Directory.CreateDirectory(Path.GetDirectoryName(localDir));
                                        }

                                        // Only a download reporting full progress is recorded; a
                                        // false result leaves the file out of completFile, so a
                                        // later pass tries it again.
                                        if (Download(serverDir, localDir))
                                        {
                                            canFile.localPath = localDir;
                                            completFile.Add(canFile.localPath);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failed file suspends the job and clears IsRunning, but
                                        // the other files in this pass are still tried and the
                                        // failed one stays unrecorded.
                                        LogHelper.WriteLog(ex, "DownLoad(" + serverDir + "," + localDir + ")");
                                        Suspend();
                                        IsRunning = false;
                                        LogHelper.WriteLog(ex, "DownLoad(" + serverDir + "," + localDir + ")");
                                    }
                                }
                            }
                            // Stops once every downloadable file in the latest list is recorded
                            // and the request is complete, or as soon as the request has failed,
                            // even with files left.
                            if ((completFile.Count == filelist.Count && TaskStatus == "1") || TaskStatus == "-1")
                            {
                                break;
                            }
                        }
                        // A finished or failed request with no file list has nothing to fetch.
                        else if (TaskStatus == "1" || TaskStatus == "-1")
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any polling or parsing error, including a missing or ambiguous sub-task
                        // match, is logged and the pass retried after 20 seconds; continue also
                        // skips the end-of-pass log.
                        LogHelper.WriteLog(ex.Message);
                        LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_MSPGET + "出错，参数： {\"module\":\"renderingService\",\"action\":\"getOutputFileList\",\"requestCode\":\"" + TaskCode + "\",\"userId\":\"" + CustomerInfo.UserInfo.AccountSID + "\"}");
                        Thread.Sleep(20000);
                        continue;
                    }
                    LogHelper.WriteLog("IsSuspended:" + IsSuspended);
                    LogHelper.WriteLog("DownloadJob End");
                }
            }
            LogHelper.WriteLog(errorMsg);
            return true;
        }

        /// <summary>
        /// The added separator stops a sibling folder sharing the prefix from passing: with base
        /// C:\out, C:\out2\a.png fails while C:\out\a\b.png passes. GetFullPath resolves .. first,
        /// so C:\out\..\x.png becomes C:\x.png and fails.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir + "\\");
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 工作完成方法执行
        /// </summary>
        /// <param name="ar"></param>
        protected override void DoJobCompleted(IAsyncResult ar)
        {
            base.DoJobCompleted(ar);
        }

        /// <summary>
        /// 下载对象
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public bool Download(string serverPath, string localPath)
        {
            // Only one transfer per job runs at a time; IsDownload stays false while the lock is
            // held for a transfer.
            lock (this)
            {
                try
                {
                    lastCompletedStreamLength = 0;
                    IsDownload = false;
                    bool isGot = false;
                    // A failed connection throws, which DoJob's per-file handler turns into a
                    // suspended job.
                    if (ftp.ftpconn())
                    {
                        isGot = ftp.ftpGetBrokenFile(localPath, "ftp://" + ftpServer + "/" + serverPath, 0);
                    }
                    else
                    {
                        throw new Exception("连接不到服务器！");
                    }

                    // A file whose reported total length is 0 makes GetProgress return 0, so an
                    // empty file counts as downloaded once its transfer succeeded.
                    if (GetProgress() >= 1 || (isGot && ftp.TotalStreamLength == 0))
                    {
                        ErrorMsg = "";
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    IsDownload = true;
                }
            }
        }


        /// <summary>
        /// 获得工作进度
        /// </summary>
        /// <returns></returns>
        public override decimal GetProgress()
        {
            // Each time progress is read, this job's IsSuspended is copied onto the FTP helper.
            base.GetProgress();
            ftp.IsSuspended = IsSuspended;
            long totalLength = ftp.TotalStreamLength;
            long completedLength = ftp.CompletedStreamLength;
            if (totalLength != 0)
            {
                // Fraction of the current file done, for example 512 of 2048 bytes gives 0.25;
                // with no total yet it reports 0.
                return (decimal)completedLength / totalLength;
            }
            return 0;
        }

        /// <summary>
        /// 获取进度详细信息
        /// </summary>
        /// <returns></returns>
        public override string GetInstantMessaging()
        {
            long totalLength = ftp.TotalStreamLength;
            long completedLength = ftp.CompletedStreamLength;
            // On the first call after a reset, the previous value is taken from the current one,
            // so the first sample shows no change.
            if (lastCompletedStreamLength == 0)
            {
                lastCompletedStreamLength = completedLength;
            }
            // Comma-separated: previous bytes, current bytes, total bytes, file name, task status,
            // finished-file count; with previous 1000 and current 1500 it starts 1000,1500, and
            // the next call uses 1500 as previous.
            string message = lastCompletedStreamLength + "," + completedLength + "," + totalLength + "," + FileName + "," + TaskStatus + "," + completFile.Count;
            if (lastCompletedStreamLength != completedLength)
            {
                lastCompletedStreamLength = completedLength;
            }
            return message;
        }




    }
}
