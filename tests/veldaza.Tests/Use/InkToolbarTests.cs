using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using veldaza.Tests.Evaluate;
using Xunit;
using Toolbar = global::InkCanvasControls.InkCanvasControls;

namespace veldaza.Tests.Use
{
    /// <summary>
    /// The ink toolbar (003) attached to a canvas: every change of the strokes goes on its command
    /// stack, and its Undo and Redo commands replay them. The toolbar derives from WPF's
    /// UserControl: it is only named in methods that run after EvaluateFixture is in place.
    /// </summary>
    public class InkToolbarTests
    {
        public InkToolbarTests()
        {
            new EvaluateFixture();
        }

        [Fact]
        public void StrokesUndoneAndRedoneThroughTheToolbarLeaveTheCanvasAsExpected()
        {
            UndoAndRedo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void UndoAndRedo()
        {
            var canvas = new InkCanvas();
            object toolbar = new Toolbar();
            Attach(toolbar, canvas);
            Stroke a = new Stroke(), b = new Stroke(), c = new Stroke(), d = new Stroke();

            // Two strokes, each drawn by one press of the mouse.
            canvas.Strokes.Add(a);
            canvas.RaiseMouseUp();
            canvas.Strokes.Add(b);
            canvas.RaiseMouseUp();
            Assert.False(Command(toolbar, "Redo", true));

            Command(toolbar, "Undo");
            Assert.Equal(new[] { a }, canvas.Strokes);
            Command(toolbar, "Undo");
            Assert.Empty(canvas.Strokes);
            Assert.False(Command(toolbar, "Undo", true));
            Command(toolbar, "Redo");
            Command(toolbar, "Redo");
            Assert.Equal(new[] { a, b }, canvas.Strokes);

            // One press that takes the first stroke away and draws another (as erasing by point
            // does) is undone as one, and the stroke goes back to its place; a new edit drops what
            // was undone.
            canvas.Strokes.Add(d);
            canvas.RaiseMouseUp();
            Command(toolbar, "Undo");
            Assert.True(Command(toolbar, "Redo", true));
            canvas.Strokes.Remove(a);
            canvas.Strokes.Add(c);
            canvas.RaiseMouseUp();
            Assert.False(Command(toolbar, "Redo", true));
            Assert.Equal(new[] { b, c }, canvas.Strokes);
            Command(toolbar, "Undo");
            Assert.Equal(new[] { a, b }, canvas.Strokes);
            Command(toolbar, "Redo");
            Assert.Equal(new[] { b, c }, canvas.Strokes);
        }

        /// <summary>
        /// Sets the toolbar's Canvas. WPF then calls the property's changed callback; Mono's
        /// WindowsBase only stores the value, so it is called here as WPF would.
        /// </summary>
        static void Attach(object toolbar, InkCanvas canvas)
        {
            typeof(Toolbar).GetProperty("Canvas").SetValue(toolbar, canvas);
            var property = (DependencyProperty)typeof(Toolbar).GetField("CanvasProperty").GetValue(null);
            property.GetMetadata(typeof(Toolbar)).PropertyChangedCallback((DependencyObject)toolbar, new DependencyPropertyChangedEventArgs(property, null, canvas));
        }

        /// <summary>
        /// Runs the handler that the toolbar's XAML binds to its Undo or Redo command, or, with
        /// canExecute, asks the handler that enables the command's button.
        /// </summary>
        static bool Command(object toolbar, string name, bool canExecute = false)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            if (canExecute)
            {
                var query = new CanExecuteRoutedEventArgs();
                typeof(Toolbar).GetMethod(name + "CommandCanExecute", flags).Invoke(toolbar, new object[] { null, query });
                return query.CanExecute;
            }
            var executed = new ExecutedRoutedEventArgs();
            typeof(Toolbar).GetMethod(name + "Command_Executed", flags).Invoke(toolbar, new object[] { null, executed });
            return executed.Handled;
        }
    }
}
