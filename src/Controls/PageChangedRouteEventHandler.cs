/*
 * Handler signature taking a sender and PageChangedEventArgs for page-changed notifications.
 */
namespace CaldeRia.Controls
{
    public delegate void PageChangedRouteEventHandler(object sender, PageChangedEventArgs e);
}
