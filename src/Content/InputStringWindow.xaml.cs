/*
 * Modal prompt for one line of text, owned by the main window. A caller may preset InputString,
 * which the Loaded handler copies into the box, selects and focuses. After a true dialog result
 * the caller reads the trimmed text back from InputString.
 */
using CaldeRia.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldeRia.Content
{
    /// <summary>
    /// InputStringWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InputStringWindow : Window
    {
        public string InputString;
        public InputStringWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            InputString = tbContent.Text.Trim();
            // Whitespace-only input trims to empty, so the dialog stays open and shows a warning
            // instead.
            if (InputString.Length > 0)
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                Controls.CustomMessageBox.Show("输入的字符串长度不能为空！");
            }
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            tbContent.Text = this.InputString;
            tbContent.SelectAll();
            FocusManager.SetFocusedElement(this, tbContent);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
