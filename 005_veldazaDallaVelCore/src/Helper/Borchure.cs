using System.Windows.Media;

namespace veldaza.DallaVel.Core.Helper
{
    /// <summary>
    /// 帮助图册: one page of the help pictures.
    /// </summary>
    public class Borchure
    {
        public ImageSource ImageSource { get; set; }
    }
}
