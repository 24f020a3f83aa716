/*
 * Read-only detail dialog for one scene Request, owned by the main window. DataInit copies the
 * request's fields into text blocks, appends unit labels, and computes a render time in whole
 * hours. Both close buttons set DialogResult false. The render button first passes the request to
 * onMouseDoubleClick subscribers, then does the same.
 */
using CaldeRia.ClassLib;
using System;
using System.Windows;
using System.Windows.Controls;
namespace CaldeRia.Content
{
    /// <summary>
    /// SceneInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SceneInfoWindow : Window
    {
        public event EventHandler onMouseDoubleClick;
        public Request request = new Request();
        public SceneInfoWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }
        public void DataInit(Request req)
        {
            // The window keeps this reference, and RenderTask_Click later hands it to subscribers.
            request = req;
            this.sceneNo.Text = request.sceneNo;
            this.taskName.Text = request.taskName;
            this.currStatusLable.Text = request.currStatusLable;
            this.sfile.Text = request.sfile;
            this.productName.Text = request.productName;
            this.CpuUsage.Text = request.cpuUsage + "(核心小时)";
            this.createdDt.Text = request.createdDt;
            this.endTime.Text = request.endTime;

            // Both ends default to now, so a missing start or end time is measured from or up to
            // the current moment.
            TimeSpan start = new TimeSpan(DateTime.Now.Ticks);
            TimeSpan end = new TimeSpan(DateTime.Now.Ticks);

            if (request.taskStartTime != null)
            {
                start = new TimeSpan(DateTime.Parse(request.taskStartTime.ToString()).Ticks);
            }
            if (request.endTime != null)
            {
                end = new TimeSpan(DateTime.Parse(request.endTime.ToString()).Ticks);
            }
            TimeSpan renderSpan = end.Subtract(start);

            // Only whole hours are shown and minutes are dropped. For example, 1 day 3 h 40 min
            // becomes 1*24+3 = 27, and 5 h 40 min becomes 5.
            if (renderSpan.Days == 0)
            {
                RenderTime.Text = renderSpan.Hours + "(小时)";
            }
            else
            {
                RenderTime.Text = Convert.ToString((renderSpan.Days * 24) + renderSpan.Hours) + "(小时)";
            }

            // When neither time is present, the two defaults are read at slightly different
            // moments, so the result is overridden with a plain zero.
            if (request.taskStartTime == null && request.endTime == null)
            {
                this.RenderTime.Text = "0" + "(小时)";//渲染用时
            }
            this.RenderLeftTime.Text = request.taskTimeLeftSum + "(时:分)";
            this.createdBy.Text = request.createdBy;
            this.completedJobNum.Text = request.completedJobNum;
            this.uncompletedJobNum.Text = request.uncompletedJobNum;
            this.outputPathTag.Text = request.outputPathTag;
            this.timedifference.Text = request.elapsedTime + "(时:分:秒)";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was opened with ShowDialog.
            this.DialogResult = false;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RenderTask_Click(object sender, RoutedEventArgs e)
        {
            // Throws if no handler subscribed to onMouseDoubleClick; the handler receives the
            // Request as sender.
            onMouseDoubleClick(this.request, e);
            this.DialogResult = false;
        }
    }
}
