using CaldeRia.Utility;
using System.Collections.Generic;
using System.Linq;

namespace CaldeRia.ClassLib
{
	/// <summary>
	/// 提交任务实体类
	/// </summary>
	public class RenderTask
	{
        /// <summary>
        /// 用户名
        /// </summary>
        private string m_userAccountNameLike;
        /// <summary>
        /// 用户名
        /// </summary>
        public string userAccountNameLike
        {
            // The same record serves as a query filter, so fields such as this one may hold match
            // text rather than a stored value.
            get { return this.m_userAccountNameLike; }
            set { this.m_userAccountNameLike = value; }
        }
        /// <summary>
        /// 主键
        /// </summary>
        private string m_taskSid;
        /// <summary>
        /// 任务主键
        /// </summary>
        public string taskSid
        {
            get { return this.m_taskSid; }
            set { this.m_taskSid = value; }
        }
        /// <summary>
        /// 任务参数主键
        /// </summary>
        private string m_requestParaSid;
        /// <summary>
        /// 任务参数主键
        /// </summary>
        public string requestParaSid
        {
            get { return this.m_requestParaSid; }
            set { this.m_requestParaSid = value; }
        }
        /// <summary>
        /// 请求主键
        /// </summary>
        private string m_requestSid;
        /// <summary>
        /// 请求主键
        /// </summary>
        public string requestSid
        {
            get { return this.m_requestSid; }
            set { this.m_requestSid = value; }
        }
        /// <summary>
        /// 用户主键
        /// </summary>
        private string m_userSid;
        /// <summary>
        /// 用户主键
        /// </summary>
        public string userSid
        {
            get { return this.m_userSid; }
            set { this.m_userSid = value; }
        }
        /// <summary>
        /// 请求名称
        /// </summary>
        private string m_taskName;
        /// <summary>
        /// 请求名称
        /// </summary>
        public string taskName
        {
            get { return this.m_taskName; }
            set { this.m_taskName = value; }
        }
        
        /// <summary>
        /// 任务类型编码
        /// </summary>
        private string m_taskTypeAuto;
        /// <summary>
        /// 任务类型编码
        /// </summary>
        public string taskTypeAuto
        {
            // The type is held as a code string; its display text is taken from taskTypeName,
            // which this class never derives from it.
            get { return this.m_taskTypeAuto; }
            set { this.m_taskTypeAuto = value; }
        }
        /// <summary>
        /// 开始日时
        /// </summary>
        private string m_startTime;
        /// <summary>
        /// 开始日时
        /// </summary>
        public string startTime
        {
            get { return this.m_startTime; }
            set { this.m_startTime = value; }
        }
        /// <summary>
        /// 开始日时（from）
        /// </summary>
        private string m_startTimeFrom;
        /// <summary>
        /// 开始日时（from）
        /// </summary>
        public string startTimeFrom
        {
            // startTimeFrom and startTimeTo, like startTimeStart and startTimeEnd below, are
            // separate range fields; none of them is computed from startTime.
            get { return this.m_startTimeFrom; }
            set { this.m_startTimeFrom = value; }
        }
        /// <summary>
        /// 开始日时（To）
        /// </summary>
        private string m_startTimeTo;
        /// <summary>
        /// 开始日时（To）
        /// </summary>
        public string startTimeTo
        {
            get { return this.m_startTimeTo; }
            set { this.m_startTimeTo = value; }
        }
        /// <summary>
        /// 时间差
        /// </summary>
        private string m_timedifference;
        /// <summary>
        /// 时间差
        /// </summary>
        public string timedifference
        {
            // Kept as text, so any arithmetic on the time difference has to parse it first.
            get { return this.m_timedifference; }
            set { this.m_timedifference = value; }
        }

        /// <summary>
        /// 占用时间
        /// </summary>
        private string m_elapsedTime;

        /// <summary>
        /// 占用时间
        /// </summary>
        public string elapsedTime
        {
            get { return this.m_elapsedTime; }
            set { this.m_elapsedTime = value; }
        }
        /// <summary>
        /// 开始时间(历时计算用)
        /// </summary>
        private string m_startTimee;
        /// <summary>
        /// 开始时间(历时计算用)
        /// </summary>
        public string startTimee
        {
            // startTimee is a separate field from startTime; setting one leaves the other
            // unchanged.
            get { return this.m_startTimee; }
            set { this.m_startTimee = value; }
        }
         /// <summary>
        /// 客户端前CPU占用率
        /// </summary>
        private string m_preCpuUsage;
         /// <summary>
        /// 客户端前CPU占用率
        /// </summary>
        public string preCpuUsage
        {
            get { return this.m_preCpuUsage; }
            set { this.m_preCpuUsage = value; }
        }
        /// <summary>
        /// 作业场景号
        /// </summary>
        private string m_sceneNo;
        /// <summary>
        /// 作业场景号
        /// </summary>
        public string sceneNo
        {
            get { return this.m_sceneNo; }
            set { this.m_sceneNo = value; }
        }
        /// <summary>
        /// 请求状态
        /// </summary>
        private string m_requestStatus;
        /// <summary>
        /// 请求状态
        /// </summary>
        public string requestStatus
        {
            get { return this.m_requestStatus; }
            set { this.m_requestStatus = value; }
        }
        /// <summary>
        /// 结束日时
        /// </summary>
        private string m_endTime;
        /// <summary>
        /// 结束日时
        /// </summary>
        public string endTime
        {
            get { return this.m_endTime; }
            set { this.m_endTime = value; }
        }
        /// <summary>
        /// 任务状态
        /// </summary>
        private string m_taskStatus;
        /// <summary>
        /// 任务状态
        /// </summary>
        public string taskStatus
        {
            // taskStatus and taskStatusName are set independently; nothing here keeps the code and
            // its name in step.
            get { return this.m_taskStatus; }
            set { this.m_taskStatus = value; }
        }
        /// <summary>
        /// 任务进捗
        /// </summary>
        private string m_progress;
        /// <summary>
        /// 任务进捗
        /// </summary>
        public string progress
        {
            // Progress is a string, so its scale and format are whatever the sender supplied; a
            // caller must parse it before comparing or computing.
            get { return this.m_progress; }
            set { this.m_progress = value; }
        }
        /// <summary>
        /// 项目优先级
        /// </summary>
        private string m_priority;
        /// <summary>
        /// 项目优先级
        /// </summary>
        public string priority
        {
            get { return this.m_priority; }
            set { this.m_priority = value; }
        }

        /// <summary>
        /// 项目优先级占比
        /// </summary>
        private string m_priorityproportion;
        /// <summary>
        /// 项目优先级占比
        /// </summary>
        public string priorityproportion
        {
            get { return this.m_priorityproportion; }
            set { this.m_priorityproportion = value; }
        }
        /// <summary>
        /// 预览视频样片
        /// </summary>
        private string m_videoSamples;
        /// <summary>
        /// 预览视频样片
        /// </summary>
        public string videoSamples
        {
            get { return this.m_videoSamples; }
            set { this.m_videoSamples = value; }
        }
        /// <summary>
        /// 缩略图列表
        /// </summary>
        private string m_thumbnails;
        /// <summary>
        /// 缩略图列表
        /// </summary>
        public string thumbnails
        {
            get { return this.m_thumbnails; }
            set { this.m_thumbnails = value; }
        }
        /// <summary>
        /// 错误信息
        /// </summary>
        private string m_errorMsg;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string errorMsg
        {
            get { return this.m_errorMsg; }
            set { this.m_errorMsg = value; }
        }
        /// <summary>
        /// 自动重试次数
        /// </summary>
        private string m_retryTime;
        /// <summary>
        /// 自动重试次数
        /// </summary>
        public string retryTime
        {
            // The retry count is a string, so code that increments or compares it must parse it
            // first and handle null or non-numeric text.
            get { return this.m_retryTime; }
            set { this.m_retryTime = value; }
        }
        /// <summary>
        /// 任务阶段
        /// </summary>
        private string m_taskStage;
        /// <summary>
        /// 任务阶段
        /// </summary>
        public string taskStage
        {
            get { return this.m_taskStage; }
            set { this.m_taskStage = value; }
        }
        /// <summary>
        /// 总帧数， 所有task job总帧数， total
        /// </summary>
        private string m_totalFrameNum;
        /// <summary>
        /// 总帧数， 所有task job总帧数， total
        /// </summary>
        public string totalFrameNum
        {
            // The total frame count and the frames per group are both strings; a group count such
            // as 100 total frames at 25 per group giving 4 groups has to be computed by the caller
            // after parsing.
            get { return this.m_totalFrameNum; }
            set { this.m_totalFrameNum = value; }
        }
        /// <summary>
        /// 每组帧数， task job每组帧数， group
        /// </summary>
        private string m_groupFrameNum;
        /// <summary>
        /// 每组帧数， task job每组帧数， group
        /// </summary>
        public string groupFrameNum
        {
            get { return this.m_groupFrameNum; }
            set { this.m_groupFrameNum = value; }
        }
        /// <summary>
        /// 回掉信息
        /// </summary>
        private string m_callbackInfo;
        /// <summary>
        /// 回掉信息
        /// </summary>
        public string callbackInfo
        {
            get { return this.m_callbackInfo; }
            set { this.m_callbackInfo = value; }
        }
        /// <summary>
        /// 完成job数
        /// </summary>
        private string m_completedJobNum;
        /// <summary>
        /// 完成job数
        /// </summary>
        public string completedJobNum
        {
            // completedJobNum and failedJobNum are separate counts; this class does not check them
            // against the job list or against each other.
            get { return this.m_completedJobNum; }
            set { this.m_completedJobNum = value; }
        }
        /// <summary>
        /// 异常job数
        /// </summary>
        private string m_failedJobNum;
        /// <summary>
        /// 异常job数
        /// </summary>
        public string failedJobNum
        {
            get { return this.m_failedJobNum; }
            set { this.m_failedJobNum = value; }
        }
        /// <summary>
        /// 转换时长
        /// </summary>
        private string m_transcodingDuration;
        /// <summary>
        /// 转换时长
        /// </summary>
        public string transcodingDuration
        {
            get { return this.m_transcodingDuration; }
            set { this.m_transcodingDuration = value; }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        private string m_account;
        /// <summary>
        /// 用户名
        /// </summary>
        public string account
        {
            get { return this.m_account; }
            set { this.m_account = value; }
        }
        /// <summary>
        /// 用户名(模糊查询)
        /// </summary>
        private string m_nameLike;
        /// <summary>
        /// 用户名(模糊查询)
        /// </summary>
        public string nameLike
        {
            get { return this.m_nameLike; }
            set { this.m_nameLike = value; }
        }
        /// <summary>
        /// 任务状态
        /// </summary>
        private string m_taskStatusName;
        /// <summary>
        /// 任务状态
        /// </summary>
        public string taskStatusName
        {
            get { return this.m_taskStatusName; }
            set { this.m_taskStatusName = value; }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        private string m_startTimeStart;
        /// <summary>
        /// 开始日期
        /// </summary>
        public string startTimeStart
        {
            get { return this.m_startTimeStart; }
            set { this.m_startTimeStart = value; }
        }
        /// <summary>
        /// 结束日期
        /// </summary>
        private string m_startTimeEnd;
        /// <summary>
        /// 结束日期
        /// </summary>
        public string startTimeEnd
        {
            get { return this.m_startTimeEnd; }
            set { this.m_startTimeEnd = value; }
        }
        /// <summary>
        /// 任务阶段
        /// </summary>
        private string m_taskStageName;
        /// <summary>
        /// 任务阶段
        /// </summary>
        public string taskStageName
        {
            get { return this.m_taskStageName; }
            set { this.m_taskStageName = value; }
        }
        /// <summary>
        /// 计算剩余时间
        /// </summary>
        private string m_timeLeft;
        /// <summary>
        /// 计算剩余时间
        /// </summary>
        public string timeLeft
        {
            get { return this.m_timeLeft; }
            set { this.m_timeLeft = value; }
        }
        /// <summary>
        /// 预估费用
        /// </summary>
        private string m_cost;
        /// <summary>
        /// 预估费用
        /// </summary>
        public string cost
        {
            get { return this.m_cost; }
            set { this.m_cost = value; }
        }
        /// <summary>
        /// 计时
        /// </summary>
        private string m_timeLeftName;
        /// <summary>
        /// 计时
        /// </summary>
        public string timeLeftName
        {
            get { return this.m_timeLeftName; }
            set { this.m_timeLeftName = value; }
        }
        /// <summary>
        /// 任务编号
        /// </summary>
        private string m_taskNo;
        /// <summary>
        /// 任务编号
        /// </summary>
        public string taskNo
        {
            get { return this.m_taskNo; }
            set { this.m_taskNo = value; }
        }
        /// <summary>
        /// CPU占用率
        /// </summary>
        private string m_cpuUsage;
        /// <summary>
        /// CPU占用率
        /// </summary>
        public string cpuUsage
        {
            get { return this.m_cpuUsage; }
            set { this.m_cpuUsage = value; }
        }
        /// <summary>
        /// 任务类型名
        /// </summary>
        private string m_taskTypeName;
        /// <summary>
        /// 任务类型名
        /// </summary>
        public string taskTypeName
        {
            get { return this.m_taskTypeName; }
            set { this.m_taskTypeName = value; }
        }

        /// <summary>
        /// 完成任务数
        /// </summary>
        private string m_finishedTask;
        /// <summary>
        /// 完成任务数
        /// </summary>
        public string finishedTask
        {
            get { return this.m_finishedTask; }
            set { this.m_finishedTask = value; }
        }
        /// <summary>
        /// 未完成任务数
        /// </summary>
        private string m_unFinishedTask;
        /// <summary>
        /// 未完成任务数
        /// </summary>
        public string unFinishedTask
        {
            get { return this.m_unFinishedTask; }
            set { this.m_unFinishedTask = value; }
        }
        /// <summary>
        /// 异常任务数
        /// </summary>
        private string m_exceptionTask;
        /// <summary>
        /// 异常任务数
        /// </summary>
        public string exceptionTask
        {
            get { return this.m_exceptionTask; }
            set { this.m_exceptionTask = value; }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        private string m_userName;
        /// <summary>
        /// 用户名
        /// </summary>
        public string userName
        {
            get { return this.m_userName; }
            set { this.m_userName = value; }
        }
        /// <summary>
        /// 任务guid编号
        /// </summary>
        private string m_guidCode;
        /// <summary>
        /// 任务guid编号
        /// </summary>
        public string guidCode
        {
            get { return this.m_guidCode; }
            set { this.m_guidCode = value; }
        }

        /// <summary>
        /// 是否已生成转图标志
        /// </summary>
        private string m_isThumbnailCreated;
        /// <summary>
        /// 是否已生成转图标志
        /// </summary>
        public string isThumbnailCreated
        {
            get { return this.m_isThumbnailCreated; }
            set { this.m_isThumbnailCreated = value; }
        }

        /// <summary>
        /// job信息列表
        /// </summary>
        private List<Job> _jobs;
        /// <summary>
        /// job信息列表
        /// </summary>
        public List<Job> jobs
        {
            // May be null when the reply carries no jobs; nothing here creates an empty list.
            get { return _jobs; }
            set { _jobs = value; }
        }

        /// <summary>
        /// 是否公司内部制作
        /// </summary>
        private bool _iscp;
        /// <summary>
        ///是否公司内部制作
        /// </summary>
        public bool iscp
        {
            // The only non-string scalar in the record; a value type, so it reads false unless
            // set.
            get { return _iscp; }
            set { _iscp = value; }
        }
	}
}
