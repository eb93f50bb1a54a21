/*
 * Shows a WPF window of radio buttons for choosing pen colour, stroke width, stylus tip and
 * highlighter colour, and reports each choice through its own event. Each Checked handler reads
 * the choice from the Line or Shape inside the checked radio button and stores it in a Selected
 * property. It then raises the matching event and raises PropertyChanged so that bindings refresh.
 * The public Set methods go the other way: they clear a button group and check the button that
 * matches a value supplied by the caller. CurrentTool controls which style panel is visible
 * through computed Visibility properties.
 */
namespace InkCanvasControls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Interaction logic for PenStyles.xaml
    /// </summary>
    public partial class PenStyles : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Both custom colour handlers pass this value on as the pen colour without checking or
        /// changing it.
        /// </summary>
        public System.Windows.Media.Color CustomColourSelected
        {
            get; set;
        }
    
        public PenStyles()
        {
            // InitializeComponent must run first, because the named buttons checked below do not
            // exist until it has run.
            InitializeComponent();
            Closed += PenStyles_Closed;
            // Initialise Pen Style UI
            this.BlackColour.IsChecked = true;
            this.ThinWidth.IsChecked = true;
            this.SquareTip.IsChecked = true;


            // Initialise Highlighter style UI
            this.YellowColour.IsChecked = true;


            // Setting the window as its own DataContext makes bindings that have no explicit
            // source resolve against properties such as SelectedPenBrush and the visibility
            // getters.
            this.DataContext = this;
        }


        /// <summary>
        /// PEN, HIGHLIGHTER, STROKE_ERASER and POINT_ERASER each have a visibility property below
        /// that is Visible only while CurrentTool equals that value.
        /// </summary>
        public enum ToolStyle
        {
            NONE,
            PEN,
            HIGHLIGHTER,
            STROKE_ERASER,
            POINT_ERASER,
            LASSO
        };

        /// <summary>
        /// Sets Visibility to Hidden when the window raises Closed.
        /// </summary>
        private void PenStyles_Closed(object sender, EventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        
        ToolStyle _currentTool;
        /// <summary>
        /// The visibility getters are computed from this field and have no setters, so the setter
        /// raises PropertyChanged for visibility names itself. It does this on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public ToolStyle CurrentTool
        {
            get
            {
                return _currentTool;
            }
            set
            {
                _currentTool = value;
                NotifyPropertyChanged("PenStyleVisibility");
                NotifyPropertyChanged("HighliterStyleVisibility");
                NotifyPropertyChanged("EraserStyleVisibility");
                NotifyPropertyChanged("LassoStyleVisibility");
            }
        }

        /// <summary>
        /// Collapsed is used instead of Hidden so that a panel for an unselected tool takes no
        /// layout space. For example, with CurrentTool = HIGHLIGHTER this returns Collapsed and
        /// HighliterStyleVisibility returns Visible.
        /// </summary>
        public Visibility PenStyleVisibility
        {
            get
            {
                return CurrentTool == ToolStyle.PEN ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility HighliterStyleVisibility
        {
            get
            {
                return this.CurrentTool == ToolStyle.HIGHLIGHTER ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility StrokeEraserStyleVisibility
        {
            get
            {
                return CurrentTool == ToolStyle.STROKE_ERASER ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility PointEraserStyleVisibility
        {
            get
            {
                return CurrentTool == ToolStyle.POINT_ERASER ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each delegate carries only the new value, and each event is raised through the matching
        /// public On method.
        /// </summary>
        public delegate void EraseModeChangedEventHandler(InkCanvasEditingMode mode);
        public event EraseModeChangedEventHandler EraseModeChanged;

        public delegate void PenColourChangedEventHandler(System.Windows.Media.Color colour);
        public event PenColourChangedEventHandler PenColourChanged;

        public delegate void HiliteColourChangedEventHandler(System.Windows.Media.Color colour);
        public event HiliteColourChangedEventHandler HiliteColourChanged;

        public delegate void ThicknessChangedEventHandler(double thickness);
        public event ThicknessChangedEventHandler ThicknessChanged;

        public delegate void TipChangedEventHandler(System.Windows.Ink.StylusTip tip);
        public event TipChangedEventHandler TipChanged;


        public Brush SelectedPenBrush { get; set; }
        /// <summary>
        /// Handles only a RadioButton whose Content is a Line; any other sender or content is
        /// ignored. The steps run in order: store the brush, raise PenColourChanged, then notify
        /// bindings.
        /// </summary>
        private void PenColourButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button != null)
            {
                System.Windows.Shapes.Line line = button.Content as System.Windows.Shapes.Line;
                if (line != null)
                {
                    this.SelectedPenBrush = line.Stroke;
                    // Reads the brush's SolidColorBrush.ColorProperty value, so a button showing a
                    // Line with a red Stroke reports Colors.Red.
                    OnPenColourChanged((Color)this.SelectedPenBrush.GetValue(SolidColorBrush.ColorProperty));
                    NotifyPropertyChanged("SelectedPenBrush");
                }
            }
        }


        public Brush SelectedHiliteBrush { get; set; }
        /// <summary>
        /// Uses the same pattern as the pen handler, but stores SelectedHiliteBrush and raises
        /// HiliteColourChanged.
        /// </summary>
        private void HiliteColourButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button != null)
            {
                System.Windows.Shapes.Line line = button.Content as System.Windows.Shapes.Line;
                if (line != null)
                {
                    this.SelectedHiliteBrush = line.Stroke;

                    OnHiliteColourChanged((Color)this.SelectedHiliteBrush.GetValue(SolidColorBrush.ColorProperty));
                    NotifyPropertyChanged("SelectedHiliteBrush");
                }
            }
        }


        public double SelectedThickness { get; set; }
        /// <summary>
        /// The width reported is the StrokeThickness of the preview Line, so the line drawn on the
        /// button is the width sent to ThicknessChanged.
        /// </summary>
        private void WidthButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button != null)
            {
                System.Windows.Shapes.Line line = button.Content as System.Windows.Shapes.Line;
                if (line != null)
                {
                    this.SelectedThickness = line.StrokeThickness;
                    OnThicknessChanged(this.SelectedThickness);
                    NotifyPropertyChanged("SelectedThickness");
                }
            }
        }


        public StylusTip SelectedTip { get; set; }
        private void TipButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                Shape shape = ((RadioButton)sender).Content as Shape;
                if (shape != null)
                {
                    // A Rectangle as content selects a rectangular tip, and any other Shape, such
                    // as an Ellipse, selects an elliptical tip.
                    SelectedTip = shape is System.Windows.Shapes.Rectangle ? StylusTip.Rectangle : StylusTip.Ellipse;
                    OnTipChanged(this.SelectedTip);
                    NotifyPropertyChanged("SelectedTip");
                }
            }
        }


        /// <summary>
        /// Raises PenColourChanged only when it has subscribers, so calling this with none attached
        /// does nothing. Being public, it lets callers report a colour without touching the
        /// buttons.
        /// </summary>
        public void OnPenColourChanged(System.Windows.Media.Color colour)
        {
            if (this.PenColourChanged != null)
            {
                PenColourChanged(colour);
            }
        }

        public void OnHiliteColourChanged(System.Windows.Media.Color colour)
        {
            if (this.HiliteColourChanged != null)
            {
                HiliteColourChanged(colour);
            }
        }

        public void OnThicknessChanged(double thickness)
        {
            if (this.ThicknessChanged != null)
            {
                ThicknessChanged(thickness);
            }
        }

        public void OnTipChanged(StylusTip tip)
        {
            if (this.TipChanged != null)
            {
                TipChanged(tip);
            }
        }

        /// <summary>
        /// Forwards an editing mode to EraseModeChanged subscribers and does nothing when there are
        /// none.
        /// </summary>
        public void OnEraseModeChanged(InkCanvasEditingMode mode)
        {
            if (this.EraseModeChanged != null)
            {
                EraseModeChanged(mode);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Passes the given property name unchanged to PropertyChanged, so it must match a public
        /// property name for a binding to refresh.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// All three buttons are cleared first, so a colour other than black, red or blue leaves
        /// none of them checked instead of keeping the old choice.
        /// </summary>
        public void SetPenColour(System.Windows.Media.Color colour)
        {
            this.BlackColour.IsChecked = false;
            this.RedColour.IsChecked = false;
            this.BlueColour.IsChecked = false;

            if (colour == Colors.Black)
            {
                this.BlackColour.IsChecked = true;
            }
            if (colour == Colors.Red)
            {
                this.RedColour.IsChecked = true;
            }
            if (colour == Colors.Blue)
            {
                this.BlueColour.IsChecked = true;
            }
        }

        /// <summary>
        /// Clears the highlighter buttons, then checks only the one whose colour equals the
        /// argument exactly; any other colour leaves all three unchecked.
        /// </summary>
        public void SetHiliteColour(System.Windows.Media.Color colour)
        {
            this.YellowColour.IsChecked = false;
            this.FuchsiaColour.IsChecked = false;
            this.LimeColour.IsChecked = false;

            if (colour == Colors.Yellow)
            {
                this.YellowColour.IsChecked = true;
            }
            if (colour == Colors.Fuchsia)
            {
                this.FuchsiaColour.IsChecked = true;
            }
            if (colour == Colors.Lime)
            {
                this.LimeColour.IsChecked = true;
            }
        }

        public void SetThickness(double thickness)
        {
            this.ThinWidth.IsChecked = false;
            this.MediumWidth.IsChecked = false;
            this.ThickWidth.IsChecked = false;
            // The value is floored before comparing, so 2.7 becomes 2 and checks ThinWidth, 3.0
            // checks MediumWidth, and anything below 2 or at 5 or above leaves every width
            // unchecked.
            thickness = Math.Floor(thickness);
            if (thickness == 2)
            {
                this.ThinWidth.IsChecked = true;
            }
            if (thickness == 3)
            {
                this.MediumWidth.IsChecked = true;
            }
            if (thickness == 4)
            {
                this.ThickWidth.IsChecked = true;
            }
        }

        /// <summary>
        /// Rectangle checks SquareTip and Ellipse checks RoundTip; both are cleared first.
        /// </summary>
        public void SetTip(StylusTip stylusTip)
        {
            this.SquareTip.IsChecked = false;
            this.RoundTip.IsChecked = false;
            if (stylusTip == StylusTip.Rectangle)
            {
                this.SquareTip.IsChecked = true;
            }
            if (stylusTip == StylusTip.Ellipse)
            {
                this.RoundTip.IsChecked = true;
            }
        }

        /// <summary>
        /// Raises the pen colour event before checking the button. If CustomColour is already
        /// checked, setting IsChecked to true again raises no Checked event in WPF, so this call is
        /// the only report of the new colour.
        /// </summary>
        private void CustomColour_ColourSelected(object sender, RoutedEventArgs e)
        {
            OnPenColourChanged(CustomColourSelected);
            NotifyPropertyChanged("SelectedPenBrush");
            this.CustomColour.IsChecked = true;
        }

        /// <summary>
        /// Reports whatever CustomColourSelected currently holds as soon as the custom colour
        /// button becomes checked.
        /// </summary>
        private void CustomColour_Checked(object sender, RoutedEventArgs e)
        {
            OnPenColourChanged(CustomColourSelected);
            NotifyPropertyChanged("SelectedPenBrush");
        }
    }
}
