namespace NORSANEX.Manifests;

using Claunia.PropertyList;

/// Contains useful functionality for interacting with plist dictionary objects.
public static class NSDictionaryExtensions
{
    /// Takes all of the entries from <see cref="otherDictionary"/> and adds them to the <see cref="baseDictionary"/>.
    public static void AddEntriesFromDictionary(this NSDictionary baseDictionary, NSDictionary otherDictionary)
    {
        // Add is given each entry from the other dictionary.
        foreach (var otherEntry in otherDictionary)
            baseDictionary.Add(otherEntry);
    }
}
