using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NORSANEX.Interop
{
    /// <summary>
    /// This class maintains an extern definition of the RegLoadMUIString API from Advapi32.dll.
    /// </summary>
    public static class ADVAPI32
    {
        /// <summary>
        /// These are access masks for the samDesired argument of RegOpenKeyEx. KEY_EXECUTE and
        /// KEY_READ share the same value.
        /// </summary>
        public enum RegistryKeyAccess
        {
            KEY_ALL_ACCESS = 983103,
            KEY_CREATE_LINK = 32,
            KEY_CREATE_SUB_KEY = 4,
            KEY_ENUMERATE_SUB_KEYS = 8,
            KEY_EXECUTE = 131097,
            KEY_NOTIFY = 16,
            KEY_QUERY_VALUE = 1,
            KEY_READ = 131097,
            KEY_SET_VALUE = 2,
            KEY_WOW64_32KEY = 512,
            KEY_WOW64_64KEY = 256,
            KEY_WRITE = 131078
        }

        /// <summary>
        /// Predefined hive handles, written as signed ints. To pass one as the hKey argument, cast
        /// it to IntPtr.
        /// </summary>
        public enum RegistryKey
        {
            HKEY_CLASSES_ROOT = unchecked((int)0x80000000),
            HKEY_CURRENT_USER = unchecked((int)0x80000001),
            HKEY_LOCAL_MACHINE = unchecked((int)0x80000002),
            HKEY_USERS = unchecked((int)0x80000003),
            HKEY_PERFORMANCE_DATA = unchecked((int)0x80000004),
            HKEY_CURRENT_CONFIG = unchecked((int)0x80000005),
        }

        /// <summary>
        /// This imports the use for RegOpenKeyExW
        /// </summary>
        /// <param name="hKey">the hive to search in</param>
        /// <param name="lpSubKey">the subkey to the open key result</param>
        /// <param name="ulOptions">expected to be zero</param>
        /// <param name="samDesired">the security mask for opening the key</param>
        /// <param name="phkResult">the result</param>
        /// <returns>0 for success, error code otherwise.</returns>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, int ulOptions, int samDesired, out IntPtr phkResult);

        /// <summary>
        /// This imports the use for the RegLoadMUIStringW
        /// </summary>
        /// <param name="hKey">An open handle to the key opened by the RegOpenKeyEx function</param>
        /// <param name="pszValue">A pointer to a string that contains the name of the value</param>
        /// <param name="pszOutBuf">A pointer to a string buffer that receives the load string loaded from the resource. If the string has not been written to the registry, this string is empty.</param>
        /// <param name="cbOutBuf">The size of the output buffer that pszOutBuf points to, in bytes.</param>
        /// <param name="pcbData">The number of bytes returned in the pszOutBuf. May be NULL.</param>
        /// <param name="Flags">This parameter is currently unused and must be zero.</param>
        /// <param name="pszDirectory">A pointer to a string that specifies the path of the base directory to use for relative paths.</param>
        /// <returns>If the function succeeds, the return value is ERROR_SUCCESS (0x0)</returns>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegLoadMUIString(IntPtr hKey, string pszValue, StringBuilder pszOutBuf, int cbOutBuf, out int pcbData, uint Flags, string pszDirectory);

        /// <summary>
        /// This imports the use for RegCloseKey
        /// </summary>
        /// <param name="hKey">the handle to close</param>
        /// <returns>0 for no error, error code otherwise</returns>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegCloseKey(IntPtr hKey);
    }
}
