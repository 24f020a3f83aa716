namespace CaldeRia.Utility
{
    /// <summary>
    /// 当前下载的状态，由 DownLoadEventArgs / ExceptionEventArgs 携带
    /// </summary>
    public class DownLoadState
    {
    }
}
