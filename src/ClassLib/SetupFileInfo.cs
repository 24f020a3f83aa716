/*
 * Pairs a setup file's source path with its target path as two plain string properties, with no
 * check that either is set or exists.
 */
namespace CaldeRia.ClassLib
{
    public class SetupFileInfo
    {
        /// <summary>
        /// 源路径
        /// </summary>
        private string _SetupFileSourcePath;

        public string SetupFileSourcePath
        {
            get { return _SetupFileSourcePath; }
            set { _SetupFileSourcePath = value; }
        }

        /// <summary>
        /// 目标路径
        /// </summary>
        private string _SetupFileTargetPath;

        public string SetupFileTargetPath
        {
            get { return _SetupFileTargetPath; }
            set { _SetupFileTargetPath = value; }
        }

    }
}
