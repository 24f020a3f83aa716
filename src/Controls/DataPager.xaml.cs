/*
 * A paging bar whose page size, current page and total count drive a text readout and four
 * navigation buttons. Each property setter stores its value and redraws through UpdateView, so the
 * buttons' enabled state follows the latest values. Button clicks go through GoToPage, which drops
 * invalid targets, lets PageChanging handlers cancel, then sets PageIndex and raises PageChanged.
 * Setting PageIndex directly from code raises neither event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CaldeRia.Controls
{
    /// <summary>
    /// 分页控件：PageIndex 从 1 开始；翻页前触发可取消的 PageChanging，翻页后触发 PageChanged
    /// </summary>
    public partial class DataPager : UserControl
    {
        private int pageSize = 10;
        private int pageIndex = 1;
        private int totalCount;

        public event PageChangingRouteEventHandler PageChanging;
        public event PageChangedRouteEventHandler PageChanged;

        public DataPager()
        {
            InitializeComponent();
            UpdateView();
        }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; UpdateView(); }
        }

        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; UpdateView(); }
        }

        /// <summary>
        /// 总条数
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set { totalCount = value; UpdateView(); }
        }

        /// <summary>
        /// 总页数，没有数据时为 1
        /// </summary>
        public int PageCount
        {
            // Rounds up: 25 items at 10 per page gives (25 + 9) / 10 = 3 pages; 0 items gives 0,
            // which Math.Max lifts to 1.
            get { return Math.Max(1, (totalCount + pageSize - 1) / pageSize); }
        }

        private void GoToPage(int newPageIndex)
        {
            // Targets outside 1..PageCount, or equal to the current page, return before any event
            // is raised. So First on page 1 and Last on the last page do nothing.
            if (newPageIndex == pageIndex || newPageIndex < 1 || newPageIndex > PageCount)
                return;
            PageChangingEventArgs changing = new PageChangingEventArgs() { OldPageIndex = pageIndex, NewPageIndex = newPageIndex };
            if (PageChanging != null)
                PageChanging(this, changing);
            // A PageChanging handler sets IsCancel to keep the current page, and then PageChanged
            // is not raised either.
            if (changing.IsCancel)
                return;
            // Going through the property refreshes the readout and buttons before PageChanged
            // handlers run.
            PageIndex = newPageIndex;
            if (PageChanged != null)
                PageChanged(this, new PageChangedEventArgs() { CurrentPageIndex = pageIndex });
        }

        private void UpdateView()
        {
            tbTotal.Text = "共 " + totalCount + " 条";
            tbPage.Text = pageIndex + " / " + PageCount;
            btnFirst.IsEnabled = btnPrev.IsEnabled = pageIndex > 1;
            btnNext.IsEnabled = btnLast.IsEnabled = pageIndex < PageCount;
        }

        private void btnFirst_Click(object sender, RoutedEventArgs e)
        {
            GoToPage(1);
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            GoToPage(pageIndex - 1);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            GoToPage(pageIndex + 1);
        }

        private void btnLast_Click(object sender, RoutedEventArgs e)
        {
            GoToPage(PageCount);
        }
    }
}
