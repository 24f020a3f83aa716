/*
 * Drives the render-scene list panel: it queries a paged, filtered list of scene requests from the
 * platform REST service, derives display fields for each row, and hosts the task and job
 * drill-down panels in extra tabs. DataGridBinding runs on a background delegate, reshapes the
 * rows and saves them through UserLocalInfo under CONSTANT.ucRenderRequest. Its completion
 * callback then loads that saved list into dg1 and sets the pager total from TotalRow. Paging,
 * search, refresh, the one-minute timer, delete, force-complete and confirmed payment all lead
 * back into LoadDataGridAsync. Row status text comes from SceneState, which CurrStatusLableBinding
 * must fill before rows are labelled, and export re-queries without a page size and writes an .xls
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CaldeRia.Controls;
using CaldeRia.Utility;
using System.Threading;
using CaldeRia.ClassLib;
using System.IO.Compression;
using System.Data;
using Newtonsoft.Json;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Timers;

namespace CaldeRia.Content
{
    /// <summary>
    /// ucRenderRequest.xaml 的交互逻辑
    /// </summary>
    public partial class ucRenderRequest : UserControl
    {
        #region param
        /// <summary>
        /// Start and end record offsets sent with every list query; page 1 uses 0 and 10, and
        /// dataPager1_PageChanged and btnSearch_Click recompute or reset them.
        /// </summary>
        int recordstartindex = 0; //起始页码
        int recordendindex = 10; //结束页码
        /// <summary>
        /// Zero-based page number sent as pagenum, while dataPager1 counts from 1, so the pager
        /// handler subtracts one.
        /// </summary>
        int pageIndex = 0; // 页码
        int pageSize = 10; //每页的记录数
        /// <summary>
        /// Filter values copied from the search controls by btnSearch_Click and inserted as they
        /// stand into the list and export queries; an unset filter is sent as an empty value.
        /// </summary>
        string taskNameLike = string.Empty;             //任务名
        string startTimeFrom = string.Empty;            //开始创建日期
        string startTimeTo = string.Empty;              //结束日期
        string currStatus = string.Empty;               //场景状态
        string sceneNo = string.Empty;                  //场景序列号
        /// <summary>
        /// Only written by dg1_Sorting, which flips sortType between "1" and "-1".
        /// </summary>
        string sortName = string.Empty;                 //排序字段
        string sortType = string.Empty;                 //排序顺序
        /// <summary>
        /// Identifier of the scene an action targets; set from a button or the selected row just
        /// before a delete or force-complete runs on a background thread, and passed to the task
        /// panel when SceneInfoWindow reports a double-click.
        /// </summary>
        string requestid = string.Empty;                //场景id
        /// <summary>
        /// Written inside deletebinding and Completebinding and read by their completion callbacks
        /// to choose the success or failure status message.
        /// </summary>
        bool isRequestFailed = false;                   //删除或强制完成请求是否失败
        /// <summary>
        /// Total row count as text from the last list reply; callers parse it into
        /// dataPager1.TotalCount and treat an empty value as zero rows.
        /// </summary>
        string TotalRow = string.Empty;                 //总记录数
        /// <summary>
        /// Re-entry guard for DataGridBinding: while it is set, another load request returns at
        /// once without querying.
        /// </summary>
        bool IsLoadData = false;                        //数据加载标识
        /// <summary>
        /// Re-entry guard for AllDataGridReturn, released on both its success and failure paths.
        /// </summary>
        bool isExport = false;                          //Excel导出标识
        /// <summary>
        /// Job and task panels are created once and reused for every drill-down; PageInit puts them
        /// into dgJob and dgTask and subscribes to their events.
        /// </summary>
        ucRenderOperation ro = new ucRenderOperation();           //渲染作业
        ucRenderTask rt = new ucRenderTask();           //渲染任务
        /// <summary>
        /// Rows of the latest export, cleared and refilled by AllDataGridReturn before being copied
        /// into Requesttemp entities.
        /// </summary>
        List<CaldeRia.ClassLib.Request> temp = new List<CaldeRia.ClassLib.Request>();//场景信息
        /// <summary>
        /// Auto-refresh timer; its Elapsed event runs off the UI thread, which is allowed because
        /// LoadDataGridAsync sends all UI work through the Dispatcher.
        /// </summary>
        System.Timers.Timer dTimer = new System.Timers.Timer();
        /// <summary>
        /// Export result: the chosen file path, with isExportfile set to "1" after a successful
        /// write, "0" after a failed one and left empty when the save dialog is cancelled.
        /// </summary>
        string Exportfilename = string.Empty;
        string isExportfile = string.Empty;
        /// <summary>
        /// Status code to display text for the codes kept by CurrStatusLableBinding;
        /// DataGridBinding and AllDataGridReturn use it for each row's currStatusLable.
        /// </summary>
        Dictionary<string, string> SceneState = new Dictionary<string, string>();
        #endregion
        

        #region page init函数
        /// <summary>
        /// LangHelper.SwitchLang runs before PageInit, whose background work reads localized
        /// literals for the status list and status messages.
        /// </summary>
        public ucRenderRequest()
        {
            InitializeComponent();
            LangHelper.SwitchLang(CONSTANT.Lang);
            PageInit();
        }

        /// <summary>
        /// 初始化该页面
        /// </summary>
        private void PageInit()
        {
            // The pager starts on page 1 with 10 rows, matching the defaults of pageSize,
            // recordstartindex and recordendindex.
            dataPager1.PageSize = 10;
            dataPager1.PageIndex = 1;

            dataPager1.PageChanged += dataPager1_PageChanged;
            dTimer.Elapsed += new ElapsedEventHandler(dTimer_Elapsed);
            // 60000 ms gives one reload per minute; the timer is started only by the Autorefresh
            // handlers, not here.
            dTimer.Interval = 60000;
            // CurrStatusLableBinding runs on a background thread and its completion callback calls
            // DataGridBinding on that same thread, so SceneState is filled before rows get their
            // labels; the grid and pager are set last, on the UI thread, from the saved list.
            this.loading.Start();
            new Action(CurrStatusLableBinding).BeginInvoke(ir =>
            {
                DataGridBinding();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.dg1.ItemsSource = UserLocalInfo<List<Request>>.Load(CONSTANT.ucRenderRequest);
                    if (TotalRow.Equals(string.Empty))
                    {
                        dataPager1.TotalCount = 0;
                    }
                    else
                    {
                        dataPager1.TotalCount = int.Parse(TotalRow);
                    }
                    this.loading.Stop();
                }));
            }, null);
            // Runs at once on the UI thread, while the status list may still be loading in the
            // background.
            currStatusLable.SelectedIndex = 0;
            // Clearing before adding leaves each host holding exactly the one reused panel.
            dgJob.Children.Clear();
            dgJob.Children.Add(ro);
            dgTask.Children.Clear();
            dgTask.Children.Add(rt);
            // Drill-down wiring: choosing a task in rt opens the job tab, choosing a job in ro
            // returns to the task tab, and ro's eye-image event opens the frame preview.
            rt.onTabItemSelected += new EventHandler(rt_onTabItemSelected);
            ro.onTabItemSelected += new EventHandler(ro_onTabItemSelected);
            ro.onEyesImage += new EventHandler(ro_onEyesImage);
        }
        #endregion

        #region 自定义事件
        /// <summary>
        /// Raised by SceneInfoWindow with the chosen Request as sender. It opens or reselects the
        /// task tab, titles it with the scene number and loads rt for requestid, which
        /// taskName_Click or Info_Click stored before showing the dialog. The panel's full-render
        /// and task-info buttons start disabled.
        /// </summary>
        public void si_onMouseDoubleClick(object sender, EventArgs e)
        {
            Request scene = sender as Request;
            // Tab order is scene list at 0, tasks at 1 and jobs at 2; a tab closed earlier is
            // reinserted at its slot.
            if (!tcContent.Items.Contains(tiTask))
            {
                tcContent.Items.Insert(1, tiTask);
            }
            // Kept in the field so ro_onTabItemSelected can restore the same task-tab title later.
            this.sceneNo = scene.sceneNo;
            string sceneno = scene.sceneNo;
            this.tiTask.Visibility = System.Windows.Visibility.Visible;
            string titletext = string.Format("渲染任务号（文件编号：{0}）", sceneno);
            this.txtTaskTitle.Text = titletext;
            this.rt.btnFullRender.IsEnabled = false;
            this.rt.btnTaskInfo.IsEnabled = false;
            this.tiTask.IsSelected = true;
            this.rt.requestSid = requestid;
            this.rt.LoadDataGridAsync();
        }

        /// <summary>
        /// Sender is the chosen RenderTask: its taskSid becomes ro's taskSid and its taskNo goes
        /// into the job tab title. A null or other sender still reinserts the job tab but loads and
        /// selects nothing.
        /// </summary>
        private void rt_onTabItemSelected(object sender, EventArgs e)
        {
            RenderTask task = sender as RenderTask;
            if (!tcContent.Items.Contains(tiJob))
            {
                tcContent.Items.Insert(2, tiJob);
            }
            if (task != null)
            {
                string requestSid = task.taskSid;
                string tasksid = task.taskNo;
                this.tiJob.Visibility = System.Windows.Visibility.Visible;
                string titletext = string.Format("渲染作业（任务号：{0}）", tasksid);
                this.txtJobTitle.Text = titletext;
                ro.taskSid = requestSid;
                ro.LoadDataGridAsync();
                this.tiJob.IsSelected = true;
            }
        }

        /// <summary>
        /// The operation panel passes the frame data as sender.
        /// </summary>
        void ro_onEyesImage(object sender, EventArgs e)
        {
            // The frame data dictionary is passed to showImage as received, with an empty second
            // argument.
            showImage.Show(sender as Dictionary<string, string>, "");
        }

        /// <summary>
        /// Goes back from the job view to the task view. The Job sender is not used: the task tab
        /// is reinserted if closed, retitled with the stored sceneNo and reloaded with the
        /// requestSid rt already holds.
        /// </summary>
        private void ro_onTabItemSelected(object sender, EventArgs e)
        {
            Job job = sender as Job;
            if (!tcContent.Items.Contains(tiTask))
            {
                tcContent.Items.Insert(1, tiTask);
            }
            string sceneno = this.sceneNo;
            this.tiTask.Visibility = System.Windows.Visibility.Visible;
            string titletext = string.Format("渲染任务号（文件编号：{0}）", sceneno);
            this.txtTaskTitle.Text = titletext;
            this.rt.btnFullRender.IsEnabled = false;
            this.rt.btnTaskInfo.IsEnabled = false;
            rt.LoadDataGridAsync();
            this.tiTask.IsSelected = true;
        }
        #endregion
        /// <summary>
        /// 绑定场景状态数据
        /// </summary>

        public void CurrStatusLableBinding()
        {
            string jsonResult = string.Empty;
            List<task_status> taskstatuslist = new List<task_status>();
            try
            {
                // Fetches every status from the platform, then keeps only the five codes named in
                // the filter; any other code appears neither in the combo box nor in SceneState.
                jsonResult = RestfulHelper.GetData(CONSTANT.PLATFORMURL + CONSTANT.RA_GETTKSTATUS);
                taskstatuslist = JsonConvert.DeserializeObject<List<task_status>>(jsonResult);
                taskstatuslist = taskstatuslist.Where(p => (p.codeValue.Equals("11") || p.codeValue.Equals("-1") || p.codeValue.Equals("81") || p.codeValue.Equals("91") || p.codeValue.Equals("92"))).ToList();
                foreach (var item in taskstatuslist)
                {
                    // Dictionary.Add throws on a repeated code, which lands in the catch below;
                    // taskstatuslist keeps its filtered entries in that case.
                    SceneState.Add(item.codeValue, item.codeDisplay);
                }
            }
            catch (Exception ex)
            {
                // After a failure the list is left as it was: still empty if the request failed,
                // or null if the reply deserialized to null, because Where then throws after that
                // assignment.
                LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.RA_GETTKSTATUS);
            }

            // Leading entry with an empty codeValue; choosing it makes btnSearch_Click send
            // currStatus as an empty value.
            var allStatus = new task_status
            {
                codeDisplay = LangHelper.GetLiteral("Content.ucMessage.L5"),
                codeValue = ""
            };
            // Skipped when taskstatuslist is null, in which case the combo box gets a null source
            // and no initial text.
            if (taskstatuslist != null)
            {
                taskstatuslist.Insert(0, allStatus);
            }

            // This method runs on a background thread, so the ComboBox is changed through the
            // Dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.currStatusLable.ItemsSource = taskstatuslist;

                this.currStatusLable.SelectedValuePath = "codeValue";

                this.currStatusLable.DisplayMemberPath = "codeDisplay";

                if (taskstatuslist != null)
                {
                    // Shows the all-status entry as the initial text.
                    this.currStatusLable.Text = taskstatuslist[0].codeDisplay;
                }
            }));
        }

        /// <summary>
        /// 计时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Called on a timer thread; LoadDataGridAsync marshals its own UI updates.
            LoadDataGridAsync();
        }

        /// <summary>
        /// 页码改变事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        void dataPager1_PageChanged(object sender, CaldeRia.Controls.PageChangedEventArgs e)
        {
            // Record range from the new page: page 3 with PageSize 10 gives 20 and 30, and
            // pageIndex becomes 2 from dataPager1.PageIndex minus one.
            this.recordstartindex = (e.CurrentPageIndex - 1) * dataPager1.PageSize;
            this.recordendindex = e.CurrentPageIndex * dataPager1.PageSize;
            this.pageIndex = dataPager1.PageIndex - 1;
            this.pageSize = 10;
            this.LoadDataGridAsync();
        }

        /// <summary>
        /// 场景信息列表绑定数据
        /// </summary>
        private void DataGridBinding()
        {
            // Runs on a background thread. Builds the query from the paging and filter fields,
            // posts it, then on the UI thread turns each returned Request into display values:
            // elapsed time, progress text, remaining time and status label. The result goes to
            // UserLocalInfo instead of straight into dg1; callers load it from there.
            if (!this.IsLoadData)
            {
                this.IsLoadData = true;
                // Form-style parameter string; pagenum is zero-based and the record offsets come
                // from the last page change or search.
                string param = "pagenum=" + this.pageIndex + "&pagesize=" + this.pageSize + "&recordstartindex=" + this.recordstartindex + "&recordendindex=" + this.recordendindex + "&taskNameLike=" + this.taskNameLike + "&startTimeFrom=" + this.startTimeFrom + "&startTimeTo=" + this.startTimeTo + "&currStatus=" + this.currStatus;
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_FINDREQUEST, param);
                    // Parsing runs inside a synchronous Dispatcher.Invoke, so IsLoadData is
                    // cleared before this background call returns and before its caller's callback
                    // reloads the grid.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        JObject obj = JsonConvert.DeserializeObject<JObject>(jsonResult);
                        if (obj != null)
                        {
                            //取出两个参数
                            string totalrow = obj["TotalRows"].ToString().Trim('"');
                            string rows = obj["Rows"].ToString().Trim('"');
                            if (obj["TotalRows"] != null && obj["Rows"] != null)
                            {
                                // Rows holds a JSON array as text, which is deserialized into
                                // Request objects.
                                List<CaldeRia.ClassLib.Request> objList = JsonConvert.DeserializeObject<List<CaldeRia.ClassLib.Request>>(rows);
                                var olist = new List<Request>();

                                foreach (Request item in objList)
                                {
                                    // Elapsed time is only derived when the server sent none.
                                    // Start and end both default to now, so a running scene is
                                    // measured up to the current moment.
                                    if (item.elapsedTime == null || item.elapsedTime == "")
                                    {
                                        TimeSpan start = new TimeSpan(System.DateTime.Now.Ticks);
                                        TimeSpan end = new TimeSpan(System.DateTime.Now.Ticks);
                                        // No start time, with or without an end time, shows zero.
                                        if (item.startTime == null && item.endTime == null)
                                        {
                                            item.elapsedTime = "00:00:00";
                                        }
                                        else if (item.startTime == null)
                                        {
                                            item.elapsedTime = "00:00:00";
                                        }
                                        else if (item.startTime != null && item.endTime == null)
                                        {
                                            // A start time in the future would give a negative
                                            // span, so it also shows zero.
                                            if (Convert.ToDateTime(item.startTime) > System.DateTime.Now)
                                            {
                                                item.elapsedTime = "00:00:00";
                                            }
                                            else
                                            {
                                                start = new TimeSpan(System.DateTime.Parse(item.startTime.ToString()).Ticks);
                                                TimeSpan elapsed = end.Subtract(start);
                                                if (elapsed.Days == 0)
                                                {
                                                    item.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                                }
                                                else
                                                {
                                                    // Days are folded into hours instead of wrapping: 1
                                                    // day 2 h 5 min 9 s gives 1 * 24 + 2 and shows
                                                    // 26:05:09.
                                                    item.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Days * 24 + elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                                }
                                            }
                                        }
                                        else if (item.startTime != null && item.endTime != null)
                                        {
                                            // Finished scene: end minus start, both parsed from
                                            // the stored times and formatted with the same rules.
                                            start = new TimeSpan(System.DateTime.Parse(item.startTime.ToString()).Ticks);
                                            end = new TimeSpan(System.DateTime.Parse(item.endTime.ToString()).Ticks);
                                            TimeSpan elapsed = end.Subtract(start);
                                            if (elapsed.Days == 0)
                                            {
                                                item.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                            }
                                            else
                                            {
                                                item.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Days * 24 + elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                            }
                                        }

                                    }
                                    // Job counts arrive as strings; a null count is taken as zero,
                                    // while a non-numeric one makes int.Parse throw.
                                    int completedJobs = 0;
                                    int uncompletedJobs = 0;
                                    int failedJobs = 0;
                                    if (item.completedJobNum != null)
                                    {
                                        completedJobs = int.Parse(item.completedJobNum);
                                    }
                                    if (item.uncompletedJobNum != null)
                                    {
                                        uncompletedJobs = int.Parse(item.uncompletedJobNum);

                                    }
                                    if (item.failedJobNum != null)
                                    {
                                        failedJobs = int.Parse(item.failedJobNum);

                                    }
                                    // Progress is completed over all jobs, truncated: 1 completed
                                    // of 4 gives ratio 0.25, Progress "25%", priorityproportion
                                    // "12" (0.25 * 50 = 12.5 cut to 12) and RenderProgress
                                    // "(1/4)".
                                    int totalJobs = completedJobs + uncompletedJobs + failedJobs;
                                    if (totalJobs != 0)
                                    {
                                        double completedRatio = Convert.ToDouble(completedJobs) / Convert.ToDouble(totalJobs);
                                        item.Progress = Convert.ToString((int)(completedRatio * 100)) + "%";
                                        item.priorityproportion = Convert.ToString((int)(completedRatio * 50));
                                        item.RenderProgress = "(" + completedJobs + "/" + totalJobs + ")";
                                    }
                                    else
                                    {
                                        // With no jobs at all, every progress field shows zero
                                        // instead of computing a 0/0 ratio.
                                        item.Progress = "0%";
                                        item.priorityproportion = "0";
                                        item.RenderProgress = "(0/0)";
                                    }

                                    // taskTimeLeftSum arrives as decimal hours and is replaced by
                                    // hh:mm text. 2.5 gives hours 2 and minutes ceiling(30) = 30,
                                    // so "02:30". Minutes round up, so a fraction above 59/60 of
                                    // an hour reaches 60, as 1.99 gives "01:60".
                                    if (item.taskTimeLeftSum != "" && item.taskTimeLeftSum != null)
                                    {
                                        double hoursLeft = double.Parse(item.taskTimeLeftSum);
                                        double hours = Math.Floor(hoursLeft);
                                        double minutes = Math.Ceiling((hoursLeft - hours) * 60);
                                        string hoursText = string.Empty;
                                        string minutesText = string.Empty;
                                        // Padding is done by hand: values under 10 get a leading
                                        // zero, and hours of 100 or more keep all their digits.
                                        if (hours < 10)
                                        {
                                            hoursText = "0" + Convert.ToString(hours);
                                        }
                                        else
                                        {
                                            hoursText = Convert.ToString(hours);
                                        }

                                        if (minutes < 10)
                                        {
                                            minutesText = "0" + Convert.ToString(minutes);
                                        }
                                        else
                                        {
                                            minutesText = Convert.ToString(minutes);
                                        }
                                        item.taskTimeLeftSum = hoursText + ":" + minutesText;
                                    }
                                    else
                                    {
                                        item.taskTimeLeftSum = "00:00";
                                    }
                                    // A code missing from SceneState, including every code the
                                    // status filter dropped, is labelled "提交".
                                    if (SceneState.ContainsKey(item.currStatus))
                                    {
                                        item.currStatusLable = SceneState[item.currStatus];
                                    }
                                    else
                                    {
                                        item.currStatusLable = "提交";
                                    }
                                    olist.Add(item);
                                }
                                // TotalRow is updated only when both reply fields are present, and
                                // the list is saved only when CustomerInfo.UserInfo is set;
                                // otherwise callers load whatever was saved earlier under this
                                // key.
                                this.TotalRow = totalrow;
                                if (CustomerInfo.UserInfo != null)
                                    UserLocalInfo<List<Request>>.Save(olist, CONSTANT.ucRenderRequest);
                            }
                        }
                        // Reset on this path as well as in the catch, so the next load request can
                        // run.
                        this.IsLoadData = false;
                    }));
                }
                catch (Exception ex)
                {
                    this.IsLoadData = false;
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.RA_FINDREQUEST + param);

                }
            }
        }

        /// <summary>
        /// Excel场景信息覆盖下载处理
        /// </summary>
        private void AllDataGridReturn()
        {
            // Export path, run on a background thread by LoadAllDataGridAsync. It queries with
            // pagesize=0 and the current filters and reshapes rows as DataGridBinding does, except
            // for Progress and priorityproportion. Selected columns are then copied into
            // Requesttemp entities and written to a user-chosen .xls file.
            if (!this.isExport)
            {
                isExport = true;
                // pagesize=0 replaces the page size here; the paging offsets and filters are sent
                // as for the list view.
                string param = "pagenum=" + this.pageIndex + "&pagesize=0" + "&recordstartindex=" + this.recordstartindex + "&recordendindex=" + this.recordendindex + "&taskNameLike=" + this.taskNameLike + "&startTimeFrom=" + this.startTimeFrom + "&startTimeTo=" + this.startTimeTo + "&currStatus=" + this.currStatus;
                List<Requesttemp> templist = new List<Requesttemp>();
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_FINDREQUEST, param);
                    // Cuts the Rows array out of the raw reply text instead of parsing it: it
                    // keeps what follows the first colon, then drops everything from the last
                    // comma of that remainder. The array is only recovered when Rows is the first
                    // property and no comma follows the array except the one before the next
                    // property.
                    jsonResult = jsonResult.Substring(jsonResult.IndexOf(':') + 1).Substring(0, jsonResult.Substring(jsonResult.IndexOf(':') + 1).LastIndexOf(','));

                    List<CaldeRia.ClassLib.Request> objList = JsonConvert.DeserializeObject<List<CaldeRia.ClassLib.Request>>(jsonResult);
                    // temp is shared between exports, so it is cleared before being refilled.
                    temp.Clear();
                    foreach (Request item in objList)
                    {
                        // Same elapsed-time rules as DataGridBinding, with future starts and
                        // missing starts shown as zero.
                        if (item.elapsedTime == null || item.elapsedTime == "")
                        {
                            TimeSpan start = new TimeSpan(System.DateTime.Now.Ticks);
                            TimeSpan end = new TimeSpan(System.DateTime.Now.Ticks);
                            if (item.startTime == null && item.endTime == null)
                            {
                                item.elapsedTime = "00:00:00";
                            }
                            else if (item.startTime == null)
                            {
                                item.elapsedTime = "00:00:00";
                            }
                            else if (item.startTime != null && item.endTime == null)
                            {
                                if (Convert.ToDateTime(item.startTime) > System.DateTime.Now)
                                {
                                    item.elapsedTime = "00:00:00";
                                }
                                else
                                {
                                    start = new TimeSpan(DateTime.Parse(item.startTime.ToString()).Ticks);
                                    TimeSpan elapsed = end.Subtract(start);
                                    if (elapsed.Days == 0)
                                    {
                                        item.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                    }
                                    else
                                    {
                                        item.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Days * 24 + elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                    }
                                }
                            }
                            else if (item.startTime != null && item.endTime != null)
                            {
                                start = new TimeSpan(DateTime.Parse(item.startTime.ToString()).Ticks);
                                end = new TimeSpan(DateTime.Parse(item.endTime.ToString()).Ticks);
                                TimeSpan elapsed = end.Subtract(start);
                                if (elapsed.Days == 0)
                                {
                                    item.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                }
                                else
                                {
                                    item.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Days * 24 + elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                }
                            }

                        }
                        int completedJobs = 0;
                        int uncompletedJobs = 0;
                        int failedJobs = 0;
                        if (item.completedJobNum != null)
                        {
                            completedJobs = int.Parse(item.completedJobNum);
                        }
                        if (item.uncompletedJobNum != null)
                        {
                            uncompletedJobs = int.Parse(item.uncompletedJobNum);

                        }
                        if (item.failedJobNum != null)
                        {
                            failedJobs = int.Parse(item.failedJobNum);

                        }
                        // Only RenderProgress is derived from the counts here, since the export
                        // columns do not include Progress.
                        int totalJobs = completedJobs + uncompletedJobs + failedJobs;
                        if (totalJobs != 0)
                        {
                            item.RenderProgress = "(" + completedJobs + "/" + totalJobs + ")";
                        }
                        else
                        {
                            item.RenderProgress = "(0/0)";
                        }

                        // Same decimal-hour to hh:mm conversion as the list view, so 2.5 again
                        // becomes "02:30".
                        if (item.taskTimeLeftSum != "" && item.taskTimeLeftSum != null)
                        {
                            double hoursLeft = double.Parse(item.taskTimeLeftSum);
                            double hours = Math.Floor(hoursLeft);
                            double minutes = Math.Ceiling((hoursLeft - hours) * 60);
                            string hoursText = string.Empty;
                            string minutesText = string.Empty;
                            if (hours < 10)
                            {
                                hoursText = "0" + Convert.ToString(hours);
                            }
                            else
                            {
                                hoursText = Convert.ToString(hours);
                            }

                            if (minutes < 10)
                            {
                                minutesText = "0" + Convert.ToString(minutes);
                            }
                            else
                            {
                                minutesText = Convert.ToString(minutes);
                            }
                            item.taskTimeLeftSum = hoursText + ":" + minutesText;
                        }
                        else
                        {
                            item.taskTimeLeftSum = "00:00";
                        }
                        // Same status labelling as the list view, with unknown codes shown as
                        // "提交".
                        if (SceneState.ContainsKey(item.currStatus))
                        {
                            item.currStatusLable = SceneState[item.currStatus];
                        }
                        else
                        {
                            item.currStatusLable = "提交";
                        }
                        temp.Add(item);
                    }

                    foreach (Request item in temp)
                    {
                        // Requesttemp carries only the exported columns; elapsedTime is exported
                        // as timedifference.
                        Requesttemp entity = new Requesttemp();
                        entity.taskType = item.taskType;
                        entity.taskName = item.taskName;
                        entity.currStatusLable = item.currStatusLable;
                        entity.RenderProgress = item.RenderProgress;
                        entity.taskTimeLeftSum = item.taskTimeLeftSum;
                        entity.failedJobNum = item.failedJobNum;
                        entity.nodeNumber = item.nodeNumber;
                        entity.startTime = item.startTime;
                        entity.endTime = item.endTime;
                        entity.timedifference = item.elapsedTime;
                        entity.cpuUsage = item.cpuUsage;
                        templist.Add(entity);
                    }

                    try
                    {
                        // Cleared first, so only a file written by this export reports success.
                        this.isExportfile = string.Empty;
                        SaveFileDialog savefiledialog = new SaveFileDialog();
                        savefiledialog.Filter = "excel file|*.xls";
                        savefiledialog.DefaultExt = ".xls";
                        // The suggested name is SceneInfo followed by a yyyyMMddHHmmss timestamp.
                        savefiledialog.FileName = "SceneInfo" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls";
                        // ShowDialog returns a nullable bool; a cancelled dialog skips the write
                        // and leaves isExportfile empty.
                        if ((bool)savefiledialog.ShowDialog())
                        {
                            // The list becomes a DataTable and ExcelHelper writes it; path and
                            // flag are recorded only after the write returns.
                            Utility.ExcelHelper.OutSceneDataToExcel(Utility.ExcelHelper.ToDataTable(templist), savefiledialog.FileName);
                            this.Exportfilename = savefiledialog.FileName;
                            this.isExportfile = "1";
                        }
                    }
                    catch (Exception ex)
                    {
                        this.isExportfile = "0";
                        Utility.LogHelper.WriteLog(ex, "导出作业详情失败！");
                    }
                    // The guard is released on both outcomes so a later export can run.
                    isExport = false;
                }
                catch (Exception ex)
                {
                    isExport = false;
                    LogHelper.WriteLog(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Excel全部数据导出
        /// </summary>
        private void LoadAllDataGridAsync()
        {
            // Sets the status text and loading indicator on the UI thread, runs AllDataGridReturn
            // on a background delegate and, when that ends, reports the result from isExportfile
            // and reloads the page list. Any value except "1", a cancelled dialog included, shows
            // the failure message.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CustomerInfo.StatusInfo.StatusMessage = "正在获取渲染场景全部数据...";
                loading.Start();
            }));
            new Action(AllDataGridReturn).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = "获取成功.";
                    if (isExportfile == "1")
                    {
                        Controls.CustomMessageBox.Show("提示", "渲染场景详情已成功导出到" + this.Exportfilename + "！");
                    }
                    else
                    {
                        Controls.CustomMessageBox.Show("导出渲染场景详情失败！", "提示");
                    }
                    loading.Stop();
                    LoadDataGridAsync();
                }));
            }, null);
        }

        /// <summary>
        /// 查询按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">时间</param>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Copies the filter inputs into the query fields, checks the date range and restarts
            // from the first page.
            this.taskNameLike = taskName.Text;
            if (this.createdDt.SelectedDate.HasValue)
            {
                // The from-date uses the full DateTime text of the picked day.
                this.startTimeFrom = createdDt.SelectedDate.ToString();
            }
            else
            {
                this.startTimeFrom = "";
            }
            if (this.endFrom.SelectedDate.HasValue)
            {
                // The to-date gets 23:59:59 appended so the whole chosen day is covered; picking
                // the same day for both keeps a valid range.
                this.startTimeTo = endFrom.SelectedDate.Value.ToShortDateString() + " 23:59:59";
            }
            else
            {
                this.startTimeTo = "";
            }
            // Both texts are parsed back only when both dates are picked; a reversed range stops
            // the search before currStatus and the paging fields change, though the name and date
            // filters are already updated.
            if ((createdDt.SelectedDate.HasValue && endFrom.SelectedDate.HasValue) && Convert.ToDateTime(startTimeFrom) > Convert.ToDateTime(startTimeTo))
            {
                Controls.CustomMessageBox.Show("开始日期不能大于结束日期！");
                return;
            }
            // currStatus keeps its previous value when nothing is selected.
            if (this.currStatusLable.SelectedValue != null)
            {
                this.currStatus = this.currStatusLable.SelectedValue.ToString();
            }
            // Back to the first page with the default record range of 0 to 10.
            this.pageIndex = 0;
            this.recordstartindex = 0;
            this.recordendindex = 10;
            this.LoadDataGridAsync();
        }

        /// <summary>
        /// 刷新按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">事件</param>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadDataGridAsync();
        }

        /// <summary>
        /// 数据异步加载
        /// </summary>
        private void LoadDataGridAsync()
        {
            // Callable from any thread: the status message and loading indicator are set through
            // the Dispatcher, DataGridBinding runs on a background delegate, and its callback
            // loads the saved list into dg1 and parses TotalRow into the pager.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucRenderRequest.L30");
                loading.Start();
            }));
            new Action(DataGridBinding).BeginInvoke(ir =>
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucRenderRequest.L29");
                    // The grid shows the list last saved under CONSTANT.ucRenderRequest, which
                    // DataGridBinding refreshes only when a reply was parsed and
                    // CustomerInfo.UserInfo is set.
                    dg1.ItemsSource = UserLocalInfo<List<Request>>.Load(CONSTANT.ucRenderRequest);
                    if (TotalRow.Equals(string.Empty))
                    {
                        dataPager1.TotalCount = 0;
                    }
                    else
                    {
                        dataPager1.TotalCount = int.Parse(TotalRow);
                    }
                    loading.Stop();
                }));
            }, null);
        }

        /// <summary>
        /// 自动刷新按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        private void Autorefresh_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; only an explicit true starts the timer, and false or null
            // stops it.
            if (Autorefresh.IsChecked.HasValue && Autorefresh.IsChecked.Value)
            {
                dTimer.Start();
            }
            else
            {
                dTimer.Stop();
            }
        }

        /// <summary>
        /// 账单查询按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        private void btnPayment_Click(object sender, RoutedEventArgs e)
        {
            // The row's Request comes through the button's CommandParameter; the list reloads only
            // when the BillConfirmation dialog returns true.
            Button btnPayment = sender as Button;
            Request request = btnPayment.CommandParameter as Request;
            BillConfirmation dialog = new BillConfirmation(request);
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                LoadDataGridAsync();
            }
        }

        /// <summary>
        /// 删除按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The row id from CommandParameter is stored in requestid for deletebinding. After OK,
            // the call runs in the background and its callback chooses the message from
            // isRequestFailed, stops the indicator and reloads the list. The catch covers only the
            // synchronous part; background failures are recorded in isRequestFailed.
            Button btnDelete = sender as Button;
            requestid = btnDelete.CommandParameter.ToString();
            try
            {
                if (System.Windows.MessageBoxResult.OK == CustomMessageBox.Show("确定删除渲染场景信息和相关文件吗？", "请选择", System.Windows.MessageBoxButton.OKCancel))
                {
                    CustomerInfo.StatusInfo.StatusMessage = "正在删除该渲染场景数据...";
                    this.loading.Start();
                    new Action(deletebinding).BeginInvoke(ir =>
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            CustomerInfo.StatusInfo.StatusMessage = isRequestFailed ? "删除失败！" : "删除成功.";
                            this.loading.Stop();
                            LoadDataGridAsync();
                        }));
                    }, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "访问接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_DELETEREQUEST + "出错，参数：requestSid=" + btnDelete.CommandParameter.ToString());
                CustomMessageBox.Show("删除失败！");
            }
        }

        /// <summary>
        /// 删除按钮点击事件绑定数据
        /// </summary>
        private void deletebinding()
        {
            // Locking on this instance keeps delete and force-complete calls from running at the
            // same time, since both read requestid and write isRequestFailed.
            lock (this)
            {
                try
                {
                    // requestid is placed into the JSON body without quotes, so it goes out as a
                    // raw JSON value.
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_DELETEREQUEST, "{\"requestSid\":" + requestid + "}");
                    // An empty reply is how RestfulHelper reports a server error.
                    isRequestFailed = string.IsNullOrEmpty(jsonResult);
                }
                catch (Exception ex)
                {
                    isRequestFailed = true;
                    LogHelper.WriteLog(ex, "访问接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_DELETEREQUEST + "出错，参数：requestSid=" + requestid);
                }
            }
        }

        /// <summary>
        /// 完成按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        private void btnComplete_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as btnDelete_Click, but confirms a force-complete and runs Completebinding
            // in the background.
            Button btnComplete = sender as Button;
            requestid = btnComplete.CommandParameter.ToString();
            try
            {
                if (System.Windows.MessageBoxResult.OK == CustomMessageBox.Show("确定要强制完成这个场景吗?", "请选择", System.Windows.MessageBoxButton.OKCancel))
                {
                    CustomerInfo.StatusInfo.StatusMessage = "正在强制完成该渲染场景数据...";
                    this.loading.Start();
                    new Action(Completebinding).BeginInvoke(ir =>
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            CustomerInfo.StatusInfo.StatusMessage = isRequestFailed ? "强制完成失败！" : "强制完成成功.";
                            this.loading.Stop();
                            LoadDataGridAsync();
                        }));
                    }, null);

                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "访问接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_Post_forceCompleteRequest + "出错，参数：requestSid=" + btnComplete.CommandParameter.ToString());
                CustomMessageBox.Show("删除失败！");
            }
        }

        /// <summary>
        /// 完成按钮点击事件绑定数据
        /// </summary>
        private void Completebinding()
        {
            // Same locking and failure rule as deletebinding: an exception or an empty reply sets
            // isRequestFailed.
            lock (this)
            {
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_Post_forceCompleteRequest, "{\"requestSid\":" + requestid + "}");
                    isRequestFailed = string.IsNullOrEmpty(jsonResult);
                }
                catch (Exception ex)
                {
                    isRequestFailed = true;
                    LogHelper.WriteLog(ex, "访问接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_Post_forceCompleteRequest + "出错，参数：requestSid=" + requestid);
                }
                // Requests a list reload from this background thread while still holding the lock;
                // the callers' callbacks request another reload afterwards.
                LoadDataGridAsync();
            }
        }

        /// <summary>
        /// datagrid排序操作
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        private void dg1_Sorting(object sender, System.Windows.Controls.DataGridSortingEventArgs e)
        {
            // Each sort click flips sortType, and the first click gives "-1" because the field
            // starts empty. The event is left unhandled, so the grid still sorts its current rows
            // itself.
            sortName = e.Column.SortMemberPath.ToString();
            if (this.sortType == "-1")
            {
                this.sortType = "1";
            }
            else
            {
                this.sortType = "-1";
            }
        }

        /// <summary>
        /// 任务名点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        public void taskName_Click(object sender, RoutedEventArgs e)
        {
            // Opens SceneInfoWindow for the selected row after storing its requestSid in
            // requestid, which si_onMouseDoubleClick uses when the dialog reports a double-click.
            Request scene = (Request)dg1.SelectedItem;
            this.requestid = scene.requestSid;
            SceneInfoWindow si = new SceneInfoWindow();
            si.DataInit(scene);
            si.onMouseDoubleClick += si_onMouseDoubleClick;
            si.ShowDialog();
        }

        /// <summary>
        /// 渲染作业标签关闭按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发时间</param>
        private void btntiJobClose_Click(object sender, RoutedEventArgs e)
        {
            // After the job tab closes, the task tab is selected if it is open, else the scene
            // list.
            tcContent.Items.Remove(tiJob);
            if (tcContent.Items.Contains(tiTask))
            {
                tiTask.IsSelected = true;
            }
            else
            {
                tiSceneNo.IsSelected = true;
            }
        }

        /// <summary>
        /// 渲染任务标签关闭按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        private void btntiTaskClose_Click(object sender, RoutedEventArgs e)
        {
            // Removes only the task tab, so an open job tab stays in place.
            tcContent.Items.Remove(tiTask);
            tiSceneNo.IsSelected = true;
        }

        /// <summary>
        /// Excel导出按钮点击事件
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {

            // Export runs on a background delegate, so the click returns at once.
            LoadAllDataGridAsync();
        }

        #region scene row double-click


        /// <summary>
        /// Double-clicking a scene row does what si_onMouseDoubleClick does, but takes sceneNo and
        /// requestSid straight from the selected row and builds the title from localized literals.
        /// Setting e.Handled stops the event at the grid.
        /// </summary>
        private void dg1_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            if (this.dg1.SelectedItem != null)
            {
                if (!tcContent.Items.Contains(tiTask))
                {
                    tcContent.Items.Insert(1, tiTask);
                }
                tiTask.Visibility = System.Windows.Visibility.Visible;
                sceneNo = ((Request)dg1.SelectedItem).sceneNo;
                string titletext = string.Format(LangHelper.GetLiteral("Content.ucRenderRequest.L23") + "（" + LangHelper.GetLiteral("Content.ucRenderRequest.L24") + "{0}）", ((Request)dg1.SelectedItem).sceneNo);
                    this.txtTaskTitle.Text = titletext;
                this.rt.requestSid = ((Request)dg1.SelectedItem).requestSid;
                this.rt.btnFullRender.IsEnabled = false;
                this.rt.btnTaskInfo.IsEnabled = false;
                this.rt.LoadDataGridAsync();
                this.tiTask.IsSelected = true;
                e.Handled = true;
            }
        }
        #endregion

        #region scene row context menu
        /// <summary>
        /// Before the context menu opens, finds the row under the pointer and sets the menu items
        /// from it: Payment is enabled only for the label "完成", and codes "71" and "81" enable
        /// Delete and disable Complete, every other code the reverse. The commands then act on
        /// dg1.SelectedItem.
        /// </summary>
        private void dg1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            object item = GetElementFromPoint(sender as ItemsControl, e.GetPosition(sender as ItemsControl));
            if (item != null)
            {
                Request scene = (Request)item;
                string imagePath = null;
                // The label compared here is the one set from SceneState, or "提交" when the code
                // was not in it.
                if (scene.currStatusLable == "完成")
                {
                    imagePath = "/CaldeRia;component/Images/QQ图片20150113202507.png";
                    this.Payment.IsEnabled = true;
                    this.Payment_image.Source = new BitmapImage(new Uri(imagePath, UriKind.Relative));
                }
                else
                {
                    imagePath = "/CaldeRia;component/Images/账单确认H.png";
                    this.Payment.IsEnabled = false;
                    this.Payment_image.Source = new BitmapImage(new Uri(imagePath, UriKind.Relative));
                }

                if (scene.currStatus == "71" || scene.currStatus == "81")
                {
                    string completeImagePath = "/CaldeRia;component/Images/Render_icon_4_1.png";
                    string deleteImagePath = "/CaldeRia;component/Images/Render_icon_3_2.png";
                    this.Complete.IsEnabled = false;
                    this.Delete.IsEnabled = true;
                    this.Complete_image.Source = new BitmapImage(new Uri(completeImagePath, UriKind.Relative));
                    this.Delete_image.Source = new BitmapImage(new Uri(deleteImagePath, UriKind.Relative));
                }
                else
                {
                    string completeImagePath = "/CaldeRia;component/Images/Render_icon_4_2.png";
                    string deleteImagePath = "/CaldeRia;component/Images/Render_icon_3_1.png";
                    this.Delete.IsEnabled = false;
                    this.Complete.IsEnabled = true;
                    this.Complete_image.Source = new BitmapImage(new Uri(completeImagePath, UriKind.Relative));
                    this.Delete_image.Source = new BitmapImage(new Uri(deleteImagePath, UriKind.Relative));
                }
            }
        }

        /// <summary>
        /// Hit-tests at the point and walks up the visual tree until an element is a container of
        /// one of the items, then returns that data item. Reaching the control itself or the top of
        /// the tree gives null.
        /// </summary>
        private object GetElementFromPoint(ItemsControl itemsControl, Point point)
        {
            UIElement element = itemsControl.InputHitTest(point) as UIElement;
            while (element != null)
            {
                if (element == itemsControl)// 指向 ItemsControl 自身，说明鼠标不在 Item 上
                    return null;
                object item = itemsControl.ItemContainerGenerator.ItemFromContainer(element);
                // ItemFromContainer returns DependencyProperty.UnsetValue for an element that is
                // not an item container, so the walk continues with its parent.
                if (!item.Equals(DependencyProperty.UnsetValue))
                    return item;
                element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement;
            }
            return null;// ItemsControl 中无元素
        }
        #endregion

        #region context menu commands
        /// <summary>
        /// Context-menu counterpart of btnPayment_Click, using the selected row and skipping when
        /// none is selected.
        /// </summary>
        private void Payment_Click(object sender, RoutedEventArgs e)
        {
            if (this.dg1.SelectedItem != null)
            {
                Request request = (Request)this.dg1.SelectedItem;
                BillConfirmation dialog = new BillConfirmation(request);
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    LoadDataGridAsync();
                }
            }
        }

        /// <summary>
        /// Context-menu force-complete: takes requestSid from the selected row, confirms, then runs
        /// Completebinding in the background and reports through isRequestFailed like
        /// btnComplete_Click.
        /// </summary>
        private void Complete_Click(object sender, RoutedEventArgs e)
        {
            if (this.dg1.SelectedItem != null)
            {
                requestid = ((Request)this.dg1.SelectedItem).requestSid;
                try
                {
                    if (System.Windows.MessageBoxResult.OK == CustomMessageBox.Show("确定要强制完成这个场景吗?", "请选择", System.Windows.MessageBoxButton.OKCancel))
                    {
                        CustomerInfo.StatusInfo.StatusMessage = "正在强制完成该渲染场景数据...";
                        this.loading.Start();
                        new Action(Completebinding).BeginInvoke(ir =>
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                CustomerInfo.StatusInfo.StatusMessage = isRequestFailed ? "强制完成失败！" : "强制完成成功.";
                                this.loading.Stop();
                                LoadDataGridAsync();
                            }));
                        }, null);

                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, "访问接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_Post_forceCompleteRequest + "出错，参数：requestSid=" + requestid);
                    CustomMessageBox.Show("删除失败！");
                }
            }
        }

        /// <summary>
        /// Context-menu delete: takes requestSid from the selected row, confirms, then runs
        /// deletebinding in the background and reports through isRequestFailed like
        /// btnDelete_Click.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (this.dg1.SelectedItem != null)
            {
                requestid = ((Request)this.dg1.SelectedItem).requestSid;
                try
                {
                    if (System.Windows.MessageBoxResult.OK == CustomMessageBox.Show("确定删除渲染场景相关信息并释放空间吗？", "请选择", System.Windows.MessageBoxButton.OKCancel))
                    {
                        CustomerInfo.StatusInfo.StatusMessage = "正在删除该渲染场景数据...";
                        this.loading.Start();
                        new Action(deletebinding).BeginInvoke(ir =>
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                CustomerInfo.StatusInfo.StatusMessage = isRequestFailed ? "删除失败！" : "删除成功.";
                                this.loading.Stop();
                                LoadDataGridAsync();
                            }));
                        }, null);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, "访问接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_DELETEREQUEST + "出错，参数：requestSid=" + requestid);
                    CustomMessageBox.Show("删除失败！");
                }
            }
        }
        #endregion

        /// <summary>
        /// Only file drops get the link effect; any other dragged data is refused.
        /// </summary>
        private void dg1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Link;
            else
                e.Effects = DragDropEffects.None;
        }

        private void dg1_Drop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Context-menu counterpart of taskName_Click, guarded against no selection.
        /// </summary>
        private void Info_Click(object sender, RoutedEventArgs e)
        {
            if (this.dg1.SelectedItem != null)
            {
                Request scene = (Request)dg1.SelectedItem;
                this.requestid = scene.requestSid;
                SceneInfoWindow si = new SceneInfoWindow();
                si.DataInit(scene);
                si.onMouseDoubleClick += si_onMouseDoubleClick;
                si.ShowDialog();
            }
        }

        /// <summary>
        /// When the checkbox loads, the timer follows its checked state, but only while the scene
        /// list tab is selected; otherwise the timer is left as it was.
        /// </summary>
        private void Autorefresh_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.tiSceneNo.IsSelected)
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
        /// Stops auto-refresh whenever the checkbox leaves the visual tree.
        /// </summary>
        private void Autorefresh_Unloaded(object sender, RoutedEventArgs e)
        {
            this.rt.IsSelected = true;
            dTimer.Stop();
        }

        /// <summary>
        /// Walks the installed plugin list; for entries whose Name matches the single literal case
        /// and whose ProductVersion is one of the four listed, it creates the type named in ClsType
        /// by reflection, gives it the setup path and version, calls PluginDelete and removes the
        /// entry.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < CustomerInfo.InstalledPluginInfos.Count; i++)
            {
                IPlugin plugin = null;
                string mType = CustomerInfo.InstalledPluginInfos[i].Name;
                switch (mType)
                {
                    case "3DMAX":
                        mType = CustomerInfo.InstalledPluginInfos[i].ProductVersion;
                        switch (mType)
                        {
                            case "2013":
                            case "2012":
                            case "2011":
                            case "2010":
                                plugin = Activator.CreateInstance(Type.GetType(CustomerInfo.InstalledPluginInfos[i].ClsType)) as IPlugin;
                                plugin.ProductSetupPath = CustomerInfo.InstalledPluginInfos[i].ProductSetupPath;
                                plugin.ProductVersion = CustomerInfo.InstalledPluginInfos[i].ProductVersion;
                                plugin.PluginDelete();
                                if (CustomerInfo.InstalledPluginInfos[i] != null)
                                {
                                    CustomerInfo.InstalledPluginInfos.Remove(CustomerInfo.InstalledPluginInfos[i]);
                                    // Removing shifts later entries down one slot, so i steps back
                                    // to visit the entry that moved into slot i.
                                    i--;
                                }
                                break;
                        }
                        break;
                }
            }
        }
    }
}
