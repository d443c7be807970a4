// <summary>
// Utility class for merging manifests' supports.
// </summary>

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace NORSANEX.Manifests
{
    /// <summary>
    /// Utility class for merging manifests' supports.
    /// </summary>
    public class SupportMerger
    {
        // Prevents a default instance of the SupportMerger class from being created.
        private SupportMerger()
        {
        }

        /// <summary>
        /// Merge a list of manifests into one and ignore/drop errors.
        /// </summary>
        /// <param name="mainManifest">The main manifest to merge into.</param>
        /// <param name="supportSearchDirectoryUris">The directories to search for the support files.</param>
        /// <returns>The final merged manifest.</returns>
        public static Dictionary<string, object>? Merge(Dictionary<string, object> mainManifest, List<Uri> supportSearchDirectoryUris)
        {
            // Look for a support file for the main manifest (in the support search directory Uris), and if it exists, merge it into the main manifest.
            if (mainManifest.TryGetValue("pfm_domain", out var domainValue))
            {
                // A missing or non-string domain yields null, while a domain with no support file
                // yields the main manifest unchanged.
                if (domainValue is string domainString)
                {
                    var supportManifest = GetSupportFileForDomain(domainString, supportSearchDirectoryUris);
                    if (supportManifest != null)
                    {
                        return MergeMainPlistAndSupport(mainManifest, supportManifest);
                    }

                    return mainManifest;
                }
            }

            return null;
        }

        // Both manifests are not modified in place, a new dictionary is returned.
        internal static Dictionary<string, object> MergeMainPlistAndSupport(Dictionary<string, object> mainPlist, Dictionary<string, object> supportPlist)
        {
            // Only the top level is copied; nested values not replaced by the merge are still
            // shared with mainPlist.
            var plistMerged = new Dictionary<string, object>(mainPlist);

            bool hasParentSameAsArray = false;
            if (mainPlist.TryGetValue("pfm_type", out var typeValue))
            {
                if (typeValue is string typeString)
                {
                    if (typeString == "array")
                    {
                        // The array flag comes from the main side's type, not the support side's.
                        hasParentSameAsArray = true;
                    }
                }
            }

            foreach (var kv in supportPlist)
            {
                switch (kv.Key)
                {
                    case "pfm_subkeys":
                        if (!(kv.Value is List<object> supportSubkeys))
                        {
                            break;
                        }

                        // Check if the main plist has same key and handle recursive merge
                        if (mainPlist.TryGetValue(kv.Key, out var existingSubkeysValue) && existingSubkeysValue is List<object> mainSubkeys)
                        {
                            // Non-dictionary entries in the main list are dropped from the result.
                            var mainSubkeysTyped = mainSubkeys.OfType<Dictionary<string, object>>().ToList();
                            var mergedSubkeys = mainSubkeysTyped.OfType<object>().ToList();

                            // At a minimum, we can safely try merging into the same index if the names don't match
                            int currentIndex = -1;

                            foreach (var supportSubkey in supportSubkeys.OfType<Dictionary<string, object>>())
                            {
                                currentIndex++;

                                // Find match by name
                                Dictionary<string, object> mainSubkey = null;
                                if (supportSubkey.TryGetValue("pfm_name", out var supportNameValue))
                                {
                                    if (supportNameValue is string currentPfmName)
                                    {
                                        mainSubkey = mainSubkeysTyped.Where(subkey =>
                                        {
                                            if (subkey.TryGetValue("pfm_name", out var targetPfmNameObj))
                                            {
                                                if (targetPfmNameObj is string targetPfmName)
                                                {
                                                    return targetPfmName == currentPfmName;
                                                }
                                            }

                                            return false;
                                        }).FirstOrDefault();
                                    }
                                }

                                if (mainSubkey == null)
                                {
                                    // That failed, but inside an array an unnamed support subkey can be merged at the same index
                                    if (hasParentSameAsArray)
                                    {
                                        // If the support manifest has no pfm_name...
                                        if (!supportSubkey.ContainsKey("pfm_name"))
                                        {
                                            // ...and the index exists in the main subkeys
                                            if (mainSubkeysTyped.Count > currentIndex)
                                            {
                                                // Positional matching counts only support
                                                // dictionaries, so it lines up with mainSubkeysTyped
                                                // only when both lists contain dictionaries alone.
                                                mainSubkey = mainSubkeysTyped[currentIndex];
                                            }
                                        }
                                    }
                                }

                                // Contains uses reference equality; a main entry already merged
                                // has been replaced, so a second match on it is treated as new.
                                if (mainSubkey != null && mergedSubkeys.Contains(mainSubkey))
                                {
                                    var currentMainIndex = mergedSubkeys.IndexOf(mainSubkey);

                                    // Remove it so we can merge and re-add at the same index
                                    mergedSubkeys.Remove(mainSubkey);

                                    if (supportSubkey.TryGetValue("pfm_cydatra_omit", out var omitObj))
                                    {
                                        if (omitObj is bool omitBool)
                                        {
                                            if (omitBool == true)
                                            {
                                                // The matched entry was already removed above, so an
                                                // omit flag deletes the existing main subkey.
                                                continue; // Skip this entry
                                            }
                                        }
                                    }

                                    // Recursion applies the same rules to nested subkeys,
                                    // including the omit flag and the omit-keys list at each
                                    // level.
                                    var merged = SupportMerger.MergeMainPlistAndSupport(mainSubkey, supportSubkey);
                                    mergedSubkeys.Insert(currentMainIndex, merged); // Re-insert at the same index
                                }
                                else
                                {
                                    if (supportSubkey.TryGetValue("pfm_cydatra_omit", out var omitObj))
                                    {
                                        if (omitObj is bool omitBool)
                                        {
                                            if (omitBool == true)
                                            {
                                                continue; // Skip this entry
                                            }
                                        }
                                    }

                                    // Add new entries that have a type and either a name or an array parent
                                    if (supportSubkey.ContainsKey("pfm_type") && (supportSubkey.ContainsKey("pfm_name") || hasParentSameAsArray))
                                    {
                                        // A support entry without a type, or unnamed outside an
                                        // array, is discarded.
                                        mergedSubkeys.Add(supportSubkey);
                                    }
                                }
                            }

                            plistMerged[kv.Key] = mergedSubkeys;
                        }
                        else
                        {
                            // With no main list, the support list is taken as is, with no omit
                            // filtering and no type or name checks.
                            plistMerged[kv.Key] = supportSubkeys;
                        }

                        break;

                    case "pfm_cydatra_last_modification":
                        if (kv.Value is DateTime supportDateTime)
                        {
                            if (plistMerged.TryGetValue("pfm_cydatra_last_modification", out var mainDateTimeObj) && mainDateTimeObj is DateTime mainDateTime)
                            {
                                // Take the more recent date
                                plistMerged[kv.Key] = new DateTime(Math.Max(mainDateTime.Ticks, supportDateTime.Ticks));
                            }
                            else
                            {
                                plistMerged[kv.Key] = kv.Value;
                            }
                        }

                        break;

                    case "pfm_cydatra_omit_keys":
                        // Omit keys are applied after the loop so they also remove keys that the
                        // support itself added, and the list itself is never copied into the
                        // result.
                        break; // Handled separately after processing all keys

                    default:
                        plistMerged[kv.Key] = kv.Value;
                        break;
                }
            }

            // Handle omitted keys
            if (supportPlist.TryGetValue("pfm_cydatra_omit_keys", out var omitKeysObj))
            {
                if (omitKeysObj is List<object> omitKeysList)
                {
                    foreach (var omitKey in omitKeysList.OfType<string>())
                    {
                        if (plistMerged.ContainsKey(omitKey))
                        {
                            // Removal covers every key, including pfm_subkeys or pfm_domain.
                            plistMerged.Remove(omitKey);
                        }
                    }
                }
            }

            return plistMerged;
        }

        private static Dictionary<string, object>? GetSupportFileForDomain(string domain, List<Uri> supportSearchDirectoryUris)
        {
            Uri supportPlistPath = GetSupportFileUriForDomain(domain, supportSearchDirectoryUris);
            if (supportPlistPath == null)
            {
                return null;
            }

            // The file is checked again because it may have been removed after the search.
            if (!File.Exists(supportPlistPath.LocalPath))
            {
                return null;
            }

            // Parse the support file into a dictionary
            NSDictionary? plist = PropertyListParser.Parse(supportPlistPath.LocalPath) as NSDictionary;
            return plist?.ToDictionary();
        }

        private static Uri? GetSupportFileUriForDomain(string domain, List<Uri> supportSearchDirectoryUris)
        {
            // The leading space is part of the file name, so the file is named "<domain>
            // manifest-support.plist".
            string subFileName = " manifest-support.plist";

            string filename;
            if (domain == GlobalConstants.GeneralConfigurationDomainString)
            {
                filename = GlobalConstants.GeneralConfigurationFileNameDomainString + subFileName;
            }
            else
            {
                filename = domain + subFileName;
            }

            // Check support sources in order for the support file
            foreach (var supportSearchURI in supportSearchDirectoryUris)
            {
                // Check if the file exists in the directory
                Uri fileURI = new Uri(supportSearchURI, filename);

                if (File.Exists(fileURI.LocalPath))
                {
                    // The first directory in list order that holds the file wins.
                    return fileURI;
                }
            }

            return null;
        }
    }
}
