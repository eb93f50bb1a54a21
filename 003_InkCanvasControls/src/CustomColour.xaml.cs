/*
 * Lets the user pick a colour from the SelectColour list, whose swatches are Borders wrapping
 * TextBlocks with solid backgrounds. A selection stores the swatch colour in the ChosenColour
 * dependency property and raises the bubbling ColourSelected routed event. Index 0 is a
 * "Custom..." entry that opens a colour picker dialog, and the picked colour is appended as a new
 * selected swatch. The firstTime flag swallows the first SelectionChanged, and a mouse-up handler
 * covers the one case where SelectionChanged cannot fire.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Samples.CustomControls;
using String=System.String;
namespace InkCanvasControls
{
    /// <summary>
    /// Interaction logic for CustomColour.xaml
    /// </summary>
    public partial class CustomColour : System.Windows.Controls.UserControl
    {
        #region public ctor and properties and events
        public CustomColour()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to Colors.Green until a swatch or a custom colour is chosen.
        /// </summary>
        public Color ChosenColour
        {
            get { return (Color)GetValue(ChosenColourProperty); }
            set { SetValue(ChosenColourProperty, value); }
        }

        public static readonly DependencyProperty ChosenColourProperty =
            DependencyProperty.Register("ChosenColour", typeof(Color),
            typeof(CustomColour), new PropertyMetadata(Colors.Green));


        /// <summary>
        /// Bubbles, so any ancestor element can handle it without holding a reference to this
        /// control.
        /// </summary>
        public event RoutedEventHandler ColourSelected
        {
            add { AddHandler(ColourSelectedEvent, value); }
            remove { RemoveHandler(ColourSelectedEvent, value); }
        }

        public static readonly RoutedEvent ColourSelectedEvent = EventManager.RegisterRoutedEvent(
            "ColourSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomColour));

        private void RaiseColourSelectedEvent()
        {
            var args = new RoutedEventArgs(CustomColour.ColourSelectedEvent);
            RaiseEvent(args);
        }

        #endregion public ctor and properties and events

        #region handle colour choosing
        /// <summary>
        /// When "Custom..." is the only item and is already selected, clicking it again does not
        /// change the selection, so SelectionChanged never fires and the picker is opened from
        /// here.
        /// </summary>
        private void SelectColour_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SelectColour.Items.Count == 1 &&
                SelectColour.SelectedIndex == 0)
            {
                AddNewColourUsingColorPicker();
            }
        }

        /// <summary>
        /// Cleared after the first SelectionChanged, which changes nothing and raises no event.
        /// </summary>
        private bool firstTime = true;
        private void SelectColour_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!firstTime)
            {
                // AddNewColour sets SelectedIndex, which re-enters this handler for the new
                // swatch, so a confirmed custom colour also goes through the else branch.
                if (SelectColour.SelectedIndex == 0)//Custom...
                {
                    AddNewColourUsingColorPicker();
                }
                else
                {
                    ChosenColour = SelectedColour();
                }
                RaiseColourSelectedEvent();
            }
            firstTime = false;
        }

        /// <summary>
        /// Walks Border, then TextBlock, then SolidColorBrush background, and returns Black if any
        /// step has a different type or is missing.
        /// </summary>
        private Color SelectedColour()
        {
            var item = (SelectColour.SelectedItem as Border);
            if (item != null)
            {
                var text = item.Child as TextBlock;
                if (text != null)
                {
                    var background = text.Background as SolidColorBrush;
                    if (background != null)
                    {
                        return background.Color;
                    }
                }
            }
            return Colors.Black;
        }
        #endregion handle colour choosing

        #region handle new custom colour
        private void AddNewColourUsingColorPicker()
        {
            var picker = new ColorPickerDialog();
            // Owning the dialog from the hosting window keeps it in front of that window while it
            // is modal.
            picker.Owner = Window.GetWindow(this);

            var result = picker.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit OK adds a swatch. Cancel or
            // close leaves the list and ChosenColour unchanged.
            if (result.HasValue &&
                true == result)
            {
                AddNewColour("                 ",
                             picker.SelectedColor);
            }
        }

        private void NewColour_Selected(object sender, RoutedEventArgs e)
        {
            ChosenColour = SelectedColour();
        }

        /// <summary>
        /// Items.Add returns the new item's index, which becomes the selection. The transparent
        /// 2-pixel top and bottom border spaces the swatches apart.
        /// </summary>
        private void AddNewColour(string name, Color colour)
        {
            var border = new Border();
            border.BorderBrush = new SolidColorBrush(Colors.Transparent);
            border.BorderThickness = new Thickness(0, 2, 0, 2);

            var textBlock = new TextBlock();
            textBlock.Text = name;
            textBlock.Background = new SolidColorBrush(colour);

            border.Child = textBlock;

            SelectColour.SelectedIndex = SelectColour.Items.Add(border);
            ChosenColour = colour;
        }
        #endregion
    }
}
