/*
 * Shows preview images one at a time, picked from a thumbnail list bound to a dictionary of file
 * name to URL. Show(urls) binds the dictionary and selects the first entry; the resulting
 * SelectionChanged hides the view, starts the loading indicator and runs Show() on a thread-pool
 * thread. Show() reads the selection through the dispatcher, checks the URL with a blocking web
 * request, then shows either the image or the no-image text, after which the callback stops the
 * indicator. Clicking the border hides the control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CaldeRia.Utility;
using System.Net;

namespace CaldeRia.Controls
{
    /// <summary>
    /// ucShowImage.xaml 的交互逻辑
    /// </summary>
    public partial class ucShowImage : UserControl
    {
        private Dictionary<string,string> urlList;
        public Dictionary<string, string> UrlList
        {
            get { return urlList; }
            set { urlList = value; }
        }
        public ucShowImage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 展示预览图片
        /// </summary>
        /// <param name="urls">图片列表路径</param>
        /// <param name="key">阶段key默认为All（显示该作业全部阶段）</param>
        public void Show(Dictionary<string, string> urls,string key="")
        {
            if (urls != null)
            {
                // Each entry is a KeyValuePair whose key is shown as the file name and whose value
                // is the image URL; setting index 0 afterwards selects the first entry, and its
                // SelectionChanged starts loading it.
                UrlList = urls;
                this.Visibility = Visibility.Visible;
                this.lbThumbImage.ItemsSource = UrlList;
                lbThumbImage.SelectedIndex = 0;
            }
            else
            {
                // A null dictionary leaves the control's visibility and current list as they were
                // and only shows a message.
                CustomMessageBox.Show("该作业没有预览图片！");
                return;
            }
        }

        /// <summary>
        /// Runs off the UI thread, so every read or write of controls goes through
        /// Dispatcher.Invoke, which blocks until the UI thread has run the delegate.
        /// </summary>
        public void Show()
        {
            string url = string.Empty;
            object selectedItem = null;
            // Invoke is synchronous, so selectedItem is already set when it is tested below.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { selectedItem=lbThumbImage.SelectedItem; }));
            if (selectedItem!=null)
            {
                // The unboxing cast holds because ItemsSource is a Dictionary<string, string>,
                // whose items are KeyValuePair<string, string>.
                var  entry = (KeyValuePair<string, string>)selectedItem;
                url = entry.Value;
                //判断图片是否存在，如果存在则加载图片到当前浏览区
                // An address that is not a whole URL shows the no-image text.
                if (url != "" && Uri.IsWellFormedUriString(url, UriKind.Absolute) && ImageExists(url))
                {
                    var imageUri = new System.Uri(url);

                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        this.imgShow.Source = new System.Windows.Media.Imaging.BitmapImage(imageUri);
                        this.imgShow.Visibility = System.Windows.Visibility.Visible;
                        this.tbNoImage.Visibility = System.Windows.Visibility.Hidden;
                        this.tbFileName.Visibility = System.Windows.Visibility.Visible;
                        this.tbFileName.Text = entry.Key;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        this.imgShow.Visibility = System.Windows.Visibility.Hidden;
                        this.tbNoImage.Visibility = System.Windows.Visibility.Visible;
                        this.tbFileName.Visibility = System.Windows.Visibility.Hidden;
                    }));
                }
            }
        }

        /// <summary>
        /// 判断URL文件是否存在
        /// </summary>
        /// <param name="URL">需验证的URL</param>
        /// <returns></returns>
        public static bool ImageExists(string URL)
        {
            // Waits up to 60000 ms, that is 60 seconds, for a response; getting one without an
            // exception counts as the image existing, and since this runs inside Show() it holds
            // the background thread rather than the UI.
            WebRequest request = WebRequest.Create(new Uri(URL));
            request.Timeout = 60000;
            WebResponse response = null;
            try
            {
                response = request.GetResponse();
                response.Close();
                return true;
            }
            catch(Exception ex)
            {
                // Only an exception whose message equals this exact text still returns true; every
                // other failure, such as an error status thrown by GetResponse, returns false.
                if (ex.Message == "操作超时")
                { return true; }
                return false;
            }
            finally
            {
                request = null;
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// 关闭预览页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 加载预览图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbThumbImage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection starts no load and leaves the current view as it is.
            if(lbThumbImage.SelectedItem!=null)
            {
                //启动加载状态提示
                imgShow.Visibility = System.Windows.Visibility.Hidden;
                tbNoImage.Visibility = System.Windows.Visibility.Hidden;
                tbFileName.Visibility = System.Windows.Visibility.Hidden;
                // Every view is hidden before loading so no earlier image stays up while the new
                // URL is checked.
                loading.Start();
                //在后台线程加载对应的预览图片
                new Action(Show).BeginInvoke(r =>
                    {
                        // Runs in the completion callback after Show has finished, so the
                        // indicator stops only once the image or the no-image text is in place.
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                         {
                             loading.Stop();
                         }));//关闭加载状态提示
                    }, null);
            }
        }
    }
}
