/*
 * Holds the signed-in account's details together with the balance, message count and storage
 * figures meant for data binding. Identity fields such as user name, password, token, account name
 * and SID are plain properties that raise no event, so bindings to them are not refreshed when
 * they change. Money, MessageCount, SpaceSize and SpaceProgress raise PropertyChanged with their
 * own names on every set, even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;

namespace CaldeRia.ClassLib
{
    public class UserInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on the calling thread with the given name, and does nothing when there
        /// are no subscribers.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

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

        private string _VerityPara;

        public string VerityPara
        {
            get { return _VerityPara; }
            set { _VerityPara = value; }
        }

        private string _NickName;

        public string NickName
        {
            get { return _NickName; }
            set { _NickName = value; }
        }

        private string _AccountSID;

        public string AccountSID
        {
            get { return _AccountSID; }
            set { _AccountSID = value; }
        }

        private string _Email;

        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        private string _Token;

        public string Token
        {
            get { return _Token; }
            set { _Token = value; }
        }

        private string _AccountName;

        public string AccountName
        {
            get { return _AccountName; }
            set { _AccountName = value; }
        }

        private string money;

        public string Money
        {
            get { return money; }
            set
            {
                money = value;
                // The string passed here must match the property name exactly, or bound targets
                // will not update.
                NotifyPropertyChanged("Money");
            }
        }

        private string messageCount;

        public string MessageCount
        {
            get { return messageCount; }
            set
            {
                messageCount = value;
                NotifyPropertyChanged("MessageCount");
            }
        }

        private string spaceSize;

        public string SpaceSize
        {
            get { return spaceSize; }
            set
            {
                spaceSize = value;
                NotifyPropertyChanged("SpaceSize");
            }
        }

        /// <summary>
        /// Stored as a System.Windows.Thickness, a value type, so it holds zero on every edge until
        /// first set.
        /// </summary>
        private System.Windows.Thickness spaceProgress;

        public System.Windows.Thickness SpaceProgress
        {
            get { return spaceProgress; }
            set
            {
                spaceProgress = value;
                NotifyPropertyChanged("SpaceProgress");
            }
        }
    }
}
