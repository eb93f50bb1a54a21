// Stand-in for PowerPoint (the host of the add-in 015, not to be had here), doing PowerPoint's part
// and no more: POWERPNT.exe [PRESENTATION] opens the presentation (saved at that path; without it, a
// new, unsaved one), loads the add-in beside it as PowerPoint does, in a domain of its own that
// reads its settings (veldaza.PPTEditor.dll.config), and shows the add-in's ribbon in a window whose
// buttons can be clicked. It prints each shape that the add-in puts on the current slide.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Tools;

namespace PowerPoint
{
    static class Program
    {
        /// <summary>The add-in this host loads (PowerPoint finds it through its registration).</summary>
        const string AddIn = "veldaza.PPTEditor.dll";

        [STAThread]
        static void Main(string[] args)
        {
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                var setup = new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = Path.Combine(folder, AddIn + ".config") };
                AppDomain.CreateDomain(AddIn, null, setup).ExecuteAssembly(typeof(Program).Assembly.Location, args);
                return;
            }
            // Mono has no WPF: what the ribbon's code names of it comes from Wpf.cs (on Windows, WPF itself loads).
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                e.Name.StartsWith("PresentationFramework,") || e.Name.StartsWith("PresentationCore,") ? typeof(Program).Assembly : null;
            Application.ThreadException += (sender, e) => Console.WriteLine(e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Console.WriteLine(e.ExceptionObject);

            var application = new Microsoft.Office.Interop.PowerPoint.Application(args.Length > 0 ? args[0] : null);
            var ribbons = AddInBase.Load(Assembly.LoadFrom(Path.Combine(folder, AddIn)), application);
            Application.Run(new RibbonWindow(ribbons, application));
        }
    }
}
