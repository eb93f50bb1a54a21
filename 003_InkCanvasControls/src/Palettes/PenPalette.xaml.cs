/*
 * A WPF palette control offering three radio-button groups for pen colour, width and tip shape.
 * Each Checked handler reads the choice from the button's content shape (a Line's stroke brush or
 * thickness, or the shape's type), stores it in a property, raises the matching typed event and
 * then a PropertyChanged notification. The internal Set methods work the other way: they clear a
 * group and check the button that matches a given value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

namespace InkCanvasControls.Palettes
{
    /// <summary>
    /// Interaction logic for PenPalette.xaml
    /// </summary>
    public partial class PenPalette : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public PenPalette()
        {
            InitializeComponent();
            // These defaults come after InitializeComponent because the named buttons are only
            // assigned once the XAML has loaded.
            BlackColour.IsChecked = true;
            MediumWidth.IsChecked = true;
            SquareTip.IsChecked = true;
        }

        /// <summary>
        /// The setter raises no notification; only the Checked handler below raises
        /// PropertyChanged, so assigning this property from outside notifies no one.
        /// </summary>
        Brush selectedBrush;
        public Brush SelectedBrush
        {
            get { return selectedBrush; }
            set { selectedBrush = value;}
        }

        private void ColourButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button != null)
            {
                Line line = button.Content as Line;
                // If the button's content is not a Line, nothing is stored and no event fires.
                if (line != null)
                {
                    SelectedBrush = line.Stroke;
                    // The colour is read through the SolidColorBrush.ColorProperty dependency
                    // property and unboxed to Color. The event carries only the colour, while the
                    // brush itself stays in SelectedBrush.
                    OnColourChanged((Color)SelectedBrush.GetValue(SolidColorBrush.ColorProperty));
                    NotifyPropertyChanged("SelectedBrush");
                }
            }

        }

        double selectedThickness;
        public double SelectedThickness
        {
            get { return selectedThickness; }
            set { selectedThickness = value; }
        }
        private void WidthButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button != null)
            {
                Line line = button.Content as Line;
                if (line != null)
                {
                    // The pen width is the drawn line's own StrokeThickness, so each button
                    // previews the width it selects.
                    SelectedThickness = line.StrokeThickness;
                    OnThicknessChanged(SelectedThickness);
                    NotifyPropertyChanged("SelectedThickness");
                }
            }
        }

        StylusTip selectedTip;
        public StylusTip SelectedTip
        {
            get { return selectedTip; }
            set { selectedTip = value; }
        }
        private void TipButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton)
            {
                Shape button = ((RadioButton)sender).Content as Shape;
                if (button != null)
                {
                    // Rectangle content maps to the rectangle tip, and every other Shape maps to
                    // the ellipse tip.
                    if (button is System.Windows.Shapes.Rectangle)
                    {
                        SelectedTip = StylusTip.Rectangle;
                    }
                    else
                    {
                        SelectedTip = StylusTip.Ellipse;
                    }
                    OnTipChanged(SelectedTip);
                    NotifyPropertyChanged("SelectedTip");
                }
            }
        }

        #region Events & EventHandlers
        /// <summary>
        /// These handlers receive only the new value, without a sender.
        /// </summary>
        public delegate void ColourChangedEventHandler(Color colour);
        public event ColourChangedEventHandler ColourChanged;
        public void OnColourChanged(Color colour)
        {
            // The method only forwards to subscribers and does not change SelectedBrush.
            if (ColourChanged != null)
                ColourChanged(colour);
        }

        public delegate void ThicknessChangedEventHandler(double thickness);
        public event ThicknessChangedEventHandler ThicknessChanged;
        public void OnThicknessChanged(double thickness)
        {
            if (ThicknessChanged != null)
                ThicknessChanged(thickness);
        }

        public delegate void TipChangedEventHandler(StylusTip tip);
        public event TipChangedEventHandler TipChanged;
        public void OnTipChanged(StylusTip tip)
        {
            if (TipChanged != null)
                TipChanged(tip);
        }

        #endregion

        #region Set Palette Properties

        /// <summary>
        /// Set the colour of the palette brush.
        /// </summary>
        internal void SetColour(Color colour)
        {
            // Clearing all three buttons first means a colour without an exact ARGB match, such as
            // Colors.Green, leaves no button checked.
            BlackColour.IsChecked = false;
            RedColour.IsChecked = false;
            BlueColour.IsChecked = false;
            if (colour == Colors.Black)
            {
                BlackColour.IsChecked = true;
            }
            if (colour == Colors.Red)
            {
                RedColour.IsChecked = true;
            }
            if (colour == Colors.Blue)
            {
                BlueColour.IsChecked = true;
            }
        }

        internal void SetThickness(double thickness)
        {
            ThinWidth.IsChecked = false;
            MediumWidth.IsChecked = false;
            ThickWidth.IsChecked = false;
            // The value is floored before the exact comparisons. For example, 2.7 becomes 2 and
            // selects MediumWidth, while 3.5 becomes 3 and 0.5 becomes 0, and those match nothing,
            // so all three stay unchecked.
            thickness = Math.Floor(thickness);
            if (thickness == 1)
            {
                ThinWidth.IsChecked = true;
            }
            if (thickness == 2)
            {
                MediumWidth.IsChecked = true;
            }
            if (thickness == 4)
            {
                ThickWidth.IsChecked = true;
            }
        }

        internal void SetTip(StylusTip stylusTip)
        {
            // Both buttons are cleared first, so a tip that is neither Rectangle nor Ellipse
            // leaves none checked.
            SquareTip.IsChecked = false;
            RoundTip.IsChecked = false;
            if (stylusTip == StylusTip.Rectangle)
            {
                SquareTip.IsChecked = true;
            }
            if (stylusTip == StylusTip.Ellipse)
            {
                RoundTip.IsChecked = true;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The sender is this palette, and info is the name of the changed property.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
