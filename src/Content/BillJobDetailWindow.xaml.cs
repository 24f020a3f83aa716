/*
 * Shows the jobs of one rendering task in a paged grid, keeps only finished jobs, and exports them
 * with a computed cost to an Excel file. Datainit and page changes start DataGridBinding off the
 * UI thread. It posts the paging and filter values to the platform, then builds the rows and pager
 * total back on the UI thread through the dispatcher. The export reads whatever the grid currently
 * shows and prices each job with the request's unit price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CaldeRia.Utility;
using CaldeRia.ClassLib;
using CaldeRia.Controls;
namespace CaldeRia.Content
{
    /// <summary>
    /// BillJobDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BillJobDetailWindow : Window
    {
        /// <summary>
        /// request supplies uprice for the export; task supplies the taskSid sent with each query.
        /// </summary>
        public Request request { get; set; }
        public Task task { get; set; }
        public BillJobDetailWindow()
        {
            InitializeComponent();
            // The pager counts pages from 1, in steps of 10 rows.
            dataPager1.PageSize = 10;
            dataPager1.PageIndex = 1;
            dataPager1.PageChanged += new PageChangedRouteEventHandler(dataPager1_PageChanged);
        }



        /// <summary>
        /// Query paging values: a record range from the pager and a zero-based page number, with a
        /// page size of 10000 sent to the server.
        /// </summary>
        int recordstartindex = 0;
        int recordendindex = 10;
        int pageIndex = 0;
        int pageSize = 10000;
        string taskNameLike = string.Empty;
        string startTimeFrom = string.Empty;//查询的开始时间的开始节点
        string startTimeTo = string.Empty;//查询的开始时间的结束节点
        string currStatus = string.Empty;//查询的状态

        public string taskSid = "365";
        string framenum = string.Empty;
        /// <summary>
        /// Must be called after construction to load data; the query runs in the background while
        /// the window can already be shown.
        /// </summary>
        public void Datainit(Task task, Request req)
        {
            this.task = task;
            this.request = req;
            this.taskSid = task.taskSid;
            new Action(DataGridBinding).BeginInvoke(null, null);
            Owner = Application.Current.MainWindow;
        }

        string taskTypeAuto = string.Empty;
        string account = string.Empty;
        string requestSid = string.Empty;
        string sceneNo = string.Empty;

        private void dataPager1_PageChanged(object sender, PageChangedEventArgs e)
        {
            // Page 3 with 10 rows per page gives records 20 to 30 and pageIndex 2.
            recordstartindex = (e.CurrentPageIndex - 1) * dataPager1.PageSize;
            recordendindex = e.CurrentPageIndex * dataPager1.PageSize;
            pageIndex = dataPager1.PageIndex - 1;
            pageSize = 10000;
            new Action(DataGridBinding).BeginInvoke(null, null);
        }



        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exports the jobs currently in the grid to an .xls file chosen by the user.
                SaveFileDialog sd = new SaveFileDialog();
                sd.Filter = "excel file|*.xls";
                sd.DefaultExt = ".xls";
                sd.FileName = DateTime.Now.ToString() + ".xls";
                List<JobTemp> list = new List<JobTemp>();
                foreach (Job j in this.dg1.Items)
                {
                    JobTemp jt = new JobTemp();
                    jt.jobNo = j.jobNo;
                    jt.jobStatusName = j.jobStatusName;
                    jt.frameStart = j.frameStart;
                    jt.cpuUsage = j.cpuUsage;
                    jt.timedifference = j.timedifference;
                    // Cost is CPU usage times the request's unit price, for example 2.5 times 0.4
                    // gives 1; a non-numeric value throws and is reported as a failed export.
                    double cpu = Convert.ToDouble(j.cpuUsage);
                    double unitPrice = Convert.ToDouble(request.uprice);
                    jt.money = string.Format("{0}", cpu * unitPrice);
                    // The default file name gets a timestamp once at least one job is in the grid.
                    sd.FileName = "JobInfo" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls";
                    list.Add(jt);
                }
                if (sd.ShowDialog().Value)
                {
                    ExcelHelper.OutDataToExcel(ExcelHelper.ToDataTable<JobTemp>(list, null), sd.FileName);
                    CustomMessageBox.Show("提示", "作业详情已成功导出到" + sd.FileName + "！");

                    // After a successful export the window closes.
                    DialogResult = false;
                    Close();
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show("导出作业详情失败！", "提示");
                LogHelper.WriteLog(ex, "导出作业详情失败！");
            }
        }

        public void DataGridBinding()
        {
            // The lock keeps overlapping loads from quick page changes from running together; UI
            // changes go through Dispatcher.Invoke because this runs off the UI thread.
            lock (this)
            {

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                (
                     delegate
                     {
                         CustomerInfo.StatusInfo.StatusMessage = "正在加载渲染场景数据...";
                         this.loading.Start();
                     }
                ));
                // Sent as a form-style query string, not JSON, with the filter fields empty unless
                // set.
                string url = "pagenum=" + pageIndex + "&pagesize=" + pageSize + "&recordstartindex=" + recordstartindex + "&recordendindex=" + recordendindex + "&jobNo=" + taskNameLike + "&jobStatus=" + currStatus + "&startTime=" + startTimeFrom + "&endTime=" + startTimeTo + "&taskSid=" + taskSid + "&frameStart=" + framenum + "";
                try
                {
                    string jsonResult = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_FindJobByCriteria, url, 0, 0);
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate
                        {
                            // Dispatcher.Invoke rethrows errors from this delegate, so malformed
                            // JSON is also logged by the catch below.
                            JObject jo = JsonConvert.DeserializeObject<JObject>(jsonResult);

                            string totalRows = jo["TotalRows"].ToString().Trim('"');
                            //总数
                            string hListJSON = jo["Rows"].ToString().Trim('"');
                            //集合



                            List<Job> listtemp = JsonConvert.DeserializeObject<List<Job>>(hListJSON);

                            List<Job> list = new List<Job>();
                            foreach (Job p in listtemp)
                            {

                                // A missing start or end time is taken as now, so a running job
                                // shows the time elapsed so far.
                                TimeSpan timeBegin = new TimeSpan(DateTime.Now.Ticks);
                                TimeSpan timeEnd = new TimeSpan(DateTime.Now.Ticks);
                                if (p.startTime != null)
                                {
                                    timeBegin = new TimeSpan(DateTime.Parse(p.startTime.ToString()).Ticks);
                                }
                                if (p.endTime != null)
                                {
                                    timeEnd = new TimeSpan(DateTime.Parse(p.endTime.ToString()).Ticks);
                                }
                                TimeSpan t = timeEnd.Subtract(timeBegin);     //   t是个时间间隔对象 
                                // Under a day shows hours:minutes, e.g. 02:30; otherwise
                                // days:hours:minutes, e.g. 01:03:05.
                                if (t.Days == 0)
                                {
                                    p.timedifference = string.Format("{0:D2}:{1:D2}", t.Hours, t.Minutes);
                                }
                                else
                                {
                                    p.timedifference = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Days, t.Hours, t.Minutes);
                                }
                                if (p.startTime == null && p.endTime == null)
                                {
                                    p.timedifference = "00:00";
                                }
                                list.Add(p);
                            }
                            // Only jobs whose status name is the completed status reach the grid.
                            list = list.Where(p => p.jobStatusName == "完成").ToList();
                            this.dg1.ItemsSource = null;
                            this.dg1.ItemsSource = list;
                            this.dataPager1.TotalCount = int.Parse(totalRows);
                        }));


                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.RA_FindJobByCriteria + url);
                }

                // Runs even after a failed request, so the loading indicator always stops.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                 (
                   delegate
                   {
                       CustomerInfo.StatusInfo.StatusMessage = "加载完成.";
                       this.loading.Stop();
                   }
                ));
            }
        }
    }
}
