using System;
using System.Reflection;
using Xunit;

// Test-only declarations of the few WPF types that the exercise editor's (012) model classes hold
// in their fields (Visibility, a brush, a bitmap, a content control) or name in an error branch
// (MessageBox). Mono has no WPF, and must resolve these types to load those classes and compile
// those methods; EvaluateFixture answers its requests for PresentationCore and
// PresentationFramework with this assembly. Nothing here is WPF: a message box that the code
// would show fails the test with its text.
namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }

    /// <summary>
    /// The base of the training centre's App (009), whose start code runs without it, and of the
    /// teacher client's (011), whose code reaches its UI thread through Current's dispatcher.
    /// </summary>
    public class Application : Threading.DispatcherObject
    {
        public static Application Current { get; set; }

        protected virtual void OnStartup(StartupEventArgs e) { }
        protected virtual void OnExit(ExitEventArgs e) { }

        /// <summary>A control's XAML (InitializeComponent): none is loaded here.</summary>
        public static void LoadComponent(object component, Uri resourceLocator) { }
    }

    public class StartupEventArgs : EventArgs { }

    public class ExitEventArgs : EventArgs { }

    /// <summary>App's static fields read the screen size; there is no screen here.</summary>
    public static class SystemParameters
    {
        public static double PrimaryScreenWidth => 0;
        public static double PrimaryScreenHeight => 0;
    }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            throw new InvalidOperationException("MessageBox: " + messageBoxText);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(messageBoxText);
        }
    }
}

namespace System.Windows.Media
{
    /// <summary>The brushes and colours of the training centre's (009) chart models.</summary>
    public class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public struct Color
    {
        public float ScA { get; set; }
        public float ScR { get; set; }
        public float ScG { get; set; }
        public float ScB { get; set; }
        public static Color FromRgb(byte r, byte g, byte b) { return new Color { ScA = 1, ScR = r / 255f, ScG = g / 255f, ScB = b / 255f }; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { ScA = a / 255f, ScR = r / 255f, ScG = g / 255f, ScB = b / 255f }; }
    }

    public static class ColorConverter
    {
        public static object ConvertFromString(string value) { return new Color(); }
    }

    public class BrushConverter : System.ComponentModel.TypeConverter
    {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) { return new SolidColorBrush(); }
    }
}

namespace Microsoft.Win32
{
    /// <summary>The save dialog of 009's score export: it answers with the file a test chose (SaveFileDialog.Chosen).</summary>
    public abstract class CommonDialog
    {
        public abstract bool? ShowDialog();
    }

    public abstract class FileDialog : CommonDialog
    {
        public string Filter { get; set; }
        public string FileName { get; set; }
        public string DefaultExt { get; set; }
        public bool AddExtension { get; set; }
        public string Title { get; set; }
    }

    public class SaveFileDialog : FileDialog
    {
        public static string Chosen { get; set; }
        public override bool? ShowDialog() { FileName = Chosen; return Chosen != null; }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption { OnDemand, OnLoad, None }

    /// <summary>The PowerPoint add-in's (015) picture of the user: it keeps its stream.</summary>
    public class BitmapImage : Freezable
    {
        public BitmapCacheOption CacheOption { get; set; }
        public IO.Stream StreamSource { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
        protected override Freezable CreateInstanceCore() { return new BitmapImage(); }
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { }
    }
}

namespace System.Windows.Controls
{
    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    /// <summary>A part of the resource player's (017) and the teacher client's (011) controls (their
    /// bases, FrameworkElement, Window and UserControl, are declared in Use/UseFixture.cs).</summary>
    public class Border : FrameworkElement { }
}

namespace veldaza.Tests.Evaluate
{
    /// <summary>
    /// Lets 012's classes load without WPF (see above). Test classes of 012 join
    /// [Collection("Evaluate")].
    /// </summary>
    public sealed class EvaluateFixture
    {
        static EvaluateFixture()
        {
            Assembly self = typeof(EvaluateFixture).Assembly;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                args.Name.StartsWith("PresentationCore,") || args.Name.StartsWith("PresentationFramework,") ? self : null;
        }
    }

    [CollectionDefinition("Evaluate")]
    public class EvaluateCollection : ICollectionFixture<EvaluateFixture>
    {
    }
}
