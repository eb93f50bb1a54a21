using System.IO;
using System.Windows;

namespace veldaza.Transmission
{
    /// <summary>Asks for the folder that downloads go to; ShowDialog is true once an existing folder is chosen, held in Path.</summary>
    public partial class WindowSelectPath : Window
    {
        public WindowSelectPath()
        {
            InitializeComponent();
        }

        public string Path
        {
            get { return tBoxPath.Text; }
            set { tBoxPath.Text = value; }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = "请选择文件夹路径", SelectedPath = Path };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                Path = dialog.SelectedPath;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(Path))
                DialogResult = true;
        }
    }
}
