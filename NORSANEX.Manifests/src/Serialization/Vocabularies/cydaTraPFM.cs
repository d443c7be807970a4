/*
 * Holds the cydaTra-prefixed manifest keys as constants, plus two lists sorting them into
 * root-level and subkey-level keys. The lists spell out the key strings rather than naming the
 * constants, so changing a constant's value means changing the list by hand. DocumentationURL and
 * Sensitive are in neither list, and Note is in both.
 */
using System;
using System.Collections.Immutable;

namespace NORSANEX.Manifests.Serialization.Vocabularies;

internal static class cydaTraPFM
{
    /// <summary>
    /// These conditional keys are kept out of the two lists below, as PFM.ConditionalVocabulary
    /// keeps its keys apart.
    /// </summary>
    internal static class ConditionalVocabulary
    {
        internal const string ExclusionDisables = "pfm_cydatra_exclusion_disables";
        internal const string Target = "pfm_cydatra_target";
    }
    
    internal const string AllowedDataSignatures = "pfm_cydatra_allowed_data_signatures";
    internal const string AllowedFileExtensions = "pfm_cydatra_allowed_file_extensions";
    internal const string AppURL = "pfm_cydatra_app_url";
    internal const string Category = "pfm_cydatra_category";
    internal const string ControlType = "pfm_cydatra_control_type";
    internal const string DocumentationURL = "pfm_cydatra_documentation_url";
    internal const string FileBasedPayload = "pfm_cydatra_file_based_payload";
    /// <summary>
    /// The constant is named Ghost, but the stored key is "pfm_cydatra_ghost_key".
    /// </summary>
    internal const string Ghost = "pfm_cydatra_ghost_key";
    internal const string Groups = "pfm_cydatra_groups";
    internal const string GroupsOrder = "pfm_cydatra_groups_order";
    internal const string Icon = "pfm_cydatra_icon";
    internal const string IconIsTemplate = "pfm_cydatra_icon_is_template";
    internal const string IndentationLevel = "pfm_cydatra_indentation_level";
    internal const string Interpreted = "pfm_cydatra_interpreted";
    internal const string LastModification = "pfm_cydatra_last_modification";
    internal const string Note = "pfm_cydatra_note";
    internal const string ParticipatingBundleIDs = "pfm_cydatra_participating_bundle_ids";
    internal const string PayloadFileDataSubkey = "pfm_cydatra_payload_file_data_subkey";
    internal const string PayloadFileNameSubkey = "pfm_cydatra_payload_file_name_subkey";
    internal const string PayloadReference = "pfm_cydatra_payload_reference";
    internal const string PrettyRangeList = "pfm_cydatra_pretty_range_list";
    internal const string Sensitive = "pfm_cydatra_sensitive";
    internal const string SortingIndex = "pfm_cydatra_sorting_index";
    internal const string SortPriority = "pfm_cydatra_sort_priority";
    internal const string Suggestions = "pfm_cydatra_suggestions";
    internal const string TypeAdapter = "pfm_cydatra_type_adapter";
    internal const string UserEditable = "pfm_cydatra_user_editable";
    internal const string UserVisible = "pfm_cydatra_user_visible";
    internal const string ValuePlaceholder = "pfm_cydatra_value_placeholder";
    internal const string ValueType = "pfm_cydatra_value_type";
    internal const string WriteEmpty = "pfm_cydatra_write_empty";

    /// <summary>
    /// Every constant here starts with this prefix. Since the prefix itself starts with "pfm_", a
    /// check on the plain "pfm_" prefix alone also matches these keys.
    /// </summary>
    internal const string ManifestKeyPrefix = "pfm_cydatra_";

    /// <summary>
    /// Built once by the property initializer, and the same fourteen-entry array is returned on
    /// every read.
    /// </summary>
    internal static ImmutableArray<string> ManifestLevelKeys { get; } =
    [
        "pfm_cydatra_app_url",
        "pfm_cydatra_category",
        "pfm_cydatra_file_based_payload",
        "pfm_cydatra_groups",
        "pfm_cydatra_groups_order",
        "pfm_cydatra_icon",
        "pfm_cydatra_icon_is_template",
        "pfm_cydatra_interpreted",
        "pfm_cydatra_last_modification",
        "pfm_cydatra_note",
        "pfm_cydatra_participating_bundle_ids",
        "pfm_cydatra_payload_file_data_subkey",
        "pfm_cydatra_payload_file_name_subkey",
        "pfm_cydatra_sort_priority",
    ];
    
    /// <summary>
    /// Also built once and holds sixteen entries. "pfm_cydatra_note" appears here as well as in the
    /// root list.
    /// </summary>
    internal static ImmutableArray<string> SubkeyLevelKeys { get; } =
    [
        "pfm_cydatra_allowed_data_signatures",
        "pfm_cydatra_allowed_file_extensions",
        "pfm_cydatra_control_type",
        "pfm_cydatra_ghost_key",
        "pfm_cydatra_indentation_level",
        "pfm_cydatra_note",
        "pfm_cydatra_payload_reference",
        "pfm_cydatra_pretty_range_list",
        "pfm_cydatra_sorting_index",
        "pfm_cydatra_suggestions",
        "pfm_cydatra_type_adapter",
        "pfm_cydatra_user_editable",
        "pfm_cydatra_user_visible",
        "pfm_cydatra_value_placeholder",
        "pfm_cydatra_value_type",
        "pfm_cydatra_write_empty",
    ];
}
