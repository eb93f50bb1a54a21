/*
 * Help-center tab host: "TabHelperControl" messages, registered in the constructor, carry a
 * 1-based tab number, so 1 selects the first tab at index 0.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 帮助类-统筹整个帮助中心页面
    /// </summary>
    public partial class TabHelperView : UserControl
    {
        public TabHelperView()
        {
            InitializeComponent();
            Messenger.Default.Register<int>(this, "TabHelperControl", TabHelperControl);
        }

        /// <summary>
        /// 切换标签
        /// </summary>
        /// <param name="index"></param>
        private void TabHelperControl(int index)
        {
            helperTab.SelectedIndex = index - 1;
        }

    }
}
