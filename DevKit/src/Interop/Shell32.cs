using System;
using System.Runtime.InteropServices;

namespace DevKit.Interop
{
    /// <summary>
    /// The shell32.dll calls Imaging.Icon uses to read a file's icon.
    /// </summary>
    internal static class Shell32
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// Gives the system image list iImageList (2 extra large, 4 jumbo) as the interface riid asks
        /// for; returns an HRESULT.
        /// </summary>
        [DllImport("shell32.dll")]
        internal static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);
    }
}
