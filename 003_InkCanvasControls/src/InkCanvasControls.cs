/*
 * Drives an InkCanvas supplied through the Canvas dependency property with tool, clipboard, clear
 * and undo/redo routed commands, plus a floating PenStyles palette window. Assigning Canvas hooks
 * its events and creates a CommandStack over its strokes. Stroke additions and removals, and
 * selection moves and resizes, become command items queued for undo/redo and tagged with a counter
 * that rises on each mouse-up. Pen and highlighter keep separate DrawingAttributes, and each tool
 * command puts one of them into the canvas defaults. Palette edits change the selected
 * non-highlighter strokes or, with nothing selected, the pen defaults. Canvas must be set before
 * commands run, and the palette and context menu appear on the canvas's first load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using System;
using System.Windows.Shapes;
using Microsoft.Win32;
using InkCanvasEditingModes;

namespace InkCanvasControls
{
    public partial class InkCanvasControls : System.Windows.Controls.UserControl
    {
        #region Commands
        /// <summary>
        /// These shared static commands carry no text or gestures. The clipboard ones are bound in
        /// InitialiseClipboardCommands.
        /// </summary>
        public static readonly RoutedUICommand PenCommand = new RoutedUICommand();
        public static readonly RoutedUICommand StrokeEraserCommand = new RoutedUICommand();
        public static readonly RoutedUICommand PointEraserCommand = new RoutedUICommand();
        public static readonly RoutedUICommand HighlighterCommand = new RoutedUICommand();
        public static readonly RoutedUICommand LassoCommand = new RoutedUICommand();
        public static readonly RoutedUICommand ClearCommand = new RoutedUICommand();
        public static readonly RoutedUICommand CutCommand = new RoutedUICommand();
        public static readonly RoutedUICommand CopyCommand = new RoutedUICommand();
        public static readonly RoutedUICommand PasteCommand = new RoutedUICommand();
        public static readonly RoutedUICommand UndoCommand = new RoutedUICommand();
        public static readonly RoutedUICommand RedoCommand = new RoutedUICommand();
        #endregion

        #region ctor and constructor stuff
        /// <summary>
        /// Null until the first ShowStyles. A new window is created whenever the current one is not
        /// visible.
        /// </summary>
        private PenStyles _styles = null;
        /// <summary>
        /// Pen and highlighter settings live in separate objects, so switching tools restores each
        /// tool's last colour, width and tip.
        /// </summary>
        private DrawingAttributes _hiliteAttributes;
        private DrawingAttributes _penAttributes;
        /// <summary>
        /// Created when Canvas is assigned, so it stays null before that, and the undo/redo
        /// handlers check for this.
        /// </summary>
        private CommandStack _cmdStack;
        /// <summary>
        /// Incremented on every canvas mouse-up and passed to each command item, so items from the
        /// same gesture share a number.
        /// </summary>
        private int _editingOperationCount;

        /// <summary>
        /// Updated on every mouse-down on the canvas and used as the paste position.
        /// </summary>
        private Point _canvasLastClickPoint = new Point(0, 0);

        /// <summary>
        /// AttributesToStylesPallet does nothing here because no palette exists yet. Setting
        /// DataContext to this makes the XAML bindings resolve against this control's properties.
        /// </summary>
        public InkCanvasControls()
        {
            InitializeComponent();
            InitialisePenAttributes();
            InitialiseHiliteAttributes();

            this.DataContext = this;
        }

        private void InitialisePenAttributes()
        {
            // Black pen with a 2 by 2 rectangular tip that ignores stylus pressure and smooths
            // strokes into curves.
            _penAttributes = new DrawingAttributes();
            _penAttributes.Color = Colors.Black;
            _penAttributes.IgnorePressure = true;
            _penAttributes.StylusTip = StylusTip.Rectangle;
            _penAttributes.Height = 2;
            _penAttributes.Width = 2;
            _penAttributes.IsHighlighter = false;
            _penAttributes.FitToCurve = true;

            AttributesToStylesPallet(_penAttributes);
        }

        private void InitialiseHiliteAttributes()
        {
            // Yellow highlighter with a rectangular tip 5 wide and 25 tall.
            _hiliteAttributes = new DrawingAttributes();
            _hiliteAttributes.Color = Colors.Yellow;
            _hiliteAttributes.IgnorePressure = true;
            _hiliteAttributes.StylusTip = StylusTip.Rectangle;
            _hiliteAttributes.Height = 25;
            _hiliteAttributes.Width = 5;
            _hiliteAttributes.IsHighlighter = true;
            _hiliteAttributes.FitToCurve = true;

            AttributesToStylesPallet(_hiliteAttributes);
        }

        /// <summary>
        /// Hooked in ShowStyles, so the palette window closes when the canvas leaves the tree.
        /// </summary>
        private void Canvas_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseStyles();
        }
        #endregion ctor and constructor stuff

        #region exposed dependencies
        public int BarWidth
        {
            get { return (int)GetValue(BarWidthProperty); }
            set { SetValue(BarWidthProperty, value); }
        }
        /// <summary>
        /// Default width is 500.
        /// </summary>
        public static readonly DependencyProperty BarWidthProperty =
            DependencyProperty.Register("BarWidth", typeof(int),
            typeof(InkCanvasControls), new PropertyMetadata(500));

        public bool UndoRedoSupport
        {
            get { return (bool)GetValue(UndoRedoProperty); }
            set { SetValue(UndoRedoProperty, value); }
        }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty UndoRedoProperty =
            DependencyProperty.Register("UndoRedoSupport", typeof(bool),
            typeof(InkCanvasControls), new PropertyMetadata(false));

        public InkCanvas Canvas
        {
            get { return (InkCanvas)GetValue(CanvasProperty); }
            set { SetValue(CanvasProperty, value); }
        }
        /// <summary>
        /// Registered with a change callback, so assigning a canvas wires it up right away.
        /// </summary>
        public static readonly DependencyProperty CanvasProperty =
            DependencyProperty.Register("Canvas", typeof(InkCanvas),
            typeof(InkCanvasControls), new PropertyMetadata(CanvasChanged));

        /// <summary>
        /// A static callback is needed by PropertyMetadata. It forwards to the instance overload on
        /// the owning control.
        /// </summary>
        private static void CanvasChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            (property as InkCanvasControls).CanvasChanged(args);
        }
        /// <summary>
        /// Each new canvas gets a fresh CommandStack over its own Strokes, so history from any
        /// earlier canvas is not kept. A null new value is ignored.
        /// </summary>
        private void CanvasChanged(DependencyPropertyChangedEventArgs args)
        {
            var canvas = args.NewValue as InkCanvas;
            if (canvas != null)
            {
                canvas.Loaded += canvas_Loaded;
                canvas.PreviewMouseDown += canvas_PreviewMouseDown;
                _cmdStack = new CommandStack(canvas.Strokes);
                canvas.MouseUp += canvas_MouseUp;
                canvas.Strokes.StrokesChanged += Strokes_StrokesChanged;
                canvas.SelectionMoving += new InkCanvasSelectionEditingEventHandler(canvas_SelectionMovingOrResizing);
                canvas.SelectionResizing += new InkCanvasSelectionEditingEventHandler(canvas_SelectionMovingOrResizing);
            }
        }



        private void canvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The position is relative to the canvas, the same space Paste uses.
            _canvasLastClickPoint = e.GetPosition(sender as InkCanvas);
        }

        /// <summary>
        /// Runs only while no palette exists. It opens the pen palette and installs the clipboard
        /// context menu once.
        /// </summary>
        private void canvas_Loaded(object sender, RoutedEventArgs e)
        {
            if (_styles == null)
            {
                ShowStyles(PenStyles.ToolStyle.PEN);
                InitialiseClipboardContextMenu(sender as InkCanvas);
            }
        }


        /// <summary>
        /// Builds a Cut, Copy, Paste menu whose items invoke this control's static commands.
        /// </summary>
        private void InitialiseClipboardContextMenu(InkCanvas canvas)
        {
            ContextMenu canvasMenu = new System.Windows.Controls.ContextMenu();

            // Cut
            System.Windows.Controls.MenuItem canvasCut = new System.Windows.Controls.MenuItem();
            canvasCut.Header = "Cut";
            canvasCut.Command = InkCanvasControls.CutCommand;
            canvasMenu.Items.Add(canvasCut);

            // Copy
            System.Windows.Controls.MenuItem canvasCopy = new System.Windows.Controls.MenuItem();
            canvasCopy.Header = "Copy";
            canvasCopy.Command = InkCanvasControls.CopyCommand;
            canvasMenu.Items.Add(canvasCopy);

            // Paste
            System.Windows.Controls.MenuItem canvasPaste = new System.Windows.Controls.MenuItem();
            canvasPaste.Header = "Paste";
            canvasPaste.Command = InkCanvasControls.PasteCommand;
            canvasMenu.Items.Add(canvasPaste);

            // Register
            canvas.ContextMenu = canvasMenu;

            // initialize commands for this context
            InitialiseClipboardCommands(canvas.ContextMenu);
        }

        /// <summary>
        /// The bindings sit on the menu itself, so commands raised from its items find their
        /// handlers in the menu.
        /// </summary>
        private void InitialiseClipboardCommands(ContextMenu menu)
        {
            // Hook up the cut command
            menu.CommandBindings.Add(new CommandBinding(InkCanvasControls.CutCommand,
                new ExecutedRoutedEventHandler(CutCommandExecuted), new CanExecuteRoutedEventHandler(CutCopyCanExecute)));

            // Hook up the copy command
            menu.CommandBindings.Add(new CommandBinding(InkCanvasControls.CopyCommand,
                new ExecutedRoutedEventHandler(CopyCommandExecuted), new CanExecuteRoutedEventHandler(CutCopyCanExecute)));

            // Hook up the paste command
            menu.CommandBindings.Add(new CommandBinding(InkCanvasControls.PasteCommand,
                new ExecutedRoutedEventHandler(PasteCommandExecuted), new CanExecuteRoutedEventHandler(PasteCanExecute)));
        }

        public bool SomeStrokesSelected
        {
            get
            {
                // False when no canvas is assigned.
                return Canvas != null && Canvas.GetSelectedStrokes().Count > 0;
            }
        }

        #endregion exposed dependencies

        #region Toolbar/Menu Commands and their CanExecutes
        /// <summary>
        /// With nothing selected, the user confirms in a dialog owned by the palette and then every
        /// stroke is cleared. Selected strokes are removed without asking. Both go through
        /// StrokesChanged and are recorded for undo.
        /// </summary>
        private void ClearCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            StrokeCollection selected = Canvas.GetSelectedStrokes();
            if (selected.Count == 0) // clear all
            {
                if (MessageBox.Show(_styles,
                    Properties.Settings.Default.ConfirmClearMsg,
                    Properties.Settings.Default.ConfirmClear,
                    MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    Canvas.Strokes.Clear();
                }
            }
            else // remove selected
            {
                Canvas.Strokes.Remove(selected);
            }
        }

        private void ToolCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Tool commands are enabled as soon as a canvas is assigned.
            e.CanExecute = Canvas != null;
            e.Handled = true;
        }

        /// <summary>
        /// Puts the pen attributes into the canvas defaults and shows the palette in pen mode.
        /// </summary>
        private void PenCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Canvas.EditingMode = InkCanvasEditingMode.Ink;
            Canvas.DefaultDrawingAttributes = _penAttributes;
            ShowStyles(PenStyles.ToolStyle.PEN);
            e.Handled = true;
        }

        /// <summary>
        /// Both eraser commands record the tool on the palette and then close it, so _styles must
        /// already exist.
        /// </summary>
        private void StrokeEraserCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Canvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
            _styles.CurrentTool = PenStyles.ToolStyle.STROKE_ERASER;
            CloseStyles();
            e.Handled = true;
        }

        private void PointEraserCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Canvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
            _styles.CurrentTool = PenStyles.ToolStyle.POINT_ERASER;
            CloseStyles();
            e.Handled = true;
        }

        private void HighlighterCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Canvas.EditingMode = InkCanvasEditingMode.Ink;
            Canvas.DefaultDrawingAttributes = _hiliteAttributes;
            ShowStyles(PenStyles.ToolStyle.HIGHLIGHTER);
            e.Handled = true;
        }

        /// <summary>
        /// Select mode with SelectionChanged hooked, so the palette mirrors the attributes of the
        /// selected strokes.
        /// </summary>
        private void LassoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Canvas.EditingMode = InkCanvasEditingMode.Select;
            
            Canvas.SelectionChanged += new EventHandler(Canvas_SelectionChanged);

            ShowStyles(PenStyles.ToolStyle.PEN);
            e.Handled = true;
        }
        


        /// <summary>
        /// Cut and copy are enabled only while strokes are selected.
        /// </summary>
        private void CutCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SomeStrokesSelected;
            e.Handled = true;
        }

        /// <summary>
        /// Paste is disabled without a canvas. Otherwise the canvas reports whether the clipboard
        /// holds data it can paste.
        /// </summary>
        private void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Canvas == null) { e.CanExecute = false; }
            else
            { e.CanExecute = Canvas.CanPaste(); }

            e.Handled = true;
        }

        private void CutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Canvas.CutSelection();
            e.Handled = true;
        }

        private void CopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Canvas.CopySelection();
            e.Handled = true;
        }

        private void PasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Canvas.Paste(_canvasLastClickPoint);//kiffed this to be last click position
            e.Handled = true;
        }

        private void Canvas_SelectionChanged(object sender, EventArgs e)
        {
            ShowCommonStrokeAttributesInPalette();
        }

        /// <summary>
        /// Seeds colour, width and tip from the first selected stroke, then replaces any value that
        /// differs on a later non-highlighter stroke with a sentinel: Transparent, width 0, or tip
        /// cast from -1. For example, strokes of width 2 and 4 send width 0, so the palette shows
        /// no matching thickness.
        /// </summary>
        private void ShowCommonStrokeAttributesInPalette()
        {
            StrokeCollection selected = Canvas.GetSelectedStrokes();

            if (selected.Count > 0)
            {
                StylusTip tip = selected[0].DrawingAttributes.StylusTip;
                Color Color = selected[0].DrawingAttributes.Color;
                double width = selected[0].DrawingAttributes.Width;

                if (_styles != null)
                {
                    foreach (Stroke stroke in selected)
                    {
                        if (!stroke.DrawingAttributes.IsHighlighter)
                        {
                            // If colors/widths/tips are not all the same
                            // set the options selected on the pallet to none
                            if (stroke.DrawingAttributes.Color != Color)
                                Color = Colors.Transparent;

                            if (stroke.DrawingAttributes.Width != width)
                                width = 0;

                            if (stroke.DrawingAttributes.StylusTip != tip)
                                tip = (StylusTip)(-1);
                        }
                    }
                }

                _styles.SetPenColour(Color);
                _styles.SetThickness(width);
                _styles.SetTip(tip);
            }
        }

        /// <summary>
        /// Creates the palette and subscribes its events when none is visible. Either way it then
        /// sets the tool and pushes the current canvas defaults into it, which needs Canvas to be
        /// non-null.
        /// </summary>
        private void ShowStyles(PenStyles.ToolStyle tool)
        {
            if (_styles == null || _styles.Visibility != Visibility.Visible)
            {
                _styles = new PenStyles();

                _styles.PenColourChanged += _styles_PenColourChanged;
                _styles.HiliteColourChanged += _styles_HiliteColourChanged;
                _styles.ThicknessChanged += _styles_ThicknessChanged;
                _styles.TipChanged += _styles_TipChanged;
                _styles.EraseModeChanged += _styles_EraseModeChanged;

                _styles.Show();
                
                if (Canvas != null)
                {
                    Canvas.Unloaded += Canvas_Unloaded;
                }
            }

            _styles.CurrentTool = tool;
            AttributesToStylesPallet(Canvas.DefaultDrawingAttributes);
        }

        /// <summary>
        /// The palette's erase choice maps straight onto the canvas editing mode.
        /// </summary>
        void _styles_EraseModeChanged(InkCanvasEditingMode mode)
        {
            Canvas.EditingMode = mode;
        }

        /// <summary>
        /// Without a selection the tip becomes the pen default. With a selection, every selected
        /// stroke except highlighter strokes gets it.
        /// </summary>
        void _styles_TipChanged(StylusTip tip)
        {
            StrokeCollection selected = Canvas.GetSelectedStrokes();

            if (selected.Count == 0) // no selected strokes, set new default
            {
                _penAttributes.StylusTip = tip;
                Canvas.DefaultDrawingAttributes.StylusTip = tip;
            }
            else // some strokes selected
            {
                foreach (Stroke stroke in selected)
                {
                    if (!stroke.DrawingAttributes.IsHighlighter)
                    {
                        stroke.DrawingAttributes.StylusTip = tip;
                    }
                }
            }
        }

        /// <summary>
        /// The thickness sets width and height to the same value, on the pen defaults or on the
        /// selected non-highlighter strokes.
        /// </summary>
        void _styles_ThicknessChanged(double thickness)
        {
            StrokeCollection selected = Canvas.GetSelectedStrokes();

            if (selected.Count == 0) // no selected strokes, set new default
            {
                _penAttributes.Width = thickness;
                _penAttributes.Height = thickness;

                Canvas.DefaultDrawingAttributes.Width = thickness;
                Canvas.DefaultDrawingAttributes.Height = thickness;
            }
            else // some strokes selected
            {
                foreach (Stroke stroke in selected)
                {
                    if (!stroke.DrawingAttributes.IsHighlighter)
                    {
                        stroke.DrawingAttributes.Width = thickness;
                        stroke.DrawingAttributes.Height = thickness;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as tip and thickness: change the pen defaults when nothing is selected,
        /// otherwise recolour the selected non-highlighter strokes.
        /// </summary>
        void _styles_PenColourChanged(Color colour)
        {
            StrokeCollection selected = Canvas.GetSelectedStrokes();

            if (selected.Count == 0) // no selected strokes, set new default
            {
                _penAttributes.Color = colour;
                Canvas.DefaultDrawingAttributes.Color = colour;
            }
            else // some strokes selected
            {
                foreach (Stroke stroke in selected)
                {
                    if (!stroke.DrawingAttributes.IsHighlighter)
                    {
                        stroke.DrawingAttributes.Color = colour;
                    }
                }
            }
        }

        /// <summary>
        /// Changes the highlighter attributes and the current canvas default, whatever strokes are
        /// selected.
        /// </summary>
        void _styles_HiliteColourChanged(Color colour)
        {
            _hiliteAttributes.Color = colour;
            Canvas.DefaultDrawingAttributes.Color = colour;
        }

        /// <summary>
        /// Closes the window but keeps the reference. ShowStyles checks Visibility to decide
        /// whether to build a new one.
        /// </summary>
        private void CloseStyles()
        {
            if (_styles != null)
            {
                _styles.Close();
            }
        }

        private void canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _editingOperationCount += 1;
        }

        /// <summary>
        /// Copies the added and removed strokes, stamps each added stroke with its index, and
        /// queues one command item with the current editing mode and gesture counter.
        /// </summary>
        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            StrokeCollection stColAdded = new StrokeCollection(e.Added);

            IndexAllStrokes(e.Added);

            StrokeCollection stColRemoved = new StrokeCollection(e.Removed);

            if (e.Removed.Count > 0)
            {
                var arrayGuids = e.Removed[0].GetPropertyDataIds();
                int nGuids = arrayGuids.Length;
                if (nGuids > 0)
                {
                    var propertyGuid = InkCanvasEditingModes.CommandItem.STROKE_INDEX_PROPERTY;
                    var propIndex = (int)e.Removed[0].GetPropertyData(propertyGuid);
                }
            }

            CommandItem ci = new StrokesAddedOrRemovedCI(_cmdStack, Canvas.EditingMode, stColAdded, stColRemoved, _editingOperationCount);
            _cmdStack.Enqueue(ci);
        }

        /// <summary>
        /// Runs after the collection has changed, so IndexOf gives each stroke's current position.
        /// For example, a stroke appended to three existing strokes gets index 3.
        /// </summary>
        private void IndexAllStrokes(StrokeCollection added)
        {
            foreach (Stroke stroke in added)
            {
                int index = Canvas.Strokes.IndexOf(stroke);
                stroke.AddPropertyData(InkCanvasEditingModes.CommandItem.STROKE_INDEX_PROPERTY, index);
            }
        }

        /// <summary>
        /// Moves a selection that would cross the top or left edge back to 0 and keeps its size.
        /// For example, Left -10, Top 20, 50 by 30 becomes 0, 20, 50 by 30. The command item gets
        /// newRect as captured before this adjustment.
        /// </summary>
        private void canvas_SelectionMovingOrResizing(object sender, InkCanvasSelectionEditingEventArgs e)
        {
            Rect newRect = e.NewRectangle;
            Rect oldRect = e.OldRectangle;

            if (newRect.Top < 0 || newRect.Left < 0)
            {
                Rect r = new Rect(newRect.Left < 0 ? 0 : newRect.Left, newRect.Top < 0 ? 0 : newRect.Top, newRect.Width, newRect.Height);
                e.NewRectangle = r;
            }

            CommandItem ci = new SelectionMovedOrResizedCI(_cmdStack, Canvas.GetSelectedStrokes(), newRect, oldRect, _editingOperationCount);
            _cmdStack.Enqueue(ci);
        }

        #region Undo Command

        private void UndoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Undo is disabled until a canvas has created the stack, and after that until the
            // stack reports something to undo.
            e.CanExecute = _cmdStack != null && _cmdStack.CanUndo;
            e.Handled = true;
        }

        private void UndoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_cmdStack != null)
            {
                _cmdStack.Undo();
            }
            e.Handled = true;
        }

        #endregion

        #region Redo Command

        private void RedoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Redo follows the same rule as undo, using the stack's CanRedo.
            e.CanExecute = _cmdStack != null && _cmdStack.CanRedo;
            e.Handled = true;
        }

        private void RedoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_cmdStack != null)
            {
                _cmdStack.Redo();
            }
            e.Handled = true;
        }

        #endregion

        #endregion

        /// <summary>
        /// Does nothing without a palette. For highlighter attributes only the colour is pushed,
        /// taken from _hiliteAttributes. Pen attributes push colour, width and tip.
        /// </summary>
        private void AttributesToStylesPallet(DrawingAttributes attributes)
        {
            if (_styles != null)
            {
                if (attributes.IsHighlighter)
                {
                    _styles.SetHiliteColour(_hiliteAttributes.Color);
                }
                else
                {
                    _styles.SetPenColour(attributes.Color);
                    _styles.SetThickness(attributes.Width);
                    _styles.SetTip(attributes.StylusTip);
                }
            }
        }

    }

    #region Converters and structures
    /// <summary>
    /// Four integer edges. ToString prints them as {left=..., top=..., right=..., bottom=...}.
    /// </summary>
    public struct RECT
    {
        public int left, top, right, bottom;

        public RECT(int _left, int _top, int _right, int _bottom)
        {
            left = _left;
            top = _top;
            right = _right;
            bottom = _bottom;
        }

        public override string ToString()
        {
            return "{left=" + left.ToString() + ", top=" + top.ToString() + ", right=" + right.ToString() + ", bottom=" + bottom.ToString() + "}"; ;
        }
    }

    /// <summary>
    /// Returns the value unchanged in both directions, so a binding that uses it behaves as if it
    /// had no converter.
    /// </summary>
    public class DebugValueConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
    #endregion 
}
