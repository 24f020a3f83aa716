/*
 * Plain data holder with three string properties, each backed by a private field: a message id, a
 * recipient, and a read flag whose existing comment lists Y and N.
 */
namespace CaldeRia.ClassLib
{
    public class AllMarkReadMessage
    {
        /// <summary>
        /// 是否已读标记位
        ///Y（已读）
        ///N（未读）
        /// </summary>
        private string _readFlag;

        /// <summary>
        /// Nothing is checked, so any string, null included, is stored as given.
        /// </summary>
        public string readFlag
        {
            get { return _readFlag; }
            set { _readFlag = value; }
        }

        /// <summary>
        /// 消息编号
        /// </summary>
        private string _msgSid;

        public string msgSid
        {
            get { return _msgSid; }
            set { _msgSid = value; }
        }


        /// <summary>
        /// 接收者
        /// </summary>
        private string _toUser;

        public string toUser
        {
            get { return _toUser; }
            set { _toUser = value; }
        }

    }
}
