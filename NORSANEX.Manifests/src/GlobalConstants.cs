/*
 * Holds shared static data: manifest categories with their string identifiers, platform names, and
 * key vocabularies for the plain and extended manifest formats. It also holds the payload-level
 * key names and a default section order. All fields are public, static and mutable, so a change
 * made anywhere is seen by every user in the process.
 */
namespace NORSANEX.Manifests;

using System.Collections.Generic;

public class GlobalConstants
{
    public GlobalConstants()
    {
    }

    /// String to category mapping for supported configurations.
    public static Dictionary<ManifestCategory, string> ManifestCategoryIdentifiers = new()
    {
        { ManifestCategory.System, "system" },
        { ManifestCategory.Application, "application" },
        { ManifestCategory.User, "user" },
    };

    /// <summary>
    /// ProcessPreSupportMerge looks each value up in ManifestCategoryIdentifiers by indexer, so a
    /// new member needs an entry there or that call throws KeyNotFoundException.
    /// </summary>
    public enum ManifestCategory
    {
        System,
        Application,
        User,
    }

    /// <summary>
    /// Members are spelled like the literals DomainSplitter compares split keys with, but that code
    /// uses the strings, not this enum.
    /// </summary>
    public enum PossibleSupportedPlatforms
    {
        macOS,
        iOS,
        tvOS
    }

    /// <summary>
    /// Keys recognized at payload level; pfm_description, pfm_title, pfm_subkeys and pfm_targets
    /// also appear in the key-level list below.
    /// </summary>
    public static List<string> ApplePFMPayloadVocabulary =
        [
            "pfm_description",
            "pfm_title",
            "pfm_format_version",
            "pfm_version",
            "pfm_domain",
            "pfm_subkeys",
            "pfm_targets"
        ];

    public static List<string> ApplePFMKeyVocabulary =
        [
            "pfm_conditionals",
            "pfm_default",
            "pfm_description",
            "pfm_exclude",
            "pfm_format",
            "pfm_name",
            "pfm_repetition_max",
            "pfm_repetition_min",
            "pfm_require",
            "pfm_range_list",
            "pfm_range_max",
            "pfm_range_min",
            "pfm_subkeys",
            "pfm_targets",
            "pfm_title",
            "pfm_type",
        ];

    /// <summary>
    /// When HidePayloadTopLevelKeys is set, GenericSupport hides direct subkeys whose pfm_name is
    /// in this list; the match is exact and case-sensitive.
    /// </summary>
    public static List<string> TopLevelKeys =
        [
            "PayloadOrganization",
            "PayloadDescription",
            "PayloadDisplayName",
            "PayloadUUID",
            "PayloadIdentifier",
            "PayloadVersion",
            "PayloadType",
        ];

    /// <summary>
    /// Extended payload-level keys; GenericSupport writes pfm_cydatra_icon,
    /// pfm_cydatra_sort_priority and pfm_cydatra_category. Four names, such as pfm_cydatra_note,
    /// appear in both extended lists.
    /// </summary>
    public static List<string> cydaTraExtendedPFMPayloadVocabulary =
        [
            "pfm_cydatra_sort_priority",
            "pfm_cydatra_file_based_payload",
            "pfm_cydatra_payload_file_name_subkey",
            "pfm_cydatra_payload_file_data_subkey",
            "pfm_cydatra_icon",
            "pfm_cydatra_icon_is_template",
            "pfm_cydatra_groups",
            "pfm_cydatra_groups_order",
            "pfm_cydatra_category",
            "pfm_cydatra_last_modification",
            "pfm_cydatra_documentation_url",
            "pfm_cydatra_note",
            "pfmx_supported_oses",
            "pfm_cydatra_payload_reference",
            "pfm_cydatra_interpreted",
            "pfm_cydatra_participating_bundle_ids",
        ];

    /// <summary>
    /// Extended key-level keys; GenericSupport writes pfm_cydatra_user_visible and
    /// pfm_cydatra_value_placeholder on subkeys.
    /// </summary>
    public static List<string> cydaTraExtendedPFMKeyVocabulary =
        [
            "pfm_cydatra_user_visible",
            "pfm_cydatra_user_editable",
            "pfm_cydatra_sorting_index",
            "pfm_cydatra_control_type",
            "pfm_cydatra_ghost_key",
            "pfm_cydatra_pretty_range_list",
            "pfm_cydatra_value_placeholder",
            "pfm_cydatra_indentation_level",
            "pfm_cydatra_allowed_file_extensions",
            "pfm_cydatra_allowed_data_signatures",
            "pfm_cydatra_type_adapter",
            "pfm_cydatra_documentation_url",
            "pfm_cydatra_note",
            "pfm_cydatra_suggestions",
            "pfmx_supported_oses",
            "pfm_cydatra_payload_reference",
            "pfm_cydatra_sensitive",
            "pfm_cydatra_write_empty",
        ];

    /// <summary>
    /// pfm_platforms is the key DomainSplitter splits a manifest on.
    /// </summary>
    public static List<string> ThirdPartyExtendedPFMMarkers =
        [
            "pfm_unique",
            "pfm_platforms",
        ];

    /// <summary>
    /// Stored without a leading dot.
    /// </summary>
    public static string PlistFileExtension = "plist";

    /// <summary>
    /// The general configuration is the one with an empty domain. GenericSupport gives it a fixed
    /// icon name and skips top-level key hiding for it. When SectionSortOrder is passed to
    /// SortOrder, its first entry gives this domain priority 0.
    /// </summary>
    public static string GeneralConfigurationDomainString = "";
    /// <summary>
    /// The file-name and third-party forms both use Configuration, unlike the empty domain string
    /// above.
    /// </summary>
    public static string GeneralConfigurationFileNameDomainString = "Configuration";
    public static string GeneralConfigurationThirdPartyDomainString = "Configuration";

    // Controls the order of configurations in the main interface
    public static List<string> SectionSortOrder = [
        "",
        "com.apple.applicationaccess",
        "com.apple.domains",
        "com.apple.proxy.http.global",
        "com.apple.dnsProxy.managed",
        "com.apple.defaults.managed",
        "com.apple.webcontent-filter",
        "com.apple.security.pem, com.apple.security.pkcs1, com.apple.security.pkcs12",
        "com.apple.security.root",
        "com.apple.security.certificatetransparency",
        "com.apple.mobiledevice.passwordpolicy",
        "com.apple.wifi.managed",
        "com.apple.vpn.managed",
        "com.apple.airplay",
        "com.apple.airplay.security",
        "com.apple.airprint",
        "com.apple.caldav.account",
        "com.apple.subscribedcalendar.account",
        "com.apple.carddav.account",
        "com.apple.eas.account",
        "com.apple.google-oauth",
        "com.apple.ldap.account",
        "com.apple.mail.managed",
        "com.apple.osxserver.account",
        "com.apple.security.scep",
        "com.apple.cellular",
        "com.apple.font",
        "com.apple.notificationsettings",
        "com.apple.conferenceroomdisplay",
        "com.apple.tvremote",
        "com.apple.shareddeviceconfiguration",
        "com.apple.webClip.managed",
        "com.apple.app.lock",
        "com.apple.enrollment",
        "com.apple.mdm",
        "com.apple.profileRemovalPassword",
    ];
}
