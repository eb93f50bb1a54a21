/*
 * Lets a rich text box take its content as a XAML string through the bindable MyDocument property.
 * Each new non-null string is parsed and replaces Document. Markup that fails to parse, or whose
 * root is not a FlowDocument, throws inside the try and leaves the current document as it was.
 * Nothing in this class writes edits back into MyDocument.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Xml;

namespace veldaza.CloudCude.Evaluate.Control
{
    public class MyRichTextBox : RichTextBox
    {
        public static readonly DependencyProperty DocumentProperty =
        DependencyProperty.Register("MyDocument", typeof(String), typeof(MyRichTextBox), new PropertyMetadata(DocumentChange));

        public string MyDocument
        {
            get { return (string)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        private static void DocumentChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;

            MyRichTextBox myRtb = d as MyRichTextBox;
            if (myRtb == null)
                return;

            try
            {
                using (StringReader stringReader = new StringReader(e.NewValue.ToString()))
                {
                    using (XmlReader xmlReader = XmlReader.Create(stringReader))
                    {
                        myRtb.Document = (FlowDocument)XamlReader.Load(xmlReader);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
