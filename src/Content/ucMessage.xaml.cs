/*
 * Shows the signed-in user's inbox in a paged grid and sends read, delete and clear requests for
 * its messages to the platform's REST endpoints. Network work runs on thread-pool threads started
 * with delegate BeginInvoke, and every UI change goes back through Dispatcher.Invoke. The filter
 * and paging fields are written on the UI thread by the search button and the pager, then read by
 * DataGridBinding when it builds its query. Click handlers serialize a request body into
 * readFlagstr before starting UpdateMessage, MarkRead, DeleteMessage or UpdateAllMessage. Each of
 * those holds lock(this), posts the body and then queues DataGridBinding, which waits for the same
 * lock, so the reload starts only after the post has finished. Fetched lists are saved to
 * UserLocalInfo, and the controls bind to what its Load returns.
 */
using CaldeRia.ClassLib;
using CaldeRia.Controls;
using CaldeRia.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace CaldeRia.Content
{
    /// <summary>
    /// ucMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ucMessage : UserControl
    {
        /// <summary>
        /// Paging state sent with each query. recordstartindex and recordendindex give a zero-based
        /// row range and pageIndex is the zero-based page, while dataPager1 counts pages from 1.
        /// The defaults select rows 0 to 10, the first page.
        /// </summary>
        private int recordstartindex = 0, recordendindex = 10, pageIndex = 0, pageSize = 10;
        private string taskNameLike = string.Empty; 
        /// <summary>
        /// Date-range bounds set by btnSearch_Click. An empty string is put into the query as an
        /// empty parameter value.
        /// </summary>
        private string startTimeFrom = string.Empty;
        private string startTimeTo = string.Empty;
        private string currStatus = string.Empty;
        /// <summary>
        /// readFlag and msgType hold the SelectedValue (codeValue) of the two combos. The entry
        /// prepended to each list has an empty codeValue, so choosing it sends an empty filter.
        /// </summary>
        private string readFlag = string.Empty;
        private string msgType = string.Empty;
        /// <summary>
        /// Total row count text from the last parsed response. An empty value makes the pager total
        /// 0.
        /// </summary>
        private string TotalRow = string.Empty;
        /// <summary>
        /// JSON request body handed from a click handler to the worker it starts. It carries read,
        /// delete and clear bodies alike, so it must be assigned before the worker is queued.
        /// </summary>
        private string readFlagstr = string.Empty;

        public ucMessage()
        {
            InitializeComponent();
            LangHelper.SwitchLang(CONSTANT.Lang);
            // PageInit starts both combo loads. The first grid load then runs on a pool thread, so
            // the constructor returns without waiting on the network.
            PageInit();
            
            new System.Action(DataGridBinding).BeginInvoke(null, null);
        }
        #region Binging
        private void PageInit()
        {
            // The pager's page size of 10 matches the pageSize and recordendindex defaults used by
            // the first query.
            dataPager1.PageSize = 10;
            dataPager1.PageIndex = 1;
            dataPager1.PageChanged += new PageChangedRouteEventHandler(dataPager1_PageChanged);

            // The two combo loads run in parallel, and each marshals its own UI update back to the
            // dispatcher.
            new System.Action(this.cbTypeBinding).BeginInvoke(null, null);
            new System.Action(this.cbIsReadBinding).BeginInvoke(null, null);
        }

        /// <summary>
        /// Fetches the message types, prepends an entry with an empty codeValue, stores the list
        /// and binds cbType to it on the UI thread. Failures are only logged, which leaves the
        /// combo unbound.
        /// </summary>
        public void cbTypeBinding()
        {
            try
            {
                string reply = RestfulHelper.GetData(CONSTANT.PLATFORMURL + CONSTANT.MSG_TYPE, "", 0, 0);
                List<Message> options = JsonConvert.DeserializeObject<List<Message>>(reply);
                // This entry goes at index 0 so the combo can start on a "no type filter" choice
                // whose codeValue is empty.
                Message listitem = new Message { codeDisplay = LangHelper.GetLiteral("Content.ucMessage.L5"), codeValue = "" };

                if (options != null)
                {
                    options.Insert(0, listitem);
                }
                // The list is saved only when a user is signed in. The combo is then bound to
                // whatever Load returns, not to options directly.
                if (CustomerInfo.UserInfo != null)
                    UserLocalInfo<List<Message>>.Save(options, CONSTANT.MSG_TYPES);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    this.cbType.ItemsSource = UserLocalInfo<List<Message>>.Load(CONSTANT.MSG_TYPES);
                    cbType.SelectedValuePath = "codeValue";
                    cbType.DisplayMemberPath = "codeDisplay";
                    if (UserLocalInfo<List<Message>>.Load(CONSTANT.MSG_TYPES) != null)
                    {
                        // Setting Text to the first entry's display text selects the prepended
                        // entry, so the type filter starts empty.
                        this.cbType.Text = UserLocalInfo<List<Message>>.Load(CONSTANT.MSG_TYPES)[0].codeDisplay;
                    }
                }));
            }
            catch (Exception e)
            {
               LogHelper.WriteLog(e, CONSTANT.PLATFORMURL + CONSTANT.MSG_TYPE);
            }
        }

        /// <summary>
        /// Same pattern as cbTypeBinding, applied to the read-flag list, which is stored under
        /// READ_FLAGS and bound to cbIsRead.
        /// </summary>
        public void cbIsReadBinding()
        {
            try
            {
                string reply = RestfulHelper.GetData(CONSTANT.PLATFORMURL + CONSTANT.READ_FLAG, "", 0, 0);
                List<Message> options = JsonConvert.DeserializeObject<List<Message>>(reply);
                Message listitem = new Message { codeDisplay = LangHelper.GetLiteral("Content.ucMessage.L5"), codeValue = "" };

                if (options != null)
                {
                    options.Insert(0, listitem);
                }
                if (CustomerInfo.UserInfo != null)
                    UserLocalInfo<List<Message>>.Save(options, CONSTANT.READ_FLAGS);
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    this.cbIsRead.ItemsSource = UserLocalInfo<List<Message>>.Load(CONSTANT.READ_FLAGS);
                    cbIsRead.SelectedValuePath = "codeValue";
                    cbIsRead.DisplayMemberPath = "codeDisplay";
                    if (UserLocalInfo<List<Message>>.Load(CONSTANT.READ_FLAGS) != null)
                    {
                        this.cbIsRead.Text = UserLocalInfo<List<Message>>.Load(CONSTANT.READ_FLAGS)[0].codeDisplay;
                    }
                }));
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e, CONSTANT.PLATFORMURL + CONSTANT.MSG_TYPE);
            }
        }
        /// <summary>
        /// Fetches the task statuses, removes a fixed set of status codes, and prepends a "全部"
        /// entry with an empty codeValue. It then sets cbType's value and display paths.
        /// </summary>
        public void CurrStatusLableBinding()
        {
            try
            {
                string currStatusStr = RestfulHelper.GetData(CONSTANT.PLATFORMURL + CONSTANT.RA_GETTKSTATUS, "", 0, 0);

                List<task_status> currStatusInfo = JsonConvert.DeserializeObject<List<task_status>>(currStatusStr);
                // Every status whose codeValue matches one of the listed codes is dropped. Any
                // other code is kept.
                currStatusInfo = currStatusInfo.Where(p => !p.codeValue.Equals("0") && !p.codeValue.Equals("12") && !p.codeValue.Equals("21")
                                           && !p.codeValue.Equals("22") && !p.codeValue.Equals("31") && !p.codeValue.Equals("32")
                                           && !p.codeValue.Equals("41") && !p.codeValue.Equals("42") && !p.codeValue.Equals("52")
                                           && !p.codeValue.Equals("1") && !p.codeValue.Equals("2") && !p.codeValue.Equals("2")
                                           && !p.codeValue.Equals("61") && !p.codeValue.Equals("62")).ToList();
                task_status listitem = new task_status { codeDisplay = "全部", codeValue = "" };

                if (currStatusInfo != null)
                {
                    currStatusInfo.Insert(0, listitem);
                }

                cbType.SelectedValuePath = "codeValue";
                cbType.DisplayMemberPath = "codeDisplay";
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e, CONSTANT.PLATFORMURL + CONSTANT.RA_MTGETSTATUS);
            }
        }
        #endregion Binging

        /// <summary>
        /// CurrentPageIndex is 1-based. For page 3 with PageSize 10, rows 20 to 30 are requested
        /// and pageIndex becomes PageIndex - 1 = 2. The reload runs on a pool thread.
        /// </summary>
        private void dataPager1_PageChanged(object sender, PageChangedEventArgs e)
        {
            recordstartindex = ((e.CurrentPageIndex - 1) * (dataPager1.PageSize));
            recordendindex = (e.CurrentPageIndex * dataPager1.PageSize);
            pageIndex = dataPager1.PageIndex-1;
            pageSize = 10;
            new System.Action(this.DataGridBinding).BeginInvoke(null, null);
        }

        /// <summary>
        /// Wraps DataGridBinding with a status message and loading spinner. The completion callback
        /// runs on the pool thread once DataGridBinding returns, which is why it marshals back to
        /// stop the spinner.
        /// </summary>
        private void LoadDataGridAsync()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() => 
            {
                CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L16");
                loading.Start();
            }));
            new System.Action(this.DataGridBinding).BeginInvoke(delegate(IAsyncResult ir)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() => 
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L15");
                    loading.Stop();
                }));
            }, null);
        }

        /// <summary>
        /// 取基本源数据
        /// </summary>
        private void DataGridBinding()
        {
            // lock(this) serializes this method with the update and delete workers. A reload
            // queued by one of them waits here until that worker has released the lock.
            lock (this) 
            {
                
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L16");
                    loading.Start();
                }));
                // The query is built from the current paging and filter fields plus the signed-in
                // account. inboxInUse=1 requests only messages still in use, so messages that
                // DeleteMessage or UpdateAllMessage set to inboxInUse "0" leave the list.
                string param = "pagenum=" + pageIndex + "&pagesize=" + pageSize + "&recordstartindex=" + recordstartindex + "&recordendindex=" + recordendindex + "&sendDateStart=" + startTimeFrom + "&sendDateEnd=" + startTimeTo + "&toUser=" + CustomerInfo.UserInfo.AccountName + "&msgType=" + (msgType) + "&filterscount=0&groupscount=0&inboxInUse=1&readFlag=" + (readFlag);
                try
                {
                    string data = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.GET_USER_MESSAGE, param, 0, 0);
                    JObject obj = JsonConvert.DeserializeObject<JObject>(data);
                    if (obj != null)
                    {
                        // Leading and trailing double quotes are trimmed from TotalRows and Rows
                        // before use. Rows is then parsed again as a list of MessageInfo.
                        string TotalRows = (obj["TotalRows"]).ToString().Trim('\"');
                        string rows = (obj["Rows"]).ToString().Trim('\"');
                        List<MessageInfo> messageLst = JsonConvert.DeserializeObject<List<MessageInfo>>(rows);
                        // TotalRow and the stored list are updated together on the UI thread. If
                        // the response was null, both keep their earlier values.
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                            {
                                this.TotalRow = TotalRows;
                                if (CustomerInfo.UserInfo != null)
                                    UserLocalInfo<List<MessageInfo>>.Save(messageLst, CONSTANT.ucMessage);
                            }));
                    }
                
                }
                catch (Exception e)
                {
                    // On failure the status is cleared and the spinner stopped, and the method
                    // returns before the grid or pager is touched, so the previous page stays on
                    // screen.
                    LogHelper.WriteLog(e, CONSTANT.PLATFORMURL + CONSTANT.GET_USER_MESSAGE + "出错，参数：" + param);
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        CustomerInfo.StatusInfo.StatusMessage = string.Empty;
                        loading.Stop();
                    }));
                    return;
                }
                 this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                    {
                        // Clearing ItemsSource first makes the grid rebind to the list just
                        // loaded.
                        this.dg1.ItemsSource = null;
                        this.dg1.ItemsSource = UserLocalInfo<List<MessageInfo>>.Load(CONSTANT.ucMessage);
                        if (this.TotalRow.Equals(string.Empty))
                        {
                            dataPager1.TotalCount = 0;
                        }
                        else
                        {
                            // A numeric TotalRows such as "23" sets the pager total to 23.
                            dataPager1.TotalCount = int.Parse(this.TotalRow);
                        }
                        CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L15");
                        loading.Stop();
                    }));
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (createdDt.SelectedDate != null)
            {
                // The start bound is the full DateTime text of the chosen date. The end bound
                // below is its short date plus 23:59:59, so messages from anywhere in the end day
                // fall inside the range.
                startTimeFrom = createdDt.SelectedDate.ToString();
            }
            else 
            {
                startTimeFrom = "";
            }

            if (endFrom.SelectedDate!=null)
            {
                startTimeTo = endFrom.SelectedDate.Value.ToShortDateString() + " 23:59:59";
            }
            else 
            {
                startTimeTo = "";
            }
            if (createdDt.SelectedDate != null && endFrom.SelectedDate != null)
            {
                // When both dates are set and the start is later than the end, a message box warns
                // the user.
                if (Convert.ToDateTime(startTimeFrom) > Convert.ToDateTime(startTimeTo))
                {
                    CustomMessageBox.Show(LangHelper.GetLiteral("Content.ucMessage.L17"));
                }
            }
            // A combo with no selection leaves its earlier filter value unchanged.
            if (cbType.SelectedValue != null)
            {
                msgType = cbType.SelectedValue.ToString();
            }
            if (cbIsRead.SelectedValue != null)
            {
                readFlag = cbIsRead.SelectedValue.ToString();
            }
            // A new search always queries from the first page, rows 0 to 10.
            pageIndex = 0;
            recordstartindex = 0;
            recordendindex = 10;
            new System.Action(this.DataGridBinding).BeginInvoke(null, null);
        }
        /// <summary>
        /// Deletes the request whose id is the button's CommandParameter, after the user confirms
        /// with OK. It then reloads the grid. Any exception is logged and reported with a message
        /// box.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button btnSender = sender as Button;
            string id = btnSender.CommandParameter.ToString();
            try
            {

                if (System.Windows.MessageBoxResult.OK == CustomMessageBox.Show(LangHelper.GetLiteral("Content.ucMessage.L18"), LangHelper.GetLiteral("Content.ucMessage.L19"), System.Windows.MessageBoxButton.OKCancel))
                {
                    // The id is concatenated without quotes, so the body carries it as a bare JSON
                    // value such as {"requestSid":42}.
                    string info = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_DELETEREQUEST, "{\"requestSid\":" + btnSender.CommandParameter.ToString() + "}", 0, 0);
                    new System.Action(this.DataGridBinding).BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "访问接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_DELETEREQUEST + "出错，参数：requestSid=" + btnSender.CommandParameter.ToString());
                CustomMessageBox.Show(LangHelper.GetLiteral("Content.ucMessage.L20"));
            }
        }
        /// <summary>
        /// Marks the clicked row's message as read with a one-item list. The row is the button's
        /// own data item, whether or not it is selected.
        /// </summary>
        private void btnMarkRead_Click(object sender, RoutedEventArgs e)
        {
            List<AllMarkReadMessage> AllMarkReadMessageList = new List<AllMarkReadMessage>();
            AllMarkReadMessage AllMarkReadMessageInfo = new AllMarkReadMessage(); 
            MessageInfo messageInfo = (MessageInfo)((FrameworkElement)sender).DataContext;
            // Both branches give "01". The read flag posted for this message is therefore always
            // "01".
            if (messageInfo.readFlag != "01")
            {
                AllMarkReadMessageInfo.readFlag = "01";
            }
            else
            {
                AllMarkReadMessageInfo.readFlag = messageInfo.readFlag;
            }
            AllMarkReadMessageInfo.toUser = CustomerInfo.UserInfo.AccountName;
            AllMarkReadMessageInfo.msgSid = messageInfo.MsgSid;
            AllMarkReadMessageList.Add(AllMarkReadMessageInfo);
            // The body is a one-element list for the per-message endpoint, which UpdateMessage
            // posts.
            readFlagstr = JsonConvert.SerializeObject(AllMarkReadMessageList);
            new System.Action(this.UpdateMessage).BeginInvoke(null, null);
        
        }
        /// <summary>
        /// Opens the clicked row's message in a modal view dialog. ShowDialog blocks this handler
        /// until the dialog closes.
        /// </summary>
        private void btnLook_Click(object sender, RoutedEventArgs e)
        {
            MessageInfo messageInfo = (MessageInfo)((FrameworkElement)sender).DataContext;
            ucMessageLook messageLook = new ucMessageLook();
            messageLook.DataInit(messageInfo);
            messageLook.ShowDialog();

        }
        /// <summary>
        /// Opens a modal reply dialog for the clicked row's message.
        /// </summary>
        private void btnReply_Click(object sender, RoutedEventArgs e)
        {
            MessageInfo messageInfo = (MessageInfo)((FrameworkElement)sender).DataContext;
            ucMessageReply messageReply = new ucMessageReply();
            messageReply.DataInit(messageInfo);
            messageReply.ShowDialog();
        }
        /// <summary>
        /// Marks all of the account's messages as read. It sends one object with no msgSid, not a
        /// list, to the all-messages endpoint through MarkRead.
        /// </summary>
        private void btnAllMarkRead_Click(object sender, RoutedEventArgs e)
        {
            AllMarkReadMessage messageInfo = new AllMarkReadMessage();
            messageInfo.readFlag = "01";
            messageInfo.toUser = CustomerInfo.UserInfo.AccountName;
            readFlagstr = JsonConvert.SerializeObject(messageInfo);
            new System.Action(this.MarkRead).BeginInvoke(null, null);
        }
        /// <summary>
        /// Posts readFlagstr to the per-message update endpoint under lock(this), and shows
        /// progress while it runs. A failure is only logged: the L22 status is still shown and the
        /// grid is still reloaded.
        /// </summary>
        public void UpdateMessage()
        {
            lock (this)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L21");
                    loading.Start();
                }));
                string info = "";
                try
                {
                    info = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.POST_UPDATE_MESSAGE,readFlagstr, 0, 0);
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(e, CONSTANT.PLATFORMURL + CONSTANT.POST_UPDATE_MESSAGE+readFlagstr);
                }
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L22");
                    loading.Stop();
                }));
                // The reload is queued while the lock is still held, so it starts only after this
                // method exits.
                new System.Action(this.DataGridBinding).BeginInvoke(null, null);
            }
        }
        /// <summary>
        /// Same flow as UpdateMessage, but the body goes to the all-messages endpoint, which
        /// btnAllMarkRead_Click uses.
        /// </summary>
        public void MarkRead()
        {
            lock (this)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L21");
                    loading.Start();
                }));
                string info = "";
                try
                {
                    info = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.POST_UPDATE_ALL_MESSAGE, readFlagstr, 0, 0);
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(e, CONSTANT.PLATFORMURL + CONSTANT.POST_UPDATE_ALL_MESSAGE+readFlagstr);
                }
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L22");
                    loading.Stop();
                }));
                new System.Action(this.DataGridBinding).BeginInvoke(null, null);
            }
        }
        /// <summary>
        /// Builds one DeleteMessage for each selected row, with inboxInUse "0" and that row's
        /// msgSid, and posts the list through DeleteMessage. With no selection it only shows a
        /// message.
        /// </summary>
        private void btnDelete_Click_1(object sender, RoutedEventArgs e)
        {
            if (dg1.SelectedItem != null)
            {
                int selectedCount = this.dg1.SelectedItems.Count;
                List<DeleteMessage> AllDelMessageList = new List<DeleteMessage>();
                for (int i = 0; i < selectedCount; i++)
                {
                    DeleteMessage DelMessageInfo = new DeleteMessage();
                    // Every selected item is cast to MessageInfo, so the grid's rows must be
                    // MessageInfo objects.
                    MessageInfo messageInfo = (MessageInfo)this.dg1.SelectedItems[i];
                    DelMessageInfo.inboxInUse = "0";
                    DelMessageInfo.msgSid = messageInfo.MsgSid;
                    AllDelMessageList.Add(DelMessageInfo);
                }
                readFlagstr = JsonConvert.SerializeObject(AllDelMessageList);
                new System.Action(this.DeleteMessage).BeginInvoke(null, null);

            }
            else
            {
                CustomMessageBox.Show(LangHelper.GetLiteral("Content.ucMessage.L23"));
            }
        }
        /// <summary>
        /// Deletes by posting the inboxInUse "0" list to the same per-message endpoint that
        /// UpdateMessage uses. The reload's inboxInUse=1 filter then leaves those messages out.
        /// </summary>
        public void DeleteMessage()
        {
            lock (this)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L21");
                    loading.Start();
                }));
                string info = "";
                try
                {
                    info = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.POST_UPDATE_MESSAGE, readFlagstr, 0, 0);
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(e, CONSTANT.PLATFORMURL + CONSTANT.POST_UPDATE_MESSAGE + readFlagstr);
                }
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L22");
                    loading.Stop();
                }));
                new System.Action(this.DataGridBinding).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Clears the whole inbox by sending inboxInUse "0" for the account to the all-messages
        /// endpoint through UpdateAllMessage.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            AllMessageTemp messageInfo = new AllMessageTemp();
            messageInfo.inboxInUse = "0";
            messageInfo.toUser = CustomerInfo.UserInfo.AccountName;
            readFlagstr = JsonConvert.SerializeObject(messageInfo);
            new System.Action(this.UpdateAllMessage).BeginInvoke(null, null);
        }
        /// <summary>
        /// Same flow as MarkRead, holding lock(this) and reloading afterwards, used here for the
        /// clear-inbox body.
        /// </summary>
        public void UpdateAllMessage()
        {
            lock (this)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L21");
                    loading.Start();
                }));
                string info = "";
                try
                {
                    info = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.POST_UPDATE_ALL_MESSAGE, readFlagstr, 0, 0);
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(e, CONSTANT.PLATFORMURL + CONSTANT.POST_UPDATE_ALL_MESSAGE + readFlagstr);
                }
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucMessage.L22");
                    loading.Stop();
                }));
                new System.Action(this.DataGridBinding).BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// A double-click marks the selected message as read and then opens it in the view dialog.
        /// Nothing happens when no row is selected.
        /// </summary>
        private void dg1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.dg1.SelectedItem == null)
            {
                return;
            }
            List<AllMarkReadMessage> AllMarkReadMessageList = new List<AllMarkReadMessage>();
            AllMarkReadMessage AllMarkReadMessageInfo = new AllMarkReadMessage(); 
            MessageInfo messageInfo = (MessageInfo)this.dg1.SelectedItem;
            // As in btnMarkRead_Click, both branches set the posted read flag to "01".
            if (messageInfo.readFlag != "01")
            {
                AllMarkReadMessageInfo.readFlag = "01";
            }
            else
            {
                AllMarkReadMessageInfo.readFlag = messageInfo.readFlag;
            }
            AllMarkReadMessageInfo.toUser = CustomerInfo.UserInfo.AccountName;
            AllMarkReadMessageInfo.msgSid = messageInfo.MsgSid;
            AllMarkReadMessageList.Add(AllMarkReadMessageInfo);
            readFlagstr = JsonConvert.SerializeObject(AllMarkReadMessageList);
            new System.Action(this.UpdateMessage).BeginInvoke(null, null);

            ucMessageLook messageLook = new ucMessageLook();
            // This handler still holds the UI thread, so the queued worker's Dispatcher.Invoke
            // cannot reset ItemsSource yet. SelectedItem is therefore still the row that was
            // double-clicked.
            messageInfo = (MessageInfo)this.dg1.SelectedItem;
            messageLook.DataInit(messageInfo);
            messageLook.ShowDialog();
        }
    }
}
