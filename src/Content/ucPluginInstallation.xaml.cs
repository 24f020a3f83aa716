/*
 * Lets the user install and remove render-product plugins. The product combo is bound to a
 * dictionary that maps product names to lists of supported versions, and choosing a product
 * refills the version combo. Installing derives the product's setup folder from a chosen
 * executable and checks it against the selected version, existing installs and running processes.
 * It then uses reflection to create the plugin class named in configuration and calls PluginSetup.
 * CustomerInfo.InstalledPluginInfos is the shared list of installs. After each successful install
 * or delete it is updated, saved to a local file and rebound to the grid, with ProductSetupPath
 * acting as each entry's key.
 */
using CaldeRia.ClassLib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CaldeRia.Controls;
using CaldeRia.Utility;

namespace CaldeRia.Content
{
    /// <summary>
    /// ucPluginInstallation.xaml 的交互逻辑
    /// </summary>
    public partial class ucPluginInstallation : UserControl
    {
        public ucPluginInstallation()
        {
            InitializeComponent();

            //设置界面显示语言
            LangHelper.SwitchLang(CONSTANT.Lang);

            cboProduct.ItemsSource = CONSTANT.RENDERPRODUCTVERSIONDICT;
            cboProduct.DisplayMemberPath = "Key";
            cboProduct.SelectedValuePath = "Key";
            // Each product entry is a KeyValuePair whose Value is its list of version strings, and
            // the first version is preselected.
            cboProduct.SelectionChanged += (s, e) =>
            {
                if (e.AddedItems.Count > 0)
                {
                    cboVersion.ItemsSource = ((KeyValuePair<string, List<string>>)e.AddedItems[0]).Value;
                    cboVersion.SelectedIndex = 0;
                }
            };
            // Set after the handler is attached so that the version combo is filled for the
            // initial product.
            cboProduct.SelectedIndex = 0;

            DataGridBinding();
        }

        private void DataGridBinding()
        {
            // Resetting to null first makes the grid re-read the list even though the same
            // instance is assigned again.
            dg1.ItemsSource = null;
            dg1.ItemsSource = CustomerInfo.InstalledPluginInfos;
        }

        private void btnSetupPlugin_Click(object sender, RoutedEventArgs e)
        {
            var productExePath = txtProductSetupPath.Text.Trim();
            if (string.IsNullOrEmpty(productExePath))
            {
                CustomMessageBox.Show("请选择产品安装路径！");
                return;
            }

            string productSetupPath;
            try
            {
                // The setup path is the folder holding the executable, with a trailing backslash
                // added.
                productSetupPath = new FileInfo(productExePath).DirectoryName;

                if (!productSetupPath.EndsWith(@"\"))
                    productSetupPath += @"\";
                // For Maya, the executable is treated as one folder below the setup folder, so one
                // level is dropped: "D:\Apps\Maya2018\bin\" becomes "D:\Apps\Maya2018\".
                if (productSetupPath.Contains("Maya"))
                {
                    var trimmedPath = productSetupPath.Substring(0, productSetupPath.LastIndexOf(@"\"));
                    productSetupPath = trimmedPath.Substring(0, trimmedPath.LastIndexOf(@"\") + 1);
                }
            }
            catch
            {
                // Reached when FileInfo rejects the entered path string.
                CustomMessageBox.Show("请选择正确的产品安装路径！");
                return;
            }
            // Matching is by substring: the setup path must contain the chosen version text, such
            // as "2018".
            if (!productSetupPath.Contains(cboVersion.SelectedValue.ToString()))
            {
                CustomMessageBox.Show("产品安装路径与产品版本号不匹配");
            }
            else if (productSetupPath.Contains("3ds Max Design"))
            {//这个直接不支持了
                CustomMessageBox.Show("该产品不支持3ds max design！");
            }
            else if (CustomerInfo.InstalledPluginInfos.FirstOrDefault(i => i.ProductSetupPath == productSetupPath) != null)
            {
                // An install counts as a duplicate when a recorded entry has the same setup path,
                // whatever its product.
                CustomMessageBox.Show("该产品已经安装过插件！");
            }
            else
            {
                //取得对应插件类的类型描述
                var pluginClsType = CONSTANT.PLUGINCLSTYPEDICT[cboProduct.SelectedValue.ToString()];

                //创建插件类并安装
                var plugin = Activator.CreateInstance(Type.GetType(pluginClsType)) as IPlugin;
                // The type name comes from PLUGINCLSTYPEDICT, keyed by the selected product. If
                // the created object is not an IPlugin, nothing happens and no message is shown.
                if (plugin != null)
                {
                    //判断版本是否存在
                    if (CONSTANT.RENDERPRODUCTVERSIONDICT[plugin.GetProductName().ToUpper()].Exists(v => productSetupPath.IndexOf(v) != -1))
                    {
                        //判断指定产品是否正在运行
                        var processName = CONSTANT.PROCESSNAMES[cboProduct.SelectedValue.ToString().ToUpper()];
                        // The version check above looks up the plugin's own product name in upper
                        // case. The process lookup uses the selected product key in upper case as
                        // its key into PROCESSNAMES.
                        var processes = Process.GetProcessesByName(processName);
                        if (processes.Length > 0)
                        {
                            // Choosing OK kills every matching process and waits for each to exit
                            // before installing; Cancel abandons the install.
                            if (MessageBoxResult.OK == CustomMessageBox.Show(string.Format("安装插件需要关闭{0},是否关闭？", plugin.GetProductName()), "插件更新提示", MessageBoxButton.OKCancel))
                            {
                                foreach (var process in processes)
                                {
                                    process.Kill();
                                    process.WaitForExit();
                                }
                            }
                            else
                            {
                                return;
                            }
                        }

                        //获取版本号信息
                        var productVersion = cboVersion.SelectedValue.ToString();

                        //判断版本号，在相应菜单栏安装插件(获取安装版本)
                        if (plugin.IsProductExist(productExePath, productVersion))
                        {
                            //设置插件属性
                            plugin.ProductSetupPath = productSetupPath;
                            // Path and version are set on the plugin before PluginSetup is called,
                            // and the saved record reads them back from the plugin.
                            plugin.ProductVersion = productVersion;

                            //安装插件
                            var isInstalled = plugin.PluginSetup();

                            //安装成功后，更新插件列表并回写配置文件安装信息
                            if (isInstalled)
                            {
                                // The record keeps ClsType so the plugin can be recreated for
                                // deletion. A false result from PluginSetup skips this step and
                                // shows no message.
                                CustomerInfo.InstalledPluginInfos.Add(new InstalledPluginInfo()
                                {
                                    Name = plugin.GetProductName(),
                                    ClsType = plugin.GetClsType(),
                                    InstalledTime = DateTime.Now,
                                    ProductSetupPath = plugin.ProductSetupPath,
                                    ProductVersion = plugin.ProductVersion,
                                    PluginVersion = plugin.GetPluginVersion(plugin.ProductVersion)
                                });

                                //本次安装成功，回写本地文件配置 
                                LocalInfo<List<InstalledPluginInfo>>.Save(CustomerInfo.InstalledPluginInfos, CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);

                                CustomMessageBox.Show(plugin.GetProductName() + "插件已成功安装,重启" + plugin.GetProductName() + "，可在菜单栏查看安装的插件");

                                //绑定插件列表数据
                                DataGridBinding();
                            }
                        }
                        else
                        {
                            // Reached when the plugin rejects the executable path for the chosen
                            // version.
                            CustomMessageBox.Show(string.Format("请选择正确的{0}产品执行文件路径", plugin.GetProductName()));
                        }
                    }
                    else
                    {
                        // Lists the supported versions with the product name before each one; for
                        // "Maya" with versions 2017 and 2018, the text reads "Maya2017,Maya2018".
                        CustomMessageBox.Show("由于您的" + plugin.GetProductName() + "版本过低，我们目前支持版本有：" + plugin.GetProductName() + string.Join("," + plugin.GetProductName(), CONSTANT.RENDERPRODUCTVERSIONDICT[plugin.GetProductName().ToUpper()].ToArray()) + "。");
                    }
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only Yes proceeds; No and Cancel both leave the plugin installed.
            if (MessageBoxResult.Yes == CustomMessageBox.Show("确定删除该插件吗？", "删除确认", MessageBoxButton.YesNoCancel))
            {
                if (sender != null)
                {
                    // Each row's delete button carries its entry's ProductSetupPath in Tag, which
                    // serves as the key to find the record.
                    var productSetupPath = (sender as Button).Tag.ToString();
                    var installedPlugin = CustomerInfo.InstalledPluginInfos.FirstOrDefault(p => p.ProductSetupPath == productSetupPath);
                    if (installedPlugin != null)
                    {
                        //通过反射创建插件实例
                        var plugin = Activator.CreateInstance(Type.GetType(installedPlugin.ClsType)) as IPlugin;
                        // The plugin is rebuilt from the stored class type name and given the
                        // recorded path and version before PluginDelete is called.
                        plugin.ProductSetupPath = installedPlugin.ProductSetupPath;
                        plugin.ProductVersion = installedPlugin.ProductVersion;

                        plugin.PluginDelete();

                        //更新存储列表
                        if (installedPlugin != null) CustomerInfo.InstalledPluginInfos.Remove(installedPlugin);
                        // The list is saved after removal so the local file matches what the grid
                        // shows.
                        LocalInfo<List<InstalledPluginInfo>>.Save(CustomerInfo.InstalledPluginInfos, CONSTANT.INSTALLEDPLUGININFO_GLOBALFILENAME);

                        CustomMessageBox.Show("已删除该插件！");

                        //绑定插件列表数据
                        DataGridBinding();
                    }
                }
            }
        }

        private void btnOperationGuide_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = (MainWindow)Window.GetWindow(this);
            // Shows the main window's guide overlay for this page. The hosting window must be a
            // MainWindow, or the cast throws.
            mainWindow.operationGuide.OperationGuidePageName = "ucPluginInstallation";
            mainWindow.operationGuide.PageName = CONSTANT.OPERATIONGUIDEPAGENAME;
            mainWindow.operationGuide.Visibility = Visibility.Visible;
        }

        private void operationGuide_OperationGuideOnClick(object sender, EventArgs e)
        {
            // Passing nulls works because btnBrowse_Click does not use its arguments.
            this.btnBrowse_Click(null, null);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "*.exe|*.exe";
            // ShowDialog returns bool?, so comparing it with true treats a null result like
            // cancel.
            if (true == openFileDialog.ShowDialog())
            {
                this.txtProductSetupPath.Text = openFileDialog.FileName;
            }
        }
    }
}
