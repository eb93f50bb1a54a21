/*
 * A WPF user control that shows and edits rich text, holding its content as a XAML string in the
 * Document property. A value set through the dependency property, for example by a binding,
 * reaches DocumentChange, which parses it into a FlowDocument for mainRTB. Each edit in mainRTB
 * runs mainRTB_TextChanged, which saves the document back to XAML and assigns it to Document; that
 * updates the dependency property and raises PropertyChanged. The _document field holds the last
 * text written, so DocumentChange can skip reloading what the box already shows. IsEditor switches
 * between a read-only view and an editable view with the border shown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using System.Xml;


namespace veldaza.DallaVel.WPF.Control
{
    /// <summary>
    /// RTFTextEditor.xaml 的交互逻辑
    /// </summary>
    public partial class RTFTextEditor : UserControl,INotifyPropertyChanged
    {

        #region 属性绑定 

        /// <summary>
        /// Last value assigned through the Document setter; DocumentChange compares incoming text
        /// against it.
        /// </summary>
        private string _document;

        /// <summary>
        /// 属性改变
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>  
        /// 通知变更  
        /// </summary>  
        /// <param name="info"></param>  
        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged!=null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
           
        }

      
        public string Document
        {
            get
            {
              return  _document;
            }
            set
            {
                _document = value;
                // _document is assigned before SetValue, so DocumentChange sees this exact text as
                // already loaded and does not reload it.
                SetValue(DocumentProperty, value);
                NotifyPropertyChanged("Document");
            }
        }

        /// <summary>
        /// No default is given, so the value starts as false and IsEditorChanged does not run at
        /// startup; the constructor applies the matching read-only look.
        /// </summary>
        public static readonly DependencyProperty IsEditorProperty =
         DependencyProperty.Register("IsEditor", typeof(bool), typeof(RTFTextEditor),
          new PropertyMetadata(new PropertyChangedCallback(IsEditorChanged)));

        public bool IsEditor
        {
            get
            {
                return (bool)GetValue(IsEditorProperty);

            }
            set
            {
                SetValue(IsEditorProperty, value);
            
            }

        }

        /// <summary>
        /// 当是否为编辑模式改变时
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value is ignored and the current look stays.
            if (e.NewValue == null) return;
            RTFTextEditor ucEdit = d as RTFTextEditor;
            if (ucEdit == null) return;
            try
            {
                bool IsEdit = (bool)e.NewValue;
                if (IsEdit)
                {
                    ucEdit.mainRTB.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                    ucEdit.mainRTB.Background = new SolidColorBrush(Color.FromRgb(255, 254, 242));
                    ucEdit.mainRTB.IsReadOnly = false;
                    ucEdit.border.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // In view mode the box moves up 30 units and the border is hidden; edit mode
                    // sets the margin back to zero.
                    ucEdit.mainRTB.Margin = new System.Windows.Thickness(0, -30, 0, 0);
                    ucEdit.mainRTB.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    ucEdit.mainRTB.IsReadOnly = true;
                    ucEdit.border.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception)
            { }
        }



        # endregion


        public static readonly DependencyProperty DocumentProperty =
              DependencyProperty.Register("Document", typeof(string), typeof(RTFTextEditor),
               new PropertyMetadata(new PropertyChangedCallback(DocumentChange)));

        private static void DocumentChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value leaves the shown content as it is.
            if (e.NewValue == null) return;
            RTFTextEditor ucEdit = d as RTFTextEditor;
            if (ucEdit == null) return;
            // Text typed here and written back through Document is shown already; loading it
            // again would move the caret to the start.
            if (Equals(e.NewValue, ucEdit._document)) return;
            RichTextBox rict = ucEdit.mainRTB;
            try
            {
                using (StringReader stringReader = new StringReader(e.NewValue.ToString()))
                {
                    using (XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader))
                    {
                        // Detached during the load so the new document's TextChanged does not
                        // write straight back into Document.
                        rict.TextChanged -= new TextChangedEventHandler(ucEdit.mainRTB_TextChanged);
                        // The string must be XAML whose root is a FlowDocument; otherwise parsing
                        // or the cast throws, the catch swallows it and the old content stays.
                        rict.Document = (FlowDocument)XamlReader.Load(xmlReader);
                    }
                }
            }
            catch (Exception)
            { }
            finally
            {
                // In finally so the handler is attached again even when loading fails.
                rict.TextChanged += new TextChangedEventHandler(ucEdit.mainRTB_TextChanged);
            }

        }

   

        public RTFTextEditor()
        {
            InitializeComponent();
            // Same settings as the non-edit branch of IsEditorChanged, because that callback does
            // not run for the default false.
            this.mainRTB.Margin = new System.Windows.Thickness(0, -30, 0, 0);
            this.mainRTB.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            this.mainRTB.IsReadOnly = true;
        }
        private void cmbFontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mainRTB == null || this.mainRTB.Selection == null) return;
            if (cmbFontList.SelectedItem != null)
            {
                ComboBoxItem item = this.cmbFontList.SelectedItem as ComboBoxItem;
                if (item.Content != null)
                {
                    // The item text is read as the size, so "14" gives 14.0, applied only to the
                    // current selection.
                    mainRTB.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, double.Parse(item.Content.ToString()));
                }
            }
        }

        /// <summary>
        /// 文本改变的事件，将内容写回 Document
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void mainRTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The whole FlowDocument is saved on every change and passes through the Document
            // setter.
            Document = XamlWriter.Save(mainRTB.Document);

        }
    }
    
}
