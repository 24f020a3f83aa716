namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 平台请求状态码：上传过程中报给 filediff/updateRequest，并与 ManualTrans/getstatus 返回的 status 文本比较
    /// </summary>
    public enum enumTaskStatus2
    {
        /// <summary>
        /// 正在打包上传文件
        /// </summary>
        UploadingZipFlie = 1,
        /// <summary>
        /// 打包完成
        /// </summary>
        ComplteZipSubmit = 2,
        /// <summary>
        /// 正在上传压缩包到服务器
        /// </summary>
        UploadingZipFlieServer = 3,
        /// <summary>
        /// 服务器开始渲染
        /// </summary>
        SeverRenderFile = 4,
        /// <summary>
        /// 手动传输处理完成
        /// </summary>
        ManualUploadSuccess = 5,
        /// <summary>
        /// 服务器解压（打包）出错
        /// </summary>
        UnZipException = -1
    }
}
