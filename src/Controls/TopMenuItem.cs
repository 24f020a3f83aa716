/*
 * Describes one entry of the top menu as a bindable object, together with the event data and the
 * two value converters the menu uses to show it. Each property setter stores the value and then
 * raises PropertyChanged with the property's name, so bound views refresh even when the same value
 * is set again. When an entry is chosen, ucTopMenu wraps it in TopMenuItemSelectedEventArgs and
 * raises its routed event. The converters turn IsSelected into a color string and Code into
 * display text, and work in one direction only.
 */
using System;
using System.Windows;
using CaldeRia.Utility;
using System.Windows.Data;

namespace CaldeRia.Controls
{
    /// <summary>
    /// 上方菜单项
    /// </summary>
    public class TopMenuItem : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached; the name passed must
        /// match the property name exactly for bindings to pick up the change.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 菜单编码
        /// </summary>
        private string code;
        /// <summary>
        /// 菜单编码
        /// </summary>
        public string Code
        {
            get { return code; }
            set { 
                // Code is the key that ucTopMenu.OpenMenuItem searches by and that
                // TopMenuItemNameConverter looks up in CONSTANT.MENUPAGE to get the shown name.
                code = value;
                this.NotifyPropertyChanged("Code");
            }
        }
        /// <summary>
        /// 菜单内容类型
        /// </summary>
        private string contentType;
        /// <summary>
        /// 菜单内容类型
        /// </summary>
        public string ContentType
        {
            get { return contentType; }
            set { 
                contentType = value;
                this.NotifyPropertyChanged("ContentType");
            }
        }
        /// <summary>
        /// 菜单是否选择 
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 菜单是否选择
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // ucTopMenu clears this flag on every entry before setting it on the chosen one,
                // so after each choice made through ucTopMenu only one entry is selected.
                isSelected = value;
                this.NotifyPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// 菜单图标路径
        /// </summary>
        private string icoPath;
        /// <summary>
        /// 菜单图标路径
        /// </summary>
        public string IcoPath
        {
            get { return icoPath; }
            set { 
                icoPath = value;
                this.NotifyPropertyChanged("IcoPath");
            }
        }
        /// <summary>
        /// 菜单描述
        /// </summary>
        private string description;
        /// <summary>
        /// 菜单描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { 
                description = value;
                this.NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// 远程菜单项访问路径
        /// </summary>
        private string itemUrl;
        /// <summary>
        /// 远程菜单项访问路径
        /// </summary>
        public string ItemUrl
        {
            get { return itemUrl; }
            set { 
                itemUrl = value;
                this.NotifyPropertyChanged("ItemUrl");
            }
        }
    }

    /// <summary>
    /// Routed event data carrying the chosen TopMenuItem; SelectedItem starts null and is set by
    /// the raiser before RaiseEvent.
    /// </summary>
    public class TopMenuItemSelectedEventArgs : RoutedEventArgs
    {
        private TopMenuItem selectedItem;

        public TopMenuItemSelectedEventArgs(System.Windows.RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        { }

        public TopMenuItem SelectedItem
        {
            get { return selectedItem; }
            set { selectedItem = value; }
        }
    }

    /// <summary>
    /// 菜单选中项背景色转换
    /// </summary>
    public class TopMenuItemSelectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a bool, including null, gets the same grey as false, while
            // true gets white.
            if (value is bool)
            {
                return (bool)value ? "#ffffff" : "#b4b4b4";
            }
            return "#b4b4b4";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws, so this converter can only serve bindings that flow from source to target.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 菜单名称转换
    /// </summary>
    public class TopMenuItemNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                // A string Code found as a key in CONSTANT.MENUPAGE returns its mapped text; an
                // unknown code, a null or a non-string value gives an empty string.
                if (CONSTANT.MENUPAGE.ContainsKey((string)value)) return CONSTANT.MENUPAGE[(string)value];
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
