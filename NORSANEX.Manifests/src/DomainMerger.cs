// <summary>
// Utility class for merging manifests.
// </summary>

using System;
using System.Collections.Generic;
using System.Linq;

namespace NORSANEX.Manifests
{
    /// <summary>
    /// Utility class for merging manifests.
    /// </summary>
    public class DomainMerger
    {
        // Prevents a default instance of the DomainMerger class from being created.
        private DomainMerger()
        {
        }

        /// <summary>
        /// Declares what flavor of merge to do.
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
            /// Drops the old description reference.
            /// </summary>
            MergingReferenceDescriptions = 0x2  // When a description is merged, the target's description reference is removed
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
            // Merge the manifests
            Dictionary<string, object> targetManifest = new Dictionary<string, object>();
            HashSet<string> targetPlatforms = null;
            List<object> targetSubkeys = null;
            // The first manifest seeds the target, and later manifests only overwrite its scalar
            // keys and merge into its subkeys, so list order decides which value wins.
            bool first = true;  // The first one is the target, the rest are sources
            foreach (var currentManifest in manifestsToMerge)
            {
                var manifestOptions = options;
                if (first)
                {
                    // Clearing the flag for the first manifest lets its subkeys populate the empty
                    // target; otherwise SkipNewSubkeys would leave the result with no subkeys at
                    // all.
                    manifestOptions &= ~MergeOptions.SkipNewSubkeys;  // The target always keeps all of its own subkeys
                }

                HashSet<string> sourcePlatforms;

                // Get the current source platforms (remove duplicates)
                if (currentManifest.TryGetValue("pfm_platforms", out var platformsObj) && platformsObj is List<object> platformsList)
                {
                    // Duplicates and non-string entries are dropped, so ["ios", "ios", 3] becomes
                    // {"ios"}.
                    sourcePlatforms = new HashSet<string>(platformsList.OfType<string>());

                    // Merge the source platforms into the target platforms
                    if (targetPlatforms == null)
                    {
                        // A copy is taken so that later UnionWith calls never alter this
                        // manifest's own set.
                        targetPlatforms = new HashSet<string>(sourcePlatforms);
                    }
                    else
                    {
                        targetPlatforms.UnionWith(sourcePlatforms);
                    }
                }
                else
                {
                    // A manifest without a platform list passes an empty set down, so its new
                    // subkeys inherit no platforms.
                    sourcePlatforms = new HashSet<string>();
                }

                // Merge the rest of the keys (excluding pfm_platforms)
                foreach (var kvp in currentManifest)
                {
                    // Handle pfm_subkeys separately
                    if (kvp.Key == "pfm_subkeys" && kvp.Value is List<object> sourceSubkeys)
                    {
                        if (targetSubkeys == null)
                        {
                            targetSubkeys = new List<object>();
                        }

                        // Passing false means unnamed top-level subkeys are never matched by index
                        // and are skipped.
                        MergeSourceSubkeysListToTarget(targetSubkeys, sourceSubkeys, sourcePlatforms, false, manifestOptions); // we are in a manifest, which is a dictionary with matching field names, not an array
                    }
                    else if (kvp.Key != "pfm_platforms") // Ignore platforms, because we merged the root ones above
                    {
                        if (kvp.Key == "pfm_last_modified")
                        {
                            if (kvp.Value is DateTime sourceDateTime)
                            {
                                if (targetManifest.TryGetValue("pfm_last_modified", out object targetValue) && targetValue is DateTime targetDateTime)
                                {
                                    // The later of the two dates wins regardless of manifest
                                    // order; Math.Max on ticks drops the DateTimeKind, so the
                                    // result is Unspecified.
                                    targetManifest[kvp.Key] = new DateTime(Math.Max(targetDateTime.Ticks, sourceDateTime.Ticks));
                                }
                                else
                                {
                                    targetManifest[kvp.Key] = kvp.Value;
                                }
                            }
                            else
                            {
                                // A non-DateTime value simply overwrites whatever the target held.
                                targetManifest[kvp.Key] = kvp.Value;
                            }
                        }
                        else
                        {
                            targetManifest[kvp.Key] = kvp.Value;
                        }
                    }
                }

                // Chain manifests
                first = false;
            }

            // Prune platforms on subkeys if they are the same as the parent
            if (targetSubkeys != null)
            {
                // Pruning runs after all manifests are merged, because the parent set is final
                // only then; a subkey with ["ios","macos"] under a root of {"ios","macos"} loses
                // its list.
                PrunePlatformsOnSubkeys(targetSubkeys, targetPlatforms);
                targetManifest["pfm_subkeys"] = targetSubkeys;
            }

            // Add back aggregated platforms (only if any were found)
            if (targetPlatforms != null)
            {
                // The set is turned back into a List<object> so the result uses the same list type
                // that the readers above test for; HashSet order is not guaranteed.
                targetManifest["pfm_platforms"] = targetPlatforms.OfType<object>().ToList();
            }

            return targetManifest;
        }

        private static void MergeSourceSubkeysListToTarget(List<object> targetList, List<object> sourceList, HashSet<string> sourcePlatforms, bool sourceParentIsArrayKey, MergeOptions options)
        {
            // The index advances for every source entry, including skipped non-dictionaries, so
            // positional matching stays aligned with the source list.
            int currentIndex = -1;

            foreach (var sourceSubkey in sourceList)
            {
                currentIndex++;

                // Ignore non-dictionaries (shouldn't happen)
                if (!(sourceSubkey is Dictionary<string, object> sourceSubkeyDictionary))
                {
                    continue;
                }

                // Find a matching subkey in the target
                Dictionary<string, object> subkey = null;
                bool hasName = false;
                if (sourceSubkeyDictionary.TryGetValue("pfm_name", out var currentPfmNameObj))
                {
                    if (currentPfmNameObj is string currentPfmName)
                    {
                        hasName = true;
                        // Only the first target entry with the same name is used if names repeat.
                        subkey = targetList.OfType<Dictionary<string, object>>().FirstOrDefault(targetSubkey =>
                        {
                            if (targetSubkey.TryGetValue("pfm_name", out var targetPfmNameObj))
                            {
                                if (targetPfmNameObj is string targetPfmName)
                                {
                                    return targetPfmName == currentPfmName;
                                }
                            }
                            return false;
                        });
                    }
                }

                if (!hasName) // The source subkey has no name...
                {
                    // Special case for arrays where we know the number of subkeys should be the same.
                    // We can safely try merging into the same index; otherwise the unnamed subkey is skipped
                    if (sourceParentIsArrayKey && sourceList.Count() == targetList.Count() && targetList.Count() > currentIndex)
                    {
                        // A non-dictionary at that index yields null, so the source entry is then
                        // treated as new.
                        subkey = targetList[currentIndex] as Dictionary<string, object>;
                    }
                    else
                    {
                        continue;
                    }
                }

                if (subkey != null)
                {
                    // Merge platforms and description, and recursively merge subkeys
                    MergeSourceSubkeyToTarget(subkey, sourceSubkeyDictionary, sourcePlatforms, options);
                }
                else
                {
                    // Add it if it does not exist
                    if (!options.HasFlag(MergeOptions.SkipNewSubkeys))
                    {
                        // The dictionary is shallow-copied, but nested lists and dictionaries stay
                        // shared with the source manifest.
                        var subkeys = new Dictionary<string, object>(sourceSubkeyDictionary);

                        // Add parent platforms if they are not already set
                        if (!subkeys.ContainsKey("pfm_platforms"))
                        {
                            // Only subkeys without their own platform list take the parent set;
                            // nested levels are filled recursively.
                            AddPlatformsToSubkeysRecursively(new List<object> { subkeys }, sourcePlatforms);
                        }

                        targetList.Add(subkeys);
                    }
                }
            }
        }

        /// <summary>
        /// The source subkey is mutated: its pfm_n_platforms is removed and pfm_platforms may be
        /// rewritten before its keys are copied.
        /// </summary>
        private static void MergeSourceSubkeyToTarget(Dictionary<string, object> targetSubkey, Dictionary<string, object> sourceSubkey, HashSet<string> sourceParentPlatforms, MergeOptions options)
        {
            // Check if the source subkey is an array.
            // This is important in case we need to merge with the target subkey at the same array index if they don't have the same name.
            bool sourceIsArray = false;
            if (sourceSubkey.TryGetValue("pfm_type", out var srcType))
            {
                if (srcType is string stringPfmType)
                {
                    // Only the literal "array" enables index-based matching for unnamed children.
                    sourceIsArray = stringPfmType == "array";
                }
            }

            // Add missing pfm_platforms (inherit from parent) or normalize pfm_platforms to overlapping/intersected platforms
            var currentPlatforms = AddPlatformsToSubkeyOrNormalizeExisting(sourceSubkey, sourceParentPlatforms);

            foreach (var kvp in sourceSubkey)
            {
                switch (kvp.Key)
                {
                    case "pfm_subkeys":
                        // continue here skips to the next key in the foreach, not to the next
                        // case.
                        if (!(kvp.Value is List<object> sourceSubkeys))
                        {
                            continue;
                        }

                        // Use the subkey's own platforms if it has them, otherwise the source parent platforms.
                        HashSet<string> requestedPlatforms = null;
                        // This reads the platform list already normalized by the call above, so it
                        // is the intersected or inherited set.
                        if (sourceSubkey.TryGetValue("pfm_platforms", out var platformsObj))
                        {
                            if (platformsObj is List<object> platformsList)
                            {
                                requestedPlatforms = new HashSet<string>(platformsList.OfType<string>());
                            }
                        }

                        if (requestedPlatforms == null)
                        {
                            requestedPlatforms = sourceParentPlatforms;
                        }

                        // Next, merge source subkeys into target subkeys by checking if we have existing subkeys (add if they don't exist).
                        if (targetSubkey.TryGetValue("pfm_subkeys", out var targetSubkeyValue) && targetSubkeyValue is List<object> targetSubkeys && targetSubkeys.Count() > 0)
                        {
                            MergeSourceSubkeysListToTarget(targetSubkeys, sourceSubkeys, requestedPlatforms, sourceIsArray, options);
                        }
                        else
                        {
                            if (options.HasFlag(MergeOptions.SkipNewSubkeys))
                            {
                                continue;
                            }

                            // Now add the source subkeys back to the target since nothing exists at this level.
                            var subkeys = sourceSubkeys.ToList();
                            // Children inherit this subkey's set, not the parent's.
                            AddPlatformsToSubkeysRecursively(subkeys, requestedPlatforms);

                            targetSubkey[kvp.Key] = subkeys;
                        }

                        break;

                    case "pfm_description":
                        if (options.HasFlag(MergeOptions.MergingReferenceDescriptions))
                        {
                            // Only merge the resulting description to remove the reference (the description dict is merged already for us)
                            if (targetSubkey.ContainsKey("pfm_description_reference"))
                            {
                                // Removal happens only when the source carries a description; a
                                // reference without one is kept.
                                targetSubkey.Remove("pfm_description_reference");
                            }
                        }

                        // Set the description
                        targetSubkey[kvp.Key] = kvp.Value;

                        break;

                    case "pfm_platforms":
                    case "pfm_n_platforms":
                        // Platform keys are merged after the loop, and n_platforms has already
                        // been resolved into pfm_platforms.
                        break; // Do nothing

                    default:
                        // Set the value
                        targetSubkey[kvp.Key] = kvp.Value;
                        break;
                }
            }

            // Merge platforms
            HashSet<string> targetPlatforms;
            if (targetSubkey.TryGetValue("pfm_platforms", out var targetPlatformsObj))
            {
                if (targetPlatformsObj is List<object> platformsList)
                {
                    targetPlatforms = new HashSet<string>(platformsList.OfType<string>());
                }
                else
                {
                    targetPlatforms = new HashSet<string>();
                }
            }
            else
            {
                targetPlatforms = new HashSet<string>();
            }

            // Platforms only grow: the target keeps what it had plus the source's computed set,
            // e.g. {"ios"} ∪ {"macos"}.
            targetPlatforms.UnionWith(currentPlatforms);  // Union with any computed platforms

            // An empty union leaves any existing non-list pfm_platforms value untouched.
            if (targetPlatforms.Count > 0)
            {
                targetSubkey["pfm_platforms"] = targetPlatforms.OfType<object>().ToList();
            }
        }

        /// <summary>
        /// Each level's computed set becomes the parent for its children, so exclusions and
        /// intersections cascade downward.
        /// </summary>
        private static void AddPlatformsToSubkeysRecursively(List<object> subkeys, HashSet<string> currentPlatforms)
        {
            foreach (var subkey in subkeys.OfType<Dictionary<string, object>>())
            {
                HashSet<string> currentSubkeyPlatforms = AddPlatformsToSubkeyOrNormalizeExisting(subkey, currentPlatforms);

                if (subkey.TryGetValue("pfm_subkeys", out var subkeysObj))
                {
                    if (subkeysObj is List<object> nestedSubkeys)
                    {
                        AddPlatformsToSubkeysRecursively(nestedSubkeys, currentSubkeyPlatforms);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the effective platform set; when nothing overrides it, this is the parent
        /// instance itself, so callers must not mutate it.
        /// </summary>
        private static HashSet<string> AddPlatformsToSubkeyOrNormalizeExisting(Dictionary<string, object> subkey, HashSet<string> parentPlatforms)
        {
            HashSet<string> computedPlatforms = null;

            // Remove the n_platforms that just tell us we're excluding anything from the parent (this should be resolved at this point since the parent is set before the recursive call to handle the subkeys level)
            if (subkey.TryGetValue("pfm_n_platforms", out var nPlatformsObj))
            {
                if (nPlatformsObj is List<object> nPlatformsList)
                {
                    computedPlatforms = new HashSet<string>(parentPlatforms);
                    // Parent {"ios","macos","tvos"} minus ["tvos"] gives {"ios","macos"}.
                    computedPlatforms.ExceptWith(new HashSet<string>(nPlatformsList.OfType<string>()));

                    // Remove it, it is resolved into the computed platforms.
                    subkey.Remove("pfm_n_platforms");
                }
            }

            // Intersect platforms if we have positive platform to override the parent (this should be resolved at this point since the parent is set before the recursive call to handle the subkeys level)
            if (subkey.TryGetValue("pfm_platforms", out var platformsObj))
            {
                if (platformsObj is List<object> platforms)
                {
                    // Add local platform scope to the parent platforms (intersect with parent)
                    computedPlatforms = new HashSet<string>(parentPlatforms);
                    computedPlatforms.IntersectWith(new HashSet<string>(platforms.OfType<string>()));
                }
            }

            // Add missing pfm_platforms (inherit from parent)
            if (computedPlatforms == null)
            {
                computedPlatforms = parentPlatforms;
            }

            var computedPlatformsList = computedPlatforms.OfType<object>().ToList();
            // An empty result writes nothing, so an existing pfm_platforms list that intersected
            // to empty keeps its old value.
            if (computedPlatformsList.Count > 0)
            {
                subkey["pfm_platforms"] = computedPlatformsList;
            }

            return computedPlatforms;
        }

        /// <summary>
        /// Removes platforms from subkeys if they match the parent platforms.
        /// </summary>
        /// <param name="subkeys">The subkeys to check and modify.</param>
        /// <param name="parentPlatforms">The parent platforms to compare with.</param>
        private static void PrunePlatformsOnSubkeys(List<object> subkeys, HashSet<string> parentPlatforms)
        {
            foreach (var subkey in subkeys.OfType<Dictionary<string, object>>())
            {
                // Compute local platforms
                HashSet<string> localPlatforms = null;
                if (subkey.TryGetValue("pfm_platforms", out var platformsObj))
                {
                    if (platformsObj is List<object> platformsList)
                    {
                        // Local platform scope shouldn't affect the parent platforms (override parent)
                        localPlatforms = new HashSet<string>(platformsList.OfType<string>());

                        // Remove platforms if the resulting local platforms are the same as the parent platforms
                        if (parentPlatforms != null && parentPlatforms.SetEquals(localPlatforms))
                        {
                            subkey.Remove("pfm_platforms");
                        }
                    }
                }

                // Recursively check nested subkeys
                if (subkey.TryGetValue("pfm_subkeys", out var subkeysObj))
                {
                    if (subkeysObj is List<object> nestedSubkeys)
                    {
                        // Children compare against this subkey's own list even when that list was
                        // just removed for equalling the parent.
                        PrunePlatformsOnSubkeys(nestedSubkeys, localPlatforms ?? parentPlatforms);
                    }
                }
            }
        }
    }
}
