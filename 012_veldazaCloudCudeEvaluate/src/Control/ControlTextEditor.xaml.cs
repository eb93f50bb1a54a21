/*
 * A user control around the RichTextBox mainRTB that displays and edits a flow document held as a
 * XAML string. The DocumentProperty callback parses each new string into mainRTB.Document.
 * Pressing the mouse anywhere on the control switches mainRTB to edit mode. Losing focus switches
 * it back to read-only, serializes the document with XamlWriter, and writes the result to the
 * ITextViewModel in mainRTB's DataContext. While editing, the combo box sets the font size of the
 * selection, and any text past 2000 characters is cut off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PropertyChanged;
using System.Xml;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;
namespace veldaza.CloudCude.Evaluate.Control
{
    /// <summary>
    /// ControlTextEditor.xaml 的交互逻辑
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public partial class ControlTextEditor : UserControl
    {
        public string Document { get; set; }
        public ControlTextEditor()
        {
            this.InitializeComponent();
            // The control starts in the read-only look that mainRTB_LostFocus later restores: a
            // negative top margin, a white background and no editing.
            this.mainRTB.Margin = new Thickness(0, -30, 0, 0);
            this.mainRTB.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            this.mainRTB.IsReadOnly = true;
        }
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register
            ("Document", typeof(string), typeof(ControlTextEditor), new PropertyMetadata(DocumentChange));
        /// <summary>
        /// A null new value is ignored, so clearing the binding leaves the previous document on
        /// screen. The string must be XAML whose root is a FlowDocument, because the cast fails for
        /// any other root element.
        /// </summary>
        private static void DocumentChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }
            ControlTextEditor control = d as ControlTextEditor;
            if (control == null)
            {
                return;
            }
            try
            {
                using (StringReader sr = new StringReader(e.NewValue.ToString()))
                {
                    using (XmlReader reader = XmlReader.Create(sr))
                    {
                        control.mainRTB.Document = (FlowDocument)XamlReader.Load(reader);
                    }
                }
            }
            catch (Exception e1)
            {
                throw e1;
            }


        }

        /// <summary>
        /// The view model is written only when the serialized XAML differs from its current
        /// Document, so a visit that changes nothing triggers no assignment.
        /// </summary>
        private void mainRTB_LostFocus(object sender, RoutedEventArgs e)
        {
            this.mainRTB.Margin = new Thickness(0, -30, 0, 0);
            this.mainRTB.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            this.mainRTB.IsReadOnly = true;
            string s = XamlWriter.Save(this.mainRTB.Document);
            ITextViewModel vm = this.mainRTB.DataContext as ITextViewModel;
            if (vm != null && s != vm.Document)
            {
                vm.Document = s;
            }

        }

        /// <summary>
        /// This handles the tunnelling preview event on the whole control, so edit mode starts even
        /// when the click lands inside mainRTB itself.
        /// </summary>
        private void UserControl_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.mainRTB.Margin = new Thickness(0);
            this.mainRTB.Background = new SolidColorBrush(Color.FromRgb(255, 254, 242));
            this.mainRTB.IsReadOnly = false;
        }

        private void cmbFontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while the XAML is still being loaded, before mainRTB
            // exists.
            if (this.mainRTB == null)
            {
                return;
            }
            if (this.mainRTB.Selection == null)
            {
                return;
            }

            if (this.cmbFontList.SelectedItem == null)
            {

            }
            else
            {
                ComboBoxItem cb = this.cmbFontList.SelectedItem as ComboBoxItem;
                if (cb.Content == null)
                {

                }
                else
                {
                    // The item's content is read as a number, so an item showing "14" sets the
                    // selection to a 14.0 font size.
                    this.mainRTB.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, (double.Parse(cb.Content.ToString())));
                }

            }
        }

        private void mainRTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextRange text = new TextRange(mainRTB.Document.ContentStart, mainRTB.Document.ContentEnd);
            // The document's text ends with a two-character paragraph break, which the Substring
            // leaves out. For example, 2005 typed characters give a Text of length 2007; 2005 is
            // over the limit, so the first 2000 characters are kept. Setting Text raises
            // TextChanged again, and on that pass the length is within the limit, so the
            // truncation stops.
            if (text.Text.Substring(0, text.Text.Length - 2).Length > 2000)
            {
                string s = text.Text.Substring(0, 2000);
                text.Text = s;
            }
            else
            {

            }
        }
    }
}
