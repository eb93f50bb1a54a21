using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 无网络提示页: shown in place of the shop while the network heartbeat reaches no server.
    /// </summary>
    public partial class NoNetworkPage : UserControl
    {
        public NoNetworkPage()
        {
            InitializeComponent();
        }
    }
}
