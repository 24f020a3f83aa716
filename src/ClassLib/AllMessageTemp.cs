/*
 * Plain data holder pairing a recipient with a mailbox marker. Both string properties read and
 * write private fields with no checks or defaults, so unset values stay null.
 */
namespace CaldeRia.ClassLib
{
    public class AllMessageTemp
    {
        /// <summary>
        /// 接收者
        /// </summary>
        private string _toUser;

        public string toUser
        {
            get { return _toUser; }
            set { _toUser = value; }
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
