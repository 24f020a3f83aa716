/*
 * Shows the client's transfer tasks in three grids (unfinished uploads, visible unfinished
 * downloads and completed tasks) and lets the user pause, resume and delete them. A five-second
 * timer rebuilds all three collections from the shared CustomerInfo.ClientTasks list, so the
 * handlers change only that list and the grids catch up on the next tick. Each handler that
 * changes the list saves it through UserLocalInfo when a user is logged in. Completed plugin tasks
 * open a popup of their downloaded files, other tasks open Explorer at their target folder, and
 * one button raises oneclick with a task id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using CaldeRia.Utility;
using CaldeRia.ClassLib;
using System.IO;
using CaldeRia.Controls;
using System.Collections.ObjectModel;
using System.Diagnostics;


namespace CaldeRia.Content
{
    /// <summary>
    /// ucTaskManage.xaml 的交互逻辑
    /// </summary>

    public partial class ucTaskManage : UserControl
    {
        /// <summary>
        /// Bound to dg1, dg2 and dg3 in the constructor. Their contents are cleared and refilled on
        /// every timer tick, so items added to them from elsewhere last at most five seconds.
        /// </summary>
        public ObservableCollection<ClientTask> uploadTasks = new ObservableCollection<ClientTask>();
        public ObservableCollection<ClientTask> downloadTasks = new ObservableCollection<ClientTask>();
        public ObservableCollection<ClientTask> completeTasks = new ObservableCollection<ClientTask>();

        /// <summary>
        /// Holds the distinct file paths that exist on disk and are shown in the lbFolder popup.
        /// Button_Click_1 clears and refills it each time the popup opens.
        /// </summary>
        ObservableCollection<string> folderList = new ObservableCollection<string>();
       

        /// <summary>
        /// Raised by Button_Click_2 with the task id string as the sender and null event args.
        /// </summary>
        public event EventHandler oneclick;  //定义委托事件

        
        public ucTaskManage()
        {
            InitializeComponent();
            LangHelper.SwitchLang(CONSTANT.Lang);
            
            // ItemsSource is set once. The grids follow the observable collections through change
            // notifications, so the tick only has to edit the collections.
            dg1.ItemsSource = uploadTasks;
            dg2.ItemsSource = downloadTasks;
            dg3.ItemsSource = completeTasks;
            // A DispatcherTimer ticks on the UI thread, so the tick can touch the collections and
            // the count text blocks directly.
            DispatcherTimer refreshTimer = new DispatcherTimer();
            refreshTimer.Interval = new TimeSpan(0, 0, 5);
            refreshTimer.Tick += (s1, e1) =>
                {
                    // While the shared list is null the whole refresh is skipped, leaving the
                    // previous rows and counts in place.
                    if(CustomerInfo.ClientTasks!=null)
                    {
                        uploadTasks.Clear();
                        downloadTasks.Clear();
                        completeTasks.Clear();
                        // ToList gives a List for ForEach and a snapshot separate from the shared
                        // collection.
                        List<ClientTask> tasks = CustomerInfo.ClientTasks.ToList();
                        tasks.ForEach(ct => {
                            // A completed task goes to the third grid whatever its transfer type.
                            // An unfinished upload goes to the upload grid. An unfinished download
                            // goes to the download grid only when IsVisible is true. An unfinished
                            // task of any other type appears in no grid.
                            if (ct.IsCompleted)
                                completeTasks.Add(ct);
                            else
                            {
                                
                                if (ct.TransferType == TransferStatus.Upload)
                                    uploadTasks.Add(ct);
                                if (ct.TransferType == TransferStatus.Download)
                                {
                                    if(ct.IsVisible)
                                    {
                                        downloadTasks.Add(ct);
                                    }
                                   
                                }
                            }
                        });
                        // Counts are shown in parentheses; for example, three pending uploads give
                        // "(3)".
                        tbCount1.Text = "(" + uploadTasks.Count + ")";
                        tbCount2.Text = "(" + downloadTasks.Count + ")";
                        tbCount3.Text = "(" + completeTasks.Count + ")";
                    }
                
                };

            refreshTimer.Start();
            

        }




        /// <summary>
        /// Toggles a task between running and paused based on its current IsSuspend value. The
        /// button is disabled first and is not re-enabled here.
        /// </summary>
        private void btnSuspend(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            btn.IsEnabled = false;
            var ct = btn.Tag as ClientTask;
            if (ct != null)
            {
                //暂停上传下载
                if (!ct.IsSuspend)
                {
                    // The manual flag is kept in step with the user's choice and is persisted with
                    // the task list below.
                    ct.IsManualSuspend = true;
                    ct.Suspend();
                }
                else
                {
                    ct.IsManualSuspend = false;
                    ct.Resume();
                }
                // Saving happens only with a logged-in user; otherwise the change stays in memory.
                if (CustomerInfo.UserInfo != null)
                    UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME); //保存客户端传输任务信息
            }
        }

        /// <summary>
        /// Deletes a task on the platform and locally after the user confirms. If the server does
        /// not confirm, the task is still dropped from the local list.
        /// </summary>
        private void btnDelete(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.OK == CustomMessageBox.Show("确定要删除该任务吗，删除后将无法恢复?", "删除确认", MessageBoxButton.OKCancel))
            {
                Button btn = sender as Button;
                btn.IsEnabled = false;
                var task = btn.Tag as ClientTask;
                if (task != null)
                {
                    var model = new { TaskCode = task.TaskCode };
                    try
                    {
                        // Posts the TaskCode as JSON to the platform. Only the exact reply "True"
                        // counts as a server-side delete.
                        var result = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.FTP_DELETE_TASK, Helper.ToJson(model));
                        if ("True" == result)
                        {
                            var guid = task.TaskCode;
                            string localMediaFileName = string.Format("{0}.zip", guid);
                            //主进程删除
                            ClientTask localTask = CustomerInfo.ClientTasks.FirstOrDefault(c => c.TaskCode == guid);
                            if (localTask != null)
                            {
                                // Its jobs stop before the task and its packages go.
                                localTask.Suspend();
                                CustomerInfo.ClientTasks.Remove(localTask);
                            }
                            //删除进程通讯产生的文件
                            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\" + localMediaFileName))
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "\\" + localMediaFileName);
                            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\PluginUploadPackages\\" + localMediaFileName))
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "\\PluginUploadPackages\\" + localMediaFileName);
                            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\PluginDownloadPackages\\" + localMediaFileName))
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "\\PluginDownloadPackages\\" + localMediaFileName);
                        }
                        else
                        {
                            // When the server reply is not "True", the zip and upload jobs that
                            // exist are suspended and the task leaves the local list. No package
                            // files are deleted on this path.
                            var localTask = CustomerInfo.ClientTasks.FirstOrDefault(c => c.TaskCode == task.TaskCode);
                            if (localTask != null)
                            {
                                if (localTask.ZipJob != null)
                                {
                                    localTask.ZipJob.Suspend();
                                }
                                if (localTask.UploadJob != null)
                                {
                                    localTask.UploadJob.Suspend();
                                }
                                CustomerInfo.ClientTasks.Remove(localTask);
                            }

                        }
                    }
                    catch
                    {
                        // Any exception from the request, the removal or the file deletes lands
                        // here. The list is still saved below, including any removal made before
                        // the failure.
                        CustomMessageBox.Show("服务端无响应，请稍后再试");
                    }

                    if (CustomerInfo.UserInfo != null)
                        UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME); //保存客户端传输任务信息


                }
            }
        }

        /// <summary>
        /// Removes a task from the local list only, without contacting the server, after suspending
        /// its download job if it has one.
        /// </summary>
        private void btnDeleteRecord(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.OK == CustomMessageBox.Show("确定要删除该任务吗，删除后将无法恢复?", "删除确认", MessageBoxButton.OKCancel))
            {
                Button btn = sender as Button;
                btn.IsEnabled = false;
                var task = btn.Tag as ClientTask;
                if (task != null)
                {
                    var guid = task.TaskCode;
                    var localTask = CustomerInfo.ClientTasks.FirstOrDefault(c => c.TaskCode == guid);
                    if (localTask != null)
                    {
                        if (localTask.DownloadJob != null)
                        {
                            localTask.DownloadJob.Suspend();
                        }

                        CustomerInfo.ClientTasks.Remove(localTask);
                    }

                    if (CustomerInfo.UserInfo != null)
                        UserLocalInfo<List<ClientTask>>.Save(CustomerInfo.ClientTasks, CONSTANT.USERCLIENTTASKS_LOCALFILENAME); //保存客户端传输任务信息
                }
            }

        }        

        /// <summary>
        /// Hides the file popup as soon as the mouse leaves it.
        /// </summary>
        private void dppopup_MouseLeave_1(object sender, MouseEventArgs e)
        {
            dppopup.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Opens Explorer at the folder that contains the file path held in CommandParameter.
        /// </summary>
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.CommandParameter != null)
            {
                Process.Start("explorer.exe ", System.IO.Path.GetDirectoryName(btn.CommandParameter.ToString()));
            }
        }

        /// <summary>
        /// For plugin tasks that auto-download and are Completed or Downloaded, shows a popup of
        /// their files next to the clicked button. For non-plugin tasks it opens Explorer at the
        /// manual download's target root.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = sender as Button;

                if (btn.DataContext != null)
                {
                    var task = btn.DataContext as ClientTask;
                    if (task != null)
                    {
                        if (task.SubmitType == SubmitType.Plugin)
                        {
                            if (task.TaskDesc.WhenTaskComplete.AutoDownload)
                            {
                                if (task.CurrStatus == enumTaskStatus.Completed || task.CurrStatus == enumTaskStatus.Downloaded)
                                {
                                    List<string> downloadList = task.DownLoadList;
                                    if (downloadList != null)
                                    {
                                        folderList.Clear();
                                        foreach (var s in downloadList)
                                        {
                                            // Paths missing on disk are skipped, and a path listed
                                            // twice is added once. An empty result still opens the
                                            // popup.
                                            if (File.Exists(s))
                                            {
                                                if (!folderList.Contains(s))
                                                {
                                                    folderList.Add(s);
                                                }
                                            }

                                        }
                                        double fX = 0;
                                        double fY = 0;
                                        // The button's top-left corner is converted into this
                                        // control's coordinates so the popup margin can be set
                                        // relative to the control.
                                        Point buttonOrigin = btn.TransformToAncestor(this).Transform(new Point(0, 0));//获得界面坐标
                                        fX = buttonOrigin.X;
                                        fY = buttonOrigin.Y;
                                        lbFolder.ItemsSource = folderList;
                                        // Buttons near the top place the popup at the button's own
                                        // height; lower buttons shift it up. For example, a button
                                        // at X=500, Y=300 with width 40 and height 30 gives the
                                        // margin left 500-300+40=240 and top 300-200+30=130.
                                        if (fY < 177)
                                        {
                                            dppopup.Margin = new Thickness(fX - 300 + btn.ActualWidth, fY, 0, 0);
                                        }
                                        else
                                        {
                                            dppopup.Margin = new Thickness(fX - 300 + btn.ActualWidth, fY - 200 + btn.ActualHeight, 0, 0);
                                        }

                                        dppopup.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-plugin tasks skip the status checks and open their target folder
                            // directly.
                            Process.Start("explorer.exe ", task.ManualDownloadTask.TargetRootPath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                LogHelper.WriteLog(ex);
            }     

        }


        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag != null)
                {
                    // Tag is expected to hold a SubmitType value; only plugin tasks go on to raise
                    // the event.
                    SubmitType type = (SubmitType)btn.Tag;

                    if (type == SubmitType.Plugin)
                    {
                        if (btn.CommandParameter != null)
                        {
                            string taskId = btn.CommandParameter.ToString();
                            // Passes the task id as the sender object and null args, leaving the
                            // handling to whoever subscribed to oneclick.
                            oneclick(taskId, null);
                        }
                    }
                }      
            }    
        }
    }
}
