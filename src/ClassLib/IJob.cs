/*
 * Runs a subclass's DoJob in the background and publishes the job's state, progress, messages,
 * error text and timestamps through properties that raise PropertyChanged. DoJobAsync creates one
 * BackgroundWorker on first use. Its DoWork handler runs DoJob on a separate thread through a
 * delegate and polls every 100 ms, and bw_RunWorkerCompleted then decides whether the run counts
 * as completed. Suspend requests cancellation and sets the suspended flag, while Resume only
 * clears that flag. GetProgress and GetInstantMessaging start the job whenever it is neither
 * running, suspended nor completed, so polling them launches or relaunches it.
 */
using System;
using System.ComponentModel;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 后台任务
    /// </summary>
    public abstract class IJob : INotifyPropertyChanged
    {
        #region 成员变量
        /// <summary>
        /// The constructor, Suspend and DoJobAsync write this field directly rather than through
        /// IsRunning, so those changes raise no PropertyChanged; bw_RunWorkerCompleted uses the
        /// setter.
        /// </summary>
        private bool isRunning;     //任务正在运行中
        private bool isCompleted;   //任务是否处理完
        private bool isFirstUpload; //是否是第一次上传
        private string instantMessaging;//实时显示上传，下载，转码的各种状态，目前可能显示 剩余XXMB  XX MB/S 转码中
        private string errorMsg;    //在任务过程中出现出错信息
        private Decimal progress;   //任务进度0~1
        private DateTime createTime;    //任务创建时间
        /// <summary>
        /// Stays null until bw_RunWorkerCompleted accepts a run as completed or DoJobCompleted
        /// runs.
        /// </summary>
        private DateTime? completeTime;     //任务完成时间
        /// <summary>
        /// While true, GetProgress and GetInstantMessaging do not restart the job, and a run that
        /// finishes is not marked completed.
        /// </summary>
        private bool isSuspended;   //任务是否已经暂停。
        #endregion

        #region 抽象方法
        /// <summary>
        /// 子类实现该方法完成任务的具体细节
        /// </summary>
        protected abstract bool DoJob();
        #endregion

        #region 公共属性
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 当属性发生改动的时候调用
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged(String propertyName)
        {
            // Handlers run synchronously on whichever thread sets a property, so setters called
            // inside DoJob raise events on a thread-pool thread rather than on the thread that
            // started the job.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 任务是否正在运行中
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set
            {
                isRunning = value;
                NotifyPropertyChanged("IsRunning");
            }
        }
        /// <summary>
        /// 任务是否已完成
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return isCompleted;
            }
            set
            {
                isCompleted = value;
                NotifyPropertyChanged("IsCompleted");
            }
        }
        /// <summary>
        /// 任务是否是第一次上传
        /// </summary>
        public bool IsFirstUpload
        {
            get { return isFirstUpload; }
            set { isFirstUpload = value; NotifyPropertyChanged("IsFirstUpload"); }
        }
        /// <summary>
        /// 实时显示消息，目前可能显示 剩余XXMB  XX MB/S 转码中
        /// </summary>
        public string InstantMessaging
        {
            get { return instantMessaging; }
            set { instantMessaging = value; NotifyPropertyChanged("InstantMessaging"); }
        }
        /// <summary>
        /// 任务在过程中发生的错误信息
        /// </summary>
        public string ErrorMsg
        {
            get
            {
                return errorMsg;
            }
            set
            {
                errorMsg = value;
                NotifyPropertyChanged("ErrorMsg");
            }
        }
        /// <summary>
        /// 任务进度
        /// </summary>
        public Decimal Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
                NotifyPropertyChanged("Progress");
            }
        }
        /// <summary>
        /// 任务的创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return createTime;
            }
            set
            {
                createTime = value;
                NotifyPropertyChanged("CreateTime");
            }
        }
        /// <summary>
        /// 任务完成的时间
        /// </summary>
        public DateTime? CompleteTime
        {
            get
            {
                return completeTime;
            }
            set
            {
                completeTime = value;
                NotifyPropertyChanged("CompleteTime");
            }
        }
        /// <summary>
        /// 任务是否已经暂停。
        /// </summary>
        public bool IsSuspended
        {
            get
            {
                return isSuspended;
            }
            set
            {
                isSuspended = value;
                NotifyPropertyChanged("IsSuspended");
            }
        }
        #endregion

        #region 虚方法
        /// <summary>
        /// 暂停
        /// </summary>
        public virtual void Suspend()
        {
            // CancelAsync only sets CancellationPending; bw_DoWork then flags the run as cancelled
            // but still waits for DoJob to return.
            if (bw != null) bw.CancelAsync();
            IsSuspended = true;
            isRunning = false;
        }
        /// <summary>
        /// 恢复
        /// </summary>
        public virtual void Resume()
        {
            // The worker is not started here; a later GetProgress or GetInstantMessaging call does
            // that if the job is neither running nor completed.
            IsSuspended = false;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public IJob()
        {
            CreateTime = DateTime.Now;
            CompleteTime = null;
            isRunning = false;
            isCompleted = false;
            ErrorMsg = string.Empty;
            Progress = 0;
            IsSuspended = false;
        }
        #endregion

        #region 异步执行
        //异步执行的类
        BackgroundWorker bw = null;

        /// <summary>
        /// BackgroundWorker中的所关联的事件
        /// 执行任务
        /// </summary>
        protected void bw_DoWork(object sender, DoWorkEventArgs e)
        {

            // DoJob runs through the delegate on another thread, so this worker thread stays free
            // to poll CancellationPending while the job works.
            Func<bool> mi = DoJob;
            IAsyncResult call = mi.BeginInvoke(null, null);
            while (!call.IsCompleted)
            {
                //if have called cancel method then call background worker thread cancellation
                if (bw.CancellationPending)
                {
                    // Once this is set, RunWorkerCompleted reports Cancelled even if DoJob later
                    // returns true, so the run is not marked completed.
                    e.Cancel = true;                 
                }
                System.Threading.Thread.Sleep(100);
            }
            // EndInvoke passes DoJob's exception or result on to bw_RunWorkerCompleted.
            e.Result = mi.EndInvoke(call);
        }

        /// <summary>
        /// 异步执行任务
        /// </summary>
        public void DoJobAsync()
        {
            // Only the field is checked here; RunWorkerAsync throws InvalidOperationException if
            // the worker is still busy, which GetProgress and GetInstantMessaging avoid by testing
            // IsBusy first.
            if (!isRunning)
            {
                // The worker is built once and reused for every later start, so its handlers are
                // attached only once.
                if (bw == null)
                {
                    bw = new BackgroundWorker();
                    //是否设置BackgroundWorker的CancelAsync生效
                    bw.WorkerSupportsCancellation = true;
                    // assign the eventhandler for DoWork event
                    bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                    //任务完成回调函数
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                }
                bw.RunWorkerAsync();
                isRunning = true;
            }
        }

        /// <summary>
        /// 同步异步完成回调
        /// </summary>
        /// <param name="e"></param>
        protected virtual void bw_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // A run that was suspended, cancelled, failed, returned false or left an ErrorMsg is
            // not marked completed, so GetProgress and GetInstantMessaging may start it again
            // later.
            if (!isSuspended && !e.Cancelled && e.Error == null && (bool)e.Result && string.IsNullOrEmpty(ErrorMsg))
            {
                // Reaching here means the Cancelled and Error checks passed before e.Result was
                // cast; reading Result first would throw when the run was cancelled or failed.
                IsRunning = false;
                IsCompleted = true;
                CompleteTime = DateTime.Now;
                Progress = 1;
            }
            else
            {
                // Progress keeps whatever value the run last reached.
                IsRunning = false;
            }
        }

        /// <summary>
        /// 异步完成回调
        /// </summary>
        /// <param name="ar"></param>
        protected virtual void DoJobCompleted(IAsyncResult ar)
        {
            // Unlike bw_RunWorkerCompleted, this marks the job completed without checking
            // suspension, errors or the result.
            IsRunning = false;
            IsCompleted = true;
            CompleteTime = DateTime.Now;
            Progress = 1;
        }
        #endregion

        #region 获取进度

        /// <summary>
        /// 获取任务进度
        /// </summary>
        /// <returns></returns>
        public virtual Decimal GetProgress()
        {
            // Reading progress also serves as the trigger that starts an idle job; for example, a
            // new job with all three flags false starts on its first poll.
            if (!IsRunning && !IsSuspended && !IsCompleted)
            {
                // IsBusy is checked because Suspend clears isRunning while the worker may still be
                // waiting for DoJob.
                if (bw == null || !bw.IsBusy)
                    DoJobAsync();
            }
            // The base class tracks no real progress and always answers 0; ManualDownLoadJob
            // computes its own value after calling this.
            return 0;
        }

        /// <summary>
        /// Works like GetProgress: it starts an idle job and returns an empty string.
        /// </summary>
        public virtual string GetInstantMessaging()
        {

            if (!IsRunning && !IsSuspended && !IsCompleted)
            {
                //尚未开始             
                if (bw == null || !bw.IsBusy)
                    DoJobAsync();
            }
            return "";
        }
        #endregion
    }
}
