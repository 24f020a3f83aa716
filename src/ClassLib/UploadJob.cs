/*
 * Uploads one zip archive, built from FileName, from the PluginUploadPackages folder under the
 * application base directory to a fixed FTP location, and reports progress from the FTP helper's
 * byte counters. DoJob checks that the local file exists and calls UploadFile under a lock.
 * UploadFile connects, then either starts at offset zero or, when IsFirstUpload is false, resumes
 * from the remote file's current length. DoJob deletes the local zip only when the upload reports
 * success and the progress reaches 1. GetProgress and GetInstantMessaging read the same FTPHelper
 * instance, so they report on the transfer in flight.
 */
using System;
using CaldeRia.Utility;
using System.IO;

namespace CaldeRia.ClassLib
{
    public class UploadJob : IJob
    {
        /// <summary>
        /// 获取上传进度
        /// </summary>
        /// <returns></returns>
        public override decimal GetProgress()
        {
            base.GetProgress();
            // In this class the suspended flag reaches the FTP helper only through this call, so a
            // suspension takes effect when progress is next polled.
            ftp.IsSuspended = this.IsSuspended;

            long totalLength = ftp.TotalStreamLength;
            long completedLength = ftp.CompletedStreamLength;
            if (totalLength != 0)
            {
                // Ratio of bytes sent, for example 512 of 2048 gives 0.25. A zero total returns 0
                // instead of dividing by zero.
                return (Decimal)completedLength / totalLength;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// ftpserverip
        /// </summary>
        static string ftpServer = CONSTANT.FTPREMOTEHOST;
        static string path = CONSTANT.FTPREMOTEPATH;
        static string userName = CONSTANT.FTPUSERNAME;
        static string password = CONSTANT.FTPPASSWORD;
        static int port = CONSTANT.FTPPORT;
        /// <summary>
        /// Each job builds its own helper; its TotalStreamLength and CompletedStreamLength back
        /// both progress methods.
        /// </summary>
        FTPHelper ftp = new FTPHelper(@"ftp://" + ftpServer, userName, password);

        /// <summary>
        /// 构造函数
        /// </summary>
        public UploadJob() { }

        public UploadJob(string fileName)
        {
            this.FileName = fileName;
        }

        /// <summary>
        /// 记录上一次传递的字节数
        /// </summary>
        public long lastCompletedStreamLength
        {
            get;
            set;
        }

        private string _FileName;

        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        protected override bool DoJob()
        {
            // Reset so the first GetInstantMessaging call of this run takes the current byte count
            // as its baseline.
            lastCompletedStreamLength = 0;

            #region 整合上传文件

            string uploadPath = AppDomain.CurrentDomain.BaseDirectory + "PluginUploadPackages";
            // For FileName "abc" this is BaseDirectory + "PluginUploadPackages\abc.zip", the same
            // path ZipJob writes for a zip named "abc".
            string fileName = string.Format("{0}\\{1}.zip", uploadPath, FileName);

            if (File.Exists(fileName))
            {
                // Serializes DoJob runs on the same instance so two uploads of one job do not
                // share the helper at once.
                lock (this)
                {
                    try
                    {
                        LogHelper.WriteLog("DoJob Upload");
                        bool rs = this.UploadFile(fileName);

                        // Both conditions must hold; if either fails, the job is suspended and the
                        // local zip is kept so a later run can resume.
                        if (this.GetProgress() >= 1 && rs)
                        {
                            ErrorMsg = "";
                            //上传成功的情况下，删除文件
                            File.Delete(fileName);
                            return true;
                        }

                        IsRunning = false;
                        base.Suspend();
                        return false;
                    }
                    catch (Exception ex)
                    {
                        ErrorMsg = ex.Message;
                        base.Suspend();
                        IsRunning = false;
                        LogHelper.WriteLog(ex,"UploadJob.DoJob");
                        return false;
                    }
                }
            }

            #endregion 整合上传文件

            // A missing local file returns false without suspending the job or setting ErrorMsg.
            return false;
        }

        /// <summary>
        /// 上传文件到服务器
        /// </summary>
        /// <param name="strUploadFileName"></param>
        private bool UploadFile(string strUploadFileName)
        {
            LogHelper.WriteLog("UploadFile");

            //建立连接
            if (ftp.ftpconn())
            {
                long iLength = 0;
                bool uploadSucceed = false;
                LogHelper.WriteLog("UploadFile isFirstupload:" + this.IsFirstUpload);
                if (!this.IsFirstUpload)
                {
                    // On a repeat upload the remote file's current length becomes the start
                    // offset, so only the remaining bytes are sent.
                    iLength = ftp.GetftpFilesLength(string.Format("ftp://{0}/{1}/{2}.zip", ftpServer, path, this.FileName), 0);
                    uploadSucceed = ftp.ftpUpload(strUploadFileName, string.Format("ftp://{0}/{1}/{2}.zip", ftpServer, path, this.FileName), iLength, 0);
                }
                else
                {
                    uploadSucceed = ftp.ftpUpload(strUploadFileName, string.Format("ftp://{0}/{1}/{2}.zip", ftpServer, path, this.FileName), iLength, 0);
                }
                return uploadSucceed;
            }
            else
            {
                // Caught in DoJob, where the message becomes ErrorMsg and the job is suspended.
                throw new Exception("连接不到服务器！");
            }
        }

        protected override void DoJobCompleted(IAsyncResult ar)
        {
            base.DoJobCompleted(ar);
        }
        public override string GetInstantMessaging()
        {
            long totalLength = ftp.TotalStreamLength;
            long completedLength = ftp.CompletedStreamLength;

            if (lastCompletedStreamLength == 0)
            {
                lastCompletedStreamLength = completedLength;
            }

            // Returns "previous,current,total". With 1000 of 5000 bytes on the first call this
            // gives "1000,1000,5000"; a later call at 3000 gives "1000,3000,5000" and stores 3000.
            // While the completed count is 0, the baseline stays 0.
            var msg = string.Format("{0},{1},{2}", lastCompletedStreamLength, completedLength, totalLength);
            //当前已经完成的字节大小
            if (lastCompletedStreamLength != completedLength)
            {
                lastCompletedStreamLength = completedLength;
            }
            return msg;
        }

    }
}
