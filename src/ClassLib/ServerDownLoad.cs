/*
 * Downloads a server file to a local path on the calling thread, through one FTPHelper per
 * instance, and retries after a failure by calling Download again. GetProgress divides the
 * helper's completed bytes by a total that the caller supplies.
 */
using System;
using CaldeRia.Utility;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// Synchronous FTP download with a retry limited by the counter retryCount.
    /// </summary>
    public class ServerDownLoad
    {
        private static string ftpServer = CONSTANT.FTPREMOTEHOST;
        private static string path = CONSTANT.FTPREMOTEPATH;
        private static string userName = CONSTANT.FTPUSERNAME;
        private static string password = CONSTANT.FTPPASSWORD;
        private static Int32 port = CONSTANT.FTPPORT;

        FTPHelper ftp = new FTPHelper("ftp://" + ftpServer, userName, password);
        /// <summary>
        /// Counts the retries of the current download; it is cleared when that download ends.
        /// </summary>
        int retryCount = 0;

        public ServerDownLoad()
        { }
            
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public bool Download(string serverPath, string localPath)
        {
            lock (this)
            {
                try
                {
                    if (ftp.ftpconn())
                    {
                        // Slashes are trimmed from both ends, so "/in/a.mb/" is requested as
                        // in/a.mb under the server root.
                        ftp.ftpGetBrokenFile(localPath, "ftp://" + ftpServer + "/" + serverPath.Trim('/'), 0);
                    }
                    else
                    {
                        throw new Exception("连接不到服务器！");
                    }
                }
                catch (Exception ex)
                {
                    System.Threading.Thread.Sleep(10000);
                    // Each failure waits 10 s first, and retryCount goes 0, 1, 2, 3, so four
                    // attempts fail and about 40 s pass before the exception reaches the caller.
                    if (retryCount > 2)
                    {
                        retryCount = 0;
                        throw ex;
                    }
                    retryCount++;
                    // A failure in this nested call is thrown from inside the catch block, so it
                    // escapes straight to the caller; the nested call's return value is ignored
                    // here.
                    Download(serverPath, localPath);
                }
                retryCount = 0;
                return true;
            }
        }

        /// <summary>
        /// 获取进度
        /// </summary>
        public decimal GetProgress(long total)
        {
            // A total of 1000 with 250 bytes done gives 0.25.
            long completedTotal = ftp.CompletedStreamLength;          
            //下载本次文件的的进度
            if (total != 0)
                return (decimal)completedTotal / total;
            return 0;
        }
    }
}
