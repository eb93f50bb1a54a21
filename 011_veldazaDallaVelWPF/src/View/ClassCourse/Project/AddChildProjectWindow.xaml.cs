/*
 * Modal dialog that asks for a name for a new child entry and hands it back through the public
 * name field. The constructor's directoryType decides which label is shown. When the name box
 * loads, it takes focus with its text selected. Confirm validates the text before closing with
 * DialogResult true. The caller should read name only after ShowDialog returns true.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// AddChildProjectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddChildProjectWindow : CustomerWindow
    {

        private int directoryType;
        /// <summary>
        /// Assigned only on a successful confirm, so it stays null when the window is closed with
        /// the close button.
        /// </summary>
        public string name;
        public AddChildProjectWindow(int _directoryType)
        {
            directoryType = _directoryType;
            InitializeComponent();
            // A value of 3 shows txtRes; any other value, such as 1 or 2, shows txtTask.
            if (directoryType == 3)
            {
                txtRes.Visibility = Visibility.Visible;
            }
            else
            {
                txtTask.Visibility = Visibility.Visible;
            }
            this.txtName.Loaded += new RoutedEventHandler(txtName_Loaded);
        }
        void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            txt.Focus();
            // Selecting all means typing replaces any text already in the box.
            txt.SelectAll();
        }

        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            // Only null or empty text is rejected here, so a name made only of spaces gets past
            // this check.
            if (string.IsNullOrEmpty(txtName.Text))
            {
                CustomerMssageBox.Warning("名称不能为空");
                return;
            }
            // The second argument is the comma-separated list of characters handed to IsErrorStr;
            // when it reports a match, the dialog shows a message and stays open.
            if (CommonMethod.IsErrorStr(txtName.Text, "/,\\,:,*,?,\",<,>,|,;"))
            {
                CustomerMssageBox.Info("不能包含非法字符/\\:*?\"<>| ");
                return;
            }
            // name is stored before DialogResult is set, so it is filled in by the time ShowDialog
            // returns to the caller.
            name = txtName.Text;
            this.DialogResult = true;
            this.Close();

        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

    }
}
