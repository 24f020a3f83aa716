/*
 * Models request records as string property bags, plus a container that groups them. Request holds
 * the full record. Requesttemp holds eleven of the same properties under the same names and types,
 * and RequestLst pairs a list of Request rows with a row total. No type computes or checks
 * anything: counts, prices, progress and timestamps are all strings that start null and are stored
 * exactly as assigned. System.Collections.Generic supplies the List used by RequestLst.
 */
using System;
using System.Collections.Generic;

namespace CaldeRia.ClassLib
{
    /// <summary>
    /// Numeric-looking values such as uprice, completedJobNum, uncompletedJobNum, failedJobNum and
    /// nodeNumber are strings. Adding completedJobNum "3" to failedJobNum "2" needs parsing first,
    /// because joining the strings directly gives "32" instead of 5.
    /// </summary>
    public class Request
    {
        private string _RequestSid;
        private string _SceneNo;
        private string _TaskName;
        private string _CurrStatusLable;
        private string _Sfile;
        private string _ProductName;
        private string _CpuUsage;
        private string _CurrStatus;
        private string _CreatedDt;
        private string _EndTime;
        private string _CreatedBy;
        private string _Timedifference;
        private string _IsUsedMemberDiscount;
        private string _ProductPayType;
        private string _ProductType;
        private string _Uprice;
        private string _CompletedJobNum;
        private string _UncompletedJobNum;
        private string _JobStartTime;
        private string _OutputPathTag;
        private string _TaskStartTime;
        private string _TaskTimeLeftSum;
        private string _StartTime;
        private string _TaskType;
        private string _Priorityproportion;
        private string _Progress;
        private string _RenderProgress;
        private string _NodeNumber;
        private string _FailedJobNum;
        private string _ElapsedTime;
        private string _Cjobcpuusage;
        public string requestSid { get { return this._RequestSid; } set { this._RequestSid = value; } }
        public string sceneNo { get { return this._SceneNo; } set { this._SceneNo = value; } }
        public string taskName { get { return this._TaskName; } set { this._TaskName = value; } }
        public string currStatusLable { get { return this._CurrStatusLable; } set { this._CurrStatusLable = value; } }
        public string sfile { get { return this._Sfile; } set { this._Sfile = value; } }
        public string productName { get { return this._ProductName; } set { this._ProductName = value; } }
        public string cpuUsage { get { return this._CpuUsage; } set { this._CpuUsage = value; } }
        public string currStatus { get { return this._CurrStatus; } set { this._CurrStatus = value; } }
        /// <summary>
        /// createdDt, endTime, jobStartTime, taskStartTime and startTime are separate strings with
        /// no ordering rule between them. An end time earlier than a start time is stored without
        /// complaint.
        /// </summary>
        public string createdDt { get { return this._CreatedDt; } set { this._CreatedDt = value; } }
        public string endTime { get { return this._EndTime; } set { this._EndTime = value; } }
        public string createdBy { get { return this._CreatedBy; } set { this._CreatedBy = value; } }
        public string timedifference { get { return this._Timedifference; } set { this._Timedifference = value; } }
        public string isUsedMemberDiscount { get { return this._IsUsedMemberDiscount; } set { this._IsUsedMemberDiscount = value; } }
        public string productPayType { get { return this._ProductPayType; } set { this._ProductPayType = value; } }
        public string productType { get { return this._ProductType; } set { this._ProductType = value; } }
        public string uprice { get { return this._Uprice; } set { this._Uprice = value; } }
        public string completedJobNum { get { return this._CompletedJobNum; } set { this._CompletedJobNum = value; } }
        public string uncompletedJobNum { get { return this._UncompletedJobNum; } set { this._UncompletedJobNum = value; } }
        public string jobStartTime { get { return this._JobStartTime; } set { this._JobStartTime = value; } }
        public string outputPathTag { get { return this._OutputPathTag; } set { this._OutputPathTag = value; } }
        public string taskStartTime { get { return this._TaskStartTime; } set { this._TaskStartTime = value; } }
        public string taskTimeLeftSum { get { return this._TaskTimeLeftSum; } set { this._TaskTimeLeftSum = value; } }
        public string startTime { get { return this._StartTime; } set { this._StartTime = value; } }
        public string taskType { get { return this._TaskType; } set { this._TaskType = value; } }
        public string priorityproportion { get { return this._Priorityproportion; } set { this._Priorityproportion = value; } }
        /// <summary>
        /// Progress and RenderProgress are the only properties on Request whose names start with a
        /// capital letter. They hold two separate values, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public string Progress { get { return this._Progress; } set { this._Progress = value; } }
        public string RenderProgress { get { return this._RenderProgress; } set { this._RenderProgress = value; } }
        public string nodeNumber { get { return this._NodeNumber; } set { this._NodeNumber = value; } }
        public string failedJobNum { get { return this._FailedJobNum; } set { this._FailedJobNum = value; } }
        public string elapsedTime { get { return this._ElapsedTime; } set { this._ElapsedTime = value; } }
        public string cjobcpuusage { get { return this._Cjobcpuusage; } set { this._Cjobcpuusage = value; } }
    }



    /// <summary>
    /// Every property here also exists on Request with the same name and string type. A copy
    /// matched by property name therefore fills all eleven, and Request's other twenty properties
    /// have no place to go.
    /// </summary>
    public class Requesttemp
    {
        private string _TaskType;
        private string _TaskName;
        private string _CurrStatusLable;
        private string _RenderProgress;
        private string _TaskTimeLeftSum;
        private string _FailedJobNum;
        private string _CpuUsage;
        private string _Timedifference;
        private string _NodeNumber;
        /// <summary>
        /// These two backing fields start with a lowercase letter, unlike the rest. The public
        /// names startTime and endTime still match Request's.
        /// </summary>
        private string _startTime;
        private string _endTime;
        public string taskType { get { return this._TaskType; } set { this._TaskType = value; } }
        public string taskName { get { return this._TaskName; } set { this._TaskName = value; } }
        public string currStatusLable { get { return this._CurrStatusLable; } set { this._CurrStatusLable = value; } }
        public string RenderProgress { get { return this._RenderProgress; } set { this._RenderProgress = value; } }
        public string taskTimeLeftSum { get { return this._TaskTimeLeftSum; } set { this._TaskTimeLeftSum = value; } }
        public string failedJobNum { get { return this._FailedJobNum; } set { this._FailedJobNum = value; } }
        public string cpuUsage { get { return this._CpuUsage; } set { this._CpuUsage = value; } }
        public string timedifference { get { return this._Timedifference; } set { this._Timedifference = value; } }
        public string nodeNumber { get { return this._NodeNumber; } set { this._NodeNumber = value; } }
        public string startTime { get { return this._startTime; } set { this._startTime = value; } }
        public string endTime { get { return this._endTime; } set { this._endTime = value; } }
    }



    /// <summary>
    /// TotalRows is a string set independently of Rows. Nothing derives it from Rows.Count, so the
    /// two can differ, for example Rows holding 20 items while TotalRows is "135".
    /// </summary>
    public class RequestLst
    {
        private List<Request> _Rows;
        private string _TotalRows;

        /// <summary>
        /// Rows starts null, not as an empty list, so code that adds to it or iterates over it must
        /// assign a list first.
        /// </summary>
        public List<Request> Rows { get { return this._Rows; } set { this._Rows = value; } }
        public string TotalRows { get { return this._TotalRows; } set { this._TotalRows = value; } }
    }



}
