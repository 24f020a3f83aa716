namespace CaldeRia.ClassLib
{
	/// <summary>
	/// 提交任务返回信息
	/// </summary>
	public class FullRenderTask
	{
        /// <summary>
        /// 返回状态
        /// </summary>
        private string _status; 
        /// <summary>
        /// 返回状态
        /// </summary>
        public string status
        {
            // All three reply fields are strings; data is returned as raw text and needs its own
            // parsing by the caller.
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// 返回信息
        /// </summary>
        private string _message;
        /// <summary>
        /// 返回信息
        /// </summary>
        public string message
        {
            get { return _message; }
            set { _message = value; }
        }

        /// <summary>
        /// 返回内容
        /// </summary>
        private string _data;
        /// <summary>
        /// 返回内容
        /// </summary>
        public string data
        {
            // The payload stays a string, so a structured result needs a second deserialization.
            get { return _data; }
            set { _data = value; }
        }

	}
}
