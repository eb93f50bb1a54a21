using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Newtonsoft.Json.Linq;
using veldaza.Tests.Evaluate;
using Xunit;

// Test-only declarations of the WPF types of the teacher client's fields (its main window, pages,
// controls and dialogs, a player's Windows Forms host, beside those of EvaluateFixture.cs and
// Use/UseFixture.cs), so that their classes load and their constructors run, and the clipboard,
// which keeps the object last copied. Nothing here is WPF.
namespace System.Windows.Controls
{
    public class Frame : ContentControl { }

    public class Page : FrameworkElement { }

    public class ScrollViewer : ContentControl { }

    public class TabControl : FrameworkElement { }

    public class TabItem : FrameworkElement { }

    public class Control : FrameworkElement
    {
        public Thickness BorderThickness { get; set; }
    }

    public class ItemsControl : FrameworkElement
    {
        public System.Collections.IEnumerable ItemsSource { get; set; }
    }

    public class ListBox : Primitives.Selector { }

    public class TreeView : ItemsControl { }

    public class TreeViewItem : FrameworkElement { }

    public class TextBox : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }
}

namespace System.Windows
{
    public class Style { }

    public struct Thickness
    {
        public Thickness(double uniformLength) { }
    }

    public struct GridLength
    {
        public GridLength(double pixels) { Value = pixels; }

        public double Value { get; }
    }

    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata(object defaultValue) : base(defaultValue) { }
    }

    /// <summary>The clipboard: the object last copied, found again by its type.</summary>
    public static class Clipboard
    {
        static object data;

        public static void SetDataObject(object data, bool copy)
        {
            Clipboard.data = data;
        }

        public static IDataObject GetDataObject()
        {
            return new DataObject(data);
        }
    }

    public class DataObject : IDataObject
    {
        readonly object data;

        public DataObject(object data)
        {
            this.data = data;
        }

        public object GetData(string format) { return null; }

        public bool GetDataPresent(string format) { return false; }

        public object GetData(Type format) { return GetDataPresent(format) ? data : null; }

        public bool GetDataPresent(Type format) { return data != null && data.GetType() == format; }
    }
}

namespace System.Windows.Documents
{
    public class Run { }
}

namespace System.Windows.Media
{
    public class RotateTransform { }
}

namespace System.Windows.Media.Effects
{
    public class Effect { }
}

namespace System.Windows.Input
{
    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);

    public class MouseWheelEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Controls.Primitives
{
    public class ToggleButton : FrameworkElement { }

    public class Selector : ItemsControl
    {
        public int SelectedIndex { get; set; }
    }
}

namespace System.Windows.Shapes
{
    public class Path : FrameworkElement { }
}

namespace System.Windows.Forms.Integration
{
    public class WindowsFormsHost : FrameworkElement { }
}

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// Loads the teacher client (011) for its tests. The client reaches its UI thread with
    /// Dispatcher.Invoke(Action), which Mono's WindowsBase lacks, so every method that calls it
    /// fails to compile there. The test project does not copy 011 (Private="false"): this fixture
    /// answers its load with 011's own build, each of those calls turned into a call of Invoke
    /// below, and so are its Invoke and BeginInvoke of a delegate (which Mono does not implement).
    /// They run on a UI thread of the fixture's, as WPF's dispatcher does: posted actions in the
    /// order posted, Invoke after what was posted before it, waiting for it (or at once on the UI
    /// thread itself). Tests act and look on that thread too (OnUi). Its message boxes
    /// (CustomerMssageBox, windows of WPF) are turned into Show and Ask below: the test reads the
    /// messages and gives the answer; so are its notices (Globals.ShowToolTip), and its save dialogs
    /// (its own, and ExcelUtility's) answer with SaveFile; its views' XAML loads through LoadComponent
    /// below. 011's other libraries come from its output folder;
    /// EvaluateFixture's declarations stand in for WPF. Application.Current is set, as the
    /// program's App sets it.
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
                if (name == "WindowsFormsIntegration")
                    return typeof(TeacherClientFixture).Assembly;
                string file = Path.Combine(output, name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            // The client's Globals fix their AppData folder at their first use, as the program does at its
            // start, and keep it: one folder of the fixture's for the whole run, not the folder of the
            // test that happens to come first, which that test deletes.
            string appData = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(Type.GetType("veldaza.DallaVel.WPF.Globals, veldaza.DallaVel.WPF", true).TypeHandle);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Directory.Delete(appData, true);
            ui.Start();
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

        static readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
        static readonly Thread ui = new Thread(() =>
        {
            foreach (Action action in posted.GetConsumingEnumerable())
                action();
        }) { IsBackground = true, Name = "UI" };

        /// <summary>What failed in the actions posted to the UI thread (BeginInvoke), oldest first.</summary>
        public static readonly List<Exception> UiFailures = new List<Exception>();

        /// <summary>Runs action on the UI thread after what was posted before it, and waits for it.</summary>
        public static void OnUi(Action action)
        {
            if (Thread.CurrentThread == ui)
            {
                action();
                return;
            }
            Exception failure = null;
            using (var done = new ManualResetEventSlim())
            {
                posted.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public static T OnUi<T>(Func<T> function)
        {
            T result = default(T);
            OnUi(() => { result = function(); });
            return result;
        }

        public static void Invoke(Dispatcher dispatcher, Action action)
        {
            OnUi(action);
        }

        public static object Invoke(Dispatcher dispatcher, Delegate method, object[] args)
        {
            try
            {
                return OnUi(() => method.DynamicInvoke(args));
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static DispatcherOperation BeginInvoke(Dispatcher dispatcher, Delegate method, object[] args)
        {
            posted.Add(() =>
            {
                try
                {
                    method.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    lock (UiFailures)
                        UiFailures.Add(e.InnerException);
                }
            });
            return null;
        }

        /// <summary>The texts of the client's message boxes, oldest first.</summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>What the user answers the client's questions (CustomerMssageBox.Question).</summary>
        public static bool Answer { get; set; } = true;

        public static void Show(string message, Window owner)
        {
            lock (Messages)
                Messages.Add(message);
        }

        public static bool Ask(string message, Window owner)
        {
            Show(message, owner);
            return Answer;
        }

        /// <summary>The main window's notice strip (Globals.ShowToolTip): the notice is noted.</summary>
        public static void ShowToolTip(string message)
        {
            Show(message, null);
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

        static readonly Dictionary<string, string[]> named = new Dictionary<string, string[]>();

        /// <summary>The element of that name of a view (a field its XAML sets).</summary>
        public static T Element<T>(object view, string name)
        {
            return (T)view.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }

        /// <summary>
        /// A view's XAML (InitializeComponent): each element that it names (a UIElement of the
        /// declarations above) is an object of its type whose WPF constructor did not run, that keeps
        /// what the code sets on it; a Windows Forms control is made. Other named parts stay null.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            if (!named.TryGetValue(component.GetType().FullName, out string[] fields))
                return;
            // A Windows Forms control leaves the thread's synchronization context as it was (WPF's
            // dispatcher thread keeps its own; Windows Forms would put one of its loop's there).
            SynchronizationContext context = SynchronizationContext.Current;
            foreach (FieldInfo field in fields.Select(f => component.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)))
                if (typeof(System.Windows.Forms.Control).IsAssignableFrom(field.FieldType))
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                else if (typeof(UIElement).IsAssignableFrom(field.FieldType))
                    field.SetValue(component, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(field.FieldType));
            SynchronizationContext.SetSynchronizationContext(context);
        }

        static Assembly Rewritten(string file)
        {
            using (ModuleDefinition module = ModuleDefinition.ReadModule(file))
            {
                // The elements each view's XAML names: the fields that its Connect sets.
                foreach (TypeDefinition view in module.GetTypes())
                    foreach (MethodDefinition connect in view.Methods.Where(m => m.Name.EndsWith("IComponentConnector.Connect") && m.HasBody))
                        named[view.FullName.Replace('/', '+')] = connect.Body.Instructions.Where(i => i.OpCode == OpCodes.Stfld).Select(i => ((FieldReference)i.Operand).Name).Distinct().ToArray();
                MethodInfo[] replacements = typeof(TeacherClientFixture).GetMethods(BindingFlags.Public | BindingFlags.Static);
                MethodReference Replacement(string name, int parameters, Type returns) =>
                    module.ImportReference(replacements.Single(m => m.Name == name && m.GetParameters().Length == parameters && m.ReturnType == returns));
                foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
                    foreach (Instruction instruction in method.Body.Instructions)
                    {
                        if (!(instruction.Operand is MethodReference called))
                            continue;
                        MethodReference replacement = null;
                        string type = called.DeclaringType.FullName, first = called.Parameters.FirstOrDefault()?.ParameterType.FullName;
                        if (type == "System.Windows.Threading.Dispatcher" && called.Name == "Invoke" && called.Parameters.Count == 1 && first == "System.Action")
                            replacement = Replacement(nameof(Invoke), 2, typeof(void));
                        else if (type == "System.Windows.Threading.Dispatcher" && (called.Name == "Invoke" || called.Name == "BeginInvoke") && called.Parameters.Count == 2 && first == "System.Delegate")
                            replacement = Replacement(called.Name, 3, called.Name == "Invoke" ? typeof(object) : typeof(DispatcherOperation));
                        else if (type == "veldaza.UILibrary.Controls.CustomerMssageBox" && !called.HasThis && called.Parameters.Count == 2)
                            replacement = called.ReturnType.FullName == "System.Boolean" ? Replacement(nameof(Ask), 2, typeof(bool)) : Replacement(nameof(Show), 2, typeof(void));
                        else if (type == "veldaza.DallaVel.WPF.Globals" && called.Name == "ShowToolTip")
                            replacement = Replacement(nameof(ShowToolTip), 1, typeof(void));
                        else if (type == "System.Windows.Forms.CommonDialog" && called.Name == "ShowDialog" && called.Parameters.Count == 0)
                            replacement = Replacement(nameof(ShowDialog), 1, typeof(System.Windows.Forms.DialogResult));
                        else if (type == "ExcelUtility.Export" && called.Name == "ToExcelWithTemplate")
                            replacement = Replacement(nameof(ToExcelWithTemplate), 4, typeof(string));
                        else if (type == "System.Windows.Application" && called.Name == "LoadComponent")
                            replacement = Replacement(nameof(LoadComponent), 2, typeof(void));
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

        /// <summary>Grants or withdraws a paid client right (by default "0001", the teacher client's) for the seeded school.</summary>
        public static void GrantClient(bool granted, string client = "0001")
        {
            lock (PlatformServer.Server.Data)
                foreach (JObject user in PlatformServer.Server.Data.List("users").OfType<JObject>())
                {
                    var clients = (JArray)user["EnterpriseAuthClients"];
                    clients.Where(c => (string)c == client).ToList().ForEach(c => c.Remove());
                    if (granted)
                        clients.Add(client);
                }
        }
    }

    /// <summary>
    /// The base of the teacher client's tests of its areas: a folder of the test's own (dir), which
    /// also holds AppData, where the transfer pools keep their finished lists (XDG_CONFIG_HOME, read by
    /// Mono), and waiting for what the client does on its worker threads.
    /// </summary>
    public abstract class TeacherClientTests : IDisposable
    {
        protected readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly string savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        protected TeacherClientTests()
        {
            TeacherClientFixture.Load();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfigHome);
            Directory.Delete(dir, true);
        }

        internal static T Until<T>(Func<T> found) where T : class
        {
            T value = null;
            for (int i = 0; i < 200 && (value = found()) == null; i++)
                Thread.Sleep(100);
            Assert.NotNull(value);
            return value;
        }

        internal static void Until(Func<bool> condition)
        {
            Until(() => condition() ? "" : null);
        }
    }
}
