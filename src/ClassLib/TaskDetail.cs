/*
 * Supplies only property-change plumbing. NotifyPropertyChanged raises PropertyChanged with the
 * given name when a handler is subscribed, and otherwise does nothing.
 */
using System.ComponentModel;

namespace CaldeRia.ClassLib
{
    public class TaskDetail : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
