/*
 * Slide-in notification window opened through the static Show. The two-argument constructor fills
 * in the title and text and parks the window at the right edge of the work area. It also stores
 * this window's show and hide storyboards in static properties after setting the range of each
 * one's first animation. Show opens the window, starts the show storyboard and, five seconds
 * later, the hide storyboard, whose completion closes the window. Clicking the close button or
 * releasing the mouse over the grid closes it at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
namespace CaldeRia.Content
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public string MessageTitle { get; set; }
        public string MessageContent { get; set; }

        private static Storyboard ShowAnimation { get; set; }
        private static Storyboard HideAnimation { get; set; }

        public static event EventHandler ContentClick;
        public MessageWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 底部关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HideAnimation_Completed(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 有参构造方式重写
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public MessageWindow(string title, string message)
        {
            InitializeComponent();
            this.MessageTitle = title;
            this.MessageContent = message;
            this.txtTitle.Text = MessageTitle;
            txtContent.Text = this.MessageContent;

            // Left right-aligns the window against the work area, and Top starts at the work
            // area's bottom edge, so the window begins just below it.
            this.Left = SystemParameters.WorkArea.Width - this.Width;
            this.Top = SystemParameters.WorkArea.Height;

            // For a work area 1040 high and a window 200 high, the show range runs from 1040 to
            // 840 and the hide range from 840 to 1040.
            MessageWindow.ShowAnimation = this.FindResource("showMW") as Storyboard;
            (MessageWindow.ShowAnimation.Children[0] as DoubleAnimation).From = SystemParameters.WorkArea.Height;
            (MessageWindow.ShowAnimation.Children[0] as DoubleAnimation).To = SystemParameters.WorkArea.Height - this.Height;

            MessageWindow.HideAnimation = this.FindResource("closeMW") as Storyboard;
            (MessageWindow.HideAnimation.Children[0] as DoubleAnimation).From = SystemParameters.WorkArea.Height - this.Height;
            (MessageWindow.HideAnimation.Children[0] as DoubleAnimation).To = SystemParameters.WorkArea.Height;
            MessageWindow.HideAnimation.Completed += new EventHandler(HideAnimation_Completed);

        }
        /// <summary>
        /// 弹出方法和延时关闭
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public static void Show(string title, string message)
        {
            // Clears every ContentClick subscriber before each new notification.
            MessageWindow.ContentClick = null;          
            MessageWindow window = new MessageWindow(title, message);    
            Storyboard hide = MessageWindow.HideAnimation;
            // The show storyboard is started only after construction, because the constructor is
            // what assigns ShowAnimation.
            window.Show();
            MessageWindow.ShowAnimation.Begin();
            DispatcherTimer hideTimer = new DispatcherTimer();
            hideTimer.Interval = new TimeSpan(0, 0, 5);//过5秒执行一次
            hideTimer.Tick += (s1, e1) =>
            {
                // Stopping first means the timer fires only once for each window.
                hideTimer.Stop();                
                // Runs this window's own hide storyboard, even when a later window has replaced
                // the shared one.
                hide.Begin();
            };
            hideTimer.Start();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_PreviewMouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
