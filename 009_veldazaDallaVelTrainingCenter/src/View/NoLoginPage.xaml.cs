using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 未登录提示页: shown in place of a page that needs a login.
    /// </summary>
    public partial class NoLoginPage : UserControl
    {
        public NoLoginPage()
        {
            InitializeComponent();
        }

        /// <summary>The text the page shows.</summary>
        public string DisplayType
        {
            get { return display.Text; }
            set { display.Text = value; }
        }
    }
}
