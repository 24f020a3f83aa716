/*
 * Holds one status text for data binding: setting StatusMessage stores the value and raises
 * PropertyChanged with that property's name, even when the new value equals the old one.
 */
using System.ComponentModel;

namespace CaldeRia.Utility
{
    public class StatusInfo : INotifyPropertyChanged
    {
        private string statusMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                statusMessage = value;
                NotifyPropertyChanged("StatusMessage");
            }
        }
    }
}
