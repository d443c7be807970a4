using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NORSANEX.Interop
{
    /// <summary>
    /// This class imports the AssocQueryString API from shlwapi.dll
    /// </summary>
    public static class SHLWAPI
    {
        /// <summary>
        /// Import for AssocQueryString, which returns a string expression for many Shell Associations.
        /// </summary>
        /// <param name="flags">Defines what to query with the call. See ASSOCF values for definitions</param>
        /// <param name="str">An ASSOCSTR value that indicates what kind of string should be returned in pszOut</param>
        /// <param name="pszAssoc">A pointer to a NULL-terminated string value of the file object's ProgID, URI scheme, or file extension for which information is being queried</param>
        /// <param name="pszExtra">A pointer to a NULL-terminated string value whose contents depend on the value of str. This is often used to identify a subkey of the value identified by pszAssoc.</param>
        /// <param name="pszOut">A pointer to the buffer to receive the search results</param>
        /// <param name="pcchOut">When this method returns, contains the number of characters, including the NULL terminator, written to pszOut. If pszOut is too small to receive the entire search result, this is the required size.</param>
        /// <returns>0 for success, 1 for failure, or HRESULT_FROM_WIN32(ERROR_INSUFFICIENT_BUFFER)</returns>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto)]
        public static extern uint AssocQueryString(ASSOCF flags, ASSOCSTR str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In][Out] ref uint pcchOut);

        /// <summary>
        /// Flags used by the manipulation of keys in the registry
        /// </summary>
        [Flags]
        public enum ASSOCF
        {
            /// <summary>
            /// These are bit flags and can be combined with |.
            /// </summary>
            ASSOCF_NONE = 0x00000000,
            ASSOCF_INIT_NOREMAPCLSID = 0x00000001,  // do not remap clsids to progids
            ASSOCF_INIT_BYEXENAME = 0x00000002,     // executable is being passed in 
            /// <summary>
            /// This shares the value 2 with ASSOCF_INIT_BYEXENAME, so the two names are
            /// interchangeable when combined or compared.
            /// </summary>
            ASSOCF_OPEN_BYEXENAME = 0x00000002,       // executable is being passed in
            ASSOCF_INIT_DEFAULTTOSTAR = 0x00000004,     // treat "*" as the BaseClass
            ASSOCF_INIT_DEFAULTTOFOLDER = 0x00000008,     // treat "Folder" as the BaseClass
            ASSOCF_NOUSERSETTINGS = 0x00000010,     // dont use HKCU
            ASSOCF_NOTRUNCATE = 0x00000020,     // dont truncate the return string
            ASSOCF_VERIFY = 0x00000040,     // verify data is accurate (DISK HITS)
            ASSOCF_REMAPRUNDLL = 0x00000080,     // actually gets info about rundlls target if applicable
            ASSOCF_NOFIXUPS = 0x00000100,     // do not attempt to fix errors if found
            ASSOCF_IGNOREBASECLASS = 0x00000200,     // dont recurse into the baseclass
            ASSOCF_INIT_IGNOREUNKNOWN = 0x00000400,     // dont use the "Unknown" progid, instead fail
            ASSOCF_INIT_FIXED_PROGID = 0x00000800,     // pszAssoc is the progid
            ASSOCF_IS_PROTOCOL = 0x00001000     // pszAssoc is a URI scheme
        }

        /// <summary>
        /// Enumeration of different string keys in a windows-application context:
        /// </summary>
        public enum ASSOCSTR
        {
            /// <summary>
            /// The numbering starts at 1 and each following member increments by one, so the order
            /// of members must match the native ASSOCSTR values exactly. Inserting or reordering
            /// entries changes the values sent to AssocQueryString.
            /// </summary>
            ASSOCSTR_COMMAND = 0x00000001,      // Finds a command, taking the pszExtra (if specified) into account when finding a match
            ASSOCSTR_EXECUTABLE,                // Same as ASSOCSTR_COMMAND except only finds a command if DDEExec is not present for the command
            ASSOCSTR_FRIENDLYDOCNAME,           // A simple descriptive string for a file, e.g. "Text Document"
            ASSOCSTR_FRIENDLYAPPNAME,           // A simple descriptive string suitable for an application, e.g. "Windows Foobar 2000"
            ASSOCSTR_NOOPEN,                    // Looks for string value named "NoOpen" - the presence of which indicates that the ProgID cannot be opened
            ASSOCSTR_SHELLNEWVALUE,             // Retrieves template name for a particular extension from HKCR\.ext\ShellNew (Templates), or NullTemplate
            ASSOCSTR_DDECOMMAND,                // Retrieves the DDE Exec command with which to launch an application
            ASSOCSTR_DDEIFEXEC,                 // DDE application launch command (if available)
            ASSOCSTR_DDEAPPLICATION,            // DDE application name
            ASSOCSTR_DDETOPIC,                  // DDE topic name
            ASSOCSTR_INFOTIP,                   // String indicating values to be retrieved via IQueryInfo object, or IQueryAllInformation
            ASSOCSTR_QUICKTIP,                  // String indicating values to be retrieved via "limited" IQueryInfo object (one that supports IQueryInfo::GetInfoTip, but not IQueryInfo::GetInfoFlags
            ASSOCSTR_TILEINFO,                  // String indicating properties to be shown in a tooltip for shortcuts that have the PKEY_AppUserModel_ExcludeFromShowInNewInstall pinning exclusion property set.
            ASSOCSTR_CONTENTTYPE,               // Retrieves the registry HKCR/MIME/Database/ContentType string value
            ASSOCSTR_DEFAULTICON,               // string with different types depending on what pszExtra is provided (not supplied in the original search)
            ASSOCSTR_SHELLEXTENSION,            // String containing a CLSID pointing to a shell extension handler.
            ASSOCSTR_DROPTARGET,                // Retrieves the CLSID from HKCR\.ext\shellex\DropHandler (ASSOCSTR_SHELLEXTENSION can do the same).
            ASSOCSTR_DELEGATEEXECUTE,           // Retrieves the CLSID of the DelegateExecute interface that is capable of handling this file type.
            ASSOCSTR_SUPPORTED_URI_PROTOCOLS,   // Retrieves value of HKCR/.URL_extension/shell/ASSOCSTR_SUPPORTED_URI_PROTOCOLS
            /// <summary>
            /// This is an end marker, not a queryable string type.
            /// </summary>
            ASSOCSTR_MAX
        }
    }
}
