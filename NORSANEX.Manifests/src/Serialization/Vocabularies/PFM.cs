/*
 * Holds the Profile Manifest key names as constants, with lists grouping them by where they may
 * appear: at the manifest root, in any subkey, or inside conditionals. Every top-level constant is
 * in at least one list, and Description, Subkeys, Targets and Title are in both the root and
 * subkey lists.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using NORSANEX.Manifests.Extensions;

namespace NORSANEX.Manifests.Serialization.Vocabularies;

internal static class PFM
{
    /// <summary>
    /// Each value is the literal dictionary key, and all of them start with "pfm_".
    /// </summary>
    internal const string Conditionals        = "pfm_conditionals";
    internal const string Default             = "pfm_default";
    internal const string Description         = "pfm_description";
    internal const string Domain              = "pfm_domain";
    internal const string Exclude             = "pfm_exclude";
    internal const string Format              = "pfm_format";
    internal const string FormatVersion       = "pfm_format_version";
    internal const string MCXVersion          = "pfm_mcx_version";
    internal const string Name                = "pfm_name";
    internal const string RangeList           = "pfm_range_list";
    internal const string RangeMax            = "pfm_range_max";
    internal const string RangeMin            = "pfm_range_min";
    internal const string RepetitionMax       = "pfm_repetition_max";
    internal const string RepetitionMin       = "pfm_repetition_min";
    internal const string Require             = "pfm_require";
    internal const string Subkeys             = "pfm_subkeys";
    /// <summary>
    /// DeserializeFromProfileCreator reads this same "pfm_targets" key by its literal string rather
    /// than through this constant.
    /// </summary>
    internal const string Targets             = "pfm_targets";
    internal const string Title               = "pfm_title";
    internal const string Type                = "pfm_type";
    internal const string UpkInputKeys        = "pfm_upk_input_keys";
    internal const string UpkOutputName       = "pfm_upk_output_name";
    internal const string UpkOutputReplace    = "pfm_upk_output_replace";
    internal const string UpkOutputType       = "pfm_upk_output_type";
    internal const string UpkRemoveDuplicates = "pfm_upk_remove_duplicates";
    internal const string Version             = "pfm_version";

    // "Conditionals"
    // These keys are different from all the others, used for declaring values based on conditions.
    // As such, their behavior is very different.
    internal static class ConditionalVocabulary
    {
        internal const string ContainsAny      = "pfm_contains_any";
        internal const string NContainsAny     = "pfm_n_contains_any";
        internal const string NRangeList       = "pfm_n_range_list";
        internal const string Present          = "pfm_present";
        /// <summary>
        /// This is the same string as PFM.RangeList, so the key alone does not tell a conditional
        /// range list from a subkey one. Only the dictionary it sits in does.
        /// </summary>
        internal const string RangeList        = "pfm_range_list";
        internal const string Target           = "pfm_target";
        internal const string TargetConditions = "pfm_target_conditions";
        
        /// <summary>
        /// Because the property is expression-bodied, every read builds a new array of the seven
        /// conditional keys, unlike cydaTraPFM's lists, which are built once.
        /// </summary>
        internal static ImmutableArray<string> Keys => [
            ContainsAny,
            NContainsAny,
            NRangeList,
            Present,
            RangeList,
            Target,
            TargetConditions,
        ];
    }
    
    // These keys are only applied at the root of the Manifest.
    internal static ImmutableArray<string> ManifestLevelKeys => [
        Description,
        Domain,
        Format,
        FormatVersion,
        MCXVersion,
        Subkeys,
        Targets,
        Title,
        Version,
    ];
    
    // These keys are applicable to any Subkey.
    internal static ImmutableArray<string> SubkeyLevelKeys => [
        Conditionals,
        Default,
        Description,
        Exclude,
        Name,
        RangeList,
        RangeMax,
        RangeMin,
        RepetitionMax,
        RepetitionMin,
        Require,
        Subkeys,
        Targets,
        Title,
        Type,
        UpkInputKeys,
        UpkOutputName,
        UpkOutputReplace,
        UpkOutputType,
        UpkRemoveDuplicates,
    ];
}
