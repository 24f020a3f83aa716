/*
 * Plain data holder naming one message by its id, plus a mailbox marker. Both string properties
 * pass values straight through private fields, and null stays null.
 */
namespace CaldeRia.ClassLib
{
    public class DeleteMessage
    {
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
        /// 信箱标识
        /// </summary>
        private string _inboxInUse;

        public string inboxInUse
        {
            get { return _inboxInUse; }
            set { _inboxInUse = value; }
        }
    }
}
