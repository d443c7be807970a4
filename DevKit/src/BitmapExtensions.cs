/*
 * Converts a GDI+ bitmap into a WPF image source through a native bitmap handle, and frees that
 * handle on every path after it is created.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevKit
{
    public static class BitmapExtensions
    {
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool DeleteObject(IntPtr hObject);

        public static ImageSource ToImageSource(this System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            // GetHbitmap allocates a GDI object the garbage collector does not track, so it has to
            // be released with DeleteObject.
            var hBitmap = bitmap.GetHbitmap();
            if (hBitmap == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                var result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(hBitmap);
                return result;
            }
            catch
            {
                // ignored
            }

            // A failed conversion still frees the handle and yields null instead of throwing.
            DeleteObject(hBitmap);
            return null;
        }


    }
}
