/*
 * Every property builds a new white bitmap each time it is read. The nine section images are 196
 * by 140 pixels and the nine icons 24 by 24. Nothing is cached, so two reads of the same property
 * return two separate objects, each one owned by its caller.
 */
using System.Drawing;

namespace DALVITIX
{
    /// <summary>
    /// Section legend images (Sec01..09) and shape combo icons (SecRegIcon01..09): blank placeholders, no image files exist
    /// </summary>
    internal static class ResourcesSection
    {
        /// <summary>
        /// A new Bitmap starts out with transparent pixels; the Clear call makes the whole image
        /// opaque white.
        /// </summary>
        private static Bitmap Blank(int width, int height)
        {
            Bitmap bmp = new Bitmap(width, height);
            // The Graphics object is disposed once the image is filled, while the Bitmap itself is
            // returned still open.
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
            }
            return bmp;
        }

        internal static Bitmap Sec01 { get { return Blank(196, 140); } }
        internal static Bitmap Sec02 { get { return Blank(196, 140); } }
        internal static Bitmap Sec03 { get { return Blank(196, 140); } }
        internal static Bitmap Sec04 { get { return Blank(196, 140); } }
        internal static Bitmap Sec05 { get { return Blank(196, 140); } }
        internal static Bitmap Sec06 { get { return Blank(196, 140); } }
        internal static Bitmap Sec07 { get { return Blank(196, 140); } }
        internal static Bitmap Sec08 { get { return Blank(196, 140); } }
        internal static Bitmap Sec09 { get { return Blank(196, 140); } }

        internal static Bitmap SecRegIcon01 { get { return Blank(24, 24); } }
        internal static Bitmap SecRegIcon02 { get { return Blank(24, 24); } }
        internal static Bitmap SecRegIcon03 { get { return Blank(24, 24); } }
        internal static Bitmap SecRegIcon04 { get { return Blank(24, 24); } }
        internal static Bitmap SecRegIcon05 { get { return Blank(24, 24); } }
        internal static Bitmap SecRegIcon06 { get { return Blank(24, 24); } }
        internal static Bitmap SecRegIcon07 { get { return Blank(24, 24); } }
        internal static Bitmap SecRegIcon08 { get { return Blank(24, 24); } }
        internal static Bitmap SecRegIcon09 { get { return Blank(24, 24); } }
    }
}
