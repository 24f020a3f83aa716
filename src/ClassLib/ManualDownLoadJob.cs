/*
 * Downloads one server file to a local path as a background job, through an FTPHelper created for
 * each instance. DoJob connects, runs the transfer and judges success by GetProgress, which
 * divides the helper's completed bytes by its total. A full transfer clears ErrorMsg and returns
 * true, an incomplete one suspends the job and returns false, and an exception suspends it and is
 * rethrown into the base class's completion handling. GetInstantMessaging reports the previous and
 * current byte counts, the total and FileName as one comma-separated string.
 */
using System;
using CaldeRia.Utility;

namespace CaldeRia.ClassLib
{
   public class ManualDownLoadJob:IJob
    {
        private static string ftpServer = CONSTANT.FTPREMOTEHOST;
        private static string path = CONSTANT.FTPREMOTEPATH;
        private static string userName = CONSTANT.FTPUSERNAME;
        private static string password = CONSTANT.FTPPASSWORD;
        private static Int32 port = CONSTANT.FTPPORT;

        //下载的文件名
        public string FileName { get; set; }
        //远程的文件路径
        public string ServerFilePath { get; set; }
        //下载到本地的文件路径
        public string LocalFilePath { get; set; }
         //已完成的流的长度
        public long lastCompletedStreamLength { get; set; }

        //用于文件下载
        FTPHelper ftp = new FTPHelper("ftp://" + ftpServer, userName, password);


        /// <summary>
        /// 构建一个手动下载任务
        /// </summary>
        public ManualDownLoadJob()
        {
        }

        /// <summary>
        /// 构建一个手动下载任务
        /// </summary>
        public ManualDownLoadJob(string serverFilePath, string localFilePath)
        {
            ServerFilePath = serverFilePath;
            LocalFilePath = localFilePath;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <returns></returns>
        protected override bool DoJob()
        {
            // Locking the instance keeps two DoJob calls on the same job from overlapping.
            lock (this)
            {
                try
                {
                    if (ftp.ftpconn())
                    {
                        ftp.ftpGetBrokenFile(LocalFilePath, "ftp://" + ftpServer + "/" + ServerFilePath, 0);
                    }
                    else
                    {
                        throw new Exception("连接不到服务器！");
                    }
                    // Success is measured in bytes: 2048 of 2048 gives 1 and counts as done, while
                    // 1024 of 2048 gives 0.5 and suspends the job.
                    if (GetProgress() >= 1)
                    {
                        ErrorMsg = "";
                        return true;
                    }
                    else
                    {
                        IsRunning = false;
                        // Suspend sets IsSuspended, so polling will not restart the job until
                        // Resume clears the flag.
                        Suspend();
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Suspend();
                    IsRunning = false;
                    throw ex;
                }
            }
        }

        protected override void DoJobCompleted(IAsyncResult ar)
        {
            base.DoJobCompleted(ar);           
        }

        /// <summary>
        /// 获取进度
        /// </summary>
        /// <returns></returns>
        public override decimal GetProgress()
        {
            base.GetProgress();
            ftp.IsSuspended = IsSuspended;
            long total = ftp.TotalStreamLength;
            long completedTotal = ftp.CompletedStreamLength;
            if (total < 0)
                LogHelper.WriteLog("服务器文件地址：" + ServerFilePath + ",下载到本地文件的路径：" + LocalFilePath, "FTP.GetFileSize");
            // A zero total returns 0 instead of dividing by zero.
            if (total == 0)
                return 0;
            // Decimal division keeps the fraction, e.g. 512 of 2048 bytes gives 0.25.
            return (decimal)completedTotal / total;
        }

        public override string GetInstantMessaging()
        {
            long total = ftp.TotalStreamLength;
            long completedTotal = ftp.CompletedStreamLength;
            // Seeding on the first poll makes its message report no change, e.g. 1000,1000,5000; a
            // next poll at 3000 bytes reports 1000,3000,5000 and then remembers 3000.
            if(lastCompletedStreamLength==0)
            {
                lastCompletedStreamLength = completedTotal;
            }
            string message = lastCompletedStreamLength + "," + completedTotal + "," + total + ","+FileName+",0";
            if (lastCompletedStreamLength != completedTotal)
            {
                lastCompletedStreamLength = completedTotal;
            }
            return message;

        }
    }
}
