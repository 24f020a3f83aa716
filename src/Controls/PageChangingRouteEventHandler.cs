/*
 * Handler signature taking a sender and PageChangingEventArgs, raised while a page changes.
 */
namespace CaldeRia.Controls
{
    public delegate void PageChangingRouteEventHandler(object sender, PageChangingEventArgs e);
}
