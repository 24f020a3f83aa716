/*
 * Runs the client's main window. Construction starts an update check on a worker thread and then
 * shows a login dialog; only if login succeeds does it build the UI, log the local environment and
 * load the saved list of installed plugins into the shared CustomerInfo state. It then starts
 * background threads: UpdateMessage polls balance, unread messages and storage space every minute
 * and writes them into CustomerInfo.UserInfo, which the header panel is bound to. A top menu swaps
 * pages into the content panel by creating them through reflection. PluginCheck then offers to
 * install missing plugins, and PluginUpdate reinstalls recorded plugins whose version has changed,
 * in that order; both save the list back to the same file.
 */
using CaldeRia.ClassLib;
using CaldeRia.Content;
using CaldeRia.Controls;
using CaldeRia.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Threading;

namespace CaldeRia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        ucTaskManage utm = new ucTaskManage();
        /// <summary>
        /// 顶部主菜单源
        /// </summary>
        ObservableCollection<TopMenuItem> menuSource = null;
        /// <summary>
        /// 顶部菜单控件
        /// </summary>
        ucTopMenu menu = null;
        string version = string.Empty;
        /// <summary>
        /// Download folder for the server's copy of AutoUpdater.xml. It must already exist, because
        /// GetServerXML only saves a file into it and does not create the folder.
        /// </summary>
        string temp = AppDomain.CurrentDomain.BaseDirectory + "\\Temp";
        /// <summary>
        /// Used as rootPath + "AutoUpdater.xml" with no separator added, so this relies on
        /// BaseDirectory ending in a directory separator.
        /// </summary>
        string rootPath = AppDomain.CurrentDomain.BaseDirectory;
        public MainWindow()
        {

            // The delegate's BeginInvoke runs Update on a thread-pool thread, so the server
            // version check overlaps the modal login dialog. Update reaches the UI only through
            // Dispatcher.Invoke, which can run while the dialog is open because ShowDialog keeps
            // pumping the dispatcher.
            new Action(this.Update).BeginInvoke(null, null);

            ucLogin login = new ucLogin();
            // GetValueOrDefault turns a null dialog result into false, so closing the login window
            // without a result takes the shutdown branch.
            if (login.ShowDialog().GetValueOrDefault())
            {

                // The XAML is loaded only after a successful login, so no named element
                // (txtVersion, spcMenu, loading and so on) exists on the shutdown path.
                InitializeComponent();
                LangHelper.SwitchLang(CONSTANT.Lang);
                LogHelper.WriteLog("操作系统版本:" + Environment.OSVersion.ToString());
                LogHelper.WriteLog(".NET FrameWork版本:" + Environment.Version.ToString());
                LogHelper.WriteLog("客户端路径:" + Environment.CurrentDirectory);
                //maxs
                IPlugin plugin = new CaldeRia.ClassLib._3DMAXPlugin();
                string path = string.Empty;
                string ver = string.Empty;
                // The out values are logged only when the product is found; path and ver are then
                // reused for the MAYAPlugin probe below.
                if (plugin.IsProductExist(out path, out ver))
                {
                    LogHelper.WriteLog("3dMax版本:" + ver);
                    LogHelper.WriteLog("3dMax安装路径;" + path);
                }
                //maya
                plugin = new CaldeRia.ClassLib.MAYAPlugin();
                if (plugin.IsProductExist(out path, out ver))
                {
                    LogHelper.WriteLog("Maya版本:" + ver);
                    LogHelper.WriteLog("Maya安装路径;" + path);
                }

                // version is written by Update on the worker thread and read once here, so the
                // label shows whatever Update has set by the time the login dialog closes.
                txtVersion.Text = this.version;

                // These are placeholders until the first successful GetSpace call replaces both
                // the text and the progress margin.
                CustomerInfo.UserInfo.SpaceSize = LangHelper.GetLiteral("Content.MainWindow.L6");
                CustomerInfo.UserInfo.SpaceProgress = new Thickness(0, 0, 0, 0);

                // Loads the list from its file and falls back to an empty list, so the later Count
                // and FirstOrDefault calls never see null. PluginCheck and PluginUpdate repeat the
                // same guard so they can also run on their own.
                if (CustomerInfo.InstalledPluginInfos == null)
                    CustomerInfo.InstalledPluginInfos = LocalInfo<List<InstalledPluginInfo>>.Load(CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);
                if (CustomerInfo.InstalledPluginInfos == null)
                    CustomerInfo.InstalledPluginInfos = new List<InstalledPluginInfo>();
                if (CustomerInfo.MayaAbundants == null)
                    CustomerInfo.MayaAbundants = new Dictionary<string, TaskDesc>();

                this.spUserInfo.DataContext = CustomerInfo.UserInfo;

                // IsBackground lets these endless loops end with the process instead of keeping it
                // alive. They run alongside the UI thread and share state through CustomerInfo.
                new Thread(a => UpdateMessage()) { IsBackground = true }.Start();
                new Thread(a => ScheduleTasks.DoTask()) { IsBackground = true }.Start();
                new Thread(a => ScheduleTasks.DoPluginBillingSuiteUpdate()) { IsBackground = true }.Start();
                new Thread(a => ScheduleTasks.MayaAbundantPreprocess()) { IsBackground = true }.Start();
                new Thread(a => ScheduleTasks.DoPluginTask()) { IsBackground = true }.Start();
                menu = new ucTopMenu();
                // Each selection first clears the content panel, so at most one page is hosted at
                // a time. ItemUrl must be a type name that Type.GetType can resolve.
                // Activator.CreateInstance needs a public parameterless constructor, and a null
                // type makes it throw.
                menu.TopMenuItemSelected += (s, e) =>
                {
                    var selectedItem = (e as TopMenuItemSelectedEventArgs).SelectedItem;
                    this.spcContent.Visibility = Visibility.Visible;
                    spcContent.Children.Clear();
                    // An unknown menu code opens no page.
                    if (CONSTANT.MENUPAGE.ContainsKey(selectedItem.Code))
                    {
                        // The page title shown in the status text comes from CONSTANT.MENUPAGE,
                        // not from the menu item. The status text is set once before the page is
                        // built and once after it has been added.
                        CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.MainWindow.L6") + "\"" + CONSTANT.MENUPAGE[selectedItem.Code] + "\"......";
                        var page = Type.GetType(selectedItem.ItemUrl);
                        UIElement pageElement = Activator.CreateInstance(page) as UIElement;
                        spcContent.Children.Add(pageElement);
                        CustomerInfo.StatusInfo.StatusMessage = "\"" + CONSTANT.MENUPAGE[selectedItem.Code] + "\" " + LangHelper.GetLiteral("Content.MainWindow.L7") + ".";
                    }
                };
                spcMenu.Children.Add(menu);

                // The choice is made before PluginCheck runs. On a first launch with an empty
                // list, "003" is opened even if PluginCheck later installs a plugin, and
                // PluginCheck then opens "003" again itself.
                if (CustomerInfo.InstalledPluginInfos.Count == 0)
                    menu.OpenMenuItem("003");
                else
                    menu.OpenMenuItem("001");

                this.txtStatus.DataContext = CustomerInfo.StatusInfo;

                //获取任务完成的进度条状态
                tt.taskclick += new EventHandler(taskList_oneclick);

                #region 新手指导
                // The guide is shown once: the flag is cleared right away, and the loading
                // animation is stopped so it does not run under the overlay.
                if (CustomerInfo.IsOpenOpenationGuide)
                {

                    this.loading.Stop();
                    this.operationGuide.PageName = CONSTANT.OPERATIONGUIDEPAGENAME;
                    this.operationGuide.Visibility = Visibility.Visible;
                    CustomerInfo.IsOpenOpenationGuide = false;
                }
                #endregion

                // PluginCheck records each new install with GetPluginVersion of the same product
                // version that PluginUpdate later compares against. So PluginUpdate, which runs
                // next, treats a plugin that was just installed as current unless that call
                // returns a different value.
                this.PluginCheck();
                this.PluginUpdate();
            }
            else
            {
                // Application.Current can be null; when the login is declined, the process is shut
                // down without showing this window.
                if (Application.Current != null)
                    Application.Current.Shutdown();
            }
        }


        /// <summary>
        /// Reads the local AutoUpdater.xml, downloads the server's copy from the base address
        /// stored in it into Temp, and compares the two Version strings. Any exception, including a
        /// failed download rethrown by GetServerXML, is swallowed, so no prompt appears and version
        /// may keep its value.
        /// </summary>
        private void Update()
        {
            try
            {
                //当本地存在xml文件时，直接赋值
                
                AutoUpdater oldXML = LoadAutoUpdater(rootPath + "AutoUpdater.xml");
                if (oldXML != null)
                {
                    version = "V" + oldXML.Version;
                }

                // The server address is the URLAddres from the local file with the file name
                // appended.
                GetServerXML(oldXML.URLAddres + "AutoUpdater.xml");
                AutoUpdater newXML = LoadAutoUpdater(temp + "\\AutoUpdater.xml");
                if (oldXML != null && newXML != null)
                {

                    // Plain string inequality: "1.0.3" against "1.0.3" gives no prompt, but any
                    // difference, including a lower server version or a different format, starts
                    // the update prompt.
                    if (oldXML.Version != newXML.Version)
                    {
                        // The prompt and the shutdown must run on the UI thread, which owns the
                        // Application. Invoke blocks this worker until the user answers.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (MessageBoxResult.OK == CustomMessageBox.Show("检测到程序有新的版本，是否开始更新？", "更新提示", MessageBoxButton.OKCancel))
                            {
                                // Update.exe is started by relative name. Once it is launched, the
                                // client shuts down so the updater can replace its files.
                                System.Diagnostics.Process.Start("Update.exe");
                                Application.Current.Shutdown();
                            }
                        }));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// HTTP文件下载方式
        /// </summary>
        /// <param name="URL"></param>
        public void GetServerXML(string URL)
        {
            // Fetches the server XML and saves it to Temp\AutoUpdater.xml, overwriting any earlier
            // copy. Parsing before saving means a response that is not well-formed XML throws and
            // leaves the previous file untouched.
            WebRequest request = WebRequest.Create(URL);
            WebResponse response = null;
            Stream stream = null;
            try
            {
                response = request.GetResponse();
                stream = response.GetResponseStream();
                XmlDocument xdoc = new XmlDocument();
                // With XmlResolver set to null, external DTDs and entities referenced by the
                // downloaded document are not fetched while loading.
                xdoc.XmlResolver = null;
                xdoc.Load(stream);
                xdoc.Save(temp + "\\AutoUpdater.xml");
            }
            catch (Exception ex)
            {
                // Errors propagate to the caller; Update catches them, so the check is skipped.
                throw ex;
            }
            finally
            {
                //在finally关闭

                //关闭流对象
                if (stream != null)
                {
                    // The stream is closed before the response that owns it, and both are closed
                    // on success and on failure.
                    stream.Close();
                }
                //关闭webResponse对象
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// 对XML文档进行反序列化得到AutoUpdater对象的方法
        /// </summary>
        /// <param name="filename">Xml文件的路径字符串</param>
        /// <returns>AutoUpdater对象实例</returns>
        public AutoUpdater LoadAutoUpdater(string filename)
        {
            // A missing file and a deserialization error are handled the same way: the message is
            // shown in a MessageBox and null is returned. Callers therefore cannot tell the two
            // apart.
            try
            {
                if (File.Exists(filename))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(AutoUpdater));
                    using (FileStream fs = new FileStream(filename, FileMode.Open))
                    {
                        AutoUpdater au = (AutoUpdater)xs.Deserialize(fs);
                        fs.Close();
                        return au;
                    }
                }
                else
                {
                    throw new FileNotFoundException(filename);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }



        /// <summary>
        /// 更新状态
        /// </summary>
        private void UpdateMessage()
        {
            // Each pass makes three independent requests. Each request has its own try/catch, so
            // one failure only logs and leaves the previous value in CustomerInfo.UserInfo while
            // the others still run.
            while (true)
            {
                lock (new object())
                {

                    #region 获取子帐号积分
                    try
                    {
                        string jsonBalanceRes = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.GET_USER_BALANCE, "");
                        var result = JsonConvert.DeserializeObject<JObject>(jsonBalanceRes);

                        // A missing "data" field makes the indexer return null, so ToString throws
                        // and the catch below logs it. Trim removes any surrounding double quotes.
                        // An empty value keeps the old balance.
                        var balance = result["data"].ToString().Trim('"');
                        if (!string.IsNullOrEmpty(balance))
                        {
                            CustomerInfo.UserInfo.Money = balance;
                        }
                        else
                        {
                            LogHelper.WriteLog("调用接口：" +
                                  CONSTANT.PLATFORMURL + CONSTANT.GET_USER_BALANCE +
                                  "返回状态不对", "GET_USER_BALANCE"); 
                        }
                    }
                    catch (Exception)
                    {
                        LogHelper.WriteLog("调用接口：" +
                         CONSTANT.PLATFORMURL + CONSTANT.GET_USER_BALANCE +
                         "出错", "GET_USER_BALANCE"); 
                    }

                    #endregion
                    #region 获取子帐号未读消息数

                    try
                    {
                        // A form-style body is posted for a one-record page. Only TotalRows is
                        // read from the reply, so the single record is enough to get the count of
                        // messages matching the filter for this account.
                        string postJson =
                                     "pagenum=0&pagesize=1&recordstartindex=0&recordendindex=1"
                   + "&sendDateStart=&sendDateEnd=&toUser=" + CustomerInfo.UserInfo.AccountName + "&readFlag=02"
                   + "&filterscount=0&groupscount=0&inboxInUse=1";
                        string jsonMessageRes = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.GET_USER_MESSAGE, postJson);
                        var result = JsonConvert.DeserializeObject<JObject>(jsonMessageRes);

                        var unreadCount =
                            result["TotalRows"].ToString().Trim('"');
                        if (!string.IsNullOrEmpty(unreadCount))
                        {
                            CustomerInfo.UserInfo.MessageCount = unreadCount;
                        }
                        else
                        {
                            LogHelper.WriteLog("调用接口：" +
                               CONSTANT.PLATFORMURL + CONSTANT.GET_USER_MESSAGE +
                               "数据不对", "GET_USER_MESSAGE"); 
                        }
                    }
                    catch (Exception)
                    {
                        LogHelper.WriteLog("调用接口：" +
                          CONSTANT.PLATFORMURL + CONSTANT.GET_USER_MESSAGE +
                          "出错", "GET_USER_MESSAGE"); 
                    }

                    #endregion
                    GetSpace();
                }
                // The balance, messages and storage space are polled once a minute for the life of the process.
                // This is a background thread, so it ends when the application exits.
                Thread.Sleep(60000);
            }
        }
        #region 获取网络空间大小

        /// <summary>
        /// Needs all four reply fields to be non-empty, although only useSpace and defaultSpace are
        /// used. A missing field or a number that does not parse throws, and the catch logs it and
        /// leaves the previous display.
        /// </summary>
        public void GetSpace()
        {
            try
            {
                var jsonSpaceRes = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_GETSPACE, "");
                var result = JsonConvert.DeserializeObject<JObject>(jsonSpaceRes);

                var availableSpace = result["availableSpace"].ToString().Trim('"');
                var useSpace = result["useSpace"].ToString().Trim('"');
                var useDis = result["useDis"].ToString().Trim('"');
                var defaultSpace = result["defaultSpace"].ToString().Trim('"');



                if (!string.IsNullOrEmpty(useSpace) && !string.IsNullOrEmpty(defaultSpace) && !string.IsNullOrEmpty(useDis) && !string.IsNullOrEmpty(availableSpace))
                {
                    //可用空间
                    CustomerInfo.UserInfo.SpaceSize = useSpace + "G/" + defaultSpace + "G";
                    // The right margin shrinks the bar from a 170-pixel track in proportion to
                    // use. For example, useSpace "30" and defaultSpace "100" give 170 - 170*0.3 =
                    // 119, shown as "30G/100G".
                    CustomerInfo.UserInfo.SpaceProgress = new Thickness(0, 0, (170 - 170 * ((double.Parse(useSpace)) / double.Parse(defaultSpace))), 0);
                }
                else
                {
                    LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_GETSPACE + "返回状态不对", "GET_USER_BALANCE");
                }
            }
            catch (Exception)
            {
                LogHelper.WriteLog("调用接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_GETSPACE + "出错", "GET_USER_BALANCE");
            }
        }


        #endregion

        private void MessageWindow_ContentClick(object sender, EventArgs e)
        {
            // Opens the same menu entry as clicking the unread-message count in the header.
            this.menu.OpenMenuItem("004");

        }

        /// <summary>
        /// 在进度条点击事件之后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void taskList_oneclick(object sender, EventArgs e)
        {
            string test = sender.ToString();
            // Any click on a task progress item sends the user to menu entry "001".
            this.menu.OpenMenuItem("001");
        }
        /// <summary>
        /// 插件检查
        /// </summary>
        public void PluginCheck()
        {
            try
            {
                if (CustomerInfo.InstalledPluginInfos == null)
                    CustomerInfo.InstalledPluginInfos = LocalInfo<List<InstalledPluginInfo>>.Load(CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);
                if (CustomerInfo.InstalledPluginInfos == null)
                    CustomerInfo.InstalledPluginInfos = new List<InstalledPluginInfo>();
                if (CustomerInfo.InstalledPluginInfos.FirstOrDefault(i => i.Name.ToLower() == "3dmax") == null)//未安装max插件
                {
                    IPlugin plugin = new CaldeRia.ClassLib._3DMAXPlugin();
                    string path = string.Empty;
                    string ver = string.Empty;
                    #region 检查3dmax是否已安装
                    if (plugin.IsProductExist(out path, out ver))
                    {
                        // Declining, or a failed PluginSetup, records nothing, so the same offer
                        // appears again at the next launch.
                        if (MessageBoxResult.OK == CustomMessageBox.Show(LangHelper.GetLiteral("Content.MainWindow.L10"), LangHelper.GetLiteral("Content.MainWindow.L11"), MessageBoxButton.OKCancel))//存在max确定安装插件
                        {
                            plugin.ProductSetupPath = path;
                            plugin.ProductVersion = ver;
                            // PROCESSNAMES must contain the product name. A missing key throws
                            // into the outer catch, which also skips the maya check below.
                            string processname = CONSTANT.PROCESSNAMES[plugin.GetProductName()];
                            #region 关闭进程
                            // Every running instance of the host product is killed, and each kill
                            // is awaited in turn before setup starts, without a further prompt
                            // beyond the install confirmation.
                            Process[] myProcesses = Process.GetProcessesByName(processname);
                            if (myProcesses.Length > 0)
                            {
                                foreach (Process p in myProcesses)
                                {
                                    p.Kill();
                                    p.WaitForExit();
                                }
                            }
                            #endregion
                            bool issuccess = plugin.PluginSetup();
                            if (issuccess)
                            {
                                CustomerInfo.InstalledPluginInfos.Add(
                                    new InstalledPluginInfo()
                                    {
                                        Name = plugin.GetProductName(),
                                        ClsType = plugin.GetClsType(),
                                        InstalledTime = DateTime.Now,
                                        ProductSetupPath = plugin.ProductSetupPath,
                                        ProductVersion = plugin.ProductVersion,
                                        PluginVersion = plugin.GetPluginVersion(plugin.ProductVersion)
                                    });

                                // The whole list is written back to the shared file on each
                                // successful install.
                                LocalInfo<List<InstalledPluginInfo>>.Save(CustomerInfo.InstalledPluginInfos, CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);
                                menu.OpenMenuItem("003");
                                CustomMessageBox.Show(LangHelper.GetLiteral("Content.MainWindow.L12"));
                            }
                        }
                    }
                    #endregion
                }
                // Runs whatever the outcome of the 3dmax block, unless that block threw, because
                // both share the single try.
                if (CustomerInfo.InstalledPluginInfos.FirstOrDefault(i => i.Name.ToLower() == "maya") == null)
                {
                    IPlugin plugin = new CaldeRia.ClassLib.MAYAPlugin();
                    string path = string.Empty;
                    string ver = string.Empty;
                    #region 检查maya是否已安装
                    if (plugin.IsProductExist(out path, out ver))
                    {
                        if (MessageBoxResult.OK == CustomMessageBox.Show(LangHelper.GetLiteral("Content.MainWindow.L13"), LangHelper.GetLiteral("Content.MainWindow.L11"), MessageBoxButton.OKCancel))//存在maya确定安装插件
                        {
                            plugin.ProductSetupPath = path;
                            plugin.ProductVersion = ver;

                            string processname = CONSTANT.PROCESSNAMES[plugin.GetProductName()];
                            #region 关闭进程
                            Process[] myProcesses = Process.GetProcessesByName(processname);
                            if (myProcesses.Length > 0)
                            {
                                foreach (Process p in myProcesses)
                                {
                                    p.Kill();
                                    p.WaitForExit();
                                }
                            }
                            #endregion
                            bool issuccess = plugin.PluginSetup();
                            if (issuccess)
                            {
                                CustomerInfo.InstalledPluginInfos.Add(
                                  new InstalledPluginInfo()
                                  {
                                      Name = plugin.GetProductName(),
                                      ClsType = plugin.GetClsType(),
                                      InstalledTime = DateTime.Now,
                                      ProductSetupPath = plugin.ProductSetupPath,
                                      ProductVersion = plugin.ProductVersion,
                                      PluginVersion = plugin.GetPluginVersion(plugin.ProductVersion)
                                  });

                                LocalInfo<List<InstalledPluginInfo>>.Save(CustomerInfo.InstalledPluginInfos, CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);
                                menu.OpenMenuItem("003");
                                CustomMessageBox.Show(LangHelper.GetLiteral("Content.MainWindow.L14"));
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "MainWindow.PluginCheck");
            }
        }

        /// <summary>
        /// 插件更新
        /// </summary>
        public void PluginUpdate()
        {
            try
            {
                if (CustomerInfo.InstalledPluginInfos == null)
                    CustomerInfo.InstalledPluginInfos = LocalInfo<List<InstalledPluginInfo>>.Load(CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);
                if (CustomerInfo.InstalledPluginInfos == null)
                    CustomerInfo.InstalledPluginInfos = new List<InstalledPluginInfo>();
                for (int i = 0; i < CustomerInfo.InstalledPluginInfos.Count; i++)
                {
                    InstalledPluginInfo info = CustomerInfo.InstalledPluginInfos[i];
                    var plugin = Activator.CreateInstance(Type.GetType(info.ClsType)) as IPlugin;
                    if (plugin != null)
                    {
                        plugin.ProductSetupPath = info.ProductSetupPath;
                        plugin.ProductVersion = info.ProductVersion;
                        var currentPluginVer = plugin.GetPluginVersion(info.ProductVersion);
                        var lastPluginVer = info.PluginVersion;
                        // Any difference triggers a reinstall, not only a newer version.
                        if (currentPluginVer != lastPluginVer)//安装包版本与数据库中版本不一致，提示安装
                        {
                            string processname = CONSTANT.PROCESSNAMES[info.Name];
                            Process[] myProcesses = Process.GetProcessesByName(processname);
                            // The user is asked only when the host product is running. When it is
                            // not running, setup starts without a prompt.
                            if (myProcesses.Length > 0)
                            {
                                if (MessageBoxResult.OK == CustomMessageBox.Show(string.Format(LangHelper.GetLiteral("Content.MainWindow.L15"), plugin.GetProductName()), LangHelper.GetLiteral("Content.MainWindow.L16"), MessageBoxButton.OKCancel))
                                {
                                    foreach (Process p in myProcesses)
                                    {
                                        p.Kill();
                                        p.WaitForExit();
                                    }
                                }
                                else
                                {
                                    // Cancelling leaves the whole method, so later records are not
                                    // checked until the next launch.
                                    return;
                                }
                            }
                            bool issuccess = plugin.PluginSetup();
                            if (issuccess)
                            {
                                // The existing record is updated in place rather than replaced, so
                                // the loop index stays valid. A failed setup keeps the old
                                // PluginVersion, so the next launch tries again.
                                info.PluginVersion = currentPluginVer;
                                info.ClsType = plugin.GetClsType();
                                info.InstalledTime = DateTime.Now;
                                info.Name = plugin.GetProductName();
                                info.ProductSetupPath = plugin.ProductSetupPath;
                                info.ProductVersion = plugin.ProductVersion;
                                LocalInfo<List<InstalledPluginInfo>>.Save(CustomerInfo.InstalledPluginInfos, CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);
                                menu.OpenMenuItem("003");
                                CustomMessageBox.Show(plugin.GetProductName() + " " + LangHelper.GetLiteral("Content.MainWindow.L17"));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "MainWindow.PluginUpdate");
            }
        }

        private void Foldup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles the first layout column between hidden (0) and 154 pixels.
            if (LayoutRoot.ColumnDefinitions[0].Width == new GridLength(0))
                LayoutRoot.ColumnDefinitions[0].Width = new GridLength(154);
            else
                LayoutRoot.ColumnDefinitions[0].Width = new GridLength(0);
        }

        //点上面的X出现的窗体
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Yes hides the window and keeps the process and its background threads running; No
            // shuts the application down; Cancel keeps the window open.
            var myResult = CustomMessageBox.Show("是否最小化到托盘？（是：最小化到托盘，否:关闭程序）", "关闭提示", MessageBoxButton.YesNoCancel);
            switch (myResult)
            {
                case MessageBoxResult.No:
                    Application.Current.Shutdown();
                    break;
                case MessageBoxResult.Cancel:
                    e.Cancel = true;
                    break;
                case MessageBoxResult.Yes:
                    this.Hide();
                    e.Cancel = true;
                    break;
            }
        }
        //窗口大小改变  
        private void Window_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {

        }

        private void Window_LocationChanged_1(object sender, EventArgs e)
        {

        }

        public static void ShowMainWindow(int showType)
        {
        }

        #region 用户信息点击
        private void lbname_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the site's login page in the default handler for the URL; the balance label
            // does the same.
            string url = CONSTANT.WebHost + CONSTANT.SERVERLOGINURL;
            Process.Start(url);

        }

        private void lbmoney_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string url = CONSTANT.WebHost + CONSTANT.SERVERLOGINURL;
            Process.Start(url);
        }

        private void lbmessage_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           
                // MENUPAGE must contain "004"; otherwise the indexer throws before the menu opens.
                CustomerInfo.StatusInfo.StatusMessage = "正在加载\"" + CONSTANT.MENUPAGE["004"] + "\"......";
                this.menu.OpenMenuItem("004");       
        }

        private void Window_PreviewMouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion

        #region title事件

        private void btnWindowsClose_Click(object sender, RoutedEventArgs e)
        {
            // Hide does not raise Closing, so the close button skips the tray prompt and leaves
            // the process running.
            this.Hide();
        }

        private void windowsMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnWindowsSmall_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void btnWindowsLarge_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState != WindowState.Maximized)
            {
                WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                WindowState = System.Windows.WindowState.Normal;
            }
        }

        private void btnLogout_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
               // Same sequence as accepting an update: start Update.exe by relative name, then
               // shut down.
               System.Diagnostics.Process.Start("Update.exe");
               Application.Current.Shutdown();
                
        }
        #endregion

        private void btnWindowsHelp_Click(object sender, RoutedEventArgs e)
        {
            #region 打开操作指引
         
            this.operationGuide.PageName = CONSTANT.OPERATIONGUIDEPAGENAME;
            // The guide's grid takes the window's Width and Height at the moment of the click; it
            // is not resized later if the window changes size.
            this.operationGuide.MainGrid.Width = this.MainWin.Width;
            this.operationGuide.MainGrid.Height = this.MainWin.Height;
            this.operationGuide.Visibility = Visibility.Visible;

            #endregion
        }

        private void btnContactUs_Click_1(object sender, RoutedEventArgs e)
        {
            string url = CONSTANT.WebHost;
            Process.Start(url);
        }

        private void Logo_Click(object sender, MouseButtonEventArgs e)
        {
            string url = CONSTANT.WebHost;
            Process.Start(url);
        }

        private void btnWebHelp_Click(object sender, RoutedEventArgs e)
        {
            string url = CONSTANT.WebHost;
            // The path is appended directly, so WebHost is expected to have no trailing slash.
            url += "/self_flow.html";
            Process.Start(url);
        }
    }
}
