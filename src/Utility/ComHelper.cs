/*
 * Lets script code call into the program through COM: JSCmd packs a name and a value into an
 * EventParam and raises JsEvent with it.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace CaldeRia.Utility
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisibleAttribute(true)]
    /// <summary>
    /// js调用助手类
    /// </summary>
    public class ComHelper
    {
        public event EventHandler JsEvent;
        /// <summary>
        /// js可调用的自定义方法
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void JSCmd(string name, string value)
        {
            EventParam param = new EventParam();
            param.Name = name;
            param.Value = value;
            // The EventParam is passed as the sender and the event args are null, so handlers read
            // the name and value by casting sender to EventParam.
            JsEvent(param, null);
        }
    }

    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisibleAttribute(true)]
    /// <summary>
    /// 事件参数 （exe程序和js交互 参数传递）
    /// </summary>
    public class EventParam
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string value;
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
