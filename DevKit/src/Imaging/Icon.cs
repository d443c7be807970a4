/*
 * Gets a file's shell icon through SHGetFileInfo at a chosen size. ExtraLarge and Jumbo are read
 * from a shell image list using the icon index returned by that call. The native handle is cloned
 * into a managed System.Drawing.Icon and then destroyed. RunningExecutableIconAsImageSource
 * applies this to the current process's executable and converts the result for WPF. Both methods
 * return null instead of throwing.
 */
using Sentry;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Media;
using DevKit.Interop;

namespace DevKit.Imaging
{
	public static class Icon
	{
		public enum Size
		{
			Small = 0,
			Large = 1,
			ExtraLarge = 2,
			System = 3,
			Jumbo = 4
		}

		[DllImport ("user32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
		static extern bool DestroyIcon (IntPtr hIcon);

		[DllImport ("comctl32.dll", SetLastError = true)]
		static extern IntPtr ImageList_GetIcon (IntPtr himl, int i, int flags);

		/// <summary>
		/// Defaults to Jumbo. It returns null when no handle is obtained or any call throws.
		/// </summary>
		public static System.Drawing.Icon FromPath (string path, Size size = Size.Jumbo)
		{
			try {
				var info = new Interop.Shell32.SHFILEINFO ();
				var fromImageList = false;
				var flags = 304u;
				switch (size) {
				case Size.Small:
					flags |= 1u;
					break;
				case Size.Large:
					flags |= 0u;
					break;
				case Size.System:
					flags |= 4u;
					break;
				// ExtraLarge and Jumbo come from the shell image list rather than the hIcon, so
				// fromImageList marks that path.
				default:
					flags |= 16384u;
					fromImageList = true;
					break;
				}
			
				Interop.Shell32.SHGetFileInfo (path, 128u, ref info, (uint) Marshal.SizeOf (info), flags);

				IntPtr handle;
				if (fromImageList) {
					var iid = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
					// Jumbo and ExtraLarge request different image lists; info.iIcon, filled by
					// SHGetFileInfo, selects the icon within the list.
					Interop.Shell32.SHGetImageList (size == Size.Jumbo ? 4 : 2, ref iid, out var iml);
					handle = ImageList_GetIcon (iml, info.iIcon, 0);
					// The hIcon from SHGetFileInfo is not used on this path, so it is destroyed
					// here to keep the handle from leaking.
					if (info.hIcon != IntPtr.Zero)
						DestroyIcon (info.hIcon);
				} else
					handle = info.hIcon;

				if (handle == IntPtr.Zero)
					return null;

				// The handle is destroyed on every path that follows, so the clone is the only
				// thing returned.
				var icon = System.Drawing.Icon.FromHandle (handle);
				if (icon == null) {
					DestroyIcon (handle);
					return null;
				}
			
				var result = icon.Clone () as System.Drawing.Icon;
				// Owned by this class, not by the resulting icon. Apparently .net copies the data.
				DestroyIcon (handle);
				return result;
			} catch {
			}
			return null;
		}

		public static ImageSource RunningExecutableIconAsImageSource ()
		{
			try {
				var process = Process.GetCurrentProcess ();
				var path = process.MainModule?.FileName;
				if (path != null) {
					// The using statement disposes the drawing icon once it has been converted. A
					// missing module path or a failed conversion yields null.
					using var drawingIcon = FromPath (path);
					if (drawingIcon?.ToImageSource () is ImageSource icon)
						return icon;
				}
				return null;
			} catch {
			}
			return null;
		}
	}
}
