using System.Windows;
using System.Windows.Controls;
using CaldeRia.Utility;
using CaldeRia.ClassLib;
using System.Xml.Serialization;

namespace CaldeRia.Content
{
    /// <summary>
    /// ucTest.xaml 的交互逻辑
    /// </summary>
    public partial class ucTest : UserControl
    {
        public ucTest()
        {
            InitializeComponent();
            
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        { 
        
            // The new instance is replaced by the deserialized one on the next line.
            // Reads pluginpush.xml relative to the current working directory; the result is not
            // used.
            TaskDesc desc = Helper.XmlFileToObject<TaskDesc>("pluginpush.xml");

        }
        private void test() { 
        
        }
    }
}
