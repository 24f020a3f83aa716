/*
 * Runs a step-by-step guide overlay. Pages from PageName are visited in order by MenuIndex, and
 * the steps within a page by CustomerIndex, matched against the PageName and PageIndex of the
 * entries in OperationGuideList. ShowOperationGuide draws the matching step and moves on to the
 * next page when the current page has no such step. Becoming visible restarts at the first step,
 * and Next, Back and Close move or hide the guide.
 */
namespace CaldeRia.Controls
{
    using System;
    using System.Linq;
    using CaldeRia.ClassLib;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Collections.Generic;

    /// <summary>
    /// ucOperationGuide.xaml 的交互逻辑
    /// </summary>
    public partial class ucOperationGuide : UserControl
    {
        private string operationGuidePageName;
        /// <summary>
        /// 当前菜单页名称
        /// </summary>
        public string OperationGuidePageName { get=>this.operationGuidePageName; set=>this.operationGuidePageName=value; }

        /// <summary>
        /// Must be assigned before the control becomes visible, since ShowOperationGuide reads its
        /// Count first; its order sets the order in which pages are visited.
        /// </summary>
        private List<string> pageName;
        /// <summary>
        /// 菜单栏列表
        /// </summary>
        public List<string> PageName { get=>this.pageName; set=>this.pageName=value; }

        /// <summary>
        /// 当前菜单页下标
        /// </summary>
        public int CustomerIndex = 0;

        /// <summary>
        /// 菜单下标
        /// </summary>
        public int MenuIndex = 0;

        /// <summary>
        /// 操作指南列表
        /// </summary>
        public List<OperationGuideInfo> OperationGuideList = CaldeRia.Utility.LocalInfo<List<OperationGuideInfo>>.Load(CaldeRia.Utility.CONSTANT.OPERATIONGUIDE_GLOBALFILENAME);

        public ucOperationGuide()
        {
            this.InitializeComponent();
            this.btnBack.IsEnabled = false;

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// 窗体一打开就获取数据并初始化界面 
        /// </summary>
        private void main_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler runs on both showing and hiding; only showing resets the position, so
            // each opening starts again at the first step.
            if (this.IsVisible)
            {
                this.CustomerIndex = 0;
                this.MenuIndex = 0;
                this.ShowOperationGuide();
            }
        }


        /// <summary>
        /// 展示操作指南
        /// </summary>
        public void ShowOperationGuide()
        {   
            // Back is enabled on every step except step 0 of the first page.
            if (this.CustomerIndex != 0 || this.MenuIndex != 0)
            {
                this.btnBack.IsEnabled = true;
            }
            else
            {
                this.btnBack.IsEnabled = false;
            }

            // MenuIndex equal to the count means every page has been passed, so the guide hides
            // itself.
            if (this.PageName.Count == this.MenuIndex)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {

                this.OperationGuidePageName = this.PageName[this.MenuIndex];

                // Find returns the first entry with this page name and step index, or null when
                // the page has no such step.
                var guideStep = this.OperationGuideList.Find(o => o.PageIndex == this.CustomerIndex && o.PageName == this.OperationGuidePageName);  
                if (guideStep!=null )
                {
                    this.gdOperationGuide.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/CaldeRia;component" + guideStep.ImagePath)));
                    this.gd1.Margin = new Thickness(guideStep.OperableLeft, guideStep.OperableTop, 0, 0);
       
                    this.btnClose.Margin = new Thickness(guideStep.CloseLeft,guideStep.CloseTop,0,0);
                }
                else
                {
                    if (this.PageName == null || MenuIndex >= this.PageName.Count)
                    {
                        this.Visibility = Visibility.Collapsed;
                        this.CustomerIndex = 0;
                        this.MenuIndex = 0;
                        this.OperationGuidePageName = this.PageName[this.MenuIndex];
                    }
                    else
                    {
                        // No step at this index ends the current page, so the guide tries step 0
                        // of the next page. With pages A and B, where A has steps 0 and 1, Next on
                        // A step 1 gives index 2, finds nothing and lands on B step 0.
                        this.OperationGuidePageName = this.PageName[this.MenuIndex];
                        this.CustomerIndex = 0;
                        this.MenuIndex++;
                        this.ShowOperationGuide();
                    } 
                    
                }
            }
        }


        /// <summary>
        /// 下一吧
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Only the step index grows here; ShowOperationGuide handles running past a page's
            // last step.
            this.CustomerIndex++;
            this.ShowOperationGuide();
        }


        /// <summary>
        /// 关闭
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// 上一步
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Within a page, Back moves one step down; at a page's first step it goes to the
            // previous page instead.
            if (this.CustomerIndex != 0)
            {
                this.CustomerIndex--;
            }
            else
            {
                if (this.MenuIndex != 0)
                {
                    this.MenuIndex--;
                    this.OperationGuidePageName = this.PageName[this.MenuIndex];
                    // Going back from a page's first step lands on the previous page's last step,
                    // its highest PageIndex, or step 0 when that page has none.
                    CustomerIndex = this.OperationGuideList.FindAll(o => o.PageName == this.OperationGuidePageName).Select(o => o.PageIndex).DefaultIfEmpty(0).Max();
                }
                else
                {
                    this.btnNext.IsEnabled = false;
                    return;
                }
            }
            this.ShowOperationGuide();
        }

    }
}
