namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 文件传输类
    /// </summary>
    public enum TransferStatus
    {
        /// <summary>
        /// 上传文件
        /// </summary>
        Upload = 0,
        /// <summary>
        /// 下载文件
        /// </summary>
        Download = 1
    }
}
