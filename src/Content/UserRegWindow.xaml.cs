/*
 * Code-behind for a window whose constructor only loads the layout and controls declared in its
 * XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Orientation = System.Windows.Controls.Orientation;

namespace CaldeRia.Content
{
    /// <summary>
    ///  UserRegWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserRegWindow
    {
        public UserRegWindow()
        {
            InitializeComponent();
        }
    }
}
