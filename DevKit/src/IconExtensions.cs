/*
 * Converts a GDI+ icon to a WPF image source by way of its bitmap form.
 */
using System.Windows.Media;

namespace DevKit
{
    public static class IconExtensions
    {
        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            var bitmap = icon.ToBitmap();
            return bitmap == null ? null : BitmapExtensions.ToImageSource(bitmap);
        }
    }
}
