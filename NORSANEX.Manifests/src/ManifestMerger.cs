// <summary>
// Class containing the logic to do manifest merges.
// </summary>

using System;
using System.Collections.Generic;
using System.Linq;

namespace NORSANEX.Manifests
{
    /// <summary>
    /// Provides methods to merge manifests.
    /// </summary>
    public class ManifestMerger
    {
        // Prevents a default instance of the ManifestMerger class from being created.
        private ManifestMerger()
        {
        }

        /// <summary>
        /// Defines how the merge will be done.
        /// </summary>
        [Flags]
        public enum MergeOptions
        {
            /// <summary>
            /// Merges platforms and subkeys.
            /// </summary>
            None = 0x0,

            /// <summary>
            /// Merges ignoring new subkeys in manifests.
            /// </summary>
            SkipNewSubkeys = 0x1,  // If there are pre-existing subkeys, it will merge their descriptions and platforms, but new subkeys are not added

            /// <summary>
            /// Merges descriptions from merged manifest.
            /// </summary>
            MergingReferenceDescriptions = 0x2,

            /// <summary>
            /// Merges supports from support dependencies.
            /// </summary>
            MergingSupport = 0x4  // Merge the following manifests into the first one as support manifests
        }

        /// <summary>
        /// Merge a list of manifests into one and ignore/drop errors.
        /// </summary>
        /// <param name="uris">The URIs to the manifests to merge.</param>
        /// <param name="options">Defines how the merge will be done.</param>
        /// <returns>The final merged manifest.</returns>
        public static Dictionary<string, object> MergeManifests(List<Uri> uris, MergeOptions options = MergeOptions.None)
        {
            // Convert URIs to manifests
            List<Dictionary<string, object>> manifestsToMerge = Utilities.LoadManifests(uris);

            // If errors occurred while loading manifests (missing or invalid manifests), abort
            if (manifestsToMerge.Count() == 0)
            {
                return null;
            }

            // Actually merge
            return MergeManifests(manifestsToMerge, options);
        }

        /// <summary>
        /// Merge a list of manifests into one and ignore/drop errors.
        /// </summary>
        /// <param name="manifestsToMerge">The list of manifests to merge.</param>
        /// <param name="options">Defines how the merge will be done.</param>
        /// <returns>The final merged manifest.</returns>
        public static Dictionary<string, object> MergeManifests(List<Dictionary<string, object>> manifestsToMerge, MergeOptions options = MergeOptions.None)
        {
            // Support mode bypasses DomainMerger entirely; the other flags are ignored.
            if (options.HasFlag(MergeOptions.MergingSupport))
            {
                // The first manifest is the main one, the rest are support manifests merged into it
                var mergedManifest = manifestsToMerge.FirstOrDefault();
                if (mergedManifest == null)
                {
                    return new Dictionary<string, object>();
                }

                // GetRange(1, Count - 1) yields nothing for a single manifest, which is returned
                // unchanged.
                foreach (var supportManifest in manifestsToMerge.GetRange(1, manifestsToMerge.Count - 1))
                {
                    // Each step returns a new dictionary, so later support manifests overlay the
                    // result of earlier ones.
                    mergedManifest = SupportMerger.MergeMainPlistAndSupport(mergedManifest, supportManifest);
                }

                return mergedManifest;
            }

            // The two enums share bit values, but they are mapped flag by flag so that
            // MergingSupport never leaks into DomainMerger.
            var domainMergerOptions = DomainMerger.MergeOptions.None;
            if (options.HasFlag(MergeOptions.SkipNewSubkeys))
            {
                domainMergerOptions |= DomainMerger.MergeOptions.SkipNewSubkeys;
            }

            if (options.HasFlag(MergeOptions.MergingReferenceDescriptions))
            {
                domainMergerOptions |= DomainMerger.MergeOptions.MergingReferenceDescriptions;
            }

            return DomainMerger.MergeManifests(manifestsToMerge, domainMergerOptions);
        }
    }
}
