namespace NORSANEX.Manifests;

using Claunia.PropertyList;

/// Contains useful functionality for interacting with plist dictionary objects.
public static class NSDictionaryExtensions
{
    /// Takes all of the entries from <see cref="otherDictionary"/> and adds them to the <see cref="baseDictionary"/>.
    public static void AddEntriesFromDictionary(this NSDictionary baseDictionary, NSDictionary otherDictionary)
    {
        // An entry whose key the base already holds replaces the base's value.
        foreach (var otherEntry in otherDictionary)
            baseDictionary[otherEntry.Key] = otherEntry.Value;
    }

    /// The dictionary's values as <see cref="ToManifestObject"/> gives them.
    public static Dictionary<string, object> ToDictionary(this NSDictionary dictionary)
    {
        return dictionary.ToDictionary(entry => entry.Key, entry => entry.Value.ToManifestObject());
    }

    /// Like <see cref="NSObject.ToObject"/>, but arrays and sets become List&lt;object&gt;, every
    /// integer a long, and dictionaries Dictionary&lt;string, object&gt;, at every depth.
    public static object ToManifestObject(this NSObject plistObject) => plistObject switch
    {
        NSDictionary dictionary => dictionary.ToDictionary(),
        NSArray array => array.Select<NSObject, object>(item => item.ToManifestObject()).ToList(),
        NSSet set => set.AllObjects().Select<NSObject, object>(item => item.ToManifestObject()).ToList(),
        NSNumber number when number.isInteger() => number.ToLong(),
        _ => plistObject.ToObject(),
    };
}
