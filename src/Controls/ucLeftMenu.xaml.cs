/*
 * Shows a two-level side menu: a ListBox bound to groups, each holding items. Clicking a group
 * button toggles that group's IsExpanded flag. Clicking an item button clears IsSelected on every
 * item in every group, marks the clicked item, and raises a bubbling routed event that carries it.
 * The ListBox's own selection is reset at once, so highlighting comes only from IsSelected. The
 * menu classes raise PropertyChanged on every set so bindings follow changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CaldeRia.Controls
{
    /// <summary>
    /// ucLeftMenu.xaml 的交互逻辑
    /// </summary>
    public partial class ucLeftMenu : UserControl
    {
        /// <summary>
        /// The same instance is the ListBox's ItemsSource, so groups added or removed later appear;
        /// assigning a new collection to this field after construction does not rebind the list.
        /// </summary>
        public ObservableCollection<LeftMenu> MenuSource;

        public ucLeftMenu(ObservableCollection<LeftMenu> menuSource)
        {
            InitializeComponent();

            MenuSource = menuSource;
            this.lsbMenu.ItemsSource = MenuSource;

        }

        #region 自定义鼠标事件

        /// <summary>
        /// Bubbling lets any ancestor element handle a selection without holding a reference to
        /// this control.
        /// </summary>
        public static readonly RoutedEvent LeftMenuItemSelectedRoutedEvent = EventManager.RegisterRoutedEvent("LeftMenuItemSelectedRoutedEvent", RoutingStrategy.Bubble, typeof(EventHandler<LeftMenuItemSelectedEventArgs>), typeof(ucLeftMenu));

        public event RoutedEventHandler LeftMenuItemSelected
        {
            add { this.AddHandler(LeftMenuItemSelectedRoutedEvent, value); }
            remove { this.RemoveHandler(LeftMenuItemSelectedRoutedEvent, value); }
        }

        #endregion

        #region Event

        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag holds its bound group; flipping IsExpanded notifies the UI to open
            // or close it.
            LeftMenu menuButton = (sender as Button).Tag as LeftMenu;
            menuButton.IsExpanded = !menuButton.IsExpanded;

        }
        private void btnItem_Click(object sender, RoutedEventArgs e)
        {
            LeftMenuItem menuItemButton = (sender as Button).Tag as LeftMenuItem;
            // Clearing every item across all groups keeps at most one item selected in the whole
            // menu.
            MenuSource.ToList().ForEach(m => m.MenuItems.ToList().ForEach(i => i.IsSelected = false));
            menuItemButton.IsSelected = true;
            // The source is this control; SelectedItem is filled in before RaiseEvent so handlers
            // can read it.
            LeftMenuItemSelectedEventArgs eventArgs = new LeftMenuItemSelectedEventArgs(LeftMenuItemSelectedRoutedEvent, this);
            eventArgs.SelectedItem = menuItemButton;
            this.RaiseEvent(eventArgs);
        }


        /// <summary>
        /// Setting -1 raises SelectionChanged once more with nothing selected, which sets -1 again
        /// and stops there.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender as ListBox).SelectedIndex = -1;
        }


        #endregion

    }

    #region 自定义类

    /// <summary>
    /// A menu group; each setter raises PropertyChanged even when the value is unchanged.
    /// </summary>
    public class LeftMenu : INotifyPropertyChanged
    {
        private String title;
        private String code;
        private bool isExpanded;
        private ObservableCollection<LeftMenuItem> menuItems;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checked for null because nothing may be bound yet.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public String Title
        {
            get { return title; }
            set
            {
                title = value;
                NotifyPropertyChanged("Title");
            }
        }
        public String Code
        {
            get { return code; }
            set
            {
                code = value;
                NotifyPropertyChanged("Code");
            }
        }
        public Boolean IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }
        public ObservableCollection<LeftMenuItem> MenuItems
        {
            get { return menuItems; }
            set
            {
                menuItems = value;
                NotifyPropertyChanged("MenuItems");
            }
        }
    }


    /// <summary>
    /// A menu entry; IsSelected is set only by btnItem_Click in this control.
    /// </summary>
    public class LeftMenuItem : INotifyPropertyChanged
    {
        private String itemTitle;
        private String itemCode;
        private Boolean isSelected;
        private String icoPath;
        private String itemUrl;
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public String ItemTitle
        {
            get { return itemTitle; }
            set
            {
                itemTitle = value;
                NotifyPropertyChanged("ItemTitle");
            }
        }
        public String ItemCode
        {
            get { return itemCode; }
            set
            {
                itemCode = value;
                NotifyPropertyChanged("ItemCode");
            }
        }
        public Boolean IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
        public String IcoPath
        {
            get { return icoPath; }
            set
            {
                icoPath = value;
                NotifyPropertyChanged("IcoPath");
            }
        }
        public String ItemUrl
        {
            get { return itemUrl; }
            set
            {
                itemUrl = value;
                NotifyPropertyChanged("ItemUrl");
            }
        }
    }

    /// <summary>
    /// Carries the item that was clicked to handlers of LeftMenuItemSelected.
    /// </summary>
    public class LeftMenuItemSelectedEventArgs : RoutedEventArgs
    {
        private LeftMenuItem selectedItem;

        public LeftMenuItemSelectedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source) { }

        public LeftMenuItem SelectedItem
        {
            get { return selectedItem; }
            set { selectedItem = value; }
        }
    }

    #endregion
}
