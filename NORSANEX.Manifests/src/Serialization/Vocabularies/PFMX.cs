using System.Collections.Immutable;

namespace NORSANEX.Manifests.Serialization.Vocabularies;

/// <summary>
/// Extension keys for OS support details and comments; all begin with ManifestKeyPrefix.
/// </summary>
internal static class PFMX
{
    internal const string Comment       = "pfmx_comment";
    /// <summary>
    /// Same string as SupportedOSesVocabulary.SupportedOSes; both name one key.
    /// </summary>
    internal const string SupportedOSes = "pfmx_supported_oses";

    internal static class SupportedOSesVocabulary
    {
        internal const string SupportedOSes           = "pfmx_supported_oses";
        /// <summary>
        /// "n/a" makes deserialization drop the entry entirely; "all" is written for a root entry
        /// with no version.
        /// </summary>
        internal const string Introduced              = "pfmx_introduced";            // (string) "15.0" or "Ventura 13" or "all" or "n/a"
        internal const string Deprecated              = "pfmx_deprecated";            // (string) "15.0" or "Ventura 13"
        internal const string Removed                 = "pfmx_removed";               // (string) "15.0" or "Ventura 13"
        internal const string AccessRights            = "pfmx_access_rights";         // (dict) e.g.: ResourcesType, HealthKitRequiresAuthorization
        internal const string DeviceChannel           = "pfmx_device_channel";        // (bool)
        internal const string UserChannel             = "pfmx_user_channel";          // (bool)
        internal const string Supervised              = "pfmx_supervised";            // (bool)
        internal const string RequiresDEP             = "pfmx_requires_dep";          // (bool)
        internal const string UserApprovedMDM         = "pfmx_user_approved_mdm";     // (bool)
        internal const string AllowManualInstall      = "pfmx_allow_manual_install";  // (bool)
        internal const string SharedIPad              = "pfmx_shared_ipad";           // (dict)
        internal const string UserEnrollment          = "pfmx_user_enrollment";       // (dict)
        internal const string AlwaysSkippable         = "pfmx_always_skippable";      // (bool)
        internal const string Multiple                = "pfmx_multiple";              // (bool)
        
        internal static class SharedIPadVocabulary
        {
            /// <summary>
            /// The nested vocabularies reuse names such as pfmx_device_channel and pfmx_mode; they
            /// are read only inside their own nested dictionary.
            /// </summary>
            internal const string Mode           = "pfmx_mode";           // (string) "Required" or "Forbidden"
            internal const string DeviceChannel  = "pfmx_device_channel";  // (bool)
            internal const string UserChannel    = "pfmx_user_channel";    // (bool)
            internal const string AllowedScopes  = "pfmx_allowed_scopes";  // (array)
        }
        
        internal static class UserEnrollmentVocabulary
        {
            /// <summary>
            /// Values actually read and written are the lowercase strings in
            /// PFMUserEnrollmentSerialization's mode map.
            /// </summary>
            internal const string Mode     = "pfmx_mode";      // (string) "Forbidden" or "Allowed" or "Required"
            internal const string Behavior = "pfmx_behavior";  // (string) "WaitForUser" or "Fail"
        }
    }
    
    // These keys are only applied at the root of the Manifest.
    internal static ImmutableArray<string> ManifestLevelKeys => [
        SupportedOSes,
        Comment,
    ];
    
    // These keys are applicable to any Subkey.
    internal static ImmutableArray<string> SubkeyLevelKeys => [
        SupportedOSes,
        Comment,
    ];

    internal const string ManifestKeyPrefix = "pfmx_";
}
