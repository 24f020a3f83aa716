/*
 * Plain data holder for one step of an operation guide: a page name and index, an image path, a
 * remark, and two Left/Top pairs of doubles, one for an operable spot and one for a close control.
 * No property validates or derives anything; each stores what it is given, so ranges and units
 * rest with whoever fills and reads it.
 */
namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 操作引导类
    /// </summary>
    public class OperationGuideInfo
    {
        private string pageName;
        public string PageName
        {
            get { return pageName; }
            set { pageName = value; }
        }

        private string imagePath;
        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        private double operableLeft;
        public double OperableLeft
        {
            get { return operableLeft; }
            set { operableLeft = value; }
        }

        private double operableTop;
        public double OperableTop
        {
            get { return operableTop; }
            set { operableTop = value; }
        }

        private double closeLeft;
        public double CloseLeft
        {
            get { return closeLeft; }
            set { closeLeft = value; }
        }

        private double closeTop;
        public double CloseTop
        {
            get { return closeTop; }
            set { closeTop = value; }
        }

        private string remark;
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        private int pageIndex;
        /// <summary>
        /// Nothing here enforces unique indexes or a starting value.
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }
    }
}
