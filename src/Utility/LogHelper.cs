/*
 * Writes log4net entries that start with the current user's name from CustomerInfo.UserInfo, or an
 * empty account when no user is set. The Type overloads pick a logger named for that type and fall
 * back to the logger named by an empty string. The string overloads always use that empty-named
 * logger and add the method text as a tag. UploadLog sends today's local log file over FTP to a
 * folder named for the account, and any exception it hits is logged through the error overload.
 */
using log4net;
using System;

namespace CaldeRia.Utility
{
    public class LogHelper
    {
        /// <summary>
        /// 写入错误日志
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="t"></param>
        public static void WriteLog(Exception ex, Type t = null)
        {
            ILog log;
            // A null type selects the logger named by an empty string instead of a type-named one.
            if (t != null)
                log = log4net.LogManager.GetLogger(t);
            else
                log = log4net.LogManager.GetLogger("");
            string account = "";
            if (CustomerInfo.UserInfo != null)
                account = CustomerInfo.UserInfo.UserName;
            // The exception is passed as log4net's exception argument, so its details follow the
            // prefixed message at Error level.
            log.Error($"[Account:{account}] Error", ex);
        }

        /// <summary>
        /// Unlike the Type overload, the method text is written into the message as a [Method:...]
        /// tag rather than used to pick a logger.
        /// </summary>
        public static void WriteLog(Exception ex, string method)
        {

            ILog log = log4net.LogManager.GetLogger("");
            string account = "";
            if (CustomerInfo.UserInfo != null)
                account = CustomerInfo.UserInfo.UserName;
            log.Error($"[Account:{account}][Method:{method}] Error", ex);
        }
        /// <summary>
        /// 写入消息内容
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="t"></param>
        public static void WriteLog(string msg, Type t = null)
        {
            ILog log;
            if (t != null)
                log = log4net.LogManager.GetLogger(t);
            else
                log = log4net.LogManager.GetLogger("");
            string account = "";
            if (CustomerInfo.UserInfo != null)
                account = CustomerInfo.UserInfo.UserName;
            // Plain messages are written at Info level, not Error.
            log.Info($"[Account:{account}] {msg}");
        }

        public static void WriteLog(string msg, string method)
        {
            ILog log = log4net.LogManager.GetLogger("");
            string account = "";
            if (CustomerInfo.UserInfo != null)
                account = CustomerInfo.UserInfo.UserName;
            log.Info($"[Account:{account}][Method:{method}] {msg}");
        }

        public static void UploadLog()
        {
            try
            {
                string FTPHost = CONSTANT.FTPREMOTEHOST;
                string FTPPath = CONSTANT.FTPREMOTEPATH;
                string UserName = CONSTANT.FTPUSERNAME;
                string Password = CONSTANT.FTPPASSWORD;
                int port = CONSTANT.FTPPORT;
                FTPHelper ftpClient = new FTPHelper("ftp://" + FTPHost, UserName, Password);
                // When ftpconn returns false, nothing is uploaded and nothing is logged.
                if (ftpClient.ftpconn())
                {
                    //包上传目录
                    string localFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\PluginUploadPackages\\";
                    // The local path follows the pattern log\yyyy\yyyyMM\yyyyMMdd.txt under the
                    // application base directory, so only today's file is sent.
                    string path = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, $"log\\{DateTime.Now.Year}\\{DateTime.Now.Year}{DateTime.Now.ToString("MM")}\\{DateTime.Now.ToString("yyyyMMdd")}.txt");
                    // The remote file keeps the same yyyyMMdd.txt name inside a folder named for
                    // AccountName; with no user set, this line throws and the exception is caught
                    // and logged below.
                    string remotePath = string.Format("ftp://{0}/{1}/{2}", FTPHost, "clientErrorLog", CustomerInfo.UserInfo.AccountName + "/" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                    // This is the account folder given to MakeDir before the upload.
                    string checkpath = string.Format("ftp://{0}/{1}/{2}", FTPHost, "clientErrorLog", CustomerInfo.UserInfo.AccountName + "/");
                    LogHelper.WriteLog("Ftp上传路径:" + remotePath);
                    // The upload is attempted whichever value MakeDir returns.
                    if (ftpClient.MakeDir(checkpath))
                    {
                        ftpClient.ftpUpload(path, remotePath, 0);
                    }
                    else
                    {
                        ftpClient.ftpUpload(path, remotePath, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // The text given here fills the [Method:...] tag.
                LogHelper.WriteLog(ex, "上传日志出现错误");
            }
            
            
            
        }
    }
}
