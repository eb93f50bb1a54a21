using System.Drawing;

namespace veldaza.DallaVel.Use.Properties
{
    /// <summary>
    /// The files that the program carries inside itself (see the project file).
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// 托盘图标
        /// </summary>
        internal static Icon use
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("use"))
                    return new Icon(stream);
            }
        }
    }
}
