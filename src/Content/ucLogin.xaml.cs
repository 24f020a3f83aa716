/*
 * Login window that fills in the most recently used account from saved login records and checks
 * credentials against a server on a background thread. On success it points the shared CONSTANT
 * endpoints at either the internet or the intranet hosts. It then saves the login record, reloads
 * the user's client tasks, and compares local and server version XML files for the 3ds Max and
 * Maya plugins, downloading and unzipping a new package into the application directory when they
 * differ. Most state lives in static CustomerInfo and CONSTANT members, so call order matters:
 * ValidateUser must set CONSTANT.WebHost before the plugin checks and CreateFile read it.
 * PluginUpdate and OldPluginClear act on the installed-plugin list held in CustomerInfo.
 */
using CaldeRia.ClassLib;
using CaldeRia.Controls;
using CaldeRia.Utility;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace CaldeRia.Content
{
    /// <summary>
    /// ucLogin.xaml 的交互逻辑
    /// </summary>
    public partial class ucLogin : Window
    {
        public ucLogin()
        {
            InitializeComponent();
            #region 系统语言
            cboLang.ItemsSource = LangHelper.GetLangs();
            // The handler is attached before the saved language is applied below, so assigning
            // SelectedValue from the last login also switches the UI language through SwitchLang.
            cboLang.SelectionChanged += (s, e) =>
            {
                if (e.AddedItems.Count > 0) LangHelper.SwitchLang(e.AddedItems[0].ToString());
            };
            #endregion
            #region 读取登录用户名列表信息
            // The current-user file is emptied on every start; UserLogin fills it with the user
            // and nick names only after a successful login.
            string filename = CONSTANT.CURRENTLOGINUSER_GLOBALFILENAME + ".xhy";
            Helper.SaveFile(filename, string.Empty);
            string file = CONSTANT.LOGINUSERNAMES_GLOBALFILENAME;
            // Load can yield null, for example when no list has been saved yet; an empty list
            // keeps the later Count, Max and FirstOrDefault calls valid.
            CustomerInfo.LoginUserNames = LocalInfo<List<LoginUserName>>.Load(file);
            if (CustomerInfo.LoginUserNames == null) CustomerInfo.LoginUserNames = new List<LoginUserName>();
            #endregion
            #region 最后一次登录的用户名信息
            if (CustomerInfo.LoginUserNames.Count > 0)
            {
                // The record with the newest LastLoginTime wins; if two share that time, First
                // takes the earlier one in list order.
                var maxTime = CustomerInfo.LoginUserNames.Max(u => u.LastLoginTime);
                var last = CustomerInfo.LoginUserNames.First(u => u.LastLoginTime == maxTime);
                this.txtUserName.Text = last.UserName;
                cboLang.SelectedValue = last.LangType;
                this.ckbRememberMe.IsChecked = last.IsSavePassword;
                // This is an empty string unless the record was saved with remember-me checked;
                // see UserLogin.
                this.txtPassword.Password = last.Password;
                // This handler is attached only when at least one record existed at construction.
                // Typing a known user name then restores that user's remember-me flag and
                // language, and fills the password only if the box is still empty, so a typed
                // password is kept.
                txtUserName.LostFocus += (s, e) =>
                {
                    var found = CustomerInfo.LoginUserNames.FirstOrDefault(u1 => u1.UserName == txtUserName.Text);
                    if (found != null)
                    {
                        ckbRememberMe.IsChecked = found.IsSavePassword;
                        if (txtPassword.Password.Length == 0) txtPassword.Password = found.Password;
                        cboLang.SelectedValue = found.LangType;
                    }
                };
            }
            #endregion
        }
        #region 自动更新MAYA、3DMAX插件
        /// <summary>
        /// XML shape of a plugin version file, read and written with XmlSerializer, which relies on
        /// the implicit public constructor and the public read/write properties. The update logic
        /// below uses Version and UpdateFile, and UpdateFile is a path relative to
        /// CONSTANT.WebHost.
        /// </summary>
        public class AutoUpdater
        {
            private string _URLAddres;
            private DateTime _UpdateTime;
            private string _Version;
            private string _UpdateFile;
            public string URLAddres
            {
                get { return _URLAddres; }
                set { _URLAddres = value; }
            }

            public DateTime UpdateTime
            {
                get { return _UpdateTime; }
                set { _UpdateTime = value; }
            }

            public string Version
            {
                get { return _Version; }
                set { _Version = value; }
            }

            public string UpdateFile
            {
                get { return _UpdateFile; }
                set { _UpdateFile = value; }
            }
        }
        /// <summary>
        /// BaseDirectory ends with a directory separator, so temp names the Temp subfolder of the
        /// application directory, while rootPath keeps the separator and file names are appended to
        /// it directly.
        /// </summary>
        string temp = AppDomain.CurrentDomain.BaseDirectory + "Temp";
        string rootPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Old holds the local version file and New the one just fetched from the server. The
        /// download completion handlers also read New, so it must stay set until the download
        /// finishes.
        /// </summary>
        private AutoUpdater MaxOldAutoUpdater { get; set; }
        private AutoUpdater MaxNewAutoUpdater { get; set; }
        private AutoUpdater MayaOldAutoUpdater { get; set; }
        private AutoUpdater MayaNewAutoUpdater { get; set; }
        /// <summary>
        /// 检测3dMax插件是否需要更新
        /// </summary>
        private void MaxPluginAutoUpdate()
        {
            try
            {
                // The local file is read first; if it is missing, LoadAutoUpdater returns null and
                // the check below never starts an update, even though the server file is still
                // fetched.
                MaxOldAutoUpdater = LoadAutoUpdater(rootPath + "3dMaxPluginUpdater.xml");
                // This writes into the Temp folder, which must already exist. Any failure, such as
                // a missing folder or an unreachable host, lands in the empty catch and simply
                // skips the update.
                GetServerXML(CONSTANT.WebHost + "/3dMaxPluginUpdater.xml", "3dMaxPluginUpdater.xml");
                MaxNewAutoUpdater = LoadAutoUpdater(temp + "\\3dMaxPluginUpdater.xml");
                if (MaxOldAutoUpdater != null && MaxNewAutoUpdater != null)
                {
                    // Versions are compared as plain strings, so any difference, including an
                    // older version on the server, starts a download.
                    if (MaxOldAutoUpdater.Version != MaxNewAutoUpdater.Version)
                    {
                        MaxUpdateFile();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// 检测Maya插件是否需要更新
        /// </summary>
        private void MayaPluginAutoUpdate()
        {
            try
            {
                // Same sequence as MaxPluginAutoUpdate, using the Maya version files and the Maya
                // download path.
                MayaOldAutoUpdater = LoadAutoUpdater(rootPath + "MayaPluginUpdater.xml");
                GetServerXML(CONSTANT.WebHost + "/MayaPluginUpdater.xml", "MayaPluginUpdater.xml");
                MayaNewAutoUpdater = LoadAutoUpdater(temp + "\\MayaPluginUpdater.xml");
                if (MayaOldAutoUpdater != null && MayaNewAutoUpdater != null)
                {
                    if (MayaOldAutoUpdater.Version != MayaNewAutoUpdater.Version)
                    {
                        MayaUpdateFile();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Returns null both for a missing file, because the FileNotFoundException is caught by
        /// this method's own handler, and for unreadable or malformed XML, so callers only need a
        /// null check.
        /// </summary>
        public AutoUpdater LoadAutoUpdater(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    XmlSerializer xml = new XmlSerializer(typeof(AutoUpdater));
                    using (FileStream file = new FileStream(filename, FileMode.Open))
                    {
                        AutoUpdater autoUpdater = (AutoUpdater)xml.Deserialize(file);
                        file.Close();
                        return autoUpdater;
                    }
                }
                else
                    throw new FileNotFoundException(filename);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Fetches the XML at URL and parses it with XmlDocument, so only well-formed XML gets
        /// written, then saves it under Temp with the given name. Errors propagate to the caller,
        /// and the finally block closes the stream and the response either way.
        /// </summary>
        public void GetServerXML(string URL, string filename)
        {
            WebRequest req = WebRequest.Create(URL);
            WebResponse response = null;
            Stream ReceiveStream = null;
            try
            {
                response = req.GetResponse();
                ReceiveStream = response.GetResponseStream();
                XmlDocument doc = new XmlDocument();
                doc.Load(ReceiveStream);
                doc.Save(temp + "\\" + filename);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (ReceiveStream != null)
                {
                    ReceiveStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// 更新3dMax插件
        /// </summary>
        private void MaxUpdateFile()
        {
            // Any earlier copy of the package is removed first. Example: UpdateFile
            // "plugins/max.zip" gives Temp\max.zip here and the URL WebHost/plugins/max.zip.
            // Path.GetFileName of that URL is also max.zip, so the download lands where the
            // completion handler looks for it.
            if (File.Exists(temp + "\\" + Path.GetFileName(MaxNewAutoUpdater.UpdateFile)))
            {
                File.Delete(temp + "\\" + Path.GetFileName(MaxNewAutoUpdater.UpdateFile));
            }
            MaxStartDownload(CONSTANT.WebHost + "/" + MaxNewAutoUpdater.UpdateFile);
        }
        /// <summary>
        /// 更新Maya插件
        /// </summary>
        private void MayaUpdateFile()
        {
            if (File.Exists(temp + "\\" + Path.GetFileName(MayaNewAutoUpdater.UpdateFile)))
            {
                File.Delete(temp + "\\" + Path.GetFileName(MayaNewAutoUpdater.UpdateFile));
            }
            MayaStartDownload(CONSTANT.WebHost + "/" + MayaNewAutoUpdater.UpdateFile);
        }
        /// <summary>
        /// 开始下载3dMax配置文件并更新插件
        /// </summary>
        private void MaxStartDownload(string URl)
        {
            try
            {
                // DownloadFileAsync returns at once; the zip is handled later in
                // Maxclient_DownloadFileCompleted, which disposes this client.
                System.Net.WebClient client = new System.Net.WebClient();
                client.DownloadFileAsync(new Uri(URl), temp + "\\" + System.IO.Path.GetFileName(URl));
                client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Maxclient_DownloadFileCompleted);
            }
            catch (WebException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 开始下载Maya配置文件并更新插件
        /// </summary>
        private void MayaStartDownload(string URl)
        {
            try
            {
                // Mirror of MaxStartDownload; its completion handler reads MayaNewAutoUpdater to
                // find the downloaded file.
                System.Net.WebClient client = new System.Net.WebClient();
                client.DownloadFileAsync(new Uri(URl), temp + "\\" + System.IO.Path.GetFileName(URl));
                client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Mayaclient_DownloadFileCompleted);
            }
            catch (WebException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 下载3dMax完成
        /// </summary>
        void Maxclient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                (sender as System.Net.WebClient).Dispose();
                // The path is rebuilt from MaxNewAutoUpdater and matches the target name chosen in
                // MaxStartDownload.
                string filepath = temp + "\\" + System.IO.Path.GetFileName(MaxNewAutoUpdater.UpdateFile);
                string targetPath = rootPath;
                // The package is unpacked over the application directory. Only on success is the
                // archive removed and the server's version file written as the new local one, so
                // the next check sees equal versions. After a failed unzip the old local version
                // stays, and the next login tries again.
                if (UnZip(filepath, targetPath))
                {
                    File.Delete(temp + "\\" + System.IO.Path.GetFileName(MaxNewAutoUpdater.UpdateFile));
                    SaveAutoUpdater(MaxNewAutoUpdater, "3dMaxPluginUpdater.xml");
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, because the login flow has already moved on by the time
                // this runs.
                LogHelper.WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// 下载Maya完成
        /// </summary>
        void Mayaclient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                (sender as System.Net.WebClient).Dispose();
                string filepath = temp + "\\" + System.IO.Path.GetFileName(MayaNewAutoUpdater.UpdateFile);
                string targetPath = rootPath;
                // Same steps as the 3ds Max handler, saving the Maya version file on success.
                if (UnZip(filepath, targetPath))
                {
                    File.Delete(temp + "\\" + System.IO.Path.GetFileName(MayaNewAutoUpdater.UpdateFile));
                    SaveAutoUpdater(MayaNewAutoUpdater, "MayaPluginUpdater.xml");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
        }
        //卸载旧版的maya插件
        private void OldPluginClear()
        {
            // Nothing happens until the installed-plugin list has been loaded, for example by
            // PluginUpdate.
            if (CustomerInfo.InstalledPluginInfos != null)
            {
                // Removes Maya entries for product versions 2010 to 2013 after each one's
                // PluginDelete has run.
                for (int i = 0; i < CustomerInfo.InstalledPluginInfos.Count; i++)
                {
                    switch (CustomerInfo.InstalledPluginInfos[i].Name)
                    {
                        case "MAYA":
                            switch (CustomerInfo.InstalledPluginInfos[i].ProductVersion)
                            {
                                case "2013":
                                case "2012":
                                case "2011":
                                case "2010":
                                    // The plugin object is created from the type name stored in
                                    // ClsType and is given the stored setup path and product
                                    // version before PluginDelete.
                                    IPlugin iPlugin = Activator.CreateInstance(Type.GetType(CustomerInfo.InstalledPluginInfos[i].ClsType)) as IPlugin;
                                    iPlugin.ProductSetupPath = CustomerInfo.InstalledPluginInfos[i].ProductSetupPath;
                                    iPlugin.ProductVersion = CustomerInfo.InstalledPluginInfos[i].ProductVersion;
                                    iPlugin.PluginDelete();
                                    if (CustomerInfo.InstalledPluginInfos[i] != null)
                                    {
                                        // After Remove, the next entry moves into slot i, so i is
                                        // stepped back to visit it. The shortened list is changed
                                        // in memory only here.
                                        CustomerInfo.InstalledPluginInfos.Remove(CustomerInfo.InstalledPluginInfos[i]);
                                        i--;
                                    }
                                    break;
                            }
                            break;
                    }
                }
            }
        }
        public void PluginUpdate()
        {
            try
            {
                // The list is read from disk only if it is not already in memory; a null load
                // becomes an empty list.
                if (CustomerInfo.InstalledPluginInfos == null) CustomerInfo.InstalledPluginInfos = LocalInfo<List<InstalledPluginInfo>>.Load(CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);
                if (CustomerInfo.InstalledPluginInfos == null) CustomerInfo.InstalledPluginInfos = new List<InstalledPluginInfo>();
                for (int i = 0; i < CustomerInfo.InstalledPluginInfos.Count; i++)
                {
                    InstalledPluginInfo installedPluginInfo = CustomerInfo.InstalledPluginInfos[i];
                    // Each plugin class is created from its stored type name, and entries whose
                    // instance is not an IPlugin are skipped.
                    IPlugin iPlugin = Activator.CreateInstance(Type.GetType(installedPluginInfo.ClsType)) as IPlugin;
                    if (iPlugin != null)
                    {
                        iPlugin.ProductSetupPath = installedPluginInfo.ProductSetupPath;
                        iPlugin.ProductVersion = installedPluginInfo.ProductVersion;
                        // The plugin reports the version it would install for this product
                        // version; any difference from the recorded version means a reinstall.
                        string newPluginVersion = iPlugin.GetPluginVersion(installedPluginInfo.ProductVersion);
                        string oldPluginVersion = installedPluginInfo.PluginVersion;
                        if (newPluginVersion != oldPluginVersion)
                        {
                            // The host application's process name is looked up by the record's
                            // Name, and a running host must be closed before setup.
                            string processName = CONSTANT.PROCESSNAMES[installedPluginInfo.Name];
                            Process[] hostProcesses = Process.GetProcessesByName(processName);
                            if (hostProcesses.Length > 0)
                            {
                                bool isupdate = false;
                                // Dispatcher.Invoke blocks this thread until the dialog closes, so
                                // isupdate is set before it is read below.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (MessageBoxResult.OK == CustomMessageBox.Show(string.Format(LangHelper.GetLiteral("Content.MainWindow.L15"), iPlugin.GetProductName()), LangHelper.GetLiteral("Content.MainWindow.L16"), MessageBoxButton.OKCancel))
                                    {
                                        isupdate = true;
                                    }
                                }));
                                if (isupdate)
                                {
                                    foreach (var process in hostProcesses)
                                    {
                                        // Each host process is killed and awaited so its files are
                                        // free before PluginSetup runs.
                                        process.Kill();
                                        process.WaitForExit();
                                    }
                                }
                                else
                                {
                                    // Declining ends the whole pass, so plugins later in the list
                                    // are not checked this time.
                                    return;
                                }
                            }
                            // On success the record is refreshed from the plugin and the whole
                            // list is saved. A failed setup keeps the old recorded version, so the
                            // next call tries again.
                            bool issucceed = iPlugin.PluginSetup();
                            if (issucceed == true)
                            {
                                installedPluginInfo.PluginVersion = newPluginVersion;
                                installedPluginInfo.ClsType = iPlugin.GetClsType();
                                installedPluginInfo.InstalledTime = DateTime.Now;
                                installedPluginInfo.Name = iPlugin.GetProductName();
                                installedPluginInfo.ProductSetupPath = iPlugin.ProductSetupPath;
                                installedPluginInfo.ProductVersion = iPlugin.ProductVersion;
                                LocalInfo<List<InstalledPluginInfo>>.Save(CustomerInfo.InstalledPluginInfos, CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    CustomMessageBox.Show(iPlugin.GetProductName() + " " + LangHelper.GetLiteral("Content.MainWindow.L17"));
                                }));

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the loop and is only logged, which leaves later plugins
                // unchecked.
                LogHelper.WriteLog(ex, "MainWindow.PluginUpdate");
            }
        }
        public void SaveAutoUpdater(AutoUpdater o, string file)
        {
            try
            {
                // Writes the object as UTF-8 XML to rootPath plus file, replacing any existing
                // file; errors go to the caller.
                string filename = rootPath + file;
                if (File.Exists(filename)) File.Delete(filename);
                XmlSerializer xml = new XmlSerializer(o.GetType());
                XmlTextWriter xtw = new XmlTextWriter(filename, Encoding.UTF8);
                xml.Serialize(xtw, o);
                xtw.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private bool UnZip(string filepath, string targetPath)
        {
            // Any non-empty error text shows a failure message box and returns false; otherwise
            // UnZipFile's result is passed on.
            string strError = string.Empty;
            bool issucceed = UnZipFile(filepath, targetPath, out strError);
            if (strError != "")
            {
                CustomMessageBox.Show("更新插件失败，" + strError + "！");
                return false;
            }
            else
                return issucceed;
        }
        public bool UnZipFile(string zipFilePath, string unZipDir, out string err)
        {
            // err is cleared first so callers can test it for emptiness, and each early exit sets
            // it.
            err = "";
            if (zipFilePath == string.Empty)
            {
                err = "解压文件路径不能为空";
                return false;
            }
            if (!File.Exists(zipFilePath))
            {
                err = "解压文件不存在";
                return false;
            }
            // An empty target falls back to a folder named after the archive: C:\Temp\max.zip
            // becomes C:\Temp\max.
            if (unZipDir == string.Empty)
                unZipDir = zipFilePath.Replace(Path.GetFileName(zipFilePath), Path.GetFileNameWithoutExtension(zipFilePath));
            // The trailing separator matters because entry names are appended to unZipDir by plain
            // concatenation.
            if (unZipDir.EndsWith("\\") == false)
                unZipDir = unZipDir + "\\";
            if (!Directory.Exists(unZipDir))
                Directory.CreateDirectory(unZipDir);

            try
            {
                // The resolved target is computed once and reused in the containment check for
                // every entry.
                string unZipFullDir = Path.GetFullPath(unZipDir);
                using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(zipFilePath)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = zipStream.GetNextEntry()) != null)
                    {
                        // Entries whose resolved path leaves the target directory are skipped.
                        // Example: with C:\App\ as the target, ..\x.dll resolves to C:\x.dll,
                        // which does not start with C:\App\, so it is not written.
                        string entryFullPath = Path.GetFullPath(unZipDir + theEntry.Name);
                        if (!entryFullPath.StartsWith(unZipFullDir, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        string fileName = Path.GetFileName(theEntry.Name);
                        // Entry folders are created first so File.Create below has a parent
                        // directory.
                        if (directoryName.Length > 0)
                        {
                            if (!Directory.Exists(unZipDir + directoryName))
                            {
                                Directory.CreateDirectory(unZipDir + directoryName);
                            }
                        }
                        if (directoryName.EndsWith("\\") == false) directoryName = directoryName + "\\";
                        // Entries without a file name are directory entries and only produce the
                        // folder above.
                        if (fileName != String.Empty)
                        {
                            // An existing file is deleted and recreated, so files in the package
                            // replace those already in the target.
                            if (File.Exists(unZipDir + theEntry.Name))
                            {
                                File.Delete(unZipDir + theEntry.Name);
                            }
                            using (FileStream streamWriter = File.Create(unZipDir + theEntry.Name))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                // ZipInputStream.Read returns data of the current entry only and 0
                                // at its end, so this loop copies one entry in 2048-byte blocks.
                                while (true)
                                {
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
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Files written before the error stay in place; only the message is reported.
                err = ex.Message;
                return false;
            }
            return true;
        }
        #endregion
        private void CreateFile()
        {
            // Keeps the marker file INTRANETWEBHOST.tk in the current working directory exactly
            // when WebHost is the intranet host. It runs after ValidateUser has set WebHost.
            if (CONSTANT.WebHost == CONSTANT.INTRANETWEBHOST)
            {
                FileStream fs = new FileStream("INTRANETWEBHOST.tk", FileMode.Create);
                fs.Close();
            }
            else
            {
                if (File.Exists("INTRANETWEBHOST.tk"))
                {
                    File.Delete("INTRANETWEBHOST.tk");
                }
            }
        }
        //客户端基础信息--登录验证
        private UserInfo ValidateUser(string username, string password)
        {
            // The password is prefixed with a fixed string and hashed with MD5Helper. Only the
            // hash is posted, and it is also kept as VerityPara.
            string passwordHash = "jalsalio" + password;
            passwordHash = MD5Helper.GetMD5String(passwordHash);
            var obj = new
            {
                userName = username,
                password = passwordHash
            };
            string baseServiceUrl = string.Empty;
            bool isInternet = false;
            // This method runs on a thread-pool thread started by btnLogin_Click, so the checkbox
            // is read through the dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                isInternet = this.ckbInternet.IsChecked.Value;
            }));
            // An unchecked ckbInternet selects the internet login host and a checked one the
            // intranet host. The same mapping sets WebHost below and in the registration and
            // forgotten-password handlers.
            if (isInternet == false)
            {
                baseServiceUrl = CONSTANT.INTERNETSERVERLOGINHOST;
            }
            else
            {
                baseServiceUrl = CONSTANT.INTRANETSERVERLOGINHOST;
            }
            var verifyResult = RestfulHelper.PostJsonData(baseServiceUrl + CONSTANT.RA_USERVERIFY, Helper.ToJson(obj));
            // A reply whose status is "failure", compared case-insensitively, counts as a rejected
            // login; other replies are parsed in full below.
            var error = JsonConvert.DeserializeAnonymousType(verifyResult, new { status = "", message = "" });
            if (error != null && error.status != null && error.status.ToLower() == "failure")
            {
                return null;
            }
            var userobj = JsonConvert.DeserializeObject<ResponseUserJson>(verifyResult);
            // Both user and account must be present; otherwise the login counts as failed and null
            // is returned.
            if (userobj != null && userobj.user != null && userobj.account != null)
            {
                // Money and MessageCount start at "0", and the plain password is kept alongside
                // its hash.
                var userInfo = new UserInfo()
                {
                    UserName = username,
                    Password = password,
                    NickName = userobj.user.nickName,
                    AccountSID = userobj.user.userSid,
                    Email = userobj.user.email,
                    VerityPara = passwordHash,
                    Token = userobj.user.token,
                    Money = "0",
                    MessageCount = "0",
                    AccountName = userobj.account.accountName
                };
                if (isInternet == false)
                {
                    CONSTANT.PLATFORMURL = "http://" + userobj.platformInternetUrl;
                    CONSTANT.FTPREMOTEHOST = userobj.ftpInternetUrl.Split(':')[0];
                    CONSTANT.FTPPORT = Convert.ToInt32(userobj.ftpInternetUrl.Split(':')[1]);
                    CONSTANT.PYTHONURL = "http://" + userobj.pythonInternetUrl;
                    CONSTANT.WebHost = CONSTANT.INTERNETWEBHOST;
                }
                else
                {
                    CONSTANT.PLATFORMURL = "http://" + userobj.platformIntranetUrl;
                    CONSTANT.FTPREMOTEHOST = userobj.ftpIntranetUrl.Split(':')[0];
                    CONSTANT.FTPPORT = Convert.ToInt32(userobj.ftpIntranetUrl.Split(':')[1]);
                    CONSTANT.PYTHONURL = "http://" + userobj.pythonIntranetUrl;
                    CONSTANT.WebHost = CONSTANT.INTRANETWEBHOST;
                }
                // SERVERWEBHOST is prefixed with the platform URL, building on its current value.
                CONSTANT.SERVERWEBHOST = CONSTANT.PLATFORMURL + CONSTANT.SERVERWEBHOST;
                CONSTANT.FTPUSERNAME = userobj.clientFtpUsername;
                CONSTANT.FTPPASSWORD = userobj.clientFtpPassword;
                return userInfo;
            }
            return null;

        }
        private void btnRegistration_Click(object sender, RoutedEventArgs e)
        {
            // Picks the web host with the same checkbox mapping as ValidateUser and opens the
            // registration page through the shell.
            bool isInternet = this.ckbInternet.IsChecked.Value;
            if (isInternet == false)
            {
                CONSTANT.WebHost = CONSTANT.INTERNETWEBHOST;
            }
            else
            {
                CONSTANT.WebHost = CONSTANT.INTRANETWEBHOST;
            }
            Process.Start(CONSTANT.WebHost + CONSTANT.SERVERREGISTRATIONURL);
        }
        private void btnForgetPassword_Click(object sender, RoutedEventArgs e)
        {
            // Same host choice as the registration button, then opens the forgotten-password page.
            bool isInternet = this.ckbInternet.IsChecked.Value;
            if (isInternet == false)
            {
                CONSTANT.WebHost = CONSTANT.INTERNETWEBHOST;
            }
            else
            {
                CONSTANT.WebHost = CONSTANT.INTRANETWEBHOST;
            }
            Process.Start(CONSTANT.WebHost + CONSTANT.SERVERFORGETPASSWORDURL);
        }
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string username = txtUserName.Text;
            string password = txtPassword.Password;
            // Window_Loaded_1 selects the first language when none is set, so a selection normally
            // exists here.
            string langtype = cboLang.SelectedValue.ToString();
            // Both flags come from the same checkbox: one is stored as IsSavePassword, and the
            // other decides whether the password itself is stored.
            bool issavepassword = ckbRememberMe.IsChecked.Value;
            bool rememberme = ckbRememberMe.IsChecked.Value;
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                CustomMessageBox.Show(LangHelper.GetLiteral("Content.ucLogin.L7"));
                return;
            }
            try
            {
                // The buttons stay disabled until the background validation ends, so a second
                // login cannot start in the meantime.
                loading.Start();
                btnLogin.IsEnabled = false;
                btnRegistration.IsEnabled = false;
                Func<string, string, UserInfo> validate = (s1, s2) => { return ValidateUser(s1, s2); };
                // BeginInvoke runs ValidateUser on a thread-pool thread, and the callback also
                // runs off the UI thread, which is why every control access inside it goes through
                // Dispatcher.Invoke.
                IAsyncResult result = validate.BeginInvoke(username, password, r =>
                {
                    try
                    {
                        // EndInvoke returns ValidateUser's result or rethrows its exception, which
                        // the catch below turns into the L8 message.
                        CustomerInfo.UserInfo = validate.EndInvoke(r);
                        if (CustomerInfo.UserInfo !=null)
                        {
                            CONSTANT.Lang = langtype;
                            // Order matters: UserLogin needs CustomerInfo.UserInfo set above, and
                            // the plugin checks and CreateFile use the WebHost chosen by
                            // ValidateUser. The version checks run here on the worker thread
                            // before the dialog closes, while their downloads continue
                            // asynchronously.
                            UserLogin(username, password, langtype,issavepassword,rememberme);
                            MaxPluginAutoUpdate();
                            MayaPluginAutoUpdate();
                            CreateFile();
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                loading.Stop();
                                // Setting DialogResult closes the window and hands true back to
                                // the ShowDialog caller.
                                this.DialogResult = true;
                            }));               
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                btnLogin.IsEnabled = true;
                                btnRegistration.IsEnabled = true;
                                loading.Stop();
                                CustomMessageBox.Show(LangHelper.GetLiteral("Content.ucLogin.L9"));
                            }));
                        }
                    }
                    catch (Exception)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            btnLogin.IsEnabled = true;
                            btnRegistration.IsEnabled = true;
                            loading.Stop();
                            CustomMessageBox.Show(LangHelper.GetLiteral("Content.ucLogin.L8"));
                        }));
                    }
                }, null);
            }
            catch (Exception)
            {
                // This catches failures in starting the background call itself.
                Dispatcher.Invoke(new Action(() =>
                {
                    btnLogin.IsEnabled = true;
                    btnRegistration.IsEnabled = true;
                    loading.Stop();
                    CustomMessageBox.Show(LangHelper.GetLiteral("Content.ucLogin.L8"));
                }));
            }
        }

        private void UserLogin(string username, string password, string langtype, bool issavepassword, bool rememberme)
        {
            // A repeat user's record is replaced rather than duplicated, and IsOpenOpenationGuide
            // is true only for a user name with no saved record.
            var existing = CustomerInfo.LoginUserNames.FirstOrDefault(u => u.UserName == username);
            if (existing != null)
            {
                CustomerInfo.IsOpenOpenationGuide = false;
                CustomerInfo.LoginUserNames.Remove(existing);
            }
            else
            {
                CustomerInfo.IsOpenOpenationGuide = true;
            }
            // The new record is appended with the current time, so the constructor picks it on the
            // next start.
            CustomerInfo.LoginUserNames.Add(new LoginUserName()
            {
                UserName = username,
                LangType = langtype,
                IsSavePassword = issavepassword,
                Password = rememberme ? password : "",
                NickName = CustomerInfo.UserInfo.NickName,
                LastLoginTime = DateTime.Now
            });
            string file = CONSTANT.LOGINUSERNAMES_GLOBALFILENAME;
            LocalInfo<List<LoginUserName>>.Save(CustomerInfo.LoginUserNames, file);
            string filename = CONSTANT.CURRENTLOGINUSER_GLOBALFILENAME + ".xhy";
            // The current-user file holds "UserName :: NickName", for example "user1 :: Nick1".
            Helper.SaveFile(filename, string.Format("{0} :: {1}", CustomerInfo.UserInfo.UserName, CustomerInfo.UserInfo.NickName));
            // Client tasks come from per-user storage, and a null load becomes an empty list.
            CustomerInfo.ClientTasks = UserLocalInfo<List<ClientTask>>.Load(CONSTANT.USERCLIENTTASKS_LOCALFILENAME);
            if (CustomerInfo.ClientTasks == null) CustomerInfo.ClientTasks = new List<ClientTask>();
            CustomerInfo.ClientTasks.ForEach(ct =>
            {
                // Tasks recorded as downloading or uploading are suspended, and all others are
                // resumed.
                if (ct.CurrStatus == enumTaskStatus.Downloading || ct.CurrStatus == enumTaskStatus.Uploading)
                    ct.Suspend();
                else
                    ct.Resume();
            });
        }
        


        private void windowsMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the borderless window; it must be called while the left button is
            // down, which this handler guarantees.
            this.DragMove();
        }
        private void btnWindowsSmall_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        private void btnWindowsClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Falls back to the first language when no saved one was applied, and the
            // SelectionChanged handler then switches the UI language as well.
            if (cboLang.SelectedIndex < 0) cboLang.SelectedIndex = 0;
        }
    }
}
