/*
 * Downloads, resumes and uploads files over FTP with FtpWebRequest, copying data in chunks of up
 * to 2048 bytes. Progress is published through TotalStreamLength and CompletedStreamLength, and a
 * transfer stops when IsSuspended is set. The server address and credentials are static, so the
 * three-argument constructor sets them for every instance, and getFTPwbRequest builds each request
 * from them. The download and query methods first call ftpconn, which lists the configured address
 * as a connectivity check, and then open their own request. Downloads go through outputStream and
 * uploads through inputStream, which close both the network and the file stream when they finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;

namespace CaldeRia.Utility
{
    public class FTPHelper
    {
        public delegate void ProgressHandler(string s);
        #region 事件定义
        /// <summary>
        /// FTP操作事件
        /// </summary>
        // The event is static, so handlers belong to the class rather than to an instance and
        // stay attached until removed.
        public static event ProgressHandler onprogressBar;
        #endregion
        #region 参数定义
        /// <summary>
        /// These fields are static and so shared by all instances: the three-argument constructor
        /// overwrites the address and credentials for every FTPHelper, and the parameterless
        /// constructor relies on whatever was set last.
        /// </summary>
        private static string ftpServer;//FTP服务器
        private static string user;//FTP服务器登录名
        private static string pwd;//FTP服务器密码
        /// <summary>
        /// Reassigned by every getFTPwbRequest or getFTPwbRequest1 call, so it holds the most
        /// recently built request rather than one per operation.
        /// </summary>
        private FtpWebRequest reqFTP = null;        // Request对象
        private FtpWebResponse ftpResponse = null;  // FTP服务器返回对象
        /// <summary>
        /// Checked before each chunk in outputStream and inputStream; setting it true makes the
        /// running transfer stop before its next chunk and return false, leaving the partial file
        /// and the progress values as they are.
        /// </summary>
        private bool _IsSuspended = false;//是否停止FTP操作
        public bool IsSuspended
        {
            get { return _IsSuspended; }
            set { _IsSuspended = value; }
        }
        /// <summary>
        /// The byte count the copy loops run up to. Downloads set it from the response length and
        /// uploads from the local file length.
        /// </summary>
        private long _TotalStreamLength = 0;//数据流总长度
        public long TotalStreamLength
        {
            get { return _TotalStreamLength; }
            set { _TotalStreamLength = value; }
        }
        /// <summary>
        /// Counts bytes from the start of the file, so a resumed transfer starts counting at the
        /// breakpoint or the local size rather than at zero.
        /// </summary>
        private long _CompletedStreamLength = 0;//已操作数据长度
        public long CompletedStreamLength
        {
            get { return _CompletedStreamLength; }
            set { _CompletedStreamLength = value; }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// FTP构造函数
        /// </summary>
        public FTPHelper()
        {
        }
        /// <summary>
        /// FTP构造函数
        /// </summary>
        /// <param name="ftpUri">ftp服务器</param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public FTPHelper(string ftpUri, string username, string password)
        {
            ftpServer = ftpUri;
            user = username;
            pwd = password;
        }
        #endregion
        #region FTP基本方法
        /// <summary>
        /// 验证FTP连接正确
        /// </summary> 
        public bool ftpconn()
        {
            // Sends a directory-listing request to the configured address purely as a reachability
            // and login check. The listing is never read, and the finally block closes the
            // response on both outcomes. Failures are logged and reported as false rather than
            // thrown.
            try
            {
                LogHelper.WriteLog("FTP开始连接");
                reqFTP = getFTPwbRequest(ftpServer, WebRequestMethods.Ftp.ListDirectoryDetails);

                ftpResponse = (FtpWebResponse)reqFTP.GetResponse();
                LogHelper.WriteLog("FTP连接响应:"+ftpResponse.StatusDescription);

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "连接FTP服务器失败！地址：" + ftpServer);
            }
            finally
            {
                // 关闭连接
                if (ftpResponse != null)
                {
                    ftpResponse.Close();
                }
            }
            return false;
        }
        /// <summary>
        /// 下载一个文件
        /// </summary>
        /// <param name="desfilePath">本地保存目录</param>
        /// <param name="ftpfilePath">远程目录</param>
        /// <param name="fileName">文件名</param>
        /// <returns>是否下载成功</returns>
        public bool ftpGetFile(string desfilePath, string ftpfilePath, string fileName)
        {
            // Backslashes in the name become forward slashes for the remote path, while the local
            // path keeps the name as given, joined with a backslash. For example, ftpfilePath "X"
            // and fileName "a\b.txt" give remote "X/a/b.txt" and local desfilePath + "\a\b.txt".
            string realFileName = fileName.Replace("\\", "/");
            string ftpFile = ftpfilePath + "/" + realFileName;

            try
            {
                if (ftpconn())
                {
                    LogHelper.WriteLog(ftpFile + "下载中");

                    reqFTP = getFTPwbRequest(ftpFile, WebRequestMethods.Ftp.DownloadFile);

                    FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                    // For a full download, progress restarts at zero; outputStream then copies
                    // until CompletedStreamLength reaches this length.
                    TotalStreamLength = response.ContentLength;
                    CompletedStreamLength = 0;

                    Stream ftpStream = response.GetResponseStream();

                    // outputStream appends to an existing local file, so a full download expects
                    // no file, or an empty one, at that path.
                    if (outputStream(desfilePath + @"\" + fileName, ftpStream))
                    {
                        ftpStream.Close();
                        response.Close();
                        return true;

                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {

                    return false;
                }

            }
            catch (Exception ex)
            {
                // This overload logs any exception and returns false, whereas the two-argument
                // overload rethrows.
                LogHelper.WriteLog(ex, "查看ftpGetFile函数,参数：desfilePath：" + desfilePath + ",ftpfilePath:" + ftpfilePath + ",fileName:" + fileName);
                return false;
            }
        }
        /// <summary>
        /// Performs the same download as the three-argument overload but takes complete local and
        /// remote paths. It closes the response on both outcomes and rethrows exceptions after
        /// logging them, which is what lets ftpGetBrokenFile retry.
        /// </summary>
        public bool ftpGetFile(string localFile, string ftpFile)
        {
            try
            {
                if (ftpconn())
                {
                    reqFTP = getFTPwbRequest(ftpFile, WebRequestMethods.Ftp.DownloadFile);
                    FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();

                    TotalStreamLength = response.ContentLength;
                    CompletedStreamLength = 0;

                    Stream ftpStream = response.GetResponseStream();
                    if (outputStream(localFile, ftpStream))
                    {
                        ftpStream.Close();
                        response.Close();
                        return true;
                    }
                    else
                    {
                        ftpStream.Close();
                        response.Close();
                        return false;
                    }
                }
                else
                {
                    LogHelper.WriteLog("ftpconn()连接失败");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "请查看ftpGetFile函数，参数：localFile:" + localFile + ",ftpFile:" + ftpFile);
                throw ex;
            }
        }
        /// <summary>
        /// 下载一个文件(带断点续传)
        /// </summary>
        /// <param name="localFile">要保存在本地的文件名</param>
        /// <param name="ftpFile">远程文件名</param>
        /// <returns>是否下载成功</returns>
        public bool ftpGetBrokenFile(string localFile, string ftpFile,int tryCount=0)
        {
            try
            {
                // Resumes from the current local file size, or falls back to a full download when
                // no local file exists. A local file that is shorter than the remote one and under
                // 2048 bytes is deleted and fetched again in full. For example, 1000 local bytes
                // against a 50000-byte remote file restart, while 4096 local bytes resume at
                // offset 4096.
                if (File.Exists(localFile))
                {
                    FileInfo fi = new FileInfo(localFile);
                    long size = fi.Length;
                    if (ftpconn())
                    {
                        // GetftpFilesLength returns 0 when the size query fails, which makes this
                        // test false and sends control to the resume path. The method also resumes
                        // when the local file is not shorter than the remote one.
                        if (size < GetftpFilesLength(ftpFile) && size < 2048)
                        {
                            File.Delete(localFile);
                            LogHelper.WriteLog(localFile + "删除重传");

                            return ftpGetFile(localFile, ftpFile);
                        }
                        else
                        {
                            reqFTP = getFTPwbRequest(ftpFile, WebRequestMethods.Ftp.DownloadFile);
                            // ContentOffset makes the server start sending at the local size.
                            // CompletedStreamLength starts there too, because outputStream appends
                            // the new bytes after the existing ones and counts from the start of
                            // the file.
                            reqFTP.ContentOffset = size;
                            CompletedStreamLength = size;
                            FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                            TotalStreamLength = response.ContentLength;
                            Stream ftpStream = response.GetResponseStream();
                            if (outputStream(localFile, ftpStream))
                            {
                                ftpStream.Close();
                                response.Close();
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        LogHelper.WriteLog("ftpconn()连接失败");
                        return false;
                    }
                }
                else
                {
                    return ftpGetFile(localFile, ftpFile);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "调用ftpGetBrokenFile()方法失败，参数：localFile：" + localFile + "ftpFile:" + ftpFile);
                // Any failure, including one rethrown from ftpGetFile or outputStream, is retried
                // after a 5-second pause. With tryCount starting at 0 this allows ten retries, and
                // the eleventh failure is rethrown. Each retry rechecks the local size, so it
                // resumes from whatever the failed attempt wrote.
                if (tryCount < 10)
                {
                    System.Threading.Thread.Sleep(5000);
                    tryCount++;
                    return ftpGetBrokenFile(localFile, ftpFile, tryCount);
                }
                throw ex;
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="localFile">本地文件名</param>
        /// <param name="ftpFile">服务器文件名</param>
        /// <returns></returns>
        public bool ftpUpload(string localFile, string ftpFile, long Breakpoint, int tryCount = 0)
        {

            LogHelper.WriteLog("文件开始上传");
            LogHelper.WriteLog("取断点信息结束");
            // Breakpoint is the number of bytes already on the server. A positive value appends to
            // the remote file, starting from that position in the local file; zero or less starts
            // a fresh upload.
            if (Breakpoint > 0)
            {
                reqFTP = getFTPwbRequest(ftpFile, WebRequestMethods.Ftp.AppendFile);
            }
            else
            {
                reqFTP = getFTPwbRequest(ftpFile, WebRequestMethods.Ftp.UploadFile);
            }

            FileInfo fileInf = new FileInfo(localFile);
            Stream fileSystemStream = null;

            try
            {
                reqFTP.ContentLength = fileInf.Length;
                fileSystemStream = reqFTP.GetRequestStream();
                TotalStreamLength = fileInf.Length;
                CompletedStreamLength = Breakpoint;
                // inputStream skips the first Breakpoint bytes of the local file and sends the
                // rest, counting progress from Breakpoint up to the full file length.
                if (inputStream(localFile, fileSystemStream, Breakpoint))
                {

                    LogHelper.WriteLog("文件上传完成");
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "调用方法ftpUpload(string localFile, string ftpFile, long Breakpoint)失败，参数：localFile:" + localFile + "ftpFile:" + ftpFile + "Breakpoint:" + Breakpoint);
                // Waits 5 seconds, asks the server how many bytes arrived and retries from there,
                // allowing up to ten retries before rethrowing. If that size query fails it
                // returns 0, so the retry becomes a fresh upload from the start.
                if (tryCount < 10)
                {
                    System.Threading.Thread.Sleep(5000);
                    tryCount++;
                    Breakpoint = GetftpFilesLength(ftpFile);
                    return ftpUpload(localFile, ftpFile, Breakpoint, tryCount);


                }
                throw ex;
            }
            finally
            {
                if (fileSystemStream != null)
                {
                    fileSystemStream.Close();//这个必须关闭否则返回的还是文件大小
                }
            }

        }


        /// <summary>
        //创建文件夹
        /// </summary>
        /// <param name="ftpFile"></param>
        /// <returns></returns>
        public bool MakeDir(string ftpFile)
        {
            // Creates one remote directory without the ftpconn check. Any exception, such as an
            // FTP error reply, gives false. This local variable shadows the ftpResponse field,
            // which therefore stays untouched.
            FtpWebResponse ftpResponse = null;
            try
            {
                reqFTP = getFTPwbRequest(ftpFile, WebRequestMethods.Ftp.MakeDirectory);
                ftpResponse = (FtpWebResponse)reqFTP.GetResponse();
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (ftpResponse != null)
                {
                    ftpResponse.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// 取得文件修改时间
        /// </summary>
        /// <param name="filename">文件名称</param>
        /// <returns></returns>
        public DateTime GetftpFileslastModifiedTime(string filename)
        {
            // new DateTime() equals DateTime.MinValue, and that value is returned unchanged when
            // the connection check fails or the request throws.
            DateTime dt = new DateTime();
            try
            {
                if (ftpconn())
                {
                    reqFTP = getFTPwbRequest(filename, WebRequestMethods.Ftp.GetDateTimestamp);

                    FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                    dt = response.LastModified;
                    response.Close();

                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "EasyonFtp类 GetftpFileslastModifiedTime(),参数：" + filename);
            }
            return dt;
        }

        /// <summary>
        /// 取得文件大小
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public long GetftpFilesLength(string filename,int tryCount=0)
        {
            // Stays 0 when the connection check fails or the request throws, so 0 covers both an
            // empty remote file and a failed lookup; ftpGetBrokenFile and the ftpUpload retry both
            // receive that 0.
            long length = 0;
            try
            {
                if (ftpconn())
                {
                    reqFTP = getFTPwbRequest(filename, WebRequestMethods.Ftp.GetFileSize);
                    FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                    length = response.ContentLength;
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message + "EasyonFtp类 GetftpFilesLength() ");

            }
            return length;
        }
        #endregion
        #region FTP操作方法
        /// <summary>
        /// 获取FTP连接对象
        /// </summary>
        /// <param name="ftpFilepath"></param>
        /// <param name="Method"></param>
        /// <returns></returns>
        public System.Net.FtpWebRequest getFTPwbRequest(string ftpFilepath, string Method)
        {
            // Builds a request for a full FTP URI and also stores it in reqFTP. Binary mode
            // transfers bytes unchanged, passive mode has the client open the data connection, a
            // null Proxy bypasses any proxy, and KeepAlive false closes the control connection
            // after each request. An invalid URI is logged and gives null, while a failure setting
            // the credentials is only logged.
            try
            {
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri(ftpFilepath));
                reqFTP.Method = Method;
                reqFTP.UseBinary = true;
                reqFTP.UsePassive = true;
                reqFTP.Proxy = null;
                reqFTP.KeepAlive = false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "FTPHelper获取FtpWebRequest失败,参数：ftpFilepath:" + ftpFilepath + "Method:" + Method);
                return null;
            }
            try
            {
                reqFTP.Credentials = new NetworkCredential(user, pwd);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "设置FTP用户名密码出现错误");
            }

            return reqFTP;
        }
        /// <summary>
        /// Works like getFTPwbRequest but leaves the passive, proxy and keep-alive settings at
        /// FtpWebRequest's defaults.
        /// </summary>
        public System.Net.FtpWebRequest getFTPwbRequest1(string ftpFilepath, string Method)
        {
            try
            {
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri(ftpFilepath));
                reqFTP.Method = Method;
                reqFTP.UseBinary = true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "FTPHelper获取FtpWebRequest失败,参数：ftpFilepath:" + ftpFilepath + "Method:" + Method);
                return null;
            }
            try
            {
                reqFTP.Credentials = new NetworkCredential(user, pwd);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "设置FTP用户名密码出现错误");
            }

            return reqFTP;
        }
        /// <summary>
        /// 输出文件流，下载FTP文件
        /// </summary>
        /// <param name="filePath">本地文件路径</param>
        /// <param name="ftpStream">ftp文件流</param>
        private bool outputStream(string filePath, Stream ftpStream)
        {
            // Copies the network stream into the local file until CompletedStreamLength reaches
            // TotalStreamLength. Append mode keeps any existing bytes and writes after them, which
            // is what resumed downloads rely on. If CompletedStreamLength is already at or past
            // TotalStreamLength on entry, the loop is skipped and the method returns true without
            // copying.
            FileStream outputStream = new FileStream(filePath, FileMode.Append, FileAccess.Write);

            int bufferSize = 2048;
            int contentLength;
            byte[] buffer = new byte[bufferSize];
            try
            {
                while (CompletedStreamLength < TotalStreamLength)
                {
                    if (!IsSuspended)
                    {
                        // Shortens the last read so it never asks for bytes past the expected
                        // length. For example, with 5000 bytes expected and 4096 done, 904 bytes
                        // are requested.
                        if (TotalStreamLength - CompletedStreamLength < bufferSize)
                            bufferSize = (int)(TotalStreamLength - CompletedStreamLength);
                        
                        contentLength = ftpStream.Read(buffer, 0, bufferSize);
                        // A closed data connection reads 0 before the whole length has arrived.
                        if (contentLength == 0)
                            throw new EndOfStreamException();
                        outputStream.Write(buffer, 0, contentLength);                        
                        CompletedStreamLength += contentLength;
                    }
                    else
                    {
                        return false;
                    }
                }
                CompletedStreamLength = TotalStreamLength;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "FTPHelper类下载文件流输出处理方法outputStream异常,参数：filePath：" + filePath);
                // Logging and rethrowing leaves it to the callers' own catch blocks to return
                // false, rethrow or retry.
                throw ex;
            }
            finally
            {
                // Both streams are closed here on every exit, including suspension and errors.
                try
                {
                    ftpStream.Close();
                }
                catch { }
                try
                {
                    outputStream.Close();
                }
                catch { }
                
            }
        }

        /// <summary>
        /// 输入文件流，上传FTP文件
        /// </summary>
        /// <param name="filePath">本地文件路径</param>
        /// <param name="ftpStream">ftp文件流</param>
        private bool inputStream(string filePath, Stream ftpStream, long Breakpoint)
        {
            // Sends the local file from Breakpoint to its end into the request stream. The file is
            // freshly opened at position 0, so seeking from Current moves to exactly Breakpoint;
            // Breakpoint 4096, for example, sends from the 4097th byte onward.
            FileStream inputStream = new FileStream(filePath, FileMode.Open);
            int bufferSize = 2048;
            int contentLength;
            byte[] buffer = new byte[bufferSize];

            try
            {
                if (Breakpoint > 0)
                {
                    inputStream.Seek(Breakpoint, SeekOrigin.Current);
                }
                CompletedStreamLength = Breakpoint;
                while (CompletedStreamLength < TotalStreamLength)
                {
                    if (!IsSuspended)
                    {
                        // Applies the same last-chunk shortening as outputStream, so no read goes
                        // past TotalStreamLength.
                        if (TotalStreamLength - CompletedStreamLength < bufferSize)
                            bufferSize = (int)(TotalStreamLength - CompletedStreamLength);

                        contentLength = inputStream.Read(buffer, 0, bufferSize);
                        ftpStream.Write(buffer, 0, contentLength);
                        CompletedStreamLength += contentLength;
                    }
                    else
                    {
                        return false;
                    }
                }
                CompletedStreamLength = TotalStreamLength;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "上传文件流输出处理方法inputStream异常,参数：filePath" + filePath);
                throw ex;
            }
            finally
            {
                // Both streams are closed on every exit, including suspension and errors.
                try
                {
                    ftpStream.Close();
                }
                catch { }
                try
                {
                    inputStream.Close();
                }
                catch { }
            }
        }
        #endregion
    }
}
