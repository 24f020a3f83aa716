/*
 * Lists TopMenuItem entries and, when one is chosen by click or by code, marks it as the only
 * selected entry and raises a bubbling routed event carrying it. The list either comes from the
 * caller or is loaded through LocalInfo from CONSTANT.TOPMENU_GLOBALFILENAME.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using CaldeRia.Utility;

namespace CaldeRia.Controls
{
    /// <summary>
    /// ucTopMenu.xaml 的交互逻辑
    /// </summary>
    public partial class ucTopMenu : UserControl
    {
        public List<TopMenuItem> MenuSource;
        /// <summary>
        /// Bubbles from this control up the element tree, so a parent element can handle it;
        /// handlers cast the args to TopMenuItemSelectedEventArgs to read SelectedItem.
        /// </summary>
        public static readonly RoutedEvent TopMenuItemSelectedRoutedEvent
            = EventManager.RegisterRoutedEvent("TopMenuItemSelectedRoutedEvent", RoutingStrategy.Bubble, typeof(EventHandler<TopMenuItemSelectedEventArgs>), typeof(ucTopMenu));

        public event RoutedEventHandler TopMenuItemSelected
        {
            add { AddHandler(TopMenuItemSelectedRoutedEvent, value); }
            remove { RemoveHandler(TopMenuItemSelectedRoutedEvent, value); }
        }

        public ucTopMenu(List<TopMenuItem> menuSource)
        {
            InitializeComponent();
            this.MenuSource = menuSource;
            lsbMenu.ItemsSource = MenuSource;
        }

        public ucTopMenu()
        {
            InitializeComponent();
            MenuSource = LocalInfo<List<TopMenuItem>>.Load(CONSTANT.TOPMENU_GLOBALFILENAME);
            lsbMenu.ItemsSource = MenuSource;
        }

        public void OpenMenuItem(string menuCode)
        {
            // With duplicate codes the first match wins; an unknown code changes nothing and
            // raises no event.
            TopMenuItem item = MenuSource.FirstOrDefault(m => m.Code == menuCode);
            if (item != null)
            {
                MenuSource.ToList().ForEach(delegate(TopMenuItem m) { m.IsSelected = false; });

                item.IsSelected = true;

                TopMenuItemSelectedEventArgs arg = new TopMenuItemSelectedEventArgs(TopMenuItemSelectedRoutedEvent, this);
                arg.SelectedItem = item;
                RaiseEvent(arg);
            }
        }

        private void btnItem_Click(object sender, RoutedEventArgs e)
        {
            // The clicked Button's Tag supplies the entry, so the Tag must hold a TopMenuItem.
            TopMenuItem item = (sender as Button).Tag as TopMenuItem;
            MenuSource.ToList().ForEach(delegate(TopMenuItem m) { m.IsSelected = false; });
            item.IsSelected = true;

            TopMenuItemSelectedEventArgs arg = new TopMenuItemSelectedEventArgs(TopMenuItemSelectedRoutedEvent, this);
            arg.SelectedItem = item;
            RaiseEvent(arg);
        }
    }
}
