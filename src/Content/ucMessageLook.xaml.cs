/*
 * Read-only dialog showing one MessageInfo's title, recipient, send time and body. It is owned by
 * the main window once DataInit runs. Both close buttons set DialogResult false and then close the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using CaldeRia.Utility;
namespace CaldeRia.Content
{
    /// <summary>
    /// ucMessageLook.xaml 的交互逻辑
    /// </summary>
    public partial class ucMessageLook : Window
    {
        public CaldeRia.ClassLib.MessageInfo request=new CaldeRia.ClassLib.MessageInfo();
        public ucMessageLook()
        {
            InitializeComponent();
            // Applies the language in CONSTANT.Lang when the window is constructed, before any
            // data is filled in.
            CaldeRia.Utility.LangHelper.SwitchLang(CaldeRia.Utility.CONSTANT.Lang);
        }
        public void DataInit(CaldeRia.ClassLib.MessageInfo req)
        {
            request = req;
            this.MeesageTitle.Text = request.MsgTitle;
            this.addressee.Text = request.toUser;
            // SendDate is shown in its default ToString format.
            this.SendTime.Text = request.SendDate.ToString();
            this.MessageContent.Text = request.MsgContent;
            this.Owner = Application.Current.MainWindow;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            base.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            base.Close();
        }
    }
}
