/*
 * Starts the WPF program and keeps it a single elevated instance with a tray icon. OnStartup first
 * relaunches the executable through the shell's "runas" verb when the user is not an
 * administrator, then sets the thread culture, loads the language and log configuration, and stops
 * if another process runs the same executable file. Otherwise it builds the shared status object,
 * shows the main window and adds a tray icon whose click, double click and "显示" item restore that
 * window. Unhandled dispatcher exceptions are logged, may be uploaded, and end the program.
 * Application_Exit removes the icon and writes the local cache files.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CaldeRia.Utility;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using CaldeRia.ClassLib;

namespace CaldeRia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Command value handed to ShowWindowAsync to restore a window to its normal size and
        /// position.
        /// </summary>
        private const Int32 WS_SHOWNORMAL = 1;
        /// <summary>
        /// Static, so there is one icon at most; null means none is shown, which is what
        /// AddTrayIcon and RemoveTrayIcon test.
        /// </summary>
        private static NotifyIcon trayIcon = null;
        [DllImport("User32.dll")]
        private static extern Boolean ShowWindowAsync(IntPtr hWnd, Int32 cmdShow);
        [DllImport("User32.dll")]
        private static extern Boolean SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpszClass, string lpszWindow);

        /// <summary>
        /// Returns at once if an icon exists, so calling it twice never shows two icons.
        /// </summary>
        private void AddTrayIcon()
        {
            if (trayIcon != null)
                return;
            trayIcon = new NotifyIcon();
            // The icon file is read here; if this throws, the exception lands in OnStartup's
            // catch, which keeps running because the main window is already visible.
            trayIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + @"\Images\logoc.ico");
            trayIcon.Text = "龙渲";
            // 显示托盘图标
            trayIcon.Visible = true;
            // 点击托盘再次运行程序
            trayIcon.Click += (s, e) =>
            {
                // Normal is set before Show and Activate so a minimized window is restored and not
                // just focused.
                this.MainWindow.WindowState = WindowState.Normal;
                this.MainWindow.Show();
                this.MainWindow.Activate();
            };
            // 双击托盘打开
            trayIcon.DoubleClick += (s, e) =>
            {
                this.MainWindow.WindowState = WindowState.Normal;
                this.MainWindow.Show();
                this.MainWindow.Activate();
            };
            // 右键菜单
            System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
            // 退出菜单项
            MenuItem exit = new MenuItem();
            exit.Text = "退出";
            exit.Click += (s, e) =>
            {
                // The icon is removed before Shutdown so it does not linger in the notification
                // area; the later call from Application_Exit then finds null and does nothing.
                RemoveTrayIcon();
                System.Windows.Application.Current.Shutdown();
            };
            MenuItem show = new MenuItem();
            show.Text = "显示";
            show.Click += (s, e) =>
            {
                this.MainWindow.WindowState = WindowState.Normal;
                this.MainWindow.Show();
                this.MainWindow.Activate();
            };
            contextMenu.MenuItems.Add(show);
            contextMenu.MenuItems.Add(exit);
            trayIcon.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Hiding before Dispose clears the icon at once; the null reset lets AddTrayIcon build a
        /// new one later.
        /// </summary>
        private void RemoveTrayIcon()
        {
            if (trayIcon != null)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }
        }

        /// <summary>
        /// 检查应用是否以管理员权限运行
        /// </summary>
        private void CheckAdministrator()
        {
            // 检查当前用户是否有管理员权限
            System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
            bool isAdministrator = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);

            // When not elevated, a new copy is started and this process exits with code 0 whether
            // or not that start worked; if the elevation prompt is refused, Process.Start throws,
            // the error is logged and no copy runs.
            if (!isAdministrator)
            {
              // 以管理员权限重新启动
              ProcessStartInfo startInfo = new ProcessStartInfo(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
              startInfo.UseShellExecute = true;
              startInfo.Verb = "runas";
              try
              {
                Process.Start(startInfo);
              }
              catch(Exception ex)
              {
                LogHelper.WriteLog(ex);
              }
              // 退出当前进程
              Environment.Exit(0);
            }
        }

        /// <summary>
        /// Order matters: elevation is checked before anything else is set up, and the instance
        /// check runs before any state or window is created.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // 检查管理员权限
            CheckAdministrator();
            // 全局服务点设置
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            // 设置 CurrentCulture
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            // The clone is changed so only this thread's culture gets the yyyy-MM-dd short date
            // pattern.
            Thread.CurrentThread.CurrentCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";

            base.OnStartup(e);

            LangHelper.SwitchLang(String.Empty);
            log4net.Config.XmlConfigurator.Configure();

            Process currentProcess = Process.GetCurrentProcess();

            // Matching is by process name first and then by full executable path, so a same-named
            // program in another folder does not block this one.
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
            foreach (Process runningProcess in processes)
            {
                if (runningProcess.Id != currentProcess.Id)
                {
                    // Location's forward slashes are turned into backslashes so it can equal
                    // MainModule.FileName.
                    if (System.Reflection.Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == runningProcess.MainModule.FileName)
                    {
                        // A zero handle means the other instance has no main window to bring
                        // forward, so a message is shown instead.
                        if (runningProcess.MainWindowHandle != IntPtr.Zero)
                        {
                            HandleRunningInstance(runningProcess.MainWindowHandle);
                        }
                        else
                        {
                            Controls.CustomMessageBox.Show("应用程序正在运行中...");
                        }
                        // This instance leaves the running one's login cache and files alone.
                        this.Exit -= Application_Exit;
                        System.Windows.Application.Current.Shutdown();
                        // Without this return the duplicate would go on to create StatusInfo and a
                        // second main window before Shutdown takes effect.
                        return;
                    }
                }
            }

            // Created before the main window is constructed.
            CustomerInfo.StatusInfo = new StatusInfo();

            try
            {

                new MainWindow().Show();
                // Clears any existing icon so AddTrayIcon, which returns early when one exists,
                // builds a fresh one; its handlers use this.MainWindow, which is the window just
                // shown.
                RemoveTrayIcon();
                AddTrayIcon();
            }
            catch (Exception ex)
            {
                // Without its main window on screen the program cannot go on.
                LogHelper.WriteLog(ex);
                if (this.MainWindow == null || !this.MainWindow.IsVisible)
                    System.Windows.Application.Current.Shutdown();
            }


        }

        /// <summary>
        /// 显示执行在Windown最顶端
        /// </summary>
        /// <param name="intPtr"></param>
        public static void HandleRunningInstance(IntPtr intPtr)
        {
            //显示 
            ShowWindowAsync(intPtr, WS_SHOWNORMAL);
            // ShowWindowAsync does not wait for the other process to act, so the foreground
            // request follows at once.
            SetForegroundWindow(intPtr);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {

        }

        public App()
            : base()
        {
            // Registered in the constructor so exceptions on the UI thread are caught from startup
            // onward.
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

        }

        /// <summary>
        /// Only a Yes answer uploads the log; No or Cancel still shut down. Setting Handled stops
        /// WPF's default crash, so the normal shutdown raises Exit.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogHelper.WriteLog(e.Exception);
            if (MessageBoxResult.Yes == Controls.CustomMessageBox.Show("程序遇到未知错误，是否上传日志!", "消息", MessageBoxButton.YesNoCancel))
            {
                LogHelper.UploadLog();
            }
            if (System.Windows.Application.Current != null)
                System.Windows.Application.Current.Shutdown();
            e.Handled = true;
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Every error is swallowed so a failed save never stops the program from closing.
            try
            {
                RemoveTrayIcon();
                // Tasks are cached only while a user is logged in.
                if (CustomerInfo.UserInfo != null)
                    UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME); //用户任务缓存
                // Writing an empty string clears the global login cache.
                Helper.SaveFile(CONSTANT.CURRENTLOGINUSER_GLOBALFILENAME + ".xhy", String.Empty);//全局登录用户信息缓存

                //清理内网Web服务生成链接临时文件
                if (System.IO.File.Exists("INTRANETWEBHOST.tk"))
                {
                    // The relative path resolves against the current working directory, not the
                    // program folder.
                    System.IO.File.Delete("INTRANETWEBHOST.tk");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
