/*
 * Shows a paged list of render tasks fetched from the platform's REST service. The user can filter
 * the list, pause, resume, cancel or retry the selected task, or confirm its full render. A
 * ucRenderOperation panel shows the jobs of the task opened by double-click. Network calls run on
 * thread-pool threads through delegate BeginInvoke, and updates from those threads go back to the
 * UI thread through the Dispatcher. DataGridBinding is the one loader: it builds the query from
 * this control's fields, fills dg1, caches the list and reselects selectedIndex. The action
 * methods read the shared taskSid and userSid fields, which each click handler must set from the
 * selected row before it starts the work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CaldeRia.ClassLib;
using CaldeRia.Controls;
using CaldeRia.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;

namespace CaldeRia.Content
{
    /// <summary>
    /// ucRenderTask.xaml 的交互逻辑
    /// </summary>
    public partial class ucRenderTask : UserControl
    {
        /// <summary>
        /// Paging values sent with every list query from DataGridBinding; by default the first page
        /// asks for records 0 to 100, 100 per page.
        /// </summary>
        int recordstartindex = 0;
        int recordendindex = 100;
        int pageIndex = 0;
        int pageSize = 100;
        /// <summary>
        /// Filter values for this control's own query; an empty string still sends its parameter,
        /// just with no value.
        /// </summary>
        string taskNameLike = string.Empty;
        string startTimeFrom = string.Empty;
        string startTimeTo = string.Empty;
        /// <summary>
        /// Status code sent as taskStatus; empty sends the parameter with no value.
        /// </summary>
        public string currStatus = string.Empty;
        /// <summary>
        /// Identifiers of the task last selected or acted on. The action methods read taskSid and
        /// userSid from these fields instead of taking parameters, so a handler must set them
        /// before it starts the work.
        /// </summary>
        string guidCode = string.Empty;
        string taskSid = string.Empty;
        string framenum = string.Empty;
        string taskTypeAuto = string.Empty;

        string account = string.Empty;
        /// <summary>
        /// DataGridBinding loads nothing while this is empty.
        /// </summary>
        public string requestSid = string.Empty;
        public string sceneNo = string.Empty;
        /// <summary>
        /// True while a load is running. A DataGridBinding call that finds it set returns at once,
        /// so timer, button and action reloads that overlap are dropped rather than run twice.
        /// </summary>
        public bool IsLoadData = false;

        /// <summary>
        /// Backing delegate for onTabItemSelected, kept as a field so the control can invoke it
        /// directly with a task as sender.
        /// </summary>
        EventHandler _ontabitemselected;
        public event EventHandler onTabItemSelected
        {
            add { _ontabitemselected += value; }
            remove { _ontabitemselected -= value; }
        }

        /// <summary>
        /// Read only when the Autorefresh box loads: the timer follows the box state only while
        /// this is true.
        /// </summary>
        public bool IsSelected = false;
        /// <summary>
        /// Row index reselected after every reload; it is updated when a row is opened by
        /// double-click.
        /// </summary>
        int selectedIndex = 0;
        string userSid = string.Empty;

        /// <summary>
        /// Operation panel shown inside dgJob; it is replaced by a new instance when a different
        /// task is opened.
        /// </summary>
        ucRenderOperation ro = new ucRenderOperation();

        public ucRenderTask()
        {
            // PageInit must follow InitializeComponent, as it uses the named controls that the
            // call creates.
            InitializeComponent();
            PageInit();
        }

        #region 设置运行状态下拉框
        /// <summary>
        /// Fills the OperationStatus combo box with the status list from the service, topped by an
        /// entry for all statuses. It runs on a thread-pool thread from PageInit, so the combo box
        /// is set through BeginInvoke.
        /// </summary>
        public void CurrStatusLableBinding()
        {
            List<task_status> taskstatuslist = new List<task_status>();
            string postResult;
            try
            {
                // If this request throws, the list stays the empty one created above, and the
                // combo box ends up with only the all-statuses entry.
                postResult = RestfulHelper.GetData(CONSTANT.PLATFORMURL + CONSTANT.RA_GETJOBSTATUS);
                taskstatuslist = JsonConvert.DeserializeObject<List<task_status>>(postResult);

                // A null result from deserialising makes this call throw; the catch logs it, the
                // list stays null, and the combo box gets no items.
                taskstatuslist = taskstatuslist.Select(p => p).ToList();
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.RA_GETJOBSTATUS);
            }
            // The leading entry has an empty code, so choosing it sends no status value with the
            // query.
            task_status allStatus = new task_status();
            allStatus.codeValue = "";
            allStatus.codeDisplay = LangHelper.GetLiteral("Content.ucMessage.L5");
            if (taskstatuslist != null)
            {
                taskstatuslist.Insert(0, allStatus);
            }
            //提交显示
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                OperationStatus.ItemsSource = taskstatuslist;
                OperationStatus.SelectedValuePath = "codeValue";
                OperationStatus.DisplayMemberPath = "codeDisplay";
                if (taskstatuslist != null)
                {
                    // Shows the first entry, the all-statuses one, whenever the list exists.
                    OperationStatus.Text = taskstatuslist[0].codeDisplay;
                }
            }));
        }
        #endregion

        #region 查询button

        /// <summary>
        /// Copies the filter boxes into the operation panel's fields, not this control's, and
        /// reloads that panel from its first page.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            //搜索遍历
            ro.taskNameLike = OperationNum.Text;
            ro.framenum = FrameNum.Text;
            if (createdDt.SelectedDate.HasValue)
            {
                // The start date is taken as picked, which is midnight at the start of that day.
                ro.startTimeFrom = createdDt.SelectedDate.ToString();
            }
            else
            {
                ro.startTimeFrom = "";
            }
            if (endFrom.SelectedDate.HasValue)
            {
                // The end date is pushed to 23:59:59 so the whole last day is included; picking
                // the same day for both gives a range from its midnight to 23:59:59.
                ro.startTimeTo = endFrom.SelectedDate.Value.ToShortDateString() + " 23:59:59";
            }
            else
            {
                ro.startTimeTo = "";
            }
            // Both strings are parsed back to DateTime for the check; when only one date is set,
            // no check is made.
            if (createdDt.SelectedDate.HasValue && endFrom.SelectedDate.HasValue && Convert.ToDateTime(ro.startTimeFrom) > Convert.ToDateTime(ro.startTimeTo))
            {
                CustomMessageBox.Show("开始日期不能大于结束日期！");
            }
            else
            {
                if (OperationStatus.SelectedValue != null)
                {
                    // With no status selected, the panel keeps whatever status value it had
                    // before.
                    ro.currStatus = OperationStatus.SelectedValue.ToString();
                }
                // Paging is reset so a new search starts from the first page, asking for records 0
                // to 5.
                ro.pageIndex = 0;
                ro.recordstartindex = 0;
                ro.recordendindex = 5;
                ro.LoadDataGridAsync();
            }
        }
        #endregion
        #region 全渲染
        private void btnPriority_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        #region 定时器相关
        /// <summary>
        /// Auto-refresh timer. System.Timers.Timer raises Elapsed on a thread-pool thread, so the
        /// handler reloads through LoadDataGridAsync, which returns to the UI thread for control
        /// changes.
        /// </summary>
        public System.Timers.Timer dTimer = new System.Timers.Timer();
        /// <summary>
        /// Sets the timer to one minute without starting it, hides the operation panel and shows
        /// the spinner. The status list is then loaded, followed by the grid, on one thread-pool
        /// thread.
        /// </summary>
        private void PageInit()
        {
            dTimer.Elapsed += new System.Timers.ElapsedEventHandler(dTimer_Elapsed);
            dTimer.Interval = 60 * 1000;
            OperationStatus.SelectedIndex = 0;
            dgJob.Visibility = Visibility.Hidden;
            loading.Start();
            // The completion callback runs only after CurrStatusLableBinding returns, so the grid
            // is loaded after the statuses. The spinner is stopped through Invoke because the
            // callback is not on the UI thread.
            new Action(() => { CurrStatusLableBinding(); }).BeginInvoke(ir =>
            {
                DataGridBinding();
                this.Dispatcher.Invoke(new Action(() => loading.Stop()));
            }, null);
        }
        /// <summary>
        /// Fires every 60 seconds while started; the Autorefresh box and its Loaded and Unloaded
        /// handlers start and stop it.
        /// </summary>
        void dTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            LoadDataGridAsync();
        }
        #endregion

        #region 加载数据
        /// <summary>
        /// Posts the query to RA_FindByCriteria and, on the UI thread, turns the returned Rows into
        /// RenderTask items with elapsed time and progress text filled in. It then binds them to
        /// dg1 and caches them locally. Callers run it off the UI thread, as the request blocks.
        /// </summary>
        public void DataGridBinding()
        {
            if (!IsLoadData && !string.IsNullOrEmpty(requestSid))
            {
                IsLoadData = true;
                // Form-style body with every filter and paging value. For example, with the
                // defaults it starts
                // "pagenum=0&pagesize=100&recordstartindex=0&recordendindex=100".
                string postUrl = "pagenum=" + pageIndex + "&pagesize=" + pageSize + "&recordstartindex=" + recordstartindex + "&recordendindex=" + recordendindex + "&taskTypeAuto=" + taskTypeAuto + "&taskNameLike=" + taskNameLike + "&startTimeFrom=" + startTimeFrom + "&startTimeTo=" + startTimeTo + "&taskStatus=" + currStatus + "&requestSid=" + requestSid;
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_FindByCriteria, postUrl);
                    // Invoke blocks until the grid is filled, so the load is complete when this
                    // method returns, and callers such as LoadDataGridAsync may then refresh
                    // dependent views.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        JObject jo = JsonConvert.DeserializeObject<JObject>(jsonResult);
                        if (jo != null)
                        {
                            if (jo["TotalRows"] != null && jo["Rows"] != null)
                            {
                                string tr = jo["TotalRows"].ToString();
                                // Quote characters at either end are trimmed before the text is
                                // parsed.
                                string totalRows = tr.Trim('"');
                                string list = jo["Rows"].ToString();
                                string taskslist = list.Trim('"');
                                List<RenderTask> taskList = JsonConvert.DeserializeObject<List<RenderTask>>(taskslist);
                                List<RenderTask> taskList_new = new List<RenderTask>();
                                foreach (RenderTask task in taskList)
                                {
                                    // Elapsed time is filled in only when the service left it
                                    // empty: zero without a start or for a future start, up to now
                                    // while running, and start to end when finished.
                                    if (task.elapsedTime == null || task.elapsedTime == "")
                                    {
                                        TimeSpan starttimespan = new TimeSpan(System.DateTime.Now.Ticks);
                                        TimeSpan endtimespan = new TimeSpan(System.DateTime.Now.Ticks);
                                        if (task.startTime == null && task.endTime == null)
                                        {
                                            task.elapsedTime = "00:00:00";
                                        }
                                        else if (task.startTime == null)
                                        {
                                            task.elapsedTime = "00:00:00";
                                        }
                                        else if (task.startTime != null && task.endTime == null)
                                        {
                                            // A start time later than the local clock would give a
                                            // negative span, so it is shown as zero.
                                            if (Convert.ToDateTime(task.startTime) > DateTime.Now)
                                            {
                                                task.elapsedTime = "00:00:00";
                                            }
                                            else
                                            {
                                                starttimespan = new TimeSpan(DateTime.Parse(task.startTime.ToString()).Ticks);
                                                TimeSpan timespan = endtimespan.Subtract(starttimespan);
                                                if (timespan.Days == 0)
                                                {
                                                    task.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds);
                                                }
                                                else
                                                {
                                                    // Days are folded into the hour count: a span of 1
                                                    // day 2:30:15 becomes "26:30:15". The hour field
                                                    // then grows beyond two digits after about four
                                                    // days.
                                                    task.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", (timespan.Days * 24) + timespan.Hours, timespan.Minutes, timespan.Seconds);
                                                }
                                            }
                                        }
                                        else if (task.startTime != null && task.endTime != null)
                                        {
                                            starttimespan = new TimeSpan(DateTime.Parse(task.startTime.ToString()).Ticks);
                                            endtimespan = new TimeSpan(DateTime.Parse(task.endTime.ToString()).Ticks);
                                            TimeSpan timespan = endtimespan.Subtract(starttimespan);
                                            if (timespan.Days == 0)
                                            {
                                                task.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds);
                                            }
                                            else
                                            {
                                                task.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", (timespan.Days * 24) + timespan.Hours, timespan.Minutes, timespan.Seconds);
                                            }
                                        }
                                    }
                                    // progress must be an integer string. For example, "80" gives
                                    // a priorityproportion of "40" and a shown progress of "80%".
                                    // A non-numeric value throws inside this delegate, and Invoke
                                    // passes the exception back to the catch below.
                                    task.priorityproportion = Convert.ToString(int.Parse(task.progress) / 2);
                                    task.progress = task.progress + "%";
                                    taskList_new.Add(task);
                                }
                                // The list is saved under the ucRenderTask key only while a user
                                // is logged in.
                                if (CustomerInfo.UserInfo != null) UserLocalInfo<List<RenderTask>>.Save(taskList_new, CONSTANT.ucRenderTask);
                                // The source is cleared first so the grid drops its old rows
                                // before the new list is bound.
                                dg1.ItemsSource = null;
                                dg1.ItemsSource = taskList_new;
                                // Reselects the row kept by the double-click handler. If the new
                                // list is shorter, the grid is left with no valid row at that
                                // index.
                                dg1.SelectedIndex = selectedIndex;
                            }
                        }
                        // The flag is cleared only after the grid is filled, so a reload requested
                        // during the UI update is dropped.
                        IsLoadData = false;
                    }));
                }
                catch (System.Exception ex)
                {
                    // Clears the flag on failure as well; otherwise every later load would be
                    // skipped.
                    IsLoadData = false;
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.RA_FindByCriteria + postUrl);
                }
            }
        }
        #endregion
        #region LoadDataGridAsync异步加载数据
        /// <summary>
        /// Starts a reload that can be called from any thread: the status message and spinner are
        /// set on the UI thread, the load runs on a thread-pool thread, and a callback finishes the
        /// UI work.
        /// </summary>
        public void LoadDataGridAsync()
        {
            // Invoke blocks the caller, which may be the timer thread, until the spinner is shown
            // and the panel hidden.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                CustomerInfo.StatusInfo.StatusMessage = "正在加载渲染任务数据...";
                dgJob.Visibility = Visibility.Hidden;
                loading.Start();
            }));
            new Action(DataGridBinding).BeginInvoke(ir =>
            {
                // After every load the operation panel of the selected row is reloaded, or built
                // for a newly selected row, through the double-click handler. With no selection
                // that handler does nothing.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    /**
                     * 刷新界面
                     */
                    dg1_MouseDoubleClick_1(null, null);
                    CustomerInfo.StatusInfo.StatusMessage = "加载完成.";
                    loading.Stop();
                }));
            }, null);
        }
        #endregion

        #region 全渲染方法
        /// <summary>
        /// Confirms the full render of the task in taskSid for userSid, then reloads the grid. The
        /// lock keeps this and the pause, resume, cancel and retry methods from running at the same
        /// time on this control.
        /// </summary>
        public void FullRenderBinding()
        {
            lock (this)
            {
                try
                {
                    // taskSid and userSid are inserted without quotes, so they must be numeric:
                    // "12" and "7" give "taskId":12,"userId":7.
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MSP, "{\"module\":\"renderingService\",\"action\":\"confirmRender\",\"taskId\":" + taskSid + ",\"userId\":" + userSid + "}");
                    // Inside the try, so the grid is reloaded only when the request succeeds,
                    // unlike in the other action methods.
                    DataGridBinding();
                    Console.WriteLine(jsonResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.RA_MSP);
                }
            }
        }

        #endregion

        #region 刷新界面按钮
        /// <summary>
        /// Reloads both the task grid and the open operation panel.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadDataGridAsync();
            ro.LoadDataGridAsync();
        }
        #endregion
        #region 自动刷新
        /// <summary>
        /// Starts or stops this control's timer and the panel's timer together; an indeterminate
        /// box counts as unchecked.
        /// </summary>
        private void Autorefresh_Click(object sender, RoutedEventArgs e)
        {
            if (Autorefresh.IsChecked.HasValue && Autorefresh.IsChecked.Value)
            {
                dTimer.Start();
                ro.dTimer.Start();
            }
            else
            {
                dTimer.Stop();
                ro.dTimer.Stop();
            }
        }
        #endregion
        #region 查看任务详情事件
        private void btnTaskInfo_Click(object sender, RoutedEventArgs e)
        {
            // Raises onTabItemSelected with the selected task as sender.
            _ontabitemselected(dg1.SelectedItem, e);
        }
        #endregion

        #region 全渲染事件
        /// <summary>
        /// Stores the selected task's identifiers, then confirms the full render on a thread-pool
        /// thread with the spinner shown.
        /// </summary>
        private void btnFullRender_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            if (task != null)
            {
                taskSid = task.taskSid;
                userSid = task.userSid;
                guidCode = task.guidCode;
                loading.Start();
                new Action(FullRenderBinding).BeginInvoke(ir =>
                {
                    this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
                }, null);
                //60秒以后重新触发事件 加载完成后重置
                if (!string.IsNullOrEmpty(guidCode))
                {
                    // The code is taken now, as another row may be picked during the wait.
                    string code = guidCode;
                    // A separate thread waits 60 seconds and then resets the download for the
                    // saved code, independent of the render request's result.
                    Thread thread = new Thread(() =>
                    {
                        Thread.Sleep(60000);
                        ScheduleTasks.ResetDownLoad(code);
                    });
                    thread.Start();
                }
            }
        }
        #endregion
        #region 查看任务详情事件
        /// <summary>
        /// Tracks the selected task for the action methods and enables full render only for a
        /// finished pre-render stage. When the selection becomes null, the buttons keep their
        /// previous state.
        /// </summary>
        private void dg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            if (task != null)
            {
                taskSid = task.taskSid;
                guidCode = task.guidCode;
                // Compared with the exact text returned by the service: the stage must be "预渲染"
                // and the status "完成".
                if (task.taskStageName == "预渲染" && task.taskStatusName == "完成")
                {
                    btnTaskInfo.IsEnabled = true;
                    btnFullRender.IsEnabled = true;
                }
                else
                {
                    btnTaskInfo.IsEnabled = true;
                    btnFullRender.IsEnabled = false;
                }
            }
        }
        #endregion

        #region 查看任务详情
        //点击任务名查看任务详情方法
        private void taskName_Click(object sender, RoutedEventArgs e)
        {
            // Opens the task details window modally. A double-click inside it is passed on as
            // onTabItemSelected for the grid's selected task.
            RenderTask task = (RenderTask)dg1.SelectedItem;
            TaskInfoWindow taskinfowindow = new TaskInfoWindow();
            taskinfowindow.onMouseDoubleClick += new EventHandler(taskinfowindow_onMouseDoubleClick);
            taskinfowindow.DataInit(task);
            taskinfowindow.ShowDialog();
        }
        /// <summary>
        /// Uses the grid's selection as sender rather than anything passed in from the details
        /// window.
        /// </summary>
        void taskinfowindow_onMouseDoubleClick(object sender, EventArgs e)
        {
            _ontabitemselected(dg1.SelectedItem, e);
        }
        #endregion

        #region 暂停窗口页面

        /// <summary>
        /// Asks the service to pause the task in taskSid for userSid, then reloads the grid.
        /// </summary>
        public void PauseBinding()
        {
            lock (this)
            {
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MSP, "{\"module\":\"renderingService\",\"action\":\"pauseTask\",\"taskId\":" + taskSid + ",\"userId\":" + userSid + "}");
                    Console.WriteLine(jsonResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.pauseTask);
                }
                // Placed after the catch, so the grid is reloaded even when the request fails.
                DataGridBinding();
            }
        }
        /// <summary>
        /// Sets the shared identifiers from the selected row, then pauses on a thread-pool thread
        /// with the spinner shown until the reload ends.
        /// </summary>
        void btnPause_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            taskSid = task.taskSid;
            userSid = task.userSid;
            loading.Start();
            new Action(PauseBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
            }, null);
        }
        #endregion

        #region 开始

        /// <summary>
        /// Asks the service to resume the task in taskSid, then reloads the grid whether or not the
        /// request succeeded.
        /// </summary>
        public void StartBinding()
        {
            lock (this)
            {
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MSP, "{\"module\":\"renderingService\",\"action\":\"resumeTask\",\"taskId\":" + taskSid + ",\"userId\":" + userSid + "}");
                    Console.WriteLine(jsonResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.resumeTask);
                }
                DataGridBinding();
            }
        }
        /// <summary>
        /// Same sequence as the pause button, running StartBinding instead.
        /// </summary>
        void btnStart_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            taskSid = task.taskSid;
            userSid = task.userSid;
            loading.Start();
            new Action(StartBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
            }, null);
        }
        #endregion

        #region 取消

        /// <summary>
        /// Asks the service to cancel the task in taskSid, then reloads the grid whether or not the
        /// request succeeded.
        /// </summary>
        public void StopBinding()
        {
            lock (this)
            {
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MSP, "{\"module\":\"renderingService\",\"action\":\"cancelTask\",\"taskId\":" + taskSid + ",\"userId\":" + userSid + "}");
                    Console.WriteLine(jsonResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.cancelTask);
                }
                DataGridBinding();
            }
        }
        /// <summary>
        /// Same sequence as the pause button, running StopBinding instead.
        /// </summary>
        void btnStop_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            taskSid = task.taskSid;
            userSid = task.userSid;
            loading.Start();
            new Action(StopBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
            }, null);
        }
        #endregion

        #region 重试

        /// <summary>
        /// Asks the service to restart the task in taskSid, then reloads the grid whether or not
        /// the request succeeded.
        /// </summary>
        public void ReStartBinding()
        {
            lock (this)
            {
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MSP, "{\"module\":\"renderingService\",\"action\":\"restartTask\",\"taskId\":" + taskSid + ",\"userId\":" + userSid + "}");
                    Console.WriteLine(jsonResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.restartTask);
                }
                DataGridBinding();
            }
        }
        /// <summary>
        /// Same sequence as the pause button, running ReStartBinding instead.
        /// </summary>
        void btnReStart_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            taskSid = task.taskSid;
            userSid = task.userSid;
            loading.Start();
            new Action(ReStartBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
            }, null);
        }
        #endregion

        private void btnEyes_Click(object sender, RoutedEventArgs e)
        {
        }


        private void dg1_MouseLeftButtonUp_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.DataGridRow row = (System.Windows.Controls.DataGridRow)dg1.ItemContainerGenerator.ContainerFromIndex(dg1.SelectedIndex);
        }

        /// <summary>
        /// 加载ROP数据可行操作任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dg1_MouseDoubleClick_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (dg1.SelectedItem != null)
            {
                // The index is kept so the next reload reselects this row. The panel already
                // showing this task is only reloaded, keeping its filters and timer; another task
                // replaces it with a fresh panel, and the old one stops.
                selectedIndex = dg1.SelectedIndex;
                dgJob.Visibility = Visibility.Visible;
                RenderTask task = dg1.SelectedItem as RenderTask;
                if (dgJob.Children.Contains(ro) && ro.taskSid == task.taskSid)
                {
                    ro.LoadDataGridAsync();
                    return;
                }
                ro.dTimer.Stop();
                dgJob.Children.Remove(ro);
                ro = new ucRenderOperation();
                ro.taskSid = task.taskSid;
                ro.onEyesImage += new EventHandler(ro_onEyesImage);
                ro.onTabItemSelected += new EventHandler(ro_onTabItemSelected);
                dgJob.Children.Add(ro);
                ro.LoadDataGridAsync();
            }
        }

        /// <summary>
        /// The operation panel passes the frame data as sender. A sender of any other type becomes
        /// null here.
        /// </summary>
        /// <summary>
        /// A job's task number leads back to its task, the row whose jobs this panel shows.
        /// </summary>
        void ro_onTabItemSelected(object sender, EventArgs e)
        {
            // selectedIndex is the row last opened by double-click, so this returns to it even
            // after the user has selected another row.
            dg1.SelectedIndex = selectedIndex;
            dg1.ScrollIntoView(dg1.SelectedItem);
        }

        void ro_onEyesImage(object sender, EventArgs e)
        {
            Dictionary<string, string> frameInfo = sender as Dictionary<string, string>;
            showImage.Show(frameInfo, "");
        }

        /// <summary>
        /// Context-menu counterpart of the pause button; the right-click handler has already
        /// selected the row under the cursor.
        /// </summary>
        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            taskSid = task.taskSid;
            userSid = task.userSid;
            loading.Start();
            new Action(PauseBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
            }, null);
        }

        /// <summary>
        /// Context-menu counterpart of the start button.
        /// </summary>
        private void Start_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            taskSid = task.taskSid;
            userSid = task.userSid;
            loading.Start();
            new Action(StartBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
            }, null);
        }

        /// <summary>
        /// Context-menu counterpart of the retry button.
        /// </summary>
        private void ReStart_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            taskSid = task.taskSid;
            userSid = task.userSid;
            loading.Start();
            new Action(ReStartBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
            }, null);
        }

        /// <summary>
        /// Context-menu counterpart of the cancel button.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            RenderTask task = (RenderTask)dg1.SelectedItem;
            taskSid = task.taskSid;
            userSid = task.userSid;
            loading.Start();
            new Action(StopBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(new Action(() => { loading.Stop(); }));
            }, null);
        }

        /// <summary>
        /// Sets each menu item from the status code of the row under the cursor: pause for "3",
        /// start for "5", cancel for "3" or "5", retry for "4" or "7". Disabled items get the
        /// greyed icon, and the row is selected so that the menu acts on it. Right-clicking outside
        /// a row leaves the previous states.
        /// </summary>
        private void dg1_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // sender is the grid; the point is taken relative to it so the hit test finds the row
            // under the cursor.
            object item = GetElementFromPoint((ItemsControl)sender, e.GetPosition((ItemsControl)sender));
            if (item != null)
            {
                dg1.SelectedItem = item;
                RenderTask task = (RenderTask)item;
                string imagePath;
                // Each item is set in turn: for example, status "3" enables pause and cancel and
                // disables start and retry.
                if (task.taskStatus == "3")
                {
                    imagePath = "/CaldeRia;component/Images/6a.png";
                    Pause.IsEnabled = true;
                    Pause_image.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    imagePath = "/CaldeRia;component/Images/6b.png";
                    Pause.IsEnabled = false;
                    Pause_image.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                }
                if (task.taskStatus == "5")
                {
                    imagePath = "/CaldeRia;component/Images/7a.png";
                    Start.IsEnabled = true;
                    Start_image.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    imagePath = "/CaldeRia;component/Images/7b.png";
                    Start.IsEnabled = false;
                    Start_image.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                }
                if (task.taskStatus == "5" || task.taskStatus == "3")
                {
                    imagePath = "/CaldeRia;component/Images/8a.png";
                    Stop.IsEnabled = true;
                    Stop_image.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    imagePath = "/CaldeRia;component/Images/8b.png";
                    Stop.IsEnabled = false;
                    Stop_image.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                }
                if (task.taskStatus == "4" || task.taskStatus == "7")
                {
                    imagePath = "/CaldeRia;component/Images/icon_06重试.png";
                    ReStart.IsEnabled = true;
                    ReStart_image.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    imagePath = "/CaldeRia;component/Images/icon_06重试_hgray.png";
                    ReStart.IsEnabled = false;
                    ReStart_image.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                }
            }
        }

        #region 行拖拽
        /// <summary>
        /// 拖拽获得元素的区域获得焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dg1_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Only file drops are accepted, shown with the link cursor; any other data is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Link;
            else
                e.Effects = DragDropEffects.None;
        }
        /// <summary>
        /// 放开获得元素
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dg1_Drop(object sender, System.Windows.DragEventArgs e)
        {
        }
        #endregion

        #region 通过坐标获取行
        /// <summary> 
        /// 返回出该坐标下的元素，且该坐标必须是该元素根据ItemsSource绑定的内容的对象
        /// </summary> 
        /// <param name="itemsControl">采集数据的源对象</param> 
        /// <param name="point">坐标</param> 
        /// <returns></returns> 
        private object GetElementFromPoint(ItemsControl itemsControl, Point point)
        {
            // Hit-tests the point and walks up the visual tree until it finds an item container,
            // returning the data item bound to it. It returns null when the walk reaches the items
            // control itself, or when the hit element is not a UIElement.
            UIElement element = itemsControl.InputHitTest(point) as UIElement;
            while (element != null)
            {
                if (element == itemsControl)
                    return null;
                // ItemFromContainer returns UnsetValue for elements that are not item containers.
                // A click on a cell's text climbs through the cell to its row, which maps to its
                // RenderTask.
                object item = itemsControl.ItemContainerGenerator.ItemFromContainer(element);
                if (!item.Equals(DependencyProperty.UnsetValue))
                    return item;
                element = (UIElement)VisualTreeHelper.GetParent(element);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Same as clicking the task name, but does nothing when no row is selected.
        /// </summary>
        private void Info_Click(object sender, RoutedEventArgs e)
        {
            if (dg1.SelectedItem != null)
            {
                RenderTask task = (RenderTask)dg1.SelectedItem;
                TaskInfoWindow taskinfowindow = new TaskInfoWindow();
                taskinfowindow.onMouseDoubleClick += new EventHandler(taskinfowindow_onMouseDoubleClick);
                taskinfowindow.DataInit(task);
                taskinfowindow.ShowDialog();
            }
        }

        #region 状态切换事件
        /// <summary>
        /// When the check box loads while this tab is selected, the timer is set to match the box;
        /// the panel's timer is not touched here.
        /// </summary>
        private void Autorefresh_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                if (Autorefresh.IsChecked.HasValue && Autorefresh.IsChecked.Value)
                {
                    dTimer.Start();
                }
                else
                {
                    dTimer.Stop();
                }
            }
        }
        /// <summary>
        /// Stops only this control's timer when the check box leaves the visual tree.
        /// </summary>
        private void Autorefresh_Unloaded(object sender, RoutedEventArgs e)
        {
            dTimer.Stop();
        }
        #endregion
    }
}
