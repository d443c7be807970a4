using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using NORSANEX.Manifests.Extensions;
using NORSANEX.Manifests.Serialization;

namespace NORSANEX.Manifests {
    using PFMVocabulary = Serialization.Vocabularies.PFM;
    using ProfileCreatorPFMVocabulary = Serialization.Vocabularies.ProfileCreatorPFM;

    internal partial class PFMConditionalSerialization {
        /// <summary>
        /// Serializes collections of Conditionals.
        /// </summary>
        /// <param name="sources">The conditionals to serialize.</param>
        /// <param name="extensions">The extensions to the PFM specification that will be included in the serialization.</param>
        /// <returns>A list of requirement Conditionals, and a second list of exclusion Conditionals</returns>
        internal static (List<object>? requirementConditions, List<object>? exclusionConditions) SerializeConditionals(IEnumerable<Conditional>? sources, PFMExtensions extensions) {
            // If no conditionals exist, serialization is `nil`.
            if (sources == null) {
                return (null, null);
            }

            // Both lists stay null until a serialized Conditional of that kind appears, so a
            // source with no serializable conditionals yields (null, null) instead of empty lists.
            List<object>? requirementConditions = null;
            List<object>? exclusionConditions = null;
            foreach (var conditional in sources) {
                var serialized = SerializeConditional(conditional, extensions);
                // This serialization may be `nil` if there are no serializable target conditions,
                // in which case we skip this Conditional.
                if (serialized != null) {
                    // Kinds other than Requirement and Exclusion are dropped without error; only
                    // these two have a slot in the returned pair.
                    switch (conditional.Kind) {
                    case Conditional.Kinds.Requirement:
                        if (requirementConditions == null) {
                            requirementConditions = new List<object>();
                        }
                        requirementConditions.Add(serialized);
                        break;
                    case Conditional.Kinds.Exclusion:
                        if (exclusionConditions == null) {
                            exclusionConditions = new List<object>();
                        }
                        exclusionConditions.Add(serialized);
                        break;
                    default:
                        break;
                    }
                }
            }

            return (requirementConditions, exclusionConditions);
        }

        /// <summary>
        /// Serializes a single Conditional.
        /// </summary>
        /// <param name="source">The conditional to serialize.</param>
        /// <param name="extensions">The extensions to the PFM specification that will be included in the serialization.</param>
        /// <returns>A serialized Dictionary expressing all serializable aspects of the Conditional.</returns>
        private static Dictionary<string, object>? SerializeConditional(Conditional source, PFMExtensions extensions) {
            // Keys are written only when their source value is set, so an unset RequireStatus or
            // ExclusionDisables leaves no key at all.
            Dictionary<string, object> serialization = new();

            if (source.RequireStatus != null) {
                switch (source.RequireStatus) {
                case Conditional.RequireStatuses.Always:
                    serialization["pfm_require"] = "always";
                    break;
                case Conditional.RequireStatuses.Push:
                    serialization["pfm_require"] = "push";
                    break;
                }
            }

            // The cydaTra key is emitted only when that extension is requested, even if
            // ExclusionDisables has a value.
            if (extensions.HasFlag(PFMExtensions.cydaTra)) {
                if (source.ExclusionDisables.HasValue) {
                    serialization["pfm_cydatra_exclusion_disables"] = source.ExclusionDisables.Value;
                }
            }

            List<object> targetConditionsSerialization = new();

            foreach (var targetCondition in source.TargetConditions) {
                var targetConditionSerialization = SerializeTargetCondition(targetCondition);
                if (targetConditionSerialization != null) {
                    targetConditionsSerialization.Add(targetConditionSerialization);
                }
            }

            // Unparseable target conditions are kept verbatim so that round-tripping preserves
            // dictionaries this code could not model.
            if (source.UnparseableTargetConditions.HasValue) {
                foreach (var dictionary in source.UnparseableTargetConditions.Value) {
                    // Ignore PC PFM extension keys unless those extensions are being evaluated
                    if (!dictionary.Keys.Any(unparseableTargetConditionKey => {
                        // A dictionary is dropped if any one of its keys is unsupported: standard
                        // PFM keys always pass, ProfileCreator keys need that extension, and any
                        // other key needs the Unknown extension.
                        if (PFMVocabulary.ConditionalVocabulary.Keys.Contains(unparseableTargetConditionKey)) {
                            return false;
                        } else if (ProfileCreatorPFMVocabulary.ConditionalVocabulary.Keys.Contains(unparseableTargetConditionKey)) {
                            return !extensions.HasFlag(PFMExtensions.ProfileCreator);
                        } else {
                            return !extensions.HasFlag(PFMExtensions.Unknown);
                        }
                    })) {
                        targetConditionsSerialization.Add(dictionary);
                    }
                }
            }

            // A Conditional with no remaining target conditions has no meaning, so it serializes
            // to null and the caller skips it.
            if (targetConditionsSerialization.Count == 0) {
                return null;
            }

            serialization["pfm_target_conditions"] = targetConditionsSerialization;

            return serialization;
        }

        /// <summary>
        /// Serializes a Target Condition.
        /// </summary>
        /// <param name="sourceTargetCondition">The target condition to serialize.</param>
        /// <returns>A serialized Dictionary expressing the target condition.</returns>
        private static Dictionary<string, object>? SerializeTargetCondition(TargetCondition sourceTargetCondition) {
            Dictionary<string, object> serialization = new();

            // Each key is written only when its value is non-null, so the output lists exactly the
            // constraints that were set.
            if (sourceTargetCondition.TargetPath != null) {
                serialization["pfm_target"] = sourceTargetCondition.TargetPath;
            }

            if (sourceTargetCondition.ContainsAny != null) {
                serialization["pfm_contains_any"] = sourceTargetCondition.ContainsAny;
            }
            if (sourceTargetCondition.NotContainsAny != null) {
                serialization["pfm_n_contains_any"] = sourceTargetCondition.NotContainsAny;
            }
            if (sourceTargetCondition.RangeList != null) {
                serialization["pfm_range_list"] = sourceTargetCondition.RangeList;
            }
            if (sourceTargetCondition.NotRangeList != null) {
                serialization["pfm_n_range_list"] = sourceTargetCondition.NotRangeList;
            }
            if (sourceTargetCondition.Present.HasValue) {
                serialization["pfm_present"] = sourceTargetCondition.Present.Value;
            }

            // This is normally where a PFM validation would check that the target path has been used, as a target path alone doesn't mean anything.

            // However it is possible for a "present" constraint to validate the presence of an entire resource, e.g. the Wi-Fi hotspot
            // has a SupportURLs setting. So we cannot drop the target condition entirely if there is no actual comparison ("..._any" constraint) being made.

            if (serialization.Count() == 0) {
                return null;    // Don't serialize; all elements are nil.
            }

            // Return the serialized target condition.
            return serialization;
        }

        /// <summary>
        /// Deserializes a Conditional from a Dictionary.
        /// </summary>
        /// <param name="conditionDictionary">The serialization of the Conditional.</param>
        /// <param name="exclusion">`true` if this is an exclusion Conditional, `false` if it's a requirement Conditional. Cannot be nil.</param>
        /// <returns>The deserialized Conditional, or `null` if the Conditional was malformed.</returns>
        internal static Conditional? DeserializeConditional(Dictionary<string, object> conditionDictionary, bool exclusion = false) {
            // All Conditionals must have a top-level "Target Conditions" key.
            if (conditionDictionary.Get("pfm_target_conditions") is not List<object> targetConditionsKeyValue || targetConditionsKeyValue.Count == 0) {
                return null;
            }

            ImmutableArray<TargetCondition>.Builder targetConditionsStorage = ImmutableArray.CreateBuilder<TargetCondition>();
            ImmutableArray<ImmutableDictionary<string, object>>.Builder? unparseableTargetConditionsStorage = null;
            foreach (var conditionObject in targetConditionsKeyValue) {
                // List items that are not dictionaries are skipped without recording them
                // anywhere.
                if (conditionObject is Dictionary<string, object> targetConditionDictionary) {
                    // Unparseable target conditions will be `null`.
                    if (DeserializeTargetCondition(targetConditionDictionary) is TargetCondition condition) {
                        targetConditionsStorage.Add(condition);
                    } else {
                        if (unparseableTargetConditionsStorage == null) {
                            unparseableTargetConditionsStorage = ImmutableArray.CreateBuilder<ImmutableDictionary<string, object>>();
                        }
                        unparseableTargetConditionsStorage.Add(targetConditionDictionary.ToImmutableDictionary());
                    }
                }
            }

            Conditional.Kinds kind;
            Conditional.RequireStatuses? requireStatus = null;
            bool? exclusionDisables = null;

            // The kind comes from the caller's flag, not from the dictionary, so exclusion and
            // requirement data must be read from their own separate lists.
            if (exclusion) {
                kind = Conditional.Kinds.Exclusion;

                // Only exclusion files can have the "exlcusion disables" key.
                exclusionDisables = conditionDictionary.Get("pfm_cydatra_exclusion_disables") as bool?;
            } else {
                kind = Conditional.Kinds.Requirement;

                // The comparison is case-insensitive, so "Push" and "PUSH" both give Push; any
                // other value, or a missing key, gives Always.
                if (conditionDictionary.Get("pfm_require") is string requireStatusString && requireStatusString.ToLower() == "push") {
                    requireStatus = Conditional.RequireStatuses.Push;
                } else {
                    // "Always" is the default.
                    requireStatus = Conditional.RequireStatuses.Always;
                }
            }

            return new Conditional(kind,
                requireStatus,
                exclusionDisables,
                targetConditionsStorage.ToImmutable(),
                unparseableTargetConditionsStorage?.ToImmutable());
        }
    }

}
