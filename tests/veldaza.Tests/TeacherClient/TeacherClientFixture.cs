using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Newtonsoft.Json.Linq;
using veldaza.Tests.Evaluate;
using Xunit;

// Test-only declarations of the WPF types of the teacher client's fields (its main window, pages,
// controls and dialogs, beside those of EvaluateFixture.cs and Use/UseFixture.cs), so that their
// classes load, and the clipboard, which keeps the object last copied. Nothing here is WPF.
namespace System.Windows
{
    public class Style { }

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

namespace System.Windows.Controls
{
    public class Frame : ContentControl { }

    public class Page : FrameworkElement { }

    public class ListBox : FrameworkElement { }

    public class ScrollViewer : FrameworkElement { }

    public class TabControl : FrameworkElement { }

    public class TabItem : FrameworkElement { }

    public class TextBox : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Control : FrameworkElement { }

    public class ItemsControl : FrameworkElement { }

    public class TreeView : FrameworkElement { }

    public class TreeViewItem : FrameworkElement { }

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

namespace System.Windows.Documents
{
    public class Run { }
}

namespace System.Windows.Media
{
    public class RotateTransform { }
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
    /// below, which runs the action at once on the calling thread, as WPF does on the UI thread;
    /// Dispatcher.BeginInvoke runs its delegate the same way (Mono's dispatcher objects have none).
    /// The message boxes it shows (018's CustomerMssageBox) are recorded in Messages, and its
    /// questions answered with Answer, as the user would click.
    /// 011's other libraries come from its output folder; EvaluateFixture's declarations stand in
    /// for WPF. Application.Current is set and the pack: scheme registered, as the program's start does.
    /// </summary>
    public static class TeacherClientFixture
    {
        static readonly string output;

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
            // The pack: scheme of the view models' pictures, which WPF registers at its start.
            if (!UriParser.IsKnownScheme("pack"))
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
        }

        /// <summary>Makes sure the fixture is in place before a test names 011's types.</summary>
        public static void Load()
        {
        }

        public static void Invoke(Dispatcher dispatcher, Action action)
        {
            action();
        }

        /// <summary>Dispatcher.BeginInvoke(Delegate, params object[]): runs the delegate, as the UI thread would.</summary>
        public static DispatcherOperation BeginInvoke(Dispatcher dispatcher, Delegate method, object[] args)
        {
            method.DynamicInvoke(args);
            return null;
        }

        /// <summary>The texts of the message boxes (CustomerMssageBox) that the client showed, in order.</summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>How the user answers the client's questions (CustomerMssageBox.Question).</summary>
        public static bool Answer { get; set; } = true;

        public static void Show(string message, Window owner)
        {
            lock (Messages)
                Messages.Add(message);
        }

        public static bool Question(string message, Window owner)
        {
            Show(message, owner);
            return Answer;
        }

        static Assembly Rewritten(string file)
        {
            using (ModuleDefinition module = ModuleDefinition.ReadModule(file))
            {
                MethodReference invoke = module.ImportReference(typeof(TeacherClientFixture).GetMethod(nameof(Invoke)));
                MethodReference beginInvoke = module.ImportReference(typeof(TeacherClientFixture).GetMethod(nameof(BeginInvoke)));
                foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
                    foreach (Instruction instruction in method.Body.Instructions)
                        if (instruction.Operand is MethodReference called && called.Name == "Invoke" && called.DeclaringType.FullName == "System.Windows.Threading.Dispatcher"
                            && called.Parameters.Count == 1 && called.Parameters[0].ParameterType.FullName == "System.Action")
                        {
                            instruction.OpCode = OpCodes.Call;
                            instruction.Operand = invoke;
                        }
                        else if (instruction.Operand is MethodReference later && later.Name == "BeginInvoke" && later.DeclaringType.FullName == "System.Windows.Threading.Dispatcher"
                            && later.Parameters.Count == 2 && later.Parameters[0].ParameterType.FullName == "System.Delegate")
                        {
                            instruction.OpCode = OpCodes.Call;
                            instruction.Operand = beginInvoke;
                        }
                        else if (instruction.Operand is MethodReference box && box.DeclaringType.FullName == "veldaza.UILibrary.Controls.CustomerMssageBox" && !box.HasThis)
                        {
                            instruction.Operand = module.ImportReference(typeof(TeacherClientFixture).GetMethod(box.Name == "Question" ? nameof(Question) : nameof(Show)));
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
