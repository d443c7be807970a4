/*
 * Maps each platform model to its SupportedOS record in an immutable dictionary and answers
 * questions across them. Supervision status is derived lazily: whichever of SupervisionRequirement
 * or ModelsRequiringSupervision is read first computes both and caches them, which stays valid
 * because the storage never changes after construction. Merging combines two instances model by
 * model, and the version queries forward to the model's record, falling back to false when the
 * model is absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace NORSANEX.Manifests {
    public class SupportedOSes : IEquatable<SupportedOSes> {
        public enum Models {
            iOS = 0,
            macOS = 1,
            tvOS = 2,
            visionOS = 3,
            watchOS = 4,
        }

        public enum SupervisionRequirements {
            none = 0,
            @required = 1,
            requiredOnSomeOSes = 2,
        }

        /// <summary>
        /// Set once in the constructor from a copy of the caller's dictionary, so later changes to
        /// that dictionary do not reach this instance.
        /// </summary>
        private readonly ImmutableDictionary<Models, SupportedOS> SupportedOSesStorage;

        /// <summary>
        /// Lazy caches filled together by GetSupervisionRequirementAndModels; both stay null until
        /// the first supervision query.
        /// </summary>
        private SupervisionRequirements? supervisionRequirement;
        private HashSet<Models>? modelsRequiringSupervision;

        /// <summary>
        /// Returns a new set on each call, so callers may change it without touching the storage.
        /// </summary>
        public HashSet<Models> AllModels {
            get {
                return new HashSet<Models>(SupportedOSesStorage.Keys);
            }
        }

        public Dictionary<Models, SupportedOS> AllSupportedOSes {
            get {
                return new Dictionary<Models, SupportedOS>(SupportedOSesStorage);
            }
        }

        /// <summary>
        /// Reading this also fills the models cache, so a later ModelsRequiringSupervision read
        /// does not recompute.
        /// </summary>
        public SupervisionRequirements SupervisionRequirement {
            get {
                if (this.supervisionRequirement is SupervisionRequirements cached) {
                    return cached;
                }

                var (supervisionRequirement, modelsRequiringSupervision) = GetSupervisionRequirementAndModels();
                this.supervisionRequirement = supervisionRequirement;
                this.modelsRequiringSupervision = modelsRequiringSupervision;

                return supervisionRequirement;
            }
        }

        public HashSet<Models> ModelsRequiringSupervision {
            get {
                if (this.modelsRequiringSupervision is HashSet<Models> cached) {
                    return cached;
                }

                var (supervisionRequirement, modelsRequiringSupervision) = GetSupervisionRequirementAndModels();
                this.supervisionRequirement = supervisionRequirement;
                this.modelsRequiringSupervision = modelsRequiringSupervision;

                return modelsRequiringSupervision;
            }
        }

        /// <summary>
        /// Two instances match when they hold the same model keys and each pair of records is equal
        /// under SupportedOS.Equals; the count check rules out the other side having extra keys
        /// that the per-key loop would miss.
        /// </summary>
        public bool Equals(SupportedOSes? other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }
            if (other is null) {
                return false;
            }
            if (ReferenceEquals(SupportedOSesStorage, other.SupportedOSesStorage)) {
                return true;
            }
            if (SupportedOSesStorage.Count != other.SupportedOSesStorage.Count) {
                return false;
            }

            foreach (var entry in SupportedOSesStorage) {
                if (!other.SupportedOSesStorage.TryGetValue(entry.Key, out var otherValue)) {
                    return false;
                }
                if (!entry.Value.Equals(otherValue)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for a model with no entry rather than throwing.
        /// </summary>
        public SupportedOS? this[Models model] {
            get {
                if (SupportedOSesStorage.TryGetValue(model, out var supportedOS)) {
                    return supportedOS;
                }
                return null;
            }
        }

        internal SupportedOSes(Dictionary<Models, SupportedOS> supportedOSesStorage) {
            SupportedOSesStorage = supportedOSesStorage.ToImmutableDictionary();
        }

        /// <summary>
        /// Only Supervised == true marks a model, while false and null both count as not requiring
        /// supervision. For example, iOS true and macOS null give requiredOnSomeOSes with the set
        /// {iOS}, and an empty storage gives none with an empty set.
        /// </summary>
        private (SupervisionRequirements, HashSet<Models>) GetSupervisionRequirementAndModels() {
            var modelsRequiringSupervision = new HashSet<Models>();
            var modelsNotRequiringSupervision = 0;

            foreach (var entry in SupportedOSesStorage) {
                if (entry.Value.Supervised == true) {
                    modelsRequiringSupervision.Add(entry.Key);
                } else {
                    modelsNotRequiringSupervision += 1;
                }
            }

            SupervisionRequirements supervisionRequirement;
            if (modelsRequiringSupervision.Count() == 0) {
                supervisionRequirement = SupervisionRequirements.none;
            } else if (modelsNotRequiringSupervision == 0) {
                supervisionRequirement = SupervisionRequirements.@required;
            } else {
                supervisionRequirement = SupervisionRequirements.requiredOnSomeOSes;
            }

            return (supervisionRequirement, modelsRequiringSupervision);
        }

        /// <summary>
        /// Starts from a copy of this storage. For a model in both, this record's Merging is called
        /// with the added one, so the added non-null fields win; models present on only one side
        /// pass through unchanged.
        /// </summary>
        public SupportedOSes Merging(SupportedOSes addedSupportedOSes) {
            var dictionary = new Dictionary<Models, SupportedOS>(SupportedOSesStorage);

            foreach (var entry in addedSupportedOSes.SupportedOSesStorage) {
                if (SupportedOSesStorage.TryGetValue(entry.Key, out var existingValue)) {
                    dictionary[entry.Key] = existingValue.Merging(entry.Value);
                } else {
                    dictionary[entry.Key] = entry.Value;
                }
            }

            return new SupportedOSes(dictionary);
        }

        public bool Supports(Models model) {
            return SupportedOSesStorage.Keys.Contains(model);
        }

        /// <summary>
        /// False when the model has no entry; otherwise the model record's IntroducedAfterVersion
        /// decides, and DeprecatedOn and RemovedFrom below follow the same pattern.
        /// </summary>
        public bool IntroducedOn(Models model, string afterVersion) {
            return this[model]?.IntroducedAfterVersion(afterVersion) ?? false;
        }

        public bool DeprecatedOn(Models model, string onOrBeforeVersion) {
            return this[model]?.DeprecatedOnOrBeforeVersion(onOrBeforeVersion) ?? false;
        }

        public bool RemovedFrom(Models model, string onOrBeforeVersion) {
            return this[model]?.RemovedOnOrBeforeVersion(onOrBeforeVersion) ?? false;
        }

    }
}
