// Stands in for the outside `ssk` library (not in this tree, not on NuGet): only what the parts call.
using System;
using System.Drawing;

namespace ssk.IO
{
    public class ImageHandler
    {
        /// <summary>
        /// Writes a thumbnail of the image at source to target, scaled to fit within
        /// size x size pixels with its proportions kept (a smaller image keeps its size), in the
        /// source's format.
        /// </summary>
        public void SmallPic(string source, string target, int size)
        {
            using (var image = Image.FromFile(source))
            {
                double scale = Math.Min(1.0, Math.Min((double)size / image.Width, (double)size / image.Height));
                int width = Math.Max(1, (int)(image.Width * scale));
                int height = Math.Max(1, (int)(image.Height * scale));
                using (var small = new Bitmap(image, width, height))
                {
                    small.Save(target, image.RawFormat);
                }
            }
        }
    }
}
