namespace NORSANEX.Manifests;

using System.Linq;
using Claunia.PropertyList;

/// Contains useful functionality for interacting with plist array container objects.
public static class NSArrayExtensions
{
    /// Appends the objected in <see cref="otherArray"/> to <see cref="baseArray"/>.
    public static void AddObjects(this NSArray baseArray, NSArray otherArray)
    {
        // Objects are appended in order; duplicates are not filtered.
        foreach (var otherObject in otherArray)
            baseArray.Add(otherObject);
    }

    /// Get a specific subkey by searching on its pfm_name key.
    public static NSDictionary? GetSubkey(this NSArray array, NSString subkeyName)
    {
        // Null when no element matches.
        return array.FirstOrDefault(subkey =>
        {
            if (subkey is NSDictionary subkeyDict)
                if (subkeyDict.Get("pfm_name") is NSString name)
                    return name.Equals(subkeyName);

            return false;
        }) as NSDictionary;
    }

    /// <inheritdoc cref="GetSubkey(NSArray, NSString)"/>
    public static NSDictionary? GetSubkey(this NSArray array, string subkeyName)
    {
        var keyString = new NSString(subkeyName);
        return array.GetSubkey(keyString);
    }
}
