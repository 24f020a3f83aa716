/*
 * Uploads a local file to an FTP server whose host and credentials come from CONSTANT, through one
 * FTPHelper per instance. Upload connects, asks the server for the remote file's length, then
 * passes that length to ftpUpload; on any failure it waits and calls itself again. GetProgress and
 * GetFileSize read the transfer counters of the same FTPHelper, so they reflect whichever upload
 * that instance last ran or is running.
 */
using System;
using System.IO;
using System.Threading;
using CaldeRia.Utility;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 本地文件FTP服务器上传工具
    /// </summary>
    public class LocalUpLoad
    {
        /// <summary>
        /// These static fields are read from CONSTANT once, when the type is first used; the ftp
        /// field below builds its server URL from them.
        /// </summary>
        private static string ftpServer = CONSTANT.FTPREMOTEHOST;
        private static string path = CONSTANT.FTPREMOTEPATH;
        private static string userName = CONSTANT.FTPUSERNAME;
        private static string password = CONSTANT.FTPPASSWORD;
        private static int port = CONSTANT.FTPPORT;
        /// <summary>
        /// ftp服务端口主机，连接ftp服务器的类
        /// </summary>
        FTPHelper ftp = new FTPHelper("ftp://" + ftpServer, userName, password);        //类名为ftp的类对象

        /// <summary>
        /// 上传计数器
        /// </summary>
        private int retryCount = 0;

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public bool Upload(string serverPath, string localPath)
        {
            // A missing local file, or a path that names a directory, makes Upload return false
            // without contacting the server.
            if (File.Exists(localPath))//判断原来的本地明确指定的目标文件 或目标文件夹 是否存在
            {
                long fileLength;
                //线程锁，保证数据传输完整性
                lock (this)
                {
                    //连接ftp客户端
                    try
                    {
                        //如果ftp服务器上有该文件，则不重新上传该文件
                        if (ftp.ftpconn())
                        {
                            fileLength = ftp.GetftpFilesLength(string.Format("ftp://{0}/{1}", ftpServer, serverPath), 0);
                            ftp.ftpUpload(localPath, "ftp://" + ftpServer + "/" + serverPath, fileLength,0);//接口
                        }
                        else
                        {
                            throw new Exception("连接不到服务器！");
                        }
                    }
                    catch (Exception e)
                    {
                        //等待10秒
                        Thread.Sleep(10000);
                        //连接不到文件服务器最多重试3次
                        if (retryCount > 2)
                        {
                            // Trace: the first failure sets retryCount to 1 and calls Upload
                            // again, and so on; the fourth failure in a row finds retryCount at 3,
                            // resets it and throws, so there are four attempts in all with a
                            // 10-second wait before each retry. The lock is reentrant on the same
                            // thread, so the nested call does not block.
                            retryCount = 0;
                            throw e;
                        }
                        //重试此方法
                        retryCount++;
                        Upload(serverPath, localPath);
                    }
                    // Reached after a successful attempt or after a nested retry returns; clearing
                    // the counter gives the next file a full set of retries.
                    retryCount = 0;
                    return true;
                }
            }
            return false;

        }
        /// <summary>
        /// 获取文件进度
        /// </summary>
        /// <returns></returns>
        public decimal GetProgress()
        {
            decimal totalLength = ftp.TotalStreamLength;
            decimal completedLength = ftp.CompletedStreamLength;

            // The result is a fraction, not a percent: 250 of 1000 bytes gives 0.25; a zero total
            // returns 0 because decimal division by zero throws.
            if (totalLength != 0)
                return completedLength / totalLength;
            else
                return 0;
        }


        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <returns></returns>
        public long GetFileSize()
        {
            return ftp.TotalStreamLength;
        }
    }
}
