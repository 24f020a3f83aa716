/*
 * Holds job-level records as plain string property bags. JobTemp carries a short subset of a job's
 * values plus money, Job carries the fuller record, and demo carries a task status code with its
 * display text. None of these types has logic, validation or a constructor, so every field starts
 * null and keeps whatever text is assigned, including empty or non-numeric text in fields such as
 * cpuUsage or frameStart.
 */
namespace CaldeRia.ClassLib
{
    /// <summary>
    /// Five of its six property names also appear on Job. money has no counterpart there, so
    /// filling a JobTemp from a Job by matching names leaves money null unless it is set
    /// separately.
    /// </summary>
    public class JobTemp
    {
        private string _JobNo;

        private string _JobStatusName;
        private string _FrameStart;
        private string _CpuUsage;
        private string _Timedifference;
        private string _money;
        /// <summary>
        /// The public properties use lower camel case, while the backing fields use an underscore
        /// and Pascal case. Reflection-based mapping sees only the property names, so renaming a
        /// property changes the name it is matched by.
        /// </summary>
        public string jobNo { get { return this._JobNo; } set { this._JobNo = value; } }

        public string jobStatusName { get { return this._JobStatusName; } set { this._JobStatusName = value; } }
        public string frameStart { get { return this._FrameStart; } set { this._FrameStart = value; } }
        public string cpuUsage { get { return this._CpuUsage; } set { this._CpuUsage = value; } }
        public string timedifference { get { return this._Timedifference; } set { this._Timedifference = value; } }
        public string money { get { return this._money; } set { this._money = value; } }
    }


    /// <summary>
    /// startTime, endTime, timedifference and elapsedTime are unparsed strings. Any arithmetic or
    /// ordering on them needs parsing first.
    /// </summary>
    public class Job
    {
        private string _JobSid;
        private string _JobNo;
        private string _TaskNo;
        private string _JobStatus;
        private string _JobStatusName;
        private string _FrameStart;
        private string _RemoteHost;
        private string _CpuUsage;
        private string _JobTypeName;
        private string _StartTime;
        private string _EndTime;
        private string _Timedifference;
        private string _ElapsedTime;
        private string _Thumbnail;
        public string jobSid { get { return this._JobSid; } set { this._JobSid = value; } }
        public string jobNo { get { return this._JobNo; } set { this._JobNo = value; } }
        public string taskNo { get { return this._TaskNo; } set { this._TaskNo = value; } }
        public string jobStatus { get { return this._JobStatus; } set { this._JobStatus = value; } }
        public string jobStatusName { get { return this._JobStatusName; } set { this._JobStatusName = value; } }
        public string frameStart { get { return this._FrameStart; } set { this._FrameStart = value; } }
        public string remoteHost { get { return this._RemoteHost; } set { this._RemoteHost = value; } }
        public string cpuUsage { get { return this._CpuUsage; } set { this._CpuUsage = value; } }
        public string jobTypeName { get { return this._JobTypeName; } set { this._JobTypeName = value; } }
        public string startTime { get { return this._StartTime; } set { this._StartTime = value; } }
        public string endTime { get { return this._EndTime; } set { this._EndTime = value; } }
        public string timedifference { get { return this._Timedifference; } set { this._Timedifference = value; } }
        public string elapsedTime { get { return this._ElapsedTime; } set { this._ElapsedTime = value; } }
        public string thumbnail { get { return this._Thumbnail; } set { this._Thumbnail = value; } }
    }



    /// <summary>
    /// taskStatus and taskStatusName are stored independently, and nothing keeps the code and its
    /// text consistent.
    /// </summary>
    public class demo
    {
        private string _taskStatus;
        private string _taskStatusName;

        public string taskStatus { get { return this._taskStatus; } set { this._taskStatus = value; } }

        public string taskStatusName { get { return this._taskStatusName; } set { this._taskStatusName = value; } }

    }

}
