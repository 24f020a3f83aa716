/*
 * Collapsible transfer-task panel. When expanded it shows csContent and the bg backdrop and hides
 * btnShowTask; when collapsed it does the reverse. ExpandTransmission and ShowTransmissionComplete
 * expand it and pick a tab of the inner taskList. HideTransmission and the first button collapse
 * it, while the second button expands it without changing the tab. A oneclick from taskList
 * collapses the panel and is then forwarded unchanged as taskclick.
 */
using CaldeRia.ClassLib;
using System;
using System.Windows;
using System.Windows.Controls;
namespace CaldeRia.Controls
{
    /// <summary>
    /// TransmissionTask.xaml 的交互逻辑
    /// </summary>
    public partial class TransmissionTask : UserControl
    {
        public event EventHandler taskclick;
        public TransmissionTask()
        {
            InitializeComponent();
            // Subscribed once in the constructor, so each oneclick from the inner list reaches
            // taskclick with the list's original sender.
            this.taskList.oneclick += new EventHandler(taskList_oneclick);
        }

        void taskList_oneclick(object sender, EventArgs e)
        {
            this.csContent.Visibility = Visibility.Collapsed;
            this.btnShowTask.Visibility = Visibility.Visible;
            this.bg.Visibility = Visibility.Collapsed;
            taskclick(sender, e);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.csContent.Visibility = Visibility.Collapsed;
            this.btnShowTask.Visibility = Visibility.Visible;
            this.bg.Visibility = Visibility.Collapsed;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.csContent.Visibility = Visibility.Visible;
            this.btnShowTask.Visibility = Visibility.Collapsed;
            this.bg.Visibility = Visibility.Visible;
        }
       /// <summary>
       /// 显示任务列表
       /// </summary>
        public void ExpandTransmission(TransferStatus type)
        {
            // Download selects tab 1 and Upload selects tab 0; any other TransferStatus leaves the
            // current tab selected.
            if (type == TransferStatus.Download)
            {
                taskList.tcContent.SelectedIndex = 1;
            }
            if (type == TransferStatus.Upload)
            {
                taskList.tcContent.SelectedIndex = 0;
            }
            this.csContent.Visibility = Visibility.Visible;
            this.btnShowTask.Visibility = Visibility.Collapsed;
            this.bg.Visibility = Visibility.Visible;
        }
        public void HideTransmission()
        {
            this.csContent.Visibility = Visibility.Collapsed;
            this.btnShowTask.Visibility = Visibility.Visible;
            this.bg.Visibility = Visibility.Collapsed;
        }
        public void ShowTransmissionComplete(int tabIndex)
        {
            this.csContent.Visibility = Visibility.Visible;
            this.btnShowTask.Visibility = Visibility.Collapsed;
            this.bg.Visibility = Visibility.Visible;
            // Unlike ExpandTransmission, this picks the tab by a raw index, and it does so after
            // the panel becomes visible.
            taskList.tcContent.SelectedIndex = tabIndex;
        }
    }
}
