/*
 * Shows a web page in a dialog: the two-argument constructor points the browser control at the
 * address, sets the heading and makes the main window its owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CaldeRia.Content
{
    /// <summary>
    /// WebWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WebWindow
    {
        public WebWindow()
        {
            InitializeComponent();
        }

        public WebWindow(string title, string url)
        {
            InitializeComponent();

            // A malformed or relative address makes new Uri throw here, before the title is set.
            this.wb.Navigate(new Uri(url));
            this.txttitle.Text = title;

            this.Owner = Application.Current.MainWindow;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
