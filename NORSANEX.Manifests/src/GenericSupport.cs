/*
 * Adds editor metadata to a manifest around a support merge. Before the merge it adds a category
 * identifier. After the merge it adds an icon read from disk and a sort priority, hides top-level
 * payload keys, and scrubs placeholders through the subkey tree. The caller sets the public fields
 * and SortOrder first, because SortOrder's setter builds the private lookup that
 * ProcessPostSupportMerge reads.
 */
namespace NORSANEX.Manifests;

using System.Collections.Generic;
using System.IO;
using System.Linq;

public class GenericSupport
{
    /// URIs to where icons are stored.
    public List<System.Uri>? IconSearchDirectoryUris;

    /// Sorting order of passed-in manifests
    public List<string>? SortOrder { private get {return null;} set
    {
        // Each list entry is a priority group stepping by 10, and comma-separated domains in one
        // entry share it after trimming. With SectionSortOrder, "" gets 0,
        // com.apple.applicationaccess gets 10, and the pem, pkcs1 and pkcs12 entry gives all three
        // 70. A domain repeated later takes the later priority, and null gives an empty lookup.
        var index = 0;

        Dictionary<string, int> newSortOrder = [];

        if (value != null)
            foreach (var order in value)
            {
                var domains = order.Split(',');

                foreach (var domain in domains)
                    newSortOrder[domain.Trim()] = index;

                index += 10;
            }

        sortOrder = newSortOrder;
    } }

    /// Controls whether manifest placeholder values are replaced with generic placeholders.
    public bool ScrubThirdPartyPlaceholders = false;

    /// Controls whether 'visible' specifier is false for unions of subkeys with a generic payload.
    public bool HidePayloadTopLevelKeys = false;

    /// <summary>
    /// Null until SortOrder is assigned; the getter always returns null.
    /// </summary>
    private Dictionary<string, int>? sortOrder;

    public void ProcessPreSupportMerge(Dictionary<string, object> manifest, GlobalConstants.ManifestCategory? manifestCategory)
    {
        // An existing pfm_cydatra_category is kept.
        if (manifestCategory.HasValue && !manifest.ContainsKey("pfm_cydatra_category"))
            manifest["pfm_cydatra_category"] = GlobalConstants.ManifestCategoryIdentifiers[(GlobalConstants.ManifestCategory)manifestCategory];
    }

    /// Augment the already-merged manifest with general support
    public void ProcessPostSupportMerge(Dictionary<string, object> manifest)
    {
        // Without a string pfm_domain nothing is added, placeholder scrubbing included.
        if (!manifest.TryGetValue("pfm_domain", out var domainObj) || domainObj is not string domainString)
            return;

        // Add icon
        if (IconSearchDirectoryUris != null && GetIconForDomain(domainString) is { } iconData)
            manifest["pfm_cydatra_icon"] = iconData;

        // Add sorting order
        if (sortOrder != null && sortOrder.TryGetValue(domainString, out var order))
            manifest["pfm_cydatra_sort_priority"] = (long)order;

        // General contol configuration
        if (manifest.TryGetValue("pfm_subkeys", out var subkeysObj) && subkeysObj is List<object> subkeysList)
        {
            // These are the manifest's own dictionaries, so changes below write through;
            // non-dictionary entries are skipped.
            var subkeys = subkeysList.OfType<Dictionary<string, object>>().ToList();

            // Hide top-level Payload keys
            if (HidePayloadTopLevelKeys && !string.IsNullOrEmpty(domainString))
                foreach (var subkey in subkeys.Where(subkey => subkey.ContainsKey("pfm_name") && GlobalConstants.TopLevelKeys.Contains(subkey["pfm_name"])))
                {
                    // Only direct subkeys are checked, and not for the empty general domain. A
                    // value already true is kept, while false, missing or non-bool becomes false.
                    var explicitlyVisible = false;
                    if (subkey.TryGetValue("pfm_cydatra_user_visible", out var visibleObj) && visibleObj is bool visibilityValue)
                        explicitlyVisible = visibilityValue;

                    if (!explicitlyVisible)
                        subkey["pfm_cydatra_user_visible"] = false;
                }

            ProcessSubkeys(subkeys);
        }
    }

    /// Performs recursive operations on the manifest subkeys
    private void ProcessSubkeys(List<Dictionary<string, object>> keys)
    {
        // Walks the tree depth-first and replaces only exact string matches of the two known
        // placeholders.
        foreach (var subkey in keys)
        {
            // Clean up third-party placeholders
            if (ScrubThirdPartyPlaceholders && subkey.TryGetValue("pfm_cydatra_value_placeholder", out var placeholderObj))
                if (placeholderObj is string placeholderString)
                {
                    switch (placeholderString)
                    {
                        case "com.github.sampleuser.ProfileCreator":
                            subkey["pfm_cydatra_value_placeholder"] = "com.domainname.applicationname";
                            break;
                        case "XXXXXXXXXX":
                            subkey["pfm_cydatra_value_placeholder"] = "A1B2C3D4E5";
                            break;
                        default:
                            break;
                    }
                }

            // Process subkeys recursively
            if (subkey.TryGetValue("pfm_subkeys", out var subkeysObj) && subkeysObj is List<object> subkeysList)
                ProcessSubkeys(subkeysList.OfType<Dictionary<string, object>>().ToList());
        }
    }

    /// Retrieves the byte data for an icon for a given domain.
    private System.Byte[]? GetIconForDomain(string domain)
    {
        var iconFilename = (domain.Count() == 0 ? "com.privaza.cydaTraProfileEditor.resources.generalmanifesticon" : domain) + ".png";

        // The first directory in list order that holds the file wins; the caller has already
        // checked that the list is not null.
        var iconPath = IconSearchDirectoryUris!
            .Select(iconFolderUri => new System.Uri(iconFolderUri, iconFilename))
            .FirstOrDefault(iconUri => File.Exists(iconUri.LocalPath));

        if (iconPath == null)
            return null;

        // A read failure, such as the file vanishing after the existence check, leaves the
        // manifest without an icon.
        try
        {
            return File.ReadAllBytes(iconPath.LocalPath);
        }
        catch
        {
            return null;
        }
    }
}
