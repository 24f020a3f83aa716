/*
 * Carries the page number reached by a page change, as a routed event argument.
 */
namespace CaldeRia.Controls
{
    using System.Windows;

    public class PageChangedEventArgs : RoutedEventArgs
    {
        private int currentPageIndex;
        /// <summary>
        /// 当前页码
        /// </summary>
        public int CurrentPageIndex { get=>this.currentPageIndex; set=>this.currentPageIndex=value; }
    }
}
