/*
 * Carries one message record: sender, recipient, title, content, type, read state, linked task,
 * correlation and template ids, and mailbox markers. Every member is a plain get/set over a
 * private field with no validation or change notification. Most values are strings, including the
 * two send-date bounds. SendDate is a DateTime, while ID and SubID are 32-bit integers that
 * default to zero.
 */
using System;

namespace CaldeRia.ClassLib
{
    public class MessageInfo
    {
        /// <summary>
        ///消息关联关侠
        /// </summary>
        private string _corelationId;

        public string corelationId
        {
            get { return _corelationId; }
            set { _corelationId = value; }
        }

        /// <summary>
        /// 消息模板编号（邮件时使用）
        /// </summary>
        private string _templateId;

        public string templateId
        {
            get { return _templateId; }
            set { _templateId = value; }
        }

        /// <summary>
        /// 消息类型
        ///SYSTEM_MSG（系统消息）
        ///STATUS_MSG（状态消息）
        /// </summary>
        private string _msgType;

        /// <summary>
        /// Holds the type code, such as SYSTEM_MSG, while MsgTypeName holds its display name. The
        /// two are set separately, and nothing here keeps them in step.
        /// </summary>
        public string msgType
        {
            get { return _msgType; }
            set { _msgType = value; }
        }

        /// <summary>
        /// 发送日期开始
        /// </summary>
        private string _sendDateStart;

        /// <summary>
        /// The date bounds are kept as strings, so no date format is checked here and the text is
        /// stored exactly as set.
        /// </summary>
        public string sendDateStart
        {
            get { return _sendDateStart; }
            set { _sendDateStart = value; }
        }

        /// <summary>
        /// 发送日期结束
        /// </summary>
        private string _sendDateEnd;

        public string sendDateEnd
        {
            get { return _sendDateEnd; }
            set { _sendDateEnd = value; }
        }


        /// <summary>
        /// 任务编号
        /// </summary>
        private string _taskSid;

        public string taskSid
        {
            get { return _taskSid; }
            set { _taskSid = value; }
        }

        /// <summary>
        /// 任务名称
        /// </summary>
        private string _taskName;

        public string taskName
        {
            get { return _taskName; }
            set { _taskName = value; }
        }

        /// <summary>
        /// 任务状态的名称
        /// </summary>
        private string _taskStatus;

        public string taskStatus
        {
            get { return _taskStatus; }
            set { _taskStatus = value; }
        }

        /// <summary>
        /// 信箱标识
        /// </summary>
        private string _inboxInUse;

        /// <summary>
        /// The inbox and outbox markers are plain strings. The same inboxInUse name also appears on
        /// AllMessageTemp and DeleteMessage.
        /// </summary>
        public string inboxInUse
        {
            get { return _inboxInUse; }
            set { _inboxInUse = value; }
        }

        /// <summary>
        /// 发件箱标识
        /// </summary>
        private string _outboxInUse;

        public string outboxInUse
        {
            get { return _outboxInUse; }
            set { _outboxInUse = value; }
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

        /// <summary>
        /// 消息编号
        /// </summary>
        private string _MsgSid;

        public string MsgSid
        {
            get { return _MsgSid; }
            set { _MsgSid = value; }
        }

        /// <summary>
        /// 消息标题
        /// </summary>
        private string _MsgTitle;

        public string MsgTitle
        {
            get { return _MsgTitle; }
            set { _MsgTitle = value; }
        }

        /// <summary>
        /// 消息类型的名称
        /// </summary>
        private string _MsgTypeName;

        public string MsgTypeName
        {
            get { return _MsgTypeName; }
            set { _MsgTypeName = value; }
        }

        /// <summary>
        /// 发送人
        /// </summary>
        private string _FromUser;

        public string FromUser
        {
            get { return _FromUser; }
            set { _FromUser = value; }
        }


        /// <summary>
        /// 消息内容
        /// </summary>
        private string _MsgContent;

        public string MsgContent
        {
            get { return _MsgContent; }
            set { _MsgContent = value; }
        }


        /// <summary>
        /// 是否已读标记位
        ///Y（已读）
        ///N（未读）
        /// </summary>
        private string _readFlag;

        /// <summary>
        /// The comment above gives Y or N, but any string is accepted. ReadFlagName is a separate
        /// display value and is not derived from this field.
        /// </summary>
        public string readFlag
        {
            get { return _readFlag; }
            set { _readFlag = value; }
        }

        /// <summary>
        /// 已读标志
        /// </summary>
        private string _ReadFlagName;

        public string ReadFlagName
        {
            get { return _ReadFlagName; }
            set { _ReadFlagName = value; }
        }


        /// <summary>
        /// 消息发起日期
        /// </summary>
        private DateTime _SendDate;

        /// <summary>
        /// DateTime is a value type, so this defaults to DateTime.MinValue until set.
        /// </summary>
        public DateTime SendDate
        {
            get { return _SendDate; }
            set { _SendDate = value; }
        }

        private Int32 _ID;

        /// <summary>
        /// ID and SubID default to 0, and nothing in this class assigns or checks them.
        /// </summary>
        public Int32 ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        private Int32 _SubID;

        public Int32 SubID
        {
            get { return _SubID; }
            set { _SubID = value; }
        }


    }

}
