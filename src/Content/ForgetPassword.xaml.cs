/*
 * Window whose two buttons each simply close it.
 */
using System.Windows;
using System.Windows.Controls;

namespace CaldeRia.Content
{
    /// <summary>
    /// ForgetPassword.xaml 的交互逻辑
    /// </summary>
    public partial class ForgetPassword : Window
    {
        public ForgetPassword()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        /// <summary>
        /// Same action as btnClose_Click, for the second close control.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
    }
}
