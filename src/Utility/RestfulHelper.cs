/*
 * Wraps synchronous HttpWebRequest calls for GET, form POST, JSON POST and query-string POST, and
 * returns each response body as a string. When CustomerInfo.UserInfo is set, the signed-in user's
 * token is added to the URL. Every request uses a 60-second timeout, no proxy, HTTP/1.0 and no
 * keep-alive. All methods handle WebExceptions the same way. A message containing "320" shows a
 * forced-logout dialog on the UI thread and shuts the application down. A message containing "500"
 * is logged and starts a background log upload; both cases return an empty string, and any other
 * WebException is rethrown.
 */
using CaldeRia.Controls;
using System;
using System.IO;
using System.Net;
using System.Text;


namespace CaldeRia.Utility
{
    public class RestfulHelper
    {
        /// <summary>
        /// Replaces every occurrence of the current token with "***" so that log lines built from
        /// the URL do not carry it. A null URL, missing user info or an empty token returns the URL
        /// unchanged.
        /// </summary>
        private static string HideToken(string url)
        {
            if (url == null || CustomerInfo.UserInfo == null || string.IsNullOrEmpty(CustomerInfo.UserInfo.Token))
                return url;
            return url.Replace(CustomerInfo.UserInfo.Token, "***");
        }

        public static string GetData(string url, string str = "", int tryCount = 0, int trys = 0)
        {
            if (CustomerInfo.UserInfo != null && tryCount == 0) 
                url += "?token=" + CustomerInfo.UserInfo.Token;

            if (str != "")
                url += str;
            // Only WebException is handled below; other errors, such as an invalid URI from
            // WebRequest.Create, reach the caller unchanged.
            try
            {
                HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                httpWebRequest.Method = "Get";
                // Each call opens a fresh connection: no proxy lookup, no keep-alive, HTTP/1.0,
                // and a 60000 ms (60 s) limit on waiting for the response.
                httpWebRequest.Proxy = null;
                httpWebRequest.Timeout = 60000;
                httpWebRequest.KeepAlive = false;
                httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                httpWebRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "zh-cn,zh;q=0.8,en-us;q=0.5,en;q=0.3");
                string res = null;
                // The body is read to the end as one string with StreamReader's default UTF-8
                // decoding, and the using block disposes the response even if reading throws.
                using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                    res = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                return res;
            }
            catch (WebException ex)
            {
                // The URL is logged with the token masked before the exception is sorted into one
                // of the branches below.
                LogHelper.WriteLog(ex,"调用接口："+HideToken(url)+"出错");
                // The branch is chosen by a substring of the exception message, not by status
                // code. Dispatcher.Invoke blocks this thread until the UI thread has shown the
                // dialog and requested Shutdown. The dialog tells the user the same account signed
                // in elsewhere and they were forced offline. After that the caller receives "".
                if (ex.Message.IndexOf("320") != -1)
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错");
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
                        CustomMessageBox.Show("消息", "您的相同账户已经在其他地方登陆,您已被迫下线!");
                        if (System.Windows.Application.Current != null)
                            System.Windows.Application.Current.Shutdown();

                    }));

                    return "";
                }
                else if (ex.Message.IndexOf("500") != -1)
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错");
                    // UploadLog runs on a thread-pool thread through the delegate's BeginInvoke
                    // and is never waited for, so "" is returned at once.
                    new Action(LogHelper.UploadLog).BeginInvoke(null, null);
                    return "";
                }
                else
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错");
                    // Any other WebException goes back to the caller, for example a timeout or an
                    // HTTP error whose message lacks those digits.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Posts data as a UTF-8 application/x-www-form-urlencoded body, so the caller must pass it
        /// already encoded. The token rule matches GetData: it is appended only when tryCount is 0
        /// and a user is signed in.
        /// </summary>
        public static string PostData(string url, string data,int tryCount=0,int trys=0)
        {
            if (CustomerInfo.UserInfo != null && tryCount == 0)
                url += "?token=" + CustomerInfo.UserInfo.Token;
            try
            {
                HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                httpWebRequest.Method = "POST";
                httpWebRequest.KeepAlive = false;
                httpWebRequest.Proxy = null;
                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                httpWebRequest.Timeout = 60000;
                httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                // The whole body is written in one call, and the request stream is closed before
                // GetResponse so the upload is complete when the response is awaited.
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                Stream requestStream = httpWebRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                string res = null;
                using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                    res = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                return res;
            }
            catch (WebException ex)
            {
                if (ex.Message.IndexOf("320") != -1)
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错");
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        CustomMessageBox.Show("消息", "您的相同账户已经在其他地方登陆,您已被迫下线!");
                        if (System.Windows.Application.Current != null)
                            System.Windows.Application.Current.Shutdown();

                    }));

                    return "";
                }
                else if (ex.Message.IndexOf("500") != -1)
                {
                    // The form data is included in this log line as-is; only the URL has its token
                    // masked.
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错，参数："+data);

                    string serverStack = string.Empty;
                    HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                    // Comparing the enum's name with "InternalServerError" limits the body capture
                    // to status 500.
                    if (errorResponse.StatusCode.ToString().Equals("InternalServerError"))
                    {
                        Stream errorStream = errorResponse.GetResponseStream();
                        StreamReader errorReader = new StreamReader(errorStream);

                        string read = "";
                        // Lines are read until ReadLine returns null, and each is trimmed and
                        // joined without separators, so a multi-line server error page becomes one
                        // log string.
                        while (read!=null)
                        {
                            read = errorReader.ReadLine();
                            if (read != null)
                            {
                                serverStack += read.Trim();
                            }
                        }
                        errorReader.Close();
                        LogHelper.WriteLog(ex, "服务器堆栈："+serverStack);
                    }
                    new Action(LogHelper.UploadLog).BeginInvoke(null, null);
                    return "";
                }
                else
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错，参数：" + data);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Same flow as PostData but with an application/json body. Here the token is added inside
        /// the try, and WebExceptions outside the "320" and "500" branches are rethrown without a
        /// log entry.
        /// </summary>
        public static string PostJsonData(string url, string json, int tryCount = 0, int trys = 0)
        {

            try
            {
                if (CustomerInfo.UserInfo != null && tryCount == 0)
                    url += "?token=" + CustomerInfo.UserInfo.Token;
                HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 60000;
                httpWebRequest.Proxy = null;
                httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                httpWebRequest.KeepAlive = false;
                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                httpWebRequest.ContentType = "application/json";
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                Stream requestStream = httpWebRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                string res = null;
                using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                    res = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                return res;
            }
            catch (WebException ex)
            {
                if (ex.Message.IndexOf("320") != -1)
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错");
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => {
                        CustomMessageBox.Show("消息", "您的相同账户已经在其他地方登陆,您已被迫下线!");
                        if (System.Windows.Application.Current != null)
                            System.Windows.Application.Current.Shutdown();

                    }));

                    return "";
                }
                else if (ex.Message.IndexOf("500") != -1)
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错，参数：" + json);
                    string serverStack = string.Empty;
                    HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                    if (errorResponse.StatusCode.ToString().Equals("InternalServerError"))
                    {
                        Stream errorStream = errorResponse.GetResponseStream();
                        StreamReader errorReader = new StreamReader(errorStream);

                        string read = "";
                        while (read != null)
                        {
                            read = errorReader.ReadLine();
                            if (read != null)
                            {
                                serverStack += read.Trim();
                            }
                        }
                        errorReader.Close();
                        LogHelper.WriteLog(ex, "服务器堆栈：" + serverStack);
                    }
                    new Action(LogHelper.UploadLog).BeginInvoke(null, null);
                    return "";
                }
                else
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Sends a POST with no request body; data travels only in the query string.
        /// </summary>
        public static string PostJoinData(string url, string data, int tryCount = 0, int trys = 0)
        {
            try
            {
                if (CustomerInfo.UserInfo != null && tryCount == 0)
                    url += "?token=" + CustomerInfo.UserInfo.Token;
                if (data != "")
                    url += (url.Contains("?") ? "&" : "?") + data;
                HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 60000;
                httpWebRequest.Proxy = null;
                httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                httpWebRequest.KeepAlive = false;
                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                httpWebRequest.ContentType = "application/json";
                string res = null;
                using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                    res = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                return res;
            }
            catch (WebException ex)
            {
                if (ex.Message.IndexOf("320") != -1)
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错");
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        CustomMessageBox.Show("消息", "您的相同账户已经在其他地方登陆,您已被迫下线!");
                        if (System.Windows.Application.Current != null)
                            System.Windows.Application.Current.Shutdown();

                    }));

                    return "";
                }
                else if (ex.Message.IndexOf("500") != -1)
                {
                    LogHelper.WriteLog(ex, "调用接口：" + HideToken(url) + "出错，参数：" + data);
                    string serverStack = string.Empty;
                    HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                    if (errorResponse.StatusCode.ToString().Equals("InternalServerError"))
                    {
                        Stream errorStream = errorResponse.GetResponseStream();
                        StreamReader errorReader = new StreamReader(errorStream);

                        string read = "";
                        while (read != null)
                        {
                            read = errorReader.ReadLine();
                            if (read != null)
                            {
                                serverStack += read.Trim();
                            }
                        }
                        errorReader.Close();
                        LogHelper.WriteLog(ex, "服务器堆栈：" + serverStack);
                    }
                    new Action(LogHelper.UploadLog).BeginInvoke(null, null);
                    return "";
                }
                else
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Starts PostJsonData on a thread-pool thread through the delegate's BeginInvoke and
        /// returns at once. The callback runs on that worker thread when the call ends and receives
        /// obj as AsyncState. The response string, and any exception from the request, are only
        /// reached through EndInvoke on the delegate, which the IAsyncResult exposes as
        /// System.Runtime.Remoting.Messaging.AsyncResult.AsyncDelegate. The catch here sees only
        /// failures to start the call.
        /// </summary>
        public static void PostJsonDataAsync(string url, string json, AsyncCallback callback, object obj = null)
        {
            try
            {
                // The lambda never passes tryCount, so it stays 0 and the token rule always
                // applies.
                Func<string, string, string> post = (u, j) => PostJsonData(u, j);
                post.BeginInvoke(url, json, callback, obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
