/*
 * Holds the state of one client-side task as an object that reports property changes and can be
 * XML-serialized. The XmlInclude attributes register the concrete job types that may sit behind
 * its IJob-typed properties. Most properties store their backing field and then raise
 * PropertyChanged with their own name, so bound views refresh on each assignment. The task holds
 * up to five job references. Suspend and Resume pass a pause or restart on to four of them and
 * keep IsSuspend in step, and that flag blocks repeated calls. ProjectInfo is a separate pair of
 * code and name strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 客户端的任务类
    /// </summary>
    [XmlInclude(typeof(ZipJob))]
    [XmlInclude(typeof(DownloadJob))]
    [XmlInclude(typeof(UploadJob))]
    [XmlInclude(typeof(ManualDownLoadJob))]
    [XmlInclude(typeof(MD5Job))]
    [XmlInclude(typeof(List<string>))]
    [XmlInclude(typeof(IJob))]
    public class ClientTask : INotifyPropertyChanged
    {
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called by every notifying setter after the field is stored. It does not compare old and
        /// new values, so assigning the same value again still raises the event. Because it is
        /// public, callers can also raise a change for any name by hand.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, and the call returns without doing
            // anything.
            if (PropertyChanged != null) 
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 任务名称
        /// </summary>
        private string taskName;
        public string TaskName { get { return taskName; } set { taskName = value; NotifyPropertyChanged("TaskName"); } }
        /// <summary>
        /// 人工下载列表
        /// </summary>
        private List<string> downLoadList;
        /// <summary>
        /// Only the setter notifies. Replacing the whole list raises PropertyChanged, but adding
        /// items to or removing items from the current list raises nothing.
        /// </summary>
        public List<string> DownLoadList { get { return downLoadList; } set { downLoadList = value; NotifyPropertyChanged("DownLoadList"); } }
        /// <summary>
        /// 任务机器码
        /// </summary>
        private string taskCode;
        public string TaskCode { get { return taskCode; } set { taskCode = value; NotifyPropertyChanged("TaskCode"); } }

        /// <summary>
        /// 是否是第一次上传，使用HASH判断
        /// </summary>
        private bool isFirstUpload;
        public bool IsFirstUpload
        {
            get { return isFirstUpload; }
            set
            {
                isFirstUpload = value;
                NotifyPropertyChanged("IsFirstUpload");
            }
        }

        /// <summary>
        /// 该任务的上一个版本任务编号（如果有）
        /// </summary>
        private string oldTaskCode;
        public string OldTaskCode 
        {
            get { return oldTaskCode; }
            set
            {
                oldTaskCode = value;
                NotifyPropertyChanged("OldTaskCode");
            }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        private string username;
        public string Username { get { return username; } set { username = value; NotifyPropertyChanged("Username"); } }
        /// <summary>
        /// 任务是否已经完成
        /// </summary>
        private bool isCompleted;
        public bool IsCompleted { get { return isCompleted; } set { isCompleted = value; NotifyPropertyChanged("IsCompleted"); } }
        /// <summary>
        /// 任务记录的错误信息
        /// </summary>
        private string errorMsg;
        public string ErrorMsg { get { return errorMsg; } set { errorMsg = value; NotifyPropertyChanged("ErrorMsg"); } }
        /// <summary>
        /// 任务文件MD5生成任务
        /// </summary>
        private IJob mD5Job;
        public IJob MD5Job { get { return mD5Job; } set { mD5Job = value; NotifyPropertyChanged("MD5Job"); } }
        /// <summary>
        /// 任务压缩任务
        /// </summary>
        private IJob zipJob;
        public IJob ZipJob { get { return zipJob; } set { zipJob = value; NotifyPropertyChanged("ZipJob"); } }
        /// <summary>
        /// 任务传输任务
        /// </summary>
        private IJob uploadJob;
        public IJob UploadJob { get { return uploadJob; } set { uploadJob = value; NotifyPropertyChanged("UploadJob"); } }
        /// <summary>
        /// 渲染任务
        /// </summary>
        private IJob renderingJob;
        public IJob RenderingJob { get { return renderingJob; } set { renderingJob = value; NotifyPropertyChanged("RenderingJob"); } }
        /// <summary>
        /// 下载任务
        /// </summary>
        private IJob downloadJob;
        public IJob DownloadJob { get { return downloadJob; } set { downloadJob = value; NotifyPropertyChanged("DownloadJob"); } }
        /// <summary>
        /// 任务当前状态
        /// </summary>
        private enumTaskStatus currStatus;
        public enumTaskStatus CurrStatus { get { return currStatus; } set { currStatus = value; NotifyPropertyChanged("CurrStatus"); } }
        /// <summary>
        /// 任务详细信息
        /// </summary>
        private TaskDetail taskDetailInfo;
        public TaskDetail TaskDetailInfo { get { return taskDetailInfo; } set { taskDetailInfo = value; NotifyPropertyChanged("TaskDetailInfo"); } }
        
        /// <summary>
        /// These three auto-properties do not call NotifyPropertyChanged, so setting them raises no
        /// PropertyChanged and bound views are not told of the change.
        /// </summary>
        public TaskDesc TaskDesc { get; set; }
        public ManualUploadTask ManualUploadTask { get; set; }
        public ManualDownloadTask ManualDownloadTask { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime createTime;
        public DateTime CreateTime { get { return createTime; } set { createTime = value; NotifyPropertyChanged("CreateTime"); } }
        /// <summary>
        /// 完成时间
        /// </summary>
        private DateTime? completeTime;
        public DateTime? CompleteTime { get { return completeTime; } set { completeTime = value; NotifyPropertyChanged("CompleteTime"); } }
        /// <summary>
        /// 传输类型
        /// </summary>
        private TransferStatus transferType;
        public TransferStatus TransferType { get { return transferType; } set { transferType = value; NotifyPropertyChanged("TransferType"); } }
        /// <summary>
        /// 提交类型
        /// </summary>
        private SubmitType submitType;
        public SubmitType SubmitType { get { return submitType; } set { submitType = value; NotifyPropertyChanged("SubmitType"); } }
        /// <summary>
        /// 是否暂停
        /// </summary>
        private bool isSuspend;
        public bool IsSuspend { get { return isSuspend; } set { isSuspend = value; NotifyPropertyChanged("IsSuspend"); } }

        /// <summary>
        /// Kept apart from IsSuspend. Neither Suspend nor Resume reads or writes it, so callers
        /// must set it themselves.
        /// </summary>
        private bool isManualSuspend;
        public bool IsManualSuspend
        {
            get
            {
                return isManualSuspend;
            }
            set
            {
                isManualSuspend = value;
                NotifyPropertyChanged("IsManualSuspend");
            }
        }

        private bool isVisible;
        public bool IsVisible { get { return isVisible; } set { isVisible = value; NotifyPropertyChanged("IsVisible"); } }

        /// <summary>
        /// Pauses the child jobs once. A second call while IsSuspend is true does nothing, so each
        /// job gets at most one Suspend between Resumes.
        /// </summary>
        public void Suspend()
        {
            // 如果任务当前不是暂停状态
            if (!IsSuspend)
            {
                // The null checks let a task skip stages it has no job for; for example, a task
                // with only an UploadJob suspends just that one. RenderingJob is not part of this
                // call.
                if (this.UploadJob != null) this.UploadJob.Suspend();
                if (this.DownloadJob != null) this.DownloadJob.Suspend();
                if (this.ZipJob != null) this.ZipJob.Suspend();
                if (this.MD5Job != null) this.MD5Job.Suspend();
                // Set only after all job calls return. If one job's Suspend throws, the flag stays
                // false, and a later call will try every job again, including those already
                // suspended.
                IsSuspend = true;
            }
        }

        /// <summary>
        /// Mirrors Suspend. It does nothing unless IsSuspend is true, then resumes the same four
        /// jobs in the same order and clears the flag last.
        /// </summary>
        public void Resume()
        {
            if (IsSuspend)
            {
                if (this.UploadJob != null)   this.UploadJob.Resume();
                if (this.DownloadJob != null) this.DownloadJob.Resume();
                if (this.ZipJob != null)      this.ZipJob.Resume();
                if (this.MD5Job != null)      this.MD5Job.Resume();
                IsSuspend = false;
            }
        }
    }

    /// <summary>
    /// Plain holder of a code and a name, with no change notification.
    /// </summary>
    public class ProjectInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
