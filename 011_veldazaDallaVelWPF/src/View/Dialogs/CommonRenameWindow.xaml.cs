/*
 * Shows a modal rename dialog that edits one name through a small validated model. The dialog
 * closes with DialogResult true only when the model reports it is validated and
 * CommonMethod.IsErrorStr finds none of the listed characters in the name. The constructor binds a
 * RenameInputMode holding the starting name as DataContext and sets the title and label text. It
 * also hooks the text box Loaded event so the whole name is focused and selected, ready to be
 * overwritten. Callers read the edited name back from the model property after the dialog returns.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.UILibrary.Controls;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.Dialogs
{
    /// <summary>
    /// CommonRenameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CommonRenameWindow : CustomerWindow
    {
        public RenameInputMode model { get; set; }
        public CommonRenameWindow(string _name, string _title = "重命名", string _lable = "名称")
        {
            InitializeComponent();
            
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner is assigned only when the global main window exists, and CenterOwner uses
            // that owner for placement.
            if (Globals.mainWindowNew != null)
            {
                Owner = Globals.mainWindowNew;
            }
            model = new RenameInputMode() { Name = _name };
            DataContext = model;
            Title = _title;
            label.Content = _lable;
            txtRename.Loaded += TxtRename_Loaded;
        }

        private void TxtRename_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox txtTemp = (TextBox)sender;
            txtTemp.Focus();
            txtTemp.SelectAll();
        }

        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            // If validation fails, nothing happens here and the dialog stays open with the text
            // unchanged.
            if (model.IsValidated)
            {
                // The second argument is a comma-separated list of the characters to reject.
                if (!CommonMethod.IsErrorStr(model.Name, "/,\\,:,*,?,\",<,>,|,;"))
                {
                    DialogResult = true;
                }
                else
                {
                    CustomerMssageBox.Info("不能包含非法字符/\\:*?\"<>| ");
                }
            }
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false.
        /// </summary>
        private void btnCance_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        public class RenameInputMode : ErrorValidateModelBase
        {
            private string _name;
            /// <summary>
            /// Under these annotations, a null or empty name fails Required, and a name longer than
            /// 50 characters fails StringLength.
            /// </summary>
            [Required(ErrorMessage = "名称不能为空。")]
            [System.ComponentModel.DataAnnotations.StringLength(50, ErrorMessage = "最大长度50。")]
            public string Name
            {
                get { return _name; }
                set
                {
                    _name = value;

                    RaisePropertyChanged("Name");
                }
            }
        }
    }
}
