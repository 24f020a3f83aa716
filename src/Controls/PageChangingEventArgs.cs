/*
 * Carries the old and new page numbers of a page move as a routed event argument, together with a
 * settable cancel flag.
 */
namespace CaldeRia.Controls
{
    using System.Windows;

    public class PageChangingEventArgs : RoutedEventArgs
    {
        private int oldPageIndex;
        /// <summary>
        /// 旧页码
        /// </summary>
        public int OldPageIndex { get=>this.oldPageIndex; set=>this.oldPageIndex=value; }

        private int newPageIndex;
        /// <summary>
        /// 新页码
        /// </summary>
        public int NewPageIndex { get=>this.newPageIndex; set=>this.newPageIndex=value; }

        private bool isCancel;
        /// <summary>
        /// 取消跳转标记
        /// </summary>
        public bool IsCancel { get=>this.isCancel; set=>this.isCancel=value; }
    }
}
