namespace CaldeRia.ClassLib
{
    /// <summary>
    /// 请求状态，以 JSON 发送给 filediff/updateRequest 和 ManualTrans/getstatus
    /// </summary>
    public class StatusModel
    {
        public StatusModel(string taskCode)
        {
            TaskCode = taskCode;
        }

        public StatusModel(string taskCode, int status)
        {
            TaskCode = taskCode;
            Status = status;
        }

        /// <summary>
        /// 请求编号
        /// </summary>
        public string TaskCode { get; set; }

        /// <summary>
        /// 状态码（enumTaskStatus2）
        /// </summary>
        public int Status { get; set; }
    }
}
