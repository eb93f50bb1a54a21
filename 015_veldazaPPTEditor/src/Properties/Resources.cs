/*
 * Hands out the add-in's embedded PNG icons as bitmaps; each property loads its image through Load
 * when it is read.
 */
using System.Drawing;

namespace veldaza.PPTEditor.Properties
{
    /// <summary>The ribbon's icons and the picture of an inserted resource that has none (src/Resources/*.png, embedded).</summary>
    internal static class Resources
    {
        internal static Bitmap about => Load("about");
        internal static Bitmap add_flash_icon_30px => Load("add_flash_icon_30px");
        internal static Bitmap add_icon_30px => Load("add_icon_30px");
        internal static Bitmap add_image_icon_30px => Load("add_image_icon_30px");
        internal static Bitmap add_more_icon_30px => Load("add_more_icon_30px");
        internal static Bitmap add_unity3d_icon_30px => Load("add_unity3d_icon_30px");
        internal static Bitmap add_video_icon_30px => Load("add_video_icon_30px");
        internal static Bitmap defaultImage => Load("defaultImage");
        internal static Bitmap download_icon_30px => Load("download_icon_30px");
        internal static Bitmap login_icon_30px => Load("login_icon_30px");
        internal static Bitmap logoout => Load("logoout");

        private static Bitmap Load(string name)
        {
            // The manifest name is the namespace prefix plus name and ".png", so "about" reads
            // "veldaza.PPTEditor.Resources.about.png"; every read builds a new Bitmap, so each
            // caller gets its own copy.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("veldaza.PPTEditor.Resources." + name + ".png"));
        }
    }
}
