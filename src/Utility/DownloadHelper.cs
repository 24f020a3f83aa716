/*
 * Defines event argument types for a download process. One type carries the current DownLoadState.
 * Another carries an exception, the DownLoadState in which it occurred and a settable
 * ExceptionAction. The third carries a Thread. ExceptionAction is the only member of the three
 * that can be changed after construction.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace CaldeRia.Utility
{
    /// <summary>
    /// 下载异常事件参数
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        private Exception _Exception = null;
        private ExceptionActions _ExceptionAction;
        private DownLoadState _DownloadState;
        /// <summary>
        /// 当前文件章发生异常的状态
        /// </summary>
        public DownLoadState DownloadState
        {
            get { return _DownloadState; }
        }

        /// <summary>
        /// 异常
        /// </summary>
        public Exception Exception
        {
            get { return _Exception; }
        }

        /// <summary>
        /// 异常处理方式
        /// </summary>
        public ExceptionActions ExceptionAction
        {
            get { return _ExceptionAction; }
            // This is the only writable member, so an event handler can record its chosen handling
            // on the argument object that the raiser passed in.
            set { _ExceptionAction = value; }
        }


        /// <summary>
        /// 构造异常事件参数对象
        /// </summary>
        /// <param name="e"></param>
        internal ExceptionEventArgs(Exception e, DownLoadState DownloadState)
        {
            _Exception = e;
            _DownloadState = DownloadState;
        }
    }
    /// <summary>
    /// 下载事件参数
    /// </summary>
    public class DownLoadEventArgs : EventArgs
    {
        private DownLoadState _DownloadState;
        /// <summary>
        /// 当前正在进行的状态
        /// </summary>
        public DownLoadState DownloadState
        {
            get { return _DownloadState; }
        }

        /// <summary>
        /// This constructor is public, while the ExceptionEventArgs constructor is internal and can
        /// only be called from within the same assembly.
        /// </summary>
        public DownLoadEventArgs(DownLoadState DownloadState)
        {
            _DownloadState = DownloadState;
        }
    }
    /// <summary>
    /// 线程运行事件参数
    /// </summary>
    public class ThreadProcessEventArgs : EventArgs
    {
        private Thread _thread;
        public Thread thread { get { return _thread; } }
        public ThreadProcessEventArgs(Thread thread)
        {
            _thread = thread;
        }
    }
}
