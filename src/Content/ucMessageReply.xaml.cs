/*
 * Provides the window for replying to a received message. DataInit supplies the original message.
 * Send_Click validates the title and content, copies them and the recipient into fields, and runs
 * MessageReply on a background thread while a loading indicator spins. MessageReply posts the
 * reply as JSON and records the outcome in ReplyResult, which the completion callback reads on the
 * UI thread to report success or failure.
 */
using CaldeRia.ClassLib;
using CaldeRia.Controls;
using CaldeRia.Utility;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace CaldeRia.Content
{
    /// <summary>
    /// ucMessageReply.xaml 的交互逻辑
    /// </summary>
    public partial class ucMessageReply : Window
    {
        public MessageInfo request = new MessageInfo();
        ucMessage um = new ucMessage();
        string title = string.Empty;
        string content = string.Empty;
        string FromUser = string.Empty;
        bool ReplyResult = false;

        public ucMessageReply()
        {
            InitializeComponent();
        }

        public void DataInit(MessageInfo req)
        {
            // The original message's FromUser becomes the reply's recipient, and its toUser
            // becomes the reply's sender.
            request = req;
            Owner = Application.Current.MainWindow;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 回复消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Send_Click(object sender, RoutedEventArgs e)
        {
            if (MessageTitle.Text == "" || MessageContent.Text == "")
            {
                CustomMessageBox.Show("数据不能为空！");
            }
            else
            {
                // Control values are copied into fields here because MessageReply runs off the UI
                // thread and does not read the text boxes.
                this.title = MessageTitle.Text;
                this.content = MessageContent.Text;
                if (request.FromUser == "Admin")
                {
                    this.FromUser = "admin";
                }
                else
                {
                    this.FromUser = request.FromUser;
                }

                this.loading.Start();
                Action act = MessageReply;
                // BeginInvoke runs MessageReply on a thread-pool thread. The callback also runs
                // there, so result handling is marshalled back through Dispatcher.Invoke before it
                // touches the window.
                act.BeginInvoke(new AsyncCallback((ir) =>
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        this.loading.Stop();
                        if (ReplyResult)
                        {
                            CustomMessageBox.Show("发送成功");
                            // The window closes with DialogResult false even after a successful
                            // send.
                            this.DialogResult = false;
                            this.Close();
                        }
                        else
                        {
                            CustomMessageBox.Show("发送失败");
                        }
                    }
                            ));
                }), null);
            }
        }
        /// <summary>
        /// 回复消息
        /// </summary>
        public void MessageReply()
        {
            lock (this)
            {
                try
                {
                    // Title and content pass through JsonConvert.ToString, which yields quoted,
                    // escaped JSON string literals. The other values are inserted between literal
                    // quotes as they stand.
                    string result = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.POST_Reply_Message, "{\"toUser\":\"" + FromUser + "\",\"msgTitle\":" + JsonConvert.ToString(title) + ",\"msgContent\":" + JsonConvert.ToString(content) + ",\"fromUser\":\"" + request.toUser + "\",\"msgType\":\"02\",\"readFlag\":\"02\"}");
                    // Success only means the POST did not throw; the response text is not
                    // examined.
                    this.ReplyResult = true;
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex, CONSTANT.PLATFORMURL + CONSTANT.POST_Reply_Message);
                    this.ReplyResult = false;
                }
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
