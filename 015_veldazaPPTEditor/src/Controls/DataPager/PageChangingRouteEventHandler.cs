/*
 * Declares a void handler type that receives the sender object and a PageChangingEventArgs.
 */
using System.Windows;

namespace veldaza.PPTEditor.Controls.DataPager
{
    public delegate void PageChangingRouteEventHandler(object sender, PageChangingEventArgs e);
}
