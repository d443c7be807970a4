/*
 * Collects the pfm_-prefixed key names of a manifest vocabulary as string constants and groups
 * them into lists. One list holds the keys recognised at manifest level and one those recognised
 * at subkey level; many names appear in both. Two nested classes group the keys used in conditions
 * and in substitutions. The lists are immutable, so callers can share them without copying.
 */
using System.Collections.Immutable;

namespace NORSANEX.Manifests.Serialization.Vocabularies {
    /// <summary>
    /// Constants are internal, so only code in this assembly sees these spellings.
    /// </summary>
    internal static class ProfileCreatorPFM {

        /// <summary>
        /// Each value is the literal key string expected in documents; renaming a constant is safe,
        /// but changing its value changes what is matched.
        /// </summary>
        internal const string AllowedFileTypes = "pfm_allowed_file_types";
        internal const string AppDeprecated = "pfm_app_deprecated";
	    internal const string AppMax = "pfm_app_max";
	    internal const string AppMin = "pfm_app_min";
        internal const string AppURL = "pfm_app_url";
        internal const string DateAllowPast = "pfm_date_allow_past";
        internal const string DateStyle = "pfm_date_style";
        internal const string DefaultCopy = "pfm_default_copy";
        internal const string DescriptionExtended = "pfm_description_extended";
        internal const string DescriptionReference = "pfm_description_reference";
        internal const string DocumentationURL = "pfm_documentation_url";
        internal const string Enabled = "pfm_enabled";
        internal const string Excluded = "pfm_excluded";
        internal const string Hidden = "pfm_hidden";
        internal const string Icon = "pfm_icon";
        internal const string Interaction = "pfm_interaction";
        internal const string IOSDeprecated = "pfm_ios_deprecated";
        internal const string IOSMax = "pfm_ios_max";
        internal const string IOSMin = "pfm_ios_min";
        internal const string LastModified = "pfm_last_modified";
        internal const string MacOSDeprecated = "pfm_macos_deprecated";
        internal const string MacOSMax = "pfm_macos_max";
        internal const string MacOSMin = "pfm_macos_min";
        internal const string Note = "pfm_note";
        internal const string NPlatforms = "pfm_n_platforms";
        internal const string Platforms = "pfm_platforms";
        internal const string RangeListAllowCustomValue = "pfm_range_list_allow_custom_value";
        internal const string RangeListTitles = "pfm_range_list_titles";
        internal const string Required = "pfm_required";
        internal const string Segments = "pfm_segments";
        internal const string Sensitive = "pfm_sensitive";
        internal const string Subdomain = "pfm_subdomain";
        internal const string SubstitutionVariables = "pfm_substitution_variables";
        internal const string Supervised = "pfm_supervised";
        internal const string TvOSDeprecated = "pfm_tvos_deprecated";
        internal const string TvOSMax = "pfm_tvos_max";
        internal const string TvOSMin = "pfm_tvos_min";
        internal const string TypeInput = "pfm_type_input";
        internal const string Unique = "pfm_unique";
        internal const string UserApproved = "pfm_user_approved";
        internal const string ValueCopy = "pfm_value_copy";
        internal const string ValueDecimalPlaces = "pfm_value_decimal_places";
        internal const string ValueImportProcessor = "pfm_value_import_processor";
        internal const string ValueInfoProcessor = "pfm_value_info_processor";
        internal const string ValueInverted = "pfm_value_inverted";
        internal const string ValuePlaceholder = "pfm_value_placeholder";
        internal const string ValueProcessor = "pfm_value_processor";
        internal const string ValueUnique = "pfm_value_unique";
        internal const string ValueUnit = "pfm_value_unit";
        internal const string View = "pfm_view";

        /// <summary>
        /// Twenty-five keys allowed on the manifest root. AppURL, Icon, Interaction, LastModified,
        /// Subdomain and Unique appear here but not in the subkey list.
        /// </summary>
        internal static ImmutableArray<string> ManifestLevelKeys { get; } = [
            AppDeprecated,
            AppMax,
            AppMin,
            AppURL,
            DescriptionReference,
            DocumentationURL,
            Icon,
            Interaction,
            IOSDeprecated,
            IOSMax,
            IOSMin,
            LastModified,
            MacOSDeprecated,
            MacOSMax,
            MacOSMin,
            Note,
            Platforms,
            Subdomain,
            SubstitutionVariables,
            Supervised,
            TvOSDeprecated,
            TvOSMax,
            TvOSMin,
            Unique,
            UserApproved,
        ];

        /// <summary>
        /// Keys allowed on individual subkeys. Value, date, range-list and view settings appear
        /// only here, and Unique is absent while ValueUnique is present.
        /// </summary>
        internal static ImmutableArray<string> SubkeyLevelKeys { get; } = [

            AllowedFileTypes,
            AppDeprecated,
            AppMax,
            AppMin,
            DateAllowPast,
            DateStyle,
            DefaultCopy,
            DescriptionExtended,
            DescriptionReference,
            DocumentationURL,
            Enabled,
            Excluded,
            Hidden,
            IOSDeprecated,
            IOSMax,
            IOSMin,
            MacOSDeprecated,
            MacOSMax,
            MacOSMin,
            Note,
            NPlatforms,
            Platforms,
            RangeListAllowCustomValue,
            RangeListTitles,
            Required,
            Segments,
            Sensitive,
            SubstitutionVariables,
            Supervised,
            TvOSDeprecated,
            TvOSMax,
            TvOSMin,
            TypeInput,
            UserApproved,
            ValueCopy,
            ValueDecimalPlaces,
            ValueImportProcessor,
            ValueInfoProcessor,
            ValueInverted,
            ValuePlaceholder,
            ValueProcessor,
            ValueUnique,
            ValueUnit,
            View
        ];

        // MARK: - Subspecifications

        internal static class ConditionalVocabulary {

            /// <summary>
            /// NPlatforms and Platforms share their string values with the outer constants of the
            /// same names, so those keys belong to both groups.
            /// </summary>
            internal const string Domain = "pfm_domain";
            internal const string Distribution = "pfm_distribution";
            internal const string NPlatforms = "pfm_n_platforms";
            internal const string Platforms = "pfm_platforms";
            internal const string ValueEmpty = "pfm_value_empty";

            /// <summary>
            /// Lists all five condition keys, in declaration order.
            /// </summary>
            internal static ImmutableArray<string> Keys { get; } = [Domain, Distribution, NPlatforms, Platforms, ValueEmpty];
        }

        /// <summary>
        /// Unlike the other groups, this one has no list of its keys.
        /// </summary>
        internal static class SubstitutionVocabulary {

            /// <summary>
            /// pfm_description is defined only here, not in the outer class.
            /// </summary>
            internal const string Description = "pfm_description";
            /// <summary>
            /// Same string as the outer ValuePlaceholder constant.
            /// </summary>
            internal const string ValuePlaceholder = "pfm_value_placeholder";
            internal const string SubstitutionSource = "pfm_substitution_source";
        }
    }
}
