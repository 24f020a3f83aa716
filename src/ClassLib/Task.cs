/*
 * Represents a task as a string property bag with no behaviour of its own. It holds identifiers,
 * type, stage and status names, a frame count, two CPU usage values and an account.
 */
namespace CaldeRia.ClassLib
{
    public class Task
    {
        private string _TaskSid;
        private string _TaskNo;
        private string _TaskName;
        private string _TaskTypeName;
        private string _TaskStageName;
        private string _TaskStatusName;
        /// <summary>
        /// taskStatus and taskStatusName are stored separately, so changing one does not update the
        /// other.
        /// </summary>
        private string _TaskStatus;
        private string _TotalFrameNum;
        private string _CpuUsage;
        /// <summary>
        /// preCpuUsage and cpuUsage are independent strings. Any difference between them has to be
        /// computed by parsing both.
        /// </summary>
        private string _PreCpuUsage;
        private string _Account;
        public string taskSid { get { return this._TaskSid; } set { this._TaskSid = value; } }
        public string taskNo { get { return this._TaskNo; } set { this._TaskNo = value; } }
        public string taskName { get { return this._TaskName; } set { this._TaskName = value; } }
        public string taskTypeName { get { return this._TaskTypeName; } set { this._TaskTypeName = value; } }
        public string taskStageName { get { return this._TaskStageName; } set { this._TaskStageName = value; } }
        public string taskStatusName { get { return this._TaskStatusName; } set { this._TaskStatusName = value; } }
        public string taskStatus { get { return this._TaskStatus; } set { this._TaskStatus = value; } }
        public string totalFrameNum { get { return this._TotalFrameNum; } set { this._TotalFrameNum = value; } }
        public string cpuUsage { get { return this._CpuUsage; } set { this._CpuUsage = value; } }
        public string preCpuUsage { get { return this._PreCpuUsage; } set { this._PreCpuUsage = value; } }
        public string account { get { return this._Account; } set { this._Account = value; } }
    }
}
