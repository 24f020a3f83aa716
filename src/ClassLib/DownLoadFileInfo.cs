namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 下载的文件信息
    /// </summary>
    public class DownLoadFileInfo
    {
        /// <summary>
        /// job ID和序号
        /// </summary>
        private string _jobId_sequenceNum;
        /// <summary>
        /// job ID和序号
        /// </summary>
        public string jobId_sequenceNum
        {
            // The job id and the sequence number are joined in one string; any split is left to
            // the caller.
            get { return _jobId_sequenceNum; }
            set { _jobId_sequenceNum = value; }
        }

        /// <summary>
        /// 任务编码
        /// </summary>
        private string _taskCode;
        /// <summary>
        /// 任务编码
        /// </summary>
        public string taskCode
        {
            get { return _taskCode; }
            set { _taskCode = value; }
        }

        /// <summary>
        /// 源文件目录
        /// </summary>
        private string _fileFullPath;
        /// <summary>
        /// 源文件目录
        /// </summary>
        public string fileFullPath
        {
            // fileFullPath is the source location and localPath the save target; they are set
            // independently.
            get { return _fileFullPath; }
            set { _fileFullPath = value; }
        }

        /// <summary>
        /// 本地保存文件目录
        /// </summary>
        private string _localPath;
        /// <summary>
        /// 本地保存文件目录
        /// </summary>
        public string localPath
        {
            get { return _localPath; }
            set { _localPath = value; }
        }


        /// <summary>
        /// 能否下载成功
        /// </summary>
        private bool _canDownload;
        /// <summary>
        /// 能否下载成功
        /// </summary>
        public bool canDownload
        {
            // A value type, so it reads false until it is set explicitly.
            get { return _canDownload; }
            set { _canDownload = value; }
        }
    }
}
