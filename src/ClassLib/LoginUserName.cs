/*
 * Stores one saved login entry as plain properties: user name, password, nickname, a save-password
 * flag, the last login time and a language type. The class has no behaviour, so any rule about
 * when the password is kept, for example depending on IsSavePassword, must live in the code that
 * fills it.
 */
using System;
using CaldeRia.Utility;
using Newtonsoft.Json;

namespace CaldeRia.ClassLib
{
    public class LoginUserName
    {
        private string _UserName;

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        private string _Password;

        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        private string _NickName;

        public string NickName
        {
            get { return _NickName; }
            set { _NickName = value; }
        }

        /// <summary>
        /// Defaults to false until set.
        /// </summary>
        private bool _IsSavePassword;

        public bool IsSavePassword
        {
            get { return _IsSavePassword; }
            set { _IsSavePassword = value; }
        }

        /// <summary>
        /// Non-nullable, so an entry that was never given a time reads as DateTime.MinValue instead
        /// of null.
        /// </summary>
        private DateTime _LastLoginTime;

        public DateTime LastLoginTime
        {
            get { return _LastLoginTime; }
            set { _LastLoginTime = value; }
        }        
        private string _LangType;

        public string LangType
        {
            get { return _LangType; }
            set { _LangType = value; }
        }
    }
}
