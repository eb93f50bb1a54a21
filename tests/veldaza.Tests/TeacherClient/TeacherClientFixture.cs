using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Newtonsoft.Json.Linq;
using veldaza.Tests.Evaluate;

// Test-only declarations of the WPF types of the teacher client's main window's and course views' fields (beside
// those of EvaluateFixture.cs and Use/UseFixture.cs), so that the window's class loads. Nothing
// here is WPF.
namespace System.Windows.Controls
{
    public class Frame : ContentControl { }

    /// <summary>Named parts of the course list and of the create wizard's first step.</summary>
    public class ListBox : FrameworkElement { }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }
}

namespace System.Windows
{
    public struct GridLength
    {
        public GridLength(double pixels) { }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ToggleButton : FrameworkElement { }
}

namespace System.Windows.Shapes
{
    public class Path : FrameworkElement { }
}

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// Loads the teacher client (011) for its tests. The client reaches its UI thread with
    /// Dispatcher.Invoke(Action), which Mono's WindowsBase lacks, so every method that calls it
    /// fails to compile there. The test project does not copy 011 (Private="false"): this fixture
    /// answers its load with 011's own build, each of those calls turned into a call of Invoke
    /// below, which runs the action at once on the calling thread, as WPF does on the UI thread
    /// (Invoke and BeginInvoke of a Delegate too: no dispatcher loop runs here). Its message boxes (CustomerMssageBox, WPF
    /// windows) and notices are turned into calls that note the message and answer Answer, and its save
    /// dialogs (its own, and ExcelUtility's) answer with SaveFile. 011's other libraries come from its output folder; EvaluateFixture's declarations stand in
    /// for WPF. Application.Current is set, as the program's App sets it.
    /// </summary>
    public static class TeacherClientFixture
    {
        static readonly string output;

        /// <summary>011's output folder (the program's folder, with its templates).</summary>
        public static string Output => output;

        static TeacherClientFixture()
        {
            new EvaluateFixture();
            // This project's output is tests/veldaza.Tests/bin/<configuration>/<framework>/; 011's is the same below its folder.
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            string framework = Path.GetFileName(bin), configuration = Path.GetFileName(Path.GetDirectoryName(bin));
            output = Path.GetFullPath(Path.Combine(bin, "../../../../../011_veldazaDallaVelWPF/bin", configuration, framework));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string name = new AssemblyName(args.Name).Name;
                if (name == "veldaza.DallaVel.WPF")
                    return Rewritten(Path.Combine(output, name + ".exe"));
                string file = Path.Combine(output, name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Application.Current = new Application();
            // WPF registers the pack scheme of its resource URIs (WindowsBase's PackUriHelper, whose
            // packages the Word exports open too); the client's view models make such URIs.
            if (System.IO.Packaging.PackUriHelper.UriSchemePack != "pack")
                throw new InvalidOperationException("pack");
        }

        /// <summary>Makes sure the fixture is in place before a test names 011's types.</summary>
        public static void Load()
        {
        }

        public static void Invoke(Dispatcher dispatcher, Action action)
        {
            action();
        }

        /// <summary>Dispatcher.Invoke(Delegate, object[]): runs the call at once, as Invoke(Action).</summary>
        public static object InvokeDelegate(Dispatcher dispatcher, Delegate method, object[] args)
        {
            return method.DynamicInvoke(args);
        }

        /// <summary>Dispatcher.BeginInvoke(Delegate, object[]): runs the call at once (no dispatcher loop runs here).</summary>
        public static DispatcherOperation BeginInvoke(Dispatcher dispatcher, Delegate method, object[] args)
        {
            method.DynamicInvoke(args);
            return null;
        }

        /// <summary>What the client's message boxes (CustomerMssageBox) said, and the answer its questions get.</summary>
        public static readonly List<string> Messages = new List<string>();
        public static bool Answer { get; set; } = true;

        public static bool Question(string message, object owner)
        {
            lock (Messages)
                Messages.Add(message);
            return Answer;
        }

        public static void Info(string message, object owner)
        {
            Question(message, owner);
        }

        /// <summary>The main window's notice strip (Globals.ShowToolTip): the notice is noted.</summary>
        public static void ShowToolTip(string message)
        {
            Question(message, null);
        }

        /// <summary>
        /// Windows Forms (a save dialog, even unshown) need an X display: where there is none
        /// (DISPLAY unset), this starts Xvfb, which ends after the test host.
        /// </summary>
        public static void Display()
        {
            lock (Messages)
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                {
                    // Xvfb says its display number on the pipe; the shell ends it once the test host is gone.
                    string watch = "Xvfb -displayfd 1 -nolisten tcp & while kill -0 " + System.Diagnostics.Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $!";
                    var xvfb = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("bash", "-c \"" + watch + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                    Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
                }
        }

        /// <summary>The file that the client's save dialogs answer with.</summary>
        public static string SaveFile { get; set; }

        /// <summary>A save dialog's ShowDialog (Windows Forms): it answers with SaveFile.</summary>
        public static System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.CommonDialog dialog)
        {
            ((System.Windows.Forms.FileDialog)dialog).FileName = SaveFile;
            return SaveFile == null ? System.Windows.Forms.DialogResult.Cancel : System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>The Excel export (ExcelUtility), whose own save dialog answers with SaveFile.</summary>
        public static string ToExcelWithTemplate(string templateFile, string sheetName, object container, string saveFile)
        {
            return (string)Type.GetType("ExcelUtility.Export, ExcelUtility").GetMethod("ToExcelWithTemplate").Invoke(null, new[] { templateFile, sheetName, container, SaveFile });
        }

        static Assembly Rewritten(string file)
        {
            using (ModuleDefinition module = ModuleDefinition.ReadModule(file))
            {
                Func<string, MethodReference> own = name => module.ImportReference(typeof(TeacherClientFixture).GetMethod(name));
                foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
                    foreach (Instruction instruction in method.Body.Instructions)
                    {
                        if (!(instruction.Operand is MethodReference called))
                            continue;
                        string type = called.DeclaringType.FullName;
                        MethodReference replacement = null;
                        if (type == "System.Windows.Threading.Dispatcher" && called.Name == "Invoke" && called.Parameters.Count == 1 && called.Parameters[0].ParameterType.FullName == "System.Action")
                            replacement = own(nameof(Invoke));
                        else if (type == "System.Windows.Threading.Dispatcher" && called.Parameters.Count == 2 && called.Parameters[0].ParameterType.FullName == "System.Delegate" && called.Parameters[1].ParameterType.FullName == "System.Object[]")
                            replacement = own(called.Name == "Invoke" ? nameof(InvokeDelegate) : nameof(BeginInvoke));
                        else if (type == "veldaza.UILibrary.Controls.CustomerMssageBox" && !called.HasThis)
                            replacement = own(called.Name == "Question" ? nameof(Question) : nameof(Info));
                        else if (type == "veldaza.DallaVel.WPF.Globals" && called.Name == "ShowToolTip")
                            replacement = own(nameof(ShowToolTip));
                        else if (type == "System.Windows.Forms.CommonDialog" && called.Name == "ShowDialog" && called.Parameters.Count == 0)
                            replacement = own(nameof(ShowDialog));
                        else if (type == "ExcelUtility.Export" && called.Name == "ToExcelWithTemplate")
                            replacement = own(nameof(ToExcelWithTemplate));
                        if (replacement != null)
                        {
                            instruction.OpCode = OpCodes.Call;
                            instruction.Operand = replacement;
                        }
                    }
                var image = new MemoryStream();
                module.Write(image);
                return Assembly.Load(image.ToArray());
            }
        }

        /// <summary>The seeded user of that name in the platform stand-in's store.</summary>
        public static JObject User(string userName)
        {
            return PlatformServer.Server.Data.List("users").OfType<JObject>().First(u => (string)u["UserName"] == userName);
        }

        /// <summary>Grants or withdraws the paid client right "0001" of the teacher client for the seeded school.</summary>
        public static void GrantClient(bool granted)
        {
            lock (PlatformServer.Server.Data)
                foreach (JObject user in PlatformServer.Server.Data.List("users").OfType<JObject>())
                {
                    var clients = (JArray)user["EnterpriseAuthClients"];
                    clients.Where(c => (string)c == "0001").ToList().ForEach(c => c.Remove());
                    if (granted)
                        clients.Add("0001");
                }
        }
    }
}
