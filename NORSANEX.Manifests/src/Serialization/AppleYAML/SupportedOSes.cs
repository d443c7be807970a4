/*
 * Holds the per-system support records of a manifest entry, one optional SupportedOS per system,
 * and merges them into a model over an optional parent. ToModel gathers the present entries and
 * resolves each against the parent's record for the same system. It then copies back the parent
 * systems the entry did not mention. Where nothing changed, the result keeps the parent's
 * instances.
 */
using System.Collections.Generic;
using YamlDotNet.Serialization;

namespace NORSANEX.Manifests.Serialization.AppleYAML
{
    [YamlSerializable]
    public class SupportedOSes : System.IEquatable<SupportedOSes>
    {
        [YamlMember(Alias = "iOS")]
        public SupportedOS? iOS { get; set; }

        [YamlMember(Alias = "macOS")]
        public SupportedOS? macOS { get; set; }

        [YamlMember(Alias = "tvOS")]
        public SupportedOS? tvOS { get; set; }

        [YamlMember(Alias = "visionOS")]
        public SupportedOS? visionOS { get; set; }

        [YamlMember(Alias = "watchOS")]
        public SupportedOS? watchOS { get; set; }

        public bool Equals(SupportedOSes? other)
        {
            if (other is null) return false;

            if (this == other) {
                return true;
            }

            // The default comparer takes null properties on both sides as equal, and otherwise
            // calls SupportedOS.Equals.
            return EqualityComparer<SupportedOS>.Default.Equals(iOS, other.iOS) &&
                        EqualityComparer<SupportedOS>.Default.Equals(macOS, other.macOS) &&
                        EqualityComparer<SupportedOS>.Default.Equals(tvOS, other.tvOS) &&
                        EqualityComparer<SupportedOS>.Default.Equals(visionOS, other.visionOS) &&
                        EqualityComparer<SupportedOS>.Default.Equals(watchOS, other.watchOS);
        }

        public Manifests.SupportedOSes? ToModel(Manifests.SupportedOSes? parent = null)
        {
            var models = new Dictionary<Manifests.SupportedOSes.Models, Manifests.SupportedOS>();

            var previousModels = parent is not null ? new HashSet<Manifests.SupportedOSes.Models>(parent.AllModels) : null;

            var currentModels = new Dictionary<Manifests.SupportedOSes.Models, SupportedOS>();

            var @iOS = this.iOS;
            if (@iOS is not null)
                currentModels[Manifests.SupportedOSes.Models.iOS] = @iOS;

            var @macOS = this.macOS;
            if (@macOS is not null)
                currentModels[Manifests.SupportedOSes.Models.macOS] = @macOS;

            var @tvOS = this.tvOS;
            if (@tvOS is not null)
                currentModels[Manifests.SupportedOSes.Models.tvOS] = @tvOS;

            var @visionOS = this.visionOS;
            if (@visionOS is not null)
                currentModels[Manifests.SupportedOSes.Models.visionOS] = @visionOS;

            var @watchOS = this.watchOS;
            if (@watchOS is not null)
                currentModels[Manifests.SupportedOSes.Models.watchOS] = @watchOS;

            // With no system entries present the result is null, whether or not a parent was
            // given.
            if (currentModels.Count == 0) return null;

            foreach (var modelInstance in currentModels) {
                // With a parent, a system the parent has no record for is skipped. The entry can
                // change or remove the parent's systems but cannot add new ones.
                if (parent is not null && parent[modelInstance.Key] is null) {
                    continue;
                }

                // The key leaves the leftover set before the n/a test, so an n/a entry drops that
                // system: it is neither resolved here nor copied back from the parent below.
                previousModels?.Remove(modelInstance.Key);

                if (modelInstance.Value.Introduced == "n/a") {
                    continue;
                }

                var parentModel = parent?[modelInstance.Key];
                var resolvedModel = modelInstance.Value.ToModel(parentModel);

                // When the merged record equals the parent's, the parent's own instance is kept
                // instead.
                if (resolvedModel is not null && !resolvedModel.Equals(parentModel)) {
                    models[modelInstance.Key] = resolvedModel;
                    continue;
                } else if (parentModel is not null) {
                    models[modelInstance.Key] = parentModel;
                }
            }

            // Parent systems the entry never mentioned are carried over unchanged. For example,
            // take a parent holding iOS and macOS and an entry listing iOS with a new deprecated
            // value. The result has the merged iOS record and the parent's macOS record, and a
            // tvOS entry would have been skipped above.
            if (parent is not null)
            {
                if (previousModels is not null && previousModels.Count > 0)
                {
                    foreach (var key in previousModels)
                    {
                        var parentValue = parent[key];
                        if (parentValue is not null)
                        {
                            models[key] = parentValue;
                        }
                    }
                }
            }

            var newSupportedOSes = new Manifests.SupportedOSes(models);
            // When the merged set equals the parent, the parent object itself is returned, not a
            // new copy.
            if (newSupportedOSes.Equals(parent))
            {
                return parent;
            }

            return newSupportedOSes;
        }
    }
}
