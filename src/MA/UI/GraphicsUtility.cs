using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace MA.UI
{
    static class GraphicsUtility
    {
        /// <summary>
        /// A grey copy of the bitmap, for buttons shown as off.
        /// </summary>
        public static Bitmap ConvertToGrayscaleColorMatrix(Bitmap original)
        {
            Bitmap grey = new Bitmap(original.Width, original.Height);
            ColorMatrix matrix = new ColorMatrix(new float[][] {
                new float[] { .3f, .3f, .3f, 0, 0 },
                new float[] { .59f, .59f, .59f, 0, 0 },
                new float[] { .11f, .11f, .11f, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { 0, 0, 0, 0, 1 } });
            using (ImageAttributes attributes = new ImageAttributes())
            using (Graphics graphics = Graphics.FromImage(grey))
            {
                attributes.SetColorMatrix(matrix);
                graphics.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height), 0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
            }
            return grey;
        }

        /// <summary>
        /// The screen's DPI against the 96 DPI the windows were laid out for.
        /// </summary>
        public static float GetScaleFactorVsDefault()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX / 96f;
            }
        }
    }

    static class ShellFileIcon
    {
        private static Bitmap noIcon = new Bitmap(16, 16);

        /// <summary>
        /// The icon the system associates with the file, or a shared empty bitmap when it has none.
        /// </summary>
        public static Bitmap GetFileBitmap(string filename, bool large)
        {
            int size = large ? 32 : 16;
            try
            {
                using (Icon icon = Icon.ExtractAssociatedIcon(filename))
                using (Bitmap bitmap = icon.ToBitmap())
                {
                    return new Bitmap(bitmap, size, size);
                }
            }
            catch (Exception)
            {
                return noIcon;
            }
        }

        /// <summary>
        /// True for the shared bitmap, which must not be disposed.
        /// </summary>
        public static bool IsStaticBitmap(Image image)
        {
            return image == noIcon;
        }
    }
}
