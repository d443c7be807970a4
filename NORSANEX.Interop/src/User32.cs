/*
 * Declares the user32 calls and types used to pass WM_COPYDATA messages between windows, extract
 * icons and bring windows to the front. BringWindowToFront is the only member with a managed body,
 * and it chains FindWindow into SetForegroundWindow.
 */
using System;
using System.Runtime.InteropServices;

namespace NORSANEX.Interop
{
    public static class User32
    {
        public enum WMSG : uint
        {
            WM_NULL = 0x00000000,
            WM_COPYDATA = 0x0000004A
        }

        /// <summary>
        /// Field order matches the Win32 COPYDATASTRUCT; C# structs lay out sequentially by
        /// default, which lets Marshal copy this to and from the lParam pointer.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public Int32 cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Icon handles written into phicon must be released with DestroyIcon.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint PrivateExtractIcons(
            [MarshalAs(UnmanagedType.LPTStr)]string lpszFile, //file name
            int nIconIndex, //icon index 
            int cxIcon, // icon width  
            int cyIcon, // icon height  
            IntPtr[] phicon, // icon handle   
            IntPtr[] piconid, // resource identifier   
            int nIcons, // number of icons to retrieve  
            int flags);  //options

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, User32.WMSG msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool _ShowWindow(IntPtr hwnd, int nCmdShow);

        [DllImport("USER32.DLL")]
        public static extern bool SetProcessDPIAware();

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// FindWindow with a null class matches on the exact window title only; if no window has
        /// that title nothing happens, and the result of SetForegroundWindow is ignored.
        /// </summary>
        public static void BringWindowToFront(string title)
        {
            IntPtr handle = User32.FindWindow(null, title);

            if (handle != IntPtr.Zero)
            {
                User32.SetForegroundWindow(handle);
            }
        }
    }
}
