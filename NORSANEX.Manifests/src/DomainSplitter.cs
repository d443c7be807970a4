/*
 * Turns a manifest whose pfm_platforms lists several platforms into one manifest per platform,
 * keyed by the platform string. SplitDictionaryByOS copies each entry into every platform's
 * dictionary and sends OS-specific min, max and deprecated keys only to the matching platform. It
 * also recurses into pfm_subkeys, narrowing each subkey's platforms by that subkey's own
 * pfm_platforms or pfm_n_platforms. The public method then gives each result a single-platform
 * pfm_platforms and a pfm_subdomain.
 */
namespace NORSANEX.Manifests;

using System.Collections.Generic;
using System.Linq;
using Claunia.PropertyList;

/// Contains code used to split a domain that supports multiple platforms into distinct domains.
public class DomainSplitter
{
    private DomainSplitter() { }

    public static Dictionary<string, Dictionary<string, object>> SplitManifestByPlatform(System.Uri uri)
    {
        // The file is parsed with Claunia.PropertyList and converted through ToManifestObject; a
        // root that is not a dictionary gives an empty result rather than an error.
        if (PropertyListParser.Parse(uri.LocalPath).ToManifestObject() is not Dictionary<string, object> manifest)
        {
            return [];
        }

        return SplitManifestByPlatform(manifest);
    }

    /// Splits a manifest at a given path into sub-manifests based on the platforms they support.
    public static Dictionary<string, Dictionary<string, object>> SplitManifestByPlatform(Dictionary<string, object> originalManifest)
    {
        Dictionary<string, Dictionary<string, object>> splits = [];

        // A manifest without a pfm_platforms list yields no splits at all, not one unchanged copy.
        if (!originalManifest.TryGetValue("pfm_platforms", out var platformsObj) || platformsObj is not List<object> platformsList)
            return splits;

        //Split the manifest for each of the platform it supports
        splits = SplitDictionaryByOS(originalManifest, platformsList.OfType<string>().ToList());

        // Make sure the new manifests only specify one supported os
        foreach (var (key, value) in splits)
        {
            // pfm_platforms is skipped while splitting, so it is written here; pfm_subdomain
            // overwrites any value the default branch copied from the original.
            value["pfm_platforms"] = new List<object> { key };
            value["pfm_subdomain"] = key;
        }

        return splits;
    }

    /// Splits containers for a subkey over multiple platforms.
    private static Dictionary<string, Dictionary<string, object>> SplitDictionaryByOS(Dictionary<string, object> original, List<string> platforms)
    {
        // One empty dictionary per platform, and a platform listed twice collapses into one key.
        // Values copied below are shared references, so a nested list outside pfm_subkeys is the
        // same object in every split.
        Dictionary<string, Dictionary<string, object>> splits = [];
        platforms.ForEach(platform => splits[platform] = new Dictionary<string, object>());

        foreach (var entry in original)
            switch (entry.Key)
            {
                case "pfm_subkeys":
                    // A pfm_subkeys value that is not a list is dropped, and the splits get no
                    // pfm_subkeys.
                    if (entry.Value is not List<object> subkeysObj)
                        continue;

                    // Perform manifest split on subkeys for all valid platforms
                    Dictionary<string, List<object>> subkeys = [];
                    foreach (var subkey in subkeysObj.OfType<Dictionary<string, object>>())
                    {
                        List<string> platformsToSplitInto;
                        // A subkey's pfm_platforms wins over its pfm_n_platforms. It is not
                        // intersected with the parent's platforms here, but a platform absent from
                        // splits is discarded when the lists are attached below.
                        if (subkey.TryGetValue("pfm_platforms", out var subkeyPlatformObj) && subkeyPlatformObj is List<object> subkeyPlatformList)
                        {
                            platformsToSplitInto = subkeyPlatformList.OfType<string>().ToList();
                        }
                        else if (subkey.TryGetValue("pfm_n_platforms", out var platformsToIgnoreList) && platformsToIgnoreList is List<object> platformsToIgnoreObj)
                        {
                            // Example: parent platforms [macOS, iOS] with pfm_n_platforms [iOS]
                            // leave [macOS] for this subkey.
                            var subkeyExcludedPlatforms = new HashSet<string>(platformsToIgnoreObj.OfType<string>());
                            platformsToSplitInto = new HashSet<string>(platforms)
                                .Except(subkeyExcludedPlatforms)
                                .ToList();
                        }
                        else
                        {
                            platformsToSplitInto = platforms; // Available on all supported platforms
                        }

                        // Split non-pfm_subkey values within the current subkey for the validated platforms
                        foreach (var splitSubkey in SplitDictionaryByOS(subkey, platformsToSplitInto))
                        {
                            if (!subkeys.ContainsKey(splitSubkey.Key))
                                subkeys[splitSubkey.Key] = [];

                            subkeys[splitSubkey.Key].Add(splitSubkey.Value);
                        }
                    }

                    // Add subkeys to the split manifest
                    foreach (var (key, value) in splits)
                        if (subkeys.ContainsKey(key))
                            value[entry.Key] = subkeys[key];
                    break;

                // These keys reach only a split named exactly iOS, case-sensitively; if iOS is not
                // a platform they are dropped.
                case "pfm_ios_min":
                case "pfm_ios_max":
                case "pfm_ios_deprecated":
                    foreach (var (key, dict) in splits)
                        if (key == "iOS")
                            dict[entry.Key] = entry.Value;
                    break;

                case "pfm_macos_deprecated":
                case "pfm_macos_min":
                case "pfm_macos_max":
                    foreach (var (key, dict) in splits)
                        if (key == "macOS")
                            dict[entry.Key] = entry.Value;
                    break;

                case "pfm_tvos_deprecated":
                case "pfm_tvos_min":
                case "pfm_tvos_max":
                    foreach (var (key, dict) in splits)
                        if (key == "tvOS")
                            dict[entry.Key] = entry.Value;
                    break;

                // At the top level the caller rewrites pfm_platforms; in nested subkeys both keys
                // are consumed when choosing platforms and do not appear in the split subkeys.
                case "pfm_platforms":
                case "pfm_n_platforms":
                    continue; // Handled elsewhere

                default:
                    // Make sure this key is present for all splits
                    foreach (var (key, dict) in splits)
                        dict[entry.Key] = entry.Value;
                    break;
            }

        return splits;
    }
}
