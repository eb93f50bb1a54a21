/*
 * Declares just enough WPF surface for the toolbar and launcher code to run: routed event
 * arguments, elements with events, a window, drag data, ink strokes and a few empty media types.
 * DragEventArgs serves as its own IDataObject and hands back the paths it was built with under
 * FileDrop. UIElement.RaiseMouseUp lets a test end a press, and StrokeCollection reports each
 * insert, removal or clear to StrokesChanged with the added and removed strokes. Window.ShowDialog
 * only records the window and answers false. Of the declared events, MouseUp and StrokesChanged
 * are the only ones raised here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

// Test-only declarations of the WPF types that the ink toolbar (003), its command stack and the
// ink overlay's launcher (010) name on the paths that the tests take. Mono has no WPF; its
// WindowsBase gives DependencyObject, DependencyProperty, Point and Rect, and EvaluateFixture
// answers the loads of PresentationCore and PresentationFramework with this assembly. The stroke
// collection raises StrokesChanged after each change, as WPF's does; the rest only holds values.
namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        /// <summary>
        /// The toolbar tests read it back from the executed arguments after running a command.
        /// </summary>
        public bool Handled { get; set; }

        public object Source { get; set; }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public Media.Effects.Effect Effect { get; set; }

        public event Input.MouseButtonEventHandler PreviewMouseDown;

        public event Input.MouseButtonEventHandler MouseUp;

        public event Input.MouseWheelEventHandler PreviewMouseWheel;

        /// <summary>The end of a press on the element, as the mouse would raise it.</summary>
        public void RaiseMouseUp()
        {
            // The arguments are null, so a MouseUp handler must not read e.
            MouseUp?.Invoke(this, null);
        }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>
        /// Registered once, when the class is first used, on WindowsBase's DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty DefaultStyleKeyProperty = DependencyProperty.Register("DefaultStyleKey", typeof(object), typeof(FrameworkElement));

        public object DataContext { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        /// <summary>
        /// Nothing in this class raises it, so Loaded handlers never run.
        /// </summary>
        public event RoutedEventHandler Loaded;
    }

    public enum WindowStartupLocation { Manual, CenterScreen, CenterOwner }

    public class Window : Controls.ContentControl
    {
        public bool? DialogResult { get; set; }

        public Window Owner { get; set; }

        public string Title { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public event EventHandler StateChanged;

        public event ComponentModel.CancelEventHandler Closing;

        /// <summary>The windows shown as dialogs, oldest first; each is closed at once without a result.</summary>
        public static readonly List<Window> Dialogs = new List<Window>();

        /// <summary>
        /// Locked so the list can be read while dialogs are added from other threads. The answer is
        /// false rather than null, so callers take the dialog as declined.
        /// </summary>
        public bool? ShowDialog()
        {
            lock (Dialogs)
                Dialogs.Add(this);
            return false;
        }

        /// <summary>
        /// Does nothing, so a closed window stays in Dialogs.
        /// </summary>
        public void Close()
        {
        }
    }

    public interface IDataObject
    {
        object GetData(string format);

        bool GetDataPresent(string format);

        object GetData(Type format);

        bool GetDataPresent(Type format);
    }

    public static class DataFormats
    {
        public static readonly string FileDrop = "FileDrop";
    }

    /// <summary>Files dropped from the shell: their paths under FileDrop.</summary>
    public class DragEventArgs : RoutedEventArgs, IDataObject
    {
        /// <summary>
        /// Never null when built as new DragEventArgs(), since params gives an empty array;
        /// GetData(FileDrop) then returns that empty array and GetDataPresent says true.
        /// </summary>
        private readonly string[] files;

        public DragEventArgs(params string[] files)
        {
            this.files = files;
        }

        public IDataObject Data
        {
            // The arguments are their own data object, so handlers that read e.Data reach the
            // paths.
            get { return this; }
        }

        public object GetData(string format)
        {
            // Any format other than FileDrop finds nothing.
            return format == DataFormats.FileDrop ? files : null;
        }

        public bool GetDataPresent(string format)
        {
            // Present exactly when GetData gives a non-null value.
            return GetData(format) != null;
        }

        public object GetData(Type format)
        {
            // Lookups by type always find nothing.
            return null;
        }

        public bool GetDataPresent(Type format)
        {
            return false;
        }
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public enum MouseButtonState { Released, Pressed }

    public class MouseButtonEventArgs : RoutedEventArgs
    {
        public MouseButtonState ButtonState { get; set; }
    }

    public class RoutedUICommand
    {
    }

    public class ExecutedRoutedEventArgs : RoutedEventArgs
    {
    }

    public class CanExecuteRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// False until a CanExecute handler sets it, so a handler that never sets it leaves the
        /// command disabled.
        /// </summary>
        public bool CanExecute { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class UserControl : ContentControl
    {
    }

    public class Grid : FrameworkElement
    {
    }

    public class RadioButton : FrameworkElement
    {
    }

    public class StackPanel : FrameworkElement
    {
    }

    public class Canvas : FrameworkElement
    {
    }

    public class Label : FrameworkElement
    {
    }

    public class Button : FrameworkElement
    {
    }

    public class ColumnDefinition
    {
    }

    public enum InkCanvasEditingMode { None, Ink, GestureOnly, InkAndGesture, Select, EraseByPoint, EraseByStroke }

    public delegate void InkCanvasSelectionEditingEventHandler(object sender, InkCanvasSelectionEditingEventArgs e);

    public class InkCanvasSelectionEditingEventArgs : EventArgs
    {
    }

    public class InkCanvas : FrameworkElement
    {
        /// <summary>
        /// Get-only and made once per canvas, so a handler attached to StrokesChanged keeps hearing
        /// every change for the canvas's lifetime.
        /// </summary>
        public Ink.StrokeCollection Strokes { get; } = new Ink.StrokeCollection();

        public InkCanvasEditingMode EditingMode { get; set; }

        public event InkCanvasSelectionEditingEventHandler SelectionMoving;

        public event InkCanvasSelectionEditingEventHandler SelectionResizing;
    }
}

namespace System.Windows.Ink
{
    public enum StylusTip { Rectangle, Ellipse }

    public class DrawingAttributes
    {
        public Media.Color Color { get; set; }
        public bool IgnorePressure { get; set; }
        public StylusTip StylusTip { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public bool IsHighlighter { get; set; }
        public bool FitToCurve { get; set; }
    }

    public class Stroke
    {
        /// <summary>
        /// Keyed by id: adding under an id already present replaces the earlier value.
        /// </summary>
        private readonly Dictionary<Guid, object> propertyData = new Dictionary<Guid, object>();

        public void AddPropertyData(Guid propertyDataId, object propertyData)
        {
            this.propertyData[propertyDataId] = propertyData;
        }

        public object GetPropertyData(Guid propertyDataId)
        {
            // An id that was never added makes the dictionary throw KeyNotFoundException.
            return propertyData[propertyDataId];
        }

        public bool ContainsPropertyData(Guid propertyDataId)
        {
            return propertyData.ContainsKey(propertyDataId);
        }

        public Guid[] GetPropertyDataIds()
        {
            // A new array each call, so changing it doesn't touch the stroke.
            return new List<Guid>(propertyData.Keys).ToArray();
        }
    }

    public delegate void StrokeCollectionChangedEventHandler(object sender, StrokeCollectionChangedEventArgs e);

    public class StrokeCollectionChangedEventArgs : EventArgs
    {
        public StrokeCollectionChangedEventArgs(StrokeCollection added, StrokeCollection removed)
        {
            Added = added;
            Removed = removed;
        }

        public StrokeCollection Added { get; private set; }

        public StrokeCollection Removed { get; private set; }
    }

    public class StrokeCollection : Collection<Stroke>
    {
        public StrokeCollection()
        {
        }

        public StrokeCollection(IEnumerable<Stroke> strokes)
        {
            // Goes through Items, not InsertItem, so building a collection raises no
            // StrokesChanged.
            foreach (Stroke stroke in strokes)
                Items.Add(stroke);
        }

        public event StrokeCollectionChangedEventHandler StrokesChanged;

        protected override void InsertItem(int index, Stroke item)
        {
            // Raised after the insert, so handlers already see the new stroke in the collection.
            base.InsertItem(index, item);
            StrokesChanged?.Invoke(this, new StrokeCollectionChangedEventArgs(new StrokeCollection { item }, new StrokeCollection()));
        }

        protected override void RemoveItem(int index)
        {
            // Read before removal, since after it the index points at the next stroke or past the
            // end.
            Stroke removed = this[index];
            base.RemoveItem(index);
            StrokesChanged?.Invoke(this, new StrokeCollectionChangedEventArgs(new StrokeCollection(), new StrokeCollection { removed }));
        }

        protected override void ClearItems()
        {
            // Copied before clearing: one event reports every stroke as removed, not one event per
            // stroke.
            var removed = new StrokeCollection(this);
            base.ClearItems();
            StrokesChanged?.Invoke(this, new StrokeCollectionChangedEventArgs(new StrokeCollection(), removed));
        }
    }
}

namespace System.Windows.Media
{
    public static class Colors
    {
        /// <summary>
        /// Each read builds the color afresh.
        /// </summary>
        public static Color Black => Color.FromRgb(0, 0, 0);
        public static Color Yellow => Color.FromRgb(255, 255, 0);
    }

    public class ImageSource
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class DoubleAnimation
    {
    }
}

namespace System.Windows.Documents
{
    public class AdornerLayer
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
    }

    public class BitmapSizeOptions
    {
        public static BitmapSizeOptions FromEmptyOptions()
        {
            return new BitmapSizeOptions();
        }
    }
}

namespace System.Windows.Interop
{
    /// <summary>The launcher's icons: a bitmap that holds nothing.</summary>
    public static class Imaging
    {
        /// <summary>
        /// Whatever the handle, rectangle and options, the result is a new empty bitmap.
        /// </summary>
        public static Media.Imaging.BitmapSource CreateBitmapSourceFromHIcon(IntPtr icon, Int32Rect sourceRect, Media.Imaging.BitmapSizeOptions sizeOptions)
        {
            return new Media.Imaging.BitmapSource();
        }
    }
}
