namespace CaldeRia.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// CustomMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// 初始化时显示确认按钮
        /// </summary>
        public CustomMessageBox()
        {
            InitializeComponent();

            // Only this constructor makes the window topmost; the button-type constructor leaves
            // Topmost at its default.
            this.Topmost = true;
            this.btnConfirmation.Visibility = Visibility.Visible;  
        }

        /// <summary>
        /// 构造函数时根据类型显示按钮
        /// </summary>
        /// <param name="type"></param>
        public CustomMessageBox(MessageBoxButton type)
        {
            InitializeComponent();

            // 根据传递的按钮类型显示按钮
            switch (type)
            {
                case MessageBoxButton.OK:
                    this.btnConfirmation.Visibility = Visibility.Visible;  
                    break;
                case MessageBoxButton.OKCancel:
                    this.btnConfirmation.Visibility = Visibility.Visible;  
                    this.btnCancel.Visibility = Visibility.Visible;  
                    break;
                case MessageBoxButton.YesNo:
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnNo.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNoCancel:
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnNo.Visibility = Visibility.Visible;
                    this.btnCancel.Visibility = Visibility.Visible;
                    break;
                // Reached only for a value outside the enum, which leaves every button collapsed.
                default:
                    break;
            }           
        } 

        /// <summary>
        /// Static, so every dialog shares one value. The three-argument Show clears it to Cancel,
        /// the button handlers write it, and Show reads it after the dialog closes.
        /// </summary>
        public static MessageBoxResult messageBoxResult { get; set; }

        /// <summary>
        /// 显示对话框
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="msg">显示信息</param>
        public static bool? Show(string title, string msg)
        {
            try
            {
                return new CustomMessageBox {  Title=title, Message = msg }.ShowDialog();
            }
            catch 
            {
                // Null comes only from a failure to show. A dialog that closes returns true or
                // false, because WPF turns an unset DialogResult into false.
                return null;
            }      
        }


        /// <summary>
        /// 显示对话框   默认提示都是：提示信息
        /// </summary>
        /// <param name="msg">消息内容</param>
        public static bool? Show(string msg)
        {
            // There is no catch here, unlike Show(title, msg), so a failure to show propagates to
            // the caller.
            return new CustomMessageBox { Title = CaldeRia.Utility.LangHelper.GetLiteral("Content.CustomMessageBox.L1"), Message = msg }.ShowDialog();
        }


        /// <summary>
        /// 显示对话框
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="msg">消息内容</param>
        /// <param name="type">按钮类型</param>
        public static MessageBoxResult Show(string msg, string title, MessageBoxButton type)
        {
            // Message comes first here, the reverse of Show(title, msg). ShowDialog blocks until
            // the window closes, so the static value read next holds the button that closed it,
            // or Cancel when no button did.
            messageBoxResult = MessageBoxResult.Cancel;
            new CustomMessageBox(type) { Title = title, Message = msg }.ShowDialog();
            return messageBoxResult;
        } 


        /// <summary>
        /// 消息标题
        /// </summary>
        public new string Title
        {
            // This hides Window.Title rather than overriding it. The text goes to lblTitle, the
            // window caption stays unset, and code holding the dialog as a Window reaches
            // Window.Title instead.
            get
            {
                return this.lblTitle.Text;
            }
            set
            {
                lblTitle.Text = value;
            }
        }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message
        {
            get
            {
                return this.lblMsg.Text;
            }
            set
            {
                this.lblMsg.Text = value;
            }
        }

        #region 事件
        /// <summary>
        /// 单按钮提示确定按钮事件
        /// </summary>
        private void btnConfirmation_Click(object sender, RoutedEventArgs e)
        {
            CustomMessageBox.messageBoxResult = MessageBoxResult.OK;
            // Every button sets true, so the bool? result cannot tell the buttons apart;
            // messageBoxResult carries the choice.
            this.DialogResult = true;
            this.Close();
        }


        /// <summary>
        /// 双按钮提示信息事件  no
        /// </summary>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            CustomMessageBox.messageBoxResult = MessageBoxResult.No;
            this.DialogResult = true;
            this.Close();
        }


        /// <summary>
        /// 双按钮提示信息事件  yes
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            CustomMessageBox.messageBoxResult = MessageBoxResult.Yes;
            this.DialogResult = true;
            this.Close();
        }


        /// <summary>
        /// 双按钮提示信息事件  取消
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CustomMessageBox.messageBoxResult = MessageBoxResult.Cancel;
            this.DialogResult = true;
            this.Close();
        }


        #endregion
    }
}
