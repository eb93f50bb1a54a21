using System;
using Microsoft.Office.Tools;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace veldaza.PPTEditor
{
    /// <summary>
    /// The add-in as PowerPoint loads it: made with the add-in runtime's factory and PowerPoint's
    /// application, which the ribbon reaches as ThisAddIn.app once the add-in has started.
    /// </summary>
    public partial class ThisAddIn : AddInBase
    {
        public static PowerPoint.Application app;

        internal PowerPoint.Application Application;

        public ThisAddIn(Factory factory, PowerPoint.Application application)
        {
            Application = application;
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            app = Application;
        }
    }

    /// <summary>What the add-in runtime hands the add-in's code: its factory and the add-in.</summary>
    internal sealed partial class Globals
    {
        internal static Factory Factory { get; set; }

        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
