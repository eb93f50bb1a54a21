/*
 * Declares a void handler type that receives the sender object and a PageChangedEventArgs.
 */
using System.Windows;

namespace veldaza.PPTEditor.Controls.DataPager
{
    public delegate void PageChangedRouteEventHandler(object sender, PageChangedEventArgs e);
}
