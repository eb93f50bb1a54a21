using System.Drawing;

namespace veldaza.DallaVel.WPF.Properties
{
    /// <summary>
    /// The pictures the program carries inside itself (see the project file): the logo drawn in the
    /// middle of the QR codes it shows.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap qrCode_logo
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("qrCode_logo"))
                {
                    return new Bitmap(stream);
                }
            }
        }
    }
}
