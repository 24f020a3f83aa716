/*
 * Read-only detail dialog for one RenderTask. DataInit copies the task's fields into text blocks
 * with unit labels and assigns the main window as owner, so it runs before the dialog is shown.
 * Both close buttons set DialogResult false, and the render button first passes the task to any
 * onMouseDoubleClick subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace CaldeRia.Content
{
    /// <summary>
    /// TaskInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TaskInfoWindow : Window
    {
        public event EventHandler onMouseDoubleClick;
        /// <summary>
        /// Starts as an empty RenderTask, so the render button has a non-null sender even if
        /// DataInit was never called.
        /// </summary>
        private CaldeRia.ClassLib.RenderTask rendertask = new CaldeRia.ClassLib.RenderTask();
        public TaskInfoWindow()
        {
            InitializeComponent();          
        }
        public void DataInit(CaldeRia.ClassLib.RenderTask rtask)
        {
            rendertask = rtask;
            this.TaskNo.Text = rendertask.taskNo;
            this.TaskName.Text = rendertask.taskName;
            this.Stage.Text = rendertask.taskStageName;
            this.State.Text = rendertask.taskStatusName;
            this.TotalFrameNumber.Text = rendertask.totalFrameNum;
            this.CpuUsage.Text = rendertask.cpuUsage + "(核心小时)";
            this.TaskType.Text = rendertask.taskTypeName;
            this.SuccessNumber.Text = rendertask.completedJobNum;
            this.FailtureNumber.Text = rendertask.failedJobNum;
            this.StartTime.Text = rendertask.startTime;
            this.EndTime.Text = rendertask.endTime;
            this.RemainingTime.Text = rendertask.timeLeft + "(小时)";
            // Owner is set here rather than in the constructor, so a window shown without calling
            // DataInit has no owner.
            this.Owner = Application.Current.MainWindow;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RenderTask_Click(object sender, RoutedEventArgs e)
        {
            // A subscribed handler receives the RenderTask as sender.
            onMouseDoubleClick?.Invoke(this.rendertask, e);
            this.DialogResult = false;
        }
    }
}
