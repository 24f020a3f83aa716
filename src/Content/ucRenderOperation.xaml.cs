/*
 * Shows a paged grid of render jobs fetched from a platform REST endpoint and lets the user ask
 * for preview images of a job. Paging, the refresh button and the timer all go through
 * LoadDataGridAsync, which starts the loading indicator and runs DataGridBinding on a background
 * thread. That method posts the public query fields as form data, then switches to the UI thread
 * to parse the JSON, fill in missing elapsed times and bind the rows. The public query fields are
 * shared state that callers set before a load, and IsLoadData keeps two loads from running at
 * once. Preview requests also run in the background and hand a dictionary of image URLs to
 * onEyesImage on the UI thread; a right-click on a row turns the preview button on or off
 * depending on whether that job has a thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data;
using System.Threading;
using CaldeRia.ClassLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CaldeRia.Utility;
using System.Windows.Threading;
using CaldeRia.Controls;
using System.Timers;

namespace CaldeRia.Content
{
    /// <summary>
    /// ucRenderOperation.xaml 的交互逻辑
    /// </summary>
    public partial class ucRenderOperation : UserControl
    {
        /// <summary>
        /// Zero-based row range sent to the server; dataPager1_PageChanged recomputes it from the
        /// page number so the end minus the start always equals the page size.
        /// </summary>
        public int recordstartindex = 0;                        //查询开始行号
        public int recordendindex = 5;                          //查询结束行号
        public int pageIndex = 0;                               //查询第几页
        public int pageSize = 5;                                //每页显示几行
        public string taskNameLike = string.Empty;              //查询参数-任务名称
        public string startTimeFrom = string.Empty;             //查询参数-开始时间
        public string startTimeTo = string.Empty;               //查询参数-结束时间
        public string currStatus = string.Empty;                //查询参数-当前状态
        /// <summary>
        /// Sent on every query, and DataGridBinding only runs while this is non-empty.
        /// </summary>
        public string taskSid = "365";                          //查询参数-MAX渲染器 & 3DsMAX渲染器
        public string framenum = string.Empty;                  //JOB任务中输入的任务异常后的序号

        /// <summary>
        /// Signature used to run the preview-image fetch through BeginInvoke, with the job id as
        /// the only argument.
        /// </summary>
        public delegate void ShowImageDelegate(string jid);

        /// <summary>
        /// Raised by taskNo_Click with the selected grid item passed as the sender.
        /// </summary>
        public event EventHandler onTabItemSelected;
        /// <summary>
        /// Raised on the UI thread with the preview URL dictionary passed as the sender; that
        /// sender is null when the server returned an empty response.
        /// </summary>
        public event EventHandler onEyesImage;
        
        #region 页面初始化
        private string taskTypeAuto = string.Empty;             //渲染器
        private string account = string.Empty;
        private string requestSid = string.Empty;
        private string sceneNo = string.Empty;
        /// <summary>
        /// Set while a query is in flight so that timer ticks, paging and refresh clicks arriving
        /// meanwhile return at once instead of sending a second request.
        /// </summary>
        private bool IsLoadData = false;
        /// <summary>
        /// Elapsed fires on a thread-pool thread, which is why LoadDataGridAsync marshals its UI
        /// work through the Dispatcher; PageInit only sets the interval and does not start the
        /// timer.
        /// </summary>
        public System.Timers.Timer dTimer = new System.Timers.Timer();
        public ucRenderOperation()
        {
            InitializeComponent();
            PageInit();
        }
        private void PageInit()
        {
            // Must match the pageSize field, which dataPager1_PageChanged also fixes at 5.
            dataPager1.PageSize = 5;
            dataPager1.PageIndex = 1;
            dataPager1.PageChanged += new CaldeRia.Controls.PageChangedRouteEventHandler(dataPager1_PageChanged);
            dTimer.Elapsed += new System.Timers.ElapsedEventHandler(dTimer_Elapsed);
            // Ten seconds between automatic reloads once the timer is running.
            dTimer.Interval = 10000;            
            loading.Start();
        }
        void dTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            LoadDataGridAsync();
        }
        void dataPager1_PageChanged(object sender, CaldeRia.Controls.PageChangedEventArgs e)
        {
            // Converts the one-based page number to a row range, e.g. page 3 with PageSize 5 gives
            // start 10, end 15 and pageIndex 2.
            recordstartindex = (e.CurrentPageIndex - 1) * dataPager1.PageSize;
            recordendindex = e.CurrentPageIndex * dataPager1.PageSize;
            pageIndex = dataPager1.PageIndex - 1;
            pageSize = 5;
            LoadDataGridAsync();
        }
        public void DataGridBinding()
        {
            // Skips the request if a load is already in flight or no taskSid is set; nothing is
            // queued for later.
            if (!IsLoadData && !string.IsNullOrEmpty(taskSid))
            {
                IsLoadData = true;
                // Values are joined as plain text without URL encoding, so a search string
                // containing '&' or '=' would split into extra parameters.
                string arg = "pagenum=" + pageIndex +
                            "&pagesize=" + pageSize +
                            "&recordstartindex=" + recordstartindex +
                            "&recordendindex=" + recordendindex +
                            "&jobNo=" + taskNameLike +
                            "&jobStatus=" + currStatus +
                            "&startTime=" + startTimeFrom +
                            "&endTime=" + startTimeTo +
                            "&taskSid=" + taskSid +
                            "&frameStart=" + framenum;                       
                #region 页面数据
                try
                {
                    var jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_FindJobByCriteria, arg, 0, 0);
                    // Invoke is synchronous, so this background thread waits for the UI thread to
                    // bind the rows, and an exception thrown in the delegate comes back here to
                    // the catch below.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                       new Action(
                           delegate()
                           {
                               JObject jo = JsonConvert.DeserializeObject<JObject>(jsonResult);
                               if (jo != null)
                               {
                                   // A reply without both TotalRows and Rows leaves the grid and
                                   // pager as they were, but still clears IsLoadData.
                                   if (jo["TotalRows"] != null && jo["Rows"] != null)
                                   {
                                       string totalRows = jo["TotalRows"].ToString().Trim('"');
                                       // Rows arrives as a JSON string (quotes trimmed) that is
                                       // deserialized again into Job objects.
                                       string rowsJsonStr = jo["Rows"].ToString().Trim('"');                                         

                                       List<Job> lstJobs = JsonConvert.DeserializeObject<List<Job>>(rowsJsonStr);

                                       List<Job> jobsList = new List<Job>();
                                       foreach (var job in lstJobs)
                                       {
                                           // An elapsed time supplied by the server is kept; a
                                           // blank one is computed from the start and end times.
                                           if (job.elapsedTime == null || job.elapsedTime == "")
                                           {
                                               TimeSpan tsStartTime = new TimeSpan(DateTime.Now.Ticks);
                                               TimeSpan tsEndTime = new TimeSpan(DateTime.Now.Ticks);
                                               //开始时间、结束时间不能为空
                                               if (job.startTime == null && job.endTime == null)
                                               {
                                                   job.elapsedTime = "00:00:00";
                                               }
                                               else if (job.startTime == null)
                                               {
                                                   job.elapsedTime = "00:00:00";
                                               }
                                               else if (job.startTime != null && job.endTime == null)
                                               {
                                                   if (Convert.ToDateTime(job.startTime) > DateTime.Now)
                                                   {
                                                       job.elapsedTime = "00:00:00";
                                                   }
                                                   else
                                                   {
                                                       tsStartTime = new TimeSpan(DateTime.Parse(job.startTime.ToString()).Ticks);
                                                       TimeSpan ts = tsEndTime.Subtract(tsStartTime);
                                                       if (ts.Days == 0)
                                                       {
                                                           job.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
                                                       }
                                                       else
                                                       {
                                                           // Whole days are folded into the hour field so the
                                                           // value is not capped at 24 hours, e.g. 1 day 2 h 3
                                                           // min 4 s gives "26:03:04".
                                                           job.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", (ts.Days * 24) + (ts.Hours), ts.Minutes, ts.Seconds);
                                                       }
                                                   }
                                               }
                                               else if (job.startTime != null && job.endTime != null)
                                               {
                                                   tsStartTime = new TimeSpan(DateTime.Parse(job.startTime.ToString()).Ticks);
                                                   tsEndTime = new TimeSpan(DateTime.Parse(job.endTime.ToString()).Ticks);
                                                   TimeSpan ts = tsEndTime.Subtract(tsStartTime);
                                                   if (ts.Days == 0)
                                                   {
                                                       job.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
                                                   }
                                                   else
                                                   {
                                                       job.elapsedTime = string.Format("{0:D2}:{1:D2}:{2:D2}", (ts.Days * 24) + (ts.Hours), ts.Minutes, ts.Seconds);
                                                   }
                                               }
                                           }
                                           jobsList.Add(job);
                                       }
                                       // Clearing the source first makes the grid rebuild its rows
                                       // even when the list is swapped for a new one.
                                       dg1.ItemsSource = null;
                                       dg1.ItemsSource = jobsList;                                           
                                       // The total row count drives the pager's page count.
                                       dataPager1.TotalCount = Int32.Parse(totalRows);
                                   }
                               }
                               // Reset inside the UI-thread delegate so the flag stays set until
                               // the grid has actually been updated.
                               IsLoadData = false;
                           }));
                }
                catch (Exception ex)
                {
                    // Clears the flag on failure as well; otherwise every later load would be
                    // skipped.
                    IsLoadData = false;
                    LogHelper.WriteLog(ex,CONSTANT.PLATFORMURL + CONSTANT.RA_FindJobByCriteria + arg);
                }
                #endregion
            }
        }
        /// <summary>
        /// Callable from the UI thread or the timer thread; the indicator is started through the
        /// Dispatcher so that either thread works.
        /// </summary>
        public void LoadDataGridAsync()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(
                      delegate()
                      {
                          CustomerInfo.StatusInfo.StatusMessage = "正在加载渲染作业数据...";
                          loading.Start();
                      }));   
            // BeginInvoke runs DataGridBinding on a thread-pool thread and calls the callback when
            // it returns, including when it returned early because a load was already running, so
            // the status still reads "done" in that case.
            Action action = DataGridBinding;
            IAsyncResult asyncResult = action.BeginInvoke(delegate(IAsyncResult ir)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(
                      delegate()
                      {
                          CustomerInfo.StatusInfo.StatusMessage = "加载完成.";
                          loading.Stop();
                      }));   
            }, null);
        }
        #endregion

        #region 控件
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadDataGridAsync();
        }

        /// <summary>
        /// Passes the selected row as the sender so the subscriber knows which job to open.
        /// </summary>
        private void taskNo_Click(object sender, RoutedEventArgs e)
        {
            this.onTabItemSelected(this.dg1.SelectedItem, e);
        }

        /// <summary>
        /// The job id comes from the button's CommandParameter, so this handler serves buttons
        /// bound inside grid rows.
        /// </summary>
        private void btnEyes_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                string result = string.Empty;
                string urls = string.Empty;
                Dictionary<string, string> imageUrls = null;
                Button btn = sender as Button;
                string id = btn.CommandParameter.ToString();
                loading.Start();
                ShowImageDelegate del = delegate(string jid)
                {
                    try
                    {
                        result = RestfulHelper.GetData(string.Format(CONSTANT.PLATFORMURL + CONSTANT.RA_GETJOBIMAGE, jid), "", 0, 0);
                        if (result != "")
                        {
                            JObject jo = JsonConvert.DeserializeObject<JObject>(result);
                            // The data field holds a JSON string of name-to-URL pairs that is
                            // deserialized a second time into the dictionary.
                            urls = jo["data"].ToString().Trim('"');
                            imageUrls = JsonConvert.DeserializeObject<Dictionary<string, string>>(urls);
                        }
                        // The event is raised on the UI thread; if the reply was empty, imageUrls
                        // is still null when it is raised.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(() => { onEyesImage(imageUrls, null); }));
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            () =>
                            {
                                CustomMessageBox.Show("没有预览图片！");
                                LogHelper.WriteLog(ex,CONSTANT.PLATFORMURL + CONSTANT.RA_GETJOBIMAGE);
                            }));
                    }
                };

                // The completion callback stops the indicator whether the fetch succeeded or
                // failed.
                del.BeginInvoke(id, delegate(IAsyncResult ir)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(()=>
                    {
                        loading.Stop();
                    }));
                }, null);
            }
        }

        private void btnReply_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnReFlag_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Does the same fetch as btnEyes_Click but takes the job id from the selected grid row, so
        /// it does nothing when no row is selected.
        /// </summary>
        private void Eyes_Click(object sender, RoutedEventArgs e)
        {
            if (dg1.SelectedItem != null)
            {              
                string result = string.Empty;
                string urls = string.Empty;
                Dictionary<string, string> imageUrls = null;
                string id = ((CaldeRia.ClassLib.Job)dg1.SelectedItem).jobSid;
                loading.Start();
                ShowImageDelegate del = delegate(string jid)
                {
                    try
                    {
                        result = RestfulHelper.GetData(string.Format(CONSTANT.PLATFORMURL + CONSTANT.RA_GETJOBIMAGE, jid), "", 0, 0);
                        if (result != "")
                        {
                            JObject jo = JsonConvert.DeserializeObject<JObject>(result);
                            urls = jo["data"].ToString().Trim('"');
                            imageUrls = JsonConvert.DeserializeObject<Dictionary<string, string>>(urls);
                        }
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(() => { onEyesImage(imageUrls, null); }));
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new Action(
                            () =>
                            {
                                CustomMessageBox.Show("没有预览图片！");
                                LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.RA_GETJOBIMAGE);
                            }));
                    }
                };

                del.BeginInvoke(id, delegate(IAsyncResult ir)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(()=>
                    {
                        loading.Stop();
                    }));
                }, null);
            }
        }
        #endregion     

        /// <summary>
        /// Finds the job under the cursor and sets the preview button before the context menu
        /// opens; a right-click outside any row leaves the button as it was.
        /// </summary>
        private void dg1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var container = GetElementFromPoint(sender as ItemsControl, e.GetPosition(sender as ItemsControl));
            if (container != null)
            {
                CaldeRia.ClassLib.Job selJob = (CaldeRia.ClassLib.Job)container;
                string url = "";
                // Only jobs with a non-empty thumbnail get the enabled preview button and its
                // active icon.
                if (selJob.thumbnail != null && selJob.thumbnail != "")
                {
                    url = "pack://application:,,,/CaldeRia;component/Images/11a.png";
                    Eyes.IsEnabled = true;
                    Eyes_image.Source = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));       
                }
                else
                {
                    url = "pack://application:,,,/CaldeRia;component/Images/11b.png";
                    Eyes.IsEnabled = false;
                    Eyes_image.Source = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));                           
                }
            }
        }
       /// <summary>
       /// Walks up the visual tree from the element hit at the point until it reaches an item
       /// container, then returns that container's data item.
       /// </summary>
       private object GetElementFromPoint(ItemsControl itemsControl, Point point)
       {
           UIElement element = itemsControl.InputHitTest(point) as UIElement;
           while (element != null)
           {
               // Reaching the control itself means the point was over headers or empty space, not
               // over a row.
               if (element == itemsControl)
               {
                   return null;
               }
               // ItemFromContainer returns UnsetValue for elements that are not item containers,
               // which is what makes the walk move on to the parent.
               object item = itemsControl.ItemContainerGenerator.ItemFromContainer(element);
               if (!item.Equals(DependencyProperty.UnsetValue))
               {
                   return item;
               }
               //继续往其父对象查找
               element = (UIElement)VisualTreeHelper.GetParent(element);
           }
           return null;
       }

       private void dg1_DragEnter(object sender, DragEventArgs e)
       {
           // Shows the link cursor only when files are being dragged; any other data is refused.
           e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Link : DragDropEffects.None;
       }

        private void dg1_Drop(object sender, DragEventArgs e)
        {
        }
    }
}
