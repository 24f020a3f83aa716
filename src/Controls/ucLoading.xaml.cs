/*
 * A loading overlay that Start shows and Stop collapses, so while hidden it takes no layout space.
 */
using System.Windows;
using System.Windows.Controls;

namespace CaldeRia.Controls
{
    /// <summary>
    /// 加载遮罩：Start 显示，Stop 隐藏，初始隐藏
    /// </summary>
    public partial class ucLoading : UserControl
    {
        public ucLoading()
        {
            InitializeComponent();
        }

        public void Start()
        {
            this.Visibility = Visibility.Visible;
        }

        public void Stop()
        {
            this.Visibility = Visibility.Collapsed;
        }
    }
}
