/*
 * Lets an account browse its server folders under "/working/<account>/" and upload, download,
 * rename, delete or send items to a media library. The tree (tvProperties) holds one root
 * ExplorerInfo whose child collections TreeViewDataLoad and ExplorerRefresh fill on background
 * threads, one level ahead, and merge in through the Dispatcher. The static customerExplorer is
 * the folder shown on the right in a list (lbFiles) and a grid (dgServerFile). RefreshRight
 * rebuilds from it those views, the back/next buttons, the toolbar and context menu, and transfer
 * markers. The static ceList and index hold a back/forward history, and the popup's confirm
 * buttons queue ClientTask entries in CustomerInfo.ClientTasks instead of transferring here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Collections.ObjectModel;
using CaldeRia.ClassLib;
using CaldeRia.Controls;
using CaldeRia.Utility;

namespace CaldeRia.Content
{
    public partial class ucManualTask : UserControl
    {
        /// <summary>
        /// Back/forward history of visited folders. It is static, so all instances of this control
        /// share it. The navigation handlers cut off the entries after index before they append, as
        /// a browser history does. index is the current position, and -1 means nothing has been
        /// visited yet.
        /// </summary>
        public static List<ExplorerInfo> ceList = new List<ExplorerInfo>();
        public static int index = -1;
        /// <summary>
        /// Folder whose children fill the right-hand list and grid. Upload, refresh, rename and
        /// delete act on it. It is static and starts as an empty ExplorerInfo. Tree selection,
        /// double-clicks, the root load and back/next replace it.
        /// </summary>
        public static ExplorerInfo customerExplorer = new ExplorerInfo();
        /// <summary>
        /// Parent of the item picked in the tree, set by tvProperties_Selected and cleared when the
        /// pick lies in the current folder. Rename builds the new path from its Location, and
        /// folder delete removes the child from it and makes it current.
        /// </summary>
        public static ExplorerInfo parentExplorer = null;
        /// <summary>
        /// Folder children of the root. The same collection object is given to the root
        /// ExplorerInfo in TreeViewDataInit, so the tree sees additions made here. The root load
        /// clears it and fills it again.
        /// </summary>
        public ObservableCollection<ExplorerInfo> directoryStructure = new ObservableCollection<ExplorerInfo>();
        /// <summary>
        /// File children of the root, shared with the root ExplorerInfo in the same way as
        /// directoryStructure.
        /// </summary>
        public ObservableCollection<ExplorerInfo> RootFolders = new ObservableCollection<ExplorerInfo>();

        /// <summary>
        /// Folders followed by files of customerExplorer, copied into a plain List by RefreshRight.
        /// A List raises no change events, so any change to the folder's collections needs another
        /// RefreshRight before the views show it.
        /// </summary>
        public List<ExplorerInfo> rightExplorer = new List<ExplorerInfo>();
        /// <summary>
        /// Lets only one background load run at a time. It is set on the UI thread before the
        /// worker starts and cleared in the worker's finally block. While it is true, load, refresh
        /// and the double-click and selection-changed handlers drop their request silently.
        /// </summary>
        public bool IsAsyncIng = false;
        /// <summary>
        /// Chooses what the popup's confirm buttons do. btnSaveResource_Click sets it to true and
        /// btnUpload_Click to false. With true, Button_Click_2 and Button_Click_4 target
        /// CONSTANT.UPLOADTOASSETFOLDERFLAG instead of the current folder and ask the library about
        /// name clashes.
        /// </summary>
        private bool IsSaveResource = false;
        public ucManualTask()
        {
            InitializeComponent();
            // The language switch runs after InitializeComponent, so the XAML elements it may
            // relabel already exist.
            LangHelper.SwitchLang(CONSTANT.Lang);
        }
        /// <summary>
        /// 数据初始化
        /// </summary>
        public void DataInit()
        {
            // Only the root node is built here. Its children are fetched later, when the root is
            // selected or expanded.
            TreeViewDataInit();
        }
        /// <summary>
        /// TreeView数据加载
        /// </summary>
        /// <param name="ei"></param>
        private void TreeViewDataLoad(ExplorerInfo ei)
        {
            // Fetches one level ahead. For the root it first replaces the root's children. Then,
            // for each folder child with nothing loaded, it fetches that child's children, so
            // nodes can show content before they are opened. Server calls run on a worker thread.
            // Changes to the bound collections go through the Dispatcher, because WPF needs
            // ObservableCollection changes bound to controls to happen on the UI thread.
            if (!this.IsAsyncIng)
            {
                this.IsAsyncIng = true;
                this.loading.Start();
                // IsBackground lets the process exit without waiting for a load that is still
                // running.
                new System.Threading.Thread(delegate()
                {
                    try
                    {
                        // Root case: the root's two collections are rebuilt from the server, and a
                        // fresh root entry is pushed onto the history.
                        if (ei.Type == EiType.RootFolder)
                        {
                            // The fetch runs on the worker thread. If it throws, control jumps to
                            // the outer catch and the tree is left unchanged.
                            List<ExplorerInfo> eiList = this.GetServerExplorer(ei.Location);
                            // Invoke waits until the UI update has finished, so the loop below
                            // sees the refilled collection. For the root built in
                            // TreeViewDataInit, ei.FolderChildren is directoryStructure itself.
                            this.Dispatcher.Invoke(new Action(delegate()
                            {
                                this.directoryStructure.Clear();
                                this.RootFolders.Clear();
                                // Each top-level entry becomes a Project. Folders go to
                                // directoryStructure and everything else goes to RootFolders.
                                eiList.ForEach(p =>
                                {
                                    p.FolderType = FolderType.Project;
                                    p.IsCanDownLoad = true;
                                    if (p.Type == EiType.Folder)
                                    {
                                        // pcnList maps a folder's Name to the name shown for it. A
                                        // folder with no entry shows its Name unchanged.
                                        if (CustomerInfo.pcnList.ContainsKey(p.Name))
                                            p.ShowName = CustomerInfo.pcnList[p.Name];
                                        else
                                            p.ShowName = p.Name;
                                        this.directoryStructure.Add(p);
                                    }
                                    else
                                        this.RootFolders.Add(p);
                                });
                                // A new object becomes the current folder instead of the tree's
                                // root node. It shares directoryStructure and RootFolders, so both
                                // objects list the same children.
                                ucManualTask.customerExplorer = new ExplorerInfo();
                                ucManualTask.customerExplorer.Location = "/working/" + CustomerInfo.UserInfo.AccountName + "/";
                                ucManualTask.customerExplorer.FolderChildren = this.directoryStructure;
                                ucManualTask.customerExplorer.FileChildren = this.RootFolders;
                                ucManualTask.customerExplorer.Name = LangHelper.GetLiteral("Content.ucManualTask.L1");
                                ucManualTask.customerExplorer.ShowName = LangHelper.GetLiteral("Content.ucManualTask.L1");
                                ucManualTask.customerExplorer.IsExpanded = true;
                                ucManualTask.customerExplorer.Type = EiType.RootFolder;
                                ucManualTask.customerExplorer.FolderType = FolderType.Root;
                                ucManualTask.customerExplorer.IsCanDownLoad = true;
                                // The root entry is appended at the end of the history and made
                                // current. Entries after the old index are kept.
                                ucManualTask.ceList.Add(ucManualTask.customerExplorer);
                                ucManualTask.index = ucManualTask.ceList.Count - 1;
                                this.RefreshRight();

                            }));
                        }
                        // Only folders with both collections empty are fetched, so a folder loaded
                        // earlier is not fetched twice. A folder that really is empty on the
                        // server is fetched again on every load.
                        foreach (var ee in ei.FolderChildren)
                        {
                            if (ee.FileChildren.Count == 0 && ee.FolderChildren.Count == 0)
                            {
                                try
                                {
                                    ee.IsCanDownLoad = true;
                                    // The child's type comes from its parent. Children of the root
                                    // are Projects. Inside a Project, a folder named "Output" is
                                    // Output and one named CONSTANT.TOPPROJECTINPUTFOLDERNAME is
                                    // Assets. Children of Output or Assets inherit that type, and
                                    // anything else is Other. Example:
                                    // "/working/acct/P1/Output/x/" is Output because its parent
                                    // P1/Output is Output. SetUIPermissions reads this type to
                                    // choose the buttons.
                                    if (ei.FolderType == FolderType.Root)
                                    {
                                        ee.FolderType = FolderType.Project;
                                    }
                                    else if (ei.FolderType == FolderType.Project && ee.Name == ("Output"))
                                    {
                                        ee.FolderType = FolderType.Output;
                                    }
                                    else if (ei.FolderType == FolderType.Project && ee.Name == (CONSTANT.TOPPROJECTINPUTFOLDERNAME))
                                    {
                                        ee.FolderType = FolderType.Assets;
                                    }
                                    else if (ei.FolderType == FolderType.Output)
                                    {
                                        ee.FolderType = FolderType.Output;
                                    }
                                    else if (ei.FolderType == FolderType.Assets)
                                    {
                                        ee.FolderType = FolderType.Assets;
                                    }
                                    else
                                    {
                                        ee.FolderType = FolderType.Other;
                                    }
                                    // Errors for one child are caught by the inner catch, so the
                                    // remaining children are still fetched.
                                    List<ExplorerInfo> eiList = this.GetServerExplorer(ee.Location);
                                    // BeginInvoke queues the merge without waiting. The worker may
                                    // therefore stop the spinner and clear IsAsyncIng before these
                                    // children appear.
                                    this.Dispatcher.BeginInvoke(new Action(delegate()
                                    {
                                        eiList.ForEach(p =>
                                        {
                                            p.IsCanDownLoad = true;
                                            // The same classification one level down, with ee as
                                            // the parent.
                                            if (ee.FolderType == FolderType.Root)
                                            {
                                                p.FolderType = FolderType.Project;
                                            }
                                            else if (ee.FolderType == FolderType.Project && p.Name == ("Output"))
                                            {
                                                p.FolderType = FolderType.Output;
                                            }
                                            else if (ee.FolderType == FolderType.Project && p.Name == (CONSTANT.TOPPROJECTINPUTFOLDERNAME))
                                            {
                                                p.FolderType = FolderType.Assets;
                                            }
                                            else if (ee.FolderType == FolderType.Output)
                                            {
                                                p.FolderType = FolderType.Output;
                                            }
                                            else if (ee.FolderType == FolderType.Assets)
                                            {
                                                p.FolderType = FolderType.Assets;
                                            }
                                            else
                                            {
                                                p.FolderType = FolderType.Other;
                                            }
                                            // Entries split on Type. Anything other than Folder,
                                            // RootFolder included, goes to the file collection.
                                            if (p.Type == EiType.Folder)
                                            {
                                                ee.FolderChildren.Add(p);
                                            }
                                            else
                                            {
                                                ee.FileChildren.Add(p);
                                            }

                                        });
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    // The failing server path goes to the status bar and the log,
                                    // then the loop moves on to the next child.
                                    CustomerInfo.StatusInfo.StatusMessage = "获取\""+ee.Location+"\"目录结构信息失败.";
                                    LogHelper.WriteLog(ex, "ucManualTask.TreeViewDataLoad,ServerPath:" + ee.Location);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached when the root fetch or the loop itself throws. The finally block
                        // still stops the spinner and clears the guard.
                        CustomerInfo.StatusInfo.StatusMessage = "获取根目录结构信息失败.";
                        LogHelper.WriteLog(ex, "ucManualTask.TreeViewDataLoad");
                    }
                    finally
                    {
                        // The spinner belongs to the UI thread, so it is stopped through the
                        // Dispatcher. IsAsyncIng is cleared only after that.
                        this.Dispatcher.Invoke(new Action(() => { this.loading.Stop(); }));
                        this.IsAsyncIng = false;
                    }
                }) { IsBackground = true }.Start();
            }
        }
        /// <summary>
        /// Reloads one folder from the server. It replaces ei's children, classifies them by ei's
        /// FolderType and fetches grandchildren for folders with nothing loaded, then redraws the
        /// right pane. Unlike TreeViewDataLoad, it works for any folder and waits for each merge
        /// with Invoke, so the final RefreshRight sees every result.
        /// </summary>
        void ExplorerRefresh(ExplorerInfo ei)
        {
            if (!this.IsAsyncIng)
            {
                this.IsAsyncIng = true;
                this.loading.Start();
                new System.Threading.Thread(delegate()
                {
                    try
                    {
                        // A failure here reaches the outer catch before anything is cleared, so
                        // the folder keeps its old children.
                        List<ExplorerInfo> eiTempList = this.GetServerExplorer(ei.Location);
                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            // Clearing first drops entries added locally, such as upload
                            // placeholders. Afterwards the lists hold only what the server
                            // returned.
                            ei.FolderChildren.Clear();
                            ei.FileChildren.Clear();
                            eiTempList.ForEach(p =>
                            {
                                p.IsCanDownLoad = true;
                                if (ei.FolderType == FolderType.Root)
                                {
                                    p.FolderType = FolderType.Project;
                                }
                                else if (ei.FolderType == FolderType.Project && p.Name == ("Output"))
                                {
                                    p.FolderType = FolderType.Output;
                                }
                                else if (ei.FolderType == FolderType.Project && p.Name == (CONSTANT.TOPPROJECTINPUTFOLDERNAME))
                                {
                                    p.FolderType = FolderType.Assets;
                                }
                                else if (ei.FolderType == FolderType.Output)
                                {
                                    p.FolderType = FolderType.Output;
                                }
                                else if (ei.FolderType == FolderType.Assets)
                                {
                                    p.FolderType = FolderType.Assets;
                                }
                                else
                                {
                                    p.FolderType = FolderType.Other;
                                }
                                if (p.Type == EiType.Folder)
                                    ei.FolderChildren.Add(p);
                                else
                                    ei.FileChildren.Add(p);

                            });
                        }));

                        //获取子文件和子文件夹
                        foreach (var ee in ei.FolderChildren)
                        {
                            // The children were just replaced with newly fetched objects, so each
                            // folder among them that came back with no children is fetched here.
                            if (ee.FileChildren.Count == 0 && ee.FolderChildren.Count == 0)
                            {
                                try
                                {
                                    ee.IsCanDownLoad = true;
                                    // ee gets its type again from the same rule the merge above
                                    // applied, so the result does not change.
                                    if (ei.FolderType == FolderType.Root)
                                    {
                                        ee.FolderType = FolderType.Project;
                                    }
                                    else if (ei.FolderType == FolderType.Project && ee.Name == ("Output"))
                                    {
                                        ee.FolderType = FolderType.Output;
                                    }
                                    else if (ei.FolderType == FolderType.Project && ee.Name == (CONSTANT.TOPPROJECTINPUTFOLDERNAME))
                                    {
                                        ee.FolderType = FolderType.Assets;
                                    }
                                    else if (ei.FolderType == FolderType.Output)
                                    {
                                        ee.FolderType = FolderType.Output;
                                    }
                                    else if (ei.FolderType == FolderType.Assets)
                                    {
                                        ee.FolderType = FolderType.Assets;
                                    }
                                    else
                                    {
                                        ee.FolderType = FolderType.Other;
                                    }
                                    // Invoke waits for each merge, so every grandchild is in place
                                    // before RefreshRight runs below.
                                    List<ExplorerInfo> eiList = this.GetServerExplorer(ee.Location);
                                    this.Dispatcher.Invoke(new Action(delegate()
                                    {
                                        eiList.ForEach(p =>
                                        {
                                            p.IsCanDownLoad = true;
                                            if (ee.FolderType == FolderType.Root)
                                            {
                                                p.FolderType = FolderType.Project;
                                            }
                                            else if (ee.FolderType == FolderType.Project && p.Name == ("Output"))
                                            {
                                                p.FolderType = FolderType.Output;
                                            }
                                            else if (ee.FolderType == FolderType.Project && p.Name == (CONSTANT.TOPPROJECTINPUTFOLDERNAME))
                                            {
                                                p.FolderType = FolderType.Assets;
                                            }
                                            else if (ee.FolderType == FolderType.Output)
                                            {
                                                p.FolderType = FolderType.Output;
                                            }
                                            else if (ee.FolderType == FolderType.Assets)
                                            {
                                                p.FolderType = FolderType.Assets;
                                            }
                                            else
                                            {
                                                p.FolderType = FolderType.Other;
                                            }
                                            if (p.Type == EiType.Folder)
                                            {
                                                ee.FolderChildren.Add(p);
                                            }
                                            else
                                            {
                                                ee.FileChildren.Add(p);
                                            }

                                        });
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    CustomerInfo.StatusInfo.StatusMessage = "获取\"" + ee.Location + "\"目录结构信息失败.";
                                    LogHelper.WriteLog(ex, "ucManualTask.TreeViewDataLoad,ServerPath:" + ee.Location);
                                }
                            }
                        }
                        // The right pane is redrawn once, after the whole pass, on the UI thread.
                        this.Dispatcher.Invoke(new Action(() => { this.RefreshRight(); }));
                    }
                    catch (Exception ex)
                    {
                        CustomerInfo.StatusInfo.StatusMessage = "获取目录结构信息失败.";
                        LogHelper.WriteLog(ex, "ucManualTask.ExplorerRefresh");
                    }
                    finally
                    {
                        this.Dispatcher.Invoke(new Action(() => { this.loading.Stop(); }));
                        this.IsAsyncIng = false;
                    }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// 初始化 未选中任何项目
        /// </summary>
        private void TreeViewDataInit()
        {
            // Builds the single root node: the account folder, expanded, typed Root and
            // downloadable. Its child collections are the control's own directoryStructure and
            // RootFolders, so filling those fills the tree.
            ExplorerInfo ei = new ExplorerInfo() { Icon = "/CaldeRia;component/Images/home.png", Name = LangHelper.GetLiteral("Content.ucManualTask.L1"), ShowName = LangHelper.GetLiteral("Content.ucManualTask.L1"), IsExpanded = true, Type = EiType.RootFolder, Location = "/working/" + CustomerInfo.UserInfo.AccountName + "/", FolderChildren = directoryStructure, FileChildren = RootFolders, IsSelectedItem = true, FolderType = FolderType.Root, IsCanDownLoad = true };
            ExplorerInfo[] list = { ei };
            // The tree is bound to a one-element array. Changing the root object later would need
            // a new ItemsSource.
            tvProperties.ItemsSource = list;
        }

        /// <summary>
        /// Wraps ServerFileManager.GetSubFoldersAndFiles. A failure is logged and rethrown, so each
        /// caller reports it in its own way.
        /// </summary>
        public List<ExplorerInfo> GetServerExplorer(string serverPath)
        {
            List<ExplorerInfo> eiList = new List<ExplorerInfo>();
            try
            {
                eiList = ClassLib.ServerFileManager.GetSubFoldersAndFiles(serverPath);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex, "ucManualTask.GetServerExplorer");
                throw ex;
            }
            return eiList;
        }

        #region 界面事件

        /// <summary>
        /// Builds the root, then selects its tree item. The selection events that follow start the
        /// first server load.
        /// </summary>
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            //数据初始化
            DataInit();
            // The root's container is selected, which raises tvProperties_Selected and
            // SelectedItemChanged.
            TreeViewItem tvi = (TreeViewItem)this.tvProperties.ItemContainerGenerator.ContainerFromItem(this.tvProperties.Items[0]);
            tvi.IsSelected = true;

        }

        /// <summary>
        /// 刷新右侧列表
        /// </summary>
        private void RefreshRight()
        {
            // Redraws everything that depends on customerExplorer and the history: project display
            // names, the back/next state, transfer markers, both right-hand views, the buttons and
            // context menu chosen by folder type, and the item count in the status bar. It must
            // run on the UI thread. Any exception is only logged.
            try
            {
                // Display names come from pcnList each time, so a project renamed through pcnList
                // shows its new name.
                for (int i = 0; i < directoryStructure.Count; i++)
                {
                    if (CustomerInfo.pcnList.ContainsKey(directoryStructure[i].Name))
                        directoryStructure[i].ShowName = CustomerInfo.pcnList[directoryStructure[i].Name];
                    else
                        directoryStructure[i].ShowName = directoryStructure[i].Name;
                }

                //前进后退按钮
                if (index > 0)
                {
                    btnBack.IsEnabled = true;
                }
                else
                {
                    btnBack.IsEnabled = false;
                }
                // Next is enabled while entries remain after index, and back (above) while index >
                // 0. Example: with three entries and index 1 both are enabled; with index 2 only
                // back is.
                if (index < ceList.Count - 1)
                {
                    btnNext.IsEnabled = true;
                }
                else
                {
                    btnNext.IsEnabled = false;
                }

                // Items of the current folder are marked from pending tasks before the views are
                // rebound.
                RefreshTransfer();
                //刷新右侧列表
                lbFiles.ItemsSource = null;
                // ItemsSource is set to null first so each control drops the old list. Folders
                // come before files. A separate copy is built for each view, and rightExplorer
                // holds the grid's copy afterwards.
                rightExplorer = customerExplorer.FolderChildren.Concat(customerExplorer.FileChildren).ToList();
                lbFiles.ItemsSource = rightExplorer;
                // Every refresh ends with the grid shown and the list hidden. btnListview_Click
                // swaps them.
                lbFiles.Visibility = Visibility.Hidden;
                dgServerFile.ItemsSource = null;
                rightExplorer = customerExplorer.FolderChildren.Concat(customerExplorer.FileChildren).ToList();
                dgServerFile.ItemsSource = rightExplorer;
                dgServerFile.Visibility = Visibility.Visible;

                //设置权限
                SetUIPermissions();

                // The status shows the current folder's item count between two localized
                // fragments.
                CustomerInfo.StatusInfo.StatusMessage = LangHelper.GetLiteral("Content.ucManualTask.L26") + " " + rightExplorer.Count + " " + LangHelper.GetLiteral("Content.ucManualTask.L27");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message);
            }
        }

        /// <summary>
        /// 重命名目录
        /// </summary>
        /// <param name="ei"></param>
        /// <param name="newLocation"></param>
        /// <param name="oldLocation"></param>
        private void RecursiveUpdate(ExplorerInfo ei, string newLocation, string oldLocation)
        {
            // Rewrites the Location of every loaded descendant after a rename; the renamed item's
            // own Location is set by the caller. string.Replace swaps every occurrence of
            // oldLocation in the path. Example: renaming "/working/acct/P1/x/" to
            // "/working/acct/P1/y/" turns "/working/acct/P1/x/a.mp4" into
            // "/working/acct/P1/y/a.mp4". Children not yet fetched are not touched.
            //更改Location
            foreach (ExplorerInfo folder in ei.FolderChildren)
            {
                folder.Location = folder.Location.Replace(oldLocation, newLocation);
                this.RecursiveUpdate(folder, newLocation, oldLocation);
            }
            foreach (ExplorerInfo file in ei.FileChildren)
            {
                file.Location = file.Location.Replace(oldLocation, newLocation);
            }

        }

        /// <summary>
        /// 设置权限参数
        /// </summary>
        private void SetUIPermissions()
        {
            //UI权限设置
            btnUpload.Visibility = Visibility.Collapsed;
            // Starts from a baseline where only save-to-library is shown. The current folder's
            // type then enables more: Root adds upload and rename; Output adds download; Assets
            // adds upload, download and delete and hides save-to-library; any other type, Project
            // included, adds download and hides save-to-library. Every branch shows refresh.
            btnRename.Visibility = Visibility.Collapsed;
            btnDownload.Visibility = Visibility.Collapsed;
            btnDelete.Visibility = Visibility.Collapsed;
            btnSaveResource.Visibility = Visibility.Visible;
            //右键菜单权限设置
            ContextMenu contextMenu = new ContextMenu();
            // A new menu is built on each call. Items whose CommandParameter is "noselect" (upload
            // and refresh) are the ones the right-click handlers keep when nothing is selected.
            // They hide the others.
            MenuItem uploadItem = new MenuItem() { Header = LangHelper.GetLiteral("Content.ucManualTask.L2"), Icon = new Image() { Width = 12, Source = new BitmapImage(new Uri("pack://application:,,,/CaldeRia;component/Images/upload.png", UriKind.RelativeOrAbsolute)) }, CommandParameter = "noselect", Visibility = Visibility.Collapsed };
            uploadItem.Click += new RoutedEventHandler(this.btnUpload_Click);
            contextMenu.Items.Add(uploadItem);
            MenuItem downloadItem = new MenuItem() { Header = LangHelper.GetLiteral("Content.ucManualTask.L3"), Icon = new Image() { Width = 12, Source = new BitmapImage(new Uri("pack://application:,,,/CaldeRia;component/Images/down.png", UriKind.RelativeOrAbsolute)) }, Visibility = Visibility.Collapsed };
            downloadItem.Click += new RoutedEventHandler(this.btnDownload_Click);
            contextMenu.Items.Add(downloadItem);
            MenuItem renameItem = new MenuItem() { Header = LangHelper.GetLiteral("Content.ucManualTask.L4"), Icon = new Image() { Width = 12, Source = new BitmapImage(new Uri("pack://application:,,,/CaldeRia;component/Images/rename.png", UriKind.RelativeOrAbsolute)) }, Visibility = Visibility.Collapsed };
            renameItem.Click += new RoutedEventHandler(this.btnRename_Click);
            contextMenu.Items.Add(renameItem);
            //保存媒资
            MenuItem saveResourceItem = new MenuItem() { Header = LangHelper.GetLiteral("Content.ucManualTask.L24"), Icon = new Image() { Width = 12, Source = new BitmapImage(new Uri("pack://application:,,,/CaldeRia;component/Images/SaveResource.png", UriKind.RelativeOrAbsolute)) }, Visibility = Visibility.Visible };
            saveResourceItem.Click += new RoutedEventHandler(MoveResource_Click);
            contextMenu.Items.Add(saveResourceItem);
            MenuItem deleteItem = new MenuItem() { Header = LangHelper.GetLiteral("Content.ucManualTask.L5"), Icon = new Image() { Width = 12, Source = new BitmapImage(new Uri("pack://application:,,,/CaldeRia;component/Images/delete.png", UriKind.RelativeOrAbsolute)) }, Visibility = Visibility.Collapsed };
            deleteItem.Click += new RoutedEventHandler(this.btnDelete_Click);
            contextMenu.Items.Add(deleteItem);
            MenuItem refreshItem = new MenuItem() { Header = LangHelper.GetLiteral("Content.ucManualTask.L6"), Icon = new Image() { Width = 12, Source = new BitmapImage(new Uri("pack://application:,,,/CaldeRia;component/Images/refresh.png", UriKind.RelativeOrAbsolute)) }, CommandParameter = "noselect", Visibility = Visibility.Collapsed };
            refreshItem.Click += new RoutedEventHandler(this.btnRefresh_Click);
            contextMenu.Items.Add(refreshItem);
            // The type was set while loading. Project and Other folders fall through to the final
            // else.
            if (customerExplorer.FolderType == FolderType.Root)
            {
                btnUpload.Visibility = Visibility.Visible;
                btnRename.Visibility = Visibility.Visible;
                uploadItem.Visibility = Visibility.Visible;
                renameItem.Visibility = Visibility.Visible;
                refreshItem.Visibility = Visibility.Visible;
            }
            else if (customerExplorer.FolderType == FolderType.Output)
            {
                btnDownload.Visibility = Visibility.Visible;
                downloadItem.Visibility = Visibility.Visible;
                refreshItem.Visibility = Visibility.Visible;
            }
            else if (customerExplorer.FolderType == FolderType.Assets)
            {
                btnUpload.Visibility = Visibility.Visible;
                btnDownload.Visibility = Visibility.Visible;
                btnDelete.Visibility = Visibility.Visible;
                btnSaveResource.Visibility = Visibility.Collapsed;
                uploadItem.Visibility = Visibility.Visible;
                downloadItem.Visibility = Visibility.Visible;
                deleteItem.Visibility = Visibility.Visible;
                saveResourceItem.Visibility = Visibility.Collapsed;
                refreshItem.Visibility = Visibility.Visible;
            }
            else
            {
                btnDownload.Visibility = Visibility.Visible;
                btnSaveResource.Visibility = Visibility.Collapsed;
                downloadItem.Visibility = Visibility.Visible;
                saveResourceItem.Visibility = Visibility.Collapsed;
                refreshItem.Visibility = Visibility.Visible;
            }
            // Both views share this one menu instance.
            lbFiles.ContextMenu = contextMenu;
            dgServerFile.ContextMenu = contextMenu;
        }

        /// <summary>
        /// 刷新传输状态
        /// </summary>
        void RefreshTransfer()
        {
            // Marks children of the current folder from each unfinished task in
            // CustomerInfo.ClientTasks: uploads mark items as Uploading and downloads mark them as
            // Downloading. This method never sets a child back. Rename, delete, download and
            // library overwrite refuse items whose marker is not Completed.
            if (customerExplorer != null)
            {
                foreach (var item in CustomerInfo.ClientTasks)
                {
                    if (!item.IsCompleted)
                    {
                        foreach (var item2 in customerExplorer.FolderChildren)
                        {

                            if (item.TransferType == TransferStatus.Upload)
                            {
                                if (item.ManualUploadTask != null)
                                {
                                    // This is a substring test. A target of
                                    // "/working/acct/P1/Assets/" contains both "/working/acct/P1/"
                                    // and "/working/acct/P1/Assets/", so the folder that encloses
                                    // the target is marked too.
                                    if (item.ManualUploadTask.TargetRootPath.Contains(item2.Location))
                                    {
                                        item2.TransmissionType = TransmissionType.Uploading;
                                    }
                                }
                            }
                            if (item.TransferType == TransferStatus.Download)
                            {
                                if (item.ManualDownloadTask != null)
                                {
                                    // Download paths are relative to ZipRootPath, the folder they were picked in.
                                    string root = "/" + item.ManualDownloadTask.ZipRootPath;
                                    // Matching is exact. For example, a ZipRootPath of
                                    // "working/acct/P1/" and a listed Path of "x.mp4" give
                                    // "/working/acct/P1/x.mp4", which must equal the item's
                                    // Location.
                                    if (item.ManualDownloadTask.DownloadFileList.Exists(f => root + f.Path == item2.Location) || item.ManualDownloadTask.DownloadFolderList.Exists(f => root + f.Path == item2.Location))
                                    {
                                        item2.TransmissionType = TransmissionType.Downloading;
                                    }
                                }
                            }

                        }

                        foreach (var item2 in customerExplorer.FileChildren)
                        {
                            if (item.TransferType == TransferStatus.Upload)
                            {
                                if (item.ManualUploadTask != null)
                                {
                                    if (item.ManualUploadTask.TargetRootPath.Contains(item2.Location))
                                    {
                                        item2.TransmissionType = TransmissionType.Uploading;
                                    }
                                }
                            }
                            if (item.TransferType == TransferStatus.Download)
                            {
                                if (item.ManualDownloadTask != null)
                                {
                                    // Download paths are relative to ZipRootPath, the folder they were picked in.
                                    string root = "/" + item.ManualDownloadTask.ZipRootPath;
                                    if (item.ManualDownloadTask.DownloadFileList.Exists(f => root + f.Path == item2.Location) || item.ManualDownloadTask.DownloadFolderList.Exists(f => root + f.Path == item2.Location))
                                    {
                                        item2.TransmissionType = TransmissionType.Downloading;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each finished task sets the current folder itself to Completed,
                        // whichever folder the task was for.
                        customerExplorer.TransmissionType = TransmissionType.Completed;
                    }
                }
            }
        }

        /// <summary>
        /// Uploads one local file straight to the current folder through LocalUpLoad on a
        /// thread-pool thread. It polls progress once a second into the status bar until it reaches
        /// 1. When Upload returns, the callback adds a file entry and redraws the right pane.
        /// </summary>
        private void UpLoad(string uploadFilePath)
        {

            lock (new object())
            {
                LocalUpLoad localUpLoad = new LocalUpLoad();

                // The target path is read once here, so later navigation does not change where the
                // file goes. The callback still adds the entry to whichever folder is current when
                // the upload finishes.
                string serverPath = customerExplorer.Location;
                CustomerInfo.StatusInfo.StatusMessage = (Path.GetFileName(uploadFilePath) + "文件，正在上传...0.00%");
                AsyncCallback callback = new AsyncCallback(o =>
                {
                    AsyncUploaddelegate del = o.AsyncState as AsyncUploaddelegate;
                    try
                    {
                        del.EndInvoke(o);
                        ExplorerInfo ei = new ExplorerInfo() { Icon = "/CaldeRia;component/Images/mfile.png", Location = serverPath + "/" + Path.GetFileName(uploadFilePath), Name = Path.GetFileName(uploadFilePath), ShowName = Path.GetFileName(uploadFilePath), Type = EiType.RootFolder, ModificationTime = System.DateTime.Now.ToString(), FileSize = localUpLoad.GetFileSize() };
                        customerExplorer.FileChildren.Add(ei);
                        CustomerInfo.StatusInfo.StatusMessage = (Path.GetFileName(uploadFilePath) + "文件，上传完毕");
                        this.Dispatcher.Invoke(new Action(delegate()
                        {                            
                            //刷新右侧列表
                            RefreshRight();
                        }));
                    }
                    catch (Exception ex)
                    {
                        throw ex;

                    }
                });

                // The loop stops once progress reaches 1 or more. Completion is handled separately
                // by the callback.
                System.Threading.ThreadPool.QueueUserWorkItem((item) =>
                {
                    AsyncUploaddelegate del = new AsyncUploaddelegate(localUpLoad.Upload);
                    // del is passed as AsyncState so the callback can get it back and call
                    // EndInvoke. EndInvoke rethrows any exception Upload raised.
                    del.BeginInvoke(serverPath, uploadFilePath, callback, del);
                    decimal progress = 0;
                    while (true)
                    {
                        if (progress >= 1)
                            break;
                        progress = localUpLoad.GetProgress();
                        CustomerInfo.StatusInfo.StatusMessage = (Path.GetFileName(uploadFilePath) + "文件，正在上传..." + (progress * 100).ToString("0.00") + "%");
                        System.Threading.Thread.Sleep(1000);
                    }

                });
            }

        }

        /// <summary>
        /// Downloads one server file to localLocation through ServerDownLoad, in the same pattern
        /// as UpLoad. Progress is measured against ei.FileSize and polled once a second until it
        /// reaches 1. The callback only reports completion in the status bar.
        /// </summary>
        private void DownLoad(string localLocation, ExplorerInfo ei)
        {
            lock (new object())
            {
                CustomerInfo.StatusInfo.StatusMessage = (ei.Name + "文件，正在下载...0.00%");
                AsyncCallback callback = new AsyncCallback(o =>
                {
                    AsyncDownloaddelegate del = o.AsyncState as AsyncDownloaddelegate;
                    try
                    {

                        del.EndInvoke(o);
                        CustomerInfo.StatusInfo.StatusMessage = (ei.Name + "文件，下载完毕");
                    }
                    catch (Exception ex)
                    {
                        throw ex;

                    }
                });

                System.Threading.ThreadPool.QueueUserWorkItem((item) =>
                {
                    // ei.Status is reset to 0 on the pool thread before the transfer starts.
                    ei.Status = 0;
                    ServerDownLoad serverDownLoad = new ServerDownLoad();
                    AsyncDownloaddelegate del = new AsyncDownloaddelegate(serverDownLoad.Download);
                    del.BeginInvoke(ei.Location, localLocation, callback, del);
                    decimal progress = 0;
                    while (true)
                    {
                        if (progress >= 1)
                            break;
                        // The item's recorded FileSize is passed in, so the fraction is based on
                        // the size the item listed.
                        progress = serverDownLoad.GetProgress(ei.FileSize);
                        CustomerInfo.StatusInfo.StatusMessage = ei.Name + "文件，正在下载..." + (progress * 100).ToString("0.00") + "%";
                        System.Threading.Thread.Sleep(1000);
                    }

                });

            }
        }

        /// <summary>
        /// Creates a folder named after ei under localLocation, starts a download for each of ei's
        /// loaded files and recurses into each loaded subfolder. Only children already loaded into
        /// ei are included.
        /// </summary>
        private void DownLoadFolder(string localLocation, ExplorerInfo ei)
        {
            if (!Directory.Exists(localLocation + "\\" + ei.Name))
            {
                Directory.CreateDirectory(localLocation + "\\" + ei.Name);
            }
            foreach (var item in ei.FileChildren)
            {
                // Example: localLocation "D:\dl", folder "P1" and file "a.mp4" give
                // "D:\dl\P1\a.mp4".
                DownLoad(localLocation + "\\" + ei.Name + "\\" + item.Name, item);
            }
            foreach (var item in ei.FolderChildren)
            {
                DownLoadFolder(localLocation + "\\" + ei.Name + "\\"+item.Name, item);
            }
        }

        /// <summary>
        /// Makes the selected tree node current. It starts the node's load, then records the node
        /// in history. A node equal to the last entry is not added again, and RefreshRight runs
        /// only when an entry is added.
        /// </summary>
        private void tvProperties_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!this.IsAsyncIng)
            {
                ExplorerInfo ei = this.tvProperties.SelectedItem as ExplorerInfo;
                if (ei != null)
                {
                    // The load runs on a worker thread and returns at once. The redraw below shows
                    // the children already loaded, and the load adds grandchildren later.
                    TreeViewDataLoad(ei);
                    ei.IsSelectedItem = true;
                    customerExplorer = ei;
                    if (index < ceList.Count - 1)
                    {
                        // Selecting after going back discards the forward entries. Example:
                        // [A,B,C] with index 0, then select D: RemoveRange(1,2) leaves [A], D is
                        // appended, and index becomes 1.
                        ceList.RemoveRange(index + 1, (ceList.Count - 1) - index);
                    }
                    if (ceList.Count == 0 || !(ceList[ceList.Count - 1] == customerExplorer))
                    {
                        if (ceList.Count > 100)
                        {
                            // The oldest entry is dropped only when more than 100 are held. With
                            // 101 entries, one is removed and the new one added, so the history
                            // stays at 101.
                            ceList.RemoveAt(0);
                        }
                        ceList.Add(customerExplorer);
                        index = ceList.Count - 1;
                        this.RefreshRight();
                    }


                }
            }
        }


        #region 双击处理

        /// <summary>
        /// 右侧双击操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbFiles_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens a double-clicked folder from the list. It finds the folder by Location among
            // the current folder's children, makes it current, starts its load and records it in
            // history with the same cut-off and cap as tree selection. Double-clicking a file does
            // nothing beyond clearing parentExplorer.
            if (!this.IsAsyncIng)
            {
                ExplorerInfo ei = this.lbFiles.SelectedItem as ExplorerInfo;
                if (ei != null)
                {
                    parentExplorer = null;
                    if (ei.Type == EiType.Folder)
                    {
                        // SingleOrDefault returns null when no child matches and throws when two
                        // children share the Location.
                        customerExplorer = customerExplorer.FolderChildren.SingleOrDefault(p => p.Location == ei.Location);
                        TreeViewDataLoad(customerExplorer);
                        if (index < ceList.Count - 1)
                        {
                            ceList.RemoveRange(index + 1, (ceList.Count - 1) - index);
                        }

                        // This reads the last history entry, so the history must hold at least one
                        // entry by now.
                        if (!(ceList[ceList.Count - 1] == customerExplorer))
                        {
                            if (ceList.Count > 100)
                            {
                                ceList.RemoveAt(0);
                            }
                            ceList.Add(customerExplorer);
                            index = ceList.Count - 1;
                            this.RefreshRight();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 列表折叠
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Foldup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles the left column between hidden (width 0) and 200 device-independent pixels.
            // Any other width counts as shown and is set to 0.
            if (this.LayoutRight.ColumnDefinitions[0].Width == new GridLength(0))
                this.LayoutRight.ColumnDefinitions[0].Width = new GridLength(200);
            else
                this.LayoutRight.ColumnDefinitions[0].Width = new GridLength(0);
        }

        /// <summary>
        /// The grid's version of the list double-click. It first records the folder being left as
        /// parentExplorer.
        /// </summary>
        private void dgServerFile_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!this.IsAsyncIng)
            {
                ExplorerInfo ei = this.dgServerFile.SelectedItem as ExplorerInfo;
                if (ei != null)
                {
                    // parentExplorer is set for any double-clicked item, file or folder.
                    parentExplorer = customerExplorer;
                    if (ei.Type == EiType.Folder)
                    {
                        customerExplorer = customerExplorer.FolderChildren.SingleOrDefault(p => p.Location == ei.Location);
                        TreeViewDataLoad(customerExplorer);
                        if (index < ceList.Count - 1)
                        {
                            ceList.RemoveRange(index + 1, (ceList.Count - 1) - index);
                        }

                        if (!(ceList[ceList.Count - 1] == customerExplorer))
                        {
                            if (ceList.Count > 100)
                            {
                                ceList.RemoveAt(0);
                            }
                            ceList.Add(customerExplorer);
                            index = ceList.Count - 1;
                            this.RefreshRight();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Expanding a node fetches its children one level ahead. OriginalSource is the
        /// TreeViewItem that actually expanded. If its DataContext is not an ExplorerInfo, only a
        /// failure message is shown. The request is dropped while another load runs.
        /// </summary>
        private void tvProperties_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            ExplorerInfo ei = tvi.DataContext as ExplorerInfo;

            if (ei != null)
                TreeViewDataLoad(ei);
            else
            {
                CustomerInfo.StatusInfo.StatusMessage = "获取目录结构信息失败.";
            }
        }

        #endregion

        /// <summary>
        /// Reuses the grid handler. That handler casts sender to Selector, which the list also is.
        /// </summary>
        private void lbFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dgServerFile_SelectionChanged(sender, e);
        }

        /// <summary>
        /// A pick in the file list or grid clears the tree's selection, so that rename and delete
        /// act on the picked items; a click in the tree selects the folder again.
        /// </summary>
        private void dgServerFile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a pick that leaves an item selected counts. Clearing the selection leaves the
            // tree node and parentExplorer as they were.
            if (((System.Windows.Controls.Primitives.Selector)sender).SelectedItem != null)
            {
                ExplorerInfo ei = this.tvProperties.SelectedItem as ExplorerInfo;
                if (ei != null)
                {
                    ei.IsSelectedItem = false;
                }
                // A pick in the list or grid lies in the current folder, which has no parent here.
                parentExplorer = null;

            }
        }

        /// <summary>
        /// For a non-root pick, the parent TreeViewItem is found through Helper.GetParentItem and
        /// its data is stored as parentExplorer. The root or a null pick clears parentExplorer
        /// instead. The picked node then becomes current, is focused and scrolled into view, is
        /// loaded and is shown. IsAsyncIng is not checked here, so the right pane is redrawn even
        /// while a load runs and only the load request is dropped.
        /// </summary>
        private void tvProperties_Selected(object sender, RoutedEventArgs e)
        {
            var ei = this.tvProperties.SelectedItem as ExplorerInfo;
            var item = e.OriginalSource as TreeViewItem;
            if (ei != null && ei.Type != EiType.RootFolder)
            {
                try
                {
                    // Errors while finding the parent are swallowed, and parentExplorer keeps its
                    // previous value.
                    var parentItem = Helper.GetParentItem(item);
                    if (item != null && parentItem != null)
                    {
                        parentExplorer = parentItem.DataContext as ExplorerInfo;
                    }
                }
                catch (Exception)
                {
                }

            }
            else
            {
                parentExplorer = null;
            }
            // The history is not touched here. tvProperties_SelectedItemChanged records the node.
            customerExplorer = ei;
            item.Focus();
            item.BringIntoView();
            if (ei != null)
            {
                TreeViewDataLoad(ei);
            }
            else
            {
                CustomerInfo.StatusInfo.StatusMessage = "获取目录结构信息失败.";
            }
            RefreshRight();

        }

        #endregion

        /// <summary>
        /// Rebuilds the menu for the current folder before it opens. With nothing selected in the
        /// list, every item without a CommandParameter is hidden, so only upload and refresh can
        /// stay, and only if the folder rules show them.
        /// </summary>
        private void lbFiles_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetUIPermissions();
            if (lbFiles.SelectedItem == null)
            {
                for (int i = 0; i < lbFiles.ContextMenu.Items.Count; i++)
                {
                    MenuItem tempMenuItem = lbFiles.ContextMenu.Items[i] as MenuItem;
                    // The cast fits the menu SetUIPermissions builds, whose items are all
                    // MenuItems.
                    if (tempMenuItem.CommandParameter == null)
                    {
                        tempMenuItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// The grid's version. Items that need a selection are trimmed only when customerExplorer
        /// is null, not when the grid selection is empty.
        /// </summary>
        private void dgServerFile_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            GetElementFromPoint(sender as ItemsControl, e.GetPosition(sender as ItemsControl));
            SetUIPermissions();
            if (customerExplorer == null)
            {
                for (int i = 0; i < this.dgServerFile.ContextMenu.Items.Count; i++)
                {
                    MenuItem tempMenuItem = this.dgServerFile.ContextMenu.Items[i] as MenuItem;
                    if (tempMenuItem.CommandParameter == null)
                    {
                        tempMenuItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the data item under a point. It hit-tests inside the control, then walks up the
        /// visual tree until an element maps to an item. It returns null on reaching the control
        /// itself or the top of the tree.
        /// </summary>
        private object GetElementFromPoint(ItemsControl itemsControl, Point point)
        {
            UIElement element = itemsControl.InputHitTest(point) as UIElement;

            while (element != null)
            {
                if (element == itemsControl)
                    return null;

                object item = itemsControl.ItemContainerGenerator.ItemFromContainer(element);

                // ItemFromContainer gives DependencyProperty.UnsetValue for elements that are not
                // item containers, and that keeps the walk going.
                if (!item.Equals(DependencyProperty.UnsetValue))
                    return item;

                element = (UIElement)VisualTreeHelper.GetParent(element);
            }

            return null;
        }

        #region 上部工具栏
        /// <summary>
        /// Steps back one entry and redraws. At the first entry it only redraws, and an empty
        /// history does nothing. The stored folder objects are shown as they were loaded, with no
        /// server reload.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (ceList.Count > 0)
            {
                if (index > 0)
                {
                    index -= 1;
                    // Example: index 2 becomes 1, and ceList[1] becomes the current folder.
                    customerExplorer = ceList[index];
                }
                RefreshRight();
            }
        }

        /// <summary>
        /// Steps forward when an entry exists after index. Index -1 means there is no history. The
        /// pane is redrawn even when nothing moved.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {

            if (index != -1)
            {
                if (index < ceList.Count - 1)
                {
                    index += 1;
                    customerExplorer = ceList[index];
                }
            }
            RefreshRight();

        }

        /// <summary>
        /// Opens the shared popup in upload mode. It clears the three path boxes, always shows
        /// tabUpload1, and resets IsSaveResource so the confirm buttons upload to the current
        /// folder.
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            txtDownFolderPath.Text = "";
            txtFolderPath.Text = "";
            txtFilePath.Text = "";
            // This tests Type, not FolderType. Only the root entry shows the add-time option and
            // hides tabUpload2.
            if (customerExplorer.Type == EiType.RootFolder)
            {
                cbAddTime.Visibility = System.Windows.Visibility.Visible;
                tabUpload2.Visibility = System.Windows.Visibility.Collapsed;
                txtPopTitle.Text = LangHelper.GetLiteral("Content.ucManualTask.L22");
            }
            else
            {
                cbAddTime.Visibility = System.Windows.Visibility.Collapsed;
                tabUpload2.Visibility = System.Windows.Visibility.Visible;
                txtPopTitle.Text = LangHelper.GetLiteral("Content.ucManualTask.L19");
            }
            tabUpload1.Visibility = System.Windows.Visibility.Visible;
            tabUpload1.IsSelected = true;
            tabUpload3.Visibility = System.Windows.Visibility.Collapsed;
            loadPopup.Visibility = Visibility.Visible;
            IsSaveResource = false;

        }

        /// <summary>
        /// Needs a selection in either view, then checks the selection of the view that is showing.
        /// Opens the popup with only the download tab when every item passes.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            if (lbFiles.SelectedItems.Count > 0 || dgServerFile.SelectedItems.Count > 0)
            {
                if (lbFiles.Visibility == System.Windows.Visibility.Visible)
                {
                    foreach (var item in lbFiles.SelectedItems)
                    {
                        // Loading sets IsCanDownLoad to true on each fetched item, so only entries
                        // created some other way can stop the download here.
                        ExplorerInfo ei = (ExplorerInfo)item;
                        if (!ei.IsCanDownLoad && ei.FolderType == FolderType.Output)
                        {
                            CustomMessageBox.Show("未付清账单不可下载！");
                            return;
                        }
                    }
                }
                else
                {
                    foreach (var item in dgServerFile.SelectedItems)
                    {
                        ExplorerInfo ei = (ExplorerInfo)item;
                        if (!ei.IsCanDownLoad && ei.FolderType == FolderType.Output)
                        {
                            CustomMessageBox.Show("未付清账单不可下载！");
                            return;
                        }
                    }
                }
                // The path boxes are cleared each time, so a path from an earlier popup is not
                // reused.
                txtDownFolderPath.Text = "";
                txtFolderPath.Text = "";
                txtFilePath.Text = "";
                txtPopTitle.Text = LangHelper.GetLiteral("Content.ucManualTask.L23");
                cbAddTime.Visibility = System.Windows.Visibility.Collapsed;
                tabUpload1.Visibility = System.Windows.Visibility.Collapsed;
                tabUpload2.Visibility = System.Windows.Visibility.Collapsed;
                tabUpload3.Visibility = System.Windows.Visibility.Visible;
                tabUpload3.IsSelected = true;
                loadPopup.Visibility = Visibility.Visible;
            }
            else
            {
                CustomMessageBox.Show("请选择右侧相应的文件或目录进行下载！");
            }
        }

        /// <summary>
        /// Renames one item. Root entries and items whose transfer marker is not Completed are
        /// refused. Projects are renamed on the server by Name and only their shown name changes.
        /// Other items get a new Location built from parentExplorer, or from the current folder
        /// when there is none, plus the typed name.
        /// </summary>
        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            InputStringWindow inputWindow;
            if (lbFiles.SelectedItems.Count > 1)
            {
                CustomMessageBox.Show("您选择了多项，请选择一项在进行重命名操作！");
            }
            else if (dgServerFile.SelectedItems.Count > 1)
            {
                CustomMessageBox.Show("您选择了多项，请选择一项在进行重命名操作！");
            }
            else
            {
                // The tree's selected node wins. Otherwise the visible view's selection is used,
                // and the grid's replaces the list's when both are showing.
                ExplorerInfo ei=null;
                if (this.tvProperties.SelectedItem != null)
                {
                    ei = this.tvProperties.SelectedItem as ExplorerInfo;
                }
                else
                {
                    if (lbFiles.Visibility == System.Windows.Visibility.Visible)
                    {
                        ei = this.lbFiles.SelectedItem as ExplorerInfo;
                    }
                    if (dgServerFile.Visibility == System.Windows.Visibility.Visible)
                    {
                        ei = this.dgServerFile.SelectedItem as ExplorerInfo;
                    }
                }
                if (ei != null && ei.Type != EiType.RootFolder)
                {
                    if (ei.TransmissionType != TransmissionType.Completed)
                    {
                        CustomMessageBox.Show("请等待其他操作执行完毕，再执行此操作。");
                        return;
                    }
                    else
                    {
                        inputWindow = new InputStringWindow();
                        // The control is dimmed while the dialog is open. The last line of the
                        // method restores it on every path that dimmed it.
                        this.Opacity = 0.5;
                        inputWindow.InputString = ei.ShowName;
                        // ShowDialog returns bool?, cast here. An empty name is ignored without a
                        // message.
                        if ((bool)inputWindow.ShowDialog())
                        {
                            try
                            {
                                string newLocation = string.Empty;
                                // The typed name is checked only for being non-empty before it
                                // goes to the server.
                                if (inputWindow.InputString != "")
                                {
                                    if (ei.FolderType == FolderType.Project)
                                    {
                                        // ShowName and the pcnList entry change only when the
                                        // server accepts. Name and Location stay as they were, and
                                        // a refusal shows no message.
                                        if (ServerFileManager.RenameProject(ei.Name, inputWindow.InputString))
                                        {
                                            ei.ShowName = inputWindow.InputString;
                                            if (CustomerInfo.pcnList.ContainsKey(ei.Name))
                                            {
                                                CustomerInfo.pcnList[ei.Name] = inputWindow.InputString;
                                            }
                                            this.RefreshRight();
                                        }
                                    }
                                    else
                                    {
                                        if (ei.Type == EiType.Folder)
                                        {
                                            if (parentExplorer != null)
                                            {
                                                // Example: a parent at "/working/acct/P1/" and a
                                                // typed "clips" give "/working/acct/P1/clips/" for a
                                                // folder and "/working/acct/P1/clips" for a file.
                                                newLocation = parentExplorer.Location + inputWindow.InputString + "/";
                                            }
                                            else
                                            {
                                                newLocation = customerExplorer.Location + inputWindow.InputString + "/";
                                            }
                                        }
                                        else
                                        {
                                            if (parentExplorer != null)
                                            {
                                                newLocation = parentExplorer.Location + inputWindow.InputString;
                                            }
                                            else
                                            {
                                                newLocation = customerExplorer.Location + inputWindow.InputString;
                                            }
                                        }
                                        bool isSucceed = ClassLib.ServerFileManager.RenameFile(ei.Location, newLocation);
                                        if (isSucceed)
                                        {
                                            // oldLocation must be read before Location is
                                            // overwritten, because RecursiveUpdate replaces it
                                            // inside each descendant's path.
                                            string oldLocation = ei.Location;
                                            ei.Name = inputWindow.InputString;
                                            ei.ShowName = inputWindow.InputString;
                                            ei.Location = newLocation;
                                            this.RecursiveUpdate(ei, newLocation, oldLocation);
                                            this.RefreshRight();
                                        }
                                        else
                                        {
                                            CustomMessageBox.Show("文件或文件夹名称已存在！");
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception from the server calls is reported to the user as
                                // missing permission.
                                CustomMessageBox.Show("没有操作权限");
                            }
                        }
                    }
                }
                else
                {
                    CustomMessageBox.Show("该目录或文件不能重命名，请选择要重命名的目录或文件！");
                }
            }
            this.Opacity = 1;
        }

        /// <summary>
        /// Deletes the tree's selected node, or else every item selected in the views that are
        /// showing, from both when both show. Any root entry in the selection cancels the whole
        /// delete. After one confirmation the items are deleted in turn. A busy item stops the
        /// loop, and the items deleted before it stay deleted.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            List<ExplorerInfo> eiList = new List<ExplorerInfo>();
            ExplorerInfo ei;
            if (this.tvProperties.SelectedItem != null)
            {
                ei = this.tvProperties.SelectedItem as ExplorerInfo;
                // This tests Type, so only the root entry is refused. Projects and their children
                // can be deleted.
                if (ei.Type == EiType.RootFolder)
                {
                    CustomMessageBox.Show("根目录不允许删除");
                    return;
                }
                else
                    eiList.Add(ei);
            }
            else
            {
                if (lbFiles.Visibility == System.Windows.Visibility.Visible)
                {
                    foreach (var item in lbFiles.SelectedItems)
                    {
                        ei = (ExplorerInfo)item;
                        if (ei.Type == EiType.RootFolder)
                        {
                            CustomMessageBox.Show("根目录不允许删除");
                            return;
                        }
                        else
                            eiList.Add(ei);
                    }
                }
                if (dgServerFile.Visibility == System.Windows.Visibility.Visible)
                {
                    foreach (var item in dgServerFile.SelectedItems)
                    {
                        ei = (ExplorerInfo)item;
                        if (ei.Type == EiType.RootFolder)
                        {
                            CustomMessageBox.Show("根目录不允许删除");
                            return;
                        }
                        else
                            eiList.Add(ei);
                    }
                }
            }
            if (eiList != null)
            {
                // One confirmation covers every collected item.
                if (CustomMessageBox.Show("是否确定删除？", "提示", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    try
                    {
                        foreach (var _ei in eiList)
                        {
                            if (_ei.TransmissionType != TransmissionType.Completed)
                            {
                                CustomMessageBox.Show("请等待其他操作执行完毕，再执行此操作。");
                                return;
                            }
                            // A Project is removed with DeleteProject by its Name before its files
                            // are deleted by Location.
                            if (_ei.FolderType == FolderType.Project)
                            {
                                ClassLib.ServerFileManager.DeleteProject(_ei.Name);
                            }
                            bool isDelete = ClassLib.ServerFileManager.DeleteFiles(_ei.Location);
                            if (isDelete)
                            {
                                // The local copy is updated by matching Location. Remove does
                                // nothing when SingleOrDefault found no match and returned null.
                                if (_ei.Type == EiType.File)
                                {
                                    ExplorerInfo eiTemp = customerExplorer.FileChildren.SingleOrDefault(p => p.Location == _ei.Location);
                                    customerExplorer.FileChildren.Remove(eiTemp);
                                }
                                if (_ei.Type == EiType.Folder)
                                {
                                    // A deleted folder with a known parent is removed from that
                                    // parent, and the parent becomes the current folder.
                                    if (parentExplorer != null)
                                    {
                                        customerExplorer = parentExplorer;
                                        ExplorerInfo eiTemp = parentExplorer.FolderChildren.SingleOrDefault(p => p.Location == _ei.Location);
                                        parentExplorer.FolderChildren.Remove(eiTemp);
                                    }
                                    else
                                    {
                                        ExplorerInfo eiTemp = customerExplorer.FolderChildren.SingleOrDefault(p => p.Location == _ei.Location);
                                        customerExplorer.FolderChildren.Remove(eiTemp);
                                    }
                                }
                                RefreshRight();
                            }
                            else
                            {
                                // A false result only sets the status text, then the next item is
                                // tried.
                                CustomerInfo.StatusInfo.StatusMessage = string.Format("文件『{0}』已被锁定或不存在，请稍后再试！", _ei.ShowName);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        CustomMessageBox.Show("没有操作权限！");
                    }
                }
            }
            else
            {
                CustomMessageBox.Show("请选择要删除的文件或目录！");
            }
        }

        /// <summary>
        /// Opens the popup in save-to-library mode with only tabUpload2 shown and selected.
        /// IsSaveResource set to true sends the confirm buttons' uploads to the library flag.
        /// </summary>
        private void btnSaveResource_Click(object sender, RoutedEventArgs e)
        {
            txtDownFolderPath.Text = "";
            txtFolderPath.Text = "";
            txtFilePath.Text = "";
            cbAddTime.Visibility = System.Windows.Visibility.Collapsed;
            tabUpload2.Visibility = System.Windows.Visibility.Visible;
            txtPopTitle.Text = LangHelper.GetLiteral("Content.ucManualTask.L25");
            tabUpload1.Visibility = System.Windows.Visibility.Collapsed;
            tabUpload2.IsSelected = true;
            tabUpload3.Visibility = System.Windows.Visibility.Collapsed;
            loadPopup.Visibility = Visibility.Visible;
            IsSaveResource = true;
        }

        /// <summary>
        /// Sends selected server items to the media library with two platform calls:
        /// IS_MEDIA_EXIST, then ADD_INTO_MEDIA for items not found. Items reported as existing are
        /// shown in one Yes/No/Cancel prompt. Only Yes sends them again with ADD_INTO_MEDIA. Each
        /// request carries the account SID and the item's server Location.
        /// </summary>
        private void MoveResource_Click(object sender, RoutedEventArgs e)
        {
            List<ExplorerInfo> reList = new List<ExplorerInfo>();
            if (lbFiles.SelectedItems.Count > 0 || dgServerFile.SelectedItems.Count > 0)
            {
                if (lbFiles.Visibility == System.Windows.Visibility.Visible)
                {
                    foreach (var item in lbFiles.SelectedItems)
                    {
                        ExplorerInfo ei = (ExplorerInfo)item;
                        // Each item is checked with a request of its own, so n selected items cost
                        // n calls before any prompt.
                        var usernamepath = new { userSID = CustomerInfo.UserInfo.AccountSID, serverPath = ei.Location };
                        string result = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.IS_MEDIA_EXIST, Helper.ToJson(usernamepath));
                        // Only a response of exactly "True" (already in the library) holds an item
                        // back for the overwrite prompt. Any other response adds it at once.
                        if (result == "True")
                        {
                            reList.Add(ei);
                        }
                        else
                        {
                            string result2 = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.ADD_INTO_MEDIA, Helper.ToJson(usernamepath));
                        }

                    }
                }
                else
                {
                    foreach (var item in dgServerFile.SelectedItems)
                    {
                        ExplorerInfo ei = (ExplorerInfo)item;

                        var usernamepath = new { userSID = CustomerInfo.UserInfo.AccountSID, serverPath = ei.Location };
                        string result = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.IS_MEDIA_EXIST, Helper.ToJson(usernamepath));
                        if (result == "True")
                        {
                            reList.Add(ei);
                        }
                        else
                        {
                            string result2 = RestfulHelper.PostData(CONSTANT.PLATFORMURL + CONSTANT.ADD_INTO_MEDIA, Helper.ToJson(usernamepath));
                        }
                    }
                }
                if (reList.Count > 0)
                {
                    // Names are joined with commas, for example "a.mp4,b.mp4".
                    if (CustomMessageBox.Show("媒资库有重名文件：“" + string.Join(",", reList.ConvertAll<string>(o => { return o.ShowName; }).ToArray()) + "”,是否覆盖？", "提示", MessageBoxButton.YesNoCancel) == MessageBoxResult.Yes)
                    {
                        foreach (var item in reList)
                        {
                            // A busy item stops the overwrite loop, and the items before it have
                            // already been sent.
                            if (item.TransmissionType != TransmissionType.Completed)
                            {
                                CustomMessageBox.Show("请等待其他操作执行完毕，再执行此操作。");
                                return;
                            }
                            var usernamepath = new { userSID = CustomerInfo.UserInfo.AccountSID, serverPath = item.Location };
                            string result = RestfulHelper.PostData(CONSTANT.PLATFORMURL + CONSTANT.ADD_INTO_MEDIA, Helper.ToJson(usernamepath));
                        }

                    }
                }
            }
            else
            {
                CustomMessageBox.Show("请选择要传入媒资库的文件！");
            }
        }

        /// <summary>
        /// Reloads the current folder from the server. The request is ignored while another load
        /// runs.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.ExplorerRefresh(customerExplorer);
        }

        /// <summary>
        /// Swaps which of the list and grid is showing, so only one is visible at a time.
        /// RefreshRight puts the grid back.
        /// </summary>
        private void btnListview_Click(object sender, RoutedEventArgs e)
        {
            if (lbFiles.Visibility == System.Windows.Visibility.Hidden)
            {
                dgServerFile.Visibility = System.Windows.Visibility.Hidden;
                lbFiles.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                dgServerFile.Visibility = System.Windows.Visibility.Visible;
                lbFiles.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        #endregion

        #region 弹出框：上传 下载
        /// <summary>
        /// 弹出框按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Fills the folder path box from a folder picker. A cancelled dialog leaves the box
            // unchanged.
            System.Windows.Forms.FolderBrowserDialog fbdSelectFold = new System.Windows.Forms.FolderBrowserDialog();
            if (fbdSelectFold.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (fbdSelectFold.SelectedPath != string.Empty)
                {
                    txtFolderPath.Text = fbdSelectFold.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Confirms a folder upload. The path must exist locally. ManualClsCreation builds the
        /// ManualUploadTask. After the name checks, this method queues a ClientTask and adds a
        /// placeholder folder marked Uploading to the current folder. No transfer starts here.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

            string selectedPath = txtFolderPath.Text;
            if (Directory.Exists(selectedPath))
            {
                string dirname = Path.GetFileName(selectedPath);
                ExplorerInfo newei = new ExplorerInfo();
                ManualUploadTask mt;
                // Outside save mode, the current folder's type chooses between a new project and a
                // folder inside the current folder.
                if (!IsSaveResource)
                {
                    // At the root a new project is created. The entry's Name is the task ID and
                    // its ShowName is the task's name, the same split between Name and ShowName
                    // that pcnList holds for projects.
                    if (customerExplorer.FolderType == FolderType.Root)
                    {
                        mt = ManualClsCreation.CreateUploadProject(txtFolderPath.Text, customerExplorer.Location, cbAddTime.IsChecked.Value);
                        newei.Name = mt.ID;
                        newei.ShowName = mt.Name;
                        newei.FolderType = FolderType.Project;
                    }
                    else
                    {
                        // Below the root the folder keeps its local name and its parent's type.
                        mt = ManualClsCreation.CreateUploadFolder(txtFolderPath.Text, customerExplorer.Location);


                        newei.Name = dirname;
                        newei.ShowName = dirname;
                        newei.FolderType = customerExplorer.FolderType;
                    }
                }
                else
                {
                    //保存媒资
                    mt = ManualClsCreation.CreateUploadProject(txtFolderPath.Text, CONSTANT.UPLOADTOASSETFOLDERFLAG, true);
                    newei.Name = dirname;
                    newei.ShowName = dirname;
                    newei.FolderType = customerExplorer.FolderType;

                }
                //验证目录下子文件
                foreach (var item in customerExplorer.FolderChildren)
                {
                    // A clash with an existing folder name or task name asks the user, and
                    // anything but Yes cancels.
                    if (item.ShowName == newei.ShowName || CustomerInfo.ClientTasks.Exists(o => { return o.TaskName == newei.ShowName; }))
                    {
                        if (MessageBoxResult.Yes != CustomMessageBox.Show("服务器已存在名为\"" + newei.ShowName + "\"的文件夹。", "提示", MessageBoxButton.YesNoCancel))
                        {
                            return;
                        }
                    }
                }
                // In save mode the library is asked whether the name already exists. Only a reply
                // of exactly "True" cancels.
                if (IsSaveResource)
                {
                    //判断是否存在                    
                    var usernamepath = new { userSID = CustomerInfo.UserInfo.AccountSID, serverPath = newei.ShowName };
                    string result = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.IS_MEDIA_EXIST, Helper.ToJson(usernamepath));

                    if (result == "True")
                    {
                        CustomMessageBox.Show("媒资库中已存在名为\"" + newei.ShowName + "\"的文件夹。");
                        return;
                    }
                }
                // The task name is the folder's shown name plus a suffix that tells library saves
                // from manual uploads. The initial state is Init and not completed.
                ClientTask task = new ClientTask()
                {
                    TaskName = IsSaveResource ? newei.ShowName + "传入媒资库" : newei.ShowName + "手动上传任务",
                    TaskCode = mt.ID,
                    Username = CustomerInfo.UserInfo.UserName,
                    CreateTime = System.DateTime.Now,
                    CompleteTime = null,
                    CurrStatus = enumTaskStatus.Init,
                    IsCompleted = false,
                    ErrorMsg = string.Empty,
                    ManualUploadTask = mt,
                    SubmitType = SubmitType.Manual,
                    TransferType = TransferStatus.Upload,
                    IsFirstUpload = true
                };
                LogHelper.WriteLog(string.Format("处理了一条新{0},TaskCode:{1}", task.TaskName, task.TaskCode));
                CustomerInfo.ClientTasks.Add(task);
                newei.Icon = "/CaldeRia;component/Images/mfolder.png";
                // The placeholder's Location is the current Location, "/" and the local folder
                // name. Its Uploading marker stays until the folder is reloaded from the server.
                newei.Location = customerExplorer.Location + "/" + dirname;
                newei.Type = EiType.Folder;
                newei.ModificationTime = System.DateTime.Now.ToString();
                // The Uploading marker makes rename, delete, download and library overwrite refuse
                // the placeholder.
                newei.TransmissionType = TransmissionType.Uploading;
                customerExplorer.FolderChildren.Add(newei);
                this.RefreshRight();
                loadPopup.Visibility = Visibility.Collapsed;
            }
            else
            {
                CustomMessageBox.Show("目录不存在，请选择一个正确的目录！");
            }
        }

        /// <summary>
        /// Multi-select file picker. The chosen paths are joined with ";" into txtFilePath, and
        /// Button_Click_4 splits them again.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "打开";
            dlg.Filter = "所有文件|*.*";
            dlg.Multiselect = true;

            if (dlg.ShowDialog() == true)
            {
                txtFilePath.Text = string.Join(";", dlg.FileNames);
            }
        }

        /// <summary>
        /// Confirms a file upload in three stages: local checks per file, a duplicate check by the
        /// platform through RA_MTMZCHECKFILENAME, then one ClientTask for all files plus a
        /// placeholder per file. Any failed check returns before anything is queued.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            //检查文件是否存在
            foreach (var item in txtFilePath.Text.Split(';'))
            {
                string name = Path.GetFileName(item);
                if (File.Exists(item))
                {
                    // A clash with an existing file Name, or with a task of the same name, asks
                    // the user. Anything but Yes cancels all files.
                    if (customerExplorer.FileChildren.FirstOrDefault(o => { return o.Name == name; }) != null||CustomerInfo.ClientTasks.Exists(o=>{return o.TaskName==name;}))
                    {
                        if (MessageBoxResult.Yes != CustomMessageBox.Show("服务器已存在名为\"" + name + "\"的文件。", "提示", MessageBoxButton.YesNoCancel))
                        {
                            return;
                        }
                    }
                    // In save mode each file name is also checked against the library, and a reply
                    // of exactly "True" cancels.
                    if (IsSaveResource)
                    {
                        //判断是否存在
                        var usernamepath = new { userSID = CustomerInfo.UserInfo.AccountSID, serverPath = name };
                        string result = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.IS_MEDIA_EXIST, Helper.ToJson(usernamepath));
                        if (result == "True")
                        {
                            CustomMessageBox.Show("媒资库中已存在名为\"" + name + "\"的文件。");
                            return;
                        }
                    }
                }
                else
                {
                    CustomMessageBox.Show(name + "文件不存在，请选择正确的文件路径！");
                    return;
                }
            }
            // The target is the library flag in save mode and the current folder's Location
            // otherwise.
            ManualUploadTask mt = ManualClsCreation.CreateUploadFiles(txtFilePath.Text.Split(';'), IsSaveResource ? CONSTANT.UPLOADTOASSETFOLDERFLAG : customerExplorer.Location);

            // The reply is read as a ManualUploadTask. Its AssetFileList entries with IsExist set
            // name the duplicates.
            string responseJson = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_MTMZCHECKFILENAME, Helper.ToJson(mt));
            var checkedTask = Helper.JsonToObject<ManualUploadTask>(responseJson);
            string duplicateNames = string.Empty;
            checkedTask.AssetFileList.Where(a => a.IsExist).ToList().ForEach(b =>
            {
                duplicateNames += "," + new FileInfo(b.Path).Name;
            });
            duplicateNames = duplicateNames.Trim(',');
            // Example: existing ".../a.mp4" and ".../b.mp4" give ",a.mp4,b.mp4", trimmed to
            // "a.mp4,b.mp4". The check runs in both modes.
            if (duplicateNames.Length > 0)
            {
                CustomMessageBox.Show("媒资库已存在名为\"" + duplicateNames + "\"的文件。");
                return;
            }

            // One task carries all the files under a fixed name.
            ClientTask task = new ClientTask()
            {
                TaskName = "手动上传任务",
                TaskCode = mt.ID,
                Username = CustomerInfo.UserInfo.UserName,
                CreateTime = System.DateTime.Now,
                CompleteTime = null,
                CurrStatus = enumTaskStatus.Init,
                IsCompleted = false,
                ErrorMsg = string.Empty,
                ManualUploadTask = mt,
                SubmitType = SubmitType.Manual,
                TransferType = TransferStatus.Upload
            };
            LogHelper.WriteLog(string.Format("处理了一条新手动上传文件任务,TaskCode:{0}", task.TaskCode));
            CustomerInfo.ClientTasks.Add(task);
            foreach (var item in txtFilePath.Text.Split(';'))
            {
                ExplorerInfo newei = new ExplorerInfo();
                // Each entry is named after the local file and placed in the current folder.
                newei.Name = Path.GetFileName(item);
                newei.ShowName = newei.Name;
                newei.FolderType = customerExplorer.FolderType;
                newei.Icon = "/CaldeRia;component/Images/mfile.png";
                // The name is appended with no separator, which relies on Location ending in "/"
                // as the root's does. Example: "/working/acct/P1/" and "a.mp4" give
                // "/working/acct/P1/a.mp4".
                newei.Location = customerExplorer.Location + newei.Name;
                newei.Type = EiType.File;
                newei.ModificationTime = System.DateTime.Now.ToString();
                newei.TransmissionType = TransmissionType.Uploading;
                customerExplorer.FileChildren.Add(newei); 
            }
            this.RefreshRight();
            loadPopup.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Fills the download target box from a folder picker.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbdSelectFold = new System.Windows.Forms.FolderBrowserDialog();
            if (fbdSelectFold.ShowDialog() == System.Windows.Forms.DialogResult.OK)//判断是否选择文件夹
            {
                if (fbdSelectFold.SelectedPath != string.Empty)
                {
                    txtDownFolderPath.Text = fbdSelectFold.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Confirms a download. For the selected items of each view that is showing, it asks before
        /// overwriting local copies and collects server files and folders by Location. It then
        /// queues one ClientTask built by CreateDownloadFiles, with the current folder's Location
        /// passed as the root. A busy item or a declined overwrite returns before anything is
        /// queued.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            List<DownloadFile> dlList = new List<DownloadFile>();
            List<DownloadFolder> dfList = new List<DownloadFolder>();
            string localpath = txtDownFolderPath.Text;
            if (lbFiles.Visibility == System.Windows.Visibility.Visible)
            {
                foreach (var item in lbFiles.SelectedItems)
                {
                    ExplorerInfo ei = (ExplorerInfo)item;
                    // Items whose marker is not Completed stop the whole download.
                    if (ei.TransmissionType == TransmissionType.Completed)
                    {
                        if (ei.Type == EiType.File)
                        {
                            string filename = Path.GetFileName(ei.Location);
                            // Example: "D:\dl\" is trimmed to "D:\dl", and adding "\a.mp4" gives
                            // "D:\dl\a.mp4".
                            if (File.Exists(localpath.TrimEnd('\\') + "\\" + filename))
                            {
                                // The popup is hidden before the question and stays hidden if the
                                // user declines.
                                loadPopup.Visibility = Visibility.Collapsed;
                                if (MessageBoxResult.Yes != CustomMessageBox.Show("本地已存在名为：\"" + filename + "\"的文件，是否覆盖？", "操作确认", MessageBoxButton.YesNo))
                                    return;
                            }
                            DownloadFile df = new DownloadFile();
                            df.Path = ei.Location;
                            dlList.Add(df);
                        }
                        if (ei.Type == EiType.Folder)
                        {
                            string dirname = Path.GetDirectoryName(ei.Location);
                            if (Directory.Exists(localpath.TrimEnd('\\') + "\\" + dirname))
                            {
                                loadPopup.Visibility = Visibility.Collapsed;
                                if (MessageBoxResult.Yes != CustomMessageBox.Show("本地已存在名为：\"" + dirname + "\"的文件夹，是否覆盖？", "操作确认", MessageBoxButton.YesNo))
                                    return;
                            }
                            DownloadFolder df = new DownloadFolder();
                            df.Path = ei.Location;
                            dfList.Add(df);
                        }
                    }
                    else
                    {
                        CustomMessageBox.Show("请等待其他操作执行完毕，再执行此操作。");
                        return;
                    }
                }

            }
            // This is not an else branch, so items selected in both views are collected when both
            // are showing.
            if (dgServerFile.Visibility == System.Windows.Visibility.Visible)
            {
                foreach (var item in dgServerFile.SelectedItems)
                {
                    ExplorerInfo ei = (ExplorerInfo)item;
                    if (ei.TransmissionType == TransmissionType.Completed)
                    {
                        if (ei.Type == EiType.File)
                        {
                            string filename = Path.GetFileName(ei.Location);
                            if (File.Exists(localpath.TrimEnd('\\') + "\\" + filename))
                            {
                                loadPopup.Visibility = Visibility.Collapsed;
                                if (MessageBoxResult.Yes != CustomMessageBox.Show("本地已存在名为：\"" + filename + "\"的文件，是否覆盖？", "操作确认", MessageBoxButton.YesNo))
                                    return;
                            }
                            DownloadFile df = new DownloadFile();
                            df.Path = ei.Location;
                            dlList.Add(df);
                        }
                        if (ei.Type == EiType.Folder)
                        {

                            string dirname = Path.GetDirectoryName(ei.Location);
                            if (Directory.Exists(localpath.TrimEnd('\\') + "\\" + dirname))
                            {
                                loadPopup.Visibility = Visibility.Collapsed;
                                if (MessageBoxResult.Yes != CustomMessageBox.Show("本地已存在名为：\"" + dirname + "\"的文件夹，是否覆盖？", "操作确认", MessageBoxButton.YesNo))
                                    return;
                            }
                            DownloadFolder df = new DownloadFolder();
                            df.Path = ei.Location;
                            dfList.Add(df);
                        }
                    }
                    else
                    {
                        CustomMessageBox.Show("请等待其他操作执行完毕，再执行此操作。");
                        return;
                    }
                }
            }

            ManualDownloadTask mdt = ManualClsCreation.CreateDownloadFiles(dlList, dfList, localpath, customerExplorer.Location);
            // A null task queues nothing and leaves the popup open.
            if (mdt != null)
            {
                ClientTask task = new ClientTask()
                {
                    TaskName = "手动下载任务",
                    TaskCode = mdt.ID,
                    Username = CustomerInfo.UserInfo.UserName,
                    CreateTime = System.DateTime.Now,
                    CompleteTime = null,
                    CurrStatus = enumTaskStatus.Init,
                    IsCompleted = false,
                    ErrorMsg = string.Empty,
                    ManualDownloadTask = mdt,
                    SubmitType = SubmitType.Manual,
                    TransferType = TransferStatus.Download,
                    IsVisible = true
                };
                LogHelper.WriteLog(string.Format("处理了一条新手动下载文件任务,TaskCode:{0}", task.TaskCode));
                CustomerInfo.ClientTasks.Add(task);
                this.RefreshRight();
                loadPopup.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Hides the popup and leaves IsSaveResource and the path boxes as they are. The buttons
        /// that open the popup clear the boxes.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            loadPopup.Visibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// Shows the main window's guide overlay for this page. The cast throws if the hosting
        /// window is not a MainWindow.
        /// </summary>
        private void btnOperationGuide_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = (MainWindow)System.Windows.Window.GetWindow(this);
            mainWindow.operationGuide.OperationGuidePageName = "ucManualTask";
            mainWindow.operationGuide.PageName = CONSTANT.OPERATIONGUIDEPAGENAME;
            mainWindow.operationGuide.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Dropped files show a link cursor, and anything else shows copy.
        /// </summary>
        private void lbFiles_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Link;
            else
                e.Effects = DragDropEffects.Copy;
        }

        private void lbFiles_Drop(object sender, DragEventArgs e)
        {

        }

        /// <summary>
        /// The grid takes only file drops. Other data shows the no-drop cursor.
        /// </summary>
        private void dgServerFile_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Link;
            else
                e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Turns a drop into uploads through the popup's confirm handlers: the first dropped folder
        /// goes through Button_Click_2 and all dropped files through Button_Click_4. IsSaveResource
        /// keeps the value set when the popup was last opened, so a drop after save-to-library
        /// targets the library.
        /// </summary>
        private void dgServerFile_Drop(object sender, DragEventArgs e)
        {
            Array data = (Array)e.Data.GetData(DataFormats.FileDrop);
            List<string> dirList = new List<string>();
            List<string> fileList = new List<string>();
            foreach (var item in data)
            {
                if (Directory.Exists(item.ToString()))
                {
                    dirList.Add(item.ToString());
                }
                if (File.Exists(item.ToString()))
                {
                    fileList.Add(item.ToString());
                }
            }
            // Only the first folder is uploaded. Any further dropped folders are not used.
            if (dirList.Count > 0)
            {
                txtFolderPath.Text = dirList[0];
                Button_Click_2(null, null);
            }
            if (fileList.Count > 0)
            {
                txtFilePath.Text = string.Join(";", fileList.ToArray());
                Button_Click_4(null, null);
            }
        }


        /// <summary>
        /// These signatures match ServerDownLoad.Download and LocalUpLoad.Upload (server path, then
        /// local path), so both can be started with BeginInvoke. The bool result comes back through
        /// EndInvoke.
        /// </summary>
        private delegate bool AsyncDownloaddelegate(string serverPath, string localPath);

        private delegate bool AsyncUploaddelegate(string serverPath, string localPath);
    }
}
